using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using MySites.Core;
using MySites.Core.CmsStuff;
using MySites.Core.Entities;
using Newtonsoft.Json;

namespace MySites.Android.Services
{
    // The old database is the file "mysitesdata" in the folder of the new database. It holds the
    // user's sites and their feeds, not their entries: a UTF-8 JSON array of the sites in list order,
    //
    // [
    //   {
    //     "HostName": "example.org",                          (required)
    //     "DisplayName": "Example",                           (default: the host name)
    //     "FaviconUrl": "http://example.org/favicon.ico",     (default: none)
    //     "ShowNotificationsOnNewItems": true,                (default: false)
    //     "Feeds": [
    //       {
    //         "FeedUrl": "http://example.org/rss.xml",        (required, absolute)
    //         "FeedTitle": "News",                            (default: the feed's own title)
    //         "ModuleType": "News",                           (a ModuleType name or number; default Generic)
    //         "IsActive": true                                (default: true)
    //       }
    //     ]
    //   }
    // ]
    //
    // Migration downloads each feed's current entries (which is why the app asks first off Wi-Fi), saves
    // every site with its feeds and entries in the new database, and then deletes the old file. A feed
    // that cannot be downloaded is kept with no entries.
    /// <summary>
    /// Moves the sites and feeds of the old database file into the new database.
    /// </summary>
    public class DatabaseMigration
    {
        private readonly Context _context;
        private readonly string _oldDbPath;

        public DatabaseMigration(Context context, string dbPath)
        {
            _context = context;
            _oldDbPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dbPath), "mysitesdata");
        }

        public bool IsOldDbExists()
        {
            return File.Exists(_oldDbPath);
        }

        /// <summary>
        /// Needs Database.Initialize first. The old file is removed only after every site is saved.
        /// </summary>
        public async Task MigrateOldDb()
        {
            var oldSites = JsonConvert.DeserializeObject<List<OldSite>>(await File.ReadAllTextAsync(_oldDbPath).ConfigureAwait(false)) ?? new List<OldSite>();
            var appSettings = new AppSettingsManager(_context);

            using (var db = new Database())
            {
                var position = 0;
                foreach (var oldSite in oldSites)
                {
                    var site = new SiteEntity
                    {
                        HostName = oldSite.HostName,
                        DisplayName = string.IsNullOrWhiteSpace(oldSite.DisplayName) ? oldSite.HostName : oldSite.DisplayName,
                        FaviconUrl = oldSite.FaviconUrl,
                        ShowNotificationsOnNewItems = oldSite.ShowNotificationsOnNewItems,
                        PositionInList = position++
                    };

                    var feeds = new List<RssFeed>();
                    foreach (var oldFeed in oldSite.Feeds ?? new List<OldFeed>())
                    {
                        var feed = new RssFeed
                        {
                            FeedUrl = oldFeed.FeedUrl,
                            FeedTitle = oldFeed.FeedTitle,
                            FaviconUrl = oldSite.FaviconUrl,
                            ModuleType = oldFeed.ModuleType,
                            IsActive = oldFeed.IsActive
                        };

                        // Forums and private messages have no feed to download.
                        if (feed.ModuleType != ModuleType.Forum && feed.ModuleType != ModuleType.PrivateMessages)
                        {
                            var downloaded = await HttpUtils.DownloadContent(feed.FeedUrl, CancellationToken.None).ConfigureAwait(false);
                            var parsedFeed = downloaded.ResponseStatusCode == HttpStatusCode.OK
                                ? RssFeed.TryParseString(downloaded.Content, appSettings, feed.ModuleType == ModuleType.VkPage ? CmsType.Vkontakte : CmsType.Unknown)
                                : null;
                            if (parsedFeed != null)
                            {
                                feed.Items = parsedFeed.Items;
                                feed.ContentUrl = parsedFeed.ContentUrl;
                                feed.FeedTitle = feed.FeedTitle ?? parsedFeed.FeedTitle;
                            }
                        }

                        feeds.Add(feed);
                    }

                    await db.SaveNewSiteAsync(site, feeds).ConfigureAwait(false);
                }
            }

            File.Delete(_oldDbPath);
        }

        private class OldSite
        {
            public string HostName { get; set; }

            public string DisplayName { get; set; }

            public Uri FaviconUrl { get; set; }

            public bool ShowNotificationsOnNewItems { get; set; }

            public List<OldFeed> Feeds { get; set; }
        }

        private class OldFeed
        {
            public Uri FeedUrl { get; set; }

            public string FeedTitle { get; set; }

            public ModuleType ModuleType { get; set; } = ModuleType.Generic;

            public bool IsActive { get; set; } = true;
        }
    }
}
