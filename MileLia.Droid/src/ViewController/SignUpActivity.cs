/*
 * A registration form for name, email, password and password confirmation. Name and email are
 * copied into a NewUser model as they are typed, and verified is set to true. The register button
 * is enabled only while all four fields hold text and the shared error label is hidden. Focus
 * handlers check email and password against Java regular expressions. Registering checks that the
 * passwords match and that the internet is available, then calls SignUp, stores the returned ids
 * in the "MyPref" preferences, sends the password with SetPassword and opens Site_OrgActivity.
 */
using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using MileLia.Droid.CustomDialogs;
using MileLia.Model;
using static MileLia.Model.ResponseModel;
using static MileLia.Model.UserRegistration;
using MileLia.Services;
using static Android.Provider.Contacts;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "SignUpActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SignUpActivity : BaseActivity
    {
        Button btnRegister;
        TextView txterror;
        EditText edtPassword , edtName,edtEmail,edtConfirmPassword;
        ScrollView scrollView;
        /// <summary>
        /// Filled field by field by the TextChanged handlers in OnCreate and sent whole to SignUp.
        /// </summary>
        NewUser userRegistration;
        TextView txtInsightConnect;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState); 
            SetToolbar();
            ShowBackButton();
            SetToolbarTitle(GetString(Resource.String.signin));
            InitComp();
            // Called before any text is entered, so the button starts disabled.
            signupenable();

            userRegistration = new NewUser();
            // edtName and edtEmail each have two TextChanged handlers, this one and the one in
            // InitComp; both run on every change.
            edtName.TextChanged += (c, d) =>
            {
                userRegistration.name = edtName.Text;
            };

            edtEmail.TextChanged += (c, d) =>
            {
                userRegistration.email = edtEmail.Text;
            };

            // Sent with the sign-up request alongside name and email.
            userRegistration.verified = true;
            
        }
        private void InitComp()
        {
            btnRegister = FindViewById<Button>(Resource.Id.buttonSignup);
            edtName = FindViewById<EditText>(Resource.Id.editTextName);
            edtPassword = FindViewById<EditText>(Resource.Id.editTextPassword);
            edtEmail = FindViewById<EditText>(Resource.Id.editTextEmail);
            edtConfirmPassword = FindViewById<EditText>(Resource.Id.editTextConfirmPassword);
            txterror = FindViewById<TextView>(Resource.Id.txtErrorPassword);
            scrollView = FindViewById<ScrollView>(Resource.Id.scrollView);
            txtInsightConnect = FindViewById<TextView>(Resource.Id.txtInsightConnect);
            string InsightMessage = "INSIGHT";
            string ConnectMessage = "Connect";


            SpannableString s1 = new SpannableString(InsightMessage);
            s1.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, s1.Length(), 0);

            SpannableString s2 = new SpannableString(ConnectMessage);
            s2.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, s2.Length(), 0);


            txtInsightConnect.Append(s1);
            txtInsightConnect.Append(" ");
            txtInsightConnect.Append(s2);


            // Any text change in the four fields recomputes the button state. The error label is
            // changed only in the focus handlers, so that state reflects the label as of the last
            // focus change.
            edtConfirmPassword.TextChanged += (c, d) =>
            {
                signupenable();
            };
            edtName.TextChanged += (c, d) =>
            {
                signupenable();
            };
            edtEmail.TextChanged += (c, d) =>
            {
                signupenable();
            };
            edtPassword.TextChanged += (c, d) =>
            {
                signupenable();
            };
            // One error label is shared by all three validated fields, so whichever focus handler
            // runs last decides whether it shows and what it says. Email is checked only when the
            // field has text: on gain, an invalid address shows the error and scrolls to the
            // bottom; on loss, only a valid address hides it.
            edtEmail.FocusChange += (object sender, View.FocusChangeEventArgs e) =>
            {
                bool validatror = emailValidator(edtEmail.Text);
                if (e.HasFocus && edtEmail.Text.Length > 0)
                {
                    if (!validatror)
                    {
                        txterror.Visibility = ViewStates.Visible;
                        txterror.Text = this.Resources.GetString(Resource.String.invalidemail);
                        scrollView.ScrollTo(0, scrollView.Bottom);
                    }
                    else
                    {
                        txterror.Visibility = ViewStates.Gone;
                    }

                }
                if (!e.HasFocus && edtEmail.Text.Length > 0 && validatror)
                {
                    txterror.Visibility = ViewStates.Gone;
                }
            };
            // On gain the password is validated, the label is set and the button is updated; on
            // loss the label is hidden only when the field is empty.
            edtPassword.FocusChange += (object sender, View.FocusChangeEventArgs e) =>
            {
                bool validatror = isValidPassword(edtPassword.Text);
                if (e.HasFocus)
                {
                    if (!validatror)
                    {
                        txterror.Visibility = ViewStates.Visible;
                        txterror.Text = this.Resources.GetString(Resource.String.invalidpassword);
                        scrollView.ScrollTo(0, scrollView.Bottom);
                    }
                    else
                    {
                        txterror.Visibility = ViewStates.Gone;
                    }
                    signupenable();
                }
                if (edtPassword.Text.Length <= 0 && !e.HasFocus)
                {
                    txterror.Visibility = ViewStates.Gone;
                }
            };
            // Checked against the same strength rule as the password; whether the two fields match
            // is checked only on register.
            edtConfirmPassword.FocusChange += (object sender, View.FocusChangeEventArgs e) =>
            {
                bool validatror = isValidPassword(edtConfirmPassword.Text);
                if (e.HasFocus)
                {
                    if (!validatror)
                    {
                        txterror.Visibility = ViewStates.Visible;
                        txterror.Text = this.Resources.GetString(Resource.String.invalidpassword);
                        scrollView.ScrollTo(0, scrollView.Bottom);
                    }
                    else
                    {
                        txterror.Visibility = ViewStates.Gone;
                    }
                    
                    signupenable();
                }
                if (edtConfirmPassword.Text.Length <= 0 && !e.HasFocus)
                {
                    txterror.Visibility = ViewStates.Gone;
                }
            };
            btnRegister.Click += OnRegisterClick;
        }
        /// <summary>
        /// The steps run in order: password match, internet check, SignUp, storing ids,
        /// SetPassword, then navigation. A failure at any step falls through to the error display
        /// below.
        /// </summary>
        private async void OnRegisterClick(object sender, EventArgs e)
        {
            try
            {
                var serviceRequest = new ServiceRequest();
                bool internetConnect = serviceRequest.IsInternetAvailable();
                // A private preferences file named "MyPref"; user_id, organization_id and Name are
                // written to it.
                ISharedPreferences pref = Application.Context.GetSharedPreferences("MyPref", FileCreationMode.Private);
                ISharedPreferencesEditor editor = pref.Edit();


                // Plain string equality, checked before the internet check, so a mismatch fails
                // even when offline.
                if (edtPassword.Text != edtConfirmPassword.Text)
                {
                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.RegistrationFail), Resources.GetString(Resource.String.signupmissmatch), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    return;
                }


                if (internetConnect)
                {
                    RootObjectResponse responseObject = new RootObjectResponse();

                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.Registration), Resources.GetString(Resource.String.registrationinprogress), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

                    // The fields of the model shown are name, email and verified; the password
                    // goes separately through SetPassword once the user id is known.
                    responseObject = await serviceRequest.SignUp(userRegistration);


                    if (responseObject.user != null)
                    {
                        var idvalue = responseObject.user.id;
                            if (!idvalue.Equals("null"))
                            {
                                // organization_id is stored only when the response has one; Commit
                                // writes the values before the id is read back.
                                editor.PutLong("user_id", responseObject.user.id);
                                if (responseObject.user.organization_id != null)
                                {
                                    editor.PutLong("organization_id", (long)responseObject.user.organization_id);
                                }
                                 editor.PutString("Name", edtName.Text);
                                             editor.Commit();

                             // Reads back the stored id, with 0 as the default if it is absent,
                             // and passes it to SetPassword.
                             var idvalue1 = pref.GetLong("user_id", 0);
                            

                            UserPassword userPassword = new UserPassword();
                            userPassword.password = edtPassword.Text;
                            var passwordChangeResponse = await serviceRequest.SetPassword(idvalue1, userPassword);

                            if (passwordChangeResponse.IsSuccessStatusCode)
                             {
                                Intent intent = new Intent(this, typeof(Site_OrgActivity));
                                // Finishing before starting the next activity means back does not
                                // return to this form.
                                Finish();
                                CustomAlertDialog.DismissDialog();
                                StartActivity(intent);
                                return;
                            }
                            else
                            {
                                // The failure body is parsed into a RootObjectResponse so the
                                // error display below can read its details.
                                var resultstr = await passwordChangeResponse.Content.ReadAsStringAsync();
                                responseObject = JsonConvert.DeserializeObject<RootObjectResponse>(resultstr);
                            }


                        }
                        
                    }

                    // Reached when SignUp returns no user or SetPassword fails. A dialog appears
                    // only when details is non-null, with the first email description or "Error";
                    // if details is null, the progress dialog closes with no message.
                    CustomAlertDialog.DismissDialog();
                    if (responseObject.details != null)
                    {
                        var p = "Error";
                        if (responseObject?.details?.email != null)
                        {
                            p = responseObject?.details?.email[0].description;
                        }
                        CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.RegistrationFail), p, false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    }
                }
                else 
                {
                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.RegistrationFail), Resources.GetString(Resource.String.internet_not_connected), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                }
            }
            catch (Exception)
            {
                // Any exception only closes the progress dialog, with no message shown.
                CustomAlertDialog.DismissDialog();
            }


        }

        private void signupenable()
        {
            // Any empty field or a visible error label disables the button.
            if (string.IsNullOrEmpty(edtName.Text) || string.IsNullOrEmpty(edtPassword.Text) || string.IsNullOrEmpty(edtEmail.Text) || string.IsNullOrEmpty(edtConfirmPassword.Text) || txterror.Visibility == ViewStates.Visible)
            {
                btndisable();
            }
            else
            {
                btnenable();
            }
        }
        /// <summary>
        /// Enabled, Alpha and Clickable are set together, so the button looks and acts active;
        /// btndisable mirrors this with half opacity.
        /// </summary>
        private void btnenable()
        {
            btnRegister.Enabled = true;
            btnRegister.Alpha = 1f;
            btnRegister.Clickable = true;
        }
        private void btndisable()
        {
            btnRegister.Enabled = false;
            btnRegister.Alpha = 0.5f;
            btnRegister.Clickable = false;
        }
        public bool isValidPassword(string password)
        {
            // Needs at least one digit, one lowercase letter, one uppercase letter, one of @ $ % &
            // #, and 6 or more characters in all; Matches tests the whole string. Example:
            // "Abc1@x" passes, while "abc1@x" fails for lack of an uppercase letter.
            const string PASSWORD_PATTERN = "^(?=.*[0-9])(?=.*[a-z])(?=.*[A-Z])(?=.*[@$%&#]).{6,}$";
            Java.Util.Regex.Pattern pattern = Java.Util.Regex.Pattern.Compile(PASSWORD_PATTERN);
            Java.Util.Regex.Matcher matcher = pattern.Matcher(password);
            return matcher.Matches();
        }
        public bool emailValidator(string email)
        {
            const string PASSWORD_PATTERN = "^[_A-Za-z0-9+-]+(\\.[_A-Za-z0-9+-]+)*@[A-Za-z0-9-]+(\\.[A-Za-z0-9-]+)*(\\.[A-Za-z]{2,})$";
            Java.Util.Regex.Pattern pattern = Java.Util.Regex.Pattern.Compile(PASSWORD_PATTERN);
            Java.Util.Regex.Matcher matcher = pattern.Matcher(email);
            return matcher.Matches();
        }
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.SignUpLayout;
            }
        }
    }
}
