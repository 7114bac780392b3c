using System;
using System.IO;
using Xunit;

namespace MySites.Tests
{
    /// <summary>A site's forum (J31–J34) on forum.example, as the phone drives it.</summary>
    public class ForumJobsTests
    {
        private const string Read = "color=#FF8C8C8C";

        /// <summary>Adds the site by its address; the site settings screen opens on it.</summary>
        private static DeviceSession AddSite(string host)
        {
            var phone = DeviceSession.Start();
            phone.Send("type newSiteUrl " + host);
            Assert.Contains("== SiteSettingsView", phone.Send("button positive"));
            return phone;
        }

        /// <summary>Saves the site with both feeds, then opens its forum from the feeds list.</summary>
        private static DeviceSession OpenForum()
        {
            var phone = AddSite("forum.example");
            phone.Send("menu savePageStateToDbMenuItem");
            Assert.Contains("FeedModuleTitle \"Forum\"", phone.Send("tap list 0"));
            return phone;
        }

        // J31: a site whose only active feed is its forum opens the topics list; page 2 loads as
        // the footer shows; menu and pull start again at page 1.
        [Fact]
        public void TopicsListPagesAndRefreshStartsAgainAtPageOne()
        {
            var host = "j12-" + Guid.NewGuid().ToString("N") + ".example";
            var sites = Path.Combine(Environment.GetEnvironmentVariable("WEB_ROOT"), "sites");
            foreach (var file in Directory.GetFiles(Path.Combine(sites, "forum.example"), "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(sites, host, Path.GetRelativePath(Path.Combine(sites, "forum.example"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            using var phone = AddSite(host);
            phone.Send("tap checkBoxListItemText 0");
            phone.Send("menu savePageStateToDbMenuItem");

            var topics = phone.Send("tap list 0");
            Assert.Contains("== ForumTopicsListView", topics);
            Assert.Contains("list ListView 4 rows", topics);
            Assert.Contains("[0] ForumTopicTitle \"Весенний субботник\" | ForumTopicDescription \"Собираемся в парке\" | ForumName \"Новости\" | RepliesCount \"3\" | \"Replies:\" | LastReplyAuthor \"Анна\" | LastReplyDate \"March 05, 2024 at 14:20\"", topics);
            Assert.Contains("[3] ForumTopicTitle \"О погоде\"", topics);
            Assert.DoesNotContain("footer", topics);
            Assert.DoesNotContain("busy", topics);

            var forum = Path.Combine(sites, host, "forum");
            File.Delete(Path.Combine(forum, "0-0-2-34"));
            Assert.Contains("list ListView 3 rows", phone.Send("menu MenuItemReload"));
            File.Copy(Path.Combine(forum, "0-0-1-34"), Path.Combine(forum, "0-0-2-34"));
            Assert.Contains("list ListView 6 rows", phone.Send("refresh list"));
        }

        // J32: opening a topic and the left swipe mark one topic, the menu all; the site's count
        // on the sites list follows.
        [Fact]
        public void MarkingTopicsReadOrUnreadUpdatesTheSitesCount()
        {
            using var phone = OpenForum();
            phone.Send("tap list 0");
            phone.Send("tap list 1");
            Assert.Contains("ForumTopicTitle \"Приложение не обновляется\" " + Read, phone.Send("back"));
            Assert.Contains("ForumTopicTitle \"Весенний субботник\" " + Read, phone.Send("swipe list 0 left"));
            Assert.Contains("ForumTopicTitle \"Приложение не обновляется\" | ", phone.Send("swipe list 1 left"));

            phone.Send("back");
            Assert.Contains("newItemsCount \"5\"", phone.Send("back"));
            phone.Send("tap list 0");
            phone.Send("tap list 0");
            var all = phone.Send("menu MenuItemMarkAllAsRead");
            Assert.Contains("ForumTopicTitle \"О погоде\" " + Read, all);
            Assert.Contains("MenuItemMarkAllAsRead \"Mark all as read\" disabled", all);
            phone.Send("back");
            Assert.Contains("newItemsCount \"2\"", phone.Send("back"));
        }

        // J33: a topic opens at its last page; buttons and swipes page, hidden at the ends; the
        // page opens in the browser.
        [Fact]
        public void TopicPostsPageFromTheLastAndOpenInTheBrowser()
        {
            using var phone = OpenForum();
            phone.Send("tap list 0");

            var last = phone.Send("tap list 0");
            Assert.Contains("pagination_text TextView \"Page 2 of 2\"", last);
            Assert.Contains("pagination_prev_btn", last);
            Assert.DoesNotContain("pagination_next_btn", last);
            Assert.Contains("forum_posts_item_author \"#4 Анна\" | forum_posts_item_date \"Mar. 05, 2024 at 14:20\" | forum_posts_item_text \"Во сколько начинаем?\\nВ десять утра.\\n\"", last);
            var first = phone.Send("tap pagination_prev_btn");
            Assert.Contains("\"Page 1 of 2\"", first);
            Assert.Contains("pagination_next_btn", first);
            Assert.DoesNotContain("pagination_prev_btn ImageButton", first);
            Assert.Contains("\"Page 2 of 2\"", phone.Send("swipe forum_posts_list left"));
            Assert.Contains("\"#1 Анна\"", phone.Send("swipe forum_posts_list right"));

            Assert.Contains("intent Intent { act=android.intent.action.VIEW dat=http://forum.example/forum/3-12-1 }", phone.Send("menu open_site_in_browser"));
        }

        // J34: from the site settings' gear and the topics list's menu; a section's box sets its
        // forums; done saves them and the list reloads without them; all unchecked saves nothing.
        [Fact]
        public void HiddenSectionsAreSavedAndLeftOutOfTheTopicsList()
        {
            using var phone = AddSite("forum.example");
            Assert.Contains("== ForumSettingsView", phone.Send("tap ucozForumFeedSettingsButton"));
            phone.Send("back");
            phone.Send("menu savePageStateToDbMenuItem");
            phone.Send("tap list 0");
            Assert.Contains("list ListView 4 rows", phone.Send("tap list 0"));

            phone.Send("menu MenuItemForumSettings");
            var support = phone.Send("tap forum_settings_category_title 1");
            Assert.Contains("CheckBox [ ] \"Вопросы\"", support);
            Assert.Contains("CheckBox [ ] \"Android\"", support);
            var hidden = phone.Send("menu forum_settings_done");
            Assert.Contains("list ListView 2 rows", hidden);
            Assert.DoesNotContain("Приложение не обновляется", hidden);
            var file = Path.Combine(phone.DataFolder, "files", ".local", "share", "ForumSettings", "forum.example");
            Assert.Equal("[4,5]", File.ReadAllText(file));

            phone.Send("menu MenuItemForumSettings");
            phone.Send("tap forum_settings_category_title 0");
            Assert.Contains("list ListView 2 rows", phone.Send("menu forum_settings_done"));
            Assert.Equal("[4,5]", File.ReadAllText(file));
        }
    }
}
