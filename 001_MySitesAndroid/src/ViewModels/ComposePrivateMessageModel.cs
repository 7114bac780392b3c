/*
 * Backs a compose screen for a private message to one site. The send command can run only while
 * recipient, subject and text are all non-blank, and every setter re-evaluates that check. Sending
 * shows a modal progress dialog and posts the message. On HTTP 200 it clears the text, calls the
 * optional callback with a sent-message broadcast, and logs analytics. Any other status shows an
 * error toast and logs it.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using MySites.Core.Api;
using MySites.Android.Utils;
using MySites.Core;
using MySites.Core.Entities;
using MySites.Android.Services;

namespace MySites.Android.ViewModels {
	public class ComposePrivateMessageModel : BaseModel {

		SiteEntity _site;
		readonly Action _messageSentCallback;

		readonly DelegateCommand _sendMessageCommand;

		string _messageRecepient;
		string _messageSubject;
		string _messageText;

		// Localised strings
		string _errorSendingMsg;
		string _errorSendingMsgTryAgain;
		string _sendingMsg;
		string _cancelMsg;

		public ComposePrivateMessageModel(BaseActivity context, SiteEntity site, Action messageSentCallback = null) : base(context, site.FaviconUrl) {

			_site = site;
			_messageSentCallback = messageSentCallback;

			// The strings are read once here. The two error strings are format patterns: one takes
			// the server's message and the other takes the HTTP status code.
			var resources = context.Resources;
			_cancelMsg = resources.GetString(Resource.String.cancel);
			_errorSendingMsg = resources.GetString(Resource.String.msgError);
			_errorSendingMsgTryAgain = resources.GetString(Resource.String.msgErrorTryAgain);
			_sendingMsg = resources.GetString(Resource.String.msgSending);

			// IsNullOrWhiteSpace makes a subject of only spaces keep the command disabled, just
			// like an empty or null one.
			_sendMessageCommand = new DelegateCommand(
				async _ => await SendMessage(),
				_ => !string.IsNullOrWhiteSpace(MessageRecepient) && !string.IsNullOrWhiteSpace(MessageSubject) && !string.IsNullOrWhiteSpace(MessageText)
			);
		}

		async Task SendMessage()
		{
			var progressDialog = new ProgressDialog(_context);
			// Back presses can't dismiss the dialog. The Cancel button calls CancelAllTasks, and
			// an OperationCanceledException from the request is caught and ignored below.
			progressDialog.SetCancelable(false);
			progressDialog.SetMessage(_sendingMsg);
			progressDialog.SetButton((int)DialogButtonType.Negative, _cancelMsg, (sender, args) => { CancelAllTasks(); });
			progressDialog.Show();

			try
			{

				// Create message entity
				var newMessage = new PrivateMessage() {
					MessageUserName = MessageRecepient,
					Subject = MessageSubject,
					MessageContent = MessageText,
					IsRead = true,
					MessageStatus = MessageStatus.Sent,
					MessageTimestamp = DateTime.UtcNow.GetTimestamp()
				};

				// Send request
				var request = new PrivateMessagesRequest(_site, CancellationTokenSource.Token);
				// The message entity is built before the request, so the same instance is
				// broadcast after success.
				var response = await request.SendMessageAsync(newMessage);

				progressDialog.Dismiss();

				// Only status 200 counts as success. For example, 201 or 500 takes the error
				// branch.
				if (response.HttpStatusCode == 200) {

					// Clearing the text through the property disables the command again until new
					// text is typed. Recipient and subject are kept.
					MessageText = string.Empty;

					// The sent-message event is raised only inside this block, that is, when a
					// callback was supplied.
					if (_messageSentCallback != null) {
						_messageSentCallback();
						EventsManager.Instance.SendPrivateMessageSent(newMessage);
					}

					using (var analytics = new Analytics(Context)) {
						analytics.SendEvent("Личное сообщение", "Отправка личного сообщения", null, 0);
					}
					
				} else {
					// The server's message is used when an error body exists. Otherwise the
					// try-again pattern is filled with the status code, for example 503.
					string message = response.ErrorResponse != null ? string.Format(_errorSendingMsg, response.ErrorResponse.Message) : string.Format(_errorSendingMsgTryAgain, response.HttpStatusCode);
					_context.ShowToast(message, ToastLength.Long);

					using (var analytics = new Analytics(Context)) {
						analytics.SendEvent("Личное сообщение", message, _site.HostName, 0);
					}
				}

			} catch (OperationCanceledException) {

			} finally {
				// This runs on success, error, cancellation and any propagating exception, so the
				// dialog never stays open.
				progressDialog.Dismiss();
			}

		}


		/// <summary>
		/// Each setter refreshes the command's can-execute state because the send check reads all
		/// three fields; the text, which the model clears after sending, also raises its change.
		/// </summary>
		public string MessageText {
			get { return _messageText; }
			set {
				_messageText = value;
				OnPropertyChanged();
				_sendMessageCommand.RaiseCanExecuteChanged();
			}
		}

		public string MessageSubject {
			get { return _messageSubject; }
			set {
				_messageSubject = value;
				_sendMessageCommand.RaiseCanExecuteChanged();
			}
		}

		public string MessageRecepient {
			get { return _messageRecepient; }
			set {
				_messageRecepient = value;
				_sendMessageCommand.RaiseCanExecuteChanged();
			}
		}

		public DelegateCommand SendMessageCommand {
			get { return _sendMessageCommand; }
		}
	}
}
