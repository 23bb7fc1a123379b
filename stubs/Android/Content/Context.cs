// Stand-in for Android.Content: Context (resources, services, preferences, activities, receivers), intents.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }
    [Flags] public enum Bind { AutoCreate = 1 }
    [Flags] public enum ActivityFlags { GrantReadUriPermission = 1 }

    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string UsbService = "usb";
        public const string LayoutInflaterService = "layout_inflater";

        protected Context() { }

        public Resources Resources => Resources.Shared;
        public string GetString(int resId) => Resources.GetString(resId);
        public AssetManager Assets => AssetManager.Shared;
        public PackageManager PackageManager => PackageManager.Shared;
        public string PackageName => PackageManager.Shared.Package;
        public virtual Context ApplicationContext => Application.Context;
        public Java.IO.File GetDatabasePath(string name) { var d = Path.Combine(StandIn.Device.DataDir, "databases"); Directory.CreateDirectory(d); return new Java.IO.File(Path.Combine(d, name)); }

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            LayoutInflaterService => Android.Views.LayoutInflater.From(this),
            _ => StandIn.Device.SystemService(name),
        };

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);
        /// <summary>
        /// Every permission reports Granted here, whereas Android returns Denied for a dangerous
        /// permission the user has not granted.
        /// </summary>
        public Permission CheckSelfPermission(string permission) => Permission.Granted;

        public void StartActivity(Intent intent) => StandIn.Device.StartActivity(intent);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public bool BindService(Intent service, IServiceConnection conn, Bind flags) => StandIn.Device.BindService(this, service, conn);
        public void UnbindService(IServiceConnection conn) => StandIn.Device.UnbindService(conn);
        /// <summary>
        /// Always returns null, whereas Android returns the last sticky broadcast matching the
        /// filter, if there is one.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { StandIn.Device.RegisterReceiver(this, receiver, filter); return null; }
        public void UnregisterReceiver(BroadcastReceiver receiver) => StandIn.Device.UnregisterReceiver(receiver);
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// The base context is dropped and calls go through Context's own members, unlike Android's
        /// ContextWrapper, which delegates its calls to the base.
        /// </summary>
        public ContextWrapper(Context @base) { }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// The package and class names are discarded, whereas Android's ComponentName keeps them
        /// for its getters and for matching.
        /// </summary>
        public ComponentName(string pkg, string cls) { }
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal readonly List<string> Actions = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { Actions.Add(action); }
        public void AddAction(string action) => Actions.Add(action);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ExtraStream = "android.intent.extra.STREAM";

        internal readonly Dictionary<string, object> ExtrasMap = new Dictionary<string, object>();
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        internal Type Component { get; }

        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        /// <summary>
        /// The flags are ignored, whereas Android ORs them into the intent's flags.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;
        /// <summary>
        /// Always returns a name, built from the package and either the target type or the action,
        /// whereas Android returns null when no activity can handle the intent.
        /// </summary>
        public ComponentName ResolveActivity(PackageManager pm) => new ComponentName(pm.Package, Component?.FullName ?? Action);

        public Intent PutExtra(string name, string value) { ExtrasMap[name] = value; return this; }
        public Intent PutExtra(string name, int value) { ExtrasMap[name] = value; return this; }
        public Intent PutExtra(string name, double value) { ExtrasMap[name] = value; return this; }
        public Intent PutExtra(string name, float value) { ExtrasMap[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { ExtrasMap[name] = value; return this; }
        public Intent PutExtra(string name, IParcelable value) { ExtrasMap[name] = value; return this; }
        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) { ExtrasMap[name] = value.ToList(); return this; }

        // Typed reads as Android's Bundle does: a value of another type gives the default.
        T Get<T>(string name, T def) => ExtrasMap.TryGetValue(name, out var v) && v is T t ? t : def;
        public string GetStringExtra(string name) => Get<string>(name, null);
        public int GetIntExtra(string name, int defaultValue) => Get(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => Get(name, defaultValue);
        public float GetFloatExtra(string name, float defaultValue) => Get(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => Get(name, defaultValue);
        public bool HasExtra(string name) => ExtrasMap.ContainsKey(name);
        public Bundle Extras
        {
            get
            {
                if (ExtrasMap.Count == 0) return null;
                var b = new Bundle();
                foreach (var kv in ExtrasMap) b.Map[kv.Key] = kv.Value;
                return b;
            }
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Component != null) parts.Add("cmp=" + Component.Name);
            foreach (var kv in ExtrasMap)
                parts.Add(kv.Key + "=" + (kv.Value is System.Collections.IEnumerable e && kv.Value is not string ? "[" + string.Join(", ", e.Cast<object>()) + "]" : kv.Value));
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }
}
