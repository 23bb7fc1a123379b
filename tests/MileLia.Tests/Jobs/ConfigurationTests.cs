/*
 * Drives the app against a simulated tool and checks that each configuration edit lands in the
 * right bytes of the tool's 64-byte pages and shows up on screen. Every test starts through
 * Connected, which can set the user mode and change the tool's pages before the app connects. Edit
 * and Refused type into the shared edit screen. F and U16 decode values from a page. A
 * configuration's header sits at page 100 + 10·k and its steps at the next pages, so the active
 * configuration 1 uses page 100 with steps at 101 onward and configuration 6 uses page 150 with
 * steps at 151 onward.
 */
using System.Text.RegularExpressions;

namespace MileLia.Tests.Jobs
{
    /// <summary>
    /// The tightening configurations on the tool, from the program's start with the
    /// simulated tool attached and the passcode "1234" given when the app asks. Each job asserts
    /// what the tool holds (its pages) and what the screen shows.
    /// </summary>
    public class ConfigurationTests
    {
        /// <summary>
        /// Builds a connected app. With `assembly` set, RlUserMode index 0 is chosen on the home
        /// screen. `prepare` runs after that but before Connect, so changes it makes to the tool's
        /// pages are already there when the app first reads them. The method returns only after the
        /// main screen's toolbar names active configuration 1.
        /// </summary>
        static App Connected(bool assembly = false, Action<App> prepare = null)
        {
            var app = App.Home(a => { if (assembly) a.Choose("RlUserMode", 0); });
            prepare?.Invoke(app);
            app.Connect();
            app.WaitFor("toolbar_title TextView \"Active configuration 1\"", 15000);
            return app;
        }

        /// <summary>Types the tool passcode when the app asks for it.</summary>
        static void Passcode(App app)
        {
            // Does nothing unless the hidden PIN field is on screen. That lets a test call it
            // after any step that may ask for the passcode, including when the passcode was
            // already given earlier in the session.
            if (app.Screen().Contains("pin_hidden_edittext")) app.Passcode();
        }

        /// <summary>Types a value on an edit screen opened from `row`, gives the passcode if asked and waits for `back`.</summary>
        static string Edit(App app, string row, string value, string back = "MainActivity")
        {
            app.Tap(row);
            // The trailing newline submits the value; without it the edit screen stays open and
            // the WaitFor below times out.
            app.Type("EdtValue", value + "\n");
            Passcode(app);
            // `back` is the activity that should return after a good value, so a value the app
            // refuses makes this wait fail instead of passing silently.
            app.WaitFor("Activity: " + back + " ", 15000);
            app.Quiet();
            return app.Screen();
        }

        /// <summary>
        /// Reads a 4-byte float at offset o in BitConverter's machine byte order.
        /// </summary>
        static float F(byte[] p, int o) => BitConverter.ToSingle(p, o);
        /// <summary>
        /// Little-endian 16-bit read: bytes 0xC0, 0x5D give 0x5DC0 = 24000, the stored free speed
        /// of 60 RPM × 400.
        /// </summary>
        static int U16(byte[] p, int o) => p[o] | p[o + 1] << 8;
        /// <summary>
        /// Counts the requests with command 0x86. The other tests match that command together with
        /// a page number, so this is the number of page writes the app made.
        /// </summary>
        static int Writes(App app) => app.Tool.Requests.Count(r => r.Command == 0x86);

        [Fact]
        public void EditingAStepWritesEachValueToTheToolAndShowsItAfterTheReadBack()
        {
            using var app = Connected(assembly: true);
            // A new target resets the limits (+-20 %), the shift-down point (25 %) and the threshold (50 %).
            var screen = Edit(app, "RlTargetValue", "12");
            // Page 101 is step 1 of configuration 1. Offset 15 holds the target, 19 the high
            // limit, 23 the low limit, 10 the shift-down point and 6 the threshold. Worked: target
            // 12 gives 12 × 1.2 = 14.4, 12 × 0.8 = 9.6, 12 × 0.25 = 3 and 12 × 0.5 = 6.
            var step = app.Tool.Page(101);
            Assert.Equal(new[] { 12f, 14.4f, 9.6f, 3f, 6f }, new[] { F(step, 15), F(step, 19), F(step, 23), F(step, 10), F(step, 6) });
            Assert.Contains("txTargetTorqueVal TextView \"12\"", screen);
            Assert.Contains("txTaTorqueHighLimitSelected TextView \"14.4 Nm\"", screen);

            // Each later edit only overwrites its own field, so the limits typed here replace the
            // ±20 % values that the new target set.
            Edit(app, "RlTorqueHighLimit", "14");
            Edit(app, "RlTorqueLowLimit", "10");
            Edit(app, "RlTaShiftDownPoint", "4");
            Edit(app, "RlTaTorqueThreshold", "5");
            Edit(app, "RlTaFreeSpeed", "60");
            Edit(app, "RlTaShiftDownSpeed", "30");
            Edit(app, "RlTaAcceleration", "50");
            screen = Edit(app, "RlStepTimeOutVal", "20");
            step = app.Tool.Page(101);
            // Offset 41 holds the acceleration as a fraction, so 50 % is stored as 0.5.
            Assert.Equal(new[] { 12f, 14f, 10f, 4f, 5f, 0.5f }, new[] { F(step, 15), F(step, 19), F(step, 23), F(step, 10), F(step, 6), F(step, 41) });
            // Speeds are stored as motor speed (400 per output RPM on this tool); the timeout in ms.
            Assert.Equal(new[] { 24000, 12000, 20000 }, new[] { U16(step, 39), U16(step, 37), U16(step, 4) });
            foreach (var shown in new[] { "txTaTorqueHighLimitSelected TextView \"14 Nm\"", "txTaTorqueLowLimitSelected TextView \"10 Nm\"",
                "txTaShiftDownPointVal TextView \"4 Nm\"", "txTaTorqueThreholdVal TextView \"5 Nm\"", "txTaFreeSpeedVal TextView \"60 RPM\"",
                "txTaShiftDownSpeedVal TextView \"30 RPM\"", "txTaAcclerationVal TextView \"50\"", "txStepTimeOutVal TextView \"20 sec\"" })
                Assert.Contains(shown, screen);

            // Direction is a single bit: byte 1 bit 0 of the step page. The wait lets the write
            // finish before the page is read.
            app.Choose("RlTaDirection", 0);
            app.Quiet(1000);
            Assert.Equal(1, app.Tool.Page(101)[1] & 1);
            app.WaitFor("txTaDirection TextView \"Reverse\"");
        }

        [Fact]
        public void ChangingTheStrategyWritesTheStepsOfAngleAndPrevailingTorqueAndTorqueAngle()
        {
            using var app = Connected(assembly: true);
            // Strategy index 1 makes step 1 an angle step: byte 3 becomes 1 and the target is read
            // in degrees.
            app.Choose("RlStrategy", 1);
            Passcode(app);
            var screen = Edit(app, "RlTargetValue", "90");
            var step = app.Tool.Page(101);
            Assert.Equal(1, step[3]);
            Assert.Equal(90f, F(step, 15));
            // The angle limits are 32-bit integers at offsets 27 and 31, ±10 % of the target: 90
            // gives 99 and 81.
            Assert.Equal(new[] { 99, 81 }, new[] { BitConverter.ToInt32(step, 27), BitConverter.ToInt32(step, 31) });
            Assert.Contains("txTargetTorqueVal TextView \"90°\"", screen);

            // Prevailing torque (assembly mode): final torque and idle are angle steps, doubled down a torque step.
            app.Choose("RlStrategy", 2);
            app.Quiet(1000);
            // Header byte 2 is the step count. Prevailing torque writes three steps, and byte 3 of
            // pages 101 to 103 holds their strategies.
            Assert.Equal(3, app.Tool.Page(100)[2]);
            Assert.Equal(new byte[] { 1, 1, 0 }, new[] { app.Tool.Page(101)[3], app.Tool.Page(102)[3], app.Tool.Page(103)[3] });
            screen = app.WaitFor("txtListHeader1 TextView \"Doubled down\"");
            Assert.Contains("txtListHeader1 TextView \"Idle\"", screen);

            // Torque + angle (industrial mode): a torque step, then an angle step.
            app.Menu("teldarel_qx_settings");
            app.Choose("RlUserMode", 1);
            app.Menu("tool_settings");
            app.WaitFor("toolbar_title TextView \"Active configuration 1\"");
            app.Quiet();
            app.Choose("RlStrategy", 2);
            app.Quiet(1000);
            // The same strategy index now writes two steps instead of three, because the user mode
            // changed.
            Assert.Equal(2, app.Tool.Page(100)[2]);
            Assert.Equal(new byte[] { 0, 1 }, new[] { app.Tool.Page(101)[3], app.Tool.Page(102)[3] });
            screen = app.WaitFor("txtListHeader1 TextView \"Step2\"");
            Assert.Contains("txStrategySelected TextView \"Step torque + Step angle\"", screen);
        }

        /// <summary>Types `value` on the edit screen opened from `row`; the app refuses it with `message` and writes nothing.</summary>
        static void Refused(App app, string row, string value, string message)
        {
            // A null row means the edit screen is still open from the previous refusal, whose OK
            // closed only the dialog, so the next value is typed there directly.
            if (row != null) app.Tap(row);
            app.Type("EdtValue", value + "\n");
            // Only the dialog text is checked here; the test proves that nothing was written by
            // the single Writes check at its end.
            app.WaitFor("dialog_dark_text_message TextView \"" + message + "\"");
            app.Tap("dialog_blue_btn_ok");
        }

        [Fact]
        public void OutOfRangeAndEmptyValuesAreRefusedWithTheirMessagesAndNothingIsWritten()
        {
            using var app = Connected(assembly: true);
            Refused(app, "RlTargetValue", "25", "Target torque is not in the range of the tool");
            Refused(app, null, "0", "Target torque is not in the range of the tool");
            // Three backspaces clear the field, so the empty value gets its own message rather
            // than a range message.
            Refused(app, null, "\b\b\b", "Please enter a value");
            // Back leaves the edit screen and returns to the list, so the next Refused can open
            // another row.
            app.Back();
            Refused(app, "RlTaAcceleration", "4", "Acceleration must be between 5 and 100 %");
            app.Back();
            Refused(app, "RlStepTimeOutVal", "66", "Step timeout must be between 1 and 65");
            app.Back();
            Refused(app, "RlTaFreeSpeed", "90", "Free speed is too high");
            app.Back();
            app.Tap("list_item_commomSettings");
            app.Tap("RlGangParameters");
            Refused(app, "RlGangCount", "100", "Gang count must be between 0 and 99");
            app.Back();
            Refused(app, "RlCycleDelay", "11", "Cycle delay must be between 0 and 10");
            app.Back();
            app.Back();
            app.Menu("ets_setup");
            app.Tap("RlEORSetup");
            // The EOR buffer count is refused above 1200 and also at 0; the range shown is 1 to
            // 1200.
            Refused(app, "RLEORBufferCount", "1201", "EOR buffer count must be between 1 and 1200");
            Refused(app, null, "0", "EOR buffer count must be between 1 and 1200");
            // Zero writes across all the refusals above means no refused value, including the
            // empty one, reached the tool.
            Assert.Equal(0, Writes(app));
        }

        [Fact]
        public void CommonSettingsAreWrittenToTheConfigurationHeaderAndShownAgainWhenReadBack()
        {
            using var app = Connected();
            app.Tap("list_item_commomSettings");
            app.WaitFor("Activity: CommonSettingActivity ");
            // Turning on auto-jump asks for the passcode, so the later taps in this test run
            // without it.
            app.Tap("RlAutoJumpToConfig");
            Passcode(app);
            app.Quiet();
            Assert.Equal(1, app.Tool.Page(100)[6]);
            // The list index chosen is one below the value stored: index 3 ends up as header byte
            // 6 = 4 and is shown as "4".
            app.Choose("RlConfig", 3);
            app.Quiet();
            app.Tap("RlGangParameters");
            Edit(app, "RlGangCount", "5", "CommonSettingActivity");
            app.Tap("RlGangDecrement");
            app.Quiet();
            app.Tap("RlReverseParameters");
            Edit(app, "RlReverseSpeed", "40", "CommonSettingActivity");
            app.Tap("RlReverse");
            app.Quiet();
            app.Tap("RlControllerParameters");
            app.Tap("RlAssemblyComplete");
            app.Quiet();
            app.Choose("RlResetConfigTo", 2);
            app.Quiet();
            app.Choose("RlSocketSelection", 3);
            app.Quiet();
            app.Choose("RlAudibleAert", 2);
            app.Quiet();
            Assert.Contains("TxtAudibleAlert TextView \"Gang complete\"", app.Screen());
            // 2.5 s is stored in header bytes 17–20 as a 32-bit count of milliseconds: 2500.
            Edit(app, "RlCycleDelay", "2.5", "CommonSettingActivity");

            var header = app.Tool.Page(100);
            // [6] auto-jump target, [4] gang count, [8] bit 6 reverse disabled, [21] assembly complete, [22] reset-to, [23] socket, [17..20] cycle delay ms
            Assert.Equal(new[] { 4, 5, 0x40, 1, 3, 3, 2500 }, new[] { header[6], header[4], header[8] & 0x40, header[21], header[22], header[23], BitConverter.ToInt32(header, 17) });
            // Step 1 byte 1: bit 5 gang decrement, bit 2 the completion beep.
            Assert.Equal(0x24, app.Tool.Page(101)[1] & 0x34);
            // The reverse speed is the free speed of the reverse step (header+9), 400 motor steps per RPM; step 1 keeps its own.
            Assert.Equal(new[] { 9, 16000, 30000 }, new[] { app.Tool.Page(109)[0], U16(app.Tool.Page(109), 39), U16(app.Tool.Page(101), 39) });

            // Leaving and reopening the screen makes it show what it reads back, not what was just
            // typed.
            app.Back();
            app.Quiet();
            app.Tap("list_item_commomSettings");
            var screen = app.WaitFor("Activity: CommonSettingActivity ");
            // The audible alert chosen as "Gang complete" is shown as "Completion" once read back,
            // as the list below expects.
            foreach (var shown in new[] { "TxtJumpToConfig TextView \"4\"", "TxtGangCountCommonSettings TextView \"5\"", "ImgGangDecrementToggle ImageView img=switchon",
                "ImgReverseToggle ImageView img=switchoff", "TxtReverseSpeed TextView \"40\"", "ImgAssemblyCompleteToggle ImageView img=switchon", "TxtResetConfig TextView \"3\"",
                "TxtSocketSelection TextView \"3\"", "TxtAudibleAlert TextView \"Completion\"", "TxtCycleDelay TextView \"2.5 sec\"" })
                Assert.Contains(shown, screen);
        }

        [Fact]
        public void EtsModeIsWrittenAndTheAppOffersToEnableEtsWhenItIsOff()
        {
            // Clears bit 3 of page 60 byte 28 before connecting (0xF7 keeps every other bit), so
            // the app finds ETS off and offers to enable it.
            using var app = Connected(prepare: a => a.Patch(60, 28, (byte)(a.Tool.Page(60)[28] & 0xF7)));
            app.Tap("list_item_commomSettings");
            app.Tap("RlETSMode");
            app.WaitFor("dialog_dark_text_message TextView \"ETS is disabled. Do you want to enable it?\"");
            app.Tap("dialog_blue_btn_ok");
            Passcode(app);
            app.Quiet();
            // Accepting the dialog sets that bit again.
            Assert.Equal(0x08, app.Tool.Page(60)[28] & 0x08);

            // Direct (0) is shown as "Disabled" on the common settings screen.
            string[] modes = { "direct", "ergonomics", "performance", "productivity" }, shown = { "Disabled", "2. Ergonomics", "3. Performance", "4. Productivity" };
            // The order 2, 1, 3, 0 makes every tap pick a mode different from the one set just
            // before. Each pass checks that header byte 32 equals the mode's index and that its
            // label is shown.
            foreach (int m in new[] { 2, 1, 3, 0 })
            {
                app.Tap("RlETSMode");
                app.WaitFor("Activity: ETSModeActivity ");
                app.Tap("frame_ets_" + modes[m]);
                Passcode(app);
                app.WaitFor("Activity: CommonSettingActivity ");
                app.Quiet();
                Assert.Equal(m, app.Tool.Page(100)[32]);
                Assert.Contains("TxtETSModeSelectedTA TextView \"" + shown[m] + "\"", app.Screen());
            }
        }

        [Fact]
        public void ModifyStepsAddsCopiesDeletesAndSavesTheStepsButKeepsOneAndAtMostEight()
        {
            using var app = Connected();
            app.Menu("action_reset");
            app.WaitFor("Activity: ModifyStepsActivity ");
            // The configuration starts with a single step here, so deleting it is refused.
            app.Tap("imageViewDeleteStepConfig");
            app.WaitFor("dialog_dark_text_message TextView \"At least one step is required.\"");
            // Its OK only closes it: nothing is saved and no passcode is asked.
            app.Tap("dialog_blue_btn_ok");
            app.Quiet(1000);
            Assert.DoesNotContain("Dialog:", app.Screen());
            Assert.Equal(0, Writes(app));
            app.Tap("buttonAddStepConfig");
            app.Tap("imageViewCopyStepConfig", 1);
            // Counting up: 1 step, then the add makes 2, the copy of row 1 makes 3 and rows 2 to 6
            // add five more, giving 8, the maximum. That is why "8.Torque" is on screen.
            for (int row = 2; row <= 6; row++) app.Tap("buttonAddStepConfig", row);
            Assert.Contains("textViewTarget TextView \"8.Torque\"", app.Screen());
            // A ninth step is refused. Cancel closes the dialog, and deleting row 7 brings the
            // count back to 7, which is what Save writes into header byte 2.
            app.Tap("buttonAddStepConfig", 7);
            app.WaitFor("dialog_dark_text_message TextView \"The maximum number of steps is reached.\"");
            app.Tap("dialog_gray_btn_cancel");
            app.Tap("imageViewDeleteStepConfig", 7);
            Assert.DoesNotContain("8.Torque", app.Screen());
            app.Menu("menuSave");
            // Saving asks for confirmation and then for the passcode before the app returns to the
            // main screen.
            app.Tap("dialog_blue_btn_ok");
            Passcode(app);
            app.WaitFor("Activity: MainActivity ", 15000);
            app.Quiet();
            Assert.Equal(7, app.Tool.Page(100)[2]);
            // An added step: torque strategy, target 1 Nm, limits +-20 %.
            var added = app.Tool.Page(102);
            Assert.Equal(0, added[3]);
            Assert.Equal(new[] { 1f, 1.2f, 0.8f }, new[] { F(added, 15), F(added, 19), F(added, 23) });
            // Step 1 keeps its 10 Nm target, and the last step, page 107, also has the 1 Nm
            // default of an added step.
            Assert.Equal(10f, F(app.Tool.Page(101), 15));
            Assert.Equal(1f, F(app.Tool.Page(107), 15));
            app.WaitFor("txtListHeader1 TextView \"Step7\"");

            app.Menu("action_reset");
            // After deleting all steps the header still reports one step, so the rule of at least
            // one step holds here too.
            app.Menu("deleteAllSteps");
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("Activity: MainActivity ", 15000);
            app.Quiet(1000);
            Assert.Equal(1, app.Tool.Page(100)[2]);
            Assert.DoesNotContain("Step2", app.Screen());
        }

        /// <summary>
        /// Makes configuration slot k empty on the tool. Its header at page 100 + 10k gets only
        /// byte 0 = k + 1, its number counted from one, and its nine step pages are zeroed. For k =
        /// 5 that is header page 150 with number 6 and pages 151 to 159 blank, so the list shows "6
        /// . Target - 0 Nm" and "0 Steps".
        /// </summary>
        static void EmptySlot(App app, int k)
        {
            var header = new byte[64];
            header[0] = (byte)(k + 1);
            app.Tool.SetPage(100 + 10 * k, header);
            for (int n = 1; n <= 9; n++) app.Tool.SetPage(100 + 10 * k + n, new byte[64]);
        }

        [Fact]
        public void ConfigurationSlotsAreListedSetActiveOpenedAndAnEmptyOneIsProgrammedWithDefaults()
        {
            using var app = Connected(prepare: a => EmptySlot(a, 5));
            app.Menu("more_configurations");
            // The app waits for the eighth slot's title so that the whole list has loaded before
            // the empty slot is checked.
            var screen = app.WaitFor("textViewTitle TextView \"8 . Target - 10 Nm\"");
            Assert.Contains("textViewTitle TextView \"6 . Target - 0 Nm\"", screen);
            Assert.Contains("textViewStepCount TextView \"0 Steps\"", screen);

            // List position 2 is configuration 3. The tool reports 2 as the active configuration,
            // while request 0x87 / 0x9A carries 3.
            app.Item("customListView", 2);
            Passcode(app);
            app.WaitFor("Do you want to make configuration 3 active?");
            app.Tap("dialog_blue_btn_ok");
            app.Quiet(1000);
            Assert.Equal(2, app.Tool.ActiveConfiguration);
            Assert.Contains(app.Tool.Requests, r => r.Command == 0x87 && r.Op == 0x9A && r.Value == 3);
            // The selected radio image sits two lines below the title in the screen dump, so the
            // regex ties the selection to that slot's row.
            app.Until(s => Regex.IsMatch(s, "\"3 . Target - 10 Nm\"\\n.*\\n.*img=radio_button_selected"));

            app.Tap("imgEditConfig", 1);
            app.WaitFor("toolbar_title TextView \"Config 2\"");
            app.Quiet();
            Assert.Contains("txTargetTorqueVal TextView \"10\"", app.Screen());
            // Made active from its own screen: the tool counts from one, the list from zero.
            app.Menu("config_active");
            Passcode(app);
            app.WaitFor("toolbar_title TextView \"Active configuration 2\"");
            // The usage read it posts 3 s later ends before the list is opened.
            app.Wait(3000);
            app.Quiet(1000);
            Assert.Equal(1, app.Tool.ActiveConfiguration);

            app.Menu("more_configurations");
            app.WaitFor("textViewTitle TextView \"8 . Target - 10 Nm\"");
            app.Until(s => Regex.IsMatch(s, "\"2 . Target - 10 Nm\"\\n.*\\n.*img=radio_button_selected"));
            // Opening the empty slot asks which defaults to program. Choice 0 writes a single
            // torque step, which the wait sees as header byte 2 = 1.
            app.Tap("imgEditConfig", 5);
            app.Choose("alertMceTextViewBase_radioGroup", 0);
            app.Until(() => app.Tool.Page(150)[2] == 1, 15000);
            app.Quiet();
            var step = app.Tool.Page(151);
            Assert.Equal(0, step[3]);
            Assert.Equal(new[] { 1f, 1.2f, 0.8f }, new[] { F(step, 15), F(step, 19), F(step, 23) });
            app.WaitFor("textViewTitle TextView \"6 . Target - 1 Nm\"");
        }

        [Fact]
        public void AStepCountAbove8IsShownOneLowerAndKeptAsTheToolHoldsIt()
        {
            // Sets configuration 6's header step count to 10 before connecting. The list shows 9,
            // both on first load and after the refresh that follows making another configuration
            // active.
            using var app = Connected(prepare: a => { var header = a.Tool.Page(150); header[2] = 10; a.Tool.SetPage(150, header); });
            app.Menu("more_configurations");
            app.WaitFor("textViewTitle TextView \"8 . Target - 10 Nm\"");
            Assert.Contains("textViewStepCount TextView \"9 Steps\"", app.Screen());
            // Making another one active refreshes the list.
            app.Item("customListView", 2);
            Passcode(app);
            app.Tap("dialog_blue_btn_ok");
            app.Until(s => Regex.IsMatch(s, "\"3 . Target - 10 Nm\"\\n.*\\n.*img=radio_button_selected"));
            Assert.Contains("textViewStepCount TextView \"9 Steps\"", app.Screen());
        }

        [Theory]
        [InlineData(false, new byte[] { 0, 1 }, "txStrategySelected TextView \"Step torque + Step angle\"")]
        [InlineData(true, new byte[] { 1, 1, 0 }, "txtListHeader1 TextView \"Doubled down\"")]
        public void AnEmptySlotIsProgrammedWithTheTorqueAngleOrPrevailingTorqueDefaults(bool assembly, byte[] strategies, string shown)
        {
            using var app = Connected(assembly, a => EmptySlot(a, 5));
            app.Menu("more_configurations");
            app.WaitFor("textViewTitle TextView \"8 . Target - 10 Nm\"");
            app.Tap("imgEditConfig", 5);
            // Torque-angle (industrial) or prevailing torque (assembly): a torque then an angle step, or angle, angle, torque.
            app.Choose("alertMceTextViewBase_radioGroup", 2);
            Passcode(app);
            int steps = strategies.Length;
            // Waiting for the write to the last step page, 152 for two steps or 153 for three,
            // means every step page has been sent before the pages are checked.
            app.Until(() => app.Tool.Requests.Any(r => r.Command == 0x86 && r.Page == 150 + steps), 15000);
            app.Quiet();
            Assert.Equal(steps, app.Tool.Page(150)[2]);
            Assert.Equal(strategies, Enumerable.Range(151, steps).Select(n => app.Tool.Page(n)[3]).ToArray());
            // Every default step, torque or angle, has a target of 1 at offset 15.
            Assert.All(Enumerable.Range(151, steps), n => Assert.Equal(1f, F(app.Tool.Page(n), 15)));
            Assert.Contains(shown, app.WaitFor("toolbar_title TextView \"Viewing configuration 6\"", 15000));
        }

        [Fact]
        public void TheTorqueUnitChosenInAppSettingsIsWrittenToTheConfigurationAndValuesAreShownConverted()
        {
            using var app = Connected();
            app.Menu("teldarel_qx_settings");
            // Waits for the backup message to disappear before changing the unit, since the
            // settings screen reads first.
            app.WaitGone("Backup in progress", 15000);
            app.Quiet(); // the screen reads the common settings of every configuration first
            app.Choose("RlTorqueUnits", 1);
            Passcode(app);
            // The unit is header byte 1. The step target stays 10 in the page, so values stay
            // stored in Nm and only the screen converts them: 10 Nm is shown as 88.5 In-lbs.
            app.Until(() => app.Tool.Page(100)[1] == 1, 15000);
            app.Quiet();
            Assert.Equal(10f, F(app.Tool.Page(101), 15));
            Assert.Contains("txtTorqueUnitsSelected TextView \"In-lbs\"", app.Screen());

            app.Menu("tool_settings");
            var screen = app.WaitFor("txTargetTorqueVal TextView \"88.5\"");
            Assert.Contains("txTargetTorqueValUnit TextView \"In-lbs\"", screen);
            Assert.Contains("txTaTorqueHighLimitSelected TextView \"106.19 In-lbs\"", screen);
        }

        [Fact]
        public void ToolSetupAndEorSetupAreWrittenToTheGeneralSettingsPage()
        {
            using var app = Connected();
            app.Menu("ets_setup");
            // ETS starts on, so this tap turns it off; the expected bit 3 of byte 28 is 0.
            app.WaitFor("txtETSToggle TextView \"On\"");
            app.Tap("RlETSToggle");
            Passcode(app);
            app.Quiet();
            app.Tap("RlInterlock");
            app.Quiet();
            app.Tap("RlSmartSocket");
            app.Quiet();
            app.Choose("RlConfigurationMode", 2);
            app.Quiet();
            var p60 = app.Tool.Page(60);
            // [28] bit 3 ETS, [2] bit 0 interlock, [23] smart socket, [3] configuration mode
            Assert.Equal(new[] { 0, 1, 1, 2 }, new[] { p60[28] & 0x08, p60[2] & 1, p60[23], p60[3] });
            // The configuration mode shows the label the screen gives for index 2; it is checked
            // only after the page bytes.
            var screen = app.WaitFor("txtConfigValue TextView \"Programmer 5\"");
            foreach (var shown in new[] { "txtETSToggle TextView \"Off\"", "TxtInterlock TextView \"Interlock on\"", "TxtSmartSocket TextView \"Smart socket on\"" })
                Assert.Contains(shown, screen);

            app.Tap("RlEORSetup");
            app.WaitFor("TxtEORBuffering TextView \"EOR buffering on\"");
            app.Tap("RLEORBuffering");
            app.Quiet();
            app.Tap("RLEORRetry");
            app.Quiet();
            // The buffer count is a 16-bit value in bytes 20–21 of page 60, so 250 fits in byte 20
            // alone.
            Edit(app, "RLEORBufferCount", "250", "EORSetupActivity");
            p60 = app.Tool.Page(60);
            // [14] bit 0 EOR, [22] bit 0 retry, [20..21] buffer count
            Assert.Equal(new[] { 0, 1, 250 }, new[] { p60[14] & 1, p60[22] & 1, U16(p60, 20) });
            screen = app.WaitFor("TxtEORBufferCount TextView \"250\"");
            Assert.Contains("TxtEORBuffering TextView \"EOR buffering off\"", screen);
            Assert.Contains("TxtEORRetry TextView \"EOR retry on\"", screen);
        }

        [Fact]
        public void TheActiveConfigurationIsSavedToACfgFileAndLoadedBackOntoTheTool()
        {
            using var app = Connected();
            // Keeps the header, step 1 and the reverse step (page 109) so they can be compared
            // byte for byte after the file is loaded back.
            var saved = new[] { 100, 101, 109 }.Select(n => app.Tool.Page(n)).ToArray();
            app.Menu("action_Save");
            // An empty name is refused with a toolbar message and no file is written.
            app.Type("editFileName", "");
            app.Tap("btnSaveConfig");
            app.WaitFor("toolbar_message TextView \"Please enter a configuration name\"");
            app.Type("editFileName", "line4");
            app.Tap("btnSaveConfig");
            app.WaitFor("Configuration saved to sdcard>MileLia>Configuration>line4.cfg");
            // The file is checked under the Configurations folder of the simulated SD card.
            Assert.True(File.Exists(app.Sdcard("MileLia/Configurations/line4.cfg")));
            app.Tap("dialog_blue_btn_ok");
            // Saving again under the same name is refused because the file already exists.
            app.Type("editFileName", "line4");
            app.Tap("btnSaveConfig");
            app.WaitFor("toolbar_message TextView \"A file with this name already exists\"");
            app.Back();
            app.Quiet();

            // Meanwhile the configuration on the tool is changed (target 5 Nm, no reverse step).
            app.Patch(101, 15, BitConverter.GetBytes(5f));
            app.Tool.SetPage(109, new byte[64]);

            app.Menu("action_load");
            // The file saved above is the first entry in the load list.
            app.Item("listResult", 0);
            app.Tap("btnRestore");
            Passcode(app);
            app.WaitFor("dialog_dark_text_message TextView \"Configuration loaded successfully\"");
            // Loading writes the saved pages back over the changed ones, so the 5 Nm target and
            // the zeroed reverse step are replaced.
            Assert.Equal(saved, new[] { 100, 101, 109 }.Select(n => app.Tool.Page(n)).ToArray());
            app.Tap("dialog_blue_btn_ok");
            app.Menu("home");
            app.WaitFor("Activity: MainActivity ");
            app.Quiet();
            // The main screen shows the target from the reloaded page, not the 5 Nm patched in
            // before the load.
            Assert.Contains("txTargetTorqueVal TextView \"10\"", app.Screen());
        }

        [Fact]
        public void AnOpenedFolderIsNoFileToLoadAndABadFileIsNotReportedAsLoaded()
        {
            using var app = Connected();
            // An empty folder listed first is picked; after Restore no dialog opens within the 1 s
            // wait.
            Directory.CreateDirectory(app.Sdcard("MileLia/Configurations/old"));
            app.Menu("action_load");
            app.Item("listResult", 0);
            app.Tap("btnRestore");
            app.Wait(1000);
            Assert.DoesNotContain("Dialog:", app.Screen());
            app.Back();

            Directory.Delete(app.Sdcard("MileLia/Configurations/old"));
            // A file of plain text in place of a configuration is reported as invalid, and the
            // progress dialog closes.
            File.WriteAllText(app.Sdcard("MileLia/Configurations/bad.cfg"), "not a configuration");
            app.Menu("action_load");
            app.Item("listResult", 0);
            app.Tap("btnRestore");
            Passcode(app);
            app.WaitFor("toolbar_message TextView \"Invalid saved file\"");
            app.WaitGone("Dialog:");
            app.Back();
            // Once more with the passcode already given: the load's 6 s fallback must not report it loaded.
            app.Menu("action_load");
            app.Item("listResult", 0);
            app.Tap("btnRestore");
            app.WaitFor("toolbar_message TextView \"Invalid saved file\"");
            // Waiting 7 s covers the 6 s fallback, and no dialog may appear during that time.
            app.Wait(7000);
            Assert.DoesNotContain("Dialog:", app.Screen());
        }
    }
}
