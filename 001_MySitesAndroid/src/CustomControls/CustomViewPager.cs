using Android.Content;
using Android.Support.V4.View;
using Android.Util;

namespace MySites.Android.CustomControls
{
    /// <summary>
    /// A pager whose page change scrolls for ScrollDurationFactor times the pager's usual duration.
    /// The stand-in pager changes pages at once, so the factor is only kept.
    /// </summary>
    public class CustomViewPager : ViewPager
    {
        public CustomViewPager(Context context)
            : base(context)
        {
        }

        public CustomViewPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public double ScrollDurationFactor { get; private set; } = 1;

        public void SetScrollDurationFactor(double scrollFactor)
        {
            ScrollDurationFactor = scrollFactor;
        }
    }
}
