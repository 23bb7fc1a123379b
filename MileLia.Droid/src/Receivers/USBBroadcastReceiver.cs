/*
 * Passes USB device attach and detach broadcasts on to the IUSBBroadcast listener given at
 * construction, and ignores any other intent action.
 */
using Android.Content;
using Android.Hardware.Usb;
using MileLia.Droid.Interface;

namespace MileLia.Droid.Receivers
{
    /// <summary>
    /// Passes USB attach and detach broadcasts on to the screen that registered it.
    /// </summary>
    public class USBBroadcastReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Set once in the constructor and kept for the receiver's lifetime, so every matching
        /// broadcast goes to this one listener.
        /// </summary>
        readonly IUSBBroadcast listener;

        public USBBroadcastReceiver(IUSBBroadcast listener)
        {
            this.listener = listener;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == UsbManager.ActionUsbDeviceAttached)
            {
                listener.DeviceAttached();
            }
            else if (intent.Action == UsbManager.ActionUsbDeviceDetached)
            {
                listener.DeviceDetached();
            }
        }
    }
}
