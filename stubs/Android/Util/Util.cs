// Stand-in for Android.Util: Log (to stderr only when ANDROID_STANDIN_LOG is set), attribute sets, SparseBooleanArray, DisplayMetrics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public sealed class Log : Java.Lang.Object
    {
        static readonly bool on = !string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_LOG"));
        static int Write(string level, string tag, string msg) { if (on) Console.Error.WriteLine(level + "/" + tag + ": " + msg); return 0; }
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
    }

    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    // The attributes of one layout element.
    sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly XElement e;
        public XmlAttributeSet(XElement e) { this.e = e; }
        public string GetAttributeValue(string namespaceUri, string name) => (string)e.Attribute(XName.Get(name, namespaceUri ?? ""));
    }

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

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density => 1f;
    }
}
