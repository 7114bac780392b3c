/*
 * Checks Database against a real SQLite file: saving a site with its feeds and items, trimming old
 * items, favourites, and syncing private message statuses with lists from the server. xUnit builds
 * a new instance for every test, so the constructor points Database at a fresh temporary file and
 * creates the tables, and Dispose closes it and deletes the file. SaveSiteWithFeed and Item build
 * the shared fixture that most tests start from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MySites.Core;
using MySites.Core.Entities;
using SQLite.Net.Platform.XamarinAndroid;
using Xunit;

namespace MySites.Tests
{
    // Database keeps one database path for the process, so these run one at a time.
    [Collection("Database")]
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance, so every test starts on its own empty database file.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), "mysites-test-" + Guid.NewGuid() + ".db");
        private readonly Database _db;

        /// <summary>
        /// Initialize has to run before new Database(), since the instance uses the path set there.
        /// The constructor blocks on Wait because a constructor cannot await.
        /// </summary>
        public DatabaseTests()
        {
            Database.Initialize(new SQLitePlatformAndroid(), _path);
            _db = new Database();
            _db.CreateAllTablesAsync().Wait();
        }

        public void Dispose()
        {
            // The connection is closed before the file is deleted, so the file is not still open
            // when it is removed.
            _db.Dispose();
            File.Delete(_path);
        }

        private static RssFeedItem Item(string title, int minutesAgo)
        {
            // The title doubles as the Guid and the URL path. The date counts back from midnight
            // on 2024-01-01, so minutesAgo 2 gives 23:58 on 2023-12-31, and a bigger value means
            // an older item.
            return new RssFeedItem { Title = title, Guid = title, ItemContentUrl = new Uri("http://s.example/" + title), PubDateTime = new DateTime(2024, 1, 1).AddMinutes(-minutesAgo) };
        }

        /// <summary>
        /// Saves one site with two feeds: the active news feed holding the given items, and a forum
        /// feed that is not marked active and holds one "topic" item. It returns the news feed,
        /// whose Id the tests use after the save.
        /// </summary>
        private async Task<RssFeed> SaveSiteWithFeed(params RssFeedItem[] items)
        {
            var site = new SiteEntity { HostName = "s.example", FaviconUrl = new Uri("http://s.example/favicon.ico") };
            var feed = new RssFeed { FeedUrl = new Uri("http://s.example/rss"), ModuleType = ModuleType.News, IsActive = true, Items = items.ToList() };
            var forum = new RssFeed { FeedUrl = new Uri("http://s.example/forum/"), ModuleType = ModuleType.Forum, Items = { Item("topic", 0) } };
            await _db.SaveNewSiteAsync(site, new List<RssFeed> { feed, forum });
            return feed;
        }

        [Fact]
        public async Task NewSite_WithFeedsAndItems_IsReadBack()
        {
            // Of the two items, only "a" is expected to be read back; the one with an empty title
            // is not stored.
            var feed = await SaveSiteWithFeed(Item("a", 1), Item("", 2));

            var site = (await _db.GetAllSitesAsync()).Single();
            Assert.Equal(new Uri("http://s.example/favicon.ico"), site.FaviconUrl);
            // The forum feed's single item gives the site's unread forum count of 1.
            Assert.Equal(1, site.ForumUnreadItemsCount);
            Assert.Equal(2, (await _db.GetRssFeedsForSiteAsync(site)).Count);
            Assert.Equal(ModuleType.Forum, (await site.GetForumFeedAsync()).ModuleType);
            // The query selects FeedUrlAsString, not FeedUrl, yet the test still expects FeedUrl,
            // so the Uri is expected to be rebuilt from that column. The IsActive filter picks out
            // the news feed alone.
            var active = _db.Connection.Query<RssFeed>("SELECT Id, SiteId, FeedUrlAsString, ModuleType FROM RssFeed WHERE IsActive = 1 AND SiteId = ?", site.Id).Single();
            Assert.Equal(new Uri("http://s.example/rss"), active.FeedUrl);
            Assert.Equal(ModuleType.News, active.ModuleType);
            var item = (await _db.GetItemsForFeedAsync(feed)).Single();
            Assert.Equal("a", item.Title);
            Assert.Equal(new DateTime(2024, 1, 1).AddMinutes(-1), item.PubDateTime);
            Assert.Equal(feed.Id, item.FeedId);
            Assert.Equal(site.Id, item.SiteId);
        }

        [Fact]
        public async Task RemoveOldItems_KeepsNewestN_AndCountsDeletedUnread()
        {
            var feed = await SaveSiteWithFeed();
            // Items i1 to i5 are 1 to 5 minutes old, so i1 is the newest and i5 the oldest.
            var items = Enumerable.Range(1, 5).Select(i => Item("i" + i, i)).ToList();
            items.ForEach(x => x.FeedId = feed.Id);
            items[4].IsRead = true;
            // The call is expected to return how many items it saved, here all 5.
            Assert.Equal(5, await _db.SaveRssFeedItemsAsync(items));

            // With 2 to keep, the newest i1 and i2 stay and i3, i4 and i5 are deleted. Of these,
            // i3 and i4 are unread, which gives DeletedUnreadEntriesCount 2.
            var result = await _db.RemoveOldRssItemsForFeedAsync(feed, 2);

            Assert.Equal(new HashSet<int> { items[0].Id, items[1].Id }, result.KeptEntriesIds);
            Assert.Equal(2, result.DeletedUnreadEntriesCount);
            Assert.Equal(2, (await _db.GetFeedItemsInfoForFeedAsync(feed)).Count);
        }

        [Fact]
        public async Task Favourites_AreAddedAndRemoved_WithTheFeedItemFlag()
        {
            var feed = await SaveSiteWithFeed(Item("fav", 1));
            var feedItem = (await _db.GetItemsForFeedAsync(feed)).Single();

            var favourite = feedItem.ToFavoritedItem();
            // Adding the favourite is expected to set IsInFavorites on the source feed item as
            // well.
            await _db.AddNewFavoritedItemAsync(favourite);
            Assert.Equal("fav", (await _db.GetFavoritedItemByIdAsync(favourite.Id)).Title);
            Assert.True((await _db.GetItemsForFeedAsync(feed)).Single().IsInFavorites);

            // The removal is a separate copy given the feed item's Id. The result is expected to
            // be that feed item with its flag cleared, and the favourites list empty.
            var removal = feedItem.ToFavoritedItem();
            removal.Id = feedItem.Id;
            var updated = await _db.RemoveFavoritedItemAsync(removal);

            Assert.Equal(feedItem.Id, updated.Id);
            Assert.False(updated.IsInFavorites);
            Assert.False((await _db.GetItemsForFeedAsync(feed)).Single().IsInFavorites);
            Assert.Empty(await _db.GetFavoritedItemsAsync());
        }

        [Fact]
        public async Task PrivateMessageStatuses_AreSyncedWithTheServerLists()
        {
            var site = new SiteEntity { HostName = "s.example", AccessToken = "t" };
            await _db.SaveNewSiteAsync(site, new List<RssFeed>());
            // The local state is: message 1 received and unread, message 2 received and read,
            // message 3 sent.
            await _db.SavePrivateMessagesListAsync(site, new List<PrivateMessage>
            {
                new PrivateMessage { MessageId = 1, MessageStatus = MessageStatus.ReceivedNotRead },
                new PrivateMessage { MessageId = 2, MessageStatus = MessageStatus.Received, IsRead = true },
                new PrivateMessage { MessageId = 3, MessageStatus = MessageStatus.Sent, IsRead = true }
            });
            // The server reports 1 and 2 as received, only 2 as new, and 3 as sent. So 1 should
            // become read and 2 unread, the opposite of what is stored.
            var info = new AllMessagesInfo { ReceivedMessagesIdsList = { 1, 2 }, NewMessagesIdsList = { 2 }, SentMessagesIdsList = { 3 } };

            // The first sync changes rows and returns true. The second finds nothing left to
            // change and returns false.
            Assert.True(await _db.SyncPrivateMessageStatusesAsync(site, info));
            Assert.False(await _db.SyncPrivateMessageStatusesAsync(site, info));

            var messages = (await _db.GetPrivateMessagesAsync(site)).ToDictionary(x => x.MessageId);
            Assert.True(messages[1].IsRead);
            Assert.Equal(MessageStatus.Received, messages[1].MessageStatus);
            Assert.False(messages[2].IsRead);
            Assert.Equal(MessageStatus.ReceivedNotRead, messages[2].MessageStatus);
            Assert.Equal(MessageStatus.Sent, messages[3].MessageStatus);
            // Message 3 is both the highest id and the last one saved.
            Assert.Equal(3, (await _db.GetLastKnownPrivateMessageAsync(site)).MessageId);
        }
    }
}
