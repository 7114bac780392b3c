/*
 * Downloads the plain http root page of a URL's host and collects the favicons and RSS feed links
 * declared in its HTML. TryFindGenericInfo clears the results of any earlier run before each
 * search. A successful response stays in DownloadedContentResult until CleanupDownloadedHtml drops
 * it, and it has the type that the detectors' CanProcessCurrentUrl accepts as already-downloaded
 * content.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using HtmlAgilityPack;

namespace MySites.Core.CmsStuff.RssFeedsDetectors
{
    public class GenericInfoDetector
    {
        private readonly List<FavIconInfo> _foundIcons = new List<FavIconInfo>();

        public List<FavIconInfo> FoundIcons
        {
            get { return _foundIcons; }
        }

        private readonly List<Uri> _foundRssFeedsUrls = new List<Uri>();

        public List<Uri> FoundRssFeedsUrls
        {
            get { return _foundRssFeedsUrls; }
        }

        public DownloadContentResult DownloadedContentResult { get; private set; }

        public Task<bool> TryFindGenericInfo(Uri url, CancellationToken cancellationToken)
        {
            DownloadedContentResult = null;
            _foundRssFeedsUrls.Clear();
            _foundIcons.Clear();
            return FindGenericInfo(url, cancellationToken);
        }

        private async Task<bool> FindGenericInfo(Uri url, CancellationToken cancellationToken)
        {
            var host = url.Host;
            var downloadContentResult = await HttpUtils.DownloadContent(new Uri("http://" + host), cancellationToken);
            // Recorded before the check, so the status is available even when the call returns
            // false.
            LastRequestStatusCode = downloadContentResult.ResponseStatusCode;
            if (string.IsNullOrWhiteSpace(downloadContentResult.Content) || LastRequestStatusCode != HttpStatusCode.OK)
            {
                return false;
            }

            // Kept only after an OK, non-blank response, and it stays set even if HTML parsing
            // then fails.
            DownloadedContentResult = downloadContentResult;
            if (DownloadedContentResult != null)
            {
                var doc = HtmlUtils.GetHtmlDocument(DownloadedContentResult.Content);
                if (doc != null)
                {
                    // Icon and feed URLs are resolved against the response's RealContentUri, not
                    // against the requested root.
                    _foundIcons.AddRange(HtmlUtils.GetFavIcons(downloadContentResult.RealContentUri, doc));
                    _foundRssFeedsUrls.AddRange(HtmlUtils.GetRssFeedsUrls(downloadContentResult.RealContentUri, doc));

                    return true;
                }
            }

            return false;
        }

        public HttpStatusCode LastRequestStatusCode { get; private set; }

        /// <summary>
        /// Drops only the held response; FoundIcons, FoundRssFeedsUrls and LastRequestStatusCode
        /// keep their values.
        /// </summary>
        public void CleanupDownloadedHtml()
        {
            DownloadedContentResult = null;
        }
    }
}
