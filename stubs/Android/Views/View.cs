// Stand-in for Android.Views.View and ViewGroup: views keep their state; clicks, touches and focus follow Android's rules.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum ViewFocusability { NotFocusable = 0, Focusable = 1 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) { }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public Java.Lang.Object Tag { get; set; }
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool FocusedByDefault { get; set; }
        public float Alpha { get; set; } = 1f;
        public Drawable Background { get; set; }
        /// <summary>
        /// Always 0 in this stub; on Android it is the view's bottom edge from layout.
        /// </summary>
        public int Bottom => 0;

        internal ViewGroup ParentGroup;
        internal Window AttachedWindow;
        internal Window Window => RootView.AttachedWindow;

        public View RootView { get { var v = this; while (v.ParentGroup != null) v = v.ParentGroup; return v; } }
        public IBinder WindowToken => Window?.Token;
        public bool IsFocused => Window != null && Window.Focused == this;
        public bool IsShown
        {
            get
            {
                var v = this;
                while (true)
                {
                    if (v.Visibility != ViewStates.Visible) return false;
                    if (v.ParentGroup == null) return v.AttachedWindow != null;
                    if (!v.ParentGroup.IsChildShown(v)) return false;
                    v = v.ParentGroup;
                }
            }
        }

        public virtual View FindViewById(int id) => id == Id ? this : null;
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        // Xamarin's C# events over a listener: the first handler added makes an implementor the listener.
        internal static T Listen<T>(ref T implementor, Action<T> setListener) where T : new()
        {
            if (implementor == null) setListener(implementor = new T());
            return implementor;
        }

        // ---- click ----
        IOnClickListener clickListener;
        ClickImpl clickImpl;
        sealed class ClickImpl : Java.Lang.Object, IOnClickListener { public EventHandler Handler; public void OnClick(View v) => Handler?.Invoke(v, EventArgs.Empty); }
        public event EventHandler Click { add => Listen(ref clickImpl, SetOnClickListener).Handler += value; remove => clickImpl.Handler -= value; }
        /// <summary>
        /// A null listener leaves Clickable unchanged here, while Android makes the view clickable
        /// whether or not the listener is null.
        /// </summary>
        public void SetOnClickListener(IOnClickListener l) { if (l != null) Clickable = true; clickListener = l; }
        public bool HasOnClickListeners => clickListener != null;
        internal virtual void PerformClick() => clickListener?.OnClick(this);

        // ---- touch ----
        IOnTouchListener touchListener;
        TouchImpl touchImpl;
        sealed class TouchImpl : Java.Lang.Object, IOnTouchListener
        {
            public EventHandler<TouchEventArgs> Handler;
            public bool OnTouch(View v, MotionEvent e) { var a = new TouchEventArgs(); Handler?.Invoke(v, a); return a.Handled; }
        }
        public event EventHandler<TouchEventArgs> Touch { add => Listen(ref touchImpl, SetOnTouchListener).Handler += value; remove => touchImpl.Handler -= value; }
        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;

        // A touch event as Android dispatches it to this view: listener first, then OnTouchEvent.
        internal bool DispatchTouch(MotionEvent e) => touchListener != null && Enabled && touchListener.OnTouch(this, e) || OnTouchEvent(e);

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable) return false;
            if (!Enabled) return true;
            // Android requests focus on Up rather than Down, and skips the click when that Up gave
            // the view focus; here the click runs on Up even after Down took focus.
            if (e.Action == MotionEventActions.Down && FocusableInTouchMode) RequestFocus();
            if (e.Action == MotionEventActions.Up) PerformClick();
            return true;
        }

        // ---- focus ----
        FocusImpl focusImpl;
        sealed class FocusImpl : Java.Lang.Object, IOnFocusChangeListener
        {
            public EventHandler<FocusChangeEventArgs> Handler;
            public void OnFocusChange(View v, bool hasFocus) => Handler?.Invoke(v, new FocusChangeEventArgs(hasFocus));
        }
        public event EventHandler<FocusChangeEventArgs> FocusChange { add => Listen(ref focusImpl, l => OnFocusChangeListener = l).Handler += value; remove => focusImpl.Handler -= value; }
        public IOnFocusChangeListener OnFocusChangeListener { get; set; }
        internal void NotifyFocus(bool hasFocus) => OnFocusChangeListener?.OnFocusChange(this, hasFocus);

        public virtual bool RequestFocus()
        {
            // FocusableInTouchMode is always required, as in touch mode, and Enabled is not
            // checked, though Android refuses focus to a disabled view.
            if (!Focusable || !FocusableInTouchMode || Visibility != ViewStates.Visible || Window == null) return false;
            Window.SetFocus(this);
            return true;
        }
        public void SetFocusable(ViewFocusability focusable) => Focusable = focusable != ViewFocusability.NotFocusable;

        // ---- looks (not drawn) ----
        public void SetBackgroundResource(int resid) { }
        /// <summary>
        /// These keep nothing, so Background stays as it was, unlike Android, where setting a
        /// background changes it.
        /// </summary>
        public void SetBackgroundColor(Color color) { }
        public void SetBackgroundDrawable(Drawable d) { }
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void RefreshDrawableState() { }
        public void Invalidate() { }

        // ---- measuring ----
        public static class MeasureSpec
        {
            public static int GetSize(int measureSpec) => measureSpec & 0x3fffffff;
        }
        /// <summary>
        /// Fixed at 0 here; Android derives it from the minimum height and the background.
        /// </summary>
        protected int SuggestedMinimumHeight => 0;
        public static int GetDefaultSize(int size, int measureSpec) => (measureSpec & unchecked((int)0xc0000000)) == 0 ? size : MeasureSpec.GetSize(measureSpec);
        /// <summary>
        /// Records no measured size, unlike Android's default, which calls setMeasuredDimension.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }
        // One layout pass, each view measured EXACTLY to the 1080x1920 screen (the stand-in runs it when a window is shown).
        internal virtual void Measure() => OnMeasure(0x40000000 | 1080, 0x40000000 | 1920);

        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
        public interface IOnFocusChangeListener { void OnFocusChange(View v, bool hasFocus); }

        public class TouchEventArgs : EventArgs { public bool Handled { get; set; } = true; }
        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
    }

    public abstract class ViewGroup : View
    {
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal readonly List<View> ChildList = new List<View>();
        public int ChildCount => ChildList.Count;
        public View GetChildAt(int index) => index >= 0 && index < ChildList.Count ? ChildList[index] : null;
        public virtual void AddView(View child)
        {
            if (child.ParentGroup != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.ParentGroup = this;
            ChildList.Add(child);
        }
        internal void RemoveView(View child)
        {
            if (!ChildList.Remove(child)) return;
            var w = Window;
            for (var f = w?.Focused; f != null; f = f.ParentGroup) if (f == child) { w.SetFocus(null); break; }
            child.ParentGroup = null;
        }
        internal void RemoveAllViews() { foreach (var c in ChildList.ToList()) RemoveView(c); }

        internal virtual bool IsChildShown(View child) => true;

        public override View FindViewById(int id)
        {
            if (id == Id) return this;
            foreach (var c in ChildList) { var f = c.FindViewById(id); if (f != null) return f; }
            return null;
        }

        public override bool RequestFocus()
        {
            if (base.RequestFocus()) return true;
            if (Visibility != ViewStates.Visible) return false;
            foreach (var c in ChildList) if (c.RequestFocus()) return true;
            return false;
        }

        internal override void Measure() { base.Measure(); foreach (var c in ChildList.ToList()) c.Measure(); }
    }
}
