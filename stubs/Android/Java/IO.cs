// Stand-in for Java.IO (java.io.File over the .NET file system, IOException).
using System.IO;
using System.Linq;

namespace Java.IO
{
    public class IOException : Java.Lang.Exception { public IOException(string m) : base(m) { } }
    public class FileNotFoundException : IOException { public FileNotFoundException(string m) : base(m) { } }

    public class File : Java.Lang.Object
    {
        public static string Separator => "/";
        public File(string path) { Path = Storage(path); }
        public File(string parent, string child) { Path = Storage(parent == null ? child : parent.TrimEnd('/') + "/" + child); }
        // On Android /sdcard is a link to the primary external storage (here <data>/sdcard).
        static string Storage(string p) => p != null && (p == "/sdcard" || p.StartsWith("/sdcard/")) ? Android.OS.Environment.ExternalStorageDirectory.Path + p.Substring(7) : p;
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/'));
        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);
        /// <summary>
        /// Any existing path reads as readable in this stub, unlike Java's canRead, which checks
        /// access.
        /// </summary>
        public bool CanRead() => Exists();
        public bool SetReadable(bool readable, bool ownerOnly) => Exists();
        public long Length() => System.IO.File.Exists(Path) ? new FileInfo(Path).Length : 0;
        /// <summary>
        /// Sorted by path here, whereas Java's listFiles promises no order.
        /// </summary>
        public File[] ListFiles() => Directory.Exists(Path) ? Directory.GetFileSystemEntries(Path).OrderBy(p => p).Select(p => new File(p)).ToArray() : null;
        public override string ToString() => Path;
    }
}
