/*
 * Lets the user choose which forums of one feed are shown. The model loads the forum categories
 * and the ids already ignored, then one checkbox per category is built with a child checkbox per
 * forum. Each child checkbox writes its state into its forum's IsEnabled, and a category checkbox
 * sets all of its children. The Done menu item saves through the model and goes back.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MySites.Android.Services;
using MySites.Android.Utils;
using MySites.Android.ViewModels;
using MySites.Core.Entities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MySites.Android.Views
{
    /// <summary>
    /// настройки форума
    /// </summary>
    [Activity(Theme = "@style/PageWithBackButtonTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
    public class ForumSettingsView : BaseActivity
    {
        private ForumSettingsModel _forumSettingsModel;

        /// <summary>
        /// Stays null until the load completes and the layout is set.
        /// </summary>
        private LinearLayout _forumsList;

        private IDisposable _isLoadingListener;
        private DelegateCommand _saveSettingsCommand;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //загружаем фид, для которого показываем форумы
            var rssFeed = this.GetNavigationArgs<RssFeed>();

            SetTitle(rssFeed.FeedTitle);
            SetActionBarIcon(rssFeed.FaviconUrl);

            _forumSettingsModel = new ForumSettingsModel(this, rssFeed);
            RegisterDisposable(_forumSettingsModel);

            //загрузка
            _isLoadingListener = _forumSettingsModel.OnPropertyChanges(x => x.IsLoading)
                .Subscribe(x =>
                {
                    SetProgressBarIndeterminateVisibility(x);
                    SetSupportProgressBarIndeterminateVisibility(x);
                });
            RegisterDisposable(_isLoadingListener);
            
            // The layout is only set after the list loads, so InitUi never runs with the checkbox
            // container missing. The continuation runs on the UI thread, and not at all when the
            // load failed.
            _forumSettingsModel.InitList()
                .ContinueWith(x =>
                {
                    SetContentView(Resource.Layout.forum_setting_list);
                    _forumsList = FindViewById<LinearLayout>(Resource.Id.forum_setting_list);
                    InitUi();

                    using (var googleAnalyticsService = new Analytics(this))
                    {
                        googleAnalyticsService.SendView("Настройки форума");
                    }

                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// The Done command and the menu are registered only after the checkboxes exist, so saving
        /// cannot happen before the list is built.
        /// </summary>
        private void InitUi()
        {
            
            var inflater = (LayoutInflater)GetSystemService(LayoutInflaterService);

            foreach (var forumCategory in _forumSettingsModel.Items)
            {
                AddForumCategoryToList(inflater, forumCategory);
            }

            _saveSettingsCommand = new DelegateCommand(_ =>
            {
                _forumSettingsModel.SaveIgnoredForumCategories();
                OnBackPressed();
            });
            RegisterCommandForMenuItem(Resource.Id.forum_settings_done, _saveSettingsCommand);
            SetOptionsMenu(Resource.Menu.forum_setting_menu);
        }

        private void AddForumCategoryToList(LayoutInflater inflater, ForumCategory forumCategory)
        {
            var forumGroupItem = (RelativeLayout)inflater.Inflate(Resource.Layout.forum_settings_category_item, null);
            var forumCategoryCheckbox = forumGroupItem.FindViewById<CheckBox>(Resource.Id.forum_settings_category_title);
      
            forumCategoryCheckbox.Text = forumCategory.Title;

            var forumContainer = forumGroupItem.FindViewById<LinearLayout>(Resource.Id.forum_settings_category_subitems);
            // The Tag holds the forum container, so the category handler can reach its child
            // checkboxes.
            forumCategoryCheckbox.Tag = forumContainer;

            var checkedSubItems = 0;
            foreach (var forumCategoryItem in forumCategory.Items)
            {
                var forumItemView = inflater.Inflate(Resource.Layout.forum_settings_category_sub_item, null);
                var subItemCheckbox = forumItemView.FindViewById<CheckBox>(Resource.Id.forum_settings_category_sub_item_cb);

                subItemCheckbox.Text = forumCategoryItem.Title;
                // The forum is wrapped into the Tag, so the child handler can reach it from the
                // checkbox.
                subItemCheckbox.Tag = new NetObjectWrapper<ForumCategoryItem>(forumCategoryItem);

                // A forum whose id is in the loaded ignored set starts unchecked; every other one
                // starts checked and is counted.
                if (_forumSettingsModel.LoadedIgnoredForumIds.Contains(forumCategoryItem.Id))
                {
                    subItemCheckbox.Checked = false;
                }
                else
                {
                    subItemCheckbox.Checked = true;
                    ++checkedSubItems;
                }
                // The handler is attached after the initial state is set, so building the list
                // does not write IsEnabled.
                subItemCheckbox.CheckedChange += ItemCheckboxOnCheckedChange;

                forumContainer.AddView(forumItemView);
            }

            // A category starts checked when any forum under it is checked. For example, with 3
            // forums and 1 ignored it is checked, and with all 3 ignored it is not. The handler is
            // attached afterward, so this does not cascade to the children.
            forumCategoryCheckbox.Checked = checkedSubItems > 0;
            forumCategoryCheckbox.CheckedChange += ForumGroupCheckboxOnCheckedChange;

            _forumsList.AddView(forumGroupItem);
        }

        /// <summary>
        /// Changes only the forum's IsEnabled; the category checkbox is not recalculated.
        /// </summary>
        private void ItemCheckboxOnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            var checkbox = (CheckBox)sender;
            var netObject = (NetObjectWrapper<ForumCategoryItem>)checkbox.Tag;
            netObject.Value.IsEnabled = checkedChangeEventArgs.IsChecked;
        }

        /// <summary>
        /// Sets every child checkbox in the container to the category's new state, and each child's
        /// own handler then updates its forum's IsEnabled; children without the expected checkbox
        /// are skipped.
        /// </summary>
        private void ForumGroupCheckboxOnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            var checkbox = (CheckBox)sender;
            var containerLayout = (LinearLayout) checkbox.Tag;
            var subitemsCount = containerLayout.ChildCount;

            for (var i = 0; i < subitemsCount; i++)
            {
                var subitem = containerLayout.GetChildAt(i).FindViewById<CheckBox>(Resource.Id.forum_settings_category_sub_item_cb);
                if(subitem != null)
                    subitem.Checked = checkedChangeEventArgs.IsChecked;
            }
        }
    }
}
