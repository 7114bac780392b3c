namespace MySites.Android.Fragments
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq.Expressions;
    using System.Reactive.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    using global::Android.App;
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Graphics.Drawables;
    using global::Android.Net;
    using global::Android.OS;
    using global::Android.Support.V4.App;
    using global::Android.Support.V4.Widget;
    using global::Android.Views;
    using global::Android.Widget;

    using MySites.Android.CustomControls;
    using MySites.Android.Services;
    using MySites.Android.Utils;
    using MySites.Android.ViewModels;
    using MySites.Android.Views;
    using MySites.Core.CmsStuff;
    using MySites.Core.Entities;
    using MySites.Core.Enums;
    using DialogResult = CustomControls.DialogResult;
    using View = global::Android.Views.View;

    /// <summary>
    ///     The sites list fragment.
    /// </summary>
    public class SitesListFragment : BaseFragment
    {
        #region class SitesListViewAdapter

        /// <summary>
        ///     The sites list view adapter.
        /// </summary>
        private class SitesListViewAdapter : BaseListViewAdapter<SiteModel, SitesListViewAdapter.ViewHolder>
        {
            #region Constructors and Destructors

            /// <summary>
            ///     Initializes a new instance of the <see cref="SitesListViewAdapter" /> class. 
            ///     Constructor
            /// </summary>
            /// <param name="context">
            ///     Context
            /// </param>
            /// <param name="items">
            ///     Sites adapter items
            /// </param>
            /// <param name="itemLayoutId">
            ///     Item layout identifier
            /// </param>
            /// <param name="listView">
            ///     Associated with adapter listview
            /// </param>
            public SitesListViewAdapter(
                Context context, ObservableCollection<SiteModel> items, int itemLayoutId, ListView listView)
                : base(context, items, itemLayoutId, listView)
            {
            }

            #endregion

            #region Public methods

            /// <summary>
            ///     Gets the item identifier.
            /// </summary>
            /// <param name="position">
            ///     The position.
            /// </param>
            /// <returns>
            ///     The site identifier.
            /// </returns>
            public override long GetItemId(int position)
            {
                // Returns the site's own Id rather than the position, so the list keeps a stable
                // identity for each row when sites are reordered, added or removed.
                return this._items[position].Site.Id;
            }

            /// <summary>
            ///     Updates the view holder with the item data.
            /// </summary>
            /// <param name="item">
            ///     The item.
            /// </param>
            /// <param name="viewHolder">
            ///     The view holder.
            /// </param>
            public override void UpdateViewHolder(SiteModel item, ViewHolder viewHolder)
            {
                // Null items or holders are ignored so that a row can be rebound while the list is
                // still being populated.
                if (item == null)
                {
                    return;
                }

                if (viewHolder == null)
                {
                    return;
                }

                viewHolder.SetFaviconImage(item.FaviconBitmapImage);
                viewHolder.SetNewItemsCount(item.TotalNewItemsCount);
                viewHolder.SetSiteDisplayName(item.Site.DisplayName);
            }

            #endregion

            #region Methods

            /// <summary>
            ///     The item property changed.
            /// </summary>
            /// <param name="sender">
            ///     The sender.
            /// </param>
            /// <param name="propertyName">
            ///     The property name.
            /// </param>
            protected override void ItemPropertyChanged(SiteModel sender, string propertyName)
            {
                // Only changes to these three properties redraw the row; any other property change
                // is ignored here.
                if (propertyName == "TotalNewItemsCount" || propertyName == "FaviconBitmapImage"
                    || propertyName == "SiteDisplayName")
                {
                    this.UpdateViewHolder(sender);
                    this.NotifyDataSetChanged();
                }
            }

            /// <summary>
            ///     The generate holder.
            /// </summary>
            /// <param name="view">
            ///     The view.
            /// </param>
            /// <returns>
            ///     The <see cref="ViewHolder" />.
            /// </returns>
            protected override ViewHolder GenerateHolder(View view)
            {
                return new ViewHolder(view);
            }

            #endregion

            #region class ViewHolder

            /// <summary>
            ///     The view holder cache class to improve ListView performance
            /// </summary>
            public class ViewHolder : ListItemViewHolder
            {
                #region Fields

                /// <summary>
                ///     New items count control
                /// </summary>
                private readonly TextInsideRect _newItemsCountControl;

                /// <summary>
                ///     Site Favicon image control
                /// </summary>
                private readonly ImageView _faviconImageViewControl;

                /// <summary>
                ///     Site display name control
                /// </summary>
                private readonly TextView _siteDisplayNameControl;

                /// <summary>
                ///     Updating indicator control
                /// </summary>
                private readonly ProgressBar _updatingIndicator;

                #endregion

                #region Constructors and Destructors

                /// <summary>
                ///     Initializes a new instance of the <see cref="ViewHolder" /> class. 
                ///     Constructor
                /// </summary>
                /// <param name="view">
                ///     The view.
                /// </param>
                public ViewHolder(View view)
                    : base(view)
                {
                    this._faviconImageViewControl = view.FindViewById<ImageView>(Resource.Id.siteFavicon);
                    this._siteDisplayNameControl = view.FindViewById<TextView>(Resource.Id.siteDisplayName);
                    this._newItemsCountControl = view.FindViewById<TextInsideRect>(Resource.Id.newItemsCount);
                    this._updatingIndicator = view.FindViewById<ProgressBar>(Resource.Id.updating);
                }

                #endregion

                #region Public methods

                /// <summary>
                ///     The set favicon image.
                /// </summary>
                /// <param name="image">
                ///     The image.
                /// </param>
                public void SetFaviconImage(Bitmap image)
                {
                    // Each control may be missing from the item layout, since the two layout
                    // variants differ, so every setter checks for null.
                    if (this._faviconImageViewControl != null)
                    {
                        this._faviconImageViewControl.SetImageBitmap(image);
                    }
                }

                /// <summary>
                ///     Sets site's display name
                /// </summary>
                /// <param name="displayName">
                ///     The display name.
                /// </param>
                public void SetSiteDisplayName(string displayName)
                {
                    if (this._siteDisplayNameControl != null)
                    {
                        this._siteDisplayNameControl.Text = displayName;
                    }
                }

                /// <summary>
                ///     The set new items count.
                /// </summary>
                /// <param name="itemsCount">
                ///     The items count.
                /// </param>
                public void SetNewItemsCount(int itemsCount)
                {
                    if (this._newItemsCountControl != null)
                    {
                        // A count of zero or less hides the badge completely rather than showing
                        // "0".
                        if (itemsCount > 0)
                        {
                            // Invariant culture keeps the digits the same whatever the device
                            // locale.
                            this._newItemsCountControl.Text =
                                itemsCount.ToString(CultureInfo.InvariantCulture);
                            this._newItemsCountControl.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            this._newItemsCountControl.Visibility = ViewStates.Gone;
                        }
                    }
                }

                /// <summary>
                ///     The set updating ring.
                /// </summary>
                /// <param name="isLoading">
                ///     The is loading.
                /// </param>
                public void SetUpdatingRing(bool isLoading)
                {
                }

                #endregion
            }

            #endregion
        }

        #endregion

        #region Fields

        /// <summary>
        ///     The _list view.
        /// </summary>
        private ListView _listView;

        /// <summary>
        ///     View model
        /// </summary>
        private SitesListModel _viewModel;

        /// <summary>
        ///     Is loading observer object
        /// </summary>
        private IDisposable _isLoadingObserver;

        /// <summary>
        ///     Add new site command
        /// </summary>
        private DelegateCommand _addNewSiteCommand;

        /// <summary>
        ///     Delete site command
        /// </summary>
        private DelegateCommand _deleteSiteCommand;

        /// <summary>
        ///     Site settings command
        /// </summary>
        private DelegateCommand _siteSettingsCommand;

        /// <summary>
        ///     Update feeds command
        /// </summary>
        private DelegateCommand _updateSitesCommand;

        /// <summary>
        ///     App settings open command
        /// </summary>
        private DelegateCommand _appSettingsCommand;

        /// <summary>
        ///     Manage sites list command
        /// </summary>
        private DelegateCommand _manageSitesListCommand;

        /// <summary>
        ///     SwipeRefreshLayout Control
        /// </summary>
        private SwipeRefreshLayout _swipeRefreshLayout;

        /// <summary>
        ///     Sites adapter
        /// </summary>
        private SitesListViewAdapter _adapter;

        /// <summary>
        ///     Deletion message question Format string
        /// </summary>
        private string _deleteMsgQuestion;

        /// <summary>
        ///     The main activity.
        /// </summary>
        private BaseActivity _mainActivity;

        /// <summary>
        ///     Observer that watch mygrouped news feed visibility
        /// </summary>
        private IDisposable _newEntriesFeedVisibilityObserver;

        /// <summary>
        /// Entries count observer
        /// </summary>
        private IDisposable _newEntriesCountObserver;

        /// <summary>
        ///     The list view header.
        /// </summary>
        private View _listViewHeader;

        /// <summary>
        ///     The grouped news count.
        /// </summary>
        private TextInsideRect _groupedNewsCount;

        /// <summary>
        ///     The default selection color drawable
        /// </summary>
        private Drawable _selectionDrawable;

        /// <summary>
        ///     The header separator.
        /// </summary>
        private View _headerSeparator;

        #endregion

        #region Public methods

        /// <summary>
        ///     Called when the fragment is attached to its parent
        /// </summary>
        /// <param name="activity">
        ///     The activity.
        /// </param>
        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            if (this._mainActivity == null && activity != null)
            {
                // If the activity is not a BaseActivity, _mainActivity stays null, and later calls
                // through it throw.
                this._mainActivity = activity as BaseActivity;
            }
        }

        /// <summary>
        ///     The on create.
        /// </summary>
        /// <param name="savedInstanceState">
        ///     The saved instance state.
        /// </param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The activity reference is filled in again at each lifecycle step in case OnAttach
            // did not set it.
            if (this._mainActivity == null && this.Activity != null)
            {
                this._mainActivity = this.Activity as BaseActivity;
            }

            this._viewModel = new SitesListModel(this._mainActivity);
            // The delete prompt is a format string; argument {0} receives the site's host name.
            this._deleteMsgQuestion = this._mainActivity.Resources.GetString(Resource.String.field_delete_question);
            this.InitCommands();

            // Both calls are needed before the options menu can show the commands registered in
            // InitCommands.
            this.HasOptionsMenu = true;
            this.SetOptionsMenu(Resource.Menu.sites_list);
        }

        /// <summary>
        ///     Fragment create view
        /// </summary>
        /// <param name="inflater">
        ///     The inflater.
        /// </param>
        /// <param name="container">
        ///     The container.
        /// </param>
        /// <param name="savedInstanceState">
        ///     The saved instance state.
        /// </param>
        /// <returns>
        ///     The <see cref="View" />.
        /// </returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (this._mainActivity == null && this.Activity != null)
            {
                this._mainActivity = this.Activity as BaseActivity;
            }

            // Create and layout the SwipeRefreshLayout based on our XML design template
            var returnView = (FrameLayout)inflater.Inflate(Resource.Layout.fragment_sites_list, container, false);

            this._listView = returnView.FindViewById<ListView>(global::Android.Resource.Id.List);
            this._swipeRefreshLayout = returnView.FindViewById<SwipeRefreshLayout>(Resource.Id.feedsRefreshLayout);
            this._swipeRefreshLayout.SetColorScheme(
                Resource.Color.pull_to_refresh_first_color,
                Resource.Color.pull_to_refresh_second_color,
                Resource.Color.pull_to_refresh_first_color,
                Resource.Color.pull_to_refresh_second_color);

            // Pull-to-refresh only starts an update when the command allows it; otherwise the
            // spinner is stopped at once so it does not keep turning.
            this._swipeRefreshLayout.SetOnRefreshListener(
                new SwipeRefreshListener(() =>
                {
                    // Don't allow refreshing content while loading or when the list is empty
                    if (this._updateSitesCommand.CanExecute(null))
                    {
                        this._updateSitesCommand.Execute(null);
                    }
                    else
                    {
                        // nothing to do
                        // stop the refreshing indicator
                        this._swipeRefreshLayout.Refreshing = false;
                    }
                }));

            this._selectionDrawable = this._listView.Selector;
            this._listViewHeader = returnView.FindViewById<RelativeLayout>(Resource.Id.header);
            this._headerSeparator = returnView.FindViewById<View>(Resource.Id.headerSeparator);
            this._groupedNewsCount = this._listViewHeader.FindViewById<TextInsideRect>(Resource.Id.newEntriesCount);
            // Tapping the header opens the combined news feed.
            this._listViewHeader.Click += (sender, args) =>
            {
                this._mainActivity.NavigateTo(typeof(GroupedNewsFeedView));
            };

            // The long-press menu on a row offers the delete and settings commands, which are
            // bound to the selected site.
            RegisterContextMenuForView(this._listView, Resource.Menu.site_in_list);
            return returnView;
        }

        /// <summary>
        ///     The on activity created.
        /// </summary>
        /// <param name="savedInstanceState">
        ///     Saved State
        /// </param>
        public override async void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (this._mainActivity == null && this.Activity != null)
            {
                this._mainActivity = this.Activity as BaseActivity;
            }

            // OnActivityCreated can run again on the same instance, so the earlier subscription is
            // disposed first to avoid handling each change twice.
            if (this._newEntriesFeedVisibilityObserver != null)
            {
                this._newEntriesFeedVisibilityObserver.Dispose();
                this._newEntriesFeedVisibilityObserver = null;
            }

            // These observers are kept in fields so they can be disposed, since they hold
            // references to this fragment.
            this._newEntriesFeedVisibilityObserver = 
                this._viewModel.OnPropertyChanges(x => x.GroupedNewEntriesInfoVisible).Subscribe(this.ShowHeader);
            this._newEntriesCountObserver?.Dispose();
            this._newEntriesCountObserver = this._viewModel.OnPropertyChanges(x => x.GroupedNewEntriesCount)
                .Subscribe(this.ShowNewEntriesCount);

            // The list is initialised before the IsLoading subscription and the adapter are
            // created, so the adapter is bound to items that are already loaded.
            await this._viewModel.InitList();
            if (this._isLoadingObserver != null)
            {
                this._isLoadingObserver.Dispose();
                this._isLoadingObserver = null;
            }

            this._isLoadingObserver = this._viewModel.OnPropertyChanges(x => x.IsLoading).Subscribe(this.ShowLoader);

            int itemLayoutId = Resource.Layout.listview_sites_item;
            // API level 11 and later use the native item layout; older versions use the fallback
            // layout.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                itemLayoutId = Resource.Layout.listview_sites_item_native;
            }

            try
            {
                this._adapter = new SitesListViewAdapter(
                    this._mainActivity, this._viewModel.Items, itemLayoutId, this._listView);
                this._listView.Adapter = this._adapter;
                this._viewModel.InitEventListeners();

                this._updateSitesCommand.RaiseCanExecuteChanged();
                this._manageSitesListCommand.RaiseCanExecuteChanged();

                this._listView.ItemClick += this.ListViewOnItemClick;

                // The periodic update check and the automatic Add dialog run only after the
                // adapter and the event listeners are in place.
                this.UpdateFeedsIfNecessary();

                // if feed list empty - open new rss source dialog window
                if (this._viewModel.Items.Count == 0 && this._addNewSiteCommand != null
                    && this._addNewSiteCommand.CanExecute(null))
                {
                    this._addNewSiteCommand.Execute(null);
                }
            }
            catch (Exception e)
            {
                // Adapter creation failures are reported rather than rethrown, because an
                // exception escaping an async void method would crash the process. The report
                // includes the null state of each dependency.
                using (var analytics = new Analytics(global::Android.App.Application.Context))
                {
                    analytics.SendException(e, false, "adapter");
                    string msg = string.Format("_mainActivity is null = {0}\\n\r\n                           Viewmodel is null = {1}\\n\r\n                           Items is null = {2}\\n\r\n                           Listview is null = {3}\\n\r\n                           Items count = {4}",
                        _mainActivity == null, _viewModel == null, _viewModel?.Items == null, _listView == null, _viewModel?.Items?.Count);
                    analytics.SendEvent("error", "SitesListViewAdapter creation fail", msg);
                }
            }
        }

        /// <summary>
        /// Updates the sites info
        /// </summary>
        public async Task UpdateSitesInfo()
        {
            // Before OnCreate has run there is no view model, and the call does nothing.
            if (this._viewModel != null)
            {
                await this._viewModel.UpdateSitesInfo();
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        ///     The update feeds if necessary.
        /// </summary>
        private void UpdateFeedsIfNecessary()
        {
            var settingsManager = new AppSettingsManager(this._mainActivity);

            DateTime lastUpdatedTime = settingsManager.LastUpdatedTime;
            double syncFreq = settingsManager.SyncFrequency.TotalMinutes;
            // Automatic refresh happens only when the last recorded update plus the sync frequency
            // lies in the past, e.g. last update 10:00 UTC with a 30 minute frequency updates on
            // any opening after 10:30 UTC. LastUpdatedTime is compared with UtcNow, so it has to
            // be stored in UTC.
            if (lastUpdatedTime.AddMinutes(syncFreq) < DateTime.UtcNow)
            {
                // When background downloads are limited to Wi-Fi and the active network is not
                // Wi-Fi, the check is skipped silently and LastUpdatedTime stays unchanged, so the
                // next opening checks again.
                if (settingsManager.DownloadFeedsInBackground == NetworkConnectionType.WiFi
                    && !this.IsConnectedToWifi(this._mainActivity))
                {
                    return;
                }

                // The update runs half a second later on the UI thread; the command is checked
                // again at that moment because loading may have started or the list may have
                // emptied in the meantime.
                Task.Delay(500).ContinueWith(
                    x =>
                    {
                        if (this._updateSitesCommand.CanExecute(null))
                        {
                            this._updateSitesCommand.Execute(null);
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Checks if device connected by wifi
        /// </summary>
        /// <param name="context">
        /// The context.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool IsConnectedToWifi(Context context)
        {
            NetworkInfo info = ((ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
            // No active network gives null, which counts as not on Wi-Fi.
            return info != null && info.Type == ConnectivityType.Wifi;
        }
        
        /// <summary>
        ///     The list view on item click.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="itemClickEventArgs">
        ///     The item click event args.
        /// </param>
        private async void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            // The position is used directly as an index into Items, which assumes the list view
            // has no header rows placed before the adapter items.
            SiteModel site = this._viewModel.Items[itemClickEventArgs.Position];
            // Navigation depends on the number of active feeds. More than one opens the feed list.
            // Exactly one opens that feed directly, except that for uCoz sites with private
            // messages the feed list opens, and for uCoz sites with a forum feed the forum
            // topics open. Zero opens private messages if the site has them, otherwise the site's
            // settings.
            if (site.ActiveFeedsCount > 1)
            {
                this._mainActivity.NavigateTo<SiteModel>(typeof(FeedsListView), site);
            }
            else if (site.ActiveFeedsCount == 1)
            {
                if (site.Site.CmsType == CmsType.Ucoz)
                {
                    if (site.Site.HasPrivateMessages)
                    {
                        this._mainActivity.NavigateTo<SiteModel>(typeof(FeedsListView), site);
                        return;
                    }
                    var forumFeed = await site.Site.GetForumFeedAsync();
                    if (forumFeed != null)
                    {
                        // The site's favicon is copied onto the feed before navigating, so the
                        // target screen can show the site's icon.
                        forumFeed.FaviconUrl = site.Site.FaviconUrl;
                        this._mainActivity.NavigateTo<RssFeed>(typeof(ForumTopicsListView), forumFeed);
                        return;
                    }
                }

                var rssFeed = await site.Site.GetFirstActiveFeedAsync();
                if (rssFeed != null)
                {
                    rssFeed.FaviconUrl = site.Site.FaviconUrl;
                    this._mainActivity.NavigateTo<RssFeed>(typeof(FeedItemsView), rssFeed);
                }
            }
            else if (site.ActiveFeedsCount == 0 && site.Site.HasPrivateMessages)
            {
                this._mainActivity.NavigateTo<SiteEntity>(typeof(PrivateMessagesView), site.Site);
            }
            else if (site.ActiveFeedsCount == 0)
            {
                //// all feed is disabled - navigate to settings
                this._mainActivity.NavigateTo<SiteEntity>(typeof(SiteSettingsView), site.Site);
            }
        }

        /// <summary>
        ///     The on updated site.
        /// </summary>
        /// <param name="siteModel">
        ///     The site model.
        /// </param>
        private void ChangeUpdatingState(SiteModel siteModel)
        {
            // A model that is no longer in the list is ignored.
            int index = this._viewModel.Items.IndexOf(siteModel);

            if (index == -1)
            {
                return;
            }

            // Update SitesInfoModel item state
            // the old ugly but functional hack to update listview item, because:
            // - simple access to viewholder property causes NullPointerException
            // - notifydatasetchanged call causes recalc of all selected listview items
            int firstVisiblePosition = this._listView.FirstVisiblePosition;
            // GetChildAt takes an index relative to the first visible row; for rows scrolled out
            // of view it returns null, and GetView then builds a view that is never shown.
            View cell = this._listView.GetChildAt(index - firstVisiblePosition);

            // Only this one row is rebound, which avoids the full refresh that
            // NotifyDataSetChanged would trigger.
            this._listView.Adapter.GetView(index, cell, this._listView);
        }

        #endregion

        /// <summary>
        /// The on resume.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            // Every time the screen is shown again, the site information is refreshed, for example
            // after returning from the settings or a feed.
            await this.UpdateSitesInfo();
        }

        /// <summary>
        ///     The _init commands.
        /// </summary>
        private void InitCommands()
        {
            this._addNewSiteCommand = new DelegateCommand(
                _ =>
                    {
                        // Fire Add New Source dialog
                        this._viewModel.ShowAddNewSiteDialog(this._mainActivity);
                    });

            this._deleteSiteCommand = new DelegateCommand(
                async param =>
                    {
                        // Fire Delete Source dialog
                        var site = (SiteModel)param;
                        var dialog = new QuestionDialog(
                            this._mainActivity, string.Format(this._deleteMsgQuestion, site.Site.HostName));
                        // The site is removed only after the user explicitly answers Yes; any
                        // other answer leaves the list unchanged.
                        DialogResult result = await dialog.ShowAsync();
                        if (result == DialogResult.Yes)
                        {
                            await this._viewModel.RemoveSite(site);
                        }
                    },
                param => !((SiteModel)param).IsLoading);

            this._siteSettingsCommand = new DelegateCommand(
                siteModel =>
                {
                    var site = ((SiteModel)siteModel).Site;
                    this._mainActivity.NavigateTo(typeof(SiteSettingsView), site);
                }, param => !((SiteModel)param).IsLoading);

            this._updateSitesCommand = new DelegateCommand(
                _ =>
                {
                    // The timestamp is written before the downloads are queued, so it records when
                    // an update was requested, whether or not the downloads succeed.
                    // UpdateFeedsIfNecessary depends on this value.
                    new AppSettingsManager(this._mainActivity).LastUpdatedTime = DateTime.UtcNow;
                    // The loop works on a copy of the items, so a change to the collection while
                    // the downloads are queued cannot break the enumeration.
                    var sites = new List<SiteModel>(this._viewModel.Items);
                    foreach (var siteModel in sites)
                    {
                        var site = siteModel.Site;
                        // Each download is only started here and not awaited, so the command
                        // returns at once and progress is reported through the view model's
                        // IsLoading.
                        DownloadNewEntriesManager.Instance.AddEntityToUpdate(site).ConfigureAwait(false);
                    }

                    using (var analytics = new Analytics(this._mainActivity))
                    {
                        analytics.SendEvent("Список сайтов", "Загрузка новых записей сайтов");
                    }
                },
                _ => (this._viewModel != null && this._viewModel.Items != null && this._viewModel.Items.Count > 0 && !this._viewModel.IsLoading));

            this._manageSitesListCommand = new DelegateCommand(
                _ =>
                {
                    // The management screen shares this view model, so reordering there changes
                    // the items shown here. It is placed on the back stack so that Back returns to
                    // this list.
                    var sitesListFragment = new DraggableSitesListFragment(this._viewModel);
                    this._mainActivity.SupportFragmentManager.BeginTransaction()
                        .AddToBackStack(null)
                        .Replace(Resource.Id.fragment_content, sitesListFragment)
                        .Commit();
                },
                _ => (this._viewModel != null && this._viewModel.Items != null && this._viewModel.Items.Count > 0 && !this._viewModel.IsLoading));

            this._appSettingsCommand = new DelegateCommand(
                _ =>
                {
                    this._mainActivity.NavigateTo(typeof(AppSettingsView));
                    // This overrides the default activity transition with a slide animation.
                    this._mainActivity.OverridePendingTransition(MySites.Android.Resource.Animation.SlideInLeft, MySites.Android.Resource.Animation.SlideOutRight);
                });

            // register commands for menu items
            this.RegisterCommandForMenuItem(Resource.Id.add_new_rss, this._addNewSiteCommand);
            this.RegisterCommandForMenuItem(Resource.Id.delete_rss, this._deleteSiteCommand);
            this.RegisterCommandForMenuItem(Resource.Id.edit_rss_source, this._siteSettingsCommand);
            this.RegisterCommandForMenuItem(Resource.Id.update_rss, this._updateSitesCommand);
            this.RegisterCommandForMenuItem(Resource.Id.manage_sites, this._manageSitesListCommand);
            this.RegisterCommandForMenuItem(Resource.Id.appsettings, this._appSettingsCommand);
        }

        private void ShowHeader(bool visible)
        {
            // The combined news header is hidden whenever there is only one site or none, even if
            // the view model marks it as visible.
            if (this._viewModel.Items.Count <= 1)
            {
                this._headerSeparator.Visibility = ViewStates.Gone;
                this._listViewHeader.Visibility = ViewStates.Gone;
                return;
            }
            this._headerSeparator.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
            this._listViewHeader.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }

        private void ShowNewEntriesCount(int count)
        {
            // The count is shown as it is, including 0, unlike the per-site badge.
            this._groupedNewsCount.Text = count.ToString(CultureInfo.InvariantCulture);
        }

        private void ShowLoader(bool isLoading)
        {
            // The header cannot be tapped while loading. The command availability and the refresh
            // spinner follow IsLoading.
            this._listViewHeader.Enabled = !isLoading;
            this._updateSitesCommand.RaiseCanExecuteChanged();
            this._manageSitesListCommand.RaiseCanExecuteChanged();
            this._swipeRefreshLayout.Refreshing = isLoading;
        }
    }
}
