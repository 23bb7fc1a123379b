/*
 * Holds one section of a section-based file: a header object, a raw byte buffer with its length,
 * and a list of relocation entries. DataLen is meant to match the buffer's length. AllocateMemory
 * sets both together, and Init or DeAllocateMemory resets both to empty. The copy constructor
 * copies the bytes into a new array. It shares the header object and the relocation list with the
 * source by reference.
 */
using System;

namespace MileLia.Model
{
    public class MCEFileSection
    {
        public MCEFileSectionHeader SectionHeaderOb { get; set; }

        public System.UInt32 DataLen { get; set; }

        public byte[] PtrRawData { get; set; }

        public System.Collections.Generic.List<byte[]> RelocationEntries { get; set; }

        #region Public Functions
        /// <summary>
        /// Default Constructor
        /// </summary>
        public MCEFileSection()
        {
            // Starts with no buffer and DataLen 0, and gives the section an empty relocation list
            // so callers can add entries right away.
            Init();
            RelocationEntries = new System.Collections.Generic.List<byte[]>();
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="mceFileSection">Input Object</param>
        public MCEFileSection(MCEFileSection mceFileSection)
        {
            // Copies exactly DataLen bytes from the source buffer. For a source with DataLen 8,
            // the new section gets its own 8-byte array and DataLen 8.
            uint nBytes = mceFileSection.DataLen;

            PtrRawData = new byte[nBytes];
            if (PtrRawData != null)
            {
                System.Array.Copy(mceFileSection.PtrRawData, PtrRawData, nBytes);
                DataLen = nBytes;
            }

            // Both objects share these references, so adding a relocation entry through one
            // section shows up in the other.
            RelocationEntries = mceFileSection.RelocationEntries;
            SectionHeaderOb = mceFileSection.SectionHeaderOb;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~MCEFileSection()
        {
            // Dropping the references here only matters if the object stays reachable. Managed
            // arrays are reclaimed by the garbage collector either way.
            PtrRawData = null;
            RelocationEntries = null;
        }

        /// <summary>
        /// Initilize Internal Function
        /// </summary>
        public void Init()
        {
            DataLen = 0;
            PtrRawData = null;
        }

        /// <summary>
        /// Allocate Memory for Raw Data
        /// </summary>
        /// <param name="nBytes">Number of Bytes</param>
        /// <returns></returns>
        public bool AllocateMemory(System.UInt32 nBytes)
        {
            // A request for zero bytes returns true at once and leaves PtrRawData and DataLen as
            // they were. AllocateMemory(0) on a 16-byte section keeps all 16 bytes.
            bool bRetVal = false;

            if (nBytes == 0)
            {
                bRetVal = true;
            }
            else
            {
                PtrRawData = new byte[nBytes];

                if (PtrRawData != null)
                {
                    // A second array of nBytes is filled by the shared utility with the value 0
                    // and then replaces the first. AllocateMemory(16) ends with a 16-byte buffer,
                    // DataLen 16 and a result of true.
                    byte[] initData = new byte[nBytes];
                    MileLia.Utilities.Util.InitializeArray<byte>(ref initData, 0, (int)nBytes);

                    PtrRawData = initData;
                    initData = null;

                    bRetVal = true;
                    DataLen = nBytes;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// DeAllocate Memory for Raw Data
        /// </summary>
        public void DeAllocateMemory()
        {
            // Clears the buffer and length but keeps the relocation list and header.
            Init();
        }
        #endregion
    }
}
