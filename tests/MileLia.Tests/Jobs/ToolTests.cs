using MileLia.Host.Tool;

namespace MileLia.Tests.Jobs
{
    /// <summary>
    /// The connected-tool jobs (attach/detach, tool information, usage, factory reset, end of run,
    /// the tool passcode) from the app's start with the simulated tool plugged in through the host.
    /// </summary>
    public class ToolTests
    {
        const string Connected = "\"QXXAP1020E01\nconnected\"";

        /// <summary>Past the first-run screens; `prepare` sets the tool up before it is plugged in.</summary>
        static App Attached(Action<SimulatedTool> prepare = null)
        {
            var app = new App();
            app.WaitFor("LegalScreenActivity");
            app.Tap("btn_license_continue");
            app.Tap("BtnNext");
            prepare?.Invoke(app.Tool);
            app.Attach();
            app.WaitFor("\"Active configuration");
            app.WaitFor(Connected);
            Settled(app);
            return app;
        }

        static void Edit(SimulatedTool tool, int page, Action<byte[]> edit)
        {
            var p = tool.Page(page);
            edit(p);
            tool.SetPage(page, p);
        }

        static void Until(App app, Func<bool> done)
        {
            for (int waited = 0; !done() && waited < 5000; waited += 50) app.Wait(50);
            Assert.True(done());
        }

        /// <summary>Waits until the app has done its reads (no request for `quietMs`) and no dialog is open.</summary>
        static void Settled(App app, int quietMs = 400)
        {
            for (int n = -1, quiet = 0, waited = 0; quiet < quietMs && waited < 10000; waited += 50)
            {
                n = app.Tool.Requests.Count;
                app.Wait(50);
                quiet = n == app.Tool.Requests.Count ? quiet + 50 : 0;
            }
            Until(app, () => !app.Screen().Contains("Dialog:"));
        }

        static int Requests(App app, byte command, int op = -1) =>
            app.Tool.Requests.Count(r => r.Command == command && (op < 0 || r.Op == op));

        /// <summary>Settings → Torque units → the unit in row `row` → OK; a passcode is typed when the dialog asks.</summary>
        static void ChooseUnit(App app, int row, string passcode = null)
        {
            app.Menu("teldarel_qx_settings");
            Settled(app);
            app.Tap("RlTorqueUnits");
            app.Item("alertMceTextViewBase_radioGroup", row);
            app.Tap("btnYes");
            if (passcode == null) return;
            app.Type("pin_hidden_edittext", passcode);
            app.Tap("dialog_blue_btn_ok");
        }

        [Fact]
        public void AttachShowsTheToolConnectedAuditsItAndReadsTheActiveConfigurationDetachShowsNotConnected()
        {
            using var app = Attached(tool =>
            {
                Edit(tool, 0, p => p[51] = 1);                                        // configuration 2 is active
                Edit(tool, 111, p => BitConverter.GetBytes(11f).CopyTo(p, 15));       // its target: 11 Nm
            });
            var screen = app.WaitFor("toolbar_title TextView \"Active configuration 2\"");
            Assert.Contains("txTargetTorqueVal TextView \"11\"", screen);
            Assert.Contains("txTargetTorqueValUnit TextView \"Nm\"", screen);
            Assert.All(new[] { 110, 111, 119 }, page => Assert.Contains(app.Tool.Requests, r => r.Command == 0x85 && r.Page == page));

            app.Menu("audit_logs");
            screen = app.WaitFor("txtEventName TextView \"connected\"");
            Assert.Contains("Serial No: QXSN000000000123", screen);

            app.Detach();
            app.WaitFor("toolbar_message TextView \"Not connected\"");
        }

        [Fact]
        public void ToolInformationShowsTheToolsModelSerialVersionsAndCalibration()
        {
            using var app = Attached(tool =>
            {
                tool.DisplayVersion = "3.1.0.7";
                tool.MotorVersion = "1.4.0.2";
                Edit(tool, 40, p => { BitConverter.GetBytes(1.05f).CopyTo(p, 8); BitConverter.GetBytes(0.052f).CopyTo(p, 20); });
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
            var screen = app.WaitFor("LifeTimeCycleCount TextView \"1234\"");
            Assert.Contains("PulseCount TextView \"7428\"", screen);

            // The screen hides its Refresh button; it reads page 0 again after each end of run.
            int reads = app.Tool.Requests.Count(r => r.Command == 0x85 && r.Page == 0);
            app.Eor(10, 700);
            screen = app.WaitFor("LifeTimeCycleCount TextView \"1235\"");
            Assert.Contains("PulseCount TextView \"7440\"", screen);                  // 6 poles × 2 turns more
            Assert.Contains("PulseCountLastCycle TextView \"12\"", screen);
            Assert.Equal((1235u, 7440), (app.Tool.LifetimeCycles, app.Tool.PulseCount));
            Assert.True(app.Tool.Requests.Count(r => r.Command == 0x85 && r.Page == 0) > reads);
        }

        [Fact]
        public void FactoryResetOkSendsTheResetAndTheToolClearsItsCountersCancelSendsNothing()
        {
            using var app = Attached();
            app.Menu("qx_tool_diagnostics");
            app.Tap("tool_reset_frame");
            app.Tap("BtncancelReset");
            app.WaitFor("ToolDiagnosticsFragment");
            app.Wait(200);
            Assert.Equal(0, Requests(app, 0x87, 0xA6));
            Assert.Equal(1234u, app.Tool.LifetimeCycles);

            app.Tap("tool_reset_frame");
            app.Tap("BtnOkReset");
            app.WaitFor("The tool was reset to factory settings.");
            Until(app, () => app.Tool.LifetimeCycles == 0);
            Assert.Equal(1, Requests(app, 0x87, 0xA6));
            Assert.Equal((0u, 0), (app.Tool.CycleCount, app.Tool.PulseCount));
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("ToolDiagnosticsFragment");
        }

        [Fact]
        public void EndOfRunShowsTheFooterIsStoredAndShownInTheChosenUnitASecondReplacesIt()
        {
            // The configuration holds In-lbs as its unit (the app takes it as the chosen unit) and a gang of 3.
            using var app = Attached(tool => Edit(tool, 100, p => { p[1] = 1; p[4] = 3; }));
            app.Eor(11, 700);
            var screen = app.WaitFor("txt_EORTorqueLimit TextView \"97.35 In-lbs\"");
            Assert.Contains("txt_EORAngleLimit TextView \"700\"", screen);
            Until(app, () => app.Tool.EorAcknowledged);

            app.Menu("action_EOR");
            screen = app.WaitFor("Activity: EndOfRunActivity");
            Assert.Contains("textview_torque_unit TextView \"Peak torque(In-lbs)\"", screen);
            Assert.Contains("textview_torque TextView \"97.35\"", screen);
            Assert.Contains("torquetargettextview TextView \"88.5\"", screen);
            Assert.Contains("peakangletargetlayout TextView \"700\"", screen);
            Assert.Contains("status_text_view TextView \"1/3\"", screen);
            Assert.Contains("CyclestatusTextview TextView \"Passed\"", screen);

            app.Eor(13, 800);
            screen = app.WaitFor("textview_torque TextView \"115.04\"");
            Assert.Contains("CyclestatusTextview TextView \"Failed\"", screen);
            Assert.Contains("faultcode_text_view TextView \"High torque\"", screen);

            app.Restart();
            app.Menu("qx_tool_diagnostics");
            app.Tap("frame_eor");
            screen = app.WaitFor("Activity: EndOfRunActivity");
            Assert.Contains("textview_torque TextView \"115.04\"", screen);
            Assert.Contains("peakangletargetlayout TextView \"800\"", screen);
        }

        [Fact]
        public void AWrongPasscodeIsRefusedTheRightOneGrantsWritesUntilDetach()
        {
            using var app = Attached();
            ChooseUnit(app, 1, "9999");
            app.WaitFor("Invalid tool passcode");
            app.Tap("dialog_blue_btn_ok");
            app.Wait(300);
            Assert.Equal(0, app.Tool.Page(100)[1]);

            ChooseUnit(app, 1, "1234");
            app.WaitFor("txtTorqueUnitsSelected TextView \"In-lbs\"");
            Until(app, () => app.Tool.Page(100)[1] == 1);

            ChooseUnit(app, 2);                                                        // no passcode asked
            Until(app, () => app.Tool.Page(100)[1] == 2);

            app.Detach();
            app.Attach();
            app.WaitFor(Connected);
            Settled(app, 1000);                                                        // the configuration read pauses 800 ms a page
            ChooseUnit(app, 0);
            app.WaitFor("pin_hidden_edittext");
        }

        [Fact]
        public void ThePasscodeCheckedIsTheOneThePage60BytesHoldHighByteFirst()
        {
            using var app = Attached(tool => Edit(tool, 60, p => { p[0] = 0x21; p[1] = 0x43; }));
            ChooseUnit(app, 1, "1234");
            app.WaitFor("Invalid tool passcode");
            app.Tap("dialog_blue_btn_ok");
            ChooseUnit(app, 1, "4321");
            Until(app, () => app.Tool.Page(100)[1] == 1);
        }
    }
}
