/*
 * When the device finishes booting, reschedules the repeating AlarmReceiver broadcast from the
 * "sync_network" preference, read as minutes with a default of "30". A value of -1 leaves the
 * alarm cancelled.
 */
using System;
using System.Text;
using Android.Content;
using Android.OS;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Preferences;
using System.Globalization;

namespace MySites.Android.Services
{
	[BroadcastReceiver(Enabled = true, Exported = true)]
	[IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
	public class BootCompletedReceiver : BroadcastReceiver
	{
		override public void OnReceive(Context context, Intent intent)
		{
			if (intent.Action == "android.intent.action.BOOT_COMPLETED")
			{
				string syncNetwork = PreferenceManager.GetDefaultSharedPreferences(context)
						.GetString("sync_network", "30");

				// A non-numeric preference string makes this throw a FormatException.
				int syncInterval = Convert.ToInt32(syncNetwork, NumberFormatInfo.InvariantInfo);

				Intent alarmIntent = new Intent(context, typeof(AlarmReceiver));
				PendingIntent pending = PendingIntent.GetBroadcast(context, 0, alarmIntent, PendingIntentFlags.CancelCurrent);
				AlarmManager alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);

				// Clears any alarm already set, so that at most one schedule is active.
				alarmManager.Cancel(pending);

				if (syncInterval != -1) // ничего не делаем, если обновлится вручную
				{
					// The first alarm fires one minute from now, then repeats every syncInterval
					// minutes. For example, 30 gives 1,800,000 ms. The system may shift or batch
					// inexact repeats.
					alarmManager.SetInexactRepeating(AlarmType.ElapsedRealtimeWakeup,
						SystemClock.ElapsedRealtime() + 60 * 1000,
						syncInterval * 1000 * 60, pending);
				}
			}
		}
	}
}
