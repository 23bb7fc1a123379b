using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using MileLia.Model;
using Newtonsoft.Json;
using NewUser = MileLia.Model.UserRegistration.NewUser;
using RootObjectResponse = MileLia.Model.ResponseModel.RootObjectResponse;
using Organization = MileLia.Model.OrganisationInput.Organization;
using RootObjectOrganisation = MileLia.Model.OrganisationModel.RootObjectOrganisation;
using RootObjectOrgMembershipinput = MileLia.Model.OrgMembershipinput.RootObjectOrgMembershipinput;
using RootObjectSiteInput = MileLia.Model.SiteInput.RootObjectSiteInput;
using RootObjectSite = MileLia.Model.SiteModel.RootObjectSite;
using RootObjectAddSite = MileLia.Model.AddSiteModel.RootObjectAddSite;
using RootObjectRelationship = MileLia.Model.RelationshipModel.RootObjectRelationship;
using RootObjectRelationshipResponse = MileLia.Model.RelationshipResponseModel.RootObjectRelationshipResponse;
using RootObjectAddTool = MileLia.Model.AddToolModel.RootObjectAddTool;
using RootObjectUserTool = MileLia.Model.AddUserToolModel.RootObjectUserTool;
using RootObjectDynamicErrorCode = MileLia.Model.DynamicErrorCodesModel.RootObjectDynamicErrorCode;
using RootObjectOrgMembershipResponse = MileLia.Model.OrgMembership.RootObjectOrgMembershipResponse;
using RootObjectAddOrganization = MileLia.Model.CreateOrganization.RootObjectAddOrganization;

namespace MileLia.Services
{
    /// <summary>
    /// The HTTP calls behind ServiceRequest: JSON bodies in and out with Newtonsoft.Json. Error
    /// replies are not thrown; their body is read into the same reply type, so callers see the
    /// service's errors/description/details. Only Login and the error-code calls send Basic
    /// credentials; every other call goes without any.
    /// </summary>
    public class HttpServices
    {
        static readonly HttpClient client = new HttpClient();

        public async Task<RootObjectResponse> AuthenticatePost(string url, NewUser content)
        {
            return await Send<RootObjectResponse>(HttpMethod.Post, url, new UserRegistration.RootObject { user = content });
        }

        public async Task<HttpResponseMessage> SetPassword(string url, UserPassword content)
        {
            return await Send(HttpMethod.Post, url, content);
        }

        public async Task<HttpResponseMessage> AuthenticateGet(string url, string username, string pwd)
        {
            return await Send(HttpMethod.Get, url, null, username, pwd);
        }

        public async Task<RootObjectDynamicErrorCode> Errorcodes(string url, string username, string pwd)
        {
            return await Send<RootObjectDynamicErrorCode>(HttpMethod.Get, url, null, username, pwd);
        }

        public async Task<RootObjectDynamicErrorCode> GetnextErrorcodes(string url, string username, string pwd)
        {
            return await Send<RootObjectDynamicErrorCode>(HttpMethod.Get, url, null, username, pwd);
        }

        public async Task<List<FirmwareModel.Article>> FirmwareFiles(string url)
        {
            return (await Send<ArticleList>(HttpMethod.Get, url))?.articles;
        }

        public async Task<List<ArticleModel.ArticleAttachment>> ArticleFiles(string url)
        {
            return (await Send<ArticleModel.RootObjectArticle>(HttpMethod.Get, url))?.article_attachments;
        }

        /// <summary>
        /// The url is absolute (an attachment content_url); redirects are followed.
        /// </summary>
        public async Task<byte[]> DownloadFileAsync(string url)
        {
            return await client.GetByteArrayAsync(url);
        }

        public async Task<RootObjectOrganisation> GetOrganisations(string url)
        {
            return await Send<RootObjectOrganisation>(HttpMethod.Get, url);
        }

        public async Task<RootObjectOrganisation> AutocompleteOrganisations(string url)
        {
            return await Send<RootObjectOrganisation>(HttpMethod.Get, url);
        }

        public async Task<RootObjectAddOrganization> FetchUserOrganization(string url)
        {
            return await Send<RootObjectAddOrganization>(HttpMethod.Get, url);
        }

        public async Task<RootObjectSite> FetchUserSite(string url)
        {
            return await Send<RootObjectSite>(HttpMethod.Get, url);
        }

        public async Task<RootObjectSite> FetchOrgSite(string url)
        {
            return await Send<RootObjectSite>(HttpMethod.Get, url);
        }

        public async Task<RootObjectSite> GetSites(string url)
        {
            return await Send<RootObjectSite>(HttpMethod.Get, url);
        }

        public async Task<RootObjectAddOrganization> CreateOrganisation(string url, Organization orginput)
        {
            return await Send<RootObjectAddOrganization>(HttpMethod.Post, url, new OrganisationInput.RootObjectOrganisationInput { organization = orginput });
        }

        /// <summary>
        /// The record type travels in the body; the screen leaves it empty, so it is set here.
        /// </summary>
        public async Task<RootObjectAddSite> CreateSite(string url, RootObjectSiteInput siteInput)
        {
            siteInput.data.type = siteInput.data.type ?? "sites";
            return await Send<RootObjectAddSite>(HttpMethod.Post, url, siteInput);
        }

        public async Task<RootObjectRelationshipResponse> OrgSiteRelationship(string url, RootObjectRelationship relationship)
        {
            return await Send<RootObjectRelationshipResponse>(HttpMethod.Post, url, relationship);
        }

        public async Task<RootObjectOrgMembershipResponse> OrgUserRelationship(string url, RootObjectOrgMembershipinput input)
        {
            return await Send<RootObjectOrgMembershipResponse>(HttpMethod.Post, url, input);
        }

        public async Task<RootObjectRelationshipResponse> SiteUserRelationship(string url, RootObjectRelationship relationship)
        {
            return await Send<RootObjectRelationshipResponse>(HttpMethod.Post, url, relationship);
        }

        public async Task<RootObjectRelationshipResponse> UserSiteRelationship(string url, RootObjectRelationship relationship)
        {
            return await Send<RootObjectRelationshipResponse>(HttpMethod.Post, url, relationship);
        }

        public async Task<List<UserToolRelationship.Datum>> UserToolRelationship(string url)
        {
            return (await Send<UserToolRelationship.RootObjectUserToolRelationship>(HttpMethod.Get, url))?.data;
        }

        /// <summary>
        /// The tool record is keyed by its serial number (external_id), which is how
        /// Toolwithexternalid finds it again when the service reports that it already exists.
        /// </summary>
        public async Task<RootObjectAddTool> AddTools(string url, RootObjectAddTool tool)
        {
            tool.data.type = tool.data.type ?? "tools";
            tool.data.external_id = tool.data.external_id ?? tool.data.attributes?.serial_number;
            return await Send<RootObjectAddTool>(HttpMethod.Post, url, tool);
        }

        public async Task<List<ToolwithExternalId.Datum>> Toolwithexternalid(string url)
        {
            return (await Send<ToolwithExternalId.RootObjectToolwithExternalid>(HttpMethod.Get, url))?.data;
        }

        public async Task<RootObjectUserTool> AddTooltoUser(string url, long userId, string toolId)
        {
            return await Relate(url, "users_tools", string.Format("zen:user:{0}", userId), toolId);
        }

        public async Task<RootObjectUserTool> AddTooltoSite(string url, string siteId, string toolId)
        {
            return await Relate(url, "sites_tools", siteId, toolId);
        }

        public async Task<HttpResponseMessage> DeleteTool(string url)
        {
            return await Send(HttpMethod.Delete, url);
        }

        public async Task<List<ToolsDashboard.Datum>> GetToolsDashboardDetails(string url)
        {
            return (await Send<ToolsDashboard.RootObjectToolsDashboard>(HttpMethod.Get, url))?.data;
        }

        async Task<RootObjectUserTool> Relate(string url, string type, string source, string target)
        {
            var relationship = new RootObjectRelationship { data = new RelationshipModel.Data { relationship_type = type, source = source, target = target } };
            return await Send<RootObjectUserTool>(HttpMethod.Post, url, relationship);
        }

        /// <summary>
        /// Reads the reply body, success or error, into T.
        /// </summary>
        async Task<T> Send<T>(HttpMethod method, string url, object body = null, string username = null, string pwd = null)
        {
            var response = await Send(method, url, body, username, pwd);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        async Task<HttpResponseMessage> Send(HttpMethod method, string url, object body = null, string username = null, string pwd = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (username != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + pwd)));
            }
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            return await client.SendAsync(request);
        }

        /// <summary>
        /// Help-centre reply of an article search: the articles of the requested labels.
        /// </summary>
        class ArticleList
        {
            public List<FirmwareModel.Article> articles { get; set; }
        }
    }
}
