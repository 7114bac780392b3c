/*
 * Backs the screen for one RSS entry, offering commands that toggle its read and favorite state,
 * open its link in a browser and share it, all acting on Provider.CurrentItem at the moment they
 * run. The read and favorite toggles each come as a pair of commands, and
 * ChangeItemReadStatusCommand and ChangeItemFavoriteStatusCommand point at whichever member of its
 * pair suits the current item's flags. InitCommandsForItem picks the pair members for an item.
 * Each toggle then saves through Database, broadcasts through EventsManager and swaps itself for
 * its counterpart. A subscription to favorite-change events keeps the favorite toggle in step,
 * including changes made outside this model.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using Android.Widget;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.ViewModels.SingleRssItemProviders;
using MySites.Android.Views;
using MySites.Core;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels
{
    public class SingleRssItemModel : BaseModel
    {
        #region Fields

        /// <summary>
        /// Source of the entry being shown; every command reads CurrentItem from it when executed,
        /// so the commands follow whatever item the provider points at then.
        /// </summary>
        private readonly IRssItemsProvider _rssItemsProvider;
        private readonly string _hostName;
        private DelegateCommand _markAsReadCommand;
        private DelegateCommand _markAsUnreadCommand;
        private DelegateCommand _addToFavoritesCommand;
        private DelegateCommand _removeFromFavoritesCommand;
        private DelegateCommand _openInBrowserCommand;
        private DelegateCommand _shareCommand;
        /// <summary>
        /// Null until InitCommandsForItem runs; after that each read toggle assigns it one of the
        /// two read commands.
        /// </summary>
        private DelegateCommand _changeItemReadStatusCommand;
        /// <summary>
        /// Same scheme for favorites, except the subscription in the constructor also assigns it,
        /// possibly before InitCommandsForItem has run.
        /// </summary>
        private DelegateCommand _changeItemFavoriteStatusCommand;

        /// <summary>
        /// Toast texts are loaded from resources once here rather than on each command run.
        /// </summary>
        private readonly string _entryAddedToFavoritesMsg;
        private readonly string _entryRemovedFromFavoritesMsg;
        private readonly string _entryMarkedAsReadMsg;
        private readonly string _entryMarkedAsUnreadMsg;
        private readonly IDisposable _favStateChangedHandler;

        #endregion

        #region Constructors

        /// <summary>
        /// hostName is only stored and faviconUrl only passed to the base; the add-to-favorites
        /// command takes its favicon from Provider.CurrentFavicon instead.
        /// </summary>
        public SingleRssItemModel(BaseActivity context, IRssItemsProvider rssItemsProvider, string hostName, Uri faviconUrl) : base(context, faviconUrl)
        {
            _rssItemsProvider = rssItemsProvider;
            _hostName = hostName;

            _entryAddedToFavoritesMsg = Context.Resources.GetString(Resource.String.EntryAddedToFavorites);
            _entryRemovedFromFavoritesMsg = Context.Resources.GetString(Resource.String.EntryRemovedFromFavorites);
            _entryMarkedAsReadMsg = Context.Resources.GetString(Resource.String.EntryMarkedAsRead);
            _entryMarkedAsUnreadMsg = Context.Resources.GetString(Resource.String.EntryMarkedAsUnread);

            // Commands are built before the subscription below, so its handler finds
            // _addToFavoritesCommand and _removeFromFavoritesCommand already set when an event
            // arrives.
            InitCommands();

			//Подписываемся на уведомления об изменении состояния "Избранное" у записей RSS-ленты
            _favStateChangedHandler = EventsManager
                .Instance
                .FavoritedStatusChanged
                .Where(x => _rssItemsProvider.CurrentItem != null)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x =>
                {
                    // ObserveOn uses the SynchronizationContext captured when the constructor ran,
                    // so this body runs there and reads the current item at callback time, not at
                    // filter time.
                    var feedItem = _rssItemsProvider.CurrentItem;
                    var favItem = x.FavoritedItem;

                    // An event applies when the changed RSS item has the current item's Id, or
                    // else when the favorited record matches it on module type, host and content
                    // URL. Example: Ids 5 and 7 differ, but if all three fields are equal the
                    // update still goes through; when the Ids match the fields are not checked.
                    if (x.ChangedRssItem.Id != feedItem.Id && (favItem.ModuleType != feedItem.ModuleType
                        || favItem.Host != feedItem.Host
                        || favItem.ContentUrlAsString != feedItem.ItemContentUrlAsString))
                        return;

                    // The flag is taken from the event's RSS item, not from the favorited record.
                    feedItem.IsInFavorites = x.ChangedRssItem.IsInFavorites;

                    // Swaps the toggle so its next run undoes the new state: an item now in
                    // favorites is offered the remove command.
                    ChangeItemFavoriteStatusCommand = x.ChangedRssItem.IsInFavorites ? _removeFromFavoritesCommand : _addToFavoritesCommand;
                    ChangeItemFavoriteStatusCommand.RaiseCanExecuteChanged();
                    // CurrentItemStatusChanged is not a property of this class; it signals that
                    // the current item's flags changed.
                    OnPropertyChanged("CurrentItemStatusChanged");
                });

            RegisterDisposable(_favStateChangedHandler);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Инициализирует команды для пользовательского интерфейса
        /// </summary>
        private void InitCommands()
        {
            //Пометить запись как прочитанную
            _markAsReadCommand = new DelegateCommand(async _ =>
            {
                // The guard repeats the can-execute condition, so a run on an already read item
                // changes nothing and sends no event.
                var item = Provider.CurrentItem;
                if (item.IsRead) return;

                // The flag is set on the in-memory item first, so UpdateRssFeedItemAsync writes
                // the item with its new value.
                item.IsRead = true;
                using (var db = new Database())
                {
                    await db.UpdateRssFeedItemAsync(item);
                }

                //Отсылаем событие об изменении состояния записи
                EventsManager.Instance.SendRssItemReadStatusChanged(item);

                // The toggle switches to the unread command only after the save and the event,
                // then its can-execute state is refreshed.
                ChangeItemReadStatusCommand = _markAsUnreadCommand;
                ChangeItemReadStatusCommand.RaiseCanExecuteChanged();
                OnPropertyChanged("CurrentItemStatusChanged");
                _context.ShowToast(_entryMarkedAsReadMsg);

                using (var analytics = new Analytics(Context))
                {
                    analytics.SendEvent("Запись из RSS ленты", "Пометка записи прочитанной");
                }
            }, item => Provider.CurrentItem != null && !Provider.CurrentItem.IsRead);

            //Пометить запись как непрочитанную
            _markAsUnreadCommand = new DelegateCommand(async _ =>
            {
                var item = Provider.CurrentItem;
                if (!item.IsRead) return;

                // As for marking as read, the event is sent once the database update has
                // finished, so listeners that reload read the new state.
                item.IsRead = false;

                using (var db = new Database())
                {
                    await db.UpdateRssFeedItemAsync(item);
                }

                //Отсылаем событие об изменении состояния записи
                EventsManager.Instance.SendRssItemReadStatusChanged(item);

                // Mirror of the read case: the toggle goes back to _markAsReadCommand.
                ChangeItemReadStatusCommand = _markAsReadCommand;
                ChangeItemReadStatusCommand.RaiseCanExecuteChanged();
                OnPropertyChanged("CurrentItemStatusChanged");
                _context.ShowToast(_entryMarkedAsUnreadMsg);

                using (var analytics = new Analytics(Context))
                {
                    analytics.SendEvent("Запись из RSS ленты", "Пометка записи непрочитанной");
                }
            }, _ => Provider.CurrentItem != null && Provider.CurrentItem.IsRead);

            //Добавить запись в избранное
            _addToFavoritesCommand = new DelegateCommand(async _ =>
            {
                var feedItem = Provider.CurrentItem;

                if (feedItem.IsInFavorites) return;

                // IsInFavorites and the favicon are set on the feed item before ToFavoritedItem is
                // called, so the conversion sees both.
                feedItem.IsInFavorites = true;
                feedItem.FaviconUrl = Provider.CurrentFavicon;

                //Сохраняем зпись в таблицу избранных и типом FavoriteItem
                var favoritedItem = feedItem.ToFavoritedItem();
                using (var db = new Database())
                {
                    await db.AddNewFavoritedItemAsync(favoritedItem);
                }

                //Отсылаем событие об изменении состояния записи в RSS-ленте для синхронизации с UI
                EventsManager.Instance.SendFavoritedStatusChanged(feedItem, favoritedItem);

                ChangeItemFavoriteStatusCommand = _removeFromFavoritesCommand;
                ChangeItemFavoriteStatusCommand.RaiseCanExecuteChanged();
                OnPropertyChanged("CurrentItemStatusChanged");
                _context.ShowToast(_entryAddedToFavoritesMsg);

                using (var analytics = new Analytics(Context))
                {
                    analytics.SendEvent("Запись из RSS ленты", "Запись добавлена в избранное");
                }
            }, item => Provider.CurrentItem != null && !Provider.CurrentItem.IsInFavorites);

            //Удалить запись из избранного
            _removeFromFavoritesCommand = new DelegateCommand(async _ =>
            {
                var feedItem = Provider.CurrentItem;

                if (!feedItem.IsInFavorites) return;

                feedItem.IsInFavorites = false;

                var favoritedItem = feedItem.ToFavoritedItem();
                // The record gets the feed item's Id before removal, so RemoveFavoritedItemAsync
                // receives the feed item's identifier rather than whatever ToFavoritedItem
                // produced.
                favoritedItem.Id = feedItem.Id;
                RssFeedItem res;
                using (var db = new Database())
                {
                    // If the removal returns null, the event below carries the current feed item
                    // instead, whose IsInFavorites is already false, so subscribers always get an
                    // RSS item.
                    res = await db.RemoveFavoritedItemAsync(favoritedItem);
                }

                //Отсылаем событие об изменении состояния записи в RSS-ленте для синхронизации с UI
                EventsManager
                    .Instance
                    .SendFavoritedStatusChanged(res ?? feedItem, favoritedItem);

                ChangeItemFavoriteStatusCommand = _addToFavoritesCommand;
                ChangeItemFavoriteStatusCommand.RaiseCanExecuteChanged();
                OnPropertyChanged("CurrentItemStatusChanged");
                _context.ShowToast(_entryRemovedFromFavoritesMsg);

                using (var analytics = new Analytics(Context))
                {
                    analytics.SendEvent("Запись из RSS ленты", "Запись удалена из избранного");
                }
            }, item => Provider.CurrentItem != null && Provider.CurrentItem.IsInFavorites);

            //Открыть запись в браузере
            _openInBrowserCommand = new DelegateCommand(_ =>
            {
                // No can-execute predicate is given here or for sharing, so both assume
                // Provider.CurrentItem is set when invoked.
                var uri = global::Android.Net.Uri.Parse(Provider.CurrentItem.ItemContentUrlAsString);
                var intent = new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, uri);
                _context.StartActivity(intent);

                using (var analytics = new Analytics(Context))
                {
                    analytics.SendEvent("Запись из RSS ленты", "Открытие записи в браузере");
                }
            });

            //Поделиться записью
            _shareCommand = new DelegateCommand(_ =>
            {
                var itemTitle = Provider.CurrentItem.Title;
                var itemUrl = Provider.CurrentItem.ItemContentUrlAsString;

                // The title goes into both ExtraTitle and ExtraSubject and the link into
                // ExtraText, sent as text/plain.
                var intent = new global::Android.Content.Intent(global::Android.Content.Intent.ActionSend);
                intent.PutExtra(global::Android.Content.Intent.ExtraTitle, itemTitle);
                intent.PutExtra(global::Android.Content.Intent.ExtraSubject, itemTitle);
                intent.PutExtra(global::Android.Content.Intent.ExtraText, itemUrl);
                intent.SetType("text/plain");

                // CreateChooser lets the user pick the receiving app, titled with the ModuleInfo
                // string.
                _context.StartActivity(global::Android.Content.Intent.CreateChooser(intent, _context.Resources.GetString(Resource.String.ModuleInfo)));

                using (var analytics = new Analytics(Context))
                {
                    analytics.SendEvent("Запись из RSS ленты", "Шаринг записи");
                }
            });
        }

        /// <summary>
        /// Both navigation commands are settable from outside and are not assigned anywhere in this
        /// class.
        /// </summary>
        public DelegateCommand ShowPreviousItemCommand { get; set; }

        public DelegateCommand ShowNextItemCommand { get; set; }

        /// <summary>
        /// The setter goes through SetProperty, so swapping the command raises a change
        /// notification for this property.
        /// </summary>
        public DelegateCommand ChangeItemReadStatusCommand
        {
            get { return _changeItemReadStatusCommand; }
            set { SetProperty(ref _changeItemReadStatusCommand, value); }
        }

        public DelegateCommand ChangeItemFavoriteStatusCommand
        {
            get { return _changeItemFavoriteStatusCommand; }
            set { SetProperty(ref _changeItemFavoriteStatusCommand, value); }
        }

        /// <summary>
        /// Fixed commands with no setter, unlike the two toggles above.
        /// </summary>
        public DelegateCommand OpenInBrowserCommand
        {
            get { return _openInBrowserCommand; }
        }

        public DelegateCommand ShareCommand
        {
            get { return _shareCommand; }
        }

        #endregion

        /// <summary>
        /// Проинициализировать доступные команды для RSS-записи
        /// </summary>
        public void InitCommandsForItem()
        {
            // Picks both toggles from the item's stored flags, so CurrentItem must be non-null
            // here. Example: IsRead true and IsInFavorites false give _markAsUnreadCommand and
            // _addToFavoritesCommand.
            var item = Provider.CurrentItem;

            //Если текущая запись прочитана, то предлагаем пометить её как непрочитанную и наоборот
            ChangeItemReadStatusCommand = item.IsRead ? _markAsUnreadCommand : _markAsReadCommand;
            // Refreshes the can-execute state of the newly chosen command, whose predicate depends
            // on the same flags.
            ChangeItemReadStatusCommand.RaiseCanExecuteChanged();

            //Если текущая запись в избранном, то предлагаем её оттуда удалить и наоборот
            ChangeItemFavoriteStatusCommand = item.IsInFavorites ? _removeFromFavoritesCommand : _addToFavoritesCommand;
            ChangeItemFavoriteStatusCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Exposes the same provider the commands read from.
        /// </summary>
        public IRssItemsProvider Provider
        {
            get { return _rssItemsProvider; }
        }

        public string HostName
        {
            get { return _hostName; }
        }
    }
}
