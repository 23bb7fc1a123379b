/*
 * Starts the app either from a first run or through App.Home and checks the first-run flow and
 * settings that survive App.Restart. It also covers the licence screen's language, the About
 * links, each drawer screen and the error-code list. Rows counts the rows of a list in the screen
 * text.
 */
using System.Text.RegularExpressions;

namespace MileLia.Tests.Jobs
{
    /// <summary>
    /// A language change sets the process's default culture (MileLiaApplication), which every app
    /// started in this test process shares, so these tests run apart from the others.
    /// </summary>
    [CollectionDefinition(nameof(StartTests), DisableParallelization = true)]
    [Collection(nameof(StartTests))]
    public class StartTests
    {
        /// <summary>
        /// Each row appears as "id TextView ...", so the match count is the number of rows with
        /// that id. The id is used as a regex pattern as given.
        /// </summary>
        static int Rows(string screen, string id) => Regex.Matches(screen, id + " TextView").Count;

        [Fact]
        public void FirstRunShowsTheLicenceThenAppSettingsWithTheDrawerLockedUntilNextAndASecondStartSkipsIt()
        {
            using var app = new App();
            Assert.Contains("terms of use", app.WaitFor("LegalScreenActivity"));
            app.Tap("btn_license_continue");
            var screen = app.WaitFor("Fragments: AppSettingsFragment");
            // Until Next is tapped, the drawer is closed and locked and the button reads "Done";
            // afterwards both are gone.
            Assert.Contains("(drawer closed, locked)", screen);
            Assert.Contains("BtnNext Button \"Done\"", screen);
            app.Tap("BtnNext");
            screen = app.WaitFor("Fragments: HomeToolSettingsFragment");
            Assert.DoesNotContain("locked", screen);
            Assert.DoesNotContain("BtnNext", screen);
            // Restart keeps the data folder, so the second start skips the licence and goes
            // straight to home.
            app.Restart();
            screen = app.WaitFor("Fragments: HomeToolSettingsFragment");
            Assert.DoesNotContain("LegalScreenActivity", screen);
        }

        [Fact]
        public void LanguageAndUserModePersistAcrossARestart()
        {
            using var app = App.Home();
            app.Menu("teldarel_qx_settings");
            // Language item 3 reads back as French and user mode item 0 as Assembly after the
            // restart.
            app.Choose("RlLanguageSelection", 3);
            app.Choose("RlUserMode", 0);
            app.Restart();
            app.Menu("teldarel_qx_settings");
            var screen = app.WaitFor("txtLanguageSelected TextView \"French\"");
            Assert.Contains("txtUserModeSelected TextView \"Assembly\"", screen);
        }

        [Fact]
        public void ChoosingTheCurrentLanguageChangesNothing()
        {
            using var app = App.Home();
            app.Menu("teldarel_qx_settings");
            app.Menu("home");
            app.Back();
            // A language change would reload the drawer's menu (its titles as the drawer shows them).
            var before = app.WaitFor("menu tool_settings \"Configuration\"");
            // Item 0 is the current language, so the screen text stays exactly as before.
            app.Choose("RlLanguageSelection", 0);
            Assert.Equal(before, app.Screen());
        }

        [Fact]
        public void TheLicenceScreensLanguageIsTheOneAppSettingsShowsAndChecks()
        {
            using var app = new App();
            app.WaitFor("LegalScreenActivity");
            // On the licence screen, Spanish is item 1 of the dropdown and is listed as "Español".
            // In App settings, the same language is item 6, "Spanish", and both lists must mark it
            // checked.
            app.Choose("layout_language_dropdown", 1);
            app.WaitFor("FrgAppSettings_textview_current_choice TextView \"Spanish\"");
            app.Tap("layout_language_dropdown");
            Assert.Contains("#1 RadioButton \"Español\" checked", app.Screen());
            // btnNo closes the reopened list without choosing again.
            app.Tap("btnNo");
            app.Tap("btn_license_continue");
            app.WaitFor("txtLanguageSelected TextView \"Spanish\"");
            app.Tap("RlLanguageSelection");
            Assert.Contains("#6 RadioButton \"Spanish\" checked", app.Screen());
        }

        [Fact]
        public void AboutShowsTheVersionAndItsLinksOpenTheBrowserMailAndDialer()
        {
            using var app = App.Home();
            app.Menu("about_app");
            app.WaitFor("AppVersionTxt TextView \"App version v1.0\"");
            // Each link is checked by the intent the app starts: VIEW for web pages, SENDTO for
            // mail and DIAL for the phone number.
            app.Tap("TxtMoreInfo");
            app.WaitFor("act=android.intent.action.VIEW dat=http://www.tools-vendor.example/connect");
            app.Tap("TxtCustomerService");
            app.WaitFor("act=android.intent.action.SENDTO dat=mailto:support@tools-vendor.example");
            app.Tap("TxtTechnicalSupport");
            app.WaitFor("act=android.intent.action.DIAL dat=tel:1-555-010-0000");
            app.Tap("TxtPrivacyPolicy");
            app.WaitFor("act=android.intent.action.VIEW dat=https://company.tools-vendor.example/privacy-policy.html");
        }

        [Fact]
        public void EveryDrawerItemOpensItsScreenWithNoToolAndTheAccountHeaderOpensLogin()
        {
            using var app = App.Home();
            foreach (var (item, fragment) in new[] { ("more_configurations", "MoreConfigurations"), ("cloning", "Clone"), ("tool_logs", "ToolLogs"),
                ("audit_logs", "AuditLogs"), ("qx_tool_diagnostics", "ToolDiagnostics"), ("ets_setup", "ToolSetup"),
                ("teldarel_qx_settings", "AppSettings"), ("about_app", "AppAbout"), ("tool_settings", "HomeToolSettings") })
            {
                // Each drawer item is checked by its fragment name and by the absence of "Crash"
                // on screen, with no tool attached. tool_settings comes last, which returns to
                // home.
                app.Menu(item);
                Assert.DoesNotContain("Crash", app.WaitFor("Fragments: " + fragment + "Fragment"));
            }
            app.Menu("home");
            app.Tap("navigation_header_container");
            app.WaitFor("Activity: LoginActivity");
        }

        [Fact]
        public void NextOpensVirtualModeWhenItIsOnAndTheAssetsAreImportedOnceAndListedFromTheDatabase()
        {
            // The toggle is tapped on App settings before Next, so Next opens virtual mode with
            // the drawer unlocked.
            using var app = App.Home(a => a.Tap("VirtualModeToggle"));
            Assert.DoesNotContain("locked", app.WaitFor("Fragments: VirtualModeFragment"));
            app.Tap("rl_model_number");
            Assert.Equal(5, Rows(app.WaitFor("QXXPT1200H01"), "textViewModelListItem"));
            // After the restart, the error codes come from the database filled on the first start:
            // 10 rows, each with its description.
            app.Restart();
            app.Menu("qx_tool_diagnostics");
            app.Tap("frame_error_codes");
            var screen = app.WaitFor("Activity: ErrorCodesDescActivity");
            Assert.Equal(10, Rows(screen, "txtErrorcode"));
            Assert.Contains("txtErrorDesc TextView \"Motor stall: the motor stopped before reaching the target\"", screen);
        }

        [Fact]
        public void TheErrorCodeSearchFiltersTheLocalListByCode()
        {
            using var app = App.Home();
            app.Menu("qx_tool_diagnostics");
            app.Tap("frame_error_codes");
            app.WaitFor("Activity: ErrorCodesDescActivity");
            // The search ignores case, so "e002" finds E002.
            app.Type("inputTxtSearch", "e002");
            var screen = app.Screen();
            Assert.Equal(1, Rows(screen, "txtErrorcode"));
            Assert.Contains("txtErrorcode TextView \"E002\"", screen);
            // "stall" appears in a description but in no code, so the list is empty: the filter
            // only looks at codes.
            app.Type("inputTxtSearch", "stall");
            Assert.Equal(0, Rows(app.Screen(), "txtErrorcode"));
        }
    }
}
