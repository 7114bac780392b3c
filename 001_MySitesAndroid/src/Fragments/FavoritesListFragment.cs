/*
 * Shows the user's favorited items in a list with an empty-state message. The view model is
 * created in OnCreate. OnCreateView builds the view and subscribes to favorite changes, font-size
 * changes and the HasFavorites flag. OnActivityCreated waits for the list to load, then creates
 * the adapter. It subscribes to the adapter's image requests in 250 ms batches and connects that
 * stream before attaching the adapter. The image subscriptions are released in OnDestroyView, and
 * the view model in OnDestroy, so the model outlives view re-creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using MySites.Android.Adapters;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.Utils.Html;
using MySites.Android.ViewModels;
using MySites.Core.Enums;
using MySites.Android.Views;
using MySites.Core.Entities;
using MySites.Core.Enums;
using System;
using System.Linq;
using System.Reactive.Linq;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

namespace MySites.Android.Fragments
{
    public class FavoritesListFragment : BaseFragment
    {
        private ListView _listView;
        private BaseActivity _mainActivity;
        private FavoritesListAdapter _adapter;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private FavoritesListModel _viewModel;
        private IDisposable _addedFavoriteObserver;
        private TextView _emptyListTextView;
        private IDisposable _hasFavoritesObserver;
        private IDisposable _appSettingsChanged;
        private IDisposable _updateBitmapObserver;
        private IDisposable _updateBitmapConnection;

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            if (_mainActivity == null && activity != null)
            {
                _mainActivity = activity as BaseActivity;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // The activity is resolved in several lifecycle hooks, falling back to the Activity
            // property when OnAttach did not set it.
            if (_mainActivity == null && Activity != null) _mainActivity = Activity as BaseActivity;
            // Built before base.OnCreate and kept until OnDestroy.
            _viewModel = new FavoritesListModel(_mainActivity);
            base.OnCreate(savedInstanceState);
            
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (_mainActivity == null && Activity != null)
                _mainActivity =Activity as BaseActivity;
            var rootView = inflater.Inflate(Resource.Layout.list, container, false);
            _listView = rootView.FindViewById<ListView>(global::Android.Resource.Id.List);
            _swipeRefreshLayout = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_container);
            // Pull-to-refresh is switched off for this list.
            _swipeRefreshLayout.Enabled = false;
            _emptyListTextView = rootView.FindViewById<TextView>(Resource.Id.EmptyList);
            _emptyListTextView.Text = Resources.GetString(Resource.String.FavoritesList_EmptyList);
            // Subscribed from OnCreateView, so ObserveOn captures the UI context. When an item is
            // added to favorites, the list scrolls to the top and redraws; removals are ignored
            // here.
            _addedFavoriteObserver = EventsManager.Instance.FavoritedStatusChanged
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(async x =>
                {
                    if (x.ChangedRssItem.IsInFavorites)
                    {
                        _listView.SetSelection(0);
                        _listView.InvalidateViews();
                    }

                });
            // Only FontSize changes pass. The value is cast to StoryFontSize and handed to the
            // adapter, which reparses every description.
            _appSettingsChanged = EventsManager.Instance.AppSettingsChanged.Where(x => x.PropertyName == "FontSize").Select(x=>(StoryFontSize)x.PropertyValue)
                .ObserveOn(SynchronizationContext.Current).Subscribe(x =>
                {
                    _adapter.SetFontSize(x);
                });
            
            _hasFavoritesObserver = _viewModel.OnPropertyChanges(x => x.HasFavorites)
                .Subscribe(x =>
                {
                    // True shows the list and hides the empty message; false does the reverse.
                    if (x)
                    {
                        _emptyListTextView.Visibility = ViewStates.Gone;
                        _listView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        _emptyListTextView.Visibility = ViewStates.Visible;
                        _listView.Visibility = ViewStates.Gone;
                    }
                });
            return rootView;
        }
        
        public override async void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (_mainActivity == null && Activity != null)
                _mainActivity = Activity as BaseActivity;
            // Awaited so Items is loaded before the adapter is built over it.
            await _viewModel.InitList();
            try
            {
                _adapter = new FavoritesListAdapter(_mainActivity, _viewModel.Items,
                    Resource.Layout.feeditem,
                    _listView,_mainActivity.GetPhysicalWidth(30,720));
                
                // Read only once, because each read of the property yields a separate connectable
                // wrapper.
                var updateBitmapSubject = _adapter.UpdateBitmapSubject;
                // Requests from GetCustomView are batched every 250 ms, so fast scrolling gives
                // one pass per batch instead of one per row. Windows with no requests arrive as
                // empty lists and do nothing. Batches are handled on the UI thread, which owns the
                // rows.
                _updateBitmapObserver = updateBitmapSubject.Buffer(TimeSpan.FromMilliseconds(250))
                    .Where(x => x != null)
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(async argsList =>
                    {
                        foreach (var args in argsList)
                        {
                            // Skips requests whose holder has since been rebound to another row.
                            if (args.ViewHolder.Position != args.Position)
                            {
                                continue;
                            }
                            // Falls back to the item's cached text when parsing had not finished
                            // at bind time.
                            var block = args.Block ?? _viewModel.Items[args.Position].ParsedBlocks;
                            // The linked source is cancelled when the downloader's token is
                            // cancelled or when the adapter cancels the holder's TokenSource on
                            // recycling.
                            var source = CancellationTokenSource.CreateLinkedTokenSource(ImagesDownloader.Instance.TokenSource.Token);
                            args.ViewHolder.TokenSource = source;
                            await HtmlToSpansConverter.DownloadForPreview(block,source.Token,span =>
                            {
                                // The holder can be recycled while images download, so each update
                                // re-checks that it still shows this row.
                                if (args.ViewHolder.Position != args.Position)
                                {
                                    return;
                                }
                                args.ViewHolder.SetDescription(span);
                            },192);
                            // The finished download's source is released, so its registration on
                            // the downloader's token does not pile up.
                            if (args.ViewHolder.TokenSource == source)
                                args.ViewHolder.TokenSource = null;
                            source.Dispose();
                        }
                    });
                // Connected after Subscribe and before the adapter is attached, so no row bound by
                // the list is lost.
                _updateBitmapConnection = updateBitmapSubject.Connect();
                _listView.Adapter = _adapter;
                _listView.ItemClick += ListViewOnItemClick;
            }
            catch (Exception e)
            {
                using (var analytics = new Analytics(global::Android.App.Application.Context))
                {
                    analytics.SendException(e,false,"adapter");
                    var text = $@"_mainActivity is null = {_mainActivity == null}\n
                           Viewmodel is null = {_viewModel == null}\n
                           Items is null = {_viewModel?.Items==null}\n
                           Listview is null = {_listView == null}\n
                           Items count = {_viewModel?.Items?.Count}";
                    analytics.SendEvent("error","FavoritesListAdapter creation fail",text);
                }
            }
        }

        private void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            // The clicked position indexes the view model's Items, and the favorited entity is
            // passed to the single-item view.
            var item = _viewModel.Items[itemClickEventArgs.Position];
            var itemInfo = new SingleItemInfo { Favorited = item.Item};
            _mainActivity.NavigateTo<SingleItemInfo>(typeof(SingleRssItemView), itemInfo);
        }

        public override void OnDestroyView()
        {
            // The subscription is disposed first, then the connection to the adapter's subject.
            _updateBitmapObserver?.Dispose();
            _updateBitmapConnection?.Dispose();
            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            _viewModel.Dispose();
            base.OnDestroy();
        }
        
    }
    
}
