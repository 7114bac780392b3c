/*
 * Scrapes a site's forum pages into ForumTopic, ForumCategory and ForumPost objects. Each public
 * method downloads one page through HttpUtils and builds an HTML document only from a 200 answer
 * with a non-blank body. It then reads fields by fixed class names with XPath. Helpers make
 * missing elements harmless: Nodes gives an empty sequence, Text an empty string, Number 0 and
 * Date MinValue, so unexpected markup yields defaulted values. Every URL is built from the site
 * root fixed by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using HtmlAgilityPack;
using MySites.Core.Entities;

namespace MySites.Core.ForumsStuff
{
    /// <summary>
    /// Reads the forum module of a site from its pages (windows-1251 HTML): the paged list of
    /// recently updated topics at /forum/0-0-{page}-34, the sections by category at /forum/ and
    /// the topic pages at /forum/{forum}-{topic}-{page}. A page that cannot be had gives null.
    /// </summary>
    public class ForumsRequest
    {
        /// <summary>
        /// Matches a topic path such as /forum/3-12-1, capturing the forum id, topic id and page; a
        /// row whose link path does not end this way is skipped.
        /// </summary>
        private static readonly Regex TopicPathRegex = new Regex(@"/forum/(\d+)-(\d+)-(\d+)$");
        private readonly Uri _siteUrl;

        /// <summary>
        /// url is the site root, the forum feed or a topic link; only its host is used.
        /// </summary>
        public ForumsRequest(Uri url)
        {
            // Only the host is kept, so any path, query or port of url is dropped and every page
            // path below is resolved from this root.
            _siteUrl = new Uri("http://" + url.Host);
        }

        /// <summary>
        /// page is 1-based; a page past the last one gives an empty list.
        /// </summary>
        public async Task<List<ForumTopic>> GetForumTopicsPageAsync(int page, CancellationToken cancellationToken)
        {
            // The topic list is paged by the third number of the path; page 3 requests
            // /forum/0-0-3-34.
            var result = await HttpUtils.DownloadContent(new Uri(_siteUrl, string.Format("/forum/0-0-{0}-34", page)), cancellationToken).ConfigureAwait(false);
            // A 404 for page 2 or later means the list has run out, so it gives an empty list. A
            // 404 for page 1 falls through to GetDocument and gives null, which lets a caller tell
            // a missing forum from the end of the list.
            if (page > 1 && result.ResponseStatusCode == HttpStatusCode.NotFound)
            {
                return new List<ForumTopic>();
            }

            var doc = GetDocument(result);
            if (doc == null)
            {
                return null;
            }

            var topics = new List<ForumTopic>();
            foreach (var row in Nodes(doc.DocumentNode, "//tr[@class='topic']"))
            {
                var link = row.SelectSingleNode(".//a[@class='topic-name']");
                // href is resolved against the site root, so relative and absolute links both give
                // a full URI; a row without a topic-name link gets Match.Empty, which never
                // succeeds.
                var topicLink = link == null ? null : new Uri(_siteUrl, link.GetAttributeValue("href", ""));
                var path = topicLink == null ? Match.Empty : TopicPathRegex.Match(topicLink.AbsolutePath);
                if (!path.Success)
                {
                    continue;
                }

                var lastPost = row.SelectSingleNode(".//td[@class='last-post']/a");
                // ForumId is the first number of the link path. ParentForumId comes from the row's
                // data-parent attribute, 0 when it is absent. LastPostId is taken from the #postN
                // anchor of the last-post link, so "/forum/3-12-4#post58" gives 58, and a link
                // without one gives 0. TotalPagesCount is at least 1 even when the pages span is
                // missing. IsRead is left false for the caller to set.
                topics.Add(new ForumTopic
                {
                    TopicLink = topicLink,
                    TopicName = Text(link),
                    TopicDescription = Text(row.SelectSingleNode(".//div[@class='topic-desc']")),
                    ForumName = Text(row.SelectSingleNode(".//a[@class='forum-name']")),
                    ForumId = Number(path.Groups[1].Value),
                    ParentForumId = row.GetAttributeValue("data-parent", 0),
                    RepliesCount = Number(Text(row.SelectSingleNode(".//td[@class='replies']"))),
                    TotalPagesCount = Math.Max(1, Number(Text(row.SelectSingleNode(".//span[@class='topic-pages']")))),
                    LastPostId = lastPost == null ? 0 : Number(Regex.Match(lastPost.GetAttributeValue("href", ""), @"#post(\d+)").Groups[1].Value),
                    LastPostDateTime = Date(Text(lastPost)),
                    LastPostAuthor = Text(row.SelectSingleNode(".//td[@class='last-post']/span[@class='author']")),
                    Host = _siteUrl.Host
                });
            }

            return topics;
        }

        public async Task<List<ForumCategory>> GetForumCategories(CancellationToken cancellationToken)
        {
            // A status other than 200 or a blank body gives null, unlike a page with no
            // categories, which gives an empty list.
            var doc = GetDocument(await HttpUtils.DownloadContent(new Uri(_siteUrl, "/forum/"), cancellationToken).ConfigureAwait(false));
            if (doc == null)
            {
                return null;
            }

            // A section's Id is the first number after /forum/ in its href, so "/forum/7" gives 7
            // and an href without one gives 0; a category with no section links gets an empty
            // Items list.
            return Nodes(doc.DocumentNode, "//div[@class='category']").Select(category => new ForumCategory
            {
                Title = Text(category.SelectSingleNode(".//h2")),
                Items = Nodes(category, ".//a[@class='section']").Select(section => new ForumCategoryItem
                {
                    Id = Number(Regex.Match(section.GetAttributeValue("href", ""), @"/forum/(\d+)").Groups[1].Value),
                    Title = Text(section)
                }).ToList()
            }).ToList();
        }

        public async Task<List<ForumPost>> GetPostsFromForum(Uri topicLink, int page, CancellationToken cancellationToken)
        {
            // The trailing page number of topicLink is replaced, so a link to any page of the
            // topic can be passed.
            var pageUrl = GetUrlForTopicPage(topicLink, page);
            var doc = GetDocument(await HttpUtils.DownloadContent(pageUrl, cancellationToken).ConfigureAwait(false));
            if (doc == null)
            {
                return null;
            }

            // PostId is the first number of the post div's id attribute, so "post58" gives 58.
            // DirectUrl puts that id as the fragment on this page's URL. PostMessage keeps the
            // inner HTML, or is empty when the message div is missing.
            return Nodes(doc.DocumentNode, "//div[@class='post']").Select(post => new ForumPost
            {
                PostId = Number(post.Id),
                PostNumber = Number(Text(post.SelectSingleNode(".//span[@class='post-number']"))),
                AuthorName = Text(post.SelectSingleNode(".//span[@class='post-author']")),
                PostDateTime = Date(Text(post.SelectSingleNode(".//span[@class='post-date']"))),
                PostMessage = post.SelectSingleNode(".//div[@class='post-message']")?.InnerHtml.Trim() ?? string.Empty,
                DirectUrl = new Uri(pageUrl, "#" + post.Id)
            }).ToList();
        }

        /// <summary>
        /// "/forum/3-12-1" and page 2 give "http://host/forum/3-12-2".
        /// </summary>
        public Uri GetUrlForTopicPage(Uri topicLink, int page)
        {
            // Only the final -number of the path is replaced, and the result is rooted at the site
            // host, so the query and fragment of topicLink are dropped. A path with no trailing
            // -number is left unchanged.
            return new Uri(_siteUrl, Regex.Replace(topicLink.AbsolutePath, @"-\d+$", "-" + page.ToString(CultureInfo.InvariantCulture)));
        }

        private static HtmlDocument GetDocument(DownloadContentResult result)
        {
            // Status is checked first, so a request that got no answer (status 0 or
            // RequestTimeout) or an error page never reaches the parser; GetHtmlDocument can still
            // give null on its own.
            return result.ResponseStatusCode != HttpStatusCode.OK || string.IsNullOrWhiteSpace(result.Content)
                ? null
                : HtmlUtils.GetHtmlDocument(result.Content);
        }

        private static IEnumerable<HtmlNode> Nodes(HtmlNode node, string xpath)
        {
            // SelectNodes gives null when nothing matches; the cast lets ?? fall back to an empty
            // sequence, so callers can iterate without a check.
            return (IEnumerable<HtmlNode>)node.SelectNodes(xpath) ?? Enumerable.Empty<HtmlNode>();
        }

        private static string Text(HtmlNode node)
        {
            // Entities are decoded before trimming, so "&amp;" reads as "&" and a decoded
            // non-breaking space at either end is trimmed as whitespace.
            return node == null ? string.Empty : HtmlEntity.DeEntitize(node.InnerText).Trim();
        }

        /// <summary>
        /// The first number in the text ("post58" gives 58), 0 when there is none.
        /// </summary>
        private static int Number(string text)
        {
            int result;
            // Only the first run of digits counts, so "1 234" gives 1 and "-5" gives 5; a run too
            // long for int fails TryParse and gives 0.
            return int.TryParse(Regex.Match(text ?? string.Empty, @"\d+").Value, out result) ? result : 0;
        }

        /// <summary>
        /// The forum writes dates as "05.03.2024 14:20"; MinValue when the text is not one.
        /// </summary>
        private static DateTime Date(string text)
        {
            DateTime result;
            // The exact format with the invariant culture means "5.3.2024 14:20" or a value with
            // seconds fails and gives MinValue; a parsed result has DateTimeKind Unspecified.
            return DateTime.TryParseExact(text, "dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : DateTime.MinValue;
        }
    }
}
