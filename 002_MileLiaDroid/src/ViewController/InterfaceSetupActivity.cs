using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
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
    public class InterfaceSetupActivity : BaseActivity, IResponseListener, IEORListener
    {
        static QxController controller;
        Handler handler;
        RelativeLayout RlHeadLightTimeout, RlSleepTimeout;
        TextView TxtHeadLightTimeout, TxtSleepTimeout;
        LinearLayout FooterLayout;
        RelativeLayout EORFooterLayout;
        TextView TxtEORTorqueLimit, TxtEORAngleLimit, TxtGangCount;
        ImageView CycleStatusImage;

        protected override int LayoutResource => Resource.Layout.InterfaceSetup;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(GetString(Resource.String.txtInterfaceSetup));
            ShowBackButton();
            if (Constants.SerialPort != null)
            {
                controller = QxController.GetInstance(this, Constants.SerialPort);
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(GetString(Resource.String.strConnectedToTool));
                }
            }
            else
            {
                SetBottomBarNotifications(GetString(Resource.String.PleaseConnectTool));
            }
            RlHeadLightTimeout = FindViewById<RelativeLayout>(Resource.Id.rlHeadLightTimeout);
            RlSleepTimeout = FindViewById<RelativeLayout>(Resource.Id.rlSleepTimeout);
            TxtHeadLightTimeout = FindViewById<TextView>(Resource.Id.txtHeadLightTimeoutValue);
            TxtSleepTimeout = FindViewById<TextView>(Resource.Id.txtSleepTimeoutValue);
            RlHeadLightTimeout.Click += (s, e) => OpenEditPage(EditToolSettingsActivity.PARAM_HEADLIGHT_TIMEOUT, Constants.KEY_HEADLIGHTTIMEOUT_VALUE, TxtHeadLightTimeout.Text);
            RlSleepTimeout.Click += (s, e) => OpenEditPage(EditToolSettingsActivity.PARAM_SlEEP_TIMEOUT, Constants.KEY_SLEEPTIMEOUT_VALUE, TxtSleepTimeout.Text);

            FooterLayout = FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.EORFooterLayout);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.TxtEORTorqueLimit);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.TxtEORAngleLimit);
            TxtGangCount = FindViewById<TextView>(Resource.Id.TxtGangCount);
            CycleStatusImage = FindViewById<ImageView>(Resource.Id.EORCycleStatusImage);
            FindViewById<ImageView>(Resource.Id.EORCloseImage).Click += (s, e) => HideEORFooter();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (controller != null)
            {
                controller.SetListener(this);
                controller.NotifyEOR(this);
            }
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
        public void ToolInfo(List<ToolInformation> toolInfo)
        {
            RunOnUiThread(UpdateView);
        }

        public void NotifyEOR(EORModel eorData)
        {
            RunOnUiThread(() =>
            {
                FooterLayout.Visibility = ViewStates.Gone;
                EORFooterLayout.Visibility = ViewStates.Visible;
                TorqueUnits unit = TorqueDispUnits(Utility.GetSelectedTorqueUnits());
                TxtEORTorqueLimit.Text = MathF.Round(UpdateTorqueParams(eorData.EOR_Peak_Torque, TorqueUnits.Nm, unit), 2) + " " + UpdateUnit(unit.ToString());
                TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
                TxtGangCount.Text = eorData.CL_Total_GangCount != 0 ? eorData.CL_Gang_Count + "/" + eorData.CL_Total_GangCount : string.Empty;
                CycleStatusImage.SetImageResource(Utility.ValidateEORFaultCodes(eorData) ? Resource.Drawable.Failed : Resource.Drawable.tick);
                handler.PostDelayed(HideEORFooter, 4000);
            });
        }

        void HideEORFooter()
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        public void OnToolConnected(string message)
        {
            RunOnUiThread(() => SetBottomBarNotifications(message));
        }

        /// <summary>
        /// Every value here needs the tool, so the screen closes when it is unplugged.
        /// </summary>
        public void OnToolDisconnected()
        {
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
            Finish();
        }

        public void OnResponse(string message) { }
        public void IsFileExists(bool FileExists) { }
        public void OnBackupCompleted(string message, string filename) { }
        public void OnRestoreCompleted(string message) { }
        public void RestoreValidationsHandler(string message) { }
        public void ValidateWritePermissionsInBackup() { }
        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams) { }
        public void OnSaveConfigurationCompleted(string message, string filename) { }
        public void OnLoadConfiguration(string message) { }
        public void OnSaveToolCycleLogs(string message) { }
        public void ToolStatusPage(ToolInformation toolInformation) { }
    }
}
