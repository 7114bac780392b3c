using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HtmlAgilityPack;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels.SingleRssItemProviders
{
	/// <summary>
	/// Steps through a list handed in whole (the combined feed's file or a catalogue preview), each
	/// item carrying its own favicon. Preview items (ids from int.MinValue up) are not stored, so
	/// their read state is never changed.
	/// </summary>
	internal class SerializedItemsProvider : BindableBase, IRssItemsProvider
	{
		public SerializedItemsProvider(RssFeedItem itemToShow, List<RssFeedItem> items)
		{
			_selectedItem = itemToShow;

			_rssItems = items ?? new List<RssFeedItem>();
		}

		private readonly RssFeedItem _selectedItem;

		private readonly List<RssFeedItem> _rssItems;

		private int _currentPositionInList;

		private RssFeedItem _currentItem;

		private HtmlDocument _parsedHtml;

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

		public void GetNextItem()
		{
			if (CanShowNextItem)
			{
				ShowItemAt(_currentPositionInList + 1);
			}
		}

		public void GetPreviousItem()
		{
			if (CanShowPreviousItem)
			{
				ShowItemAt(_currentPositionInList - 1);
			}
		}

		public Task InitRssItemsList()
		{
			// An item missing from the list is shown first, before the list.
			var index = _rssItems.FindIndex(x => x.Id == _selectedItem.Id);
			if (index < 0)
			{
				_rssItems.Insert(0, _selectedItem);
				index = 0;
			}

			ShowItemAt(index);

			return Task.CompletedTask;
		}

		private void ShowItemAt(int position)
		{
			_currentPositionInList = position;
			CurrentItem = _rssItems[position];

			var content = CurrentItem.Content;

			if (String.IsNullOrWhiteSpace(content))
				content = CurrentItem.Description;

			_parsedHtml = new HtmlDocument();
			_parsedHtml.LoadHtml(content);
		}

		public bool MarkItemAsRead(bool isRead)
		{
			if (CurrentItem.Id < 0)
			{
				return false;
			}

			CurrentItem.IsRead = isRead;

			return true;
		}
	}
}
