/*
 * Tests that RssFeed.TryParseString turns RSS 2.0, Atom and a wall-posts JSON response into one
 * feed shape, and returns null for input that is none of these. Each test parses an inline sample
 * and checks the feed title, content URL and each item's title, link, guid, date, description and
 * content, including the fallbacks used when an element is missing.
 */
using System;
using MySites.Core.CmsStuff;
using MySites.Core.Entities;
using Xunit;

namespace MySites.Tests
{
    public class RssFeedParseTests
    {
        [Fact]
        public void Rss20_ReadsChannelAndItems_GuidFallsBackToLink_KeepsAtMostN()
        {
            // The third item has only a title, so with a limit of 2 it must be dropped; the second
            // has a relative link and no guid, to exercise link resolution and the guid fallback.
            const string xml = @"<?xml version=""1.0""?>
<rss version=""2.0"" xmlns:content=""http://purl.org/rss/1.0/modules/content/""><channel>
<title>Site &amp; news</title><link>http://site.example/</link>
<item><title>First</title><link>http://site.example/1</link><description>&lt;p&gt;one&lt;/p&gt;</description>
<content:encoded><![CDATA[<p>full one</p>]]></content:encoded><pubDate>Tue, 10 Jun 2003 04:00:00 +0300</pubDate><guid>g-1</guid></item>
<item><title>Second</title><link>/2</link><pubDate>Wed, 11 Jun 2003 09:41:01 GMT</pubDate></item>
<item><title>Third</title></item>
</channel></rss>";

            var feed = RssFeed.TryParseString(xml, 2, "en", CmsType.Unknown);

            Assert.Equal("Site & news", feed.FeedTitle);
            Assert.Equal(new Uri("http://site.example/"), feed.ContentUrl);
            Assert.Equal(2, feed.Items.Count);
            var first = feed.Items[0];
            Assert.Equal("First", first.Title);
            // The description is entity-escaped, so reading the XML turns it back into markup.
            Assert.Equal("<p>one</p>", first.Description);
            Assert.Equal("<p>full one</p>", first.Content);
            // 04:00 at +03:00 is 01:00 UTC, so the offset is applied and the result is marked Utc.
            Assert.Equal(new DateTime(2003, 6, 10, 1, 0, 0, DateTimeKind.Utc), first.PubDateTime);
            Assert.Equal("g-1", first.Guid);
            Assert.Equal("http://site.example/2", feed.Items[1].ItemContentUrlAsString);
            Assert.Equal("http://site.example/2", feed.Items[1].Guid);
            // DateTime equality compares ticks only, so this passes whatever Kind the parsed GMT
            // date carries.
            Assert.Equal(new DateTime(2003, 6, 11, 9, 41, 1), feed.Items[1].PubDateTime);
            // An HTML page is neither RSS, Atom nor the JSON shape, so the result is null rather
            // than an empty feed.
            Assert.Null(RssFeed.TryParseString("<html><body>no feed</body></html>", 10, "en", CmsType.Unknown));
        }

        [Fact]
        public void Atom_ReadsEntries()
        {
            const string xml = @"<feed xmlns=""http://www.w3.org/2005/Atom""><title>Atom site</title>
<link rel=""self"" href=""http://atom.example/feed""/><link href=""http://atom.example/""/>
<entry><title type=""html"">A &amp;amp; B</title><link rel=""alternate"" href=""http://atom.example/a""/><id>urn:a</id>
<updated>2020-01-02T03:04:05+01:00</updated><summary>short</summary><content type=""html"">&lt;b&gt;long&lt;/b&gt;</content></entry>
<entry><title>No id</title><link href=""http://atom.example/b""/></entry></feed>";

            var feed = RssFeed.TryParseString(xml, 10, "en", CmsType.Unknown);

            Assert.Equal("Atom site", feed.FeedTitle);
            // The rel="self" link points at the feed itself, so the content URL comes from the
            // link without rel.
            Assert.Equal(new Uri("http://atom.example/"), feed.ContentUrl);
            // For a type="html" title, XML reading turns &amp;amp; into &amp;, and HTML decoding
            // then leaves a single ampersand.
            Assert.Equal("A & B", feed.Items[0].Title);
            Assert.Equal(new Uri("http://atom.example/a"), feed.Items[0].ItemContentUrl);
            Assert.Equal("urn:a", feed.Items[0].Guid);
            // 03:04:05 at +01:00 is 02:04:05 UTC.
            Assert.Equal(new DateTime(2020, 1, 2, 2, 4, 5), feed.Items[0].PubDateTime);
            Assert.Equal("short", feed.Items[0].Description);
            Assert.Equal("<b>long</b>", feed.Items[0].Content);
            // An entry with no updated element keeps DateTime.MinValue, and with no id its link
            // becomes the guid.
            Assert.Equal(DateTime.MinValue, feed.Items[1].PubDateTime);
            Assert.Equal("http://atom.example/b", feed.Items[1].Guid);
        }

        [Fact]
        public void WallPostsJson_IsRecognisedWhateverTheCms_AndTitlesAreMadeUp()
        {
            const string json = @"{""response"":{""count"":2,""items"":[
{""id"":7,""owner_id"":-5,""from_id"":-5,""date"":1420070400,""text"":""Hello wall\nsecond line"",
 ""attachments"":[{""type"":""link"",""link"":{""url"":""http://x.example/"",""title"":""X""}}]},
{""id"":8,""owner_id"":-5,""from_id"":-5,""date"":1420070460,""text"":"""",
 ""attachments"":[{""type"":""photo"",""photo"":{""photo_604"":""https://img.example/p.jpg""}}]}]}}";

            // The CMS type is Unknown, yet items come back: the JSON is recognised by its content.
            var feed = RssFeed.TryParseString(json, 10, "ru", CmsType.Unknown);

            Assert.Equal(2, feed.Items.Count);
            Assert.Equal("Hello wall", feed.Items[0].Title);
            // The item link is built from owner_id -5 and id 7 as wall-5_7, and it doubles as the
            // guid.
            Assert.Equal("https://vk.com/wall-5_7", feed.Items[0].ItemContentUrlAsString);
            Assert.Equal("https://vk.com/wall-5_7", feed.Items[0].Guid);
            // 1420070400 Unix seconds is 2015-01-01 00:00:00 UTC.
            Assert.Equal(new DateTime(2015, 1, 1, 0, 0, 0), feed.Items[0].PubDateTime);
            Assert.Contains("<a href=\"http://x.example/\">X</a>", feed.Items[0].Description);
            // An empty post text falls back to a fixed title in the requested language, here "ru".
            Assert.Equal("Запись на стене", feed.Items[1].Title);
            Assert.Contains("<img src=\"https://img.example/p.jpg\"/>", feed.Items[1].Description);
            // An error object in place of "response" gives null, even when the Vkontakte CMS type
            // is given.
            Assert.Null(RssFeed.TryParseString(@"{""error"":{""error_code"":15,""error_msg"":""Access denied""}}", 10, "en", CmsType.Vkontakte));
        }
    }
}
