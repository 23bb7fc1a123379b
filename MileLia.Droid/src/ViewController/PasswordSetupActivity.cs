/*
 * Shows the result of the last tool run in a footer panel that temporarily replaces the normal
 * footer. OnCreate takes the shared serial port and, if there is one, registers this activity with
 * the controller singleton for responses and end-of-run notifications. Each NotifyEOR call stores
 * the model and then, on the UI thread, swaps in the result panel, fills it through UpdateEORUI,
 * and posts a 4000 ms revert to the normal footer. The close icon also restores the normal footer.
 * Most controller callbacks are empty; a tool disconnect deletes the stored end-of-run record.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Utilities;
namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Portrait only, and declaring ConfigChanges.Locale means a locale change does not recreate
    /// the activity.
    /// </summary>
    [Activity(Label = "PasswordSetupActivity", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Locale, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class PasswordSetupActivity : BaseActivity, INotifyListener, IResponseListener, IPasscodeAlertDialogListener, IAlertDialogListener, IEORListener, ISwipeGestureListener
    {
        UsbSerialPort port;
        /// <summary>
        /// Static, so it is shared by every instance of this activity. It is only assigned when a
        /// serial port exists and otherwise stays null.
        /// </summary>
        private static QxController controller;
        /// <summary>
        /// Created in OnCreate on the main thread, so runnables posted to it run on the UI thread.
        /// </summary>
        private Handler handler;
        /// <summary>
        /// Holds the most recent model passed to NotifyEOR.
        /// </summary>
        EORModel eorInfo;
        /// <summary>
        /// Receives touch events from OnTouchEvent only while the result panel is visible.
        /// </summary>
        GestureDetector _detector;

        /// <summary>
        /// These view fields are null until InitComp looks them up.
        /// </summary>
        TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout, FooterLayout;
        RelativeLayout EORFooterLayout;
        ImageView CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage;
        ProgressBar EORGangCountProgressbarImage;
        ImageView EORCloseImage;

        /// <summary>
        /// The layout this activity supplies to BaseActivity.
        /// </summary>
        protected override int LayoutResource => Resource.Layout.passwordSetupLayout;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.end_of_run));
            ShowBackButton();
            var gl = new SwipeGestureListener(this, this);
            _detector = new GestureDetector(this, gl);
            // A null port means no tool is attached, so the controller is not set up and the
            // bottom bar reports that no tool is connected.
            port = Constants.SerialPort;
            if (port != null)
            {
                // Gets the controller bound to this port, then routes its responses and end-of-run
                // notifications to this activity.
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.NotifyEOR(this);
                // Both flags must be true. If a port exists but either flag is false, this method
                // sets no bottom-bar message.
                if (QxController.IsConnected && Constants.isToolConnected)
                    SetBottomBarNotifications(Resources.GetString(Resource.String.tool_connected));
            }
            else
                SetBottomBarNotifications(Resources.GetString(Resource.String.tool_not_connected));
            ShowBackButton();
            SetToolbarTitle(Resources.GetString(Resource.String.end_of_run));
            // Must run before any UI update, because every helper below uses the fields it fills.
            InitComp();
        }

        private void InitComp()
        {
            CycleStatusImage = FindViewById<ImageView>(Resource.Id.CycleStatusImage);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.EORTorqueLimitTV);
            EORTorqueLimitImage = FindViewById<ImageView>(Resource.Id.EORTorqueLimitImage);
            EORGangCountProgressbarImage = FindViewById<ProgressBar>(Resource.Id.EORGangCountProgressbar);
            TxtGangCount = FindViewById<TextView>(Resource.Id.EORGangCount);
            EORCloseImage = FindViewById<ImageView>(Resource.Id.EORCloseImage);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.EORAngleLimitTV);
            EORCycleStatusLayout = FindViewById<LinearLayout>(Resource.Id.EORCycleStatusLayout);
            FooterLayout = FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.EORFooterLayout);
            EORAngleLimitImage = FindViewById<ImageView>(Resource.Id.EORAngleLimitImage);
            // Closing the panel by hand swaps the footers back immediately, without waiting for
            // the 4000 ms revert.
            EORCloseImage.Click += OnEORCloseIconClick;
        }

        /// <summary>
        /// This and the other empty interface callbacks leave the screen unchanged when the
        /// controller raises those events.
        /// </summary>
        public void OnConnect(string toolId, string toolModelNumber, string toolSerialNumber)
        {
        }

        public void OnResponse(string str)
        {
        }
        /// <summary>
        /// Returns an already completed task, so an awaiting caller continues at once.
        /// </summary>
        public Task OnBackup(ToolMetaData metadata, Dictionary<string, string> backup)
        {
            return Task.CompletedTask;
        }
        public void OnRestore(string str)
        {
        }

        public void OnError(string errorMsg)
        {
        }

        public void ConnectedToolInformation(ToolInformation ToolInfo)
        {
        }

        public void ToolPasscode(string Passcode)
        {
        }

        public void RestoreValidationListenerHandler(string msg, bool success)
        {
        }

        public void ValidateWritePermissionsInBackup()
        {
        }

        public void ToolConfiguration(Dictionary<string, string> ToolConfig)
        {
        }

        public void SaveConfiguration(ToolMetaData metadata, Dictionary<string, string> ToolConfiguration)
        {
        }

        public void LoadConfiguration(string str)
        {
        }

        public void SaveToolCycleLogs(ConcurrentDictionary<string, string> ToolCycleLogs)
        {
        }

        public void ConnectedToolStatus(ToolInformation toolInformation)
        {
        }

        public void OnToolConnected(string message)
        {
        }

        public void OnToolDisconnected()
        {
            // A disconnect removes the stored end-of-run record from the local database.
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
        }

        public void IsFileExists(bool FileExists)
        {
        }

        public void OnBackupCompleted(string message, string filename)
        {
        }

        public void OnRestoreCompleted(string message)
        {
        }

        public void RestoreValidationsHandler(string message)
        {
        }

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }

        public void OnSaveConfigurationCompleted(string message, string filename)
        {
        }

        public void OnLoadConfiguration(string message)
        {
        }

        public void OnSaveToolCycleLogs(string message)
        {
        }

        public void ToolInfo(List<ToolInformation> toolInfo)
        {
        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
        }

        public void OnCancel()
        {
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
        }

        /// <summary>
        /// Low-limit style for torque uses the orange tint, while the high-limit methods use red.
        /// The icon is hidden while its image and tint are swapped, then shown again.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.lowwarning);
            EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100f;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// High-limit counterpart of the torque low-limit method, using the red tint and the high
        /// warning icon.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.highwarning);
            EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100f;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Applies the same orange low-limit style as the torque version, but to the angle text and
        /// icon.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.lowwarning);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100f;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Applies the red high-limit style to the angle text and icon.
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.highwarning);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100f;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Sets the banner to failure. It is chosen from the fault codes, not from the limit
        /// checks.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.cyclestatusbg);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.cyclefailure);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// A torque value within limits shows white text and no warning icon.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.cyclesuccess);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.cyclesuccesbg);
        }

        /// <summary>
        /// Also sets the success background, but UpdateEORUI then calls FailedCycle or
        /// SuccessCycle, which decides the final background.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.cyclesuccesbg);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Posts to the UI thread. Max is set before Progress because a progress bar clamps
        /// progress to the current max. For example, with an old max of 100, setting progress 150
        /// first would stick at 100 before the max became 200.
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
        /// Called inside NotifyEOR's UI-thread block, so it touches views directly.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            // The model stores torque in Nm. It is converted to the user's selected unit and
            // rounded to two decimals, so 12.3456 displays as "12.35" followed by the unit label.
            var dispUnits = Util.TorqueDispUnits(MileLia.Droid.Utilities.Utility.GetSelectedTorqueUnits());
            var torqueVal = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, dispUnits);
            TxtEORTorqueLimit.Text = MathF.Round(torqueVal, 2).ToString() + " " + Util.UpdateUnit(dispUnits.ToString());
            // These four branches set both indicators when angle and torque are both out of range.
            // The else branch checks each value on its own. On the angle side a value equal to the
            // high limit counts as high; on the torque side it does not.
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

            // The overall banner comes only from the fault-code check, so a cycle can show success
            // while a limit indicator still warns.
            if (MileLia.Droid.Utilities.Utility.ValidateEORFaultCodes(eorData))
                FailedCycle();
            else
                SuccessCycle();
            // A total of zero means no gang count applies. The text is cleared and the progress
            // bar is left untouched; otherwise the text reads like "3/5".
            if (eorData.CL_Total_GangCount != 0)
            {
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount.ToString();
            }
            else
                TxtGangCount.Text = string.Empty;
        }

        /// <summary>
        /// Low is checked first. With low 10 and high 90, an angle of 10 passes, an angle of 90 is
        /// marked high, and an angle of 9 is marked low.
        /// </summary>
        private void ValidateEORAngleUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
                return;
            }
            if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                return;
            }

            SetEORSuccessCycle_AngleLimit();
        }

        /// <summary>
        /// Both limits are inclusive here. With low 5 and high 20, a torque of 20 passes and 20.01
        /// is marked high.
        /// </summary>
        private void ValidateEORTorqueUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                return;
            }
            if (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_TorqueHighLimit();
                return;
            }
            SetEORSuccessCycle_TorqueLimit();
        }

        /// <summary>
        /// The event always reaches the base implementation, and the base result is returned
        /// whether or not the detector saw it.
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
            // Starts EndOfRunActivity without extras; the model is not passed along.
            Intent endOfRunIntent = new Intent(this, typeof(EndOfRunActivity));
            StartActivity(endOfRunIntent);
        }

        public void NotifyEOR(EORModel eorData)
        {
            eorInfo = new EORModel();
            eorInfo = eorData;
            // The notification may arrive off the UI thread, so all view work is marshalled here.
            RunOnUiThread(() =>
            {
                // A null model skips the update, but the revert below is still scheduled.
                if (eorInfo != null)
                {
                    // IsShown is also false when an ancestor is hidden. In either case the panel
                    // replaces the normal footer before it is filled.
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }
                // Each call posts its own revert, and earlier posts are not removed. The panel
                // therefore closes 4000 ms after the earliest pending notification, not the
                // latest.
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    // The check leaves the footers unchanged if the panel was already closed, for
                    // example by the close icon.
                    if (EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }
                }), 4000);
            });
        }
    }
}
