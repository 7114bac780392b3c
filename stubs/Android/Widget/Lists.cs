// Stand-in for the list widgets of Android.Widget (Mono.Android): ListView and GridView ask their
// adapter for Count and GetView for the rows on screen, recycling row views, and lay out again
// after the current UI work when the adapter changes; item clicks, long-press context menus,
// footers and scrolling; Android.Database.DataSetObserver for adapters' observers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IListAdapter
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action DataSetChanged;

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        private readonly List<Android.Database.DataSetObserver> _observers = new List<Android.Database.DataSetObserver>();

        public void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Add(observer);

        public void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => _observers.Remove(observer);

        /// <summary>The lists showing this adapter lay out their rows again; registered observers hear of it.</summary>
        public void NotifyDataSetChanged()
        {
            DataSetChanged?.Invoke();
            foreach (var observer in _observers.ToArray())
            {
                observer.OnChanged();
            }
        }
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        private readonly Context _context;
        private readonly int _resource;
        private readonly IList<T> _objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            _context = context;
            _resource = textViewResourceId;
            _objects = objects;
        }

        public override int Count => _objects.Count;

        public override Java.Lang.Object GetItem(int position) => _objects[position]?.ToString();

        public override long GetItemId(int position) => position;

        /// <summary>A text row: the item layout when it is the app's, else a plain TextView.</summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView as TextView ?? (AppResources.GetName(_resource) != null
                ? (TextView)new LayoutInflater(_context).Inflate(_resource, parent, false)
                : new TextView(_context));
            view.Text = _objects[position]?.ToString();
            return view;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context)
            : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
            {
                return false;
            }
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(View targetView, int position, long id)
            {
                TargetView = targetView;
                Position = position;
                Id = id;
            }

            public View TargetView { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        private readonly List<View> _rows = new List<View>();
        private readonly Dictionary<int, View> _rowsByPosition = new Dictionary<int, View>();
        private IListAdapter _adapter;
        private IOnScrollListener _scrollListener;
        private bool _layoutRequested;

        protected AbsListView(Context context)
            : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>How many rows fit on the screen (the host may change it).</summary>
        public static int ScreenRows { get; set; } = 10;

        /// <summary>The height of a row's slot: the screen's height split into ScreenRows; y counts from the list's top.</summary>
        public static int RowHeight => DisplayMetrics.Screen.HeightPixels / ScreenRows;

        public virtual IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter is BaseAdapter old)
                {
                    old.DataSetChanged -= RequestLayout;
                }
                _adapter = value;
                if (_adapter is BaseAdapter added)
                {
                    added.DataSetChanged += RequestLayout;
                }
                FirstVisiblePosition = 0;
                _rowsByPosition.Clear();
                RequestLayout();
            }
        }

        public int FirstVisiblePosition { get; private set; }

        public int LastVisiblePosition => FirstVisiblePosition + _rows.Count - 1;

        public Drawable Selector { get; set; } = new ColorDrawable(new Color(0));

        /// <summary>The position of the row shown at (x, y), y in row slots from the list's top; -1 for none.</summary>
        public int PointToPosition(int x, int y)
        {
            var position = FirstVisiblePosition + y / RowHeight;
            return y >= 0 && position <= LastVisiblePosition ? position : -1;
        }

        private readonly List<View> _footers = new List<View>();

        public void SetOnScrollListener(IOnScrollListener listener) => _scrollListener = listener;

        /// <summary>Rebuilds every row after the current UI work.</summary>
        public void InvalidateViews()
        {
            _rowsByPosition.Clear();
            RequestLayout();
        }

        /// <summary>Scrolls so that the position is the first row shown.</summary>
        public virtual void SetSelection(int position)
        {
            FirstVisiblePosition = Math.Max(0, position);
            RequestLayout();
        }

        internal void AddFooter(View view)
        {
            _footers.Add(view);
            RequestLayout();
        }

        internal bool RemoveFooter(View view)
        {
            var removed = _footers.Remove(view);
            if (removed)
            {
                RequestLayout();
            }
            return removed;
        }

        public void RequestLayout()
        {
            if (_layoutRequested)
            {
                return;
            }
            _layoutRequested = true;
            UiThread.Post(LayoutChildren);
        }

        /// <summary>
        /// Asks the adapter for the rows on screen, handing each the view that showed the same
        /// position (else one that left the screen) to reuse; footers follow the rows.
        /// </summary>
        public void LayoutChildren()
        {
            _layoutRequested = false;
            var count = _adapter?.Count ?? 0;
            FirstVisiblePosition = Math.Max(0, Math.Min(FirstVisiblePosition, count - 1));
            var positions = Enumerable.Range(FirstVisiblePosition, Math.Max(0, Math.Min(ScreenRows, count - FirstVisiblePosition))).ToList();
            var spare = new Queue<View>(_rowsByPosition.Where(r => !positions.Contains(r.Key)).Select(r => r.Value));
            var old = new Dictionary<int, View>(_rowsByPosition);
            RemoveAllViews();
            _rows.Clear();
            _rowsByPosition.Clear();
            foreach (var position in positions)
            {
                var convertView = old.TryGetValue(position, out var same) ? same : spare.Count > 0 ? spare.Dequeue() : null;
                var row = _adapter.GetView(position, convertView, this);
                if (row.Parent is ViewGroup parent)
                {
                    parent.RemoveView(row);
                }
                AddView(row);
                _rows.Add(row);
                _rowsByPosition[position] = row;
            }
            foreach (var footer in _footers)
            {
                if (footer.Parent is ViewGroup parent)
                {
                    parent.RemoveView(footer);
                }
                AddView(footer);
            }
            _scrollListener?.OnScroll(this, FirstVisiblePosition, _rows.Count, count);
        }

        /// <summary>A tap on a row: scrolls it on screen when needed, then raises ItemClick with its view.</summary>
        public bool ClickItem(int position)
        {
            var row = ShowRow(position);
            return PerformItemClick(row, position, _adapter.GetItemId(position));
        }

        /// <summary>A long press on a row: opens the context menu the list was registered for.</summary>
        public bool LongPressItem(int position)
        {
            var row = ShowRow(position);
            return ShowContextMenuFor(this, new AdapterContextMenuInfo(row, position, _adapter.GetItemId(position)));
        }

        /// <summary>A scroll by the user: the scroll listener hears the states and the new first row.</summary>
        public void ScrollTo(int position)
        {
            _scrollListener?.OnScrollStateChanged(this, ScrollState.TouchScroll);
            FirstVisiblePosition = Math.Max(0, position);
            LayoutChildren();
            _scrollListener?.OnScrollStateChanged(this, ScrollState.Idle);
        }

        private View ShowRow(int position)
        {
            if (_adapter == null || position < 0 || position >= _adapter.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(position));
            }
            if (!_rowsByPosition.ContainsKey(position))
            {
                FirstVisiblePosition = position;
            }
            LayoutChildren();
            return _rowsByPosition[position];
        }

        public override bool OnTouchEvent(MotionEvent e) => Enabled;

        public enum ScrollState
        {
            Idle = 0,
            TouchScroll = 1,
            Fling = 2,
        }

        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);

            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context)
            : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public void AddFooterView(View v) => AddFooter(v);

        public bool RemoveFooterView(View v) => RemoveFooter(v);

        public void SetSelectionFromTop(int position, int y) => SetSelection(position);
    }

    public class GridView : AbsListView
    {
        public GridView(Context context)
            : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}

namespace Android.Database
{
    /// <summary>Told when an adapter's data changes (BaseAdapter.RegisterDataSetObserver).</summary>
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public abstract void OnChanged();
    }
}
