/*
 * Drives the sites catalog screen. InitList downloads the list of catalog languages, picks the
 * saved language or falls back to the first one offered, saves that choice, and has
 * DownloadCategories fetch that language's JSON category list into Items. UpdateCatalogCommand
 * clears the items and languages and reruns InitList. ChangeCatalogCommand shows a language picker
 * whose choice goes through SetNewCatalogLanguage, which saves the setting before running the
 * update command. IsLoading gates the update command, and the language set gates the change
 * command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Core;
using Newtonsoft.Json;

namespace MySites.Android.ViewModels
{
    /// <summary>
    /// View model class for sites catalog screen.
    /// </summary>
    public class SitesCatalogModel : BaseModel
    {
        /// <summary>
        /// The first constant serves the semicolon-separated language list; the second is the
        /// prefix of each per-language JSON file.
        /// </summary>
        const string LanguagesUrl = "http://apps.catalog.example/catalog/v2/cat.lngs";
        const string MysitesUrl = "http://apps.catalog.example/catalog/v2/mysites";

        /// <summary>
        /// Cultures parsed from the downloaded list. The update command clears this set before
        /// InitList adds to it again.
        /// </summary>
        readonly HashSet<CultureInfo> _catalogLanguages;
        readonly ObservableCollection<CatalogCategory> _items = new ObservableCollection<CatalogCategory>();
        /// <summary>
        /// Starts from the app language setting. InitList and SetNewCatalogLanguage replace it, and
        /// DownloadCategories builds its URL from it.
        /// </summary>
        CultureInfo _defaultCatalogLang;
        readonly DelegateCommand _updateCatalogCommand;
        readonly DelegateCommand _changeCatalogCommand;
        string _selectedCatalog;
        /// <summary>
        /// Lowercased native names of _catalogLanguages. The picker shows them, and a chosen name
        /// is matched back to its culture.
        /// </summary>
        List<string> _catalogLanguagesList;
        private readonly string _iconsExtension;

        /// <summary>
        /// Initializes a new instance of the SitesCatalogModel class.
        /// </summary>
        /// <param name="context">Context instance.</param>
        public SitesCatalogModel(BaseActivity context)
            : base(context)
        {
            this._catalogLanguages = new HashSet<CultureInfo>();
            // Screens at medium density or lower get the .hdpi icons, and denser screens get
            // .xhdpi.
            if (global::Android.Content.Res.Resources.System.DisplayMetrics.DensityDpi <= DisplayMetricsDensity.Medium)
            {
                this._iconsExtension = ".hdpi";
            }
            else
            {
                this._iconsExtension = ".xhdpi";
            }

            // Clears the old catalog and the language set and refreshes the bindings before
            // InitList refills them. The clear is needed because InitList only adds to the set.
            // Its CanExecute is false while IsLoading is true.
            this._updateCatalogCommand = new DelegateCommand(
                async _ =>
                {
                    this._items.Clear();
                    this._catalogLanguages.Clear();
                    this.OnPropertyChanged("HasItems");
                    this._changeCatalogCommand.RaiseCanExecuteChanged();
                    this._updateCatalogCommand.RaiseCanExecuteChanged();
                    await this.InitList();
                },
                _ => !this.IsLoading
            );

            // The tapped index picks a name from the same CatalogLanguages list the dialog shows.
            // Its CanExecute needs more than one language.
            this._changeCatalogCommand = new DelegateCommand(
                _ =>
                {
                    var alert = new AlertDialog.Builder(this._context);

                    alert.SetTitle(Resource.String.choose_catalog_language);

                    alert.SetItems(this.CatalogLanguages.ToArray(),
                        (sender, args) =>
                        {
                            var selectedValue = this.CatalogLanguages[args.Which];
                            this.SetNewCatalogLanguage(selectedValue);
                        });

                    var dialog = alert.Create();
                    dialog.Show();
                },
                _ => this._catalogLanguages != null && this._catalogLanguages.Count > 1);

            var settingsManager = new AppSettingsManager(context);
            Debug.Assert(settingsManager.ApplicationLanguage != null, "settingsManager.ApplicationLanguage != null");
            this._defaultCatalogLang = new CultureInfo(settingsManager.ApplicationLanguage);
        }

        /// <summary>
        /// Gets a command for executing sites catalog content update.
        /// </summary>
        public DelegateCommand UpdateCatalogCommand { get { return this._updateCatalogCommand; } }

        /// <summary>
        /// Gets a command for changing sites catalog language.
        /// </summary>
        public DelegateCommand ChangeCatalogCommand { get { return this._changeCatalogCommand; } }

        /// <summary>
        /// Initialize list of catalog languages for change catalog command.
        /// </summary>
        public async Task InitList()
        {
            try
            {
                this.IsLoading = true;
                // IsLoading is set first, so the update command cannot start while this download
                // runs. A response other than OK, or null content, adds nothing.
                var languagesContent = await HttpUtils.DownloadContent(new Uri(LanguagesUrl), this.CancellationTokenSource.Token);
                if (languagesContent.ResponseStatusCode == System.Net.HttpStatusCode.OK)
                {
                    if (languagesContent.Content != null)
                    {
                        // The body is split on semicolons, blank pieces are dropped, and each
                        // remaining piece is parsed as a culture name. A name that CultureInfo
                        // rejects throws, which ends the load in the catch.
                        foreach (var language in languagesContent.Content.Split(';').Where(x => !string.IsNullOrWhiteSpace(x)))
                        {
                            this._catalogLanguages.Add(new CultureInfo(language));
                        }

                        this.CatalogLanguages = this._catalogLanguages.Select(x => x.NativeName.ToLower()).ToList();
                        var settings = new AppSettingsManager(this.Context);
                        if (!string.IsNullOrWhiteSpace(settings.CatalogLanguage))
                        {
                            this._defaultCatalogLang = new CultureInfo(settings.CatalogLanguage);
                        }

                        // Languages are compared by two-letter code. A saved de with the list
                        // ru;en finds no match and falls back to the set's first culture. An empty
                        // set makes All true and the fallback null, so the next line throws and
                        // the catch ends the load.
                        if (this._catalogLanguages.All(x => x.TwoLetterISOLanguageName != this._defaultCatalogLang.TwoLetterISOLanguageName))
                        {
                            this._defaultCatalogLang = this._catalogLanguages.FirstOrDefault();
                        }

                        settings.CatalogLanguage = this._defaultCatalogLang.TwoLetterISOLanguageName;

                        await this.DownloadCategories();
                        // Resolved after the download, by two-letter code, to the lowercased
                        // native name that the picker shows.
                        this._selectedCatalog = this._catalogLanguages
                            .Where(x => x.TwoLetterISOLanguageName == this._defaultCatalogLang.TwoLetterISOLanguageName)
                            .Select(x => x.NativeName.ToLower())
                            .FirstOrDefault();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on success and failure alike, so IsLoading is reset and the bindings and
                // both commands' CanExecute are refreshed.
                this.IsLoading = false;
                this.OnPropertyChanged("UpdateCatalogCommand");
                this.OnPropertyChanged("ChangeCatalogLanguageCommand");
                this.OnPropertyChanged("CatalogLanguages");
                this.OnPropertyChanged("SelectedCatalog");
                this.OnPropertyChanged("HasItems");
                this._changeCatalogCommand.RaiseCanExecuteChanged();
                this._updateCatalogCommand.RaiseCanExecuteChanged();
            }
        }

        private async Task DownloadCategories()
        {
            // CultureInfo formats as its name here, so the culture ru produces MysitesUrl followed
            // by .ru.json.
            var content = await HttpUtils.DownloadContent(new Uri(string.Format("{0}.{1}.json", MysitesUrl, this._defaultCatalogLang)), this.CancellationTokenSource.Token);
            if (content.ResponseStatusCode == System.Net.HttpStatusCode.OK)
            {
                var categoriesJson = content.Content;
                if (!string.IsNullOrWhiteSpace(categoriesJson))
                {
                    // Each category gets the context and the density suffix on its icon URL, which
                    // is also passed on as a Uri. Only after that are the old items replaced, so a
                    // non-OK response or a blank body keeps the current items.
                    var categories = JsonConvert.DeserializeObject<List<CatalogCategory>>(categoriesJson);
                    foreach (var category in categories)
                    {
                        category.SetContext(this._context);
                        var iconUrl = category.CategoryIconUrl + this._iconsExtension;
                        category.CategoryIconUrl = iconUrl;
                        category.SetFaviconUrl(new Uri(iconUrl));
                    }

                    this._items.Clear();
                    foreach (var category in categories)
                    {
                        this._items.Add(category);
                    }

                    this.OnPropertyChanged("HasItems");
                }
            }

            // Only InitList calls this, after the constructor has set the field, so the null check
            // is just a safeguard.
            if (this._updateCatalogCommand != null)
            {
                this._updateCatalogCommand.RaiseCanExecuteChanged();
            }
        }

        public ObservableCollection<CatalogCategory> Items
        {
            get { return this._items; }
        }

        public List<string> CatalogLanguages
        {
            get { return this._catalogLanguagesList; }
            private set { this.SetProperty(ref this._catalogLanguagesList, value); }
        }

        public string SelectedCatalog
        {
            get { return this._selectedCatalog; }
        }

        public bool HasItems
        {
            // Items is created with the instance, so this is true exactly when at least one
            // category is loaded.
            get { return this.Items != null && this.Items.Count > 0; }
        }

        /// <summary>
        /// Looks up the chosen name among the cultures. An unknown name, or the current language,
        /// restores the old value and does nothing else. Otherwise the setting is saved before the
        /// update command runs, because InitList reads the saved setting to choose the language it
        /// downloads.
        /// </summary>
        private void SetNewCatalogLanguage(string selectedValue)
        {
            var currentCatalogLanguage = this._defaultCatalogLang;
            this._defaultCatalogLang = this._catalogLanguages.FirstOrDefault(x => x.NativeName.ToLower() == selectedValue);
            if (this._defaultCatalogLang == null || currentCatalogLanguage.NativeName.ToLower() == selectedValue)
            {
                this._defaultCatalogLang = currentCatalogLanguage;
                return;
            }

            var settings = new AppSettingsManager(this.Context);
            settings.CatalogLanguage = this._defaultCatalogLang.TwoLetterISOLanguageName;
            this._selectedCatalog = selectedValue;
            this.OnPropertyChanged("SelectedCatalog");

            this._updateCatalogCommand.Execute(null);
            using (var analytics = new Analytics(this.Context))
            {
                analytics.SendEvent("Каталог сайтов", "Изменение языка каталога", this._defaultCatalogLang.TwoLetterISOLanguageName, 0);
            }
        }
    }
}
