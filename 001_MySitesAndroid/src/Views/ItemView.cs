/*
 * Shows one RSS item in a scroll view: its title, its publication date and a description built
 * from parsed HTML. The layout is inflated in the constructor, and each SetItem call fills it with
 * a new item. Taps on the title or the date push the item's content URL through TitleTapped. A
 * subscription to read-status events recolours the title for the current item only. Dispose
 * unhooks the click handlers, ends that subscription and disposes the image spans held in the
 * description text.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using HtmlAgilityPack;
using MySites.Android.Utils.Html;
using MySites.Core.Entities;

namespace MySites.Android.Views
{
    internal class ItemView : ScrollView
    {
        private readonly string _lng;
        private readonly RelativeSizeSpan _relativeSizeSpan;
        /// <summary>
        /// Receives the current item's URL on every title or date click and is exposed read-only
        /// through TitleTapped.
        /// </summary>
        private readonly ISubject<Uri> _titleTapped = new Subject<Uri>();
        private readonly Context _context;
        private readonly int _maxImgWidth;
        private TextView _feedPubDate;
        private TextView _feedTitle;
        /// <summary>
        /// Read-status subscription for the item last passed to SetItem; it is replaced on each
        /// SetItem and disposed in Dispose.
        /// </summary>
        private IDisposable _readStateHandler;
        /// <summary>
        /// Null until SetItem runs, so a click before then pushes null to subscribers.
        /// </summary>
        private Uri _itemUrl;
        private RelativeLayout _view;
        private int _padding;

        public ItemView(Context context, int maxImgWidth, string lng, RelativeSizeSpan relativeSizeSpan)
            : base(context)
        {
            _context = context;
            _maxImgWidth = maxImgWidth;
            _lng = lng;
            _relativeSizeSpan = relativeSizeSpan;

            // Converts 16 dip to pixels for this display (at density 2.0 that is 32 px); the
            // context must be a BaseActivity for the cast to succeed.
            DisplayMetrics outMetrics = new DisplayMetrics();
            ((BaseActivity)context).WindowManager.DefaultDisplay.GetMetrics(outMetrics);
            _padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 16, outMetrics);
            InitView();
        }

        public TextView FeedDescription { get; private set; }

        public IObservable<Uri> TitleTapped
        {
            get
            {
                // AsObservable hides the subject, so subscribers can listen but cannot push values
                // themselves.
                return _titleTapped.AsObservable();
            }
        }

        private void InitView()
        {
            // Inflated without a parent and then added as the scroll view's only child, since a
            // ScrollView hosts a single direct child.
            _view = (RelativeLayout)LayoutInflater.FromContext(_context).Inflate(Resource.Layout.single_item_view, null);
            _feedTitle = _view.FindViewById<TextView>(Resource.Id.feedItemTitle);
            _feedPubDate = _view.FindViewById<TextView>(Resource.Id.feedItemPubDate);
            FeedDescription = _view.FindViewById<TextView>(Resource.Id.webViewContainer);
            // Both the title and the date route to the same handler, so either tap reports the
            // item URL.
            _feedTitle.Click += FeedTitleOnClick;
            _feedPubDate.Click += FeedTitleOnClick;

            AddView(_view);
        }

        private void FeedTitleOnClick(object sender, EventArgs eventArgs)
        {
            _titleTapped.OnNext(_itemUrl);
        }

        public SpannableStringBuilder SetItem(RssFeedItem item, HtmlDocument parsedHtmlDocument)
        {
            _itemUrl = item.ItemContentUrl;
            // Image widths are limited by _maxImgWidth, and the item's host is passed to the
            // converter along with the parsed document.
            SpannableStringBuilder description = HtmlToSpansConverter.FromHtml(parsedHtmlDocument, _maxImgWidth, true, item.Host);

            // The size span covers the whole text, from 0 to Length; for a 120-character
            // description it spans 0..120, and ExclusiveExclusive keeps text inserted at either
            // edge unscaled.
            if (_relativeSizeSpan != null)
                description.SetSpan(_relativeSizeSpan, 0, description.Length(), SpanTypes.ExclusiveExclusive);

            _feedTitle.SetTextWithRelativeSize(item.Title, _relativeSizeSpan);
            _feedPubDate.SetTextWithRelativeSize(item.PubDateTime.ToLongString(_lng), _relativeSizeSpan);

            _feedTitle.SetTextColor(item.IsRead ? Constants.ReadColor : Constants.UnreadColor);
            // LinkMovementMethod makes link spans in the description respond to taps.
            FeedDescription.MovementMethod = new LinkMovementMethod();
            FeedDescription.TextFormatted = description;

            // Ends the previous item's subscription so that a reused view does not recolour the
            // title for an older item.
            _readStateHandler?.Dispose();
            // ObserveOn uses the context that is current when SetItem runs, so SetItem must be
            // called on the UI thread for the colour change to run there.
            _readStateHandler = EventsManager.Instance.RssItemReadStatusChanged
                .Where(x => x.Id == item.Id)
                .Select(x => x.IsRead)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x => _feedTitle.SetTextColor(x ? Constants.ReadColor : Constants.UnreadColor));

            // Returns the same builder that was just assigned to FeedDescription.
            return description;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _feedTitle.Click -= FeedTitleOnClick;
                _feedPubDate.Click -= FeedTitleOnClick;
                _readStateHandler?.Dispose();
                // Image spans are gathered from the whole description text and disposed one by
                // one.
                var spanned = (ISpanned)FeedDescription.TextFormatted;
                var imgSpans = spanned.GetSpans(
                    0, spanned.Length(),
                    Java.Lang.Class.FromType(typeof(HtmlImageSpan)));
                foreach (HtmlImageSpan htmlImageSpan in imgSpans.Cast<HtmlImageSpan>())
                {
                    htmlImageSpan.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
