/*
 * Holds a site's feed as an SQLite row together with its parsed entries, and turns downloaded text
 * into such a feed. TryParseString chooses a parser from the first non-blank character, JSON wall
 * posts or XML, and then trims the entry list to the configured count; the settings overload only
 * unpacks IAppSettings. Each Uri property is backed by a string column, and FeedUrlComparer treats
 * two feeds as equal when their feed URL strings match ignoring case.
 */
using System;
using System.Collections.Generic;
using MySites.Core.CmsStuff;
using MySites.Core.Interfaces;
using MySites.Core.Rss;
using SQLite;

namespace MySites.Core.Entities
{
    /// <summary>
    /// A feed of a site. Items are filled by TryParseString and are not a column.
    /// </summary>
    public class RssFeed
    {
        public static readonly IEqualityComparer<RssFeed> RssFeedComparer = new FeedUrlComparer();

        /// <summary>
        /// Starts empty, and the Items setter turns null into a new list, so Items is never null
        /// and callers can read Count without a check.
        /// </summary>
        private List<RssFeedItem> _items = new List<RssFeedItem>();

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int SiteId { get; set; }

        public string FeedTitle { get; set; }

        [Ignore]
        public Uri FeedUrl
        {
            // Gives null when the stored string is null or not an absolute URI, so callers must
            // check before use.
            get { return FeedUrlAsString.ToUri(); }
            set { FeedUrlAsString = value == null ? null : value.ToString(); }
        }

        public string FeedUrlAsString { get; set; }

        [Ignore]
        public Uri ContentUrl
        {
            get { return ContentUrlAsString.ToUri(); }
            set { ContentUrlAsString = value == null ? null : value.ToString(); }
        }

        public string ContentUrlAsString { get; set; }

        [Ignore]
        public Uri FaviconUrl
        {
            get { return FaviconUrlAsString.ToUri(); }
            set { FaviconUrlAsString = value == null ? null : value.ToString(); }
        }

        public string FaviconUrlAsString { get; set; }

        public ModuleType ModuleType { get; set; }

        public bool IsActive { get; set; }

        [Ignore]
        public List<RssFeedItem> Items
        {
            get { return _items; }
            set { _items = value ?? new List<RssFeedItem>(); }
        }

        public static RssFeed TryParseString(string content, IAppSettings settings, CmsType cmsType)
        {
            return TryParseString(content, settings.NumberOfEntriesToKeep, settings.ApplicationLanguage, cmsType);
        }

        /// <summary>
        /// Reads an RSS 2.0 or Atom document, or the wall-posts JSON of the social network, into
        /// an unsaved feed with at most numberOfEntriesToKeep items. The JSON is recognised by its
        /// content whatever cmsType says. Returns null for anything else.
        /// </summary>
        public static RssFeed TryParseString(string content, int numberOfEntriesToKeep, string applicationLanguage, CmsType cmsType)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return null;
            }

            // Leading whitespace is removed so that a body starting with a newline or spaces
            // before '{' is still taken as JSON.
            content = content.TrimStart();
            var feed = content.StartsWith("{")
                ? WallPostsParser.Parse(content, applicationLanguage)
                : XmlFeedParser.Parse(content);
            // A negative setting counts as 0 so that RemoveRange gets a valid start; keep 0 with 5
            // items removes range (0, 5) and leaves the feed empty.
            var keep = Math.Max(numberOfEntriesToKeep, 0);
            if (feed != null && feed.Items.Count > keep)
            {
                // Entries are kept from the start in the parser's order; with 20 parsed and keep
                // 15, RemoveRange(15, 5) drops the last five.
                feed.Items.RemoveRange(keep, feed.Items.Count - keep);
            }
            return feed;
        }

        private class FeedUrlComparer : IEqualityComparer<RssFeed>
        {
            public bool Equals(RssFeed x, RssFeed y)
            {
                // Two nulls are equal; one null against a feed is not.
                if (x == null || y == null)
                {
                    return x == y;
                }
                return string.Equals(x.FeedUrlAsString, y.FeedUrlAsString, StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(RssFeed obj)
            {
                // Uses the same case-insensitive ordinal comparison as Equals, so equal feeds hash
                // alike; a null URL hashes to 0, matching Equals, where two null URLs are equal.
                return obj.FeedUrlAsString == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.FeedUrlAsString);
            }
        }
    }
}
