using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MySites.Tests
{
    // Reading entries, favourites and the combined feed (J11–J20, J25), as the Device drives them. The
    // sites come from an old database file (mysitesdata), which the app migrates at start.
    public class ReadingJobsTests
    {
        private const string News = "{\"HostName\":\"news.example\",\"Feeds\":[{\"FeedUrl\":\"http://news.example/rss.xml\"}]}";
        private const string Photos = "{\"HostName\":\"news.example\",\"Feeds\":[{\"FeedUrl\":\"http://news.example/atom.xml\"}]}";
        private const string Cooking = "{\"HostName\":\"wp.example\",\"Feeds\":[{\"FeedUrl\":\"http://wp.example/?feed=rss\"}]}";

        private static Action<string> Sites(params string[] sites)
        {
            return dir => File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "databases")).FullName, "mysitesdata"), "[" + string.Join(",", sites) + "]");
        }

        /// <summary>Sends the command, then waits while what it started (downloads) has not shown the expected text.</summary>
        private static string Until(DeviceSession phone, string command, string expected)
        {
            var screen = phone.Send(command);
            for (var i = 0; i < 5 && !screen.Contains(expected); i++)
            {
                screen = phone.Send("wait 1");
            }
            Assert.Contains(expected, screen);
            return screen;
        }

        // J11/J13: a stored feed lists its unread entries newest first with title, date and HTML
        // preview; once all are marked read it shows its empty text, until the setting shows all.
        [Fact]
        public void FeedListsItsUnreadEntriesNewestFirst()
        {
            using var phone = DeviceSession.Start(Sites(News));

            var feed = phone.Send("tap list 0");
            Assert.Contains("== FeedItemsView \"Example News\"", feed);
            Assert.Contains("[0] rssItemTitle \"Spring is here\" | rssItemPubDateTime \"March 05, 2024 at 10:30\" | rssItemDescription \"The first warm day of the year. Read more.\\nSpring has come early.", feed);
            Assert.Contains("[2] rssItemTitle \"Winter roads report\"", feed);
            Assert.Contains("action_mark_all_as_read \"Mark all as read\" disabled", phone.Send("menu action_mark_all_as_read"));
            phone.Send("back");
            Assert.Contains("emptyListText TextView \"No entries\"", phone.Send("tap list 0"));
            phone.Send("menu action_settings_app");
            phone.Send("tap show_only_new_items");
            Assert.Contains("list ListView 3 rows", phone.Send("back"));
        }

        // J12: refreshing a feed (menu, then pull) brings its new entry to the top and drops the one
        // trimmed away (10 entries are kept).
        [Fact]
        public void RefreshBringsNewEntriesAndDropsTrimmedOnes()
        {
            var host = "j9-" + Guid.NewGuid().ToString("N") + ".example";
            var site = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("WEB_ROOT"), "sites", host)).FullName;
            void Publish(int first, int last) => File.WriteAllText(Path.Combine(site, "rss.xml"),
                $"<rss version=\"2.0\"><channel><title>Refreshed</title><link>http://{host}/</link>" + string.Concat(Enumerable.Range(first, last - first + 1).Select(i =>
                    $"<item><title>Entry {i}</title><link>http://{host}/{i}</link><guid>{i}</guid><pubDate>{new DateTime(2024, 1, i):R}</pubDate><description>Text {i}</description></item>")) + "</channel></rss>");
            Publish(1, 10);
            using var phone = DeviceSession.Start(Sites($"{{\"HostName\":\"{host}\",\"Feeds\":[{{\"FeedUrl\":\"http://{host}/rss.xml\"}}]}}"));

            Assert.Contains("[0] rssItemTitle \"Entry 10\"", phone.Send("tap list 0"));
            Publish(2, 11);
            var refreshed = Until(phone, "menu action_update_rss", "[0] rssItemTitle \"Entry 11\"");
            Assert.DoesNotContain("\"Entry 1\"", refreshed);
            Publish(3, 12);
            Until(phone, "refresh list", "[0] rssItemTitle \"Entry 12\"");
        }

        // J14: an entry shows its title, date and HTML, with its links, its image downloaded and an
        // embedded video (an iframe, or the site builder's player script) as its title, thumbnail and
        // link; next and previous go by swipes and buttons, each hidden (and a swipe doing nothing) at
        // its end.
        [Fact]
        public void EntryShowsItsHtmlAndMovesToNextAndPrevious()
        {
            var host = "j14-" + Guid.NewGuid().ToString("N") + ".example";
            var site = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("WEB_ROOT"), "sites", host)).FullName;
            File.WriteAllText(Path.Combine(site, "rss.xml"), $"<rss version=\"2.0\"><channel><title>Films</title><link>http://{host}/</link><item><title>Walk</title><link>http://{host}/1</link>" +
                "<description><![CDATA[<p>Film.</p><script>_uVideoPlayer({'url':'//coub.com/embed/park-walk','size':{'w':640,'h':360}});</script>]]></description></item></channel></rss>");
            using var phone = DeviceSession.Start(Sites(Photos, $"{{\"HostName\":\"{host}\",\"Feeds\":[{{\"FeedUrl\":\"http://{host}/rss.xml\"}}]}}"));
            phone.Send("tap list 0");

            var first = phone.Send("tap list 0");
            Assert.Contains("feedItemTitle TextView \"Photo of the week: tulips\"", first);
            Assert.Contains("feedItemPubDate TextView \"March 04, 2024 at 12:00\"", first);
            Assert.Contains("next_item_btn", first);
            Assert.DoesNotContain("prev_item_btn", first);
            Until(phone, "screen", "webViewContainer TextView \"Tulips in the town garden. See all.\\nTaken on Sunday.\\n \" link \"http://news.example/2024/garden.html\" image=32x32");
            var last = phone.Send("swipe rootElement left");
            Assert.Contains("feedItemTitle TextView \"Photo of the week: the park\"", last);
            Assert.DoesNotContain("next_item_btn", last);
            Until(phone, "screen", "\"The park after the snow. More.\\n A walk in the park\\n  \\n\" link \"http://news.example/2024/spring.html\" image=48x32 link \"http://coub.com/view/park-walk\" image=64x36");
            Assert.Contains("\"Photo of the week: the park\"", phone.Send("swipe rootElement left"));
            Assert.Contains("\"Photo of the week: tulips\"", phone.Send("tap prev_item_btn"));
            Assert.Contains("\"Photo of the week: the park\"", phone.Send("tap next_item_btn"));

            phone.Send("back");
            phone.Send("back");
            phone.Send("tap list 1");
            phone.Send("tap list 0");
            Until(phone, "screen", "\"Film.\\nA walk in the park\\n  \\n\" link \"http://coub.com/view/park-walk\" image=64x36");
        }

        // J15: opening an entry marks it read, its button toggles it back, a left swipe on a row marks
        // the entry read; the site's count follows.
        [Fact]
        public void ReadStateFollowsOpeningTheButtonAndTheSwipe()
        {
            using var phone = DeviceSession.Start(Sites(News));
            Assert.Contains("siteDisplayName \"news.example\" | newItemsCount \"3\"", phone.Launch);

            phone.Send("tap list 0");
            phone.Send("swipe list 2 left");
            Assert.Contains("item_read_state ImageButton image=ic_small_checked_db", phone.Send("tap list 0"));
            var unread = phone.Send("tap item_read_state");
            Assert.Contains("item_read_state ImageButton image=ic_small_unchecked", unread);
            Assert.Contains("toast \"Marked as unread\"", unread);
            phone.Send("back");
            Assert.Contains("siteDisplayName \"news.example\" | newItemsCount \"2\"", phone.Send("back"));
        }

        // J16/J20: favourites are added and removed by a right swipe, the entry's button and the web
        // view's menu; the favourites page follows, and an entry opened from it can leave it.
        [Fact]
        public void FavouritesFollowTheSwipeTheButtonAndTheWebViewMenu()
        {
            using var phone = DeviceSession.Start(Sites(News));
            phone.Send("tap list 0");

            Until(phone, "swipe list 1 right", "[1] rssItemTitle \"The garden opens\" | rssItemIsInFavorites");
            phone.Send("tap list 0");
            var added = phone.Send("tap item_favorite_state");
            Assert.Contains("item_favorite_state ImageButton image=ic_small_favorited", added);
            Assert.Contains("toast \"Added to favorites\"", added);
            Assert.Contains("menu: openInBrowser \"Open in browser\" | shareEntry \"Share\" | removeFromFavorites", phone.Send("tap feedItemTitle"));
            Assert.Contains("toast \"The entry was removed from favorites\"", phone.Send("menu removeFromFavorites"));
            Assert.Contains("item_favorite_state ImageButton image=ic_small_notfavorited", phone.Send("back"));
            phone.Send("back");
            phone.Send("back");
            var favourites = phone.Send("tap favorites_btn");
            Assert.Contains("list ListView 1 rows", favourites);
            Assert.Contains("SiteDisplayName \"news.example\" | Title \"The garden opens\" | PubDateTime \"March 01, 2024 at 08:00\"", favourites);
            var entry = phone.Send("tap list 0");
            Assert.Contains("feedItemTitle TextView \"The garden opens\"", entry);
            Assert.DoesNotContain("item_read_state", entry);
            phone.Send("tap item_favorite_state");
            Assert.Contains("EmptyList TextView \"No favorites yet\"", phone.Send("back"));
        }

        // J17/J18/J19: the entry's page opens in the app's web view (title tap), and the entry and
        // that page both open in the browser and share their link.
        [Fact]
        public void EntryOpensItsPageInTheAppTheBrowserAndTheShareChooser()
        {
            using var phone = DeviceSession.Start(Sites(News));
            phone.Send("tap list 0");
            phone.Send("tap list 0");

            const string view = "intent Intent { act=android.intent.action.VIEW dat=http://news.example/2024/spring.html }";
            const string share = "intent Intent { act=android.intent.action.CHOOSER android.intent.extra.INTENT=Intent { act=android.intent.action.SEND typ=text/plain android.intent.extra.TITLE=Spring is here android.intent.extra.SUBJECT=Spring is here android.intent.extra.TEXT=http://news.example/2024/spring.html }";
            Assert.Contains(view, phone.Send("menu single_item_browser"));
            Assert.Contains(share, phone.Send("menu single_item_share"));
            var page = phone.Send("tap feedItemTitle");
            Assert.Contains("== RssItemWebView \"Spring is here\"", page);
            Assert.Contains("WebView http://news.example/2024/spring.html \"Spring is here", page);
            Assert.Contains(view, phone.Send("menu openInBrowser"));
            Assert.Contains(share, phone.Send("menu shareEntry"));
        }

        // J25/J13: the sites list's header opens the unread entries grouped by site; an entry opened
        // there moves on through the other sites' entries; marking all read empties the header.
        [Fact]
        public void CombinedFeedGroupsUnreadEntriesBySite()
        {
            using var phone = DeviceSession.Start(Sites(News, Cooking));
            Assert.Contains("newEntriesCount TextInsideRect \"5\"", phone.Launch);

            var combined = phone.Send("tap header");
            Assert.Contains("[0] site_favicon image=48x48 | siteDisplayName \"news.example\" | NewsTitleTextView | siteDisplayName \"Example News\" | title \"Spring is here\"", combined);
            Assert.Contains("[3] site_favicon image=48x48 | siteDisplayName \"wp.example\" | NewsTitleTextView | siteDisplayName \"Cooking Notes\" | title \"Apple pie\"", combined);
            var entry = phone.Send("tap list 2");
            Assert.Contains("== SingleRssItemView \"Example News\"", entry);
            Assert.Contains("feedItemTitle TextView \"Winter roads report\"", entry);
            Assert.Contains("feedItemTitle TextView \"Apple pie\"", Until(phone, "tap next_item_btn", "== SingleRssItemView \"Cooking Notes\""));
            phone.Send("back");
            Assert.Contains("MarkAllAsReadItem \"Mark all as read\" disabled", phone.Send("menu MarkAllAsReadItem"));
            var main = phone.Send("back");
            Assert.Contains("siteDisplayName \"wp.example\"", main);
            Assert.DoesNotContain("newEntriesCount", main);
        }
    }
}
