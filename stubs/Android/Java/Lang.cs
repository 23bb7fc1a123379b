// Stand-in for Java.Lang (Mono.Android binding of java.lang): only what the app calls.
using System;
using System.Globalization;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        /// <summary>
        /// Does nothing in this stub, unlike Xamarin, where Dispose releases the object's Java
        /// peer.
        /// </summary>
        public void Dispose() { }
        // Xamarin's conversions between .NET values and Java objects.
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Boxed(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => (int)((Boxed)value).Value;
        // A .NET value as the Java object Xamarin would hand over.
        internal static Object Wrap(object o) => o == null ? null : o as Object ?? (o is string s ? new String(s) : new Boxed(o));
    }

    // A .NET value boxed as a Java object (java.lang.Integer, Boolean, Double, ... or a wrapped .NET object).
    sealed class Boxed : Object
    {
        internal readonly object Value;
        public Boxed(object value) { Value = value; }
        public override string ToString() => System.Convert.ToString(Value, CultureInfo.InvariantCulture);
        public override bool Equals(object o) => o is Boxed b && Equals(b.Value, Value);
        public override int GetHashCode() => Value.GetHashCode();
    }

    public interface ICharSequence { char CharAt(int index); int Length(); }

    public sealed class String : Object, ICharSequence
    {
        readonly string s;
        public String(string s) { this.s = s ?? ""; }
        public char CharAt(int index) => s[index];
        public int Length() => s.Length;
        public override string ToString() => s;
        public override bool Equals(object o) => o is ICharSequence c && c.ToString() == s;
        public override int GetHashCode() => s.GetHashCode();
        public static string ValueOf(object o) => o is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : o?.ToString() ?? "null";
    }

    public sealed class StringBuilder : Object
    {
        readonly System.Text.StringBuilder sb = new System.Text.StringBuilder();
        public StringBuilder Append(string s) { sb.Append(s); return this; }
        public override string ToString() => sb.ToString();
    }

    public interface IRunnable { void Run(); }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public void Run() => action?.Invoke();
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message, System.Exception inner = null) : base(message, inner) { }
        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e.Message, e);
    }
    public class Exception : Throwable { public Exception(string m) : base(m) { } }
    public class RuntimeException : Exception { public RuntimeException(string m) : base(m) { } }
    public class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string m) : base(m) { } }
    public class IllegalStateException : RuntimeException { public IllegalStateException(string m) : base(m) { } }
    public class NumberFormatException : IllegalArgumentException { public NumberFormatException(string m) : base(m) { } }

    public sealed class Float : Object
    {
        /// <summary>
        /// This stub throws NumberFormatException for null, where Java's parseFloat throws
        /// NullPointerException. It also strips any run of f, F, d or D suffix letters, where Java
        /// accepts at most one.
        /// </summary>
        public static float ParseFloat(string s)
        {
            if (s != null && float.TryParse(s.Trim().TrimEnd('f', 'F', 'd', 'D'), NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) return v;
            throw new NumberFormatException(s == null ? "null" : "For input string: \"" + s + "\"");
        }
    }

    public sealed class Math : Object
    {
        public static float Abs(float a) => System.Math.Abs(a);
    }

    public sealed class JavaSystem : Object
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public class Thread : Object
    {
        public interface IUncaughtExceptionHandler { void UncaughtException(Thread t, Throwable e); }
        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }
        internal readonly System.Threading.Thread Native;
        internal Thread(System.Threading.Thread native) { Native = native; }
        public void Interrupt() => Native?.Interrupt();
    }
}
