// Stand-in machinery (not an Android API): option and drawer menus read from Resources/menu/<name>.xml.
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Views;
using Java.Lang;

namespace StandIn
{
    /// <summary>
    /// Keeps items read from the menu XML's id, title and icon attributes only; an icon gives a new
    /// Drawable rather than loading the named image as Android does.
    /// </summary>
    public sealed class Menu : Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        internal bool Shown = true;
        public IMenuItem GetItem(int index) => Items[index];
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public void Clear() => Items.Clear();

        // The <item android:id android:title [android:icon] /> elements of the menu resource.
        internal void Inflate(int menuRes)
        {
            foreach (var e in Res.Xml("Menu", "menu", menuRes).Elements("item"))
                Items.Add(new MenuItem(Res.ParseRef((string)e.Attribute(Res.AndroidNs + "id"), "Id"), Res.ResolveText((string)e.Attribute(Res.AndroidNs + "title")))
                    { Icon = e.Attribute(Res.AndroidNs + "icon") != null ? new Drawable() : null });
        }
    }

    public sealed class MenuItem : Object, IMenuItem
    {
        internal MenuItem(int id, string title) { ItemId = id; Title = title; }
        public int ItemId { get; }
        public Drawable Icon { get; internal set; }
        internal string Title;
        internal bool Enabled = true, Visible = true, Checked;
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetTitle(ICharSequence title) { Title = title?.ToString(); return this; }
        public IMenuItem SetEnabled(bool enabled) { Enabled = enabled; return this; }
        public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
        public override string ToString() => Title ?? "";
    }
}
