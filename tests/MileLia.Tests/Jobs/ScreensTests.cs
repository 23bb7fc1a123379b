/*
 * Drives the app through its host with the simulated tool attached. Connected runs a first start,
 * plugs the tool in and waits for the active configuration, and Open walks the drawer to a setup
 * screen. The tests then check both the screen text and the bytes in the tool's pages. Writes to
 * the tool ask for the passcode, and App.Quiet runs between edits so that one write and its
 * read-back are over before the next tap. ChangePasswordTests runs the profile against the local
 * help-desk service and checks the outcome both in the app and through ServiceRequest.
 */
using MileLia.Tests.Cloud;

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
            var app = App.Home();
            app.Connect();
            app.WaitFor("Active configuration 1");
            return app;
        }

        static void Passcode(App app)
        {
            // Waits for the PIN field before typing so the code goes into the dialog rather than
            // arriving before it appears.
            app.WaitFor("pin_hidden_edittext");
            app.Passcode();
        }

        static void Open(App app, string drawerItem, string row, string activity)
        {
            app.Menu("home");
            app.Menu(drawerItem);
            app.Tap(row);
            app.WaitFor("Activity: " + activity);
        }

        /// <summary>
        /// These helpers read straight from the simulated tool's page, so assertions check what was
        /// written rather than what the screen shows.
        /// </summary>
        static float F32(App app, int page, int offset) => BitConverter.ToSingle(app.Tool.Page(page), offset);
        static int I32(App app, int page, int offset) => BitConverter.ToInt32(app.Tool.Page(page), offset);

        [Fact]
        public void ManualCalibrationWritesTheUserTrAndAscToPage40AndShowsThemReadBack()
        {
            using var app = Connected();
            Open(app, "qx_tool_diagnostics", "framelayout_tool_calibration", "ToolCalibrationActivity");
            app.Type("CurrentEditText", "1.1\n");
            Passcode(app);
            // The TR lands as a float at page 40, offset 8. Until polls because the write only
            // follows the accepted passcode.
            app.Until(() => F32(app, 40, 8) == 1.1f);
            app.Item("tabs", 1);
            app.WaitFor("tvCurrentVal TextView \"1.1\"");

            // Lets the write and read-back finish before switching tabs. The ASC edit then goes to
            // offset 20 of the same page.
            app.Quiet(1000);
            app.Item("tabs", 0);
            app.Type("CurrentAscTextView", "0.055\n");
            app.Until(() => F32(app, 40, 20) == 0.055f);
            app.Quiet(1000);
            // Leaving and reopening calibration must show both 1.1 and 0.055 in their fields.
            app.Back();
            app.Tap("framelayout_tool_calibration");
            var screen = app.WaitFor("CurrentAscTextView EditText \"0.055\"");
            Assert.Contains("CurrentEditText EditText \"1.1\"", screen);
        }

        [Fact]
        public void ManualCalibrationRefusesValuesBeyond20PercentOfFactory()
        {
            using var app = Connected();
            Open(app, "qx_tool_diagnostics", "framelayout_tool_calibration", "ToolCalibrationActivity");
            // This snapshot, taken before the refused edits, is compared at the end to show
            // nothing reached the tool.
            byte[] page40 = app.Tool.Page(40);
            // 1.21 is refused, and the field falls back to "0".
            app.Type("CurrentEditText", "1.21\n");
            Assert.Contains("Incorrect input", app.WaitFor("Dialog:"));
            Assert.Contains("CurrentEditText EditText \"0\"", app.Screen());
            app.Tap("dialog_blue_btn_ok");
            app.Type("CurrentAscTextView", "0.039\n");
            Assert.Contains("Incorrect input", app.WaitFor("Dialog:"));
            app.Tap("dialog_blue_btn_ok");
            // An empty TR is refused too; its OK resets nothing.
            app.Type("CurrentEditText", "\b\b\b\b\n");
            Assert.Contains("Incorrect input", app.WaitFor("Dialog:"));
            app.Tap("dialog_blue_btn_ok");
            app.Quiet(1000);
            // No request with command 0x86 for page 40 appears, and the page bytes still match the
            // snapshot.
            Assert.DoesNotContain(app.Tool.Requests, r => r.Command == 0x86 && r.Page == 40);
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
            // Each of the three cycles is an end-of-run at the tool reading, followed by the typed
            // measured value. The tool readings sum to 30.0 and the measured ones to 31.0, and
            // 31.0 / 30.0 = 1.033 agrees with the resultant 1.03 checked below.
            foreach (var (tool, measured) in new[] { (10f, "10.5"), (10.2f, "10.4"), (9.8f, "10.1") })
            {
                app.Eor(tool, 100);
                app.WaitFor("Activity: EnterMeasuredReadingsActivity");
                app.Type("edtValue", measured + "\n");
                app.WaitFor("Activity: ToolCalibrationActivity");
            }
            var screen = app.WaitFor("tvResultantValue TextView \"1.03\"");
            // The reading fields show the last cycle, 9.8 and 10.1, to two decimal places.
            Assert.Contains("toolReadingValue TextView \"9.80\"", screen);
            Assert.Contains("measuredReadingValue TextView \"10.10\"", screen);

            app.Menu("action_statistics");
            screen = app.WaitFor("Activity: StatisticsActivity");
            // The cycle count of 3 matches the three Eor calls above.
            Assert.Contains("tvCycleCount TextView \"3\"", screen);
            Assert.Contains("tvToolcpReading TextView \"3.33\"", screen);
            Assert.Contains("tvToolCpkReading TextView \"3.33\"", screen);
            Assert.Contains("tvCpMeasured TextView \"3.20\"", screen);
            Assert.Contains("tvToolMeasuredCpk TextView \"2.67\"", screen);
            app.Back();

            // Sending asks for confirmation with the value shown, then the passcode, before page
            // 40 offset 8 becomes 1.03.
            app.Tap("btnSendActive");
            Assert.Contains("New TR value: 1.03", app.WaitFor("Dialog:"));
            app.Tap("dialog_blue_btn_ok");
            Passcode(app);
            app.Until(() => F32(app, 40, 8) == 1.03f);
            app.WaitFor("tvCurrentVal TextView \"1.03\"");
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
            app.WaitFor("Activity: EnterMeasuredReadingsActivity");
            // 12.1 against a tool reading of 10 is 21 % above it, so the entry is refused and the
            // screen stays on EnterMeasuredReadingsActivity.
            app.Type("edtValue", "12.1\n");
            var screen = app.WaitFor("Please enter a value within 20 % of the tool reading");
            Assert.Contains("Activity: EnterMeasuredReadingsActivity", screen);
        }

        [Fact]
        public void InterfaceSetupWritesTheHeadlightAndSleepTimeoutsToPage60()
        {
            using var app = Connected();
            Open(app, "ets_setup", "RlInterfaceSetup", "InterfaceSetupActivity");
            // Waits for the value 30, read from page 60, before tapping, so the row already holds
            // the tool's setting.
            app.WaitFor("txtHeadLightTimeoutValue TextView \"30\"");
            app.Tap("rlHeadLightTimeout");
            app.Type("EdtValue", "45\n");
            Passcode(app);
            app.WaitFor("txtHeadLightTimeoutValue TextView \"45\"");
            // Typed seconds are stored as milliseconds: 45 becomes 45000 at offset 5, and below
            // 600 becomes 600000 at offset 9.
            Assert.Equal(45000, I32(app, 60, 5));

            app.Quiet();                                                            // the rows take taps again once the tool is read back
            // No passcode is typed for this second write on the same screen.
            app.Tap("rlSleepTimeout");
            app.Type("EdtValue", "600\n");
            app.WaitFor("txtSleepTimeoutValue TextView \"600\"");
            Assert.Equal(600000, I32(app, 60, 9));
        }

        [Fact]
        public void WirelessSetupWritesPanIdRfChannelAndTransmitPowerToPage50()
        {
            using var app = Connected();
            Open(app, "ets_setup", "RlWirelessSetup", "WirelessSetupActivity");
            // Transmit power is stored as the list index itself, so byte 11 becomes 3.
            app.Choose("rlTransmitPower", 3);
            Passcode(app);
            app.WaitFor("txtTransmitPowerValue TextView \"3\"");
            Assert.Equal(3, app.Tool.Page(50)[11]);

            app.Quiet();
            app.Choose("rlRFChannel", 9);
            // RF channel item 9 is shown as "20" but stored as the index 9 in byte 10.
            app.WaitFor("txtRFChannelValue TextView \"20\"");
            Assert.Equal((9, 3), (app.Tool.Page(50)[10], app.Tool.Page(50)[11]));     // the transmit power stays

            app.Quiet();
            app.Tap("rlPanId");
            app.Type("EdtValue", "4321\n");
            app.WaitFor("txtPANIdValue TextView \"4321\"");
            // The PAN ID is written as a 16-bit value at offset 8.
            Assert.Equal(4321, BitConverter.ToUInt16(app.Tool.Page(50), 8));
        }

        [Fact]
        public void TimeoutsAndPanIdOutOfRangeAreRefusedAndNothingIsWritten()
        {
            using var app = Connected();
            // These snapshots are taken before any edit; every value below is out of range, so
            // both pages must end unchanged.
            byte[] page50 = app.Tool.Page(50), page60 = app.Tool.Page(60);
            Open(app, "ets_setup", "RlInterfaceSetup", "InterfaceSetupActivity");
            foreach (var (row, value, message) in new[] { ("rlHeadLightTimeout", "1000", "Headlight timeout is out of range"), ("rlSleepTimeout", "10000", "Sleep timeout is out of range") })
            {
                app.Tap(row);
                app.Type("EdtValue", value + "\n");
                app.WaitFor(message);
                app.Tap("dialog_blue_btn_ok");
                // OK closes the message, and Back leaves the value editor before the next row is
                // tried.
                app.Back();
            }
            // Back returns from interface setup so RlWirelessSetup can be tapped for the PAN ID
            // check.
            app.Back();
            app.Tap("RlWirelessSetup");
            app.Tap("rlPanId");
            app.Type("EdtValue", "65535\n");
            app.WaitFor("PAN ID is out of range");
            Assert.Equal(page50, app.Tool.Page(50));
            Assert.Equal(page60, app.Tool.Page(60));
        }
    }

    /// <summary>Change password (profile) against the help-desk stand-in.</summary>
    public class ChangePasswordTests : CloudTest
    {
        const string Email = "ann@x.test", NewPassword = "Newpass2#";

        /// <summary>
        /// No articles or error codes are needed, so the help-desk server starts with neither.
        /// </summary>
        public ChangePasswordTests() => Start(null, null);

        /// <summary>A user with an account on the service, signed in through the app's profile.</summary>
        async Task<App> SignedIn()
        {
            // The account is created on the service first, so the app signs in with
            // CloudTest.Password.
            await Account("Ann", Email);
            var app = App.Home();
            OpenAccount(app);
            SignIn(app, Email);
            Profile(app);
            return app;
        }

        /// <summary>The profile with the user's details loaded; its wait dialog closes after the last fetch.</summary>
        static void Profile(App app)
        {
            app.WaitFor("description TextView \"" + Email + "\"");
            app.WaitGone("Dialog:");
            app.Wait(1500);
        }

        [Fact]
        public async Task ChangePasswordSetsTheNewPasswordAndOnlyItSignsInAfterwards()
        {
            using var app = await SignedIn();
            app.Tap("changePasswordTextView");
            app.WaitFor("Activity: ChangePasswordActivity");
            app.Type("edtNewPassword", NewPassword);
            app.Type("edtConfirmPwd", NewPassword);
            app.Tap("changepassword");
            app.WaitFor("Your password has been changed.");
            app.Tap("dialog_blue_btn_ok");
            Profile(app);
            // Signing out means the next two sign-ins go through the login screen: first with the
            // old password, then with the new one.
            app.Tap("button_signout");

            OpenAccount(app);
            SignIn(app, Email);
            // The old password is refused. Back closes the login screen before the account header
            // is opened again.
            app.WaitFor("Invalid email or password");
            app.Tap("dialog_blue_btn_ok");
            app.Back();
            OpenAccount(app);
            SignIn(app, Email, NewPassword);
            app.WaitFor("Activity: UserDetailsActivity");
        }

        [Fact]
        public async Task AWeakOrMismatchedNewPasswordIsRefusedAndTheOldOneStays()
        {
            using var app = await SignedIn();
            app.Tap("changePasswordTextView");
            app.WaitFor("Activity: ChangePasswordActivity");
            app.Type("edtNewPassword", "newpass");
            var screen = app.WaitFor("txterror TextView \"Invalid password\"");
            // A weak password shows the error and keeps the button disabled before any tap.
            Assert.Contains("changepassword Button \"Change password\" disabled", screen);

            app.Type("edtNewPassword", NewPassword);
            app.Type("edtConfirmPwd", "Newpass3#");
            app.Tap("changepassword");
            app.WaitFor("The passwords do not match");
            // The service is checked directly: the old password still signs in, so neither refused
            // attempt changed it.
            Assert.True((await service.Login(Email, Password)).IsSuccessStatusCode);
        }
    }
}
