/*
 * Simple data holders. DownloadResult pairs a site and module type with its count of new items,
 * and FeedInfo describes one feed by id, site, URL string and module type.
 */
using MySites.Core.Entities;

namespace MySites.Android.Services
{
    struct DownloadResult
    {
        public int SiteId { get; set; }
        public int NewItemsCount { get; set; }
        public ModuleType ModuleType { get; set; }
    }

    class FeedInfo
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public string FeedUrlAsString { get; set; }
        public ModuleType ModuleType { get; set; }
    }
}
