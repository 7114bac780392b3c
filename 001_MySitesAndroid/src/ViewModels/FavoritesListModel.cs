/*
 * Keeps the UI's list of favorited items in step with the database and with live favorite changes.
 * InitList reloads the list from the database. A subscription made in the constructor inserts each
 * newly favorited item at the top, or removes the matching entry when an item is unfavorited.
 * HasFavorites is computed from the list, so each change raises its notification explicitly.
 * FavoritedItemModel wraps one stored item and its optional parsed spans.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Text;
using MySites.Android.Utils;
using MySites.Android.Utils.Html;
using MySites.Core;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels {
	public class FavoritesListModel : BaseModel {

		readonly double _desiredImagesWidth;

		public ObservableCollection<FavoritedItemModel> Items { get; private set; }

		public FavoritesListModel(BaseActivity context) : base(context) {

			_desiredImagesWidth = context.GetPhysicalWidth(30, 720);

			Items = new ObservableCollection<FavoritedItemModel>();



			// Events are observed on the constructing thread's context so the collection is only
			// changed there; this needs a non-null context when the model is built. The
			// subscription ends when the model is disposed.
			RegisterDisposable(EventsManager.Instance.FavoritedStatusChanged
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(args => {

				var favoritedItem = args.FavoritedItem;

				if (args.ChangedRssItem.IsInFavorites)
				{
					var item = new FavoritedItemModel(_context, favoritedItem.FaviconUrl, favoritedItem);

					// Index 0 puts the newest favorite first.
					Items.Insert(0, item);
				}
				else {

					// Matching uses module type, host and content URL, not reference equality, so
					// a different instance describing the same content still matches.
					var itemToRemove = Items.FirstOrDefault(x => x.Item.ModuleType == favoritedItem.ModuleType
					                                             && x.Item.Host == favoritedItem.Host
					                                             && x.Item.ContentUrlAsString == favoritedItem.ContentUrlAsString
					                                        );

					// With no match, the list and HasFavorites are unchanged, so no notification
					// is raised.
					if (itemToRemove == null)
						return;

					// Parsed spans are passed to CleanupImages before the model leaves the list,
					// so their images are handled along with it.
					if (itemToRemove.ParsedBlocks != null)
						HtmlToSpansConverter.CleanupImages(itemToRemove.ParsedBlocks);
					
					Items.Remove(itemToRemove);

				}

				OnPropertyChanged("HasFavorites");
			}));
		}


		public async Task InitList()
		{
			IsLoading = true;

			// Clearing first makes repeated calls reload the list rather than append duplicates.
			Items.Clear();

			using (var db = new Database()) {



				// The adds below run back on the caller's (UI) thread, which owns the collection.
				var itemsFromDb = await db.GetFavoritedItemsAsync();

				// A null result leaves the list empty, so HasFavorites reports false.
				if (itemsFromDb != null) {

					foreach (var favoritedItem in itemsFromDb) {

						var itemModel = new FavoritedItemModel(_context, favoritedItem.FaviconUrl, favoritedItem);

						Items.Add(itemModel);


					}
				}
			}

			OnPropertyChanged("HasFavorites");

			IsLoading = false;

		}

		public bool HasFavorites {
			get { return Items != null && Items.Count > 0; }
		}
	}

	public class FavoritedItemModel : BaseModel {

		public FavoritedItem Item { get; private set; }
		public SpannableStringBuilder ParsedBlocks { get; set; }

		public FavoritedItemModel(BaseActivity context, Uri faviconUrl, FavoritedItem item) : base(context, faviconUrl) {

			this.Item = item;
		}

	}
}
