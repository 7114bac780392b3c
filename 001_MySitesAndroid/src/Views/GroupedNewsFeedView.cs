/*
 * Shows one sticky-header list that merges private messages and news feed items from the view
 * model, and keeps it in step with app-wide events. OnCreate builds the view model, then InitUi
 * awaits its data, splits the grouped items into a message list and a feed list, and hands both to
 * the adapter. Event subscriptions then patch those lists in place, refresh the adapter and
 * rewrite a JSON "newsfeed" file. Swipe gestures toggle favorite or read state. Message rows come
 * before feed rows, so a feed row's list position is its feed index plus the message count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Android.CustomControls.StickyHeadersListView;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.Utils.Html;
using MySites.Android.ViewModels;
using MySites.Core.Entities;
using Newtonsoft.Json;


namespace MySites.Android.Views
{
	/// <summary>
	/// The activity handles orientation and screen size changes itself, so Android does not
	/// recreate it and the loaded lists and subscriptions survive rotation.
	/// </summary>
	[Activity(Theme = "@style/PageWithBackButtonTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class GroupedNewsFeedView : BaseActivity
	{
		private GroupedNewsFeedModel _viewModel;
		private StickyListHeadersListView _listView;
		private TextView _emptyListTextView;
		private GroupedNewsFeedAdapter _adapter;
		private int _selectedItemIndex;
		private IDisposable _isLoadingObserver;
		private SwipeRefreshLayout _swipeRefreshLayout;
		private IDisposable _favStateChangedHandler, _readStateChanged, _pmReadStateChanged, _rssItemShown;
		private List<FeedWithTitleModel> _feedItems;
		private List<PrivateMessage> _pmItems;
		private int _screenWidth;

		/// <summary>
		/// Sets up the bar and layout, creates the view model and starts InitUi without awaiting
		/// it. The menu is attached only in the continuation, which runs after InitUi succeeds.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetTitle(Resource.String.ActivityTitle_GroupedNewsView);

			SupportActionBar.SetLogo(Resource.Drawable.twotone_ic_home_white_24);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			SetContentView(Resource.Layout.ListViewWithSwipeRefresh);

			// The same width value goes to both the view model and the adapter.
			_screenWidth = GetPhysicalWidth(30);

			_viewModel = new GroupedNewsFeedModel(this, _screenWidth);
			RegisterDisposable(_viewModel);

			// The menu and its command are set up only after InitUi has finished well, so the
			// command exists, and on the UI thread because of the captured synchronization context.
			InitUi().ContinueWith(_ =>
			{
				SetOptionsMenu(Resource.Menu.NewsFeedViewOptions);

				RegisterCommandForMenuItem(Resource.Id.MarkAllAsReadItem, _viewModel.MarkAllAsReadCommand);
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());

			// The analytics helper is disposed right after the view is sent.
			using (var analytics = new Analytics(this))
			{
				analytics.SendView("Общая лента новостей и личных сообщений");
			}
		}

		/// <summary>
		/// Loads the data and wires the list. The order matters: the model must finish InitModel
		/// before the item lists are built, and the adapter must exist before any event
		/// subscription can notify it.
		/// </summary>
		private async Task InitUi()
		{
			_listView = FindViewById<StickyListHeadersListView>(global::Android.Resource.Id.List);

			_swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.pullToRefresh);
			// Pull-to-refresh is disabled. The listener below only clears the indicator, and the
			// spinner is driven by IsLoading.
			_swipeRefreshLayout.Enabled = false;

			_emptyListTextView = FindViewById<TextView>(Resource.Id.EmptyView);
			_emptyListTextView.Text = Resources.GetString(Resource.String.List_HasNoItems);

			_swipeRefreshLayout.SetColorScheme(Resource.Color.Primary, Resource.Color.ScreenBackgroundGray, Resource.Color.Primary, Resource.Color.ScreenBackgroundGray);

			_swipeRefreshLayout.SetOnRefreshListener(new SwipeRefreshListener(() =>
			{
				_swipeRefreshLayout.Refreshing = false;
			}));

			_isLoadingObserver = _viewModel
				.OnPropertyChanges(x => x.IsLoading)
				.Subscribe(x =>
				{
					_swipeRefreshLayout.Refreshing = x;
				});
			RegisterDisposable(_isLoadingObserver);
			

			await _viewModel.InitModel();

			_viewModel.InitEventListeners();

			// Flattens every group whose item type is FeedWithTitleModel into one list. The
			// adapter receives this same list object, so changes made through it appear after
			// NotifyDataSetChanged.
			_feedItems = _viewModel
				.Items
				.Where(x => x.GroupItemsType.FullName == typeof(FeedWithTitleModel).FullName)
				.Select(group => group.Items)
				.SelectMany(items => items.Cast<FeedWithTitleModel>())
				.ToList();

			_pmItems = _viewModel
				.Items
				.Where(x => x.GroupItemsType.FullName == typeof(PrivateMessage).FullName)
				.Select(group => group.Items)
				.SelectMany(x => x.Cast<PrivateMessage>())
				.ToList();

			_adapter = new GroupedNewsFeedAdapter(this, _viewModel.Items, 0, _listView, _feedItems, _pmItems, _screenWidth);

			InitListViewGestureListener();
			_listView.Adapter = _adapter;

			// A favorite change elsewhere in the app updates the matching feed item, redraws the
			// list and rewrites the feed file. Changes for items not in this feed are ignored.
			_favStateChangedHandler = EventsManager
				.Instance
				.FavoritedStatusChanged
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(state =>
				{
					if(state.ChangedRssItem == null) return;

					var feedItem = _feedItems.FirstOrDefault(item => item.Item.Id == state.ChangedRssItem.Id);
					if(feedItem != null)
					{
						feedItem.Item.IsInFavorites = state.ChangedRssItem.IsInFavorites;

						_adapter.NotifyDataSetChanged();

						WriteNewsFeedFile();
					}
				});

			RegisterDisposable(_favStateChangedHandler);

			// Read changes are gathered in 100 ms windows, so a burst causes one redraw and one
			// file write. Buffer also emits empty windows, and the Where drops those.
			_readStateChanged = EventsManager
				.Instance
				.RssItemReadStatusChanged
				.Buffer(TimeSpan.FromMilliseconds(100))
				.Where(x => x.Count > 0)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(changedItems =>
				{
					foreach (var changedItem in changedItems)
					{
						var feedItem = _feedItems.FirstOrDefault(x => x.Item.Id == changedItem.Id);
						if(feedItem != null)
						{
							feedItem.Item.IsRead = changedItem.IsRead;
						}
					}

					_adapter.NotifyDataSetChanged();
					WriteNewsFeedFile();
					// The mark-all command is asked to re-check its CanExecute, because the count
					// of unread items may have changed.
					_viewModel.MarkAllAsReadCommand.RaiseCanExecuteChanged();
				});

			RegisterDisposable(_readStateChanged);

			// Read changes to messages follow the same batching, but they do not rewrite the feed
			// file.
			_pmReadStateChanged = EventsManager
				.Instance
				.PrivateMessageReadStatusChanged
				.Buffer(TimeSpan.FromMilliseconds(100))
				.Where(x => x.Count > 0)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(changedItems =>
				{
					foreach (var changedItem in changedItems)
					{
						var pmItem = _pmItems.FirstOrDefault(x => x.Id == changedItem.Id);
						if(pmItem != null)
						{
							pmItem.IsRead = changedItem.IsRead;
						}
					}

					_adapter.NotifyDataSetChanged();
					_viewModel.MarkAllAsReadCommand.RaiseCanExecuteChanged();
				});

			RegisterDisposable(_pmReadStateChanged);

			_rssItemShown = EventsManager
				.Instance
				.RssItemShown
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(shownItem =>
				{
					if(shownItem == null) return;

					// Finds the shown item's index among the feed items and turns it into a row
					// position. For example, with 2 messages and feed index 4, the stored row is
					// 6.
					var selectedIndex = -1;

					foreach (var i in _feedItems)
					{
						selectedIndex++;
						if(i.Item.Id == shownItem.Id) break;
					}

					if(selectedIndex >= 0 && selectedIndex < _adapter.Count)
					{
						// The stored row is reapplied in OnPostResume when the user returns here.
						_selectedItemIndex = (selectedIndex + _pmItems.Count);

						_listView.ClearFocus();

						// Posting runs the selection after pending layout work.
						_listView.Post(() =>
						{
							_listView.SetSelectionFromTop(selectedIndex + _pmItems.Count, 0);
						});
					}
				});

			RegisterDisposable(_rssItemShown);

			_listView.ItemClick += ListViewOnItemClick;

			WriteNewsFeedFile();
		}


		/// <summary>
		/// Has a single slot, so file writes never overlap each other, and a click on a news item
		/// waits until any running write has finished.
		/// </summary>
		private readonly SemaphoreSlim _newsFeedFileSemaphore = new SemaphoreSlim(1);

		private async void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
		{
			var view = itemClickEventArgs.View;

			var clickedItemId = _adapter.GetItemIdForView(view);

			// Ids of zero or below mean the view has no item, so the click is ignored.
			if(clickedItemId <= 0) return;

		    if (view.Id == Resource.Id.PmTitleTextView)
			{
				var pm = _pmItems.FirstOrDefault(item => item.Id == clickedItemId);
				if(pm == null) return;

				NavigateTo(typeof(ReceivedMessageView), pm);
			}
			else if (view.Id == Resource.Id.NewsTitleTextView)
			{
				var feedWithTitle = _feedItems.FirstOrDefault(item => item.Item.Id == clickedItemId);
				if(feedWithTitle == null) return;

				var item = feedWithTitle.Item;

				// An empty list is passed along with the item, and IsFromNewsFeed marks where the
				// item came from.
				var serializableSingleItemInfo = new SingleItemInfo
				{
					ItemToShow = item,
					ItemsToShowList = new List<RssFeedItem>(),
					IsFromNewsFeed = true
				};

				await _newsFeedFileSemaphore.WaitAsync();

				try
				{
					NavigateTo(typeof(SingleRssItemView), serializableSingleItemInfo);
				}
				finally
				{
					_newsFeedFileSemaphore.Release();
				}
			}
		}

		/// <summary>
		/// Serializes the view model's shown items to "newsfeed" in local app data on a task.
		/// File.Create replaces any earlier file. An exception is logged and swallowed, and the
		/// semaphore is always released.
		/// </summary>
		private Task WriteNewsFeedFile()
		{
			return Task.Factory.StartNew(() =>
			{
				_newsFeedFileSemaphore.Wait();

				try
				{
					var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

					if(!Directory.Exists(folder))
					{
						Directory.CreateDirectory(folder);
					}

					var filename = Path.Combine(folder, "newsfeed");

					using (var fileStream = File.Create(filename))
					using (var streamWriter = new StreamWriter(fileStream))
					{
						var serializer = new JsonSerializer();
						serializer.Formatting = Newtonsoft.Json.Formatting.None;
						serializer.Serialize(streamWriter, _viewModel.GetShownItems());
					}
				}
				catch (Exception e)
				{
					Log.Error("", e.Message);
				}
				finally
				{
					_newsFeedFileSemaphore.Release();
				}
			});
		}

		/// <summary>
		/// Connects the touch listener's two swipe callbacks to favorite and read toggling, and
		/// subscribes to the adapter's image requests.
		/// </summary>
		private void InitListViewGestureListener()
		{
			var listViewTouchListener = new ListViewTouchListener(_listView, null,

				async wrappedView =>
				{
					var view = ((WrapperView)wrappedView).Item;

					// Messages have no favorite state, so a left-to-right swipe on a message row
					// does nothing.
					if(view.Id == Resource.Id.PmTitleTextView) return;

					var swipedItemId = _adapter.GetItemIdForView(view);
					if(swipedItemId == -1) return;

					var swipedItemModel = _feedItems.FirstOrDefault(item => item.Item.Id == swipedItemId);
					if(swipedItemModel == null) return;

					var anim = AnimationUtils.LoadAnimation(this, Resource.Animation.HorizontalSwipeLeftToRight);

					// Before Honeycomb the status change is deferred until the animation ends. The
					// handler is attached before StartAnimation below and removes itself, so it
					// runs once.
					if(Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb)
					{
						EventHandler<Animation.AnimationEndEventArgs> animOnAnimationEnd = null;
						animOnAnimationEnd = async (sender, args) =>
						{
							anim.AnimationEnd -= animOnAnimationEnd;

							await _viewModel.RevertInFavoritesStatusAsync(swipedItemModel.Item);

							_adapter.UpdateFavoritesStatus(swipedItemModel, (FeedViewHolder)view.Tag);
						};
						anim.AnimationEnd += animOnAnimationEnd;
					}
					else
					{
						await _viewModel.RevertInFavoritesStatusAsync(swipedItemModel.Item);

						_adapter.UpdateFavoritesStatus(swipedItemModel, (FeedViewHolder)view.Tag);
					}

					view.StartAnimation(anim);

					using (var analytics = new Analytics(this))
					{
						analytics.SendEvent("Общая лента новостей", "Изменения статуса 'в избранном' с помощью жеста");
					}
				},

				async wrappedView =>
				{
					// A right-to-left swipe toggles read state for either row kind. The view id
					// decides which list is searched.
					var view = ((WrapperView)wrappedView).Item;

					var swipedItemId = _adapter.GetItemIdForView(view);
					if(swipedItemId == -1) return;

					object swipedItem = null;

					var foundPm = false;
					var foundFeed = false;

					if(view.Id == Resource.Id.PmTitleTextView)
					{
						swipedItem = _pmItems.FirstOrDefault(item => item.Id == swipedItemId);
						foundPm = swipedItem != null;
					}
					else if(view.Id == Resource.Id.NewsTitleTextView)
					{
						swipedItem = _feedItems.FirstOrDefault(item => item.Item.Id == swipedItemId);
						foundFeed = swipedItem != null;
					}

					// No match in either list, or a view id that is neither row kind, ends the
					// swipe with no animation.
					if(swipedItem == null) return;

					var anim = AnimationUtils.LoadAnimation(this, Resource.Animation.HorizontalSwipeRightToLeft);

					if(Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb)
					{
						EventHandler<Animation.AnimationEndEventArgs> animOnAnimationEnd = null;
						animOnAnimationEnd = async (sender, args) =>
							{
								anim.AnimationEnd -= animOnAnimationEnd;

								if(foundFeed)
								{
									var itemModel = (FeedWithTitleModel)swipedItem;

									await _viewModel.RevertIsReadStatusAsync(itemModel.Item);

									_adapter.UpdateReadStatus(itemModel, (FeedViewHolder)view.Tag);
								}
								else if(foundPm)
								{
									await _viewModel.RevertIsReadStatusAsync((PrivateMessage)swipedItem);

									_adapter.UpdateReadStatus((PrivateMessage)swipedItem, (PrivateMessageViewHolder)view.Tag);
								}
							};
						anim.AnimationEnd += animOnAnimationEnd;
					}
					else
					{
						if(foundFeed)
						{
							var itemModel = (FeedWithTitleModel)swipedItem;

							await _viewModel.RevertIsReadStatusAsync(itemModel.Item);

							_adapter.UpdateReadStatus(itemModel, (FeedViewHolder)view.Tag);
						}
						else if(foundPm)
						{
							await _viewModel.RevertIsReadStatusAsync((PrivateMessage)swipedItem);

							_adapter.UpdateReadStatus((PrivateMessage)swipedItem, (PrivateMessageViewHolder)view.Tag);
						}
					}


					view.StartAnimation(anim);

					using (var analytics = new Analytics(this))
					{
						analytics.SendEvent("Общая лента новостей", "Изменения статуса 'прочитано' с помощью жеста");
					}
				},

				(scrolledView, firstVisibleItem, visibleItemsCount, totalItemsCount) => { });

			// Image requests are buffered in 250 ms batches and handled on the UI thread, which
			// owns the items and the rows.
			var updateImagesSubject = _adapter.UpdateBitmapSubject;
			// Batches are handled on the UI thread, which owns the items and the rows.
			RegisterDisposable(updateImagesSubject
				.Buffer(TimeSpan.FromMilliseconds(250))
				.Where(x => x != null)
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(async argsList =>
				{
					foreach (var args in argsList)
					{
						// A holder whose position has changed since the request now shows another
						// row, so its request is skipped.
						if (args.ViewHolder.Position != args.Position)
						{
							continue;
						}

						var block = args.Block;
						if (block == null)
						{
							// When no block is supplied, the row's feed item is found by removing
							// the message offset. For example, with 3 messages, position 5 reads
							// feed item 2.
							var size = _pmItems.Count;
							block = _feedItems[args.Position - size].ParsedBlocks;
						}
						
						// Linked to the downloader's shared source, so cancelling that source
						// cancels this download as well.
						var cts = CancellationTokenSource.CreateLinkedTokenSource(ImagesDownloader.Instance.TokenSource.Token);
						args.ViewHolder.TokenSource = cts;
						await HtmlToSpansConverter.DownloadForPreview(block, cts.Token, (span) =>
						{
							// The row is checked again when each span arrives, because it may have
							// been recycled during the download.
							if (args.ViewHolder.Position != args.Position)
							{
								return;
							}
							args.ViewHolder.SetDescription(span);
						});
						// The finished download's source is released, so its registration on the
						// shared token does not pile up.
						if (args.ViewHolder.TokenSource == cts)
							args.ViewHolder.TokenSource = null;
						cts.Dispose();
					}
				}));

			// The subscription above is made before Connect starts the subject emitting, so no
			// early requests are lost.
			RegisterDisposable(updateImagesSubject.Connect());

			_listView.SetOnTouchListener(listViewTouchListener);
			_listView.SetOnScrollListener(listViewTouchListener);
		}

		/// <summary>
		/// Detaches the adapter and clears its source when leaving the screen.
		/// </summary>
		public override void OnNavigatingBack()
		{
			if(_listView != null)
			{
				_listView.Adapter = null;
			}

			_adapter?.SetSource(null);

			base.OnNavigatingBack();
		}

		protected override void OnPostResume()
		{
			base.OnPostResume();
			
			// The saved row is restored only when the model holds items, so an empty list is never
			// asked to scroll.
			if (_viewModel != null && _viewModel.Items != null && _viewModel.Items.Count > 0)
			{
				_listView.SetSelectionFromTop(_selectedItemIndex, 0);
			}
		}
	}
}
