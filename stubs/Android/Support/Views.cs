// Stand-in for Android.Support.V4.View (ViewPager, PagerAdapter), Android.Support.V4.App's
// FragmentPagerAdapter, Android.Support.V4.Widget.SwipeRefreshLayout and Android.Support.V7.App
// (ActionBar with tabs, AppCompatActivity) of the support libraries.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object obj)
        {
        }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
    }

    /// <summary>Shows one page of its adapter; the pages within OffscreenPageLimit of it are made and kept.</summary>
    public class ViewPager : ViewGroup
    {
        private readonly Dictionary<int, Java.Lang.Object> _pages = new Dictionary<int, Java.Lang.Object>();
        private PagerAdapter _adapter;
        private int _offscreenPageLimit = 1;
        private IOnPageChangeListener _listener;
        private int _current;

        public ViewPager(Context context)
            : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _pages.Clear();
                _current = 0;
                Populate();
            }
        }

        public int OffscreenPageLimit
        {
            get => _offscreenPageLimit;
            set
            {
                _offscreenPageLimit = Math.Max(1, value);
                Populate();
            }
        }

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        /// <summary>The page shown (a fragment for fragment adapters), null without an adapter.</summary>
        public Java.Lang.Object CurrentPage => _pages.TryGetValue(CurrentItem, out var page) ? page : null;

        public void SetOnPageChangeListener(IOnPageChangeListener listener) => _listener = listener;

        /// <summary>Shows another page; PageSelected fires when it differs from the one shown.</summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0)
            {
                return;
            }
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            if (item == _current)
            {
                return;
            }
            _current = item;
            Populate();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            _listener?.OnPageSelected(item);
        }

        private void Populate()
        {
            if (_adapter == null)
            {
                return;
            }
            var from = Math.Max(0, CurrentItem - _offscreenPageLimit);
            var to = Math.Min(_adapter.Count - 1, CurrentItem + _offscreenPageLimit);
            for (var position = from; position <= to; position++)
            {
                if (!_pages.ContainsKey(position))
                {
                    _pages[position] = _adapter.InstantiateItem(this, position);
                }
            }
            if (_pages.TryGetValue(CurrentItem, out var current))
            {
                _adapter.SetPrimaryItem(this, CurrentItem, current);
            }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public interface IOnPageChangeListener
        {
            void OnPageSelected(int position);
        }

        public class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
        {
            public virtual void OnPageSelected(int position)
            {
            }
        }
    }
}

namespace Android.Support.V4.App
{
    /// <summary>Pages are fragments added to the pager; only the page shown has its menu and is visible to the user.</summary>
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        private readonly FragmentManager _fragmentManager;
        private Fragment _primary;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            _fragmentManager = fm;
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            if (!_fragmentManager.Fragments.Contains(fragment))
            {
                fragment.Container = container;
                fragment.ContainerId = container.Id;
                if (fragment != _primary)
                {
                    fragment.SetMenuVisibility(false);
                    fragment.UserVisibleHint = false;
                }
                _fragmentManager.Add(fragment);
            }
            return fragment;
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object obj)
        {
            var fragment = (Fragment)obj;
            if (fragment == _primary)
            {
                return;
            }
            if (_primary != null)
            {
                _primary.SetMenuVisibility(false);
                _primary.UserVisibleHint = false;
            }
            fragment.SetMenuVisibility(true);
            fragment.UserVisibleHint = true;
            _primary = fragment;
        }
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>Pull to refresh around one child: a pull by the user (Pull) shows the spinner and calls the listener.</summary>
    public class SwipeRefreshLayout : ViewGroup
    {
        private IOnRefreshListener _listener;

        public SwipeRefreshLayout(Context context)
            : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public bool Refreshing { get; set; }

        public Android.Graphics.Color[] ColorScheme { get; private set; } = new Android.Graphics.Color[0];

        /// <summary>The spinner colours, given as colour resource ids.</summary>
        public void SetColorScheme(params int[] colorResIds) => ColorScheme = colorResIds.Select(Context.Resources.GetColor).ToArray();

        public void SetOnRefreshListener(IOnRefreshListener listener) => _listener = listener;

        public bool Pull()
        {
            if (!Enabled || Refreshing)
            {
                return false;
            }
            Refreshing = true;
            _listener?.OnRefresh();
            return true;
        }

        public interface IOnRefreshListener
        {
            void OnRefresh();
        }
    }
}

namespace Android.Support.V7.App
{
    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract int NavigationMode { get; set; }

        public abstract void SetLogo(int resId);

        public abstract void SetIcon(Drawable icon);

        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);

        public abstract void SetHomeButtonEnabled(bool enabled);

        public abstract void SetBackgroundDrawable(Drawable d);

        public abstract Tab NewTab();

        public abstract void AddTab(Tab tab);

        public abstract void SelectTab(Tab tab);

        public abstract void SetSelectedNavigationItem(int position);

        public abstract int TabCount { get; }

        public abstract Tab GetTabAt(int index);

        public abstract class Tab : Java.Lang.Object
        {
            public abstract int Position { get; }

            public abstract string Text { get; }

            public abstract Tab SetText(string text);

            public abstract Tab SetTabListener(ITabListener listener);
        }

        public interface ITabListener
        {
            void OnTabSelected(Tab tab, FragmentTransaction ft);

            void OnTabUnselected(Tab tab, FragmentTransaction ft);

            void OnTabReselected(Tab tab, FragmentTransaction ft);
        }
    }

    internal sealed class ActionBarImpl : ActionBar
    {
        private readonly AppCompatActivity _activity;
        private readonly List<TabImpl> _tabs = new List<TabImpl>();
        private TabImpl _selected;

        public ActionBarImpl(AppCompatActivity activity)
        {
            _activity = activity;
        }

        public override int NavigationMode { get; set; }

        public int Logo { get; private set; }

        public Drawable Icon { get; private set; }

        public bool DisplayHomeAsUp { get; private set; }

        public bool HomeButtonEnabled { get; private set; }

        public Drawable Background { get; private set; }

        public override int TabCount => _tabs.Count;

        public override void SetLogo(int resId) => Logo = resId;

        public override void SetIcon(Drawable icon) => Icon = icon;

        public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUp = showHomeAsUp;

        public override void SetHomeButtonEnabled(bool enabled) => HomeButtonEnabled = enabled;

        public override void SetBackgroundDrawable(Drawable d) => Background = d;

        public override Tab NewTab() => new TabImpl(this);

        public override Tab GetTabAt(int index) => _tabs[index];

        /// <summary>Adds a tab; the first one is selected (the listener hears of it in tab mode).</summary>
        public override void AddTab(Tab tab)
        {
            _tabs.Add((TabImpl)tab);
            if (_tabs.Count == 1)
            {
                SelectTab(tab);
            }
        }

        public override void SetSelectedNavigationItem(int position) => SelectTab(_tabs[position]);

        public override void SelectTab(Tab tab)
        {
            var selected = (TabImpl)tab;
            if (NavigationMode != (int)Android.App.ActionBarNavigationMode.Tabs)
            {
                _selected = selected;
                return;
            }
            var transaction = _activity.SupportFragmentManager.BeginTransaction();
            if (_selected == selected)
            {
                selected.Listener?.OnTabReselected(selected, transaction);
            }
            else
            {
                var old = _selected;
                _selected = selected;
                old?.Listener?.OnTabUnselected(old, transaction);
                selected.Listener?.OnTabSelected(selected, transaction);
            }
            if (!transaction.IsEmpty)
            {
                transaction.Commit();
            }
        }

        private sealed class TabImpl : Tab
        {
            private readonly ActionBarImpl _bar;
            private string _text;

            public TabImpl(ActionBarImpl bar)
            {
                _bar = bar;
            }

            public ITabListener Listener { get; private set; }

            public override int Position => _bar._tabs.IndexOf(this);

            public override string Text => _text;

            public override Tab SetText(string text)
            {
                _text = text;
                return this;
            }

            public override Tab SetTabListener(ITabListener listener)
            {
                Listener = listener;
                return this;
            }
        }
    }

    public class AppCompatActivity : FragmentActivity
    {
        private ActionBar _actionBar;

        public ActionBar SupportActionBar => _actionBar ??= new ActionBarImpl(this);

        public bool SupportRequestWindowFeature(int featureId) => Window.RequestFeature((WindowFeatures)featureId);

        public void SetSupportProgressBarIndeterminateVisibility(bool visible) => SetProgressBarIndeterminateVisibility(visible);
    }
}

namespace Android.Support.V7.View
{
    /// <summary>The app imports this namespace without naming a type of it.</summary>
    public sealed class SupportMenuInflater
    {
    }
}
