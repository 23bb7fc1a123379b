// Stand-in for Android.Content.ISharedPreferences: persisted as <data>/shared_prefs/<name>.json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        bool Contains(string key);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly string file;
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        internal static SharedPreferences Get(string name)
        {
            lock (open)
            {
                if (!open.TryGetValue(name, out var p)) open[name] = p = new SharedPreferences(Path.Combine(StandIn.Device.DataDir, "shared_prefs", name + ".json"));
                return p;
            }
        }

        SharedPreferences(string file)
        {
            this.file = file;
            if (!File.Exists(file)) return;
            foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)))
                map[kv.Key] = kv.Value[0] switch
                {
                    "int" => int.Parse(kv.Value[1]), "long" => long.Parse(kv.Value[1]), "bool" => bool.Parse(kv.Value[1]), _ => (object)kv.Value[1],
                };
        }

        // As on Android, reading a key stored with another type throws (a cast error).
        public bool Contains(string key) { lock (map) return map.ContainsKey(key); }
        public int GetInt(string key, int defValue) { lock (map) return map.TryGetValue(key, out var v) ? (int)v : defValue; }
        public long GetLong(string key, long defValue) { lock (map) return map.TryGetValue(key, out var v) ? (long)v : defValue; }
        public string GetString(string key, string defValue) { lock (map) return map.TryGetValue(key, out var v) ? (string)v : defValue; }
        public bool GetBoolean(string key, bool defValue) { lock (map) return map.TryGetValue(key, out var v) ? (bool)v : defValue; }
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, object> puts = new Dictionary<string, object>();
            public Editor(SharedPreferences prefs) { this.prefs = prefs; }
            ISharedPreferencesEditor Put(string key, object value) { puts[key] = value; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
            public bool Commit()
            {
                lock (prefs.map)
                {
                    foreach (var kv in puts) if (kv.Value == null) prefs.map.Remove(kv.Key); else prefs.map[kv.Key] = kv.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs.file));
                    var data = prefs.map.ToDictionary(kv => kv.Key, kv => kv.Value switch
                    {
                        int i => new[] { "int", i.ToString() }, long l => new[] { "long", l.ToString() }, bool b => new[] { "bool", b.ToString() },
                        _ => new[] { "string", (string)kv.Value },
                    });
                    File.WriteAllText(prefs.file, JsonSerializer.Serialize(data));
                }
                // Returns true whenever the write succeeds, and a failed write throws out of this
                // method, whereas Android's Commit returns false instead.
                return true;
            }
        }
    }
}
