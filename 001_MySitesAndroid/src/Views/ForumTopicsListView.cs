/*
 * Shows the topics of one forum feed as a list: the feed arrives through navigation arguments, a
 * model loads and updates the topics, and a nested adapter binds each topic to a row through a
 * ViewHolder. The model reports changes through a callback that is posted to the UI thread and
 * refreshes the adapter. Pull-to-refresh runs the model's refresh command, a horizontal swipe on a
 * row flips its read state, and scrolling to the last row pages in more topics. Tapping a row
 * opens its posts. Going back detaches the adapter and stops further paging.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.ViewModels;
using MySites.Core.Entities;
using MySites.Core.Enums;

namespace MySites.Android.Views
{
    /// <summary>
    /// Declaring orientation and screen size changes means rotation does not recreate the activity,
    /// so OnCreate and the model's initial load do not run again on rotation.
    /// </summary>
    [Activity(Theme = "@style/PageWithBackButtonTheme", 
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)
    ]
    public class ForumTopicsListView : BaseActivity
    {
        #region Constructors and public methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetOptionsMenu(Resource.Menu.ForumTopicsListMenu, false);

            // The feed's favicon is kept in a field because each topic opened later gets it copied
            // in before navigation.
            var rssFeed = this.GetNavigationArgs<RssFeed>();
            _faviconUrl = rssFeed.FaviconUrl;

            SetActionBarIcon(_faviconUrl);
            SetTitle(rssFeed.FeedTitle);

            // Сетим лайаут
            SetContentView(Resource.Layout.ForumTopicsList);

            // Инициализируем основные контролы
            _listView = FindViewById<ListView>(global::Android.Resource.Id.List);
            var inflater = (LayoutInflater) GetSystemService(LayoutInflaterService);
            // The footer is inflated with no parent and added before the adapter is set, because
            // older Android versions require footers to be added before the adapter is assigned.
            _footerView = inflater.Inflate(Resource.Layout.ListProgressIndicator, null, false);
            _listView.AddFooterView(_footerView);

            // Инициализируем модель
            _forumTopicsListModel = new ForumTopicsListModel(this, rssFeed, () =>
            {
                // The model may call back from a background thread, so the adapter update is
                // posted to the application's UI context; the callback reads the _adapter field
                // when it runs, not when the lambda is created.
                Application.SynchronizationContext.Post(_ =>
                {
                    _adapter.NotifyDataSetChanged();
                    // The per-row pass below runs only when the adapter and the model report the
                    // same number of items.
                    if (_adapter.Count != _forumTopicsListModel.Items.Count) return;

                    // Считаем первые вьюхи для перечитывания их тем
                    for (int i = 0; i < _forumTopicsListModel.Items.Count; i++)
                    {
                        _adapter.GetItem(i);
                    }
                }, null);
            });
            RegisterDisposable(_forumTopicsListModel);

            // Инициализируем свайп-рефреш лайаут
            _swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.SwipeRefreshLayout);
            _swipeRefreshLayout.SetColorScheme(
                Resource.Color.refresh_progress_1,
                Resource.Color.refresh_progress_2,
                Resource.Color.refresh_progress_1,
                Resource.Color.refresh_progress_2);

            // If the refresh command cannot run, the spinner the gesture started is switched off
            // here; otherwise the IsLoading subscription below turns it off when loading ends.
            _swipeRefreshLayout.SetOnRefreshListener(new SwipeRefreshListener(() =>
            {
                if (_forumTopicsListModel.RefreshCommand.CanExecute(null))
                    _forumTopicsListModel.RefreshCommand.Execute(null);
                else
                    _swipeRefreshLayout.Refreshing = false;
            }));

            // SynchronizationContext.Current is captured in OnCreate, so the spinner is always set
            // on the UI thread whatever thread raised the property change.
            _loadingObserver = _forumTopicsListModel
                .OnPropertyChanges(x => x.IsLoading)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => _swipeRefreshLayout.Refreshing = x);
            RegisterDisposable(_loadingObserver);

            // Инициализируем адаптер
            _adapter = new ForumTopicsListAdapter(
                this,
                _forumTopicsListModel.Items,
                Resource.Layout.ForumTopicsListItem,
                _listView);
            _listView.Adapter = _adapter;

            // Клики по элементам списка
            var touchListener = new ListViewTouchListener(_listView,
                _swipeRefreshLayout,
                view =>
                {
                }, view =>
                {
                    // Returns null when the swiped view has no holder or no topic matches its post
                    // id; the gesture then does nothing.
                    var swipedItem = _adapter.GetItemForView(view);
                    if (swipedItem == null) return;

                    var anim = AnimationUtils.LoadAnimation(this, Resource.Animation.dynamic_list_item_delete);

                    // Before Honeycomb the read state is flipped only when the delete animation
                    // ends; from Honeycomb on it is flipped at once and the animation plays on the
                    // view.
                    if (Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb)
                    {
                        // Нам нужно подождать, когда анимация завершится, потом уже убирать.
                        EventHandler<Animation.AnimationEndEventArgs> animOnAnimationEnd = null;
                        animOnAnimationEnd = (sender, args) =>
                        {
                            // The handler removes itself first, so the state is flipped once per
                            // swipe even if the same animation object fires again.
                            anim.AnimationEnd -= animOnAnimationEnd;
                            _forumTopicsListModel.SetIsReadStateForTopic(swipedItem, !swipedItem.IsRead);
                        };
                        anim.AnimationEnd += animOnAnimationEnd;
                    }
                    else
                    {
                        _forumTopicsListModel.SetIsReadStateForTopic(swipedItem, !swipedItem.IsRead);
                    }
                    view.StartAnimation(anim);
                    using (var analytics = new Analytics(this))
                    {
                        analytics.SendEvent("Список тем форума", "Отметка темы форума прочитанной с помощью жеста");
                    }
                }, (view, firstVisibleItem, visibleItemCount, totalItemCount) =>
                {
                    // After going back the adapter is detached, so scroll events must not start a
                    // new page load.
                    if (_navigatingBack) return;
                    // With firstVisibleItem 10, visibleItemCount 5 and totalItemCount 15, the last
                    // row is on screen and a new page is requested.
                    if (firstVisibleItem + visibleItemCount == totalItemCount)
                    {
                        // Checking IsLoading keeps repeated scroll events from starting
                        // overlapping page loads.
                        if (!_forumTopicsListModel.IsLoading)
                        {
                            _forumTopicsListModel.LoadMoreItemsAsync().ContinueWith(loadMoreItemsTask =>
                            {
                                // A page with zero new topics means the list is complete, so the
                                // progress footer is removed; the continuation runs on the UI
                                // context because it changes the view.
                                if (loadMoreItemsTask.Result == 0)
                                {
                                    _listView.RemoveFooterView(_footerView);
                                }
                            }, TaskScheduler.FromCurrentSynchronizationContext());
                        }
                    }
                });

            _listView.SetOnTouchListener(touchListener);
            _listView.SetOnScrollListener(touchListener);

            // Дёргаем модель, чтобы она инициализировала список и отобразила его
            _forumTopicsListModel.InitList().ContinueWith(x =>
            {
                // Menu commands are bound only after the initial list load completes, on the UI
                // thread, so the items are not wired to a model that has not loaded yet.
                RegisterCommandForMenuItem(Resource.Id.MenuItemReload, _forumTopicsListModel.RefreshCommand, false);
                RegisterCommandForMenuItem(Resource.Id.MenuItemMarkAllAsRead, _forumTopicsListModel.MarkAllAsReadCommand, false);
                RegisterCommandForMenuItem(Resource.Id.MenuItemForumSettings, _forumTopicsListModel.ForumSettingsCommand, false);
            }, TaskScheduler.FromCurrentSynchronizationContext());

            _listView.ItemClick += ListViewOnItemClick;

            using (var analytics = new Analytics(this))
            {
                analytics.SendView("Список тем форума");
            }
        }

        void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            // The position also counts the footer row, which is at index Items.Count or beyond.
            var index = itemClickEventArgs.Position;

            // ignore footer on Honeycomb+
            if (index < 0 || index >= _forumTopicsListModel.Items.Count)
                return;

            var forumTopic = _forumTopicsListModel.Items[index];
            // The feed's favicon is stamped on the topic so the posts screen receives it with the
            // navigation argument.
            forumTopic.FaviconUrl = _faviconUrl;
            NavigateTo(typeof(ForumPostsListView), forumTopic);
            // The topic is marked read after navigation starts, so returning shows it in the read
            // colour.
            _forumTopicsListModel.SetIsReadStateForTopic(forumTopic, true);
        }

        public override void OnNavigatingBack()
        {
            // Set before detaching the adapter so the scroll callback ignores events raised while
            // the list is torn down.
            _navigatingBack = true;
            if (_listView != null)
            {
                _listView.Adapter = null;
            }
            if (_adapter != null)
            {
                // Clearing the source after the list drops the adapter leaves the adapter with no
                // topic collection.
                _adapter.SetSource(null);
            }
            base.OnNavigatingBack();
        }
        #endregion

        #region Private fields

        // Модель
        private ForumTopicsListModel _forumTopicsListModel;
        private View _footerView;
        private ListView _listView;
        private ForumTopicsListAdapter _adapter;
        private IDisposable _loadingObserver;
        private Uri _faviconUrl;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private bool _navigatingBack;

        #endregion

        #region Private classes

        /// <summary>
        /// Binds ForumTopic items to rows, using the last post id as the row id and as the key for
        /// finding the topic behind a view.
        /// </summary>
        private class ForumTopicsListAdapter : BaseListViewAdapter<ForumTopic, ForumTopicsListAdapter.ViewHolder>
        {
            private readonly string _lng;
            private readonly global::Android.Text.Style.RelativeSizeSpan _relativeSizeSpan;

            public ForumTopicsListAdapter(global::Android.Content.Context context, System.Collections.ObjectModel.ObservableCollection<ForumTopic> items, int itemLayoutId, ListView listView)
                : base(context, items, itemLayoutId, listView)
            {
                var appSettings = new AppSettingsManager(context);
                _lng = appSettings.ApplicationLanguage;
                // Only Small and Large set a scaling span; for any other size the span stays null
                // and rows keep the layout's text sizes.
                switch (appSettings.FontSize)
                {
                    case StoryFontSize.Small:
                        _relativeSizeSpan = new global::Android.Text.Style.RelativeSizeSpan(0.75f);
                        break;
                    case StoryFontSize.Large:
                        _relativeSizeSpan = new global::Android.Text.Style.RelativeSizeSpan(1.25f);
                        break;
                }
            }

            protected override ViewHolder GenerateHolder(View view)
            {
                // Every holder shares the adapter's one span instance, which may be null.
                return new ViewHolder(view, _relativeSizeSpan);
            }

            public override long GetItemId(int position)
            {
                // The id comes from the topic's last post, so it stays with the topic rather than
                // with its position in the list.
                return _items[position].LastPostId;
            }

            public override void UpdateViewHolder(ForumTopic item, ViewHolder viewHolder)
            {
                viewHolder.SetReadState(item.IsRead);
                viewHolder.SetTopicTitle(item.TopicName);
                viewHolder.SetTopicDescription(item.TopicDescription);
                viewHolder.SetForumName(item.ForumName);
                viewHolder.SetRepliesCount(item.RepliesCount);
                viewHolder.SetReplyDate(item.LastPostDateTime, _lng);
                viewHolder.SetReplyAuthor(item.LastPostAuthor);
                viewHolder.SetId(item.LastPostId);
            }

            public ForumTopic GetItemForView(View view)
            {
                // The holder is read from the view's Tag; a view without one yields null.
                var holder = (ViewHolder) view.Tag;

                if (holder != null)
                {
                    // Matches by the holder's stored post id; if two topics share an id, the first
                    // in the list is returned.
                    return _items
                        .FirstOrDefault(x => x.LastPostId == holder.LastPostId);
                }
                return null;
            }

            /// <summary>
            /// Caches the row's text views and the last post id of the topic last bound to it, so a
            /// swiped view can be mapped back to its topic.
            /// </summary>
            internal class ViewHolder : ListItemViewHolder
            {
                private readonly global::Android.Text.Style.RelativeSizeSpan _relativeSizeSpan;
                private readonly TextView _forumTopicTitle;
                private readonly TextView _forumTopicDescription;
                private readonly TextView _forumName;
                private readonly TextView _repliesCount;
                private readonly TextView _lastReplyDate;
                private readonly TextView _lastReplyAuthor;
                private int _lastPostId;

                protected internal ViewHolder(View view, global::Android.Text.Style.RelativeSizeSpan relativeSizeSpan)
                    : base(view)
                {
                    _relativeSizeSpan = relativeSizeSpan;
                    _forumTopicTitle = view.FindViewById<TextView>(Resource.Id.ForumTopicTitle);
                    _forumTopicDescription = view.FindViewById<TextView>(Resource.Id.ForumTopicDescription);
                    _forumName = view.FindViewById<TextView>(Resource.Id.ForumName);
                    _repliesCount = view.FindViewById<TextView>(Resource.Id.RepliesCount);
                    _lastReplyDate = view.FindViewById<TextView>(Resource.Id.LastReplyDate);
                    _lastReplyAuthor = view.FindViewById<TextView>(Resource.Id.LastReplyAuthor);

                    // Сетим размер шрифта
                    if (_relativeSizeSpan != null)
                    {
                        // The row layout's root must be a RelativeLayout for this cast to succeed.
                        var rlCount = ((RelativeLayout) view).ChildCount;
                        for (var i = 0; i < rlCount; i++)
                        {
                            var tv = ((RelativeLayout) view).GetChildAt(i) as TextView;
                            // Children that are not TextViews give null here and are skipped, as
                            // are text views with blank layout text.
                            if (string.IsNullOrWhiteSpace(tv?.Text)) continue;
                            var spannable = new global::Android.Text.SpannableStringBuilder(tv.Text);
                            spannable.SetSpan(
                                _relativeSizeSpan,
                                0,
                                spannable.Length(),
                                global::Android.Text.SpanTypes.ExclusiveExclusive);
                            // Scaling the layout's own text makes labels that are never rebound
                            // follow the chosen font size too.
                            tv.TextFormatted = spannable;
                        }
                    }
                }

                /// <summary>
                /// Holds zero until SetId runs during binding, and changes whenever the row is
                /// reused for another topic.
                /// </summary>
                public int LastPostId => _lastPostId;

                public void SetTopicTitle(string title)
                {
                    _forumTopicTitle.SetTextWithRelativeSize(title, _relativeSizeSpan);
                }

                public void SetReadState(bool isRead)
                {
                    // Only the title's colour shows whether a topic has been read.
                    _forumTopicTitle.SetTextColor(isRead ? Constants.ReadColor : Constants.UnreadColor);
                }

                public void SetTopicDescription(string description)
                {
                    // A blank description collapses its row space with Gone rather than leaving an
                    // empty gap.
                    _forumTopicDescription.Visibility = string.IsNullOrWhiteSpace(description) ? ViewStates.Gone : ViewStates.Visible;
                    _forumTopicDescription.SetTextWithRelativeSize(description, _relativeSizeSpan);
                }

                public void SetRepliesCount(int repliesCount)
                {
                    // Invariant culture keeps the count's digits the same whatever the device
                    // locale.
                    _repliesCount.SetTextWithRelativeSize(repliesCount.ToString(CultureInfo.InvariantCulture), _relativeSizeSpan);
                }

                public void SetReplyDate(DateTime lastPostDateTime, string lng)
                {
                    // The date text is formatted for the app's language setting, which the adapter
                    // read once when it was constructed.
                    _lastReplyDate.SetTextWithRelativeSize(lastPostDateTime.ToLongString(lng), _relativeSizeSpan);
                }

                public void SetReplyAuthor(string lastPostAuthor)
                {
                    _lastReplyAuthor.SetTextWithRelativeSize(lastPostAuthor, _relativeSizeSpan);
                }

                public void SetForumName(string forumName)
                {
                    _forumName.SetTextWithRelativeSize(forumName, _relativeSizeSpan);
                }

                public void SetId(int lastPostId)
                {
                    // Called last in UpdateViewHolder, so GetItemForView finds the topic currently
                    // shown in this row.
                    _lastPostId = lastPostId;
                }
            }
        }
        #endregion
    }
}
