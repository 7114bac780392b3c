using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MySites.Core.Entities;
using SQLite;
using SQLite.Net.Interop;

namespace MySites.Core
{
    /// <summary>
    /// The app's SQLite database. Initialize once per process; each instance opens its own
    /// connection, and the work of all instances runs one call at a time off the caller's thread.
    /// </summary>
    public class Database : IDisposable
    {
        private static readonly object DbLock = new object();
        private static ISQLitePlatform _platform;

        /// <summary>
        /// Null until Initialize.
        /// </summary>
        public static SQLiteConnectionString SqLiteConnectionString { get; private set; }

        public static void Initialize(ISQLitePlatform platform, string databasePath)
        {
            _platform = platform;
            SqLiteConnectionString = new SQLiteConnectionString(databasePath,
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true);
        }

        public Database()
        {
            Connection = _platform.Open(SqLiteConnectionString);
        }

        public SQLiteConnection Connection { get; private set; }

        public void Dispose()
        {
            Connection.Dispose();
        }

        private Task<T> Run<T>(Func<SQLiteConnection, T> work)
        {
            return Task.Run(() =>
            {
                lock (DbLock)
                {
                    return work(Connection);
                }
            });
        }

        private Task Run(Action<SQLiteConnection> work)
        {
            return Run(c =>
            {
                work(c);
                return true;
            });
        }

        public Task CreateAllTablesAsync()
        {
            return Run(c => c.CreateTables(CreateFlags.None, typeof(SiteEntity), typeof(RssFeed), typeof(RssFeedItem),
                typeof(FavoritedItem), typeof(PrivateMessage), typeof(ForumTopicLastComment)));
        }

        #region Sites and feeds
        public Task<List<SiteEntity>> GetAllSitesAsync()
        {
            return Run(c => c.Query<SiteEntity>("SELECT * FROM SiteEntity ORDER BY PositionInList"));
        }

        public Task<SiteEntity> GetSiteByIdAsync(int siteId)
        {
            return Run(c => c.Find<SiteEntity>(siteId));
        }

        public Task SaveSiteAsync(SiteEntity site)
        {
            return Run(c => c.Update(site));
        }

        /// <summary>
        /// Stores the site (setting its Id), its feeds and their items. A forum feed's items are
        /// not stored: their number becomes the site's forum unread count.
        /// </summary>
        public Task SaveNewSiteAsync(SiteEntity site, List<RssFeed> feeds)
        {
            return Run(c => c.RunInTransaction(() =>
            {
                var forumFeed = feeds.FirstOrDefault(x => x.ModuleType == ModuleType.Forum);
                site.ForumUnreadItemsCount = forumFeed != null ? forumFeed.Items.Count : 0;
                c.Insert(site);
                InsertFeeds(c, site, feeds);
            }));
        }

        /// <summary>
        /// Adds feeds, with their items, to a stored site.
        /// </summary>
        public Task SaveFeedsForSiteAsync(SiteEntity site, List<RssFeed> feeds)
        {
            return Run(c => c.RunInTransaction(() => InsertFeeds(c, site, feeds)));
        }

        private static void InsertFeeds(SQLiteConnection c, SiteEntity site, IEnumerable<RssFeed> feeds)
        {
            foreach (var feed in feeds)
            {
                feed.SiteId = site.Id;
                c.Insert(feed);
                if (feed.ModuleType == ModuleType.Forum)
                {
                    continue;
                }

                // As when a feed is downloaded: untitled items are left out, and when no item has
                // a date they get one minute apart from now, in feed order.
                var items = feed.Items.Where(x => !string.IsNullOrWhiteSpace(x.Title)).ToList();
                var undated = items.All(x => x.PubDateTime == DateTime.MinValue);
                var pubDate = DateTime.UtcNow;
                foreach (var item in items)
                {
                    item.FeedId = feed.Id;
                    item.SiteId = site.Id;
                    item.ModuleType = feed.ModuleType;
                    if (undated)
                    {
                        item.PubDateTime = pubDate;
                        pubDate = pubDate.AddMinutes(-1);
                    }
                }
                c.InsertAll(items, false);
            }
        }

        /// <summary>
        /// Deletes the site with its feeds, their items, its private messages and its forum state.
        /// </summary>
        public Task RemoveSiteAsync(SiteEntity site)
        {
            return Run(c => c.RunInTransaction(() =>
            {
                c.Execute("DELETE FROM RssFeedItem WHERE SiteId = ?", site.Id);
                c.Execute("DELETE FROM RssFeed WHERE SiteId = ?", site.Id);
                c.Execute("DELETE FROM PrivateMessage WHERE SiteId = ?", site.Id);
                c.Execute("DELETE FROM ForumTopicLastComment WHERE SiteId = ?", site.Id);
                c.Execute("DELETE FROM SiteEntity WHERE Id = ?", site.Id);
            }));
        }

        public Task<List<RssFeed>> GetRssFeedsForSiteAsync(SiteEntity site)
        {
            return Run(c => c.Query<RssFeed>("SELECT * FROM RssFeed WHERE SiteId = ?", site.Id));
        }

        public Task<RssFeed> GetExistingForumFeedAsync(SiteEntity site)
        {
            return Run(c => c.FindWithQuery<RssFeed>("SELECT * FROM RssFeed WHERE SiteId = ? AND ModuleType = ?", site.Id, (int)ModuleType.Forum));
        }

        public Task<RssFeed> GetFeedByIdAsync(int feedId)
        {
            return Run(c => c.Find<RssFeed>(feedId));
        }

        public Task<RssFeed> GetFeedByUrlAsync(string feedUrl)
        {
            return Run(c => c.FindWithQuery<RssFeed>("SELECT * FROM RssFeed WHERE FeedUrlAsString = ?", feedUrl));
        }

        public Task<IEnumerable<string>> GetAllFeedUrlsAsync()
        {
            return Run<IEnumerable<string>>(c => c.QueryScalars<string>("SELECT FeedUrlAsString FROM RssFeed"));
        }

        public Task UpdateRssFeedsAsync(IEnumerable<RssFeed> feeds)
        {
            return Run(c => c.UpdateAll(feeds.ToList()));
        }
        #endregion

        #region Feed items
        public Task<IEnumerable<RssFeedItem>> GetItemsForFeedAsync(RssFeed feed)
        {
            return Run<IEnumerable<RssFeedItem>>(c => c.Query<RssFeedItem>("SELECT * FROM RssFeedItem WHERE FeedId = ?", feed.Id));
        }

        /// <summary>
        /// Only Guid and PubDateTime are read.
        /// </summary>
        public Task<List<RssFeedItem>> GetFeedItemsInfoForFeedAsync(RssFeed feed)
        {
            return Run(c => c.Query<RssFeedItem>("SELECT Guid, PubDateTime FROM RssFeedItem WHERE FeedId = ?", feed.Id));
        }

        /// <summary>
        /// Inserts the items and sets their Id; returns how many were inserted.
        /// </summary>
        public Task<int> SaveRssFeedItemsAsync(List<RssFeedItem> items)
        {
            return Run(c => c.InsertAll(items));
        }

        /// <summary>
        /// Keeps the newest numberOfEntriesToKeep items of the feed by date and deletes the rest.
        /// </summary>
        public Task<RemovedEntriesResult> RemoveOldRssItemsForFeedAsync(RssFeed feed, int numberOfEntriesToKeep)
        {
            return Run(c =>
            {
                var result = new RemovedEntriesResult();
                c.RunInTransaction(() =>
                {
                    var items = c.Query<RssFeedItem>("SELECT Id, IsRead FROM RssFeedItem WHERE FeedId = ? ORDER BY PubDateTime DESC, Id DESC", feed.Id);
                    foreach (var item in items.Take(numberOfEntriesToKeep))
                    {
                        result.KeptEntriesIds.Add(item.Id);
                    }
                    foreach (var item in items.Skip(result.KeptEntriesIds.Count))
                    {
                        c.Execute("DELETE FROM RssFeedItem WHERE Id = ?", item.Id);
                        if (!item.IsRead)
                        {
                            result.DeletedUnreadEntriesCount++;
                        }
                    }
                });
                return result;
            });
        }

        public Task UpdateRssFeedItemAsync(RssFeedItem item)
        {
            return Run(c => c.Update(item));
        }

        public Task MarkItemsAsReadForFeedAsync(RssFeed feed)
        {
            return Run(c => c.Execute("UPDATE RssFeedItem SET IsRead = 1 WHERE FeedId = ?", feed.Id));
        }
        #endregion

        #region Favourites
        /// <summary>
        /// Newest first.
        /// </summary>
        public Task<IEnumerable<FavoritedItem>> GetFavoritedItemsAsync()
        {
            return Run<IEnumerable<FavoritedItem>>(c => c.Query<FavoritedItem>("SELECT * FROM FavoritedItem ORDER BY Id DESC"));
        }

        public Task<FavoritedItem> GetFavoritedItemByIdAsync(int id)
        {
            return Run(c => c.Find<FavoritedItem>(id));
        }

        /// <summary>
        /// Stores the favourite (setting its Id) and flags the feed items with its address.
        /// </summary>
        public Task AddNewFavoritedItemAsync(FavoritedItem item)
        {
            return Run(c => c.RunInTransaction(() =>
            {
                c.Insert(item);
                c.Execute("UPDATE RssFeedItem SET IsInFavorites = 1 WHERE ItemContentUrlAsString = ?", item.ContentUrlAsString);
            }));
        }

        /// <summary>
        /// Deletes the favourite matching the item's module type and address (its Id may be a feed
        /// item's), clears the flag on the feed items with that address and returns one of them,
        /// preferably the one with the item's Id; null when none is stored.
        /// </summary>
        public Task<RssFeedItem> RemoveFavoritedItemAsync(FavoritedItem item)
        {
            return Run(c =>
            {
                List<RssFeedItem> feedItems = null;
                c.RunInTransaction(() =>
                {
                    c.Execute("DELETE FROM FavoritedItem WHERE ContentUrlAsString IS ? AND ModuleType = ?", item.ContentUrlAsString, (int)item.ModuleType);
                    feedItems = c.Query<RssFeedItem>("SELECT * FROM RssFeedItem WHERE ItemContentUrlAsString = ? AND IsInFavorites = 1", item.ContentUrlAsString);
                    foreach (var feedItem in feedItems)
                    {
                        feedItem.IsInFavorites = false;
                        c.Update(feedItem);
                    }
                });
                return feedItems.FirstOrDefault(x => x.Id == item.Id) ?? feedItems.FirstOrDefault();
            });
        }
        #endregion

        #region Private messages
        /// <summary>
        /// The stored message with the highest server id, or null.
        /// </summary>
        public Task<PrivateMessage> GetLastKnownPrivateMessageAsync(SiteEntity site)
        {
            return Run(c => c.FindWithQuery<PrivateMessage>("SELECT * FROM PrivateMessage WHERE SiteId = ? ORDER BY MessageId DESC LIMIT 1", site.Id));
        }

        public Task SavePrivateMessagesListAsync(SiteEntity site, List<PrivateMessage> messages)
        {
            return Run(c =>
            {
                foreach (var message in messages)
                {
                    message.SiteId = site.Id;
                }
                c.InsertAll(messages);
            });
        }

        public Task SavePrivateMessageAsync(PrivateMessage message)
        {
            return Run(c => c.Update(message));
        }

        public Task DeletePrivateMessageAsync(PrivateMessage message)
        {
            return Run(c => c.Delete<PrivateMessage>(message.Id));
        }

        public Task RemoveAllPrivateMessagesAsync(SiteEntity site)
        {
            return Run(c => c.Execute("DELETE FROM PrivateMessage WHERE SiteId = ?", site.Id));
        }

        /// <summary>
        /// Newest first.
        /// </summary>
        public Task<IEnumerable<PrivateMessage>> GetPrivateMessagesAsync(SiteEntity site)
        {
            return Run<IEnumerable<PrivateMessage>>(c => c.Query<PrivateMessage>("SELECT * FROM PrivateMessage WHERE SiteId = ? ORDER BY MessageId DESC", site.Id));
        }

        /// <summary>
        /// Brings the read state of stored received messages in line with the server: an id in the
        /// new list is unread, one only in the received list is read. Returns true when a stored
        /// message changed.
        /// </summary>
        public Task<bool> SyncPrivateMessageStatusesAsync(SiteEntity site, AllMessagesInfo allMessagesInfo)
        {
            return Run(c =>
            {
                var changed = false;
                c.RunInTransaction(() =>
                {
                    var received = c.Query<PrivateMessage>("SELECT * FROM PrivateMessage WHERE SiteId = ? AND MessageStatus IN (?, ?)",
                        site.Id, (int)MessageStatus.ReceivedNotRead, (int)MessageStatus.Received);
                    foreach (var message in received)
                    {
                        var status = allMessagesInfo.NewMessagesIdsList.Contains(message.MessageId) ? MessageStatus.ReceivedNotRead
                            : allMessagesInfo.ReceivedMessagesIdsList.Contains(message.MessageId) ? MessageStatus.Received
                            : message.MessageStatus;
                        var isRead = status != MessageStatus.ReceivedNotRead;
                        if (status != message.MessageStatus || isRead != message.IsRead)
                        {
                            message.MessageStatus = status;
                            message.IsRead = isRead;
                            c.Update(message);
                            changed = true;
                        }
                    }
                });
                return changed;
            });
        }
        #endregion

        #region Forum
        /// <summary>
        /// Last known post id per topic link; null when none is stored for the site.
        /// </summary>
        public Task<Dictionary<string, int>> GetForumLastCommentIdsAsync(SiteEntity site)
        {
            return Run(c =>
            {
                var rows = c.Query<ForumTopicLastComment>("SELECT * FROM ForumTopicLastComment WHERE SiteId = ?", site.Id);
                return rows.Count == 0 ? null : rows.ToDictionary(x => x.TopicLink, x => x.LastPostId);
            });
        }

        public Task SetForumTopicLastCommentIdsAsync(SiteEntity site, Dictionary<string, int> lastCommentIds)
        {
            return Run(c => c.RunInTransaction(() =>
            {
                foreach (var pair in lastCommentIds)
                {
                    SetLastCommentId(c, site.Id, pair.Key, pair.Value);
                }
            }));
        }

        public Task SetForumTopicLastCommentIdAsync(SiteEntity site, Uri topicLink, int lastPostId)
        {
            return Run(c => SetLastCommentId(c, site.Id, topicLink.ToString(), lastPostId));
        }

        private static void SetLastCommentId(SQLiteConnection c, int siteId, string topicLink, int lastPostId)
        {
            c.Execute("INSERT OR REPLACE INTO ForumTopicLastComment (SiteId, TopicLink, LastPostId) VALUES (?, ?, ?)", siteId, topicLink, lastPostId);
        }

        public Task SetForumUnreadItemsCountAsync(SiteEntity site, int count)
        {
            return Run(c => c.Execute("UPDATE SiteEntity SET ForumUnreadItemsCount = ? WHERE Id = ?", count, site.Id));
        }
        #endregion
    }

    /// <summary>
    /// Last known post id of a forum topic, one row per site and topic link.
    /// </summary>
    internal class ForumTopicLastComment
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed(Name = "ForumTopicLastCommentKey", Order = 1, Unique = true)]
        public int SiteId { get; set; }

        [Indexed(Name = "ForumTopicLastCommentKey", Order = 2, Unique = true)]
        public string TopicLink { get; set; }

        public int LastPostId { get; set; }
    }
}
