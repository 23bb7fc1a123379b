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
        public Configuration(Configuration o) { Locale = o?.Locale; }
        public Locale Locale { get; set; }
        public void SetLocale(Locale loc) => Locale = loc;
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Shared = new Resources();
        public class NotFoundException : Java.Lang.RuntimeException { public NotFoundException(string m) : base(m) { } }
        public sealed class Theme : Java.Lang.Object { }

        public Configuration Configuration { get; } = new Configuration(null) { Locale = Locale.Default };
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        /// <summary>
        /// Only the locale is copied and the metrics are ignored, whereas Android applies the whole
        /// configuration and the display metrics.
        /// </summary>
        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics) { if (config != null && config != Configuration) Configuration.Locale = config.Locale; }

        public string GetString(int id) => StandIn.Res.GetString(id);
        public string GetText(int id) => GetString(id);
        public Color GetColor(int id) => new Color(StandIn.Res.GetColor(id));
        /// <summary>
        /// Gives an empty drawable for any id, whereas Android throws NotFoundException for an
        /// unknown id.
        /// </summary>
        public Drawable GetDrawable(int id, Theme theme) => new Drawable();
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
    [Flags] public enum ConfigChanges { Orientation = 128, KeyboardHidden = 32, Locale = 4, ScreenSize = 1024 }
    public enum ScreenOrientation { Portrait = 1 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1 }
    [Flags] public enum PackageInfoFlags { None = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    // Package facts come from Properties/AndroidManifest.xml in the app folder.
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Shared = new PackageManager();
        XElement manifest;
        XElement Manifest => manifest ??= XDocument.Load(Path.Combine(StandIn.Res.AppDir, "Properties", "AndroidManifest.xml")).Root;
        internal string Package => (string)Manifest.Attribute("package");
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { VersionName = (string)Manifest.Attribute(StandIn.Res.AndroidNs + "versionName") };
    }
}
