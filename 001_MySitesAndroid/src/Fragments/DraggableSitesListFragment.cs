/*
 * Shows the sites list in a draggable list view so the user can reorder it, with a save action in
 * the action bar and back navigation acting as cancel. The constructor snapshots each site's
 * position by id. The save command persists the current positions through the view model and pops
 * the back stack. OnBackPressed writes the snapshot back and re-sorts the view model's items. The
 * host activity is captured in whichever of OnAttach, OnCreate or OnCreateView first sees it, and
 * the adapter is built on the same view model the fragment edits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Android.Services;
using MySites.Android.ViewModels;
using MySites.Android.Utils;

namespace MySites.Android.Fragments
{
    public class DraggableSitesListFragment : BaseFragment, IBackPressedHandler
    {
        private DraggableListView _listView;
        private readonly SitesListModel _viewModel;
        private DraggableListViewAdapter _adapter;
        private DelegateCommand _saveSitesListCommand;
        /// <summary>
        /// Site id to position at construction time, used to undo reordering on back; ids must be
        /// unique, since Add throws on a repeated id.
        /// </summary>
        private readonly Dictionary<int, int> _backupItemPositionsDictionary;
        private BaseActivity _mainActivity;

        public DraggableSitesListFragment(SitesListModel viewModel)
            : base()
        {
            _viewModel = viewModel;
            _backupItemPositionsDictionary = new Dictionary<int, int>();
            foreach (var siteModel in _viewModel.Items)
            {
                _backupItemPositionsDictionary.Add(siteModel.Site.Id, siteModel.Site.PositionInList);
            }
        }

        public override void OnAttach(global::Android.App.Activity activity)
        {
            base.OnAttach(activity);
            if (_mainActivity == null && activity != null)
            {
                // The cast yields null when the host is not a BaseActivity.
                _mainActivity = activity as BaseActivity;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (_mainActivity == null && Activity != null)
            {
                _mainActivity = Activity as BaseActivity;
            }
            InitCommands();
            // Set before HasOptionsMenu so the base class inflates the edit menu when the
            // framework asks for it.
            SetOptionsMenu(Resource.Menu.edit_actionbar_menu);
            HasOptionsMenu = true;
        }

        private void InitCommands()
        {
            _saveSitesListCommand = new DelegateCommand(async _ =>
            {
                // After saving, an analytics event is sent and the fragment is popped from the
                // back stack; both steps use _mainActivity, so the host is expected to be a
                // BaseActivity.
                await _viewModel.SaveSitesPositions();
                using (var analytics = new Analytics(_mainActivity))
                {
                    analytics.SendEvent("Список сайтов", "Изменение положения сайтов в списке", null);
                }
                _mainActivity.SupportFragmentManager.PopBackStack();
            });
            RegisterCommandForMenuItem(Resource.Id.menu_sites_list_action_save, _saveSitesListCommand);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (_mainActivity == null && Activity != null)
            {
                _mainActivity = Activity as BaseActivity;
            }
            View view = inflater.Inflate(Resource.Layout.site_list_menu, null);

            _listView = view.FindViewById<DraggableListView>(global::Android.Resource.Id.List);

            try
            {
                _adapter = new DraggableListViewAdapter(_mainActivity, _viewModel, Resource.Layout.site_edit_list_row, _listView);

                _listView.Adapter = _adapter;
            }
            catch (System.Exception ex)
            {
                using (var analytics = new Analytics(global::Android.App.Application.Context))
                {
                    analytics.SendException(ex, false, "adapter");
                    var parameter = string.Format(@"_mainActivity is null = {0}\n
                           Viewmodel is null = {1}\n
                           Items is null = {2}\n
                           Listview is null = {3}\n
                           Items count = {4}",
                            _mainActivity == null, _viewModel == null, _viewModel?.Items == null,
                            _listView == null, _viewModel?.Items?.Count);
                    analytics.SendEvent("error", "DraggableListViewAdapter creation fail", parameter);
                }
            }

            return view;
        }

        public void OnBackPressed()
        {
            foreach (var pair in _backupItemPositionsDictionary)
            {
                var siteId = pair.Key;
                var position = pair.Value;
                // Sites no longer in the list since the snapshot are skipped.
                var siteModel = _viewModel.Items.FirstOrDefault(x => x.Site.Id == siteId);
                if (siteModel != null)
                {
                    siteModel.Site.PositionInList = position;
                }
            }
            // The copy is taken before Clear so the deferred OrderBy enumerates it rather than the
            // emptied collection. Example: the snapshot holds A=0 and B=1 and a drag left B first;
            // A gets 0, B gets 1, and the items are re-added as A, B.
            var sortedList = new List<SiteModel>(_viewModel.Items).OrderBy(x => x.Site.PositionInList);
            _viewModel.Items.Clear();
            foreach (var siteModel in sortedList)
            {
                _viewModel.Items.Add(siteModel);
            }

            if (_listView != null)
            {
                // The list and adapter are emptied after the restore; this method itself performs
                // no navigation.
                _listView.Adapter = null;
            }
            _adapter?.SetSource(null);
        }
    }
}
