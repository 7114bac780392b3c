/*
 * Presents one saved favorite as a single-item reader source with no navigation. InitRssItemsList
 * reloads the favorite by id from the database, converts it into an RssFeedItem that is always
 * flagged as in favorites, and parses its HTML for display. Until that call succeeds, CurrentItem,
 * ParsedHtml and CurrentFavicon are all null.
 */
using System.Threading.Tasks;
using HtmlAgilityPack;
using MySites.Android.Views;
using MySites.Core;
using MySites.Core.Entities;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MySites.Android.ViewModels.SingleRssItemProviders
{
	internal class FavoritedItemProvider : BindableBase, IRssItemsProvider
	{
		public FavoritedItemProvider(FavoritedItem favoritedItem)
		{
			_favoritedItem = favoritedItem;
		}

		private readonly FavoritedItem _favoritedItem;

		private RssFeedItem _currentItem;

		private HtmlDocument _parsedHtml;

		/// <summary>
		/// Only one item is ever shown, so both navigation flags are false and the navigation
		/// methods do nothing.
		/// </summary>
		public bool CanShowNextItem
		{
			get { return false; }
		}

		public bool CanShowPreviousItem
		{
			get { return false; }
		}

		public RssFeedItem CurrentItem
		{
			get { return _currentItem; }
		}

		public HtmlDocument ParsedHtml
		{
			get { return _parsedHtml; }
		}

		public Uri CurrentFavicon
		{
			get { return _currentItem != null ? _currentItem.FaviconUrl : null; }
		}
		public void GetNextItem()
		{
			
		}

		public void GetPreviousItem()
		{
			
		}

		public async Task InitRssItemsList()
		{
			FavoritedItem favoritedItem;

			using (var db = new Database())
			{
				// The favorite is read again by id, so the values shown come from the database
				// rather than from the object passed to the constructor.
				favoritedItem = await db.GetFavoritedItemByIdAsync(_favoritedItem.Id);
			}

			if (favoritedItem == null)
				return;

			var content = favoritedItem.Content;

			// When the favorite's content is blank, its description is used instead. The parsed
			// HTML below is built from this chosen text.
			if (String.IsNullOrWhiteSpace(content))
				content = favoritedItem.Description;

			_currentItem = new RssFeedItem
			{
				Title = favoritedItem.Title,
				PubDateTime = favoritedItem.PubDateTime,
				Content = content,
				ItemContentUrl = favoritedItem.ContentUrl,
				Description = favoritedItem.Description,
				FaviconUrl = favoritedItem.FaviconUrl,
				IsInFavorites = true,
				IsRead = false,
				ModuleType = favoritedItem.ModuleType,
				SiteDisplayName = favoritedItem.SiteDisplayName,
				Id = favoritedItem.Id,
                Host = favoritedItem.Host
			};

			_parsedHtml = new HtmlDocument();
			_parsedHtml.LoadHtml(CurrentItem.Content);
		}

		/// <summary>
		/// Favorites have no read state here, so this changes nothing and reports false.
		/// </summary>
		public bool MarkItemAsRead(bool isRead)
		{
			return false;
		}
	}
}
