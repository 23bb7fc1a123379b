/*
 * Shows the signed-in user's name, email, organization and site, and offers sign-out and
 * change-password actions. The name and email come from the first record of the local user table.
 * The organization and site are fetched through ServiceRequest, and the first site's id is saved
 * to the "MyPref" shared preferences as "SiteId". A loading dialog is shown before the fetch and
 * dismissed shortly after it finishes or fails. The host activity must be a UserDetailsActivity
 * and must implement CloseActivity, because both are cast directly and a wrong host throws
 * InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using MileLia.Model;
using static MileLia.Model.CreateOrganization;
using static MileLia.Model.SiteModel;
using MileLia.Services;


namespace MileLia.Droid.ViewController.Fragments
{
    public class UserFragment : Android.Support.V4.App.Fragment
    {
        CloseActivity closeActivity;
        private BaseActivity mActivity;
        TextView txtName, txtSite, txtOrganisation,txtEmail,txtchangepassword;
        Button btnSignOut;
        RootObjectAddOrganization rootObjOrg= new RootObjectAddOrganization();
        RootObjectSite rootObjSite = new RootObjectSite();
        List<UserDataModel> userdata;
        Handler handler;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();

        }

        /// <summary>
        /// Casts the host to UserDetailsActivity, so mActivity is set before InitComp shows dialogs
        /// against it.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.user_info, container, false);
            mActivity = (UserDetailsActivity)Activity;
            InitComp(view);
            return view;
        }

        /// <summary>
        /// Click handlers are attached before the internet check, so sign-out and change-password
        /// work even when the data cannot load.
        /// </summary>
        private void InitComp(View view)
        {
            btnSignOut = view.FindViewById<Button>(Resource.Id.button_signout);
            txtchangepassword=view.FindViewById<TextView>(Resource.Id.changePasswordTextView);
            btnSignOut.Click += OnSignOutClick;
            txtchangepassword.Click += OnChangepasswordCLick;
            ServiceRequest serviceRequest = new ServiceRequest();
            if (serviceRequest.IsInternetAvailable())
            {
                CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.Loading), Resources.GetString(Resource.String.loading_message_content), false, false, false, mActivity, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                fetchdetails(view);
            }
            else
            {
                CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.No_internet), Resources.GetString(Resource.String.msg_nointernet), false, false, true, mActivity, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
            }
        }
        /// <summary>
        /// Declared async void, so errors cannot reach the caller. The catch block only dismisses
        /// the loading dialog, which also covers an empty local user list where userdata[0] throws.
        /// </summary>
        private async void fetchdetails(View view)
        {
            try
            {
                ServiceRequest serviceRequest = new ServiceRequest();
                // Checks connectivity again because the call from InitComp is not awaited and only
                // the first check ran before it.
                if (serviceRequest.IsInternetAvailable())
                {
                    txtOrganisation = view.FindViewById<TextView>(Resource.Id.OrganisationName);
                    userdata = MileLiaApplication.Instance.DbManager.ListUserData();
                    txtName = view.FindViewById<TextView>(Resource.Id.username);
                    txtEmail = view.FindViewById<TextView>(Resource.Id.description);
                    txtSite = view.FindViewById<TextView>(Resource.Id.SiteName);
                    txtName.Text = userdata[0].Name;
                    txtEmail.Text = userdata[0].email;
                    rootObjOrg = await serviceRequest.FetchUserOrganization(userdata[0].Orgid);
                    // The name is left unchanged when the organization lookup returns no
                    // organization.
                    if (rootObjOrg.organization != null)
                    {
                        txtOrganisation.Text = rootObjOrg.organization.name;
                    }

                    ISharedPreferences prefs = mActivity.GetSharedPreferences("MyPref", FileCreationMode.Private);
                    ISharedPreferencesEditor editor = prefs.Edit();
                    rootObjSite = await serviceRequest.FetchUserSite(userdata[0].id);
                    // The null-conditional comparison is false when the site result itself is
                    // null. A null data list, however, throws and ends in the catch block.
                    if (rootObjSite?.data.Count > 0)
                    {
                            txtSite.Text = rootObjSite.data[0].attributes.site_name;
                            editor.PutString("SiteId", rootObjSite.data[0].id);
                            // Commit writes the site id synchronously before the loading dialog is
                            // dismissed.
                            editor.Commit();

                    }
                   
                    // The loading dialog is closed 800 ms after the data is set, not at once.
                    handler.PostDelayed(() => {
                        
                        CustomAlertDialog.DismissDialog();

                    }, 800);
                }
                else
                {
                    CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.No_internet), Resources.GetString(Resource.String.msg_nointernet), false, false, true, mActivity, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                }
            }
            catch(Exception) {
                CustomAlertDialog.DismissDialog();
            }         
              
        }

        /// <summary>
        /// Parameterless overload that fetches the organization using the user's id. Without
        /// internet it returns rootObjOrg as it stands, which is either the initial empty object or
        /// the last result.
        /// </summary>
        private async Task<RootObjectAddOrganization> fetchdetails()
        {
            ServiceRequest serviceRequest = new ServiceRequest();
            if (serviceRequest.IsInternetAvailable())
            {
                userdata = MileLiaApplication.Instance.DbManager.ListUserData();
                rootObjOrg = await serviceRequest.FetchUserOrganization(userdata[0].id);
            }
            return rootObjOrg;
        }

        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            // Keeps the host as CloseActivity so the button handlers can ask it to finish or open
            // the password screen.
            closeActivity = (CloseActivity)activity;
        }

        /// <summary>
        /// Clears the local user record, the registered flag and the cached dynamic error codes,
        /// then hands closing to the host.
        /// </summary>
        private void OnSignOutClick(object sender, EventArgs e)
        {
            MileLiaApplication.Instance.DbManager.DeleteUserRecord();
            Constants.registered_User = false;
            ErrorCodesDescActivity.dynamicErrorCodes = null;
            closeActivity.FinishActivity();
        }
        private void OnChangepasswordCLick(object sender, EventArgs e)
        {           
            closeActivity.StartChangepassword();
        }
        /// <summary>
        /// Implemented by the host activity. The fragment relies on it to leave the screen and to
        /// start the change-password flow.
        /// </summary>
        public interface CloseActivity
        {
            void FinishActivity();           

            void StartChangepassword();
        }
    }
}
