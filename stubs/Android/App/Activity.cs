// Stand-in for Android.App.Activity (Mono.Android): lifecycle callbacks driven by the stand-in's
// Phone on the UI thread, the content view built from layout XML, title, options and context
// menus, Finish and back.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : Context, View.IOnCreateContextMenuListener
    {
        private bool _menuInvalidated;

        public Activity()
        {
            Window = new Window(this);
        }

        internal ActivityState State { get; set; }

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public Window Window { get; }

        public IWindowManager WindowManager { get; } = new WindowManagerImpl();

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        public string Title { get; set; }

        /// <summary>The options menu as last built (null before the first build), for the host to show.</summary>
        public IMenu OptionsMenu { get; private set; }

        /// <summary>The title-bar spinner set by SetProgressBarIndeterminateVisibility (shown only when the window asked for it).</summary>
        public bool ProgressBarIndeterminateVisible { get; private set; }

        /// <summary>The enter and exit animations last asked for by OverridePendingTransition.</summary>
        public (int Enter, int Exit) PendingTransition { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual bool OnContextItemSelected(IMenuItem item) => false;

        /// <summary>Hands a touch to its target view and the views above it, as the window does.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            for (var view = ev.Target; view != null; view = view.Parent as View)
            {
                if (view.DispatchTouchEvent(ev))
                {
                    return true;
                }
            }
            return false;
        }

        public void SetContentView(int layoutResId) => SetContentView(LayoutInflater.Inflate(layoutResId, null));

        public void SetContentView(View view)
        {
            Window.DecorView.RemoveAllViews();
            Window.DecorView.AddView(view);
        }

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void SetTitle(int titleId) => Title = Resources.GetString(titleId);

        public void SetProgressBarIndeterminateVisibility(bool visible) => ProgressBarIndeterminateVisible = visible && Window.HasFeature(WindowFeatures.IndeterminateProgress);

        public void OverridePendingTransition(int enterAnim, int exitAnim) => PendingTransition = (enterAnim, exitAnim);

        public void RegisterForContextMenu(View view) => view.ContextMenuListener = this;

        /// <summary>Ends the activity: after the current UI work it is paused, stopped, destroyed and left.</summary>
        public void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            UiThread.Post(() => Phone.Destroy(this));
        }

        /// <summary>Builds the options menu again after the current UI work.</summary>
        public void InvalidateOptionsMenu()
        {
            if (_menuInvalidated)
            {
                return;
            }
            _menuInvalidated = true;
            UiThread.Post(BuildOptionsMenu);
        }

        /// <summary>The fragments that take part in menus (FragmentActivity).</summary>
        internal virtual IEnumerable<Support.V4.App.Fragment> MenuFragments => Enumerable.Empty<Support.V4.App.Fragment>();

        internal void BuildOptionsMenu()
        {
            _menuInvalidated = false;
            if (State == ActivityState.Destroyed || IsFinishing)
            {
                return;
            }
            var menu = new Menu(this);
            var show = OnCreateOptionsMenu(menu);
            foreach (var fragment in MenuFragments.ToList())
            {
                fragment.OnCreateOptionsMenu(menu, MenuInflater);
                show = true;
            }
            OnPrepareOptionsMenu(menu);
            foreach (var fragment in MenuFragments.ToList())
            {
                fragment.OnPrepareOptionsMenu(menu);
            }
            OptionsMenu = show ? menu : null;
        }

        /// <summary>An options item chosen: the activity first, then its fragments.</summary>
        public bool PerformOptionsItemSelected(IMenuItem item)
        {
            return OnOptionsItemSelected(item) || MenuFragments.ToList().Any(f => f.OnOptionsItemSelected(item));
        }

        /// <summary>A context item chosen: the activity first, then its fragments.</summary>
        public bool PerformContextItemSelected(IMenuItem item)
        {
            return OnContextItemSelected(item) || MenuFragments.ToList().Any(f => f.OnContextItemSelected(item));
        }

        internal void PerformCreate()
        {
            State = ActivityState.Created;
            OnCreate(null);
        }

        internal void PerformStart(bool restart)
        {
            if (restart)
            {
                OnRestart();
            }
            OnStart();
            State = ActivityState.Started;
        }

        internal void PerformPostCreate() => OnPostCreate(null);

        internal void PerformResume()
        {
            OnResume();
            State = ActivityState.Resumed;
            OnPostResume();
            InvalidateOptionsMenu();
        }

        internal void PerformPause()
        {
            OnPause();
            State = ActivityState.Started;
        }

        internal void PerformStop()
        {
            OnStop();
            State = ActivityState.Created;
        }

        internal void PerformDestroy()
        {
            OnDestroy();
            State = ActivityState.Destroyed;
        }

        internal void PerformNewIntent(Intent intent)
        {
            Intent = intent;
            OnNewIntent(intent);
        }
    }

    internal enum ActivityState
    {
        None,
        Created,
        Started,
        Resumed,
        Destroyed,
    }

    /// <summary>The app's Application: created first by the host; its context and the UI context are global.</summary>
    public class Application : Context
    {
        public Application()
        {
        }

        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public static Context Context => (Context)Phone.Application ?? (Context)Phone.CurrentActivity ?? Phone.SystemContext;

        public static System.Threading.SynchronizationContext SynchronizationContext => UiThread.Context;

        public virtual void OnCreate()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }

        public Android.Content.PM.LaunchMode LaunchMode { get; set; }

        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }

        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }
    }

    public enum ActionBarNavigationMode
    {
        Standard = 0,
        List = 1,
        Tabs = 2,
    }
}
