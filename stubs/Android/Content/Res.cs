// Stand-in for Android.Content.Res (resources by name from the app folder, configuration/locale, assets) and Android.Content.PM.
using System;
using System.IO;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Java.Util;

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o) { Locale = o?.Locale; }
        public Locale Locale { get; set; }
        public void SetLocale(Locale loc) => Locale = loc;
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Shared = new Resources();
        public class NotFoundException : Java.Lang.RuntimeException { public NotFoundException(string m) : base(m) { } }
        public sealed class Theme : Java.Lang.Object { }

        public Configuration Configuration { get; } = new Configuration { Locale = Locale.Default };
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics) { if (config != null && config != Configuration) Configuration.Locale = config.Locale; }

        public string GetString(int id) => StandIn.Res.GetString(id);
        public string GetString(int id, params object[] formatArgs) => StandIn.Res.JavaFormat(GetString(id), formatArgs);
        public string GetText(int id) => GetString(id);
        public string[] GetStringArray(int id) => StandIn.Res.GetStringArray(id);
        public Color GetColor(int id) => new Color(StandIn.Res.GetColor(id));
        public float GetDimension(int id) => StandIn.Res.GetDimension(id) * DisplayMetrics.Density;
        public Drawable GetDrawable(int id) => new ResourceDrawable(id);
        public Drawable GetDrawable(int id, Theme theme) => new ResourceDrawable(id);
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Shared = new AssetManager();
        public Stream Open(string fileName)
        {
            var p = Path.Combine(StandIn.Res.AppDir, "Assets", fileName);
            if (!File.Exists(p)) throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(p);
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    [Flags] public enum ConfigChanges { Orientation = 128, KeyboardHidden = 32, Keyboard = 16, Locale = 4, ScreenSize = 1024 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    [Flags] public enum PackageInfoFlags { None = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    // Package facts come from Properties/AndroidManifest.xml in the app folder.
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Shared = new PackageManager();
        XElement manifest;
        XElement Manifest
        {
            get
            {
                if (manifest != null) return manifest;
                var p = Path.Combine(StandIn.Res.AppDir, "Properties", "AndroidManifest.xml");
                return manifest = File.Exists(p) ? XDocument.Load(p).Root : new XElement("manifest");
            }
        }
        internal string Package => (string)Manifest.Attribute("package") ?? "com.standin.app";
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { PackageName = packageName, VersionName = (string)Manifest.Attribute(StandIn.Res.AndroidNs + "versionName") ?? "1.0" };
    }
}
