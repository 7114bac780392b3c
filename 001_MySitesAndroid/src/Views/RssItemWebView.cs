/*
 * Displays one RSS feed item's page in a WebView, with menu commands to open it in the browser,
 * share its link, and add it to or remove it from favorites. OnCreate reads the RssFeedItem from
 * navigation and configures the WebView. It then builds the commands in InitCommands and binds
 * them to menu items before setting the options menu and loading the URL. The two favorites
 * commands use opposite IsInFavorites conditions, so with an item loaded only one is executable at
 * a time. Each favorites change is written to the database, broadcast through EventsManager, and
 * followed by a CanExecute refresh of both commands.
 */
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Core;
using MySites.Core.Entities;
using MySites.Core.Interfaces;

namespace MySites.Android.Views
{
    [Activity(Theme = "@style/PageWithBackButtonTheme", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class RssItemWebView : BaseActivity
    {
        /// <summary>
        /// Set once in OnCreate from the navigation arguments; every command reads it.
        /// </summary>
        private RssFeedItem _rssFeedItem;

        private ICommand _openInBrowserCommand;
        private ICommand _shareCommand;
        private DelegateCommand _addToFavoritesCommand;
        private DelegateCommand _removeFromFavoritesCommand;

        private string _entryAddedToFavoritesMsg;
        private string _entryRemovedFromFavoritesMsg;

        protected override void OnCreate( Bundle bundle )
        {
            base.OnCreate( bundle );

            _rssFeedItem = GetNavigationArgs<RssFeedItem>();

            SetTitle( _rssFeedItem.Title );
            SetActionBarIcon( _rssFeedItem.FaviconUrl );

            var webview = new WebView( this );
            // Setting a WebViewClient makes link taps load inside this WebView instead of being
            // handed to another app.
            webview.SetWebViewClient( new WebViewClient() );
            webview.Settings.BuiltInZoomControls = true;
            webview.Settings.LoadWithOverviewMode = true;
            // A wide viewport together with overview mode loads the page zoomed out to fit the
            // screen width.
            webview.Settings.UseWideViewPort = true;
            webview.Settings.JavaScriptEnabled = true;
            webview.Settings.JavaScriptCanOpenWindowsAutomatically = false;
            webview.Settings.SetSupportMultipleWindows( false );

            // Read here, before the commands that show these texts are built.
            _entryAddedToFavoritesMsg = Resources.GetString( Resource.String.EntryAddedToFavoritesMsg );
            _entryRemovedFromFavoritesMsg = Resources.GetString( Resource.String.EntryRemovedFromFavoritesMsg );

            // The commands must exist before the RegisterCommandForMenuItem calls below, which
            // read these fields.
            InitCommands();

            RegisterCommandForMenuItem( Resource.Id.openInBrowser, _openInBrowserCommand );
            RegisterCommandForMenuItem( Resource.Id.shareEntry, _shareCommand );
            RegisterCommandForMenuItem( Resource.Id.addToFavorites, _addToFavoritesCommand );
            RegisterCommandForMenuItem( Resource.Id.removeFromFavorites, _removeFromFavoritesCommand );

            SetOptionsMenu( Resource.Menu.RssWebViewMenu, true );

            SetContentView( webview );

            webview.LoadUrl( _rssFeedItem.ItemContentUrlAsString );
        }

        private void InitCommands()
        {
            _openInBrowserCommand = new DelegateCommand(
                _ =>
                {
                    // Opens the item's URL with ACTION_VIEW, so any app that handles the link may
                    // show it.
                    var uri = global::Android.Net.Uri.Parse( _rssFeedItem.ItemContentUrlAsString );
                    var intent = new Intent( Intent.ActionView, uri );

                    StartActivity( intent );

                    using ( var analytics = new Analytics( this ) )
                    {
                        analytics.SendEvent( "Запись из RSS ленты", "Открытие записи в браузере" );
                    }
                } );

            _shareCommand = new DelegateCommand(
                _ =>
                {
                    var title = _rssFeedItem.Title;
                    var url = _rssFeedItem.ItemContentUrlAsString;

                    // Plain-text share: the title goes in as title and subject, the URL as the
                    // body text. The chooser lets the user pick the target app each time.
                    var sendIntent = new Intent( Intent.ActionSend );
                    sendIntent.PutExtra( Intent.ExtraTitle, title );
                    sendIntent.PutExtra( Intent.ExtraSubject, title );
                    sendIntent.PutExtra( Intent.ExtraText, url );
                    sendIntent.SetType( "text/plain" );

                    StartActivity( Intent.CreateChooser( sendIntent, Resources.GetString( Resource.String.ShareEntryTitle ) ) );

                    using ( var analytics = new Analytics( this ) )
                    {
                        analytics.SendEvent( "Запись из RSS ленты", "Шаринг записи" );
                    }
                } );

            _addToFavoritesCommand = new DelegateCommand(
                async _ =>
                {
                    // The guard repeats the CanExecute rule, since Execute can be called without
                    // checking it first.
                    if( _rssFeedItem.IsInFavorites )
                    {
                        return;
                    }

                    // The flag flips before the await, so a second tap during the database write
                    // sees the item as already added and returns.
                    _rssFeedItem.IsInFavorites = true;

                    var favoritedItem = _rssFeedItem.ToFavoritedItem();

                    using( var db = new Database() )
                    {
                        await db.AddNewFavoritedItemAsync( favoritedItem );
                    }

                    // Broadcasts the change through EventsManager with both the feed item and the
                    // stored record.
                    EventsManager.Instance.SendFavoritedStatusChanged( _rssFeedItem, favoritedItem );

                    this.ShowToast( _entryAddedToFavoritesMsg );

                    // Both commands re-query CanExecute, so listeners see add turn off and remove
                    // turn on.
                    _addToFavoritesCommand.RaiseCanExecuteChanged();
                    _removeFromFavoritesCommand.RaiseCanExecuteChanged();

                    using ( var analytics = new Analytics( this ) )
                    {
                        analytics.SendEvent( "Запись из RSS ленты", "Запись добавлена в избранное" );
                    }
                },
                item => _rssFeedItem != null && !_rssFeedItem.IsInFavorites );

            _removeFromFavoritesCommand = new DelegateCommand(
                async _ =>
                {
                    if( !_rssFeedItem.IsInFavorites )
                    {
                        return;
                    }

                    // Cleared before the await for the same reason as in the add command, so a
                    // repeated tap returns at the guard.
                    _rssFeedItem.IsInFavorites = false;

                    var favoritedItem = _rssFeedItem.ToFavoritedItem();
                    // Copies the item's Id onto the record so the database can find the entry to
                    // remove.
                    favoritedItem.Id = _rssFeedItem.Id;

                    RssFeedItem itemFromDb;

                    using( var db = new Database() )
                    {
                        itemFromDb = await db.RemoveFavoritedItemAsync( favoritedItem );
                    }

                    // If the database returns no item, the broadcast falls back to the in-memory
                    // item.
                    EventsManager.Instance.SendFavoritedStatusChanged( itemFromDb ?? _rssFeedItem, favoritedItem );

                    this.ShowToast(_entryRemovedFromFavoritesMsg);

                    _addToFavoritesCommand.RaiseCanExecuteChanged();
                    _removeFromFavoritesCommand.RaiseCanExecuteChanged();

                    using ( var analytics = new Analytics( this ) )
                    {
                        analytics.SendEvent( "Запись из RSS ленты", "Запись удалена из избранного" );
                    }
                },
                item => _rssFeedItem != null && _rssFeedItem.IsInFavorites );
        }
    }
}
