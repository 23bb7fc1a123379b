/*
 * Sends the app's web-service calls through one shared HttpClient. Each public method builds its
 * request through Send, which adds an Authorization header when a username is given and a JSON
 * body when one is passed. Most typed methods then read the reply through Send<T>. Several methods
 * are aliases that make the same request under another name. AddTools and CreateSite fill in
 * missing body fields before sending, and the list methods unwrap the reply's list.
 * DownloadFileAsync goes to the client directly and returns raw bytes.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using MileLia.Model;
using Newtonsoft.Json;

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
        /// <summary>
        /// One client serves every instance and call; per-request headers go on the
        /// HttpRequestMessage, so no call changes shared client state.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The user is wrapped in a RootObject, so the body carries it under a user key.
        /// </summary>
        public Task<ResponseModel.RootObjectResponse> AuthenticatePost(string url, UserRegistration.NewUser content) =>
            Send<ResponseModel.RootObjectResponse>(HttpMethod.Post, url, new UserRegistration.RootObject { user = content });

        /// <summary>
        /// Returns the raw response, so the caller reads the status and body itself.
        /// </summary>
        public Task<HttpResponseMessage> SetPassword(string url, UserPassword content) => Send(HttpMethod.Post, url, content);

        /// <summary>
        /// Returns the raw response with Basic credentials attached; the caller reads the status
        /// and body.
        /// </summary>
        public Task<HttpResponseMessage> AuthenticateGet(string url, string username, string pwd) => Send(HttpMethod.Get, url, null, username, pwd);

        public Task<DynamicErrorCodesModel.RootObjectDynamicErrorCode> Errorcodes(string url, string username, string pwd) =>
            Send<DynamicErrorCodesModel.RootObjectDynamicErrorCode>(HttpMethod.Get, url, null, username, pwd);

        /// <summary>
        /// The same request as Errorcodes; only the URL the caller passes differs.
        /// </summary>
        public Task<DynamicErrorCodesModel.RootObjectDynamicErrorCode> GetnextErrorcodes(string url, string username, string pwd) => Errorcodes(url, username, pwd);

        /// <summary>
        /// An empty body deserializes to null, so the caller gets null here rather than an
        /// exception.
        /// </summary>
        public async Task<List<FirmwareModel.Article>> FirmwareFiles(string url) => (await Send<ArticleList>(HttpMethod.Get, url))?.articles;

        public async Task<List<ArticleModel.ArticleAttachment>> ArticleFiles(string url) =>
            (await Send<ArticleModel.RootObjectArticle>(HttpMethod.Get, url))?.article_attachments;

        /// <summary>
        /// The url is absolute (an attachment content_url); redirects are followed.
        /// </summary>
        public Task<byte[]> DownloadFileAsync(string url) => client.GetByteArrayAsync(url);

        /// <summary>
        /// AutocompleteOrganisations makes this same GET.
        /// </summary>
        public Task<OrganisationModel.RootObjectOrganisation> GetOrganisations(string url) => Send<OrganisationModel.RootObjectOrganisation>(HttpMethod.Get, url);

        public Task<OrganisationModel.RootObjectOrganisation> AutocompleteOrganisations(string url) => GetOrganisations(url);

        public Task<CreateOrganization.RootObjectAddOrganization> FetchUserOrganization(string url) => Send<CreateOrganization.RootObjectAddOrganization>(HttpMethod.Get, url);

        public Task<SiteModel.RootObjectSite> FetchUserSite(string url) => Send<SiteModel.RootObjectSite>(HttpMethod.Get, url);

        /// <summary>
        /// FetchOrgSite and GetSites make the same GET as FetchUserSite, read into the same site
        /// reply type.
        /// </summary>
        public Task<SiteModel.RootObjectSite> FetchOrgSite(string url) => FetchUserSite(url);

        public Task<SiteModel.RootObjectSite> GetSites(string url) => FetchUserSite(url);

        /// <summary>
        /// The organization is wrapped under an organization key before sending.
        /// </summary>
        public Task<CreateOrganization.RootObjectAddOrganization> CreateOrganisation(string url, OrganisationInput.Organization orginput) =>
            Send<CreateOrganization.RootObjectAddOrganization>(HttpMethod.Post, url, new OrganisationInput.RootObjectOrganisationInput { organization = orginput });

        /// <summary>
        /// The record type travels in the body; the screen leaves it empty, so it is set here.
        /// </summary>
        public Task<AddSiteModel.RootObjectAddSite> CreateSite(string url, SiteInput.RootObjectSiteInput siteInput)
        {
            // Only a null type is filled in; a type set by the caller is kept.
            siteInput.data.type = siteInput.data.type ?? "sites";
            return Send<AddSiteModel.RootObjectAddSite>(HttpMethod.Post, url, siteInput);
        }

        /// <summary>
        /// SiteUserRelationship and UserSiteRelationship make this same POST; only the body the
        /// caller builds differs.
        /// </summary>
        public Task<RelationshipResponseModel.RootObjectRelationshipResponse> OrgSiteRelationship(string url, RelationshipModel.RootObjectRelationship relationship) =>
            Send<RelationshipResponseModel.RootObjectRelationshipResponse>(HttpMethod.Post, url, relationship);

        public Task<OrgMembership.RootObjectOrgMembershipResponse> OrgUserRelationship(string url, OrgMembershipinput.RootObjectOrgMembershipinput input) =>
            Send<OrgMembership.RootObjectOrgMembershipResponse>(HttpMethod.Post, url, input);

        public Task<RelationshipResponseModel.RootObjectRelationshipResponse> SiteUserRelationship(string url, RelationshipModel.RootObjectRelationship relationship) =>
            OrgSiteRelationship(url, relationship);

        public Task<RelationshipResponseModel.RootObjectRelationshipResponse> UserSiteRelationship(string url, RelationshipModel.RootObjectRelationship relationship) =>
            OrgSiteRelationship(url, relationship);

        public async Task<List<UserToolRelationship.Datum>> UserToolRelationship(string url) =>
            (await Send<UserToolRelationship.RootObjectUserToolRelationship>(HttpMethod.Get, url))?.data;

        /// <summary>
        /// The tool record is keyed by its serial number (external_id), which is how
        /// Toolwithexternalid finds it again when the service reports that it already exists.
        /// </summary>
        public Task<AddToolModel.RootObjectAddTool> AddTools(string url, AddToolModel.RootObjectAddTool tool)
        {
            // These fill null fields only: a type or external_id already set by the caller is kept
            // over these defaults.
            tool.data.type = tool.data.type ?? "tools";
            // With no attributes, external_id stays null rather than throwing.
            tool.data.external_id = tool.data.external_id ?? tool.data.attributes?.serial_number;
            return Send<AddToolModel.RootObjectAddTool>(HttpMethod.Post, url, tool);
        }

        public async Task<List<ToolwithExternalId.Datum>> Toolwithexternalid(string url) =>
            (await Send<ToolwithExternalId.RootObjectToolwithExternalid>(HttpMethod.Get, url))?.data;

        /// <summary>
        /// The user side is a prefixed reference, so user id 42 becomes zen:user:42; the site side
        /// takes siteId as given.
        /// </summary>
        public Task<AddUserToolModel.RootObjectUserTool> AddTooltoUser(string url, long userId, string toolId) =>
            Relate(url, "users_tools", string.Format("zen:user:{0}", userId), toolId);

        public Task<AddUserToolModel.RootObjectUserTool> AddTooltoSite(string url, string siteId, string toolId) => Relate(url, "sites_tools", siteId, toolId);

        /// <summary>
        /// Returns the raw response; the caller checks whether the delete succeeded.
        /// </summary>
        public Task<HttpResponseMessage> DeleteTool(string url) => Send(HttpMethod.Delete, url);

        public async Task<List<ToolsDashboard.Datum>> GetToolsDashboardDetails(string url) =>
            (await Send<ToolsDashboard.RootObjectToolsDashboard>(HttpMethod.Get, url))?.data;

        /// <summary>
        /// Both tool links post the same relationship record, differing only in type, source and
        /// target.
        /// </summary>
        Task<AddUserToolModel.RootObjectUserTool> Relate(string url, string type, string source, string target) =>
            Send<AddUserToolModel.RootObjectUserTool>(HttpMethod.Post, url,
                new RelationshipModel.RootObjectRelationship { data = new RelationshipModel.Data { relationship_type = type, source = source, target = target } });

        /// <summary>
        /// Reads the reply body, success or error, into T.
        /// </summary>
        async Task<T> Send<T>(HttpMethod method, string url, object body = null, string username = null, string pwd = null)
        {
            // There is no status check, so an error reply's body is read into T like a success. A
            // network failure still throws from SendAsync, and a body that is not JSON throws from
            // DeserializeObject.
            var response = await Send(method, url, body, username, pwd);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        async Task<HttpResponseMessage> Send(HttpMethod method, string url, object body = null, string username = null, string pwd = null)
        {
            // A new request is built each time, since an HttpRequestMessage can be sent only once.
            var request = new HttpRequestMessage(method, url);
            if (username != null)
            {
                // The credentials are username:pwd in UTF-8, Base64-encoded; a and b give YTpi. A
                // null pwd still sends the username followed by a colon.
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + pwd)));
            }
            if (body != null)
            {
                // GET and DELETE calls pass no body here, so they send no content or content type.
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            // Completes once the response headers arrive; the callers read the body afterwards.
            return await client.SendAsync(request);
        }

        /// <summary>
        /// Help-centre reply of an article search: the articles of the requested labels.
        /// </summary>
        class ArticleList
        {
            /// <summary>
            /// Newtonsoft fills this from the reply's articles key; a reply without that key leaves
            /// the list null.
            /// </summary>
            public List<FirmwareModel.Article> articles { get; set; }
        }
    }
}
