/*
 * Backs a screen that lists the entries of one news feed. It keeps the full loaded list in _items
 * and the displayed subset in FilteredItems. A feed whose Id is int.MinValue is a catalog preview:
 * its entries are downloaded and parsed straight from FeedUrl, while any other feed reads its
 * entries from the local Database and refreshes through DownloadNewEntriesManager. InitList builds
 * the first list, and InitEventListeners subscribes to EventsManager streams that merge downloaded
 * entries, copy read or favorites flags, and react to settings changes. Every rebuild of the list
 * goes through FilterItems, which applies the active and show-new-only rules, posts the
 * items-updated callback and refreshes command states.
 */
namespace MySites.Android.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Reactive.Linq;
    using global::Android.Content;
    using global::Android.Text;
    using Core;
    using Core.CmsStuff;
    using Core.Entities;
    using Services;
    using Utils;
    using Utils.Html;
    using Views;

    /// <summary>
    /// View model for one feed's entry list. It relies on inherited members such as Context,
    /// IsLoading, CancellationTokenSource, CancelAllTasks, RegisterDisposable, _faviconUrl and
    /// _disposed, none of which are declared in this class.
    /// </summary>
    public class FeedItemsListModel
        : BaseModel
    {
        #region Public properties

        /// <summary>
        /// Список записей, которые нужно выводить с учетом изменений, внесенных в фильтры, видимость и пр.
        /// </summary>
        public ObservableCollection<FeedItemModel> FilteredItems { get; set; }

        public RssFeed Feed => this._feed;

        /// <summary>
        /// Which implementation this returns is fixed in InitCommands by whether the feed Id is
        /// int.MinValue: queued download for database feeds, direct download for catalog feeds.
        /// </summary>
        public DelegateCommand UpdateFeedCommand => this._updateFeedCommand;

        /// <summary>
        /// Can execute only while FilteredItems holds at least one unread entry.
        /// </summary>
        public DelegateCommand MarkAllAsReadCommand => this._markAllAsReadCommand;
        public DelegateCommand AppSettingsCommand => this._appSettingsCommand;

        /// <summary>
        /// Assigned only for catalog feeds (Id == int.MinValue); for database feeds the field stays
        /// null.
        /// </summary>
        public DelegateCommand AddFeedToDbCommand => this._addFeedToDbCommand;

        public bool HasEntries
        {
            get
            {
                // False both before the first load (null) and when filtering leaves nothing.
                // FilterItems raises PropertyChanged for this name after every rebuild.
                return this.FilteredItems != null && (this.FilteredItems).Count > 0;
            }
        }

        /// <summary>
        /// Assigned only for database feeds (Id != int.MinValue); for catalog feeds the field stays
        /// null.
        /// </summary>
        public DelegateCommand SiteSettingsCommand => this._siteSettingsCommand;

        #endregion

        #region Не публичные поля

        /// <summary>
        /// The reference is readonly, but the site-settings listener overwrites this object's
        /// IsActive flag, which changes what FilterItems shows.
        /// </summary>
        private readonly RssFeed _feed;
        /// <summary>
        /// Copied into every FeedItemModel built by this class.
        /// </summary>
        private readonly string _hostName;

        private double _desiredImgWidth;

        /// <summary>
        /// Полный список загруженных элементов
        /// </summary>
        private List<FeedItemModel> _items;

        /// <summary>
        /// Starts from AppSettingsManager at construction and is updated only by the
        /// AppSettingsChanged listener, which then calls FilterItems.
        /// </summary>
        private bool _showNewEntriesOnly;
        /// <summary>
        /// Loaded lazily from the database by the site-settings command or by
        /// RevertInFavoritesStatusAsync, whichever runs first, and reused afterwards.
        /// </summary>
        private SiteEntity _site;

        /// <summary>
        /// Вызывается, когда загруженный список записей был обновлен
        /// </summary>
        private readonly Action _itemsUpdatedCallback;

        #endregion

        #region Команды

        private DelegateCommand _appSettingsCommand;
        private DelegateCommand _markAllAsReadCommand;
        private DelegateCommand _updateFeedCommand;
        /// <summary>
        /// Its callback, set up in the constructor, decides the navigation that follows when a
        /// catalog feed is added.
        /// </summary>
        private readonly SitesCatalogHelper _sitesCatalogHelper;
        private DelegateCommand _addFeedToDbCommand;
        private DelegateCommand _siteSettingsCommand;

        #endregion

        #region Подписки на события

        /// <summary>
        /// Each of these is created in InitEventListeners and passed to RegisterDisposable at once.
        /// </summary>
        private IDisposable _entityDownloadStarted;
        private IDisposable _isLoadingObserver;
        private IDisposable _appSettingsChanged;
        private IDisposable _siteSettingsChanged;
        private IDisposable _rssItemReadStatusChanged;
        private IDisposable _rssFeedDownloadFinished;
        private IDisposable _favoritesStatusChanged;

        #endregion

        /// <summary>
        /// Модель списка записей новостной ленты
        /// </summary>
        /// <param name="context"></param>
        /// <param name="feed">Новостная лента или превью новостной ленты из каталога</param>
        /// <param name="hostName"></param>
        /// <param name="desiredImgWidth"></param>
        /// <param name="itemsUpdatedCallback">Вызывается, когда загруженный список записей был обновлен</param>
        public FeedItemsListModel(
            BaseActivity context,
            RssFeed feed,
            string hostName,
            double desiredImgWidth,
            Action itemsUpdatedCallback) : base(context, feed.FaviconUrl)
        {
            // FilterItems and the listeners call this delegate without a null check, so it is
            // rejected here.
            if (itemsUpdatedCallback == null)
            {
                throw new ArgumentNullException(nameof(itemsUpdatedCallback));
            }

            this._feed = feed;
            this._hostName = hostName;
            this._desiredImgWidth = desiredImgWidth;
            this._itemsUpdatedCallback = itemsUpdatedCallback;
            // InitCommands reads _feed.Id to choose its command set, so it must run after _feed is
            // assigned. The add-to-database command touches _sitesCatalogHelper only when it runs,
            // so that helper can be built later.
            this.InitCommands();

            var appSettingsManager = new AppSettingsManager(context);
            // A snapshot of the setting at construction; later changes arrive through the
            // AppSettingsChanged listener.
            this._showNewEntriesOnly = appSettingsManager.ShowNewEntriesOnly;

            this._sitesCatalogHelper = new SitesCatalogHelper(
                this,
                this._feed,
                foundSite => 
                {
                    // A null site means no match was found, and no navigation happens.
                    if (foundSite == null)
                    {
                        return;
                    }

                    // Calls OnBackPressed first and then opens SiteSettingsView for the found
                    // site.
                    var activity = (BaseActivity)this.Context; 
                    activity.OnBackPressed();
                    activity.NavigateTo<SiteEntity>(typeof(SiteSettingsView), foundSite);
                }
            );
        }

        #region Не публичные методы

        /// <summary>
        /// Инициализация команд
        /// </summary>
        private void InitCommands()
        {
            #region Команда перехода к настройкам приложения
            // Uses the _context field directly. Entering uses no_animation and leaving uses
            // fade_out.
            _appSettingsCommand = new DelegateCommand(
                _ =>
                {
                    _context.NavigateTo(typeof(AppSettingsView));
                    _context.OverridePendingTransition(Resource.Animation.no_animation, Resource.Animation.fade_out);
                });
            #endregion

            #region Команда пометки всех записей в ленте прочитанными
            // The whole feed is marked read in the database first. Only after that are the
            // in-memory entries flipped and announced.
            this._markAllAsReadCommand = new DelegateCommand(
                async _ =>
                {
                    this.IsLoading = true;

                    using (var database = new Database())
                    {
                        await database.MarkItemsAsReadForFeedAsync(this._feed);
                    }

                    // Only entries in FilteredItems are flipped and announced. The database call
                    // covers every entry of the feed. Each announcement also reaches this model's
                    // own read-status listener, which posts a command refresh and the
                    // items-updated callback.
                    foreach (var item in this.FilteredItems.Where(x => x.FeedItem.IsRead == false).Select(x => x.FeedItem).ToList())
                    {
                        item.IsRead = true;
                        EventsManager.Instance.SendRssItemReadStatusChanged(item);
                    }

                    // Cleared before the analytics event, so analytics does not hold the busy
                    // state.
                    this.IsLoading = false;

                    using (var analytics = new Analytics(this.Context))
                    {
                        analytics.SendEvent("Список новостей RSS ленты", "Пометка всех записей прочитанными", this._feed.FeedTitle);
                    }
                },
                _ => this.FilteredItems != null && this.FilteredItems.Count > 0 && this.FilteredItems.Any(x => x.FeedItem.IsRead == false)
            );
            #endregion

            #region Команда обновления записей в ленте
            // int.MinValue is the marker for a catalog preview that has no database row; any other
            // Id means a stored feed.
            if (this._feed.Id != int.MinValue)
            {
                #region Полноценную ленту из базы; команда обновляет записи в ленте посредством менеджера загрузок
                // Only queues the feed. The EntityDownloadStarted and RssFeedDownloadFinished
                // subscriptions, filtered by this feed's Id, set IsLoading and merge the results.
                this._updateFeedCommand = new DelegateCommand(
                    _ =>
                    {
                        #region Отменить остальные операции загрузки новых записей
                        this.CancelAllTasks();
                        #endregion

                        DownloadNewEntriesManager.Instance.AddEntityToUpdate(this._feed);

                        using (var analytics = new Analytics(this.Context))
                        {
                            analytics.SendEvent("Список новостей RSS ленты", "Обновление списка записей", this._feed.FeedTitle);
                        }
                    },
                    _ => this._feed.IsActive && this.FilteredItems != null && !this.IsLoading
                );
                #endregion

                #region Команда перехода к странице с настройками сайта
                this._siteSettingsCommand = new DelegateCommand(
                    async _ =>
                    {
                        // The site is loaded once and cached in _site, which
                        // RevertInFavoritesStatusAsync also fills and reads.
                        if (this._site == null)
                        {
                            using (var database = new Database())
                            {
                                this._site = await database.GetSiteByIdAsync(this._feed.SiteId).ConfigureAwait(false);
                            }
                        }

                        ((BaseActivity)this.Context).NavigateTo<SiteEntity>(typeof(SiteSettingsView), this._site);
                    }
                );
                #endregion
            }
            else
            {
                #region Полноценную ленту из каталога; команда обновляет записи в ленте из сети напрямую
                // Catalog feeds have no database entries, so this downloads, parses and replaces
                // the whole list itself.
                this._updateFeedCommand = new DelegateCommand(
                    async _ =>
                    {
                        #region Отменить остальные операции загрузки новых записей
                        this.CancelAllTasks();
                        #endregion

                        // Both commands are refreshed at once so they appear disabled while the
                        // download runs; each exit path below resets the flag and refreshes them
                        // again.
                        this.IsLoading = true;
                        this._updateFeedCommand.RaiseCanExecuteChanged();
                        this._addFeedToDbCommand.RaiseCanExecuteChanged();

                        var items = new List<RssFeedItem>();

                        DownloadContentResult feedContent;
                        try
                        {
                            feedContent = await HttpUtils.DownloadContent(this._feed.FeedUrl, this.CancellationTokenSource.Token);
                        }
                        catch (OperationCanceledException)
                        {
                            // A cancelled download also gives the busy flag and commands back.
                            this.IsLoading = false;
                            this._updateFeedCommand.RaiseCanExecuteChanged();
                            this._addFeedToDbCommand.RaiseCanExecuteChanged();
                            return;
                        }
                        // Any status other than OK shows a toast and keeps the current list
                        // untouched.
                        if (feedContent.ResponseStatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var appSettingsManager = new AppSettingsManager(this.Context);

                            // A null parse result leaves items empty, so the list is cleared
                            // without a toast.
                            var rssFeed = RssFeed.TryParseString(
                                feedContent.Content,
                                appSettingsManager.NumberOfEntriesToKeep,
                                this.CurrentLanguage,
                                CmsType.Unknown
                            );
                            if (rssFeed != null)
                            {
                                // Each entry gets a made-up Id counting up from int.MinValue in
                                // parse order, before sorting. Three parsed entries get
                                // int.MinValue, int.MinValue + 1 and int.MinValue + 2. FeedId is
                                // set to the feed's own Id, which is int.MinValue, so the read and
                                // favorites listeners still match these entries.
                                int itemId = int.MinValue;
                                foreach (var rssFeedItem in rssFeed.Items)
                                {
                                    rssFeedItem.FeedId = this._feed.Id;
                                    rssFeedItem.Id = itemId;
                                    rssFeedItem.FaviconUrl = this._feed.FaviconUrl;
                                    rssFeedItem.SiteDisplayName = this._feed.FeedTitle;

                                    itemId += 1;
                                }

                                // Sorted newest first, the same order the download-finished
                                // listener restores.
                                items = rssFeed.Items.OrderByDescending(x => x.PubDateTime).ToList();

                                using (var analytics = new Analytics(this.Context))
                                {
                                    analytics.SendEvent("Список новостей RSS ленты (каталог)", "Обновление списка записей", rssFeed.FeedTitle);
                                }
                            }
                        }
                        else
                        {
                            this.Context.ShowToast(Resource.String.toast_WebExceptionOccured);
                            using (var analytics = new Analytics(this.Context))
                            {
                                analytics.SendEvent("Список новостей RSS ленты (каталог)", "Ошибка загрузки списка новостей", this._feed.FeedUrlAsString);
                            }

                            this.IsLoading = false;
                            this._updateFeedCommand.RaiseCanExecuteChanged();
                            this._addFeedToDbCommand.RaiseCanExecuteChanged();
                            return;
                        }

                        // Entries are wrapped with ParsedBlocks left null; Dispose skips entries
                        // whose ParsedBlocks is null.
                        var parsedItems = new List<FeedItemModel>();
                        if (items != null)
                        {
                            foreach (var item in items)
                            {
                                item.ModuleType = this._feed.ModuleType;

                                var doc = new HtmlAgilityPack.HtmlDocument();
                                doc.LoadHtml(item.Description);

                                parsedItems.Add(new FeedItemModel
                                {
                                    FeedItem = item,
                                    HostName = this._hostName,
                                    ParsedBlocks = null
                                });
                            }
                        }

                        // The old list is replaced outright, not merged. FilterItems then rebuilds
                        // FilteredItems and notifies the view.
                        this._items = new List<FeedItemModel>(parsedItems);
                        this.IsLoading = false;
                        this._updateFeedCommand.RaiseCanExecuteChanged();
                        this._addFeedToDbCommand.RaiseCanExecuteChanged();
                        this.FilterItems();  
                    },
                    _ => this.IsLoading == false
                );
                #endregion

                #region Команда добавления ленты в избранное
                // The helper's callback, set in the constructor, handles navigation when a
                // matching site is found.
                this._addFeedToDbCommand = new DelegateCommand(
                    async _ => await this._sitesCatalogHelper.TryAddFeedToDb(),
                    _ => this.IsLoading == false
                );
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Первичная инициализация списка
        /// </summary>
        /// <returns></returns>
        public async Task<ObservableCollection<FeedItemModel>> InitList()
        {
            // Set before either branch so the commands stay disabled during the first load.
            this.IsLoading = true;

            var items = new List<RssFeedItem>();
            if (this._feed.Id == int.MinValue)
            {
                DownloadContentResult feedContent = null;
                try
                {
                    // Any exception, cancellation included, is swallowed here. feedContent stays
                    // null and the failure branch below handles it.
                    feedContent = await HttpUtils.DownloadContent(this._feed.FeedUrl, this.CancellationTokenSource.Token);
                }
                catch
                {
                }

                // On failure the method shows a toast, leaves the screen through OnBackPressed and
                // returns null, so callers must expect a null result.
                if (feedContent != null && feedContent.ResponseStatusCode == System.Net.HttpStatusCode.OK)
                {
                    var appSettingsManager = new AppSettingsManager(this.Context);

                    var rssFeed = RssFeed.TryParseString(
                        feedContent.Content,
                        appSettingsManager.NumberOfEntriesToKeep,
                        this.CurrentLanguage,
                        CmsType.Unknown
                    );
                    // A feed that can't be parsed gives an empty list and no toast.
                    if (rssFeed != null)
                    {
                        // Same Id scheme as the catalog update command, counting up from
                        // int.MinValue in parse order.
                        int itemId = int.MinValue;
                        foreach (var rssFeedItem in rssFeed.Items)
                        {
                            rssFeedItem.FeedId = this._feed.Id;
                            rssFeedItem.Id = itemId;
                            rssFeedItem.FaviconUrl = this._feed.FaviconUrl;
                            rssFeedItem.SiteDisplayName = this._feed.FeedTitle;

                            itemId += 1;
                        }

                        items = rssFeed.Items.OrderByDescending(x => x.PubDateTime).ToList();
                    }
                }
                else
                {
                    this.Context.ShowToast(Resource.String.toast_WebExceptionOccured);
                    using (var analytics = new Analytics(this.Context))
                    {
                        analytics.SendEvent("Список новостей RSS ленты (каталог)", "Ошибка загрузки списка новостей", this._feed.FeedUrlAsString);
                    }

                    ((global::Android.App.Activity)this.Context).OnBackPressed();
                    return null;
                }
            }
            else
            {
                using (var database = new Database())
                {
                    // After ConfigureAwait(false) the rest of this method may continue off the UI
                    // thread. FilterItems posts the items-updated callback to the application's
                    // context.
                    var feedItems = await database.GetItemsForFeedAsync(this._feed).ConfigureAwait(false);

                    items = feedItems.OrderByDescending(x => x.PubDateTime).ToList();
                }

                using (var analytics = new Analytics(this.Context))
                {
                    analytics.SendEvent("Список новостей RSS ленты", "Просмотр записей", this._feed.FeedTitle);
                }
            }

            var itemsParsed = new List<FeedItemModel>();
            if (items != null)
            {
                foreach (var item in items)
                {
                    item.ModuleType = this._feed.ModuleType;

                    itemsParsed.Add(new FeedItemModel
                    {
                        FeedItem = item,
                        HostName = this._hostName,
                        ParsedBlocks = null                        
                    });
                }
            }

            // FilterItems copies from this list into a new ObservableCollection, so later changes
            // to _items are not shown until it runs again.
            this._items = itemsParsed;
            this.IsLoading = false;

            this.FilterItems();

            // The same instance as FilteredItems at this moment. Later calls to FilterItems
            // replace the property but not the returned collection.
            return this.FilteredItems;
        }

        /// <summary>
        /// Обработка списка новостей для правильного вывода
        /// </summary>
        private void FilterItems()
        {
            // An inactive feed always shows an empty list, whatever the show-new-only setting
            // says, so HasEntries becomes false.
            if (this._feed.IsActive == false)
            {
                this.FilteredItems = new ObservableCollection<FeedItemModel>();
            }
            else
            {
                // With 5 loaded entries of which 2 are unread, show-new-only gives 2 rows and
                // otherwise 5. An entry marked read later stays visible until the next call.
                this.FilteredItems = this._showNewEntriesOnly ? new ObservableCollection<FeedItemModel>(this._items.Where(x => x.FeedItem.IsRead == false)) : new ObservableCollection<FeedItemModel>(this._items);
            }

            // Posted instead of invoked because this method is reached from database continuations
            // and event handlers that may run off the UI thread.
            global::Android.App.Application.SynchronizationContext.Post(
                _ =>
                {
                    this._itemsUpdatedCallback.Invoke();
                },
                null
            );

             #region Уведомить команды о необходимости обновить состояние
             // Both commands depend on FilteredItems, which was just replaced, so their states are
             // recomputed.
             this._markAllAsReadCommand.RaiseCanExecuteChanged();
             this._updateFeedCommand.RaiseCanExecuteChanged();
             #endregion

             OnPropertyChanged("HasEntries");
        }

        /// <summary>
        /// Переключить статус прочтения записи
        /// </summary>
        /// <param name="feedItemsModel"></param>
        /// <returns></returns>
        public async Task RevertIsReadStatusAsync(FeedItemModel feedItemsModel)
        {
            // The flag is flipped in memory, then saved, then announced. The announcement reaches
            // this model's read-status listener, which updates the matching entry and posts the
            // callback. The list is not filtered again, so in show-new-only mode an entry marked
            // read stays visible.
            feedItemsModel.FeedItem.IsRead = !feedItemsModel.FeedItem.IsRead;

            using (var database = new Database())
            {
                await database.UpdateRssFeedItemAsync(feedItemsModel.FeedItem).ConfigureAwait(false);
            }

            EventsManager.Instance.SendRssItemReadStatusChanged(feedItemsModel.FeedItem);

            this._markAllAsReadCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Отменить или сменить режим переключения/сохранения в избранное
        /// </summary>
        /// <param name="feedItemsModel"></param>
        /// <returns></returns>
        public async Task RevertInFavoritesStatusAsync(FeedItemModel feedItemsModel)
        {
            using (var database = new Database())
            {
                // Uses the entry's SiteId and the same _site cache as the site-settings command.
                if (this._site == null)
                {
                    this._site = await database.GetSiteByIdAsync(feedItemsModel.FeedItem.SiteId).ConfigureAwait(false);
                }

                // FaviconUrl and ModuleType are set before ToFavoritedItem, so the favorite record
                // built from the entry carries them.
                feedItemsModel.FeedItem.IsInFavorites = !feedItemsModel.FeedItem.IsInFavorites;
                feedItemsModel.FeedItem.FaviconUrl = this._faviconUrl;
                feedItemsModel.FeedItem.ModuleType = this._feed.ModuleType;

                var favoriteItem = feedItemsModel.FeedItem.ToFavoritedItem();

                // Only adding needs the site's display name. Removal uses the same favorite record
                // built from the entry.
                if (feedItemsModel.FeedItem.IsInFavorites)
                {
                    favoriteItem.SiteDisplayName = this._site.DisplayName;
                    await database.AddNewFavoritedItemAsync(favoriteItem).ConfigureAwait(false);
                }
                else
                {
                    await database.RemoveFavoritedItemAsync(favoriteItem).ConfigureAwait(false);
                }

                // The announcement carries both objects. This model's own favorites listener
                // matches it by FeedId and entry Id.
                EventsManager.Instance.SendFavoritedStatusChanged(feedItemsModel.FeedItem, favoriteItem);
            }
        }

        /// <summary>
        /// Обработка изменения моделей
        /// </summary>
        public void InitEventListeners()
        {
            // SynchronizationContext.Current is read when this method runs, so calling it on the
            // UI thread makes these handlers run there too.
            this._entityDownloadStarted = (EventsManager.Instance.EntityDownloadStarted.Where(x => x.Entity == DownloadableEntity.RssFeed && x.FeedId == this._feed.Id).ObserveOn(System.Threading.SynchronizationContext.Current))
                .Subscribe(
                    _ => 
                    {
                        this.IsLoading = true;
                    });
            this.RegisterDisposable(this._entityDownloadStarted);

            #region Обновление текущего списка после загрузки новых записей
            this._rssFeedDownloadFinished = (EventsManager.Instance.RssFeedDownloadFinished
                .Where(x => x.DownloadTaskInfo.Entity == DownloadableEntity.RssFeed
                            && x.DownloadTaskInfo.FeedId == this._feed.Id)
                .Select(x => x.FeedDownloadResult)
                .ObserveOn(System.Threading.SynchronizationContext.Current))
                .Subscribe(
                    result =>
                    {
                        var modificationNeeded = false;

                        #region Remove items
                        // Entries whose Id is missing from KeptEntriesIds are removed. With loaded
                        // Ids {1, 2, 3}, kept Ids {2, 3, 4} and one new entry with Id 4, Id 1 is
                        // removed, Id 4 is added, and the list is sorted again.
                        var obsoleteEntries = this._items.Where(i => result.RemovedEntriesResult.KeptEntriesIds.Contains(i.FeedItem.Id) == false).ToList();
                        foreach (var item in obsoleteEntries)
                        {
                            this._items.Remove(item);
                            modificationNeeded = true;
                        }
                        #endregion

                        #region Insert new items
                        // New entries are appended unsorted; the sort below puts them in place.
                        foreach (var feedItem in result.NewSavedEntries)
                        {
                            var doc = new HtmlAgilityPack.HtmlDocument();
                            doc.LoadHtml(feedItem.Description);

                            this._items.Add(new FeedItemModel
                            {
                                FeedItem = feedItem,
                                HostName = this._hostName,
                                ParsedBlocks = null
                            });
                            modificationNeeded = true;
                        }
                        #endregion

                        // The sort and rebuild run only when something changed, but IsLoading is
                        // cleared either way.
                        if (modificationNeeded)
                        {
                            // Порядок записей должен быть прежним - отсортированным по дате в обратном порядке
                            this._items = new List<FeedItemModel>(this._items.OrderByDescending(x => x.FeedItem.PubDateTime));
                            this.FilterItems();
                        }

                        this.IsLoading = false;
                    });
            this.RegisterDisposable(this._rssFeedDownloadFinished);
            #endregion

            #region Отметить сохраненные и/или несохраненные записи в избранном
            // No ObserveOn here, so the handler runs on the thread that sends the event. That is
            // why the callback is posted.
            this._favoritesStatusChanged = (EventsManager.Instance.FavoritedStatusChanged
                .Where(x => x.ChangedRssItem.FeedId == this._feed.Id)
                .Select(x => x.ChangedRssItem))
                .Subscribe(
                    changedItem =>
                    {
                        // Only FilteredItems is searched, so an entry hidden by the filter keeps
                        // its old favorites flag.
                        var feedItem = this.FilteredItems.FirstOrDefault(x => x.FeedItem.Id == changedItem.Id);
                        if (feedItem == null)
                        {
                            return;
                        }

                        feedItem.FeedItem.IsInFavorites = changedItem.IsInFavorites;

                        global::Android.App.Application.SynchronizationContext.Post(
                            _ =>
                            {
                                this._itemsUpdatedCallback.Invoke();
                            },
                            null
                        );
                    });
            this.RegisterDisposable(this._favoritesStatusChanged);
            #endregion

            #region Отметить значок новости как "прочитанный/непрочитанный внешним образом"
            // Same pattern as the favorites listener: only visible entries are updated, and the
            // command refresh and callback are posted to the application's context.
            this._rssItemReadStatusChanged = (EventsManager.Instance.RssItemReadStatusChanged.Where(item => item.FeedId == this._feed.Id))
                .Subscribe(item =>
                {
                    var feedItem = this.FilteredItems.FirstOrDefault(x => x.FeedItem.Id == item.Id);
                    if (feedItem == null)
                    {
                        return;
                    }

                    feedItem.FeedItem.IsRead = item.IsRead;

                    global::Android.App.Application.SynchronizationContext.Post(
                            _ =>
                            {
                                this._markAllAsReadCommand.RaiseCanExecuteChanged();
                                this._itemsUpdatedCallback.Invoke();
                            },
                            null
                        );
                });
            this.RegisterDisposable(this._rssItemReadStatusChanged);
            #endregion

            #region Настройки приложения
            // Only the ShowNewEntriesOnly property is handled; its value is cast to bool.
            this._appSettingsChanged = (EventsManager.Instance.AppSettingsChanged.Where(x => x.PropertyName == "ShowNewEntriesOnly")
                .Select(x => (bool)x.PropertyValue)
                .ObserveOn(System.Threading.SynchronizationContext.Current))
                .Subscribe(
                    x =>
                    {
                        this._showNewEntriesOnly = x;
                        this.FilterItems();
                    });
            this.RegisterDisposable(this._appSettingsChanged);
            #endregion

            #region Обновление состояния команд
            // Only the update command's can-execute depends on IsLoading in both command sets, so
            // it is refreshed on every change.
            this._isLoadingObserver = (this.OnPropertyChanges(x => x.IsLoading)
                .ObserveOn(System.Threading.SynchronizationContext.Current))
                .Subscribe(
                    x => 
                    {
                        this._updateFeedCommand.RaiseCanExecuteChanged();
                    });
            this.RegisterDisposable(this._isLoadingObserver);
            #endregion

            #region Изменение страницы настроек сайта
            // A change to this feed's site reloads the feed from the database and copies only its
            // IsActive flag before rebuilding the list.
            this._siteSettingsChanged = (EventsManager.Instance.SiteSettingsChanged
                .Where(x => this._feed != null && x.Id == this._feed.SiteId)
                .ObserveOn(System.Threading.SynchronizationContext.Current))
                .Subscribe(
                    async x =>
                    {
                        using (var database = new Database())
                        {
                            var feed = await database.GetFeedByIdAsync(this._feed.Id);
                            this._feed.IsActive = feed.IsActive;

                            this.FilterItems();
                        }
                    });
            this.RegisterDisposable(this._siteSettingsChanged);
            #endregion
        }

        /// <summary>
        /// Dispose элементов с анимацией и их детей
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The guard makes repeated calls do nothing here; the base Dispose still runs each
            // time.
            if (this._disposed == false)
            {
                if (disposing)
                {
                    if (this._items != null)
                    {
                        foreach (var item in this._items)
                        {
                            if (item.ParsedBlocks != null)
                            {
                                // Every HtmlImageSpan over the whole text of ParsedBlocks is
                                // disposed. Entries with null ParsedBlocks are skipped.
                                foreach (var span in item.ParsedBlocks.GetSpans(0, item.ParsedBlocks.Length(), Java.Lang.Class.FromType(typeof(HtmlImageSpan))))
                                {
                                    ((HtmlImageSpan)span).Dispose();
                                }
                            }
                        }
                    }

                    // Cleared after the spans are released, so this list no longer holds the
                    // entries.
                    this._items = null;
                }
            }

            base.Dispose(disposing);
        }
        
        #endregion
    }
}
