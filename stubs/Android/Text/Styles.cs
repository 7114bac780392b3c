// Stand-in for Android.Text.Style spans and Android.Text.Method (Mono.Android): the span objects
// the app attaches, with the values they carry; URLSpan opens its link when tapped.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Text.Style
{
    public interface IParagraphStyle
    {
    }

    public interface ILineBackgroundSpan : IParagraphStyle
    {
        void DrawBackground(Canvas c, Paint p, int left, int right, int top, int baseline, int bottom, Java.Lang.ICharSequence text, int start, int end, int lnum);
    }

    public class RelativeSizeSpan : Java.Lang.Object
    {
        public RelativeSizeSpan(float proportion)
        {
            SizeChange = proportion;
        }

        public float SizeChange { get; }
    }

    public class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(TypefaceStyle style)
        {
            Style = style;
        }

        public TypefaceStyle Style { get; }
    }

    public class UnderlineSpan : Java.Lang.Object
    {
    }

    public class SuperscriptSpan : Java.Lang.Object
    {
    }

    public class SubscriptSpan : Java.Lang.Object
    {
    }

    public class TypefaceSpan : Java.Lang.Object
    {
        public TypefaceSpan(string family)
        {
            Family = family;
        }

        public string Family { get; }
    }

    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(int color)
        {
            ForegroundColor = color;
        }

        public int ForegroundColor { get; }
    }

    public class URLSpan : Java.Lang.Object
    {
        public URLSpan(string url)
        {
            URL = url;
        }

        public string URL { get; }

        /// <summary>A tap on the link (through LinkMovementMethod): the URL is viewed.</summary>
        public virtual void OnClick(View widget)
        {
            // An activity that can't be found for the link throws from here, while Android's
            // URLSpan catches that case and only logs a warning.
            widget.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(URL)));
        }
    }

    public class QuoteSpan : Java.Lang.Object, IParagraphStyle
    {
        public QuoteSpan(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        /// <summary>The stripe (2 px) and the gap after it (2 px).</summary>
        public virtual int GetLeadingMargin(bool first) => 4;
    }

    public abstract class DynamicDrawableSpan : Java.Lang.Object
    {
        public const int AlignBottom = 0;
        public const int AlignBaseline = 1;

        protected DynamicDrawableSpan()
        {
        }

        protected DynamicDrawableSpan(int verticalAlignment)
        {
            VerticalAlignment = verticalAlignment;
        }

        protected DynamicDrawableSpan(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int VerticalAlignment { get; }

        public abstract Drawable Drawable { get; }

        /// <summary>The width the text layout gives the span: its drawable's bounds.</summary>
        public virtual int GetSize(Paint paint, Java.Lang.ICharSequence text, int start, int end, Paint.FontMetricsInt fm)
        {
            var bounds = Drawable.Bounds;
            if (fm != null)
            {
                fm.Ascent = -bounds.Bottom;
                fm.Descent = 0;
                fm.Top = fm.Ascent;
                fm.Bottom = 0;
            }
            return bounds.Right;
        }

        public virtual void Draw(Canvas canvas, Java.Lang.ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint)
        {
            // Draws the drawable at its own bounds and ignores x, the line's bottom and baseline,
            // and VerticalAlignment; Android translates the canvas to x and to the bottom or
            // baseline of the line before drawing.
            Drawable.Draw(canvas);
        }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    /// <summary>Makes the URLSpans of a TextView's text tappable.</summary>
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }
}
