/*
 * Base contract for feed detectors. CanProcessCurrentUrl decides whether a URL suits the detector,
 * optionally reusing already-downloaded content, and DownloadActiveRssFeeds then builds the feeds.
 * Each subclass sets DetectedCmsType in its constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core.Entities;
using MySites.Core.Interfaces;

namespace MySites.Core.CmsStuff.RssFeedsDetectors
{
    internal abstract class RssFeedsDetector
    {
        public CmsType DetectedCmsType { get; set; }

        public abstract Task<bool> CanProcessCurrentUrl(Uri urlToProcess,
            CancellationToken cancellationToken,
            DownloadContentResult downloadContentResult = null);

        public abstract Task<List<RssFeed>> DownloadActiveRssFeeds(
           Uri urlToProcess,
           CancellationToken cancellationToken,
           IAppSettings appSettings,
           IProgress<int> progress = null);
    }
}
