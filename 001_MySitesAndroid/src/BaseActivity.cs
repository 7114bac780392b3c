using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using MySites.Android.Services;
using Newtonsoft.Json;

namespace MySites.Android
{
    /// <summary>
    /// The common activity: navigation with the argument carried as JSON in the intent, commands
    /// bound to options menu items, subscriptions disposed at destroy, the action bar's title and
    /// icon, and the usable screen width.
    /// </summary>
    public class BaseActivity : AppCompatActivity
    {
        private const string NavigationArgsExtra = "navigation_args";

        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private readonly Dictionary<int, ICommand> _menuCommands = new Dictionary<int, ICommand>();
        private readonly HashSet<int> _itemsHiddenWhenDisabled = new HashSet<int>();
        private int _menuId;
        private bool _hideDisabledItems;
        private int _iconRequest;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The title-bar spinner shown by SetSupportProgressBarIndeterminateVisibility has to be
            // asked for before any content view is set.
            SupportRequestWindowFeature((int)WindowFeatures.IndeterminateProgress);
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (ApplicationContext is MySitesApplication application)
            {
                application.CurrentActivity = this;
            }
        }

        protected override void OnDestroy()
        {
            foreach (var command in _menuCommands.Values.Where(command => command != null))
            {
                command.CanExecuteChanged -= OnMenuCommandCanExecuteChanged;
            }
            _menuCommands.Clear();

            List<IDisposable> disposables;
            lock (_disposables)
            {
                disposables = _disposables.ToList();
                _disposables.Clear();
            }
            foreach (var disposable in disposables)
            {
                disposable.Dispose();
            }

            if (ApplicationContext is MySitesApplication application && application.CurrentActivity == this)
            {
                application.CurrentActivity = null;
            }
            base.OnDestroy();
        }

        public void NavigateTo(Type activityType)
        {
            StartActivity(new Intent(this, activityType));
        }

        /// <summary>
        /// The argument travels as JSON, so the started activity gets its own copy of it.
        /// </summary>
        public void NavigateTo<T>(Type activityType, T arg)
        {
            var intent = new Intent(this, activityType);
            intent.PutExtra(NavigationArgsExtra, JsonConvert.SerializeObject(arg));
            StartActivity(intent);
        }

        /// <summary>
        /// Each call deserializes the argument again and returns a fresh copy; default(T) when the
        /// activity was started without one.
        /// </summary>
        protected T GetNavigationArgs<T>()
        {
            var json = Intent?.GetStringExtra(NavigationArgsExtra);
            return json == null ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        public void SetTitle(string title)
        {
            Title = title;
        }

        /// <summary>
        /// Shows the default site icon at once and the site's favicon once it is downloaded. When
        /// called again before a download ends, only the latest call's icon is shown.
        /// </summary>
        protected async void SetActionBarIcon(Uri faviconUrl)
        {
            var request = ++_iconRequest;
            SupportActionBar.SetIcon(Resources.GetDrawable(Resource.Drawable.site_icon_default));
            var icon = await IconDownloaderService.DownloadIconAsync(faviconUrl, 32);
            if (icon != null && request == _iconRequest)
            {
                SupportActionBar.SetIcon(new BitmapDrawable(Resources, icon));
            }
        }

        /// <summary>
        /// Disposed when the activity is destroyed.
        /// </summary>
        protected void RegisterDisposable(IDisposable disposable)
        {
            lock (_disposables)
            {
                _disposables.Add(disposable);
            }
        }

        /// <summary>
        /// The screen width in pixels less a margin given in dp, capped at maxWidthPx.
        /// </summary>
        public int GetPhysicalWidth(int marginDp, int maxWidthPx = int.MaxValue)
        {
            var metrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(metrics);
            var margin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, marginDp, metrics);
            return Math.Min(metrics.WidthPixels - margin, maxWidthPx);
        }

        /// <summary>
        /// The options menu inflated from menuId. With hideDisabledItems the items whose command
        /// cannot run are hidden rather than shown disabled.
        /// </summary>
        protected void SetOptionsMenu(int menuId, bool hideDisabledItems = false)
        {
            _menuId = menuId;
            _hideDisabledItems = hideDisabledItems;
            SupportInvalidateOptionsMenu();
        }

        /// <summary>
        /// The item is enabled while the command can run and runs it when chosen; a null command
        /// leaves it disabled. With hideWhenDisabled the item is hidden instead of disabled. A
        /// command registered again for the same item replaces the earlier one.
        /// </summary>
        protected void RegisterCommandForMenuItem(int menuItemId, ICommand command, bool hideWhenDisabled = false)
        {
            if (_menuCommands.TryGetValue(menuItemId, out var previous) && previous != null)
            {
                previous.CanExecuteChanged -= OnMenuCommandCanExecuteChanged;
            }
            _menuCommands[menuItemId] = command;
            if (hideWhenDisabled)
            {
                _itemsHiddenWhenDisabled.Add(menuItemId);
            }
            else
            {
                _itemsHiddenWhenDisabled.Remove(menuItemId);
            }
            if (command != null)
            {
                command.CanExecuteChanged += OnMenuCommandCanExecuteChanged;
            }
            // The menu may already be built (registration after an await), so it is built again.
            SupportInvalidateOptionsMenu();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (_menuId > 0)
            {
                menu.Clear();
                MenuInflater.Inflate(_menuId, menu);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            foreach (var pair in _menuCommands)
            {
                var menuItem = menu.FindItem(pair.Key);
                if (menuItem == null)
                {
                    continue;
                }
                var canExecute = pair.Value != null && pair.Value.CanExecute(null);
                menuItem.SetEnabled(canExecute);
                menuItem.SetVisible(canExecute || !(_hideDisabledItems || _itemsHiddenWhenDisabled.Contains(pair.Key)));
            }
            return base.OnPrepareOptionsMenu(menu);
        }

        /// <summary>
        /// Home/Up leaves the screen the way Back does, so screens that confirm leaving in
        /// OnBackPressed ask here too.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }
            if (_menuCommands.TryGetValue(item.ItemId, out var command) && command != null && command.CanExecute(null))
            {
                command.Execute(null);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Back first pops the fragments' back stack; only when it leaves the screen is
        /// OnNavigatingBack called, before the activity finishes with the back transition.
        /// </summary>
        public override void OnBackPressed()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                base.OnBackPressed();
                return;
            }
            OnNavigatingBack();
            base.OnBackPressed();
            OverridePendingTransition(Resource.Animation.activity_in_back, Resource.Animation.activity_out_back);
        }

        /// <summary>
        /// Called when the user leaves the screen by Back or Home/Up, before it finishes. Screens
        /// override it to let go of their lists and pending work; the base only drops a favicon
        /// still downloading for the action bar. Registered disposables go at destroy.
        /// </summary>
        public virtual void OnNavigatingBack()
        {
            _iconRequest++;
        }

        private void OnMenuCommandCanExecuteChanged(object sender, EventArgs e)
        {
            SupportInvalidateOptionsMenu();
        }
    }
}
