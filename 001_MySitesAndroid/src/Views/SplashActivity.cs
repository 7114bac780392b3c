/*
 * Launch screen that sets up the local SQLite database, the app-wide services and the language
 * setting, may migrate an old database, may offer a rating prompt, and then opens MainActivity.
 * OnCreate drives the flow: when Database has no connection string yet, it runs InitDb, Init and
 * MigrateIfNeeded in that order; otherwise it runs only Init. The _migrationComplete flag is
 * shared with OnPause, which ends the process if the screen is left before setup finishes. After
 * navigating, a delayed check reads a remote version number when the last recorded check is over a
 * day old, and can ask whether to open the store page.
 */
namespace MySites.Android.Views
{
#region using

using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading.Tasks;

using global::Android.Content;
using global::Android.Database.Sqlite;
using global::Android.Graphics;
using global::Android.Net;
using global::Android.OS;
using global::Android.Util;
using global::Android.Views;
using global::Android.Widget;

using MySites.Android.Api;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Core;
using MySites.Core.Api;
using MySites.Core.Objects;
using MySites.Core.Services;

using SQLite.Net.Platform.XamarinAndroid;

#endregion

[global::Android.App.Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
public class SplashActivity : global::Android.App.Activity
{
    /// <summary>
    /// Set only after setup, and migration where it applies, has succeeded; OnPause reads it to
    /// decide whether to end the process.
    /// </summary>
    private bool _migrationComplete;

    protected override async void OnCreate(Bundle bundle)
    {
        // Captured so the flag can be passed on to MainActivity in either branch.
        var isFromNotification = this.Intent.HasExtra("FromNotification");

        // A null connection string means Database has not been initialized in this process, so the
        // full cold-start branch runs; otherwise only Init is repeated.
        var targetFilePath = Database.SqLiteConnectionString != null ? Database.SqLiteConnectionString.DatabasePath : null;

        base.OnCreate(bundle);

        if (string.IsNullOrWhiteSpace(targetFilePath))
        {

            // The layout is set only in this branch, and MigrateIfNeeded looks up
            // migrationNotification inside it.
            SetContentView(Resource.Layout.splash);

            // InitDb must run first because it calls Database.Initialize, which fills the
            // connection string read a few lines below.
            await InitDb(this);
            await Init(this);

            targetFilePath = Database.SqLiteConnectionString.DatabasePath;
            // A false result means the user refused migration on a non-Wi-Fi connection, so the
            // process ends instead of continuing.
            var migrateResult = await MigrateIfNeeded(targetFilePath);
            if (migrateResult == false)
            {
                global::System.Environment.Exit(0);
                return;
            }

            this._migrationComplete = true;

            // OpenMarketPage ends by exiting the process, so choosing RateNow stops the flow
            // before MainActivity is started.
            var rateDialogResult = await AppRater.ShowRateDialogIfPossible(this);

            if (rateDialogResult == AppRateDialogResult.RateNow)
            {
                this.OpenMarketPage();
            }

            if (isFromNotification)
            {
                var intent = new Intent(this, typeof(MainActivity));
                intent.PutExtra("FromNotification", true);
                this.StartActivity(intent);
            }
            else
            {
                this.StartActivity(typeof(MainActivity));
            }
        }
        else
        {
            await Init(this);
            this._migrationComplete = true;

            var rateDialogResult = await AppRater.ShowRateDialogIfPossible(this);

            if (rateDialogResult == AppRateDialogResult.RateNow)
            {
                this.OpenMarketPage();
            }

            if (isFromNotification)
            {
                var intent = new Intent(this, typeof(MainActivity));
                intent.PutExtra("FromNotification", true);
                this.StartActivity(intent);
            }
            else
            {
                this.StartActivity(typeof(MainActivity));
            }
        }

        AppSettingsManager appSettings = new AppSettingsManager(this);
        var lastUpdateCheckTime = appSettings.LastNewVersionCheck;
        // Example: if the last check was yesterday at 08:00 UTC and it is now 09:00 UTC, then
        // 08:00 today is earlier than now, so the check runs.
        if (lastUpdateCheckTime.AddDays(1.0) < DateTime.UtcNow)
        {
            // The continuation runs on the UI synchronization context so that the dialog can be
            // built there, and the five-second delay comes after MainActivity has already been
            // started.
            global::System.Threading.Tasks.Task.Delay(global::System.TimeSpan.FromSeconds(5.0)).ContinueWith(
                async x =>
                {
                    var newAppVersionAvailabe = await this.CheckNewVersionAvailability();
                    if (newAppVersionAvailabe)
                    {
                        // The dialog is attached to whatever activity the application reports as
                        // current; when there is none, the prompt is skipped.
                        var activity = ((MySitesApplication)this.ApplicationContext).CurrentActivity;
                        if (activity == null)
                        {
                            return;
                        }

                        var dialog = new QuestionDialog(activity, Resource.String.confirmationStartMarketToDownloadNewVersion);
                        var dialogResult = await dialog.ShowAsync();
                        if (dialogResult == DialogResult.Yes)
                        {
                            this.OpenMarketPage();
                        }
                    }
                },
                TaskScheduler.FromCurrentSynchronizationContext());
        }
    }

    private void OpenMarketPage()
    {
        var appPackageName = this.PackageName;

        try
        {
            // The market scheme opens the store app; if StartActivity throws, for example because
            // nothing handles that scheme, the catch opens the web store URL instead.
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(string.Format("market://details?id={0}", appPackageName)));
            this.StartActivity(intent);
        }
        catch
        {
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(string.Format("https://play.google.com/store/apps/details?id={0}", appPackageName)));
            this.StartActivity(intent);
        }

        // The process is ended after the store is opened, both from the rating prompt and from the
        // update prompt.
        global::System.Environment.Exit(0);
    }

    /// <summary>
    /// Returns true only when the server reports an integer version code strictly greater than the
    /// installed VersionCode; a non-OK status, an empty body, a parse failure or any exception
    /// gives false. Example: installed 41 and body "42\n" trims to 42, so the result is true; a
    /// body of "41" gives false.
    /// </summary>
    private async Task<bool> CheckNewVersionAvailability()
    {
        try
        {
            var pi = this.PackageManager.GetPackageInfo(this.PackageName, 0);
            var currentVersion = pi.VersionCode;

            var versionResponse = await HttpUtils.DownloadContent(new global::System.Uri("http://apps.example/updates/android.upd"), global::System.Threading.CancellationToken.None, null).ConfigureAwait(false);

            if (versionResponse.ResponseStatusCode != HttpStatusCode.OK)
            {
                return false;
            }


            if (string.IsNullOrWhiteSpace(versionResponse.Content))
            {
                return false;
            }

            AppSettingsManager appSettings = new AppSettingsManager(this);
            // The time is stored before parsing, so a non-numeric but non-empty reply still
            // postpones the next check by a day, while failed or empty replies do not.
            appSettings.LastNewVersionCheck = DateTime.UtcNow;

            if (!int.TryParse(versionResponse.Content.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var lastVersion))
            {
                return false;
            }

            if (lastVersion <= currentVersion)
            {
                return false;
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    protected override void OnPause()
    {
        // Leaving the splash screen during setup, such as while the migration question is showing,
        // ends the process, so the next launch starts setup again from the beginning.
        if (!this._migrationComplete)
        {
            global::System.Environment.Exit(0);
        }

        base.OnPause();
    }

    private async Task<bool> MigrateIfNeeded(string dbPath)
    {
        DatabaseMigration migration = new DatabaseMigration(this, dbPath);

        // When no old database is found, nothing is migrated and the method returns true.
        if (migration.IsOldDbExists())
        {
            if (!this.IsConnectedToWifi(this))
            {
                // The question is asked only off Wi-Fi, and only a No answer stops the migration;
                // on Wi-Fi the migration starts without asking.
                var dialog = new QuestionDialog(this, Resource.String.oldDatabaseFoundAskForMigratingDataOnNonWifiConnection);
                var dialogResult = await dialog.ShowAsync();
                if (dialogResult == DialogResult.No)
                {
                    return false;
                }
            }

            this.FindViewById<LinearLayout>(Resource.Id.migrationNotification).Visibility = ViewStates.Visible;

            try
            {
                // Migration errors are swallowed, so the method still returns true and the app
                // goes on with whatever data exists.
                await migration.MigrateOldDb();

                AppSettingsManager appSettings = new AppSettingsManager(this);
                appSettings.LastUpdatedTime = DateTime.UtcNow.AddDays(-1.0);
            }
            catch
            {
                // ignored
            }
        }

        return true;
    }

    private bool IsConnectedToWifi(Context context)
    {
        var connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
        var activeConnection = connectivityManager.ActiveNetworkInfo;
        // No active network counts as not Wi-Fi, so the user is asked before migrating.
        return activeConnection != null && activeConnection.Type == ConnectivityType.Wifi;
    }

    /// <summary>
    /// Reduces the device locale to its first two letters and maps ru, uk, be and kk to "ru" and
    /// all others to "en" (for example, "de" becomes "en"). It then sets up the singleton services;
    /// ImagesDownloader is initialized only while its pixel ratio is not yet positive, but
    /// IconsCacheService is initialized on every call.
    /// </summary>
    public static async Task Init(Context context)
    {
        var appLanguage = context.Resources.Configuration.Locale.Language.Substring(0, 2).ToLowerInvariant();

        if (appLanguage == "ru" || appLanguage == "uk" || appLanguage == "be" || appLanguage == "kk")
        {
            appLanguage = "ru";
        }
        else
        {
            appLanguage = "en";
        }

        AppSettingsManager appSettings = new AppSettingsManager(context);
        appSettings.ApplicationLanguage = appLanguage;

        var displayMetrics = context.Resources.DisplayMetrics;

        IconsCacheService.Instance.Init(context, (int)displayMetrics.DensityDpi, displayMetrics.Density);

        if (!(ImagesDownloader.Instance.RawPixelsPerViewPixel > 0))
        {
            ImagesDownloader.Instance.Init(context, (int)displayMetrics.DensityDpi, displayMetrics.Density);
        }

        ApiAuth.Initialize(new OauthSignatureProvider());
    }

    /// <summary>
    /// Opens mysites.db only to learn the path Android assigns it, then closes it at once. If a
    /// file named mysitesdata exists in the same directory, the existing mysites.db is deleted
    /// before Database.Initialize and CreateAllTablesAsync build the schema. Returns the database
    /// directory.
    /// </summary>
    public static async Task<string> InitDb(Context context)
    {
        var db = context.OpenOrCreateDatabase("mysites.db", FileCreationMode.Private, null);
        var targetFilePath = db.Path;
        db.Close();

        string dbDirName = Path.GetDirectoryName(targetFilePath);

        if (!Directory.Exists(dbDirName))
        {
            Directory.CreateDirectory(dbDirName);
        }

        if (File.Exists(Path.Combine(dbDirName, "mysitesdata")))
        {
            if (File.Exists(targetFilePath))
            {
                File.Delete(targetFilePath);
            }
        }

        Database.Initialize(new SQLitePlatformAndroid(), targetFilePath);

        using (var database = new Database())
        {
            await database.CreateAllTablesAsync();
        }

        return dbDirName;
    }
}
}
