/*
 * Shows one RSS item in a full-screen activity and lets the user step to the previous or next item
 * with buttons or swipes. OnCreate finds the views and starts Init, which builds the
 * SingleRssItemModel and an IRssItemsProvider chosen by where the item came from: the news feed
 * file, the database, favorites or the site catalog. It then binds the navigation commands, loads
 * the provider's item list and renders the first item. Each later move replaces the ItemView with
 * a slide animation, marks the item as read and rebinds the per-item read and favorite buttons.
 * Image downloads are started only after a view is on screen.
 */
using System;
using System.Threading.Tasks;
using MySites.Android.ViewModels;
using MySites.Android.Utils;
using Android.Views;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using MySites.Core.Entities;
using MySites.Android.Utils.Html;
using MySites.Android.CustomControls;
using System.Reactive.Linq;
using Android.Support.V4.Widget;
using System.IO;
using MySites.Core;
using Newtonsoft.Json;
using MySites.Core.Rss;
using MySites.Android.Services;
using Android.Text.Style;
using Android.Text;
using MySites.Core.Enums;
using Android.Support.V7.View;
using System.Reactive.Disposables;
using Android.Graphics.Drawables;
using Android.Views.Animations;
using MySites.Android.ViewModels.SingleRssItemProviders;
using Android.OS;
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Android.Content;
using Android.Util;
namespace MySites.Android.Views
{
    /// <summary>
    /// The activity handles orientation and screen-size changes itself, so rotating the device does
    /// not recreate it or rerun the initialisation in OnCreate.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, Theme = "@style/PageWithBackButtonTheme")]
    public class SingleRssItemView : BaseActivity
    {
        private ImageButton _favStateBtn;
        /// <summary>
        /// Application language read from settings and passed to every ItemView this activity
        /// creates.
        /// </summary>
        private string _lng;
        private ImageButton _nextItemBtn;
        private ImageButton _prevItemBtn;
        private ImageButton _readStateBtn;
        private LinearLayout _rootElement;
        /// <summary>
        /// Stays null when InitModel fails or finishes early, and Init stops at that point.
        /// </summary>
        private SingleRssItemModel _singleRssItemModel;
        /// <summary>
        /// Rx subscriptions and command bindings are kept in fields so they can be disposed and
        /// replaced later.
        /// </summary>
        private IDisposable _itemStatusChanged;
        private IDisposable _prevClickHandler;
        private IDisposable _nextClickHandler;
        private IDisposable _favStateHandler;
        private IDisposable _readStateHandler;
        /// <summary>
        /// Replaced on every ShowCurrentRssItem so that only the visible item's title tap
        /// navigates.
        /// </summary>
        private IDisposable _itemTitleTappedObservable;
        private GestureDetector _gestureDetector;
        /// <summary>
        /// Maximum image width handed to each ItemView, computed once in OnCreate.
        /// </summary>
        private int _maxImgWidth;
        private SwipeRefreshLayout _swipeRefreshLayout;
        /// <summary>
        /// Only set for Small (0.75) and Large (1.25) font sizes, so that story text is scaled to
        /// 75% or 125%. For any other setting it stays null and ItemView receives null.
        /// </summary>
        private RelativeSizeSpan _relativeSizeSpan;
        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var item = GetNavigationArgs<SingleItemInfo>();
            var settings = new AppSettingsManager(this);
            _lng = settings.ApplicationLanguage;
            switch (settings.FontSize)
            {
                case StoryFontSize.Small:
                    _relativeSizeSpan = new RelativeSizeSpan(0.75f);
                    break;
                case StoryFontSize.Large:
                    _relativeSizeSpan = new RelativeSizeSpan(1.25f);
                    break;
            }
            SetContentView(Resource.Layout.RssItem);
            _swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_refresh_layout);
            // The swipe-to-refresh gesture is switched off, and the layout serves only as a
            // loading spinner while the news feed file is read.
            _swipeRefreshLayout.Enabled = false;
            _swipeRefreshLayout.SetColorScheme(Resource.Color.green_text, Resource.Color.darkgrey, Resource.Color.green_text, Resource.Color.darkgrey);
            _maxImgWidth = GetPhysicalWidth(42, 720);
            _rootElement = FindViewById<LinearLayout>(Resource.Id.rootElement);
            _nextItemBtn = FindViewById<ImageButton>(Resource.Id.next_item_btn);
            _prevItemBtn = FindViewById<ImageButton>(Resource.Id.prev_item_btn);
            _favStateBtn = FindViewById<ImageButton>(Resource.Id.item_favorite_state);
            _readStateBtn = FindViewById<ImageButton>(Resource.Id.item_read_state);
#pragma warning disable 4014
            // Init is started without being awaited, so OnCreate returns while loading continues
            // on the UI thread's context.
            Init(item);
#pragma warning restore 4014
        }
        #region Init methods
        private async Task Init(SingleItemInfo item)
        {
            // InitModel may call Finish and leave the model null. In that case no commands,
            // handlers or UI are set up.
            await InitModel(item);
            if (_singleRssItemModel == null)
                return;
            // The commands must exist before InitEventHandlers, because the button bindings made
            // there attach to these command instances.
            InitCommands(item);
            InitEventHandlers();
            InitUi(item);
            // The provider's item list is loaded only after the handlers are bound. Raising
            // CanExecuteChanged afterwards lets the prev and next buttons pick up visibility from
            // the loaded list.
            await _singleRssItemModel.Provider.InitRssItemsList();
            _singleRssItemModel.ShowNextItemCommand.RaiseCanExecuteChanged();
            _singleRssItemModel.ShowPreviousItemCommand.RaiseCanExecuteChanged();
            ShowCurrentRssItem(ShowType.FirstShow);
            SetActionBarIcon(_singleRssItemModel.Provider.CurrentFavicon);
        }
        private void InitUi(SingleItemInfo item)
        {
            // Database-backed or news-feed items show both the favorite and read buttons, and
            // favorites show only the favorite button. Catalog items keep whatever visibility the
            // layout defines.
            if (((_singleRssItemModel.Provider is RssItemDbProvider) || (item.IsFromNewsFeed)))
            {
                _favStateBtn.Visibility = ViewStates.Visible;
                _readStateBtn.Visibility = ViewStates.Visible;
            }
            else if (_singleRssItemModel.Provider is FavoritedItemProvider)
            {
                _favStateBtn.Visibility = ViewStates.Visible;
                _readStateBtn.Visibility = ViewStates.Gone;
            }
            // The detector's first callback moves to the next item and its second to the previous
            // one. Each runs its command only if CanExecute allows it, so a swipe past either end
            // of the list does nothing.
            _gestureDetector = new GestureDetector(this, new SwipeGestureDetector(() =>
            {
                if (_singleRssItemModel.ShowNextItemCommand.CanExecute(null))
                {
                    _singleRssItemModel.ShowNextItemCommand.Execute(null);
                }
            }, () =>
            {
                if (_singleRssItemModel.ShowPreviousItemCommand.CanExecute(null))
                {
                   _singleRssItemModel.ShowPreviousItemCommand.Execute(null);
                }
            }));
        }
        private void InitCommands(SingleItemInfo item)
        {
            // Moves the provider back one item, refreshes both commands' CanExecute so the buttons
            // hide at the list edges, then renders the new item with a slide animation.
            _singleRssItemModel.ShowPreviousItemCommand = new DelegateCommand(_ =>
            {
                _singleRssItemModel.IsLoading = true;
                _singleRssItemModel.Provider.GetPreviousItem();
                _singleRssItemModel.ShowPreviousItemCommand.RaiseCanExecuteChanged();
                _singleRssItemModel.ShowNextItemCommand.RaiseCanExecuteChanged();
                // News-feed items can belong to different feeds, so the title and icon are looked
                // up again for the new item's feed. The continuation runs on the UI context and
                // disposes the database there.
                if (item.IsFromNewsFeed)
                {
                    var db = new Database();
                    db.GetFeedByIdAsync(_singleRssItemModel.Provider.CurrentItem.FeedId).ContinueWith(x =>
                    {
                        SetTitle(x.Result.FeedTitle);
                        SetActionBarIcon(_singleRssItemModel.Provider.CurrentFavicon);
                        db.Dispose();
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                ShowCurrentRssItem(ShowType.PrevItem);
                _singleRssItemModel.IsLoading = false;
            }, _ => (_singleRssItemModel.Provider.CanShowPreviousItem));

            // Mirror of the previous-item command: advances the provider, refreshes both
            // CanExecute states and animates the new item in from the right.
            _singleRssItemModel.ShowNextItemCommand = new DelegateCommand(_ =>
            {
                _singleRssItemModel.IsLoading = true;
                _singleRssItemModel.Provider.GetNextItem();
                _singleRssItemModel.ShowNextItemCommand.RaiseCanExecuteChanged();
                _singleRssItemModel.ShowPreviousItemCommand.RaiseCanExecuteChanged();
                if (item.IsFromNewsFeed)
                {
                    var db = new Database();
                    db.GetFeedByIdAsync(_singleRssItemModel.Provider.CurrentItem.FeedId).ContinueWith(x =>
                    {
                        SetTitle(x.Result.FeedTitle);
                        SetActionBarIcon(_singleRssItemModel.Provider.CurrentFavicon);
                        db.Dispose();
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                ShowCurrentRssItem(ShowType.NextItem);
                _singleRssItemModel.IsLoading = false;
            }, _ => (_singleRssItemModel.Provider.CanShowNextItem));
        }
        /// <summary>
        /// Picks the provider, host and favicon from the navigation arguments. A null argument, a
        /// missing news feed file or any exception ends the activity. Any exception is logged by
        /// its message before Finish.
        /// </summary>
        private async Task InitModel(SingleItemInfo item)
        {
            try
            {
                if (item == null)
                {
                    Finish();
                    return;
                }
                IRssItemsProvider provider = null;
                string host = null;
                Uri favicon = null;
                // A non-null FeedFromWeb means the item came from the site catalog. Otherwise the
                // item came from the news feed, an RSS feed in the database, or favorites,
                // depending on IsFromNewsFeed and Favorited.
                if (item.FeedFromWeb == null)
                {
                    if (item.IsFromNewsFeed)
                    {
                        // The spinner stays on while the feed title is fetched and the news feed
                        // file is deserialized.
                        _swipeRefreshLayout.Refreshing = true;
                        using (var db = new Database())
                        {
                            var feed = await db.GetFeedByIdAsync(item.ItemToShow.FeedId);
                            SetTitle(feed.FeedTitle);
                            SetActionBarIcon(item.ItemToShow.FaviconUrl);
                        }
                        var itemsList = await ReadNewsFeedFile();
                        if (itemsList == null)                            
                        {
                            Finish();
                            return;
                        }
                        // The list read from the file replaces any list passed in navigation, and
                        // the provider then works over that list.
                        item.ItemsToShowList = itemsList;
                        provider = new SerializedItemsProvider(item.ItemToShow, item.ItemsToShowList);
                        host = item.ItemToShow.Host;
                        favicon = item.ItemToShow.FaviconUrl;
                        SetOptionsMenu(Resource.Menu.single_rss_item_menu, false);
                        using (var analytics = new Analytics(this))
                        {
                            analytics.SendView("Запись из ленты новостей и сообщений");
                        }
                        _swipeRefreshLayout.Refreshing = false;
                    }
                    else
                    {
                        // With no Favorited record, the item is served from the database. The feed
                        // title is fetched in the background and set when the lookup completes,
                        // without blocking initialisation.
                        if (item.Favorited == null)
                        {
                            var itemProvider = new RssItemDbProvider(item.ItemToShow, item.ItemsToShowList);
                            host = itemProvider.CurrentHost;
                            favicon = itemProvider.CurrentFavicon;
                            provider = itemProvider;
                            var db = new Database();
                            db.GetFeedByIdAsync(item.ItemToShow.FeedId).ContinueWith(x =>
                            {
                                SetTitle(x.Result.FeedTitle);
                                db.Dispose();

                            }, TaskScheduler.FromCurrentSynchronizationContext());
                            SetOptionsMenu(Resource.Menu.single_rss_item_menu, false);
                            using (var analytics = new Analytics(this))
                            {
                                analytics.SendView("Запись из RSS ленты");
                            }
                        }
                        else
                        {
                            // Favorites are shown through their own provider, using the favorite's
                            // stored host, favicon and site display name. No options menu is set
                            // for this source.
                            provider = new FavoritedItemProvider(item.Favorited);
                            host = item.Favorited.Host;
                            favicon = item.Favorited.FaviconUrl;
                            SetTitle(item.Favorited.SiteDisplayName);
                            using (var analytics = new Analytics(this))
                            {
                                analytics.SendView("Запись из избранного");
                            }
                        }
                    }
                }
                else
                {
                    // Catalog items take their host from the feed's content URL and use the items
                    // passed in navigation, without touching the database.
                    var src = item.FeedFromWeb;
                    host = src.ContentUrl.Host;
                    favicon = src.FaviconUrl;
                    provider = new SerializedItemsProvider(item.ItemToShow, item.ItemsToShowList);
                    SetTitle(src.FeedTitle);
                    using (var analytics = new Analytics(this))
                    {
                        analytics.SendView("Запись из каталога сайтов");
                    }
                }
                // The model is registered with the base activity for disposal. Its browser and
                // share commands are bound to the menu items set up above.
                _singleRssItemModel = new SingleRssItemModel(this, provider, host, favicon);
                RegisterDisposable(_singleRssItemModel);
                RegisterCommandForMenuItem(Resource.Id.single_item_browser, _singleRssItemModel.OpenInBrowserCommand);
                RegisterCommandForMenuItem(Resource.Id.single_item_share, _singleRssItemModel.ShareCommand);
            }
            catch (Exception ex)
            {
                Log.Info("", ex.Message);
                Finish();
            }

        }
        private void InitEventHandlers()
        {
            // Each time the model raises PropertyChanged with the name CurrentItemStatusChanged,
            // the read and favorite buttons are redrawn on the UI context and the item-shown event
            // is broadcast again.
            _itemStatusChanged = Observable.FromEventPattern<PropertyChangedEventArgs>(_singleRssItemModel, "PropertyChanged").Where(
                    x => x.EventArgs.PropertyName == "CurrentItemStatusChanged").
                ObserveOn(SynchronizationContext.Current)
                .Subscribe((_) =>
                {
                    UpdateReadStateButton();
                    UpdateFavoriteStateButton();
                    EventsManager.Instance.SendRssItemShown(_singleRssItemModel.Provider.CurrentItem);
                });
           RegisterDisposable(_itemStatusChanged);
            // Следующая статья
            _nextClickHandler = _nextItemBtn.SetCommand(_singleRssItemModel.ShowNextItemCommand, null, x =>
            {
                if (_nextItemBtn != null)
                {
                    _nextItemBtn.Visibility = x ? ViewStates.Visible : ViewStates.Invisible;
                }
            });
            RegisterDisposable(_nextClickHandler);

            // Предыдущая статья
            _prevClickHandler = _prevItemBtn.SetCommand(_singleRssItemModel.ShowPreviousItemCommand, null, x =>
            {
                if (_prevItemBtn != null)
                {
                    _prevItemBtn.Visibility = x ? ViewStates.Visible : ViewStates.Invisible;
                }
            });
            RegisterDisposable(_prevClickHandler);
        }
        #endregion
        #region UI updaters
        /// <summary>
        /// Drops the previous binding before binding again. ShowCurrentRssItem calls
        /// InitCommandsForItem just before this, so the command can change with each item. With no
        /// command, the button stays unbound and its icon is left as is.
        /// </summary>
        private void UpdateFavoriteStateButton()
        {
            if (_favStateHandler != null)
            {
                _favStateHandler.Dispose();
                _favStateHandler = null;
            }
            if (_singleRssItemModel.ChangeItemFavoriteStatusCommand == null)
            {
                return;
            }
            _favStateHandler = _favStateBtn.SetCommand(_singleRssItemModel.ChangeItemFavoriteStatusCommand);
            // The icon reflects the current item's IsInFavorites flag at the time of the call.
            // Later status changes repaint it through the CurrentItemStatusChanged subscription.
            var icon = _singleRssItemModel.Provider.CurrentItem.IsInFavorites ? Resource.Drawable.ic_small_favorited :
                Resource.Drawable.ic_small_notfavorited;
            _favStateBtn.SetImageResource(icon);
        }
        /// <summary>
        /// Same rebinding pattern as the favorite button, applied to ChangeItemReadStatusCommand,
        /// with the icon following the current item's IsRead flag.
        /// </summary>
        private void UpdateReadStateButton()
        {
            if (_readStateHandler != null)
            {
                _readStateHandler.Dispose();
                _readStateHandler = null;
            }
            if (_singleRssItemModel.ChangeItemReadStatusCommand == null)
            {
                return;
            }

            _readStateHandler = _readStateBtn.SetCommand(_singleRssItemModel.ChangeItemReadStatusCommand);
            var icon = _singleRssItemModel.Provider.CurrentItem.IsRead ? Resource.Drawable.ic_small_checked_db : Resource.Drawable.ic_small_unchecked;
            _readStateBtn.SetImageResource(icon);

        }
        #endregion
        #region RssItem inflater
        /// <summary>
        /// Builds a new ItemView for the provider's current item and puts it on screen. For
        /// FirstShow it is simply added; for next and previous it slides in while the old view
        /// slides out. The method then marks the item as read, rebinds the title tap and refreshes
        /// the per-item buttons.
        /// </summary>
        private void ShowCurrentRssItem(ShowType showType)
        {
            // Pending image downloads for the item being left are cancelled before the token for
            // the new item is taken.
            ImagesDownloader.Instance.CancelAllTasks();
            var viewToShow = new ItemView(this, _maxImgWidth, _lng, _relativeSizeSpan);
            var blocks = viewToShow.SetItem(_singleRssItemModel.Provider.CurrentItem, _singleRssItemModel.Provider.ParsedHtml);
            // Called by the image downloader with progress. It reassigns the same span collection
            // so that newly loaded images appear in the text.
            Action<ISpannable> callback = (sp) =>
            {
                viewToShow.FeedDescription.TextFormatted = blocks;
            };
            var token = ImagesDownloader.Instance.TokenSource;
            if (showType == ShowType.FirstShow)
            {
                _rootElement.AddView(viewToShow);
                // On first show, images are downloaded right away. After completion the text is
                // reassigned and the view invalidated on the UI context.
                HtmlToSpansConverter.DownloadImages(blocks, callback, token, true, false)
                    .ContinueWith(
                        x =>
                        {
                            viewToShow.FeedDescription.TextFormatted = blocks;
                            viewToShow.Invalidate();
                        }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // The new view stays hidden until its entry animation starts, so it never appears
                // on top of the old one without moving.
                viewToShow.Visibility = ViewStates.Invisible;
                // The root holds one ItemView at a time, because the old one is removed when the
                // new one starts animating. Index 0 is therefore the item being replaced.
                var currentRssItem = _rootElement.GetChildAt(0) as ItemView;
                if (currentRssItem != null)
                {
                    int inAnimResId = 0;
                    int outAnimResId = 0;
                    switch (showType)
                    {
                        case ShowType.NextItem:
                        {
                            inAnimResId = Resource.Animation.slide_in_from_right;
                            outAnimResId = Resource.Animation.slide_out_to_left;
                        }
                            break;
                        case ShowType.PrevItem:
                        {
                            inAnimResId = Resource.Animation.slide_in_from_left;
                            outAnimResId = Resource.Animation.slide_out_to_right;
                        }
                            break;
                    }
                    var inAnimation = AnimationUtils.LoadAnimation(this, inAnimResId);
                    var outAnimation = AnimationUtils.LoadAnimation(this, outAnimResId);
                    EventHandler<Animation.AnimationEndEventArgs> outAnimationOnAnimationEnd = null;
                    // Each handler removes itself after it runs, because the lambda holds a
                    // reference to its own delegate and unhooks it. Once the old view has slid
                    // out, it is disposed.
                    outAnimationOnAnimationEnd = (sender, args) =>
                    {
                        currentRssItem.Dispose();
                        outAnimation.AnimationEnd -= outAnimationOnAnimationEnd;
                    };
                    outAnimation.AnimationEnd += outAnimationOnAnimationEnd;
                    EventHandler<Animation.AnimationStartEventArgs> inAnimationOnAnimationStart = null;
                    EventHandler<Animation.AnimationEndEventArgs> inAnimationOnAnimationEnd = null;
                    // When the entry animation starts, the new view becomes visible and the old
                    // one is taken out of the layout, leaving the new view as the only child
                    // again.
                    inAnimationOnAnimationStart = (sender, args) =>
                    {
                        viewToShow.Visibility = ViewStates.Visible;
                        _rootElement.RemoveView(currentRssItem);
                        inAnimation.AnimationStart -= inAnimationOnAnimationStart;
                    };
                    // Images for the new item are downloaded only after it has finished sliding
                    // in. The final reassignment and invalidation run on the UI context.
                    inAnimationOnAnimationEnd = (sender, args) =>
                    {
                        inAnimation.AnimationEnd -= inAnimationOnAnimationEnd;
                        HtmlToSpansConverter.DownloadImages(blocks, callback, token, false, false).ContinueWith(
                            x =>
                            {
                                viewToShow.FeedDescription.TextFormatted = blocks;
                                viewToShow.Invalidate();
                            }, TaskScheduler.FromCurrentSynchronizationContext());
                    };
                    inAnimation.AnimationStart += inAnimationOnAnimationStart;
                    inAnimation.AnimationEnd += inAnimationOnAnimationEnd;
                    _rootElement.AddView(viewToShow);
                    viewToShow.StartAnimation(inAnimation);
                    currentRssItem.StartAnimation(outAnimation);
                }
            }

            // Mark item as read
            if ((!_singleRssItemModel.Provider.CurrentItem.IsRead) &&
                (_singleRssItemModel.Provider.MarkItemAsRead(true)))
            {
                EventsManager.Instance.SendRssItemReadStatusChanged(_singleRssItemModel.Provider.CurrentItem);
                var db = new Database();
                db.UpdateRssFeedItemAsync(_singleRssItemModel.Provider.CurrentItem).ContinueWith((x) => db.Dispose());
            }

            // Item title tapped handling
            if (_itemTitleTappedObservable != null)
            {
                _itemTitleTappedObservable.Dispose();
            }
            // A title tap opens the current item in RssItemWebView. ObserveOn keeps the navigation
            // on the UI context.
            _itemTitleTappedObservable = viewToShow.TitleTapped.ObserveOn(SynchronizationContext.Current)
                .Subscribe(
                    x =>
                        NavigateTo<RssFeedItem>(typeof(RssItemWebView), _singleRssItemModel.Provider.CurrentItem));

            // Per-item commands are recreated for the new item before the buttons below rebind to
            // them.
            _singleRssItemModel.InitCommandsForItem();
            EventsManager.Instance.SendRssItemShown(_singleRssItemModel.Provider.CurrentItem);
            UpdateReadStateButton();
            UpdateFavoriteStateButton();
        }
        #endregion
        /// <summary>
        /// Releases the per-item bindings and the title subscription when leaving, since these
        /// fields are replaced per item.
        /// </summary>
        public override void OnNavigatingBack()
        {
            if(_readStateHandler != null)
                _readStateHandler.Dispose();
            if(_favStateHandler != null)
                _favStateHandler.Dispose();
            if(_itemTitleTappedObservable != null)
                _itemTitleTappedObservable.Dispose();
        }
        #region Other methods
        /// <summary>
        /// Every touch reaches the normal view hierarchy first, so taps and scrolling still work.
        /// Once initialisation has created the detector, the detector's result is what gets
        /// returned.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (_gestureDetector == null)
                return base.DispatchTouchEvent(e);
            base.DispatchTouchEvent(e);
            return _gestureDetector.OnTouchEvent(e);
        }
        #endregion
        /// <summary>
        /// Reads the file named newsfeed from the local application data folder on a background
        /// task and deserializes it as a JSON list of RssFeedItem. A missing folder or any I/O or
        /// JSON error yields null, and InitModel then closes the activity.
        /// </summary>
        private Task<List<RssFeedItem>> ReadNewsFeedFile()
        {
            return
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            var directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                            if (!Directory.Exists(directory))
                                return null;
                            using (var fstream = File.OpenRead(Path.Combine(directory, "newsfeed")))
                            using (var file = new StreamReader(fstream))
                            using (var reader = new JsonTextReader(file))
                            {
                                var serializer = new JsonSerializer();
                                return serializer.Deserialize<List<RssFeedItem>>(reader);
                            }
                        }
                        catch
                        { }
                        return null;
                    });
        }
    }

}
