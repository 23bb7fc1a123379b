/*
 * Drives the connected-tool jobs against the simulated tool through the host and checks both the
 * screens and the tool's state. Attached sets the tool up through `prepare`, plugs it in and
 * returns once the configuration read is over, so each test starts from a settled home screen.
 * Patch writes bytes into a tool page before Connect, and the app then reads those bytes as the
 * tool's settings. Checks on the request log select requests by command, page and op; Resets
 * counts the factory resets.
 */
namespace MileLia.Tests.Jobs
{
    /// <summary>
    /// The connected-tool jobs (attach/detach, tool information, usage, factory reset, end of run,
    /// the tool passcode) from the app's start with the simulated tool plugged in through the host.
    /// </summary>
    public class ToolTests
    {
        /// <summary>
        /// The model number and "connected" on two lines, as the connected screen shows them.
        /// </summary>
        const string Connected = "\"QXXAP1020E01\nconnected\"";

        /// <summary>Past the first-run screens; `prepare` sets the tool up before it is plugged in.</summary>
        static App Attached(Action<App> prepare = null)
        {
            var app = App.Home();
            // `prepare` runs before Connect so that the patched pages and versions are what the
            // app reads on attach.
            prepare?.Invoke(app);
            app.Connect();
            // Waiting in this order keeps a test from acting while the attach reads are still
            // going on.
            app.WaitFor("toolbar_title TextView \"Active configuration");              // the configuration read is over
            app.WaitFor(Connected);
            // Dialogs from the attach must be closed before the first tap.
            app.WaitGone("Dialog:");
            return app;
        }

        /// <summary>The factory resets the tool has been sent.</summary>
        static int Resets(App app) => app.Tool.Requests.Count(r => r.Command == 0x87 && r.Op == 0xA6);

        /// <summary>Settings → Torque units → the unit in row `row` → OK; a passcode is typed when the dialog asks.</summary>
        static void ChooseUnit(App app, int row, string passcode = null)
        {
            app.Menu("teldarel_qx_settings");
            // The quiet wait and the dialog check keep Choose from tapping under a dialog that the
            // settings screen opens.
            app.Quiet(400);
            app.WaitGone("Dialog:");
            app.Choose("RlTorqueUnits", row);
            // Passcode is only typed when the caller passes one; a null passcode expects no
            // dialog.
            if (passcode != null) app.Passcode(passcode);
        }

        [Fact]
        public void AttachShowsTheToolConnectedAuditsItAndReadsTheActiveConfigurationDetachShowsNotConnected()
        {
            using var app = Attached(a =>
            {
                a.Patch(0, 51, 1);                                                    // configuration 2 is active
                a.Patch(111, 15, BitConverter.GetBytes(11f));                         // its target: 11 Nm
            });
            var screen = app.WaitFor("toolbar_title TextView \"Active configuration 2\"");
            Assert.Contains("txTargetTorqueVal TextView \"11\"", screen);
            Assert.Contains("txTargetTorqueValUnit TextView \"Nm\"", screen);
            // Pages 110, 111 and 119 must each have been read at least once after attach.
            Assert.All(new[] { 110, 111, 119 }, page => Assert.Contains(app.Tool.Requests, r => r.Command == 0x85 && r.Page == page));

            app.Menu("audit_logs");
            screen = app.WaitFor("txtEventName TextView \"connected\"");
            // The audit entry records the tool's serial number.
            Assert.Contains("Serial No: QXSN000000000123", screen);

            app.Detach();
            app.WaitFor("toolbar_message TextView \"Not connected\"");
        }

        [Fact]
        public void ToolInformationShowsTheToolsModelSerialVersionsAndCalibration()
        {
            using var app = Attached(a =>
            {
                a.Tool.DisplayVersion = "3.1.0.7";
                a.Tool.MotorVersion = "1.4.0.2";
                // The two floats at offsets 8 and 20 of page 40 are shown as the two calibration
                // values.
                a.Patch(40, 8, BitConverter.GetBytes(1.05f));
                a.Patch(40, 20, BitConverter.GetBytes(0.052f));
            });
            app.Menu("action_Toolinfo");
            var screen = app.WaitFor("Activity: ToolInfoActivity");
            Assert.Contains("txt_model_no TextView \"QXXAP1020E01\"", screen);
            Assert.Contains("txt_serial_no TextView \"QXSN000000000123\"", screen);
            Assert.Contains("txt_firmware_version TextView \"v3.1.0.7\"", screen);
            Assert.Contains("txt_motor_software_version TextView \"v1.4.0.2\"", screen);
            Assert.Contains("txt_tr_calibration TextView \"1.05\"", screen);
            Assert.Contains("txt_asc_calibration TextView \"0.052\"", screen);
        }

        [Fact]
        public void ToolUsageShowsPageZerosCountersAndReadsThemAgainAfterACycle()
        {
            using var app = Attached();
            app.Menu("qx_tool_diagnostics");
            app.Tap("framelayout_tool_usage");
            // Starts from the simulated tool's counts: 1234 cycles and 7428 pulses.
            var screen = app.WaitFor("LifeTimeCycleCount TextView \"1234\"");
            Assert.Contains("PulseCount TextView \"7428\"", screen);

            // The screen hides its Refresh button; it reads page 0 again after each end of run.
            int reads = app.Tool.Requests.Count(r => r.Command == 0x85 && r.Page == 0);
            // One end of run at 10 Nm and 700 raises the lifetime count by one and the pulse count
            // by 12.
            app.Eor(10, 700);
            screen = app.WaitFor("LifeTimeCycleCount TextView \"1235\"");
            Assert.Contains("PulseCount TextView \"7440\"", screen);                  // 6 poles × 2 turns more
            Assert.Contains("PulseCountLastCycle TextView \"12\"", screen);
            Assert.Contains("txtEorTorqueLimit TextView \"10 Nm\"", screen);
            Assert.Equal((1235u, 7440), (app.Tool.LifetimeCycles, app.Tool.PulseCount));
            // Page 0 was read again after the cycle, which is how the new counts reached the
            // screen.
            Assert.True(app.Tool.Requests.Count(r => r.Command == 0x85 && r.Page == 0) > reads);

            // A cycle run while Tool settings is open shows in the counts when Tool usage opens again.
            app.Back();
            app.Menu("tool_settings");
            app.Eor(10, 700);
            app.Quiet();
            app.Menu("qx_tool_diagnostics");
            app.Tap("framelayout_tool_usage");
            app.WaitFor("LifeTimeCycleCount TextView \"1236\"");
        }

        [Fact]
        public void FactoryResetOkSendsTheResetAndTheToolClearsItsCountersCancelSendsNothing()
        {
            using var app = Attached();
            app.Menu("qx_tool_diagnostics");
            app.Tap("tool_reset_frame");
            app.Tap("BtncancelReset");
            app.WaitFor("ToolDiagnosticsFragment");
            // The short wait gives a reset that Cancel might have sent time to show up in the log.
            app.Wait(200);
            Assert.Equal(0, Resets(app));
            Assert.Equal(1234u, app.Tool.LifetimeCycles);

            app.Tap("tool_reset_frame");
            app.Tap("BtnOkReset");
            app.WaitFor("The tool was reset to factory settings.");
            // The tool clears its counters after it handles the reset, so the test polls for that.
            app.Until(() => app.Tool.LifetimeCycles == 0);
            Assert.Equal(1, Resets(app));
            // The cycle and pulse counts are cleared as well as the lifetime count.
            Assert.Equal((0u, 0), (app.Tool.CycleCount, app.Tool.PulseCount));
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("ToolDiagnosticsFragment");
        }

        [Fact]
        public void EndOfRunShowsTheFooterIsStoredAndShownInTheChosenUnitASecondReplacesIt()
        {
            // The configuration holds In-lbs as its unit (the app takes it as the chosen unit) and a gang of 3.
            using var app = Attached(a => { a.Patch(100, 1, 1); a.Patch(100, 4, 3); });
            app.Eor(11, 700);
            // The 11 Nm end of run is shown as 97.35 In-lbs, in the unit patched into page 100.
            var screen = app.WaitFor("txt_EORTorqueLimit TextView \"97.35 In-lbs\"");
            Assert.Contains("txt_EORAngleLimit TextView \"700\"", screen);
            // The tool must see the end of run acknowledged before the next step.
            app.Until(() => app.Tool.EorAcknowledged);

            app.Menu("action_EOR");
            screen = app.WaitFor("Activity: EndOfRunActivity");
            Assert.Contains("textview_torque_unit TextView \"Peak torque(In-lbs)\"", screen);
            Assert.Contains("textview_torque TextView \"97.35\"", screen);
            Assert.Contains("torquetargettextview TextView \"88.5\"", screen);
            Assert.Contains("peakangletargetlayout TextView \"700\"", screen);
            // "1/3" is the first cycle of the gang of 3 patched in above.
            Assert.Contains("status_text_view TextView \"1/3\"", screen);
            Assert.Contains("CyclestatusTextview TextView \"Passed\"", screen);

            app.Quiet();                                                            // no exchange with the tool is in flight when the next cycle ends
            app.Eor(13, 800);
            screen = app.WaitFor("textview_torque TextView \"115.04\"");
            Assert.Contains("CyclestatusTextview TextView \"Failed\"", screen);
            Assert.Contains("faultcode_text_view TextView \"High torque\"", screen);

            // After a restart the stored record shows the second run, which replaced the first.
            app.Restart();
            app.Menu("qx_tool_diagnostics");
            app.Tap("frame_eor");
            screen = app.WaitFor("Activity: EndOfRunActivity");
            Assert.Contains("textview_torque TextView \"115.04\"", screen);
            Assert.Contains("peakangletargetlayout TextView \"800\"", screen);
        }

        [Fact]
        public void TheToolsPasscodeFromPage60IsCheckedAWrongOneIsRefusedTheRightOneGrantsWritesUntilDetach()
        {
            using var app = Attached(a => a.Patch(60, 0, 0x21, 0x43));                // the tool's passcode is 4321, not the usual 1234
            // Row 1 with the usual 1234 is refused by the tool's own passcode.
            ChooseUnit(app, 1, "1234");
            app.WaitFor("Invalid tool passcode");
            app.Tap("dialog_blue_btn_ok");
            app.Wait(300);
            // Unit byte 1 of page 100 stays 0: the refused write never reached the tool.
            Assert.Equal(0, app.Tool.Page(100)[1]);

            ChooseUnit(app, 1, "4321");
            app.WaitFor("txtTorqueUnitsSelected TextView \"In-lbs\"");
            app.Until(() => app.Tool.Page(100)[1] == 1);

            // Once granted, the passcode is not asked again while the tool stays attached.
            ChooseUnit(app, 2);                                                        // no passcode asked
            app.Until(() => app.Tool.Page(100)[1] == 2);

            // Re-plugging resets the grant, so the next unit change asks for the passcode again.
            app.Detach();
            app.Connect();
            ChooseUnit(app, 0);
            app.WaitFor("pin_hidden_edittext");
        }
    }
}
