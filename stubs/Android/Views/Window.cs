// Stand-in for Android.Views Window (with its requested features), IWindowManager, Display,
// MotionEvent, GestureDetector and GravityFlags (Mono.Android).
using System;
using Android.App;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        internal Window(Activity activity)
        {
            DecorView = new FrameLayout(activity);
        }

        /// <summary>The window's root view; the content view is its child.</summary>
        public FrameLayout DecorView { get; }

        public SoftInput SoftInputMode { get; private set; }

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        private readonly System.Collections.Generic.HashSet<WindowFeatures> _features = new System.Collections.Generic.HashSet<WindowFeatures>();

        /// <summary>Asks for a window decoration (the title-bar spinner); must come before the content view.</summary>
        public bool RequestFeature(WindowFeatures featureId)
        {
            // This stub accepts a request at any time and always returns true, while Android
            // throws once content has been added to the window.
            _features.Add(featureId);
            return true;
        }

        public bool HasFeature(WindowFeatures feature) => _features.Contains(feature);
    }

    public enum WindowFeatures
    {
        IndeterminateProgress = 5,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateHidden = 2,
        StateAlwaysVisible = 5,
        AdjustResize = 0x10,
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(DisplayMetrics.Screen);
    }

    [Flags]
    public enum GravityFlags
    {
        Top = 0x30,
        Bottom = 0x50,
        Left = 3,
        Right = 5,
        CenterHorizontal = 1,
        CenterVertical = 0x10,
        Center = 0x11,
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    /// <summary>A touch at a point of a view; the host makes them with Obtain and names the touched view.</summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        private MotionEvent(long downTime, long eventTime, MotionEventActions action, float x, float y)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            RawX = x;
            RawY = y;
        }

        public long DownTime { get; }

        public long EventTime { get; }

        public MotionEventActions Action { get; }

        public float RawX { get; }

        public float RawY { get; }

        /// <summary>
        /// Same as the raw coordinates in this stub; Android's GetX and GetY are relative to the
        /// view that receives the event.
        /// </summary>
        public float GetX() => RawX;

        public float GetY() => RawY;

        /// <summary>The view touched (the deepest under the finger).</summary>
        public Views.View Target { get; set; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(downTime, eventTime, action, x, y);
        }
    }

    /// <summary>Recognises a fling from a down, moves and an up: the listener hears OnDown, then OnFling with the speed.</summary>
    public class GestureDetector : Java.Lang.Object
    {
        private readonly IOnGestureListener _listener;
        private MotionEvent _down;

        public GestureDetector(Android.Content.Context context, IOnGestureListener listener)
        {
            _listener = listener;
        }

        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _down = e;
                    return _listener.OnDown(e);
                case MotionEventActions.Up when _down != null:
                    // The speed is the average over the whole gesture in pixels per second, with
                    // at least 1 ms elapsed. For example, a 300 px move in 150 ms gives 2000. Move
                    // events are ignored, while Android's detector tracks the velocity through the
                    // moves.
                    var seconds = Math.Max(1, e.EventTime - _down.EventTime) / 1000f;
                    var vx = (e.RawX - _down.RawX) / seconds;
                    var vy = (e.RawY - _down.RawY) / seconds;
                    var down = _down;
                    _down = null;
                    return Math.Max(Math.Abs(vx), Math.Abs(vy)) > 50 && _listener.OnFling(down, e, vx, vy);
                default:
                    return false;
            }
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);

            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
        }
    }
}

namespace Android.Views.Animations
{
    /// <summary>An animation run on a view: AnimationStart and AnimationEnd fire after the current UI work.</summary>
    public class Animation : Java.Lang.Object
    {
        public event EventHandler<AnimationStartEventArgs> AnimationStart;

        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        internal void Start()
        {
            Host.UiThread.Post(() => AnimationStart?.Invoke(this, new AnimationStartEventArgs()));
            Host.UiThread.Post(() => AnimationEnd?.Invoke(this, new AnimationEndEventArgs()));
        }

        public class AnimationStartEventArgs : EventArgs
        {
        }

        public class AnimationEndEventArgs : EventArgs
        {
        }
    }

    public static class AnimationUtils
    {
        /// <summary>The animation of Resources/anim/&lt;name&gt;.xml (the file must exist).</summary>
        public static Animation LoadAnimation(Android.Content.Context context, int id)
        {
            Host.AppResources.LoadXml(id, "anim");
            // The XML is loaded only to check that it exists. Its contents are never read, so each
            // id gives the same plain Animation.
            return new Animation();
        }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>Whether the soft keyboard is shown; hiding it clears this.</summary>
        public static bool SoftInputShown { get; set; }

        public bool HideSoftInputFromWindow(Android.OS.IBinder token, HideSoftInputFlags flags)
        {
            var wasShown = SoftInputShown;
            SoftInputShown = false;
            return wasShown;
        }
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
    }
}
