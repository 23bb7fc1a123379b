// Stand-in machinery (not an Android API): layout inflation from Resources/layout/<name>.xml by element name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace StandIn
{
    /// <summary>
    /// Builds each view by reflection from its layout element name and copies only id, visibility,
    /// text, hint and the navigation header and menu; Android's LayoutInflater gives each
    /// constructor the element's full AttributeSet, while this one passes null.
    /// </summary>
    sealed class Inflater : LayoutInflater
    {
        readonly Context ctx;
        public Inflater(Context context) { ctx = context; }

        public override View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var v = Create(Res.Xml("Layout", "layout", resource));
            if (root != null && attachToRoot) { root.AddView(v); return root; }
            return v;
        }

        View Create(XElement e)
        {
            var view = Construct(e.Name.LocalName);
            string A(string n) => (string)e.Attribute(Res.AndroidNs + n);
            if (A("id") is string id) view.Id = Res.ParseRef(id, "Id");
            if (A("visibility") is string vis) view.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if (view is TextView t)
            {
                if (A("text") is string text) t.Text = Res.ResolveText(text);
                if (Res.ResolveLinks(A("text")) is SpannableString links) t.SetText(links, TextView.BufferType.Spannable);
                if (A("hint") is string hint) t.Hint = Res.ResolveText(hint);
            }
            if (view is Android.Support.Design.Widget.NavigationView nav)
            {
                if ((string)e.Attribute(Res.AppNs + "headerLayout") is string header) nav.InflateHeaderView(Res.ParseRef(header, "Layout"));
                if ((string)e.Attribute(Res.AppNs + "menu") is string menu) nav.InflateMenu(Res.ParseRef(menu, "Menu"));
            }
            if (view is ViewGroup g) foreach (var c in e.Elements()) g.AddView(Create(c));
            return view;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // A framework view by its simple name (Android.Widget, then Android.Views); a library view by its Java name,
        // each package segment Pascal-cased (android.inputmethodservice is Android.InputMethodServices).
        View Construct(string tag)
        {
            Type t;
            lock (types)
                if (!types.TryGetValue(tag, out t))
                {
                    var names = tag.Contains('.')
                        ? new[] { string.Join(".", tag.Replace("inputmethodservice", "inputMethodServices").Split('.').Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1))) }
                        : new[] { "Android.Widget." + tag, "Android.Views." + tag };
                    types[tag] = t = names.Select(typeof(View).Assembly.GetType).FirstOrDefault(x => x != null) ?? throw new InflateException("Error inflating class " + tag);
                }
            return (View)Activator.CreateInstance(t, ctx, (IAttributeSet)null);
        }
    }
}
