/*
 * Contract for talking to a tool over a USB serial port, with initialise, backup, restore from
 * metadata and key-value data, and close.
 */
using Hoho.Android.UsbSerial.Driver;
using MileLia.Model;
using System.Collections.Generic;

namespace MileLia.Droid.Interface
{
    public interface ICommunicator
    {
        void Init(UsbSerialPort port);
        void Backup();
        void Restore(ToolMetaData backupMetaData, Dictionary<string, string> restoreDataDictionary,bool IsUserAllowed);
        void Close();
    }
}
