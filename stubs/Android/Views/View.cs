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
    public enum ViewFocusability { NotFocusable = 0, Focusable = 1, FocusableAuto = 16 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) { }

        public Context Context { get; internal set; }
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
        public int Bottom => 0;

        internal ViewGroup ParentGroup;
        internal Window AttachedWindow;
        internal Window Window { get { var v = this; while (v.ParentGroup != null) v = v.ParentGroup; return v.AttachedWindow; } }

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

        // ---- click ----
        IOnClickListener clickListener;
        ClickImpl clickImpl;
        sealed class ClickImpl : Java.Lang.Object, IOnClickListener { public EventHandler Handler; public void OnClick(View v) => Handler?.Invoke(v, EventArgs.Empty); }
        public event EventHandler Click
        {
            add { if (clickImpl == null) { clickImpl = new ClickImpl(); SetOnClickListener(clickImpl); } clickImpl.Handler += value; }
            remove { if (clickImpl != null) clickImpl.Handler -= value; }
        }
        public void SetOnClickListener(IOnClickListener l) { if (l != null) Clickable = true; clickListener = l; }
        public bool HasOnClickListeners => clickListener != null;
        internal virtual bool PerformClick()
        {
            if (clickListener == null) return false;
            clickListener.OnClick(this);
            return true;
        }

        // ---- touch ----
        IOnTouchListener touchListener;
        TouchImpl touchImpl;
        sealed class TouchImpl : Java.Lang.Object, IOnTouchListener
        {
            public EventHandler<TouchEventArgs> Handler;
            public bool OnTouch(View v, MotionEvent e) { if (Handler == null) return false; var a = new TouchEventArgs(true, e); Handler(v, a); return a.Handled; }
        }
        public event EventHandler<TouchEventArgs> Touch
        {
            add { if (touchImpl == null) { touchImpl = new TouchImpl(); SetOnTouchListener(touchImpl); } touchImpl.Handler += value; }
            remove { if (touchImpl != null) touchImpl.Handler -= value; }
        }
        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;

        // A touch event as Android dispatches it to this view: listener first, then OnTouchEvent.
        internal bool DispatchTouch(MotionEvent e)
        {
            if (touchListener != null && Enabled && touchListener.OnTouch(this, e)) return true;
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable) return false;
            if (!Enabled) return true;
            if (e.Action == MotionEventActions.Down && FocusableInTouchMode) RequestFocus();
            if (e.Action == MotionEventActions.Up) PerformClick();
            return true;
        }

        // ---- focus ----
        IOnFocusChangeListener focusListener;
        FocusImpl focusImpl;
        sealed class FocusImpl : Java.Lang.Object, IOnFocusChangeListener
        {
            public EventHandler<FocusChangeEventArgs> Handler;
            public void OnFocusChange(View v, bool hasFocus) => Handler?.Invoke(v, new FocusChangeEventArgs(hasFocus));
        }
        public event EventHandler<FocusChangeEventArgs> FocusChange
        {
            add { if (focusImpl == null) { focusImpl = new FocusImpl(); focusListener = focusImpl; } focusImpl.Handler += value; }
            remove { if (focusImpl != null) focusImpl.Handler -= value; }
        }
        public IOnFocusChangeListener OnFocusChangeListener { get => focusListener; set => focusListener = value; }
        internal void NotifyFocus(bool hasFocus) => focusListener?.OnFocusChange(this, hasFocus);

        public virtual bool RequestFocus()
        {
            if (!Focusable || !FocusableInTouchMode || Visibility != ViewStates.Visible) return false;
            var w = Window;
            if (w == null) return false;
            w.SetFocus(this);
            return true;
        }
        public void SetFocusable(ViewFocusability focusable) => Focusable = focusable != ViewFocusability.NotFocusable;

        // ---- looks (remembered, not drawn) ----
        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : new ResourceDrawable(resid);
        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundDrawable(Drawable d) => Background = d;
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void RefreshDrawableState() { }
        public void Invalidate() { }

        // ---- measuring ----
        public static class MeasureSpec
        {
            public static int GetSize(int measureSpec) => measureSpec & 0x3fffffff;
            public static int MakeMeasureSpec(int size, int mode) => (size & 0x3fffffff) | (mode & unchecked((int)0xc0000000));
        }
        protected int SuggestedMinimumHeight => 0;
        public static int GetDefaultSize(int size, int measureSpec)
        {
            int mode = measureSpec & unchecked((int)0xc0000000);
            return mode == 0 ? size : MeasureSpec.GetSize(measureSpec);
        }
        protected void SetMeasuredDimension(int w, int h) { }
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));
        // One layout pass (the stand-in runs it when a window is shown).
        internal virtual void Measure(int w, int h) => OnMeasure(w, h);

        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();
        internal virtual void OnAttached() { }

        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
        public interface IOnFocusChangeListener { void OnFocusChange(View v, bool hasFocus); }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
    }

    public interface IViewParent { }

    public abstract class ViewGroup : View, IViewParent
    {
        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal readonly List<View> ChildList = new List<View>();
        internal override IEnumerable<View> Children => ChildList;
        public int ChildCount => ChildList.Count;
        public View GetChildAt(int index) => index >= 0 && index < ChildList.Count ? ChildList[index] : null;
        public void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index)
        {
            if (child.ParentGroup != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.ParentGroup = this;
            if (index < 0 || index > ChildList.Count) ChildList.Add(child); else ChildList.Insert(index, child);
        }
        internal void RemoveView(View child)
        {
            if (!ChildList.Remove(child)) return;
            var w = Window;
            if (w != null && w.Focused != null && (w.Focused == child || IsAncestor(child, w.Focused))) w.SetFocus(null);
            child.ParentGroup = null;
        }
        internal void RemoveAllViews() { foreach (var c in ChildList.ToList()) RemoveView(c); }
        static bool IsAncestor(View a, View v) { for (var p = v.ParentGroup; p != null; p = p.ParentGroup) if (p == a) return true; return false; }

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

        internal override void Measure(int w, int h) { base.Measure(w, h); foreach (var c in ChildList.ToList()) c.Measure(w, h); }
    }
}
