/*
 * Keeps a row's header and item view as its children, and Update replaces either one only when it
 * is given a different view. A view is always removed from its old parent before it is added here.
 */
using Android.Content;
using Android.Views;

namespace MySites.Android.CustomControls.StickyHeadersListView
{
    /// <summary>
    /// One row of a StickyListHeadersListView: the adapter's item view, below its section header
    /// when the row shows one.
    /// </summary>
    public class WrapperView : ViewGroup
    {
        public WrapperView(Context context)
            : base(context)
        {
        }

        public View Item { get; private set; }

        public View Header { get; private set; }

        public bool HasHeader => Header != null;

        internal void Update(View item, View header)
        {
            if (Header != header)
            {
                Detach(Header);
                Header = header;
                if (header != null)
                {
                    // A recycled header may still belong to another wrapper, and Android refuses
                    // to add a view that already has a parent.
                    Detach(header);
                    // Index 0 keeps the header ahead of the item in child order.
                    AddView(header, 0);
                }
            }
            if (Item != item)
            {
                Detach(Item);
                Item = item;
                if (item != null)
                {
                    Detach(item);
                    AddView(item);
                }
            }
        }

        private static void Detach(View view)
        {
            (view?.Parent as ViewGroup)?.RemoveView(view);
        }
    }
}
