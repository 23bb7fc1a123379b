// Stand-in machinery (not an Android API): resources read from the app folder by name (contract C1).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace StandIn
{
    public static class Res
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        public static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";
        public static Type ResourceType { get; internal set; }
        public static string AppDir { get; internal set; } = AppContext.BaseDirectory;

        static readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();
        static readonly Dictionary<string, Dictionary<string, int>> ids = new Dictionary<string, Dictionary<string, int>>();
        static int nextSynthetic = 0x7e000000;

        internal static void Reset()
        {
            lock (names) { names.Clear(); ids.Clear(); }
            lock (values) values.Clear();
            lock (xml) xml.Clear();
            Java.Util.Locale.Default = null;
            Android.Content.Res.Resources.Shared.Configuration.Locale = Java.Util.Locale.Default;
        }

        static void Load(string kind)
        {
            if (names.ContainsKey(kind)) return;
            var byId = new Dictionary<int, string>(); var byName = new Dictionary<string, int>();
            void Scan(Type t)
            {
                if (t == null) return;
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (f.FieldType == typeof(int)) { int v = (int)f.GetValue(null); byId.TryAdd(v, f.Name); byName[f.Name] = v; }
            }
            Scan(ResourceType?.GetNestedType(kind));
            names[kind] = byId; ids[kind] = byName;
        }

        // The name of a resource id within the nested class the API implies (Id, Layout, String, ...).
        public static string Name(string kind, int id)
        {
            lock (names)
            {
                Load(kind);
                if (names[kind].TryGetValue(id, out var n)) return n;
                if (kind == "Id") foreach (var f in typeof(Android.Resource.Id).GetFields()) if ((int)f.GetValue(null) == id) return "android:" + f.Name;
                if (kind == "Layout") foreach (var f in typeof(Android.Resource.Layout).GetFields()) if ((int)f.GetValue(null) == id) return "android:" + f.Name;
                return null;
            }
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

        static int AndroidId(string name)
        {
            var key = name.Replace("_", "");
            var f = typeof(Android.Resource.Id).GetFields().FirstOrDefault(x => string.Equals(x.Name, key, StringComparison.OrdinalIgnoreCase));
            return f != null ? (int)f.GetValue(null) : Id("Id", "android:" + name);
        }

        // "@+id/x", "@id/x", "@android:id/x" -> int
        public static int ParseId(string value)
        {
            if (string.IsNullOrEmpty(value)) return -1;
            if (value.StartsWith("@android:id/")) return AndroidId(value.Substring(12));
            int slash = value.IndexOf('/');
            return Id("Id", slash >= 0 ? value.Substring(slash + 1) : value);
        }

        public static int ParseRef(string value, string kind)
        {
            int slash = value.IndexOf('/');
            return Id(kind, value.Substring(slash + 1));
        }

        public static string File(string folder, string name, params string[] exts)
        {
            var dir = Path.Combine(AppDir, "Resources", folder);
            foreach (var ext in exts)
            {
                var p = Path.Combine(dir, name + ext);
                if (System.IO.File.Exists(p)) return p;
            }
            return Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => exts.Any(e => string.Equals(Path.GetFileName(f), name + e, StringComparison.OrdinalIgnoreCase))) : null;
        }

        static readonly Dictionary<string, XElement> xml = new Dictionary<string, XElement>();
        // A resource XML file, parsed once.
        public static XElement Xml(string path) { lock (xml) return xml.TryGetValue(path, out var e) ? e : xml[path] = XDocument.Load(path).Root; }

        // ---- values/*.xml, with values-<lang> and values-<lang>-r<COUNTRY> taking precedence ----
        static readonly Dictionary<string, Dictionary<string, XElement>> values = new Dictionary<string, Dictionary<string, XElement>>();

        static Dictionary<string, XElement> ValuesOf(string qualifier)
        {
            lock (values)
            {
                if (values.TryGetValue(qualifier, out var map)) return map;
                map = new Dictionary<string, XElement>();
                var dir = Path.Combine(AppDir, "Resources", qualifier);
                if (Directory.Exists(dir))
                    foreach (var f in Directory.GetFiles(dir, "*.xml").OrderBy(x => x))
                        foreach (var e in XDocument.Load(f).Root.Elements())
                        {
                            var type = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                            var n = (string)e.Attribute("name");
                            if (type != null && n != null) map[Kind(type) + "/" + n] = e;
                        }
                values[qualifier] = map;
                return map;
            }
        }

        static string Kind(string type) => type switch
        {
            "string" => "String", "color" => "Color", "dimen" => "Dimension", "bool" => "Boolean", "integer" => "Integer",
            "string-array" => "Array", "integer-array" => "Array", "array" => "Array", "style" => "Style", "drawable" => "Drawable", _ => type
        };

        static XElement Value(string kind, string name)
        {
            var loc = Android.Content.Res.Resources.Shared.Configuration.Locale;
            var quals = new List<string>();
            if (loc != null && loc.Language != "")
            {
                if (loc.Country != "") quals.Add("values-" + loc.Language + "-r" + loc.Country);
                quals.Add("values-" + loc.Language);
            }
            quals.Add("values");
            foreach (var q in quals) if (ValuesOf(q).TryGetValue(kind + "/" + name, out var e)) return e;
            return null;
        }

        static XElement ValueById(string kind, int id)
        {
            var name = Name(kind, id) ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + kind + ")");
            return Value(kind, name) ?? throw new Android.Content.Res.Resources.NotFoundException(kind + " resource '" + name + "' not found in Resources/values");
        }

        // A value that refers to another ("@color/x", "@string/y") is followed.
        static string Resolve(string raw, int depth = 0)
        {
            var t = raw.Trim();
            if (t.StartsWith("@") && t.Contains('/') && depth < 8)
            {
                var slash = t.IndexOf('/');
                var e = Value(Kind(t.Substring(1, slash - 1)), t.Substring(slash + 1));
                if (e != null) return Resolve(e.Value, depth + 1);
            }
            return raw;
        }

        public static string GetString(int id) => Unescape(Resolve(ValueById("String", id).Value));
        public static string[] GetStringArray(int id) => ValueById("Array", id).Elements("item").Select(i => Unescape(ResolveText(i.Value))).ToArray();

        // A layout/menu attribute value: "@string/x" or a literal.
        public static string ResolveText(string value)
        {
            if (value == null) return null;
            if (value.StartsWith("@string/") || value.StartsWith("@android:string/"))
            {
                var e = Value("String", value.Substring(value.IndexOf('/') + 1));
                return e != null ? Unescape(e.Value) : value;
            }
            return value.StartsWith("\\@") ? value.Substring(1) : Unescape(value);
        }

        // "@string/x" holding <a href="..."> links: its text with a URLSpan over each link, as the layout's text on
        // Android; null for other values.
        public static Android.Text.SpannableString ResolveLinks(string value)
        {
            var e = value != null && value.StartsWith("@string/") ? Value("String", value.Substring(8)) : null;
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

        public static int GetColor(int id) => ParseColor(Resolve(ValueById("Color", id).Value).Trim());
        public static float GetDimension(int id) => ParseDimension(Resolve(ValueById("Dimension", id).Value));

        public static int ParseColor(string s)
        {
            s = s.Trim().TrimStart('#');
            if (s.Length == 3 || s.Length == 4) s = string.Concat(s.Select(c => new string(c, 2)));
            uint v = uint.Parse(s, NumberStyles.HexNumber);
            if (s.Length == 6) v |= 0xFF000000;
            return unchecked((int)v);
        }

        public static float ParseDimension(string s)
        {
            var m = Regex.Match(s.Trim(), @"^(-?[\d.]+)\s*([a-z]*)$");
            if (!m.Success) return 0;
            float v = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            return m.Groups[2].Value switch { "pt" => v * 160f / 72f, "in" => v * 160f, "mm" => v * 160f / 25.4f, _ => v };
        }

        // Android string processing: whitespace runs collapse to one space outside "quotes", escapes \' \" \n \t \\ \uXXXX.
        public static string Unescape(string s)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            bool quoted = false, collapsed = false; // unquoted whitespace at either end is dropped, quoted kept
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') { quoted = !quoted; continue; }
                if (!quoted && char.IsWhiteSpace(c)) { if (sb.Length > 0 && !collapsed) { sb.Append(' '); collapsed = true; } continue; }
                collapsed = false;
                if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
                char n = s[++i];
                switch (n)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u' when i + 4 < s.Length: sb.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; break;
                    default: sb.Append(n); break;
                }
            }
            return collapsed ? sb.ToString(0, sb.Length - 1) : sb.ToString();
        }

        // java.util.Formatter subset: %s %d %f %x %c %b %% %n, argument index (%1$s), flags, width, precision.
        public static string JavaFormat(string format, params object[] args)
        {
            int next = 0;
            return Regex.Replace(format, @"%(\d+\$)?([-#+ 0,(]*)(\d+)?(\.\d+)?([a-zA-Z%])", m =>
            {
                char conv = m.Groups[5].Value[0];
                if (conv == '%') return "%";
                if (conv == 'n') return "\n";
                var arg = m.Groups[1].Success ? args[int.Parse(m.Groups[1].Value.TrimEnd('$')) - 1] : args[next++];
                var flags = m.Groups[2].Value;
                int prec = m.Groups[4].Success ? int.Parse(m.Groups[4].Value.Substring(1)) : -1;
                var culture = CultureInfo.CurrentCulture;
                string body = char.ToLowerInvariant(conv) switch
                {
                    'd' => Convert.ToInt64(arg, culture).ToString(flags.Contains(',') ? "N0" : "D", culture),
                    'f' => Convert.ToDouble(arg, culture).ToString((flags.Contains(',') ? "N" : "F") + (prec < 0 ? 6 : prec), culture),
                    'x' => Convert.ToInt64(arg, culture).ToString("x"),
                    'c' => Convert.ToChar(arg).ToString(),
                    'b' => (arg != null && (arg is not bool b || b)).ToString().ToLowerInvariant(),
                    _ => prec >= 0 ? (arg?.ToString() ?? "null").Substring(0, Math.Min(prec, (arg?.ToString() ?? "null").Length)) : arg?.ToString() ?? "null",
                };
                if (flags.Contains('+') && "df".Contains(char.ToLowerInvariant(conv)) && !body.StartsWith("-")) body = "+" + body;
                if (char.IsUpper(conv)) body = body.ToUpperInvariant();
                if (m.Groups[3].Success)
                {
                    int w = int.Parse(m.Groups[3].Value);
                    body = flags.Contains('-') ? body.PadRight(w) : flags.Contains('0') ? body.PadLeft(w, '0') : body.PadLeft(w);
                }
                return body;
            });
        }
    }
}
