// Stand-in for Android.Hardware.Usb: UsbManager lists the devices the host attaches and broadcasts attach/detach.
using System.Collections.Generic;
using Android.Content;

namespace Android.Hardware.Usb
{
    public class UsbDevice : Java.Lang.Object
    {
        static int nextId = 1001;
        public UsbDevice(int vendorId, int productId, ISerialEndpoint endpoint)
        {
            VendorId = vendorId; ProductId = productId; Endpoint = endpoint;
            lock (typeof(UsbDevice)) DeviceId = nextId++;
            DeviceName = "/dev/bus/usb/001/" + (DeviceId - 1000).ToString("000");
        }
        public int VendorId { get; }
        public int ProductId { get; }
        public int DeviceId { get; }
        public string DeviceName { get; }
        internal ISerialEndpoint Endpoint { get; }
        internal bool Attached;
    }

    public class UsbManager : Java.Lang.Object
    {
        public const string ActionUsbDeviceAttached = "android.hardware.usb.action.USB_DEVICE_ATTACHED";
        public const string ActionUsbDeviceDetached = "android.hardware.usb.action.USB_DEVICE_DETACHED";

        readonly Dictionary<string, UsbDevice> devices = new Dictionary<string, UsbDevice>();
        public IDictionary<string, UsbDevice> DeviceList { get { lock (devices) return new Dictionary<string, UsbDevice>(devices); } }

        public void Attach(UsbDevice device)
        {
            lock (devices) { devices[device.DeviceName] = device; device.Attached = true; }
            // Neither broadcast carries the device, whereas Android's attach and detach intents
            // hold the UsbDevice under the ExtraDevice extra.
            StandIn.Device.SendBroadcast(new Intent(ActionUsbDeviceAttached));
        }

        public void Detach(UsbDevice device)
        {
            lock (devices) { if (!devices.Remove(device.DeviceName)) return; device.Attached = false; }
            StandIn.Device.SendBroadcast(new Intent(ActionUsbDeviceDetached));
        }
    }
}
