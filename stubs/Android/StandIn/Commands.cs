// Stand-in machinery (not an Android API): what a person does with the device — find, tap, type, pick a row, choose a menu item, back —
// and a text dump of the screen. Each call runs on the UI thread and waits for it.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.InputMethodServices;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace StandIn
{
    public static partial class Device
    {
        static IEnumerable<View> Roots()
        {
            foreach (var d in VisibleDialogs) yield return d.Window.Decor;
            if (TopActivity != null) yield return TopActivity.Window.Decor;
        }

        static IEnumerable<View> Walk(View v) => new[] { v }.Concat((v as ViewGroup)?.ChildList.ToList().SelectMany(Walk) ?? Enumerable.Empty<View>());

        // The view whose Resource.Id name is `idName`: in the top dialog first, else the top activity's window; a shown one
        // first. `index` picks among the shown views with that id (e.g. the same id in list rows), in screen order.
        static View Find(string idName, int index) => RunOnUi(() =>
        {
            FlushLayouts();
            int id = Res.Id("Id", idName);
            foreach (var root in Roots())
            {
                var all = Walk(root).Where(v => v.Id == id).ToList();
                var shown = all.Where(v => v.IsShown).ToList();
                if (index < shown.Count) return shown[index];
                if (index == 0 && all.Count > 0) return all[0];
            }
            return null;
        });

        static View Need(string idName, int index = 0) => Find(idName, index) ?? throw new DeviceException("no view '" + idName + "'" + (index > 0 ? " #" + index : "") + " on the screen");

        internal static View FirstClickable(View v) => Walk(v).Skip(1).FirstOrDefault(x => x.HasOnClickListeners && x.IsShown);

        // A finger tap: down and up go to the innermost view that takes the touch, as Android dispatches them.
        public static void Tap(string idName, int index = 0) { var v = Need(idName, index); RunOnUi(() => TapView(v)); Idle(); }

        internal static void TapView(View v)
        {
            if (!v.IsShown) throw new DeviceException("view " + Describe(v) + " is not shown");
            var down = new MotionEvent(MotionEventActions.Down);
            View taker = null;
            // Unlike Android, which passes a touch down from the window's root, this offers the
            // down event to v first and then to each parent in turn, stopping at the first that
            // takes it; only that view then gets the up event.
            for (var x = v; x != null && taker == null; x = x.ParentGroup) if (x.DispatchTouch(down)) taker = x;
            var up = new MotionEvent(MotionEventActions.Up);
            if (taker != null) taker.DispatchTouch(up);
            else if (v.Window != null && TopActivity?.Window == v.Window) { TopActivity.OnTouchEvent(down); TopActivity.OnTouchEvent(up); }
        }

        // The user taps the field and types `text` (replacing what it holds): on the app's own KeyboardView when one is
        // shown in the window, else on the soft keyboard into the focused field. "\n" (a newline, or backslash-n as typed
        // on the console) presses Enter, which only the app's keyboard acts on.
        public static void Type(string idName, string text)
        {
            text = text.Replace("\\n", "\n");
            var v = Need(idName);
            RunOnUi(() =>
            {
                if (!(v is EditText)) throw new DeviceException(Describe(v) + " is not a text field");
                TapView(v);
                var keyboard = Walk(v.RootView).OfType<KeyboardView>().FirstOrDefault(k => k.IsShown && k.OnKeyboardActionListener != null);
                if (keyboard != null) { foreach (var c in text) keyboard.Press(c); return; }
                var target = v.Window?.Focused as EditText ?? throw new DeviceException(Describe(v) + " did not take the focus");
                target.ClearByUser();
                foreach (var c in text) if (c != '\n') target.Commit(c);
            });
            Idle();
        }

        // Row n of a list, recycler or expandable list (groups and their shown children count as rows); tab n of a
        // tab layout or pager; drop-down item n of an auto-complete field; child n of any other layout.
        public static void Item(string idName, int n)
        {
            var v = Need(idName);
            RunOnUi(() =>
            {
                FlushLayouts();
                if (!v.IsShown) throw new DeviceException("view " + Describe(v) + " is not shown");
                switch (v)
                {
                    case AutoCompleteTextView ac:
                        if (ac.Adapter == null || n < 0 || n >= ac.Adapter.Count) throw new DeviceException("no drop-down item " + n);
                        ac.PickItem(n); break;
                    case AdapterView av: av.ClickRow(n); break;
                    case RecyclerView rv: rv.ClickRow(n); break;
                    // Picks the page by setting the pager's current item directly rather than by
                    // tapping the tab's own view, as a finger would on Android.
                    case TabLayout tl: if (tl.Pager == null) throw new DeviceException("the tab layout has no pager"); tl.Pager.CurrentItem = n; break;
                    case ViewPager vp: vp.CurrentItem = n; break;
                    case ViewGroup g:
                        var kids = g is RadioGroup ? g.ChildList.OfType<RadioButton>().Cast<View>().ToList() : g.ChildList.Where(c => c.IsShown).ToList();
                        if (n < 0 || n >= kids.Count) throw new DeviceException("no item " + n + " in " + Describe(v));
                        TapView(kids[n]); break;
                    default: throw new DeviceException(Describe(v) + " has no items");
                }
            });
            Idle();
        }

        // An options-menu item (the toolbar's) or a drawer item by its Resource.Id name; "home" is the toolbar's home/drawer button.
        public static void Menu(string idName)
        {
            RunOnUi(() =>
            {
                var a = TopActivity ?? throw new DeviceException("no activity");
                FlushLayouts();
                if (idName == "home")
                {
                    if (a is AppCompatActivity ac && ac.DrawerToggle is ActionBarDrawerToggle t && t.DrawerIndicatorEnabled)
                    {
                        if (!t.Drawer.Open()) throw new DeviceException("the drawer is locked");
                        return;
                    }
                    if (!(a is AppCompatActivity c && c.SupportActionBar != null && c.SupportActionBar.HomeAsUp)) throw new DeviceException("there is no home button");
                    a.DispatchOptionsItem(new MenuItem(Android.Resource.Id.Home, "home"));
                    return;
                }
                int id = Res.Id("Id", idName);
                if (a.OptionsMenu == null) a.BuildOptionsMenu();
                var item = a.OptionsMenu.Shown ? a.OptionsMenu.Items.FirstOrDefault(i => i.ItemId == id) : null;
                if (item != null)
                {
                    if (!item.Visible || !item.Enabled) throw new DeviceException("menu item '" + idName + "' is " + (item.Visible ? "disabled" : "hidden"));
                    a.DispatchOptionsItem(item);
                    return;
                }
                foreach (var nav in Walk(a.Window.Decor).OfType<NavigationView>())
                {
                    if (!(nav.Menu.FindItem(id) is MenuItem ni)) continue;
                    if (nav.ParentGroup is DrawerLayout dl && !dl.Open()) throw new DeviceException("the drawer is locked");
                    ni = (MenuItem)nav.Menu.FindItem(id);
                    if (ni == null || !ni.Visible || !ni.Enabled) throw new DeviceException("drawer item '" + idName + "' is " + (ni == null ? "gone" : ni.Visible ? "disabled" : "hidden"));
                    nav.Select(ni);
                    return;
                }
                throw new DeviceException("no menu item '" + idName + "'");
            });
            Idle();
        }

        // The back button: an open dialog first (closed when cancelable), then an open drawer, then the activity.
        public static void Back()
        {
            RunOnUi(() =>
            {
                var d = VisibleDialogs.FirstOrDefault();
                if (d != null) { if (d.Cancelable) d.Dismiss(); return; }
                var a = TopActivity ?? throw new DeviceException("no activity");
                var drawer = Walk(a.Window.Decor).OfType<DrawerLayout>().FirstOrDefault(x => x.IsOpen);
                if (drawer != null) { drawer.CloseDrawers(); return; }
                a.OnBackPressed();
            });
            Idle();
        }

        // ---- the screen as text ----

        static string IdName(View v) => v.Id == -1 ? "-" : Res.Name("Id", v.Id) ?? "#" + v.Id;
        static string Describe(View v) => IdName(v) + " (" + v.GetType().Name + ")";

        public static string Screen() => RunOnUi(() =>
        {
            FlushLayouts();
            var sb = new StringBuilder();
            var a = TopActivity;
            if (a == null) { sb.AppendLine("(the app has closed)"); }
            else
            {
                sb.AppendLine("Activity: " + a.GetType().Name + "  [" + string.Join(" > ", Stack.Select(x => x.GetType().Name)) + "]");
                if (a is Android.Support.V4.App.FragmentActivity fa && fa.SupportFragmentManager.Added.Count > 0)
                    sb.AppendLine("Fragments: " + string.Join(", ", fa.SupportFragmentManager.Added.Select(f => f.GetType().Name)));
                if (a.OptionsMenu != null && a.OptionsMenu.Shown && a.OptionsMenu.Items.Any(i => i.Visible))
                    sb.AppendLine("Menu: " + string.Join(", ", a.OptionsMenu.Items.Where(i => i.Visible).Select(ItemText)));
            }
            lock (toasts) foreach (var n in toasts.Where(n => Active(n) || !n.Reported)) { sb.AppendLine("Toast: " + n.Text); n.Reported = true; }
            lock (huds) foreach (var n in huds.Where(n => Active(n) || !n.Reported)) { sb.AppendLine("HUD: " + n.Text); n.Reported = true; }
            lock (externals) { foreach (var i in externals.Skip(externalsReported)) sb.AppendLine("Opened outside the app (not shown): " + i); externalsReported = externals.Count; }
            lock (errors) { foreach (var e in errors.Skip(errorsReported)) sb.AppendLine("Crash: " + e.GetType().Name + ": " + e.Message); errorsReported = errors.Count; }
            foreach (var d in VisibleDialogs) { sb.AppendLine("Dialog:"); Dump(d.Window.Decor, sb, 1); }
            if (a != null) { if (VisibleDialogs.Any()) sb.AppendLine("Under the dialog:"); Dump(a.Window.Decor, sb, 1); }
            return sb.ToString();
        });

        static string ItemText(MenuItem i) => IdName(i.ItemId) + " \"" + i.Title + "\"" + (i.Enabled ? "" : " (disabled)") + (i.Checked ? " (checked)" : "");
        static string IdName(int id) => Res.Name("Id", id) ?? "#" + id;

        static void Dump(View v, StringBuilder sb, int depth)
        {
            if (v.Visibility != ViewStates.Visible) return;
            var line = Line(v);
            if (line != null) { sb.Append(' ', depth * 2).AppendLine(line); depth++; }
            if (v is NavigationView nav)
            {
                foreach (var i in ((Menu)nav.Menu).Items.Where(i => i.Visible)) sb.Append(' ', depth * 2).AppendLine("menu " + ItemText(i));
            }
            if (v is TabLayout tl && tl.Pager != null)
                sb.Append(' ', depth * 2).AppendLine("tabs: " + string.Join(" | ", tl.Titles.Select((t, i) => i == tl.Pager.CurrentItem ? "[" + t + "]" : t)));
            if (v is DrawerLayout dl && !dl.IsOpen && dl.ChildList.Count > 1)
            {
                sb.Append(' ', depth * 2).AppendLine("(drawer closed" + (dl.LockMode == DrawerLayout.LockModeLockedClosed ? ", locked" : "") + ")");
                foreach (var closed in dl.ChildList.Skip(1).SelectMany(Walk).OfType<NavigationView>())
                    foreach (var i in ((Menu)closed.Menu).Items.Where(i => i.Visible)) sb.Append(' ', depth * 2 + 2).AppendLine("menu " + ItemText(i));
            }
            var vg = v as ViewGroup;
            if (vg == null) return;
            bool rows = v is AdapterView || v is RecyclerView;
            int n = 0;
            foreach (var c in vg.ChildList.ToList())
            {
                if (!vg.IsChildShown(c)) continue;
                if (Fragments.TryGetValue(c, out var f)) sb.Append(' ', depth * 2).AppendLine("[fragment " + f.GetType().Name + "]");
                if (rows) sb.Append(' ', depth * 2).AppendLine("row " + n++ + ":");
                Dump(c, sb, depth + (rows ? 1 : 0));
            }
        }

        static string Line(View v)
        {
            var parts = new List<string>();
            switch (v)
            {
                case EditText e:
                    parts.Add("\"" + e.Text + "\"");
                    if (!string.IsNullOrEmpty(e.Hint)) parts.Add("hint=\"" + e.Hint + "\"");
                    if (e.IsFocused) parts.Add("focused");
                    break;
                case CompoundButton cb:
                    if (cb.Text != "") parts.Add("\"" + cb.Text + "\"");
                    parts.Add(cb.Checked ? "checked" : "unchecked");
                    break;
                case TextView t:
                    if (t.Text != "" || !string.IsNullOrEmpty(t.Hint)) parts.Add("\"" + t.Text + "\"" + (string.IsNullOrEmpty(t.Hint) ? "" : " hint=\"" + t.Hint + "\""));
                    break;
                case ImageView iv when iv.ImageResource != 0:
                    parts.Add("img=" + (Res.Name("Drawable", iv.ImageResource) ?? Res.Name("Mipmap", iv.ImageResource) ?? "#" + iv.ImageResource));
                    break;
                case ProgressBar p:
                    parts.Add("progress=" + p.Progress + "/" + p.Max);
                    break;
                case KeyboardView _:
                    parts.Add("(keyboard)");
                    break;
            }
            bool interesting = v.Id != -1 || parts.Count > 0;
            if (!interesting) return null;
            if (!v.Enabled) parts.Add("disabled");
            if (v.Alpha < 1f) parts.Add("alpha=" + v.Alpha.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            if (v.HasOnClickListeners && !(v is Button) && !(v is EditText)) parts.Add("clickable");
            return IdName(v) + " " + v.GetType().Name + (parts.Count > 0 ? " " + string.Join(" ", parts) : "");
        }
    }
}
