// Stand-in for Hoho.Android.UsbSerial (UsbSerialForAndroid): ports write to the attached device's endpoint, the I/O manager raises one DataReceived per frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Hardware.Usb;

namespace Hoho.Android.UsbSerial.Driver
{
    public enum StopBits { One = 1 }
    public enum Parity { None = 0 }

    public interface IUsbSerialDriver
    {
        UsbDevice Device { get; }
        IList<UsbSerialPort> Ports { get; }
    }

    public class UsbSerialPort : Java.Lang.Object
    {
        internal UsbSerialPort(IUsbSerialDriver driver, int portNumber) { Driver = driver; PortNumber = portNumber; }
        public IUsbSerialDriver Driver { get; }
        public int PortNumber { get; }
        /// <summary>
        /// The timeout is ignored and the whole buffer is handed over at once, whereas the library
        /// passes the timeout to the USB bulk transfer.
        /// </summary>
        public int Write(byte[] src, int timeoutMillis)
        {
            var d = Driver.Device;
            if (!d.Attached) throw new Java.IO.IOException("Error writing " + src.Length + " bytes: device detached");
            d.Endpoint.Write((byte[])src.Clone());
            return src.Length;
        }
    }

    public class CdcAcmSerialDriver : Java.Lang.Object, IUsbSerialDriver
    {
        public CdcAcmSerialDriver(UsbDevice device) { Device = device; Ports = new List<UsbSerialPort> { new UsbSerialPort(this, 0) }; }
        public UsbDevice Device { get; }
        public IList<UsbSerialPort> Ports { get; }
    }

    public class ProbeTable : Java.Lang.Object
    {
        readonly Dictionary<(int, int), Type> products = new Dictionary<(int, int), Type>();
        public ProbeTable AddProduct(int vendorId, int productId, Type driverType) { products[(vendorId, productId)] = driverType; return this; }
        internal Type FindDriver(int vendorId, int productId) => products.TryGetValue((vendorId, productId), out var t) ? t : null;
    }

    public class UsbSerialProber : Java.Lang.Object
    {
        readonly ProbeTable table;
        public UsbSerialProber(ProbeTable probeTable) { table = probeTable; }
        /// <summary>
        /// Empty here, so only products added with AddProduct are found, whereas the library's
        /// default table already lists the chips its drivers support.
        /// </summary>
        public static ProbeTable DefaultProbeTable => new ProbeTable();

        public Task<IList<IUsbSerialDriver>> FindAllDriversAsync(UsbManager usbManager)
        {
            IList<IUsbSerialDriver> found = usbManager.DeviceList.Values
                .Select(d => (d, t: table.FindDriver(d.VendorId, d.ProductId)))
                .Where(x => x.t != null)
                .Select(x => (IUsbSerialDriver)Activator.CreateInstance(x.t, x.d))
                .ToList();
            return Task.FromResult(found);
        }
    }
}

namespace Hoho.Android.UsbSerial.Extensions
{
    using Hoho.Android.UsbSerial.Driver;

    public class SerialDataReceivedArgs : EventArgs
    {
        public SerialDataReceivedArgs(byte[] data) { Data = data; }
        public byte[] Data { get; }
    }

    public class UsbSerialPortInfo : Java.Lang.Object
    {
        public UsbSerialPortInfo(UsbSerialPort port) { VendorId = port.Driver.Device.VendorId; DeviceId = port.Driver.Device.DeviceId; PortNumber = port.PortNumber; }
        public int VendorId { get; set; }
        public int DeviceId { get; set; }
        public int PortNumber { get; set; }
    }

    // Frames from the device are handed to DataReceived one at a time, in order, on the manager's own read thread.
    public class SerialInputOutputManager : Java.Lang.Object
    {
        static readonly List<SerialInputOutputManager> open = new List<SerialInputOutputManager>();
        // The process ends: every read thread stops.
        internal static void CloseAll() { SerialInputOutputManager[] all; lock (open) all = open.ToArray(); foreach (var m in all) try { m.Close(); } catch (InvalidOperationException) { } }

        readonly UsbSerialPort port;
        BlockingCollection<byte[]> frames;
        ISerialEndpoint endpoint;
        public SerialInputOutputManager(UsbSerialPort port) { this.port = port; }
        /// <summary>
        /// These line settings never reach the device here, whereas the library sets them on the
        /// port when the manager opens it.
        /// </summary>
        public int BaudRate { get; set; } = 9600;
        public int DataBits { get; set; } = 8;
        public StopBits StopBits { get; set; } = StopBits.One;
        public Parity Parity { get; set; } = Parity.None;
        public bool IsOpen { get; private set; }
        public event EventHandler<SerialDataReceivedArgs> DataReceived;
        public event EventHandler<UnhandledExceptionEventArgs> ErrorReceived;

        /// <summary>
        /// The read buffer size is ignored and each frame arrives whole, whereas the library's
        /// reads return up to that many bytes at a time, so frames can be split or joined.
        /// </summary>
        public void Open(UsbManager usbManager, int readBufferSize = 16384)
        {
            if (IsOpen) throw new InvalidOperationException("Already open");
            var device = port.Driver.Device;
            if (!device.Attached) throw new Java.IO.IOException("Could not open device " + device.DeviceName);
            frames = new BlockingCollection<byte[]>();
            endpoint = device.Endpoint;
            endpoint.Send += OnSend;
            IsOpen = true;
            lock (open) open.Add(this);
            var queue = frames;
            new Thread(() => Run(queue)) { IsBackground = true, Name = "SerialInputOutputManager" }.Start();
        }

        void OnSend(byte[] frame) { try { frames?.Add((byte[])frame.Clone()); } catch (InvalidOperationException) { } }

        void Run(BlockingCollection<byte[]> queue)
        {
            try
            {
                foreach (var f in queue.GetConsumingEnumerable()) DataReceived?.Invoke(this, new SerialDataReceivedArgs(f));
            }
            catch (Exception e)
            {
                IsOpen = false;
                endpoint.Send -= OnSend;
                lock (open) open.Remove(this);
                ErrorReceived?.Invoke(this, new UnhandledExceptionEventArgs(e, false));
            }
        }

        public void Close()
        {
            if (!IsOpen) throw new InvalidOperationException("Not open");
            IsOpen = false;
            lock (open) open.Remove(this);
            endpoint.Send -= OnSend;
            frames.CompleteAdding();
            frames = null;
        }
    }
}

namespace Hoho.Android.UsbSerial.Util
{
    public static class UsbManagerExtensions
    {
        // The stand-in user always grants USB permission.
        public static Task<bool> RequestPermissionAsync(this UsbManager manager, UsbDevice device, Context context) => Task.FromResult(true);
    }
}
