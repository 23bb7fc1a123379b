// Stand-in machinery (not an Android API): option and drawer menus read from Resources/menu/<name>.xml (contract C1).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Java.Lang;

namespace StandIn
{
    public sealed class Menu : Object, IMenu
    {
        public Menu(Context context) { Context = context; }
        internal readonly Context Context;
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        internal bool Shown = true;
        public IMenuItem GetItem(int index) => index >= 0 && index < Items.Count ? Items[index] : throw new System.IndexOutOfRangeException("menu item " + index);
        public IMenuItem FindItem(int id) => All.FirstOrDefault(i => i.ItemId == id);
        public void Clear() => Items.Clear();
        // Every item, sub-menu items included.
        internal IEnumerable<MenuItem> All => Items.SelectMany(i => new[] { i }.Concat(i.SubMenu?.All ?? Enumerable.Empty<MenuItem>()));
    }

    public sealed class MenuItem : Object, IMenuItem
    {
        internal MenuItem(int id, string title) { ItemId = id; Title = title; }
        public int ItemId { get; }
        public Drawable Icon { get; internal set; }
        internal string Title;
        internal bool Enabled = true, Visible = true, Checkable, Checked;
        internal Menu SubMenu;
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetTitle(ICharSequence title) { Title = title?.ToString(); return this; }
        public IMenuItem SetEnabled(bool enabled) { Enabled = enabled; return this; }
        public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
        public IMenuItem SetChecked(bool @checked) { Checked = @checked; return this; }
        public override string ToString() => Title ?? "";
    }

    static class MenuXml
    {
        public static void Inflate(int menuRes, Menu menu)
        {
            var name = Res.Name("Menu", menuRes);
            var file = name == null ? null : Res.File("menu", name, ".xml");
            if (file == null) throw new Android.Content.Res.Resources.NotFoundException("Menu resource " + (name ?? "#" + menuRes) + " not found in Resources/menu");
            Add(Res.Xml(file), menu, true, true);
        }

        static void Add(XElement parent, Menu menu, bool groupVisible, bool groupEnabled)
        {
            foreach (var e in parent.Elements())
            {
                if (e.Name.LocalName == "group")
                {
                    Add(e, menu, Flag(e, "visible", groupVisible), Flag(e, "enabled", groupEnabled));
                    continue;
                }
                if (e.Name.LocalName != "item") continue;
                var id = (string)e.Attribute(Res.AndroidNs + "id");
                var item = new MenuItem(id == null ? 0 : Res.ParseId(id), Res.ResolveText((string)e.Attribute(Res.AndroidNs + "title")))
                {
                    Visible = Flag(e, "visible", groupVisible),
                    Enabled = Flag(e, "enabled", groupEnabled),
                    Checkable = Flag(e, "checkable", false) || (string)parent.Attribute(Res.AndroidNs + "checkableBehavior") is "single" or "all",
                    Checked = Flag(e, "checked", false),
                };
                var icon = (string)e.Attribute(Res.AndroidNs + "icon");
                if (icon != null) item.Icon = Android.Content.Res.Resources.Shared.GetDrawable(Res.ParseRef(icon, icon.Contains("mipmap") ? "Mipmap" : "Drawable"));
                var sub = e.Element("menu");
                if (sub != null) { item.SubMenu = new Menu(menu.Context); Add(sub, item.SubMenu, true, true); }
                menu.Items.Add(item);
            }
        }

        static bool Flag(XElement e, string attr, bool def) => bool.TryParse((string)e.Attribute(Res.AndroidNs + attr), out var v) ? v : def;
    }
}
