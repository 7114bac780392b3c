/*
 * Shows the articles of one RSS feed as a scrolling list, keeps the rows in step with the view
 * model and with app-wide favorite, read and "item shown" events, and opens an article on tap.
 * OnCreate builds the view model with a callback that rebinds or refreshes the adapter, then
 * starts InitUi, which wires the Rx subscriptions, awaits the first list load, and only then
 * creates the adapter and attaches it. The nested adapter fills row text at once and parses each
 * description off the UI thread, caching the result on the item. A batched image pipeline
 * downloads preview pictures for rows once they are bound. Every subscription goes through
 * RegisterDisposable, so it ends with the activity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.Utils.Html;
using MySites.Android.ViewModels;
using MySites.Core;
using MySites.Core.Entities;
using MySites.Core.Enums;
using Application = Android.App.Application;

namespace MySites.Android.Views
{
	[Activity(ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize,
		Theme = "@style/PageWithBackButtonTheme")]
	public class FeedItemsView : BaseActivity
	{
		private FeedItemsListModel _viewModel;
		private ListView _listView;
		private bool _isFromLocalDb = false;
		private FeedItemsListViewAdapter _adapter;
		private ObservableCollection<FeedItemModel> _filteredItems;
		private SwipeRefreshLayout _swipeRefreshLayout;
		private IDisposable _isLoadingObserver;
		private IDisposable _rssItemShown;
		private TextView _emptyListTextView;
		private IDisposable _hasItemsObserver;
		private int _firstVisibleRow;
		private int _lastVisibleRow;
		private IDisposable _favStateChangedHandler;
		private IDisposable _readStateChanged;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			var feed = GetNavigationArgs<RssFeed>();
			// int.MinValue is the marker for a feed that is not stored locally; such a feed gets
			// the web menu and no swipe gestures.
			_isFromLocalDb = feed.Id != int.MinValue;

			SetActionBarIcon(feed.FaviconUrl);
			SetTitle(feed.FeedTitle);
			SetContentView(Resource.Layout.RssList);
			var screenWidth = GetPhysicalWidth(30, 720);
			// The callback runs whenever the view model changes its items: if FilteredItems is now
			// a different collection instance the adapter is pointed at it, otherwise only a
			// redraw is requested. It does nothing until InitUi has created the adapter.
			_viewModel = new FeedItemsListModel(this, feed, feed.ContentUrl.Host, screenWidth, () =>
			{
				if (_adapter == null)
					return;
				if (!ReferenceEquals(_filteredItems, _viewModel.FilteredItems))
				{
					_filteredItems = _viewModel.FilteredItems;
					_adapter.SetSource(_filteredItems);
				}
				else
				{
					_adapter.NotifyDataSetChanged();
				}
			});
			RegisterDisposable(_viewModel);
			// InitUi is not awaited, so OnCreate returns and sends the analytics view while
			// InitList may still be pending; everything after the await inside InitUi runs later
			// on the UI context.
			InitUi();

			using (var service = new Analytics(this))
			{
				service.SendView("Список новостей RSS ленты");
			}
		}

		private async Task InitUi()
		{
			_listView = FindViewById<ListView>(global::Android.Resource.Id.List);
			_emptyListTextView = FindViewById<TextView>(Resource.Id.emptyListText);
			_emptyListTextView.Text = Resources.GetString(Resource.String.empty_rss_list);

			_swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeLayout);
			_swipeRefreshLayout.SetColorScheme(Resource.Color.colorAccent, Resource.Color.colorPrimaryDark,
				Resource.Color.colorAccent, Resource.Color.colorPrimaryDark);
			// A pull whose command cannot run would leave the spinner turning forever, so it is
			// switched off by hand.
			_swipeRefreshLayout.SetOnRefreshListener(new SwipeRefreshListener(() =>
			{
				if (_viewModel.UpdateFeedCommand.CanExecute(null))
					_viewModel.UpdateFeedCommand.Execute(null);
				else
					_swipeRefreshLayout.Refreshing = false;
			}));

			//Update swipeRefreshLayout state when viewModel is updating rss feed
			_isLoadingObserver =
				_viewModel.OnPropertyChanges(x => x.IsLoading)
					.Subscribe(x =>
					{
						// CanExecute of the update command depends on loading, so the command is
						// told to re-query it before the spinner state is mirrored.
						_viewModel.UpdateFeedCommand.RaiseCanExecuteChanged();
						_swipeRefreshLayout.Refreshing = x;
					});
			RegisterDisposable(_isLoadingObserver);

			_hasItemsObserver = _viewModel.OnPropertyChanges(x => x.HasEntries)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(x =>
				{
					// Only one of the empty-list text and the list is visible at a time.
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
					// HasEntries can change together with a new collection instance, so the
					// adapter is rebound here too; the adapter may still be null before InitList
					// finishes.
					if (!ReferenceEquals(_filteredItems, _viewModel.FilteredItems))
					{
						_filteredItems = _viewModel.FilteredItems;
						_adapter?.SetSource(_viewModel.FilteredItems);
					}
				});
			RegisterDisposable(_hasItemsObserver);

			//Because viewModel pupulateis filteredItems asynchronously, we subscribe only after filteredItems initializing
			await _viewModel.InitList();
			_filteredItems = _viewModel.FilteredItems;
			_adapter = new FeedItemsListViewAdapter(this, _filteredItems, Resource.Layout.RssListItem, _listView,
				GetPhysicalWidth(30, 720));
			// The property publishes afresh on every read, so it is read once here and the same
			// connectable instance is both subscribed and connected below.
			var updateBitmapSubject = _adapter.UpdateBitmapSubject;
			// GetView calls arrive in bursts while scrolling, so requests are batched every 250
			// ms. Each one is then checked against the holder's current Position, so a row that
			// was reused in the meantime doesn't get another item's images. Batches are handled on
			// the UI thread, which owns the items and the rows.
			RegisterDisposable(updateBitmapSubject
				.Buffer(TimeSpan.FromMilliseconds(250))
				.Where(x => x != null)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(async argsList =>
				{
					// The collection is read once per batch so every request in it is checked
					// against the same list and count.
					var items = _filteredItems;
					if (items == null)
						return;
					var itemsCount = items.Count;
					foreach (var args in argsList)
					{
						if (args?.ViewHolder == null)
							continue;
						if (args.Position < 0 || args.Position >= itemsCount)
							continue;
						if (args.ViewHolder.Position != args.Position)
							continue;
						// Block is the description as it was when the row was bound and is null on
						// a first display, because parsing starts in the same GetView call; by the
						// time the 250 ms batch arrives the background parse may have filled
						// ParsedBlocks, which is then used instead.
						var block = args.Block ?? items[args.Position].ParsedBlocks;
						// Linking to the downloader's shared source lets both a global cancel and
						// the holder's own cancel from GetCustomView, when the row is reused, stop
						// this download.
						var cts = CancellationTokenSource.CreateLinkedTokenSource(ImagesDownloader.Instance.TokenSource.Token);
						args.ViewHolder.TokenSource = cts;
						await HtmlToSpansConverter.DownloadForPreview(block, cts.Token, (ISpannable span) =>
						{
							// The download is asynchronous, so the row is checked again before its
							// text is replaced.
							if (args.ViewHolder.Position != args.Position)
								return;
							args.ViewHolder.SetDescription(span);
						}, 192);
						// The finished download's source is released, so its registration on the
						// shared token does not pile up.
						if (args.ViewHolder.TokenSource == cts)
							args.ViewHolder.TokenSource = null;
						cts.Dispose();
					}
				}));
			// Connect comes after Subscribe, and the adapter is only attached to the list further
			// down, so no GetView request is emitted before the subscriber exists.
			RegisterDisposable(updateBitmapSubject.Connect());

			//When in FavoritedStatus changed event raised, we need to update item in _filteredItems
			_favStateChangedHandler = EventsManager.Instance.FavoritedStatusChanged
			   .Where(x => x != null)
			   .ObserveOn(SynchronizationContext.Current).
			   Subscribe(state =>
			   {
				   var filteredItems = _filteredItems;
				   if (filteredItems == null)
					   return;
				   var changedRssItem = state?.ChangedRssItem;
				   if (changedRssItem == null)
					   return;
				   // Items are matched by feed item Id; changes to items not in this list are
				   // ignored.
				   var item = filteredItems.FirstOrDefault(x => x.FeedItem?.Id == changedRssItem.Id);
				   if (item?.FeedItem == null)
					   return;
				   item.FeedItem.IsInFavorites = changedRssItem.IsInFavorites;
				   // The favorite icon is drawn from IsInFavorites in SetHeaderInfo, so a redraw
				   // is needed for the row to show the new flag.
				   _adapter.NotifyDataSetChanged();
			   });
			RegisterDisposable(_favStateChangedHandler);

			//If items read status changed, we need to update items in _filteredItems
			_readStateChanged = EventsManager.Instance.RssItemReadStatusChanged
				.Buffer(TimeSpan.FromMilliseconds(100))
				.Where(x => x.Count != 0)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(changedItems =>
				{
					var filteredItems = _filteredItems;
					if (filteredItems == null)
						return;
					foreach (var changedRssItem in changedItems)
					{
						if (changedRssItem == null)
							continue;
						FeedItemModel item = null;
						foreach (var filteredItem in filteredItems)
						{
							if (filteredItem.FeedItem?.Id == changedRssItem.Id)
							{
								item = filteredItem;
								break;
							}
						}
						if (item?.FeedItem == null)
							continue;
						item.FeedItem.IsRead = changedRssItem.IsRead;
					}
					// One redraw covers the whole batch, because the title colour comes from
					// IsRead.
					_adapter.NotifyDataSetChanged();
				});
			RegisterDisposable(_readStateChanged);

			// The adapter is attached only after every subscription above exists, so no row is
			// drawn before the image pipeline is listening.
			_listView.Adapter = _adapter;
			//When item which contains in current RSS Feed desired to show, we need to scroll list to current item
			_rssItemShown = EventsManager.Instance.RssItemShown
				.Where(x => x != null && x.FeedId == _viewModel.Feed.Id)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(item =>
				{
					if (item == null)
						return;
					var filteredItems = _filteredItems;
					if (filteredItems == null)
						return;
					FeedItemModel selectedItem = null;
					foreach (var x in filteredItems)
					{
						if (x?.FeedItem?.Id == item.Id)
						{
							selectedItem = x;
							break;
						}
					}

					if (selectedItem != null)
					{
						var selectedIndex = filteredItems.IndexOf(selectedItem);
						// The index is also stored as the first visible row so OnPostResume
						// returns to it.
						_firstVisibleRow = selectedIndex;
						_listView.ClearFocus();
						// Post delays the scroll until the list has laid out its rows; calling it
						// at once could be ignored.
						_listView.Post(() => _listView.SetSelectionFromTop(selectedIndex, 0));
					}
				});
			RegisterDisposable(_rssItemShown);

			_viewModel.InitEventListeners();
			// Swipe gestures are only set up for locally stored feeds; the first callback toggles
			// the favorite state and the second the read state of the swiped row.
			if (_isFromLocalDb)
			{
				//ListView swipe handler for show menu when user swipe list items to right direction
				var swipeListener = new ListViewTouchListener(_listView, _swipeRefreshLayout,
					view =>
					{
						// The item is resolved through the holder's ItemId, not the row index; it
						// is null if no item has that Id.
						var swipedItem = _adapter.GetItemForView(view);

						Animation anim = AnimationUtils.LoadAnimation(this, Resource.Animation.up_and_gone);

						// On versions before Honeycomb the status is toggled only once the
						// animation has ended; on later ones it is toggled at once while the
						// animation plays.
						if (Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb)
						{
							// Register the onAnimationEnd() callback with the animation object.
							EventHandler<Animation.AnimationEndEventArgs> animOnAnimationEnd = null;
							// The handler is declared as null first so the lambda can refer to
							// itself and unsubscribe, which keeps it from running again if the
							// animation is reused.
							animOnAnimationEnd = (sender, args) =>
							{
								// When the animation is over, remove the listeners and remove the item.
								anim.AnimationEnd -= animOnAnimationEnd;
								_viewModel.RevertInFavoritesStatusAsync(swipedItem);
							};
							anim.AnimationEnd += animOnAnimationEnd;

						}
						else
						{
							_viewModel.RevertInFavoritesStatusAsync(swipedItem);
						}

						using (var service = new Analytics(this))
						{
							service.SendEvent("Список новостей RSS ленты", "Изменения статуса 'в избранном' с помощью жеста", null, 0);
						}
						// execute the animation on the list item	   
						view.StartAnimation(anim);
					},
					view =>
					{
						// Same flow as the favorite swipe, with a different animation and the read
						// state toggled instead.
						var swipedItem = _adapter.GetItemForView(view);

						Animation anim = AnimationUtils.LoadAnimation(this, Resource.Animation.delete_rss_item);

						if (Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb)
						{
							// Register the onAnimationEnd() callback with the animation object.
							EventHandler<Animation.AnimationEndEventArgs> animOnAnimationEnd = null;
							animOnAnimationEnd = (sender, args) =>
							{
								// When the animation is over, remove the listeners and remove the item.
								anim.AnimationEnd -= animOnAnimationEnd;
								_viewModel.RevertIsReadStatusAsync(swipedItem);
							};
							anim.AnimationEnd += animOnAnimationEnd;

						}
						else
						{
							_viewModel.RevertIsReadStatusAsync(swipedItem);
						}
						using (var service = new Analytics(this))
						{
							service.SendEvent("Список новостей RSS ленты", "Изменения статуса 'прочитано' с помощью жеста", null, 0);
						}
						// execute the animation on the list item	   
						view.StartAnimation(anim);
					},
					(scrolledView, firstVisibleItem, visibleItemsCount, totalItemsCount) =>
					{
						_firstVisibleRow = firstVisibleItem;
						// The end is exclusive: with first row 5 and 4 rows visible, the value
						// becomes 9.
						_lastVisibleRow = firstVisibleItem + visibleItemsCount;
					});

				_listView.SetOnTouchListener(swipeListener);
				_listView.SetOnScrollListener(swipeListener);
			}
			else
			{
				// Web feeds get only the scroll tracking, with both swipe callbacks null, and no
				// touch listener is set.
				_listView.SetOnScrollListener(new ListViewTouchListener(_listView, _swipeRefreshLayout,
					null, null,
					(scrolledView, firstVisibleItem, visibleItemsCount, totalItemsCount) =>
					{
						_firstVisibleRow = firstVisibleItem;
						_lastVisibleRow = firstVisibleItem + visibleItemsCount;
					}));
			}
			_listView.ItemClick += ListViewOnItemClick;
			RegisterCommandForMenuItem(Resource.Id.action_update_rss, _viewModel.UpdateFeedCommand, false);
			RegisterCommandForMenuItem(Resource.Id.action_mark_all_as_read, _viewModel.MarkAllAsReadCommand, false);
			RegisterCommandForMenuItem(Resource.Id.action_settings_app, _viewModel.AppSettingsCommand, false);
			RegisterCommandForMenuItem(Resource.Id.action_settings_site, _viewModel.SiteSettingsCommand, false);
			// The menu depends on where the feed comes from; the add-to-database item is
			// registered only when the view model offers that command.
			SetOptionsMenu(_isFromLocalDb ? Resource.Menu.rss_list : Resource.Menu.rss_list_web, false);
			if (_viewModel.AddFeedToDbCommand != null)
			{
				RegisterCommandForMenuItem(Resource.Id.action_add_feed_to_db, _viewModel.AddFeedToDbCommand, false);
			}
        }

        protected override void OnPostResume()
        {
	        base.OnPostResume();
	        // The scroll position is restored only when there are items, since InitUi may not have
	        // finished when the activity resumes.
	        if (_viewModel != null && _viewModel.FilteredItems != null && _viewModel.FilteredItems.Count > 0)
	        {
		        _listView.SetSelectionFromTop(_firstVisibleRow, 0);
	        }
        }

		private void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
		{
			var filteredItems = _filteredItems;
			if (filteredItems == null)
				return;
			// The tapped row's position indexes the current filtered list directly.
			var selectedFeedItem = filteredItems[itemClickEventArgs.Position];
			var item = new SingleItemInfo();
			if (!_isFromLocalDb)
			{
				// A web feed also passes the feed itself, as it has no local record; both branches
				// hand over the whole list of feed items together with the clicked one.
				item.FeedFromWeb = _viewModel.Feed;
				item.ItemsToShowList = filteredItems.Select(x => x.FeedItem).ToList();
				item.ItemToShow = selectedFeedItem.FeedItem;
			}
			else
			{
				item.ItemToShow = selectedFeedItem.FeedItem;
				item.ItemsToShowList = filteredItems.Select(x => x.FeedItem).ToList();
			}
			NavigateTo<SingleItemInfo>(typeof(SingleRssItemView), item);
		}

		public override void OnNavigatingBack()
		{
			// The adapter is detached from the list and its source cleared before the base
			// navigation runs.
			if (_listView != null)
				_listView.Adapter = null;
			_adapter?.SetSource(null);
			base.OnNavigatingBack();
		}

		/// <summary>
		/// Binds FeedItemModel rows, parses descriptions into spannables in the background and
		/// emits a request for each bound row so the activity can download its images.
		/// </summary>
		private class FeedItemsListViewAdapter : BaseListViewAdapter<FeedItemModel, FeedItemsListViewAdapter.ViewHolder>
		{
			private readonly string _lng;
			private RelativeSizeSpan _relativeSizeSpan;
			private readonly int _screenWidth;

			/// <summary>
			/// Each read wraps the subject in a new published observable, so callers must keep the
			/// instance they subscribe to for Connect.
			/// </summary>
			public IConnectableObservable<UpdateImgArgs> UpdateBitmapSubject => _updateBitmapSubject.Publish();

			private readonly Subject<UpdateImgArgs> _updateBitmapSubject = new Subject<UpdateImgArgs>();


			public FeedItemsListViewAdapter(Context context, ObservableCollection<FeedItemModel> items, int itemLayoutId, ListView listView, int screenWidth)
			: base(context, items, itemLayoutId, listView)
			{
				var appSettings = new AppSettingsManager(context);
				_lng = appSettings.ApplicationLanguage;
				// Small and Large scale the text by 0.75 and 1.25; any other size leaves the span
				// null, and the text is then not scaled.
				switch (appSettings.FontSize)
				{
					case StoryFontSize.Small:
						_relativeSizeSpan = new RelativeSizeSpan(0.75f);
						break;
					case StoryFontSize.Large:
						_relativeSizeSpan = new RelativeSizeSpan(1.25f);
						break;
				}
				_screenWidth = screenWidth;
			}

			protected override ViewHolder GenerateHolder(View view)
			{
				return new ViewHolder(view, _lng, _relativeSizeSpan);
			}

			public override long GetItemId(int position)
			{
				// The row id is the feed item's Id, not the position.
				return _items[position].FeedItem.Id;
			}

			private void UpdateViewHolder(FeedItemModel item, ViewHolder viewHolder, int position)
			{
				viewHolder.SetHeaderInfo(item.FeedItem);
				// The description is parsed once per item on the thread pool and cached in
				// ParsedBlocks, so later binds of the same item reuse it.
				if (item.ParsedBlocks == null)
				{
					ThreadPool.QueueUserWorkItem(_ =>
					{
						var block = HtmlToSpansConverter.FromHtml(item.FeedItem.Description, _screenWidth, parseImages: true, host: item.HostName,
							maxImagesNumber: 1);
						if (_relativeSizeSpan != null)
							block.SetSpan(_relativeSizeSpan, 0, block.Length(), SpanTypes.ExclusiveExclusive);
						item.ParsedBlocks = block;
						// Send runs the update on the UI thread and waits for it, since views may
						// only be touched there.
						Application.SynchronizationContext.Send(__ =>
                        {
                            if (position != -1)//This consition is when view was updated synchronously during GetView execution
                            {
                                // The holder may have been reused for another row while parsing
                                // ran, so the text is only set if it still shows this position.
                                if (viewHolder.Position == position)
                                    viewHolder.SetDescription(item.ParsedBlocks);
                            }
                            else
                            {
                                viewHolder.SetDescription(item.ParsedBlocks);
                            }
						}, null);
											
											
					});
				}
				else
				{
					viewHolder.SetDescription(item.ParsedBlocks);
				}
				// Assign this view's article's ID
				viewHolder.ItemId = item.FeedItem.Id;
			}

			private void CleanupFeedViewHolder(ViewHolder viewHolder)
			{
				// The item last shown in this holder is found by ItemId and its cached spans have
				// their images released.
				var spans = _items.Where(x => x.FeedItem.Id == viewHolder.ItemId).Select(x => x.ParsedBlocks).FirstOrDefault();
				if (spans != null)
				HtmlToSpansConverter.CleanupImages(spans);
			}

			public override void UpdateViewHolder(FeedItemModel item, ViewHolder viewHolder)
			{
                if (_listView == null)
                return;
				if (_items == null)
					return;
				if (item == null)
					return;
				if (viewHolder == null)
					return;
				// The index is looked up so the background parse can check that the row still
				// shows this item; an item not in the list is skipped.
				var position = _items.IndexOf(item);
				if (position < 0)
					return;
				UpdateViewHolder(item, viewHolder, position);
			}

			public FeedItemModel GetItemForView(View view)
			{
				// Returns null when no item has the holder's Id, for example after the list
				// changed.
				var holder = (ViewHolder) view.Tag;
                return _items.FirstOrDefault(x=>x.FeedItem.Id == holder.ItemId);
			}

			protected override View GetCustomView(int position, View convertView, ViewGroup parent)
			{
				ViewHolder feedItemViewHolder;
				//Sometimes ParsedBlocks are null when we navigate back and filteredItems update later than we try to show blocks in adapter
				var block = _items[position].ParsedBlocks;

				if (convertView == null)
				{
					convertView = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService))
						.Inflate(_itemLayoutId, null);
					feedItemViewHolder = GenerateHolder(convertView);
					convertView.Tag = feedItemViewHolder;
				}
				else
				{
					//ListView reuse items so
					feedItemViewHolder = (ViewHolder)convertView.Tag;
					// A reused row that now shows another position first cancels its pending image
					// download and frees the images of the item it showed before.
					if (feedItemViewHolder.Position != position)
					{
						feedItemViewHolder.TokenSource?.Cancel();
						feedItemViewHolder.TokenSource = null;
						CleanupFeedViewHolder(feedItemViewHolder);
					}
				}

				// Position is set before binding, because the background parse and the image
				// pipeline both compare against it.
				feedItemViewHolder.Position = position;
				
				var item = _items[position];
				UpdateViewHolder(item, feedItemViewHolder, position);

				// Each bind emits a request with the holder, the position and the block as read at
				// the start of this call.
				_updateBitmapSubject.OnNext(new UpdateImgArgs(feedItemViewHolder, position, block));
				return convertView;
			}

			/// <summary>
			/// Keeps the row's widgets, the position it currently shows and the token source of its
			/// running image download.
			/// </summary>
			public class ViewHolder : ListItemViewHolder
			{
				private readonly RelativeSizeSpan _relativeSizeSpan;
				private readonly string _lng;
				private readonly TextView _description;
				private readonly TextView _title;
				private readonly ImageView _inFavoritesIcon;
				private readonly TextView _pubDateTime;
				private int _position = 0;
				private CancellationTokenSource _cancellationTokenSource;

				public int Position
				{
					get { return _position; }
					set { _position = value; }
				}

				public CancellationTokenSource TokenSource
				{
					get { return _cancellationTokenSource; }
					set { _cancellationTokenSource = value; }
				}

				public ViewHolder(View view, string lng, RelativeSizeSpan relativeSizeSpan)
					: base(view)
				{
					_lng = lng; 
					_relativeSizeSpan = relativeSizeSpan;
					_description = view.FindViewById<TextView>(Resource.Id.rssItemDescription);
					_title = view.FindViewById<TextView>(Resource.Id.rssItemTitle);
					_inFavoritesIcon = view.FindViewById<ImageView>(Resource.Id.rssItemIsInFavorites);
					_pubDateTime = view.FindViewById<TextView>(Resource.Id.rssItemPubDateTime);
				}

				public void SetDescription(ISpannable parsedBlocks)
				{
					_description.TextFormatted = parsedBlocks;
				}

				public void SetHeaderInfo(RssFeedItem feedItem)
				{
					_title.SetTextWithRelativeSize(feedItem.Title, _relativeSizeSpan);
					_pubDateTime.SetTextWithRelativeSize(feedItem.PubDateTime.ToLongString(_lng), _relativeSizeSpan);
					_inFavoritesIcon.Visibility = feedItem.IsInFavorites ? ViewStates.Visible : ViewStates.Invisible;
					_title.SetTextColor(feedItem.IsRead ? Constants.ReadColor : Constants.UnreadColor);
				}

				/// <summary>
				/// Hides the base member; it holds the feed item Id of the article currently bound.
				/// </summary>
				public new int ItemId { get; set; }
			}

			/// <summary>
			/// A fixed snapshot of one bind request, read later by the batched image subscriber.
			/// </summary>
			internal class UpdateImgArgs
			{
				private readonly ViewHolder feedItemViewHolder;
				private readonly int position;
				private readonly SpannableStringBuilder block;

				public UpdateImgArgs(ViewHolder feedViewHolder, int position, SpannableStringBuilder block)
				{
					feedItemViewHolder = feedViewHolder;
					this.position = position;
					this.block = block;
				}

				public ViewHolder ViewHolder
				{
					get { return feedItemViewHolder; }
				}

				public int Position
				{
					get { return position; }
				}

				public SpannableStringBuilder Block
				{
					get { return block; }
				}
			}
		}
	}
}
