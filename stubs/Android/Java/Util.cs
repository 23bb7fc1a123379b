// Stand-in for Java.Util (Locale over CultureInfo), Java.Util.Regex (over .NET Regex) and Java.Net.URL.
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        static Locale def;
        /// <summary>
        /// This stub drops the country argument, unlike Java's Locale, which keeps it.
        /// </summary>
        public Locale(string language, string country = "") { Language = language.ToLowerInvariant(); }
        public string Language { get; }
        public static Locale Default
        {
            get => def ??= new Locale(CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "iv" ? "en" : CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            set => def = value;
        }
    }
}

namespace Java.Util.Regex
{
    public sealed class Pattern : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        Pattern(string p) { regex = new System.Text.RegularExpressions.Regex(p); }
        public static Pattern Compile(string regex) => new Pattern(regex);
        /// <summary>
        /// A null input becomes an empty string here, unlike Java, where matcher(null) throws
        /// NullPointerException.
        /// </summary>
        public Matcher Matcher(string input) => new Matcher(regex, input ?? "");
    }

    public sealed class Matcher : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex; readonly string input;
        internal Matcher(System.Text.RegularExpressions.Regex regex, string input) { this.regex = regex; this.input = input; }
        // Java's matches() needs the whole input to match.
        public bool Matches() => new System.Text.RegularExpressions.Regex("^(?:" + regex + ")$").IsMatch(input);
    }
}

namespace Java.Net
{
    public sealed class URL : Java.Lang.Object
    {
        readonly System.Uri uri;
        /// <summary>
        /// Any absolute URI with any scheme is accepted here, unlike Java's URL, which throws for
        /// an unknown protocol.
        /// </summary>
        public URL(string spec) { if (!System.Uri.TryCreate(spec, System.UriKind.Absolute, out uri)) throw new MalformedURLException(spec); }
        public override string ToString() => uri.ToString();
    }
    public class MalformedURLException : Java.IO.IOException { public MalformedURLException(string m) : base(m) { } }
}

namespace Java.Interop { public static class StandInNamespace { } }
namespace Java.Nio { public static class StandInNamespace { } }
namespace Java.Sql { public static class StandInNamespace { } }
namespace Java.Util.Concurrent { public static class StandInNamespace { } }
