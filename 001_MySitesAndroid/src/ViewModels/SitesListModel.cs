using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using MySites.Android.Services;
using MySites.Android.Views;
using MySites.Core;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels
{
    /// <summary>
    /// The sites list of the main page, in the saved order, with each site's new items and
    /// download state, and the new entries and messages the combined news feed holds.
    /// </summary>
    public class SitesListModel : BaseModel
    {
        private readonly SitesCatalogHelper _sitesCatalogHelper;
        private bool _groupedNewEntriesInfoVisible;
        private int _groupedNewEntriesCount;

        public SitesListModel(BaseActivity context)
            : base(context)
        {
            Items = new ObservableCollection<SiteModel>();
            // A site found for a typed address opens its settings; nothing found, nothing opens.
            _sitesCatalogHelper = new SitesCatalogHelper(this, null, site =>
            {
                if (site != null)
                {
                    _context.NavigateTo<SiteEntity>(typeof(SiteSettingsView), site);
                }
            });
        }

        public ObservableCollection<SiteModel> Items { get; }

        /// <summary>
        /// Raised again on every count update, since the header also depends on the number of sites.
        /// </summary>
        public bool GroupedNewEntriesInfoVisible
        {
            get { return _groupedNewEntriesInfoVisible; }
        }

        public int GroupedNewEntriesCount
        {
            get { return _groupedNewEntriesCount; }
            private set { SetProperty(ref _groupedNewEntriesCount, value); }
        }

        public async Task InitList()
        {
            using (var db = new Database())
            {
                foreach (var site in await db.GetAllSitesAsync())
                {
                    Items.Add(new SiteModel(_context, site));
                }
            }
            await UpdateSitesInfo();
        }

        /// <summary>
        /// Follows the downloads of whole sites and every change of read state or forum count.
        /// </summary>
        public void InitEventListeners()
        {
            var events = EventsManager.Instance;
            RegisterDisposable(events.EntityDownloadStarted.Select(x => Tuple.Create(x, true))
                .Merge(events.EntityDownloadFinished.Select(x => Tuple.Create(x, false)))
                .Where(x => x.Item1.Entity == DownloadableEntity.Site)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x =>
                {
                    var siteModel = Items.FirstOrDefault(s => s.Site.Id == x.Item1.SiteId);
                    if (siteModel != null)
                    {
                        siteModel.IsLoading = x.Item2;
                    }
                    IsLoading = Items.Any(s => s.IsLoading);
                }));

            RegisterDisposable(events.EntityDownloadFinished.Where(x => x.Entity == DownloadableEntity.Site).Select(x => x.SiteId)
                .Merge(events.RssItemReadStatusChanged.Select(x => x.SiteId))
                .Merge(events.PrivateMessageReadStatusChanged.Select(x => x.SiteId))
                .Merge(events.ForumUnreadCountChanged.Select(x => x.Site.Id))
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(async siteId =>
                {
                    var siteModel = Items.FirstOrDefault(s => s.Site.Id == siteId);
                    if (siteModel != null)
                    {
                        await siteModel.UpdateCountsAsync();
                        UpdateGroupedNewEntriesInfo();
                    }
                }));

            RegisterDisposable(events.NewSiteAdded.ObserveOn(SynchronizationContext.Current).Subscribe(async site =>
            {
                var siteModel = new SiteModel(_context, site);
                Items.Add(siteModel);
                await siteModel.UpdateCountsAsync();
                UpdateGroupedNewEntriesInfo();
            }));
        }

        /// <summary>
        /// Reads every site and its new items again from the database.
        /// </summary>
        public async Task UpdateSitesInfo()
        {
            foreach (var siteModel in Items.ToList())
            {
                await siteModel.UpdateCountsAsync();
            }
            UpdateGroupedNewEntriesInfo();
        }

        /// <summary>
        /// Asks for an address; its site's feeds are then detected and saved as for a catalogue site.
        /// </summary>
        public void ShowAddNewSiteDialog(BaseActivity activity)
        {
            var addressEdit = new EditText(activity) { Id = Resource.Id.newSiteUrl };
            new AlertDialog.Builder(activity)
                .SetTitle(Resource.String.EnterSiteUrl)
                .SetView(addressEdit)
                .SetPositiveButton(Resource.String.AddSite, async (sender, args) => await AddSite(addressEdit.Text))
                .SetNegativeButton(Resource.String.Cancel, null)
                .Show();
        }

        /// <summary>
        /// An address without a scheme is taken as http. One that is no absolute address stays
        /// unset, and the detection reports it as invalid.
        /// </summary>
        private Task AddSite(string address)
        {
            address = address.Trim();
            Uri url;
            Uri.TryCreate(address.Contains("://") ? address : "http://" + address, UriKind.Absolute, out url);
            var feed = new RssFeed
            {
                FeedUrl = url,
                ContentUrl = url == null ? null : new Uri(url.GetLeftPart(UriPartial.Authority))
            };
            return _sitesCatalogHelper.TryAddFeedToDb(feed);
        }

        public async Task RemoveSite(SiteModel siteModel)
        {
            using (var db = new Database())
            {
                await db.RemoveSiteAsync(siteModel.Site);
            }
            await IconsCacheService.Instance.TryRemoveIconFromCache(siteModel.Site.FaviconUrl);
            Items.Remove(siteModel);
            UpdateGroupedNewEntriesInfo();
        }

        /// <summary>
        /// Stores the order of Items as the sites' positions, counted from 1.
        /// </summary>
        public async Task SaveSitesPositions()
        {
            using (var db = new Database())
            {
                for (var i = 0; i < Items.Count; i++)
                {
                    Items[i].Site.PositionInList = i + 1;
                    await db.SaveSiteAsync(Items[i].Site);
                }
            }
        }

        private void UpdateGroupedNewEntriesInfo()
        {
            GroupedNewEntriesCount = Items.Sum(x => x.NewEntriesCount);
            _groupedNewEntriesInfoVisible = GroupedNewEntriesCount > 0;
            OnPropertyChanged(nameof(GroupedNewEntriesInfoVisible));
        }
    }
}
