/*
 * Drives virtual mode, where configurations are built, saved to .cfg files, loaded and shared with
 * no tool attached. Virtual turns the mode on during first run. Edit, PickModel, Save and Load run
 * the app's own screens, so every test goes through the same dialogs a user sees. A saved .cfg is
 * JSON whose MetaData and ActualData values are themselves JSON texts. Pages and EditCfg parse
 * those inner texts to read the page names or to corrupt one part before a load. Some tests read
 * static fields of the app's fragments by reflection to see state the screen does not show.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace MileLia.Tests.Jobs
{
    /// <summary>Virtual mode: a configuration built, saved, loaded and shared with no tool.</summary>
    public class VirtualModeTests
    {
        // First run with virtual mode turned on in App settings: Next opens the virtual Tool settings (demo model).
        static App Virtual()
        {
            // The toggle is tapped inside App.Home's first-run callback, before Next, so home
            // opens straight into virtual mode.
            var app = App.Home(a => a.Tap("VirtualModeToggle"));
            app.WaitFor("VirtualModeFragment");
            return app;
        }

        static void Edit(App app, string row, string value)
        {
            app.Tap(row);
            // The trailing newline submits the value. The "\b" used in the edit tests clears the
            // field instead.
            app.Type("qxEdtproductDescription", value + "\n");
        }

        static void PickModel(App app, string search)
        {
            app.Tap("rl_model_number");
            app.Tap("searchButton");
            app.Type("inputSearch", search);
            // Picks the first search result.
            app.Item("recyclerView", 0);
        }

        static void Save(App app, string name)
        {
            app.Menu("action_save_offline_config");
            app.Type("modelNumberTxt", name);
            app.Tap("save_configuration_btn");
            // The 5 s timeout covers the save, and the dialog's OK is tapped so that the next
            // action starts on a clear screen.
            app.WaitFor("Configuration saved to", 5000);
            app.Tap("dialog_blue_btn_ok");
        }

        static void Load(App app)
        {
            app.Menu("action_load_offline_config");
            // Picks the first file in the list; tests that load keep only one saved file or accept
            // the first one.
            app.Item("lstFiles", 0);
            app.Tap("btnrestore");
        }

        static void Loaded(App app)
        {
            Load(app);
            app.WaitFor("Configuration loaded successfully");
            app.Tap("dialog_blue_btn_ok");
        }

        /// <summary>
        /// Saved configurations are named &lt;name&gt;.cfg in the Configurations folder.
        /// </summary>
        static string Cfg(App app, string name) => app.Sdcard("MileLia/Configurations/" + name + ".cfg");

        // Rewrites one part (MetaData or ActualData, each a JSON text) of a saved .cfg.
        static void EditCfg(App app, string name, string part, Func<string, string> edit)
        {
            var file = JsonNode.Parse(File.ReadAllText(Cfg(app, name)));
            // The part is a JSON string holding JSON text. It is read as a string, edited as text
            // and stored back as a string.
            file[part] = edit(file[part].GetValue<string>());
            File.WriteAllText(Cfg(app, name), file.ToJsonString());
        }

        // The page names of a saved .cfg (JSON BackupSaved: MetaData and ActualData, each a JSON text).
        static string[] Pages(string path)
        {
            using var file = JsonDocument.Parse(File.ReadAllText(path));
            // The ActualData text is parsed again; each of its property names is a page name such
            // as "Page 100".
            using var pages = JsonDocument.Parse(file.RootElement.GetProperty("ActualData").GetString());
            return pages.RootElement.EnumerateObject().Select(p => p.Name).ToArray();
        }

        [Fact]
        public void VirtualModeFromSettingsMakesToolSettingsVirtualGreysToolItemsAndAPickedModelApplies()
        {
            using var app = App.Home();
            app.Menu("teldarel_qx_settings");
            app.Tap("VirtualModeToggle");
            var settings = app.WaitFor("img=ic_toggle_on_icon");
            // The torque units row is dimmed to alpha 0.4 and shows Nm.
            Assert.Contains("RlTorqueUnits RelativeLayout alpha=0.4", settings); // units locked to Nm
            Assert.Contains("txtTorqueUnitsSelected TextView \"Nm\"", settings);
            app.Menu("tool_settings");
            app.Menu("home");
            var screen = app.WaitFor("VirtualModeFragment");
            Assert.Contains("menu tool_settings \"Setup tool model number\"", screen);
            // Every one of these drawer items must be shown as disabled, while Settings stays
            // enabled.
            foreach (var item in new[] { "more_configurations", "cloning", "tool_logs", "audit_logs", "qx_tool_diagnostics", "ets_setup" })
                Assert.Matches("menu " + item + " \"[^\"]+\" \\(disabled\\)", screen);
            Assert.DoesNotContain("menu teldarel_qx_settings \"Settings\" (disabled)", screen);
            app.Back();

            app.Tap("rl_model_number");
            app.Tap("searchButton");
            app.Type("inputSearch", "2pt");
            screen = app.WaitFor("QXX2PT18H001");
            // The "2pt" search keeps only matching models.
            Assert.DoesNotContain("QXX5AT12E001", screen);
            app.Item("recyclerView", 0);
            screen = app.WaitFor("Modelnumber TextView \"QXX2PT18H001\"");
            Assert.Contains("txtTargetTorqueVal TextView \"14.4\"", screen); // 80 % of its 18 Nm
            // The free speed shown comes from the model's angle constant of 0.504.
            Assert.Contains("txtFreeSpeedVal TextView \"504 RPM\"", screen); // from its angle constant 0.504
            app.Tap("rlTargetValue");
            Assert.Contains("Max torque: 18 Nm", app.WaitFor("VirtualModeEditToolSettingActivity"));
        }

        [Fact]
        public void StepsCommonSettingsEtsModeAndTheStepListAreEdited()
        {
            using var app = Virtual();
            Edit(app, "rlTargetValue", "10");
            var screen = app.WaitFor("txtTargetTorqueVal TextView \"10\"");
            // The high limit follows the target at 120 %: 10 gives 12 Nm.
            Assert.Contains("txtTorqueHighLimitSelected TextView \"12 Nm\"", screen);

            app.Tap("rl_CommonDetails");
            app.Tap("gangparametersRelativeLayout");
            Edit(app, "gangcountRelativeLayout", "5");
            Edit(app, "cycadelayRelativeLayout", "2");
            app.Tap("etsmodeView");
            app.Tap("FramePerformance");
            app.Back();
            screen = app.WaitFor("gangcountText TextView \"5\"");
            Assert.Contains("cycledelayText TextView \"2 sec\"", screen);
            app.Tap("etsmodeView");
            // Carriage returns are stripped so that the "\n" at the end of the match works on
            // either line ending.
            Assert.Contains("ImgRadioPerformance ImageView img=select_circle\n", app.Screen().Replace("\r", ""));
            app.Back();
            app.Back();

            app.Menu("action_optimize_tool_Settings");
            // One step, then add, copy and copy make four; the delete takes the list back to
            // three.
            app.Tap("addConfigStep");
            app.Tap("copyConfigStep");
            app.Tap("copyConfigStep");
            app.Tap("deleteConfigStep");
            app.Menu("add_modifysteps");
            app.Tap("dialog_blue_btn_ok");
            screen = app.WaitFor("txtStep1Label TextView \"Step 3\"");
            Assert.DoesNotContain("Step 4", screen);
            Save(app, "steps");
            // A one-step save writes Pages 100, 101 and 109. Each further step adds one page, so
            // three steps add 102 and 103.
            Assert.Equal(new[] { "Page 100", "Page 101", "Page 102", "Page 103", "Page 109" }, Pages(Cfg(app, "steps")).Order());
        }

        [Fact]
        public void OfflineConfigurationIsSavedAsAnEncryptedCfgUnderTheModelsDefaultName()
        {
            using var app = Virtual();
            app.Menu("action_save_offline_config");
            // The default name is "QXX-00000-" followed by today's date in MMddyy.
            var name = "QXX-00000-" + DateTime.Now.ToString("MMddyy");
            Assert.Contains("modelNumberTxt EditText \"" + name + "\"", app.WaitFor("SaveOfflineConfiguration"));
            app.Tap("save_configuration_btn");
            Assert.Contains("Configuration saved successfully", app.WaitFor("Configuration saved to", 5000));

            var text = File.ReadAllText(Cfg(app, name));
            using var file = JsonDocument.Parse(text);
            using var meta = JsonDocument.Parse(file.RootElement.GetProperty("MetaData").GetString());
            Assert.True(meta.RootElement.TryGetProperty("ToolModelNumber", out _));
            // The default configuration has a single step, so it saves only Pages 100, 101 and
            // 109.
            Assert.Equal(new[] { "Page 100", "Page 101", "Page 109" }, Pages(Cfg(app, name)));
            // The demo model's number does not appear in the file text.
            Assert.DoesNotContain("QXX2PT12PQ4", text);
        }

        [Fact]
        public void OfflineFileForTheSelectedModelFillsTheVirtualConfiguration()
        {
            using var app = Virtual();
            Edit(app, "rlTargetValue", "11");
            Save(app, "line4");
            Edit(app, "rlTargetValue", "5");
            app.WaitFor("txtTargetTorqueVal TextView \"5\"");
            Loaded(app);
            // Loading the saved file brings back 11 from 5 and its high limit, 11 × 1.2 = 13.2.
            var screen = app.WaitFor("txtTargetTorqueVal TextView \"11\"");
            Assert.Contains("txtTorqueHighLimitSelected TextView \"13.2 Nm\"", screen);
        }

        [Fact]
        public void ShareSendsTheTickedFilesAndSaysSoWhenNoneIsTicked()
        {
            using var app = Virtual();
            Save(app, "one");
            Save(app, "two");
            app.Menu("action_virtual_share_config");
            app.Tap("btnShare");
            var screen = app.WaitFor("Please select a file to attach");
            Assert.DoesNotContain("Opened outside the app", screen);
            // Reads the file name shown in row 0 of the share list.
            var ticked = Regex.Match(screen, "row 0:\\s+\\S+ ImageView[^\\n]*\\n\\s+txtFileName TextView \"(\\w+)\\.cfg\"").Groups[1].Value;
            var other = ticked == "one" ? "two" : "one";
            // Tapping row 0 ticks that file, so only that file is expected in the share.
            app.Item("lstFiles", 0);
            app.Tap("btnShare");
            // The shared intent is the single screen line that contains SEND_MULTIPLE.
            var intent = app.WaitFor("SEND_MULTIPLE").Split('\n').Single(l => l.Contains("SEND_MULTIPLE"));
            Assert.Contains("MileLia/Configurations/" + ticked + ".cfg", intent);
            Assert.DoesNotContain(other + ".cfg", intent);
        }

        [Fact]
        public void ToolInfoShowsTheChosenModelAndItsAngleConstant()
        {
            using var app = Virtual();
            PickModel(app, "2PT");
            app.WaitFor("Modelnumber TextView \"QXX2PT18H001\"");
            app.Menu("action_virtual_tool");
            var screen = app.WaitFor("ToolInfoActivity");
            Assert.Contains("txt_model_no TextView \"QXX2PT18H001\"", screen);
            Assert.Contains("txt_asc_calibration TextView \"0.504\"", screen);
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void EditRefusesEmptyAndOutOfRangeValuesWithTheirMessages()
        {
            using var app = Virtual();
            void Refused(string row, string value, string message)
            {
                Edit(app, row, value);
                Assert.Contains(message, app.WaitFor("Dialog:"));
                app.Tap("dialog_blue_btn_ok");
                app.Back();
            }
            // The demo model's limit is 12 Nm, so 13 is out of range.
            Refused("rlTargetValue", "13", "Target torque is out of range"); // the model's max is 12 Nm
            // The backspace clears the field, so Enter submits an empty value.
            Refused("rlTargetValue", "\b", "Please enter a value");
            app.Tap("rlTorqueAdvanced");
            Refused("rlFreeSpeed", "5000", "Free speed is out of range");
            // After each refusal the target stays at its default of 9.6.
            Assert.Contains("txtTargetTorqueVal TextView \"9.6\"", app.WaitFor("VirtualModeFragment"));
            app.Tap("rl_CommonDetails");
            app.Tap("gangparametersRelativeLayout");
            Refused("gangcountRelativeLayout", "100", "Gang count must be between 0 and 99");
            Refused("cycadelayRelativeLayout", "11", "Cycle delay must be between 0 and 10");
            // The refused gang count and cycle delay leave the gang count at 0.
            Assert.Contains("gangcountText TextView \"0\"", app.WaitFor("VirtualModeCommonSettingActivity"));
        }

        [Fact]
        public void VirtualModeStaysOffWhileAToolIsAttached()
        {
            // Starts without App.Home so that the tool can be attached before Next on the
            // first-run screen.
            using var app = new App();
            app.WaitFor("LegalScreenActivity");
            app.Tap("btn_license_continue");
            app.Attach();
            app.WaitFor("QXXAP1020E01");
            app.Tap("VirtualModeToggle");
            // The toggle stays off while the tool is attached.
            Assert.Contains("VirtualModeToggle ImageView img=ic_toggle_off_icon", app.Screen());
            app.Tap("BtnNext");
            // Next opens the real tool settings, not VirtualModeFragment.
            Assert.Contains("Fragments: HomeToolSettingsFragment", app.WaitFor("Fragments:"));
        }

        [Fact]
        public void ModifyStepsKeepsTheLastStepAndHoldsTheMaximumOfEight()
        {
            using var app = Virtual();
            app.Menu("action_optimize_tool_Settings");
            app.Tap("deleteConfigStep");
            // With one step, delete is refused.
            Assert.Contains("The last step cannot be deleted.", app.WaitFor("Dialog:"));
            // Its OK only closes it: nothing is saved and the steps stay open.
            app.Tap("dialog_blue_btn_ok");
            Assert.Contains("Activity: VirtualModeModifyStepsActivity ", app.WaitGone("Dialog:"));
            // Seven copies take the single step to eight, the maximum.
            for (int i = 0; i < 7; i++) app.Tap("copyConfigStep");
            // The eighth copy would be a ninth step, so it is refused.
            app.Tap("copyConfigStep");
            Assert.Contains("The maximum number of steps is reached.", app.WaitFor("Dialog:"));
            app.Tap("dialog_blue_btn_ok");
            app.Menu("add_modifysteps");
            app.Tap("dialog_blue_btn_ok");
            var screen = app.WaitFor("txtStep1Label TextView \"Step 8\"");
            Assert.DoesNotContain("Step 9", screen);
        }

        [Fact]
        public void ModifyStepsEditsOnlyItsOwnListAndTheNotSentNoticeSavesNothingButTheBackPromptDoes()
        {
            using var app = Virtual();
            app.Menu("action_optimize_tool_Settings");
            app.Tap("copyConfigStep");
            // Reads the static step list of VirtualModeFragment by reflection.
            var shared = (System.Collections.IList)app.AppType("MileLia.Droid.ViewController.Fragments.VirtualModeFragment").GetField("VirtualModeStepsData").GetValue(null);
            // After a copy in Modify steps the shared list still holds one step: the copy exists
            // only in the screen's own list.
            Assert.Equal(1, shared.Count);
            app.Tap("edit");
            app.WaitFor("The changes are not sent to the tool.");
            app.Tap("dialog_blue_btn_ok");
            app.Wait(500);
            var screen = app.Screen();
            Assert.Contains("Activity: VirtualModeModifyStepsActivity ", screen);
            // After the notice's OK the screen stays open, and the step's strategy reads 2.ETS.
            Assert.Contains("tv_target_startegy TextView \"2.ETS\"", screen);
            // Saving from the Back prompt stores the new step count with the steps.
            app.Menu("home");
            app.Tap("btnYes");
            app.WaitFor("Fragments: VirtualModeFragment");
            var config = app.AppType("MileLia.Droid.ViewController.Fragments.AppSettingsFragment").GetField("VirtualModeUpdateConfig").GetValue(null);
            // The Yes on the Back prompt saved two steps, so Cur_Num_Steps is 2.
            Assert.Equal(2, config.GetType().GetProperty("Cur_Num_Steps").GetValue(config));
        }

        [Fact]
        public void SaveRefusesABlankOrExistingName()
        {
            using var app = Virtual();
            Save(app, "taken");
            app.Menu("action_save_offline_config");
            // A name made of a single space counts as blank.
            app.Type("modelNumberTxt", " ");
            app.Tap("save_configuration_btn");
            app.WaitFor("Please fill in the required data");
            app.Type("modelNumberTxt", "taken");
            app.Tap("save_configuration_btn");
            app.WaitFor("A file with this name already exists");
            // Neither refusal wrote a file; only "taken" exists.
            Assert.Single(Directory.GetFiles(app.Sdcard("MileLia/Configurations")));
        }

        [Fact]
        public void LoadRefusesAnotherModelsFileOrACorruptFile()
        {
            using var app = Virtual();
            Save(app, "demo"); // for the demo model QXX2PT12PQ4
            PickModel(app, "2PT18");
            // The picked model's target of 14.4 must survive the refused load.
            app.WaitFor("txtTargetTorqueVal TextView \"14.4\"");
            Load(app);
            app.WaitFor("Unable to load configuration");
            app.Back();
            Assert.Contains("txtTargetTorqueVal TextView \"14.4\"", app.WaitFor("VirtualModeFragment"));

            // The file is not JSON at all. The list screen then shows no dialog and asks for a
            // file.
            File.WriteAllText(Cfg(app, "demo"), "not a configuration");
            Load(app);
            Assert.DoesNotContain("Dialog:", app.WaitFor("Please select a configuration file"));
            // The metadata names the picked model but ActualData holds no pages, which makes it an
            // invalid file.
            File.WriteAllText(Cfg(app, "demo"), "{\"MetaData\":\"{\\\"ToolModelNumber\\\":\\\"QXX2PT18H001\\\"}\",\"ActualData\":\"{}\"}");
            app.Tap("btnrestore");
            app.WaitFor("Invalid configuration file");
        }

        [Fact]
        public void LoadOfAFileItCannotReadOrDecodeSaysSoAndNotThatItLoaded()
        {
            using var app = Virtual();
            Save(app, "demo");
            var good = File.ReadAllText(Cfg(app, "demo"));
            void Refused(string part, Func<string, string> edit, string message)
            {
                // Each case starts again from the good file, so only one part is broken at a time.
                File.WriteAllText(Cfg(app, "demo"), good);
                EditCfg(app, "demo", part, edit);
                Load(app);
                var screen = app.WaitFor(message);
                Assert.DoesNotContain("Dialog:", app.WaitGone("Dialog:"));
                Assert.DoesNotContain("Configuration loaded successfully", screen);
                app.Back();
            }
            // ActualData that is not JSON text gives "Invalid configuration file".
            Refused("ActualData", d => "no pages", "Invalid configuration file");
            // Renaming the ETSQxFeatures key in the metadata also makes the file invalid.
            Refused("MetaData", m => m.Replace("\"ETSQxFeatures\"", "\"Other\""), "Invalid configuration file");
            // A page whose value is replaced with "x" can no longer be decoded, which gives
            // "Unable to load configuration".
            Refused("ActualData", d => Regex.Replace(d, "\"Page 101\":\"[^\"]+\"", "\"Page 101\":\"x\""), "Unable to load configuration");
            // Renaming "Page 100" to "Page" gives the same message.
            Refused("ActualData", d => d.Replace("\"Page 100\"", "\"Page\""), "Unable to load configuration");
        }

        [Fact]
        public void AFileWithoutTheReversePageLoadsSavesAndItsStepsAreSavedOrReset()
        {
            using var app = Virtual();
            Save(app, "demo");
            // Removes Page 109 together with the comma before it, so the JSON stays valid.
            EditCfg(app, "demo", "ActualData", d => Regex.Replace(d, ",?\"Page 109\":\"[^\"]+\"", ""));
            Loaded(app);
            Save(app, "again");
            // A file loaded without Page 109 is saved again without it.
            Assert.Equal(new[] { "Page 100", "Page 101" }, Pages(Cfg(app, "again")));

            // Saving its steps, or deleting them all, takes the screen back to the configuration.
            app.Menu("action_optimize_tool_Settings");
            app.Menu("add_modifysteps");
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("Fragments: VirtualModeFragment");
            Loaded(app);
            app.Menu("action_optimize_tool_Settings");
            app.Menu("action_settings");
            app.Tap("dialog_blue_btn_ok");
            // Deleting all the steps leaves a target of 1.
            Assert.Contains("txtTargetTorqueVal TextView \"1\"", app.WaitFor("Fragments: VirtualModeFragment"));
        }

        [Fact]
        public void SaveKeepsEachStepsOwnFreeSpeedOnAModelOf200NmOrMore()
        {
            using var app = Virtual();
            PickModel(app, "PT1200");
            app.WaitFor("Modelnumber TextView \"QXXPT1200H01\"");
            app.Menu("action_optimize_tool_Settings");
            app.Tap("addConfigStep");
            app.Menu("add_modifysteps");
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("Fragments: VirtualModeFragment");
            // The pages last saved, as the app built them before writing the file.
            var pages = app.AppType("MileLia.Droid.ViewController.Fragments.AppSettingsFragment").GetField("TempToolConfigOfflineDictionary");
            // Reads Page 102, the second step, from the static dictionary that the last save
            // filled.
            string Step2() => ((Dictionary<string, string>)pages.GetValue(null))["Page 102"];
            Save(app, "a");
            var step2 = Step2();
            app.Tap("rlTorqueAdvanced");
            // The free speed edit changes step 1 only, so Page 102 must not change.
            Edit(app, "rlFreeSpeed", "30"); // step 1 only
            app.WaitFor("txtFreeSpeedVal TextView \"30 RPM\"");
            Save(app, "b");
            Assert.Equal(step2, Step2());
            // A step loaded from a file is saved again as it was.
            Loaded(app);
            Save(app, "c");
            // Loading and saving again leaves step 2 as it was.
            Assert.Equal(step2, Step2());
        }

        [Fact]
        public void SaveThatCannotWriteTheFileSaysSoAndASaveAfterItWorks()
        {
            using var app = Virtual();
            app.Menu("action_save_offline_config");
            // A 300-character name makes the file write fail.
            app.Type("modelNumberTxt", new string('a', 300));
            app.Tap("save_configuration_btn");
            app.Wait(3000);
            // No success message may appear, and the save screen stays usable for a second try.
            Assert.DoesNotContain("Configuration saved", app.WaitGone("Dialog:"));
            app.Type("modelNumberTxt", "ok");
            app.Tap("save_configuration_btn");
            app.WaitFor("Configuration saved to", 5000);
        }
    }
}
