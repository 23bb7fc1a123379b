// Stand-in for Android.Util: Log (to stderr only when ANDROID_STANDIN_LOG is set), attribute sets, SparseBooleanArray, DisplayMetrics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Util
{
    public enum ComplexUnitType { Dip = 1 }

    public sealed class Log : Java.Lang.Object
    {
        static readonly bool on = !string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_LOG"));
        static int Write(string level, string tag, string msg) { if (on) Console.Error.WriteLine(level + "/" + tag + ": " + msg); return 0; }
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
    }

    // The stand-in's views read no layout attributes beyond those the inflater applies.
    public interface IAttributeSet { }

    public class SparseBooleanArray : Java.Lang.Object
    {
        readonly SortedDictionary<int, bool> map = new SortedDictionary<int, bool>();
        public void Put(int key, bool value) => map[key] = value;
        public bool Get(int key) => map.TryGetValue(key, out var v) && v;
        public void Delete(int key) => map.Remove(key);
        public int Size() => map.Count;
        public int KeyAt(int index) => map.Keys.ElementAt(index);
        public bool ValueAt(int index) => map.Values.ElementAt(index);
    }

    public class DisplayMetrics : Java.Lang.Object { }
}
