/*
 * Finds a site's feeds in one pass. It checks the address, downloads the site's page through
 * GenericInfoDetector, and asks a fixed list of detectors, in order, whether they recognise the
 * address, passing each one that downloaded content. Feeds then come from the first detector that
 * answers yes; when none does, they come from each feed address the page advertises. Progress goes
 * out at 0, 30, 60 and 100, and every null result is returned only after a status explains it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core.CmsStuff.RssFeedsDetectors;
using MySites.Core.Entities;
using MySites.Core.Enums;
using MySites.Core.Interfaces;

namespace MySites.Core.CmsStuff
{
    /// <summary>
    /// Finds the feeds of a site: reads its home page, lets the first detector that recognises the
    /// address download the feeds, and otherwise takes the feeds the home page advertises.
    /// </summary>
    public static class FeedsDetector
    {
        /// <summary>
        /// feedUrl is the address to look at (a feed or any page of the site), contentUrl the
        /// site's page; either may be null. Returns null, after reporting why, when no feed is found
        /// or the token is cancelled.
        /// </summary>
        public static async Task<FeedsDetectionResult> TryDetectDirectFeed(Uri contentUrl, Uri feedUrl, CancellationToken token,
            IProgress<CmsDetectionStatus> status, IProgress<int> percent, IAppSettings settings)
        {
            // The feed address wins when both are given, but the site's host and page still come
            // from contentUrl below.
            var url = feedUrl ?? contentUrl;
            // IsAbsoluteUri is checked first because reading Scheme on a relative Uri throws; only
            // http and https pass.
            if (url == null || !url.IsAbsoluteUri || (url.Scheme != Uri.UriSchemeHttp && url.Scheme != Uri.UriSchemeHttps))
            {
                Report(status, CmsDetectionStatus.InvalidUrl);
                return null;
            }
            // The page and host are taken from contentUrl when it is usable, so a feed on another
            // host is still credited to the site.
            var siteUrl = contentUrl != null && contentUrl.IsAbsoluteUri ? contentUrl : url;

            try
            {
                Report(status, CmsDetectionStatus.DetectingCms);
                percent.ReportStatus(0);
                var genericInfo = new GenericInfoDetector();
                await genericInfo.TryFindGenericInfo(siteUrl, token).ConfigureAwait(false);
                percent.ReportStatus(30);

                RssFeedsDetector detector = null;
                // Order decides the winner when several detectors could recognise the same
                // address: the loop stops at the first yes.
                foreach (var candidate in new RssFeedsDetector[] { new VkontakteDetector(), new DirectRssFeedDetector(), new WordpressRssFeedsDetector(), new UcozRssFeedsDetector() })
                {
                    // The generic detector's downloaded content is reused here, so candidates can
                    // decide without fetching the page again.
                    if (await candidate.CanProcessCurrentUrl(url, token, genericInfo.DownloadedContentResult).ConfigureAwait(false))
                    {
                        detector = candidate;
                        break;
                    }
                }
                percent.ReportStatus(60);

                Report(status, CmsDetectionStatus.DownloadingRssFeeds);
                var feeds = new List<RssFeed>();
                if (detector != null)
                {
                    // A null answer from the detector counts as no feeds, since AddRange would
                    // throw on null.
                    feeds.AddRange(await detector.DownloadActiveRssFeeds(url, token, settings).ConfigureAwait(false) ?? new List<RssFeed>());
                }
                else
                {
                    // Fallback: each advertised address is checked and downloaded on its own, and
                    // feeds from several addresses simply add up, repeats included.
                    foreach (var advertisedUrl in genericInfo.FoundRssFeedsUrls)
                    {
                        var direct = new DirectRssFeedDetector();
                        if (await direct.CanProcessCurrentUrl(advertisedUrl, token).ConfigureAwait(false))
                        {
                            feeds.AddRange(await direct.DownloadActiveRssFeeds(advertisedUrl, token, settings).ConfigureAwait(false));
                        }
                    }
                }
                // After this, only FoundIcons and LastRequestStatusCode are read from genericInfo.
                genericInfo.CleanupDownloadedHtml();

                if (feeds.Count == 0)
                {
                    // A matched detector with no feeds gives CmsNotDetected; otherwise the page's
                    // status decides, e.g. a 404 page with nothing advertised gives
                    // HttpRequestFailed, and an OK page with nothing usable gives
                    // NoFeedsAvailable.
                    Report(status, detector != null ? CmsDetectionStatus.CmsNotDetected
                        : genericInfo.LastRequestStatusCode == HttpStatusCode.RequestTimeout ? CmsDetectionStatus.RequestTimeout
                        : genericInfo.LastRequestStatusCode != HttpStatusCode.OK ? CmsDetectionStatus.HttpRequestFailed
                        : CmsDetectionStatus.NoFeedsAvailable);
                    return null;
                }

                var host = siteUrl.Host;
                // The largest icon is chosen; with none found, the host's /favicon.ico over http
                // is used.
                var icon = genericInfo.FoundIcons.OrderByDescending(x => x.Size).FirstOrDefault();
                // A feed title names the site only when exactly one feed was found; with two feeds
                // the host name is used, and without a detector the CMS type is Unknown.
                var siteInfo = new SiteEntity
                {
                    HostName = host,
                    DisplayName = feeds.Count == 1 && !string.IsNullOrWhiteSpace(feeds[0].FeedTitle) ? feeds[0].FeedTitle : host,
                    CmsType = detector != null ? detector.DetectedCmsType : CmsType.Unknown,
                    FaviconUrl = icon != null ? icon.IconUrl : new Uri("http://" + host + "/favicon.ico")
                };

                // Feeds with no items still make a result, but under a different status.
                Report(status, feeds.Any(x => x.Items.Count > 0) ? CmsDetectionStatus.CmsDetected : CmsDetectionStatus.DownloadedFeedsWithNoItems);
                percent.ReportStatus(100);
                return new FeedsDetectionResult { DownloadedFeeds = feeds, SiteInfo = siteInfo };
            }
            catch (OperationCanceledException)
            {
                // Cancellation thrown anywhere in the try, detectors included, ends here with
                // null; other exceptions reach the caller.
                Report(status, CmsDetectionStatus.DetectionCancelled);
                return null;
            }
        }

        /// <summary>
        /// The status reporter is optional: a null one is skipped.
        /// </summary>
        private static void Report(IProgress<CmsDetectionStatus> status, CmsDetectionStatus value)
        {
            if (status != null)
            {
                status.Report(value);
            }
        }
    }
}
