/*
 * Runs NewEntriesDownloader.DownloadNewPrivateMessages twice for a freshly signed-in account,
 * reading what it stored through Database after each run. Between the runs, PrivateMessagesRequest
 * sends one message and marks the unread one read on the server. The second sync must then save
 * only the new message and report that existing ones changed. Deleting the same message twice
 * checks the error path.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core;
using MySites.Core.Api;
using MySites.Core.CmsStuff;
using MySites.Core.Entities;
using Xunit;

namespace MySites.Tests
{
    // Database keeps one database path for the process, so these run one at a time.
    [Collection("Database")]
    public class PrivateMessagesTests : WebTest
    {
        [Fact]
        public async Task DownloadNewPrivateMessages_SyncsNewMessagesAndReadStates()
        {
            var tokens = await SignInTests.SignInAsync();
            var site = await SaveSiteAsync(new SiteEntity { HostName = "forum.example", CmsType = CmsType.Ucoz, AccessToken = tokens.OauthToken, AccessTokenSecret = tokens.OauthTokenSecret });
            var request = new PrivateMessagesRequest(site, CancellationToken.None);

            // The account starts with three messages, one unread, which the first sync stores.
            var first = await NewEntriesDownloader.DownloadNewPrivateMessages(site, CancellationToken.None);
            PrivateMessage[] stored;
            using (var db = new Database())
            {
                stored = (await db.GetPrivateMessagesAsync(site)).ToArray();
            }
            // Single requires exactly one stored message to be unread.
            var unread = stored.Single(x => !x.IsRead);
            var sent = await request.SendMessageAsync(new PrivateMessage { MessageUserName = "anna", Subject = "Re[1]: Welcome", MessageContent = "<p>See you</p>" });
            var markedRead = await request.MarkMessageAsReadAsync(unread);
            // Only the sent message is new now, and the read change counts as an update to an
            // existing message.
            var second = await NewEntriesDownloader.DownloadNewPrivateMessages(site, CancellationToken.None);

            Assert.Equal((1, 3), (first.NewMessagesCount, stored.Length));
            Assert.Equal(MessageStatus.ReceivedNotRead, unread.MessageStatus);
            Assert.Equal((200, 200), (sent.HttpStatusCode, markedRead.HttpStatusCode));
            Assert.Equal(new[] { sent.ResponseObject.MessageId }, second.NewSavedMessages.Select(x => x.MessageId));
            Assert.True(second.ExistingMessagesUpdated);
            using (var db = new Database())
            {
                stored = (await db.GetPrivateMessagesAsync(site)).ToArray();
            }
            Assert.Equal(4, stored.Length);
            // The stored copy picked up the read state set on the server.
            Assert.True(stored.Single(x => x.MessageId == unread.MessageId).IsRead);

            Assert.Equal(200, (await request.DeleteMessageAsync(unread)).HttpStatusCode);
            var deletedAgain = await request.DeleteMessageAsync(unread);
            // A second delete of the same message answers 404 with a non-empty error message.
            Assert.Equal(404, deletedAgain.HttpStatusCode);
            Assert.NotEmpty(deletedAgain.ErrorResponse.Message);
        }
    }
}
