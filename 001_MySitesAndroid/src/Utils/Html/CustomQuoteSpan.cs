/*
 * Quote span that passes its color to the base class but reports its own leading margin for
 * indenting quoted lines.
 */
using Android.Graphics;
using Android.Text.Style;

namespace MySites.Android.Utils.Html
{
    internal class CustomQuoteSpan : QuoteSpan
    {
        private const int StripeWidth = 2;
        private readonly int _gapWidth;

        public CustomQuoteSpan(Color color, int gapWidth) : base(color)
        {
            _gapWidth = gapWidth;
        }

        /// <summary>
        /// The margin is the stripe width plus the gap; for example, a gap of 8 gives 2 + 8 = 10
        /// pixels.
        /// </summary>
        public override int GetLeadingMargin(bool first) => StripeWidth + _gapWidth;
    }
}
