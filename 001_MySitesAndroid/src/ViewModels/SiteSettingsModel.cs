using System;
using MySites.Core;
using MySites.Core.CmsStuff;
using MySites.Core.Entities;
using MySites.Android.Utils;
using MySites.Android.Views;
using System.Collections.Generic;
using System.Linq;

namespace MySites.Android.ViewModels
{
    /// <summary>
    /// View model for a site's settings screen: lists the site's stored feeds under localized
    /// module names and saves the user's choices.
    /// </summary>
    public class SiteSettingsModel : BaseModel
    {
        #region Fields

        private SiteEntity _site;
        private List<FeedModel> _items = new List<FeedModel>();
        private readonly Dictionary<ModuleType, string> _moduleNamesDictionary;
        private RssFeed _forumFeed;
        private readonly DelegateCommand _forumSettingsCommand;

        #endregion

        #region Constructors

        public SiteSettingsModel(BaseActivity context, SiteEntity site) : base(context, site.FaviconUrl)
        {
            _site = site;

            _moduleNamesDictionary = new Dictionary<ModuleType, string>();

            //Парсим названия модулей из стринг-ресурсов и кэшируем
            var moduleTypes = Enum.GetValues(typeof(ModuleType)).Cast<ModuleType>();
            var packageName = Context.PackageName;
            foreach (var moduleType in moduleTypes)
            {
                // Resource names follow the pattern "module_" plus the lowercase enum name, so
                // ModuleType.Blog would look for module_blog. Adding an enum value without a
                // matching string leaves it unnamed rather than failing.
                var resourceId = Context.Resources.GetIdentifier("module_" + moduleType.ToString().ToLowerInvariant(), "string", packageName);
                
                //Если у модуля нет названия
                if (resourceId == 0)
                {
                    _moduleNamesDictionary.Add(moduleType, string.Empty);
                    continue;
                }

                var moduleName = Context.Resources.GetString(resourceId);
                _moduleNamesDictionary.Add(moduleType, moduleName);
            }

            _forumSettingsCommand = new DelegateCommand(_ =>
            {
                // Repeats the can-execute test, since a click can still arrive while the button's
                // state is out of date.
                if (_forumFeed == null) return; //Кнопка должна быть скрыта

                context.NavigateTo(typeof (ForumSettingsView), _forumFeed);
            }, _ => _forumFeed != null);
        }

        #endregion

        /// <summary>
        /// Добавляемый сайт
        /// </summary>
        public SiteEntity Site
        {
            get { return _site; }
            private set { _site = value; }
        }

        public bool IsUcozSite
        {
            get { return Site.CmsType == CmsType.Ucoz; }
        }

        /// <summary>
        /// Выполняет инициализацию списка rss-лент для отображения их для пользователя
        /// </summary>
        public async System.Threading.Tasks.Task InitList()
        {
            IsLoading = true;
            List<RssFeed> existingRssFeeds;
            using (var db = new Database())
            {
                //Выполняем повторное получение записи сайта из БД, т.к. настройки сайта могли измениться в процессе его добавления
                Site = await db.GetSiteByIdAsync(_site.Id);
                _forumFeed = await db.GetExistingForumFeedAsync(Site);
                if (_forumFeed != null)
                {
                    //Копируем favicon из сайта для того, чтобы показать это в разделе с настройками для форума
                    _forumFeed.FaviconUrl = Site.FaviconUrl;
                }

                // Called once the forum feed is known, so the forum settings button appears or
                // hides to match it.
                _forumSettingsCommand.RaiseCanExecuteChanged();
                // Uses _site, which by now already holds the object just reloaded from the
                // database.
                existingRssFeeds = await db.GetRssFeedsForSiteAsync(_site);
            }

            // The list is filled first and then set, so its change notification carries the feeds.
            var items = new List<FeedModel>();
            // Feeds are listed in title order. FeedTitle must not be null, as both the sort and
            // ToLowerInvariant depend on it.
            foreach (var existingRssFeed in existingRssFeeds.OrderBy(x => x.FeedTitle))
            {
                var feed = new FeedModel(_context, existingRssFeed);
                if (feed.Feed.ModuleType != ModuleType.Generic)
                {
                    //Заменяем название rss-ленты на русскоязычное от модуля. Если модуль неизвестен - название остается тем, что пришло из ленты
                    var moduleName = _moduleNamesDictionary[feed.Feed.ModuleType];
                    // The module name replaces the feed title only when it exists and differs
                    // ignoring case, so a feed already titled with the module name keeps its own
                    // title.
                    if (!string.IsNullOrWhiteSpace(moduleName) && existingRssFeed.FeedTitle.ToLowerInvariant() != moduleName.ToLowerInvariant())
                        feed.ModuleTitle = moduleName;
                }
                items.Add(feed);
            }
            Items = items;
            IsLoading = false;
        }

        /// <summary>
        /// Список rss-лент для выбранного сайта
        /// </summary>
        public List<FeedModel> Items
        {
            get { return _items; }
            private set { SetProperty(ref _items, value); }
        }

        public DelegateCommand ForumSettingsCommand
        {
            get { return _forumSettingsCommand; }
        }

        /// <summary>
        /// Сохраняет всё, что пользователь выбрал для данного сайта
        /// </summary>
        public async System.Threading.Tasks.Task SaveSiteSettings()
        {
            IsLoading = true;

            //Задаём отображаемое имя сайта, если он не установлено вручную
            if (string.IsNullOrWhiteSpace(Site.DisplayName))
                Site.DisplayName = Items.Count == 1 ? Items.First().Feed.FeedTitle : Site.HostName;

            using (var db = new Database())
            {
                //Обновляем информацию по сайту
                await db.SaveSiteAsync(Site);

                //Обновляем сохраняемые rss-ленты
                await db.UpdateRssFeedsAsync(Items.Select(x => x.Feed));
            }
            // IsLoading is cleared only after both writes succeed; if one throws, it stays true
            // and no settings-changed event is sent.
            IsLoading = false;

            //Отсылка события об изменениии настроек сайта
            EventsManager.Instance.SendSiteSettingsChanged(Site);
        }

        /// <summary>
        /// Удаляет все личные сообщения для выбранного сайта
        /// </summary>
        public async System.Threading.Tasks.Task DeleteAllPrivateMessages()
        {
            using (var db = new Database())
            {
                await db.RemoveAllPrivateMessagesAsync(Site);
            }
        }
    }
}
