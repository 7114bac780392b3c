/*
 * Lets a reader step back and forth through a given list of feed items, starting at the selected
 * one. InitRssItemsList loads the site and feed of the first item, stamps their module type,
 * display name and favicon onto every item, finds the selected item's position and parses its
 * HTML. GetNextItem and GetPreviousItem move the position within bounds and reparse each time.
 */
using System.Linq;
using System.Threading.Tasks;
using HtmlAgilityPack;
using MySites.Core;
using MySites.Core.Entities;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;

namespace MySites.Android.ViewModels.SingleRssItemProviders
{
	internal class RssItemDbProvider : BindableBase, IRssItemsProvider
	{
		public RssItemDbProvider(RssFeedItem itemToShow, List<RssFeedItem> itemsToShowList)
		{
			_selectedItem = itemToShow;

			_rssItems = itemsToShowList;

			_currentHost = itemToShow.Host;
		}

		private readonly RssFeedItem _selectedItem;

		private List<RssFeedItem> _rssItems;

		/// <summary>
		/// Index into _rssItems. It defaults to 0, which is also the position used when the
		/// selected item's id is not in the list.
		/// </summary>
		private int _currentPositionInList;

		private RssFeedItem _currentItem;

		private HtmlDocument _parsedHtml;

		private string _currentHost;

		private Uri _faviconUrl;

		/// <summary>
		/// For example, with 3 items and the position at 2, the check 2 &lt; 2 is false, so there
		/// is no next item.
		/// </summary>
		public bool CanShowNextItem
		{
			get { return _currentPositionInList < (_rssItems.Count - 1); }
		}

		public bool CanShowPreviousItem
		{
			get { return _currentPositionInList > 0; }
		}

		public RssFeedItem CurrentItem
		{
			get { return _currentItem; }
			private set { SetProperty(ref _currentItem, value); }
		}

		public HtmlDocument ParsedHtml
		{
			get { return _parsedHtml; }
		}

		public Uri CurrentFavicon
		{
			get { return _currentItem != null ? _currentItem.FaviconUrl : null; }
		}

		public string CurrentHost
		{
			get { return _currentHost; }
		}

		public Uri FaviconUrl
		{
			get { return _faviconUrl; }
		}

		public void GetNextItem()
		{
			// Stepping past either end is undone immediately, so the position always stays inside
			// the list and the current item is unchanged.
			++_currentPositionInList;

			if (_currentPositionInList >= _rssItems.Count)
			{
				--_currentPositionInList;
				return;
			}

			CurrentItem = _rssItems[_currentPositionInList];

			ParseHtml();
		}

		public void GetPreviousItem()
		{
			--_currentPositionInList;

			if (_currentPositionInList < 0)
			{
				++_currentPositionInList;
				return;
			}

			CurrentItem = _rssItems[_currentPositionInList];

			ParseHtml();
		}

		public async Task InitRssItemsList()
		{
			// An empty list throws before any database access.
			var firstItem = _rssItems.FirstOrDefault();

			if (firstItem == null)
				throw new ArgumentException("rssItems");

			Task<SiteEntity> siteTask;
			Task<RssFeed> feedTask;

			using (var db = new Database())
			{
				// Both lookups use only the first item's ids, so every item in the list is given
				// that item's site and feed values.
				siteTask = db.GetSiteByIdAsync(firstItem.SiteId);
				feedTask = db.GetFeedByIdAsync(firstItem.FeedId);
				await Task.WhenAll(siteTask, feedTask);
			}

			_currentHost = siteTask.Result.HostName;
			_faviconUrl = siteTask.Result.FaviconUrl;

			var itemIndex = 0;

			foreach (var item in _rssItems)
			{
				item.ModuleType = feedTask.Result.ModuleType;
				item.SiteDisplayName = siteTask.Result.DisplayName;
				item.FaviconUrl = siteTask.Result.FaviconUrl;

				// If several items share the selected id, the last match wins.
				if (item.Id == _selectedItem.Id)
				{
					_currentPositionInList = itemIndex;
				}

				++itemIndex;
			}

			CurrentItem = _rssItems[_currentPositionInList];

			ParseHtml();
		}

		/// <summary>
		/// Falls back to the description when the content is blank, the same rule the favorites
		/// provider uses.
		/// </summary>
		private void ParseHtml()
		{
			var content = CurrentItem.Content;

			if (String.IsNullOrWhiteSpace(content))
				content = CurrentItem.Description;

			_parsedHtml = new HtmlDocument();
			_parsedHtml.LoadHtml(content);
		}

		/// <summary>
		/// Only the in-memory item changes here, and the method always reports true.
		/// </summary>
		public bool MarkItemAsRead(bool isRead)
		{
			CurrentItem.IsRead = isRead;

			return true;
		}
	}
}
