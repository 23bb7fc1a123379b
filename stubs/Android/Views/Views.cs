// Stand-in for the rest of Android.Views: windows, inflaters, menus, input events, gestures, input methods.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    [Flags] public enum GravityFlags { Right = 5, Center = 17 }
    [Flags] public enum SoftInput { StateHidden = 2, StateAlwaysHidden = 3, AdjustPan = 32 }
    public enum WindowFeatures { NoTitle = 1 }
    [Flags] public enum WindowManagerFlags { DrawsSystemBarBackgrounds = int.MinValue }
    public class InflateException : Java.Lang.RuntimeException { public InflateException(string m) : base(m) { } }
    public class WindowManagerBadTokenException : Java.Lang.RuntimeException { public WindowManagerBadTokenException(string m) : base(m) { } }

    public class Window : Java.Lang.Object
    {
        internal readonly IBinder Token = new Binder();
        internal View Focused;
        // The root of the window's views.
        internal readonly ViewGroup Decor;
        internal Window(Context owner) { Decor = new Android.Widget.FrameLayout(owner, null) { AttachedWindow = this }; }
        public View DecorView => Decor;
        /// <summary>
        /// Always true here; Android throws if content has already been added to the window.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
        public void SetBackgroundDrawable(Drawable drawable) { }
        public void AddFlags(WindowManagerFlags flags) { }
        internal void SetContent(View v) { Decor.RemoveAllViews(); Decor.AddView(v); }
        internal void SetFocus(View v)
        {
            if (Focused == v) return;
            var old = Focused;
            Focused = v;
            old?.NotifyFocus(false);
            v?.NotifyFocus(true);
        }
    }

    public abstract class LayoutInflater : Java.Lang.Object
    {
        public static LayoutInflater From(Context context) => new StandIn.Inflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public abstract View Inflate(int resource, ViewGroup root, bool attachToRoot);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu) => ((StandIn.Menu)menu).Inflate(menuRes);
    }

    public interface IMenu
    {
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        void Clear();
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Drawable Icon { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetVisible(bool visible);
    }

    public enum MotionEventActions { Down = 0, Up = 1 }

    // A touch of the stand-in's finger, which taps at (0, 0).
    public sealed class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action) { Action = action; }
        public MotionEventActions Action { get; }
        public float GetX() => 0;
        public float GetY() => 0;
    }

    public enum KeyEventActions { Down = 0 }
    [Flags] public enum KeyEventFlags { SoftKeyboard = 2, KeepTouchMode = 4 }
    [Flags] public enum MetaKeyStates { None = 0 }

    public enum Keycode { Unknown = 0, Num0 = 7, Num9 = 16, Period = 56, Enter = 66, Del = 67 }

    public class KeyEvent : Java.Lang.Object
    {
        /// <summary>
        /// Only the key code is kept; the action, times, repeat count, meta state and flags are
        /// dropped.
        /// </summary>
        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState, int deviceId, int scancode, KeyEventFlags flags)
        { KeyCode = code; }
        public Keycode KeyCode { get; }
        // The character a key of the app's keyboards types (digits, '.'), or '\0'.
        internal char Char => KeyCode switch
        {
            >= Keycode.Num0 and <= Keycode.Num9 => (char)('0' + (KeyCode - Keycode.Num0)),
            Keycode.Period => '.',
            _ => '\0',
        };
        internal static Keycode CodeFor(char c) => c switch
        {
            >= '0' and <= '9' => Keycode.Num0 + (c - '0'),
            '.' => Keycode.Period, '\n' => Keycode.Enter, '\b' => Keycode.Del,
            _ => Keycode.Unknown,
        };
    }

    public class GestureDetector : Java.Lang.Object
    {
        public class SimpleOnGestureListener : Java.Lang.Object
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
        }

        readonly SimpleOnGestureListener listener;
        public GestureDetector(Context context, SimpleOnGestureListener listener) { this.listener = listener; }

        // A tap (the stand-in's finger does not move, so it never flings): the listener hears the down.
        public bool OnTouchEvent(MotionEvent e) => e.Action == MotionEventActions.Down && listener.OnDown(e);
    }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }
    [Flags] public enum ShowFlags { Implicit = 1 }

    public class InputMethodManager : Java.Lang.Object
    {
        // The stand-in has no soft keyboard to show or hide.
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
        public bool ShowSoftInput(View view, ShowFlags flags) => view != null;
    }
}

namespace Android.Views.Animations { public static class StandInNamespace { } }
