/*
 * Shows one received private message (user name, subject, date and HTML body) and lets the user
 * type and send a reply. OnCreate is async, so it awaits the site lookup before building the model
 * and the UI, and _model stays null until then. Opening an unread message runs the model's
 * read-status command. The reply box feeds the model's ReplyText, and back asks whether to discard
 * a typed reply.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.Utils.Html;
using MySites.Android.ViewModels;
using MySites.Core;
using MySites.Core.Entities;

namespace MySites.Android.Views
{
	[ Activity( Theme = "@style/PageWithBackButtonTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize ) ]
	public class ReceivedMessageView : BaseActivity
	{
		private PrivateMessageModel _model;
		/// <summary>
		/// Stays true until the user confirms discarding a reply, so back presses keep asking while
		/// a reply is present.
		/// </summary>
		private bool _askOnExit = true;

		private EditText _replyEdit;

		protected override async void OnCreate( Bundle bundle )
		{
			base.OnCreate( bundle );

			var message = GetNavigationArgs<PrivateMessage>();
            SiteEntity siteEntity;

            using ( var db = new Database() )
            {
                siteEntity = await db.GetSiteByIdAsync( message.SiteId );
	        }

	        // After a reply is sent, clearing the box fires TextChanged, which empties ReplyText.
	        // The callback then re-arms the question and leaves through OnBackPressed.
	        _model = new PrivateMessageModel( this, siteEntity, message, true, msg =>
	           {
		           _replyEdit.Text = "";

		           _askOnExit = true;

		           OnBackPressed();
	           } );

			RegisterDisposable( _model );

			// Runs only for an unread message whose command allows it, so an already-read message
			// triggers nothing.
			if( !_model.Message.IsRead && _model.ChangeMessageReadStatusCommand.CanExecute( null ) )
			{
				_model.ChangeMessageReadStatusCommand.Execute( null );
			}

			var appLanguage = new AppSettingsManager( this ).ApplicationLanguage;

			SetTitle( Resource.String.ReceivedMessageTitle );
			SetActionBarIcon( siteEntity.FaviconUrl );

			SetContentView( Resource.Layout.ReceivedMessagePage );

			var width = GetPhysicalWidth( 30, 720 );

			var userNameTv = FindViewById<TextView>( Resource.Id.UserName );
			var subjectTv = FindViewById<TextView>( Resource.Id.Subject );
			var receiveDateTv = FindViewById<TextView>( Resource.Id.MsgDate );
			var msgBody = FindViewById<TextView>( Resource.Id.MessageBody );
			var sendButton = FindViewById<ImageButton>( Resource.Id.SendButton );

			// The button's enabled state follows the command's CanExecute through the given
			// callback.
			sendButton.SetCommand( _model.SendReplyCommand, null, enabled => sendButton.Enabled = enabled );

			_replyEdit = FindViewById<EditText>( Resource.Id.ReplyEdit );
			_replyEdit.TextChanged += ReplyEditOnTextChanged;

			userNameTv.Text = message.MessageUserName;
			subjectTv.Text = message.Subject;
			receiveDateTv.Text = message.MessageDate.ToLongString( appLanguage );

			var parsedText = HtmlToSpansConverter.FromHtml( _model.Message.MessageContent, width, true, siteEntity.HostName );

			msgBody.TextFormatted = parsedText;

			// The body is shown first without images. The callback swaps in the text once images
			// are downloaded, and the model's token source can cancel the download.
			HtmlToSpansConverter.DownloadImages( parsedText, x =>
			{
				msgBody.TextFormatted = x;
			}, _model.CancellationTokenSource, false, false );

			using ( var analytics = new Analytics( this ) )
			{
				analytics.SendView( "Принятое личное сообщение" );
			}
		}

		#region Overrides of BaseActivity

		private void ReplyEditOnTextChanged( object sender, global::Android.Text.TextChangedEventArgs textChangedEventArgs )
		{
			// Keeps the model's ReplyText equal to the box on every edit, so HasReply and the send
			// command see the current text.
			_model.ReplyText = textChangedEventArgs.Text.ToString();
		}

		/// <summary>
		/// Asks before leaving only while a reply is typed. When _askOnExit is false, or the model
		/// is not built yet, the question is skipped.
		/// </summary>
		public override void OnBackPressed()
		{
			if( !_askOnExit )
			{
				base.OnBackPressed();
				return;
			}

			if( _model != null && _model.HasReply )
			{
				var questionDialog = new QuestionDialog( this, Resources.GetString( Resource.String.DiscardReplyQuestion ) );

				// Continues on the UI context. Any answer other than Yes keeps the activity open;
				// after Yes the flag stays false, so later back presses leave without asking.
				questionDialog.ShowAsync().ContinueWith( x =>
				{
					if( x.Result == DialogResult.Yes )
					{
						_askOnExit = false;

						base.OnBackPressed();
					}
				}, TaskScheduler.FromCurrentSynchronizationContext() );
			}
			else
			{
				base.OnBackPressed();
			}
		}

		#endregion
	}
}
