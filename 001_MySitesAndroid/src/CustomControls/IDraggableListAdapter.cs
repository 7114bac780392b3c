/*
 * List adapter contract that can swap two items and track MobileCellPosition.
 */
using Android.Widget;

namespace MySites.Android.CustomControls
{
    public interface IDraggableListAdapter: IListAdapter
    {
        int MobileCellPosition { get; set; }

        void SwapItems(int from, int to);
    }
}
