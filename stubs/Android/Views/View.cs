// Stand-in for Android.Views.View and ViewGroup (Mono.Android): a view tree whose state (id, tag,
// visibility, enabled, listeners) is kept in plain properties; clicks, touches and posts are
// delivered on the stand-in's UI thread.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public interface IViewParent
    {
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs)
            : this(context)
        {
        }

        public Context Context { get; }

        /// <summary>
        /// Starts at 0 in this stub. Android's unset id is -1 (NO_ID), so FindViewById(0) here can
        /// return any view that was given no id.
        /// </summary>
        public int Id { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        /// <summary>The drawable resource set by android:background.</summary>
        public int BackgroundResource { get; set; }

        public IViewParent Parent { get; internal set; }

        public IBinder WindowToken { get; } = new Binder();

        public bool HasFocus { get; private set; }

        /// <summary>Counts Invalidate/PostInvalidate: the host redraws what it shows of this view.</summary>
        public int InvalidateCount { get; private set; }

        public Animation Animation { get; private set; }

        internal IOnCreateContextMenuListener ContextMenuListener { get; set; }

        private IOnClickListener _clickListener;
        private IOnTouchListener _touchListener;

        public event EventHandler Click;

        public void SetOnClickListener(IOnClickListener listener) => _clickListener = listener;

        public void SetOnTouchListener(IOnTouchListener listener) => _touchListener = listener;

        /// <summary>A tap: the click listener and the Click handlers run; a disabled view ignores it.</summary>
        public virtual bool PerformClick()
        {
            // Android's PerformClick still calls the listener on a disabled view; this stub
            // refuses the click instead.
            if (!Enabled)
            {
                return false;
            }
            _clickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return _clickListener != null || Click != null;
        }

        /// <summary>Hands a touch to the touch listener, then to OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            return (_touchListener != null && Enabled && _touchListener.OnTouch(this, e)) || OnTouchEvent(e);
        }

        /// <summary>
        /// Always false in this stub, and a touch never becomes a click; Android's version turns a
        /// tap on a clickable view into PerformClick and returns true for clickable views, even
        /// disabled ones.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public bool Post(Action action)
        {
            UiThread.Post(action);
            return true;
        }

        public void Invalidate() => InvalidateCount++;

        public void PostInvalidate() => UiThread.Post(Invalidate);

        public void ClearFocus() => HasFocus = false;

        /// <summary>Runs the animation on this view: it starts and ends after the current UI work.</summary>
        public void StartAnimation(Animation animation)
        {
            Animation = animation;
            animation.Start();
        }

        public bool ShowContextMenu()
        {
            return ShowContextMenuFor(this, null);
        }

        /// <summary>Builds the context menu of a registered view (or a list row's list) and opens it when it has items.</summary>
        internal bool ShowContextMenuFor(View view, IContextMenuContextMenuInfo info)
        {
            if (view.ContextMenuListener == null)
            {
                return false;
            }
            var menu = new Menu(Context, info);
            view.ContextMenuListener.OnCreateContextMenu(menu, view, info);
            if (menu.Size() == 0)
            {
                return false;
            }
            Phone.ContextMenu = menu;
            return true;
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnCreateContextMenuListener
        {
            void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
        }

        private sealed class Binder : Java.Lang.Object, IBinder
        {
        }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public abstract class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context)
            : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent.");
            }
            // An index past the end adds the child last in this stub, while Android throws for an
            // index greater than the child count.
            _children.Insert(index < 0 || index > _children.Count ? _children.Count : index, child);
            child.Parent = this;
        }

        public virtual void RemoveView(View child)
        {
            if (_children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children)
            {
                child.Parent = null;
            }
            _children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in _children.ToArray())
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
