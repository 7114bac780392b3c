/*
 * Inline image span for text that scales a bitmap down to a maximum width, keeps its aspect ratio,
 * and reports that size to text layout. SetBitmap swaps in a new drawable and sets its bounds at
 * once. GetSize and Draw then read those bounds, and both skip work when there is no usable image.
 * Disposing recycles the bitmap and drops the drawable, after which Draw draws nothing.
 */
using System;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text.Style;

namespace MySites.Android.Utils.Html
{
    public class HtmlImageSpan : DynamicDrawableSpan
    {
        /// <summary>
        /// Shared zero-size result used when the image width is unknown, so the span takes no
        /// space.
        /// </summary>
        static readonly Rect EmptyRect = new Rect(0, 0, 0, 0);

        readonly int _desiredWidth;
        readonly int _maxImagesWidth;

        bool _disposed;
        Uri _imageUri;
        BitmapDrawable _drawable = new BitmapDrawable();
        Resources _resources;

        /// <summary>
        /// Aligns the image on the text baseline; the application resources are kept for building
        /// drawables in SetBitmap.
        /// </summary>
        public HtmlImageSpan(int maxImagesWidth, int desiredWidth)
            : base(AlignBaseline)
        {
            _maxImagesWidth = maxImagesWidth;
            _desiredWidth = desiredWidth;
            _resources = global::Android.App.Application.Context.Resources;
        }

        public HtmlImageSpan(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer) {}

        public HtmlImageSpan(int verticalAlignment)
            : base(verticalAlignment) {}

        public override int GetSize(Paint paint, Java.Lang.ICharSequence text, int start, int end, Paint.FontMetricsInt fm)
        {
            Rect bounds = GetResizedDrawableBounds();

            // Puts the whole image above the baseline: ascent and top become minus the image
            // height, descent and bottom zero. A 300-pixel-high image therefore lifts the line by
            // 300, and the returned width is the scaled width.
            if (fm != null)
            {
                fm.Ascent = -bounds.Bottom;
                fm.Descent = 0;
                fm.Top = fm.Ascent;
                fm.Bottom = 0;
            }
            return bounds.Right;
        }

        Rect GetResizedDrawableBounds()
        {
            // A missing or zero-width drawable yields the empty rect, which also keeps the
            // division below from dividing by zero.
            if ((_drawable == null) || (_drawable.IntrinsicWidth == 0))
                return EmptyRect;

            var imageWidth = _drawable.IntrinsicWidth;
            var imageHeight = _drawable.IntrinsicHeight;

            if (imageWidth <= _maxImagesWidth)
            {
                _drawable.SetBounds(0, 0, imageWidth, imageHeight);
            }
            else
            {
                // Scales the height by the same ratio as the width, using integer division:
                // 800x600 with a 400 limit becomes 400x300.
                imageHeight = (imageHeight * _maxImagesWidth) / imageWidth;
                _drawable.SetBounds(0, 0, _maxImagesWidth, imageHeight);
            }

            return _drawable.Bounds;
        }

        public void SetBitmap(Bitmap bitmap, Uri imageUri)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            if (imageUri == null)
                throw new ArgumentNullException("imageUri");

            _imageUri = imageUri;
            _drawable = new BitmapDrawable(_resources, bitmap);
            // Sets the bounds right away so the drawable is sized before the first layout or draw.
            GetResizedDrawableBounds();
        }

        public override void Draw(Canvas canvas, Java.Lang.ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint)
        {
            if (_drawable == null || _drawable.Bitmap == null)
                return;

            // A recycled bitmap, as Dispose leaves it, cannot be drawn, so this returns early.
            if (_drawable.Bitmap.IsRecycled)
                return;

            base.Draw(canvas, text, start, end, x, top, y, bottom, paint);
        }

        public override Drawable Drawable => _drawable;

        public Uri ImageUri => _imageUri;

        public int MaxImagesWidth => _maxImagesWidth;

        public int DesiredWidth => _desiredWidth;

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_drawable != null)
                    {
                        // Frees the bitmap's pixels before releasing the drawable; the null and
                        // IsRecycled checks in Draw then make it return early.
                        Bitmap bitmap = _drawable.Bitmap;
                        if (bitmap != null)
                        {
                            bitmap.Recycle();
                            bitmap.Dispose();
                        }
                        _drawable.Dispose();
                        _drawable = null;
                    }

                    _disposed = true;
                }
            }

            base.Dispose(disposing);
        }

        public Bitmap GetBitmap()
        {
            return _drawable.Bitmap;
        }
    }
}
