// Stand-in for Android.App.Activity: a window with views, the options menu, and lifecycle callbacks driven by the stand-in device in Android's order.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        public Activity() { Window = new PhoneWindow(this); }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        internal enum State { Initial, Created, Started, Resumed, Paused, Stopped, Destroyed }
        internal State LifeState;

        public Intent Intent { get; set; }
        public Window Window { get; }
        internal bool IsFinishing;
        public View CurrentFocus => Window.Focused;
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new MenuInflater(this);
        public FragmentManager FragmentManager { get; } = new FragmentManager();

        public void SetContentView(int layoutResID) { Window.Decor.RemoveAllViews(); LayoutInflater.Inflate(layoutResID, Window.Decor, true); }
        public void SetContentView(View view) => Window.SetContent(view);
        public View FindViewById(int id) => Window.Decor.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void RunOnUiThread(Action action) { if (Looper.MainLooper.IsCurrent) action(); else new Handler(Looper.MainLooper).Post(action); }
        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);
        public virtual void Finish() { IsFinishing = true; StandIn.Device.FinishActivity(this); }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        internal virtual void OnPostResume() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        // Called by the stand-in device, in the order Android calls them.
        internal void PerformCreate() { LifeState = State.Created; OnCreate(null); }
        internal void PerformStart() { bool restart = LifeState == State.Stopped; LifeState = State.Started; if (restart) OnRestart(); OnStart(); }
        internal void PerformResume() { LifeState = State.Resumed; OnResume(); OnPostResume(); StandIn.Device.MeasureWindow(Window); if (OptionsMenu == null) InvalidateOptionsMenu(); }
        internal void PerformPause() { LifeState = State.Paused; OnPause(); }
        internal void PerformStop() { LifeState = State.Stopped; OnStop(); }
        internal void PerformDestroy() { LifeState = State.Destroyed; OnDestroy(); }

        // ---- options menu ----
        internal StandIn.Menu OptionsMenu;
        bool menuPending;
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public void InvalidateOptionsMenu()
        {
            if (menuPending) return;
            menuPending = true;
            new Handler(Looper.MainLooper).Post(() => { menuPending = false; if (LifeState != State.Destroyed) BuildOptionsMenu(); });
        }
        internal void BuildOptionsMenu()
        {
            var menu = OptionsMenu ?? new StandIn.Menu(this);
            menu.Clear();
            bool show = OnCreateOptionsMenu(menu);
            show |= CreateFragmentMenus(menu);
            if (show) { show = OnPrepareOptionsMenu(menu); show |= PrepareFragmentMenus(menu); }
            menu.Shown = show;
            OptionsMenu = menu;
        }
        internal virtual bool CreateFragmentMenus(IMenu menu) => false;
        internal virtual bool PrepareFragmentMenus(IMenu menu) => false;
        internal virtual bool DispatchOptionsItem(IMenuItem item) => OnOptionsItemSelected(item);

        // ---- keys ----
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (Window.Focused is Android.Widget.TextView t && t.TypeKey(e)) return true;
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up) { OnBackPressed(); return true; }
            return false;
        }

    }

    // Android.App.FragmentManager (the framework one; the app only asks about its back stack, which holds nothing).
    public class FragmentManager : Java.Lang.Object
    {
        public int BackStackEntryCount => 0;
        public void PopBackStack() { }
    }

    public class ActionBar : Java.Lang.Object { }
    public class DownloadManager : Java.Lang.Object { }
    public class AlertDialog : Dialog { public AlertDialog(Context context) : base(context) { } }

    public class Application : ContextWrapper
    {
        static Application instance;
        public Application() : base(null) { instance = this; }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(null) { instance = this; }
        public static Context Context => instance;
        public override Context ApplicationContext => this;
        public virtual void OnCreate() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
    }

    public abstract class Service : ContextWrapper
    {
        protected Service() : base(null) { }
        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(null) { }
        public virtual void OnCreate() { }
        public abstract IBinder OnBind(Intent intent);
        public virtual bool OnUnbind(Intent intent) => false;
        public virtual void OnDestroy() { }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public bool Debuggable { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Resource { get; set; }
    }
}
