// Stand-in for the rest of Android.Views: windows, inflaters, menus, input events, gestures, input methods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
    [Flags] public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17, Start = 8388611, End = 8388613 }
    [Flags] public enum SoftInput { StateUnspecified = 0, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, AdjustResize = 16, AdjustPan = 32 }
    public enum WindowFeatures { NoTitle = 1 }
    [Flags] public enum WindowManagerFlags { DrawsSystemBarBackgrounds = int.MinValue, KeepScreenOn = 128 }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base(null) { }
        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(null) { }
    }

    // A window token (what View.WindowToken returns while the view is in a window).
    sealed class WindowToken : Binder { }

    public abstract class Window : Java.Lang.Object
    {
        internal readonly IBinder Token = new WindowToken();
        internal View Focused;
        internal DecorFrame Decor;
        internal readonly Context Owner;
        internal Window(Context owner) { Owner = owner; Decor = new DecorFrame(owner, this); }
        public View DecorView => Decor;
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

    sealed class PhoneWindow : Window { public PhoneWindow(Context owner) : base(owner) { } }

    // The root of a window's views.
    sealed class DecorFrame : ViewGroup
    {
        public DecorFrame(Context c, Window w) : base(c) { AttachedWindow = w; }
    }

    public abstract class LayoutInflater : Java.Lang.Object
    {
        internal Context Ctx;
        public static LayoutInflater From(Context context) => new StandIn.Inflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public abstract View Inflate(int resource, ViewGroup root, bool attachToRoot);
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;
        public MenuInflater(Context context) { this.context = context; }
        public void Inflate(int menuRes, IMenu menu) => StandIn.MenuXml.Inflate(menuRes, (StandIn.Menu)menu);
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

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public abstract class InputEvent : Java.Lang.Object { }

    public sealed class MotionEvent : InputEvent
    {
        readonly float x, y;
        internal MotionEvent(MotionEventActions action, float x, float y, long time) { Action = action; this.x = x; this.y = y; EventTime = time; }
        public MotionEventActions Action { get; }
        internal readonly long EventTime;
        public float GetX() => x;
        public float GetY() => y;
    }

    public enum KeyEventActions { Down = 0, Up = 1 }
    [Flags] public enum KeyEventFlags { SoftKeyboard = 2, KeepTouchMode = 4 }
    [Flags] public enum MetaKeyStates { None = 0 }

    public enum Keycode
    {
        Unknown = 0, Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16,
        Star = 17, Pound = 18, A = 29, Z = 54, Comma = 55, Period = 56, Space = 62, Enter = 66, Del = 67, Minus = 69, Back = 4,
    }

    public class KeyEvent : InputEvent
    {
        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState, int deviceId, int scancode, KeyEventFlags flags)
        { Action = action; KeyCode = code; }
        internal KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        // The character a key types (digits, letters, '.', ',', '-', ' '), or '\0'.
        internal char Char => KeyCode switch
        {
            >= Keycode.Num0 and <= Keycode.Num9 => (char)('0' + (KeyCode - Keycode.Num0)),
            >= Keycode.A and <= Keycode.Z => (char)('a' + (KeyCode - Keycode.A)),
            Keycode.Period => '.', Keycode.Comma => ',', Keycode.Minus => '-', Keycode.Space => ' ', Keycode.Star => '*', Keycode.Pound => '#',
            _ => '\0',
        };
        internal static Keycode CodeFor(char c) => c switch
        {
            >= '0' and <= '9' => Keycode.Num0 + (c - '0'),
            >= 'a' and <= 'z' => Keycode.A + (c - 'a'),
            >= 'A' and <= 'Z' => Keycode.A + (c - 'A'),
            '.' => Keycode.Period, ',' => Keycode.Comma, '-' => Keycode.Minus, ' ' => Keycode.Space, '\n' => Keycode.Enter, '\b' => Keycode.Del,
            _ => Keycode.Unknown,
        };
    }

    public class GestureDetector : Java.Lang.Object
    {
        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
        }

        readonly IOnGestureListener listener;
        MotionEvent down;
        public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }
        public GestureDetector(IOnGestureListener listener) { this.listener = listener; }

        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down: down = e; return listener.OnDown(e);
                case MotionEventActions.Up:
                    if (down == null) return false;
                    float dx = e.GetX() - down.GetX(), dy = e.GetY() - down.GetY();
                    float dt = Math.Max(1, e.EventTime - down.EventTime) / 1000f;
                    var d = down; down = null;
                    if (Math.Abs(dx) < 8 && Math.Abs(dy) < 8) return listener.OnSingleTapUp(e);
                    return listener.OnFling(d, e, dx / dt, dy / dt);
                default: return false;
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        // Whether the soft keyboard is up (the stand-in has none to draw).
        internal bool Shown;
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) { Shown = false; return windowToken != null; }
        public bool ShowSoftInput(View view, ShowFlags flags) { Shown = view != null; return Shown; }
    }
}

namespace Android.Views.Animations { public static class StandInNamespace { } }

namespace Android.Views
{
    public class InflateException : Java.Lang.RuntimeException { public InflateException(string m, Exception inner = null) : base(m) { } }
    public class WindowManagerBadTokenException : Java.Lang.RuntimeException { public WindowManagerBadTokenException(string m) : base(m) { } }
}
