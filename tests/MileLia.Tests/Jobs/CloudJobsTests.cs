using MileLia.Model;
using MileLia.Tests.Cloud;
using Newtonsoft.Json;

namespace MileLia.Tests.Jobs
{
    /// <summary>
    /// The account jobs (sign in, register, profile, my tools, cloud error codes) from the app's start
    /// against the help-desk stand-in.
    /// </summary>
    public class CloudJobsTests : CloudTest
    {
        /// <summary>
        /// The serial number stored on page 20 of the simulated tool's default image.
        /// </summary>
        const string Serial = "QXSN000000000123";

        public CloudJobsTests()
        {
            // The JSON array holds three entries: for i = 1 it writes error_code "C91" with
            // code_description "Cloud code 1", and the last is "C93".
            File.WriteAllText(Path.Combine(Dir, "codes.json"), "[" + string.Join(",", Enumerable.Range(1, 3).Select(i => $"{{\"error_code\":\"C9{i}\",\"code_description\":\"Cloud code {i}\"}}")) + "]");
            // A null articles folder is passed because these tests use only the error codes.
            Start(null, Path.Combine(Dir, "codes.json"));
        }

        [Fact]
        public async Task SignInStoresTheUserAndOpensTheProfileAWrongPasswordStoresNothing()
        {
            await Account("Ann", "ann@x.test");
            using var app = App.Home();
            OpenAccount(app);
            // Signs in with a wrong password first: the error dialog is closed and the login
            // screen left before trying again.
            SignIn(app, "ann@x.test", "wrong");
            app.WaitFor("Invalid email or password");
            app.Tap("dialog_blue_btn_ok");
            app.Back();
            OpenAccount(app);

            SignIn(app, "ann@x.test");
            var screen = app.WaitFor("Activity: UserDetailsActivity");
            Assert.Contains("[Profile]", screen);
            app.WaitGone("Dialog:");
            app.Back();
            OpenAccount(app);
            // Reopening the account header after Back goes straight to the profile, showing the
            // stored name.
            Assert.Contains("username TextView \"Ann\"", app.WaitFor("Activity: UserDetailsActivity"));
        }

        [Fact]
        public async Task RegisterRefusesABadEmailAndMismatchedPasswordsBeforeAnyCall()
        {
            using var app = App.Home();
            OpenAccount(app);
            app.Tap("btnregister");
            app.Type("editTextName", "Bob");
            app.Type("editTextEmail", "bob@x");
            app.Type("editTextPassword", Password);
            app.Type("editTextConfirmPassword", "Secret2@");
            // Tapping the email field and typing the same address again brings up the
            // invalid-address message with Register disabled.
            app.Tap("editTextEmail");
            app.Type("editTextEmail", "bob@x");
            var screen = app.WaitFor("Invalid e-mail address");
            Assert.Contains("buttonSignup Button \"Register\" disabled", screen);
            app.Tap("buttonSignup");
            // Tapping the disabled button opens no dialog and stays on sign-up.
            Assert.DoesNotContain("Dialog:", app.WaitFor("Activity: SignUpActivity"));

            app.Type("editTextEmail", "bob@x.test");
            app.Tap("editTextPassword");
            app.Tap("buttonSignup");
            app.WaitFor("The passwords do not match");
            Assert.Contains("Activity: SignUpActivity", app.Screen());
            // Signs both addresses up through the service and expects a user back each time, as
            // the test's evidence that the app created neither account.
            foreach (var email in new[] { "bob@x", "bob@x.test" })
                Assert.NotNull((await service.SignUp(new UserRegistration.NewUser { name = "Bob", email = email, verified = true })).user);
        }

        /// <summary>Registers Bob from the account screen up to the organisation and site screen.</summary>
        static App SignUpBob()
        {
            // The caller owns the returned App and must dispose it.
            var app = App.Home();
            OpenAccount(app);
            app.Tap("btnregister");
            app.Type("editTextName", "Bob");
            app.Type("editTextEmail", "bob@x.test");
            app.Type("editTextPassword", Password);
            app.Type("editTextConfirmPassword", Password);
            // The last tap moves focus away from the confirm field before Register is tapped.
            app.Tap("editTextPassword");
            app.Tap("buttonSignup");
            app.WaitFor("Activity: Site_OrgActivity");
            return app;
        }

        [Fact]
        public async Task RegisterCreatesTheUserThenANewOrganisationAndSiteRelatedASiteWithoutDashIsRefused()
        {
            using var app = SignUpBob();
            app.Type("edtOrg", "Zeta");
            app.WaitGone("Dialog:");
            app.Type("edtSite", "ZetaNorth");
            app.Tap("btnRegister");
            // A site name without a dash is refused with a dialog, and the form keeps its text.
            app.WaitFor("Invalid site name");
            app.Tap("dialog_blue_btn_ok");
            app.Type("edtSite", "Zeta-North");
            app.Tap("btnRegister");
            // Success returns to the login screen, opened from MainActivity.
            app.WaitFor("Activity: LoginActivity  [MainActivity > LoginActivity]");

            var login = await service.Login("bob@x.test", Password);
            var me = JsonConvert.DeserializeObject<ResponseModel.RootObjectResponse>(await login.Content.ReadAsStringAsync()).user;
            Assert.Equal(("Bob", true), (me.name, login.IsSuccessStatusCode));
            // The new user's organisation, its single site, and the user's single site are read
            // back from the service to check that all three were created and related.
            var org = (await service.FetchUserOrganization((long)me.organization_id)).organization;
            Assert.Equal("Zeta", org.name);
            var site = (await service.FetchOrgSite(org.id)).data.Single();
            Assert.Equal("Zeta-North", site.attributes.site_name);
            Assert.Equal(site.id, (await service.FetchUserSite(me.id)).data.Single().id);
        }

        [Fact]
        public async Task RegisterLooksUpTheSitesOfAnOrganisationChosenAfterAnEmptyLookupAndKeepsADashInItsName()
        {
            // Acme has no sites; Be-ta gets one site, "Be-ta-South", related to it through an
            // orgs_sites relationship.
            await service.CreateOrganisation(new OrganisationInput.Organization { name = "Acme" });
            long org = (await service.CreateOrganisation(new OrganisationInput.Organization { name = "Be-ta" })).organization.id;
            var site = new SiteInput.RootObjectSiteInput { data = new SiteInput.Data { external_id = "Be-ta-South", attributes = new SiteInput.Attributes { site_name = "Be-ta-South", organization_id = org } } };
            string siteId = (await service.CreateSite(site)).data.id;
            await service.OrgSiteRelationship(new RelationshipModel.RootObjectRelationship { data = new RelationshipModel.Data { relationship_type = "orgs_sites", source = $"zen:organization:{org}", target = siteId } });
            using var app = SignUpBob();
            app.Type("edtOrg", "Acme");
            app.WaitGone("Dialog:");
            app.Type("edtSite", "Acme-North");
            // Acme has no sites; every lookup started while typing has ended.
            app.Wait(500);
            // The organisation changes while the site text stays; tapping the site offers the new one's sites.
            app.Type("edtOrg", "Be-ta");
            app.WaitGone("Dialog:");
            app.Tap("edtSite");
            app.WaitGone("Dialog:");
            // Picks the first site offered for Be-ta, replacing the typed Acme-North.
            app.Item("edtSite", 0);
            app.Tap("btnRegister");
            app.WaitFor("Activity: LoginActivity  [MainActivity > LoginActivity]");

            var me = JsonConvert.DeserializeObject<ResponseModel.RootObjectResponse>(await (await service.Login("bob@x.test", Password)).Content.ReadAsStringAsync()).user;
            Assert.Equal(org, me.organization_id);
            // Be-ta still has one site, the existing one, and the user is related to it, so no new
            // site was made.
            Assert.Equal(siteId, (await service.FetchOrgSite(org)).data.Single().id);
            Assert.Equal(siteId, (await service.FetchUserSite(me.id)).data.Single().id);
        }

        [Fact]
        public async Task RegisterThatFailsClosesTheWaitAndSaysSo()
        {
            await service.CreateOrganisation(new OrganisationInput.Organization { name = "HP" });
            using var app = SignUpBob();
            // Two letters are too few for a lookup, so the existing organisation is created again and refused.
            app.Type("edtOrg", "HP");
            app.Type("edtSite", "HP-North");
            app.Tap("btnRegister");
            // The wait closes, the failure message shows, and the user stays on the organisation
            // and site screen.
            app.WaitFor("Please try again later.");
            Assert.Contains("Activity: Site_OrgActivity", app.Screen());
        }

        [Fact]
        public async Task ProfileShowsNameEmailOrganisationAndSiteAndSignOutDeletesTheStoredUser()
        {
            // Cy belongs to Acme by an organisation membership and is linked to Acme-North by a
            // users_sites relationship, all before the app starts.
            long id = await Account("Cy", "cy@x.test");
            long org = (await service.CreateOrganisation(new OrganisationInput.Organization { name = "Acme" })).organization.id;
            await service.OrgUserRelationship(id, new OrgMembershipinput.RootObjectOrgMembershipinput { organization_membership = new OrgMembershipinput.OrganizationMembership { user_id = id, organization_id = org } });
            var site = new SiteInput.RootObjectSiteInput { data = new SiteInput.Data { external_id = "Acme-North", attributes = new SiteInput.Attributes { site_name = "Acme-North", organization_id = org, created_by = id } } };
            string siteId = (await service.CreateSite(site)).data.id;
            await service.UserSiteRelationship(new RelationshipModel.RootObjectRelationship { data = new RelationshipModel.Data { relationship_type = "users_sites", source = $"zen:user:{id}", target = siteId } });

            using var app = App.Home();
            OpenAccount(app);
            SignIn(app, "cy@x.test");
            var screen = app.WaitFor("SiteName TextView \"Acme-North\"");
            Assert.Contains("OrganisationName TextView \"Acme\"", screen);
            Assert.Contains("username TextView \"Cy\"", screen);
            Assert.Contains("description TextView \"cy@x.test\"", screen);
            app.WaitGone("Dialog:");
            app.Tap("button_signout");
            // Sign out returns to the main screen, and the account header then opens login, as no
            // user is stored.
            app.WaitFor("Activity: MainActivity  [MainActivity]");
            OpenAccount(app);
            app.WaitFor("Activity: LoginActivity");
        }

        [Fact]
        public async Task MyToolsAddsTheAttachedToolOnceFindsItByExternalIdAndDeleteUnlinksIt()
        {
            long id = await Account("Dee", "dee@x.test");
            using var app = App.Home();
            // Attach without Connect; the model text shows once the app has read the tool.
            app.Attach();
            app.WaitFor("QXXAP1020E01");
            OpenAccount(app);
            SignIn(app, "dee@x.test");
            app.WaitFor("Activity: UserDetailsActivity");
            // Tab 1 lists the attached tool by its Serialno and the user's tools by their own
            // rows.
            app.Item("tabs", 1);
            string row = $"usertoolserialnumbertextview TextView \"{Serial}\"";
            // Waits until the add button shows and no dialog is open, as the list loads from the
            // service.
            var screen = app.Until(s => s.Contains("Button_Delete") && !s.Contains("Dialog:"));
            Assert.DoesNotContain(row, screen);
            Assert.Contains($"Serialno TextView \"{Serial}\"", screen);

            app.Tap("Button_Delete");
            Assert.DoesNotContain("Button_Delete", app.Until(s => s.Contains(row) && !s.Contains("Dialog:")));
            // The service has exactly one tool with this external id, and it is the user's only
            // tool.
            var tool = (await service.Toolwithexternalid(Serial)).Single();
            Assert.Equal(tool.id, (await service.ToolsDashboard(id)).Single().id);

            app.Tap("deleteusertoolbutton");
            // Removing the tool empties the user's list in the app and on the service.
            Assert.DoesNotContain(row, app.Until(s => s.Contains("Button_Delete") && !s.Contains("Dialog:")));
            Assert.Empty(await service.ToolsDashboard(id));

            app.Tap("Button_Delete");
            app.Until(s => s.Contains(row) && !s.Contains("Dialog:"));
            // Adding again reuses the same tool id rather than making a second tool with the
            // serial.
            Assert.Equal(tool.id, (await service.Toolwithexternalid(Serial)).Single().id);
            Assert.Equal(tool.id, (await service.ToolsDashboard(id)).Single().id);
        }

        [Fact]
        public async Task ErrorCodesRefreshAsksToSignInWithNoUserThenPagesThroughTheServiceAndReplacesTheList()
        {
            await Account("Eve", "eve@x.test");
            using var app = App.Home();
            app.Menu("qx_tool_diagnostics");
            app.Tap("frame_error_codes");
            // Before a refresh, the list shows the codes the app starts with, such as E001.
            app.WaitFor("\"E001\"");
            app.Tap("btnRefresh_v3");
            app.WaitFor("Please log in to refresh the error codes.");
            app.Tap("dialog_blue_btn_ok");
            // Signing in from the prompt leads to the profile; Back returns to the error-code
            // screen.
            SignIn(app, "eve@x.test");
            app.WaitFor("Activity: UserDetailsActivity");
            app.WaitGone("Dialog:");
            app.Back();
            app.WaitFor("Activity: ErrorCodesDescActivity");

            app.Tap("btnRefresh_v3");
            // After the refresh, all three cloud codes are listed and the starting code E001 is
            // gone.
            var screen = app.Until(s => s.Contains("\"C93\"") && !s.Contains("Dialog:"));
            Assert.Contains("\"Cloud code 1\"", screen);
            Assert.Contains("\"C92\"", screen);
            Assert.DoesNotContain("\"E001\"", screen);
        }
    }
}
