/*
 * Runs FeedsDetector and NewEntriesDownloader against the sites of the test web. One theory
 * checks, for each kind of site, the feeds found, their module types and item counts, the CMS type
 * and the last progress status. A second checks the status reported when nothing is found. The
 * last test downloads the same feed twice and checks that entries are saved only once and trimmed
 * to the number to keep.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core;
using MySites.Core.CmsStuff;
using MySites.Core.Entities;
using MySites.Core.Enums;
using Xunit;

namespace MySites.Tests
{
    // Database keeps one database path for the process, so these run one at a time.
    [Collection("Database")]
    public class FeedsTests : WebTest
    {
        /// <summary>
        /// Only the last reported status is kept, so the tests check where detection ended, not the
        /// steps on the way. Report runs synchronously here, not through a synchronization context
        /// as Progress&lt;T&gt; does.
        /// </summary>
        private class LastStatus : IProgress<CmsDetectionStatus>
        {
            public CmsDetectionStatus Value { get; private set; }

            public void Report(CmsDetectionStatus value)
            {
                Value = value;
            }
        }

        private static Uri ToUri(string url)
        {
            // RelativeOrAbsolute lets an address without a scheme, such as "news.example", become
            // a relative Uri instead of throwing, so the detector itself has to reject it.
            return url == null ? null : new Uri(url, UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// Each row gives the expected feed titles and the matching "ModuleType itemCount" pairs,
        /// both joined by "|" in the same order. For example, news.example yields two Generic
        /// feeds, with 3 and 2 items. The third row passes only a feed URL and no content URL.
        /// </summary>
        [Theory]
        [InlineData("http://news.example/", null, "Example News|Example News: photos", "Generic 3|Generic 2", CmsType.Unknown)]
        [InlineData("http://wp.example/", null, "Cooking Notes", "Generic 2", CmsType.Wordpress)]
        [InlineData(null, "http://feeds.example/digest.xml", "Weekly Digest", "Generic 2", CmsType.Unknown)]
        [InlineData("http://vk.com/club5", null, "Garden Club page", "VkPage 2", CmsType.Vkontakte)]
        // The forum feed holds the 3 topics of the forum's first page.
        [InlineData("http://forum.example/", null, "Новости - Клуб горожан|Форум - Клуб горожан", "News 2|Forum 3", CmsType.Ucoz)]
        public async Task TryDetectDirectFeed_FindsTheFeedsOfEachKindOfSite(string contentUrl, string feedUrl, string titles, string modulesAndItems, CmsType cmsType)
        {
            var status = new LastStatus();
            var result = await FeedsDetector.TryDetectDirectFeed(ToUri(contentUrl), ToUri(feedUrl), CancellationToken.None, status, null, new Settings());

            Assert.Equal(titles, string.Join("|", result.DownloadedFeeds.Select(x => x.FeedTitle)));
            Assert.Equal(modulesAndItems, string.Join("|", result.DownloadedFeeds.Select(x => x.ModuleType + " " + x.Items.Count)));
            // Every feed that is found is expected to come back active, not only the first.
            Assert.All(result.DownloadedFeeds, feed => Assert.True(feed.IsActive));
            Assert.Equal(cmsType, result.SiteInfo.CmsType);
            Assert.Equal(CmsDetectionStatus.CmsDetected, status.Value);
        }

        [Theory]
        [InlineData("news.example", CmsDetectionStatus.InvalidUrl)]
        [InlineData("http://unknown.example/", CmsDetectionStatus.HttpRequestFailed)]
        public async Task TryDetectDirectFeed_ReportsWhyNothingWasFound(string url, CmsDetectionStatus expected)
        {
            var status = new LastStatus();
            // On failure the detector returns null and the status says why. An address without a
            // scheme gives InvalidUrl, and a host the test web does not serve gives
            // HttpRequestFailed.
            Assert.Null(await FeedsDetector.TryDetectDirectFeed(ToUri(url), null, CancellationToken.None, status, null, new Settings()));
            Assert.Equal(expected, status.Value);
        }

        [Fact]
        public async Task DownloadNewFeedItems_SavesNewItemsOnceAndTrims()
        {
            var feed = new RssFeed { FeedUrl = new Uri("http://news.example/rss.xml"), ModuleType = ModuleType.Generic, IsActive = true };
            await SaveSiteAsync(new SiteEntity { HostName = "news.example" }, feed);

            var first = await NewEntriesDownloader.DownloadNewFeedItems(feed, new Settings(), CancellationToken.None);
            // The second run sees the same guids, so nothing new is saved, but the lower
            // NumberOfEntriesToKeep still trims the stored entries from 3 to 2.
            var second = await NewEntriesDownloader.DownloadNewFeedItems(feed, new Settings { NumberOfEntriesToKeep = 2 }, CancellationToken.None);

            Assert.Equal(new[] { "news-2024-spring", "news-2024-garden", "news-2024-roads" }, first.NewSavedEntries.Select(x => x.Guid));
            Assert.Empty(second.NewSavedEntries);
            using (var db = new Database())
            {
                // The titles are sorted before comparing, so the test does not depend on the order
                // GetItemsForFeedAsync returns.
                Assert.Equal(new[] { "Spring is here", "The garden opens" }, (await db.GetItemsForFeedAsync(feed)).Select(x => x.Title).OrderBy(x => x));
            }
        }
    }
}
