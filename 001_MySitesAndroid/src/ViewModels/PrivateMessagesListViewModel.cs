/*
 * Fills two collections from one database read, split by message status, and refills them in place
 * so bound adapters keep their references. The commands drive the screen: refresh syncs with the
 * server and then reloads, mark-all and the per-message toggle both go through
 * ChangeReadStateAsync, and delete hands the message to a PrivateMessageModel. InitEventListeners
 * subscribes to sent-message and read-state events so changes made on other screens reach these
 * lists. The subscriptions and the delete models are passed to RegisterDisposable.
 * HasReceivedMessages and HasSentMessages are recomputed after every load or removal.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using MySites.Android.Utils;
using MySites.Android.Views;
using MySites.Core;
using MySites.Core.Api;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels
{
    /// <summary>
    /// The received and sent private messages of one site, as stored, newest first. Refreshing
    /// syncs them with the server first; read state and deletion change on the server, then in the
    /// database.
    /// </summary>
    public class PrivateMessagesListViewModel : BaseModel
    {
        private readonly SiteEntity _site;
        private readonly string _markAsReadTitle;
        private readonly string _markAsUnreadTitle;
        private bool _hasReceivedMessages;
        private bool _hasSentMessages;

        /// <summary>
        /// The two menu titles are read once here, so GetReadStateMenuTitle only has to choose
        /// between them.
        /// </summary>
        public PrivateMessagesListViewModel(BaseActivity context, SiteEntity site) : base(context, site.FaviconUrl)
        {
            _site = site;
            _markAsReadTitle = context.Resources.GetString(Resource.String.PrivateMessageDetails_MarkAsRead);
            _markAsUnreadTitle = context.Resources.GetString(Resource.String.PrivateMessageDetails_MarkAsUnread);

            // The adapters hold these collections, so reloads refill them rather than replace them.
            ReceivedMessages = new ObservableCollection<PrivateMessage>();
            SentMessages = new ObservableCollection<PrivateMessage>();

            // IsLoading is set before the sync and cleared in finally, and CanExecuteChanged is
            // raised each time, so the command disables itself while it runs and a tap or
            // sent-message event cannot start a second refresh. A cancellation ends it quietly.
            RefreshMessagesListCommand = new DelegateCommand(async _ =>
            {
                IsLoading = true;
                RefreshMessagesListCommand.RaiseCanExecuteChanged();
                try
                {
                    // The sync has to finish before the reload, because LoadMessagesAsync reads
                    // only the database.
                    await NewEntriesDownloader.DownloadNewPrivateMessages(_site, CancellationTokenSource.Token);
                    await LoadMessagesAsync();
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    IsLoading = false;
                    RefreshMessagesListCommand.RaiseCanExecuteChanged();
                }
            }, _ => !IsLoading);

            // Rows are redrawn by the read-status listener, as each message's change is sent.
            MarkAllAsReadCommand = new DelegateCommand(async _ =>
            {
                IsLoading = true;
                try
                {
                    // The ToList snapshot keeps the loop valid while read-state events replace
                    // entries in ReceivedMessages. Changes are sent one message at a time, and a
                    // message the server refuses stays unread.
                    foreach (var message in ReceivedMessages.Where(x => !x.IsRead).ToList())
                    {
                        await ChangeReadStateAsync(_site, message, true, CancellationTokenSource.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    IsLoading = false;
                }
            }, _ => !IsLoading && ReceivedMessages.Any(x => !x.IsRead));

            ComposeNewMessageCommand = new DelegateCommand(_ => _context.NavigateTo(typeof(ComposePrivateMessageView), _site));

            // Flips the read state of the message. The predicate rejects anything that is not a
            // PrivateMessage, and a change the server refuses leaves the message as it was.
            ReadStateChangeCommand = new DelegateCommand(async message =>
            {
                var privateMessage = (PrivateMessage)message;
                try
                {
                    await ChangeReadStateAsync(_site, privateMessage, !privateMessage.IsRead, CancellationTokenSource.Token);
                }
                catch (OperationCanceledException)
                {
                }
            }, message => message is PrivateMessage);

            // The message's own model asks, deletes and reports errors; its callback drops the row.
            DeleteMessageCommand = new DelegateCommand(message =>
            {
                // Each deletion gets a new model, passed to RegisterDisposable; its callback,
                // RemoveMessage, drops the message from whichever list holds it.
                var messageModel = new PrivateMessageModel(_context, _site, (PrivateMessage)message, true, messageDeletedCallback: RemoveMessage);
                RegisterDisposable(messageModel);
                messageModel.DeleteMessageCommand.Execute(null);
            }, message => message is PrivateMessage);
        }

        public ObservableCollection<PrivateMessage> ReceivedMessages { get; }

        public ObservableCollection<PrivateMessage> SentMessages { get; }

        public bool HasReceivedMessages
        {
            get { return _hasReceivedMessages; }
            private set { SetProperty(ref _hasReceivedMessages, value); }
        }

        public bool HasSentMessages
        {
            get { return _hasSentMessages; }
            private set { SetProperty(ref _hasSentMessages, value); }
        }

        public DelegateCommand RefreshMessagesListCommand { get; }

        public DelegateCommand MarkAllAsReadCommand { get; }

        public DelegateCommand ComposeNewMessageCommand { get; }

        public DelegateCommand ReadStateChangeCommand { get; }

        public DelegateCommand DeleteMessageCommand { get; }

        public string GetReadStateMenuTitle(PrivateMessage message)
        {
            // Offers the opposite action: a read message gets the mark-as-unread title, an unread
            // one the mark-as-read title.
            return message.IsRead ? _markAsUnreadTitle : _markAsReadTitle;
        }

        public async Task InitList()
        {
            // Loads only what the database holds, without a server sync. IsLoading is cleared even
            // if the load throws.
            IsLoading = true;
            try
            {
                await LoadMessagesAsync();
            }
            finally
            {
                IsLoading = false;
            }
        }

        public void InitEventListeners()
        {
            // A sent message reaches the database only through a sync, which also gives its
            // server id.
            RegisterDisposable(EventsManager.Instance.PrivateMessageSent
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(_ =>
                {
                    // While a refresh is already running, CanExecute is false, so this event
                    // starts no second one.
                    if (RefreshMessagesListCommand.CanExecute(null))
                    {
                        RefreshMessagesListCommand.Execute(null);
                    }
                }));

            // The event may carry another copy of the message (from the message screen or the
            // combined feed); setting the row again redraws it.
            RegisterDisposable(EventsManager.Instance.PrivateMessageReadStatusChanged
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(changed =>
                {
                    // Matched by Id and not by reference, because the event may carry another
                    // instance of the message.
                    var message = ReceivedMessages.FirstOrDefault(x => x.Id == changed.Id);
                    if (message == null)
                    {
                        return;
                    }
                    message.IsRead = changed.IsRead;
                    message.MessageStatus = changed.MessageStatus;
                    // Assigning the same instance still raises a Replace CollectionChanged, and
                    // that makes the adapter redraw the list.
                    ReceivedMessages[ReceivedMessages.IndexOf(message)] = message;
                    // When the last unread message becomes read, Mark all as read is disabled.
                    MarkAllAsReadCommand.RaiseCanExecuteChanged();
                }));
        }

        /// <summary>
        /// Marks a received message read or unread on the server and, once it answers 200, in the
        /// database, then sends the change. Returns whether the server accepted it.
        /// </summary>
        internal static async Task<bool> ChangeReadStateAsync(SiteEntity site, PrivateMessage message, bool isRead, CancellationToken cancellationToken)
        {
            var request = new PrivateMessagesRequest(site, cancellationToken);
            var response = isRead ? await request.MarkMessageAsReadAsync(message) : await request.MarkMessageAsUnreadAsync(message);
            // Any status other than 200 returns false, and the message, the database and the
            // listeners stay untouched.
            if (response.HttpStatusCode != 200)
            {
                return false;
            }

            message.IsRead = isRead;
            // For example, isRead true gives status Received and false gives ReceivedNotRead.
            message.MessageStatus = isRead ? MessageStatus.Received : MessageStatus.ReceivedNotRead;
            using (var db = new Database())
            {
                await db.SavePrivateMessageAsync(message);
            }
            // Sent only after the save, so listeners, including this class's own subscription, see
            // the state as stored.
            EventsManager.Instance.SendPrivateMessageReadStatusChanged(message);
            return true;
        }

        private async Task LoadMessagesAsync()
        {
            PrivateMessage[] messages;
            using (var db = new Database())
            {
                // Turned into an array before the database is disposed.
                messages = (await db.GetPrivateMessagesAsync(_site)).ToArray();
            }

            // Cleared and refilled rather than replaced, because adapters hold these instances.
            // Each Clear and Add raises CollectionChanged.
            ReceivedMessages.Clear();
            SentMessages.Clear();
            foreach (var message in messages)
            {
                // Sent and SentNotReadByRecepient go to SentMessages; every other status, for
                // example ReceivedNotRead, goes to ReceivedMessages.
                var isSent = message.MessageStatus == MessageStatus.Sent || message.MessageStatus == MessageStatus.SentNotReadByRecepient;
                (isSent ? SentMessages : ReceivedMessages).Add(message);
            }
            UpdateHasMessages();
        }

        private void RemoveMessage(PrivateMessage message)
        {
            // A message that is not found among the received messages is removed from the sent
            // ones.
            if (!ReceivedMessages.Remove(message))
            {
                SentMessages.Remove(message);
            }
            UpdateHasMessages();
        }

        private void UpdateHasMessages()
        {
            HasReceivedMessages = ReceivedMessages.Count > 0;
            HasSentMessages = SentMessages.Count > 0;
            // The Mark all as read predicate reads ReceivedMessages, so it is asked again after
            // every load or removal.
            MarkAllAsReadCommand.RaiseCanExecuteChanged();
        }
    }
}
