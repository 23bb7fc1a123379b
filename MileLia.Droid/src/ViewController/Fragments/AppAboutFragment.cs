/*
 * Shows the About screen: the app's version name, read from the package manager, and three lines
 * of contact text whose trailing parts are coloured and tappable. The taps open a web page, start
 * a mail to a fixed address, or open the dialer. On attach the fragment registers itself as the
 * host MainActivity's fragment communicator, but every communicator callback here is empty.
 * OnCreateView must run before SetVersionNumber and UpdateAboutDetails, because both use the views
 * and mActivity it assigns.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Content;
using Android.Net;
using Android.Text.Method;
using Android.Text.Style;
using Android.Content.PM;
using Plugin.FilePicker;
using Android.App;
using MileLia.Model;
using Android.Bluetooth;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using Java.IO;
using Android.Database.Sqlite;
using Android.Media;
using MileLia.Droid.Controller;

namespace MileLia.Droid.ViewController.Fragments
{
    /// <summary>
    /// The host must be a MainActivity: OnAttach and OnCreateView both cast to it, so any other
    /// host throws InvalidCastException.
    /// </summary>
    public class AppAboutFragment : Android.Support.V4.App.Fragment,MainActivity.IFragmentCommunicator
    {
        private TextView AppVersionTxt;
        TextView MoreInfoTxt, CustomerServiceTxt, TechnicalSupportTxt, PrivacyPolicyTxt;
        private BaseActivity mActivity;

        public AppAboutFragment()
        {
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            var activity = (MainActivity)context;
            // This replaces whatever communicator the activity held before, so activity callbacks
            // go to this fragment while it is the one last attached.
            activity.fragmentCommunicator = this;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.fragment_appabout_layout, null);
            AppVersionTxt = view.FindViewById<TextView>(Resource.Id.AppVersionTxt);
            MoreInfoTxt= view.FindViewById<TextView>(Resource.Id.TxtMoreInfo);
            CustomerServiceTxt = view.FindViewById<TextView>(Resource.Id.TxtCustomerService);
            TechnicalSupportTxt= view.FindViewById<TextView>(Resource.Id.TxtTechnicalSupport);
            PrivacyPolicyTxt= view.FindViewById<TextView>(Resource.Id.TxtPrivacyPolicy);
            // mActivity has to be set before SetVersionNumber, which reads its PackageManager.
            mActivity = (MainActivity)Activity;

            SetVersionNumber();
            UpdateAboutDetails();
            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Stores this fragment's key in the shared tool manager on every start, so it always
            // holds the latest fragment shown.
            QxToolManager.GetInstance().PreviousFragment = Constants.KEY_ABOUTAPP_FRAGMENT;
        }

        /// <summary>
        /// Each string is wrapped in a SpannableString so that parts of it can be coloured and made
        /// clickable. LinkMovementMethod is what lets a TextView pass taps to a ClickableSpan.
        /// </summary>
        private void UpdateAboutDetails()
        {
            SpannableString moreinfo = new SpannableString(this.Resources.GetString(Resource.String.txt_more_info));
            SpannableString customerservice = new SpannableString(this.Resources.GetString(Resource.String.txt_customer_service));
            SpannableString technicalsupport = new SpannableString(this.Resources.GetString(Resource.String.txt_technical_support));
            Android.Graphics.Color spannableColor = this.Resources.GetColor(Resource.Color.qx_orange);
            AboutClickableSpan clickableSpan = new AboutClickableSpan();
            AboutClickableSpan clickableSpan1 = new AboutClickableSpan();
            // The span starts 5 characters from the end and stops before the last character. For a
            // 30-character string it covers indexes 25 to 28, so the final character stays plain.
            moreinfo.SetSpan(clickableSpan, moreinfo.Length() - 5, moreinfo.Length() - 1, SpanTypes.ExclusiveExclusive);
            moreinfo.SetSpan(new ForegroundColorSpan(spannableColor), moreinfo.Length() - 5, moreinfo.Length() - 1, SpanTypes.ExclusiveExclusive);
            clickableSpan.Click += view =>
            {
                Intent i = new Intent(Intent.ActionView);
                i.SetData(Android.Net.Uri.Parse(Constants.URL));
                StartActivity(i);
            };
            MoreInfoTxt.SetText(moreinfo, TextView.BufferType.Spannable);
            MoreInfoTxt.MovementMethod = LinkMovementMethod.Instance;
            // The last 22 characters, up to the end of the string, become the tappable mail link.
            customerservice.SetSpan(clickableSpan1, customerservice.Length() - 22, customerservice.Length(), SpanTypes.ExclusiveExclusive);
            clickableSpan1.Click += view =>
            {
                Intent i = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse(Constants.MailTo));
                StartActivity(i);
            };
            customerservice.SetSpan(new ForegroundColorSpan(spannableColor), customerservice.Length() - 22, customerservice.Length(), SpanTypes.ExclusiveExclusive);
            CustomerServiceTxt.SetText(customerservice, TextView.BufferType.Spannable);
            CustomerServiceTxt.MovementMethod = LinkMovementMethod.Instance;
            // Only colour is applied to this text. Taps are handled by the Click handler on the
            // whole TextView below, not by a span.
            technicalsupport.SetSpan(new ForegroundColorSpan(spannableColor), technicalsupport.Length() - 14, technicalsupport.Length(), SpanTypes.ExclusiveExclusive);
            TechnicalSupportTxt.SetText(technicalsupport, TextView.BufferType.Spannable);
            TechnicalSupportTxt.MovementMethod = LinkMovementMethod.Instance;
            TechnicalSupportTxt.Click += (object sender, EventArgs e) =>
            {
                Intent callIntent = new Intent(Intent.ActionDial);
                callIntent.SetData(Android.Net.Uri.Parse(Constants.CallTo));

                // StartActivity throws when no installed app can handle the intent, so the dial
                // intent is only started if one resolves. Otherwise an error is logged.
                if (callIntent.ResolveActivity(mActivity.PackageManager) != null)
                {
                    StartActivity(callIntent);
                }
                else
                {
                    Android.Util.Log.Error("App About Fragment", "Can't resolve ActionDial Intent");
                }

            };
            PrivacyPolicyTxt.MovementMethod = LinkMovementMethod.Instance;
        }
        /// <summary>
        /// Forwards the span's click to the Click delegate. If no handler is attached, a tap does
        /// nothing.
        /// </summary>
        private class AboutClickableSpan : ClickableSpan
        {
            public Action<View> Click;
            public override void OnClick(View textView)
            {
                Click?.Invoke(textView);
            }
        }
        private void SetVersionNumber()
        {
            var appLibName = MileLiaApplication.Instance.PackageName;
            // Produces the localized label followed by " v" and the package's VersionName, for
            // example "<label> v2.1".
            AppVersionTxt.Text = Resources.GetString(Resource.String.txt_app_version) + " v" + this.mActivity.PackageManager.GetPackageInfo(appLibName, 0).VersionName;
        }

        public void PassDataToFragment(string responseCode)
        {
            
        }

        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
        }

        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }

        public void EORData(EORModel eorInfo)
        {
        }
    }
}
