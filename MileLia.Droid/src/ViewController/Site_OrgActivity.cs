/*
 * Runs the organisation and site step of registration: the user types an organisation and a site,
 * picks from autocomplete lists filled by service lookups, and presses register to join or create
 * them on the server. OnCreate wires the views, then checkorg reads a stored organisation id and,
 * if one is found, fills and locks the organisation field. Typing three or more characters in
 * either field fills stringOrglst or stringSitelst. OrgPos and SitePos are positions found by name
 * in those lists and are then used as indexes into rootObj.organizations and rootobjSite.data. A
 * finished registration removes user_id and organization_id from the "MyPref" preferences and
 * calls Finish, which is the only exit because back is blocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Graphics;
using static MileLia.Model.CreateOrganization;
using MileLia.Droid.CustomDialogs;
using static MileLia.Model.OrgMembershipinput;
using static MileLia.Model.OrgMembership;
using static MileLia.Model.SiteInput;
using static MileLia.Model.RelationshipResponseModel;
using static MileLia.Model.RelationshipModel;
using static MileLia.Model.AddSiteModel;
using MileLia.Services;
using static MileLia.Model.OrganisationModel;
using static MileLia.Model.SiteModel;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Portrait only; listing ConfigChanges.Locale means a locale change is passed to the running
    /// activity instead of recreating it, so the typed text and cached lists survive it.
    /// </summary>
    [Activity(Label = "Site_OrgActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait,  ConfigurationChanges = ConfigChanges.Locale)]
    public class Site_OrgActivity : BaseActivity, IAlertDialogListener
    {
        Android.Widget.Button btnRegister;
        AutoCompleteTextView edtSite, edtOrg;
        TextView txtSearchOrg, txtSearchSite;
        /// <summary>
        /// Indexes found by name in stringSitelst and stringOrglst and then used directly on
        /// rootobjSite.data and rootObj.organizations. They keep their last value, or 0, when the
        /// typed text matches no cached name.
        /// </summary>
        int SitePos, OrgPos;
        /// <summary>
        /// Last organisation autocomplete response. Its count chooses between the capped, empty and
        /// normal branches, and register reads ids from it by OrgPos.
        /// </summary>
        RootObjectOrganisation rootObj = new RootObjectOrganisation();
        /// <summary>
        /// Last site list fetched for the chosen organisation; register reads the site id from
        /// data[SitePos].
        /// </summary>
        RootObjectSite rootobjSite = new RootObjectSite();
        /// <summary>
        /// Organisation names from the last lookup. While it holds any names, further typing only
        /// filters it locally and makes no new request.
        /// </summary>
        List<string> stringOrglst = new List<string>();
        List<string> stringSitelst = new List<string>();
        List<string> SiteidList = new List<string>();
        ServiceRequest serviceRequest = new ServiceRequest();
        /// <summary>
        /// Shared scratch slot for FindIndex results before they are copied into OrgPos or SitePos.
        /// </summary>
        int index;
        TextView txtInsightConnect;
        LinearLayout site_orglayout;
        bool isFirstTime;
        /// <summary>
        /// Set true when a name is picked from a dropdown or filled in from preferences, and set
        /// false again by the matching TextChanged path.
        /// </summary>
        bool issiteavailable;
        bool isorgavailable;
        /// <summary>
        /// Set when a lookup returned zero matches. It stops repeat lookups until the text drops
        /// below three characters; an organisation edit also clears siteNotAvailable.
        /// </summary>
        bool orgNotAvailable, siteNotAvailable;
        /// <summary>
        /// Scrolled to its bottom edge whenever the site field gains or loses focus.
        /// </summary>
        ScrollView scrollView;

        #region OnCreate

        /// <summary>
        /// InitComp must run before checkorg and before the handlers below because both use the
        /// view fields. checkorg sets the organisation text only after an await, so that assignment
        /// also raises the TextChanged handler attached below.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            ShowBackButton();
            SetToolbarTitle(GetString(Resource.String.strOrganisation));
            InitComp();
            checkorg();
            edtSite.Click += delegate
            {
            };
            // Each organisation edit empties the site cache and clears siteNotAvailable, so the
            // next site edit fetches sites for the new organisation.
            edtOrg.TextChanged += async delegate
            {
                if(stringSitelst != null && stringSitelst.Count > 0)
                {
                    stringSitelst.Clear();
                }
                siteNotAvailable = false;
                isorgavailable = false;
                HttpServices httpServices = new HttpServices();

                // A lookup runs only with at least three characters, an empty cache and no earlier
                // zero-result answer. For example, "Ac" does nothing, "Acm" queries the server,
                // and "Acme" then filters the cached names without a request.
                if (edtOrg.Text.Length >= 3 && stringOrglst.Count == 0 && !orgNotAvailable)
                {
                    bool isInternetAvailable = serviceRequest.IsInternetAvailable();

                    List<RootObjectOrganisation> lstRootOrganisation = new List<RootObjectOrganisation>();
                    if (isInternetAvailable)
                    {
                        // A wait dialog covers the request and is dismissed after the response is
                        // handled.
                        CustomAlertDialog.ShowDialog(this, "", Resources.GetString(Resource.String.please_wait1), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                        rootObj = await serviceRequest.AutocompleteOrganisations(edtOrg.Text);
                        // A count of exactly 100 is treated as a capped result: the search hint is
                        // shown and no names are kept. The cache therefore stays empty and the
                        // next keystroke queries again with the longer text.
                        if(rootObj.count == 100)
                        {
                            txtSearchOrg.Visibility = ViewStates.Visible;
                        }
                        else if(rootObj.count == 0)
                        {
                            // Zero matches sets orgNotAvailable, which blocks more lookups until
                            // the text drops below three characters.
                            orgNotAvailable = true;
                        }
                        else
                        {
                            for (int i = 0; i < rootObj.count; i++)
                            {
                                // Names that are already cached are skipped by exact,
                                // case-sensitive comparison.
                                if (!stringOrglst.Any(s => s.Equals(rootObj.organizations[i].name)))
                                {
                                    stringOrglst.Add(rootObj.organizations[i].name);
                                }
                                txtSearchOrg.Visibility = ViewStates.Gone;
                            }
                        }
                        CustomAlertDialog.DismissDialog();
                    }
                    else
                    {
                        CustomAlertDialog.ShowDialog(this, GetString(Resource.String.no_internet_connection), GetString(Resource.String.please_try_later), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    }
                }
                else if(edtOrg.Text.Length < 3)
                {
                    stringOrglst.Clear();
                    orgNotAvailable = false;
                }
                // The dropdown shows cached names that start with the typed text, ignoring case;
                // for example, "acm" shows "Acme Ltd". Threshold 1 lets the list open after one
                // character.
                List<string> filteredCodes = stringOrglst.Where(codes => codes.StartsWith(edtOrg.Text, StringComparison.OrdinalIgnoreCase)).ToList();
                ArrayAdapter<string> adapterData = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleDropDownItem1Line, filteredCodes);
                edtOrg.Threshold = 1;
                edtOrg.Adapter = adapterData;
            };
            // Touching the site field prefills it from the organisation (see SetSiteData).
            edtSite.Touch += SetSiteData;
            // Every site edit re-runs the lookup. GetSiteData is async void, so this catch sees
            // only exceptions thrown before its first await; later ones are handled inside
            // GetSiteData.
            edtSite.TextChanged += async delegate
            {
                try
                {
                    GetSiteData();
                }
                catch (Exception msg)
                {
                    string error = msg.Message;
                    return;
                }
            };
        }

        #endregion

        #region Site Data Overided

        /// <summary>
        /// Follows the same three-character, empty-cache and not-flagged rule as the organisation
        /// handler, but fetches the sites of one organisation by id instead of searching by text.
        /// OrgPos is first re-resolved from the organisation text so the fetch uses the matching
        /// organisation.
        /// </summary>
        async void GetSiteData()
        {
            try
            {
                if (edtSite.Text.Length >= 3 && stringSitelst.Count == 0 && !siteNotAvailable)
                {
                    bool isInternetAvailable = serviceRequest.IsInternetAvailable();
                    string selection = edtOrg.Text;
                    // OrgPos changes only when the organisation text matches a cached name;
                    // otherwise the previous position, 0 at start, is used for the fetch.
                    if (stringOrglst.Contains(selection, StringComparer.OrdinalIgnoreCase))
                    {
                        index = stringOrglst.FindIndex(x => x.Equals(selection, StringComparison.InvariantCultureIgnoreCase));
                        OrgPos = index;
                    }
                    if (isInternetAvailable)
                    {
                        CustomAlertDialog.ShowDialog(this, "", Resources.GetString(Resource.String.please_wait1), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                        // Sites can be fetched only after an organisation lookup has produced a
                        // response; without one the dialog is dismissed and the site list stays
                        // empty.
                        if(rootObj?.organizations != null)
                        {
                            rootobjSite = await serviceRequest.FetchOrgSite((long)rootObj?.organizations?[OrgPos].id);
                            // As with organisations, exactly 100 results shows the search hint and
                            // keeps nothing, so the next edit fetches again. Zero results sets
                            // siteNotAvailable.
                            if(rootobjSite.data.Count == 100)
                            {
                                txtSearchSite.Visibility = ViewStates.Visible;
                            }
                            else if(rootobjSite.data.Count == 0)
                            {
                                siteNotAvailable = true;
                            }
                            else
                            {
                                // Names are added in response order without removing duplicates,
                                // so a position found in stringSitelst is also the position in
                                // rootobjSite.data.
                                for (int i = 0; i < rootobjSite.data.Count; i++)
                                {
                                    stringSitelst.Add(rootobjSite.data[i].attributes.site_name);
                                }
                                txtSearchSite.Visibility = ViewStates.Gone;
                            }
                        }
                        CustomAlertDialog.DismissDialog();

                    }
                    else
                    {
                        CustomAlertDialog.ShowDialog(this, GetString(Resource.String.no_internet_connection), GetString(Resource.String.please_try_later), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    }
                }
                else if(edtSite.Text.Length < 3)
                {
                    stringSitelst.Clear();
                    siteNotAvailable = false;
                }
                issiteavailable = false;
                // Site names are matched against the organisation field's text, not the site text,
                // ignoring case, and duplicates are removed. For organisation "Acme", "Acme-North"
                // and "Acme-South" both appear in the dropdown.
                List<string> filteredCodes = stringSitelst.Where(codes => codes.Contains(edtOrg.Text,StringComparison.OrdinalIgnoreCase)).Distinct().ToList();
                ArrayAdapter<string> adapterData = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleDropDownItem1Line, filteredCodes);
                edtSite.Threshold = 1;
                edtSite.Adapter = adapterData;
            }
            catch (Exception e)
            {
                CustomAlertDialog.DismissDialog();
            }
        }

        #endregion

        #region Set Site-Org Format

        /// <summary>
        /// Each touch, when an organisation is entered, replaces the site text with the
        /// organisation name plus a dash. For example, "Acme" gives "Acme-" with the cursor at the
        /// end. This matches the "Org-Site" form that register checks. Setting Text also raises the
        /// site TextChanged handler, which calls GetSiteData as well.
        /// </summary>
        void SetSiteData(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(edtOrg.Text))
            {
                edtSite.Text = edtOrg.Text + "-";
                edtSite.SetSelection(edtSite.Text.Length);
                edtSite.RequestFocus();
                edtSite.FocusableInTouchMode = true;
                InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.ShowSoftInput(edtSite, ShowFlags.Implicit);
                GetSiteData();
            }
        }

        #endregion

        #region OnBackPressed Overrides

        /// <summary>
        /// The toolbar home button goes through OnBackPressed so it is blocked the same way as the
        /// hardware back key.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }
            else
                return base.OnOptionsItemSelected(item);
        }
        /// <summary>
        /// base.OnBackPressed is not called, so back only shows a toast; the activity ends only
        /// through Finish in the register paths.
        /// </summary>
        public override void OnBackPressed()
        {
            Toast.MakeText(this, "Please Complete Registration", ToastLength.Long).Show();
        }

        #endregion

        #region Check Organisation

        /// <summary>
        /// A stored organization_id of 0 means none was saved, and the field stays editable. Any
        /// other id fetches that organisation's name, puts it in the field, marks it as chosen and
        /// disables the field at half opacity so that the user cannot change it.
        /// </summary>
        async void checkorg()
        {
            ISharedPreferences sharedPreferences = GetSharedPreferences("MyPref", FileCreationMode.Private);
            var editor = sharedPreferences.Edit();
            RootObjectAddOrganization rootObj = new RootObjectAddOrganization();
            long OrgId = sharedPreferences.GetLong("organization_id", 0);
            if (OrgId != 0)
            {
                CustomAlertDialog.ShowDialog(this, "", Resources.GetString(Resource.String.please_wait1), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                rootObj = await serviceRequest.FetchUserOrganization(OrgId);
                edtOrg.Text = rootObj.organization.name;
                CustomAlertDialog.DismissDialog();

                string selection = edtOrg.Text;
                // Matches only if the lookup has already filled stringOrglst with this name;
                // otherwise OrgPos keeps its current value.
                if (stringOrglst.Contains(selection, StringComparer.OrdinalIgnoreCase))
                {
                    index = stringOrglst.FindIndex(x => x.Equals(selection, StringComparison.InvariantCultureIgnoreCase));
                    OrgPos = index;
                }
                isorgavailable = true;
                edtOrg.Enabled = false;
                edtOrg.Alpha = 0.5f;
            }
            else
            {
                edtOrg.Enabled = true;
                edtOrg.Alpha = 1f;
            }
        }

        #endregion

        #region Setting Organization Adapter

        async void GetAllOrg()
        {
            HttpServices httpServices = new HttpServices();
            bool isInternetAvailable = serviceRequest.IsInternetAvailable();
            List<RootObjectOrganisation> lstRootOrganisation = new List<RootObjectOrganisation>();
            if (isInternetAvailable)
            {
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.please_wait), Resources.GetString(Resource.String.please_wait1), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                rootObj = await serviceRequest.GetOrganisations();
                lstRootOrganisation.Add(rootObj);
                do
                {
                    string nextUrl = rootObj.next_page.ToString();
                    rootObj = await httpServices.GetOrganisations(nextUrl);
                    lstRootOrganisation.Add(rootObj);
                } while (rootObj.next_page != null);
                for (int j = 0; j < lstRootOrganisation.Count; j++)
                {
                    for (int i = 0; i < lstRootOrganisation[j].organizations.Count; i++)
                    {
                        stringOrglst.Add(lstRootOrganisation[j].organizations[i].name);
                    }
                }
                CustomAlertDialog.DismissDialog();
            }
            else
            {
                CustomAlertDialog.ShowDialog(this, GetString(Resource.String.no_internet_connection), GetString(Resource.String.please_try_later), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

            }
            edtOrg.ItemClick += edtOrg_ItemClick;
        }

        /// <summary>
        /// Handles a dropdown pick by re-resolving OrgPos from the chosen text and marking the
        /// organisation as chosen.
        /// </summary>
        void edtOrg_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string selection = edtOrg.Text;
            if (stringOrglst.Contains(selection, StringComparer.OrdinalIgnoreCase))
            {
                index = stringOrglst.FindIndex(x => x.Equals(selection, StringComparison.InvariantCultureIgnoreCase));
                OrgPos = index;
            }
            isorgavailable = true;
        }

        /// <summary>
        /// Does the same for a picked site, setting SitePos, which register uses to read the site
        /// id.
        /// </summary>
        void edtSite_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string selection = edtSite.Text;
            if (stringSitelst.Contains(selection, StringComparer.OrdinalIgnoreCase))
            {
                index = stringSitelst.FindIndex(x => x.Equals(selection, StringComparison.OrdinalIgnoreCase));
                SitePos = index;
            }
            issiteavailable = true;
        }

        #endregion

        #region Get Site List
        async void GetAllSites()
        {
            bool isInternetAvailable = serviceRequest.IsInternetAvailable();
            if (isInternetAvailable)
            {
                rootobjSite = await serviceRequest.GetSites();

                for (int i = 0; i < rootobjSite.data.Count; i++)
                {
                    stringSitelst.Add(rootobjSite.data[i].attributes.site_name);
                }
            }
            else
            {
                CustomAlertDialog.ShowDialog(this, GetString(Resource.String.no_internet_connection), GetString(Resource.String.please_try_later), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
            }
            edtSite.ItemClick += edtSite_ItemClick;
        }
        #endregion

        #region Close KeyBoard
        /// <summary>
        /// Tapping the layout background hides the keyboard using the window token of the focused
        /// view.
        /// </summary>
        private void HideKeyboard(object sender, EventArgs e)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, HideSoftInputFlags.None);
        }
        #endregion

        #region InitComponents
        /// <summary>
        /// Looks up all views and builds hints from the field label plus the "mandatory" string in
        /// parentheses. It then attaches register, background-tap and focus handlers, and writes a
        /// two-part styled label into txtInsightConnect.
        /// </summary>
        void InitComp()
        {
            btnRegister = FindViewById<Android.Widget.Button>(Resource.Id.btnRegister);
            edtSite = FindViewById<AutoCompleteTextView>(Resource.Id.edtSite);
            edtSite.Hint = GetString(Resource.String.site_hint) + "(" + Resources.GetString(Resource.String.mandatory) + ")";
            edtOrg = FindViewById<AutoCompleteTextView>(Resource.Id.edtOrg);
            site_orglayout = FindViewById<LinearLayout>(Resource.Id.site_orglayout);
            edtOrg.Hint = GetString(Resource.String.organization) +"(" + Resources.GetString(Resource.String.mandatory) + ")";

            scrollView = FindViewById<ScrollView>(Resource.Id.sitescrollView);

            txtSearchOrg = FindViewById<TextView>(Resource.Id.txtSearchOrg);

            txtSearchSite = FindViewById<TextView>(Resource.Id.txtSearchSite);

            btnRegister.Click += OnRegisterClick;
            site_orglayout.Click += HideKeyboard;
            edtSite.FocusChange += delegate
            {
                scrollView.ScrollTo(0, scrollView.Bottom);
            };
            txtInsightConnect = FindViewById<TextView>(Resource.Id.txtInsightConnect);

            // Create simple text
            string textone = "INSIGHT";
            string texttwo = "Connect";

            // Set span TypefaceStyle.Bold for text one
            var first = new SpannableString(textone);
            first.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, first.Length(), 0);

            // Set span TypefaceStyle.BoldItalic for text two
            var second = new SpannableString(texttwo);
            second.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, second.Length(), 0);

            // Concat set style text
            txtInsightConnect.Append(first);
            txtInsightConnect.Append(" ");
            txtInsightConnect.Append(second);
        }
        #endregion


        #region Button Register Click
        /// <summary>
        /// Chooses a path by which fields are filled. With both empty it clears the stored ids and
        /// finishes without any server call. With both filled it checks the site format and then
        /// joins or creates records. With only the organisation filled it joins or creates the
        /// organisation alone. A site with no organisation matches no branch, and nothing happens.
        /// </summary>
        async void OnRegisterClick(object sender, EventArgs e)
        {
            try
            {
                ServiceRequest serviceRequest = new ServiceRequest();
                ISharedPreferences sharedPreferences = GetSharedPreferences("MyPref", FileCreationMode.Private);
                var editor = sharedPreferences.Edit();
                if (string.IsNullOrEmpty(edtOrg.Text) && string.IsNullOrEmpty(edtSite.Text))
                {
                    editor.Remove("user_id");
                    editor.Remove("organization_id");
                    editor.Commit();
                    Finish();
                    return;
                }

                else if (!string.IsNullOrEmpty(edtOrg.Text) && !string.IsNullOrEmpty(edtSite.Text))
                {
                    bool isInternetAvailable = serviceRequest.IsInternetAvailable();
                    string selection = edtOrg.Text;
                    // OrgPos and SitePos are refreshed from the current text right before use,
                    // because the typed text may have changed since the last dropdown pick.
                    if (stringOrglst.Contains(selection, StringComparer.OrdinalIgnoreCase))
                    {
                        index = stringOrglst.FindIndex(x => x.Equals(selection, StringComparison.InvariantCultureIgnoreCase));
                        OrgPos = index;
                    }

                    string Siteselection = edtSite.Text;
                    if (stringSitelst.Contains(Siteselection, StringComparer.OrdinalIgnoreCase))
                    {
                        index = stringSitelst.FindIndex(x => x.Equals(Siteselection, StringComparison.OrdinalIgnoreCase));
                        SitePos = index;
                    }

                    // A site with no dash cannot be split into organisation and site parts, so it
                    // is rejected before any request.
                    if (!edtSite.Text.Contains("-"))
                    {
                        CustomAlertDialog.ShowDialog(this, GetString(Resource.String.please_wait), GetString(Resource.String.invalid_site_name), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                        return;
                    }
                    else
                    {
                        // The first part takes as many dash-separated parts as the organisation
                        // name has, and the second part the one after them. For "Acme-North-2",
                        // first is "Acme" and second is "North"; for "Acme-Co-North" under
                        // "Acme-Co", first is "Acme-Co". The full text is still sent as site_name.
                        var firstandsecondsubstring = edtSite.Text.Split('-');
                        int orgParts = edtOrg.Text.Split('-').Length;
                        string firstSubString = string.Join("-", firstandsecondsubstring.Take(orgParts));
                        string secondSubString = firstandsecondsubstring.ElementAtOrDefault(orgParts);

                        // The first part must equal the organisation name,
                        // case-insensitively, and both parts must be non-empty. For example,
                        // "acme-North" passes for "Acme"; "Acme-" fails.
                        if (!firstSubString.Equals(edtOrg.Text, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(firstSubString) || string.IsNullOrEmpty(secondSubString))
                        {
                            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.please_wait), GetString(Resource.String.site_name_mismatch), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                            return;
                        }

                        RootObjectAddOrganization lstOrg = new RootObjectAddOrganization();
                        RootObjectRelationship rootObjrelationship = new RootObjectRelationship();
                        RootObjectOrgMembershipinput orguser = new RootObjectOrgMembershipinput();
                        RootObjectOrgMembershipResponse orgusercreated = new RootObjectOrgMembershipResponse();
                        RootObjectRelationshipResponse relationshipcreated = new RootObjectRelationshipResponse();

                        if (isInternetAvailable)
                        {
                            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.please_wait), GetString(Resource.String.please_wait1), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

                            // Both ids default to 0 when missing from preferences.
                            long id = sharedPreferences.GetLong("user_id", 0);
                            long lstOrgId = sharedPreferences.GetLong("organization_id", 0);
                            // Both names are known, so the user joins the existing records. The
                            // steps are an organisation membership, then a sites_users
                            // relationship from the site to the user and a users_sites
                            // relationship from the user to the site. For user id 42 the user
                            // reference is "zen:user:42".
                            if (stringOrglst.Contains(edtOrg.Text, StringComparer.OrdinalIgnoreCase) && stringSitelst.Contains(edtSite.Text, StringComparer.OrdinalIgnoreCase))
                            {
                                orguser.organization_membership = new MileLia.Model.OrgMembershipinput.OrganizationMembership();
                                orguser.organization_membership.user_id = id;
                                orguser.organization_membership.organization_id = (long)rootObj?.organizations[OrgPos].id;

                                // One relationship object is reused for every call, so each set of
                                // field assignments must come before its own await and is
                                // overwritten by the next step.
                                orgusercreated = await serviceRequest.OrgUserRelationship(id, orguser);
                                rootObjrelationship.data = new MileLia.Model.RelationshipModel.Data();
                                rootObjrelationship.data.relationship_type = "sites_users";
                                rootObjrelationship.data.source = rootobjSite?.data[SitePos].id;
                                rootObjrelationship.data.target = string.Format("zen:user:{0}", id);
                                relationshipcreated = await serviceRequest.SiteUserRelationship(rootObjrelationship);
                                rootObjrelationship.data.relationship_type = "users_sites";
                                rootObjrelationship.data.source = string.Format("zen:user:{0}", id);
                                rootObjrelationship.data.target = rootobjSite?.data[SitePos].id;
                                relationshipcreated = await serviceRequest.UserSiteRelationship(rootObjrelationship);

                                editor.Remove("user_id");
                                editor.Remove("organization_id");
                                editor.Commit();
                                CustomAlertDialog.DismissDialog();
                                Finish();
                            }
                            else if (!stringOrglst.Contains(edtOrg.Text, StringComparer.OrdinalIgnoreCase) && !stringSitelst.Contains(edtSite.Text, StringComparer.OrdinalIgnoreCase))
                            {
                                RootObjectAddSite rootObjSite = new RootObjectAddSite();

                                MileLia.Model.OrganisationInput.Organization organizations = new MileLia.Model.OrganisationInput.Organization();
                                organizations.name = edtOrg.Text;
                                lstOrg = await serviceRequest.CreateOrganisation(organizations);

                                orguser.organization_membership = new MileLia.Model.OrgMembershipinput.OrganizationMembership();
                                orguser.organization_membership.user_id = id;
                                orguser.organization_membership.organization_id = (long)lstOrg.organization.id;

                                orgusercreated = await serviceRequest.OrgUserRelationship(id, orguser);

                                string siteText = edtSite.Text;
                                string siteExternalId;
                                // Text of at most 32 characters is used as the external id
                                // unchanged. Longer text becomes up to 18 characters of the
                                // organisation part, a dash and up to 13 of the site part, for at
                                // most 32. For example,
                                // "InternationalWidgetsGroup-NorthWarehouseEast" (44 characters)
                                // gives "InternationalWidge-NorthWarehous".
                                if (edtSite.Text.Length <= 32)
                                {
                                    siteExternalId = siteText;
                                }
                                else
                                {                                     
                                    siteExternalId = firstSubString.Substring(0, Math.Min(18, firstSubString.Length)) + "-" + secondSubString.Substring(0, Math.Min(13, secondSubString.Length));

                                }
                                RootObjectSiteInput rootobject = new RootObjectSiteInput();
                                rootobject.data = new MileLia.Model.SiteInput.Data();
                                rootobject.data.external_id = siteExternalId;
                                rootobject.data.attributes = new MileLia.Model.SiteInput.Attributes();
                                rootobject.data.attributes.organization_id = (long)lstOrg.organization.id;
                                // The full typed text is stored as the site name, even when the
                                // external id was shortened.
                                rootobject.data.attributes.site_name = edtSite.Text;
                                rootobject.data.attributes.created_by = id;
                                rootObjSite = await serviceRequest.CreateSite(rootobject);

                                // Relationships are created only when CreateSite returned data.
                                // Otherwise the first error's detail is shown under the
                                // no-connection title, and the activity stays open.
                                if (rootObjSite.data != null)
                                {
                                    rootObjrelationship.data = new MileLia.Model.RelationshipModel.Data();
                                    rootObjrelationship.data.relationship_type = "orgs_sites";
                                    // The organisation reference uses the "zen:organization:{id}"
                                    // form, parallel to the user form.
                                    string org = string.Format("zen:organization:{0}", lstOrg?.organization.id);
                                    rootObjrelationship.data.source = org;
                                    rootObjrelationship.data.target = rootObjSite?.data?.id;

                                    relationshipcreated = await serviceRequest.OrgSiteRelationship(rootObjrelationship);

                                    rootObjrelationship.data.relationship_type = "sites_users";
                                    rootObjrelationship.data.source = rootObjSite?.data?.id;
                                    var user = string.Format("zen:user:{0}", id);
                                    rootObjrelationship.data.target = user;

                                    relationshipcreated = await serviceRequest.SiteUserRelationship(rootObjrelationship);

                                    rootObjrelationship.data.relationship_type = "users_sites";
                                    rootObjrelationship.data.source = string.Format("zen:user:{0}", id);
                                    rootObjrelationship.data.target = rootObjSite?.data?.id;
                                    relationshipcreated = await serviceRequest.UserSiteRelationship(rootObjrelationship);

                                    editor.Remove("user_id");
                                    editor.Remove("organization_id");
                                    editor.Commit();

                                    Finish();
                                    CustomAlertDialog.DismissDialog();
                                }
                                else
                                {
                                    CustomAlertDialog.DismissDialog();
                                    string error = rootObjSite?.errors[0].detail;
                                    CustomAlertDialog.ShowDialog(this, GetString(Resource.String.no_internet_connection), error, false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                                }
                            }
                            else if (stringOrglst.Contains(edtOrg.Text, StringComparer.OrdinalIgnoreCase) && !stringSitelst.Contains(edtSite.Text, StringComparer.OrdinalIgnoreCase))
                            {
                                orguser.organization_membership = new MileLia.Model.OrgMembershipinput.OrganizationMembership();
                                orguser.organization_membership.user_id = id;
                                orguser.organization_membership.organization_id = (long)rootObj?.organizations[OrgPos].id;
                                orgusercreated = await serviceRequest.OrgUserRelationship(id, orguser);


                                RootObjectAddSite rootObjSite = new RootObjectAddSite();

                                string siteText = edtSite.Text;
                                string siteExternalId;
                                if (edtSite.Text.Length <= 32)
                                {
                                    siteExternalId = siteText;
                                }
                                else
                                {
                                    siteExternalId = firstSubString.Substring(0, Math.Min(18, firstSubString.Length)) + "-" + secondSubString.Substring(0, Math.Min(13, secondSubString.Length));
                                }

                                RootObjectSiteInput rootobject = new RootObjectSiteInput();
                                rootobject.data = new MileLia.Model.SiteInput.Data();
                                rootobject.data.external_id = siteExternalId;
                                rootobject.data.attributes = new MileLia.Model.SiteInput.Attributes();
                                rootobject.data.attributes.organization_id = (long)rootObj.organizations[OrgPos].id;
                                rootobject.data.attributes.site_name = edtSite.Text;
                                rootobject.data.attributes.created_by = id;
                                rootObjSite = await serviceRequest.CreateSite(rootobject);

                                if (rootObjSite.data != null)
                                {
                                    rootObjrelationship.data = new MileLia.Model.RelationshipModel.Data();
                                    rootObjrelationship.data.relationship_type = "orgs_sites";
                                    string org = string.Format("zen:organization:{0}", rootObj.organizations[OrgPos].id);
                                    rootObjrelationship.data.source = org;
                                    rootObjrelationship.data.target = rootObjSite?.data?.id;
                                    relationshipcreated = await serviceRequest.OrgSiteRelationship(rootObjrelationship);

                                    rootObjrelationship.data.relationship_type = "sites_users";
                                    rootObjrelationship.data.source = rootObjSite?.data?.id;
                                    var user = string.Format("zen:user:{0}", id);
                                    rootObjrelationship.data.target = user;

                                    relationshipcreated = await serviceRequest.SiteUserRelationship(rootObjrelationship);

                                    rootObjrelationship.data.relationship_type = "users_sites";
                                    rootObjrelationship.data.source = string.Format("zen:user:{0}", id);
                                    rootObjrelationship.data.target = rootObjSite?.data?.id;
                                    relationshipcreated = await serviceRequest.UserSiteRelationship(rootObjrelationship);

                                    editor.Remove("user_id");
                                    editor.Remove("organization_id");
                                    editor.Commit();

                                    Finish();
                                    CustomAlertDialog.DismissDialog();
                                }
                                else
                                {
                                    CustomAlertDialog.DismissDialog();
                                    string error = rootObjSite?.errors[0].detail;
                                    CustomAlertDialog.ShowDialog(this, GetString(Resource.String.no_internet_connection), error, false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

                                }
                            }
                        }
                        else
                        {
                            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.no_internet_connection), GetString(Resource.String.please_try_later), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(edtOrg.Text) && string.IsNullOrEmpty(edtSite.Text))
                {
                    bool isInternetAvailable = serviceRequest.IsInternetAvailable();

                    string selection = edtOrg.Text;
                    if (stringOrglst.Contains(selection, StringComparer.OrdinalIgnoreCase))
                    {
                        index = stringOrglst.FindIndex(x => x.Equals(selection, StringComparison.InvariantCultureIgnoreCase));
                        OrgPos = index;
                    }

                    RootObjectAddOrganization lstOrg = new RootObjectAddOrganization();
                    RootObjectRelationship rootObjrelationship = new RootObjectRelationship();
                    RootObjectOrgMembershipinput orguser = new RootObjectOrgMembershipinput();
                    RootObjectOrgMembershipResponse orgusercreated = new RootObjectOrgMembershipResponse();
                    RootObjectRelationshipResponse relationshipcreated = new RootObjectRelationshipResponse();

                    if (isInternetAvailable)
                    {
                        CustomAlertDialog.ShowDialog(this, GetString(Resource.String.please_wait), GetString(Resource.String.please_wait1), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

                        long id = sharedPreferences.GetLong("user_id", 0);
                        long lstOrgId = sharedPreferences.GetLong("organization_id", 0);
                        if (stringOrglst.Contains(edtOrg.Text, StringComparer.OrdinalIgnoreCase))
                        {
                            orguser.organization_membership = new MileLia.Model.OrgMembershipinput.OrganizationMembership();
                            orguser.organization_membership.user_id = id;
                            orguser.organization_membership.organization_id = (long)rootObj?.organizations[OrgPos].id;
                            orgusercreated = await serviceRequest.OrgUserRelationship(id, orguser);
                            editor.Remove("user_id");
                            editor.Remove("organization_id");
                            editor.Commit();
                            Finish();
                            CustomAlertDialog.DismissDialog();

                        }
                        else if (!stringOrglst.Contains(edtOrg.Text, StringComparer.OrdinalIgnoreCase))
                        {
                            MileLia.Model.OrganisationInput.Organization organizations = new MileLia.Model.OrganisationInput.Organization();
                            organizations.name = edtOrg.Text;
                            lstOrg = await serviceRequest.CreateOrganisation(organizations);

                            orguser.organization_membership = new MileLia.Model.OrgMembershipinput.OrganizationMembership();
                            orguser.organization_membership.user_id = id;
                            orguser.organization_membership.organization_id = (long)lstOrg.organization.id;

                            orgusercreated = await serviceRequest.OrgUserRelationship(id, orguser);

                            editor.Remove("user_id");
                            editor.Remove("organization_id");
                            editor.Commit();
                            Finish();
                            CustomAlertDialog.DismissDialog();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, GetString(Resource.String.no_internet_connection), GetString(Resource.String.please_try_later), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
            }
        }
        #endregion

        /// <summary>
        /// Overrides the base class property with this screen's layout resource.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.Site_Org_Layout;
            }
        }

        /// <summary>
        /// The OK button of any dialog on this screen just closes it, whatever identifier it was
        /// shown with.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            CustomAlertDialog.DismissDialog();
        }

        /// <summary>
        /// Cancel needs no action here.
        /// </summary>
        public void OnCancel()
        {
        }
    }
}
