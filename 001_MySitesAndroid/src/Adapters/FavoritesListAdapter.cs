/*
 * Binds favorited items to list rows and works out each row's description text in the background.
 * A row shows a favicon, site name, title and date, and a description parsed from the item's HTML.
 * The description is parsed on a thread-pool thread, sized with the current font-size span and
 * cached on the item as ParsedBlocks, then set on the row through the UI synchronization context.
 * Each time a row is bound, GetCustomView pushes an UpdateImgArgs onto a subject. The owner reads
 * that subject through UpdateBitmapSubject to download description images. When a recycled row
 * moves to another position, its pending download is cancelled and the images of the item it
 * showed before are cleaned up.
 */
using System.Collections.ObjectModel;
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
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.Utils.Html;
using MySites.Android.ViewModels;
using MySites.Core.Entities;
using MySites.Core.Enums;
using Android.Graphics;
using Android.Content;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace MySites.Android.Adapters
{
    class FavoritesListAdapter : BaseListViewAdapter<FavoritedItemModel,FavoritesListAdapter.ViewHolder>
    {
        private readonly int _screenWidth;
        private readonly string _lng;
        /// <summary>
        /// Each read wraps the subject in a new Publish, so a caller should read it once,
        /// subscribe, then Connect. Rows bound before Connect are not delivered to that wrapper.
        /// </summary>
        public IConnectableObservable<UpdateImgArgs> UpdateBitmapSubject
        {
            get { return _updateBitmapSubject.Publish(); }
        }
        private readonly Subject<UpdateImgArgs> _updateBitmapSubject = new Subject<UpdateImgArgs>();
        /// <summary>
        /// Not readonly because SetFontSize replaces it, and the span is applied both to header
        /// texts and, at parse time, to each description.
        /// </summary>
        private RelativeSizeSpan _relativeSizeSpan;

        public FavoritesListAdapter(Context context, ObservableCollection<FavoritedItemModel> items, int itemLayoutId, ListView listView, int screenWidth)
            : base(context, items, itemLayoutId,
                listView)
        {
            _screenWidth = screenWidth;
            var settingsManager = new AppSettingsManager(context);
            _lng = settingsManager.ApplicationLanguage;
            // Maps the stored setting to a size multiplier: Small gives 0.75, Large gives 1.25,
            // and any other value gives 1.0. For example, Large turns 16sp text into 20sp.
            switch (settingsManager.FontSize)
            {
                case StoryFontSize.Small:
                    _relativeSizeSpan = new RelativeSizeSpan(0.75f);
                    break;
                case StoryFontSize.Large:
                    _relativeSizeSpan = new RelativeSizeSpan(1.25f);
                    break;
                default:
                    _relativeSizeSpan = new RelativeSizeSpan(1.0f);
                    break;
            }
        }

        protected override void ItemPropertyChanged(FavoritedItemModel sender, string propertyName)
        {
            // Only a favicon change needs a rebind here; every other property change is ignored.
            if (propertyName != "FaviconBitmapImage") return;
            UpdateViewHolder(sender);
            NotifyDataSetChanged();
        }

        protected override View GetCustomView(int position, View convertView, ViewGroup parent)
        {

            // Read before binding, so it is null when the item has not been parsed yet; the
            // subscriber then has to fall back to the item's ParsedBlocks.
            var parsedBlocks = _items[position].ParsedBlocks;
            ViewHolder holder;
            if (convertView == null)
            {
                // If it's not recycled, inflate it from XML
                var inflater = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);

                convertView = inflater.Inflate(_itemLayoutId, null);

                holder = GenerateHolder(convertView);

                // Cache the view holder for future use
                convertView.Tag = holder;
            }
            else
            {
                holder = (ViewHolder)convertView.Tag;
                // The recycled holder last showed another row, so its image download is cancelled
                // and the images held by that earlier item's parsed text are released.
                if (holder.Position != position)
                {
                    holder.TokenSource?.Cancel();
                    holder.TokenSource = null;
                    CleanupFeedViewHolder(holder);
                }

            }
            // Set before binding so background parsing and image callbacks can tell whether this
            // holder still shows this row.
            holder.Position = position;
            // Must come before UpdateViewHolder, because the text setters read this span; this is
            // also how a font change made by SetFontSize reaches existing holders.
            holder.SetFontSizeSpan(_relativeSizeSpan);
            var item = _items[position];
            UpdateViewHolder(item, holder, position);
            // Sent on every bind, even when parsedBlocks is still null.
            _updateBitmapSubject.OnNext(new UpdateImgArgs(holder, position, parsedBlocks));
            return convertView;
        }

        /// <summary>
        /// Looks up the item's current index before binding, so an item no longer in the list, or
        /// any null argument, makes this a no-op.
        /// </summary>
        public override void UpdateViewHolder(FavoritedItemModel item, ViewHolder viewHolder)
        {
            if (_listView == null)
            {
                return;
            }
            if (_items == null)
            {
                return;
            }
            if (item == null)
            {
                return;
            }
            if (viewHolder == null)
            {
                return;
            }
            var index = _items.IndexOf(item);
            if (index < 0)
            {
                return;
            }
            UpdateViewHolder(item, viewHolder, index);
        }

        private void CleanupFeedViewHolder(ViewHolder viewHolder)
        {
            // Matches on ItemId, which UpdateViewHolder records at the end of each bind; nothing
            // happens when no item matches or the match has not been parsed yet.
            var block = _items.Where(x => x.Item.Id == viewHolder.ItemId)
                .Select(x => x.ParsedBlocks).FirstOrDefault();
            if (block != null)
            {
                HtmlToSpansConverter.CleanupImages(block);
            }
        }

        protected override ViewHolder GenerateHolder(View view)
        {
            return new ViewHolder(view, _lng);
        }

        /// <summary>
        /// Returns the entity's Id, not the position, so each row's id follows its item.
        /// </summary>
        public override long GetItemId(int position)
        {
            var item = _items[position];
            return item.Item.Id;
        }
        private void UpdateViewHolder(FavoritedItemModel item, ViewHolder viewHolder, int position)
        {
            viewHolder.SetFaviconImage(item.FaviconBitmapImage);
            viewHolder.SetSiteDisplayName(item.Item.SiteDisplayName);
            viewHolder.SetHeaderInfo(item.Item);
            // When no parsed text is cached, the HTML is parsed off the UI thread at _screenWidth.
            // The result is stored on the item, so later binds reuse it without parsing again.
            if (item.ParsedBlocks == null)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    var parsedBlocks = HtmlToSpansConverter.FromHtml(item.Item.Description,_screenWidth,true,item.Item.Host);
                    // The size span covers the whole text. With ExclusiveExclusive, text inserted
                    // at either end is not resized.
                    parsedBlocks.SetSpan(_relativeSizeSpan, 0, parsedBlocks.Length(),SpanTypes.ExclusiveExclusive);
                    item.ParsedBlocks = parsedBlocks;
                    // Send blocks the worker until the UI thread has applied the result, since
                    // views may only be touched there.
                    Application.SynchronizationContext.Send(__ =>
                    {
                        if (position != -1)
                        {
                            // The holder may have been recycled for another row while parsing ran.
                            // In that case the text stays cached on the item but is not shown
                            // here.
                            if (viewHolder.Position != position)
                            {
                                return;
                            }
                            viewHolder.SetDescription(item.ParsedBlocks);
                        }
                        else
                        {
                            // A position of -1 skips the recycling check and always sets the text.
                            viewHolder.SetDescription(item.ParsedBlocks);
                        }
                    }, null);

                });
            }
            else
            {
                viewHolder.SetDescription(item.ParsedBlocks);
            }
            // Recorded last so CleanupFeedViewHolder can find this item when the holder is later
            // reused.
            viewHolder.ItemId = item.Item.Id;
        }

        public void SetFontSize(StoryFontSize storyFontSize)
        {
            switch (storyFontSize)
            {
                case StoryFontSize.Small:
                    _relativeSizeSpan = new RelativeSizeSpan(0.75f);
                    break;
                case StoryFontSize.Large:
                    _relativeSizeSpan = new RelativeSizeSpan(1.25f);
                    break;
                default:
                    _relativeSizeSpan = new RelativeSizeSpan(1.0f);
                    break;
            }
            
            // The old span is baked into every cached parse, so all of them are dropped.
            // NotifyDataSetChanged then rebinds the visible rows, which parse again with the new
            // span.
            foreach (var item in _items)
            {
                item.ParsedBlocks = null;
            }
            NotifyDataSetChanged();
            _listView?.PostInvalidate();
            
        }

        /// <summary>
        /// Snapshot of one bind: the holder, the row index it was bound to, and the parsed text
        /// known at that moment, which may be null. Comparing Position with the holder's live
        /// Position later shows whether the row was recycled.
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
        /// <summary>
        /// Caches a row's child views and tracks which row and item it currently shows. It also
        /// holds the cancellation source for that row's image download.
        /// </summary>
        public class ViewHolder : ListItemViewHolder
        {
            private readonly string _lng;
            private RelativeSizeSpan _relativeSizeSpan;
            private readonly TextView _description;
            private readonly TextView _title;
            private readonly TextView _pubDateTime;
            private readonly ImageView _faviconImageViewControl;
            private readonly TextView _siteDisplayNameControl;

            public int Position
            {
                get { return _position; }
                set { _position = value; }
            }

            private int _position;
            private CancellationTokenSource _cancellationTokenSource;

            /// <summary>
            /// Replaced for each download; the adapter cancels it when the holder is rebound to
            /// another position.
            /// </summary>
            public CancellationTokenSource TokenSource
            {
                get { return _cancellationTokenSource; }
                set { _cancellationTokenSource = value; }
            }

            public ViewHolder(View view,string lng) : base(view)
            {
                _lng = lng;
                _description = view.FindViewById<TextView>(Resource.Id.FullDesc);
                _title = view.FindViewById<TextView>(Resource.Id.Title);
                _pubDateTime = view.FindViewById<TextView>(Resource.Id.PubDateTime);
                _faviconImageViewControl = view.FindViewById<ImageView>(Resource.Id.faviconImageView);
                _siteDisplayNameControl = view.FindViewById<TextView>(Resource.Id.SiteDisplayName);
            }

            public void SetDescription(ISpannable parsedBlocks)
            {
                _description.TextFormatted = parsedBlocks;
            }

            public void SetFaviconImage(Bitmap image)
            {
                _faviconImageViewControl.SetImageBitmap(image);
            }

            public void SetSiteDisplayName(string displayName)
            {
                _siteDisplayNameControl.SetTextWithRelativeSize(displayName, _relativeSizeSpan);
            }

            public void SetHeaderInfo(FavoritedItem favoritedItem)
            {
                _title.SetTextWithRelativeSize(favoritedItem.Title, _relativeSizeSpan);
                // The publication date is formatted for the application language read from
                // settings.
                _pubDateTime.SetTextWithRelativeSize(favoritedItem.PubDateTime.ToLongString(_lng), _relativeSizeSpan);
            }

            public int ItemId { get; set; }

            public void SetFontSizeSpan(RelativeSizeSpan relativeSizeSpan)
            {
                _relativeSizeSpan=relativeSizeSpan;
            }
        }
    }
}
