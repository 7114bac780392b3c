/*
 * Recognises WordPress sites by WordPress folder paths in their home page and reads the feed from
 * the ?feed=rss query on the host root. Nothing is cached between the two calls, so
 * DownloadActiveRssFeeds makes its own request.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core.Entities;
using MySites.Core.Interfaces;

namespace MySites.Core.CmsStuff.RssFeedsDetectors
{
    internal class WordpressRssFeedsDetector : RssFeedsDetector
    {
        public WordpressRssFeedsDetector()
        {
            DetectedCmsType = CmsType.Wordpress;
        }

        public override async Task<bool> CanProcessCurrentUrl(Uri urlToProcess, CancellationToken cancellationToken, DownloadContentResult downloadedContentResult = null)
        {
            var host = urlToProcess.Host;

            // Content supplied by the caller is used whatever the URL; otherwise the plain http
            // root of the host is downloaded, not the URL's own path.
            if (downloadedContentResult == null)
            {
                downloadedContentResult = await HttpUtils.DownloadContent(new Uri("http://" + host), cancellationToken);
            }

            if (downloadedContentResult.ResponseStatusCode != System.Net.HttpStatusCode.OK || string.IsNullOrWhiteSpace(downloadedContentResult.Content))
            {
                return false;
            }

            // Any occurrence of /wp-content/, /wp-admin/ or /wp-includes/ anywhere in the text
            // counts as a match.
            var wpRegex = new Regex("(?:/wp-content/)|(?:/wp-admin/)|(?:/wp-includes/)");
            return wpRegex.IsMatch(downloadedContentResult.Content);
        }

        public override async Task<List<RssFeed>> DownloadActiveRssFeeds(
            Uri urlToProcess,
            CancellationToken cancellationToken,
            IAppSettings appSettings,
            IProgress<int> progress = null)
        {
            progress.ReportStatus(0);
            var host = urlToProcess.Host;

            var downloadResponse = await HttpUtils.DownloadContent(new Uri(string.Format("http://{0}/?feed=rss", host)), cancellationToken);
            if (downloadResponse.ResponseStatusCode != System.Net.HttpStatusCode.OK || string.IsNullOrWhiteSpace(downloadResponse.Content))
            {
                return null;
            }

            var resultList = new List<RssFeed>(1);
            // Parsed with CmsType.Unknown and stored as a generic module; a failed request returns
            // null, while a failed parse returns an empty list.
            var rssFeed = RssFeed.TryParseString(downloadResponse.Content, appSettings, CmsType.Unknown);
            if (rssFeed != null)
            {
                rssFeed.ModuleType = ModuleType.Generic;
                rssFeed.FeedUrl = downloadResponse.RealContentUri;
                rssFeed.IsActive = rssFeed.Items.Count > 0;
                if (rssFeed.ContentUrl == null)
                {
                    rssFeed.ContentUrl = urlToProcess;
                }
                resultList.Add(rssFeed);
            }

            progress.ReportStatus(100);
            return resultList;
        }
    }
}
