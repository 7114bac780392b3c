/*
 * Activity that edits a site's settings: its display name, new-item notifications, private-message
 * download and which feeds are active. OnCreate builds a working view model and a backup model
 * from the navigation arguments, then loads the feed list and builds the UI on the UI thread. The
 * save command copies the widget values into the working model, removes private messages if the
 * access token was cleared, saves and closes. Leaving without saving saves the backup model
 * instead. An ApiAuthFinished subscription stores the OAuth tokens returned for this site.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.ViewModels;
using MySites.Core.Entities;

namespace MySites.Android.Views
{
    [Activity(
        Theme = "@style/PageWithBackButtonTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden
        )]
    public class SiteSettingsView : BaseActivity
    {
        private SiteSettingsModel _viewModel;
        private AutoCompleteTextView _siteDisplayName;
        private CheckBox _notifyOnNewEntries;
        private CheckBox _downloadPrivateMessages;
        private LinearLayout _feedListScroller;
        /// <summary>
        /// Created once in InitUi and registered so that it is disposed together with the activity.
        /// </summary>
        private IDisposable _apiAuthListener;

        private DelegateCommand _saveSettingsCommand;
        /// <summary>
        /// Built from a second GetNavigationArgs call; OnNavigatingBack saves it when the settings
        /// were not saved.
        /// </summary>
        private SiteSettingsModel _backupSiteModel;
        /// <summary>
        /// Becomes true only at the end of the save command, just before Finish.
        /// </summary>
        private bool _settingsSaved;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var siteEntity = GetNavigationArgs<SiteEntity>();
            var backupSite = GetNavigationArgs<SiteEntity>();
            _backupSiteModel = new SiteSettingsModel(this, backupSite);
            _viewModel = new SiteSettingsModel(this, siteEntity);
            // Only the working model is registered for disposal; the backup model is not.
            RegisterDisposable(_viewModel);
            SetTitle(siteEntity.HostName);
            SetActionBarIcon(siteEntity.FaviconUrl);
            // ContinueWith without options runs InitUi however InitList ends, and the scheduler
            // captured here makes it run on the UI thread.
            _viewModel.InitList().ContinueWith(x => InitUi(), TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void InitUi()
        {
            SetContentView(Resource.Layout.site_settings);
            _siteDisplayName = FindViewById<AutoCompleteTextView>(Resource.Id.settingsSiteDisplayName);
            _notifyOnNewEntries = FindViewById<CheckBox>(Resource.Id.settingsNotifyOnNewEntries);
            _downloadPrivateMessages = FindViewById<CheckBox>(Resource.Id.settingsDownloadPrivateMessages);
            _feedListScroller = FindViewById<LinearLayout>(Resource.Id.settingsFeedListScroller);

            _siteDisplayName.Text = _viewModel.Site.DisplayName;
            // Puts the caret at the end of the existing name.
            _siteDisplayName.SetSelection(_viewModel.Site.DisplayName.Length);
            var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            // Hides the soft keyboard that focusing the text field could open.
            imm.HideSoftInputFromWindow(_siteDisplayName.WindowToken, HideSoftInputFlags.None);

            _notifyOnNewEntries.Checked = _viewModel.Site.ShowNotificationsOnNewItems;
            _downloadPrivateMessages.Checked = _viewModel.Site.HasPrivateMessages;
            // The private-message checkbox is shown and given a click handler only when IsUcozSite
            // is true.
            _downloadPrivateMessages.Visibility = _viewModel.IsUcozSite ? ViewStates.Visible : ViewStates.Gone;
            if (_viewModel.IsUcozSite)
            {
                _downloadPrivateMessages.Click += DownloadPrivateMessagesOnClick;
            }

            var inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            foreach (FeedModel feedModel in _viewModel.Items)
            {
                AddFeedToList(inflater, feedModel);
            }

            // The null check keeps the subscription to one, even if InitUi runs again.
            if (_apiAuthListener == null)
            {
                // When authorisation finishes for this site, its OAuth token and secret are stored
                // and the checkbox is refreshed from HasPrivateMessages.
                _apiAuthListener = EventsManager.Instance.ApiAuthFinished
                    .Where(x => x.Site.Id == _viewModel.Site.Id)
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(x =>
                    {
                        _viewModel.Site.AccessToken = x.AccessTokenResponse.OauthToken;
                        _viewModel.Site.AccessTokenSecret = x.AccessTokenResponse.OauthTokenSecret;
                        _downloadPrivateMessages.Checked = _viewModel.Site.HasPrivateMessages;
                    });
                RegisterDisposable(_apiAuthListener);
            }
            _saveSettingsCommand = new DelegateCommand(async _ =>
            {
                // A token present when the screen opened but now null means the user turned
                // message download off, so the stored messages are deleted before saving.
                if (_backupSiteModel.Site.AccessToken != null && _viewModel.Site.AccessToken == null)
                {
                    await _viewModel.DeleteAllPrivateMessages();
                }
                // Only the name and the notification flag are copied here; feed IsActive flags and
                // tokens are already written by their own handlers.
                _viewModel.Site.DisplayName = _siteDisplayName.Text;
                _viewModel.Site.ShowNotificationsOnNewItems = _notifyOnNewEntries.Checked;
                await _viewModel.SaveSiteSettings();
                using (var analytics = new Analytics(this))
                {
                    analytics.SendEvent(
                        "Настройки сайта",
                        "Сохранение настроек сайта",
                        _viewModel.Site.HostName,
                        0
                    );
                }
                // Set before Finish so that OnNavigatingBack does not save the backup model over
                // these settings.
                _settingsSaved = true;
                Finish();
                this.OverridePendingTransition(Resource.Animation.anim_static, Resource.Animation.anim_backward_close);
            });
            // Binds the save command to the menu item, then sets the options menu that contains
            // it.
            RegisterCommandForMenuItem(Resource.Id.savePageStateToDbMenuItem, _saveSettingsCommand, false);
            SetOptionsMenu(Resource.Menu.activity_page_with_webview, false);
            using (var analytics = new Analytics(this))
            {
                analytics.SendView("Настройки сайта");
            }
        }

        private void DownloadPrivateMessagesOnClick(object sender, System.EventArgs eventArgs)
        {
            if (_viewModel == null)
                return;
            // Checked already holds the new state. Checking opens ApiAuthView and unchecks the box
            // again, and the ApiAuthFinished listener refreshes it once authorisation completes.
            if (_downloadPrivateMessages.Checked)
            {
                NavigateTo(typeof(ApiAuthView), _viewModel.Site);
                _downloadPrivateMessages.Checked = false;
            }
            else
            {
                // Unchecking clears the tokens, then deletes messages and, once they are deleted,
                // saves without waiting.
                _viewModel.Site.AccessToken = null;
                _viewModel.Site.AccessTokenSecret = null;
                _viewModel.DeleteAllPrivateMessages().ContinueWith<System.Threading.Tasks.Task>(_ => _viewModel.SaveSiteSettings(), System.Threading.Tasks.TaskContinuationOptions.OnlyOnRanToCompletion);
            }
        }

        /// <summary>
        /// Builds one checkbox row per feed and appends it to _feedListScroller.
        /// </summary>
        private void AddFeedToList(LayoutInflater inflater, FeedModel feedModel)
        {
            var row = inflater.Inflate(Resource.Layout.checkbox_list_item_with_title, null);
            var checkbox = row.FindViewById<CheckBox>(Resource.Id.checkBoxListItemText);
            var additionalInfoTextView = row.FindViewById<TextView>(Resource.Id.checkBoxListItemAdditionalInfoTextView);

            checkbox.Text = feedModel.Feed.FeedTitle;
            checkbox.Checked = feedModel.Feed.IsActive;
            // The checkbox writes IsActive straight into the feed model, and the value is
            // persisted when the site settings are saved.
            checkbox.CheckedChange += (sender, args) => feedModel.Feed.IsActive = checkbox.Checked;

            // The module label is shown only for a non-blank title; otherwise it keeps the
            // visibility set in the layout.
            if (!string.IsNullOrWhiteSpace(feedModel.ModuleTitle))
            {
                additionalInfoTextView.Text = feedModel.ModuleTitle;
                additionalInfoTextView.Visibility = ViewStates.Visible;
            }
            // Only forum feeds get a settings button, and it runs the view model's
            // ForumSettingsCommand with a null parameter.
            if (feedModel.Feed.ModuleType == ModuleType.Forum)
            {
                var settingsButton = row.FindViewById<ImageView>(Resource.Id.ucozForumFeedSettingsButton);
                settingsButton.Visibility = ViewStates.Visible;
                settingsButton.Click += (sender, args) =>
                {
                    _viewModel.ForumSettingsCommand.Execute(null);
                };
            }

            _feedListScroller.AddView(row);
        }

        /// <summary>
        /// If the user leaves without the save command having finished, the backup model's settings
        /// are saved.
        /// </summary>
        public override async void OnNavigatingBack()
        {
            if (!_settingsSaved)
                await _backupSiteModel.SaveSiteSettings();
        }
    }
}
