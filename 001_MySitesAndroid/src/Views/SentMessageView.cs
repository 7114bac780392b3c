/*
 * Shows one sent private message read-only: the message's user name, subject, date and HTML body,
 * with images filled in afterwards. OnCreate is async and awaits the site lookup by the message's
 * SiteId before building the model or any views, since the icon and host name come from that site.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Widget;
using MySites.Android.Utils.Html;
using MySites.Android.ViewModels;
using MySites.Core;
using MySites.Core.Entities;
using MySites.Android.Services;

namespace MySites.Android.Views
{
    [ Activity( Theme = "@style/PageWithBackButtonTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize ) ]
    public class SentMessageView : BaseActivity
    {
        private PrivateMessageModel _model;

        protected override async void OnCreate( Bundle bundle )
        {
            base.OnCreate( bundle );

            var message = GetNavigationArgs<PrivateMessage>();
            SiteEntity siteEntity;

            using ( var db = new Database() )
            {
                siteEntity = await db.GetSiteByIdAsync( message.SiteId );
            }

            // No reply callback is given here, unlike in the received-message view. The model is
            // still registered for disposal with the activity.
            _model = new PrivateMessageModel( this, siteEntity, message, false );

            RegisterDisposable( _model );

            var appLanguage = new AppSettingsManager( this ).ApplicationLanguage;

            SetTitle( Resource.String.SentMessageTitle );
            SetActionBarIcon( siteEntity.FaviconUrl );

            SetContentView( Resource.Layout.SentMessagePage );

            var width = GetPhysicalWidth( 30, 720 );

            var userNameTv = FindViewById<TextView>( Resource.Id.UserName );
            var subjectTv = FindViewById<TextView>( Resource.Id.Subject );
            var receiveDateTv = FindViewById<TextView>( Resource.Id.MsgDate );
            var msgBody = FindViewById<TextView>( Resource.Id.MessageBody );

            userNameTv.Text = message.MessageUserName;
            subjectTv.Text = message.Subject;
            // The date is formatted for the app's own language setting rather than the device
            // locale.
            receiveDateTv.Text = message.MessageDate.ToLongString( appLanguage );

            var parsedText = HtmlToSpansConverter.FromHtml( _model.Message.MessageContent, width, true, siteEntity.HostName );

            msgBody.TextFormatted = parsedText;

            // The text is shown first, then replaced by the callback once images arrive; the
            // model's token source can cancel the download.
            HtmlToSpansConverter.DownloadImages( parsedText, x =>
            {
                msgBody.TextFormatted = x;
            }, _model.CancellationTokenSource, false, false );

            using ( var analytics = new Analytics( this ) )
            {
                analytics.SendView( "Отправленное личное сообщение" );
            }
        }
    }
}
