/*
 * Settings screen built from three preference XML resources, shown in the order they are added.
 * Five preferences get summaries showing their current value through PrefChangeListener. From
 * OnPostCreate or OnRestart until OnStop, the activity listens to shared-preference changes. When
 * sync_network changes, it reschedules the background sync alarm. Each known key is published
 * through EventsManager under a setting name, together with the value read back from
 * AppSettingsManager.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Preferences;
using MySites.Android.Services;
using MySites.Core.Enums;


namespace MySites.Android.Views
{
	[Activity(Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class AppSettingsView : PreferenceActivity, ISharedPreferencesOnSharedPreferenceChangeListener
	{
		/// <summary>
		/// Read in OnSharedPreferenceChanged to get each changed setting's typed value.
		/// </summary>
		private AppSettingsManager _appSettingsManager;

		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
			AddPreferencesFromResource(Resource.Xml.AppSettings);
			AddPreferencesFromResource(Resource.Xml.PersonalFormat);
			AddPreferencesFromResource(Resource.Xml.ContentAndNotifications);
			BindPrefSummaryToValue(FindPreference("keep_entries_count"));
			BindPrefSummaryToValue(FindPreference("show_images"));
			BindPrefSummaryToValue(FindPreference("story_font_size"));
			BindPrefSummaryToValue(FindPreference("sync_network"));
			BindPrefSummaryToValue(FindPreference("sync_connection"));
			// Registered here and again in OnRestart, unregistered in OnStop; the
			// OnSharedPreferenceChanged events below come only while this listener is registered.
			PreferenceManager.GetDefaultSharedPreferences(this).RegisterOnSharedPreferenceChangeListener(this);
			_appSettingsManager = new AppSettingsManager(this);
			using (var analytics = new Analytics(this))
			{
				analytics.SendView("Настройки приложения");
			}
		}

		public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
		{
			// sync_network is handled twice: the alarm is rescheduled here, and the switch below
			// also publishes it as SyncFrequency.
			if (key == "sync_network")
			{
				var alarmIntent = new Intent(this, typeof (AlarmReceiver));
				// Request code 0 with UpdateCurrent returns the same PendingIntent each time, so
				// Cancel removes the alarm set earlier before a new one is set.
				var pendingIntent = PendingIntent.GetBroadcast(this, 0, alarmIntent, PendingIntentFlags.UpdateCurrent);
				// Stored as a string count of minutes, default "30", where -1 turns syncing off.
				// For example, "60" fires first one minute from now, then about every 60*1000*60 =
				// 3,600,000 ms, and the system may batch it.
				var minutes = Convert.ToInt32(PreferenceManager.GetDefaultSharedPreferences(this).GetString("sync_network", "30"), NumberFormatInfo.InvariantInfo);
				var alarmManager = (AlarmManager) GetSystemService(AlarmService);
				alarmManager.Cancel(pendingIntent);
				if (minutes != -1)
					alarmManager.SetInexactRepeating(AlarmType.ElapsedRealtimeWakeup, SystemClock.ElapsedRealtime() + 60 * 1000, minutes*1000*60, pendingIntent);
			}
			// Keys not listed publish no event.
			switch (key)
			{
				case "keep_entries_count":
					EventsManager.Instance.SendAppSettingsChanged("NumberOfEntriesToKeep", _appSettingsManager.NumberOfEntriesToKeep);
					break;
				case "sync_connection":
					EventsManager.Instance.SendAppSettingsChanged("DownloadFeedsInBackground", _appSettingsManager.DownloadFeedsInBackground);
					break;
				case "show_images":
					EventsManager.Instance.SendAppSettingsChanged("DownloadImages", _appSettingsManager.DownloadImages);
					break;
				case "show_only_new_items":
					EventsManager.Instance.SendAppSettingsChanged("ShowNewEntriesOnly", _appSettingsManager.ShowNewEntriesOnly);
					break;
				case "app_language":
					EventsManager.Instance.SendAppSettingsChanged("ApplicationLanguage", _appSettingsManager.ApplicationLanguage);
					break;
				case "catalog_language":
					EventsManager.Instance.SendAppSettingsChanged("CatalogLanguage", _appSettingsManager.CatalogLanguage);
					break;
				case "sync_network":
					EventsManager.Instance.SendAppSettingsChanged("SyncFrequency", _appSettingsManager.SyncFrequency);
					break;
				case "story_font_size":
					EventsManager.Instance.SendAppSettingsChanged("FontSize", _appSettingsManager.FontSize);
					break;
			}
		}

		/// <summary>
		/// Calls the listener once at bind time with the stored string, or "" if none, so the
		/// summary is filled before the user changes anything.
		/// </summary>
		private static void BindPrefSummaryToValue(Preference preference)
		{
			var prefChangeListener = new PrefChangeListener();
			preference.OnPreferenceChangeListener = prefChangeListener;
			prefChangeListener.OnPreferenceChange(preference, PreferenceManager.GetDefaultSharedPreferences(preference.Context).GetString(preference.Key, ""));
		}

		protected override void OnRestart()
		{
			base.OnRestart();
			PreferenceManager.GetDefaultSharedPreferences(this).RegisterOnSharedPreferenceChangeListener(this);
		}

		protected override void OnStop()
		{
			// Unregistered before base.OnStop so no change events arrive while the screen is
			// stopped.
			PreferenceManager.GetDefaultSharedPreferences(this).UnregisterOnSharedPreferenceChangeListener(this);
			base.OnStop();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
			this.OverridePendingTransition(Resource.Animation.activity_in_back, Resource.Animation.activity_in_forward);
		}
	}

	/// <summary>
	/// Returns true in every case, so each change is saved.
	/// </summary>
	public class PrefChangeListener : Java.Lang.Object, Preference.IOnPreferenceChangeListener
	{
		public bool OnPreferenceChange(Preference preference, Java.Lang.Object value)
		{
			var stringValue = value.ToString();

			var listPreference = preference as ListPreference;
			if (listPreference != null)
			{
				// FindIndexOfValue gives -1 for a value not among the entry values. The summary
				// then becomes null, so a stored "" with no matching value shows a blank summary.
				var prefIndex = listPreference.FindIndexOfValue(stringValue);
				string entry = null;
				if (prefIndex >= 0)
				{
					var entries = listPreference.GetEntries();
					entry = entries[prefIndex];
				}
				listPreference.Summary = entry;
			}
			else
			{
				// Non-list preferences show the raw stored string.
				preference.Summary = stringValue;
			}
			return true;
		}
	}
}
