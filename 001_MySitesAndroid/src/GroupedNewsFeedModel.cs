/*
 * Loads the combined feed once from the database and then keeps it current. InitModel builds the
 * groups. InitEventListeners drives the spinner from site download events. The mark-all and toggle
 * actions save entries and announce them through EventsManager so other screens follow. Message
 * read state goes through PrivateMessagesListViewModel, which needs the site looked up in _sites.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.ViewModels;
using MySites.Android.ViewModels.GroupedNewsFeedModel;
using MySites.Core;
using MySites.Core.Entities;

namespace MySites.Android
{
    /// <summary>
    /// The combined feed: the unread entries of every site's active feeds and the unread received
    /// private messages, grouped by site in the sites' order. All message groups come before all
    /// entry groups, as the adapter indexes entries after the messages.
    /// </summary>
    /// <remarks>
    /// It sits in MySites.Android because MySites.Android.ViewModels.GroupedNewsFeedModel is the
    /// namespace of the groups.
    /// </remarks>
    public class GroupedNewsFeedModel : BaseModel
    {
        /// <summary>
        /// Filled by InitModel; the message actions look sites up here by SiteId, so they need
        /// InitModel to have run first.
        /// </summary>
        private readonly Dictionary<int, SiteEntity> _sites = new Dictionary<int, SiteEntity>();
        /// <summary>
        /// Site downloads seen starting but not yet finished.
        /// </summary>
        private int _runningSiteDownloads;

        public GroupedNewsFeedModel(BaseActivity context, int screenWidth) : base(context)
        {
            Items = new ObservableCollection<IGroupedItems>();

            // The second lambda is CanExecute: true while any shown entry or message is unread.
            MarkAllAsReadCommand = new DelegateCommand(async _ =>
            {
                IsLoading = true;
                try
                {
                    using (var db = new Database())
                    {
                        // ToList fixes the unread set before the loop flips IsRead; each entry is
                        // saved and announced one at a time, and all entries are done before any
                        // message is touched.
                        foreach (var item in GetShownItems().Where(x => !x.IsRead).ToList())
                        {
                            item.IsRead = true;
                            await db.UpdateRssFeedItemAsync(item);
                            EventsManager.Instance.SendRssItemReadStatusChanged(item);
                        }
                    }

                    // Messages are marked one at a time through the server; an
                    // OperationCanceledException stops the loop, skips the analytics event and
                    // leaves the rest unread.
                    foreach (var message in GetShownMessages().Where(x => !x.IsRead).ToList())
                    {
                        await PrivateMessagesListViewModel.ChangeReadStateAsync(_sites[message.SiteId], message, true, CancellationTokenSource.Token);
                    }

                    using (var analytics = new Analytics(Context))
                    {
                        analytics.SendEvent("Общая лента новостей", "Пометка всех записей прочитанными");
                    }
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    IsLoading = false;
                    // Re-evaluates CanExecute, which stays true only if a message or entry is
                    // still unread.
                    MarkAllAsReadCommand.RaiseCanExecuteChanged();
                }
            }, _ => GetShownItems().Any(x => !x.IsRead) || GetShownMessages().Any(x => !x.IsRead));
        }

        public ObservableCollection<IGroupedItems> Items { get; }

        public DelegateCommand MarkAllAsReadCommand { get; }

        /// <summary>
        /// Adds groups without clearing Items, so it runs once per model.
        /// </summary>
        public async Task InitModel()
        {
            IsLoading = true;

            var messageGroups = new List<IGroupedItems>();
            var entryGroups = new List<IGroupedItems>();
            using (var db = new Database())
            {
                foreach (var site in await db.GetAllSitesAsync())
                {
                    _sites[site.Id] = site;

                    var messages = (await db.GetPrivateMessagesAsync(site)).Where(x => !x.IsRead).ToList();
                    if (messages.Count > 0)
                    {
                        messageGroups.Add(new SiteItemsGroup<PrivateMessage>(_context, site, messages));
                    }

                    var entries = new List<FeedWithTitleModel>();
                    // Inactive feeds are skipped entirely; a site with no unread entries gets no
                    // entry group.
                    foreach (var feed in (await db.GetRssFeedsForSiteAsync(site)).Where(x => x.IsActive))
                    {
                        foreach (var item in (await db.GetItemsForFeedAsync(feed)).Where(x => !x.IsRead))
                        {
                            // The single entry screen and favourites take the site's details from
                            // the entry itself.
                            item.ModuleType = feed.ModuleType;
                            item.SiteDisplayName = site.DisplayName;
                            item.FaviconUrl = site.FaviconUrl;
                            item.Host = site.HostName;
                            // FeedTitle travels with each entry so its row can name its feed,
                            // since one site group mixes several feeds.
                            entries.Add(new FeedWithTitleModel { FeedTitle = feed.FeedTitle, Item = item });
                        }
                    }
                    if (entries.Count > 0)
                    {
                        // All the site's feeds are merged and sorted newest first, e.g. 12:00 from
                        // one feed, then 11:00 and 10:00 from another.
                        entryGroups.Add(new SiteItemsGroup<FeedWithTitleModel>(_context, site, entries.OrderByDescending(x => x.Item.PubDateTime).ToList()));
                    }
                }
            }

            foreach (var group in messageGroups.Concat(entryGroups))
            {
                RegisterDisposable((IDisposable)group);
                Items.Add(group);
            }

            IsLoading = false;
        }

        /// <summary>
        /// The spinner shows while sites are being downloaded.
        /// </summary>
        public void InitEventListeners()
        {
            // Only whole-site downloads count; each start maps to +1 and each finish to -1.
            var started = EventsManager.Instance.EntityDownloadStarted.Where(x => x.Entity == DownloadableEntity.Site).Select(_ => 1);
            var finished = EventsManager.Instance.EntityDownloadFinished.Where(x => x.Entity == DownloadableEntity.Site).Select(_ => -1);
            // ObserveOn the context current at call time moves the handler onto that thread, so
            // this must be called from the UI thread.
            RegisterDisposable(started.Merge(finished)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(change =>
                {
                    // A download begun before this screen opened ends without having been counted.
                    _runningSiteDownloads = Math.Max(0, _runningSiteDownloads + change);
                    // Two starts then one finish give 1, so the spinner stays; the second finish
                    // gives 0 and hides it.
                    IsLoading = _runningSiteDownloads > 0;
                }));
        }

        /// <summary>
        /// The entries in the order they are shown.
        /// </summary>
        public List<RssFeedItem> GetShownItems()
        {
            // OfType keeps only entry rows, skipping message groups; each call builds a fresh
            // list.
            return Items.SelectMany(x => x.Items.OfType<FeedWithTitleModel>()).Select(x => x.Item).ToList();
        }

        /// <summary>
        /// The flag is flipped first, so ToFavoritedItem and the add-or-remove choice follow the
        /// new state: an entry not in favourites becomes one and is added.
        /// </summary>
        public async Task RevertInFavoritesStatusAsync(RssFeedItem item)
        {
            item.IsInFavorites = !item.IsInFavorites;

            var favoritedItem = item.ToFavoritedItem();
            using (var db = new Database())
            {
                if (item.IsInFavorites)
                {
                    await db.AddNewFavoritedItemAsync(favoritedItem);
                }
                else
                {
                    await db.RemoveFavoritedItemAsync(favoritedItem);
                }
            }

            EventsManager.Instance.SendFavoritedStatusChanged(item, favoritedItem);
        }

        public async Task RevertIsReadStatusAsync(RssFeedItem item)
        {
            item.IsRead = !item.IsRead;

            using (var db = new Database())
            {
                await db.UpdateRssFeedItemAsync(item);
            }

            EventsManager.Instance.SendRssItemReadStatusChanged(item);
            MarkAllAsReadCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The server decides: the message stays as it was when it refuses.
        /// </summary>
        public async Task RevertIsReadStatusAsync(PrivateMessage message)
        {
            try
            {
                // The target state is the opposite of the current one; a cancellation is swallowed
                // and the message keeps its state.
                await PrivateMessagesListViewModel.ChangeReadStateAsync(_sites[message.SiteId], message, !message.IsRead, CancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
            MarkAllAsReadCommand.RaiseCanExecuteChanged();
        }

        private IEnumerable<PrivateMessage> GetShownMessages()
        {
            // Lazy over Items; callers that await while iterating take a ToList snapshot first.
            return Items.SelectMany(x => x.Items.OfType<PrivateMessage>());
        }
    }
}
