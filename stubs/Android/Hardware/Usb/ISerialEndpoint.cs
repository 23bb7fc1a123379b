// Stand-in only (not an Android API): the wire of a USB-serial device the host attaches.
using System;

namespace Android.Hardware.Usb
{
    public interface ISerialEndpoint
    {
        /// <summary>Bytes the app writes to the port.</summary>
        void Write(byte[] data);

        /// <summary>Raised by the device once per whole frame it sends to the app.</summary>
        event Action<byte[]> Send;
    }
}
