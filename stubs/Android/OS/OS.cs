// Stand-in for Android.OS (Bundle, Build, Environment over the data folder, StatFs, StrictMode, SystemClock, Binder).
using System.Collections.Generic;
using System.IO;

namespace Android.OS
{
    public interface IParcelable { }
    public interface IBinder { }
    public class Binder : Java.Lang.Object, IBinder { }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
        T Get<T>(string key, T def) => Map.TryGetValue(key, out var v) && v is T t ? t : def;
        public void PutByteArray(string key, byte[] value) => Map[key] = value;
        public byte[] GetByteArray(string key) => Get<byte[]>(key, null);
        public int GetInt(string key) => Get(key, 0);
    }

    public enum BuildVersionCodes { JellyBean = 16, N = 24, O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always P (API 28) here, unlike Android, which reports the device's own API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
        public static string Model => "Android stand-in";
    }

    public class Environment : Java.Lang.Object
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get { var d = Path.Combine(StandIn.Device.DataDir, "sdcard"); Directory.CreateDirectory(d); return new Java.IO.File(d); }
        }
    }

    public class StatFs : Java.Lang.Object
    {
        readonly DriveInfo drive;
        public StatFs(string path) { drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))); }
        /// <summary>
        /// Fixed at 4096 here, while Android reports the file system's real block size.
        /// </summary>
        public long BlockSizeLong => 4096;
        public long BlockCountLong => drive.TotalSize / 4096;
    }

    public static class SystemClock
    {
        public static long ElapsedRealtime() => System.Environment.TickCount64;
    }

    public sealed class StrictMode : Java.Lang.Object
    {
        /// <summary>
        /// Empty here, while Android applies the policy to the calling thread.
        /// </summary>
        public static void SetThreadPolicy(ThreadPolicy policy) { }
        public static void SetVmPolicy(VmPolicy policy) { }
        public sealed class ThreadPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public Builder DetectAll() => this;
                public ThreadPolicy Build() => new ThreadPolicy();
            }
        }
        public sealed class VmPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public Builder DetectLeakedSqlLiteObjects() => this;
                public Builder DetectLeakedClosableObjects() => this;
                public Builder PenaltyLog() => this;
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }
}
