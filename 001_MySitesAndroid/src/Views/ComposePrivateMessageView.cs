/*
 * Screen for writing a private message to a site user. The three edit fields copy their text into
 * the model on every change, and the send button runs the model's SendMessageCommand, with its
 * enabled state following the command. Recipient suggestions come from distinct user names in
 * stored private messages loaded from Database. Back asks for confirmation when any field has
 * text, unless _askOnExit has been cleared by the model's callback or a Yes answer.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.ViewModels;
using MySites.Core;
using MySites.Core.Entities;


namespace MySites.Android.Views
{
	[Activity(Theme = "@style/PageWithBackButtonTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class ComposePrivateMessageView : BaseActivity
	{
		private ComposePrivateMessageModel _model;
		/// <summary>
		/// While true, going back with any typed text asks before closing.
		/// </summary>
		private bool _askOnExit = true;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			var navigationArgument = GetNavigationArgs<SiteEntity>();

			SetActionBarIcon(navigationArgument.FaviconUrl);
			SetTitle(Resources.GetString(Resource.String.composeMessageView_Title));

			// The callback the model is given closes the screen without the confirmation prompt.
			_model = new ComposePrivateMessageModel(this, navigationArgument, () =>
			{
				_askOnExit = false;
				OnBackPressed();
			});
			RegisterDisposable(_model);

			SetContentView(Resource.Layout.NewPrivateMessageView);
			var recepientEdit = FindViewById<AutoCompleteTextView>(Resource.Id.newPrivateMessageView_recepientEdit);
			var subjectEdit = FindViewById<EditText>(Resource.Id.newPrivateMessageView_subjectEdit);
			var messageEdit = FindViewById<EditText>(Resource.Id.newPrivateMessageView_messageEdit);
			var sendButton = FindViewById<ImageButton>(Resource.Id.newPrivateMessageView_sendButton);

			// Suggestions appear after one typed character.
			recepientEdit.Threshold = 1;
			sendButton.SetCommand(_model.SendMessageCommand, null, x => sendButton.Enabled = x);
			recepientEdit.TextChanged += RecepientEditOnTextChanged;
			subjectEdit.TextChanged += SubjectEditOnTextChanged;
			messageEdit.TextChanged += MessageEditOnTextChanged;

			var database = new Database();
			// The continuation runs on the UI thread, where the adapter may be set; the database
			// is disposed once the query completes.
			database.GetPrivateMessagesAsync(navigationArgument)
				.ContinueWith(x =>
				{
					database.Dispose();

					// Names are compared ignoring case, so "Admin" and "admin" give one
					// suggestion, the first one seen.
					var recepients = x.Result.Select(u => u.MessageUserName).Distinct(StringComparer.InvariantCultureIgnoreCase).ToList();
					var peopleAdapter = new ArrayAdapter<string>(this, global::Android.Resource.Layout.SimpleDropDownItem1Line, recepients);
					recepientEdit.Adapter = peopleAdapter;
				}, TaskScheduler.FromCurrentSynchronizationContext());

			Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);

			using (var analytics = new Analytics(this))
			{
				analytics.SendView("Новое личное сообщение");
			}
		}

		private void MessageEditOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
		{
			_model.MessageText = textChangedEventArgs.Text.ToString();
		}

		private void SubjectEditOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
		{
			_model.MessageSubject = textChangedEventArgs.Text.ToString();
		}

		private void RecepientEditOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
		{
			_model.MessageRecepient = textChangedEventArgs.Text.ToString();
		}

		public override void OnBackPressed()
		{
			if (!_askOnExit)
			{
				base.OnBackPressed();
				return;
			}

			// Whitespace-only fields count as empty and close without asking.
			if (!string.IsNullOrWhiteSpace(_model.MessageText)
				|| !string.IsNullOrWhiteSpace(_model.MessageSubject)
				|| !string.IsNullOrWhiteSpace(_model.MessageRecepient))
			{
				var dialog = new QuestionDialog(this, Resources.GetString(Resource.String.composeMessageView_confirmCloseView));
				// The dialog is asynchronous, so this method returns at once; only a Yes answer
				// clears the flag and closes, and any other answer leaves the screen open.
				dialog.ShowAsync()
					.ContinueWith(x =>
					{
						if (x.Result == DialogResult.Yes)
						{
							_askOnExit = false;
							base.OnBackPressed();
						}
					}, TaskScheduler.FromCurrentSynchronizationContext());
			}
			else
			{
				base.OnBackPressed();
			}
		}
	}
}
