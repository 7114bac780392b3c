/*
 * Adapts a C# callback to SwipeRefreshLayout's Java refresh-listener interface, so each
 * pull-to-refresh gesture runs the given action.
 */
using System;
using Android.Support.V4.Widget;

namespace MySites.Android.CustomControls
{
    public class SwipeRefreshListener : Java.Lang.Object, SwipeRefreshLayout.IOnRefreshListener
    {
        private readonly Action _onRefresh;

        public SwipeRefreshListener(Action onRefresh)
        {
            _onRefresh = onRefresh;
        }

        public void OnRefresh()
        {
            _onRefresh();
        }
    }
}
