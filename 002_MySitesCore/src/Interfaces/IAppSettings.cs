/*
 * User settings: how many entries to keep, which network allows feed and image downloads,
 * notifications, showing only new entries, and the interface language.
 */
using MySites.Core.Enums;

namespace MySites.Core.Interfaces
{
    public interface IAppSettings
    {
        int NumberOfEntriesToKeep { get; set; }
        NetworkConnectionType DownloadFeedsInBackground { get; set; }
        NetworkConnectionType DownloadImages { get; set; }
        bool ShowNotifications { get; set; }
        bool ShowNewEntriesOnly { get; set; }
        string ApplicationLanguage { get; set; }
    }
}
