using System.Collections.Generic;
using MySites.Core.Entities;

namespace MySites.Core.CmsStuff
{
    /// <summary>
    /// Feeds found for a site (unsaved, URLs may repeat) and the unsaved site they belong to.
    /// </summary>
    public class FeedsDetectionResult
    {
        public List<RssFeed> DownloadedFeeds { get; set; }

        public SiteEntity SiteInfo { get; set; }
    }
}
