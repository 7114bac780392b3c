/*
 * Gives each test its own temporary SQLite database file. The constructor points the static
 * Database setup at a unique path and creates all tables, and Dispose deletes the file.
 * SaveSiteAsync stores a site with its feeds through a short-lived Database, and Settings supplies
 * test values for IAppSettings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MySites.Core;
using MySites.Core.Entities;
using MySites.Core.Enums;
using MySites.Core.Interfaces;
using SQLite.Net.Platform.XamarinAndroid;
using Xunit;

namespace MySites.Tests
{
    /// <summary>
    /// Base of the tests that reach stubs/Web (through the proxy `bash run test` sets): a fresh
    /// database per test and the settings the core reads.
    /// </summary>
    public abstract class WebTest : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps the files of separate tests apart.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), "mysites-web-" + Guid.NewGuid() + ".db");

        protected WebTest()
        {
            Database.Initialize(new SQLitePlatformAndroid(), _path);
            using (var db = new Database())
            {
                // Wait blocks because a constructor cannot await, so the tables exist before any
                // test body runs.
                db.CreateAllTablesAsync().Wait();
            }
        }

        public void Dispose()
        {
            File.Delete(_path);
        }

        protected static async Task<SiteEntity> SaveSiteAsync(SiteEntity site, params RssFeed[] feeds)
        {
            using (var db = new Database())
            {
                await db.SaveNewSiteAsync(site, new List<RssFeed>(feeds));
            }
            // Returns the same instance that was passed in.
            return site;
        }

        protected class Settings : IAppSettings
        {
            /// <summary>
            /// Only this and ApplicationLanguage have set defaults; the other members start at
            /// their type defaults.
            /// </summary>
            public int NumberOfEntriesToKeep { get; set; } = 50;
            public NetworkConnectionType DownloadFeedsInBackground { get; set; }
            public NetworkConnectionType DownloadImages { get; set; }
            public bool ShowNotifications { get; set; }
            public bool ShowNewEntriesOnly { get; set; }
            public string ApplicationLanguage { get; set; } = "en";
        }
    }
}
