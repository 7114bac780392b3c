/*
 * Drives the app through a device session to use private messages: connecting them from site
 * settings, syncing the Received and Sent tabs, marking read and unread, deleting, replying and
 * composing. Most tests start from OpenMessagesAsync, which signs in a fresh account and writes
 * the app's database before launch. Each of these tests gets back a PrivateMessagesRequest for the
 * same account, used to change or inspect the server alongside the screen. Screens returned by
 * Send are mostly kept in variables and asserted at the end, so one failed step does not hide what
 * later steps showed.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core.Api;
using MySites.Core.CmsStuff;
using MySites.Core.Entities;
using SQLite;
using Xunit;

namespace MySites.Tests
{
    /// <summary>
    /// Private messages as a person uses them on the phone (issue 11): the sign-in that connects
    /// them (J36), then browsing (J26), read state (J27), deleting (J28), replying (J29) and
    /// composing (J30) against stubs/Web's sign-in service and message API.
    /// </summary>
    public class MessagesJobsTests
    {
        /// <summary>
        /// Prefix of the checkbox line on a screen; "[x]" or "[ ]" follows it for the checked
        /// state.
        /// </summary>
        private const string Box = "settingsDownloadPrivateMessages CheckBox ";

        [Fact]
        public void ConnectPrivateMessages_SignsInThroughTheWebView_AndUncheckingClearsTokensAndMessages()
        {
            using var phone = DeviceSession.Start();
            phone.Send("type newSiteUrl forum.example");
            phone.Send("button positive");
            // Tapping the box runs the sign-in; the screen returned is back on the site settings
            // with the box checked.
            var signedIn = phone.Send("tap settingsDownloadPrivateMessages");
            phone.Send("menu savePageStateToDbMenuItem");
            phone.Send("tap list 0");
            // Opens the third row of the site's feeds list, which the synced screen shows is the
            // messages view.
            phone.Send("tap list 2");
            var synced = phone.Send("menu RefreshMessagesList");
            phone.Send("back");
            // Reopening settings shows the box still checked, so the connection survived the save.
            var reopened = phone.Send("menu action_settings_site");
            var cleared = phone.Send("tap settingsDownloadPrivateMessages");
            // Saving after unchecking returns to the feeds list, which no longer offers private
            // messages.
            var feeds = phone.Send("menu savePageStateToDbMenuItem");

            Assert.Contains("== SiteSettingsView", signedIn);
            Assert.Contains(Box + "[x]", signedIn);
            Assert.Contains("== PrivateMessagesView", synced);
            Assert.Contains("list ListView 2 rows", synced);
            Assert.Contains(Box + "[x]", reopened);
            Assert.Contains(Box + "[ ]", cleared);
            Assert.Contains("== FeedsListView", feeds);
            Assert.DoesNotContain("Private messages", feeds);
            // Reads the app's own database file; Single() also requires that exactly one site is
            // stored.
            using var db = new SQLiteConnection(Path.Combine(phone.DataFolder, "databases", "mysites.db"));
            Assert.Null(db.Table<SiteEntity>().Single().AccessToken);
            Assert.Equal(0, db.Table<PrivateMessage>().Count());
        }

        [Fact]
        public void ConnectPrivateMessages_RefusedRequestToken_ShowsThePageLoadError()
        {
            // No answer over https for this phone alone: the sign-in service's port refuses.
            using var phone = DeviceSession.Start(null, ("https_proxy", "http://127.0.0.1:1"));
            phone.Send("type newSiteUrl forum.example");
            phone.Send("button positive");
            // With https refused, the tap shows a toast, stays on settings and leaves the box
            // unchecked.
            var screen = phone.Send("tap settingsDownloadPrivateMessages");

            Assert.Contains("toast \"The sign-in page could not be loaded\"", screen);
            Assert.Contains("== SiteSettingsView", screen);
            Assert.Contains(Box + "[ ]", screen);
        }

        /// <summary>
        /// forum.example signed in as a new user of the sign-in service (three messages on the
        /// server, one unread) and stored with no feeds and the given messages, so tapping it opens
        /// its messages.
        /// </summary>
        private static async Task<(DeviceSession Phone, PrivateMessagesRequest Server)> OpenMessagesAsync(params PrivateMessage[] stored)
        {
            // A new account per call, so tests do not share server messages.
            var tokens = await SignInTests.SignInAsync();
            var site = new SiteEntity
            {
                HostName = "forum.example", DisplayName = "Forum", CmsType = CmsType.Ucoz,
                AccessToken = tokens.OauthToken, AccessTokenSecret = tokens.OauthTokenSecret
            };
            // The callback gets the app's data folder before launch, so the app finds this site
            // and these messages when it starts.
            var phone = DeviceSession.Start(dir =>
            {
                // The folder must exist before SQLiteConnection can create the file in it.
                Directory.CreateDirectory(Path.Combine(dir, "databases"));
                using var db = new SQLiteConnection(Path.Combine(dir, "databases", "mysites.db"));
                db.CreateTable<SiteEntity>();
                db.Insert(site);
                db.CreateTable<PrivateMessage>();
                // site.Id is read after the Insert above, so the messages point at the stored site
                // row. Note that the caller's message objects are changed in place.
                db.InsertAll(stored.Select(x => { x.SiteId = site.Id; return x; }));
            });
            // The site has no feeds, so tapping its row goes straight to its messages.
            phone.Send("tap list 0");
            return (phone, new PrivateMessagesRequest(site, CancellationToken.None));
        }

        [Fact]
        public async Task BrowseMessages_RefreshSyncsTheTabsWithTheServer()
        {
            var (phone, server) = await OpenMessagesAsync();
            using (phone)
            {
                // Before any refresh the list holds only what was stored, here nothing, so it has
                // 0 rows.
                var stored = phone.Send("screen");
                var received = phone.Send("menu RefreshMessagesList");
                // Sent from the server side after the first refresh, so the Sent tab shows it only
                // once it is refreshed itself.
                await server.SendMessageAsync(new PrivateMessage { MessageUserName = "anna", Subject = "Photos", MessageContent = "<p>Here</p>" });
                phone.Send("tap tab 1");
                var sent = phone.Send("refresh list");

                Assert.Contains("tabs: [Received] | Sent", stored);
                Assert.Contains("list ListView 0 rows", stored);
                Assert.Contains("[0] dialogIdTextView \"Meeting on Friday\" | userNameTextView \"From boris\"", received);
                // The grey colour marks a read message; the unread row has none.
                Assert.Contains("[1] dialogIdTextView \"Welcome\" color=#FF8C8C8C | userNameTextView \"From anna\"", received);
                Assert.Contains("list ListView 2 rows", sent);
                Assert.Contains("[0] dialogIdTextView \"Photos\" color=#FF8C8C8C | userNameTextView \"To anna\"", sent);
                Assert.Contains("[1] dialogIdTextView \"Re: Welcome\"", sent);
            }
        }

        [Fact]
        public async Task MarkMessages_OneAllAndOnOpening_TheServerAndTheListFollow()
        {
            var (phone, server) = await OpenMessagesAsync();
            using (phone)
            {
                // Counts the ids the server still reports as new, independent of what the app
                // shows.
                async Task<int> UnreadOnServer() => (await server.GetAllMessagesInfoAsync()).ResponseObject.NewMessagesIdsList.Count;
                phone.Send("menu RefreshMessagesList");
                var readMenu = phone.Send("hold list 1");
                // Marks the read row 1 as unread, so the server's one unread message becomes two.
                phone.Send("context ShareListItem");
                var twoUnread = await UnreadOnServer();
                var allRead = phone.Send("menu MarkAllAsRead");
                var noneUnread = await UnreadOnServer();
                phone.Send("hold list 0");
                phone.Send("context ShareListItem");
                var oneUnread = await UnreadOnServer();
                // Opening a message marks it read on the server, bringing the count from 1 back to
                // 0.
                phone.Send("tap list 0");
                var openedRead = await UnreadOnServer();
                phone.Send("back");
                // Mark all is disabled again here because nothing is left unread.
                var unreadMenu = phone.Send("hold list 0");

                Assert.Contains("context menu: ShareListItem \"Mark as unread\"", readMenu);
                Assert.Equal((2, 0, 1, 0), (twoUnread, noneUnread, oneUnread, openedRead));
                Assert.Contains("MarkAllAsRead \"Mark all as read\" disabled", allRead);
                Assert.Contains("context menu: ShareListItem \"Mark as unread\"", unreadMenu);
                Assert.Contains("MarkAllAsRead \"Mark all as read\" disabled", unreadMenu);
            }
        }

        [Fact]
        public async Task DeleteMessage_AfterConfirmation_NoKeepsIt_AndAServerErrorShowsItsToast()
        {
            var (phone, server) = await OpenMessagesAsync();
            using (phone)
            {
                phone.Send("menu RefreshMessagesList");
                phone.Send("hold list 1");
                var question = phone.Send("context RemoveItem");
                // Answering no keeps both rows; only the positive answer deletes.
                var kept = phone.Send("button negative");
                phone.Send("hold list 1");
                phone.Send("context RemoveItem");
                var deleted = phone.Send("button positive");
                var onServer = (await server.GetAllMessagesAsync()).ResponseObject;
                // Removed on the server behind the app's back, so the app's later delete of that
                // row fails and the row stays.
                await server.DeleteMessageAsync(onServer.Single(x => x.Subject == "Meeting on Friday"));
                phone.Send("hold list 0");
                phone.Send("context RemoveItem");
                var failed = phone.Send("button positive");
                phone.Send("tap tab 1");
                phone.Send("hold list 0");
                // The Sent tab's context menu uses its own item id for delete.
                phone.Send("context deleteMessageMenuItem");
                var sentDeleted = phone.Send("button positive");

                Assert.Contains("dialog: \"Delete this message?\"", question);
                Assert.Contains("list ListView 2 rows", kept);
                Assert.Contains("list ListView 1 rows", deleted);
                Assert.DoesNotContain(onServer, x => x.Subject == "Welcome");
                Assert.Matches("toast \"The message was not deleted: No message \\d+\"", failed);
                Assert.Contains("list ListView 1 rows", failed);
                Assert.Contains("list ListView 0 rows", sentDeleted);
                Assert.Empty((await server.GetAllMessagesAsync()).ResponseObject);
            }
        }

        [Fact]
        public async Task ReadAndReply_SendsReOnlyWithText_AndBackAsksFirst()
        {
            // A reply received earlier, no longer on the server.
            var (phone, server) = await OpenMessagesAsync(new PrivateMessage
            {
                MessageUserName = "anna", Subject = "Re: Plans", MessageContent = "<p>Fine</p>", IsRead = true,
                MessageStatus = MessageStatus.Received, MessageTimestamp = 1
            });
            using (phone)
            {
                phone.Send("menu RefreshMessagesList");
                var message = phone.Send("tap list 0");
                // Text of only spaces counts as empty and leaves send disabled.
                var blank = phone.Send("type ReplyEdit   ");
                var typed = phone.Send("type ReplyEdit See you there");
                // Back with text typed asks first, and answering no stays on the message.
                var question = phone.Send("back");
                phone.Send("button negative");
                var sent = phone.Send("tap SendButton");
                phone.Send("tap list 2");
                phone.Send("type ReplyEdit Agreed");
                // Replying to "Re: Plans" is expected to send "Re[2]: Plans", while a subject with
                // no prefix gets "Re: ".
                phone.Send("tap SendButton");

                Assert.Contains("UserName TextView \"boris\"", message);
                Assert.Contains("Subject TextView \"Meeting on Friday\"", message);
                Assert.Contains("MsgDate TextView", message);
                Assert.Contains("MessageBody TextView \"Shall we meet on Friday at six?", message);
                Assert.Contains("SendButton ImageButton disabled", blank);
                Assert.DoesNotContain("disabled", typed);
                Assert.Contains("dialog: \"Discard your reply?\"", question);
                Assert.Contains("== PrivateMessagesView", sent);
                var onServer = (await server.GetAllMessagesAsync()).ResponseObject;
                var reply = onServer.Single(x => x.Subject == "Re: Meeting on Friday");
                Assert.Equal(("boris", "See you there"), (reply.MessageUserName, reply.MessageContent));
                Assert.Contains(onServer, x => x.Subject == "Re[2]: Plans");
            }
        }

        [Fact]
        public async Task ComposeMessage_SuggestsKnownSenders_SendsOnlyWhenFilled_AndTheSentTabShowsIt()
        {
            var (phone, _) = await OpenMessagesAsync();
            using (phone)
            {
                phone.Send("menu RefreshMessagesList");
                phone.Send("menu ComposeNewMessage");
                // Typing one letter suggests the sender already known from the synced messages.
                var suggested = phone.Send("type newPrivateMessageView_recepientEdit b");
                phone.Send("type newPrivateMessageView_recepientEdit boris");
                // A subject with no message text keeps send disabled; it is enabled only once the
                // text is typed too.
                var noText = phone.Send("type newPrivateMessageView_subjectEdit Plans");
                var filled = phone.Send("type newPrivateMessageView_messageEdit Friday is fine");
                phone.Send("tap newPrivateMessageView_sendButton");
                var sentTab = phone.Send("tap tab 1");

                Assert.Contains("newPrivateMessageView_recepientEdit AutoCompleteTextView \"b\" suggestions \"boris\"", suggested);
                Assert.Contains("newPrivateMessageView_sendButton ImageButton disabled", noText);
                Assert.DoesNotContain("disabled", filled);
                // The new message is at the top of the Sent tab and shown as read.
                Assert.Contains("[0] dialogIdTextView \"Plans\" color=#FF8C8C8C | userNameTextView \"To boris\"", sentTab);
            }
        }
    }
}
