// Stand-in machinery (not an Android API): resources read from the app folder by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace StandIn
{
    /// <summary>
    /// Maps resource ids to names through the public static int fields of the app's Resource class
    /// and reads layout, menu and values XML from the app folder at run time. A name the Resource
    /// class lacks gets a new id counting up from 0x7e000000, where Android's build assigns every
    /// id beforehand.
    /// </summary>
    public static class Res
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        public static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";
        public static Type ResourceType { get; internal set; }
        public static string AppDir { get; internal set; }

        static readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();
        static readonly Dictionary<string, Dictionary<string, int>> ids = new Dictionary<string, Dictionary<string, int>>();
        static int nextSynthetic = 0x7e000000;

        static void Load(string kind)
        {
            if (names.ContainsKey(kind)) return;
            var byId = new Dictionary<int, string>(); var byName = new Dictionary<string, int>();
            foreach (var f in ResourceType.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static) ?? new FieldInfo[0])
                if (f.FieldType == typeof(int)) { int v = (int)f.GetValue(null); byId.TryAdd(v, f.Name); byName[f.Name] = v; }
            names[kind] = byId; ids[kind] = byName;
        }

        // The name of a resource id within the nested class the API implies (Id, Layout, String, ...).
        public static string Name(string kind, int id)
        {
            lock (names) { Load(kind); return names[kind].TryGetValue(id, out var n) ? n : null; }
        }

        // The id for a name; names the app's Resource class lacks get a stable synthetic id.
        public static int Id(string kind, string name)
        {
            lock (names)
            {
                Load(kind);
                if (ids[kind].TryGetValue(name, out var v)) return v;
                v = nextSynthetic++;
                ids[kind][name] = v; names[kind][v] = name;
                return v;
            }
        }

        // "@+id/x", "@id/x", "@layout/x", ... -> int
        public static int ParseRef(string value, string kind) => Id(kind, value.Substring(value.IndexOf('/') + 1));

        static readonly Dictionary<string, XElement> xml = new Dictionary<string, XElement>();
        // Resources/<folder>/<name>.xml of the resource `id` (the file name's case may differ), parsed once.
        public static XElement Xml(string kind, string folder, int id)
        {
            var name = Name(kind, id);
            var dir = Path.Combine(AppDir, "Resources", folder);
            var path = name == null ? null : Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name + ".xml", StringComparison.OrdinalIgnoreCase));
            if (path == null) throw new Android.Content.Res.Resources.NotFoundException(kind + " resource " + (name ?? "#0x" + id.ToString("x")) + " not found in Resources/" + folder);
            lock (xml) return xml.TryGetValue(path, out var e) ? e : xml[path] = XDocument.Load(path).Root;
        }

        // ---- values/*.xml ----
        static Dictionary<string, XElement> values;

        static XElement Value(string kind, string name)
        {
            lock (xml)
            {
                if (values == null)
                {
                    values = new Dictionary<string, XElement>();
                    foreach (var f in Directory.GetFiles(Path.Combine(AppDir, "Resources", "values"), "*.xml"))
                        foreach (var e in XDocument.Load(f).Root.Elements())
                            values[e.Name.LocalName + "/" + (string)e.Attribute("name")] = e;
                }
                return values.GetValueOrDefault(kind + "/" + name);
            }
        }

        static XElement ValueById(string kind, string type, int id)
        {
            var name = Name(kind, id) ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + kind + ")");
            return Value(type, name) ?? throw new Android.Content.Res.Resources.NotFoundException(kind + " resource '" + name + "' not found in Resources/values");
        }

        public static string GetString(int id) => Unescape(ValueById("String", "string", id).Value);
        public static int GetColor(int id) => ParseColor(ValueById("Color", "color", id).Value);

        // A layout/menu attribute value: "@string/x" or a literal.
        public static string ResolveText(string value)
        {
            if (value == null || !value.StartsWith("@string/")) return Unescape(value);
            var e = Value("string", value.Substring(8));
            return e != null ? Unescape(e.Value) : value;
        }

        // "@string/x" holding <a href="..."> links: its text with a URLSpan over each link, as the layout's text on
        // Android; null for other values.
        public static Android.Text.SpannableString ResolveLinks(string value)
        {
            var e = value != null && value.StartsWith("@string/") ? Value("string", value.Substring(8)) : null;
            if (e == null || !e.Elements("a").Any()) return null;
            var text = Unescape(e.Value);
            var s = new Android.Text.SpannableString(text);
            int at = 0;
            foreach (var a in e.Elements("a"))
            {
                var link = Unescape(a.Value);
                at = text.IndexOf(link, at);
                s.SetSpan(new Android.Text.Style.URLSpan((string)a.Attribute("href")), at, at += link.Length, Android.Text.SpanTypes.ExclusiveExclusive);
            }
            return s;
        }

        // "#RRGGBB" or "#AARRGGBB"
        public static int ParseColor(string s)
        {
            // Only six- and eight-digit hex is handled; Android colour resources also accept the
            // #RGB and #ARGB forms.
            s = s.Trim().TrimStart('#');
            uint v = uint.Parse(s, NumberStyles.HexNumber);
            if (s.Length == 6) v |= 0xFF000000;
            return unchecked((int)v);
        }

        // Android string processing: "quotes" are dropped, a backslash escapes the next character (\n is a newline).
        public static string Unescape(string s)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') continue;
                if (c == '\\' && i + 1 < s.Length) c = s[++i] == 'n' ? '\n' : s[i];
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
