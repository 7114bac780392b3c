/*
 * Checks the forum reader against the stub site at forum.example. The first test reads topic
 * pages, one topic's posts and the section list through ForumsRequest. The second test saves a
 * site through WebTest's SaveSiteAsync and stores one topic's last comment id with Database. It
 * then has NewEntriesDownloader count new topics with different ignored forum ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core;
using MySites.Core.Entities;
using MySites.Core.ForumsStuff;
using Xunit;

namespace MySites.Tests
{
    // Database keeps one database path for the process, so these run one at a time.
    [Collection("Database")]
    public class ForumTests : WebTest
    {
        [Fact]
        public async Task ForumsRequest_ReadsTopicsPostsAndCategories()
        {
            // Built from the site root and reused for both topic pages and the category list.
            var request = new ForumsRequest(new Uri("http://forum.example"));

            var topics = await request.GetForumTopicsPageAsync(1, CancellationToken.None);
            var topic = topics[0];
            // A second request built from the topic's own link. Passing TotalPagesCount (2) asks
            // for the last page, which is why the posts below are #3 and #4 and their link ends in
            // -2.
            var posts = await new ForumsRequest(topic.TopicLink).GetPostsFromForum(topic.TopicLink, topic.TotalPagesCount, CancellationToken.None);
            var categories = await request.GetForumCategories(CancellationToken.None);

            // The topic id is the middle part of the path: "/forum/3-12-1" splits on '-' into
            // "/forum/3", "12", "1", giving 12. The expected order is the order on page 1.
            Assert.Equal(new[] { 12, 14, 13 }, topics.Select(x => int.Parse(x.TopicLink.AbsolutePath.Split('-')[1])));
            Assert.Equal(("Весенний субботник", "Новости", 3, 0, 3, 2), (topic.TopicName, topic.ForumName, topic.ForumId, topic.ParentForumId, topic.RepliesCount, topic.TotalPagesCount));
            Assert.Equal((58, "Анна", new DateTime(2024, 3, 5, 14, 20, 0)), (topic.LastPostId, topic.LastPostAuthor, topic.LastPostDateTime));
            // Page 2 holds one topic, and page 3, past the end, gives an empty list rather than an
            // error.
            Assert.Single(await request.GetForumTopicsPageAsync(2, CancellationToken.None));
            Assert.Empty(await request.GetForumTopicsPageAsync(3, CancellationToken.None));
            Assert.Equal(new[] { (54, 3, "Вера"), (58, 4, "Анна") }, posts.Select(x => (x.PostId, x.PostNumber, x.AuthorName)));
            Assert.Equal(new Uri("http://forum.example/forum/3-12-2#post58"), posts[1].DirectUrl);
            // PostMessage keeps the post's HTML markup, quotes included.
            Assert.Contains("<blockquote>", posts[1].PostMessage);
            // Each category is flattened to "Title: id title, ..." so that the grouping, the ids
            // and the order are checked in one string.
            Assert.Equal("Общий раздел: 3 Новости, 6 Флейм; Поддержка: 4 Вопросы, 5 Android",
                string.Join("; ", categories.Select(c => c.Title + ": " + string.Join(", ", c.Items.Select(x => x.Id + " " + x.Title)))));
        }

        [Fact]
        public async Task DownloadNewForumItemsCount_CountsNewTopicsOutsideIgnoredForums()
        {
            var site = await SaveSiteAsync(new SiteEntity { HostName = "forum.example" });

            // No last comment ids are stored yet, and forum 5 is ignored, which gives a count of
            // 2.
            var allUnknown = await NewEntriesDownloader.DownloadNewForumItemsCount(site, new List<int> { 5 }, CancellationToken.None);
            using (var db = new Database())
            {
                // Stores 58 for topic 3-12-1, the same value the first test reads as that topic's
                // LastPostId, so that topic no longer counts as new and the count drops to 1.
                await db.SetForumTopicLastCommentIdAsync(site, new Uri("http://forum.example/forum/3-12-1"), 58);
            }
            var oneKnown = await NewEntriesDownloader.DownloadNewForumItemsCount(site, new List<int> { 5 }, CancellationToken.None);
            // Ignoring forum 4 instead of 5 is expected to leave nothing to count.
            var parentIgnored = await NewEntriesDownloader.DownloadNewForumItemsCount(site, new List<int> { 4 }, CancellationToken.None);

            Assert.Equal((2, 1, 0), (allUnknown, oneKnown, parentIgnored));
        }
    }
}
