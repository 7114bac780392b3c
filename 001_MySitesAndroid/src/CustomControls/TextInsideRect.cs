using Android.Content;
using Android.Util;
using Android.Widget;

namespace MySites.Android.CustomControls
{
    /// <summary>
    /// A count badge: its text drawn inside a filled rectangle. It is set and shown like any
    /// TextView; the stand-in does not draw, so it keeps the text as a TextView does.
    /// </summary>
    public class TextInsideRect : TextView
    {
        public TextInsideRect(Context context)
            : base(context)
        {
        }

        public TextInsideRect(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }
}
