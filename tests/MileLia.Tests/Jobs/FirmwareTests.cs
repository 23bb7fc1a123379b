/*
 * Runs the display and motor-controller (MCE) firmware jobs end to end against the simulated tool,
 * and checks the display image parser on its own. Each UI test builds a package, either an Intel
 * HEX text from Hex or a COFF file from Coff, and writes it under the app's Firmware folder. It
 * then opens the firmware list, confirms an update and compares the tool's request log with the
 * expected sequence. FirmwareRequests cuts that log at the first request for page 3000, so a test
 * that expects nothing from that page on asserts an empty list. Connected, OpenFirmware, Hex,
 * Image, Coff, Put and FirmwareRequests are internal static because the cloud, parser and
 * failing-MCE classes below reuse them.
 */
using System.Text;
using MileLia.BusinessLogic;
using MileLia.Host.Tool;
using MileLia.Tests.Cloud;
using static MileLia.Droid.Utilities.Constants;

namespace MileLia.Tests.Jobs
{
    /// <summary>
    /// Display and motor-controller (MCE) firmware updates from a package on the phone, from the app's
    /// start with the simulated tool attached.
    /// </summary>
    public class FirmwareTests
    {
        /// <summary>
        /// Final message of a display update; both display update tests wait on it for up to 60 s.
        /// </summary>
        const string DisplayDone = "The display firmware was updated successfully.";

        /// <summary>Home with the tool attached and read (the tool's versions set first, as it reports them).</summary>
        internal static App Connected(string display = null, string motor = null)
        {
            // App.Home leaves no tool attached, so the versions are set on the simulated tool
            // before Connect and are the ones the app reads.
            var app = App.Home();
            if (display != null) app.Tool.DisplayVersion = display;
            if (motor != null) app.Tool.MotorVersion = motor;
            app.Connect();
            return app;
        }

        /// <summary>Drawer → Diagnostics → Firmware management → the display or MCE tile.</summary>
        internal static void OpenFirmware(App app, string tile)
        {
            app.Menu("qx_tool_diagnostics");
            app.Tap("firmware_management");
            app.Tap(tile);
        }

        /// <summary>
        /// An Intel HEX image as the parser wants it (CRLF lines): an 04 record (base 0x800 in the app's
        /// reading), 16-byte data records from `address`, the end record.
        /// </summary>
        internal static byte[] Hex(int address, byte[] data)
        {
            static string Record(int addr, int type, byte[] b)
            {
                // Builds one Intel HEX record: byte count, address high byte, address low byte,
                // record type, then the data bytes. Only the low 16 address bits go in, because
                // the base comes from the 04 record.
                var r = new[] { (byte)b.Length, (byte)(addr >> 8), (byte)addr, (byte)type }.Concat(b).ToArray();
                // The checksum is the two's complement of the byte sum. For Record(0, 4, {0x08,
                // 0x00}) the bytes 02 00 00 04 08 00 sum to 0x0E, so the record is
                // ":020000040800F2".
                return ":" + Convert.ToHexString(r) + ((byte)-r.Sum(x => x)).ToString("X2") + "\r\n";
            }
            var text = new StringBuilder(Record(0, 4, new byte[] { 0x08, 0x00 }));
            // Splits the data into 16-byte records at address, address+16 and so on. The 64-byte
            // Image gives four records, and a length that is not a multiple of 16 gives a shorter
            // last record.
            for (int i = 0; i < data.Length; i += 16) text.Append(Record(address + i, 0, data.Skip(i).Take(16).ToArray()));
            // The end record has type 01 and no data, so it always reads ":00000001FF". The text
            // goes out as ASCII bytes, ready to be written as a file.
            return Encoding.ASCII.GetBytes(text.Append(Record(0, 1, new byte[0])).ToString());
        }

        /// <summary>
        /// The bytes are 1 to 64, so they are all nonzero and sum to 2080. The checksum test below
        /// relies on that sum.
        /// </summary>
        internal static readonly byte[] Image = Enumerable.Range(1, 64).Select(i => (byte)i).ToArray();

        /// <summary>A TI COFF `.out` with one `.text` section per (word address, bytes).</summary>
        internal static byte[] Coff(params (uint address, byte[] data)[] sections) =>
            MCEFileDownloadTests.Coff(sections.Select(s => (".text", s.address, s.address, s.data, (byte[])null)).ToArray());

        internal static void Put(string file, byte[] content)
        {
            // Creates the package's folders first, since File.WriteAllBytes does not create
            // missing directories.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, content);
        }

        /// <summary>
        /// Paths are relative to the Firmware folder on the simulated SD card. The Display or MCE
        /// folder decides which tile lists the package.
        /// </summary>
        static void Package(App app, string path, byte[] content) => Put(app.Sdcard("MileLia/Firmware/" + path), content);

        /// <summary>The (command, page or op) of each firmware request, from the first image start packet.</summary>
        internal static List<(byte, int)> FirmwareRequests(SimulatedTool tool) =>
            tool.Requests.SkipWhile(r => r.Page != 3000).Select(r => (r.Command, r.Command == 0x87 ? r.Op : r.Page)).ToList();

        /// <summary>Picks the first package of the open list, presses Update and confirms (no passcode).</summary>
        static void PickAndConfirm(App app, string question)
        {
            // Taps the first radio button, which is the first package listed. Tests that change
            // which package should be picked delete the earlier folder first.
            app.Tap("radio_button");
            app.Tap("btnUpdateFirmware");
            app.WaitFor(question);
            app.Tap("dialog_blue_btn_ok");
        }

        [Fact]
        public void DisplayFirmwareFromAFileWritesAndReadsBackEveryRowThenTheCheckPacketAndTheExecute()
        {
            using var app = Connected();
            Package(app, "Downloads/Display/Display 3.2.0.0/qx_irdisplay.hex", Hex(0x1000, Image));
            OpenFirmware(app, "display_frame");
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            // WaitFor returns the screen it matched, so the success dialog's text can be checked
            // as well.
            Assert.Contains("Success", app.WaitFor(DisplayDone, 60000));

            // The check packet on page 3000 is written and read back once before the rows and once
            // after them.
            var expected = new List<(byte, int)> { (0x86, 3000), (0x85, 3000) };
            // Rows 3001 to 4504 are 1504 writes, each followed by a read of the same page. The
            // count matches the 1504 pages the parser gives a display image.
            for (int row = 3001; row <= 4504; row++) expected.AddRange(new (byte, int)[] { (0x86, row), (0x85, row) });
            // The sequence ends with one 0x87 request whose op is 0x8B.
            expected.AddRange(new (byte, int)[] { (0x86, 3000), (0x85, 3000), (0x87, 0x8B) });
            Assert.Equal(expected, FirmwareRequests(app.Tool));
            Assert.Equal(Image, app.Tool.Page(3001));
            byte[] check = app.Tool.Page(3000);
            // Compares bytes 0–3 and 20–21 of the check packet. Bytes 20–21 are 0xE0 0x05, which
            // is 0x05E0 = 1504 read low byte first, the row count. The bootloader test below finds
            // 64 there instead.
            Assert.Equal(new byte[] { 0x04, 0x33, 0x32, 0x35, 0xE0, 0x05 }, check.Take(4).Concat(check.Skip(20).Take(2)));
            Assert.True(app.Tool.FirmwareVerdicts.Single().Accepted);
            Assert.Equal("3.1.0.1", app.Tool.DisplayVersion);

            // Re-plugged at home, the tool's active configuration is read with its reverse page once. The Configuration
            // screen reads its block again on its start and on the return from Tool info; those reads end on the display
            // screen opened at once, which then asks for no page again, and a second update ends.
            app.WaitFor("Activity: FirmwareDisplayActivity", 20000);
            app.Back();
            app.Back();
            // Only requests made after this point are counted, so the reads from the update itself
            // are left out.
            int from = app.Tool.Requests.Count;
            app.Detach();
            app.Connect();
            // The re-plug must read page 109 exactly once.
            Assert.Equal(1, app.Tool.Requests.Skip(from).Count(r => r.Page == 109));
            app.Menu("tool_settings");
            app.Menu("action_Toolinfo");
            app.WaitFor("Activity: ToolInfoActivity");
            app.Back();
            OpenFirmware(app, "display_frame");
            app.Quiet(1000);
            // The request count is taken after the quiet period and compared again 1.5 s later.
            // Any page the opened display screen asks for in that span fails the assert.
            int asked = app.Tool.Requests.Count;
            app.Wait(1500);
            Assert.Equal(asked, app.Tool.Requests.Count);
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            app.WaitFor(DisplayDone, 60000);
        }

        [Fact]
        public void At3000TheDisplayImageWaitsForTheBootloaderWhichIsFlashedAndExecutedOnItsOwn()
        {
            using var app = Connected(display: "3.0.0.0");
            Package(app, "Downloads/Display/Display 3.2.0.0/qx_irdisplay.hex", Hex(0x1000, Image));
            OpenFirmware(app, "display_frame");
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            app.WaitFor("Please download the bootloader file first.");
            // Nothing from page 3000 on was sent, so the refusal happened before the upload
            // started.
            Assert.Empty(FirmwareRequests(app.Tool));

            app.Tap("dialog_blue_btn_ok");
            app.Back();
            // Deletes the display package so that the bootloader is the first entry in the list.
            Directory.Delete(app.Sdcard("MileLia/Firmware/Downloads/Display/Display 3.2.0.0"), true);
            Package(app, "Downloads/Display/bootloader/bootloader.hex", Hex(0x0000, Image));
            app.Tap("display_frame");
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            app.WaitFor(DisplayDone, 30000);
            var sent = FirmwareRequests(app.Tool);
            // Exactly 64 row writes are expected, one for each bootloader page, instead of 1504.
            Assert.Equal(64, sent.Count(r => r.Item1 == 0x86 && r.Item2 > 3000));
            // The bootloader's upload ends on op 0x25, where the display image's upload ended on
            // 0x8B.
            Assert.Equal((0x87, 0x25), sent.Last());
            byte[] check = app.Tool.Page(3000);
            // Byte 0 is 0x06 here instead of the display's 0x04, and bytes 20–21 hold 64, 0, that
            // is, 64 pages.
            Assert.Equal(new byte[] { 0x06, 0x33, 0x32, 0x35, 64, 0 }, check.Take(4).Concat(check.Skip(20).Take(2)));
            Assert.Equal(("Bootloader", true), app.Tool.FirmwareVerdicts.Select(v => (v.Kind, v.Accepted)).Single());
        }

        [Fact]
        public void From31TheBootloaderIsNotFlashedAsADisplayImage()
        {
            // With Connected's default versions, the bootloader package is refused before any
            // firmware request is sent.
            using var app = Connected();
            Package(app, "Downloads/Display/bootloader/bootloader.hex", Hex(0x0000, Image));
            OpenFirmware(app, "display_frame");
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            app.WaitFor("The bootloader file is already installed on the tool.");
            Assert.Empty(FirmwareRequests(app.Tool));
        }

        [Fact]
        public void Below3TheDisplayImageIsRefusedAndTheTempImageIsFlashedFirst()
        {
            using var app = Connected(display: "2.1.1.0", motor: "2.0.0.1");
            Package(app, "Downloads/Display/Display 3.2.0.0/qx_irdisplay.hex", Hex(0x1000, Image));
            OpenFirmware(app, "display_frame");
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            app.WaitFor("The motor software is older than required by the tool display software: 2.1.1.0 is required");
            Assert.Empty(FirmwareRequests(app.Tool));

            app.Tap("dialog_blue_btn_ok");
            app.Back();
            Directory.Delete(app.Sdcard("MileLia/Firmware/Downloads/Display/Display 3.2.0.0"), true);
            // The temp package is laid out like a display image, at 0x1000.
            Package(app, "Downloads/Display/temp/temp.hex", Hex(0x1000, Image));
            app.Tap("display_frame");
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            app.WaitFor("Activity: ProgressBarActivity");
            // The test waits only until row 3002 is written and does not wait for the whole
            // upload. The first five requests and the first row are enough to show that the temp
            // image is flashed.
            app.Until(() => FirmwareRequests(app.Tool).Contains((0x86, 3002)));
            Assert.Equal(new (byte, int)[] { (0x86, 3000), (0x85, 3000), (0x86, 3001), (0x85, 3001), (0x86, 3002) }, FirmwareRequests(app.Tool).Take(5));
            Assert.Equal(Image, app.Tool.Page(3001));
        }

        [Fact]
        public void AnImageCorruptedInTheToolIsRefusedAtTheExecute()
        {
            using var app = Connected(display: "3.0.0.0");
            // The 20 ms reply delay leaves time to overwrite page 3001 in the tool after its
            // read-back and before the execute.
            app.Tool.ReplyDelayMs = 20;
            Package(app, "Downloads/Display/bootloader/bootloader.hex", Hex(0x0000, Image));
            OpenFirmware(app, "display_frame");
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            app.Until(() => FirmwareRequests(app.Tool).Contains((0x85, 3001)));
            // Zeroing the row inside the tool makes the tool's own checksum fail when the image is
            // executed.
            app.Tool.SetPage(3001, new byte[64]);
            app.Until(() => app.Tool.FirmwareVerdicts.Count > 0);
            var verdict = app.Tool.FirmwareVerdicts.Single();
            Assert.False(verdict.Accepted);
            Assert.StartsWith("checksum", verdict.Reason);
            // The execute still goes out last, so the refusal comes from the tool's verdict and
            // not from the app.
            Assert.Equal((0x87, 0x25), FirmwareRequests(app.Tool).Last());
        }

        [Fact]
        public void UpdateAsksNoPasscodeAndIsRefusedWithoutAToolAndAControllerAt0000AsksForAReset()
        {
            // No Connect call is made, so the update starts without a tool.
            using var app = App.Home();
            Package(app, "Downloads/MCE/MCE 1.3.0.0/qx_mce.out", Coff((0x300020, Image)));
            OpenFirmware(app, "mce_frame");
            app.Tap("radio_button");
            app.Tap("btnUpdateFirmware");
            var confirm = app.WaitFor("Do you want to upload the firmware?");
            // The confirm dialog has no EditText, which shows that no passcode is asked.
            Assert.DoesNotContain("EditText", confirm);
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("The cable is disconnected. Please connect the tool.");
            app.Tap("dialog_blue_btn_ok");
            app.Back();
            app.Back();
            // The request log is empty: being refused for a missing cable sent nothing.
            Assert.Empty(app.Tool.Requests);

            app.Tool.MotorVersion = "0.0.0.0";
            app.Menu("tool_settings");
            app.Connect();
            OpenFirmware(app, "mce_frame");
            app.WaitFor("Please reset the controller.");
            app.Tap("btnYes");
            // The prompt comes back after Yes while the tool still reports 0.0.0.0.
            app.Wait(400);
            app.WaitFor("Please reset the controller.");
            app.Tool.MotorVersion = "1.2.0.0";
            // The app re-reads the version 150 ms after OK and checks it at 200 ms; the prompt comes back until it has.
            for (int i = 0; i < 5 && app.Screen().Contains("Please reset the controller."); i++)
            {
                app.Tap("btnYes");
                app.Wait(400);
            }
            var screen = app.WaitFor("txtMCEversiontxt TextView \"v1.2.0.0\"");
            Assert.DoesNotContain("Please reset the controller.", screen);
        }

        [Fact]
        public void MceFirmwareFromAFileGoesOutAsPageOneWritesAndIsInstalledOnTheUsersConfirm()
        {
            using var app = Connected();
            // The first block holds bytes 0..63 and the last block holds 0x80..0xBF, so the final
            // contents of page 1 show which block went last.
            byte[] first = Enumerable.Range(0, 64).Select(i => (byte)i).ToArray(), last = Enumerable.Range(0, 64).Select(i => (byte)(0x80 + i)).ToArray();
            Package(app, "Downloads/MCE/MCE 1.3.0.0/qx_mce.out", Coff((0x300020, first), (0x307FE0, last)));
            OpenFirmware(app, "mce_frame");
            PickAndConfirm(app, "Do you want to upload the firmware?");
            app.WaitFor("Activity: ProgressBarActivity");
            app.WaitFor("Please pull the trigger to wake up the tool and press Ok.", 150000);
            // The request for page 3062 marks the start of the MCE upload in the log.
            var sent = app.Tool.Requests.SkipWhile(r => r.Page != 3062).ToList();
            // Every image block goes to page 1; the image's two sections give 1023 such writes.
            Assert.Equal(1023, sent.Count(r => r.Command == 0x86 && r.Page == 1));
            // Before the user confirms, the 0x87 ops are 0x8A with values 0 and 1, then 0x25 with
            // value 0.
            Assert.Equal(new (int, int)[] { (0x8A, 0), (0x8A, 1), (0x25, 0) }, sent.Where(r => r.Command == 0x87).Select(r => (r.Op, r.Value)));
            // Each write replaces page 1, so it ends up holding the last block.
            Assert.Equal(last, app.Tool.Page(1));
            // No verdict is recorded until the user confirms the wake prompt.
            Assert.Empty(app.Tool.FirmwareVerdicts);
            app.Tap("dialog_blue_btn_ok");
            Assert.Contains("The motor firmware was updated successfully.", app.WaitFor("Success"));
            app.Until(() => app.Tool.FirmwareVerdicts.Count > 0);                  // the app shows success before the commit goes out
            Assert.True(app.Tool.FirmwareVerdicts.Single().Accepted);
            Assert.Equal("1.2.0.1", app.Tool.MotorVersion);
        }
    }

    /// <summary>
    /// Firmware from the help centre: the Cloud tabs list the articles of their label for a signed-in
    /// user, a tap downloads the attachment, and Update installs it.
    /// </summary>
    public class FirmwareCloudTests : CloudTest
    {
        public FirmwareCloudTests()
        {
            // Each package is written under a label folder in Dir, one folder per article.
            FirmwareTests.Put(Path.Combine(Dir, "TagStart_DisplayFirmware_TagEnd/display 3.2.0.0/qx_irdisplay.hex"), FirmwareTests.Hex(0x1000, FirmwareTests.Image));
            // A second attachment in the same article; the display test checks that it is
            // downloaded too.
            FirmwareTests.Put(Path.Combine(Dir, "TagStart_DisplayFirmware_TagEnd/display 3.2.0.0/readme.txt"), "notes"u8.ToArray());
            FirmwareTests.Put(Path.Combine(Dir, "TagStart_MCEFirmware_TagEnd/mce 1.3.0.0/qx_mce.out"), FirmwareTests.Coff((0x300020, FirmwareTests.Image)));
            // The files are in place before Start is called with the folder.
            Start(Dir, null);
        }

        /// <summary>
        /// The tile's Cloud tab with no stored user asks to sign in; its OK opens Login, and back on the
        /// tab the signed-in user's articles are listed; the article is downloaded.
        /// </summary>
        async Task<App> Downloaded(string tile, string tabs, string prompt, string article)
        {
            // The account has to exist before SignIn below uses its address.
            await Account("Ann", "ann@x.test");
            var app = FirmwareTests.Connected();
            FirmwareTests.OpenFirmware(app, tile);
            // Selects tab index 1 of the tile's tab bar. The MCE screen uses "tabs" and the
            // display screen uses "tabs_v2".
            app.Item(tabs, 1);
            app.WaitFor(prompt);
            app.Tap("dialog_blue_btn_ok");
            SignIn(app, "ann@x.test");
            app.WaitFor("Activity: UserDetailsActivity");
            // The login dialog stays up until the profile has loaded, as a user sees it.
            app.WaitGone("Dialog:");
            app.Back();
            app.WaitFor(article);
            app.Tap("imgDownload");
            // The download is complete once its dialog has gone.
            app.WaitGone("Dialog:");
            return app;
        }

        [Fact]
        public async Task MceCloudTabAsksToSignInThenListsDownloadsAndStartsTheInstall()
        {
            using var app = await Downloaded("mce_frame", "tabs", "Please log in to download files from the cloud.", "mce 1.3.0.0");
            // The attachment is stored byte for byte under Firmware/Cloud/MCE/<article name>.
            Assert.Equal(FirmwareTests.Coff((0x300020, FirmwareTests.Image)), File.ReadAllBytes(app.Sdcard("MileLia/Firmware/Cloud/MCE/mce 1.3.0.0/qx_mce.out")));
            app.Tap("radio_button");
            app.Tap("btnUpdateCMCE");
            app.WaitFor("Please check the tool faceplate.");
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("Activity: ProgressBarActivity");
            // Waits for a second page-1 write, so the first three requests from 3062 on are all in
            // the log.
            app.Until(() => app.Tool.Requests.Count(r => r.Page == 1) >= 2);
            var sent = app.Tool.Requests.SkipWhile(r => r.Page != 3062).Take(3).Select(r => (r.Command, r.Page, r.Op)).ToList();
            // Requests carry -1 in whichever of Page and Op does not apply. The sequence is the
            // 3062 write, op 0x8A, then the first page-1 write.
            Assert.Equal(new (byte, int, int)[] { (0x86, 3062, -1), (0x87, -1, 0x8A), (0x86, 1, -1) }, sent);
        }

        [Fact]
        public async Task UnpluggingTheToolClosesTheMceScreenAfterSigningIn()
        {
            using var app = await Downloaded("mce_frame", "tabs", "Please log in to download files from the cloud.", "mce 1.3.0.0");
            app.Detach();
            // Detaching while the MCE screen is open closes it.
            app.WaitGone("Activity: FirmwareMCEActivity");
        }

        [Fact]
        public async Task DisplayCloudTabAsksToSignInThenListsDownloadsAndStartsTheInstall()
        {
            using var app = await Downloaded("display_frame", "tabs_v2", "Please log in to download display files from the cloud.", "display 3.2.0.0");
            Assert.Equal(FirmwareTests.Hex(0x1000, FirmwareTests.Image), File.ReadAllBytes(app.Sdcard("MileLia/Firmware/Cloud/Display/display 3.2.0.0/qx_irdisplay.hex")));
            // Every attachment of the article is downloaded, not only the firmware file.
            Assert.Equal("notes", File.ReadAllText(app.Sdcard("MileLia/Firmware/Cloud/Display/display 3.2.0.0/readme.txt")));
            app.Tap("radio_button");
            app.Tap("btnUpdate");
            app.WaitFor("Firmware updates are recommended. Do you want to continue?");
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("Activity: ProgressBarActivity");
            app.Until(() => FirmwareTests.FirmwareRequests(app.Tool).Contains((0x86, 3002)));
            Assert.Equal(FirmwareTests.Image, app.Tool.Page(3001));
        }
    }

    /// <summary>The display image as DisplayFirmwareManager pages it and sums it.</summary>
    public class DisplayFirmwareManagerTests
    {
        /// <summary>
        /// Copies row `row` of the parsed image's 2-D buffer, 64 bytes.
        /// </summary>
        static byte[] Row(DisplayFirmwareManager image, int row) => Enumerable.Range(0, 64).Select(j => image.FlashImageIDData[row, j]).ToArray();

        [Theory]
        [InlineData(FirmwareTypes.Display, 0x1000, 1504)]
        [InlineData(FirmwareTypes.Temp, 0x1000, 1504)]
        [InlineData(FirmwareTypes.BootLoader, 0x0000, 64)]
        public void DisplayAndTempImagesAre1504PagesFrom08001000TheBootloader64From08000000SummedFromTheFillByteBeforeToTheByteBeforeTheLast(FirmwareTypes type, int address, int pages)
        {
            // The parser takes the HEX text as a string together with the firmware type, which
            // sets the page count.
            var image = new DisplayFirmwareManager(Encoding.ASCII.GetString(FirmwareTests.Hex(address, FirmwareTests.Image)), type);
            Assert.Equal(pages, image.FlashNoOfPages);
            Assert.Equal(FirmwareTests.Image, Row(image, 0));
            // Pages that no record touches stay 0xFF, as the last page shows.
            Assert.All(Row(image, pages - 1), b => Assert.Equal(0xFF, b));
            // The sum is the fill byte before the image (0xFF), plus row 0 (1+…+64 = 2080), plus
            // 0xFF for each remaining byte, minus the last byte (0xFF). For 64 pages that is 2080
            // + 0xFF × 4032 = 1030240, low 16 bits 0xB860.
            int sum = 0xFF + 2080 + 0xFF * (pages * 64 - 64) - 0xFF;
            // Only the low 16 bits are kept, low byte first: 64 pages give { 0x60, 0xB8 } and 1504
            // pages give { 0x60, 0x50 }.
            Assert.Equal(new[] { (byte)sum, (byte)(sum >> 8) }, image.DisplayFirmwareCheckSum);
        }

        [Fact]
        public void LinesEndingInLfAloneGiveTheSameImage()
        {
            // Replaces every CRLF with a lone LF; the parsed row must not change.
            string lf = Encoding.ASCII.GetString(FirmwareTests.Hex(0x1000, FirmwareTests.Image)).Replace("\r\n", "\n");
            Assert.Equal(FirmwareTests.Image, Row(new DisplayFirmwareManager(lf, FirmwareTypes.Display), 0));
        }

        [Fact]
        public void ARecordRunningPastTheBufferEndKeepsItsBytesInsideAndTheImageIsStillPagedAndSummed()
        {
            byte[] data = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            // 64 bootloader pages × 64 bytes end at 0x1000, so a 16-byte record at 0x0FF8 fits
            // only its first 8 bytes.
            var image = new DisplayFirmwareManager(Encoding.ASCII.GetString(FirmwareTests.Hex(0x0FF8, data)), FirmwareTypes.BootLoader);
            Assert.Equal(64, image.FlashNoOfPages);
            // Those 8 bytes land in bytes 56–63 of row 63, and the bytes that overflow are
            // dropped.
            Assert.Equal(data.Take(8), Row(image, 63).Skip(56));
            Assert.NotNull(image.DisplayFirmwareCheckSum);
        }
    }

    /// <summary>An MCE upload that fails while its pages go out.</summary>
    public class FailingMceFirmwareTests
    {
        [Fact]
        public void AnMceUploadThatFailsWhileSendingItsPagesIsReportedAndGoesNoFurther()
        {
            using var app = FirmwareTests.Connected();
            // The image's last 64-byte block is all zero; sending such trailing blocks fails.
            FirmwareTests.Put(app.Sdcard("MileLia/Firmware/Downloads/MCE/MCE 1.3.0.0/qx_mce.out"), FirmwareTests.Coff((0x300020, FirmwareTests.Image), (0x307FE0, new byte[64])));
            FirmwareTests.OpenFirmware(app, "mce_frame");
            app.Tap("radio_button");
            app.Tap("btnUpdateFirmware");
            app.WaitFor("Do you want to upload the firmware?");
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("Activity: ProgressBarActivity");
            app.WaitFor("Write failed", 150000);
            var sent = app.Tool.Requests.SkipWhile(r => r.Page != 3062).ToList();
            // Only the first 0x8A op (value 0) went out: the failure stopped the upload before the
            // second op and the 0x25.
            Assert.Equal(new (int, int)[] { (0x8A, 0) }, sent.Where(r => r.Command == 0x87).Select(r => (r.Op, r.Value)));
            app.Tap("dialog_blue_btn_ok");
            app.WaitGone("Activity: ProgressBarActivity");
        }
    }
}
