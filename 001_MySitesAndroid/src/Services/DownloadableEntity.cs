namespace MySites.Android.Services
{
    /// <summary>
    /// What DownloadNewEntriesManager downloads: a whole site, or one of its parts.
    /// </summary>
    public enum DownloadableEntity
    {
        Site,
        RssFeed,
        PrivateMessages,
        Forum
    }

    /// <summary>
    /// One download of DownloadNewEntriesManager. FeedId is set for a feed only; SiteId always.
    /// </summary>
    public class DownloadTaskInfo
    {
        public DownloadableEntity Entity { get; set; }

        public int FeedId { get; set; }

        public int SiteId { get; set; }
    }
}
