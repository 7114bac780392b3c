/*
 * Turns an RSS 2.0 or Atom 1.0 document into an RssFeed with its title, site URL and one item per
 * item or entry. Parse picks the format from the root element and hands it to ParseRss or
 * ParseAtom. Both share the helpers: Decode and NotEmpty clean text, ToUri resolves item links
 * against the feed's own link, Text reads Atom text constructs and ParseDate turns either date
 * style into UTC. Missing elements become null, empty text or DateTime.MinValue; XML that does not
 * parse, or whose root is neither, gives null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using MySites.Core.Entities;

namespace MySites.Core.Rss
{
    /// <summary>
    /// Reads RSS 2.0 and Atom 1.0 documents into an unsaved RssFeed.
    /// </summary>
    public static class XmlFeedParser
    {
        /// <summary>
        /// RSS elements are looked up without a namespace, while Atom elements need this one;
        /// content:encoded and dc:date come from the other two modules.
        /// </summary>
        private static readonly XNamespace AtomNs = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace ContentNs = "http://purl.org/rss/1.0/modules/content/";
        private static readonly XNamespace DcNs = "http://purl.org/dc/elements/1.1/";

        // RFC 822 date: optional day name, "d MMM yyyy HH:mm[:ss]" and a zone.
        private static readonly Regex Rfc822Date = new Regex(@"^\s*(?:\w+,\s*)?(\d{1,2})\s+([A-Za-z]{3})\w*\s+(\d{2,4})\s+(\d{1,2}):(\d{2})(?::(\d{2}))?\s*([+-]\d{4}|[A-Za-z]+)?");

        /// <summary>
        /// Returns null when the text is not well-formed XML or neither RSS nor Atom.
        /// </summary>
        public static RssFeed Parse(string xml)
        {
            XElement root;
            try
            {
                root = XDocument.Parse(xml).Root;
            }
            catch (XmlException)
            {
                return null;
            }

            // The rss root is matched by local name only, so a namespaced rss root still counts;
            // an rss without a channel falls through to the Atom check and gives null.
            if (root.Name.LocalName == "rss" && root.Element("channel") != null)
            {
                return ParseRss(root.Element("channel"));
            }
            return root.Name == AtomNs + "feed" ? ParseAtom(root) : null;
        }

        private static RssFeed ParseRss(XElement channel)
        {
            var feed = new RssFeed
            {
                FeedTitle = Decode((string)channel.Element("title")),
                ContentUrl = ToUri((string)channel.Element("link"), null)
            };
            foreach (var item in channel.Elements("item"))
            {
                // Relative item links are resolved against the channel link: a channel link ending
                // in /blog/ and an item link post/1 give …/blog/post/1. Without a channel link
                // only absolute item links survive.
                var link = ToUri((string)item.Element("link"), feed.ContentUrl);
                // The XML reader has already undone one level of escaping, and Decode undoes a
                // second, so "Tom &amp;amp; Jerry" in the file becomes "Tom & Jerry".
                var title = Decode((string)item.Element("title"));
                // The guid falls back to the resolved link, then the title, then an empty string,
                // so items lacking all three share an empty guid.
                feed.Items.Add(new RssFeedItem
                {
                    Title = title,
                    // The app renders descriptions as HTML, so none is an empty one.
                    Description = (string)item.Element("description") ?? string.Empty,
                    Content = (string)item.Element(ContentNs + "encoded"),
                    ItemContentUrl = link,
                    PubDateTime = ParseDate((string)item.Element("pubDate") ?? (string)item.Element(DcNs + "date")),
                    Guid = NotEmpty((string)item.Element("guid")) ?? (link != null ? link.ToString() : title ?? string.Empty)
                });
            }
            return feed;
        }

        private static RssFeed ParseAtom(XElement root)
        {
            var feed = new RssFeed
            {
                FeedTitle = Decode(Text(root.Element(AtomNs + "title"))),
                ContentUrl = AlternateLink(root, null)
            };
            // Only entries in the Atom namespace are read; Atom summary is preferred for the
            // description and content fills in when there is none.
            foreach (var entry in root.Elements(AtomNs + "entry"))
            {
                var link = AlternateLink(entry, feed.ContentUrl);
                var title = Decode(Text(entry.Element(AtomNs + "title")));
                feed.Items.Add(new RssFeedItem
                {
                    Title = title,
                    Description = Text(entry.Element(AtomNs + "summary")) ?? Text(entry.Element(AtomNs + "content")) ?? string.Empty,
                    Content = Text(entry.Element(AtomNs + "content")),
                    ItemContentUrl = link,
                    PubDateTime = ParseDate((string)entry.Element(AtomNs + "published") ?? (string)entry.Element(AtomNs + "updated")),
                    Guid = NotEmpty((string)entry.Element(AtomNs + "id")) ?? (link != null ? link.ToString() : title ?? string.Empty)
                });
            }
            return feed;
        }

        /// <summary>
        /// The href of the link with rel="alternate" or no rel.
        /// </summary>
        private static Uri AlternateLink(XElement parent, Uri baseUri)
        {
            // The first link whose rel is alternate or absent wins, so rel="self" or
            // rel="enclosure" links are passed over.
            var link = parent.Elements(AtomNs + "link")
                .FirstOrDefault(x => ((string)x.Attribute("rel") ?? "alternate") == "alternate");
            return link == null ? null : ToUri((string)link.Attribute("href"), baseUri);
        }

        /// <summary>
        /// Atom text constructs of type "xhtml" keep their markup; other types are text or
        /// escaped HTML already.
        /// </summary>
        private static string Text(XElement element)
        {
            if (element == null)
            {
                return null;
            }
            // For xhtml the wrapping element is dropped and the nodes inside it are joined as
            // markup; any text directly under the construct outside that wrapper is lost.
            return (string)element.Attribute("type") == "xhtml"
                ? string.Concat(element.Elements().SelectMany(x => x.Nodes()))
                : element.Value;
        }

        private static string Decode(string text)
        {
            // HTML entities are decoded before trimming, so an encoded leading space is trimmed
            // too.
            return text == null ? null : WebUtility.HtmlDecode(text).Trim();
        }

        private static string NotEmpty(string text)
        {
            return string.IsNullOrWhiteSpace(text) ? null : text.Trim();
        }

        private static Uri ToUri(string text, Uri baseUri)
        {
            Uri uri;
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            if (baseUri != null)
            {
                // An absolute href replaces the base; a relative one is combined with it; text
                // that forms no URI gives null.
                return Uri.TryCreate(baseUri, text.Trim(), out uri) ? uri : null;
            }
            // Without a base, a relative link cannot be resolved and yields null.
            return Uri.TryCreate(text.Trim(), UriKind.Absolute, out uri) ? uri : null;
        }

        /// <summary>
        /// Reads RFC 822 (RSS) and ISO 8601 (Atom) dates as UTC; DateTime.MinValue when missing or
        /// unreadable.
        /// </summary>
        internal static DateTime ParseDate(string text)
        {
            // A missing date yields DateTime.MinValue.
            if (string.IsNullOrWhiteSpace(text))
            {
                return DateTime.MinValue;
            }

            // Groups: 1 day, 2 the first three letters of the month (so "June" is read as "Jun"),
            // 3 year, 4 hour, 5 minute, 6 optional seconds, 7 zone. A two-digit year gets "20" in
            // front, so "03" becomes 2003.
            var match = Rfc822Date.Match(text);
            DateTime local;
            // "Tue, 10 Jun 2003 04:00 +0200" is rebuilt as "10 Jun 2003 04:00:00" and parsed as
            // local clock time; a match whose month is not recognised falls through to the ISO
            // attempt below.
            if (match.Success && DateTime.TryParseExact(
                    string.Format("{0} {1} {2} {3}:{4}:{5}", match.Groups[1].Value, match.Groups[2].Value,
                        match.Groups[3].Value.Length == 2 ? "20" + match.Groups[3].Value : match.Groups[3].Value,
                        match.Groups[4].Value, match.Groups[5].Value, match.Groups[6].Success ? match.Groups[6].Value : "00"),
                    "d MMM yyyy H:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out local))
            {
                // The zone offset is subtracted to reach UTC: 04:00 at +0200 (120 minutes) becomes
                // 02:00 UTC.
                return DateTime.SpecifyKind(local.AddMinutes(-ZoneOffsetMinutes(match.Groups[7].Value)), DateTimeKind.Utc);
            }

            DateTimeOffset result;
            // ISO 8601 dates end here; AssumeUniversal makes "2003-12-13T18:30:02" with no offset
            // UTC, while "…+01:00" is converted to 17:30:02 UTC.
            return DateTimeOffset.TryParse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out result)
                ? result.UtcDateTime
                : DateTime.MinValue;
        }

        private static int ZoneOffsetMinutes(string zone)
        {
            // "+0530" gives 5 * 60 + 30 = 330 minutes, "-0800" gives -480.
            if (zone.Length == 5 && (zone[0] == '+' || zone[0] == '-'))
            {
                var minutes = int.Parse(zone.Substring(1, 2)) * 60 + int.Parse(zone.Substring(3, 2));
                return zone[0] == '-' ? -minutes : minutes;
            }
            switch (zone.ToUpperInvariant())
            {
                case "EST": return -5 * 60;
                case "EDT": return -4 * 60;
                case "CST": return -6 * 60;
                case "CDT": return -5 * 60;
                case "MST": return -7 * 60;
                case "MDT": return -6 * 60;
                case "PST": return -8 * 60;
                case "PDT": return -7 * 60;
                case "MSK": return 3 * 60;
                // No zone (an empty group), GMT, UT, Z and any unknown name all count as UTC.
                default: return 0;
            }
        }
    }
}
