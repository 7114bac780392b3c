/*
 * Turns the JSON of a wall.get answer into an RssFeed with one item per post, each with a title,
 * an HTML description, a link, a UTC date and a guid. Parse wraps the work and turns the listed
 * conversion and format exceptions into null. ParsePosts walks response.items and sends each
 * post's text through MakeTitle and, with its attachments, through MakeHtml. The feed's own title
 * and URL are left unset.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using MySites.Core.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MySites.Core.Rss
{
    /// <summary>
    /// Reads the social network's wall.get answer (API 5.28) into an unsaved RssFeed: one item per
    /// post, linked to https://vk.com/wall&lt;owner_id&gt;_&lt;id&gt;.
    /// </summary>
    public static class WallPostsParser
    {
        /// <summary>
        /// A longer first line is cut to 100 characters plus an ellipsis, so a title is at most 101
        /// characters.
        /// </summary>
        private const int MaxTitleLength = 100;

        /// <summary>
        /// Returns null for an error answer or JSON of another shape.
        /// </summary>
        public static RssFeed Parse(string json, string applicationLanguage)
        {
            try
            {
                return ParsePosts(JObject.Parse(json), applicationLanguage);
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is InvalidCastException || e is ArgumentException || e is FormatException || e is OverflowException)
            {
                // A post without its id, owner or date makes the answer unreadable.
                return null;
            }
        }

        private static RssFeed ParsePosts(JObject root, string applicationLanguage)
        {
            // An answer without a response object, or whose items is not an array, has no posts to
            // read and yields null rather than an empty feed.
            var posts = root["response"] is JObject response ? response["items"] as JArray : null;
            if (posts == null)
            {
                return null;
            }

            var feed = new RssFeed();
            foreach (var post in posts)
            {
                // A post without text gets the fallback title, and its description holds only its
                // attachments.
                var text = (string)post["text"] ?? string.Empty;
                var link = string.Format("https://vk.com/wall{0}_{1}", (long)post["owner_id"], (long)post["id"]);
                feed.Items.Add(new RssFeedItem
                {
                    Title = MakeTitle(text, applicationLanguage),
                    Description = MakeHtml(text, post["attachments"] as JArray),
                    Content = string.Empty,
                    ItemContentUrl = new Uri(link),
                    PubDateTime = DateTimeOffset.FromUnixTimeSeconds((long)post["date"]).UtcDateTime,
                    Guid = link
                });
            }
            return feed;
        }

        /// <summary>
        /// Posts have no title: the first line of the text stands for it, or a localised
        /// "wall post" when the post has no text.
        /// </summary>
        private static string MakeTitle(string text, string applicationLanguage)
        {
            // Only \n splits lines; Trim also drops the \r of CRLF text. For "\n  Hello \nworld"
            // the first non-blank line is "Hello".
            var firstLine = text.Split('\n').Select(x => x.Trim()).FirstOrDefault(x => x.Length > 0);
            if (firstLine == null)
            {
                // Only "ru" gets the Russian text; any other language, null included, gets the
                // English one.
                return applicationLanguage == "ru" ? "Запись на стене" : "Wall post";
            }
            // A 150-character first line becomes its first 100 characters followed by "…".
            return firstLine.Length > MaxTitleLength ? firstLine.Substring(0, MaxTitleLength) + "…" : firstLine;
        }

        private static string MakeHtml(string text, JArray attachments)
        {
            // The text is HTML-encoded before newlines become <br/>, so the inserted tags stay
            // markup while any markup in the post shows as plain text.
            var html = new StringBuilder(WebUtility.HtmlEncode(text).Replace("\n", "<br/>"));
            // A post without attachments yields just its encoded text.
            foreach (var attachment in attachments ?? new JArray())
            {
                var type = (string)attachment["type"];
                // The payload sits under a key named after the type, as in
                // {"type":"photo","photo":{...}}; an attachment without a type or payload object
                // is skipped.
                var body = type == null ? null : attachment[type] as JObject;
                if (body == null)
                {
                    continue;
                }
                if (type == "photo")
                {
                    // The photo_604 size is preferred; otherwise the last photo_ property in the
                    // order the object lists it is used, and a photo with none is skipped.
                    var src = (string)body["photo_604"] ?? body.Properties().Where(x => x.Name.StartsWith("photo_")).Select(x => (string)x.Value).LastOrDefault();
                    if (src != null)
                    {
                        html.AppendFormat("<br/><img src=\"{0}\"/>", WebUtility.HtmlEncode(src));
                    }
                }
                else if (type == "link" && body["url"] != null)
                {
                    // The link text is the title, or the URL itself when there is no title;
                    // attachment types other than photo and link add nothing.
                    html.AppendFormat("<br/><a href=\"{0}\">{1}</a>", WebUtility.HtmlEncode((string)body["url"]),
                        WebUtility.HtmlEncode((string)body["title"] ?? (string)body["url"]));
                }
            }
            return html.ToString();
        }
    }
}
