// Stand-in for Android.Content.Context (Mono.Android): resources, system services, preferences,
// the app's data folder and starting activities, all backed by the stand-in's Phone.
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database.Sqlite;
using Android.Host;
using Android.Net;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string ConnectivityService = "connectivity";
        public const string AlarmService = "alarm";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string ActivityService = "activity";

        public virtual Resources Resources => Resources.App;

        public string PackageName => AppResources.PackageName;

        public PackageManager PackageManager { get; } = new PackageManager();

        public Context ApplicationContext => (Context)Phone.Application ?? this;

        public Java.IO.File CacheDir => new Java.IO.File(Phone.DataFolder("cache"));

        public Java.IO.File FilesDir => new Java.IO.File(Phone.DataFolder("files"));

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService:
                    return new LayoutInflater(this);
                case ConnectivityService:
                    return new ConnectivityManager();
                case AlarmService:
                    return new AlarmManager();
                case InputMethodService:
                    return new InputMethodManager();
                case NotificationService:
                    return new NotificationManager();
                case ActivityService:
                    return new ActivityManager();
                default:
                    return null;
            }
        }

        public string GetString(int resId) => Resources.GetString(resId);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        /// <summary>Gives databases/&lt;name&gt; in the data folder; SQLite itself opens the file later.</summary>
        public SQLiteDatabase OpenOrCreateDatabase(string name, FileCreationMode mode, SQLiteDatabase.ICursorFactory factory)
        {
            var path = Path.Combine(Phone.DataFolder("databases"), name);
            if (!File.Exists(path))
            {
                // Only an empty file is made here, and the factory and mode go unused; Android's
                // OpenOrCreateDatabase opens or creates the SQLite database before it returns.
                File.WriteAllBytes(path, Array.Empty<byte>());
            }
            return new SQLiteDatabase(path);
        }

        /// <summary>Starts an activity of the app, or hands an outside intent to a registered handler.</summary>
        public virtual void StartActivity(Intent intent) => Phone.StartActivity(intent);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public void SendBroadcast(Intent intent) => Phone.SendBroadcast(intent);
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message)
            : base(message)
        {
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        /// <summary>
        /// The class name is the .NET full name of the type, where Mono.Android gives a managed
        /// activity a generated Java class name unless one is set.
        /// </summary>
        internal ComponentName(Type type)
            : this(AppResources.PackageName, type.FullName)
        {
            Type = type;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        /// <summary>The managed class the component names, null for outside components.</summary>
        public Type Type { get; }

        public override bool Equals(object obj) => obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName;

        public override int GetHashCode() => HashCode.Combine(PackageName, ClassName);
    }

    public enum DialogButtonType
    {
        Neutral = -3,
        Negative = -2,
        Positive = -1,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
