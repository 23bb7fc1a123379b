using System.Net;
using System.Net.Sockets;
using HelpDesk;
using MileLia.Model;
using MileLia.Services;

namespace MileLia.Tests.Jobs
{
    /// <summary>
    /// Tool calibration (manual and measured, with its statistics), interface setup and wireless
    /// setup from the app's start with the simulated tool attached.
    /// </summary>
    public class ScreensTests
    {
        /// <summary>The home screen with the tool attached and its active configuration shown.</summary>
        static App Connected()
        {
            var app = new App();
            WaitFor(app, "LegalScreenActivity");
            app.Tap("btn_license_continue");
            app.Tap("BtnNext");
            app.Attach();
            WaitFor(app, "Active configuration 1", 20000);
            return app;
        }

        static void Passcode(App app)
        {
            WaitFor(app, "pin_hidden_edittext");
            app.Type("pin_hidden_edittext", "1234");
            app.Tap("dialog_blue_btn_ok");
        }

        static void Open(App app, string drawerItem, string row, string activity)
        {
            app.Menu("home");
            app.Menu(drawerItem);
            app.Tap(row);
            WaitFor(app, "Activity: " + activity);
        }

        static void Until(App app, Func<bool> done, int ms = 10000)
        {
            for (int waited = 0; !done() && waited < ms; waited += 100) app.Wait(100);
            Assert.True(done(), app.Screen());
        }

        /// <summary>As App.WaitFor, with the whole screen in the failure message.</summary>
        internal static string WaitFor(App app, string text, int ms = 10000)
        {
            string screen = app.Screen();
            for (int waited = 0; !screen.Contains(text) && waited < ms; waited += 100)
            {
                app.Wait(100);
                screen = app.Screen();
            }
            Assert.True(screen.Contains(text), "not found: " + text + "\n" + screen);
            return screen;
        }

        /// <summary>Waits until the tool has had no request for a second (a read-back walk has ended).</summary>
        static void Quiet(App app)
        {
            for (int count = -1, seconds = 0; count != app.Tool.Requests.Count && seconds < 15; seconds++, app.Wait(1000)) count = app.Tool.Requests.Count;
        }

        static float F32(App app, int page, int offset) => BitConverter.ToSingle(app.Tool.Page(page), offset);
        static int I32(App app, int page, int offset) => BitConverter.ToInt32(app.Tool.Page(page), offset);

        [Fact]
        public void ManualCalibrationWritesTheUserTrAndAscToPage40AndShowsThemReadBack()
        {
            using var app = Connected();
            Open(app, "qx_tool_diagnostics", "framelayout_tool_calibration", "ToolCalibrationActivity");
            app.Type("CurrentEditText", "1.1\n");
            Passcode(app);
            Until(app, () => F32(app, 40, 8) == 1.1f);
            app.Item("tabs", 1);
            WaitFor(app, "tvCurrentVal TextView \"1.1\"");

            Quiet(app);
            app.Item("tabs", 0);
            app.Type("CurrentAscTextView", "0.055\n");
            Until(app, () => F32(app, 40, 20) == 0.055f);
            Quiet(app);
            app.Back();
            app.Tap("framelayout_tool_calibration");
            var screen = WaitFor(app, "CurrentAscTextView EditText \"0.055\"");
            Assert.Contains("CurrentEditText EditText \"1.1\"", screen);
        }

        [Fact]
        public void ManualCalibrationRefusesValuesBeyond20PercentOfFactory()
        {
            using var app = Connected();
            Open(app, "qx_tool_diagnostics", "framelayout_tool_calibration", "ToolCalibrationActivity");
            byte[] page40 = app.Tool.Page(40);
            app.Type("CurrentEditText", "1.21\n");
            Assert.Contains("Incorrect input", WaitFor(app, "Dialog:"));
            Assert.Contains("CurrentEditText EditText \"0\"", app.Screen());
            app.Tap("dialog_blue_btn_ok");
            app.Type("CurrentAscTextView", "0.039\n");
            Assert.Contains("Incorrect input", WaitFor(app, "Dialog:"));
            Assert.Equal(page40, app.Tool.Page(40));
        }

        [Fact]
        public void MeasuredCalibrationRecordsCyclesShowsTheStatisticsAndSendsTheResultantTr()
        {
            using var app = Connected();
            Open(app, "qx_tool_diagnostics", "framelayout_tool_calibration", "ToolCalibrationActivity");
            app.Item("tabs", 1);
            app.Tap("btn_start_calibration");
            app.Tap("btnYes");
            foreach (var (tool, measured) in new[] { (10f, "10.5"), (10.2f, "10.4"), (9.8f, "10.1") })
            {
                app.Eor(tool, 100);
                WaitFor(app, "Activity: EnterMeasuredReadingsActivity");
                app.Type("edtValue", measured + "\n");
                WaitFor(app, "Activity: ToolCalibrationActivity");
            }
            var screen = WaitFor(app, "tvResultantValue TextView \"1.03\"");
            Assert.Contains("toolReadingValue TextView \"9.80\"", screen);
            Assert.Contains("measuredReadingValue TextView \"10.10\"", screen);

            app.Menu("action_statistics");
            screen = WaitFor(app, "Activity: StatisticsActivity");
            Assert.Contains("tvCycleCount TextView \"3\"", screen);
            Assert.Contains("tvToolcpReading TextView \"3.33\"", screen);
            Assert.Contains("tvToolCpkReading TextView \"3.33\"", screen);
            Assert.Contains("tvCpMeasured TextView \"3.20\"", screen);
            Assert.Contains("tvToolMeasuredCpk TextView \"2.67\"", screen);
            app.Back();

            app.Tap("btnSendActive");
            Assert.Contains("New TR value: 1.03", WaitFor(app, "Dialog:"));
            app.Tap("dialog_blue_btn_ok");
            Passcode(app);
            Until(app, () => F32(app, 40, 8) == 1.03f);
            WaitFor(app, "tvCurrentVal TextView \"1.03\"");
        }

        [Fact]
        public void AMeasuredReadingBeyond20PercentOfTheToolReadingIsRefused()
        {
            using var app = Connected();
            Open(app, "qx_tool_diagnostics", "framelayout_tool_calibration", "ToolCalibrationActivity");
            app.Item("tabs", 1);
            app.Tap("btn_start_calibration");
            app.Tap("btnYes");
            app.Eor(10, 100);
            WaitFor(app, "Activity: EnterMeasuredReadingsActivity");
            app.Type("edtValue", "12.1\n");
            var screen = WaitFor(app, "Please enter a value within 20 % of the tool reading");
            Assert.Contains("Activity: EnterMeasuredReadingsActivity", screen);
        }

        [Fact]
        public void InterfaceSetupWritesTheHeadlightAndSleepTimeoutsToPage60()
        {
            using var app = Connected();
            Open(app, "ets_setup", "RlInterfaceSetup", "InterfaceSetupActivity");
            WaitFor(app, "txtHeadLightTimeoutValue TextView \"0\"");
            app.Tap("rlHeadLightTimeout");
            app.Type("EdtValue", "45\n");
            Passcode(app);
            WaitFor(app, "txtHeadLightTimeoutValue TextView \"45\"");
            Assert.Equal(45000, I32(app, 60, 5));

            app.Tap("rlSleepTimeout");
            app.Type("EdtValue", "600\n");
            WaitFor(app, "txtSleepTimeoutValue TextView \"600\"");
            Assert.Equal(600000, I32(app, 60, 9));
        }

        [Fact]
        public void WirelessSetupWritesPanIdRfChannelAndTransmitPowerToPage50()
        {
            using var app = Connected();
            Open(app, "ets_setup", "RlWirelessSetup", "WirelessSetupActivity");
            app.Tap("rlRFChannel");
            app.Item("alertMceTextViewBase_radioGroup", 9);
            app.Tap("btnYes");
            Passcode(app);
            WaitFor(app, "txtRFChannelValue TextView \"20\"");
            Assert.Equal(9, app.Tool.Page(50)[10]);

            app.Tap("rlTransmitPower");
            app.Item("alertMceTextViewBase_radioGroup", 3);
            app.Tap("btnYes");
            WaitFor(app, "txtTransmitPowerValue TextView \"3\"");
            Assert.Equal(3, app.Tool.Page(50)[11]);

            app.Tap("rlPanId");
            app.Type("EdtValue", "4321\n");
            WaitFor(app, "txtPANIdValue TextView \"4321\"");
            Assert.Equal(4321, BitConverter.ToUInt16(app.Tool.Page(50), 8));
        }

        [Fact]
        public void TimeoutsAndPanIdOutOfRangeAreRefusedAndNothingIsWritten()
        {
            using var app = Connected();
            byte[] page50 = app.Tool.Page(50), page60 = app.Tool.Page(60);
            Open(app, "ets_setup", "RlInterfaceSetup", "InterfaceSetupActivity");
            foreach (var (row, value, message) in new[] { ("rlHeadLightTimeout", "1000", "Headlight timeout is out of range"), ("rlSleepTimeout", "10000", "Sleep timeout is out of range") })
            {
                app.Tap(row);
                app.Type("EdtValue", value + "\n");
                WaitFor(app, message);
                app.Tap("dialog_blue_btn_ok");
                app.Back();
            }
            app.Back();
            app.Tap("RlWirelessSetup");
            app.Tap("rlPanId");
            app.Type("EdtValue", "65535\n");
            WaitFor(app, "PAN ID is out of range");
            Assert.Equal(page50, app.Tool.Page(50));
            Assert.Equal(page60, app.Tool.Page(60));
        }
    }

    /// <summary>
    /// Change password (profile) against the help-desk stand-in, started per test on a free
    /// loopback port.
    /// </summary>
    [Collection("Cloud")]
    public class ChangePasswordTests : IDisposable
    {
        static string WaitFor(App app, string text) => ScreensTests.WaitFor(app, text);
        const string Email = "ann@x.test", Password = "Secret1@", NewPassword = "Newpass2#";
        readonly HelpDeskServer server;
        readonly ServiceRequest service;

        public ChangePasswordTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = HelpDeskServer.Start(port, null, null);
            Environment.SetEnvironmentVariable("MILELIA_CLOUD_URL", server.Url);
            service = new ServiceRequest();
        }

        public void Dispose()
        {
            server.Dispose();
            Environment.SetEnvironmentVariable("MILELIA_CLOUD_URL", null);
        }

        /// <summary>A user with an account on the service, signed in through the app's profile.</summary>
        async Task<App> SignedIn()
        {
            long id = (await service.SignUp(new UserRegistration.NewUser { name = "Ann", email = Email, verified = true })).user.id;
            Assert.True((await service.SetPassword(id, new UserPassword { password = Password })).IsSuccessStatusCode);
            var app = new App();
            WaitFor(app, "LegalScreenActivity");
            app.Tap("btn_license_continue");
            app.Tap("BtnNext");
            SignIn(app, Password);
            Profile(app);
            return app;
        }

        /// <summary>The profile with the user's details loaded; its wait dialog closes after the last fetch.</summary>
        static void Profile(App app)
        {
            WaitFor(app, "description TextView \"" + Email + "\"");
            for (int waited = 0; app.Screen().Contains("Dialog:") && waited < 10000; waited += 100) app.Wait(100);
            app.Wait(1500);
        }

        static void SignIn(App app, string password)
        {
            app.Menu("home");
            app.Tap("navigation_header_container");
            WaitFor(app, "Activity: LoginActivity");
            app.Type("EdtMailID", Email);
            app.Type("EdtPassword", password);
            app.Tap("btnLogIn");
        }

        [Fact]
        public async Task ChangePasswordSetsTheNewPasswordAndOnlyItSignsInAfterwards()
        {
            using var app = await SignedIn();
            app.Tap("changePasswordTextView");
            WaitFor(app, "Activity: ChangePasswordActivity");
            app.Type("edtNewPassword", NewPassword);
            app.Type("edtConfirmPwd", NewPassword);
            app.Tap("changepassword");
            WaitFor(app, "Your password has been changed.");
            app.Tap("dialog_blue_btn_ok");
            Profile(app);
            app.Tap("button_signout");

            SignIn(app, Password);
            WaitFor(app, "Invalid email or password");
            app.Tap("dialog_blue_btn_ok");
            app.Back();
            SignIn(app, NewPassword);
            WaitFor(app, "Activity: UserDetailsActivity");
        }

        [Fact]
        public async Task AWeakOrMismatchedNewPasswordIsRefusedAndTheOldOneStays()
        {
            using var app = await SignedIn();
            app.Tap("changePasswordTextView");
            WaitFor(app, "Activity: ChangePasswordActivity");
            app.Type("edtNewPassword", "newpass");
            var screen = WaitFor(app, "txterror TextView \"Invalid password\"");
            Assert.Contains("changepassword Button \"Change password\" disabled", screen);

            app.Type("edtNewPassword", NewPassword);
            app.Type("edtConfirmPwd", "Newpass3#");
            app.Tap("changepassword");
            WaitFor(app, "The passwords do not match");
            Assert.True((await service.Login(Email, Password)).IsSuccessStatusCode);
        }
    }
}
