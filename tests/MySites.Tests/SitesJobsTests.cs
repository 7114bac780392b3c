using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MySites.Core.CmsStuff;
using MySites.Core.Entities;
using SQLite;
using Xunit;

namespace MySites.Tests
{
    // Start, the sites list, adding and managing sites, settings (J1–J10, J35, J37, J38), as the
    // Device drives them.
    public class SitesJobsTests
    {
        private const string OldSites = "[{\"HostName\":\"news.example\",\"DisplayName\":\"Old News\",\"Feeds\":[{\"FeedUrl\":\"http://news.example/rss.xml\"}]},"
            + "{\"HostName\":\"feeds.example\",\"Feeds\":[{\"FeedUrl\":\"http://feeds.example/digest.xml\"}]}]";

        private static void WriteOldDatabase(string dir)
        {
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "databases")).FullName, "mysitesdata"), OldSites);
        }

        /// <summary>Writes sites (each with its feeds) into the data folder's database, as the app stores them.</summary>
        private static Action<string> Sites(params (SiteEntity Site, RssFeed[] Feeds)[] sites)
        {
            return dir =>
            {
                using var db = new SQLiteConnection(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "databases")).FullName, "mysites.db"));
                db.CreateTable<SiteEntity>();
                db.CreateTable<RssFeed>();
                foreach (var (site, feeds) in sites)
                {
                    site.PositionInList = db.Table<SiteEntity>().Count() + 1;
                    db.Insert(site);
                    foreach (var feed in feeds)
                    {
                        feed.SiteId = site.Id;
                        db.Insert(feed);
                    }
                }
            };
        }

        private static (SiteEntity, RssFeed[]) Site(string host, string name, params RssFeed[] feeds)
        {
            return (new SiteEntity { HostName = host, DisplayName = name, CmsType = CmsType.Unknown }, feeds);
        }

        private static RssFeed Feed(string title, string url, bool isActive = true, ModuleType module = ModuleType.Generic)
        {
            return new RssFeed { FeedTitle = title, FeedUrlAsString = url, ContentUrlAsString = new Uri(url).GetLeftPart(UriPartial.Authority), ModuleType = module, IsActive = isActive };
        }

        /// <summary>A host of its own under the web's sites, whose feed (feed.xml) holds items 1..count.</summary>
        private static Action<int> FeedHost(out string host)
        {
            var name = host = "j8-" + Guid.NewGuid().ToString("N") + ".example";
            var folder = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("WEB_ROOT"), "sites", name)).FullName;
            return count => File.WriteAllText(Path.Combine(folder, "feed.xml"), $"<rss version=\"2.0\"><channel><title>Own feed</title><link>http://{name}/</link>"
                + string.Concat(Enumerable.Range(1, count).Reverse().Select(i => $"<item><title>Entry {i}</title><link>http://{name}/{i}</link><guid>{i}</guid><description>Text {i}</description></item>"))
                + "</channel></rss>");
        }

        /// <summary>Sends the command, then waits while what it started in the background has not shown the expected text.</summary>
        private static string Until(DeviceSession phone, string command, string expected)
        {
            var screen = phone.Send(command);
            for (var i = 0; i < 10 && !screen.Contains(expected); i++)
            {
                screen = phone.Send("wait 1");
            }
            Assert.Contains(expected, screen);
            return screen;
        }

        /// <summary>A phone started on a copy of another's data folder, as the same phone started again.</summary>
        private static DeviceSession StartAgain(DeviceSession phone, Action<string> change = null, params (string Name, string Value)[] environment)
        {
            return DeviceSession.Start(dir =>
            {
                foreach (var file in Directory.GetFiles(phone.DataFolder, "*", SearchOption.AllDirectories))
                {
                    var copy = Path.Combine(dir, Path.GetRelativePath(phone.DataFolder, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                change?.Invoke(dir);
            }, environment);
        }

        private static string IdleScreen(string launch)
        {
            return launch.Substring(launch.LastIndexOf("== ", StringComparison.Ordinal));
        }

        // J1: a cold start creates the database and the settings, then the main screen; a second
        // start on the same data folder finds what the first stored. (The start from a sync
        // notification is BackgroundJobsTests.AlarmInTheBackgroundDownloadsAndNotifies.)
        [Fact]
        public void StartCreatesTheDataThatASecondStartFinds()
        {
            using var phone = DeviceSession.Start();
            Assert.StartsWith("== MainActivity", IdleScreen(phone.Launch));
            Assert.True(File.Exists(Path.Combine(phone.DataFolder, "databases", "mysites.db")));
            Assert.Contains("\"app_language\">en<", File.ReadAllText(Path.Combine(phone.DataFolder, "shared_prefs", "mysites.android_preferences.xml")));
            phone.Send("type newSiteUrl news.example/rss.xml");
            phone.Send("button positive");
            phone.Send("back");

            using var again = StartAgain(phone);
            Assert.Contains("[0] siteFavicon image=32x32 | siteDisplayName \"Example News\" | newItemsCount \"3\"", IdleScreen(again.Launch));
            Assert.Contains("\"activations_count\" value=\"2\"", File.ReadAllText(Path.Combine(again.DataFolder, "shared_prefs", "apprating.xml")));
        }

        // J2: an old database is migrated at start on Wi-Fi; off Wi-Fi the app asks first, and
        // refusing ends it with the old file kept.
        [Fact]
        public void OldDatabaseIsMigratedOrKeptWhenRefusedOffWifi()
        {
            using (var phone = DeviceSession.Start(WriteOldDatabase))
            {
                var main = IdleScreen(phone.Launch);
                Assert.Contains("[0] siteFavicon image=48x48 | siteDisplayName \"Old News\" | newItemsCount \"3\"", main);
                Assert.Contains("[1] siteFavicon image=48x48 | siteDisplayName \"feeds.example\" | newItemsCount \"2\"", main);
                Assert.False(File.Exists(Path.Combine(phone.DataFolder, "databases", "mysitesdata")));
            }

            using (var phone = DeviceSession.Start(WriteOldDatabase, ("MYSITES_NETWORK", "mobile")))
            {
                Assert.Contains("dialog: \"Data from a previous version was found. Move it now, without Wi-Fi?\"", phone.Launch);
                Assert.Contains("ended: the app ended its process", phone.Send("button negative"));
                Assert.True(File.Exists(Path.Combine(phone.DataFolder, "databases", "mysitesdata")));
            }
        }

        // J3: after more than 14 activations and 7 quiet days the rate dialog shows; "later" starts
        // counting again, "never" stops it, "rate now" leaves for the store (its web page here, as no
        // store app is installed) and ends the app.
        [Theory]
        [InlineData("neutral", false)]
        [InlineData("negative", true)]
        [InlineData("positive", true)]
        public void RateDialogAnswersAreKept(string button, bool neverAgain)
        {
            using var phone = DeviceSession.Start(dir => File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "shared_prefs")).FullName, "apprating.xml"),
                $"<map><long name=\"activations_count\" value=\"15\" /><long name=\"last_logged_exception\" value=\"{DateTime.UtcNow.AddDays(-8).Ticks}\" /></map>"));
            Assert.Contains("dialog \"Rate\"", phone.Launch);

            var screen = phone.Send("button " + button);
            var prefs = File.ReadAllText(Path.Combine(phone.DataFolder, "shared_prefs", "apprating.xml"));
            Assert.Equal(neverAgain, prefs.Contains("\"dont_show_again\" value=\"true\""));
            if (button == "positive")
            {
                Assert.Contains("ended: the app ended its process", screen);
                Assert.Contains("intent Intent { act=android.intent.action.VIEW dat=https://play.google.com/store/apps/details?id=mysites.android }", screen);
            }
            else
            {
                Assert.Contains("== MainActivity", screen);
                Assert.Contains(button == "neutral" ? "\"activations_count\" value=\"1\"" : "\"activations_count\" value=\"16\"", prefs);
            }
        }

        // J5: rows with icon, name and count, the combined-feed header over several sites, and the
        // three pages by button, tab and swipe.
        [Fact]
        public void MainScreenShowsTheSitesAndSwitchesPages()
        {
            using var phone = DeviceSession.Start(WriteOldDatabase);
            var main = IdleScreen(phone.Launch);
            Assert.Contains("tabs: [Sites] | Favorites | Catalog", main);
            Assert.Contains("header RelativeLayout\n        TextView \"New entries and messages\"\n        newEntriesCount TextInsideRect \"5\"", main);
            Assert.Contains("[0] siteFavicon image=48x48 | siteDisplayName \"Old News\" | newItemsCount \"3\"", main);

            Assert.Contains("tabs: Sites | [Favorites] | Catalog", phone.Send("tap favorites_btn"));
            Assert.Contains("pager CustomViewPager page 1 of 3", phone.Send("tap tab 0"));
            var swiped = phone.Send("swipe pager left");
            Assert.Contains("pager CustomViewPager page 2 of 3", swiped);
            Assert.Contains("favorites_btn ImageButton image=favorites_page_btn_selected", swiped);
            Assert.Contains("pager CustomViewPager page 3 of 3", phone.Send("tap tab 2"));
        }

        // J6: sites added by address (a bare feed, a home page linking feeds, a WordPress-like site, a
        // social-network page) open their settings; a known host gains only its new feeds; bad
        // addresses and unknown hosts show why nothing was added.
        [Fact]
        public void AddSiteByAddress()
        {
            using var phone = DeviceSession.Start();
            string Add(string address)
            {
                phone.Send("menu add_new_rss");
                phone.Send("type newSiteUrl " + address);
                return phone.Send("button positive");
            }

            Assert.Contains("toast \"Invalid site address\"", phone.Send("button positive"));
            Assert.Contains("toast \"Invalid site address\"", Add("http://bad host"));
            Assert.Contains("toast \"The site could not be reached\"", Add("nosuch.example"));
            var feed = Add("news.example/rss.xml");
            Assert.Contains("== SiteSettingsView \"news.example\"", feed);
            Assert.Contains("settingsSiteDisplayName AutoCompleteTextView \"Example News\"", feed);
            phone.Send("back");
            var linked = Add("news.example");
            Assert.Contains("checkBoxListItemText CheckBox [x] \"Example News\"\n    checkBoxListItemText CheckBox [x] \"Example News: photos\"", linked);
            phone.Send("back");
            Assert.Contains("settingsSiteDisplayName AutoCompleteTextView \"Cooking Notes\"", Add("wp.example"));
            phone.Send("back");
            Assert.Contains("checkBoxListItemText CheckBox [x] \"Ivana Petrova page\"", Add("https://vk.com/ivan.petrov"));
            var list = phone.Send("back");
            Assert.Contains("list ListView 3 rows", list);
            Assert.Contains("[0] siteFavicon image=32x32 | siteDisplayName \"news.example\" | newItemsCount \"5\"", list);
            Assert.Contains("toast \"No new feeds found for news.example\"", Add("news.example"));
        }

        // J7: the menu, the pull and the start when the last refresh is stale bring new entries in;
        // off Wi-Fi the stale start leaves them for the Wi-Fi-only setting.
        [Fact]
        public void RefreshAllSitesBringsNewEntries()
        {
            var publish = FeedHost(out var host);
            publish(1);
            using var phone = DeviceSession.Start();
            phone.Send("type newSiteUrl " + host + "/feed.xml");
            phone.Send("button positive");
            Assert.Contains("newItemsCount \"1\"", phone.Send("back"));
            publish(2);
            Until(phone, "menu update_rss", "newItemsCount \"2\"");
            publish(3);
            Until(phone, "refresh list", "newItemsCount \"3\"");

            publish(4);
            void Stale(string dir)
            {
                var prefs = Path.Combine(dir, "shared_prefs", "mysites.android_preferences.xml");
                File.WriteAllText(prefs, Regex.Replace(File.ReadAllText(prefs), "\"last_updated_time\" value=\"\\d+\"", "\"last_updated_time\" value=\"" + DateTime.UtcNow.AddHours(-1).Ticks + "\""));
            }
            using (var mobile = StartAgain(phone, Stale, ("MYSITES_NETWORK", "mobile")))
            {
                Assert.Contains("newItemsCount \"3\"", mobile.Send("wait 2"));
            }
            using var wifi = StartAgain(phone, Stale);
            Until(wifi, "screen", "newItemsCount \"4\"");
        }

        // J8: a tap opens a site by what it holds: one feed its entries, several its feeds, a forum
        // alone its topics, only messages the messages, no active feed its settings.
        [Fact]
        public void OpenSiteByWhatItHolds()
        {
            using var phone = DeviceSession.Start(Sites(
                Site("news.example", "One", Feed("Example News", "http://news.example/rss.xml"), Feed("Photos", "http://news.example/atom.xml", false)),
                Site("news.example", "Two", Feed("Example News", "http://news.example/rss.xml"), Feed("Photos", "http://news.example/atom.xml")),
                (new SiteEntity { HostName = "forum.example", DisplayName = "Forum", CmsType = CmsType.Ucoz }, new[] { Feed("News", "http://forum.example/news/rss", false, ModuleType.News), Feed("Forum", "http://forum.example/forum/", true, ModuleType.Forum) }),
                (new SiteEntity { HostName = "forum.example", DisplayName = "Mail", CmsType = CmsType.Ucoz, AccessToken = "token", AccessTokenSecret = "secret" }, new RssFeed[0]),
                Site("wp.example", "Off", Feed("Cooking Notes", "http://wp.example/?feed=rss", false))));

            (string Row, string Screen)[] expected =
            {
                ("0", "== FeedItemsView \"Example News\""),
                ("1", "== FeedsListView \"Two\""),
                ("2", "== ForumTopicsListView"),
                ("3", "== PrivateMessagesView"),
                ("4", "== SiteSettingsView \"wp.example\""),
            };
            foreach (var (row, screen) in expected)
            {
                var opened = phone.Send("tap list " + row);
                Assert.Contains(screen, opened);
                Assert.DoesNotContain("crash", opened);
                phone.Send("back");
            }
        }

        // J9: deleting asks first; "no" keeps the site, "yes" removes it, from the list's menu and
        // from the reorder screen, which closes once empty.
        [Fact]
        public void DeleteSiteAfterConfirmation()
        {
            using var phone = DeviceSession.Start(Sites(Site("news.example", "News"), Site("wp.example", "Cooking")));
            phone.Send("hold list 0");
            Assert.Contains("dialog: \"Delete the site news.example?\"", phone.Send("context delete_rss"));
            Assert.Contains("list ListView 2 rows", phone.Send("button negative"));
            phone.Send("hold list 0");
            phone.Send("context delete_rss");
            var deleted = phone.Send("button positive");
            Assert.Contains("list ListView 1 rows\n          [0] siteFavicon image=48x48 | siteDisplayName \"Cooking\"", deleted);

            phone.Send("menu manage_sites");
            Assert.Contains("dialog: \"Delete the site wp.example?\"", phone.Send("tap list 0 deleteSiteButton"));
            var empty = phone.Send("button positive");
            Assert.Contains("menu: add_new_rss", empty);
            Assert.Contains("list ListView 0 rows", empty);
            using var again = StartAgain(phone);
            Assert.Contains("list ListView 0 rows", IdleScreen(again.Launch));
        }

        // J10: a drag on the reorder screen moves a site; save keeps the order across a restart, back
        // puts the saved order back.
        [Fact]
        public void ReorderSitesByDragging()
        {
            using var phone = DeviceSession.Start(Sites(Site("a.example", "A"), Site("b.example", "B"), Site("c.example", "C")));
            const string Saved = "[0] siteFavicon image=48x48 | siteDisplayName \"B\"\n          [1] siteFavicon image=48x48 | siteDisplayName \"C\"\n          [2] siteFavicon image=48x48 | siteDisplayName \"A\"";
            phone.Send("menu manage_sites");
            Assert.Contains("[2] deleteSiteButton | siteDisplayName \"A\"", phone.Send("drag list 0 2"));
            Assert.Contains(Saved, phone.Send("menu menu_sites_list_action_save"));
            phone.Send("menu manage_sites");
            Assert.Contains("[0] deleteSiteButton | siteDisplayName \"C\"", phone.Send("drag list 0 1"));
            Assert.Contains(Saved, phone.Send("back"));

            using var again = StartAgain(phone);
            Assert.Contains(Saved, IdleScreen(again.Launch));
        }

        // J35: the name, the notification mark and the active feeds are saved and shown again; a
        // blank name falls back to the host of a site with several feeds.
        [Fact]
        public void SiteSettingsAreSaved()
        {
            using var phone = DeviceSession.Start(Sites(Site("news.example", "News", Feed("Example News", "http://news.example/rss.xml"), Feed("Photos", "http://news.example/atom.xml"))));
            phone.Send("hold list 0");
            phone.Send("context edit_rss_source");
            phone.Send("type settingsSiteDisplayName Daily");
            phone.Send("tap settingsNotifyOnNewEntries");
            phone.Send("tap checkBoxListItemText 1");
            Assert.Contains("siteDisplayName \"Daily\"", phone.Send("menu savePageStateToDbMenuItem"));

            phone.Send("hold list 0");
            var settings = phone.Send("context edit_rss_source");
            Assert.Contains("settingsSiteDisplayName AutoCompleteTextView \"Daily\"", settings);
            Assert.Contains("settingsNotifyOnNewEntries CheckBox [x]", settings);
            Assert.Contains("[x] \"Example News\"\n    checkBoxListItemText CheckBox [ ] \"Photos\"", settings);
            phone.Send("type settingsSiteDisplayName  ");
            Assert.Contains("siteDisplayName \"news.example\"", phone.Send("menu savePageStateToDbMenuItem"));
        }

        // J37: the settings open from the sites list and from a feed; the text size reaches the
        // favourites. ("Show only new" and the entries list: ReadingJobsTests.)
        [Fact]
        public void AppSettingsReachTheirConsumers()
        {
            using var phone = DeviceSession.Start();
            phone.Send("type newSiteUrl news.example/rss.xml");
            phone.Send("button positive");
            phone.Send("back");
            Assert.Contains("story_font_size ListPreference \"Text size\" = \"normal\"", phone.Send("menu appsettings"));
            phone.Send("back");
            phone.Send("tap list 0");
            phone.Send("tap list 0");
            phone.Send("tap item_favorite_state");
            phone.Send("back");
            Assert.Contains("== AppSettingsView", phone.Send("menu action_settings_app"));
            phone.Send("type story_font_size large");
            phone.Send("back");
            phone.Send("back");
            Assert.Contains("Title \"Spring is here\" size x1.25", phone.Send("tap favorites_btn"));
        }

        // J38: the main screen sets the sync alarm for AlarmReceiver once; the frequency setting
        // cancels it (-1) and sets it again for the same receiver.
        [Fact]
        public void SyncAlarmIsScheduledAndRescheduled()
        {
            const string Receiver = "Intent { cmp=MySites.Android.Services.AlarmReceiver }";
            using var phone = DeviceSession.Start();
            Assert.Single(Regex.Matches(phone.Launch, "alarm every 30 min: " + Regex.Escape(Receiver)));

            phone.Send("menu appsettings");
            Assert.Contains("alarm cancelled: " + Receiver, phone.Send("type sync_network -1"));
            Assert.Contains("alarm every 60 min: " + Receiver, phone.Send("type sync_network 60"));
            Assert.DoesNotContain("alarm", phone.Send("back"));
        }
    }

    [CollectionDefinition("Update file", DisableParallelization = true)]
    public class UpdateFileCollection
    {
    }

    // J4 changes the update file every phone reads 5 s after its start, so it runs alone.
    [Collection("Update file")]
    public class NewVersionCheckTests
    {
        // J4: a newer version code than the manifest's (1) offers the store; an equal or unreadable
        // one shows nothing.
        [Theory]
        [InlineData("2", true)]
        [InlineData("1", false)]
        [InlineData("v2", false)]
        public void NewVersionIsOfferedOnlyWhenNewer(string latest, bool offered)
        {
            var file = Path.Combine(Environment.GetEnvironmentVariable("WEB_ROOT"), "sites", "apps.example", "updates", "android.upd");
            File.WriteAllText(file, latest);
            try
            {
                using var phone = DeviceSession.Start();
                var screen = phone.Send("wait 6");
                Assert.Equal(offered, screen.Contains("dialog: \"A new version is available. Open the store to download it?\""));
                if (offered)
                {
                    Assert.Contains("intent Intent { act=android.intent.action.VIEW dat=https://play.google.com/store/apps/details?id=mysites.android }", phone.Send("button positive"));
                }
            }
            finally
            {
                File.WriteAllText(file, "1");
            }
        }
    }
}
