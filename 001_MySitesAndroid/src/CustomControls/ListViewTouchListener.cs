using System;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MySites.Android.CustomControls
{
    /// <summary>
    /// Touch and scroll listener of a list. A finger that goes down on a row and lifts at least a
    /// third of the screen's width to the right or left of where it went down, more sideways than
    /// up or down, swipes that row: the matching action gets the list's direct child under the
    /// finger (for a sticky-headers list, the row's WrapperView). While a row is being swiped the
    /// pull-to-refresh layout is off, and no swipe starts while the list is being scrolled. Scroll
    /// positions are passed on to the scroll action.
    /// </summary>
    public class ListViewTouchListener : Java.Lang.Object, View.IOnTouchListener, AbsListView.IOnScrollListener
    {
        private const float SlopDp = 16;

        private readonly ListView _listView;
        private readonly SwipeRefreshLayout _refreshLayout;
        private readonly Action<View> _onSwipeLeftToRight;
        private readonly Action<View> _onSwipeRightToLeft;
        private readonly Action<AbsListView, int, int, int> _onScroll;
        private readonly float _slop;
        private readonly float _minSwipeDistance;

        private bool _paused;
        private View _downRow;
        private float _downX;
        private float _downY;
        private bool _swiping;
        private bool _refreshWasEnabled;

        public ListViewTouchListener(ListView listView, SwipeRefreshLayout refreshLayout, Action<View> onSwipeLeftToRight,
            Action<View> onSwipeRightToLeft, Action<AbsListView, int, int, int> onScroll)
        {
            _listView = listView;
            _refreshLayout = refreshLayout;
            _onSwipeLeftToRight = onSwipeLeftToRight;
            _onSwipeRightToLeft = onSwipeRightToLeft;
            _onScroll = onScroll;
            var metrics = listView.Context.Resources.DisplayMetrics;
            _slop = TypedValue.ApplyDimension(ComplexUnitType.Dip, SlopDp, metrics);
            _minSwipeDistance = metrics.WidthPixels / 3f;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    EndSwipe();
                    if (_paused)
                    {
                        return false;
                    }
                    _downRow = RowUnder(e.Target);
                    _downX = e.RawX;
                    _downY = e.RawY;
                    return false;
                case MotionEventActions.Move:
                    if (_downRow != null && !_swiping && IsSideways(e, _slop))
                    {
                        _swiping = true;
                        if (_refreshLayout != null)
                        {
                            _refreshWasEnabled = _refreshLayout.Enabled;
                            _refreshLayout.Enabled = false;
                        }
                    }
                    return _swiping;
                case MotionEventActions.Up:
                    var row = _downRow;
                    var wasSwiping = _swiping;
                    var swiped = row != null && IsSideways(e, _minSwipeDistance);
                    var toTheRight = e.RawX > _downX;
                    EndSwipe();
                    if (!swiped)
                    {
                        return wasSwiping;
                    }
                    if (toTheRight)
                    {
                        _onSwipeLeftToRight?.Invoke(row);
                    }
                    else
                    {
                        _onSwipeRightToLeft?.Invoke(row);
                    }
                    return true;
                case MotionEventActions.Cancel:
                    EndSwipe();
                    return false;
                default:
                    return false;
            }
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            _onScroll?.Invoke(view, firstVisibleItem, visibleItemCount, totalItemCount);
        }

        public void OnScrollStateChanged(AbsListView view, AbsListView.ScrollState scrollState)
        {
            _paused = scrollState == AbsListView.ScrollState.TouchScroll;
        }

        private bool IsSideways(MotionEvent e, float distance)
        {
            var dx = Math.Abs(e.RawX - _downX);
            return dx >= distance && dx > Math.Abs(e.RawY - _downY);
        }

        /// <summary>
        /// The list's child that contains the touched view, null when the touch is not on an item
        /// row (footers follow the rows).
        /// </summary>
        private View RowUnder(View touched)
        {
            var rows = _listView.LastVisiblePosition - _listView.FirstVisiblePosition + 1;
            for (var view = touched; view != null; view = view.Parent as View)
            {
                if (view.Parent == _listView)
                {
                    for (var i = 0; i < rows; i++)
                    {
                        if (_listView.GetChildAt(i) == view)
                        {
                            return view;
                        }
                    }
                    return null;
                }
            }
            return null;
        }

        private void EndSwipe()
        {
            if (_swiping && _refreshLayout != null)
            {
                _refreshLayout.Enabled = _refreshWasEnabled;
            }
            _swiping = false;
            _downRow = null;
        }
    }
}
