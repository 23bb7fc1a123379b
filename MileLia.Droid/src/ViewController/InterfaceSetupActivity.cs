using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MileLia.Droid.Controller;
using MileLia.Droid.Utilities;
using MileLia.Model;
using static MileLia.Utilities.Util;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Interface setup (Tool setup row): the headlight and sleep timeouts, in seconds, are edited
    /// in EditToolSettingsActivity, which writes them to page 60 in milliseconds and checks their
    /// ranges; the rows show the values from the page the tool reads back.
    /// </summary>
    [Activity(Label = "InterfaceSetupActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class InterfaceSetupActivity : ToolScreenActivity
    {
        RelativeLayout RlHeadLightTimeout, RlSleepTimeout;
        TextView TxtHeadLightTimeout, TxtSleepTimeout;

        protected override int LayoutResource => Resource.Layout.InterfaceSetup;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            InitToolScreen(Resource.String.txtInterfaceSetup);
            RlHeadLightTimeout = FindViewById<RelativeLayout>(Resource.Id.rlHeadLightTimeout);
            RlSleepTimeout = FindViewById<RelativeLayout>(Resource.Id.rlSleepTimeout);
            TxtHeadLightTimeout = FindViewById<TextView>(Resource.Id.txtHeadLightTimeoutValue);
            TxtSleepTimeout = FindViewById<TextView>(Resource.Id.txtSleepTimeoutValue);
            RlHeadLightTimeout.Click += (s, e) => OpenEditPage(EditToolSettingsActivity.PARAM_HEADLIGHT_TIMEOUT, Constants.KEY_HEADLIGHTTIMEOUT_VALUE, TxtHeadLightTimeout.Text);
            RlSleepTimeout.Click += (s, e) => OpenEditPage(EditToolSettingsActivity.PARAM_SlEEP_TIMEOUT, Constants.KEY_SLEEPTIMEOUT_VALUE, TxtSleepTimeout.Text);
        }

        protected override void OnResume()
        {
            base.OnResume();
            UpdateView();
        }

        /// <summary>
        /// The tool keeps the timeouts in milliseconds; the rows show whole seconds. The rows take
        /// taps only while a tool is connected.
        /// </summary>
        void UpdateView()
        {
            bool connected = QxController.IsConnected && QxToolManager.GetInstance().ToolInfo != null;
            RlHeadLightTimeout.Enabled = RlHeadLightTimeout.Clickable = connected;
            RlSleepTimeout.Enabled = RlSleepTimeout.Clickable = connected;
            if (connected)
            {
                ToolInformation info = QxToolManager.GetInstance().ToolInfo;
                TxtHeadLightTimeout.Text = (int.Parse(ByteArrayToHexString(info.HeadLightTimeout), NumberStyles.HexNumber) / 1000).ToString();
                TxtSleepTimeout.Text = (int.Parse(ByteArrayToHexString(info.SleepTimeout), NumberStyles.HexNumber) / 1000).ToString();
            }
        }

        void OpenEditPage(string parameter, string key, string value)
        {
            Intent editToolSettings = new Intent(this, typeof(EditToolSettingsActivity));
            editToolSettings.PutExtra(EditToolSettingsActivity.PARAM_SELECTED_PARAM, parameter);
            editToolSettings.PutExtra(key, value);
            StartActivity(editToolSettings);
        }

        /// <summary>
        /// The read-back of page 60 refreshes the rows.
        /// </summary>
        public override void ToolInfo(List<ToolInformation> toolInfo)
        {
            RunOnUiThread(UpdateView);
        }
    }
}
