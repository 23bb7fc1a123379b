using System.Net;
using MileLia.Model;
using Newtonsoft.Json;

namespace MileLia.Tests.Cloud
{
    /// <summary>ServiceRequest against the help-desk stand-in: one flow per cloud job.</summary>
    public class ServiceRequestTests : CloudTest
    {
        const string Email = "ann@x.test", Serial = "QXSN000000000123";

        public ServiceRequestTests()
        {
            var mce = Directory.CreateDirectory(Path.Combine(Dir, "articles", "TagStart_MCEFirmware_TagEnd", "mce 1.3.0.0")).FullName;
            File.WriteAllBytes(Path.Combine(mce, "qx_mce.out"), new byte[] { 1, 2, 3, 250 });
            Directory.CreateDirectory(Path.Combine(Dir, "articles", "TagStart_DisplayFirmware_TagEnd", "temp"));
            File.WriteAllText(Path.Combine(Dir, "codes.json"), "[" + string.Join(",", Enumerable.Range(1, 5).Select(i => $"{{\"error_code\":\"E0{i}\",\"code_description\":\"Code {i}\"}}")) + "]");
            Start(Path.Combine(Dir, "articles"), Path.Combine(Dir, "codes.json"));
        }

        async Task<ResponseModel.RootObjectResponse> Login(string password, HttpStatusCode expected)
        {
            var reply = await service.Login(Email, password);
            Assert.Equal(expected, reply.StatusCode);
            return JsonConvert.DeserializeObject<ResponseModel.RootObjectResponse>(await reply.Content.ReadAsStringAsync());
        }

        static RelationshipModel.RootObjectRelationship Relationship(string type, string source, string target) =>
            new RelationshipModel.RootObjectRelationship { data = new RelationshipModel.Data { relationship_type = type, source = source, target = target } };

        [Fact]
        public async Task SignUpSetPasswordAndLogin()
        {
            long id = await Account("Ann", Email);
            var again = await service.SignUp(new UserRegistration.NewUser { name = "Ann", email = Email, verified = true });
            Assert.Null(again.user);
            Assert.Contains(Email, again.details.email[0].description);
            var user = (await Login(Password, HttpStatusCode.OK)).user;
            Assert.Equal((id, "Ann", Email), (user.id, user.name, user.email));
            var refused = await Login("wrong", HttpStatusCode.Unauthorized);
            Assert.Null(refused.user);
            Assert.False(string.IsNullOrEmpty(refused.description));
        }

        [Fact]
        public async Task OrganisationSiteAndRelationships()
        {
            long id = await Account("Ann", Email);
            Assert.Equal(0, (await service.AutocompleteOrganisations("Acm")).count);
            var org = (await service.CreateOrganisation(new OrganisationInput.Organization { name = "Acme" })).organization;
            Assert.Null((await service.CreateOrganisation(new OrganisationInput.Organization { name = "acme" })).organization);
            await service.OrgUserRelationship(id, new OrgMembershipinput.RootObjectOrgMembershipinput { organization_membership = new OrgMembershipinput.OrganizationMembership { user_id = id, organization_id = org.id } });
            var found = await service.AutocompleteOrganisations("acm");
            Assert.Equal((1, org.id), (found.count, found.organizations[0].id));

            var input = new SiteInput.RootObjectSiteInput { data = new SiteInput.Data { external_id = "Acme-North", attributes = new SiteInput.Attributes { site_name = "Acme-North", organization_id = org.id, created_by = id } } };
            var site = (await service.CreateSite(input)).data;
            var duplicate = await service.CreateSite(input);
            Assert.Null(duplicate.data);
            Assert.NotNull(duplicate.errors[0].detail);
            Assert.NotNull((await service.OrgSiteRelationship(Relationship("orgs_sites", $"zen:organization:{org.id}", site.id))).data);
            await service.SiteUserRelationship(Relationship("sites_users", site.id, $"zen:user:{id}"));
            await service.UserSiteRelationship(Relationship("users_sites", $"zen:user:{id}", site.id));

            Assert.Equal("Acme-North", (await service.FetchOrgSite(org.id)).data.Single().attributes.site_name);
            Assert.Equal(site.id, (await service.FetchUserSite(id)).data.Single().id);
            long orgId = (long)(await Login(Password, HttpStatusCode.OK)).user.organization_id;
            Assert.Equal("Acme", (await service.FetchUserOrganization(orgId)).organization.name);
            Assert.Null((await service.FetchUserOrganization(0)).organization);
        }

        [Fact]
        public async Task AddFindListAndDeleteTool()
        {
            long id = await Account("Ann", Email);
            AddToolModel.RootObjectAddTool Tool() => new AddToolModel.RootObjectAddTool { data = new AddToolModel.Data { attributes = new AddToolModel.Attributes { model_number = "QXXAP1020E01", serial_number = Serial, remarks = "", created_by = id } } };
            var tool = (await service.AddTool(Tool())).data;
            Assert.Null((await service.AddTool(Tool())).data);
            Assert.Equal(tool.id, (await service.Toolwithexternalid(Serial)).Single().id);
            Assert.NotNull((await service.AddTooltoUser(id, tool.id)).data);
            Assert.Null((await service.AddTooltoSite(" ", tool.id)).data);
            Assert.Equal(Serial, (await service.ToolsDashboard(id)).Single().attributes.serial_number);

            var link = (await service.UserToolRelationship(id)).Single(l => l.target == tool.id);
            Assert.True((await service.DeleteTool(link.id)).IsSuccessStatusCode);
            Assert.Empty(await service.ToolsDashboard(id));
        }

        [Fact]
        public async Task ErrorCodesPagedWithCredentials()
        {
            await Account("Ann", Email);
            Assert.Null((await service.Dynamicerrorcodes(Email, "wrong")).data);
            var page = await service.Dynamicerrorcodes(Email, Password);
            var codes = page.data.Select(d => d.attributes.error_code).ToList();
            while (page.links?.next != null)
            {
                page = await service.getnextDynamicerrorcodes(page.links.next.ToString(), Email, Password);
                codes.AddRange(page.data.Select(d => d.attributes.error_code));
            }
            Assert.Equal(new[] { "E01", "E02", "E03", "E04", "E05" }, codes);
        }

        [Fact]
        public async Task FirmwareArticlesByLabelAndAttachment()
        {
            var article = (await service.FirmwareMCEData()).Single();
            Assert.Equal("mce 1.3.0.0", article.name);
            Assert.Equal("temp", (await service.FirmwareDisplayData()).Single().name);
            var attachment = (await service.ArticleData(article.id)).Single();
            Assert.Equal("qx_mce.out", attachment.display_file_name);
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, await service.Downloadfile(attachment.content_url));
        }
    }
}
