/*
 * Shows the sites of one catalog category and lets the user add a site's main feed. InitList marks
 * each catalog site whose main feed URL matches a URL already in the database and then lists every
 * site. The add command builds an RssFeed with placeholder ids and hands it to SitesCatalogHelper,
 * whose callback opens the site settings for the added site. A NewFeedUrlAdded subscription marks
 * a matching catalog item as added after the fact.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Widget;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.Views;
using Newtonsoft.Json;
using Android.App;
using Android.Content;
using Android.Util;
using HtmlAgilityPack;
using MySites.Core;
using MySites.Core.Entities;
using NineOldAndroids.Animation;

namespace MySites.Android.ViewModels
{
	public class SitesCatalogListModel : BaseModel
	{
		public SitesCatalogListModel(BaseActivity context, CatalogCategory catalogCategory) : base(context, new Uri(catalogCategory.CategoryIconUrl))
		{
			Items = new ObservableCollection<CategorySite>();
			_catalogCategory = catalogCategory;

			// Notifications are observed on the synchronization context that is current while the
			// constructor runs. Only the first matching item is marked, and then the handler
			// returns.
			_newFeedUrlAddedSubscription = EventsManager.Instance.NewFeedUrlAdded.ObserveOn(SynchronizationContext.Current).Subscribe(url =>
			{
				if (Items != null)
				{
					foreach (var item in Items)
					{
						// URLs are compared after trailing slashes are removed from both sides, so
						// the same feed written with and without a final slash still matches.
						if (item.MainFeedUrl.RemoveTrailingSlashes().CompareTo(url.RemoveTrailingSlashes()))
						{
							item.AlreadyAdded = true;
							using (var analytics = new Analytics(Context))
							{
								analytics.SendEvent("Добавление ленты из каталога", _catalogCategory.CategoryName, item.Title);
							}
							return;
						}
					}
				}
			});
			RegisterDisposable(_newFeedUrlAddedSubscription);

			_addFeedCommand = new DelegateCommand(site =>
			{
				var siteFromCatalog = (CategorySite)site;

				Uri contentUrl = !siteFromCatalog.Host.StartsWith("http://") && !siteFromCatalog.Host.StartsWith("https://") ?
					new Uri("http://" + siteFromCatalog.Host) : new Uri(siteFromCatalog.Host);

				// Int32.MinValue fills the ids because the feed has no database record yet.
				var rssFeed = new RssFeed
				{
					Id = Int32.MinValue,
					SiteId = Int32.MinValue,
					FeedUrl = siteFromCatalog.MainFeedUrl,
					FeedTitle = siteFromCatalog.Title,
					ContentUrl = contentUrl
				};

				if (!String.IsNullOrWhiteSpace(siteFromCatalog.FaviconUrl))
				{
					rssFeed.FaviconUrl = new Uri(siteFromCatalog.FaviconUrl);
				}

				// _sitesCatalogHelper is assigned further down in this constructor. That works
				// because the field is only read when the command runs. The command is enabled
				// only for a non-null site that has not been added yet.
				_sitesCatalogHelper.TryAddFeedToDb(rssFeed);

			}, site => site != null && !((CategorySite)site).AlreadyAdded);

			// A null result means no site was added, so there is nowhere to navigate to.
			_sitesCatalogHelper = new SitesCatalogHelper(this, null, addedSite =>
			{
				if (addedSite == null)
					return;

				((BaseActivity)Context).NavigateTo<SiteEntity>(typeof(SiteSettingsView), addedSite);
			});
		}

		private readonly CatalogCategory _catalogCategory;

		private readonly IDisposable _newFeedUrlAddedSubscription;

		public ObservableCollection<CategorySite> Items { get; private set; }

		private readonly DelegateCommand _addFeedCommand;

		private readonly SitesCatalogHelper _sitesCatalogHelper;

		public DelegateCommand AddFeedCommand { get { return _addFeedCommand; } }

		public CatalogCategory Category { get { return _catalogCategory; } }

		public async Task InitList()
		{
			List<Uri> addedFeedUrls;

			using (var db = new Database())
			{
                var allFeedUrls = await db.GetAllFeedUrlsAsync();
				addedFeedUrls = allFeedUrls.Select(x => new Uri(x)).ToList();
			}

			// Every stored URL is checked against every catalog site. A site is marked when any
			// URL matches, and no mark is ever cleared.
			foreach (var url in addedFeedUrls)
			{
				foreach (var site in _catalogCategory.SitesList)
				{
					if (site.MainFeedUrl.RemoveTrailingSlashes().CompareTo(url.RemoveTrailingSlashes()))
					{
						site.AlreadyAdded = true;
					}
				}

			}

            foreach (var site in _catalogCategory.SitesList)
			{
				Items.Add(site);
			}

			using (var analytics = new Analytics(Context))
			{
				analytics.SendEvent("Просмотр категории каталога сайтов", _catalogCategory.CategoryName);
			}
		}

		/// <summary>
		/// Returns null when the database has no feed with the site's main URL. When the catalog
		/// gives a favicon, it replaces the stored one on the returned object.
		/// </summary>
		public async Task<RssFeed> GetFeedFromDb(CategorySite siteFromCatalog)
		{
			RssFeed rssFeed;

			using (var db = new Database())
			{
			    rssFeed =
			        await db.GetFeedByUrlAsync(siteFromCatalog.MainFeedUrl.ToString()).ConfigureAwait(false);
			}

			if (rssFeed != null)
			{
				if (!String.IsNullOrWhiteSpace(siteFromCatalog.FaviconUrl))
				{
					rssFeed.FaviconUrl = new Uri(siteFromCatalog.FaviconUrl);
				}
			}

			return rssFeed;
		}

		#region Implementation of IDisposable

		/// <summary>
		/// The _disposed flag makes the subscription disposal run at most once, even if Dispose is
		/// called again.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					_newFeedUrlAddedSubscription.Dispose();
				}

				_disposed = true;
			}

			base.Dispose(disposing);
		}

		#endregion
	}
}
