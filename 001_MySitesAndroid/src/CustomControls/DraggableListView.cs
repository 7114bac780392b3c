using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MySites.Android.CustomControls
{
    /// <summary>
    /// A list whose rows are reordered by dragging, through an IDraggableListAdapter. A drag
    /// starts when a finger rests on a row for the long-press time and then moves; the row goes
    /// with the finger, trading places with each row it passes, and stays where the finger lifts.
    /// While it is dragged the adapter hides its own row (MobileCellPosition). Drag(from, to) does
    /// the same in one call.
    /// </summary>
    public class DraggableListView : ListView
    {
        private const long LongPressTimeout = 500;

        private int _pressedPosition = -1;
        private int _draggedPosition = -1;

        public DraggableListView(Context context)
            : base(context)
        {
        }

        public DraggableListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        private IDraggableListAdapter DraggableAdapter => Adapter as IDraggableListAdapter;

        /// <summary>
        /// Moves the row at position from to position to, as a long press and a drag would.
        /// </summary>
        public void Drag(int from, int to)
        {
            StartDrag(from);
            DragTo(to);
            EndDrag();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            var position = PointToPosition((int)e.GetX(), (int)e.GetY());
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _pressedPosition = position;
                    break;
                case MotionEventActions.Move:
                    if (_draggedPosition < 0 && _pressedPosition >= 0 && e.EventTime - e.DownTime >= LongPressTimeout)
                    {
                        StartDrag(_pressedPosition);
                    }
                    if (_draggedPosition >= 0 && position >= 0)
                    {
                        DragTo(position);
                    }
                    break;
                case MotionEventActions.Up:
                    if (_draggedPosition >= 0 && position >= 0)
                    {
                        DragTo(position);
                    }
                    EndDrag();
                    _pressedPosition = -1;
                    break;
                case MotionEventActions.Cancel:
                    EndDrag();
                    _pressedPosition = -1;
                    break;
            }
            return base.OnTouchEvent(e);
        }

        private void StartDrag(int position)
        {
            var adapter = DraggableAdapter;
            if (adapter == null || position < 0 || position >= adapter.Count)
            {
                return;
            }
            _draggedPosition = position;
            adapter.MobileCellPosition = position;
            InvalidateViews();
        }

        /// <summary>
        /// Swaps the dragged row with its neighbour, one row at a time, until it is at position.
        /// </summary>
        private void DragTo(int position)
        {
            var adapter = DraggableAdapter;
            if (adapter == null || _draggedPosition < 0)
            {
                return;
            }
            position = Math.Max(0, Math.Min(position, adapter.Count - 1));
            while (_draggedPosition != position)
            {
                var next = _draggedPosition + Math.Sign(position - _draggedPosition);
                adapter.SwapItems(_draggedPosition, next);
                _draggedPosition = next;
            }
        }

        private void EndDrag()
        {
            if (_draggedPosition < 0)
            {
                return;
            }
            _draggedPosition = -1;
            var adapter = DraggableAdapter;
            if (adapter != null)
            {
                adapter.MobileCellPosition = int.MinValue;
            }
            InvalidateViews();
        }
    }
}
