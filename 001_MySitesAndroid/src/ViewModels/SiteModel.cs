using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MySites.Core;
using MySites.Core.Entities;
using Newtonsoft.Json;

namespace MySites.Android.ViewModels
{
    /// <summary>
    /// One site of the sites list: the site, its icon, its active feeds and its new items (unread
    /// entries of its active feeds, unread received messages and forum topics with new posts).
    /// Travels as JSON to the site's feeds list.
    /// </summary>
    public class SiteModel : BaseModel
    {
        private SiteEntity _site;
        private int _totalNewItemsCount;

        public SiteModel()
            : base(null, null)
        {
        }

        public SiteModel(BaseActivity context, SiteEntity site)
            : base(context, site.FaviconUrl)
        {
            _site = site;
        }

        public SiteEntity Site
        {
            get { return _site; }
            set
            {
                _site = value;
                OnPropertyChanged("SiteDisplayName");
            }
        }

        public int TotalNewItemsCount
        {
            get { return _totalNewItemsCount; }
            set { SetProperty(ref _totalNewItemsCount, value); }
        }

        public int ActiveFeedsCount { get; set; }

        /// <summary>
        /// Unread entries and unread messages, the part the combined news feed shows.
        /// </summary>
        [JsonIgnore]
        public int NewEntriesCount { get; private set; }

        /// <summary>
        /// The site's active feeds, followed by its private messages as a feed of module type
        /// PrivateMessages when it has them.
        /// </summary>
        public async Task<List<RssFeed>> GetActiveFeedsAsync(Database db)
        {
            var feeds = (await db.GetRssFeedsForSiteAsync(Site)).Where(x => x.IsActive).ToList();
            if (Site.HasPrivateMessages)
            {
                feeds.Add(new RssFeed { SiteId = Site.Id, ModuleType = ModuleType.PrivateMessages });
            }
            return feeds;
        }

        /// <summary>
        /// A feed's unread entries; the forum's topics with new posts; the unread received messages.
        /// </summary>
        public async Task<int> GetNewItemsCountAsync(Database db, RssFeed feed)
        {
            switch (feed.ModuleType)
            {
                case ModuleType.Forum:
                    return Site.ForumUnreadItemsCount;
                case ModuleType.PrivateMessages:
                    return (await db.GetPrivateMessagesAsync(Site)).Count(x => x.MessageStatus == MessageStatus.ReceivedNotRead);
                default:
                    return (await db.GetItemsForFeedAsync(feed)).Count(x => !x.IsRead);
            }
        }

        /// <summary>
        /// Reads the site again from the database, then its active feeds and new items.
        /// </summary>
        public async Task UpdateCountsAsync()
        {
            using (var db = new Database())
            {
                Site = await db.GetSiteByIdAsync(Site.Id) ?? Site;
                var feeds = await GetActiveFeedsAsync(db);
                var newEntriesCount = 0;
                var forumCount = 0;
                foreach (var feed in feeds)
                {
                    var count = await GetNewItemsCountAsync(db, feed);
                    if (feed.ModuleType == ModuleType.Forum)
                    {
                        forumCount += count;
                    }
                    else
                    {
                        newEntriesCount += count;
                    }
                }

                ActiveFeedsCount = feeds.Count(x => x.ModuleType != ModuleType.PrivateMessages);
                NewEntriesCount = newEntriesCount;
                TotalNewItemsCount = newEntriesCount + forumCount;
            }
        }
    }
}
