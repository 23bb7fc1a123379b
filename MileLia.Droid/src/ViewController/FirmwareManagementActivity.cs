/*
 * Shows the installed motor controller and display firmware versions of the connected tool and
 * opens the screen that updates each one. When a serial port is open, it obtains the static
 * QxController, registers as its listener and EOR listener, and reports the connection state in
 * the bottom bar. Each EOR notification swaps the normal footer for an EOR footer and colours peak
 * angle and torque against their limits. It also marks the cycle by its fault codes, shows
 * gang-count progress and then asks the controller for usage data. The EOR footer hides itself
 * four seconds later or when its close icon is tapped. A tool disconnect deletes the stored EOR
 * record and ends the activity.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Support.V7.Widget;
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content;
using Android.Annotation;
using Android.Text;
using Android.Text.Method;
using MileLia.Model;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using Android.Hardware.Usb;
using MileLia.Utilities;
using MileLia.Droid.Utilities;
using System.Threading.Tasks;
using Android.Graphics;
using System.Collections.Concurrent;
using MileLia.Droid.CustomDialogs;
using Hoho.Android.UsbSerial.Driver;
using static Android.Views.View;
using Android.Views.InputMethods;
using Java.Lang;
using Java.Sql;
using MileLia.Droid.Adapters;
using MileLia.Droid.ViewController.Fragments;
using AndroidApp = Android.App.Application;
using Android.Content.Res;
using Android.Support.V4.Widget;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "FirmwareManagementActivity",
        Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class FirmwareManagementActivity : BaseActivity, View.IOnClickListener, INotifyListener, IResponseListener, IPasscodeAlertDialogListener,
        IAlertDialogListener, IEORListener, ISwipeGestureListener
    {
        /// <summary>
        /// Static, so it is shared across instances. It is assigned only in OnCreate and only when
        /// a serial port is open.
        /// </summary>
        private static QxController controller;
        UsbSerialPort port;
        /// <summary>
        /// Holds the latest EOR data passed to NotifyEOR, which the UI-thread lambda posted there
        /// reads.
        /// </summary>
        private MileLia.Model.EORModel eorInfo;
        private GridLayout displayFirmwareframe;
        /// <summary>
        /// Created in OnCreate on the main thread. The runnables that UpdateEORUI and NotifyEOR
        /// post to it therefore run on the main thread and may touch views.
        /// </summary>
        private Handler handler;
        private GridLayout mceFirmwareFrame;
        private TextView MCEFirmwareVersion, DisplayFirmwareVersion;
        LinearLayout EORCycleStatusLayout, FooterLayout;
        RelativeLayout EORFooterLayout;
        ImageView CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage, EORCloseImage;
        TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        ProgressBar EORGangCountProgressbarImage;
        /// <summary>
        /// OnTouchEvent feeds it events only while the EOR footer is visible, and swipes go to the
        /// SwipeGestureListener built with this activity.
        /// </summary>
        GestureDetector _detector;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.txt_firmware_management));
            ShowBackButton();
            var gestureListener = new SwipeGestureListener(this, this);
            _detector = new GestureDetector(this, gestureListener);


            port = Constants.SerialPort;

            // There are three cases. No port shows the not-connected message, and an open port
            // with both QxController.IsConnected and Constants.isToolConnected shows the connected
            // message. An open port in any other state leaves the bottom bar unchanged.
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);

                controller.SetListener(this);


                // Registers this activity for EOR callbacks, which arrive in NotifyEOR.
                controller.NotifyEOR(this);
                if (QxController.IsConnected)
                {
                    if (Constants.isToolConnected)
                    {
                        SetBottomBarNotifications(Resources.GetString(Resource.String.txt_device_connected));
                    }
                }
            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.txt_tool_not_connected));
            }
            ShowBackButton();
            SetToolbarTitle(Resources.GetString(Resource.String.txt_firmware_management));
            // Looks up the views that every later method uses, so those methods rely on it having
            // run.
            InitComp();
        }


        /// <summary>
        /// Looks up the views, attaches the click handlers and fills both version labels. A label
        /// keeps its layout text when the tool info or the matching version is null. Otherwise it
        /// shows v followed by the version string, so 1.2 becomes v1.2.
        /// </summary>
        private void InitComp()
        {
            displayFirmwareframe = this.FindViewById<GridLayout>(Resource.Id.display_frame);
            displayFirmwareframe.Click += OpenDisplayActivity;
            mceFirmwareFrame = this.FindViewById<GridLayout>(Resource.Id.mce_frame);
            MCEFirmwareVersion = this.FindViewById<TextView>(Resource.Id.txt_mce_firmware_version);
            DisplayFirmwareVersion = this.FindViewById<TextView>(Resource.Id.txt_display_firmware_version);

            SetClickListeners();
            CycleStatusImage = this.FindViewById<ImageView>(Resource.Id.imgview_speed);
            TxtEORTorqueLimit = this.FindViewById<TextView>(Resource.Id.txt_eor_torque_value);
            EORTorqueLimitImage = this.FindViewById<ImageView>(Resource.Id.imgview_eor_torque_icon);

            EORGangCountProgressbarImage = this.FindViewById<ProgressBar>(Resource.Id.progressbar_weld_count);
            TxtGangCount = this.FindViewById<TextView>(Resource.Id.txt_eor_ganCount_value);
            EORCloseImage = this.FindViewById<ImageView>(Resource.Id.imgview_eor_close);
            TxtEORAngleLimit = this.FindViewById<TextView>(Resource.Id.txt_angle_value);
            EORCycleStatusLayout = this.FindViewById<LinearLayout>(Resource.Id.layout_eor_cyclestatus);
            FooterLayout = this.FindViewById<LinearLayout>(Resource.Id.cycle_footer);
            EORFooterLayout = this.FindViewById<RelativeLayout>(Resource.Id.eor_footer);
            EORAngleLimitImage = this.FindViewById<ImageView>(Resource.Id.imgview_angle_icon);

            // The close icon restores the normal footer at once, ahead of the four-second
            // auto-hide posted in NotifyEOR.
            EORCloseImage.Click += OnEORCloseIconClick;
            if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion != null)
            {
                MCEFirmwareVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion;
            }

            if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null)
            {
                DisplayFirmwareVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion;
            }

        }

        /// <summary>
        /// Only the motor controller version label is refreshed on resume. The display version is
        /// set once in InitComp.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion != null)
            {
                MCEFirmwareVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion;
            }
        }
        /// <summary>
        /// Both frames route to OnClick, which picks the target activity by view id.
        /// </summary>
        private void SetClickListeners()
        {
            mceFirmwareFrame.SetOnClickListener(this);
            displayFirmwareframe.SetOnClickListener(this);
        }

        /// <summary>
        /// Starts DisplayFirmwareActivity with no extras.
        /// </summary>
        void OpenDisplayActivity(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(DisplayFirmwareActivity));
            StartActivity(intent);
        }

        public void ConnectedToolInformation(ToolInformation ToolInfo)
        {
        }

        public void ConnectedToolStatus(ToolInformation toolInformation)
        {
        }

        public void IsFileExists(bool FileExists)
        {
        }
        public void LoadConfiguration(string str)
        {
        }
        /// <summary>
        /// Returns an already completed task, so callers that await it continue immediately.
        /// </summary>
        public Task OnBackup(ToolMetaData metadata, Dictionary<string, string> backup)
        {
            return Task.CompletedTask;
        }

        public void OnBackupCompleted(string message, string filename)
        {
        }

        public void OnCancel()
        {
        }
        public void OnConnect(string toolId, string toolModelNumber, string toolSerialNumber)
        {
        }
        public void OnError(string errorMsg)
        {
        }
        public void OnLoadConfiguration(string message)
        {
        }
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
        }
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
        }
        public void OnResponse(string str)
        {
        }
        public void OnRestore(string str)
        {
        }

        public void OnRestoreCompleted(string message)
        {
        }
        public void OnSaveConfigurationCompleted(string message, string filename)
        {
        }

        public void OnSaveToolCycleLogs(string message)
        {
        }
        public void OnToolConnected(string message)
        {
        }

        /// <summary>
        /// The stored EOR record is deleted before finishing, so it does not survive the
        /// disconnect.
        /// </summary>
        public void OnToolDisconnected()
        {
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
            Finish();
        }
        public void RestoreValidationListenerHandler(string msg, bool success)
        {
        }

        public void RestoreValidationsHandler(string message)
        {
        }

        public void SaveConfiguration(ToolMetaData metadata, Dictionary<string, string> ToolConfiguration)
        {
        }

        public void SaveToolCycleLogs(ConcurrentDictionary<string, string> ToolCycleLogs)
        {
        }

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }
        public void ToolConfiguration(Dictionary<string, string> ToolConfig)
        {
        }
        public void ToolInfo(List<ToolInformation> toolInfo)
        {
        }

        public void ToolPasscode(string Passcode)
        {
        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }

        public void ValidateWritePermissionsInBackup()
        {
        }

        /// <summary>
        /// Warning style for a value below its low limit. It recolours the torque text, swaps in
        /// the warning icon with the same tint and makes the icon visible.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.icon_warning_border);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Alert style for a torque above its high limit. It uses the alert icon and a different
        /// tint from the low-limit warning.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.icon_alert_border);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Same steps as the torque warning style, applied to the angle text and angle icon.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.icon_warning_border);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Same steps as the torque alert style, applied to the angle text and angle icon.
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.icon_alert_border);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Sets a red border and the error icon on the cycle status. UpdateEORUI calls it after the
        /// limit styling, so it replaces any green border that SetEORSuccessCycle_AngleLimit set.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.layout_red_border);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.icon_error);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// A torque within its limits gets white text and no icon. Unlike the angle variant, it
        /// leaves the cycle border unchanged.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Green border with the checkmark icon, which UpdateEORUI chooses when
        /// ValidateEORFaultCodes reports no fault.
        /// </summary>
        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.icon_checkmark);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.layout_green_border);
        }
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.layout_green_border);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Max is set before Progress so the value is not clamped to an older, smaller maximum. For
        /// example, 3 of 10 fills 30 percent. RunOnUiThread runs the lambda at once when the caller
        /// is already on the UI thread, as UpdateEORUI is.
        /// </summary>
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            RunOnUiThread(() =>
                    {
                        EORGangCountProgressbarImage.Max = totalGangCount;
                        EORGangCountProgressbarImage.Progress = currentGangCount;
                    });
        }
        /// <summary>
        /// Must run on the UI thread; NotifyEOR calls it inside RunOnUiThread.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            // The bar starts hidden and is shown again below only when a total gang count is
            // present.
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();

            // Peak torque arrives in Nm and is converted to the user's selected display unit.
            Util.TorqueUnits selectedDispUnits = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            // Base torque units - Nm
            float torquetextValue = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, selectedDispUnits);

            // The value is rounded to two decimals and followed by the unit label, so a converted
            // 12.3456 shows as 12.35 plus the label.
            TxtEORTorqueLimit.Text = MathF.Round(torquetextValue, 2) + " " + Util.UpdateUnit(selectedDispUnits.ToString());

            // Limit checks use the raw EOR values, not the converted display figure. When angle
            // and torque both miss a limit, one of these four branches styles both. Angle counts
            // as high at or above its limit, while torque must exceed its limit. For example, peak
            // angle 95 against a high limit of 90 and torque 5 against a low limit of 10 take the
            // fourth branch.
            if ((eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim) && (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim))
            {
                SetEORFailedCycle_TorqueLowLimit();
                SetEORFailedCycle_AngleLowLimit();
            }
            else if ((eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim) && (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim))
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if ((eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim) && (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim))
            {
                SetEORFailedCycle_AngleLowLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if ((eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim) && (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim))
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueLowLimit();
            }
            else
            {
                // Reached when at most one of angle and torque is out of range. For example, angle
                // 50 between limits 40 and 90 with torque 25 above a high limit of 20 gives angle
                // success and a torque alert.
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }

            // The cycle verdict comes from the fault codes alone, independent of the limit styling
            // above. It runs after that styling, so its border is the one that stays.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }
            // A total of zero means no gang count applies, so the bar stays hidden and the text is
            // cleared. Otherwise the text reads like 3/10.
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount;
            }
            else
            {
                TxtGangCount.Text = string.Empty;
            }
            // After 80 ms on the main-thread handler, it requests tool usage data from the
            // controller and refreshes the motor controller version label.
            handler.PostDelayed(new Java.Lang.Runnable(() =>
            {
                controller.ToolUsageData();
                if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion != null)
                    MCEFirmwareVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion;
            }), 80);
        }
        /// <summary>
        /// Angle is low strictly below its low limit and high at or above its high limit. A value
        /// in between gets success styling, which also turns the cycle border green.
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
        /// <summary>
        /// Torque is high only strictly above its high limit, so a peak equal to that limit passes,
        /// unlike angle.
        /// </summary>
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
        /// <summary>
        /// All view work is deferred to RunOnUiThread, so this method can be called from any
        /// thread.
        /// </summary>
        public void NotifyEOR(EORModel eorData)
        {
            eorInfo = new EORModel();
            eorInfo = eorData;
            RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    // Footers are swapped only when the EOR footer is not already showing, so
                    // repeated notifications just refresh its contents.
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }
                // Posted on every notification, even when eorInfo is null. After 4000 ms it
                // restores the normal footer only if the EOR footer is still visible, so a footer
                // already closed stays as it is.
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    if (EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }

                }), 4000);

            });
        }

        /// <summary>
        /// Each target activity gets the int extra FirmwareUpdate: 0 from the mce frame and 1 from
        /// the display frame. Clicks from any other id are ignored.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.mce_frame:
                    Intent intent = new Intent(this, typeof(FirmwareMCEActivity));
                    intent.PutExtra("FirmwareUpdate", 0);
                    StartActivity(intent);
                    break;
                case Resource.Id.display_frame:
                    Intent intentDisplay = new Intent(this, typeof(FirmwareDisplayActivity));
                    intentDisplay.PutExtra("FirmwareUpdate", 1);
                    StartActivity(intentDisplay);
                    break;
            }
        }
        /// <summary>
        /// Swipes are recognised only while the EOR footer is visible. The event is passed to the
        /// base handler in both cases.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (EORFooterLayout.Visibility == ViewStates.Visible)
                _detector.OnTouchEvent(e);
            return base.OnTouchEvent(e);
        }
        public void OpenActivity()
        {
            // Starts EndOfRunActivity with no extras.
            var intent = new Intent(this, typeof(EndOfRunActivity));
            StartActivity(intent);
        }
        /// <summary>
        /// The layout this activity supplies; every FindViewById id in InitComp must exist in it.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.firmware_management_layout;
            }
        }

    }
}
