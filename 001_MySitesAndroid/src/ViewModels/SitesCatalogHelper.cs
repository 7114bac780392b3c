/*
 * Adds a catalog site and its feeds to the database. TryAddFeedToDb cancels the model's running
 * work and shows a progress dialog whose Cancel button cancels the model's token. It then passes
 * the stored feed's URLs to FeedsDetector, and failure statuses close the dialog with a toast and,
 * for most of them, an analytics event. With a result, the feeds are deduplicated and either
 * merged into a stored site with the same host through SaveNewFeedsToExistingSite or saved as a
 * new site, and EventsManager is notified of what was saved. The callback then receives that site,
 * or null when detection returned nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using MySites.Android.Services;
using MySites.Core;
using MySites.Core.CmsStuff;
using MySites.Core.Entities;
using MySites.Core.Enums;
using MySites.Core.Interfaces;

namespace MySites.Android.ViewModels
{
    /// <summary>
    /// Localized messages are read once in the constructor, and _feed is the catalog entry that
    /// each run processes and that the analytics events report.
    /// </summary>
    internal class SitesCatalogHelper
    {
        private readonly BaseModel _model;
        /// <summary>
        /// Not readonly, because the TryAddFeedToDb(RssFeed) overload replaces it before each run.
        /// </summary>
        private RssFeed _feed;
        /// <summary>
        /// May be null. When set, it receives the resulting site, or null, each time a run reaches
        /// its end.
        /// </summary>
        private readonly Action<SiteEntity> _foundFeedCallback;
        private readonly string _connectingToSiteString;
        private readonly string _feedsNotFound;
        private readonly string _invalidUrl;
        private readonly string _gettingRssFeeds;
        private readonly string _httpRequestFail;
        private readonly string _noNewFeedsFound;
        private readonly string _httpRequestTimeout;
        private string _cancelStr;

        public SitesCatalogHelper(BaseModel model, RssFeed feed, Action<SiteEntity> foundFeedCallback)
        {
            this._model = model;
            this._feed = feed;
            this._foundFeedCallback = foundFeedCallback;
            // Context must be a BaseActivity, because TryAddFeedToDb casts it to show toasts.
            var resources = model.Context.Resources;
            this._connectingToSiteString = resources.GetString(Resource.String.connecting_to_site);
            this._feedsNotFound = resources.GetString(Resource.String.feeds_not_found);
            this._invalidUrl = resources.GetString(Resource.String.invalid_url);
            this._gettingRssFeeds = resources.GetString(Resource.String.getting_rss_feeds);
            this._httpRequestFail = resources.GetString(Resource.String.http_request_fail);
            this._noNewFeedsFound = resources.GetString(Resource.String.no_new_feeds_found);
            this._httpRequestTimeout = resources.GetString(Resource.String.http_request_timeout);
            this._cancelStr = resources.GetString(Resource.String.cancel);
        }

        /// <summary>
        /// Adds new site and feed url to database.
        /// </summary>
        /// <param name="feed">Feed entity.</param>
        /// <returns>Returns Task object.</returns>
        public async Task TryAddFeedToDb(RssFeed feed)
        {
            // Set before delegating, because the parameterless overload reads the URLs, title and
            // favicon of _feed, and the status handler reports its URL.
            this._feed = feed;
            await TryAddFeedToDb();
        }

        /// <summary>
        /// Adds site and feed url to database.
        /// </summary>
        /// <returns>Returns Task object.</returns>
        public async Task TryAddFeedToDb()
        {
            // Called before the token below is taken, so earlier work on the model is cancelled
            // before this run uses CancellationTokenSource.
            this._model.CancelAllTasks();

            var progressDialog = new ProgressDialog(this._model.Context);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
            progressDialog.SetMessage(this._gettingRssFeeds);
            // Back presses cannot dismiss the dialog. The Negative button below is its only way to
            // cancel, and it cancels the token source the detector receives.
            progressDialog.SetCancelable(false);
            progressDialog.SetButton((int)DialogButtonType.Negative, this._cancelStr, (sender, args) => this._model.CancellationTokenSource.Cancel());
            var activity = (BaseActivity)this._model.Context;
            // Progress<T> captures the current SynchronizationContext when it is created, so this
            // handler runs on the context that called TryAddFeedToDb and touches the dialog and
            // toasts there. The first three statuses are intermediate and change nothing; every
            // other listed status dismisses the dialog.
            var progress = new Progress<CmsDetectionStatus>(status =>
            {
                switch (status)
                {
                    case CmsDetectionStatus.DetectingCms:
                        break;
                    case CmsDetectionStatus.DownloadingRssFeeds:
                        break;
                    case CmsDetectionStatus.CmsDetected:
                        break;
                    case CmsDetectionStatus.NoFeedsAvailable:
                        progressDialog.Dismiss();
                        activity.ShowToast(this._feedsNotFound);
                        break;
                    // Closes the dialog with no toast and no analytics event.
                    case CmsDetectionStatus.DownloadedFeedsWithNoItems:
                        progressDialog.Dismiss();
                        break;
                    case CmsDetectionStatus.InvalidUrl:
                        // Each failure case opens its own Analytics instance, sends one event that
                        // carries the feed URL, and disposes it before the dialog closes.
                        using (var analytics = new Analytics(activity))
                        {
                            analytics.SendEvent("Добавление ленты из каталога", "Некорректный URL ленты", this._feed.FeedUrlAsString, 0);
                        }

                        progressDialog.Dismiss();
                        activity.ShowToast(this._invalidUrl);
                        break;
                    // This status shows the same message as NoFeedsAvailable but also sends an
                    // analytics event.
                    case CmsDetectionStatus.CmsNotDetected:
                        using (var analytics = new Analytics(activity))
                        {
                            analytics.SendEvent("Добавление ленты из каталога", "RSS ленты не обнаружены", this._feed.FeedUrlAsString, 0);
                        }

                        progressDialog.Dismiss();
                        activity.ShowToast(this._feedsNotFound);
                        break;
                    case CmsDetectionStatus.HttpRequestFailed:
                        using (var analytics = new Analytics(activity))
                        {
                            analytics.SendEvent("Добавление ленты из каталога", "Ошибка подключения к сайту", this._feed.FeedUrlAsString, 0);
                        }

                        progressDialog.Dismiss();
                        activity.ShowToast(this._httpRequestFail);
                        break;
                    case CmsDetectionStatus.RequestTimeout:
                        using (var analytics = new Analytics(activity))
                        {
                            analytics.SendEvent("Добавление ленты из каталога", "Сайт не отвечает", this._feed.FeedUrlAsString, 0);
                        }

                        progressDialog.Dismiss();
                        activity.ShowToast(this._httpRequestTimeout);
                        break;
                }
            });

            var completeProgress = new Progress<int>(x => progressDialog.Progress = x);
            var settings = new AppSettingsManager(this._model.Context);

            progressDialog.Show();
            // A null result skips all saving, so newSite stays null and the callback below
            // receives null.
            var result = await Core.CmsStuff.FeedsDetector.TryDetectDirectFeed(
                this._feed.ContentUrl,
                this._feed.FeedUrl,
                this._model.CancellationTokenSource.Token,
                progress,
                completeProgress,
                settings);
            SiteEntity newSite = null;
            if (result != null)
            {
                foreach (var rssFeed in result.DownloadedFeeds)
                {
                    // A feed without a title borrows the catalog entry's title.
                    if (string.IsNullOrWhiteSpace(rssFeed.FeedTitle))
                    {
                        rssFeed.FeedTitle = this._feed.FeedTitle;
                    }
                }

                // The list is sorted by URL string first, and Distinct keeps the first item of
                // each group that RssFeedComparer treats as equal. So if feeds A and B are equal
                // under the comparer and A's URL sorts first, only A survives.
                var downloadedFeeds =
                    result.DownloadedFeeds
                          .OrderBy(x => x.FeedUrlAsString)
                          .Distinct(RssFeed.RssFeedComparer)
                          .ToList();

                List<SiteEntity> allSites;
                // Each database step opens and disposes its own Database instance.
                using (var db = new Core.Database())
                {
                    allSites = await db.GetAllSitesAsync();
                }

                // If a stored site matches the detected site's host name through CompareHostName,
                // the feeds are merged into it and no new site is created.
                var existingSite = allSites.FirstOrDefault(x => result.SiteInfo.CompareHostName(x));
                if (existingSite != null)
                {
                    // This call trims downloadedFeeds in place to the feeds not yet stored, so the
                    // first item used below is a new feed. If nothing is new, the run ends here
                    // with a toast naming the site, and the callback is not called.
                    var newFeedsDownloaded = await SaveNewFeedsToExistingSite(existingSite, downloadedFeeds);
                    if (!newFeedsDownloaded)
                    {
                        progressDialog.Dismiss();
                        activity.ShowToast(string.Format(this._noNewFeedsFound, existingSite.DisplayName));
                        return;
                    }

                    EventsManager.Instance.SendSiteSettingsChanged(existingSite);
                    var feed = downloadedFeeds.FirstOrDefault();
                    if (feed != null)
                    {
                        EventsManager.Instance.SendNewFeedUrlAdded(feed.FeedUrl.RemoveTrailingSlashes());
                    }
                    newSite = existingSite;
                }
                else
                {
                    // A new site goes to the end of the list: with 5 sites stored, it gets
                    // position 6.
                    result.SiteInfo.PositionInList = allSites.Count + 1;
                    // The catalog favicon replaces the detected one only when the detected URL
                    // ends with the generic /favicon.ico path.
                    if (this._feed.FaviconUrl != null && result.SiteInfo.FaviconUrlAsString.EndsWith("/favicon.ico"))
                    {
                        result.SiteInfo.FaviconUrl = this._feed.FaviconUrl;
                    }

                    using (var db = new Core.Database())
                    {
                        await db.SaveNewSiteAsync(result.SiteInfo, downloadedFeeds);
                    }

                    foreach (var rssFeed in downloadedFeeds)
                    {
                        EventsManager.Instance.SendNewFeedUrlAdded(rssFeed.FeedUrl.RemoveTrailingSlashes());
                    }

                    downloadedFeeds.Clear();
                    newSite = result.SiteInfo;
                    EventsManager.Instance.SendNewSiteAdded(newSite);
                    // This event reports the site's host name rather than the feed URL used by the
                    // failure events.
                    using (var analytics = new Analytics(this._model.Context))
                    {
                        analytics.SendEvent("Добавление сайта из каталога", "Добавлен новый сайт", result.SiteInfo.HostName, 0);
                    }
                }
            }

            // Reached on both save paths and when result is null. Failure statuses may already
            // have dismissed the dialog.
            progressDialog.Dismiss();
            if (this._foundFeedCallback != null)
            {
                this._foundFeedCallback(newSite);
            }
        }

        /// <summary>
        /// Works on the caller's list in place. A downloaded feed is removed when its URL, with
        /// trailing slashes removed, matches a stored feed of the site, and false is returned when
        /// nothing is left. For example, with stored feeds A and B and downloaded feeds A/ and C,
        /// only C remains; it is saved and announced, and the method returns true.
        /// </summary>
        private async Task<bool> SaveNewFeedsToExistingSite(SiteEntity existingSite, System.Collections.Generic.List<RssFeed> downloadedFeeds)
        {
            using (var db = new Core.Database())
            {
                var existingFeeds = await db.GetRssFeedsForSiteAsync(existingSite);

                // Remove feeds with same urls.
                var existingFeedsUrls = existingFeeds.Select(x => x.FeedUrl.RemoveTrailingSlashes());
                // Matches are collected first and removed afterwards, because removing from
                // downloadedFeeds while the inner loop enumerates it would throw
                // InvalidOperationException.
                var downloadedFeedsToRemove = new System.Collections.Generic.List<RssFeed>(downloadedFeeds.Count);
                // A downloaded feed that matches several stored URLs is collected more than once.
                // The extra Remove calls find nothing and leave the list unchanged.
                foreach (var existingFeedsUrl in existingFeedsUrls)
                {
                    foreach (var downloadedFeed in downloadedFeeds)
                    {
                        if (existingFeedsUrl.CompareTo(downloadedFeed.FeedUrl.RemoveTrailingSlashes()))
                        {
                            downloadedFeedsToRemove.Add(downloadedFeed);
                        }
                    }
                }

                foreach (var rssFeed in downloadedFeedsToRemove)
                {
                    downloadedFeeds.Remove(rssFeed);
                }

                if (downloadedFeeds.Count == 0)
                {
                    return false;
                }

                // A site that held one feed and was named after it takes its host name as display
                // name, because at least one more feed is saved below.
                if (existingFeeds.Count == 1 && existingSite.DisplayName == existingFeeds.First().FeedTitle)
                {
                    existingSite.DisplayName = existingSite.HostName;
                    await db.SaveSiteAsync(existingSite);
                }

                // Only the first forum feed counts. Its items set the unread count and are then
                // cleared, so they are not saved as feed items. Without a forum feed the stored
                // count is kept.
                var downloadedForum = downloadedFeeds.FirstOrDefault(x => x.ModuleType == ModuleType.Forum);
                var unreadItemsCount = 0;
                if (downloadedForum != null)
                {
                    unreadItemsCount = downloadedForum.Items.Count;
                    downloadedForum.Items.Clear();
                    await db.SetForumUnreadItemsCountAsync(existingSite, unreadItemsCount);
                }

                // Saves every remaining feed, including a forum feed whose items were just
                // cleared.
                await db.SaveFeedsForSiteAsync(existingSite, downloadedFeeds);
                foreach (var downloadedFeed in downloadedFeeds)
                {
                    EventsManager.Instance.SendNewFeedUrlAdded(downloadedFeed.FeedUrl.RemoveTrailingSlashes());
                }
            }

            return true;
        }
    }
}
