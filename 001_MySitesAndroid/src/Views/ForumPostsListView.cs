/*
 * Shows the posts of one forum topic as a paged list, taking the topic from the navigation
 * arguments and handing it to a ForumPostsListModel that owns the items and the paging commands.
 * The buttons and left or right swipes both drive the same next and previous commands, while the
 * model's loading flag and page string are mirrored into the progress indicator and page label.
 * The nested adapter binds each row, parses post HTML into spans off the UI thread, and reports
 * every bind through a subject. The activity buffers those reports and downloads images per row,
 * with a cancellation source on the holder that is cancelled when the row is recycled.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.Utils.Html;
using MySites.Android.ViewModels;
using MySites.Core.Entities;
using MySites.Core.Enums;
using Java.Lang;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Action = System.Action;
using Math = System.Math;
using Uri = Android.Net.Uri;

namespace MySites.Android.Views
{
    /// <summary>
    /// Orientation and keyboard changes do not recreate the activity, so the model, the
    /// subscriptions and the loaded pages survive rotation.
    /// </summary>
    [Activity(Theme = "@style/PageWithBackButtonTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
    public class ForumPostsListView : BaseActivity
    {
        #region vars

        private ForumPostsListModel _model;
        private IDisposable _loadingObserver, _currentPageTextObserver;

        private ListView _listView;
        private TextView _pageCountTextView;
        private ImageButton _nextButton, _prevButton;
        private ForumPostsDataAdapter _adapter;

        /// <summary>
        /// Stays null until OnCreate builds it; DispatchTouchEvent falls back to normal dispatch
        /// while it is null.
        /// </summary>
        private GestureDetector _gestureDetector;

        #endregion

        #region base

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The topic supplies the favicon, the title and the model's input.
            var forumTopic = this.GetNavigationArgs<ForumTopic>();

            SetActionBarIcon(forumTopic.FaviconUrl);

            SetTitle(forumTopic.TopicName);
            SetOptionsMenu(Resource.Menu.forum_posts_list_menu);
            SetContentView(Resource.Layout.forum_posts_list);

            _pageCountTextView = FindViewById<TextView>(Resource.Id.pagination_text);
            _nextButton = FindViewById<ImageButton>(Resource.Id.pagination_next_btn);
            _prevButton = FindViewById<ImageButton>(Resource.Id.pagination_prev_btn);
            _listView = FindViewById<ListView>(Resource.Id.forum_posts_list);
            _listView.ItemClick += ListViewOnItemClick;

            _model = new ForumPostsListModel(this, forumTopic, delegate { });
            RegisterDisposable(_model);

            RegisterCommandForMenuItem(Resource.Id.open_site_in_browser, _model.OpenInBrowserCommand);

            // The bool passed to the callback sets the button to Invisible rather than Gone, so
            // the pagination bar keeps its layout when a direction is unavailable.
            _nextButton.SetCommand(_model.NextPageCommand, null, x => { if (_nextButton != null) _nextButton.Visibility = x ? ViewStates.Visible : ViewStates.Invisible; });
            _prevButton.SetCommand(_model.PreviousPageCommand, null, x => { if (_prevButton != null) _prevButton.Visibility = x ? ViewStates.Visible : ViewStates.Invisible; });

            //загрузка
            _loadingObserver = _model.OnPropertyChanges(x => x.IsLoading)
                // ReSharper disable once RedundantTypeArgumentsOfMethod
                .ObserveOn<bool>(SynchronizationContext.Current)
                .Subscribe(x =>
                {
                    // Both the framework and the support action bar indicators are set, so
                    // whichever bar is in use shows the spinner.
                    SetProgressBarIndeterminateVisibility(x);
                    SetSupportProgressBarIndeterminateVisibility(x);
                });
            RegisterDisposable(_loadingObserver);

            //страница
            _currentPageTextObserver = _model.OnPropertyChanges(x => x.CurrentPageString)
                // ReSharper disable once RedundantTypeArgumentsOfMethod
                .ObserveOn<string>(SynchronizationContext.Current)
                .Subscribe(x => { _pageCountTextView.Text = x; });
            RegisterDisposable(_currentPageTextObserver);

            //лист
            _adapter = new ForumPostsDataAdapter(this, _model.Items, Resource.Layout.forum_posts_list_item, _listView, GetPhysicalWidth(42, 720));
            // The width passed to the adapter is computed the same way as the one later given to
            // InitList, so parsing and the model use matching widths.
            _listView.Adapter = _adapter;

            // Each read of UpdateBitmapSubject calls Publish again and returns a new connectable
            // wrapper, so it is read once; the Subscribe and the Connect below must act on this
            // same instance.
            var updateBitmapSubject = _adapter.UpdateBitmapSubject;
            // Bindings are gathered for 250 ms so fast scrolling yields one batch of image
            // downloads instead of one per row; each batch is handled on the UI thread, which
            // owns the items and the rows.
            RegisterDisposable(updateBitmapSubject
                .Buffer(TimeSpan.FromMilliseconds(250))
                .Where(x => x != null)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(async argsList =>
                {
                    // A snapshot is taken once per batch, so the index checks and lookups use a
                    // fixed list even while the awaits below let the collection change.
                    var items = _model.Items.ToList();
                    var itemsCount = items.Count;

                    foreach (var args in argsList)
                    {
                        // Reports are dropped when the position is outside the snapshot or when
                        // the holder has since been rebound to another row.
                        if (args == null || args.ViewHolder == null)
                            continue;

                        if (args.Position < 0 || args.Position >= itemsCount)
                            continue;

                        if (args.ViewHolder.Position != args.Position)
                            continue;

                        // The block captured at bind time is null when the post had not yet been
                        // parsed; the item's current ParsedBlocks is used instead.
                        var block = args.Block ?? items[args.Position].ParsedBlocks;

                        // Linking to the downloader's shared token means that cancelling either
                        // the shared source or the holder's own source, as GetCustomView does on
                        // recycle, stops this download.
                        var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(ImagesDownloader.Instance.TokenSource.Token);
                        args.ViewHolder.TokenSource = tokenSource;

                        // Downloads are awaited one at a time, so the rows of a batch are fetched
                        // in sequence.
                        await HtmlToSpansConverter
                            .DownloadForPreview(
                                block,
                                tokenSource.Token,
                                span =>
                                {
                                    // The holder is checked again on each update because the row
                                    // may have been recycled while images were downloading.
                                    if (args.ViewHolder.Position != args.Position)
                                        return;

                                    args.ViewHolder.SetText((SpannableStringBuilder)span);
                                },
                                int.MaxValue
                            );

                        // The finished download's source is released, so its registration on the
                        // shared token does not pile up.
                        if (args.ViewHolder.TokenSource == tokenSource)
                            args.ViewHolder.TokenSource = null;
                        tokenSource.Dispose();
                    }
                }));
            // Until Connect runs, the adapter's binds are not forwarded; disposing the connection
            // with the activity stops the forwarding.
            RegisterDisposable(updateBitmapSubject.Connect());

            // Swipes run the same commands as the buttons, and only when CanExecute allows, so a
            // swipe on the first or last page does nothing.
            _gestureDetector = new GestureDetector(this, new SwipeGestureDetector(
                () =>
                {
                    if (_model.NextPageCommand.CanExecute(null))
                        _model.NextPageCommand.Execute(null);
                },
                () =>
                {
                    if (_model.PreviousPageCommand.CanExecute(null))
                        _model.PreviousPageCommand.Execute(null);
                }
            ));

            var screenWidth = GetPhysicalWidth(42, 720);
            // The continuation runs on the UI thread, and after a 200 ms pause it selects the last
            // post; for example, 20 items select index 19, and an empty list stays unscrolled.
            _model.InitList(screenWidth)
                .ContinueWith(async _ =>
                {
                    await Task.Delay(200);

                    var lastIndex = _model.Items.Count - 1;
                    if (lastIndex < 0)
                        return;

                    _listView.SetSelection(lastIndex);
                }, TaskScheduler.FromCurrentSynchronizationContext());

            // The analytics object is disposed as soon as the screen view is sent.
            using (var googleAnalyticsService = new Analytics(this))
            {
                googleAnalyticsService.SendView("Список постов в теме форума");
            }
        }

        /// <summary>
        /// Opens the tapped post's DirectUrl with ACTION_VIEW and logs the URL's host; positions
        /// outside the items, and a null item, post or URL, do nothing.
        /// </summary>
        private void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            var position = itemClickEventArgs.Position;

            if (position < 0 || position >= _model.Items.Count)
                return;

            var item = _model.Items[position];
            var url = item?.Post?.DirectUrl;
            if (url != null)
            {
                var uri = Uri.Parse(url.ToString());
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
                using (var googleAnalyticsService = new Analytics(this))
                {
                    googleAnalyticsService.SendEvent("Список постов в теме форума", "Открытие форумного комментария в браузере", uri.Host);
                }
            }
        }

        /// <summary>
        /// Children still receive the event through normal dispatch, but the value returned is the
        /// gesture detector's, not the one from normal dispatch.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (_gestureDetector == null)
                return base.DispatchTouchEvent(e);
            base.DispatchTouchEvent(e);
            return _gestureDetector.OnTouchEvent(e);
        }

        /// <summary>
        /// The adapter is detached and its source cleared before leaving, so the list stops binding
        /// rows to the model's items.
        /// </summary>
        public override void OnNavigatingBack()
        {
            if (_listView != null)
                _listView.Adapter = null;

            _adapter?.SetSource(null);

            base.OnNavigatingBack();
        }

        #endregion

        #region adapter

        /// <summary>
        /// Binds ForumPostModel items to rows, caches parsed HTML on each item, and reports every
        /// bind through a subject for the image pass.
        /// </summary>
        private class ForumPostsDataAdapter : BaseListViewAdapter<ForumPostModel, ForumPostsDataAdapter.ViewHolder>
        {
            private readonly string _lng;
            private readonly int _screenWidth;
            /// <summary>
            /// Small maps to a 0.75 scale and Large to 1.25; any other size leaves this null, and
            /// then no scaling span is applied.
            /// </summary>
            private RelativeSizeSpan _relativeSizeSpan;

            public IConnectableObservable<UpdateImgArgs> UpdateBitmapSubject => _updateBitmapSubject.Publish();

            private readonly Subject<UpdateImgArgs> _updateBitmapSubject = new Subject<UpdateImgArgs>();

            public ForumPostsDataAdapter(Context context, ObservableCollection<ForumPostModel> items, int itemLayoutId, ListView listView, int screenWidth) : base(context, items, itemLayoutId, listView)
            {
                var appSettingsManager = new AppSettingsManager(context);
                _lng = appSettingsManager.ApplicationLanguage;
                switch (appSettingsManager.FontSize)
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

            /// <summary>
            /// The post id serves as the row id, which is also what the holder stores as ItemId to
            /// find its post later.
            /// </summary>
            public override long GetItemId(int position)
            {
                return _items[position].Post.PostId;
            }

            /// <summary>
            /// Sets the header at once, for example "#12 " followed by the author name. An unparsed
            /// post is parsed on the thread pool and the result is cached on the item, while a
            /// cached result is set directly.
            /// </summary>
            private void UpdateViewHolder(ForumPostModel item, ViewHolder viewHolder, int position)
            {
                viewHolder.ItemId = item.Post.PostId;

                var author = $"#{item.Post.PostNumber} {item.Post.AuthorName}";

                viewHolder.SetAuthor(author);
                viewHolder.SetDate(item.Post.PostDateTime);

                if (item.ParsedBlocks == null)
                {
                    //парсинг html
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        var parsedBlocks = HtmlToSpansConverter.FromHtml(item.Post.PostMessage, _screenWidth, true, item.HostName);

                        // One span over the whole text scales every character by the chosen font
                        // factor.
                        if (_relativeSizeSpan != null)
                            parsedBlocks.SetSpan(_relativeSizeSpan, 0, parsedBlocks.Length(), SpanTypes.ExclusiveExclusive);

                        // The result is cached before the UI update, so later binds and the image
                        // pass reuse it instead of parsing again.
                        item.ParsedBlocks = parsedBlocks;

                        //в UI т.к. происходит прорисовка вью, работающая с UI
                        Application.SynchronizationContext.Send(__ =>
                        {
                            if (position != -1)
                            {
                                if (viewHolder.Position != position)
                                    return;
                            }

                            viewHolder.SetText(item.ParsedBlocks);
                        }, null);
                    });
                }
                else
                {
                    viewHolder.SetText(item.ParsedBlocks);
                }

                viewHolder.ItemId = item.Post.PostId;
            }

            /// <summary>
            /// Finds the block of the post the holder last showed, by ItemId, and releases its
            /// images; nothing happens when no post has that id or it was never parsed.
            /// </summary>
            private void CleanupFeedViewHolder(ViewHolder viewHolder)
            {
                var block = _items
                    .Where(x => x.Post.PostId == viewHolder.ItemId)
                    .Select(x => x.ParsedBlocks)
                    .FirstOrDefault();

                if (block != null)
                    HtmlToSpansConverter.CleanupImages(block);
            }

            /// <summary>
            /// Returns the post whose id matches the holder in the view's Tag, or null when none
            /// does.
            /// </summary>
            public ForumPostModel GetItemForView(View view)
            {
                var holder = (ViewHolder)view.Tag;
                return _items.FirstOrDefault(x => x.Post.PostId == holder.ItemId);
            }

            protected override View GetCustomView(int position, View convertView, ViewGroup parent)
            {
                // Read before binding, so on the first bind of an unparsed post this is null and
                // the image pass falls back to the item.
                var block = _items[position].ParsedBlocks;

                ViewHolder viewHolder;
                if (convertView == null)
                {
                    var inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                    convertView = inflater.Inflate(_itemLayoutId, null);
                    viewHolder = GenerateHolder(convertView);
                    convertView.Tag = viewHolder;
                }
                else
                {
                    viewHolder = (ViewHolder)convertView.Tag;

                    // A reused view now showing a different row cancels its pending download and
                    // releases the old post's images before rebinding.
                    if (viewHolder.Position != position)
                    {
                        viewHolder.TokenSource?.Cancel();
                        viewHolder.TokenSource = null;

                        CleanupFeedViewHolder(viewHolder);
                    }
                }

                // Position is set before binding, because the parse callback and the image
                // callbacks compare against it to detect recycling.
                viewHolder.Position = position;

                var item = _items[position];
                UpdateViewHolder(item, viewHolder, position);

                // Every bind, new or reused, queues an image request.
                _updateBitmapSubject.OnNext(new UpdateImgArgs(viewHolder, position, block));

                return convertView;
            }

            /// <summary>
            /// Rebinds a holder for an item given without its position; the position is looked up
            /// with IndexOf, and a missing list, items, item, holder or unknown item returns
            /// without change.
            /// </summary>
            public override void UpdateViewHolder(ForumPostModel item, ViewHolder viewHolder)
            {
                if (_listView == null)
                    return;

                if (_items == null)
                    return;

                if (item == null)
                    return;

                if (viewHolder == null)
                    return;

                var position = _items.IndexOf(item);
                if (position < 0)
                    return;

                UpdateViewHolder(item, viewHolder, position);
            }

            #region view holder

            /// <summary>
            /// Holds one row's views, plus the position, post id and download source that the
            /// adapter and the image pass use to detect reuse.
            /// </summary>
            public class ViewHolder : ListItemViewHolder
            {
                private readonly string _lng;

                private TextView _postAuthor;
                private TextView _postDate;
                private TextView _postText;

                private int _itemId;

                private int _position;
                /// <summary>
                /// Set by the image pass for the current download, cancelled and cleared by
                /// GetCustomView when the row is reused.
                /// </summary>
                private CancellationTokenSource _cancellationTokenSource;

                private readonly RelativeSizeSpan _relativeSizeSpan;

                public ViewHolder(View view, string lng, RelativeSizeSpan relativeSizeSpan) : base(view)
                {
                    _lng = lng;
                    _relativeSizeSpan = relativeSizeSpan;

                    _postAuthor = view.FindViewById<TextView>(Resource.Id.forum_posts_item_author);
                    _postDate = view.FindViewById<TextView>(Resource.Id.forum_posts_item_date);
                    _postText = view.FindViewById<TextView>(Resource.Id.forum_posts_item_text);
                }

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

                public int ItemId
                {
                    get { return _itemId; }
                    set { _itemId = value; }
                }

                public void SetAuthor(string author)
                {
                    _postAuthor.Text = author;
                }

                public void SetDate(DateTime postDateTime)
                {
                    // The date is formatted for the app's language setting.
                    _postDate.Text = postDateTime.ToShortString(_lng);
                }

                public void SetText(SpannableStringBuilder parsedBlocks)
                {
                    _postText.TextFormatted = parsedBlocks;
                }
            }

            #endregion

            /// <summary>
            /// Captures a bind as it was: the holder, the position it was bound to, and the parsed
            /// block at that moment, which may be null. The image pass compares this position
            /// against the holder's current one.
            /// </summary>
            internal class UpdateImgArgs
            {
                private ViewHolder feedItemViewHolder;
                private int position;
                private SpannableStringBuilder block;

                public UpdateImgArgs(ViewHolder feedViewHolder, int position, SpannableStringBuilder block)
                {
                    feedItemViewHolder = feedViewHolder;
                    this.position = position;
                    this.block = block;
                }

                public ViewHolder ViewHolder => feedItemViewHolder;

                public int Position => position;

                public SpannableStringBuilder Block => block;
            }
        }

        #endregion
    }
}
