using Xunit;

namespace MySites.Tests
{
    /// <summary>The catalogue of sites (J21–J24) as the phone drives it, on apps.catalog.example.</summary>
    public class CatalogueJobsTests
    {
        // J21: the third page lists the categories of the app's language with their icons; a pull reloads them;
        // coming back to the page with the list scrolled keeps each row's category.
        [Fact]
        public void CatalogueShowsTheCategoriesOfTheLanguageAndReloadsOnPull()
        {
            using var phone = DeviceSession.Start();
            phone.Send("button negative");

            var page = phone.Send("tap catalog_btn");
            Assert.Contains("languageTextview TextView \"Catalog: english\"", page);
            Assert.Contains("[0] catalogsIcon image=32x32 | catalogsName \"News\"", page);
            Assert.Contains("[1] catalogsIcon image=32x32 | catalogsName \"Blogs\"", page);

            var reloaded = phone.Send("refresh swipe_container");
            Assert.DoesNotContain("refreshing", reloaded);
            Assert.Contains("[1] catalogsIcon image=32x32 | catalogsName \"Blogs\"", reloaded);

            phone.Send("scroll list 1");
            phone.Send("tap tab 0");
            Assert.Contains("[1] catalogsIcon image=32x32 | catalogsName \"Blogs\"", phone.Send("tap tab 2"));
        }

        // J21: with the catalogue host out of reach (a proxy that refuses, for this phone only) the page says so.
        [Fact]
        public void UnreachableCatalogueShowsTheEmptyCatalogueText()
        {
            using var phone = DeviceSession.Start(null, ("http_proxy", "http://127.0.0.1:1"));
            phone.Send("button negative");

            var page = phone.Send("tap catalog_btn");
            Assert.Contains("emptyList TextView \"The catalog is empty\"", page);
            Assert.DoesNotContain("catalogsName", page);
        }

        // J22: the language label offers the catalogue's languages; another one reloads the categories
        // and is still chosen after a restart.
        [Fact]
        public void ChosenCatalogueLanguageReloadsAndIsRemembered()
        {
            using var phone = DeviceSession.Start();
            phone.Send("button negative");
            phone.Send("tap catalog_btn");

            Assert.Contains("items: 0 \"english\" | 1 \"русский\"", phone.Send("tap languageTextview"));
            var russian = phone.Send("button 1");
            Assert.Contains("languageTextview TextView \"Catalog: русский\"", russian);
            Assert.Contains("catalogsName \"Новости\"", russian);

            phone.Restart();
            phone.Send("button negative");
            var again = phone.Send("tap catalog_btn");
            Assert.Contains("languageTextview TextView \"Catalog: русский\"", again);
            Assert.Contains("catalogsName \"Блоги\"", again);
        }

        // J23: a category's rows; a site not added opens a preview of its feed, an added one its stored entries.
        [Fact]
        public void CategorySitesPreviewOrOpenTheirStoredEntries()
        {
            using var phone = DeviceSession.Start();
            phone.Send("button negative");
            phone.Send("tap catalog_btn");

            var sites = phone.Send("tap list 0");
            Assert.Contains("== SitesCatalogListView \"News\"", sites);
            Assert.Contains("[0] catalogSiteFavicon image=32x32 | catalogSiteTitle \"Example News\" | catalogSiteDescription \"News of an example town\" | catalogSiteStatus image=navigate_plus", sites);

            var preview = phone.Send("tap list 2");
            Assert.Contains("== FeedItemsView \"Weekly Digest\"", preview);
            Assert.Contains("action_add_feed_to_db", preview);
            Assert.Contains("list ListView 2 rows", preview);

            phone.Send("back");
            phone.Send("tap list 0 catalogSiteStatus");
            Assert.Contains("catalogSiteStatus image=ic_done_18dp", phone.Send("back"));
            var stored = phone.Send("tap list 0");
            Assert.Contains("== FeedItemsView \"Example News\"", stored);
            Assert.Contains("action_settings_site", stored);
            Assert.DoesNotContain("action_add_feed_to_db", stored);
        }

        // J24: adding from the row's icon saves a new host, joins only new feeds to a known host or says
        // there are none, and tells of a site without feeds; adding from a preview saves it too.
        [Fact]
        public void CatalogueSitesAreAddedWithTheirFeeds()
        {
            using var phone = DeviceSession.Start();
            phone.Send("button negative");
            phone.Send("tap catalog_btn");
            phone.Send("tap list 0");

            var added = phone.Send("tap list 0 catalogSiteStatus");
            Assert.Contains("== SiteSettingsView \"news.example\"", added);
            Assert.Contains("checkBoxListItemText CheckBox [x] \"Example News\"", added);
            Assert.Contains("[0] catalogSiteFavicon image=32x32 | catalogSiteTitle \"Example News\" | catalogSiteDescription \"News of an example town\" | catalogSiteStatus image=ic_done_18dp", phone.Send("back"));

            var joined = phone.Send("tap list 1 catalogSiteStatus");
            Assert.Contains("settingsSiteDisplayName AutoCompleteTextView \"news.example\"", joined);
            Assert.Contains("checkBoxListItemText CheckBox [x] \"Example News: photos\"", joined);
            phone.Send("back");
            Assert.Contains("toast \"No new feeds found for news.example\"", phone.Send("tap list 1 catalogSiteStatus"));

            phone.Send("back");
            phone.Send("tap list 1");
            Assert.Contains("toast \"No feeds found on this site\"", phone.Send("tap list 1 catalogSiteStatus"));
            phone.Send("tap list 0");
            Assert.Contains("== SiteSettingsView \"wp.example\"", phone.Send("menu action_add_feed_to_db"));
            Assert.Contains("catalogSiteTitle \"Cooking Notes\" | catalogSiteDescription \"Recipes of an example kitchen\" | catalogSiteStatus image=ic_done_18dp", phone.Send("back"));
        }
    }
}
