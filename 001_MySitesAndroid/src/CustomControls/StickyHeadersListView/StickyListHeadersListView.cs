using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MySites.Android.CustomControls.StickyHeadersListView
{
    /// <summary>
    /// A list with section headers from an IStickyHeadersAdapter. Each row is a WrapperView holding
    /// the adapter's item view and, when the row opens a section (its header id differs from the row
    /// above), the section's header. The top row always carries the header of its section: that is
    /// the header sticking to the top while the section scrolls under it. Item clicks report the
    /// item view, not the wrapper.
    /// </summary>
    public class StickyListHeadersListView : ListView
    {
        private IListAdapter _adapter;
        private AdapterWrapper _wrapper;

        public StickyListHeadersListView(Context context)
            : base(context)
        {
            base.ItemClick += OnWrappedItemClick;
        }

        public StickyListHeadersListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            base.ItemClick += OnWrappedItemClick;
        }

        public new event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>
        /// The adapter as given; the list itself shows it through a wrapper that adds the headers.
        /// </summary>
        public override IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                _wrapper?.Detach();
                _adapter = value;
                _wrapper = value is IStickyHeadersAdapter sticky ? new AdapterWrapper(this, sticky) : null;
                base.Adapter = (IListAdapter)_wrapper ?? value;
            }
        }

        private void OnWrappedItemClick(object sender, ItemClickEventArgs e)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(e.Parent, (e.View as WrapperView)?.Item ?? e.View, e.Position, e.Id));
        }

        private sealed class AdapterWrapper : BaseAdapter
        {
            private readonly StickyListHeadersListView _list;
            private readonly IStickyHeadersAdapter _adapter;
            private readonly Observer _observer;
            private readonly Stack<View> _spareHeaders = new Stack<View>();

            public AdapterWrapper(StickyListHeadersListView list, IStickyHeadersAdapter adapter)
            {
                _list = list;
                _adapter = adapter;
                _observer = new Observer(this);
                (_adapter as BaseAdapter)?.RegisterDataSetObserver(_observer);
            }

            public override int Count => _adapter.Count;

            public override Java.Lang.Object GetItem(int position) => _adapter.GetItem(position);

            public override long GetItemId(int position) => _adapter.GetItemId(position);

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var wrapper = convertView as WrapperView ?? new WrapperView(_list.Context);
                var item = _adapter.GetView(position, wrapper.Item, _list);
                View header = null;
                if (ShowsHeader(position))
                {
                    var spare = wrapper.Header ?? (_spareHeaders.Count > 0 ? _spareHeaders.Pop() : null);
                    header = _adapter.GetHeaderView(position, spare, wrapper);
                }
                else if (wrapper.HasHeader)
                {
                    _spareHeaders.Push(wrapper.Header);
                }
                wrapper.Update(item, header);
                return wrapper;
            }

            public void Detach()
            {
                (_adapter as BaseAdapter)?.UnregisterDataSetObserver(_observer);
            }

            private bool ShowsHeader(int position)
            {
                return position == _list.FirstVisiblePosition || _adapter.GetHeaderId(position) != _adapter.GetHeaderId(position - 1);
            }

            private sealed class Observer : DataSetObserver
            {
                private readonly AdapterWrapper _wrapper;

                public Observer(AdapterWrapper wrapper)
                {
                    _wrapper = wrapper;
                }

                public override void OnChanged()
                {
                    _wrapper.NotifyDataSetChanged();
                }
            }
        }
    }
}
