using Android.Content;
using Android.Util;
using Android.Widget;

namespace MySites.Android.CustomControls
{
    /// <summary>
    /// A row layout drawn shifted by XTranslation and YTranslation pixels; TranslatableProxyAnimator
    /// animates the offsets while rows of the draggable list make way for the dragged one.
    /// </summary>
    public class TranslatableView : LinearLayout
    {
        private float _xTranslation;
        private float _yTranslation;

        public TranslatableView(Context context)
            : base(context)
        {
        }

        public TranslatableView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public float XTranslation
        {
            get { return _xTranslation; }
            set
            {
                _xTranslation = value;
                Invalidate();
            }
        }

        public float YTranslation
        {
            get { return _yTranslation; }
            set
            {
                _yTranslation = value;
                Invalidate();
            }
        }
    }
}
