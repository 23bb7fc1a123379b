/*
 * Shows the connected tool's identity and calibration values, and briefly overlays an End-of-Run
 * (EOR) footer whenever a tightening cycle result arrives. OnCreate takes the shared serial port,
 * binds the static QxController to this activity as its response and EOR listener, looks up the
 * views and fills them through UpdateToolInfo. NotifyEOR moves work onto the UI thread, swaps the
 * normal footer for the EOR footer and lets UpdateEORUI colour torque and angle against their
 * limits, set the cycle status and the gang progress. UpdateEORUI then asks the controller for
 * usage data after 150 ms and refreshes the tool info after 300 ms. The EOR footer hides itself
 * after 4 s, and swipe gestures are detected only while it is shown.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;
using System;
using Util = MileLia.Utilities.Util;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Portrait is fixed, and listing Orientation under ConfigurationChanges keeps the activity
    /// from being recreated on an orientation change.
    /// </summary>
    [Activity(Label = "ToolInfoActivity", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation,Theme ="@style/AppTheme")]
    public class ToolInfoActivity : BaseActivity, IResponseListener, ISwipeGestureListener, IEORListener
    {
        /// <summary>
        /// Created in OnCreate on the UI thread, so every runnable posted to it runs on the UI
        /// thread and may touch views.
        /// </summary>
        Handler handler;
        protected override int LayoutResource => Resource.Layout.tool_info;
        private static readonly string TAG = typeof(ToolInfoActivity).FullName;
        private UsbSerialPort port;
        TextView TxtModelNumber;
        TextView TxtSerialNumber;
        TextView TxtFirmwareVersion;
        TextView TxtMotorSoftwareVersion;
        TextView TxtTRCalibration;
        TextView TxtAscCalibration;
        /// <summary>
        /// Holds the most recent EOR result passed to NotifyEOR.
        /// </summary>
        EORModel eorInfo;
        /// <summary>
        /// Static, so it outlives this activity: when OnCreate finds no port it keeps whatever
        /// instance an earlier activity set, which is why the delayed usage request checks it for
        /// null.
        /// </summary>
        static QxController controller;
        RelativeLayout RLSerialNumber;
        RelativeLayout RLDisplayFirmware;
        RelativeLayout RLMCEFirmware;
        RelativeLayout RLTRCalibration;

        //EOR Info UI

        TextView TxtEORTorqueLimit;
        TextView TxtGangCount;
        TextView TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout;
        LinearLayout FooterLayout;
        RelativeLayout EORFooterLayout;
        ImageView CycleStatusImage;
        ImageView EORTorqueLimitImage;
        ImageView EORAngleLimitImage;
        ProgressBar EORGangCountProgressbarImage;
        ImageView EORCloseImage;

        /// <summary>
        /// Receives touch events only while the EOR footer is visible; see OnTouchEvent.
        /// </summary>
        Android.Views.GestureDetector _detector;

        /// <summary>
        /// Order matters: the controller is bound before the views exist, and InitComp must run
        /// before UpdateToolInfo, which writes to the views it looks up.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.StrMyTool));
            // The activity is passed both as the context and as the ISwipeGestureListener that
            // receives swipe callbacks.
            SwipeGestureListener listener = new SwipeGestureListener(this, this);
            _detector = new Android.Views.GestureDetector(this, listener);

            // A null port means no physical connection, so no controller listeners are registered
            // and only virtual-mode or cached tool info can be shown.
            port = MileLia.Droid.Utilities.Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.NotifyEOR(this);
            }
            ShowBackButton();
            InitComp();
            UpdateToolInfo();
        }

        /// <summary>
        /// Initialize all UI components
        /// </summary>
        private void InitComp()
        {
            TxtModelNumber = FindViewById<TextView>(Resource.Id.txt_model_no);
            TxtSerialNumber = FindViewById<TextView>(Resource.Id.txt_serial_no);
            TxtFirmwareVersion = FindViewById<TextView>(Resource.Id.txt_firmware_version);
            TxtMotorSoftwareVersion = FindViewById<TextView>(Resource.Id.txt_motor_software_version);
            TxtTRCalibration = FindViewById<TextView>(Resource.Id.txt_tr_calibration);
            TxtAscCalibration = FindViewById<TextView>(Resource.Id.txt_asc_calibration);
            RLSerialNumber = FindViewById<RelativeLayout>(Resource.Id.rl_serial_number);
            RLDisplayFirmware = FindViewById<RelativeLayout>(Resource.Id.rl_display_firmware);
            RLMCEFirmware = FindViewById<RelativeLayout>(Resource.Id.rl_mce_firmware);
            RLTRCalibration = FindViewById<RelativeLayout>(Resource.Id.rl_tr_calibration);
            //EOR Info

            CycleStatusImage = FindViewById<ImageView>(Resource.Id.cycle_status_image);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.eor_torque_limit_text);
            EORTorqueLimitImage = FindViewById<ImageView>(Resource.Id.eor_torque_limit_image);
            EORGangCountProgressbarImage = FindViewById<ProgressBar>(Resource.Id.eor_gang_count_progress_bar);
            TxtGangCount = FindViewById<TextView>(Resource.Id.eor_gang_count_text);
            EORCloseImage = FindViewById<ImageView>(Resource.Id.eor_close_image);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.eor_angle_limit_text);
            EORCycleStatusLayout = FindViewById<LinearLayout>(Resource.Id.eor_cycle_status_layout);
            FooterLayout = FindViewById<LinearLayout>(Resource.Id.footer_layout);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.eoe_footer_layout);
            EORAngleLimitImage = FindViewById<ImageView>(Resource.Id.eor_angle_limit_image);
            //EOR Close event
            EORCloseImage.Click += OnEORCloseIconClick;
        }

        /// <summary>
        /// action bar click event
        /// </summary>
        /// <param name="item">menu item</param>
        /// <returns></returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            //back
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Clears the tool manager's configuration-read request flag before leaving, so it
                // does not stay set after this screen closes.
                QxToolManager.GetInstance().ReadConfigurationRequest = false;
                Finish();
            }
            // Every menu item is reported as handled, including ones other than Home.
            return true;
        }

        /// <summary>
        /// Display Tool Information
        /// </summary>
        private void UpdateToolInfo()
        {
            // Virtual-mode values are used only when no tool is connected; a connected tool always
            // takes the second branch.
            if (!QxController.IsConnected && AppSettingsFragment.IsVirtualMode)
            {
                TxtModelNumber.Text = ModelNumberActivity.SelectedModelNumber;
                TxtAscCalibration.Text = ModelNumberActivity.ASC.ToString();
                // Virtual mode has no serial number, firmware or TR data, so those rows are hidden
                // and only model number and ASC are shown.
                RLSerialNumber.Visibility = ViewStates.Gone;
                RLDisplayFirmware.Visibility = ViewStates.Gone;
                RLMCEFirmware.Visibility = ViewStates.Gone;
                RLTRCalibration.Visibility = ViewStates.Gone;
            }
            else if (QxToolManager.GetInstance().ToolInfo != null)
            {
                // Rows are made visible again because an earlier virtual-mode pass may have hidden
                // them.
                RLSerialNumber.Visibility = ViewStates.Visible;
                RLDisplayFirmware.Visibility = ViewStates.Visible;
                RLMCEFirmware.Visibility = ViewStates.Visible;
                RLTRCalibration.Visibility = ViewStates.Visible;
                TxtModelNumber.Text = QxToolManager.GetInstance().ToolInfo.ToolModelNumber;
                TxtSerialNumber.Text = QxToolManager.GetInstance().ToolInfo.ToolSerialNumber;
                // The version strings get a "v" prefix, so a display version of 1.2 appears as
                // "v1.2".
                TxtFirmwareVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion;
                TxtMotorSoftwareVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion;
                String strTRCalDate = QxToolManager.GetInstance().ToolInfo.ToolTRCalibrationTimeStamp.ToString("dd MMMM yyyy");
                String strAscCalDate = QxToolManager.GetInstance().ToolInfo.ToolASCCalibratiomTimeStamp.ToString("dd MMMM yyyy");
                // The TR and ASC rows show the numeric TrValue and UserAngleScaleConstant through
                // ToString.
                TxtTRCalibration.Text = QxToolManager.GetInstance().ToolInfo.TrValue.ToString();
                TxtAscCalibration.Text = QxToolManager.GetInstance().ToolInfo.UserAngleScaleConstant.ToString();
            }
        }

        /// <summary>
        /// Tool connected notification from background thread
        /// </summary>
        /// <param name="message"></param>
        public void OnToolConnected(string message)
        {
            // Update Controls on Timer callback
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
            });
        }

        /// <summary>
        /// Tool disconnected notification from background thread
        /// </summary>
        public void OnToolDisconnected()
        {
            // Finish only schedules the activity to close, so the stored EOR record is still
            // deleted on the next line; this runs on the calling thread, not through
            // RunOnUiThread.
            Finish();
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
        }

        /// <summary>
        /// May be called off the UI thread, so the bottom bar is updated through RunOnUiThread.
        /// </summary>
        public void OnResponse(string message)
        {
            // Update Controls on Timer callback
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
            });
        }


        /// <summary>
        /// The listener members from here through ToolStatusPage do no work on this screen.
        /// </summary>
        public void IsFileExists(bool FileExists)
        {
            //pass
        }


        public void OnBackupCompleted(string message, string filename)
        {
            //pass
        }


        public void OnRestoreCompleted(string message)
        {
            //pass
        }

        public void RestoreValidationsHandler(string message)
        {
            //pass
        }

        public void ValidateWritePermissionsInBackup()
        {
            //pass
        }

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
            //pass
        }

        public void OnSaveConfigurationCompleted(String message, String filename)
        {
            //pass
        }

        public void OnLoadConfiguration(string message)
        {
            //pass
        }

        public void OnSaveToolCycleLogs(string message)
        {
            //pass
        }

        public void ToolInfo(System.Collections.Generic.List<ToolInformation> toolInfo)
        {
            //pass
        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {
            //pass
        }

        //Failed Cycle_Low Torque Limit
        void SetEORFailedCycle_TorqueLowLimit()
        {
            // Low-limit failures use the orange tint and the low_limit icon; the high-limit
            // methods use the red tint and the high_limit icon.
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            // The icon is hidden, its drawable and tint are swapped, and then it is shown again.
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.low_limit);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100f;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        //Failed Cycle_High Torque Limit
        void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.high_limit);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100f;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        //Failed Cycle_Low Angle Limit
        void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.low_limit);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100f;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        //Failed Cycle_High Angle Limit
        void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.high_limit);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100f;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        //Failed Cycle UI
        void FailedCycle()
        {
            // Marks the whole cycle as failed through the layout background and the error status
            // icon.
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.failed_cycle_drawable);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_cycle_status_error);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        //Success Cycle_Torque Limit
        void SetEORSuccessCycle_TorqueLimit()
        {
            // A torque value in range shows white text with no limit icon; the cycle background is
            // left to SuccessCycle or FailedCycle.
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        //Successful Cycle UI
        void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_cycle_status_success);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.success_cycle_drawable);
        }

        //Success Cycle_Angle Limit
        void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.White);
            // This background is overwritten later in UpdateEORUI when the fault-code check marks
            // the cycle as failed.
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.success_cycle_drawable);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        //EOR Close
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            // Manual close: swaps back to the normal footer before the 4 s auto-hide would.
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        //Gang Count ProgressBar Update
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            // Wrapped in RunOnUiThread, so it can be called from any thread. Max is set before
            // Progress so the new value is not clamped to the old maximum; with total 10 and
            // current 3 the bar ends at 3 of 10.
            RunOnUiThread(() =>
            {
                EORGangCountProgressbarImage.Max = totalGangCount;
                EORGangCountProgressbarImage.Progress = currentGangCount;
            });
        }

        //Update EOR UI
        private void UpdateEORUI(EORModel eorData)
        {
            // Hidden first and shown again only when the cycle has a nonzero total gang count.
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            //Passing Torque Units as NewtonMeter by default since the UI is developed in NewtonMeter Torque Unit
            Util.TorqueUnits fromTorqueUnits = Util.TorqueUnits.Nm;
            var dispunits = MileLia.Utilities.Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());

            float torque = MileLia.Utilities.Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, fromTorqueUnits, dispunits);
            TxtEORTorqueLimit.Text = MathF.Round(torque, Constants.TWO_DECIMAL_PLACES).ToString() + " " + MileLia.Utilities.Util.UpdateUnit(dispunits.ToString()).ToString();

            // The first four branches cover both values being out of range together. Angle counts
            // as high when it is greater than or equal to its high limit, while torque must be
            // strictly above its high limit. For example, with an angle of 30 and an angle high
            // limit of 30, the angle is over the limit, but a torque equal to its high limit is in
            // range. Any case where at least one value is in range falls to the else branch, which
            // checks angle and torque separately.
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                SetEORFailedCycle_AngleLowLimit();
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueLowLimit();
            }
            else
            {
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }


            // Overall pass or fail comes from the fault codes, not from the limit colours above.
            // It runs after the limit styling, so its background replaces the one set by
            // SetEORSuccessCycle_AngleLimit.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }

            // For 3 of 10 gangs the bar shows 3 of 10 and the text reads "3/10"; with a total of 0
            // the bar stays hidden and the text is left unchanged.
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount.ToString();
            }

            // Both follow-ups run on the UI handler: the usage-data request at 150 ms and the
            // tool-info refresh at 300 ms, so the request is always sent before the refresh.
            handler.PostDelayed(new Java.Lang.Runnable(() =>
            {
                if (controller != null)
                {
                    controller.ToolUsageData();
                }
            }), 150);

            handler.PostDelayed(new Java.Lang.Runnable(() =>
            {
                UpdateToolInfo();
            }), 300);

        }

        /// <summary>
        /// Angle uses &gt;= against its high limit while ValidateEORTorqueUI uses &gt;, so a value
        /// exactly at its high limit fails for angle but passes for torque.
        /// </summary>
        private void ValidateEORAngleUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
            }
            else
            {
                SetEORSuccessCycle_AngleLimit();
            }
        }
        private void ValidateEORTorqueUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
            }
            else if (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_TorqueHighLimit();
            }
            else
            {
                SetEORSuccessCycle_TorqueLimit();
            }
        }


        //End of Run
        public void NotifyEOR(EORModel eorData)
        {
            // The field is set before the UI-thread lambda runs, and the lambda reads the field
            // rather than the parameter.
            eorInfo = new EORModel();
            eorInfo = eorData;
            RunOnUiThread(() =>
            {
                // A null result skips the UI update, but the auto-hide timer below is still
                // posted.
                if (eorInfo != null)
                {
                    // The footers are swapped only if the EOR footer is not already on screen, so
                    // back-to-back results just refresh its contents.
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }
                // Each call posts its own 4 s hide, and none is cancelled, so the footer can be
                // hidden by a timer started for an earlier result.
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    if(EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }
                }), 4000);
            });
        }
        /// <summary>
        /// Swipes are detected only over a visible EOR footer; the base handler's result is
        /// returned either way.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
            }
            return base.OnTouchEvent(e);
        }

        public void OpenActivity()
        {
            // Starts EndOfRunActivity with no extras.
            Android.Content.Intent intent = new Android.Content.Intent(this, typeof(EndOfRunActivity));
            StartActivity(intent);
        }
    }
}
