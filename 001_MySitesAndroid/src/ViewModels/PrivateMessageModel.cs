/*
 * Backs the screen for one private message: toggling its read status, replying to it and deleting
 * it through the site's private-messages API. Read status uses two commands, and the one for the
 * opposite state is exposed through ChangeMessageReadStatusCommand with a matching title. A
 * successful call updates the message, saves it to the local database, swaps the command and
 * title, and raises a read-status event. Reply and delete report non-200 responses as a long toast
 * plus an analytics event, and every command swallows cancellation. The constructor strips a
 * leading tag from the message content, changing the passed message itself.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Core;
using MySites.Core.Api;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels
{
    public class PrivateMessageModel : BaseModel
    {
        /// <summary>
        /// The read-status commands can execute only when this is true, so for a sent message
        /// neither of them is enabled.
        /// </summary>
        private readonly bool _isReceivedMessage;
        private readonly Action<PrivateMessage> _messageSentCallback;
        private readonly Action<PrivateMessage> _messageDeletedCallback;
        private readonly SiteEntity _site;
        private readonly PrivateMessage _message;
        private string _yesMsg;
        private readonly string _cancelMsg;
        private readonly string _markAsUnreadTitle;
        private readonly string _markAsReadTitle;
        private readonly string _deleteMsgQuestion;
        private readonly string _errorDeletingMsg;
        private readonly string _errorDeletingMsgTryAgain;
        private readonly string _sendingMsg;
        private readonly DelegateCommand _markAsReadCommand;
        private string _changeMessageReadStatusTitle;
        private DelegateCommand _changeMessageReadStatusCommand;
        private readonly DelegateCommand _markAsUnreadCommand;
        private readonly DelegateCommand _sendReplyCommand;
        private DelegateCommand _deleteMessageCommand;
        private string _replyText;
        private readonly string _errorSendingMsg;
        private readonly string _errorSendingMsgTryAgain;

        public PrivateMessageModel(BaseActivity context, SiteEntity site, PrivateMessage message, bool isReceivedMessage,
            Action<PrivateMessage> messageSentCallback = null,
            Action<PrivateMessage> messageDeletedCallback = null)
            : base(context, site.FaviconUrl)
        {
            _isReceivedMessage = isReceivedMessage;
            _messageSentCallback = messageSentCallback;
            _messageDeletedCallback = messageDeletedCallback;
            _site = site;
            
            // Anchored at the start, this removes a leading block opened by "[{|" and closed by
            // "|}]", so "[{|x|}]Hello" becomes "Hello". The greedy .+ runs to the last "|}]" on
            // the first line, since . does not match a newline. Content without the opening marker
            // is left unchanged.
            var privateMessageTextFilter = new Regex(@"^\[\{\|.+\|\}\]");
            // Regex.Replace throws ArgumentNullException for null input, so the message must carry
            // content.
            message.MessageContent = privateMessageTextFilter.Replace(message.MessageContent, "");
            _message = message;
            
            var resources = context.Resources;
            _yesMsg = resources.GetString(Resource.String.Yes);
            _cancelMsg = resources.GetString(Resource.String.Cancel);
            _markAsReadTitle = resources.GetString(Resource.String.PrivateMessageDetails_MarkAsRead);
            _markAsUnreadTitle = resources.GetString(Resource.String.PrivateMessageDetails_MarkAsUnread); 
            _deleteMsgQuestion = resources.GetString(Resource.String.PrivateMessageDetails_DeleteMsgQuestion);
            _errorDeletingMsg = resources.GetString(Resource.String.PrivateMessageDetails_ErrorDeletingMsg);
            _errorDeletingMsgTryAgain = resources.GetString(Resource.String.PrivateMessageDetails_ErrorDeletingMsgTryAgain);
            _errorSendingMsg = resources.GetString(Resource.String.PrivateMessageDetails_ErrorSendingMessage);
            _errorSendingMsgTryAgain = resources.GetString(Resource.String.PrivateMessageDetails_ErrorSendingMessageTryAgain);
            _sendingMsg = resources.GetString(Resource.String.PrivateMessageDetails_SendingMessage);

            _markAsReadCommand = new DelegateCommand(async _ =>
            {
                // Does nothing for a message that is already read, even when the command is
                // executed without checking CanExecute first.
                if (Message.IsRead)
                {
                    return;
                }

                IsLoading = true;
                try
                {
                    // A non-200 response leaves the message, command and title unchanged, and
                    // nothing is shown to the user.
                    var apiResponse = await new PrivateMessagesRequest(_site, CancellationTokenSource.Token).MarkMessageAsReadAsync(Message);
                    if (apiResponse.HttpStatusCode == 200)
                    {
                        Message.IsRead = true;
                        Message.MessageStatus = MessageStatus.Received;
                        using (var db = new Database())
                        {
                            await db.SavePrivateMessageAsync(Message);
                        }
                        // Swaps in the opposite command and title. The lambda reads
                        // _markAsUnreadCommand when it runs, by which time the constructor has
                        // assigned it.
                        ChangeMessageReadStatusTitle = _markAsUnreadTitle;
                        ChangeMessageReadStatusCommand = _markAsUnreadCommand;
                        // Refreshes the newly exposed command, whose CanExecute now sees the
                        // updated IsRead.
                        ChangeMessageReadStatusCommand.RaiseCanExecuteChanged();
                        EventsManager.Instance.SendPrivateMessageReadStatusChanged(Message);

                        using (var analytics = new Analytics(Context))
                        {
                            analytics.SendEvent("Личное сообщение", "Пометка сообщения прочитанным");
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    // Cleared also when the request is cancelled.
                    IsLoading = false;
                }
            }, _ => Message != null && _isReceivedMessage && !Message.IsRead);

            // Mirror of the mark-as-read command. It sets the status to ReceivedNotRead and swaps
            // back to the mark-as-read command and title.
            _markAsUnreadCommand = new DelegateCommand(async _ =>
            {
                if (!Message.IsRead)
                {
                    return;
                }

                IsLoading = true;
                try
                {
                    var apiResponse = await new PrivateMessagesRequest(_site, CancellationTokenSource.Token).MarkMessageAsUnreadAsync(Message);
                    if (apiResponse.HttpStatusCode == 200)
                    {
                        Message.IsRead = false;
                        Message.MessageStatus = MessageStatus.ReceivedNotRead;
                        using (var db = new Database())
                        {
                            await db.SavePrivateMessageAsync(Message);
                        }
                        ChangeMessageReadStatusTitle = _markAsReadTitle;
                        ChangeMessageReadStatusCommand = _markAsReadCommand;
                        ChangeMessageReadStatusCommand.RaiseCanExecuteChanged();
                        EventsManager.Instance.SendPrivateMessageReadStatusChanged(Message);

                        using (var analytics = new Analytics(Context))
                        {
                            analytics.SendEvent("Личное сообщение", "Пометка сообщения непрочитанным");
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    IsLoading = false;
                }
            }, _ => Message != null && _isReceivedMessage && Message.IsRead);

            // Enabled only when the reply text contains non-whitespace characters; the ReplyText
            // setter refreshes this check on every change.
            _sendReplyCommand = new DelegateCommand(async _ =>
            {
                await SendReply();
            }, _ => Message != null && HasReply);

            // This command has no CanExecute condition. Only a Yes from the confirmation dialog
            // continues; any other result does nothing.
            _deleteMessageCommand = new DelegateCommand(async _ =>
            {
                var questionDialog = new QuestionDialog(_context, _deleteMsgQuestion);
                var dialogResult = await questionDialog.ShowAsync();
                if (dialogResult == DialogResult.Yes)
                {
                    try
                    {
                        IsLoading = true;
                        // The local copy is deleted only after the server returns 200, so a failed
                        // request keeps the message in the database.
                        var pmRequestResult = await new PrivateMessagesRequest(_site, CancellationTokenSource.Token).DeleteMessageAsync(Message);
                        if (pmRequestResult.HttpStatusCode == 200)
                        {
                            using (var db = new Database())
                            {
                                await db.DeletePrivateMessageAsync(Message);
                            }
                            string analyticsAction;
                            // Both sent statuses count as a sent message for analytics, and every
                            // other status is logged as deleting a received message.
                            if (Message.MessageStatus == MessageStatus.Sent || Message.MessageStatus == MessageStatus.SentNotReadByRecepient)
                            {
                                analyticsAction = "Удаление отправленного личного сообщения";
                            }
                            else
                            {
                                analyticsAction = "Удаление принятого личного сообщения";
                            }
                            using (var analytics = new Analytics(Context))
                            {
                                analytics.SendEvent("Личное сообщение", analyticsAction);
                            }
                            // The callback runs last, after the database delete and the analytics
                            // event.
                            if (_messageDeletedCallback != null)
                            {
                                _messageDeletedCallback(Message);
                            }
                        }
                        else
                        {
                            // Uses the server's error message when one is returned; otherwise the
                            // HTTP status code goes into the try-again text.
                            var msg = pmRequestResult.ErrorResponse != null
                                ? string.Format(_errorDeletingMsg, pmRequestResult.ErrorResponse.Message)
                                : string.Format(_errorDeletingMsgTryAgain, pmRequestResult.HttpStatusCode);
                            using (var analytics = new Analytics(Context))
                            {
                                analytics.SendEvent("Личное сообщение", msg, _site.HostName);
                            }
                            _context.ShowToast(msg, ToastLength.Long);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
            });
            // These lines must come after both read-status commands are created, or the exposed
            // command would be null. A read message starts with mark-as-unread, and an unread one
            // with mark-as-read.
            _changeMessageReadStatusTitle = message.IsRead ? _markAsUnreadTitle : _markAsReadTitle;
            _changeMessageReadStatusCommand = message.IsRead ? _markAsUnreadCommand : _markAsReadCommand;
        }

        /// <summary>
        /// Shows a non-cancelable progress dialog while the reply is sent. Its Cancel button
        /// cancels the token passed to the request, and the finally dismisses the dialog whatever
        /// the outcome.
        /// </summary>
        private async Task SendReply()
        {
            var progressDialog = new ProgressDialog(_context);
            progressDialog.SetCancelable(false);
            progressDialog.SetMessage(_sendingMsg);
            progressDialog.SetButton((int)DialogButtonType.Negative, _cancelMsg, (sender, args) =>
                    {
                        CancelAllTasks();
                    });
            progressDialog.Show();

            try
            {
                // The reply goes to the same user, links to the original through ParentId and is
                // stamped with the current UTC time; it starts as read with status Sent.
                var newMessage = new PrivateMessage
                {
                    MessageUserName = Message.MessageUserName,
                    MessageContent = ReplyText,
                    IsRead = true,
                    MessageStatus = MessageStatus.Sent,
                    ParentId = Message.MessageId,
                    MessageTimestamp = Core.ExtensionMethods.GetTimestamp(DateTime.UtcNow),
                };

                // The subject gets a reply counter: "Re[2]: Hi" becomes "Re[3]: Hi", "Re: Hi"
                // (the first reply) becomes "Re[2]: Hi", and "Hi" becomes "Re: Hi".
                var subjectMatch = new Regex(@"^Re\[(?<reply>\d+)\]:\s+(?<subj>.+)")
                    .Match(Message.Subject);
                // The pattern needs whitespace after the colon. "Re[2]:Hi" does not match it and
                // does not start with "Re:", so it becomes "Re: Re[2]:Hi".
                if (subjectMatch.Success)
                {
                    // A counter too large for an int makes Convert.ToInt32 throw
                    // OverflowException, which this method does not catch.
                    var replyNumber = Convert.ToInt32(subjectMatch.Groups["reply"].Value) + 1;
                    var subject = subjectMatch.Groups["subj"].Value;
                    newMessage.Subject = string.Format(CultureInfo.InvariantCulture, "Re[{0}]: {1}", replyNumber, subject);
                }
                else if (Message.Subject.StartsWith("Re:"))
                {
                    // Substring(3) keeps everything after "Re:", spacing included: "Re: Hi" gives
                    // "Re[2]: Hi" and "Re:Hi" gives "Re[2]:Hi".
                    newMessage.Subject = "Re[2]:" + Message.Subject.Substring(3);
                }
                else
                {
                    newMessage.Subject = "Re: " + Message.Subject;
                }

                var apiResponse =
                    await new PrivateMessagesRequest(_site, CancellationTokenSource.Token)
                        .SendMessageAsync(newMessage);

                // The dialog closes as soon as the response arrives, before the result is handled;
                // the finally dismisses it again on every path.
                progressDialog.Dismiss();

                if (apiResponse.HttpStatusCode == 200)
                {
                    using (var analytics = new Analytics(Context))
                    {
                        analytics.SendEvent("Личное сообщение", "Отправка ответа на личное сообщение");
                    }
                    // The property raises its change and refreshes the send command's CanExecute.
                    ReplyText = string.Empty;
                    // The sent event is raised only together with the callback, so without a
                    // callback no event is sent either.
                    if (_messageSentCallback != null)
                    {
                        _messageSentCallback(newMessage);
                        EventsManager.Instance.SendPrivateMessageSent(newMessage);
                    }
                }
                else
                {
                    // Same error-text rule as deletion: the server's message if there is one,
                    // otherwise the status code.
                    var msg = apiResponse.ErrorResponse != null
                        ? string.Format(_errorSendingMsg, apiResponse.ErrorResponse.Message)
                        : string.Format(_errorSendingMsgTryAgain, apiResponse.HttpStatusCode);
                    using (var analytics = new Analytics(Context))
                    {
                        analytics.SendEvent("Личное сообщение", msg, _site.HostName);
                    }
                    _context.ShowToast(msg, ToastLength.Long);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                progressDialog.Dismiss();
            }
        }

        /// <summary>
        /// The setter raises the property change for every assignment, even when the value is
        /// equal, and then re-evaluates the send command.
        /// </summary>
        public string ReplyText
        {
            get { return _replyText; }
            set
            {
                _replyText = value;
                OnPropertyChanged();
                _sendReplyCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Set through SetProperty so that a bound view picks up the swapped command.
        /// </summary>
        public DelegateCommand ChangeMessageReadStatusCommand
        {
            get { return _changeMessageReadStatusCommand; }
            set { SetProperty(ref _changeMessageReadStatusCommand, value); }
        }

        public string ChangeMessageReadStatusTitle
        {
            get { return _changeMessageReadStatusTitle; }
            set { SetProperty(ref _changeMessageReadStatusTitle, value); }
        }

        public PrivateMessage Message
        {
            get { return _message; }
        }

        /// <summary>
        /// Whitespace-only text counts as no reply, so "  " keeps the send command disabled.
        /// </summary>
        public bool HasReply
        {
            get { return !string.IsNullOrWhiteSpace(_replyText); }
        }

        public DelegateCommand SendReplyCommand { get { return _sendReplyCommand; } }

        public DelegateCommand DeleteMessageCommand { get { return _deleteMessageCommand; } }
    }
}
