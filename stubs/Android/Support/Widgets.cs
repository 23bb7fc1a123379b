// Stand-in for the support-library widgets: ViewPager/PagerAdapter, DrawerLayout, AppCompat action bar and drawer toggle, RecyclerView, Toolbar, NavigationView, TabLayout.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    /// <summary>
    /// Imitates the support widgets without measuring or drawing: a pager or recycler rebuilds its
    /// children on a posted layout pass after its adapter changes, and the pager and drawer report
    /// which children are shown through IsChildShown.
    /// </summary>
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
        internal abstract void Populate(ViewPager pager, Dictionary<int, object> pages);
        internal abstract View PageView(object page);
    }

    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public interface IOnPageChangeListener { void OnPageSelected(int position); }

        PagerAdapter adapter;
        int current;
        readonly Dictionary<int, object> pages = new Dictionary<int, object>();
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) adapter.Changed -= Request;
                adapter = value; current = 0; pages.Clear();
                if (adapter != null) adapter.Changed += Request;
                Request();
            }
        }
        void Request() => StandIn.Device.PostLayout(this, () => adapter?.Populate(this, pages));

        public int CurrentItem
        {
            get => current;
            set
            {
                // An index outside 0 to Count-1 is ignored here, while Android's ViewPager clamps
                // it to the nearest valid page and selects that.
                if (adapter == null || value < 0 || value >= adapter.Count || value == current) return;
                current = value;
                foreach (var l in listeners.ToList()) l.OnPageSelected(value);
            }
        }
        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);
        internal override bool IsChildShown(View child) => pages.TryGetValue(current, out var p) && adapter.PageView(p) == child;
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0, LockModeLockedClosed = 1;
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        // The app's only drawer listener is its ActionBarDrawerToggle, whose indicator the stand-in does not draw.
        public interface IDrawerListener { }
        public class DrawerOpenedEventArgs : EventArgs { }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
        internal int LockMode;
        internal bool IsOpen;
        /// <summary>
        /// The drawer is taken to be the second child, while Android's DrawerLayout finds drawers
        /// by their layout_gravity.
        /// </summary>
        View Drawer => ChildList.Skip(1).FirstOrDefault();

        public void AddDrawerListener(IDrawerListener listener) { }
        public void SetDrawerLockMode(int lockMode)
        {
            LockMode = lockMode;
            if (lockMode == LockModeLockedClosed) CloseDrawers();
        }
        public void CloseDrawers() => IsOpen = false;
        // The user swipes the drawer open (or taps the toggle).
        internal bool Open()
        {
            if (IsOpen) return true;
            if (LockMode == LockModeLockedClosed || Drawer == null) return false;
            IsOpen = true;
            DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs());
            return true;
        }
        internal override bool IsChildShown(View child) => child != Drawer || IsOpen;
    }
}

namespace Android.Support.V7.App
{
    using Android.Support.V4.Widget;

    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar() { }
        public string Title { get; set; }
        internal bool HomeAsUp;
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
        public void SetDisplayShowHomeEnabled(bool showHome) { }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { SupportActionBar = toolbar == null ? null : new ActionBar(); }
        internal ActionBarDrawerToggle DrawerToggle;
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        internal readonly DrawerLayout Drawer;
        public ActionBarDrawerToggle(Android.App.Activity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            Drawer = drawerLayout;
            if (activity is AppCompatActivity a) a.DrawerToggle = this;
        }
        public bool DrawerIndicatorEnabled { get; set; } = true;
        public void SyncState() { }
        public void OnConfigurationChanged(Configuration newConfig) { }
    }
}

namespace Android.Support.V7.Widget
{
    using View = Android.Views.View;

    public class Toolbar : ViewGroup { public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { } }

    public class LinearLayoutManager : RecyclerView.LayoutManager { public LinearLayoutManager(Context context) { } }

    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public abstract class LayoutManager : Java.Lang.Object { }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null"); }
            public View ItemView { get; }
            public bool IsRecyclable { get; set; } = true;
            internal int ViewType;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal event Action Changed;
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual long GetItemId(int position) => -1;
            public virtual int GetItemViewType(int position) => 0;
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            public void NotifyDataSetChanged() => Changed?.Invoke();
        }

        Adapter adapter;
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        public void SetAdapter(Adapter a)
        {
            if (adapter != null) adapter.Changed -= Request;
            foreach (var h in holders) adapter?.OnViewRecycled(h);
            holders.Clear(); RemoveAllViews();
            adapter = a;
            if (adapter != null) adapter.Changed += Request;
            Request();
        }
        /// <summary>
        /// The layout manager is ignored, and ScrollToPosition does nothing; on Android, a
        /// RecyclerView without a layout manager shows no rows.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) { }
        public void ScrollToPosition(int position) { }

        void Request() => StandIn.Device.PostLayout(this, Rebuild);

        // Holders are re-bound in place when the view type matches, as RecyclerView reuses them.
        void Rebuild()
        {
            // Every item is bound and added as a child on each pass, where Android binds only the
            // rows in view.
            RemoveAllViews();
            if (adapter == null) { holders.Clear(); return; }
            int n = adapter.ItemCount;
            for (int i = 0; i < n; i++)
            {
                int type = adapter.GetItemViewType(i);
                ViewHolder h = i < holders.Count && holders[i].ViewType == type ? holders[i] : null;
                if (h == null)
                {
                    if (i < holders.Count) adapter.OnViewRecycled(holders[i]);
                    h = adapter.OnCreateViewHolder(this, type);
                    h.ViewType = type;
                    if (i < holders.Count) holders[i] = h; else holders.Add(h);
                }
                adapter.OnBindViewHolder(h, i);
                h.ItemView.ParentGroup?.RemoveView(h.ItemView);
                AddView(h.ItemView);
            }
            for (int i = holders.Count - 1; i >= n; i--) { adapter.OnViewRecycled(holders[i]); holders.RemoveAt(i); }
        }

        internal void ClickRow(int n)
        {
            var row = GetChildAt(n) ?? throw new StandIn.DeviceException("no row " + n);
            StandIn.Device.TapView(row.HasOnClickListeners ? row : StandIn.Device.FirstClickable(row) ?? row);
        }
    }
}

namespace Android.Support.Design.Internal { public static class StandInNamespace { } }

namespace Android.Support.Design.Widget
{
    using Android.Support.V4.View;
    using View = Android.Views.View;

    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            internal NavigationItemSelectedEventArgs(IMenuItem menuItem) { MenuItem = menuItem; }
            public IMenuItem MenuItem { get; }
        }
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
        readonly List<View> headers = new List<View>();

        public IMenu Menu { get; } = new StandIn.Menu();
        public void InflateMenu(int resId) => ((StandIn.Menu)Menu).Inflate(resId);
        public View GetHeaderView(int index) => index >= 0 && index < headers.Count ? headers[index] : null;
        internal void InflateHeaderView(int res) { var v = LayoutInflater.From(Context).Inflate(res, this, false); headers.Add(v); AddView(v); }
        public void SetCheckedItem(int id) { if (Menu.FindItem(id) is StandIn.MenuItem i) i.Checked = true; }
        internal void Select(IMenuItem item) => NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(item));
    }

    public class TabLayout : FrameLayout
    {
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal ViewPager Pager;
        /// <summary>
        /// Only keeps the pager; Titles reads page titles from its adapter on demand, where
        /// Android's TabLayout creates a Tab for each page and keeps them in sync.
        /// </summary>
        public void SetupWithViewPager(ViewPager viewPager) { Pager = viewPager; }
        internal IEnumerable<string> Titles => Enumerable.Range(0, Pager?.Adapter?.Count ?? 0).Select(i => Pager.Adapter.GetPageTitleFormatted(i)?.ToString() ?? "");
    }
}
