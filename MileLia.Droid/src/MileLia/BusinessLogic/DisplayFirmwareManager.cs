/*
 * Builds an in-memory flash image from Intel HEX text, then derives a page table and a two-byte
 * checksum that the rest of the app reads from public fields. A constructor picks the buffer size
 * and start address by firmware type. Init then allocates and fills the buffer and, when text was
 * given, parses it. Parsing applies the records in file order: address records set a base, and
 * data bytes are copied to base plus record address. GetCheckSumData then cuts 64-byte rows from a
 * type-specific start index and sums the tail, so all results are set, or left null, by the time
 * the constructor returns.
 */
using System;
using System.Linq;
using MileLia.Droid.Utilities;
using MileLia.Utilities;
using IntelHexFormatReader;
using IntelHexFormatReader.Model;

namespace MileLia.BusinessLogic
{
    public class DisplayFirmwareManager
    {
        private int m_nBufferSize; // Represents buffer size
        private int m_nPageSize; // Represents page size
        private long m_nStartAddress; // Represents the start address of the range
        private byte m_byteFillByte; // Represents FillByte (to fill the gaps in Hex file)

        private byte[] m_ptrFlashPage; // Represents Flash Memory Device Page (to apply hex values directly from the address of the hex file)
        private String fileData;
        private UInt32 nCurrentAddress;
        /// <summary>
        /// Added to every data record's address. It starts at 0 and keeps the value from the latest
        /// address record until another address record replaces it.
        /// </summary>
        private UInt32 nCurrentBaseAddress;
        /// <summary>
        /// Scratch copies of address-record bytes; they carry nothing from one record to the next.
        /// </summary>
        private byte bVal1, bVal2, bVal3, bVal4;
        private int noOfPages;
        /// <summary>
        /// Rows of 64 bytes copied from the flash image, starting at the type's start index; null
        /// until the checksum step runs.
        /// </summary>
        public byte[,] FlashImageIDData;
        /// <summary>
        /// Low byte first: a sum of 0x1234 is stored as 0x34, 0x12.
        /// </summary>
        public byte[] DisplayFirmwareCheckSum;
        public int FlashPageNo = 3001;
        /// <summary>
        /// Number of rows in FlashImageIDData, after the pages before the start index are removed.
        /// </summary>
        public int FlashNoOfPages;
        private const int BOOTLOADER_BUFFER_SIZE = 6144;
        private const int BOOTLOADER_START_ADDRESS = 134217728;
        private const int BOOTLOADER_CHECK_SUM_CALCULATION_SIZE = 4096;
        private MileLia.Droid.Utilities.Constants.FirmwareTypes firmwareType;
        private const int DISPLAY_START_INDEX = 0x1800;
        private const int BOOTLOADER_START_INDEX = 0x0800;
        

        //default with ParseDisplaySoftware
        public DisplayFirmwareManager(String contents)
        {
            // Note: Make sure that the buffer holds the whole hex file, otherwise you will lose some values!

            // Set the default settings
            m_nBufferSize = Constants.DISPLAY_BUFFER_SIZE;
            m_nPageSize = Constants.DISPLAY_PAGE_SIZE;
            m_nStartAddress = Constants.DISPLAY_START_ADDRESS;
            m_byteFillByte = Constants.DISPLAY_FILL_TYPE;

            // Process the Hex File
            fileData = contents;
            firmwareType = MileLia.Droid.Utilities.Constants.FirmwareTypes.Display;
            Init();
        }

        // default with ParseDisplaySoftware
        public DisplayFirmwareManager(String contents, MileLia.Droid.Utilities.Constants.FirmwareTypes firmType)
        {
            // Display and Temp share the display layout; every other type gets the 6144-byte
            // bootloader buffer and its start address.
            if (firmType.Equals(MileLia.Droid.Utilities.Constants.FirmwareTypes.Display) || firmType.Equals(MileLia.Droid.Utilities.Constants.FirmwareTypes.Temp))
            {
                m_nBufferSize = Constants.DISPLAY_BUFFER_SIZE;
                m_nPageSize = Constants.DISPLAY_PAGE_SIZE;
                m_nStartAddress = Constants.DISPLAY_START_ADDRESS;
                m_byteFillByte = Constants.DISPLAY_FILL_TYPE;
            }
            else
            {
                m_nBufferSize = BOOTLOADER_BUFFER_SIZE;
                m_nPageSize = Constants.DISPLAY_PAGE_SIZE;
                m_nStartAddress = BOOTLOADER_START_ADDRESS;
                m_byteFillByte = Constants.DISPLAY_FILL_TYPE;
            }

            fileData = contents;
            firmwareType = firmType;
            Init();
        }

        private void Init()
        {
            // Filling the whole buffer first means any address the hex text never writes keeps the
            // fill value and still counts in the rows and the checksum.
            m_ptrFlashPage = new byte[m_nBufferSize];
            Util.InitializeArray(ref m_ptrFlashPage, Constants.DISPLAY_FILL_TYPE, m_nBufferSize);

            // With null text the buffer stays filled, and FlashImageIDData and
            // DisplayFirmwareCheckSum stay null.
            if (fileData != null)
            {
                ParseDisplaySoftware(fileData);
            }
        }

        private void ParseDisplaySoftware(String Data)
        {
            // Any exception while parsing is swallowed here, so a bad line stops processing before
            // the checksum step and leaves the public results null.
            try
            {
                // Lines are split on the platform newline with empty entries dropped. Order
                // matters because each data record uses the base set by earlier address records.
                String[] linesData = Data.Split(new String[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var IndLine in linesData)
                {
                    // Trailing whitespace (such as a carriage return) is trimmed from each line
                    // before parsing.
                    IntelHexRecord record = IntelHexFormatReader.HexFileLineParser.ParseLine(IndLine.TrimEnd());
                    switch (record.RecordType)
                    {
                        case RecordType.Data:
                            // Example: with a base of 0x0100 and a record address of 0x0020, bytes
                            // land at 0x0120. In the 6144-byte bootloader buffer, a 16-byte record
                            // at 6136 copies only its first 8 bytes.
                            nCurrentAddress = (uint)record.Address + nCurrentBaseAddress;
                            // Only data whose absolute address falls inside the buffer is copied.
                            // A record that starts inside but runs past the end has only its bytes
                            // inside the buffer copied.
                            if (nCurrentAddress < m_nBufferSize && nCurrentAddress >= 0)
                            {
                                if (m_ptrFlashPage != null)
                                {
                                    for (int idx = 0; idx < record.ByteCount && nCurrentAddress + idx < m_nBufferSize; idx++)
                                    {
                                        m_ptrFlashPage[nCurrentAddress + idx] = record.Bytes[idx];
                                    }
                                }
                            }
                            else
                            {
                                // Out-of-range records are only written to the console; nothing
                                // else reports the lost bytes.
                                Console.WriteLine(nCurrentAddress.ToString() + ": is Skipped ");
                            }
                            break;
                        case RecordType.ExtendedLinearAddress:
                            bVal1 = record.Bytes[0];
                            bVal2 = record.Bytes[1];
                            // The first byte is shifted by 8 bits and the second by 16: bytes
                            // 0x01, 0x02 give 0x100 + 0x20000 = 0x20100.
                            nCurrentBaseAddress = ((uint)bVal1 << 8) + ((uint)bVal2 << 16);
                            break;
                        case RecordType.ExtendedSegmentAddress:
                            bVal1 = record.Bytes[0];
                            bVal2 = record.Bytes[1];
                            // The same two bytes with shifts of 8 and 4: bytes 0x01, 0x02 give
                            // 0x100 + 0x20 = 0x120.
                            nCurrentBaseAddress = ((uint)bVal1 << 8) + ((uint)bVal2 << 4);
                            break;
                        case RecordType.EndOfFile:
                            // Ignore for our propose
                            break;
                        case RecordType.StartLinearAddress:
                            bVal1 = record.Bytes[0];
                            bVal2 = record.Bytes[1];
                            bVal3 = record.Bytes[2];
                            bVal4 = record.Bytes[3];
                            // The four bytes are read most significant first, so later data
                            // records are offset by this full 32-bit value.
                            nCurrentBaseAddress = ((uint)bVal1 << 24) + ((uint)bVal2 << 16) + ((uint)bVal3 << 8) + (uint)bVal4;
                            break;
                        default:
                            break;
                            // Ignore for our propose

                    }
                }

                // Failures here are swallowed too; fields assigned before the failure keep their
                // values.
                try
                {
                    // The page count comes from the configured page size, while GetCheckSumData
                    // cuts rows of 64 bytes.
                    noOfPages = m_nBufferSize / m_nPageSize;
                    GetCheckSumData();
                }
                catch (Exception)
                {
                }

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Relies on noOfPages already holding buffer size divided by page size, and on the buffer
        /// being fully parsed.
        /// </summary>
        private void GetCheckSumData()
        {
            int k = 0, BootLoaderStartIndex = 0;
            if (firmwareType.Equals(MileLia.Droid.Utilities.Constants.FirmwareTypes.Display) || firmwareType.Equals(MileLia.Droid.Utilities.Constants.FirmwareTypes.Temp))
            {
                // 96 rows of 64 bytes are 0x1800 bytes, the span skipped by starting at
                // DISPLAY_START_INDEX. When pages are 64 bytes, the rows therefore end exactly at
                // the buffer's end.
                noOfPages = noOfPages - 96;
                BootLoaderStartIndex = DISPLAY_START_INDEX;
                k = DISPLAY_START_INDEX;
            }
            else if (firmwareType.Equals(MileLia.Droid.Utilities.Constants.FirmwareTypes.BootLoader))
            {
                // 32 rows of 64 bytes are 0x0800 bytes, matching the skip to
                // BOOTLOADER_START_INDEX.
                noOfPages = noOfPages - 32;
                BootLoaderStartIndex = BOOTLOADER_START_INDEX;
                k = BOOTLOADER_START_INDEX;
            }

            byte[,] pageData = new byte[noOfPages, 64];
            for (int page = 0; page < pageData.GetLength(0); page++)
            {
                for (int len = 0; len < pageData.GetLength(1); len++)
                {
                    // k walks the buffer linearly, so row r holds the bytes from the start index +
                    // 64·r onward.
                    pageData[page, len] = m_ptrFlashPage[k++];
                }
            }
            FlashImageIDData = new byte[pageData.GetLength(0), pageData.GetLength(1)];
            FlashImageIDData = pageData;


            String data = "";
            for (int page = 0; page < pageData.GetLength(0); page++)
            {
                data = data + "Page " + (3001 + page) + " : ";
                byte[] bytes = new byte[64];
                for (int len = 0; len < pageData.GetLength(1); len++)
                {
                    bytes[len] = pageData[page, len];
                }
                data = data + Util.ByteArrayToHexString(bytes) + "\n";
            }
            FlashNoOfPages = noOfPages;


            // The checksum covers the buffer from the byte before the start index to the byte
            // before the last, as the tool sums it.
            byte[] arrayToCalculateCheckSum = new byte[m_ptrFlashPage.Length - BootLoaderStartIndex];
            // Example for the bootloader: 6144 - 2048 = 4096 bytes are summed, copied from index
            // 2047.
            System.Array.Copy(m_ptrFlashPage, BootLoaderStartIndex - 1, arrayToCalculateCheckSum, 0, arrayToCalculateCheckSum.Length);
            ushort checkSum = Util.CalculateFirmwareChecksum(arrayToCalculateCheckSum);
            DisplayFirmwareCheckSum = new byte[2];
            DisplayFirmwareCheckSum[0] = (byte)(checkSum & 0xFF);
            DisplayFirmwareCheckSum[1] = (byte)((checkSum) >> 8);
        }
    }
}
