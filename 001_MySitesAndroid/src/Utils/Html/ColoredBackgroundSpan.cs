/*
 * Paints a solid rectangle in one fixed color across each line the span covers, filling from the
 * line's left to right edge and from its top to bottom.
 */
using Android.Graphics;
using Android.Text.Style;
using Java.Lang;

namespace MySites.Android.Utils.Html
{
    public class ColoredBackgroundSpan : Object, ILineBackgroundSpan
    {
        private readonly Color _color;

        public ColoredBackgroundSpan(Color color)
        {
            _color = color;
        }

        public void DrawBackground(Canvas c, Paint p, int left, int right, int top, int baseline, int bottom, ICharSequence text, int start, int end, int lnum)
        {
            // The paint is also used for drawing the text, so its color is saved here and restored
            // after the rectangle is drawn.
            var oldColor = p.Color;
            p.Color = _color;
            c.DrawRect(left, top, right, bottom, p);
            p.Color = oldColor;
        }
    }
}
