/*
 * Hooks each tool screen to the shared controller. Subclasses call InitToolScreen from OnCreate;
 * it builds the toolbar, picks the connection message, takes the controller when a serial port is
 * known and wires the end-of-run footer. OnResume then registers the activity as the controller's
 * response and end-of-run listener. Callbacks that touch views go through RunOnUiThread first. The
 * footer views and the Handler exist only after InitToolScreen has run, so that call must come
 * before any callback can show the footer.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using static MileLia.Utilities.Util;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// What the interface setup, wireless setup and tool calibration screens share: the toolbar
    /// and connection message, the controller's listeners while in front, and the end-of-run
    /// footer shown for 4 s after each cycle.
    /// </summary>
    public abstract class ToolScreenActivity : BaseActivity, IResponseListener, IEORListener
    {
        /// <summary>
        /// Static, so all tool screens share the controller last obtained in InitToolScreen; it is
        /// replaced only when a serial port is known, and is null until the first time that
        /// happens.
        /// </summary>
        protected static QxController controller;
        protected Handler handler;
        LinearLayout FooterLayout;
        RelativeLayout EORFooterLayout;
        TextView TxtEORTorqueLimit, TxtEORAngleLimit, TxtGangCount;
        ImageView CycleStatusImage;

        protected void InitToolScreen(int title)
        {
            // Created here on the UI thread, so delayed posts run on the UI thread: the footer
            // timeout here and the dialog timeouts in subclasses.
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(GetString(title));
            ShowBackButton();
            if (Constants.SerialPort != null)
            {
                controller = QxController.GetInstance(this, Constants.SerialPort);
                // The connected message needs both the controller's link and the app-wide flag;
                // with a port but no tool, the bottom bar is left as it is.
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(GetString(Resource.String.strConnectedToTool));
                }
            }
            else
            {
                SetBottomBarNotifications(GetString(Resource.String.PleaseConnectTool));
            }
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
            // Registering again on each resume makes the screen in front the one that receives the
            // controller's callbacks, even after another screen has taken them.
            Listen();
        }

        protected void Listen()
        {
            if (controller != null)
            {
                // One registration is for responses and tool information, the other for end-of-run
                // data.
                controller.SetListener(this);
                controller.NotifyEOR(this);
            }
        }

        public virtual void NotifyEOR(EORModel eorData)
        {
            RunOnUiThread(() => ShowEORFooter(eorData));
        }

        protected void ShowEORFooter(EORModel eorData)
        {
            FooterLayout.Visibility = ViewStates.Gone;
            EORFooterLayout.Visibility = ViewStates.Visible;
            // The peak torque arrives in Nm and is converted to the unit chosen in settings, then
            // rounded to 2 places; for example, 12.3456 Nm shown in Nm gives 12.35.
            TorqueUnits unit = TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            TxtEORTorqueLimit.Text = MathF.Round(UpdateTorqueParams(eorData.EOR_Peak_Torque, TorqueUnits.Nm, unit), 2) + " " + UpdateUnit(unit.ToString());
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            // The gang text is count/total, for example 2/5, and is blank when the tool reports a
            // gang total of 0.
            TxtGangCount.Text = eorData.CL_Total_GangCount != 0 ? eorData.CL_Gang_Count + "/" + eorData.CL_Total_GangCount : string.Empty;
            // ValidateEORFaultCodes returning true marks the cycle as failed.
            CycleStatusImage.SetImageResource(Utility.ValidateEORFaultCodes(eorData) ? Resource.Drawable.Failed : Resource.Drawable.tick);
            // Each footer posts its own hide, and earlier posts are not removed. After cycles at 0
            // s and 3 s, the second footer is hidden at 4 s, 1 s after it appeared.
            handler.PostDelayed(HideEORFooter, 4000);
        }

        void HideEORFooter()
        {
            // Also run by the close icon; hiding a footer that is already hidden only sets the
            // same visibility again.
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        public abstract void ToolInfo(List<ToolInformation> toolInfo);

        /// <summary>
        /// The controller's connection text goes straight to the bottom bar.
        /// </summary>
        public void OnToolConnected(string message)
        {
            RunOnUiThread(() => SetBottomBarNotifications(message));
        }

        /// <summary>
        /// Every value here needs the tool, so the screen closes when it is unplugged.
        /// </summary>
        public virtual void OnToolDisconnected()
        {
            // The stored end-of-run record is deleted before the screen closes;
            // ToolCalibrationActivity overrides this method and only finishes.
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
            Finish();
        }

        /// <summary>
        /// These response callbacks have empty bodies, so tool screens do nothing when they arrive.
        /// </summary>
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
