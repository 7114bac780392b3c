using System;
using Android.Views;

namespace MySites.Android.CustomControls
{
    /// <summary>
    /// Turns a horizontal fling into paging: a fling to the left (the next page comes in from the
    /// right) runs the first action, a fling to the right the second. A fling counts when it
    /// travels at least MinDistance pixels, more sideways than up or down, faster than
    /// MinVelocity pixels a second.
    /// </summary>
    public class SwipeGestureDetector : GestureDetector.SimpleOnGestureListener
    {
        private const float MinDistance = 120;
        private const float MinVelocity = 200;

        private readonly Action _first;
        private readonly Action _second;

        public SwipeGestureDetector(Action first, Action second)
        {
            _first = first;
            _second = second;
        }

        /// <summary>
        /// Taking the down is what lets the detector see the rest of the gesture.
        /// </summary>
        public override bool OnDown(MotionEvent e)
        {
            return true;
        }

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            var dx = e2.GetX() - e1.GetX();
            var dy = e2.GetY() - e1.GetY();
            if (Math.Abs(dx) < MinDistance || Math.Abs(dx) <= Math.Abs(dy) || Math.Abs(velocityX) < MinVelocity)
            {
                return false;
            }
            if (dx < 0)
            {
                _first();
            }
            else
            {
                _second();
            }
            return true;
        }
    }
}
