// Stand-in for small Android namespaces: Android.Net.Uri, Android.Media, Android.Animation, Android.Manifest, Android.Resource, and the namespaces/classes that `using` lines name.
using Android.Content;
using Android.OS;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, IParcelable
    {
        readonly string s;
        Uri(string s) { this.s = s; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);
        public override string ToString() => s;
    }
}

namespace Android.Media
{
    public class MediaScannerConnection : Java.Lang.Object
    {
        /// <summary>
        /// ScanFile never calls this listener in this stub, whereas Android calls OnScanCompleted
        /// once each path is scanned.
        /// </summary>
        public interface IOnScanCompletedListener { void OnScanCompleted(string path, Android.Net.Uri uri); }
        // Nothing to index on the stand-in.
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback) { }
    }
}

namespace Android.Media.Session { public sealed class MediaSession : Java.Lang.Object { } }
namespace Android.Hardware.Display { public sealed class DisplayManager : Java.Lang.Object { } }
namespace Android.Provider { public sealed class Contacts : Java.Lang.Object { } }
namespace Android.Renderscripts { public sealed class ScriptGroup : Java.Lang.Object { } }

namespace Android.Animation
{
    // The stand-in runs no animations, so it calls no animation listener.
    public abstract class Animator : Java.Lang.Object { public interface IAnimatorListener { } }
    public class ValueAnimator : Animator { public interface IAnimatorUpdateListener { } }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    // The framework's own resource ids (android.R).
    public static class Resource
    {
        public static class Id
        {
            public const int Text1 = 16908308;
            public const int Home = 16908332;
        }
        public static class Layout
        {
            public const int SimpleDropDownItem1Line = 17367050;
        }
    }
}

namespace Android.Bluetooth { public static class StandInNamespace { } }
namespace Android.Preferences { public static class StandInNamespace { } }
namespace Android.Locations { public static class StandInNamespace { } }
namespace Android.Annotation { public static class StandInNamespace { } }
namespace Android.Database.Sqlite { public static class StandInNamespace { } }
namespace Android.Icu.Text { public static class StandInNamespace { } }
namespace Android.Webkit { public static class StandInNamespace { } }
