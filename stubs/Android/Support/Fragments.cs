// Stand-in for Android.Support.V4.App: FragmentActivity, Fragment, FragmentManager/Transaction (fragments attach into container views and follow their host's lifecycle), ActivityCompat.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    /// <summary>
    /// Steps each added fragment through levels 0 to 4 to follow the host's lifecycle, running
    /// queued transaction operations from a posted main-looper message or at start and post-resume.
    /// Unlike Android, there is no back stack, savedInstanceState is always null, and no
    /// OnDestroyView or OnDetach call is made as a fragment moves down.
    /// </summary>
    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { SupportFragmentManager = new FragmentManager(this); }
        public FragmentManager SupportFragmentManager { get; }

        protected override void OnStart() { base.OnStart(); SupportFragmentManager.ExecPending(); SupportFragmentManager.Dispatch(); }
        internal override void OnPostResume() { SupportFragmentManager.ExecPending(); SupportFragmentManager.Dispatch(); }
        protected override void OnPause() { base.OnPause(); SupportFragmentManager.Dispatch(); }
        protected override void OnStop() { base.OnStop(); SupportFragmentManager.Dispatch(); }
        protected override void OnDestroy() { base.OnDestroy(); SupportFragmentManager.Dispatch(); }

        internal override List<Fragment> MenuFragments => SupportFragmentManager.Added.Where(f => f.HasOptionsMenu).ToList();
    }

    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        internal int Level;          // 0 none, 1 created, 2 view + activity created, 3 started, 4 resumed
        internal int ContainerId;
        internal ViewGroup Container;
        bool hasMenu;

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public bool RetainInstance { get; set; }
        public bool HasOptionsMenu
        {
            get => hasMenu;
            set { if (hasMenu == value) return; hasMenu = value; Activity?.InvalidateOptionsMenu(); }
        }
        Context Require() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + GetType().Name + " not attached to a context.");
        public Resources Resources => Require().Resources;
        public string GetString(int resId) => Require().GetString(resId);
        public void StartActivity(Intent intent) => Require().StartActivity(intent);

        public virtual void OnAttach(Context context) { if (Activity != null) OnAttach((Android.App.Activity)Activity); }
        public virtual void OnAttach(Android.App.Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroy() { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity host;
        internal readonly List<Fragment> Added = new List<Fragment>();
        readonly List<Action> pending = new List<Action>();
        internal FragmentManager(FragmentActivity host) { this.host = host; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        internal void Enqueue(List<Action> ops)
        {
            pending.AddRange(ops);
            new Handler(Looper.MainLooper).Post(ExecPending);
        }

        internal void ExecPending()
        {
            while (pending.Count > 0)
            {
                var op = pending[0];
                pending.RemoveAt(0);
                op();
            }
        }

        int Target => host.LifeState switch
        {
            Android.App.Activity.State.Created => 1,
            Android.App.Activity.State.Started or Android.App.Activity.State.Paused => 3,
            Android.App.Activity.State.Resumed => 4,
            Android.App.Activity.State.Stopped => 2,
            _ => 0,
        };

        internal void Dispatch() { foreach (var f in Added.ToList()) MoveTo(f, Target); }

        internal void Add(Fragment f, int containerId, ViewGroup container)
        {
            if (Added.Contains(f)) throw new Java.Lang.IllegalStateException("Fragment already added: " + f.GetType().Name);
            f.ContainerId = containerId; f.Container = container;
            Added.Add(f);
            MoveTo(f, Target);
            if (f.HasOptionsMenu) host.InvalidateOptionsMenu();
        }

        internal void Remove(Fragment f)
        {
            if (!Added.Remove(f)) return;
            MoveTo(f, 0);
            if (f.HasOptionsMenu) host.InvalidateOptionsMenu();
        }

        void MoveTo(Fragment f, int target)
        {
            while (f.Level < target)
            {
                switch (f.Level)
                {
                    case 0: f.Activity = host; f.OnAttach((Context)host); f.OnCreate(null); break;
                    case 1:
                        var container = f.Container ?? (f.ContainerId != 0 ? host.FindViewById(f.ContainerId) as ViewGroup
                            ?? throw new Java.Lang.IllegalArgumentException("No view found for id " + StandIn.Res.Name("Id", f.ContainerId) + " for fragment " + f.GetType().Name) : null);
                        f.View = f.OnCreateView(LayoutInflater.From(host), container, null);
                        if (f.View != null)
                        {
                            container?.AddView(f.View);
                            StandIn.Device.Fragments[f.View] = f;
                        }
                        f.OnActivityCreated(null);
                        break;
                    case 2: f.OnStart(); break;
                    case 3: f.OnResume(); break;
                }
                f.Level++;
            }
            while (f.Level > target)
            {
                switch (f.Level)
                {
                    case 4: f.OnPause(); break;
                    case 3: f.OnStop(); break;
                    case 2:
                        if (f.View != null) { f.View.ParentGroup?.RemoveView(f.View); StandIn.Device.Fragments.Remove(f.View); }
                        f.View = null;
                        break;
                    case 1: f.OnDestroy(); f.Activity = null; break;
                }
                f.Level--;
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager fm;
        readonly List<Action> ops = new List<Action>();
        internal FragmentTransaction(FragmentManager fm) { this.fm = fm; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) { ops.Add(() => fm.Add(fragment, containerViewId, null)); return this; }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            ops.Add(() =>
            {
                foreach (var f in fm.Added.Where(f => f.ContainerId == containerViewId && f != fragment).ToList()) fm.Remove(f);
                if (!fm.Added.Contains(fragment)) fm.Add(fragment, containerViewId, null);
            });
            return this;
        }
        public FragmentTransaction Remove(Fragment fragment) { ops.Add(() => fm.Remove(fragment)); return this; }
        // No fragment is ever hidden, so there is nothing to show.
        public FragmentTransaction Show(Fragment fragment) => this;
        /// <summary>
        /// Returns 0 even though no back-stack entry is made; Android's commit returns a negative
        /// number in that case.
        /// </summary>
        public int Commit() { fm.Enqueue(ops); return 0; }
    }

    public class ActivityCompat : Java.Lang.Object
    {
        // Every permission is granted; the answer comes back on the UI thread as on Android.
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(_ => Permission.Granted).ToArray();
            new Handler(Looper.MainLooper).Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        internal readonly FragmentManager Manager;
        protected FragmentPagerAdapter(FragmentManager fm) { Manager = fm; }
        public abstract Fragment GetItem(int position);
        internal override void Populate(Android.Support.V4.View.ViewPager pager, Dictionary<int, object> pages)
        {
            // Creates and adds a fragment for every page up to Count at once, where Android's
            // FragmentPagerAdapter instantiates only the current page and its neighbours within
            // the offscreen limit.
            for (int i = 0; i < Count; i++)
            {
                if (pages.ContainsKey(i)) continue;
                var f = GetItem(i);
                pages[i] = f;
                if (!Manager.Added.Contains(f)) Manager.Add(f, pager.Id, pager);
            }
        }
        internal override View PageView(object page) => (page as Fragment)?.View;
    }
}

namespace Android.Support.V4.Content
{
    public class FileProvider : Java.Lang.Object
    {
        // A file:// URI for the file (no content provider is needed by the stand-in).
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.FromFile(file);
    }
}

namespace Android.Support.V4.Content.Res { public static class StandInNamespace { } }
