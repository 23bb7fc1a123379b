namespace MileLia.Model
{
    /// <summary>
    /// Header of one section of an MCE (COFF) image, as read by MCEFileDownload.
    /// </summary>
    public class MCEFileSectionHeader
    {
        public string SectionName { get; set; }
        public uint PhysicalAddress { get; set; }
        public uint VirtualAddress { get; set; }
        public uint SectionSize { get; set; }
        public uint RawDataFilePointer { get; set; }
        public uint RelocationDataFilePointer { get; set; }
        public uint RelocationEntries { get; set; }
        public uint Flags { get; set; }
        public uint MemPage { get; set; }
    }
}
