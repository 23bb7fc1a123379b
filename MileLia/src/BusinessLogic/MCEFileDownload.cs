using MileLia.Model;
using MileLia.Utilities;
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace MileLia.BusinessLogic
{
    public class MCEFileDownload
    {
        #region Private Data Members
        /// <summary>
        /// to store MCE Buffer size
        /// </summary>

        private const int MCE_BUFFER_SIZE = 65536; //64 KBytes

        /// <summary>
        /// to store TargetWordSize
        /// </summary>

        private const int TARGET_WORD_SIZE = 2;

        /// <summary>
        /// to store segment address
        /// </summary>

        private const int SEGMENT_START_ADDRESS = 0x300000;

        /// <summary>
        /// to store segment size
        /// </summary>

        private const int SEGMENT_SIZE = 32768;

        /// <summary>
        /// to store file main header length
        /// </summary>

        private const int MCE_FILE_HEADER = 22;

        /// <summary>
        /// to store page size
        /// </summary>

        private const int PAGE_DATA_SIZE = 64;

        #endregion

        #region Global Variable

        /// <summary>
        /// to store coff version
        /// </summary>
       
        private int coffVersion;

        /// <summary>
        /// to store no of sections
        /// </summary>

        private int sections;

        /// <summary>
        /// to store MCE file flags
        /// </summary>

        private int flags;

        /// <summary>
        /// to store targetid
        /// </summary>

        private int targetId;

        /// <summary>
        /// to store optional header size
        /// </summary>

        private int optHeaderSize;

        /// <summary>
        /// to store date stamp
        /// </summary>

        private int dateStamp;

        /// <summary>
        /// to store symbol table pointer
        /// </summary>

        private int symTablePtr;

        /// <summary>
        /// to store symbol table size
        /// </summary>

        private int symTableSize;

        /// <summary>
        /// to store vectored file pointer
        /// </summary>
        
        private List<MCEFileSection> vecFileSections;

        /// <summary>
        /// to store flash pointer
        /// </summary>
        
        public byte[] ptrFlash;
        /// <summary>
        /// to store file pointer position
        /// </summary>
        
        private int filePointerPosition;
        private byte[,] FirmwareImage;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        
        public MCEFileDownload()
        {
            Init();
        }

        /// <summary>
        /// destructor
        /// </summary>

        ~MCEFileDownload()
        {
        }

        /// <summary>
        /// Method to Initalize the variables
        /// </summary>

        public void Init()
        {
            coffVersion = 0;
            sections = 0;
            dateStamp = 0;
            flags = 0;
            symTablePtr = 0;
            symTableSize = 0;
            optHeaderSize = 0;
            ptrFlash = new byte[MCE_BUFFER_SIZE];
            vecFileSections = new List<MCEFileSection>();
            if (ptrFlash != null)
            {
                Util.InitializeArray<byte>(ref ptrFlash, 0xFF, MCE_BUFFER_SIZE);
            }
        }
        
        /// <summary>
        /// Method to parse a MCE File
        /// </summary>
        /// <param name="fileContent"></param>
        
        public void ParseMCEFile(byte[] fileContent)
        {
            Init();

            if (fileContent != null)
            {
                //parse MCE File main header
                GetMainHeader(fileContent);

                //parse optional heaader
                if (optHeaderSize > 0)
                {
                    GetOptionalHeader(fileContent);
                }

                // parse section header
                for (int secCount = 0; secCount < sections; secCount++)
                {
                    //get the section header
                    GetSectionHeader(fileContent);
                }

                if (vecFileSections.Count == sections)
                {
                    // parse section data
                    for (int secCount = 0; secCount < sections; secCount++)
                    {
                        MCEFileSection mCEFileSection = vecFileSections.ElementAt(secCount);

                        //get section content
                        GetSectionData(fileContent, mCEFileSection);
                    }
                }

                // parse relocation section data
                for (int secCount = 0; secCount < sections; secCount++)
                {
                    MCEFileSection mCEFileSection = vecFileSections.ElementAt(secCount);

                    //get section relocation entiries
                    GetRelocationSectionData(fileContent, mCEFileSection);
                }

                for (int secCount = 0; secCount < sections; secCount++)
                {
                    MCEFileSection mCEFileSection = vecFileSections.ElementAt(secCount);

                    MCEFileSectionHeader mCEFileSectionHeader = mCEFileSection.SectionHeaderOb;

                    // to store section size
                    uint sectionSize = mCEFileSectionHeader.SectionSize;

                    if (sectionSize > 0)
                    {
                        string sectionName = mCEFileSectionHeader.SectionName;

                        uint dataLen = sectionSize * TARGET_WORD_SIZE;

                        if (sectionName.Contains(".printf") == false)
                        {
                            //add the data into the buffer

                            mCEFileSection.DeAllocateMemory();

                            if (mCEFileSection.AllocateMemory(dataLen) == true)
                            {
                                byte[] ptrHex = mCEFileSection.PtrRawData;

                                filePointerPosition = (int)mCEFileSectionHeader.RawDataFilePointer;

                                if (ptrHex != null)
                                {
                                    try
                                    {
                                        Array.Copy(fileContent, (int)mCEFileSectionHeader.RawDataFilePointer,
                                        ptrHex, 0, (int)mCEFileSection.DataLen);
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }

                                    AddData(mCEFileSectionHeader.VirtualAddress, ptrHex, dataLen);

                                    if (mCEFileSectionHeader.VirtualAddress != mCEFileSectionHeader.PhysicalAddress)
                                    {
                                        AddData(mCEFileSectionHeader.PhysicalAddress, ptrHex, dataLen);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #region MCE File Parse Functions

        // Method to Parse MCE File main header

        private void GetMainHeader(byte[] fileContent)
        {

            byte[] headerBuffer = new byte[MCE_FILE_HEADER];

            if (headerBuffer != null)
            {
                Array.Copy(fileContent, filePointerPosition, headerBuffer, 0, MCE_FILE_HEADER);

                filePointerPosition += MCE_FILE_HEADER;

                coffVersion = (headerBuffer[1] << 8) + headerBuffer[0];

                sections = (headerBuffer[3] << 8) + headerBuffer[2];

                dateStamp = (headerBuffer[7] << 24) + (headerBuffer[6] << 16) + (headerBuffer[5] << 8) + headerBuffer[4];

                symTablePtr = (headerBuffer[11] << 24) + (headerBuffer[10] << 16) + (headerBuffer[9] << 8) + headerBuffer[8];

                optHeaderSize = (headerBuffer[17] << 8) + headerBuffer[16];

                flags = (headerBuffer[19] << 8) + headerBuffer[18];

                targetId = (headerBuffer[21] << 8) + headerBuffer[20];
            }
        }

        // Method to Parse Optional Header Present in a MCE File

        private void GetOptionalHeader(byte[] fileContent)
        {
            byte[] optHeader = new byte[optHeaderSize];

            if (optHeader != null)
            {
                Array.Copy(fileContent, filePointerPosition, optHeader, 0, optHeaderSize);

                filePointerPosition += optHeaderSize;

                optHeader = null;
            }
        }

        // Method to Parse Section Header Present in a MCE File

        private void GetSectionHeader(byte[] fileContent)
        {
            MCEFileSection mCEFileSection = new MCEFileSection();

            //create new section header object
            MCEFileSectionHeader mCEFileSectionHeader = new MCEFileSectionHeader();

            //to store name
            byte[] nameBuffer = new byte[8];
            Util.InitializeArray<byte>(ref nameBuffer, 0, 8);

            //to store header fields
            byte[] headerBuffer = new byte[40];
            Util.InitializeArray<byte>(ref headerBuffer, 0, 40);

            Array.Copy(fileContent, filePointerPosition, nameBuffer, 0, 8);

            filePointerPosition += 8;

            //convert the byte format to string
            string sectionName = System.Text.Encoding.UTF8.GetString(nameBuffer, 0, 8);

            mCEFileSectionHeader.SectionName = sectionName;

            Array.Copy(fileContent, filePointerPosition, headerBuffer, 0, 40);

            filePointerPosition += 40;

            //to store physical address
            mCEFileSectionHeader.PhysicalAddress = (((uint)headerBuffer[3] << 24) + ((uint)headerBuffer[2] << 16) + ((uint)headerBuffer[1] << 8) + headerBuffer[0]);

            mCEFileSectionHeader.VirtualAddress = (((uint)headerBuffer[7] << 24) + ((uint)headerBuffer[6] << 16) + ((uint)headerBuffer[5] << 8) + headerBuffer[4]);

            mCEFileSectionHeader.SectionSize = (((uint)headerBuffer[11] << 24) + ((uint)headerBuffer[10] << 16) + ((uint)headerBuffer[9] << 8) + headerBuffer[8]);

            mCEFileSectionHeader.RawDataFilePointer = (((uint)headerBuffer[15] << 24) + ((uint)headerBuffer[14] << 16) + ((uint)headerBuffer[13] << 8) + headerBuffer[12]);

            mCEFileSectionHeader.RelocationDataFilePointer = (((uint)headerBuffer[19] << 24) + ((uint)headerBuffer[18] << 16) + ((uint)headerBuffer[17] << 8) + headerBuffer[16]);

            mCEFileSectionHeader.RelocationEntries = (((uint)headerBuffer[27] << 24) + ((uint)headerBuffer[26] << 16) + ((uint)headerBuffer[25] << 8) + headerBuffer[24]);

            mCEFileSectionHeader.Flags = (((uint)headerBuffer[35] << 24) + ((uint)headerBuffer[34] << 16) + ((uint)headerBuffer[33] << 8) + headerBuffer[32]);

            mCEFileSectionHeader.MemPage = ((((uint)headerBuffer[39] << 8) + headerBuffer[38]));

            uint dataLen = mCEFileSectionHeader.SectionSize;

            dataLen *= TARGET_WORD_SIZE;

            mCEFileSection.AllocateMemory(dataLen);

            mCEFileSection.SectionHeaderOb = mCEFileSectionHeader;

            vecFileSections.Add(mCEFileSection);
        }

        // To Get Raw Data Present in a section

        private void GetSectionData(byte[] fileContent, MCEFileSection mCEFileSection)
        {
            try
            {
                byte[] ptrHex = mCEFileSection.PtrRawData;

                int dataLen = (int)mCEFileSection.SectionHeaderOb.SectionSize * 2;

                if (ptrHex != null)
                {
                    filePointerPosition += dataLen;
                }
            }
            catch (Exception)
            {
            }
        }

        // To Get Relocation entries present in a MCE File

        private void GetRelocationSectionData(byte[] fileContent, MCEFileSection mCEFileSection)
        {

            byte[] relocationEntries = null;

            // to store loop counter
            int loopCount = (int)mCEFileSection.SectionHeaderOb.RelocationEntries;

            for (int relCount = 0; relCount < loopCount; relCount++)
            {
                relocationEntries = new byte[10];
                if (relocationEntries != null)
                {
                    Array.Copy(fileContent, filePointerPosition, relocationEntries, 0, 10);
                    filePointerPosition += 10;

                    mCEFileSection.RelocationEntries.Add(relocationEntries);
                }
            }
        }

        // to frame the data for flash

        private void AddData(uint address, byte[] data, uint dataLen)
        {
            try
            {
                if (address >= SEGMENT_START_ADDRESS)
                {
                    uint dWordLen = dataLen / TARGET_WORD_SIZE;

                    int nDataToUse = 1;

                    uint checkAddress = address + dWordLen;

                    if (checkAddress <= (SEGMENT_START_ADDRESS + SEGMENT_SIZE))
                    {
                        int nDataAddress = ((int)address - SEGMENT_START_ADDRESS) * TARGET_WORD_SIZE;

                        for (int i = 0; i < dWordLen; i++)
                        {
                            int totalUsed = i * 2;

                            for (int j = 0; j < 2; ++j)
                            {
                                int index = totalUsed + nDataAddress + j;
                                int decrem = totalUsed + nDataToUse - j;

                                ptrFlash[index] = data[decrem];
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Method to retreive the data payload
        /// </summary>

        public string  GetTextDataPayload()
        {
            string payload = "";
            byte[] pagedata = null;
            for (int i = 0; i < 1024; i++)
            {
                pagedata = GetPage(i);
                if (pagedata != null)
                {
                    payload = payload + "Page " + (i + 3001).ToString() + ": " + Util.ByteArrayToHexString(pagedata) + "\n";
                }
            }
          return payload;
        }

        /// <summary>
        /// Method to get a page based on the passed page number
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        private byte[] GetPage(int pageNumber)
        {
            byte[] pagedata = null;
            int pageOffset = pageNumber * PAGE_DATA_SIZE;

            pagedata = new byte[PAGE_DATA_SIZE];
            if (pagedata != null)
            {
                for (int i = pageOffset; i < pageOffset + PAGE_DATA_SIZE; ++i)
                {
                    pagedata[i - pageOffset] = ptrFlash[i];
                }
            }
            return pagedata;
        }

        /// <summary>
        /// Method to Retrieve the image checsum to be displayed
        /// </summary>
        /// <returns></returns>
        public UInt16 GetImageChecksum()
        {
            UInt16 checkSum = 0;
            UInt16 wVal = 0;

            if (ptrFlash != null)
            {
                for (int i = 0; i < SEGMENT_SIZE; i++)
                {
                    wVal = 0;
                    wVal = (UInt16)(ptrFlash[(i * 2)] << 8);
                    wVal += ptrFlash[(i * 2) + 1];
                    checkSum += wVal;
                }
            }
            return checkSum;
        }

        /// <summary>
        /// Method to retrieve the image size to be displayed
        /// </summary>
        /// <returns></returns>
        public ushort GetImageSize()
        {
            return ((ushort)(MCE_BUFFER_SIZE / PAGE_DATA_SIZE));
        }

        /// <summary>
        /// Method to retrieve the firmware image for download
        /// </summary>
        /// <returns>Bye array of firmware</returns>
        public byte[,] GetFirmwareImage()
        {
            FirmwareImage = new byte[GetImageSize(), PAGE_DATA_SIZE];

            if (FirmwareImage != null)
            {
                byte[] pagedata = null;

                for (int i = 0; i < GetImageSize(); i++)
                {
                    pagedata = GetPage(i);
                    if (pagedata != null)
                    {
                        for (int j = 0; j < PAGE_DATA_SIZE; j++)
                        {
                            FirmwareImage[i, j] = pagedata[j];
                        }
                    }
                }
            }
            return FirmwareImage;
        }
        #endregion
    }
}
