/*
 * Recognises a URL whose response is itself an RSS or Atom document and turns that response into
 * one generic feed. CanProcessCurrentUrl obtains and caches the response, and
 * DownloadActiveRssFeeds parses that cached copy without making another request. The two calls
 * must therefore happen in that order on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core.Entities;
using MySites.Core.Interfaces;

namespace MySites.Core.CmsStuff.RssFeedsDetectors
{
    internal class DirectRssFeedDetector : RssFeedsDetector
    {
        /// <summary>
        /// Response kept between CanProcessCurrentUrl and DownloadActiveRssFeeds; the first sets
        /// it, and the second reads it and then clears it.
        /// </summary>
        private DownloadContentResult _downloadedContentResult;

        public DirectRssFeedDetector()
        {
            DetectedCmsType = CmsType.Unknown;
        }

        public override async Task<bool> CanProcessCurrentUrl(Uri urlToProcess, CancellationToken cancellationToken, DownloadContentResult downloadedContentResult = null)
        {
            var host = urlToProcess.Host;

            if (new Uri("http://" + host) == urlToProcess && downloadedContentResult != null)
            {
                _downloadedContentResult = downloadedContentResult;
            }
            else
            {
                _downloadedContentResult = await HttpUtils.DownloadContent(urlToProcess, cancellationToken);
            }
            
            if (_downloadedContentResult == null)
            {
                return false;
            }
            if (_downloadedContentResult.ResponseStatusCode != System.Net.HttpStatusCode.OK || string.IsNullOrWhiteSpace(_downloadedContentResult.Content))
            {
                return false;
            }

            // && binds tighter than ||, so this accepts text starting with <rss, text starting
            // with <?xml that also contains <rss, or any text containing <feed; an <?xml document
            // with neither tag is rejected.
            return _downloadedContentResult.Content.StartsWith("<rss") || _downloadedContentResult.Content.StartsWith("<?xml") && _downloadedContentResult.Content.Contains("<rss")
                || _downloadedContentResult.Content.Contains("<feed"); // Atom feeds here
        }

        public override Task<List<RssFeed>> DownloadActiveRssFeeds(Uri urlToProcess, CancellationToken cancellationToken, IAppSettings appSettings, IProgress<int> progress = null)
        {
            try
            {
                progress.ReportStatus(0);

                var resultList = new List<RssFeed>(1);
                // A parse result of null gives an empty list rather than null.
                var rssFeed = RssFeed.TryParseString(_downloadedContentResult.Content, appSettings, CmsType.Unknown);
                if (rssFeed != null)
                {
                    rssFeed.ModuleType = ModuleType.Generic;
                    rssFeed.FeedUrl = _downloadedContentResult.RealContentUri;
                    rssFeed.IsActive = rssFeed.Items.Count > 0;
                    if (rssFeed.ContentUrl == null)
                    {
                        rssFeed.ContentUrl = urlToProcess;
                    }
                    resultList.Add(rssFeed);
                }

                progress.ReportStatus(100);

                return Task.FromResult(resultList);
            }
            finally
            {
                // Cleared in finally, even if parsing throws, so each cached response serves a
                // single download.
                _downloadedContentResult = null;
            }
        }
    }
}
