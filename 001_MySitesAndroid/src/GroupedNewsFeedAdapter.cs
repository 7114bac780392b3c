/*
 * Feeds a sticky-header list from groups of items, each group with a title and a favicon,
 * flattened into one run of positions. The constructor counts all items and records each group's
 * cumulative end position, and the header methods and in-place header refresh use these to map a
 * position to its group. GetView walks the groups to find the item at a position and binds it to
 * either a feed-row or a private-message-row holder, reusing a convert view only if its root id
 * matches. Feed descriptions are parsed from HTML on the thread pool once and cached on the model.
 * Each feed bind is also pushed through UpdateBitmapSubject.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MySites.Android.CustomControls.StickyHeadersListView;
using MySites.Android.Utils;
using MySites.Android.Utils.Html;
using MySites.Android.ViewModels;
using MySites.Android.ViewModels.GroupedNewsFeedModel;
using MySites.Core.Entities;
using MySites.Core.Enums;
using String = System.String;

namespace MySites.Android
{
    internal class GroupedNewsFeedAdapter : BaseListViewAdapter<IGroupedItems, GroupedNewsFeedAdapter.ViewHolder>, IStickyHeadersAdapter
    {
        private readonly string _lng;
        /// <summary>
        /// Total items across all groups, computed only in the constructor; later changes to group
        /// contents do not change it.
        /// </summary>
        private readonly int _count;
        /// <summary>
        /// Exclusive end position of each group. For example, groups of 3, 2 and 4 items give [3,
        /// 5, 9]: positions 0-2 are group 0, 3-4 group 1 and 5-8 group 2.
        /// </summary>
        private readonly List<int> _headerPositions;
        private readonly string _from;
        /// <summary>
        /// GetView indexes this list with position minus _pmItems.Count. That only lines up when
        /// private messages take the first positions and the feed items follow in this same order.
        /// </summary>
        private readonly List<FeedWithTitleModel> _feedItems;
        private readonly List<PrivateMessage> _pmItems;
        private readonly int _screenWidth;
        private StoryFontSize _fontSize;
        /// <summary>
        /// Null unless the font size setting is Small or Large, in which case text is set without a
        /// span at normal size.
        /// </summary>
        private RelativeSizeSpan _relativeSizeSpan;

        /// <summary>
        /// Only a favicon change triggers work here: the on-screen header for the sender's group is
        /// redrawn in place, then the list is told its data changed.
        /// </summary>
        protected override void ItemPropertyChanged(IGroupedItems sender, String propertyName)
        {
            if (propertyName == "FaviconBitmapImage")
            {
                UpdateHeaderViewHolder(sender);
                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Receives one UpdateImgArgs per feed row bound in GetView.
        /// </summary>
        private readonly Subject<UpdateImgArgs> _updateBitmapSubject = new Subject<UpdateImgArgs>();

        public GroupedNewsFeedAdapter(Context context, ObservableCollection<IGroupedItems> items, int itemLayoutId, ListView listView, List<FeedWithTitleModel> feedItems, List<PrivateMessage> pmItems, int screenWidth)
            : base(context, items, itemLayoutId, listView)
        {
            _feedItems = feedItems;
            _pmItems = pmItems;
            _screenWidth = screenWidth;

            var settings = new AppSettingsManager(context);
            _lng = settings.ApplicationLanguage;
            var fontSize = settings.FontSize;
            // Small maps to 0.75 and Large to 1.25 of the normal size. Any other value leaves
            // _relativeSizeSpan null.
            switch (fontSize)
            {
                case StoryFontSize.Small:
                    _relativeSizeSpan = new RelativeSizeSpan(0.75f);
                    break;
                case StoryFontSize.Large:
                    _relativeSizeSpan = new RelativeSizeSpan(1.25f);
                    break;
            }
            
            // Prefix shown before the sender's name in private message rows.
            _from = context.Resources.GetString(Resource.String.fromUser_part);
            _count = 0;
            foreach (var item in _items)
            {
                _count += item.Items.Count;
            }

            _headerPositions = new List<int>();
            int offSet = 0;
            foreach (var item in _items)
            {
                offSet += item.Items.Count;
                _headerPositions.Add(offSet);
            }
        }

        /// <summary>
        /// The id is the position itself, so ids do not follow an item if the data changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return _count; }
        }

        internal class ViewHolder : ListItemViewHolder
        {
            protected ViewHolder(View view, string lng)
                : base(view)
            {

            }
        }


        /// <summary>
        /// Every get returns a new connectable wrapper. Subscribers receive nothing until Connect
        /// is called on that instance, and values pushed earlier are lost because a plain Subject
        /// does not replay.
        /// </summary>
        public IConnectableObservable<UpdateImgArgs> UpdateBitmapSubject
        {
            get { return _updateBitmapSubject.Publish(); }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (_items == null)
            {
                return convertView;
            }

            // Positions outside 0..Count-1 return null instead of a view.
            if (position < 0 || position > Count - 1)
            {
                return null;
            }
            int offset = 0;
            FeedWithTitleModel feedItem = null;
            PrivateMessage pmItem = null;

            //get item from collection
            foreach (var item in _items)
            {
                foreach (var obj in item.Items)
                {
                    if (offset == position)
                    {
                        feedItem = obj as FeedWithTitleModel;
                        pmItem = obj as PrivateMessage;
                        break;
                    }
                    offset++;
                }
                if (feedItem != null)
                {
                    break;
                }
                if (pmItem != null)
                {
                    break;
                }
            }

            //handle items
            if (feedItem != null)
            {
                FeedViewHolder holder;
                SpannableStringBuilder parsedBlocks = null;
                
                // The list mixes two layouts, so a convert view is reused only when its root is
                // the feed layout; otherwise a new one is inflated and its holder stored in Tag.
                if (convertView == null || convertView.Id != Resource.Id.news_item_root)
                {
                    convertView = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.news_item, null);
                    holder = new FeedViewHolder(convertView, _lng, _relativeSizeSpan);
                    convertView.Tag = holder;
                }
                else
                {
                    // Cached blocks are read only for a recycled view, so a freshly inflated view
                    // reports null blocks in its UpdateImgArgs.
                    parsedBlocks = _feedItems[position - _pmItems.Count].ParsedBlocks;
                    holder = (FeedViewHolder) convertView.Tag;
                    // The recycled holder showed another row. Its pending token is cancelled, and
                    // the images of the previous item's parsed blocks are cleaned up; the holder's
                    // ItemId still names the old item at this point.
                    if (holder.Position != position)
                    {
                        holder.TokenSource?.Cancel();
                        holder.TokenSource = null;
                        CleanupFeedViewHolder(holder);
                    }
                }
                // Set before UpdateFeedViewHolder so its background callback compares against this
                // new position.
                holder.Position = position;
                UpdateFeedViewHolder(feedItem, holder, position, _relativeSizeSpan);
                _updateBitmapSubject.OnNext(new UpdateImgArgs(holder, position, parsedBlocks));
            }
            else if (pmItem != null)
            {
                PrivateMessageViewHolder holder;
                // Same layout-matching rule as for feed rows, using the private message layout's
                // root id.
                if (convertView == null || convertView.Id != Resource.Id.main_root)
                {
                    convertView = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.privatemessage_item, null);
                    convertView.Tag = (holder = new PrivateMessageViewHolder(convertView, _lng, _from, _relativeSizeSpan));
                }
                else
                {
                    holder = (PrivateMessageViewHolder)convertView.Tag;
                }

                UpdatePmViewHolder(pmItem, holder);
            }
            return convertView;
        }

        internal void CleanupFeedViewHolder(FeedViewHolder feedViewHolder)
        {
            // Finds the parsed blocks of the item the holder last showed. Returns when no feed
            // item matches or its blocks are not parsed yet.
            var block = _feedItems.Where(x => x.Item.Id == feedViewHolder.ItemId).Select(x => x.ParsedBlocks).FirstOrDefault();
            if (block == null)
            {
                return;
            }
            HtmlToSpansConverter.CleanupImages(block);
        }
        
        public void UpdatePmViewHolder(PrivateMessage item, PrivateMessageViewHolder viewHolder)
        {
            viewHolder.SetReadStatus(item.IsRead);
            viewHolder.SetSubject(item.Subject);
            viewHolder.SetAuthor(item.MessageUserName);
            viewHolder.SetPubDate(item.MessageDate);

            viewHolder.ItemId = item.Id;
        }

        /// <summary>
        /// A position of -1 makes the description be set unconditionally when parsing finishes. Any
        /// other value sets it only if the holder still shows that position.
        /// </summary>
        public void UpdateFeedViewHolder(FeedWithTitleModel feedModel, FeedViewHolder feedViewHolder, int position = -1, RelativeSizeSpan fontSizeSpan = null)
        {
            feedViewHolder.SetHeaderInfo(feedModel.Item, feedModel.FeedTitle);
            // Each bind while ParsedBlocks is still null queues another parse. Until one finishes,
            // the description keeps whatever text the holder already had.
            if (feedModel.ParsedBlocks == null)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    var res = HtmlToSpansConverter.FromHtml(feedModel.Item.Description, _screenWidth, true, feedModel.Item.Host, 1);
                    if (fontSizeSpan != null)
                    {
                        // The font span covers the whole parsed text, from 0 to its length.
                        res.SetSpan(fontSizeSpan, 0, res.Length(), SpanTypes.ExclusiveExclusive);
                    }
                    feedModel.ParsedBlocks = res;
                    // Send blocks the worker thread until the application's synchronization
                    // context has run the update.
                    Application.SynchronizationContext.Send(__ =>
                    {
                        if (position != -1)
                        {
                            // Skips the update if the holder was recycled for another row while
                            // parsing.
                            if (feedViewHolder.Position == position)
                            {
                                feedViewHolder.SetDescription(feedModel.ParsedBlocks);
                            }
                        }
                        else
                        {
                            feedViewHolder.SetDescription(feedModel.ParsedBlocks);
                        }
                    }, null);
                });
            }
            else
            {
                feedViewHolder.SetDescription(feedModel.ParsedBlocks);
            }

            // Set synchronously, so CleanupFeedViewHolder and GetItemIdForView see the new item
            // even while a parse is pending.
            feedViewHolder.ItemId = feedModel.Item.Id;
        }

        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            // The group index comes from the cumulative end positions and is cast to int to index
            // _items.
            long groupIndex = GetGroupIndexForItemPosition(position);
            var group = _items[(int)groupIndex];
            HeaderViewHolder holder;

            if (convertView == null)
            {
                convertView = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.feed_group_row, null);
                holder = new HeaderViewHolder(convertView, _relativeSizeSpan);
                convertView.Tag = holder;
            }
            else
            {
                holder = (HeaderViewHolder)convertView.Tag;
            }

            UpdateHeaderViewHolder(group, holder);
            return convertView;
        }

        private void UpdateHeaderViewHolder(IGroupedItems group, HeaderViewHolder viewHolder)
        {
            viewHolder.SetFaviconImage(group.FaviconBitmapImage);
            viewHolder.SetSiteDisplayName(group.Title);
        }

        /// <summary>
        /// Refreshes a visible group's header without rebinding the list. It returns silently if
        /// the list or items are missing, the group is not found, the child at the computed index
        /// is not a WrapperView, or that child has no header.
        /// </summary>
        private void UpdateHeaderViewHolder(IGroupedItems group)
        {
            if (_listView == null)
            {
                return; 
            }
            if (_items == null)
            {
                return;
            }
            var firstVisiblePosition = _listView.FirstVisiblePosition;
            var index = _items.IndexOf(group);
            if (index >= 0)
            {
                // The child index is the position of the group's first item (the previous group's
                // end) minus the first visible position.
                var child = _listView.GetChildAt((index == 0 ? 0 : _headerPositions[index - 1]) - firstVisiblePosition) as WrapperView;
                if (child == null)
                {
                    return;
                }
                if (!child.HasHeader)
                    return;
                var holder = child.Header.Tag as HeaderViewHolder;
                Application.SynchronizationContext.Send(
                    _ => UpdateHeaderViewHolder(group, holder),
                    null);
            }
        }
        /// <summary>
        /// The header id is the group index, so every item in a group shares one header.
        /// </summary>
        public long GetHeaderId(int position)
        {
            return GetGroupIndexForItemPosition(position);
        }

        /// <summary>
        /// Returns the first group whose end exceeds position. With [3, 5, 9], position 4 gives 1
        /// and position 9 gives -1.
        /// </summary>
        private long GetGroupIndexForItemPosition(int position)
        {
            for (int i = 0; i < _headerPositions.Count; i++)
            {
                var headerPosition = _headerPositions[i];
                if (position < headerPosition)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reads the item id from whichever holder type is in the view's Tag, or returns -1 if the
        /// Tag holds neither.
        /// </summary>
        public int GetItemIdForView(View view)
        {
            var pmHolder = view.Tag as PrivateMessageViewHolder;
            if (pmHolder != null)
            {
                return pmHolder.ItemId;
            }
            var feedHolder = view.Tag as FeedViewHolder;
            if (feedHolder != null)
            {
                return feedHolder.ItemId;
            }
            return -1;
        }
        /// <summary>
        /// Read-status and favourites helpers restyle a single holder in place without a full
        /// rebind.
        /// </summary>
        public void UpdateReadStatus(PrivateMessage item, PrivateMessageViewHolder viewHolder)
        {
            viewHolder.SetReadStatus(item.IsRead);
        }

        public void UpdateReadStatus(FeedWithTitleModel item, FeedViewHolder viewHolder)
        {
            viewHolder.SetReadStatus(item.Item.IsRead);
        }

        public void UpdateFavoritesStatus(FeedWithTitleModel item, FeedViewHolder viewHolder)
        {
            viewHolder.SetInFavoritesStatus(item.Item);
        }
    }

    /// <summary>
    /// Carries a bound feed holder, its position and the cached parsed blocks to
    /// UpdateBitmapSubject subscribers; the blocks are null for newly inflated rows.
    /// </summary>
    internal class UpdateImgArgs
    {
        private FeedViewHolder feedViewHolder;
        private int position;
        private SpannableStringBuilder block;

        public UpdateImgArgs(FeedViewHolder feedViewHolder, int position, SpannableStringBuilder block)
        {
            this.feedViewHolder = feedViewHolder;
            this.position = position;
            this.block = block;
        }

        public FeedViewHolder ViewHolder
        {
            get { return feedViewHolder; }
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

    /// <summary>
    /// Derives from Java.Lang.Object so it can be stored in View.Tag, which is how GetView finds it
    /// again on recycled rows.
    /// </summary>
    internal class PrivateMessageViewHolder : Java.Lang.Object
    {
        public int ItemId { get; internal set; }
        private readonly TextView _subject;
        private readonly TextView _user;
        private readonly TextView _pubDate;
        private readonly string _lng;
        private readonly string _from;
        private readonly RelativeSizeSpan _fontSize;

        public PrivateMessageViewHolder(View view, string lng, string from, RelativeSizeSpan fontSize)
        {
            _lng = lng;
            _from = from;
            _fontSize = fontSize;
            _subject = view.FindViewById<TextView>(Resource.Id.subject);
            _user = view.FindViewById<TextView>(Resource.Id.user);
            _pubDate = view.FindViewById<TextView>(Resource.Id.pubDate);
        }

        public void SetSubject(string subject)
        {
            _subject.SetTextWithRelativeSize(subject, _fontSize);
        }

        public void SetAuthor(string messageUserName)
        {
            // Shows the localized prefix and the sender's name separated by a space.
            _user.SetTextWithRelativeSize($"{_from} {messageUserName}", _fontSize);
        }

        public void SetPubDate(DateTime messageDate)
        {
            _pubDate.SetTextWithRelativeSize(messageDate.ToLongString(_lng), _fontSize);
        }

        public void SetReadStatus(bool isRead)
        {
            // Read state is shown only through the subject's text colour.
            _subject.SetTextColor(isRead ? Constants.ReadColor : Constants.UnreadColor);
        }
    }


    /// <summary>
    /// Stored in a header view's Tag; UpdateHeaderViewHolder finds it there again to redraw the
    /// favicon and title in place.
    /// </summary>
    internal class HeaderViewHolder : Java.Lang.Object
    {
        private readonly RelativeSizeSpan _fontSize;
        private readonly TextView _siteDisplayName;
        private readonly ImageView _favicon;

        public HeaderViewHolder(View view, RelativeSizeSpan fontSize)
        {
            _fontSize = fontSize;
            _favicon = view.FindViewById<ImageView>(Resource.Id.site_favicon);
            _siteDisplayName = view.FindViewById<TextView>(Resource.Id.siteDisplayName);
        }

        public void SetFaviconImage(Bitmap faviconBitmapImage)
        {
            _favicon.SetImageBitmap(faviconBitmapImage);
        }

        public void SetSiteDisplayName(string title)
        {
            _siteDisplayName.SetTextWithRelativeSize(title, _fontSize);
        }
    }

    /// <summary>
    /// Position and TokenSource let GetView tell whether a recycled row showed another item before
    /// it is rebound.
    /// </summary>
    public class FeedViewHolder : ListItemViewHolder
    {
        private readonly string _lng;
        private readonly StoryFontSize _storyFontSize;
        readonly TextView _description;
        readonly TextView _title;
        readonly ImageView _inFavoritesIcon;
        readonly TextView _pubDateTime;
        private readonly TextView _feedDisplayName;
        private int _position;
        private CancellationTokenSource _cancellationTokenSource;
        private RelativeSizeSpan _relativeSizeSpan;

        public FeedViewHolder(View view, string lng, RelativeSizeSpan storyFontSize) : base(view)
        {
            _lng = lng;
            _description = view.FindViewById<TextView>(Resource.Id.description);
            _title = view.FindViewById<TextView>(Resource.Id.title);
            _inFavoritesIcon = view.FindViewById<ImageView>(Resource.Id.in_favorites_icon);
            _pubDateTime = view.FindViewById<TextView>(Resource.Id.pubDateTime);
            _feedDisplayName = view.FindViewById<TextView>(Resource.Id.siteDisplayName);
            _relativeSizeSpan = storyFontSize;
        }

        public void SetDescription(ISpannable parsedBlocks)
        {
            _description.TextFormatted = parsedBlocks;
        }

        public void SetHeaderInfo(RssFeedItem feedItem, string feedDisplayName)
        {
            _title.SetTextWithRelativeSize(feedItem.Title, _relativeSizeSpan);
            // ToLongString returns null for languages other than "en" and "ru", which leaves the
            // date text empty.
            _pubDateTime.SetTextWithRelativeSize(feedItem.PubDateTime.ToLongString(_lng), _relativeSizeSpan);
            _feedDisplayName.SetTextWithRelativeSize(feedDisplayName, _relativeSizeSpan);

            //in favorites
            _inFavoritesIcon.Visibility = feedItem.IsInFavorites ? ViewStates.Visible : ViewStates.Invisible;
            //read status
            SetReadStatus(feedItem.IsRead);
        }

        /// <summary>
        /// Id of the feed item currently bound, used to find that item's blocks for cleanup when
        /// the row is recycled.
        /// </summary>
        public int ItemId { get; set; }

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

        public void SetInFavoritesStatus(RssFeedItem item)
        {
            _inFavoritesIcon.Visibility = item.IsInFavorites ? ViewStates.Visible : ViewStates.Invisible;
        }

        public void SetReadStatus(bool isRead)
        {
            _title.SetTextColor(isRead ? Constants.ReadColor : Constants.UnreadColor);
        }
    }
}
