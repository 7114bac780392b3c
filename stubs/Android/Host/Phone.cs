// Part of the Android stand-in: what the phone's system keeps for the app (the activity stack,
// open dialog and context menu, toasts, notifications, alarms, pending intents, outside intents,
// foreground state, network, data folder) and the system's side of starting activities and
// delivering broadcasts. The host (stubs/Device, tests) reads these and drives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public static class Phone
    {
        private static readonly object Gate = new object();
        private static readonly List<Activity> ActivityStack = new List<Activity>();
        private static readonly List<Dialog> DialogStack = new List<Dialog>();
        private static string _dataDirectory;

        /// <summary>
        /// The app's data folder (preferences, databases, cache): MYSITES_DATA when set, else a fresh
        /// temporary folder. The host may set it before the app starts.
        /// </summary>
        public static string DataDirectory
        {
            get
            {
                lock (Gate)
                {
                    if (_dataDirectory == null)
                    {
                        var configured = Environment.GetEnvironmentVariable("MYSITES_DATA");
                        _dataDirectory = string.IsNullOrEmpty(configured)
                            ? Path.Combine(Path.GetTempPath(), "mysites-" + Guid.NewGuid().ToString("N"))
                            : configured;
                    }
                    return _dataDirectory;
                }
            }
            set
            {
                lock (Gate)
                {
                    _dataDirectory = value;
                }
            }
        }

        /// <summary>The phone's language (two letters): the locale and the values-&lt;language&gt; folder.</summary>
        public static string Language { get; set; } = "en";

        /// <summary>The active network, null when offline.</summary>
        public static ConnectivityType? Network { get; set; } = ConnectivityType.Wifi;

        public static Application Application { get; private set; }

        /// <summary>False once the user left the app (home) or it has no activity left.</summary>
        public static bool Foreground { get; private set; }

        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (Gate)
                {
                    return ActivityStack.ToArray();
                }
            }
        }

        public static Activity CurrentActivity
        {
            get
            {
                lock (Gate)
                {
                    return ActivityStack.LastOrDefault(a => !a.IsFinishing) ?? ActivityStack.LastOrDefault();
                }
            }
        }

        /// <summary>The dialog on top, null when none is shown.</summary>
        public static Dialog Dialog
        {
            get
            {
                lock (Gate)
                {
                    return DialogStack.LastOrDefault();
                }
            }
        }

        /// <summary>The context menu shown by a long press, null when none.</summary>
        public static IContextMenu ContextMenu { get; internal set; }

        /// <summary>Open UI work waits on the user while a question dialog or a context menu is shown.</summary>
        public static bool AwaitsUser => (Dialog != null && !(Dialog is ProgressDialog)) || ContextMenu != null;

        public static List<Toast> Toasts { get; } = new List<Toast>();

        /// <summary>Posted notifications by id.</summary>
        public static Dictionary<int, Notification> Notifications { get; } = new Dictionary<int, Notification>();

        public static List<AlarmManager.Alarm> Alarms { get; } = new List<AlarmManager.Alarm>();

        internal static List<PendingIntent> PendingIntents { get; } = new List<PendingIntent>();

        /// <summary>Intents handed to other apps (browser, store, share), oldest first.</summary>
        public static List<Intent> StartedIntents { get; } = new List<Intent>();

        /// <summary>
        /// The other apps: each says whether it handles an outside intent. By default a browser
        /// (ACTION_VIEW of http/https) and the share chooser; none handles market: links.
        /// </summary>
        public static List<Func<Intent, bool>> ExternalHandlers { get; } = new List<Func<Intent, bool>>
        {
            i => i.Action == Intent.ActionView && i.Data != null && (i.Data.Scheme == "http" || i.Data.Scheme == "https"),
            i => i.Action == Intent.ActionChooser,
        };

        internal static string DataFolder(string name)
        {
            var path = Path.Combine(DataDirectory, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Starts the app as the launcher does: creates its Application (the [Application] class, if
        /// any) when there is none yet, then the MainLauncher activity with the launcher intent.
        /// </summary>
        public static void Start(Assembly app)
        {
            AppResources.AppAssembly = app;
            // As on the phone, the app's special folders (Environment.GetFolderPath: Personal,
            // MyDocuments, LocalApplicationData…) lie in its files folder and exist.
            var files = DataFolder("files");
            Directory.CreateDirectory(Path.Combine(files, ".local", "share"));
            Environment.SetEnvironmentVariable("HOME", files);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            UiThread.Run(() =>
            {
                if (Application == null)
                {
                    var type = app.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
                    if (type != null)
                    {
                        var ctor = type.GetConstructor(new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) });
                        Application = (Application)(ctor != null
                            ? ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer })
                            : Activator.CreateInstance(type));
                        Application.OnCreate();
                    }
                }
                var launcher = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                               ?? throw new InvalidOperationException(app.GetName().Name + " has no activity with MainLauncher = true");
                var intent = new Intent(Intent.ActionMain) { Component = new ComponentName(launcher) }.AddCategory(Intent.CategoryLauncher);
                StartActivity(intent);
            });
        }

        /// <summary>An app activity starts after the current UI work; an outside intent goes to a handler or throws.</summary>
        internal static void StartActivity(Intent intent)
        {
            var type = intent.Component?.Type;
            if (type == null)
            {
                if (!ExternalHandlers.Any(h => h(intent)))
                {
                    throw new ActivityNotFoundException("No Activity found to handle " + intent);
                }
                lock (Gate)
                {
                    StartedIntents.Add(new Intent(intent));
                }
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(type))
            {
                throw new ActivityNotFoundException("Unable to find explicit activity class " + type.FullName);
            }
            var snapshot = new Intent(intent);
            UiThread.Post(() => Launch(type, snapshot));
        }

        private static void Launch(Type type, Intent intent)
        {
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var previous = CurrentActivity;
            Foreground = true;
            if (attribute?.LaunchMode == LaunchMode.SingleTask && Activities.FirstOrDefault(a => a.GetType() == type && !a.IsFinishing) is { } existing)
            {
                foreach (var above in Activities.SkipWhile(a => a != existing).Skip(1))
                {
                    Destroy(above);
                }
                existing.PerformNewIntent(intent);
                BringToFront(existing);
                return;
            }
            if (previous?.State == ActivityState.Resumed)
            {
                previous.PerformPause();
            }
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            lock (Gate)
            {
                ActivityStack.Add(activity);
            }
            activity.PerformCreate();
            if (!activity.IsFinishing)
            {
                activity.PerformStart(false);
            }
            if (!activity.IsFinishing)
            {
                activity.PerformPostCreate();
                activity.PerformResume();
            }
            if (previous != null && !activity.IsFinishing)
            {
                previous.PerformStop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    previous.Finish();
                }
            }
        }

        private static void BringToFront(Activity activity)
        {
            if (activity.State == ActivityState.Created)
            {
                activity.PerformStart(true);
            }
            if (activity.State == ActivityState.Started)
            {
                activity.PerformResume();
            }
        }

        /// <summary>Takes a finishing activity down and resumes the one below it.</summary>
        internal static void Destroy(Activity activity)
        {
            if (activity.State == ActivityState.Destroyed)
            {
                return;
            }
            var wasTop = CurrentActivity == activity || Activities.LastOrDefault() == activity;
            if (activity.State == ActivityState.Resumed)
            {
                activity.PerformPause();
            }
            if (activity.State == ActivityState.Started)
            {
                activity.PerformStop();
            }
            activity.PerformDestroy();
            lock (Gate)
            {
                ActivityStack.Remove(activity);
                DialogStack.RemoveAll(d => d.Context == activity);
            }
            var top = Activities.LastOrDefault(a => !a.IsFinishing);
            if (top == null)
            {
                Foreground = false;
            }
            else if (wasTop && Foreground)
            {
                BringToFront(top);
            }
        }

        /// <summary>Delivers a broadcast: to the receiver class the intent names, or to those whose [IntentFilter] has its action.</summary>
        internal static void SendBroadcast(Intent intent)
        {
            var app = AppResources.AppAssembly;
            var type = intent.Component?.Type;
            var receivers = type != null
                ? new[] { type }.Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t))
                : app.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract &&
                                            t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            foreach (var receiver in receivers.ToList())
            {
                var snapshot = new Intent(intent);
                UiThread.Post(() => ((BroadcastReceiver)Activator.CreateInstance(receiver)).OnReceive(Application.Context, snapshot));
            }
        }

        internal static void ShowDialog(Dialog dialog)
        {
            lock (Gate)
            {
                DialogStack.Remove(dialog);
                DialogStack.Add(dialog);
            }
        }

        internal static void DismissDialog(Dialog dialog)
        {
            lock (Gate)
            {
                DialogStack.Remove(dialog);
            }
        }

        // The user's actions. Each runs on the UI thread; wait with UiThread.WaitIdle afterwards.

        /// <summary>The back key: closes the context menu, cancels a cancelable dialog, else tells the activity.</summary>
        public static void Back() => UiThread.Run(() =>
        {
            if (ContextMenu != null)
            {
                ContextMenu = null;
            }
            else if (Dialog != null)
            {
                if (Dialog.Cancelable)
                {
                    Dialog.Cancel();
                }
            }
            else
            {
                CurrentActivity?.OnBackPressed();
            }
        });

        /// <summary>The home key: the app leaves the foreground; its activity is paused and stopped.</summary>
        public static void Home() => UiThread.Run(() =>
        {
            var top = CurrentActivity;
            if (top?.State == ActivityState.Resumed)
            {
                top.PerformPause();
            }
            if (top?.State == ActivityState.Started)
            {
                top.PerformStop();
            }
            Foreground = false;
        });

        /// <summary>Fires every set alarm once, as if its time had come.</summary>
        public static void FireAlarms() => UiThread.Run(() =>
        {
            List<AlarmManager.Alarm> alarms;
            lock (Gate)
            {
                alarms = Alarms.ToList();
            }
            foreach (var alarm in alarms)
            {
                alarm.Operation.Send();
            }
        });

        /// <summary>The boot broadcast to the receivers that ask for it.</summary>
        public static void Boot() => UiThread.Run(() => SendBroadcast(new Intent(Intent.ActionBootCompleted)));

        /// <summary>Taps a posted notification: sends its content intent; auto-cancel ones go away.</summary>
        public static void TapNotification(int id) => UiThread.Run(() =>
        {
            Notification notification;
            lock (Gate)
            {
                if (!Notifications.TryGetValue(id, out notification))
                {
                    throw new ArgumentException("No notification " + id);
                }
                if (notification.AutoCancel)
                {
                    Notifications.Remove(id);
                }
            }
            notification.ContentIntent?.Send();
        });

        /// <summary>Chooses an item of the current activity's options menu.</summary>
        public static bool SelectOptionsItem(int itemId) => UiThread.Run(() =>
        {
            var activity = CurrentActivity;
            var item = activity?.OptionsMenu?.FindItem(itemId);
            return item != null && item.IsVisible && item.IsEnabled && activity.PerformOptionsItemSelected(item);
        });

        /// <summary>Chooses an item of the open context menu.</summary>
        public static bool SelectContextItem(int itemId) => UiThread.Run(() =>
        {
            var menu = ContextMenu as Menu;
            var item = menu?.FindItem(itemId);
            ContextMenu = null;
            return item != null && item.IsVisible && item.IsEnabled && menu.Owner is Activity activity && activity.PerformContextItemSelected(item);
        });

        /// <summary>The context handed out when the app has neither an Application nor an activity.</summary>
        internal static Context SystemContext { get; } = new PlainContext();

        private sealed class PlainContext : Context
        {
        }
    }
}
