using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Services;
using Newtonsoft.Json;
using static MileLia.Model.ResponseModel;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Sets a new help-desk password for the stored user. The two fields follow the sign-up rules:
    /// a strong password in each, both the same; the stored user keeps the new password for the
    /// later cloud calls.
    /// </summary>
    [Activity(Label = "ChangePasswordActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChangePasswordActivity : BaseActivity, IAlertDialogListener
    {
        EditText edtPassword, edtConfirmPassword;
        TextView txterror;
        Button btnChange;

        protected override int LayoutResource => Resource.Layout.ChangePassword;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            ShowBackButton();
            SetToolbarTitle(GetString(Resource.String.Changepassword));
            edtPassword = FindViewById<EditText>(Resource.Id.edtNewPassword);
            edtConfirmPassword = FindViewById<EditText>(Resource.Id.edtConfirmPwd);
            txterror = FindViewById<TextView>(Resource.Id.txterror);
            btnChange = FindViewById<Button>(Resource.Id.changepassword);
            edtPassword.TextChanged += (c, d) => ValidateFields();
            edtConfirmPassword.TextChanged += (c, d) => ValidateFields();
            btnChange.Click += OnChangeClick;
            ValidateFields();
        }

        /// <summary>
        /// A filled field that is not a strong password shows the error; the button works only
        /// with both fields filled and no error.
        /// </summary>
        void ValidateFields()
        {
            bool weak = (edtPassword.Text.Length > 0 && !IsValidPassword(edtPassword.Text)) || (edtConfirmPassword.Text.Length > 0 && !IsValidPassword(edtConfirmPassword.Text));
            txterror.Text = GetString(Resource.String.invalidpassword);
            txterror.Visibility = weak ? ViewStates.Visible : ViewStates.Gone;
            btnChange.Enabled = btnChange.Clickable = !weak && edtPassword.Text.Length > 0 && edtConfirmPassword.Text.Length > 0;
            btnChange.Alpha = btnChange.Enabled ? 1f : 0.5f;
        }

        /// <summary>
        /// The sign-up rule: at least 6 characters with a digit, a lowercase and an uppercase
        /// letter and one of @ $ % &amp; #.
        /// </summary>
        static bool IsValidPassword(string password)
        {
            return Java.Util.Regex.Pattern.Compile("^(?=.*[0-9])(?=.*[a-z])(?=.*[A-Z])(?=.*[@$%&#]).{6,}$").Matcher(password).Matches();
        }

        private async void OnChangeClick(object sender, EventArgs e)
        {
            try
            {
                var serviceRequest = new ServiceRequest();
                CustomAlertDialog.DismissDialog();
                // As in sign-up, the mismatch is reported before the network is checked.
                if (edtPassword.Text != edtConfirmPassword.Text)
                {
                    CustomAlertDialog.ShowDialog(this, GetString(Resource.String.Changepassword), GetString(Resource.String.signupmissmatch), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    return;
                }
                if (!serviceRequest.IsInternetAvailable())
                {
                    CustomAlertDialog.ShowDialog(this, GetString(Resource.String.Changepassword), GetString(Resource.String.internet_not_connected), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    return;
                }
                UserDataModel user = MileLiaApplication.Instance.DbManager.ListUserData()[0];
                CustomAlertDialog.ShowDialog(this, GetString(Resource.String.Changepassword), GetString(Resource.String.txtInProgress), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                var response = await serviceRequest.SetPassword(user.id, new UserPassword { password = edtPassword.Text });
                CustomAlertDialog.DismissDialog();
                if (response.IsSuccessStatusCode)
                {
                    // The stored user is replaced as sign-in stores it, now with the new password.
                    user.password = edtPassword.Text;
                    MileLiaApplication.Instance.DbManager.DeleteUserRecord();
                    Utility.InsertUserDataRecord(user);
                    CustomAlertDialog.ShowDialog(this, GetString(Resource.String.Changepassword), GetString(Resource.String.txtSuccess), false, false, true, this, AlertDialogIdentifiers.CLOSE_ACTIVITY);
                }
                else
                {
                    var error = JsonConvert.DeserializeObject<RootObjectResponse>(await response.Content.ReadAsStringAsync());
                    CustomAlertDialog.ShowDialog(this, GetString(Resource.String.Changepassword), error?.description ?? GetString(Resource.String.str_error), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                }
            }
            catch (Exception)
            {
                CustomAlertDialog.DismissDialog();
            }
        }

        public new void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            if (dialogEnum == AlertDialogIdentifiers.CLOSE_ACTIVITY)
            {
                Finish();
            }
        }
    }
}
