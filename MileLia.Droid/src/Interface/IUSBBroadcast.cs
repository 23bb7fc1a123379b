/*
 * Callbacks for USB device attach and detach notifications, one per event.
 */
namespace MileLia.Droid.Interface
{
    public  interface IUSBBroadcast
    {
        void DeviceAttached();
        void DeviceDetached();             
    }
}
