/*
 * An account screen that shows the "INSIGHT Connect" label and sign-in buttons. The label is built
 * from two styled spans, bold and bold italic. The zendesk button opens LoginActivity. On every
 * resume the screen finishes itself once the database lists any user data, so returning here after
 * a login closes it.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Text.Style;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "SignIn_OptionsActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SignIn_OptionsActivity : BaseActivity
    {
        Button BtnSelviRel;
        Button Btnzendesk;
        TextView txtInsightConnect;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            ShowBackButton();
            SetToolbarTitle("Account");
            InitComp();
        }
        private void InitComp() 
        {
            BtnSelviRel = FindViewById<Button>(Resource.Id.btnSelviRel);
            Btnzendesk = FindViewById<Button>(Resource.Id.btnzendesk);
            txtInsightConnect = FindViewById<TextView>(Resource.Id.txtInsightConnect);
            string InsightMessage = "INSIGHT";
            string ConnectMessage = "Connect";


            SpannableString s1 = new SpannableString(InsightMessage);
            // A flags value of 0 with the range 0 to Length makes the span cover the whole word.
            s1.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, s1.Length(), 0);

            SpannableString s2 = new SpannableString(ConnectMessage);
            s2.SetSpan(new StyleSpan(TypefaceStyle.BoldItalic), 0, s2.Length(), 0);


            // Appending the spans one after another keeps each word's own style, with a plain
            // space between them.
            txtInsightConnect.Append(s1);
            txtInsightConnect.Append(" ");
            txtInsightConnect.Append(s2);
            // Only this button gets a click handler here.
            Btnzendesk.Click += OnZendeskClick;
        }

        private void OnZendeskClick(object sender, EventArgs e)
        {
            this.StartActivity(typeof(LoginActivity));
        }

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.SignIn_OptionsLayout;
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Checked on each resume, including the first, so the screen closes as soon as at
            // least one user record exists.
            if (MileLiaApplication.Instance.DbManager.ListUserData().Count != 0)
            {
                Finish();
            }
        }

    }
}
