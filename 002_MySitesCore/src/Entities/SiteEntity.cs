/*
 * Represents a followed site as an SQLite row: host, display name, icon, CMS type, list order, an
 * OAuth token pair and a cached forum unread count. HasPrivateMessages is derived from
 * AccessToken, so clearing the token switches messages off. Each of the two async helpers opens
 * and disposes its own Database to read this site's feeds.
 */
using System;
using System.Threading.Tasks;
using MySites.Core.CmsStuff;
using SQLite;

namespace MySites.Core.Entities
{
    /// <summary>
    /// A site the user follows. Private messages are on while an access token is held.
    /// </summary>
    public class SiteEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string HostName { get; set; }

        public string DisplayName { get; set; }

        [Ignore]
        public Uri FaviconUrl
        {
            get { return FaviconUrlAsString.ToUri(); }
            set { FaviconUrlAsString = value == null ? null : value.ToString(); }
        }

        public string FaviconUrlAsString { get; set; }

        public CmsType CmsType { get; set; }

        public bool ShowNotificationsOnNewItems { get; set; }

        public int PositionInList { get; set; }

        public string AccessToken { get; set; }

        public string AccessTokenSecret { get; set; }

        /// <summary>
        /// Forum topics with new posts, as last counted by Database.SetForumUnreadItemsCountAsync.
        /// </summary>
        public int ForumUnreadItemsCount { get; set; }

        public bool HasPrivateMessages
        {
            // An empty string counts the same as null: no private messages.
            get { return !string.IsNullOrEmpty(AccessToken); }
        }

        /// <summary>
        /// Hosts that differ only in letter case count as the same site; a null argument gives
        /// false.
        /// </summary>
        public bool CompareHostName(SiteEntity site)
        {
            return site != null && string.Equals(HostName, site.HostName, StringComparison.OrdinalIgnoreCase);
        }

        public async Task<RssFeed> GetForumFeedAsync()
        {
            // The await sits inside the using block, so the connection is disposed only after the
            // query has finished.
            using (var db = new Database())
            {
                return await db.GetExistingForumFeedAsync(this).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns the first feed with IsActive set, in the order the database lists them, or null
        /// when none is active.
        /// </summary>
        public async Task<RssFeed> GetFirstActiveFeedAsync()
        {
            using (var db = new Database())
            {
                var feeds = await db.GetRssFeedsForSiteAsync(this).ConfigureAwait(false);
                return feeds.Find(x => x.IsActive);
            }
        }
    }
}
