// Stand-in for outside Android libraries: AndroidHUD (AndHUD), Plugin.FilePicker, IntelHexFormatReader (a real Intel HEX line parser), AVLoadingIndicatorView (declared only).
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;

namespace AndroidHUD
{
    public enum MaskType { Clear = 2, Black = 3 }

    public class AndHUD
    {
        /// <summary>
        /// Show and Dismiss ignore the context, and Show ignores the mask type, in this stub,
        /// unlike AndHUD, which uses them to draw its HUD.
        /// </summary>
        public static AndHUD Shared { get; } = new AndHUD();
        // Shown to the host as a HUD message; it goes away after its timeout.
        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null)
            => StandIn.Device.ShowHud(status, progress, timeout);
        public void Dismiss(Context context = null) => StandIn.Device.ShowHud(null, -1, null);
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string fileName, byte[] data) { FileName = fileName; DataArray = data; }
        public string FileName { get; }
        public byte[] DataArray { get; }
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }
}

namespace Plugin.FilePicker
{
    using Plugin.FilePicker.Abstractions;

    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new Picker();
        // The user picks the file the host named last (`pick PATH`); with none named, the user cancels.
        sealed class Picker : IFilePicker
        {
            /// <summary>
            /// allowedTypes is ignored in this stub, while the plugin uses it to limit which files
            /// the picker offers.
            /// </summary>
            public Task<FileData> PickFile(string[] allowedTypes = null)
            {
                var path = StandIn.Device.TakePickedFile();
                return Task.FromResult(path == null ? null : new FileData(Path.GetFileName(path), File.ReadAllBytes(path)));
            }
        }
    }
}

namespace IntelHexFormatReader.Model
{
    public enum RecordType { Data, EndOfFile, ExtendedSegmentAddress, StartSegmentAddress, ExtendedLinearAddress, StartLinearAddress }

    public class IntelHexRecord
    {
        public RecordType RecordType { get; set; }
        public int ByteCount { get; set; }
        public int Address { get; set; }
        public byte[] Bytes { get; set; }
    }
}

namespace IntelHexFormatReader
{
    using IntelHexFormatReader.Model;

    public static class HexFileLineParser
    {
        // ":LLAAAATT<data>CC": byte count, address, record type, data, checksum (two's complement of the byte sum).
        public static IntelHexRecord ParseLine(string line)
        {
            if (line == null) throw new IOException("Line to parse can not be null");
            if (line.Length < 11) throw new IOException("Line '" + line + "' is too short!");
            if (line[0] != ':') throw new IOException("Illegal line start character ('" + line[0] + "')");
            var hex = line.Substring(1);
            if (hex.Length % 2 != 0) throw new IOException("Line '" + line + "' has an odd number of hex digits");
            var all = new byte[hex.Length / 2];
            for (int i = 0; i < all.Length; i++)
                if (!byte.TryParse(hex.AsSpan(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out all[i]))
                    throw new IOException("Line '" + line + "' holds a non-hex character");
            int count = all[0];
            if (all.Length != count + 5) throw new IOException("Line '" + line + "' does not have the required number of bytes (" + (count + 5) + ")");
            if (all[3] > (byte)RecordType.StartLinearAddress) throw new IOException("Invalid record type value: '" + all[3] + "'");
            int sum = 0;
            foreach (var b in all) sum += b;
            if ((sum & 0xFF) != 0) throw new IOException("Checksum for line " + line + " is incorrect!");
            var data = new byte[count];
            Array.Copy(all, 4, data, 0, count);
            return new IntelHexRecord { ByteCount = count, Address = all[1] << 8 | all[2], RecordType = (RecordType)all[3], Bytes = data };
        }
    }
}

namespace Com.Wang.Avi
{
    /// <summary>
    /// Declares only constructors, so unlike the library's view it draws no loading indicator.
    /// </summary>
    public class AVLoadingIndicatorView : Android.Views.View
    {
        public AVLoadingIndicatorView(Context context) : base(context) { }
        public AVLoadingIndicatorView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
