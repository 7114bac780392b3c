using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MySites.Core;
using MySites.Core.CmsStuff;
using MySites.Core.Entities;
using SQLite.Net.Platform.XamarinAndroid;
using Xunit;

namespace MySites.Tests
{
    /// <summary>The boot broadcast (J38) and the background sync on the alarm (J39), as the phone drives them.</summary>
    // The data folder's database is written through Database, which keeps one path for the process.
    [Collection("Database")]
    public class BackgroundJobsTests
    {
        private readonly string _host = "j13-" + Guid.NewGuid().ToString("N") + ".example";

        /// <summary>Serves the host's feed with these (undated) items.</summary>
        private void ServeFeed(params string[] titles)
        {
            var folder = Path.Combine(Environment.GetEnvironmentVariable("WEB_ROOT"), "sites", _host);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "feed.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\"><channel><title>J13</title>" +
                string.Concat(titles.Select(t => $"<item><title>{t}</title><link>http://{_host}/{t}</link><guid>{t}</guid></item>")) + "</channel></rss>");
        }

        /// <summary>Stores the host's site (notifications on, its feed not downloaded yet) and the other sites in the app's database.</summary>
        private Action<string> Sites(params SiteEntity[] others) => dir =>
        {
            Directory.CreateDirectory(Path.Combine(dir, "databases"));
            Database.Initialize(new SQLitePlatformAndroid(), Path.Combine(dir, "databases", "mysites.db"));
            using var db = new Database();
            db.CreateAllTablesAsync().Wait();
            var feed = new RssFeed { FeedUrl = new Uri($"http://{_host}/feed.xml"), FeedTitle = "J13", ModuleType = ModuleType.Generic, IsActive = true };
            db.SaveNewSiteAsync(new SiteEntity { HostName = _host, DisplayName = "J13", ShowNotificationsOnNewItems = true }, new List<RssFeed> { feed }).Wait();
            foreach (var site in others)
            {
                var forum = new RssFeed { FeedUrl = new Uri($"http://{site.HostName}/forum/"), FeedTitle = "Forum", ModuleType = ModuleType.Forum, IsActive = true };
                db.SaveNewSiteAsync(site, new List<RssFeed> { forum }).Wait();
            }
        };

        // J38: the boot broadcast registers the alarm for AlarmReceiver with the sync_network period.
        [Fact]
        public void BootRegistersTheSyncAlarm()
        {
            using var phone = DeviceSession.Start(dir =>
            {
                Directory.CreateDirectory(Path.Combine(dir, "shared_prefs"));
                File.WriteAllText(Path.Combine(dir, "shared_prefs", "mysites.android_preferences.xml"), "<map><string name=\"sync_network\">120</string></map>");
            });

            Assert.Contains("alarm every 120 min: Intent { cmp=MySites.Android.Services.AlarmReceiver }", phone.Send("boot"));
        }

        // J39: in the foreground the alarm does nothing; in the background it downloads the feed's
        // entries, the messages and the forum's count and posts both notifications, whose tap
        // starts the app from its splash; with show_notification off it downloads and posts nothing.
        [Fact]
        public async Task AlarmInTheBackgroundDownloadsAndNotifies()
        {
            var tokens = await SignInTests.SignInAsync();
            ServeFeed("First");
            using var phone = DeviceSession.Start(Sites(new SiteEntity { HostName = "forum.example", DisplayName = "Forum", CmsType = CmsType.Ucoz, AccessToken = tokens.OauthToken, AccessTokenSecret = tokens.OauthTokenSecret }));

            Assert.DoesNotContain("\nnotification", phone.Send("alarm"));
            phone.Send("home");
            var background = phone.Send("alarm");
            Assert.Contains("notification 0: \"New stories available\" \"Tap to view\"", background);
            Assert.Contains("notification 1: \"New private messages available\" \"Tap to view\"", background);

            var main = phone.Send("notification 1");
            Assert.Contains("siteDisplayName \"J13\" | newItemsCount \"1\"", main);
            Assert.Contains("siteDisplayName \"Forum\" | newItemsCount \"4\"", main);
            // The splash ran again (it counts the app's starts).
            Assert.Contains("\"activations_count\" value=\"2\"", File.ReadAllText(Path.Combine(phone.DataFolder, "shared_prefs", "apprating.xml")));

            phone.Send("menu appsettings");
            phone.Send("tap show_notification");
            phone.Send("back");
            ServeFeed("First", "Second");
            phone.Send("home");
            Assert.DoesNotContain("\nnotification", phone.Send("alarm"));
            // The entry came all the same.
            Assert.Contains("siteDisplayName \"J13\" | newItemsCount \"2\"", phone.Send("notification 0"));
        }

        // J39: with the setting "Wi-Fi only" (the default) and no Wi-Fi the alarm downloads and posts nothing.
        [Fact]
        public void AlarmWithoutWifiDoesNothing()
        {
            ServeFeed("First");
            using var phone = DeviceSession.Start(Sites(), ("MYSITES_NETWORK", "mobile"));

            phone.Send("home");
            Assert.DoesNotContain("\nnotification", phone.Send("alarm"));
        }
    }
}
