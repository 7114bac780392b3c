/*
 * Recognises sites built with the site builder and collects their feeds. Recognition looks for a
 * script path in the home page, using the page the caller passes or one it fetches itself.
 * Collection requests each content module's feed and the forum page at the same time, keeps the
 * module answers that parse as feeds, and turns the forum's first page of topics into a feed built
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using HtmlAgilityPack;
using MySites.Core.Entities;
using MySites.Core.ForumsStuff;
using MySites.Core.Interfaces;

namespace MySites.Core.CmsStuff.RssFeedsDetectors
{
    /// <summary>
    /// Treats a site as made with the site builder when its home page loads the builder's scripts
    /// from /.s/src/; its feeds are its modules' feeds at /{module}/rss and its forum.
    /// </summary>
    internal class UcozRssFeedsDetector : RssFeedsDetector
    {
        private static readonly ModuleType[] ContentModules =
        {
            ModuleType.Blog, ModuleType.Photo, ModuleType.Board, ModuleType.Dir,
            ModuleType.Load, ModuleType.News, ModuleType.Publ, ModuleType.Stuff
        };

        public UcozRssFeedsDetector()
        {
            // FeedsDetector copies this into the site's CmsType when this detector wins.
            DetectedCmsType = CmsType.Ucoz;
        }

        public override async Task<bool> CanProcessCurrentUrl(Uri urlToProcess, CancellationToken cancellationToken, DownloadContentResult downloadedContentResult = null)
        {
            // Without a page from the caller, only the host is kept: for an https address of a
            // deep page, the http home page is fetched.
            if (downloadedContentResult == null)
            {
                downloadedContentResult = await HttpUtils.DownloadContent(new Uri("http://" + urlToProcess.Host), cancellationToken);
            }

            // A failed or blank answer counts as not recognised, with no search for the marker.
            if (downloadedContentResult.ResponseStatusCode != System.Net.HttpStatusCode.OK || string.IsNullOrWhiteSpace(downloadedContentResult.Content))
            {
                return false;
            }

            // A plain substring search anywhere in the page, not an HTML parse.
            return downloadedContentResult.Content.Contains("/.s/src/");
        }

        public override async Task<List<RssFeed>> DownloadActiveRssFeeds(
            Uri urlToProcess,
            CancellationToken cancellationToken,
            IAppSettings appSettings,
            IProgress<int> progress = null)
        {
            progress.ReportStatus(0);
            // Only the host is used, so every request below goes over http to the site root,
            // whatever the scheme, port or path of the given address.
            var host = urlToProcess.Host;

            // The module feeds and the forum's page are requested in parallel; a module the site
            // does not have answers with something other than a feed.
            var moduleTasks = ContentModules.ToDictionary(x => x, x => HttpUtils.DownloadContent(
                new Uri(string.Format("http://{0}/{1}/rss", host, x.ToString().ToLowerInvariant())), cancellationToken));
            var forumTask = HttpUtils.DownloadContent(new Uri(string.Format("http://{0}/forum/", host)), cancellationToken);
            // All nine requests finish before any result is read, so the Result reads below never
            // block; a cancelled or failed request makes this await throw instead.
            await Task.WhenAll(moduleTasks.Values.Concat(new[] { forumTask }));
            progress.ReportStatus(60);

            var resultList = new List<RssFeed>();
            foreach (var moduleTask in moduleTasks)
            {
                var downloadResponse = moduleTask.Value.Result;
                // Non-OK answers are skipped, and so is any module whose content does not parse,
                // since TryParseString then yields null.
                var rssFeed = downloadResponse.ResponseStatusCode == System.Net.HttpStatusCode.OK
                    ? RssFeed.TryParseString(downloadResponse.Content, appSettings, CmsType.Ucoz)
                    : null;
                if (rssFeed != null)
                {
                    rssFeed.ModuleType = moduleTask.Key;
                    // The response's RealContentUri is stored, not the address that was requested.
                    rssFeed.FeedUrl = downloadResponse.RealContentUri;
                    // An empty module feed is kept but marked inactive.
                    rssFeed.IsActive = rssFeed.Items.Count > 0;
                    // When the feed names no page of its own, the address passed in is used.
                    if (rssFeed.ContentUrl == null)
                    {
                        rssFeed.ContentUrl = urlToProcess;
                    }
                    resultList.Add(rssFeed);
                }
            }

            // The forum has no feed: its topics of the first page stand as the feed's items, for
            // the caller to count as unread.
            var forumPage = forumTask.Result;
            // The forum is taken to exist only when its page answers OK with some content.
            if (forumPage.ResponseStatusCode == System.Net.HttpStatusCode.OK && !string.IsNullOrWhiteSpace(forumPage.Content))
            {
                // Only the first page of topics is read; when the request yields null, Items stays
                // null.
                var topics = await new ForumsRequest(forumPage.RealContentUri).GetForumTopicsPageAsync(1, cancellationToken);
                // The page's title, entity-decoded and trimmed, names the feed; without a title
                // the module name is used.
                var title = HtmlUtils.GetHtmlDocument(forumPage.Content)?.DocumentNode.SelectSingleNode("//title");
                resultList.Add(new RssFeed
                {
                    FeedTitle = title != null ? HtmlEntity.DeEntitize(title.InnerText).Trim() : ModuleType.Forum.ToString(),
                    FeedUrl = forumPage.RealContentUri,
                    ContentUrl = forumPage.RealContentUri,
                    ModuleType = ModuleType.Forum,
                    IsActive = true,
                    Items = topics?.Select(x => new RssFeedItem
                    {
                        Title = x.TopicName,
                        ItemContentUrl = x.TopicLink,
                        Guid = x.TopicLink.ToString(),
                        PubDateTime = x.LastPostDateTime,
                        ModuleType = ModuleType.Forum
                    }).ToList()
                });
            }

            progress.ReportStatus(100);
            return resultList;
        }
    }
}
