/*
 * Exposes a TranslatableView's X and Y translation to Java code as exported get/set method pairs,
 * each forwarding straight to the view's property.
 */
using Java.Interop;
using Java.Lang;

namespace MySites.Android.CustomControls
{
    public class TranslatableProxyAnimator : Object
    {
        private readonly TranslatableView _view;

        public TranslatableProxyAnimator(TranslatableView view)
        {
            _view = view;
        }

        /// <summary>
        /// Export makes these methods callable from Java under their exact names, so renaming them
        /// changes what Java code can find.
        /// </summary>
        [Export]
        public float getYTranslation()
        {
            return _view.YTranslation;
        }

        [Export]
        public void setYTranslation(float value)
        {
            _view.YTranslation = value;
        }

        [Export]
        public float getXTranslation()
        {
            return _view.XTranslation;
        }

        [Export]
        public void setXTranslation(float value)
        {
            _view.XTranslation = value;
        }
    }
}
