/*
 * Runs a background refresh when a broadcast arrives. It proceeds only if the network rule allows
 * it and the app is not in the foreground. It prepares the SQLite database, gathers each site's
 * active feeds plus a private-message entry for sites that have them, and downloads new RSS items,
 * private messages and forum topic counts concurrently. The fields are set in OnReceive before any
 * helper runs, so the helpers depend on that order. Foreground checks are repeated throughout, and
 * each one abandons the work once the user opens the app. The finally block posts up to two
 * notifications from flags gathered across rounds, then disposes the shared resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Java.Util;
using MySites.Android.Api;
using MySites.Android.Views;
using MySites.Core;
using MySites.Core.Api;
using MySites.Core.CmsStuff;
using MySites.Core.Entities;
using MySites.Core.Enums;
using MySites.Core.ForumsStuff;
using SQLite.Net.Platform.XamarinAndroid;

namespace MySites.Android.Services
{
    /// <summary>
    /// Registered as an enabled, exported receiver so the system can deliver the broadcast that
    /// starts each background check.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = true)]
    public class AlarmReceiver : BroadcastReceiver
    {
        // ReSharper disable once NotAccessedField.Local
        private HttpClient? _client;

        /// <summary>
        /// Created with a count of 1 at the start of each OnReceive, so GetFeedsList queries on the
        /// shared connection run one at a time; it is disposed in the finally block.
        /// </summary>
        private SemaphoreSlim? _semaphoreSlim;

        /// <summary>
        /// Assigned in OnReceive only after InitDb and the migration check; the download helpers
        /// dereference it with !, so they must not run before that point.
        /// </summary>
        private Database? _db;

        /// <summary>
        /// Notification title for new entries; it stays null when the language setting is neither
        /// "ru" nor "en", and the notification is then built with a null title.
        /// </summary>
        private string? _newEntriesFound;

        private string? _newMessagesFound;

        /// <summary>
        /// Passed to RssFeed.TryParseString, so feed parsing follows the app language chosen in
        /// settings.
        /// </summary>
        private string? _currentLanguage;

        /// <summary>
        /// Set first in OnReceive because CanDownloadFeeds and CanShowNotifications dereference it
        /// without a null check.
        /// </summary>
        private AppSettingsManager? _appSettingsManager;

        /// <summary>
        /// Being async void, this returns to the caller at the first incomplete await and finishes
        /// later; the catch block keeps download failures from escaping.
        /// </summary>
        public override async void OnReceive(Context context, Intent intent)
        {
            _semaphoreSlim = new SemaphoreSlim(1);

            // Both flags accumulate across download rounds and are read in finally, so
            // notifications still appear when a later step throws or returns early.
            var anyFeedUpdated = false;

            var privateMessagesFound = false;

            _appSettingsManager = new AppSettingsManager(context);

            try
            {
                // Can using internet on this device ?
                if (CanDownloadFeeds(context) && !IsAppInForeground(context))
                {
                    // Must run before any new Database(), because it calls Database.Initialize
                    // with the path that DatabaseMigration also reads on the next line.
                    await InitDb(context);

                    var databaseMigration = new DatabaseMigration(context, Database.SqLiteConnectionString.DatabasePath);

                    // When the old database still exists, the whole refresh is skipped: nothing
                    // downloads, no notification is shown, and LastUpdatedTime is left unchanged.
                    if (!databaseMigration.IsOldDbExists())
                    {
                        _db = new Database();

                        var oauthSignatureProvider = new OauthSignatureProvider();

                        // The signature provider is installed before any site request is built
                        // below.
                        ApiAuth.Initialize(oauthSignatureProvider);

                        _currentLanguage = _appSettingsManager.ApplicationLanguage;

                        switch (_currentLanguage)
                        {
                            case "ru":
                                _newEntriesFound = "Доступны новые записи";
                                _newMessagesFound = "Доступны новые личные сообщения";

                                break;

                            case "en":
                                _newEntriesFound = "New stories available";
                                _newMessagesFound = "New private messages available";

                                break;
                        }

                        // The same limit is used twice: it bounds how many items parsing returns
                        // and how many stored items are kept after saving.
                        var numberOfEntriesToKeep = _appSettingsManager.NumberOfEntriesToKeep;

                        var sitesList = await _db.GetAllSitesAsync();

                        if (IsAppInForeground(context))
                        {
                            return;
                        }

                        // Sites with private messages sort first, then those with notifications
                        // on, so their entries are queued ahead of the rest.
                        var sortedSitesList = sitesList.OrderByDescending(x => x.HasPrivateMessages).ThenByDescending(x => x.ShowNotificationsOnNewItems).ToList();

                        // These id lists later filter download results, so a site only raises a
                        // flag for the kind of update it opted into.
                        var sitesListWithNotification = sortedSitesList.Where(x => x.ShowNotificationsOnNewItems).Select(x => x.Id).ToList();

                        var sitesListWithPrivateMessages = sortedSitesList.Where(x => x.HasPrivateMessages).Select(x => x.Id).ToList();

                        var cancellationTokenSource = new CancellationTokenSource();

                        var feedsList = new List<FeedInfo>();

                        // For each site a private-message entry comes before its stored feeds; for
                        // example, a site with messages and two active feeds adds [PM, feed1,
                        // feed2].
                        foreach (var site in sortedSitesList)
                        {
                            if (site.HasPrivateMessages)
                            {
                                feedsList.Add(new FeedInfo { SiteId = site.Id, ModuleType = ModuleType.PrivateMessages });
                            }

                            // Sites are queried one after another; each query also waits on the
                            // semaphore inside GetFeedsList.
                            var dbFeedsList = await GetFeedsList(site.Id);

                            feedsList.AddRange(dbFeedsList);

                            if (IsAppInForeground(context))
                            {
                                return;
                            }
                        }

                        // The loop ends once every entry has been removed from feedsList. A
                        // snapshot is enumerated because the list itself is changed inside the
                        // foreach, and Take(int.MaxValue) copies every remaining entry, so one
                        // pass starts every download.
                        while (feedsList.Count > 0)
                        {
                            var allFeeds = feedsList.Take(int.MaxValue).ToList();

                            var downloadTasks = new List<Task<DownloadResult>>();

                            foreach (var currentFeed in allFeeds)
                            {
                                // Forum and private-message entries need the full site entity for
                                // their requests; any other module type is treated as an RSS-style
                                // feed fetched by URL.
                                switch (currentFeed.ModuleType)
                                {
                                    case ModuleType.Forum:

                                        var forumSite = sortedSitesList.First(x => x.Id == currentFeed.SiteId);

                                        downloadTasks.Add(DownloadNewForumItemsCount(context, forumSite, cancellationTokenSource.Token));

                                        break;

                                    case ModuleType.PrivateMessages:

                                        var pmSite = sortedSitesList.First(x => x.Id == currentFeed.SiteId);

                                        downloadTasks.Add(DownloadNewPrivateMessages(context, pmSite, cancellationTokenSource.Token));

                                        break;

                                    default:

                                        // A feed with no stored URL passes null as the Uri; any
                                        // exception from the download then returns a zero-count
                                        // result instead of failing the round.
                                        downloadTasks.Add(
                                            DownloadNewFeedItems(context, currentFeed.Id, currentFeed.SiteId, currentFeed.FeedUrlAsString == null ? null : 
                                                new Uri(currentFeed.FeedUrlAsString), currentFeed.ModuleType, numberOfEntriesToKeep, cancellationTokenSource.Token));
                                        break;
                                }

                                // Removal from the live list, not the snapshot, is what lets the
                                // while loop finish.
                                feedsList.Remove(currentFeed);

                                // An early return leaves any started tasks unawaited, while the
                                // finally block still runs with the flags from earlier rounds.
                                if (IsAppInForeground(context))
                                {
                                    return;
                                }
                            }

                            // The downloads run concurrently. If any of them throws, this await
                            // rethrows into the outer catch, and this round's results set no
                            // flags.
                            await Task.WhenAll(downloadTasks);

                            var completedTasksResults = downloadTasks.Where(task => task.IsCompleted).Select(task => task.Result).ToList();

                            if (!anyFeedUpdated)
                            {
                                // For example, a Forum result for site 5 with NewItemsCount 3 sets
                                // the flag only if site 5 has notifications enabled;
                                // private-message results are excluded here.
                                if (completedTasksResults.Any(completedTasksResult => completedTasksResult.ModuleType != ModuleType.PrivateMessages && completedTasksResult.NewItemsCount > 0 && sitesListWithNotification.Contains(completedTasksResult.SiteId)))
                                {
                                    anyFeedUpdated = true;
                                }
                            }

                            if (!privateMessagesFound)
                            {
                                // The mirror rule for private messages: a message result counts
                                // only for a site listed as having private messages.
                                if (completedTasksResults.Any(completedTasksResult => completedTasksResult.ModuleType == ModuleType.PrivateMessages && completedTasksResult.NewItemsCount > 0 && sitesListWithPrivateMessages.Contains(completedTasksResult.SiteId)))
                                {
                                    privateMessagesFound = true;
                                }
                            }

                            if (cancellationTokenSource.IsCancellationRequested)
                            {
                                return;
                            }

                            if (IsAppInForeground(context))
                            {
                                return;
                            }

                            downloadTasks = null;
                        }

                        // Stored in UTC, and reached only when every round completes without an
                        // early return or an exception.
                        _appSettingsManager.LastUpdatedTime = DateTime.UtcNow;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is reported through Analytics with the "AlarmReceiver" tag and
                // then swallowed, so the finally block still runs normally.
                using (var analytics = new Analytics(context))
                {
                    analytics.SendException(ex, false, "AlarmReceiver");
                }
            }
            finally
            {
                // Notifications are posted only while the app remains in the background. The ids 0
                // and 1 let the entries alert and the messages alert appear side by side, and a
                // repeat with the same id replaces the earlier one.
                if (!IsAppInForeground(context))
                {
                    // Notify type of updates in the background
                    var canShowNotifications = CanShowNotifications();

                    if (anyFeedUpdated && canShowNotifications)
                    {
                        ShowToastNotification(context, _newEntriesFound, 0);
                    }

                    if (privateMessagesFound && canShowNotifications)
                    {
                        ShowToastNotification(context, _newMessagesFound, 1);
                    }
                }

                // Each resource is disposed and its field nulled, so the receiver instance holds
                // nothing after this broadcast.
                if (_client != null)
                {
                    _client.Dispose();
                    _client = null;
                }
                
                if (_db != null)
                {
                    _db.Dispose();
                    _db = null;
                }

                if (_semaphoreSlim != null)
                {
                    _semaphoreSlim.Dispose();
                    _semaphoreSlim = null;
                }
            }
        }

        /// <summary>
        /// Builds a notification whose tap opens SplashActivity with the "FromNotification" extra,
        /// and posts it under the given id.
        /// </summary>
        private void ShowToastNotification(Context context, string? content, int id)
        {
            var resultIntent = new Intent(context, typeof(SplashActivity));

            resultIntent.PutExtra("FromNotification", true);

            // NewTask is needed because the activity is started from a receiver context rather
            // than an Activity; ClearTop closes activities above an existing instance.
            resultIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);

            resultIntent.SetAction("android.intent.action.MAIN");

            // Request code 0 with UpdateCurrent makes both notifications share one PendingIntent.
            // The PendingIntent copies the Intent, so the flags and action are set before it.
            var pendingIntent = PendingIntent.GetActivity(context, 0, resultIntent, PendingIntentFlags.UpdateCurrent);

            // Sound, vibration and lights follow the system defaults, and auto-cancel removes the
            // notification once it is tapped.
            var notificationBuilder = new NotificationCompat.Builder(context).SetSmallIcon(Resource.Drawable.ic_mystar).SetContentTitle(content) // Notification title.
                .SetContentText(context.Resources.GetString(Resource.String.ap_Text_Tap_To_View)) // the message to display.
                .SetAutoCancel(true).SetContentIntent(pendingIntent).SetDefaults((int)NotificationDefaults.All);

            // If the notification service is unavailable, the null-conditional call simply shows
            // nothing.
            var manager = (NotificationManager?)context.GetSystemService(Context.NotificationService);

            manager?.Notify(id, notificationBuilder.Build());
        }

        private bool CanShowNotifications()
        {
            // Reads the user's notification switch; this depends on OnReceive having set the
            // settings manager first.
            return _appSettingsManager!.ShowNotifications;
        }

        private Task<List<FeedInfo>> GetFeedsList(int siteId)
        {
            // The query runs on a thread-pool task. Waiting on the count-1 semaphore keeps
            // concurrent calls from using the shared connection at once, and the finally block
            // releases it.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    _semaphoreSlim!.Wait();

                    // Only active feeds for the site are returned, and only these four columns are
                    // filled; any other FeedInfo members keep their defaults.
                    return _db!.Connection.Query<FeedInfo>("SELECT Id, SiteId, FeedUrlAsString, ModuleType FROM RssFeed WHERE IsActive = 1 AND SiteId = ?", siteId);
                }
                finally
                {
                    _semaphoreSlim!.Release();
                }
            });
        }

        /// <summary>
        /// Checks only the top running task. It returns false only when a task exists and its top
        /// activity belongs to another package, so an empty list counts as foreground and stops the
        /// work.
        /// </summary>
        private bool IsAppInForeground(Context context)
        {
            var activityManager = (ActivityManager?)context.GetSystemService(Context.ActivityService);

            var runningTaskInfos = activityManager!.GetRunningTasks(1);

            if (runningTaskInfos.Count > 0 && runningTaskInfos[0].TopActivity.PackageName != context.PackageName)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wi-Fi always permits downloading. Off Wi-Fi, downloading is refused only when the
        /// setting demands Wi-Fi; for example, mobile data with the setting at WiFi returns false.
        /// </summary>
        private bool CanDownloadFeeds(Context context)
        {
            if (IsConnectedToWifi(context))
            {
                // We're connected to wifi
                return true;
            }

            if (_appSettingsManager!.DownloadFeedsInBackground == NetworkConnectionType.WiFi)
            {
                // don't have permission
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses Android to open or create "mysites.db" just to learn its path, then closes it and
        /// makes sure the directory exists.
        /// </summary>
        private async Task<string> InitDb(Context context)
        {
            // ReSharper disable once ExpressionIsAlwaysNull
            var db = context.OpenOrCreateDatabase("mysites.db", FileCreationMode.Private, null);

            var dbPath = db.Path;

            db.Close();

            var dbDirName = System.IO.Path.GetDirectoryName(dbPath);

            if (!Directory.Exists(dbDirName))
            {
                Directory.CreateDirectory(dbDirName);
            }

            var dataFilePath = System.IO.Path.Combine(dbDirName, "mysitesdata");

            // When a "mysitesdata" file sits next to the database, the database file is deleted
            // first, so the tables below are created fresh.
            if (File.Exists(dataFilePath) && File.Exists(dbPath))
            {
                File.Delete(dbPath);
            }

            Database.Initialize(new SQLitePlatformAndroid(), dbPath);

            // The temporary Database is disposed when the method ends, after every table has been
            // created.
            using var db2 = new Database();

            await db2.CreateAllTablesAsync();

            return dbDirName;
        }

        /// <summary>
        /// Returns how many newly saved items of one feed survive the trim to
        /// numberOfEntriesToKeep; every failure or foreground check returns the zero-count result.
        /// </summary>
        private async Task<DownloadResult> DownloadNewFeedItems(Context context, int feedId, int siteId, Uri? feedUrl, ModuleType moduleType, int numberOfEntriesToKeep, CancellationToken cancellationToken)
        {
            var result = new DownloadResult
                {
                    SiteId = siteId,
                    NewItemsCount = 0,
                    ModuleType = moduleType
                }
                ;

            // Forum and private-message modules have their own downloaders, so they report zero
            // here.
            if (moduleType == ModuleType.Forum || moduleType == ModuleType.PrivateMessages)
            {
                return result;
            }

            DownloadContentResult? rssContentResult;

            try
            {
                rssContentResult = await HttpUtils.DownloadContent(feedUrl, cancellationToken);
            }
            catch (Exception)
            {
                return result;
            }

            // Only a 200 response with a non-blank body goes on to parsing.
            if (rssContentResult is not { ResponseStatusCode: System.Net.HttpStatusCode.OK } || string.IsNullOrWhiteSpace(rssContentResult.Content))
            {
                return result;
            }

            if (IsAppInForeground(context))
            {
                return result;
            }

            // Blog modules are parsed as Wordpress and all others as Unknown; a null result means
            // the content did not parse as a feed.
            var foundFeed = RssFeed.TryParseString(rssContentResult.Content, numberOfEntriesToKeep, _currentLanguage, moduleType == ModuleType.Blog ? CmsType.Wordpress : CmsType.Unknown);

            if (foundFeed == null)
            {
                return result;
            }

            if (IsAppInForeground(context))
            {
                return result;
            }

            var dummyFeed = new RssFeed { Id = feedId };

            var itemsGuidsWithDatesList = await _db!.GetFeedItemsInfoForFeedAsync(dummyFeed);

            if (IsAppInForeground(context))
            {
                return result;
            }

            var downloadedGuidsWithDates = new Dictionary<string, DateTime>();

            // The dating block runs only when every parsed item has the default date; dates
            // supplied by the parser are left as they are.
            if (foundFeed.Items.All(x => x.PubDateTime == default))
                // none of the downloaded rss items have valid dates, give them artificial dates
            {
                // the feed is downloaded for the first time
                if (itemsGuidsWithDatesList.Count == 0)
                {
                    // Items get descending synthetic dates one minute apart, starting now, so feed
                    // order reads newest first; three items at 12:00 become 12:00, 11:59 and
                    // 11:58.
                    var pubDateCounter = DateTime.UtcNow;

                    foreach (var rssFeedItem in foundFeed.Items)
                    {
                        rssFeedItem.PubDateTime = pubDateCounter;

                        pubDateCounter = pubDateCounter.AddMinutes(-1);
                    }
                }
                else
                {
                    // Maps each distinct non-blank guid to its (default) date, then copies over
                    // stored dates for guids already in the database.
                    downloadedGuidsWithDates = foundFeed.Items.Where(x => !string.IsNullOrWhiteSpace(x.Guid)).DistinctBy(x => x.Guid).ToDictionary(x => x.Guid, x => x.PubDateTime);

                    foreach (var itemGuidWithDate in itemsGuidsWithDatesList.Where(itemsGuidsWithDate => downloadedGuidsWithDates.ContainsKey(itemsGuidsWithDate.Guid)))
                    {
                        downloadedGuidsWithDates[itemGuidWithDate.Guid] = itemGuidWithDate.PubDateTime;
                    }

                    // Walks the map in its enumeration order. A known date becomes the new anchor,
                    // and each undated guid gets the anchor minus one second; for example [new,
                    // known 10:00, new] becomes [now-1s, 10:00, 09:59:59].
                    var lastDateTime = DateTime.UtcNow;

                    // Copying to an array lets the loop assign into the dictionary while walking
                    // it.
                    foreach (var kvPair in downloadedGuidsWithDates.ToArray())
                    {
                        if (kvPair.Value != default)
                        {
                            lastDateTime = kvPair.Value;
                        }
                        else
                        {
                            lastDateTime = lastDateTime.AddSeconds(-1);

                            downloadedGuidsWithDates[kvPair.Key] = lastDateTime;
                        }
                    }
                }
            }

            if (IsAppInForeground(context))
            {
                return result;
            }

            var itemsToSave = new List<RssFeedItem>();

            foreach (var rssFeedItem in foundFeed.Items)
            {
                if (IsAppInForeground(context))
                {
                    return result;
                }

                // An item is saved only if it has a title and its guid is not already stored, so
                // re-downloads of known items add nothing.
                if (!string.IsNullOrWhiteSpace(rssFeedItem.Title) && itemsGuidsWithDatesList.All(guidWithDate => guidWithDate.Guid != rssFeedItem.Guid))
                {
                    if (downloadedGuidsWithDates.ContainsKey(rssFeedItem.Guid))
                    {
                        rssFeedItem.PubDateTime = downloadedGuidsWithDates[rssFeedItem.Guid];
                    }

                    rssFeedItem.ModuleType = moduleType;

                    rssFeedItem.FeedId = feedId;

                    rssFeedItem.SiteId = siteId;

                    itemsToSave.Add(rssFeedItem);
                }
            }

            if (itemsToSave.Count > 0)
            {
                await _db!.SaveRssFeedItemsAsync(itemsToSave);
            }

            // Trims the feed's stored items to the configured limit; the result lists the ids that
            // were kept.
            var removedEntriesResult = await _db!.RemoveOldRssItemsForFeedAsync(dummyFeed, numberOfEntriesToKeep);

            int existentItemsCount = 0;

            // Counts only saved items whose Id is still among the kept ids; for example, five new
            // items of which the trim keeps three give NewItemsCount 3.
            foreach (var rssFeedItem in itemsToSave)
            {
                if (removedEntriesResult != null && removedEntriesResult.KeptEntriesIds.Contains(rssFeedItem.Id))
                {
                    existentItemsCount++;
                }
            }

            result.NewItemsCount = existentItemsCount;

            return result;
        }

        /// <summary>
        /// Uses one of two paths: with no stored message it fetches everything, otherwise it
        /// fetches only ids above the last stored one. The result counts messages received and not
        /// yet read.
        /// </summary>
        private async Task<DownloadResult> DownloadNewPrivateMessages(Context context, SiteEntity site, CancellationToken cancellationToken)
        {
            var result = new DownloadResult
            {
                ModuleType = ModuleType.PrivateMessages,
                NewItemsCount = 0,
                SiteId = site.Id
            };

            if (IsAppInForeground(context))
            {
                return result;
            }

            var newPrivateMessagesCount = 0;

            if (!site.HasPrivateMessages)
            {
                return result;
            }

            var pmRequest = new PrivateMessagesRequest(site, cancellationToken);

            // Whether a stored message exists decides between the full fetch and the incremental
            // fetch.
            var lastMessage = await _db!.GetLastKnownPrivateMessageAsync(site);

            if (IsAppInForeground(context))
            {
                return result;
            }

            if (lastMessage == null)
            {
                var allMessagesResult = await pmRequest.GetAllMessagesAsync();

                if (IsAppInForeground(context))
                {
                    return result;
                }

                // A full fetch is saved only on HTTP 200 with a body; in any other case the count
                // stays zero and nothing is stored.
                if (allMessagesResult.HttpStatusCode == 200 && allMessagesResult.ResponseObject != null)
                {
                    foreach (var privateMessage in allMessagesResult.ResponseObject)
                    {
                        // Only status ReceivedNotRead is taken as unread. Any other status marks
                        // it read.
                        privateMessage.IsRead = privateMessage.MessageStatus != MessageStatus.ReceivedNotRead;

                        if (!privateMessage.IsRead)
                        {
                            newPrivateMessagesCount++;
                        }

                        privateMessage.SiteId = site.Id;
                    }

                    await _db.SavePrivateMessagesListAsync(site, allMessagesResult.ResponseObject);
                }
            }
            else
            {
                var allMessagesInfoResponse = await pmRequest.GetAllMessagesInfoAsync();

                if (IsAppInForeground(context))
                {
                    return result;
                }

                if (allMessagesInfoResponse.HttpStatusCode == 200 && allMessagesInfoResponse.ResponseObject != null)
                {
                    var allMessagesInfo = allMessagesInfoResponse.ResponseObject;

                    // The highest id across the stored, received, sent and new lists, where an
                    // empty list contributes 0; for example, stored 40, received max 45 and sent
                    // max 43 give 45.
                    var maxMessageId = Math.Max(lastMessage.MessageId,
                        allMessagesInfo.ReceivedMessagesIdsList.Count > 0 ? allMessagesInfo.ReceivedMessagesIdsList.Max() : 0);

                    maxMessageId = Math.Max(maxMessageId, allMessagesInfo.SentMessagesIdsList.Count > 0 ? allMessagesInfo.SentMessagesIdsList.Max() : 0);

                    maxMessageId = Math.Max(maxMessageId,
                        allMessagesInfo.NewMessagesIdsList.Count > 0
                            ? allMessagesInfo.NewMessagesIdsList.Max()
                            : 0);

                    // The range request is made only when something newer than the stored message
                    // exists.
                    if (maxMessageId > lastMessage.MessageId)
                    {
                        var messagesByRangeResult = await pmRequest.GetMessagesByRangeAsync(lastMessage.MessageId, maxMessageId);

                        if (IsAppInForeground(context))
                        {
                            return result;
                        }

                        if (messagesByRangeResult.HttpStatusCode == 200 && messagesByRangeResult.ResponseObject != null)
                        {
                            var newMessages = new List<PrivateMessage>(messagesByRangeResult.ResponseObject.Count);

                            // The filter drops the stored boundary message and anything older,
                            // whatever the range call returns.
                            foreach (var privateMessage in messagesByRangeResult.ResponseObject.Where(privateMessage => privateMessage.MessageId > lastMessage.MessageId))
                            {
                                privateMessage.IsRead = privateMessage.MessageStatus != MessageStatus.ReceivedNotRead;

                                if (privateMessage.MessageStatus == MessageStatus.ReceivedNotRead)
                                {
                                    newPrivateMessagesCount++;
                                }

                                privateMessage.SiteId = site.Id;

                                newMessages.Add(privateMessage);
                            }

                            await _db.SavePrivateMessagesListAsync(site, newMessages);
                        }
                    }

                    // Statuses are synced whenever the info call succeeds, even if no new messages
                    // were found.
                    await _db.SyncPrivateMessageStatusesAsync(site, allMessagesInfoResponse.ResponseObject);
                }
            }

            result.NewItemsCount = newPrivateMessagesCount;

            return result;
        }

        /// <summary>
        /// Counts first-page forum topics that are unseen or have a newer last post, skipping
        /// topics whose forum or parent forum is ignored.
        /// </summary>
        private async Task<DownloadResult> DownloadNewForumItemsCount(Context context, SiteEntity site, CancellationToken cancellationToken)
        {
            var ignoredForumIds = new List<int>();

            try
            {
                // An IOException leaves the list empty, and the ??= also covers a null return, so
                // the filter below always has a list.
                ignoredForumIds = DownloadNewEntriesManager.LoadIgnoredForumIds(site);
            }
            catch (IOException)
            {
                // ignored
            }
            finally
            {
                ignoredForumIds ??= new List<int>();
            }
            
            var result = new DownloadResult
            {
                ModuleType = ModuleType.Forum,
                NewItemsCount = 0,
                SiteId = site.Id
            };

            if (IsAppInForeground(context))
            {
                return result;
            }

            // Forum requests use plain http with the site's host name.
            var forumsRequest = new ForumsRequest(new Uri($"http://{site.HostName}"));

            List<ForumTopic>? firstPageTopics;

            // Any exception from the page request is treated like a null page, and the method
            // returns zero.
            try
            {
                firstPageTopics = await forumsRequest.GetForumTopicsPageAsync(1, cancellationToken);
            }
            catch
            {
                firstPageTopics = null;
            }

            if (firstPageTopics == null)
            {
                return result;
            }

            if (IsAppInForeground(context))
            {
                return result;
            }

            var newTopicsCount = 0;

            // Maps each topic link to the last comment id already known, and is used to decide
            // which topics count as new.
            var lastCommentsOnlineTopics = await _db!.GetForumLastCommentIdsAsync(site);

            if (IsAppInForeground(context))
            {
                return result;
            }

            foreach (var firstPageTopic in firstPageTopics.Where(firstPageTopic => !ignoredForumIds.Contains(firstPageTopic.ForumId) && !ignoredForumIds.Contains(firstPageTopic.ParentForumId)))
            {
                // Without stored data, every topic that passes the filter counts as new.
                if (lastCommentsOnlineTopics == null)
                {
                    newTopicsCount++;
                }
                else
                {
                    var topicLink = firstPageTopic.TopicLink.ToString();

                    if (lastCommentsOnlineTopics.ContainsKey(topicLink))
                    {
                        var knownLastComment = lastCommentsOnlineTopics[topicLink];

                        // For example, a stored id of 100 and a page showing 105 count the topic
                        // as new.
                        if (firstPageTopic.LastPostId > knownLastComment)
                        {
                            newTopicsCount++;
                        }
                    }
                    else
                    {
                        newTopicsCount++;
                    }

                    if (IsAppInForeground(context))
                    {
                        return result;
                    }
                }
            }
            
            // The count is stored in the database only when no foreground check ended the loop
            // early.
            await _db.SetForumUnreadItemsCountAsync(site, newTopicsCount);

            result.NewItemsCount = newTopicsCount;

            return result;
        }

        private bool IsConnectedToWifi(Context context)
        {
            var connManager = (global::Android.Net.ConnectivityManager?)context.GetSystemService(Context.ConnectivityService);

            var netInfo = connManager?.ActiveNetworkInfo;

            // A null manager or no active network returns false, so downloading then depends on
            // the user setting alone.
            return netInfo != null && netInfo.Type == global::Android.Net.ConnectivityType.Wifi;
        }
    }
}
