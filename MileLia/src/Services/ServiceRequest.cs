/*
 * Builds the endpoint URLs for the help-desk and help-centre services and hands each request to
 * one HttpServices instance, returning what that call yields. Most methods append a fixed API
 * path, sometimes with a user, organisation, tool or article id, to baseURLprod or
 * basefirmwareUrl; Cloud resolves both bases when the object is constructed. None of the request
 * methods calls IsInternetAvailable, so callers choose whether to test connectivity first.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Connectivity;
using MileLia;
using System.Collections.Generic;
using MileLia.Model;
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
using UserToolDatum = MileLia.Model.UserToolRelationship.Datum;
using RootObjectAddTool = MileLia.Model.AddToolModel.RootObjectAddTool;
using ExternalIdToolDatum = MileLia.Model.ToolwithExternalId.Datum;
using RootObjectUserTool = MileLia.Model.AddUserToolModel.RootObjectUserTool;
using DashboardToolDatum = MileLia.Model.ToolsDashboard.Datum;
using RootObjectDynamicErrorCode = MileLia.Model.DynamicErrorCodesModel.RootObjectDynamicErrorCode;
using ArticleAttachment = MileLia.Model.ArticleModel.ArticleAttachment;
using Article = MileLia.Model.FirmwareModel.Article;
using RootObjectOrgMembershipResponse = MileLia.Model.OrgMembership.RootObjectOrgMembershipResponse;
using RootObjectAddOrganization = MileLia.Model.CreateOrganization.RootObjectAddOrganization;

namespace MileLia.Services
{
    public class ServiceRequest
    {
        /// <summary>
        /// One HttpServices instance per ServiceRequest carries every request this class makes.
        /// </summary>
        HttpServices httpServices = new HttpServices();

        /// <summary>
        /// Only the production help-desk and firmware bases are used by the methods; the test bases
        /// are kept alongside them but never read here. MILELIA_CLOUD_URL (e.g. http://127.0.0.1:5080/),
        /// when set, replaces the help-desk and help-centre hosts.
        /// </summary>
        static string Cloud(string host) => Environment.GetEnvironmentVariable("MILELIA_CLOUD_URL") is string { Length: > 0 } url ? url.TrimEnd('/') + (host.EndsWith("/") ? "/" : "") : host;
        string baseURLprod = Cloud("https://helpdesk.example/");
        string baseUrltemp = "https://helpdesk-test.example/";
        string basefirmwareUrltemp = "https://toolhelp-test.example/";
        string basefirmwareUrl = Cloud("https://toolhelp.example/");


        public async Task<RootObjectResponse> SignUp(NewUser content)
        {
            // baseURLprod ends in a slash, so the paths appended to it start without one.
            string url = baseURLprod + "api/v2/users.json";
            return await httpServices.AuthenticatePost(url, content);
        }

        public async Task<System.Net.Http.HttpResponseMessage> SetPassword(long Id, UserPassword content)
        {
            // The user id is formatted into the path, e.g. Id 42 gives
            // api/v2/users/42/password.json under the production base.
            string url = baseURLprod + string.Format("api/v2/users/{0}/password.json",Id);
            return await httpServices.SetPassword(url, content);
        }

        /// <summary>
        /// Credentials are passed per call; the raw HttpResponseMessage is returned so the caller
        /// decides success from the status code.
        /// </summary>
        public async Task<HttpResponseMessage> Login(string username, string pwd)
        {
            string url = baseURLprod + "api/v2/users/me.json";
            return await httpServices.AuthenticateGet(url,username,pwd);
        }

        public async Task<RootObjectDynamicErrorCode> Dynamicerrorcodes(string username, string pwd)
        {
            // This fetches only the first page of error_codes records; further pages go through
            // getnextDynamicerrorcodes.
            string url = baseURLprod + "api/sunshine/objects/records?type=error_codes";
            return await httpServices.Errorcodes(url, username, pwd);
        }

        public async Task<RootObjectDynamicErrorCode> getnextDynamicerrorcodes(string url, string username, string pwd)
        {
            string nexturl = Cloud("https://helpdesk.example") + url;
            return await httpServices.GetnextErrorcodes(nexturl,username,pwd);
        }

        public async Task<List<Article>> FirmwareMCEData()
        {
            // The MCE and display firmware queries differ only in the value passed in label_names.
            string url = basefirmwareUrl + "api/v2/help_center/articles?label_names=TagStart_MCEFirmware_TagEnd";
            return await httpServices.FirmwareFiles(url);
        }

        public async Task<List<Article>> FirmwareDisplayData()
        {
            string url = basefirmwareUrl + "api/v2/help_center/articles?label_names=TagStart_DisplayFirmware_TagEnd";
            return await httpServices.FirmwareFiles(url);
        }

        public async Task<List<ArticleAttachment>> ArticleData(object id)
        {
            // string.Format uses the id's ToString and writes null as empty, so a null id gives
            // articles//attachments.json. The en-us locale is fixed.
            string url = basefirmwareUrl+ string.Format("api/v2/help_center/en-us/articles/{0}/attachments.json",id);
            return await httpServices.ArticleFiles(url);
        }

        public async Task<RootObjectOrganisation> GetOrganisations()
        {
            string url = baseURLprod + "api/v2/organizations.json";
            return await httpServices.GetOrganisations(url);
        }

        public async Task<RootObjectOrganisation> AutocompleteOrganisations(string name)
        {
            // The name is percent-escaped so spaces and symbols survive in the query, and null is
            // sent as an empty name; "A&B Ltd" becomes A%26B%20Ltd.
            string url = baseURLprod + "/api/v2/organizations/autocomplete.json?name=" + Uri.EscapeDataString(name ?? string.Empty);
            return await httpServices.AutocompleteOrganisations(url);
        }

        public async Task<RootObjectAddOrganization> FetchUserOrganization(long id)
        {
            string Url = baseURLprod + string.Format("api/v2/organizations/{0}.json",id);
            return await httpServices.FetchUserOrganization(Url);
        }

        public async Task<RootObjectSite> FetchUserSite(long id)
        {
            // The user id goes into a zen:user:{id} record key, and the users_sites relationship
            // selects the sites linked to that user.
            string url = baseURLprod + string.Format("api/sunshine/objects/records/zen:user:{0}/related/users_sites",id);
            return await httpServices.FetchUserSite(url);
        }

        public async Task<RootObjectSite> FetchOrgSite(long orgId)
        {
            // This follows the pattern of FetchUserSite, keyed on zen:organization and the
            // orgs_sites relationship.
            string url = baseURLprod + string.Format("api/sunshine/objects/records/zen:organization:{0}/related/orgs_sites",orgId);
            return await httpServices.FetchOrgSite(url);
        }


        public async Task<RootObjectSite> GetSites()
        {
            string url = baseURLprod + "api/sunshine/objects/records?type=sites";
            return await httpServices.GetSites(url);
        }

        public async Task<RootObjectAddOrganization> CreateOrganisation(Organization orginput)
        {
            // This uses the same URL as GetOrganisations; only the HttpServices method called
            // differs.
            string url = baseURLprod + "api/v2/organizations.json";
            return await httpServices.CreateOrganisation(url,orginput);
        }

        public async Task<RootObjectAddSite> CreateSite(RootObjectSiteInput siteInput)
        {
            // CreateSite and AddTool target the same records endpoint, so what separates them lies
            // in the input body and the HttpServices method each calls.
            string url = baseURLprod + "api/sunshine/objects/records";
            return await httpServices.CreateSite(url,siteInput);
        }

        public async Task<RootObjectRelationshipResponse> OrgSiteRelationship(RootObjectRelationship rootObjrelationship)
        {
            // Org-site, site-user and user-site links all use this relationships endpoint, each
            // passing its input to a different HttpServices method.
            string url = baseURLprod + "api/sunshine/relationships/records";
            return await httpServices.OrgSiteRelationship(url,rootObjrelationship);
        }

        public async Task<RootObjectOrgMembershipResponse> OrgUserRelationship(long id, RootObjectOrgMembershipinput input)
        {
            // Memberships go through the users endpoint keyed on the user id, not through the
            // relationships endpoint.
            string url = baseURLprod + string.Format("api/v2/users/{0}/organization_memberships.json",id);
            return await httpServices.OrgUserRelationship(url,input);
        }

        public async Task<RootObjectRelationshipResponse> SiteUserRelationship(RootObjectRelationship rootObjrelationship)
        {
            string url = baseURLprod + "api/sunshine/relationships/records";
            return await httpServices.SiteUserRelationship(url, rootObjrelationship);
        }

        public async Task<RootObjectRelationshipResponse> UserSiteRelationship(RootObjectRelationship rootObjrelationship)
        {
            string url = baseURLprod + "api/sunshine/relationships/records";
            return await httpServices.UserSiteRelationship(url, rootObjrelationship);
        }
         
        public async Task<List<UserToolDatum>> UserToolRelationship(long userid)
        {
            // This reads relationships/users_tools, which lists relationship records, whereas
            // ToolsDashboard reads related/users_tools on the same user key.
            string url = baseURLprod + string.Format("api/sunshine/objects/records/zen:user:{0}/relationships/users_tools", userid);
            return await httpServices.UserToolRelationship(url);
        }

        public async Task<byte[]> Downloadfile(string Url)
        {
            // Url is passed on as given, with no base added here.
            return await httpServices.DownloadFileAsync(Url);
        }

        public async Task<RootObjectAddTool> AddTool(RootObjectAddTool rootObjAddTool)
        {
            return await httpServices.AddTools(baseURLprod + "api/sunshine/objects/records", rootObjAddTool);
        }

        public async Task<List<ExternalIdToolDatum>> Toolwithexternalid(string externalId)
        {
            // externalId is appended without escaping, so it must not contain characters such as &
            // or # that would change the query.
            string url = baseURLprod + "api/sunshine/objects/records?type=tools&external_id=" + externalId;
            return await httpServices.Toolwithexternalid(url);
        }

        public async Task<RootObjectUserTool> AddTooltoUser(long userId, string toolId)
        {
            // User and site tool links share the relationships endpoint, and the ids go to
            // HttpServices as arguments rather than in the URL.
            return await httpServices.AddTooltoUser(baseURLprod + "api/sunshine/relationships/records", userId, toolId);
        }

        public async Task<RootObjectUserTool> AddTooltoSite(string siteId, string toolId)
        {
            return await httpServices.AddTooltoSite(baseURLprod + "api/sunshine/relationships/records", siteId, toolId);
        }
        public async Task<System.Net.Http.HttpResponseMessage> DeleteTool(string toolId)
        {
            // toolId is appended to the relationships records path without escaping, so it must
            // name a relationship record there.
            string url = baseURLprod + "api/sunshine/relationships/records/" + toolId;
            return await httpServices.DeleteTool(url);
        }

        public async Task<List<DashboardToolDatum>> ToolsDashboard(long userId)
        {
            string url = baseURLprod + string.Format("api/sunshine/objects/records/zen:user:{0}/related/users_tools",userId);
            return await httpServices.GetToolsDashboardDetails(url);
        }
        /// <summary>
        /// It reports false whenever the connectivity plugin throws, so a plugin failure looks the
        /// same as being offline.
        /// </summary>
        public bool IsInternetAvailable()
        {
            // CrossConnectivity.Current is read inside the try, so a failure to obtain the plugin
            // instance is caught just like a failure of IsConnected.
            var netstatus = false;
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    netstatus = true;
                }
                else
                {
                    netstatus = false;
                }
                return netstatus;
            }
            catch (Exception e)
            {
                return netstatus = false;
            }
        }
    }
}
