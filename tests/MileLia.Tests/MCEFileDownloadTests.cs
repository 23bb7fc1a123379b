/*
 * Builds small COFF images in memory and checks how MCEFileDownload places their sections in its
 * firmware image. Coff writes the headers first and then the section data and relocation bytes.
 * Each header's raw-data offset can therefore be computed before that data is appended. Each test
 * parses one image and checks image rows, size, checksum or ptrFlash.
 */
using MileLia.BusinessLogic;

namespace MileLia.Tests
{
    // A small TI COFF image: 22-byte file header, 28-byte optional header, 48-byte section headers, 16-bit words.
    public class MCEFileDownloadTests
    {
        /// <summary>
        /// Section sizes are stored in 16-bit words, so each data array must have an even length.
        /// Relocation counts assume 10-byte entries.
        /// </summary>
        internal static byte[] Coff(params (string name, uint paddr, uint vaddr, byte[] data, byte[] reloc)[] sections)
        {
            var header = new byte[22];
            BitConverter.GetBytes((ushort)0xC2).CopyTo(header, 0);
            // Offset 2 holds the section count and offset 16 holds the optional-header size, which
            // tells the parser where the section headers start.
            BitConverter.GetBytes((ushort)sections.Length).CopyTo(header, 2);
            BitConverter.GetBytes((ushort)28).CopyTo(header, 16);
            var file = new List<byte>(header); file.AddRange(new byte[28]);
            // Raw data begins after every section header. For three sections that is 22 + 28 + 144
            // = 194.
            uint raw = (uint)(file.Count + 48 * sections.Length);
            foreach (var s in sections)
            {
                var sh = new byte[48];
                System.Text.Encoding.ASCII.GetBytes(s.name).CopyTo(sh, 0);
                BitConverter.GetBytes(s.paddr).CopyTo(sh, 8);
                BitConverter.GetBytes(s.vaddr).CopyTo(sh, 12);
                BitConverter.GetBytes((uint)s.data.Length / 2).CopyTo(sh, 16);
                BitConverter.GetBytes(raw).CopyTo(sh, 20);
                BitConverter.GetBytes((uint)(s.reloc?.Length ?? 0) / 10).CopyTo(sh, 32);
                // raw advances by each section's data length, so the next header points past this
                // section's bytes.
                file.AddRange(sh); raw += (uint)s.data.Length;
            }
            foreach (var s in sections) file.AddRange(s.data);
            foreach (var s in sections) file.AddRange(s.reloc ?? Array.Empty<byte>());
            return file.ToArray();
        }

        static readonly byte[] Text = { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 }, Const = { 0x77, 0x88, 0x99, 0xAA }, Printf = { 0xBB, 0xCC };

        [Fact]
        public void SectionsArePlacedByteSwappedAtTheirFlashAddresses()
        {
            var mce = new MCEFileDownload();
            mce.ParseMCEFile(Coff((".text", 0x300010, 0x300010, Text, null),
                                  (".econst", 0x300040, 0x8000, Const, null),   // run address below flash: placed at load address only
                                  (".printf", 0x300080, 0x300080, Printf, null))); // never flashed
            var image = mce.GetFirmwareImage();
            Assert.Equal(1024, mce.GetImageSize());
            // Word address 0x300010 is byte offset 32, so .text fills row 0 from column 32 to 37
            // with each word's bytes swapped. The bytes on either side stay erased.
            Assert.Equal(new byte[] { 0xFF, 0x22, 0x11, 0x44, 0x33, 0x66, 0x55, 0xFF }, Enumerable.Range(31, 8).Select(j => image[0, j]));
            Assert.Equal(new byte[] { 0x88, 0x77, 0xAA, 0x99, 0xFF }, Enumerable.Range(0, 5).Select(j => image[2, j]));
            // With 64-byte rows, word 0x300080 falls in row 4, which stays 0xFF.
            Assert.All(Enumerable.Range(0, 64), j => Assert.Equal(0xFF, image[4, j]));
            // Sum of the big-endian words; the 32763 unused words are 0xFFFF (= -1 mod 2^16).
            Assert.Equal(unchecked((ushort)(0x2211 + 0x4433 + 0x6655 + 0x8877 + 0xAA99 - 32763)), mce.GetImageChecksum());
        }

        [Fact]
        public void ASectionCutShortByTheFileEndLeavesItsFlashErased()
        {
            var mce = new MCEFileDownload();
            var file = Coff((".text", 0x300010, 0x300010, Text, null));
            // Dropping the last two bytes leaves .text one word short of its declared three.
            mce.ParseMCEFile(file.Take(file.Length - 2).ToArray());
            Assert.All(Enumerable.Range(32, 6), j => Assert.Equal(0xFF, mce.GetFirmwareImage()[0, j]));
        }

        [Fact]
        public void SectionWithRelocationEntriesStillParses()
        {
            var mce = new MCEFileDownload();
            // Ten relocation bytes make one entry.
            mce.ParseMCEFile(Coff((".text", 0x300000, 0x300000, Text, new byte[10])));
            // The first flash byte is the high byte of the first word, because the words are
            // byte-swapped.
            Assert.Equal(0x22, mce.ptrFlash[0]);
        }
    }
}
