/*
 * Lists the sites in one catalog category and lets the user open or add them. OnCreate reads the
 * category from the navigation arguments, gives it and its sites this context and their favicon
 * URLs, and creates the view model. InitUi runs once the list has loaded. Tapping a row opens the
 * stored feed if the site was already added; otherwise it opens an unsaved RssFeed built from
 * catalog data. The adapter draws each row with a favicon, a title, a description and a status
 * icon whose tap runs AddFeedCommand, and it redraws rows when the favicon or AlreadyAdded
 * changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.ViewModels;
using MySites.Core;
using MySites.Core.Entities;

namespace MySites.Android.Views
{
    [Activity(
        Theme = "@style/PageWithBackButtonTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden
        )]
    public class SitesCatalogListView : BaseActivity
    {
        private SitesCatalogListModel _viewModel;
        private ListView _listView;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private SitesCatalogListAdapter _adapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var category = GetNavigationArgs<CatalogCategory>();
            category.SetContext(this);
            // CategoryIconUrl must be an absolute URL, because new Uri throws on anything else.
            category.SetFaviconUrl(new Uri(category.CategoryIconUrl));
            foreach (var categorySite in category.SitesList)
            {
                categorySite.SetContext(this);
                // Sites with a blank favicon URL get no favicon URL set.
                if (!String.IsNullOrWhiteSpace(categorySite.FaviconUrl))
                {
                    categorySite.SetFaviconUrl(new Uri(categorySite.FaviconUrl));
                }
            }

            SetActionBarIcon(new Uri(category.CategoryIconUrl));
            SetTitle(category.CategoryName);

            _viewModel = new SitesCatalogListModel(this, category);
            RegisterDisposable(_viewModel);
            _viewModel.InitList().ContinueWith(x => InitUi(), TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void InitUi()
        {
            SetContentView(Resource.Layout.main_list_with_swiper);
            _listView = FindViewById<ListView>(global::Android.Resource.Id.List);
            _swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            // The shared layout has a swipe refresher, which this list does not use.
            _swipeRefreshLayout.Enabled = false;

            // The row callback runs AddFeedCommand only when CanExecute allows it for the tapped
            // site.
            _adapter = new SitesCatalogListAdapter(this, _viewModel.Items, Resource.Layout.listitem_catalog_site,
                clickedItem =>
                {
                    if (_viewModel.AddFeedCommand.CanExecute(clickedItem))
                        _viewModel.AddFeedCommand.Execute(clickedItem);
                }, _listView);

            _listView.Adapter = _adapter;
            _listView.ItemClick += ListViewOnItemClick;

            using (var analytics = new Analytics(this))
            {
                analytics.SendView("Список сайтов в категории");
            }
        }

        private async void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            // The position indexes _viewModel.Items, the same collection that backs the adapter.
            var siteFromCatalog = _viewModel.Items[itemClickEventArgs.Position];
            if (siteFromCatalog.AlreadyAdded)
            {
                // For a site already added, the stored feed is looked up, and nothing opens if
                // none is found.
                var feed = await _viewModel.GetFeedFromDb(siteFromCatalog);
                if (feed != null)
                    NavigateTo(typeof(FeedItemsView), feed);
            }
            else
            {
                var hostUri = !siteFromCatalog.Host.StartsWith("http://") && !siteFromCatalog.Host.StartsWith("https://")
                    ? new Uri("http://" + siteFromCatalog.Host)
                    : new Uri(siteFromCatalog.Host);
                // Builds a feed that is not stored, with Id and SiteId set to Int32.MinValue,
                // ModuleType cast from Int32.MaxValue and IsActive true, for FeedItemsView to
                // show.
                var feed = new RssFeed
                {
                    Id = Int32.MinValue,
                    SiteId = Int32.MinValue,
                    FeedUrl = siteFromCatalog.MainFeedUrl,
                    FeedTitle = siteFromCatalog.Title,
                    ContentUrl = hostUri,
                    ModuleType = (ModuleType) Int32.MaxValue,
                    IsActive = true
                };
                if (!String.IsNullOrWhiteSpace(siteFromCatalog.FaviconUrl))
                    feed.FaviconUrl = new Uri(siteFromCatalog.FaviconUrl);

                using (var analytics = new Analytics(this))
                    analytics.SendEvent("Просмотр ленты из каталога", _viewModel.Category.CategoryName, siteFromCatalog.Title, 0);

                NavigateTo(typeof (FeedItemsView), feed);
            }
        }

        /// <summary>
        /// Detaches the adapter from the list and clears its source before the base navigation
        /// handling runs.
        /// </summary>
        public override void OnNavigatingBack()
        {
            if (_listView != null)
            {
                _listView.Adapter = null;
            }
            _adapter?.SetSource(null);
            base.OnNavigatingBack();
        }
    }

    internal class SitesCatalogListAdapter : BaseListViewAdapter<CategorySite, SitesCatalogListAdapter.ViewHolder>
    {
        /// <summary>
        /// Called with a row's site when that row's status icon is tapped.
        /// </summary>
        private readonly Action<CategorySite> _subscribeButtonClickCallback;
        private readonly Drawable _addSiteDrawable;
        private readonly Drawable _doneDrawable;
        public SitesCatalogListAdapter(Context context, ObservableCollection<CategorySite> items, int itemLayoutId,
            Action<CategorySite> subscribeButtonClickCallback, ListView listView)
            : base(context, items, itemLayoutId, listView)
        {
            // A null callback is rejected when the adapter is built.
            if (subscribeButtonClickCallback == null)
                throw new ArgumentNullException(nameof(subscribeButtonClickCallback));
            _subscribeButtonClickCallback = subscribeButtonClickCallback;
            var resources = context.Resources;
            // Both status drawables are loaded once and shared by every row.
            _addSiteDrawable = resources.GetDrawable(Resource.Drawable.navigate_plus);
            _doneDrawable = resources.GetDrawable(Resource.Drawable.ic_done_18dp);
        }

        protected override void ItemPropertyChanged(CategorySite sender, string propertyName)
        {
            // Only changes to the favicon or to AlreadyAdded redraw the row and notify the list;
            // other property changes are ignored.
            if (propertyName == "FaviconBitmapImage" || propertyName == "AlreadyAdded")
            {
                UpdateViewHolder(sender);
                NotifyDataSetChanged();
            }
        }

        protected override ViewHolder GenerateHolder(View view)
        {
            return new ViewHolder(view);
        }

        public override long GetItemId(int position)
        {
            // The id comes from the item's hash code rather than from its position.
            return _items[position].GetHashCode();
        }

        public override void UpdateViewHolder(CategorySite item, ViewHolder viewHolder)
        {
            viewHolder.SetIcon(item.FaviconBitmapImage);
            viewHolder.SetTitle(item.Title);
            viewHolder.SetDescription(item.Description);
            // Shows the done icon for sites already added and the plus icon for the rest.
            viewHolder.SetStatus(item.AlreadyAdded ? _doneDrawable : _addSiteDrawable);
            // The handler is rebound on every update because a holder can be reused for a
            // different site.
            viewHolder.SetClickHandler(item, _subscribeButtonClickCallback);
        }

        internal class ViewHolder : ListItemViewHolder
        {
            private readonly ImageView _favIcon;
            private readonly TextView _siteTitle;
            private readonly TextView _siteDescription;
            private readonly ImageView _siteStatus;
            /// <summary>
            /// Binding returned by SetCommand for the current site; it is disposed before rebinding
            /// so that a tap never calls back with a previous site.
            /// </summary>
            private IDisposable _clickCommand;

            public ViewHolder(View view) : base(view)
            {
                _favIcon = view.FindViewById<ImageView>(Resource.Id.catalogSiteFavicon);
                _siteTitle = view.FindViewById<TextView>(Resource.Id.catalogSiteTitle);
                _siteDescription = view.FindViewById<TextView>(Resource.Id.catalogSiteDescription);
                _siteStatus = view.FindViewById<ImageView>(Resource.Id.catalogSiteStatus);
            }

            public void SetIcon(Bitmap faviconBitmapImage)
            {
                _favIcon.SetImageBitmap(faviconBitmapImage);
            }

            public void SetTitle(String title)
            {
                _siteTitle.Text = title;
            }

            public void SetDescription(string description)
            {
                _siteDescription.Text = description;
            }

            public void SetStatus(Drawable drawable)
            {
                _siteStatus.SetImageDrawable(drawable);
            }

            public void SetClickHandler(CategorySite item, Action<CategorySite> clickedCallback)
            {
                if (_clickCommand != null)
                {
                    _clickCommand.Dispose();
                    _clickCommand = null;
                }
                _clickCommand = _siteStatus.SetCommand(new DelegateCommand(o => clickedCallback(item)));
            }
        }
    }
}
