using System.Net;
using System.Net.Sockets;
using System.Text;
using HelpDesk;
using MileLia.BusinessLogic;
using MileLia.Host.Tool;
using MileLia.Model;
using MileLia.Services;
using static MileLia.Droid.Utilities.Constants;

namespace MileLia.Tests.Jobs
{
    /// <summary>
    /// Display and motor-controller (MCE) firmware updates from a package on the phone, from the app's
    /// start with the simulated tool attached.
    /// </summary>
    public class FirmwareTests
    {
        const string DisplayDone = "The display firmware was updated successfully.";

        internal static App Home()
        {
            var app = new App();
            app.WaitFor("LegalScreenActivity");
            app.Tap("btn_license_continue");
            app.Tap("BtnNext");
            return app;
        }

        /// <summary>Home with the tool attached and read (the tool's versions set first, as it reports them).</summary>
        internal static App Connected(string display = null, string motor = null)
        {
            var app = Home();
            if (display != null) app.Tool.DisplayVersion = display;
            if (motor != null) app.Tool.MotorVersion = motor;
            AttachAndRead(app);
            return app;
        }

        /// <summary>Attaches the tool on the home screen; its connect walk has ended when the tool has had no request for a second.</summary>
        static void AttachAndRead(App app)
        {
            app.Attach();
            app.WaitFor("QXXAP1020E01");
            for (int count = -1, waited = 0; count != app.Tool.Requests.Count && waited < 20000; waited += 1000)
            {
                count = app.Tool.Requests.Count;
                app.Wait(1000);
            }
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
                var r = new[] { (byte)b.Length, (byte)(addr >> 8), (byte)addr, (byte)type }.Concat(b).ToArray();
                return ":" + Convert.ToHexString(r) + ((byte)-r.Sum(x => x)).ToString("X2") + "\r\n";
            }
            var text = new StringBuilder(Record(0, 4, new byte[] { 0x08, 0x00 }));
            for (int i = 0; i < data.Length; i += 16) text.Append(Record(address + i, 0, data.Skip(i).Take(16).ToArray()));
            return Encoding.ASCII.GetBytes(text.Append(Record(0, 1, new byte[0])).ToString());
        }

        internal static readonly byte[] Image = Enumerable.Range(1, 64).Select(i => (byte)i).ToArray();

        /// <summary>
        /// A small TI COFF `.out` (22-byte header, no optional header, 48-byte section headers, 16-bit
        /// words) with one section per (word address, bytes).
        /// </summary>
        internal static byte[] Coff(params (uint address, byte[] data)[] sections)
        {
            var file = new byte[22].ToList();
            file[2] = (byte)sections.Length;
            int raw = 22 + 48 * sections.Length;
            foreach (var (address, data) in sections)
            {
                var header = new byte[48];
                Encoding.ASCII.GetBytes(".text").CopyTo(header, 0);
                BitConverter.GetBytes(address).CopyTo(header, 8);
                BitConverter.GetBytes(address).CopyTo(header, 12);
                BitConverter.GetBytes(data.Length / 2).CopyTo(header, 16);
                BitConverter.GetBytes(raw).CopyTo(header, 20);
                file.AddRange(header);
                raw += data.Length;
            }
            foreach (var (_, data) in sections) file.AddRange(data);
            return file.ToArray();
        }

        static void Package(App app, string path, byte[] content)
        {
            string file = app.Sdcard("MileLia/Firmware/" + path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, content);
        }

        /// <summary>The (command, page or op) of each firmware request, from the first image start packet.</summary>
        internal static List<(byte, int)> FirmwareRequests(SimulatedTool tool) =>
            tool.Requests.SkipWhile(r => r.Page != 3000).Select(r => (r.Command, r.Command == 0x87 ? r.Op : r.Page)).ToList();

        /// <summary>Picks the first package of the open list, presses Update and confirms (no passcode).</summary>
        static void PickAndConfirm(App app, string question)
        {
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
            Assert.Contains("Success", app.WaitFor(DisplayDone, 60000));

            var expected = new List<(byte, int)> { (0x86, 3000), (0x85, 3000) };
            for (int row = 3001; row <= 4504; row++) expected.AddRange(new (byte, int)[] { (0x86, row), (0x85, row) });
            expected.AddRange(new (byte, int)[] { (0x86, 3000), (0x85, 3000), (0x87, 0x8B) });
            Assert.Equal(expected, FirmwareRequests(app.Tool));
            Assert.Equal(Image, app.Tool.Page(3001));
            byte[] check = app.Tool.Page(3000);
            Assert.Equal(new byte[] { 0x04, 0x33, 0x32, 0x35, 0xE0, 0x05 }, check.Take(4).Concat(check.Skip(20).Take(2)));
            Assert.True(app.Tool.FirmwareVerdicts.Single().Accepted);
            Assert.Equal("3.1.0.1", app.Tool.DisplayVersion);
        }

        [Fact]
        public void At3000TheDisplayImageWaitsForTheBootloaderWhichIsFlashedAndExecutedOnItsOwn()
        {
            using var app = Connected(display: "3.0.0.0");
            Package(app, "Downloads/Display/Display 3.2.0.0/qx_irdisplay.hex", Hex(0x1000, Image));
            OpenFirmware(app, "display_frame");
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            app.WaitFor("Please download the bootloader file first.");
            Assert.Empty(FirmwareRequests(app.Tool));

            app.Tap("dialog_blue_btn_ok");
            app.Back();
            Directory.Delete(app.Sdcard("MileLia/Firmware/Downloads/Display/Display 3.2.0.0"), true);
            Package(app, "Downloads/Display/bootloader/bootloader.hex", Hex(0x0000, Image));
            app.Tap("display_frame");
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            app.WaitFor(DisplayDone, 30000);
            var sent = FirmwareRequests(app.Tool);
            Assert.Equal(64, sent.Count(r => r.Item1 == 0x86 && r.Item2 > 3000));
            Assert.Equal((0x87, 0x25), sent.Last());
            byte[] check = app.Tool.Page(3000);
            Assert.Equal(new byte[] { 0x06, 0x33, 0x32, 0x35, 64, 0 }, check.Take(4).Concat(check.Skip(20).Take(2)));
            Assert.Equal(("Bootloader", true), app.Tool.FirmwareVerdicts.Select(v => (v.Kind, v.Accepted)).Single());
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
            Package(app, "Downloads/Display/temp/temp.hex", Hex(0x1000, Image));
            app.Tap("display_frame");
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            app.WaitFor("Activity: ProgressBarActivity");
            for (int waited = 0; !FirmwareRequests(app.Tool).Contains((0x86, 3002)) && waited < 10000; waited += 100) app.Wait(100);
            Assert.Equal(new (byte, int)[] { (0x86, 3000), (0x85, 3000), (0x86, 3001), (0x85, 3001), (0x86, 3002) }, FirmwareRequests(app.Tool).Take(5));
            Assert.Equal(Image, app.Tool.Page(3001));
        }

        [Fact]
        public void AnImageCorruptedInTheToolIsRefusedAtTheExecute()
        {
            using var app = Connected(display: "3.0.0.0");
            app.Tool.ReplyDelayMs = 20;
            Package(app, "Downloads/Display/bootloader/bootloader.hex", Hex(0x0000, Image));
            OpenFirmware(app, "display_frame");
            PickAndConfirm(app, "Do you want to upload the new display firmware?");
            for (int waited = 0; !FirmwareRequests(app.Tool).Contains((0x85, 3001)) && waited < 10000; waited += 50) app.Wait(50);
            app.Tool.SetPage(3001, new byte[64]);
            for (int waited = 0; app.Tool.FirmwareVerdicts.Count == 0 && waited < 10000; waited += 100) app.Wait(100);
            var verdict = app.Tool.FirmwareVerdicts.Single();
            Assert.False(verdict.Accepted);
            Assert.StartsWith("checksum", verdict.Reason);
            Assert.Equal((0x87, 0x25), FirmwareRequests(app.Tool).Last());
        }

        [Fact]
        public void UpdateAsksNoPasscodeAndIsRefusedWithoutAToolAndAControllerAt0000AsksForAReset()
        {
            using var app = Home();
            Package(app, "Downloads/MCE/MCE 1.3.0.0/qx_mce.out", Coff((0x300020, Image)));
            OpenFirmware(app, "mce_frame");
            app.Tap("radio_button");
            app.Tap("btnUpdateFirmware");
            var confirm = app.WaitFor("Do you want to upload the firmware?");
            Assert.DoesNotContain("EditText", confirm);
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("The cable is disconnected. Please connect the tool.");
            app.Tap("dialog_blue_btn_ok");
            app.Back();
            app.Back();
            Assert.Empty(app.Tool.Requests);

            app.Tool.MotorVersion = "0.0.0.0";
            app.Menu("tool_settings");
            AttachAndRead(app);
            OpenFirmware(app, "mce_frame");
            app.WaitFor("Please reset the controller.");
            app.Tap("btnYes");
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
            byte[] first = Enumerable.Range(0, 64).Select(i => (byte)i).ToArray(), last = Enumerable.Range(0, 64).Select(i => (byte)(0x80 + i)).ToArray();
            Package(app, "Downloads/MCE/MCE 1.3.0.0/qx_mce.out", Coff((0x300020, first), (0x307FE0, last)));
            OpenFirmware(app, "mce_frame");
            PickAndConfirm(app, "Do you want to upload the firmware?");
            app.WaitFor("Activity: ProgressBarActivity");
            app.WaitFor("Please pull the trigger to wake up the tool and press Ok.", 150000);
            var sent = app.Tool.Requests.SkipWhile(r => r.Page != 3062).ToList();
            Assert.Equal(1023, sent.Count(r => r.Command == 0x86 && r.Page == 1));
            Assert.Equal(new (int, int)[] { (0x8A, 0), (0x8A, 1), (0x25, 0) }, sent.Where(r => r.Command == 0x87).Select(r => (r.Op, r.Value)));
            Assert.Equal(last, app.Tool.Page(1));
            Assert.Empty(app.Tool.FirmwareVerdicts);
            app.Tap("dialog_blue_btn_ok");
            Assert.Contains("The motor firmware was updated successfully.", app.WaitFor("Success"));
            Assert.True(app.Tool.FirmwareVerdicts.Single().Accepted);
            Assert.Equal("1.2.0.1", app.Tool.MotorVersion);
        }
    }

    /// <summary>
    /// Firmware from the help centre: the Cloud tabs list the articles of their label for a signed-in
    /// user, a tap downloads the attachment, and Update installs it.
    /// </summary>
    [Collection("Cloud")]
    public class FirmwareCloudTests : IDisposable
    {
        const string Password = "Secret1@";
        readonly string dir = Directory.CreateTempSubdirectory("firmware-cloud").FullName;
        readonly HelpDeskServer server;

        public FirmwareCloudTests()
        {
            Article("TagStart_DisplayFirmware_TagEnd/display 3.2.0.0/qx_irdisplay.hex", FirmwareTests.Hex(0x1000, FirmwareTests.Image));
            Article("TagStart_MCEFirmware_TagEnd/mce 1.3.0.0/qx_mce.out", FirmwareTests.Coff((0x300020, FirmwareTests.Image)));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = HelpDeskServer.Start(port, dir, null);
            Environment.SetEnvironmentVariable("MILELIA_CLOUD_URL", server.Url);
        }

        void Article(string path, byte[] content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, path)));
            File.WriteAllBytes(Path.Combine(dir, path), content);
        }

        public void Dispose()
        {
            server.Dispose();
            Environment.SetEnvironmentVariable("MILELIA_CLOUD_URL", null);
            Directory.Delete(dir, true);
        }

        /// <summary>An account on the help desk, then signed in on the login screen as a user does.</summary>
        static async Task SignIn(App app)
        {
            var service = new ServiceRequest();
            long id = (await service.SignUp(new UserRegistration.NewUser { name = "Ann", email = "ann@x.test", verified = true })).user.id;
            Assert.True((await service.SetPassword(id, new UserPassword { password = Password })).IsSuccessStatusCode);
            app.WaitFor("Activity: LoginActivity");
            app.Type("EdtMailID", "ann@x.test");
            app.Type("EdtPassword", Password);
            app.Tap("btnLogIn");
            app.WaitFor("Activity: UserDetailsActivity");
            // The login dialog stays up until the profile has loaded, as a user sees it.
            for (int waited = 0; app.Screen().Contains("Dialog:") && waited < 10000; waited += 100) app.Wait(100);
        }

        /// <summary>
        /// The tile's Cloud tab with no stored user asks to sign in; its OK opens Login, and back on the
        /// tab the signed-in user's articles are listed; the article is downloaded.
        /// </summary>
        static async Task<App> Downloaded(string tile, string tabs, string prompt, string article)
        {
            var app = FirmwareTests.Connected();
            FirmwareTests.OpenFirmware(app, tile);
            app.Item(tabs, 1);
            app.WaitFor(prompt);
            app.Tap("dialog_blue_btn_ok");
            await SignIn(app);
            app.Back();
            app.WaitFor(article);
            app.Tap("imgDownload");
            for (int waited = 0; app.Screen().Contains("Dialog:") && waited < 10000; waited += 100) app.Wait(100);
            Assert.DoesNotContain("Dialog:", app.Screen());
            return app;
        }

        [Fact]
        public async Task MceCloudTabAsksToSignInThenListsDownloadsAndStartsTheInstall()
        {
            using var app = await Downloaded("mce_frame", "tabs", "Please log in to download files from the cloud.", "mce 1.3.0.0");
            Assert.Equal(FirmwareTests.Coff((0x300020, FirmwareTests.Image)), File.ReadAllBytes(app.Sdcard("MileLia/Firmware/Cloud/MCE/mce 1.3.0.0/qx_mce.out")));
            app.Tap("radio_button");
            app.Tap("btnUpdateCMCE");
            app.WaitFor("Please check the tool faceplate.");
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("Activity: ProgressBarActivity");
            for (int waited = 0; app.Tool.Requests.Count(r => r.Page == 1) < 2 && waited < 10000; waited += 100) app.Wait(100);
            var sent = app.Tool.Requests.SkipWhile(r => r.Page != 3062).Take(3).Select(r => (r.Command, r.Page, r.Op)).ToList();
            Assert.Equal(new (byte, int, int)[] { (0x86, 3062, -1), (0x87, -1, 0x8A), (0x86, 1, -1) }, sent);
        }

        [Fact]
        public async Task DisplayCloudTabAsksToSignInThenListsDownloadsAndStartsTheInstall()
        {
            using var app = await Downloaded("display_frame", "tabs_v2", "Please log in to download display files from the cloud.", "display 3.2.0.0");
            Assert.Equal(FirmwareTests.Hex(0x1000, FirmwareTests.Image), File.ReadAllBytes(app.Sdcard("MileLia/Firmware/Cloud/Display/display 3.2.0.0/qx_irdisplay.hex")));
            app.Tap("radio_button");
            app.Tap("btnUpdate");
            app.WaitFor("Firmware updates are recommended. Do you want to continue?");
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("Activity: ProgressBarActivity");
            for (int waited = 0; !FirmwareTests.FirmwareRequests(app.Tool).Contains((0x86, 3002)) && waited < 10000; waited += 100) app.Wait(100);
            Assert.Equal(FirmwareTests.Image, app.Tool.Page(3001));
        }
    }

    /// <summary>The display image as DisplayFirmwareManager pages it and sums it.</summary>
    public class DisplayFirmwareManagerTests
    {
        static byte[] Row(DisplayFirmwareManager image, int row) => Enumerable.Range(0, 64).Select(j => image.FlashImageIDData[row, j]).ToArray();

        [Fact]
        public void DisplayAndTempImagesAre1504PagesFrom08001000SummedFromTheFillByteBeforeToTheByteBeforeTheLast()
        {
            foreach (var type in new[] { FirmwareTypes.Display, FirmwareTypes.Temp })
            {
                var image = new DisplayFirmwareManager(Encoding.ASCII.GetString(FirmwareTests.Hex(0x1000, FirmwareTests.Image)), type);
                Assert.Equal(1504, image.FlashNoOfPages);
                Assert.Equal(FirmwareTests.Image, Row(image, 0));
                Assert.All(Row(image, 1503), b => Assert.Equal(0xFF, b));
                int sum = 0xFF + 2080 + 0xFF * (1504 * 64 - 64) - 0xFF;
                Assert.Equal(new[] { (byte)sum, (byte)(sum >> 8) }, image.DisplayFirmwareCheckSum);
            }
        }

        [Fact]
        public void BootloaderImageIs64PagesFrom08000000()
        {
            var image = new DisplayFirmwareManager(Encoding.ASCII.GetString(FirmwareTests.Hex(0x0000, FirmwareTests.Image)), FirmwareTypes.BootLoader);
            Assert.Equal(64, image.FlashNoOfPages);
            Assert.Equal(FirmwareTests.Image, Row(image, 0));
            int sum = 0xFF + 2080 + 0xFF * (64 * 64 - 64) - 0xFF;
            Assert.Equal(new[] { (byte)sum, (byte)(sum >> 8) }, image.DisplayFirmwareCheckSum);
        }

        [Fact]
        public void LinesEndingInLfAloneLoseTheirLastDigitAndGiveNoImage()
        {
            string lf = Encoding.ASCII.GetString(FirmwareTests.Hex(0x1000, FirmwareTests.Image)).Replace("\r\n", "\n");
            Assert.Null(new DisplayFirmwareManager(lf, FirmwareTypes.Display).FlashImageIDData);
        }
    }
}
