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
    public class Activity : ContextWrapper
    {
        public Activity() : base(null) { Window = new Window(this); }

        internal enum State { Initial, Created, Started, Resumed, Paused, Stopped, Destroyed }
        internal State LifeState;

        public Intent Intent { get; set; }
        public Window Window { get; }
        internal bool IsFinishing;
        public View CurrentFocus => Window.Focused;
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new MenuInflater();
        public FragmentManager FragmentManager { get; } = new FragmentManager();

        public void SetContentView(int layoutResID) => Window.SetContent(LayoutInflater.Inflate(layoutResID, null));
        public void SetContentView(View view) => Window.SetContent(view);
        public View FindViewById(int id) => Window.Decor.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void RunOnUiThread(Action action) { if (Looper.MainLooper.IsCurrent) action(); else new Handler(Looper.MainLooper).Post(action); }
        public void Finish() { IsFinishing = true; StandIn.Device.FinishActivity(this); }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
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
        internal void PerformStart() { LifeState = State.Started; OnStart(); }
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
        // The activity's menu items, then those of its fragments that have an options menu.
        internal virtual List<Android.Support.V4.App.Fragment> MenuFragments => new List<Android.Support.V4.App.Fragment>();
        internal void BuildOptionsMenu()
        {
            var menu = OptionsMenu ?? new StandIn.Menu();
            menu.Clear();
            var fragments = MenuFragments;
            bool show = OnCreateOptionsMenu(menu) | fragments.Count > 0;
            foreach (var f in fragments) f.OnCreateOptionsMenu(menu, MenuInflater);
            if (show)
            {
                show = OnPrepareOptionsMenu(menu) | fragments.Count > 0;
                foreach (var f in fragments) f.OnPrepareOptionsMenu(menu);
            }
            menu.Shown = show;
            OptionsMenu = menu;
        }
        internal bool DispatchOptionsItem(IMenuItem item) => OnOptionsItemSelected(item) || MenuFragments.Any(f => f.OnOptionsItemSelected(item));

        // ---- keys ----
        public bool DispatchKeyEvent(KeyEvent e) => Window.Focused is Android.Widget.TextView t && t.TypeKey(e);
    }

    // Android.App.FragmentManager (the framework one; the app only asks about its back stack, which holds nothing).
    public class FragmentManager : Java.Lang.Object
    {
        public int BackStackEntryCount => 0;
        /// <summary>
        /// Does nothing here, whereas Android's PopBackStack pops the top entry of the back stack
        /// asynchronously.
        /// </summary>
        public void PopBackStack() { }
    }

    public class ActionBar : Java.Lang.Object { }
    public class DownloadManager : Java.Lang.Object { }
    /// <summary>
    /// Has no members and does not derive from Dialog, whereas Android's AlertDialog extends
    /// Dialog.
    /// </summary>
    public class AlertDialog : Java.Lang.Object { }

    public class Application : ContextWrapper
    {
        static Application instance;
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(null) { instance = this; }
        /// <summary>
        /// Null until some Application subclass is constructed, whereas in Xamarin.Android this
        /// property gives the application context from process start.
        /// </summary>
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
    public sealed class IntentFilterAttribute : Attribute { public IntentFilterAttribute(string[] actions) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class MetaDataAttribute : Attribute
    {
        /// <summary>
        /// The name and Resource are discarded here, whereas Xamarin.Android reads both at build
        /// time to write a meta-data entry into the manifest.
        /// </summary>
        public MetaDataAttribute(string name) { }
        public string Resource { get; set; }
    }
}
