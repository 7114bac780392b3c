// Stand-in for Android.Graphics and Android.Graphics.Drawables (Mono.Android): colours, bitmaps
// whose sizes are read from the image data (PNG, GIF, JPEG, BMP, ICO headers), a canvas that
// records what is drawn, and drawables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content.Res;

namespace Android.Graphics
{
    /// <summary>
    /// Bitmaps here carry only a size, read from an image's header or fixed for resources, and
    /// Canvas records text lines instead of pixels; drawables draw through Canvas within their
    /// bounds.
    /// </summary>
    public struct Color
    {
        private readonly uint _argb;

        public Color(int argb)
        {
            _argb = (uint)argb;
        }

        public Color(int r, int g, int b, int a)
        {
            _argb = (uint)(((a & 0xFF) << 24) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF));
        }

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public int ToArgb() => (int)_argb;

        public override string ToString() => "#" + _argb.ToString("X8");
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    public class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; } = Color.Black;

        public class FontMetricsInt : Java.Lang.Object
        {
            public int Ascent { get; set; }

            public int Descent { get; set; }

            public int Top { get; set; }

            public int Bottom { get; set; }
        }
    }

    /// <summary>Records what is drawn on it, one line each, for the host to read.</summary>
    public class Canvas : Java.Lang.Object
    {
        public List<string> Drawn { get; } = new List<string>();

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            Drawn.Add($"rect {left},{top},{right},{bottom} {paint.Color}");
        }

        public void DrawBitmap(Bitmap bitmap, Rect dst)
        {
            Drawn.Add($"bitmap {bitmap.Width}x{bitmap.Height} at {dst.Left},{dst.Top},{dst.Right},{dst.Bottom}");
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public bool IsRecycled { get; private set; }

        public void Recycle() => IsRecycled = true;

        /// <summary>The source itself when the size is already the one asked for.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (src.IsRecycled)
            {
                throw new InvalidOperationException("Can't call createScaledBitmap on a recycled bitmap");
            }
            // A width or height of zero or less still gives a bitmap here, where Android throws
            // IllegalArgumentException.
            return src.Width == dstWidth && src.Height == dstHeight ? src : new Bitmap(dstWidth, dstHeight);
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        /// <summary>Drawables have no files here: each decodes to a launcher-icon-sized bitmap.</summary>
        private const int DrawableSize = 48;

        /// <summary>The bitmap of an image in the data, null when the data is no image it knows.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var size = ReadSize(new ReadOnlySpan<byte>(data, offset, length));
            if (size == null)
            {
                return null;
            }
            var (width, height) = size.Value;
            if (opts != null && opts.InScaled && opts.InDensity > 0 && opts.InTargetDensity > 0 && opts.InDensity != opts.InTargetDensity)
            {
                width = (int)(width * (float)opts.InTargetDensity / opts.InDensity + 0.5f);
                height = (int)(height * (float)opts.InTargetDensity / opts.InDensity + 0.5f);
            }
            return new Bitmap(width, height);
        }

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (!File.Exists(pathName))
            {
                return null;
            }
            var data = File.ReadAllBytes(pathName);
            return DecodeByteArray(data, 0, data.Length, opts);
        }

        public static Task<Bitmap> DecodeFileAsync(string pathName, Options opts) => Task.Run(() => DecodeFile(pathName, opts));

        public static Bitmap DecodeResource(Resources res, int id)
        {
            res.GetResourceName(id);
            // Every resource gives a 48 by 48 bitmap here, whatever its image or the screen
            // density; Android decodes the resource's image and scales it to the display density.
            return new Bitmap(DrawableSize, DrawableSize);
        }

        private static (int, int)? ReadSize(ReadOnlySpan<byte> d)
        {
            static int Be16(ReadOnlySpan<byte> s, int i) => (s[i] << 8) | s[i + 1];
            static int Le16(ReadOnlySpan<byte> s, int i) => s[i] | (s[i + 1] << 8);

            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                return ((Be16(d, 16) << 16) | Be16(d, 18), (Be16(d, 20) << 16) | Be16(d, 22));
            }
            if (d.Length >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F')
            {
                return (Le16(d, 6), Le16(d, 8));
            }
            if (d.Length >= 26 && d[0] == 'B' && d[1] == 'M')
            {
                return (Le16(d, 18) | (Le16(d, 20) << 16), Math.Abs(Le16(d, 22) | (Le16(d, 24) << 16)));
            }
            if (d.Length >= 8 && d[0] == 0 && d[1] == 0 && d[2] == 1 && d[3] == 0 && Le16(d, 4) > 0)
            {
                return (d[6] == 0 ? 256 : d[6], d[7] == 0 ? 256 : d[7]);
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                // JPEG: walk the segments to the first start-of-frame marker.
                var i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    var marker = d[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        return (Be16(d, i + 7), Be16(d, i + 5));
                    }
                    i += 2 + Be16(d, i + 2);
                }
            }
            // WebP and any other format not matched above give null here, while Android also
            // decodes WebP.
            return null;
        }

        public class Options : Java.Lang.Object
        {
            public bool InScaled { get; set; } = true;

            public int InDensity { get; set; }

            public int InTargetDensity { get; set; }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; private set; } = new Rect(0, 0, 0, 0);

        /// <summary>The drawable resource it was loaded from (Resources.GetDrawable), else 0.</summary>
        public int ResourceId { get; internal set; }

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

        public abstract void Draw(Canvas canvas);
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable()
        {
        }

        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override void Draw(Canvas canvas)
        {
            if (Bitmap != null)
            {
                canvas.DrawBitmap(Bitmap, Bounds);
            }
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        public override void Draw(Canvas canvas) => canvas.DrawRect(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom, new Paint { Color = Color });
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    /// <summary>The app imports this namespace without naming a type of it.</summary>
    public abstract class Shape
    {
    }
}
