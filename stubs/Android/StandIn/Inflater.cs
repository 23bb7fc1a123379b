// Stand-in machinery (not an Android API): layout inflation from Resources/layout/<name>.xml by element name (contract C1).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace StandIn
{
    sealed class Inflater : LayoutInflater
    {
        public Inflater(Context context) { Ctx = context; }

        public override View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = Res.Name("Layout", resource);
            var file = name == null ? null : Res.File("layout", name, ".xml");
            if (file == null) throw new Android.Views.InflateException("Layout resource " + (name ?? "#0x" + resource.ToString("x")) + " not found in Resources/layout");
            var top = Res.Xml(file);
            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new Android.Views.InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                Children(top, root);
                return root;
            }
            var v = Create(top);
            if (root != null && attachToRoot) { root.AddView(v); return root; }
            return v;
        }

        void Children(XElement parent, ViewGroup into)
        {
            foreach (var e in parent.Elements())
            {
                if (e.Name.LocalName == "requestFocus") continue;
                if (e.Name.LocalName != "include") { into.AddView(Create(e)); continue; }
                // <include layout="@layout/x" [android:id] [android:visibility] />; a <merge> layout adds its children here.
                int res = Res.ParseRef((string)e.Attribute("layout"), "Layout");
                var name = Res.Name("Layout", res);
                var file = name == null ? null : Res.File("layout", name, ".xml");
                if (file == null) throw new Android.Views.InflateException("Layout resource " + (name ?? "#" + res) + " not found in Resources/layout");
                var top = Res.Xml(file);
                if (top.Name.LocalName == "merge") { Children(top, into); continue; }
                var inc = Create(top);
                if ((string)e.Attribute(Res.AndroidNs + "id") is string id) inc.Id = Res.ParseId(id);
                if ((string)e.Attribute(Res.AndroidNs + "visibility") is string vis) inc.Visibility = Visibility(vis);
                into.AddView(inc);
            }
        }

        View Create(XElement e)
        {
            var view = Construct(e);
            Apply(view, e);
            if (view is Android.Support.Design.Widget.NavigationView nav)
            {
                if ((string)e.Attribute(Res.AppNs + "headerLayout") is string header) nav.InflateHeaderView(Res.ParseRef(header, "Layout"));
                if ((string)e.Attribute(Res.AppNs + "menu") is string menu) nav.InflateMenu(Res.ParseRef(menu, "Menu"));
            }
            if (view is ViewGroup g) Children(e, g);
            return view;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        static Type Resolve(string tag)
        {
            lock (types)
            {
                if (types.TryGetValue(tag, out var t)) return t;
                var candidates = new List<string>();
                if (tag.Contains('.'))
                {
                    candidates.Add(tag);
                    var java = tag.Replace("android.inputmethodservice.", "android.inputMethodServices.");
                    candidates.Add(string.Join(".", java.Split('.').Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1))));
                }
                else { candidates.Add("Android.Widget." + tag); candidates.Add("Android.Views." + tag); }
                foreach (var c in candidates)
                {
                    t = typeof(View).Assembly.GetType(c) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c)).FirstOrDefault(x => x != null);
                    if (t != null && typeof(View).IsAssignableFrom(t)) break;
                    t = null;
                }
                return types[tag] = t ?? throw new Android.Views.InflateException("Error inflating class " + tag);
            }
        }

        View Construct(XElement e)
        {
            var tag = e.Name.LocalName == "view" ? (string)e.Attribute("class") : e.Name.LocalName;
            var t = Resolve(tag);
            var attrs = new XmlAttributeSet(e);
            var c2 = t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            try
            {
                if (c2 != null) return (View)c2.Invoke(new object[] { Ctx, attrs });
                var c1 = t.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
                if (c1 != null) return (View)c1.Invoke(new object[] { Ctx });
            }
            catch (TargetInvocationException ex) { throw new Android.Views.InflateException("Error inflating class " + tag + ": " + ex.InnerException?.Message, ex.InnerException); }
            throw new Android.Views.InflateException("Error inflating class " + tag + ": no (Context, IAttributeSet) constructor");
        }

        static ViewStates Visibility(string v) => v switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };

        static void Apply(View v, XElement e)
        {
            string A(string n) => (string)e.Attribute(Res.AndroidNs + n);
            if (A("id") is string id) v.Id = Res.ParseId(id);
            if (A("visibility") is string vis) v.Visibility = Visibility(vis);
            if (bool.TryParse(A("enabled"), out var en)) v.Enabled = en;
            if (bool.TryParse(A("clickable"), out var cl)) v.Clickable = cl;
            if (v is TextView t)
            {
                if (A("inputType") is string it) t.InputType = InputType(it);
                if (A("text") is string text) t.Text = Res.ResolveText(text);
                if (Res.ResolveLinks(A("text")) is Android.Text.SpannableString links) t.SetText(links, TextView.BufferType.Spannable);
                if (A("hint") is string hint) t.Hint = Res.ResolveText(hint);
            }
            if (v is CompoundButton cb && bool.TryParse(A("checked"), out var ch)) cb.Checked = ch;
            if (v is ImageView iv && A("src") is string src && src.StartsWith("@") && src.Contains('/'))
                iv.SetImageResource(Res.ParseRef(src, src.Contains("mipmap") ? "Mipmap" : "Drawable"));
        }

        static InputTypes InputType(string s)
        {
            InputTypes r = 0;
            foreach (var p in s.Split('|'))
                r |= p.Trim() switch
                {
                    "number" => InputTypes.ClassNumber,
                    "numberDecimal" => InputTypes.ClassNumber | InputTypes.NumberFlagDecimal,
                    "numberSigned" => InputTypes.ClassNumber | InputTypes.NumberFlagSigned,
                    "numberPassword" => InputTypes.ClassNumber | InputTypes.NumberVariationPassword,
                    "phone" => InputTypes.ClassPhone,
                    "textPassword" => InputTypes.ClassText | InputTypes.TextVariationPassword,
                    "textVisiblePassword" => InputTypes.ClassText | InputTypes.TextVariationVisiblePassword,
                    "textEmailAddress" => InputTypes.ClassText | InputTypes.TextVariationEmailAddress,
                    "none" => InputTypes.Null,
                    _ => InputTypes.ClassText,
                };
            return r;
        }
    }
}
