using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace MySites.Android.Utils
{
    /// <summary>
    /// A list adapter over an observable collection: rows are inflated from the item layout, their
    /// holder kept in the row's Tag and bound to the item. The list follows the collection, and a
    /// row is rebound when its item raises PropertyChanged. Both may happen on any thread; the list
    /// hears of them on the UI thread.
    /// </summary>
    public abstract class BaseListViewAdapter<TItem, THolder> : BaseAdapter
        where THolder : ListItemViewHolder
    {
        private readonly HashSet<INotifyPropertyChanged> _observedItems = new HashSet<INotifyPropertyChanged>(ReferenceEqualityComparer.Instance);

        protected ObservableCollection<TItem> _items;
        protected ListView _listView;
        protected int _itemLayoutId;

        protected BaseListViewAdapter(Context context, ObservableCollection<TItem> items, int itemLayoutId, ListView listView)
        {
            Context = context;
            _itemLayoutId = itemLayoutId;
            _listView = listView;
            Attach(items);
        }

        protected Context Context { get; }

        public override int Count => _items?.Count ?? 0;

        /// <summary>
        /// The item wrapped for Java; ExtensionMethods.Cast unwraps it.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return new NetObjectWrapper<TItem>(_items[position]);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return GetCustomView(position, convertView, parent);
        }

        /// <summary>
        /// Reuses the row when it already carries a holder, otherwise inflates the item layout and
        /// generates one; then binds the item.
        /// </summary>
        protected virtual View GetCustomView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            var holder = view?.Tag as THolder;
            if (holder == null)
            {
                view = LayoutInflater.FromContext(Context).Inflate(_itemLayoutId, parent, false);
                holder = GenerateHolder(view);
                view.Tag = holder;
            }
            UpdateViewHolder(_items[position], holder);
            return view;
        }

        /// <summary>
        /// Builds the holder through its (View) constructor; adapters whose holders take more
        /// override this.
        /// </summary>
        protected virtual THolder GenerateHolder(View view)
        {
            return (THolder)Activator.CreateInstance(typeof(THolder), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { view }, null);
        }

        /// <summary>
        /// Shows the item in the row of the holder. Adapters that show something override it; one
        /// that builds its rows in its own GetView never reaches it.
        /// </summary>
        public virtual void UpdateViewHolder(TItem item, THolder viewHolder)
        {
        }

        /// <summary>
        /// Rebinds the item's row if it is on screen.
        /// </summary>
        protected void UpdateViewHolder(TItem item)
        {
            if (_listView == null || _items == null)
            {
                return;
            }
            var index = _items.IndexOf(item);
            if (index < 0)
            {
                return;
            }
            if (_listView.GetChildAt(index - _listView.FirstVisiblePosition)?.Tag is THolder holder)
            {
                UpdateViewHolder(item, holder);
            }
        }

        /// <summary>
        /// Called on the UI thread when an item in the list raises PropertyChanged; rebinds its row
        /// by default.
        /// </summary>
        protected virtual void ItemPropertyChanged(TItem sender, string propertyName)
        {
            UpdateViewHolder(sender);
        }

        /// <summary>
        /// Shows another collection (null empties the list).
        /// </summary>
        public void SetSource(ObservableCollection<TItem> items)
        {
            Attach(items);
            RunOnUiThread(NotifyDataSetChanged);
        }

        private void Attach(ObservableCollection<TItem> items)
        {
            if (_items != null)
            {
                _items.CollectionChanged -= OnCollectionChanged;
            }
            _items = items;
            if (_items != null)
            {
                _items.CollectionChanged += OnCollectionChanged;
            }
            ObserveItems();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!ReferenceEquals(sender, _items))
            {
                return;
            }
            ObserveItems();
            RunOnUiThread(NotifyDataSetChanged);
        }

        /// <summary>
        /// Listens to exactly the items now in the collection (an item may move or appear twice
        /// during a swap, so the set is recomputed rather than patched).
        /// </summary>
        private void ObserveItems()
        {
            var current = new HashSet<INotifyPropertyChanged>((_items?.ToList() ?? new List<TItem>()).OfType<INotifyPropertyChanged>(), ReferenceEqualityComparer.Instance);
            lock (_observedItems)
            {
                foreach (var item in _observedItems.Where(item => !current.Contains(item)).ToList())
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                    _observedItems.Remove(item);
                }
                foreach (var item in current.Where(item => !_observedItems.Contains(item)))
                {
                    item.PropertyChanged += OnItemPropertyChanged;
                    _observedItems.Add(item);
                }
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                bool observed;
                lock (_observedItems)
                {
                    observed = _observedItems.Contains((INotifyPropertyChanged)sender);
                }
                // An item that left the list meanwhile has no row to redraw.
                if (observed)
                {
                    ItemPropertyChanged((TItem)sender, e.PropertyName);
                }
            });
        }

        private static void RunOnUiThread(Action action)
        {
            var uiContext = Application.SynchronizationContext;
            if (SynchronizationContext.Current == uiContext)
            {
                action();
            }
            else
            {
                uiContext.Post(_ => action(), null);
            }
        }
    }
}
