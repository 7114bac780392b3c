using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core;
using MySites.Core.Entities;
using Newtonsoft.Json;

namespace MySites.Android.Services
{
    /// <summary>
    /// Downloads new entries while the app is open: a site's active feeds, its private messages
    /// and its forum count, or one feed. Each download is announced through EventsManager
    /// (EntityDownloadStarted, then RssFeedDownloadFinished for a feed, ForumUnreadCountChanged
    /// for a forum, and EntityDownloadFinished for every download). Asking for a site or a feed
    /// that is being downloaded joins the running download.
    /// </summary>
    public class DownloadNewEntriesManager
    {
        private static readonly DownloadNewEntriesManager _instance = new DownloadNewEntriesManager();

        private readonly Dictionary<(DownloadableEntity, int), Task> _runningDownloads = new Dictionary<(DownloadableEntity, int), Task>();
        private readonly object _syncRoot = new object();

        private DownloadNewEntriesManager()
        {
        }

        public static DownloadNewEntriesManager Instance => _instance;

        /// <summary>
        /// Ids of the forum sections the user hid for the site, from the file ForumSettingsModel
        /// writes (LocalApplicationData/ForumSettings/&lt;host&gt;, a JSON list of ints). An empty
        /// list when there is no file; null when the file holds null. Read errors are thrown.
        /// </summary>
        public static List<int> LoadIgnoredForumIds(SiteEntity site)
        {
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ForumSettings", site.HostName);
            if (!File.Exists(filePath))
            {
                return new List<int>();
            }

            using (var reader = new StreamReader(File.OpenRead(filePath)))
            using (var jsonReader = new JsonTextReader(reader))
            {
                return new JsonSerializer().Deserialize<List<int>>(jsonReader);
            }
        }

        /// <summary>
        /// Downloads every active feed of the site, its private messages when it has them, and its
        /// forum count when it has an active forum feed, all at once.
        /// </summary>
        public Task AddEntityToUpdate(SiteEntity site)
        {
            var downloadTaskInfo = new DownloadTaskInfo { Entity = DownloadableEntity.Site, SiteId = site.Id };
            return Start(downloadTaskInfo, site.Id, () => UpdateSiteAsync(site));
        }

        public Task AddEntityToUpdate(RssFeed feed)
        {
            var downloadTaskInfo = new DownloadTaskInfo { Entity = DownloadableEntity.RssFeed, FeedId = feed.Id, SiteId = feed.SiteId };
            return Start(downloadTaskInfo, feed.Id, () => UpdateFeedAsync(feed, downloadTaskInfo));
        }

        private Task Start(DownloadTaskInfo downloadTaskInfo, int id, Func<Task> download)
        {
            var key = (downloadTaskInfo.Entity, id);
            lock (_syncRoot)
            {
                if (_runningDownloads.TryGetValue(key, out var runningDownload))
                {
                    return runningDownload;
                }

                // Runs off the caller's thread; the lock keeps the download from removing itself
                // before it is registered.
                var newDownload = Task.Run(() => RunAsync(downloadTaskInfo, key, download));
                _runningDownloads[key] = newDownload;
                return newDownload;
            }
        }

        private async Task RunAsync(DownloadTaskInfo downloadTaskInfo, (DownloadableEntity, int) key, Func<Task> download)
        {
            EventsManager.Instance.SendEntityDownloadStarted(downloadTaskInfo);
            try
            {
                await download().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                SendException(ex);
            }
            finally
            {
                lock (_syncRoot)
                {
                    _runningDownloads.Remove(key);
                }

                EventsManager.Instance.SendEntityDownloadFinished(downloadTaskInfo);
            }
        }

        private async Task UpdateSiteAsync(SiteEntity site)
        {
            List<RssFeed> activeFeeds;
            using (var db = new Database())
            {
                // The stored site carries the current access token, which decides on private
                // messages. A site deleted meanwhile has nothing to download.
                site = await db.GetSiteByIdAsync(site.Id).ConfigureAwait(false);
                if (site == null)
                {
                    return;
                }

                activeFeeds = (await db.GetRssFeedsForSiteAsync(site).ConfigureAwait(false)).Where(x => x.IsActive).ToList();
            }

            var downloads = activeFeeds.Where(x => x.ModuleType != ModuleType.Forum).Select(AddEntityToUpdate).ToList();

            if (site.HasPrivateMessages)
            {
                var privateMessagesInfo = new DownloadTaskInfo { Entity = DownloadableEntity.PrivateMessages, SiteId = site.Id };
                downloads.Add(Start(privateMessagesInfo, site.Id,
                    () => NewEntriesDownloader.DownloadNewPrivateMessages(site, CancellationToken.None)));
            }

            if (activeFeeds.Any(x => x.ModuleType == ModuleType.Forum))
            {
                var forumInfo = new DownloadTaskInfo { Entity = DownloadableEntity.Forum, SiteId = site.Id };
                downloads.Add(Start(forumInfo, site.Id, () => UpdateForumCountAsync(site)));
            }

            await Task.WhenAll(downloads).ConfigureAwait(false);
        }

        private async Task UpdateFeedAsync(RssFeed feed, DownloadTaskInfo downloadTaskInfo)
        {
            FeedDownloadResult result = null;
            try
            {
                result = await NewEntriesDownloader.DownloadNewFeedItems(feed, new AppSettingsManager(global::Android.App.Application.Context), CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                SendException(ex);
            }

            result = result ?? new FeedDownloadResult(feed.Id, feed.SiteId);

            // When the download ends early (no answer, nothing parsed) the kept set is empty,
            // though nothing was removed: every stored entry is kept then.
            if (result.RemovedEntriesResult.KeptEntriesIds.Count == 0)
            {
                using (var db = new Database())
                {
                    var storedEntries = await db.GetItemsForFeedAsync(feed).ConfigureAwait(false);
                    result.RemovedEntriesResult.KeptEntriesIds.UnionWith(storedEntries.Select(x => x.Id));
                }
            }

            EventsManager.Instance.SendRssFeedDownloadFinished(downloadTaskInfo, result);
        }

        private async Task UpdateForumCountAsync(SiteEntity site)
        {
            List<int> ignoredForumIds = null;
            try
            {
                ignoredForumIds = LoadIgnoredForumIds(site);
            }
            catch (IOException)
            {
                // An unreadable ignore list counts as empty.
            }

            await NewEntriesDownloader.DownloadNewForumItemsCount(site, ignoredForumIds ?? new List<int>(), CancellationToken.None).ConfigureAwait(false);

            // A failed download gives 0 but leaves the stored count as it was, so the stored count
            // is the one announced.
            using (var db = new Database())
            {
                var storedSite = await db.GetSiteByIdAsync(site.Id).ConfigureAwait(false);
                if (storedSite != null)
                {
                    EventsManager.Instance.SendForumUnreadCountChanged(storedSite, storedSite.ForumUnreadItemsCount);
                }
            }
        }

        private static void SendException(Exception ex)
        {
            using (var analytics = new Analytics(global::Android.App.Application.Context))
            {
                analytics.SendException(ex, false, "DownloadNewEntriesManager");
            }
        }
    }
}
