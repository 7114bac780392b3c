/*
 * Loads the categories and sections of one forum feed and lets the user switch sections off. The
 * ids of switched-off sections are kept as a JSON array of ints in a file named after the feed
 * host, inside LocalApplicationData/ForumSettings. InitList fetches the categories, marks the
 * stored ids as disabled and publishes the list. SaveIgnoredForumCategories compares the current
 * choices with what InitList read and writes the file only when they differ. It does nothing until
 * InitList has set both Items and the loaded ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using MySites.Android.Services;
using MySites.Core.Entities;
using Newtonsoft.Json;
using Environment = System.Environment;

namespace MySites.Android.ViewModels
{
    public class ForumSettingsModel : BaseModel
    {
        private ObservableCollection<ForumCategory> _items;
        private readonly RssFeed _forumFeed;
        private List<int> _loadedIgnoredForumIds;
        private readonly string _forumSettingsFolder;

        public ForumSettingsModel(BaseActivity context, RssFeed forumFeed) : base(context, forumFeed.FaviconUrl)
        {
            _forumFeed = forumFeed;
            // The folder is created here so that File.Create in SaveIgnoredForumCategories has an
            // existing folder to write into.
            _forumSettingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ForumSettings");
            if (!Directory.Exists(_forumSettingsFolder))
            {
                Directory.CreateDirectory(_forumSettingsFolder);
            }
        }

        public async Task InitList()
        {
            try
            {
                IsLoading = true;

                var categories = await new Core.ForumsStuff.ForumsRequest(_forumFeed.FeedUrl).GetForumCategories(CancellationTokenSource.Token);
                // On a null result the activity closes with a fade transition. Items and the
                // loaded ids then stay null, so a later save does nothing.
                if (categories == null)
                {
                    _context.ShowToast(Resource.String.ForumBarAdapter_ListDataIsNull);
                    _context.Finish();
                    _context.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                    return;
                }

                try
                {
                    // There is one file per host, so feeds on the same host share a settings file.
                    var ignoredForumsFilePath = Path.Combine(_forumSettingsFolder, _forumFeed.FeedUrl.Host);
                    if (!File.Exists(ignoredForumsFilePath))
                    {
                        // A missing file means no ignored sections. The finally below still runs,
                        // so the loaded ids become an empty list and Items is set.
                        return;
                    }
                    using (var fs = File.OpenRead(ignoredForumsFilePath))
                    using (var reader = new StreamReader(fs))
                    using (var jsonReader = new JsonTextReader(reader))
                    {
                        var ser = new JsonSerializer();
                        // Deserialization can yield null, for example from a JSON null. In that
                        // case every section stays enabled and the finally replaces the null with
                        // an empty list.
                        _loadedIgnoredForumIds = ser.Deserialize<List<int>>(jsonReader);
                        if (_loadedIgnoredForumIds != null)
                        {
                            // Flattens all categories and disables each section whose Id is in the
                            // stored list; stored ids with no matching section have no effect.
                            foreach (var fr in categories.SelectMany(forumCategory => forumCategory.Items.Where(forumCategoryItem => _loadedIgnoredForumIds.Contains(forumCategoryItem.Id))))
                            {
                                fr.IsEnabled = false;
                            }
                        }
                    }
                }
                catch (IOException)
                {
                }
                finally
                {
                    // Guarantees a non-null list after a missing file or an IOException, so
                    // SaveIgnoredForumCategories has something to compare against.
                    if (_loadedIgnoredForumIds == null)
                    {
                        _loadedIgnoredForumIds = new List<int>();
                    }

                    // Assigned with no change notification, because the Items setter only stores
                    // the field.
                    Items = new ObservableCollection<ForumCategory>(categories);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Writes the ids of the disabled sections, raises the forum-settings-changed event for the
        /// host and logs analytics. An IOException during any of this is swallowed.
        /// </summary>
        public void SaveIgnoredForumCategories()
        {
            if (Items == null || _loadedIgnoredForumIds == null)
            {
                return;
            }

            try
            {
                var forumItems = Items.SelectMany(x => x.Items).ToList();
                var ignoredForums = forumItems.Where(x => !x.IsEnabled).Select(x => x.Id).ToList();
                // Refuses to save when every section is off. With 3 sections all disabled, 3 == 3
                // and the old file stays; an empty section list (0 == 0) returns here too.
                if (forumItems.Count == ignoredForums.Count)
                {
                    return;
                }

                var ignoredForumsSet = new HashSet<int>(ignoredForums);
                // Order and duplicates do not matter, so loaded [7, 4] against current {4, 7}
                // counts as unchanged. The comparison is always against the list InitList read,
                // because that list is not updated after a write.
                if (ignoredForumsSet.SetEquals(_loadedIgnoredForumIds))
                {
                    return;
                }

                // File.Create truncates any existing file, so the file holds only the new list.
                using (var fs = File.Create(Path.Combine(_forumSettingsFolder, _forumFeed.FeedUrl.Host)))
                using (var writer = new StreamWriter(fs))
                using (var jsonWriter = new JsonTextWriter(writer))
                {
                    var ser = new JsonSerializer();
                    ser.Serialize(jsonWriter, ignoredForums);
                }
                // Raised after the using blocks have flushed and closed the file.
                EventsManager.Instance.SendForumSettingsChanged(_forumFeed.FeedUrl.Host);

                using (var analytics = new Analytics(Context))
                {
                    analytics.SendEvent("Настройки форума", "Изменение списка игнорируемых разделов");
                }
            }
            catch (IOException)
            {
            }
        }

        public ObservableCollection<ForumCategory> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public List<int> LoadedIgnoredForumIds
        {
            get { return _loadedIgnoredForumIds; }
        }
    }
}
