/*
 * Pulls new content for a site from its server and stores it in the local database, returning
 * result objects that tell callers what was saved. Private messages are fetched in full on the
 * first sync, and afterwards only by the id range above the newest stored message, with statuses
 * then synced from a summary of ids. RSS feeds are downloaded and parsed, then checked against
 * stored GUIDs, given fallback dates when the feed has none, saved and trimmed to a kept count.
 * Forum topics on the first page are compared with stored last post ids to count new activity.
 * Each method opens its own Database in a using block and disposes it before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core.Api;
using MySites.Core.CmsStuff;
using MySites.Core.Entities;
using MySites.Core.ForumsStuff;
using MySites.Core.Interfaces;


namespace MySites.Core
{
    /// <summary>
    /// Outcome of one feed download, tied to the feed and site ids fixed at construction. Both
    /// collections start non-null, so callers can read them even when the download returns early.
    /// </summary>
    public class FeedDownloadResult
    {
        private readonly int _feedId;
        private readonly int _siteId;

        public RemovedEntriesResult RemovedEntriesResult { get; set; }

        public List<RssFeedItem> NewSavedEntries { get; set; }

        public int FeedId
        {
            get { return _feedId; }
        }

        public int SiteId
        {
            get { return _siteId; }
        }

        public FeedDownloadResult(int feedId, int siteId)
        {
            _feedId = feedId;
            _siteId = siteId;
            this.RemovedEntriesResult = new RemovedEntriesResult();
            this.NewSavedEntries = new List<RssFeedItem>();
        }
    }

    /// <summary>
    /// Outcome of a private message check. On the first-sync path or after a failed request,
    /// NewSavedMessages stays empty, AllMessagesInfo stays a fresh empty object and
    /// ExistingMessagesUpdated stays false.
    /// </summary>
    public class PrivateMessagesDownloadResult
    {
        public int NewMessagesCount { get; set; }
        public bool ExistingMessagesUpdated { get; set; }
        public List<PrivateMessage> NewSavedMessages { get; set; }
        public AllMessagesInfo AllMessagesInfo { get; set; }

        public PrivateMessagesDownloadResult()
        {
            this.NewSavedMessages = new List<PrivateMessage>();
            this.AllMessagesInfo = new AllMessagesInfo();
        }
    }

    /// <summary>
    /// Helper methods to download content
    /// From server and save it to database
    /// </summary>
    public static class NewEntriesDownloader
    {
        #region Private messages
        /// <summary>
        /// Downloads a site's private messages and saves the new ones. With no stored message it
        /// fetches everything. Otherwise it asks for the id lists, takes the highest id seen and
        /// fetches only the range above the stored last message. A response that is not 200 or has
        /// a null body is skipped silently, so counts stay at zero.
        /// </summary>
        public static async Task<PrivateMessagesDownloadResult> DownloadNewPrivateMessages(SiteEntity site, CancellationToken cancellationToken)
        {
            var result = new PrivateMessagesDownloadResult();
            var newPrivateMessagesCount = 0;

            // Sites without private messages get an empty result before the database is opened.
            if (!site.HasPrivateMessages) return result;

            using (var db = new Database())
            {
                var lastMessage = await db.GetLastKnownPrivateMessageAsync(site).ConfigureAwait(false);
                var pmRequest = new PrivateMessagesRequest(site, cancellationToken);
                // No stored message means a first sync: every message is saved, and received
                // messages that are still unread are counted.
                if (lastMessage == null)
                {
                    var allMessagesResponse = await pmRequest.GetAllMessagesAsync().ConfigureAwait(false);
                    if (allMessagesResponse.HttpStatusCode == 200 && allMessagesResponse.ResponseObject != null)
                    {
                        foreach (var pm in allMessagesResponse.ResponseObject)
                        {
							// Only messages received and not yet read count as unread; sent
							// messages and read ones are stored as read.
							pm.IsRead = pm.MessageStatus != MessageStatus.ReceivedNotRead;
                            if (!pm.IsRead) newPrivateMessagesCount++;
                            pm.SiteId = site.Id;
                        }

                        await db.SavePrivateMessagesListAsync(site, allMessagesResponse.ResponseObject).ConfigureAwait(false);
                    }
                }
                else
                {
                    var allMessagesInfoResponse = await pmRequest.GetAllMessagesInfoAsync().ConfigureAwait(false);
                    if (allMessagesInfoResponse.HttpStatusCode == 200 && allMessagesInfoResponse.ResponseObject != null)
                    {
                        var allMessagesInfo = allMessagesInfoResponse.ResponseObject;
                        // Highest id known anywhere. The stored id is included so max never falls
                        // below it, and an empty list contributes 0. Example: stored 40, received
                        // max 45, sent max 43 and an empty new list give 45, so the range from 40
                        // to 45 is requested.
                        var max = new[]
                        {
                            lastMessage.MessageId,
                            allMessagesInfo.ReceivedMessagesIdsList.Count > 0 ? allMessagesInfo.ReceivedMessagesIdsList.Max() : 0,
                            allMessagesInfo.SentMessagesIdsList.Count > 0 ? allMessagesInfo.SentMessagesIdsList.Max() : 0,
                            allMessagesInfo.NewMessagesIdsList.Count > 0 ? allMessagesInfo.NewMessagesIdsList.Max() : 0
                        }.Max();

                        // When max equals the stored id, nothing newer exists and the range
                        // request is skipped.
                        if (max > lastMessage.MessageId)
                        {
                            var messagesByRangeResponse = await pmRequest.GetMessagesByRangeAsync(lastMessage.MessageId, max).ConfigureAwait(false);
                            if (messagesByRangeResponse.HttpStatusCode == 200 && messagesByRangeResponse.ResponseObject != null)
                            {
                                var newMessagesToSave = new List<PrivateMessage>(messagesByRangeResponse.ResponseObject.Count);
                                // Filtering on a strictly greater id drops the stored last message
                                // if the range returns it, so it is not saved a second time.
                                var newMessages = messagesByRangeResponse.ResponseObject.Where(privateMessage => privateMessage.MessageId > lastMessage.MessageId);
                                foreach (var privateMessage in newMessages)
                                {
                                    privateMessage.IsRead = privateMessage.MessageStatus != MessageStatus.ReceivedNotRead;
                                    if (privateMessage.MessageStatus == MessageStatus.ReceivedNotRead)
                                        newPrivateMessagesCount++;
                                    privateMessage.SiteId = site.Id;
                                    newMessagesToSave.Add(privateMessage);
                                }

                                await db.SavePrivateMessagesListAsync(site, newMessagesToSave).ConfigureAwait(false);

                                result.NewSavedMessages = newMessagesToSave;
                            }
                        }

                        // Runs whenever the info request succeeded, even when there are no new
                        // messages, so status changes made on the server reach stored messages.
                        result.ExistingMessagesUpdated = await db.SyncPrivateMessageStatusesAsync(site, allMessagesInfoResponse.ResponseObject).ConfigureAwait(false);

                        result.AllMessagesInfo = allMessagesInfoResponse.ResponseObject;
                    }
                }
                // Reached on both paths; stays 0 when the requests fail.
                result.NewMessagesCount = newPrivateMessagesCount;
            }
            return result;
        }
        #endregion

        #region RSS

        #region Feed Downloader
        /// <summary>
        /// Download the latest items from the feed
        /// </summary>
        /// <param name="feed">RssFeed</param>
        /// <param name="appSettings">Application settings</param>
        /// <param name="cancellationToken">Token which can be used to cancel current method execution</param>        
        public static Task<FeedDownloadResult> DownloadNewFeedItems(RssFeed feed, IAppSettings appSettings, CancellationToken cancellationToken)
        {
            // Unpacks the feed and settings into the private overload. NumberOfEntriesToKeep is
            // passed both to the parser and to the trimming step after saving.
            return DownloadNewFeedItems(feed.Id, feed.SiteId, feed.FeedUrl, feed.ModuleType, appSettings.NumberOfEntriesToKeep, cancellationToken, appSettings.ApplicationLanguage);
        }

        /// <summary>
        /// Download the latest items from the feed
        /// </summary>
        /// <param name="feedId">Feed id</param>
        /// <param name="siteId">Site id</param>
        /// <param name="feedUrl">Feed url</param>
        /// <param name="moduleType">Module type of feed</param>
        /// <param name="numberOfEntriesToKeep">Number of feed entries to keep</param>
        /// <param name="cancellationToken">Token which can be used to cancel current method execution</param>
        /// <param name="applicationLanguage">Application language</param>
        private static async Task<FeedDownloadResult> DownloadNewFeedItems(int feedId, int siteId, Uri feedUrl, ModuleType moduleType,
            int numberOfEntriesToKeep, CancellationToken cancellationToken, string applicationLanguage)
        {
            // Every early return below hands back this empty result. Callers therefore cannot tell
            // a skipped module, a cancellation, empty content or an unparsable feed apart.
            var result = new FeedDownloadResult(feedId, siteId);

            /* Forums cannot be downloaded using RSS and PrivateMessages too */
            if (moduleType == ModuleType.Forum || moduleType == ModuleType.PrivateMessages)
            {
                return result;
            }

            DownloadContentResult rssContentResult;
            try
            {
                rssContentResult = await HttpUtils.DownloadContent(feedUrl, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is swallowed and reported as an empty result, not rethrown.
                return result;
            }

            if (string.IsNullOrWhiteSpace(rssContentResult.Content))
            {
                return result;
            }

            // VkPage feeds are parsed with CmsType.Vkontakte and all other modules with
            // CmsType.Unknown. A null result ends the download with nothing saved.
            var foundFeed = RssFeed.TryParseString(rssContentResult.Content, numberOfEntriesToKeep, applicationLanguage,
                moduleType == ModuleType.VkPage ? CmsType.Vkontakte : CmsType.Unknown);
            if (foundFeed == null)
            {
                return result;
            }

            using (var db = new Database())
            {
                // The database calls below that take a feed are given an RssFeed carrying only
                // this id.
                var dummyFeed = new RssFeed { Id = feedId };
                // Guid and date of each item already stored for this feed. Used both to skip items
                // already saved and to reuse their earlier dates.
                var itemsGuidsWithDates = await db.GetFeedItemsInfoForFeedAsync(dummyFeed).ConfigureAwait(false);

                var downloadedGuidsWithDates = new Dictionary<string, DateTime>();

                // True only when every parsed item lacks a date, so a feed with any dated item
                // keeps its own dates and skips the date filling below. An empty item list also
                // gives true, because All is true on an empty sequence.
                var needGuid = foundFeed.Items.All(x => x.PubDateTime == DateTime.MinValue);

                /* Try to get guids and dates from RSS feed */
                if (needGuid)
                {
                    /* Feed items don't have PubDate properties. */
                    if (itemsGuidsWithDates.Count == 0)
                    {
                        /* Feed is new, has no items. */
                        var pubDate = DateTime.UtcNow;
                        // New feed with no dates: dates step back one minute per item from now, so
                        // the first item in feed order is the newest. Example: three items get
                        // now, now minus 1 minute and now minus 2 minutes.
                        foreach (var entry in foundFeed.Items)
                        {
                            entry.PubDateTime = pubDate;
                            pubDate = pubDate.AddMinutes(-1);
                        }
                    }
                    else
                    {
                        // Known feed with no dates: items already stored reuse their saved dates,
                        // and unseen ones are dated just below the entry before them.
                        try
                        {
                            // Items with blank GUIDs are left out, and only the first item per GUID
                            // is kept, so ToDictionary never sees a duplicate key.
                            downloadedGuidsWithDates = foundFeed.Items.Where(x => !string.IsNullOrWhiteSpace(x.Guid)).DistinctBy(x => x.Guid).ToDictionary(x => x.Guid, x => x.PubDateTime);

                            // Items already stored keep the date they were given when first saved,
                            // so their order stays stable across downloads.
                            foreach (var itemsGuidsWithDate in itemsGuidsWithDates.Where(itemsGuidsWithDate => downloadedGuidsWithDates.ContainsKey(itemsGuidsWithDate.Guid)))
                            {
                                downloadedGuidsWithDates[itemsGuidsWithDate.Guid] = itemsGuidsWithDate.PubDateTime;
                            }

                            // Walks the entries in dictionary enumeration order. An undated entry
                            // gets one second less than the running base, which starts at now,
                            // while a dated entry resets the base to its own date. Example: new,
                            // stored at T, new gives now minus 1 second, T, then T minus 1 second.
                            var pubDate = DateTime.UtcNow;
                            // ToArray takes a snapshot because the loop writes into the dictionary
                            // it walks.
                            foreach (var pair in downloadedGuidsWithDates.ToArray())
                            {
                                if (pair.Value == DateTime.MinValue)
                                {
                                    pubDate = pubDate.AddSeconds(-1);
                                    downloadedGuidsWithDates[pair.Key] = pubDate;
                                }
                                else
                                {
                                    pubDate = pair.Value;
                                }
                            }
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                }

                // Convert items to generic RssFeedItem objects and save
                var itemsToSave = new List<RssFeedItem>();

                // Skips untitled items and any item whose guid is already stored. The remaining
                // items take a filled-in date when one exists and are tagged with module, feed and
                // site ids.
                foreach (var rssFeedItem in foundFeed.Items)
                {
                    if (string.IsNullOrWhiteSpace(rssFeedItem.Title) || itemsGuidsWithDates.Any(guidWithDate => guidWithDate.Guid == rssFeedItem.Guid))
                    {
                        continue;
                    }

                    if (downloadedGuidsWithDates.ContainsKey(rssFeedItem.Guid))
                    {
                        rssFeedItem.PubDateTime = downloadedGuidsWithDates[rssFeedItem.Guid];
                    }

                    rssFeedItem.ModuleType = moduleType;
                    rssFeedItem.FeedId = feedId;
                    rssFeedItem.SiteId = siteId;
                    itemsToSave.Add(rssFeedItem);
                }

                // The save call is skipped when nothing is new.
                if (itemsToSave.Count > 0)
                {
                    await db.SaveRssFeedItemsAsync(itemsToSave).ConfigureAwait(false);
                }

                // Runs even when nothing was saved. Its KeptEntriesIds decides below which of the
                // new items are reported back.
                result.RemovedEntriesResult = await db.RemoveOldRssItemsForFeedAsync(dummyFeed, numberOfEntriesToKeep).ConfigureAwait(false);

                // Iterates a copy because matching items are removed from itemsToSave. Each new
                // item whose id, read after the save, is not in KeptEntriesIds is dropped from the
                // reported list. For each dropped unread item, DeletedUnreadEntriesCount is
                // lowered by one, so that count excludes new items removed in the same pass.
                foreach (var realSavedItem in new List<RssFeedItem>(itemsToSave))
                {
                    // A null RemovedEntriesResult skips the continue, so every new item falls
                    // through to removal.
                    if (result.RemovedEntriesResult != null && result.RemovedEntriesResult.KeptEntriesIds.Contains(realSavedItem.Id))
                    {
                        continue;
                    }

                    var savedItem = itemsToSave.FirstOrDefault(x => x.Id == realSavedItem.Id);
                    if (savedItem != null)
                    {
                        itemsToSave.Remove(savedItem);
                        if (result.RemovedEntriesResult != null && !savedItem.IsRead) result.RemovedEntriesResult.DeletedUnreadEntriesCount--;
                    }
                }

                result.NewSavedEntries = itemsToSave;
            }

            return result;
        }
        #endregion

        #endregion

        #region Forum items downloader
        /// <summary>
        /// Download the latest forum topics count
        /// </summary>
        /// <param name="site">Site whose forum items count should be downloaded</param>
        /// <param name="ignoredForumIds">List of forum ids which should not be considered</param>
        /// <param name="cancellationToken">Token which can be used to cancel current method execution</param>
        /// <returns>Number of new forum topics</returns>
        public static async Task<int> DownloadNewForumItemsCount(SiteEntity site, List<int> ignoredForumIds, CancellationToken cancellationToken)
        {
            // Counts first-page topics that are new or have a newer last post than stored, leaving
            // out topics whose forum or parent forum is ignored. The count is then saved for the
            // site. InvalidOperationException and cancellation both return 0 without saving.
            try
            {
                var forumsRequest = new ForumsRequest(new Uri("http://" + site.HostName));

                var forumsResult = await forumsRequest.GetForumTopicsPageAsync(1, cancellationToken).ConfigureAwait(false);
                if (forumsResult == null)
                {
                    // A null page returns 0 and does not touch the stored count.
                    return 0;
                }

                var newTopicsCount = 0;
                Dictionary<string, int> lastForumTopicIds;
                using (var db = new Database())
                {
                    // Stored values are keyed by the topic link text and hold the last post id
                    // seen for that topic.
                    lastForumTopicIds = await db.GetForumLastCommentIdsAsync(site).ConfigureAwait(false);
                }

                foreach (var firstPageTopic in forumsResult.Where(firstPageTopic => !ignoredForumIds.Contains(firstPageTopic.ForumId) && !ignoredForumIds.Contains(firstPageTopic.ParentForumId)))
                {
                    if (lastForumTopicIds == null)
                    {
                        // With no stored map, every visible topic counts as new.
                        newTopicsCount++;
                    }
                    else
                    {
                        var key = firstPageTopic.TopicLink.ToString();
                        // Example: a stored 120 and a LastPostId of 125 on the page count one; 120
                        // or less counts nothing; a link not in the map counts one.
                        if (lastForumTopicIds.ContainsKey(key))
                        {
                            var prevLastTopicId = lastForumTopicIds[key];
                            if (firstPageTopic.LastPostId > prevLastTopicId)
                            {
                                newTopicsCount++;
                            }
                        }
                        else
                        {
                            newTopicsCount++;
                        }
                    }
                }

                using (var db = new Database())
                {
                    // Reached only when the page was fetched; early returns and caught exceptions
                    // skip saving.
                    await db.SetForumUnreadItemsCountAsync(site, newTopicsCount).ConfigureAwait(false);
                }
                return newTopicsCount;
            }
            catch (InvalidOperationException)
            {
                return 0;
            }
            catch (OperationCanceledException)
            {
                return 0;
            }
        }
        #endregion
    }
}
