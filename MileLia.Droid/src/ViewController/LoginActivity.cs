/*
 * Runs the portrait login screen. The login button checks connectivity, shows a progress dialog,
 * sends the typed email and password through ServiceRequest.Login, and parses the JSON reply. On
 * success it replaces the locally stored user row with one built from the reply, resets two static
 * fragment flags, then finishes and opens UserDetailsActivity. Otherwise it shows an error dialog.
 * The rootObj and userdata fields carry state through the async handler, and the
 * IAlertDialogListener callbacks close dialogs this screen opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using static MileLia.Model.ResponseModel;
using MileLia.Services;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "LoginActivity",Theme = "@style/AppTheme",ConfigurationChanges = ConfigChanges.KeyboardHidden,ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : BaseActivity, IAlertDialogListener
    {
        Button btnLogin,btnRegister,btnForgotPassword;
        EditText edtmailId, edtPassword;
        RootObjectResponse rootObj;
        ServiceRequest serviceRequest;
        List<UserDataModel> userdata;
        TextView txtInsightConnect;
        ScrollView scrollView;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetToolbar();
            ShowBackButton();
            SetToolbarTitle(GetString(Resource.String.LogIn));
            InitComp();
            edtmailId.Text = "";
            edtPassword.Text = "";
            // Each time the screen is created, "organization_id" is removed from the private
            // "MyPref" preferences, and Commit writes the change synchronously.
            ISharedPreferencesEditor editor = GetSharedPreferences("MyPref", FileCreationMode.Private).Edit();
            editor.Remove("organization_id");
            editor.Commit();            
        }

        /// <summary>
        /// Binds the views, builds the styled heading and wires the handlers; OnCreate calls it
        /// before touching the EditText fields, which stay null until it runs.
        /// </summary>
        void InitComp()
        {
            btnLogin = (Button)FindViewById(Resource.Id.btnLogIn);
            btnForgotPassword = (Button)FindViewById(Resource.Id.btnForgotPassword);
            btnRegister = (Button)(FindViewById(Resource.Id.btnregister));
            edtmailId = (EditText)FindViewById(Resource.Id.EdtMailID);
            edtPassword = (EditText)FindViewById(Resource.Id.EdtPassword);
            txtInsightConnect = FindViewById<TextView>(Resource.Id.txtInsightConnect);
            scrollView = FindViewById<ScrollView>(Resource.Id.scrollView1);

            var strValue = "INSIGHT";
            var strValue1 = "Connect";

            // "INSIGHT" gets a bold span and "Connect" a bold-italic span over their whole length;
            // both are appended with a space after whatever text the TextView already holds.
            var str = new SpannableString(strValue);
            str.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, str.Length(), SpanTypes.ExclusiveExclusive);

            var str1 = new SpannableString(strValue1);
            str1.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, str1.Length(), SpanTypes.ExclusiveExclusive);

            txtInsightConnect.Append(str);
            txtInsightConnect.Append(" ");
            txtInsightConnect.Append(str1);

            btnLogin.Click += OnLoginClick;
            btnRegister.Click += OnRegisterClick;
            btnForgotPassword.Click += OnForgotPwdClick;
            // On every change to the password text, the scroll view scrolls to a y equal to its
            // own Bottom edge coordinate.
            edtPassword.TextChanged += delegate
            {
                scrollView.ScrollTo(0, scrollView.Bottom);
            };
        }

        /// <summary>
        /// Opens the help URL with ACTION_VIEW, so whichever installed app handles web links shows
        /// it.
        /// </summary>
        private void OnForgotPwdClick(object sender, EventArgs e)
        {
            var url = Android.Net.Uri.Parse("https://support.example/access/help");
            var intent = new Intent(Intent.ActionView ,url);
            StartActivity(intent);
        }
        void OnRegisterClick(object sender, EventArgs e)
        {
            StartActivity(typeof(SignUpActivity));
        }
        /// <summary>
        /// Both fields are cleared on every resume as well as in OnCreate, so returning to this
        /// screen never shows earlier input.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            edtmailId.Text = "";
            edtPassword.Text = "";
        }
        async void OnLoginClick(object sender, EventArgs e)
        {
            try
            {
                rootObj = new RootObjectResponse();
                serviceRequest = new ServiceRequest();
                if (serviceRequest.IsInternetAvailable())
                {
                    // The progress dialog and every error dialog below use the BACKUP_IN_PROGRESS
                    // identifier, and OnOk dismisses the dialog whatever identifier it gets.
                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.Login), Resources.GetString(Resource.String.login_progress), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    var result = await serviceRequest.Login(edtmailId.Text, edtPassword.Text);
                    if (result.IsSuccessStatusCode)
                    {
                        var json = await result.Content.ReadAsStringAsync();
                        // The JObject indexer yields null for a missing key, so a reply without
                        // "user" throws here and lands in the catch block, which only dismisses
                        // the progress dialog.
                        if ((string)Newtonsoft.Json.Linq.JObject.Parse(json)["user"]["id"] != null)
                        {
                            rootObj = JsonConvert.DeserializeObject<RootObjectResponse>(json);                            
                            var userData = new UserDataModel();
                            // The user record is filled only when the typed object has a user;
                            // organization_id is nullable and cast to long only when present,
                            // otherwise Orgid keeps its default.
                            if (rootObj?.user != null)
                            {
                                var username = rootObj.user.name;
                                var password = edtPassword.Text;
                                var loggedIn = true;
                                userData.email = rootObj.user.email;
                                userData.id = rootObj.user.id;
                                userData.isLoggedIn = loggedIn;
                                userData.Name = username;
                                if(rootObj.user.organization_id!=null)
                                userData.Orgid =(long) rootObj.user.organization_id;
                                userData.password= password;
                            }                           
                            // Any existing rows are deleted before the insert, and the list is
                            // read back afterwards; that reread list is what allows navigation
                            // below.
                            userdata = MileLiaApplication.Instance.DbManager.ListUserData();
                            if (userdata != null && userdata.Count > 0)
                            {
                                MileLiaApplication.Instance.DbManager.DeleteUserRecord();
                            }
                            Utility.InsertUserDataRecord(userData);
                            userdata = MileLiaApplication.Instance.DbManager.ListUserData();
                            // Static flags on the two fragment classes are set to true.
                            CloudMCEFragment.IsFirstTime = true;
                            CloudDisplayFragment.IsfirstCloudUpdate = true;            
                        }
                        else
                        {
                            CustomAlertDialog.DismissDialog();
                            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.network_error), Resources.GetString(Resource.String.Invalid_Login_Message), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);                                                                                                                         
                        }
                    }
                    else
                    {
                        // On a non-success status the body is still parsed, and its description is
                        // shown if present, otherwise the literal "Error"; a body that is not JSON
                        // throws into the catch block.
                        var json = await result.Content.ReadAsStringAsync();
                        rootObj = JsonConvert.DeserializeObject<RootObjectResponse>(json);
                        CustomAlertDialog.DismissDialog();
                        string des = "Error";
                        if (rootObj?.description != null)
                        {
                            des = rootObj?.description;
                        }
                        CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.network_error), des, false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    }

                    // userdata is assigned only in the success branch, so navigation happens only
                    // after the reread list is non-null. Finish runs before StartActivity, so the
                    // login screen is removed from the task.
                    if (userdata != null)
                    {
                        var userDetails = new Intent(this, typeof(UserDetailsActivity));
                        Constants.registered_User = true;
                        Finish();
                        StartActivity(userDetails);
                    }

                }
                else
                {
                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.network_error), Resources.GetString(Resource.String.No_Network), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                }
            }
            catch (Exception)
            {
                CustomAlertDialog.DismissDialog();
            }            
        }
        /// <summary>
        /// Closes the current CustomAlertDialog, whether it is a progress or an error dialog.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            CustomAlertDialog.DismissDialog();
        }
        public void OnCancel()
        {
        }
        /// <summary>
        /// Gives the base activity the login layout id.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.login;
            }
        }
    }
}
