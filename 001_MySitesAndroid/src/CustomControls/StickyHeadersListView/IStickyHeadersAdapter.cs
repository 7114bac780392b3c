/*
 * List adapter contract that also gives each item position a header view and a header id.
 */
using Android.Views;
using Android.Widget;

namespace MySites.Android.CustomControls.StickyHeadersListView
{
    public interface IStickyHeadersAdapter : IListAdapter
    {
        View GetHeaderView(int position, View convertView, ViewGroup parent);

        long GetHeaderId(int position);
    }
}
