/*
 * Shows the categories of the selected catalog in a pull-to-refresh list, under an underlined
 * header that names the catalog and runs the change-catalog command. OnCreate creates the view
 * model. OnCreateView builds the views and subscribes to the view model's IsLoading,
 * SelectedCatalog and HasItems changes. OnActivityCreated waits for InitList, then binds the
 * header and attaches the adapter and the row click handler. OnDestroyView disposes the
 * subscriptions. Tapping a row navigates to the sites list for that category, and becoming visible
 * to the user re-binds the rows on screen.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Core.Entities;
using MySites.Android.ViewModels;
using MySites.Android.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive;
using MySites.Android.Services;

namespace MySites.Android.Fragments
{
    public class CatalogListFragment : BaseFragment
    {
        private SitesCatalogModel _viewModel;
        private ListView _listView;
        private TextView _languagesTextView;
        private string _catalogStr;
        private SwipeRefreshLayout _swipeRefreshLayout;
        private IDisposable _isLoadingObserver;
        /// <summary>
        /// Holds the value last passed to the UserVisibleHint setter; the getter returns this field
        /// instead of the base value.
        /// </summary>
        private bool _userVisibleHint;
        private IDisposable _selectedCatalogObserver;
        private IDisposable _hasItemsObserver;
        private TextView _emptyListTextView;
        /// <summary>
        /// Filled from OnAttach or from the first later lifecycle callback that sees a non-null
        /// Activity, and stays null when the activity is not a BaseActivity.
        /// </summary>
        private BaseActivity _mainActivity;

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            // Only the first activity is kept, so a later attach does not replace it.
            if (_mainActivity == null && activity != null)
            {
                _mainActivity = activity as BaseActivity;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // The same fallback is repeated in OnCreateView and OnActivityCreated, so whichever of
            // them first sees an activity fills the field.
            if (_mainActivity == null && this.Activity != null)
            {
                _mainActivity = this.Activity as BaseActivity;
            }

            // The view model receives whatever _mainActivity holds at this point, which may still
            // be null.
            this._viewModel = new SitesCatalogModel(_mainActivity);
            _catalogStr = Resources.GetString(Resource.String.hint_catalog);
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (_mainActivity == null && this.Activity != null)
            {
                _mainActivity = this.Activity as BaseActivity;
            }

            var view = inflater.Inflate(Resource.Layout.ListWithLoading, container, false);
            _listView = view.FindViewById<ListView>(global::Android.Resource.Id.List);

            _swipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_container);
            _swipeRefreshLayout.SetColorScheme(Resource.Color.MaterialBlueBright, Resource.Color.MaterialBlueDark,
                Resource.Color.MaterialBlueBright, Resource.Color.MaterialBlueDark);
            // Pull-to-refresh runs the update command when it can execute; otherwise the spinner
            // is turned off at once so it does not keep spinning.
            _swipeRefreshLayout.SetOnRefreshListener(new SwipeRefreshListener(() =>
            {
                if (_viewModel.UpdateCatalogCommand.CanExecute(null))
                {
                    _viewModel.UpdateCatalogCommand.Execute(null);
                }
                else
                {
                    _swipeRefreshLayout.Refreshing = false;
                }
            }));

            _emptyListTextView = view.FindViewById<TextView>(Resource.Id.emptyList);
            _emptyListTextView.Text = Resources.GetString(Resource.String.emptylist_catalog);


            #region Observers
            // The loading flag drives the refresh spinner and also makes the update command
            // re-check CanExecute, so refresh is allowed again once loading ends.
            this._isLoadingObserver = ExtensionMethods.OnPropertyChanges(_viewModel, x => x.IsLoading)
                .Subscribe(x =>
                {
                    this._viewModel.UpdateCatalogCommand.RaiseCanExecuteChanged();
                    _swipeRefreshLayout.Refreshing = x;
                });

            this._selectedCatalogObserver = ExtensionMethods.OnPropertyChanges(_viewModel, x => x.SelectedCatalog)
                .Subscribe(x =>
                {
                    SetCatalogTextViewTitle();
                });

            // HasItems changes are dropped while the view model is loading, so the empty-list
            // message does not flash during a refresh; after each accepted change exactly one of
            // the message and the list is visible.
            this._hasItemsObserver = ExtensionMethods.OnPropertyChanges(_viewModel, x => x.HasItems)
                .Where(_ => !_viewModel.IsLoading)
                .Subscribe(x =>
                {
                    if (x)
                    {
                        _emptyListTextView.Visibility = ViewStates.Gone;
                        _listView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        _emptyListTextView.Visibility = ViewStates.Visible;
                        _listView.Visibility = ViewStates.Gone;
                    }
                });
            #endregion


            this._languagesTextView = view.FindViewById<TextView>(Resource.Id.languageTextview);


            return view;
        }

        /// <summary>
        /// This override returns to the framework at the first await, so the header title, the
        /// command binding and the adapter are set only after InitList completes, and until then
        /// the list has no adapter.
        /// </summary>
        public override async void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (_mainActivity == null && this.Activity != null)
            {
                _mainActivity = this.Activity as BaseActivity;
            }

            // The adapter below is built over _viewModel.Items, so it is created only after
            // InitList has finished.
            await _viewModel.InitList();

            SetCatalogTextViewTitle();

            // Binds a header tap to ChangeCatalogCommand, and the callback enables or disables the
            // header with the value it receives.
            _languagesTextView.SetCommand(_viewModel.ChangeCatalogCommand, canExecuteChangedCallback: enable => _languagesTextView.Enabled = enable);


            // If the adapter cannot be created, the exception is reported to analytics together
            // with which dependencies were null and the item count, and the list is left without
            // an adapter or click handler.
            try
            {
                _listView.Adapter = new CatalogCategoriesAdapter(_mainActivity, _viewModel.Items, Resource.Layout.CatalogItemView, _listView);
                _listView.ItemClick += ListViewOnItemClick;
            }
            catch (Exception e)
            {
                using (var analytics = new Services.Analytics(global::Android.App.Application.Context))
                {
                    analytics.SendException(e, false, "adapter");

                    var str = $@"_mainActivity is null = {_mainActivity == null}\n
                           Viewmodel is null = {_viewModel == null}\n
                           Items is null = {_viewModel?.Items == null}\n
                           Listview is null = {_listView == null}\n
                           Items count = {_viewModel?.Items?.Count}";

                    analytics.SendEvent("error", "CatalogCategoriesAdapter creation fail", str);
                }
            }
        }

        private void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            // The clicked position is used directly as an index into Items, the collection the
            // adapter is built over.
            var catalogCategory = _viewModel.Items[itemClickEventArgs.Position];
            _mainActivity.NavigateTo<CatalogCategory>(typeof (Views.SitesCatalogListView), catalogCategory);
        }

        /// <summary>
        /// Disposing the three subscriptions stops view-model changes from reaching views that are
        /// being torn down; OnCreateView creates them again.
        /// </summary>
        public override void OnDestroyView()
        {
            _isLoadingObserver?.Dispose();
            _selectedCatalogObserver?.Dispose();
            _hasItemsObserver?.Dispose();
            base.OnDestroyView();
        }

        private void SetCatalogTextViewTitle()
        {
            // With a hint of "Catalog:" and a selected catalog "en", the text is "Catalog: en",
            // and the span underlines all 11 characters.
            var title = new SpannableString(_catalogStr + " " + _viewModel.SelectedCatalog);
            title.SetSpan(new UnderlineSpan(), 0, title.Length(), 0);
            _languagesTextView.TextFormatted = title;
        }

        /// <summary>
        /// When the fragment becomes visible and an adapter is attached, the setter re-binds each
        /// row on screen from the current items, then invalidates the list so it redraws.
        /// </summary>
        public override bool UserVisibleHint
        {
            get { return _userVisibleHint; }
            set
            {
                base.UserVisibleHint = value;
                _userVisibleHint = value;
                if (value && _listView != null && _listView.Adapter != null)
                {
                    var adapter = (CatalogCategoriesAdapter)_listView.Adapter;
                    // The loop runs up to the item count, but GetChildAt returns null past the
                    // last row on screen, so those iterations are skipped.
                    for (int i = 0; i < _viewModel.Items.Count; i++)
                    {
                        // GetChildAt counts visible children, so child i shows the item at the
                        // first visible position plus i.
                        var childView = _listView.GetChildAt(i);
                        if (childView != null)
                        {
                            // Only rows whose Tag holds this adapter's holder type are re-bound.
                            var holder = childView.Tag as CatalogCategoriesAdapter.ViewHolder;
                            if (holder != null)
                            {
                                var item = _viewModel.Items[_listView.FirstVisiblePosition + i];
                                adapter.UpdateViewHolder(item, holder);
                            }
                        }
                    }
                    _listView.Invalidate();
                }
            }
        }
    }
}
