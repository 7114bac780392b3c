// Stand-in for the system services of Android.App (Mono.Android): notifications, alarms, pending
// intents and the running-tasks query, all kept by the stand-in's Phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;

namespace Android.App
{
    public class Notification : Java.Lang.Object
    {
        public int SmallIcon { get; internal set; }

        public string ContentTitle { get; internal set; }

        public string ContentText { get; internal set; }

        public bool AutoCancel { get; internal set; }

        public PendingIntent ContentIntent { get; internal set; }

        public int Defaults { get; internal set; }
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4,
        All = -1,
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>Posts a notification; one with the same id is replaced.</summary>
        public void Notify(int id, Notification notification)
        {
            lock (Phone.Notifications)
            {
                Phone.Notifications[id] = notification;
            }
        }

        public void Cancel(int id)
        {
            lock (Phone.Notifications)
            {
                Phone.Notifications.Remove(id);
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x8000000,
    }

    /// <summary>
    /// A kept intent for later: equal when kind, request code and Intent.filterEquals agree; the
    /// intent is a copy taken when it was made (UpdateCurrent replaces its extras).
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly bool _activity;
        private readonly int _requestCode;

        private PendingIntent(bool activity, int requestCode, Intent intent)
        {
            _activity = activity;
            _requestCode = requestCode;
            Intent = intent;
        }

        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(true, requestCode, intent, flags);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(false, requestCode, intent, flags);

        private static PendingIntent Get(bool activity, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (Phone.PendingIntents)
            {
                var existing = Phone.PendingIntents.FirstOrDefault(p => p._activity == activity && p._requestCode == requestCode && p.Intent.FilterEquals(intent));
                if (existing != null && flags.HasFlag(PendingIntentFlags.CancelCurrent))
                {
                    existing.Cancel();
                    existing = null;
                }
                if (existing != null || flags.HasFlag(PendingIntentFlags.NoCreate))
                {
                    if (existing != null && flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                    {
                        existing.Intent = new Intent(intent);
                    }
                    return existing;
                }
                var created = new PendingIntent(activity, requestCode, new Intent(intent));
                Phone.PendingIntents.Add(created);
                return created;
            }
        }

        /// <summary>Ends this pending intent: it no longer matches, and its alarms are dropped.</summary>
        public void Cancel()
        {
            lock (Phone.PendingIntents)
            {
                Phone.PendingIntents.Remove(this);
            }
            lock (Phone.Alarms)
            {
                Phone.Alarms.RemoveAll(a => a.Operation == this);
            }
        }

        /// <summary>Performs the kept operation: starts the activity or sends the broadcast.</summary>
        public void Send()
        {
            if (_activity)
            {
                Phone.StartActivity(Intent);
            }
            else
            {
                Phone.SendBroadcast(Intent);
            }
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3,
    }

    public class AlarmManager : Java.Lang.Object
    {
        /// <summary>Drops the alarms set with this pending intent (or an equal one).</summary>
        public void Cancel(PendingIntent operation)
        {
            lock (Phone.Alarms)
            {
                Phone.Alarms.RemoveAll(a => a.Operation == operation);
            }
        }

        /// <summary>Sets a repeating alarm, replacing one set with the same pending intent.</summary>
        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            lock (Phone.Alarms)
            {
                Phone.Alarms.RemoveAll(a => a.Operation == operation);
                Phone.Alarms.Add(new Alarm(type, triggerAtMillis, intervalMillis, operation));
            }
        }

        public sealed class Alarm
        {
            internal Alarm(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
            {
                Type = type;
                TriggerAtMillis = triggerAtMillis;
                IntervalMillis = intervalMillis;
                Operation = operation;
            }

            public AlarmType Type { get; }

            public long TriggerAtMillis { get; }

            public long IntervalMillis { get; }

            public PendingIntent Operation { get; }
        }
    }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>The top task: the app's current activity while in the foreground, else the launcher.</summary>
        public IList<RunningTaskInfo> GetRunningTasks(int maxNum)
        {
            var top = Phone.Foreground ? Phone.CurrentActivity : null;
            var component = top != null ? new ComponentName(top.GetType()) : new ComponentName("com.android.launcher", "com.android.launcher.Launcher");
            return new List<RunningTaskInfo> { new RunningTaskInfo(component) }.Take(maxNum).ToList();
        }

        public class RunningTaskInfo : Java.Lang.Object
        {
            internal RunningTaskInfo(ComponentName topActivity)
            {
                TopActivity = topActivity;
            }

            public ComponentName TopActivity { get; }
        }
    }
}
