/*
 * Stores the app's settings in Android's default shared preferences. Each property reads its own
 * key with a fallback default, and each setter writes through a new editor and commits at once.
 * Values are kept as strings or longs: connection types as "wifi" or "any", font size as "small",
 * "normal" or "large", counts and minutes as digit strings, and timestamps as tick counts.
 * Properties do not depend on each other, so they can be read or set in any order after
 * construction.
 */
using System;
using System.Linq;
using System.Text;
using Android.Content;
using MySites.Core.Interfaces;
using Android.Preferences;
using MySites.Core.Enums;
using System.Globalization;

namespace MySites.Android
{
    public class AppSettingsManager : IAppSettings
    {
        /// <summary>
        /// Fetched once in the constructor, and used by every property to read and write.
        /// </summary>
        ISharedPreferences _prefManager;

        public AppSettingsManager(Context context)
        {
            _prefManager = PreferenceManager.GetDefaultSharedPreferences(context);
        }
        public int NumberOfEntriesToKeep
        {
            // The count is kept as a string and parsed on each read. With no stored value it is
            // 10.
            get { return Convert.ToInt32(_prefManager.GetString("keep_entries_count", "10")); }
            set
            {
                ISharedPreferencesEditor editor = _prefManager.Edit();
                // Invariant formatting keeps the stored digits independent of the device culture.
                editor.PutString("keep_entries_count", value.ToString(NumberFormatInfo.InvariantInfo));
                // Commit writes synchronously, so the new value is stored before the setter
                // returns.
                editor.Commit();
            }
        }

        public NetworkConnectionType DownloadFeedsInBackground
        {
            get {
                string selectedValue = _prefManager.GetString("sync_connection", "wifi");
                // Only the exact string "any" means Any. A missing key or any other string yields
                // WiFi.
                return selectedValue == "any" ? NetworkConnectionType.Any : NetworkConnectionType.WiFi; }
            set
            {
                string selectedValue = "wifi";
                // Every value other than Any, including undefined enum numbers, is stored as
                // "wifi".
                if (value ==  NetworkConnectionType.Any)
                    selectedValue = "any";
                
                ISharedPreferencesEditor editor = _prefManager.Edit();
                editor.PutString("sync_connection", selectedValue);
                editor.Commit();
            }
        }

        public NetworkConnectionType DownloadImages
        {
            get {
                // Same mapping as the background download setting, but kept under its own key.
                string selectedValue = _prefManager.GetString("show_images", "wifi");
                return selectedValue == "any" ? NetworkConnectionType.Any : NetworkConnectionType.WiFi;
            }
            set
            {
                string selectedValue = "wifi";
                if (value ==  NetworkConnectionType.Any)
                    selectedValue = "any";
                
                ISharedPreferencesEditor editor = _prefManager.Edit();
                editor.PutString("show_images", selectedValue);
                editor.Commit();
            }
        }

        public bool ShowNotifications
        {
            get { return _prefManager.GetBoolean("show_notification", true); }
            set 
            {
                ISharedPreferencesEditor editor = _prefManager.Edit();
                editor.PutBoolean("show_notification", value);
                editor.Commit();
            }
        }

        public bool ShowNewEntriesOnly
        {
            get { return _prefManager.GetBoolean("show_only_new_items", true); }
            set 
            {
                ISharedPreferencesEditor editor = _prefManager.Edit();
                editor.PutBoolean("show_only_new_items", value);
                editor.Commit();
            }
        }

        public string ApplicationLanguage
        {
            get { return _prefManager.GetString("app_language", "en"); }
            set
            {
                ISharedPreferencesEditor editor = _prefManager.Edit();
                editor.PutString("app_language", value);
                editor.Commit();
            }
        }

        public string CatalogLanguage
        {
            // The default is null, so callers get null until a catalog language has been stored.
            get { return _prefManager.GetString("catalog_language", null); }
            set
            {
                ISharedPreferencesEditor editor = _prefManager.Edit();
                editor.PutString("catalog_language", value);
                editor.Commit();
            }
        }

        private DateTime _lastUpdatedTime;
        public TimeSpan SyncFrequency
        {
            // Stored minutes become a TimeSpan. With no value the default "30" gives 30 minutes.
            get { return TimeSpan.FromMinutes(Convert.ToInt32( _prefManager.GetString("sync_network","30"))); }
            set
            {
                ISharedPreferencesEditor editor = _prefManager.Edit();
                // TotalMinutes is cut to a whole number. For example, 1 h 30 min 45 s is stored as
                // "90" and reads back as 90 minutes.
                editor.PutString("sync_network", ((int)value.TotalMinutes).ToString(NumberFormatInfo.InvariantInfo));
                editor.Commit();
            }
        }

        public DateTime LastUpdatedTime
        {
            get
            {
                // When nothing is stored, the default is the current UTC time, so an unset value
                // reads as just updated. The ticks read back are always marked Utc.
                return new DateTime(_prefManager.GetLong("last_updated_time", DateTime.UtcNow.Ticks), DateTimeKind.Utc);
            }
            set
            {
                ISharedPreferencesEditor editor = _prefManager.Edit();
                // Ticks are written without conversion, so a local-time value reads back as the
                // same clock reading marked as UTC.
                editor.PutLong("last_updated_time", value.Ticks);
                editor.Commit();
            }
        }

        public DateTime LastNewVersionCheck
        {
            get
            {
                // When nothing is stored, the default is two days before now, so an unset check
                // time already looks two days old.
                return new DateTime(_prefManager.GetLong("last_new_version_check_time", DateTime.UtcNow.AddDays(-2).Ticks), DateTimeKind.Utc);
            }
            set
            {
                ISharedPreferencesEditor editor = _prefManager.Edit();
                editor.PutLong("last_new_version_check_time", value.Ticks);
                editor.Commit();
            }
        }

        public StoryFontSize FontSize
        {
            get 
            {
                // Any stored string outside the three known names falls to Normal.
                switch (_prefManager.GetString("story_font_size", "normal"))
                {
                    case "small":
                        return StoryFontSize.Small;
                    case "normal":
                        return StoryFontSize.Normal;
                    case "large":
                        return StoryFontSize.Large;
                    default:
                        return StoryFontSize.Normal;
                }
            }
            set
            {
                string selectedValue;
                // The default branch stores undefined enum values as "normal", matching the
                // getter's fallback.
                switch (value)
                {
                    case StoryFontSize.Small:
                        selectedValue = "small";
                        break;
                    case StoryFontSize.Normal:
                        selectedValue = "normal";
                        break;
                    case StoryFontSize.Large:
                        selectedValue = "large";
                        break;
                    default:
                        selectedValue = "normal";
                        break;
                }
                ISharedPreferencesEditor editor = _prefManager.Edit();
                editor.PutString("story_font_size", selectedValue);
                editor.Commit();
            }
        } 
    }
}
