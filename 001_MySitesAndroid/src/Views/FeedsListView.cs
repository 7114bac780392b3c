using System;
using System.Collections.ObjectModel;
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
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.ViewModels;
using MySites.Core;
using MySites.Core.Entities;

namespace MySites.Android.Views
{
    /// <summary>
    /// A site's active feeds, and its private messages when it has them, each with its new items
    /// and download state; a tap opens the feed's entries, the forum's topics or the messages.
    /// </summary>
    [Activity(Theme = "@style/PageWithBackButtonTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class FeedsListView : BaseActivity
    {
        private readonly ObservableCollection<FeedModel> _items = new ObservableCollection<FeedModel>();
        private SiteModel _siteModel;
        private SwipeRefreshLayout _swipeRefreshLayout;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _siteModel = GetNavigationArgs<SiteModel>();
            SetActionBarIcon(_siteModel.Site.FaviconUrl);
            SetTitle(_siteModel.Site.DisplayName);
            SetContentView(Resource.Layout.main_list_with_swiper);

            var listView = FindViewById<ListView>(global::Android.Resource.Id.List);
            listView.Adapter = new FeedsListAdapter(this, _items, Resource.Layout.feeds_list_view_item, listView);
            listView.ItemClick += (sender, args) => OpenFeed(_items[args.Position].Feed);

            var updateSiteCommand = new DelegateCommand(_ => DownloadNewEntriesManager.Instance.AddEntityToUpdate(_siteModel.Site));
            _swipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            _swipeRefreshLayout.SetOnRefreshListener(new SwipeRefreshListener(() => updateSiteCommand.Execute(null)));
            SetOptionsMenu(Resource.Menu.FeedsListMenu);
            RegisterCommandForMenuItem(Resource.Id.action_update_rss, updateSiteCommand);
            RegisterCommandForMenuItem(Resource.Id.action_settings_site,
                new DelegateCommand(_ => NavigateTo<SiteEntity>(typeof(SiteSettingsView), _siteModel.Site)));

            var events = EventsManager.Instance;
            RegisterDisposable(events.EntityDownloadStarted.Select(x => Tuple.Create(x, true))
                .Merge(events.EntityDownloadFinished.Select(x => Tuple.Create(x, false)))
                .Where(x => x.Item1.SiteId == _siteModel.Site.Id)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(async x =>
                {
                    var info = x.Item1;
                    if (info.Entity == DownloadableEntity.Site)
                    {
                        _swipeRefreshLayout.Refreshing = x.Item2;
                    }
                    var item = _items.FirstOrDefault(f => info.Entity == DownloadableEntity.RssFeed ? f.Feed.Id == info.FeedId
                        : (info.Entity == DownloadableEntity.Forum && f.Feed.ModuleType == ModuleType.Forum)
                          || (info.Entity == DownloadableEntity.PrivateMessages && f.Feed.ModuleType == ModuleType.PrivateMessages));
                    if (item != null)
                    {
                        item.IsUpdating = x.Item2;
                    }
                    if (!x.Item2)
                    {
                        await LoadItemsAsync();
                    }
                }));
        }

        protected override async void OnResume()
        {
            base.OnResume();
            await LoadItemsAsync();
        }

        /// <summary>
        /// Reads the site, its active feeds and their new items again; rows keep their download state.
        /// </summary>
        private async Task LoadItemsAsync()
        {
            using (var db = new Database())
            {
                _siteModel.Site = await db.GetSiteByIdAsync(_siteModel.Site.Id) ?? _siteModel.Site;
                var feeds = await _siteModel.GetActiveFeedsAsync(db);
                foreach (var gone in _items.Where(x => !feeds.Any(f => f.Id == x.Feed.Id && f.ModuleType == x.Feed.ModuleType)).ToList())
                {
                    _items.Remove(gone);
                }

                foreach (var feed in feeds)
                {
                    var item = _items.FirstOrDefault(x => x.Feed.Id == feed.Id && x.Feed.ModuleType == feed.ModuleType);
                    if (item == null)
                    {
                        // A module with a name of its own (module_news…) shows it; other feeds their title.
                        var nameId = Resources.GetIdentifier("module_" + feed.ModuleType.ToString().ToLowerInvariant(), "string", PackageName);
                        item = new FeedModel(this, feed) { ModuleTitle = nameId == 0 ? feed.FeedTitle : Resources.GetString(nameId) };
                        _items.Add(item);
                    }
                    item.UnreadItemsCount = await _siteModel.GetNewItemsCountAsync(db, feed);
                }
            }
        }

        private void OpenFeed(RssFeed feed)
        {
            feed.FaviconUrl = _siteModel.Site.FaviconUrl;
            switch (feed.ModuleType)
            {
                case ModuleType.PrivateMessages:
                    NavigateTo<SiteEntity>(typeof(PrivateMessagesView), _siteModel.Site);
                    break;
                case ModuleType.Forum:
                    NavigateTo<RssFeed>(typeof(ForumTopicsListView), feed);
                    break;
                default:
                    NavigateTo<RssFeed>(typeof(FeedItemsView), feed);
                    break;
            }
        }

        private class FeedsListAdapter : BaseListViewAdapter<FeedModel, FeedsListAdapter.ViewHolder>
        {
            public FeedsListAdapter(BaseActivity context, ObservableCollection<FeedModel> items, int itemLayoutId, ListView listView)
                : base(context, items, itemLayoutId, listView)
            {
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override void UpdateViewHolder(FeedModel item, ViewHolder viewHolder)
            {
                viewHolder.ModuleIcon.SetImageDrawable(item.ModuleIcon);
                viewHolder.Title.Text = item.ModuleTitle;
                viewHolder.NewItemsCount.Text = item.UnreadItemsCount.ToString(CultureInfo.InvariantCulture);
                viewHolder.NewItemsCount.Visibility = item.UnreadItemsCount > 0 ? ViewStates.Visible : ViewStates.Gone;
                viewHolder.UpdatingIndicator.Visibility = item.IsUpdating ? ViewStates.Visible : ViewStates.Gone;
            }

            public class ViewHolder : ListItemViewHolder
            {
                public ViewHolder(View view)
                    : base(view)
                {
                    ModuleIcon = view.FindViewById<ImageView>(Resource.Id.ModuleIcon);
                    Title = view.FindViewById<TextView>(Resource.Id.FeedModuleTitle);
                    NewItemsCount = view.FindViewById<TextInsideRect>(Resource.Id.NewItemsCount);
                    UpdatingIndicator = view.FindViewById<ProgressBar>(Resource.Id.UpdatingIndicator);
                }

                public ImageView ModuleIcon { get; }

                public TextView Title { get; }

                public TextInsideRect NewItemsCount { get; }

                public ProgressBar UpdatingIndicator { get; }
            }
        }
    }
}
