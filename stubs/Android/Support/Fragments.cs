// Stand-in for Android.Support.V4.App (the support library v4): fragments moved through their
// lifecycle with their activity, transactions with a back stack, FragmentActivity and
// NotificationCompat.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    /// <summary>
    /// Imitates support-library fragments: FragmentActivity's lifecycle calls drive
    /// FragmentManager.MoveTo, which walks each added fragment one state at a time through
    /// Fragment.MoveTo. Committed transactions are queued and run on a later UI post, or when the
    /// activity starts or resumes. Replace is the only operation a transaction offers here, and a
    /// back stack pop undoes an entry through Reverse.
    /// </summary>
    public class Fragment : Java.Lang.Object, View.IOnCreateContextMenuListener
    {
        internal const int Initializing = 0;
        internal const int Created = 1;
        internal const int ActivityCreated = 2;
        internal const int Started = 3;
        internal const int Resumed = 4;

        private bool _hasOptionsMenu;
        private bool _menuVisible = true;

        internal int State { get; private set; }

        internal FragmentManager Manager { get; set; }

        internal int ContainerId { get; set; }

        internal ViewGroup Container { get; set; }

        public FragmentActivity Activity { get; private set; }

        /// <summary>
        /// Before attach or after detach, Activity is null, so this throws NullReferenceException.
        /// The support library throws IllegalStateException for a fragment that is not attached.
        /// </summary>
        public Resources Resources => Activity.Resources;

        public View View { get; private set; }

        public bool IsAdded => Manager != null && Activity != null;

        public virtual bool UserVisibleHint { get; set; } = true;

        public bool HasOptionsMenu
        {
            get => _hasOptionsMenu;
            set
            {
                _hasOptionsMenu = value;
                if (IsAdded)
                {
                    Activity.SupportInvalidateOptionsMenu();
                }
            }
        }

        public bool IsMenuVisible => _menuVisible;

        public void SetMenuVisibility(bool menuVisible)
        {
            _menuVisible = menuVisible;
            if (_hasOptionsMenu && IsAdded)
            {
                Activity.SupportInvalidateOptionsMenu();
            }
        }

        public virtual void OnAttach(Activity activity)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual void OnPrepareOptionsMenu(IMenu menu)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual bool OnContextItemSelected(IMenuItem item) => false;

        public void RegisterForContextMenu(View view) => view.ContextMenuListener = this;

        /// <summary>Moves the fragment up or down its lifecycle, one step at a time, to the state asked for.</summary>
        internal void MoveTo(int target, FragmentActivity host)
        {
            while (State < target)
            {
                switch (++State)
                {
                    case Created:
                        Activity = host;
                        OnAttach(host);
                        // Saved state is always null here, so a recreated fragment never gets its
                        // old bundle. The real fragment receives the saved state when restoring.
                        OnCreate(null);
                        break;
                    case ActivityCreated:
                        Container ??= ContainerId != 0 ? host.FindViewById<ViewGroup>(ContainerId) : null;
                        View = OnCreateView(new LayoutInflater(host), Container, null);
                        if (View != null && Container != null)
                        {
                            Container.AddView(View);
                        }
                        // No OnViewCreated step comes between view creation and OnActivityCreated,
                        // unlike the support library, which calls onViewCreated there.
                        OnActivityCreated(null);
                        break;
                    case Started:
                        OnStart();
                        break;
                    case Resumed:
                        OnResume();
                        break;
                }
            }
            while (State > target)
            {
                switch (State--)
                {
                    case Resumed:
                        OnPause();
                        break;
                    case Started:
                        OnStop();
                        break;
                    case ActivityCreated:
                        OnDestroyView();
                        if (View?.Parent is ViewGroup parent)
                        {
                            parent.RemoveView(View);
                        }
                        View = null;
                        break;
                    case Created:
                        OnDestroy();
                        OnDetach();
                        Activity = null;
                        break;
                }
            }
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this);
        }

        public FragmentManager SupportFragmentManager { get; }

        internal override IEnumerable<Fragment> MenuFragments => SupportFragmentManager.Fragments.Where(f => f.HasOptionsMenu && f.IsMenuVisible && f.State >= Fragment.Created);

        public void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportFragmentManager.MoveTo(Fragment.Created);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.ExecutePendingTransactions();
            SupportFragmentManager.MoveTo(Fragment.ActivityCreated);
            SupportFragmentManager.MoveTo(Fragment.Started);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            SupportFragmentManager.ExecutePendingTransactions();
            SupportFragmentManager.MoveTo(Fragment.Resumed);
        }

        protected override void OnPause()
        {
            SupportFragmentManager.MoveTo(Fragment.Started);
            base.OnPause();
        }

        protected override void OnStop()
        {
            SupportFragmentManager.MoveTo(Fragment.ActivityCreated);
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            SupportFragmentManager.MoveTo(Fragment.Initializing);
            base.OnDestroy();
        }

        /// <summary>Back pops the fragment back stack first; with none, the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                base.OnBackPressed();
            }
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity _host;
        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
        private readonly Stack<FragmentTransaction> _backStack = new Stack<FragmentTransaction>();
        private int _state;
        private bool _executing;

        internal FragmentManager(FragmentActivity host)
        {
            _host = host;
        }

        /// <summary>The fragments added, in the order they were added.</summary>
        public IList<Fragment> Fragments => _added.ToList();

        public int BackStackEntryCount => _backStack.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>Pops the top back stack entry after the current UI work.</summary>
        public void PopBackStack() => UiThread.Post(() => PopBackStackImmediate());

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (_backStack.Count == 0)
            {
                return false;
            }
            _backStack.Pop().Reverse();
            _host.SupportInvalidateOptionsMenu();
            return true;
        }

        public bool ExecutePendingTransactions()
        {
            if (_executing || _pending.Count == 0)
            {
                // A nested call returns false here, whereas the support library throws
                // IllegalStateException on recursive entry.
                return false;
            }
            _executing = true;
            try
            {
                while (_pending.Count > 0)
                {
                    var transaction = _pending[0];
                    _pending.RemoveAt(0);
                    transaction.Run();
                    if (transaction.OnBackStack)
                    {
                        _backStack.Push(transaction);
                    }
                }
            }
            finally
            {
                _executing = false;
            }
            _host.SupportInvalidateOptionsMenu();
            return true;
        }

        internal void Enqueue(FragmentTransaction transaction)
        {
            _pending.Add(transaction);
            UiThread.Post(() => ExecutePendingTransactions());
        }

        internal void MoveTo(int state)
        {
            _state = state;
            foreach (var fragment in _added.ToList())
            {
                fragment.MoveTo(state, _host);
            }
        }

        /// <summary>Adds a fragment and brings it to the activity's state.</summary>
        internal void Add(Fragment fragment)
        {
            fragment.Manager = this;
            _added.Add(fragment);
            fragment.MoveTo(_state, _host);
        }

        /// <summary>Removes a fragment: only its view goes when a back stack entry may bring it back.</summary>
        internal void Remove(Fragment fragment, bool keep)
        {
            _added.Remove(fragment);
            fragment.MoveTo(keep ? System.Math.Min(_state, Fragment.Created) : Fragment.Initializing, _host);
            if (!keep)
            {
                fragment.Manager = null;
            }
        }

        internal IEnumerable<Fragment> InContainer(int containerId) => _added.Where(f => f.ContainerId == containerId).ToList();
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<(int ContainerId, Fragment Fragment)> _replacements = new List<(int, Fragment)>();
        private readonly List<Fragment> _removed = new List<Fragment>();

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        internal bool OnBackStack { get; private set; }

        internal bool IsEmpty => _replacements.Count == 0;

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _replacements.Add((containerViewId, fragment));
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            // The name is ignored, so no entry can later be popped by name.
            OnBackStack = true;
            return this;
        }

        public int Commit()
        {
            _manager.Enqueue(this);
            // Always 0. The support library returns the back stack entry id after AddToBackStack
            // and a negative number otherwise.
            return 0;
        }

        internal void Run()
        {
            foreach (var (containerId, fragment) in _replacements)
            {
                foreach (var old in _manager.InContainer(containerId))
                {
                    _manager.Remove(old, OnBackStack);
                    _removed.Add(old);
                }
                fragment.ContainerId = containerId;
                _manager.Add(fragment);
            }
        }

        /// <summary>Undoes the transaction (back stack pop): the added fragments go, the removed come back.</summary>
        internal void Reverse()
        {
            foreach (var (_, fragment) in Enumerable.Reverse(_replacements))
            {
                _manager.Remove(fragment, false);
            }
            foreach (var fragment in _removed)
            {
                _manager.Add(fragment);
            }
            _removed.Clear();
        }
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetSmallIcon(int icon) => Set(() => _notification.SmallIcon = icon);

            public Builder SetContentTitle(string title) => Set(() => _notification.ContentTitle = title);

            public Builder SetContentText(string text) => Set(() => _notification.ContentText = text);

            public Builder SetAutoCancel(bool autoCancel) => Set(() => _notification.AutoCancel = autoCancel);

            public Builder SetContentIntent(PendingIntent intent) => Set(() => _notification.ContentIntent = intent);

            public Builder SetDefaults(int defaults) => Set(() => _notification.Defaults = defaults);

            /// <summary>
            /// Each Build returns the same Notification object, so later setter calls change
            /// notifications already built. The support library makes a new Notification for each
            /// build, and the context passed to the constructor is ignored here.
            /// </summary>
            public Notification Build() => _notification;

            private Builder Set(System.Action action)
            {
                action();
                return this;
            }
        }
    }
}
