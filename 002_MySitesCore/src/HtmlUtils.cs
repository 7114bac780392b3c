/*
 * Parses HTML with HtmlAgilityPack and pulls link elements out of a home page. GetFavIcons and
 * GetRssFeedsUrls share Links, which walks every link element and filters it through two
 * predicates on its lowercased rel and type. Links then resolves href against baseUri, and each
 * caller maps the matches. Because Links uses yield, nothing is scanned until the result is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using HtmlAgilityPack;

namespace MySites.Core
{
    /// <summary>
    /// Reads a site's home page: its icons and the feeds it advertises, with relative links
    /// resolved against the page address.
    /// </summary>
    public static class HtmlUtils
    {
        private static readonly string[] FeedTypes = { "application/rss+xml", "application/atom+xml" };

        /// <summary>
        /// Any exception from loading becomes null, so callers check the result instead of
        /// catching.
        /// </summary>
        public static HtmlDocument GetHtmlDocument(string html)
        {
            try
            {
                var doc = new HtmlDocument();
                doc.LoadHtml(html);
                return doc;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Every &lt;link&gt; whose rel names an icon ("icon", "shortcut icon", "apple-touch-icon").
        /// </summary>
        public static IEnumerable<FavIconInfo> GetFavIcons(Uri baseUri, HtmlDocument doc)
        {
            // The type filter accepts every link. Size is the largest number in "sizes" after
            // splitting at spaces and 'x', so "16x16 32x32" gives 32. "any" or a missing attribute
            // gives 0, because GetLeadingInt's -1 is raised to 0.
            return Links(baseUri, doc, rel => rel.Contains("icon"), type => true)
                .Select(x => new FavIconInfo
                {
                    IconUrl = x.Value,
                    Size = x.Key.GetAttributeValue("sizes", string.Empty).ToLowerInvariant()
                        .Split(' ', 'x').Select(s => Math.Max(s.GetLeadingInt(), 0)).Max()
                });
        }

        /// <summary>
        /// Every &lt;link rel="alternate"&gt; of an RSS or Atom type.
        /// </summary>
        public static IEnumerable<Uri> GetRssFeedsUrls(Uri baseUri, HtmlDocument doc)
        {
            // rel is split at single spaces, so "alternate" must be a whole token; Distinct drops
            // a feed URL listed twice.
            return Links(baseUri, doc, rel => rel.Split(' ').Contains("alternate"), type => FeedTypes.Contains(type))
                .Select(x => x.Value)
                .Distinct();
        }

        private static IEnumerable<KeyValuePair<HtmlNode, Uri>> Links(Uri baseUri, HtmlDocument doc, Func<string, bool> rel, Func<string, bool> type)
        {
            foreach (var link in doc.DocumentNode.Descendants("link"))
            {
                Uri url;
                // href is HTML-decoded and trimmed, so "&amp;" in a query becomes "&". An absolute
                // href is kept as it is. An empty href, or one that cannot form a URI with
                // baseUri, is skipped.
                var href = WebUtility.HtmlDecode(link.GetAttributeValue("href", string.Empty)).Trim();
                if (href.Length > 0
                    && rel(link.GetAttributeValue("rel", string.Empty).ToLowerInvariant())
                    && type(link.GetAttributeValue("type", string.Empty).Trim().ToLowerInvariant())
                    && Uri.TryCreate(baseUri, href, out url))
                {
                    yield return new KeyValuePair<HtmlNode, Uri>(link, url);
                }
            }
        }
    }
}
