// Stand-in for the simple widgets of Android.Widget (Mono.Android): text, edit, buttons, check
// boxes, images, progress, layouts and toasts, keeping their state in plain properties.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Simple widgets hold their state in plain properties: the text and checked-state setters
    /// raise their change events at once, an image view keeps only the last image source set, and a
    /// toast is recorded by the host rather than displayed.
    /// </summary>
    public class TextView : View
    {
        private Java.Lang.ICharSequence _text = new Java.Lang.String("");

        public TextView(Context context)
            : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public string Text
        {
            get => _text.ToString();
            set => TextFormatted = new Java.Lang.String(value ?? "");
        }

        /// <summary>The text as set: spanned text keeps its span objects.</summary>
        public Java.Lang.ICharSequence TextFormatted
        {
            get => _text;
            set
            {
                var before = _text.Length();
                _text = value ?? new Java.Lang.String("");
                TextChanged?.Invoke(this, new TextChangedEventArgs(Text, 0, before, _text.Length()));
            }
        }

        public string Hint { get; set; }

        public Color TextColor { get; private set; } = Color.Black;

        public IMovementMethod MovementMethod { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public void SetTextColor(Color color) => TextColor = color;
    }

    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public int SelectionStart { get; private set; }

        public void SetSelection(int index)
        {
            if (index < 0 || index > Text.Length)
            {
                // Throws the .NET IndexOutOfRangeException, where Android's EditText throws
                // Java.Lang.IndexOutOfBoundsException, so a handler that catches the Java type
                // does not catch this.
                throw new IndexOutOfRangeException("setSelection(" + index + ") out of bounds");
            }
            SelectionStart = index;
        }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context)
            : base(context)
        {
        }

        public AutoCompleteTextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public int Threshold { get; set; } = 2;

        public IListAdapter Adapter { get; set; }

        /// <summary>The drop-down: adapter items starting with the text once it has Threshold characters.</summary>
        public IEnumerable<string> Suggestions => Adapter == null || Text.Length < Math.Max(1, Threshold)
            ? Enumerable.Empty<string>()
            : Enumerable.Range(0, Adapter.Count).Select(i => Adapter.GetItem(i)?.ToString())
                .Where(s => s != null && s.StartsWith(Text, StringComparison.CurrentCultureIgnoreCase));
    }

    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public abstract class CompoundButton : Button
    {
        private bool _checked;

        protected CompoundButton(Context context)
            : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>Setting a different value raises CheckedChange at once.</summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Toggle() => Checked = !Checked;

        /// <summary>A tap toggles the button, then the click handlers run.</summary>
        public override bool PerformClick()
        {
            // When the button is disabled, this stub returns false and neither toggles nor runs
            // click handlers. Android's CompoundButton.PerformClick toggles and runs the handlers
            // whatever the enabled state.
            if (!Enabled)
            {
                return false;
            }
            Toggle();
            base.PerformClick();
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context)
            : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context)
            : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>What is shown: a drawable resource id, a bitmap or a drawable (the last one set).</summary>
        public int ImageResource { get; private set; }

        public Bitmap ImageBitmap { get; private set; }

        public Drawable Drawable { get; private set; }

        public void SetImageResource(int resId)
        {
            ImageResource = resId;
            ImageBitmap = null;
            Drawable = null;
        }

        public void SetImageBitmap(Bitmap bm)
        {
            ImageResource = 0;
            ImageBitmap = bm;
            Drawable = null;
        }

        public void SetImageDrawable(Drawable drawable)
        {
            ImageResource = drawable?.ResourceId ?? 0;
            ImageBitmap = (drawable as BitmapDrawable)?.Bitmap;
            Drawable = drawable;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context)
            : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context)
            : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public Orientation Orientation { get; set; }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context)
            : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A short message; Show hands it to the Phone, which keeps the toasts for the host.</summary>
    public class Toast : Java.Lang.Object
    {
        private Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; }

        public ToastLength Duration { get; }

        public GravityFlags Gravity { get; private set; } = GravityFlags.Bottom | GravityFlags.CenterHorizontal;

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.Resources.GetString(resId), duration);

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        /// <summary>
        /// This stub ignores xOffset and yOffset. Android shifts the toast's position from the
        /// gravity by these offsets.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) => Gravity = gravity;

        public void Show()
        {
            // Nothing appears on a screen: the toast is only added to Phone.Toasts under its lock.
            // Android displays it for its duration.
            lock (Phone.Toasts)
            {
                Phone.Toasts.Add(this);
            }
        }
    }
}
