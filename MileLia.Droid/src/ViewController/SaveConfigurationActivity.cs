/*
 * Lets the user name and save the connected tool's configuration, and shows end-of-run (EOR)
 * results pushed by the tool in a footer that replaces the normal one for a few seconds. OnCreate
 * binds the views, proposes a default file name and registers this activity with the shared
 * QxController for responses and EOR events. A tap on the save button passes a permission check,
 * then SaveConfiguration shows a progress dialog and hands the name to the controller. The
 * controller answers through IsFileExists, OnResponse and OnSaveConfigurationCompleted, which
 * close the dialog and clear the OperationStarted flag that blocks a second save while one is
 * running.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Utilities;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Save configuration activity.
    /// </summary>
    [Activity(Label = "SaveConfigurationActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Locale)]
    public class SaveConfigurationActivity : BaseActivity, View.IOnClickListener, IResponseListener, IAlertDialogListener, IEORListener, ISwipeGestureListener
    {
        private static readonly string TAG = typeof(BackupActivity).FullName;
        private GestureDetector   _detector;
        private Handler           handler;
        private EditText          EdtFileName;
        private Button            BtnSaveFile;
        private InputMethodManager InputMgr;
        private EORModel          eorInfo;
        /// <summary>
        /// Static, so every instance of this activity shares the controller; OnCreate sets it only
        /// when a serial port exists.
        /// </summary>
        private static QxController       controller;
        private UsbSerialPort             port;
        private TextView          TxtEORTorqueLimit;
        private TextView          TxtGangCount;
        private TextView          TxtEORAngleLimit;
        private LinearLayout      EORCycleStatusLayout;
        private LinearLayout      FooterLayout;
        private RelativeLayout    EORFooterLayout;
        private ImageView         CycleStatusImage;
        private ImageView         EORTorqueLimitImage;
        private ImageView         EORAngleLimitImage;
        private ProgressBar       EORGangCountProgressbarImage;
        private ImageView         EORCloseImage;
        /// <summary>
        /// Set when a save is handed to the controller. It is cleared by the completion callback,
        /// the file-exists callback and the connection-error response, and a new save is accepted
        /// only after one of these runs.
        /// </summary>
        private bool              OperationStarted;

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.activity_save_config;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Created on the UI thread, so the hide runnable posted in NotifyEOR runs on the main
            // looper and may touch views.
            handler = new Handler();
            InputMgr = (InputMethodManager)GetSystemService(Context.InputMethodService);
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.actvity_save_configuration));
            ShowBackButton();
            SwipeGestureListener gestureListener = new SwipeGestureListener(this, this);
            _detector = new GestureDetector(this, gestureListener);
            // Views must be bound before the default name is written into EdtFileName on the next
            // line.
            InitComp();
            EdtFileName.Text = DefaultConfigFileName();
            port = Constants.SerialPort;
            if (port != null)
            {
                // The activity registers itself as the response listener and the EOR listener,
                // which lets the controller call the callbacks below. Without a port none of this
                // is done, and only the connection error is shown.
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.NotifyEOR(this);
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.connected));
                }
            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.err_connection));
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Clears the tool manager's read-configuration request before leaving, so the flag
                // does not stay set once this screen is gone.
                QxToolManager.GetInstance().ReadConfigurationRequest = false;
                Finish();
            }
            return false;

        }

        private void InitComp()
        {
            EdtFileName = FindViewById<EditText>(Resource.Id.editFileName);
            BtnSaveFile = FindViewById<Button>(Resource.Id.btnSaveConfig);
            BtnSaveFile.SetOnClickListener(this);
            CycleStatusImage = FindViewById<ImageView>(Resource.Id.imgEORCycleStatus);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.txtEORTorqueLimit);
            EORTorqueLimitImage = FindViewById<ImageView>(Resource.Id.imgEorTorqueLimit);
            EORGangCountProgressbarImage = FindViewById<ProgressBar>(Resource.Id.gangCountProgressbar);
            TxtGangCount = FindViewById<TextView>(Resource.Id.txtGangCount);
            EORCloseImage = FindViewById<ImageView>(Resource.Id.imgEORClose);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.txtEORAngleLimit);
            EORCycleStatusLayout = FindViewById<LinearLayout>(Resource.Id.EORCycleStatus);
            FooterLayout = FindViewById<LinearLayout>(Resource.Id.layoutFooter);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.EORFooter);
            EORAngleLimitImage = FindViewById<ImageView>(Resource.Id.imgEorAngleLimit);
            // The close icon uses a C# event rather than the IOnClickListener path used by the
            // save button, so OnClick only needs to handle the save button.
            EORCloseImage.Click += OnEORCloseIconClick;

        }

        /// <summary>
        /// Builds "&lt;first 3 chars of model&gt;-&lt;serial from index 5&gt;-&lt;MMddyy&gt;" from
        /// the current tool info. For example, model "ABC123" and serial "SN0001234" give
        /// "ABC-1234-" followed by six date digits. The model must have at least 3 characters and
        /// the serial at least 5, or Substring throws. With no tool info the result is empty, and a
        /// save with that name is rejected.
        /// </summary>
        private string DefaultConfigFileName()
        {
            string defaultConfigFileName = "";
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                string part1 = QxToolManager.GetInstance().ToolInfo.ToolModelNumber.Substring(0, 3);
                string part2 = QxToolManager.GetInstance().ToolInfo.ToolSerialNumber.Substring(5);
                defaultConfigFileName = part1 + "-" + part2 + "-" + DateTime.Now.ToString("MMddyy");
            }
            return defaultConfigFileName;
        }


        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.btnSaveConfig)
            {
                // When permissions are missing, nothing is saved here. OnRequestPermissionsResult
                // retries the save once they are granted.
                if (CheckReadWritePermissions())
                {
                    SaveConfiguration();
                }
            }
        }

        private void SaveConfiguration()
        {
            try
            {
                // When the tool is not connected, the tap is silently ignored: no dialog and no
                // message.
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    InputMgr.HideSoftInputFromWindow(EdtFileName.WindowToken, 0);
                    bool validname;
                    if (!string.IsNullOrWhiteSpace(EdtFileName.Text.ToString()) && EdtFileName.Text.ToString().Length > 0)
                    {
                        validname = true;
                    }
                    else
                    {
                        validname = false;
                    }
                    // A save is already in flight, so this tap is dropped and a second request
                    // never reaches the controller.
                    if (OperationStarted)
                    {
                        return;
                    }
                    if (validname)
                    {
                        EdtFileName.SetCursorVisible(false);
                        OperationStarted = true;
                        // Any open dialog is closed first, so the non-cancellable progress dialog
                        // is the only one showing while the controller works.
                        CustomAlertDialog.DismissDialog();
                        CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.alert_title_save_configuration), Resources.GetString(Resource.String.alert_saving_config), false, false, false, this, AlertDialogIdentifiers.SAVE_CONFIG_IN_PROGRESS);
                        controller.SaveConfiguration(EdtFileName.Text.ToString());
                    }
                    else
                    {
                        SetBottomBarNotifications(Resources.GetString(Resource.String.err_save_config_name));
                    }
                }
            }
            catch (Exception ex)
            {
                // The progress dialog is closed here, but OperationStarted is left as it was.
                CustomAlertDialog.DismissDialog();
                SetBottomBarNotifications(ex.Message);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Request code 0 is the one this screen acts on. The save is retried only when the
            // first two results are both granted.
            if (requestCode == 0)
            {
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted && grantResults[1] == Permission.Granted)
                {
                    SaveConfiguration();
                }
            }
        }

        public void OnToolConnected(string message)
        {
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
            });
        }

        public void OnToolDisconnected()
        {
            // When the tool disconnects, the stored EOR record is removed from the local database.
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
        }

        public void OnResponse(string message)
        {
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
                // Compares the message to the connection-error string without regard to case. Only
                // this message resets the save state: it closes the dialog, allows a new save and
                // clears the name. Any other message is only shown in the bottom bar.
                if (message.Equals(Resources.GetString(Resource.String.err_connection), StringComparison.InvariantCultureIgnoreCase))
                {
                    CustomAlertDialog.DismissDialog();
                    OperationStarted = false;
                    EdtFileName.Text = "";
                }
            });
        }

        public void IsFileExists(bool FileExists)
        {
            RunOnUiThread(() =>
            {
                // A false value changes nothing here. A true value ends the attempt, so the user
                // can enter another name and save again.
                if (FileExists)
                {
                    OperationStarted = false;
                    CustomAlertDialog.DismissDialog();
                    SetBottomBarNotifications(Resources.GetString(Resource.String.err_file_exists_err));
                }
            });
        }

        #region unused interface methods
        public void OnBackupCompleted(string message, string filename)
        {
        }

        public void OnRestoreCompleted(string message)
        {
        }

        public void RestoreValidationsHandler(string message)
        {
        }

        public void ValidateWritePermissionsInBackup()
        {
        }

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }
        #endregion

        public void OnSaveConfigurationCompleted(string message, string filename)
        {
            // The path is shown with '/' turned into '>'. For example,
            // "sdcard/MileLia/Configuration/a.cfg" is shown as
            // "sdcard>MileLia>Configuration>a.cfg".
            string LongPath = "sdcard/MileLia/Configuration/" + filename;
            string filepath = LongPath.Replace('/', '>');
            // Set off the UI thread, before the posted block runs. A tap that is handled after
            // this line but before the block can already start a new save.
            OperationStarted = false;
            RunOnUiThread(() =>
            {
                // The name is cleared and the cursor restored, since SaveConfiguration hid the
                // cursor when the save started.
                EdtFileName.Text = "";
                EdtFileName.SetCursorVisible(true);
                SetBottomBarNotifications(message);
                CustomAlertDialog.DismissDialog();
                // The progress dialog is replaced by a success dialog whose text ends with the
                // arrow-style path built above.
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.alert_title_save_configuration), Resources.GetString(Resource.String.alert_config_complete) + filepath, false, false, true, this, AlertDialogIdentifiers.SAVE_CONFIG_SUCCESS);
            });
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
        }

        public void OnCancel()
        {
        }
        #region unused methods
        public void OnLoadConfiguration(string message)
        {
        }

        public void OnSaveToolCycleLogs(string message)
        {
        }

        public void ToolInfo(System.Collections.Generic.List<ToolInformation> toolInfo)
        {
        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }
        #endregion

        #region EOR
        /// <summary>
        /// Low-limit styling uses one tint for both the text and the icon. The high-limit methods
        /// use a second tint, so the colour alone tells low from high.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.eor_torque_low_limit);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100.0f;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.eor_torque_limit);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100.0f;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Angle counterpart of the torque low-limit styling, using the same drawable as the torque
        /// low limit.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {

            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.eor_torque_low_limit);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100.0f;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.eor_torque_limit);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100.0f;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// The cycle icon and border depend only on the fault-code check in UpdateEORUI, not on
        /// which limits were crossed.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_failed_cycle_border);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.eor_failed_cycle);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.eor_cycle_successful);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_successful_cycle_border);
        }

        /// <summary>
        /// The border set here is always overwritten later in UpdateEORUI by FailedCycle or
        /// SuccessCycle.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_successful_cycle_border);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Max is set before Progress so the new value is not limited by the previous maximum. For
        /// example, going from 5 to 8 total with a current count of 7 would otherwise stop at 5.
        /// Called from UpdateEORUI, which already runs on the UI thread.
        /// </summary>
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            RunOnUiThread(() =>
            {
                EORGangCountProgressbarImage.Max = totalGangCount;
                EORGangCountProgressbarImage.Progress = currentGangCount;
            });
        }
        private void UpdateEORUI(EORModel eorData)
        {
            // The gang-count bar starts hidden and is shown again below only when a total is
            // reported.
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            Util.TorqueUnits dispTorqueUnit = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            // Only the displayed text uses converted units: the peak torque, stored in Nm, is
            // converted to the selected unit and rounded to 2 decimals. The limit checks below
            // compare the raw values.
            float torqueValue = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, dispTorqueUnit);
            TxtEORTorqueLimit.Text = MathF.Round(torqueValue, 2) + " " + Util.UpdateUnit(dispTorqueUnit.ToString());

            // The four combined branches cover only the cases where both angle and torque are out
            // of range. If one or neither is out, the else branch checks each on its own. For
            // example, angle 10 with a low limit of 20 and torque 5 with a low limit of 8 takes
            // this first branch. The same angle with an in-range torque goes to else, which marks
            // only the angle as low.
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)  // Torque is Low  and Angle if low
            {
                SetEORFailedCycle_TorqueLowLimit();
                SetEORFailedCycle_AngleLowLimit();
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)  // Torque is High  and Angle if High
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim) // Torque is High  and Angle if low
            {
                SetEORFailedCycle_AngleLowLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim) // Torque is Low  and Angle if High
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueLowLimit();
            }
            else
            {
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }
            // Whatever the limit colouring above, the overall pass/fail icon and border come only
            // from the fault codes.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }
            // A total of 0 means no gang count is reported, so the text is cleared and the bar
            // stays hidden. For example, 3 of 5 shows "3/5" with the bar at 3 out of 5.
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count + "/" + eorData.CL_Total_GangCount;
            }
            else
            {
                TxtGangCount.Text = string.Empty;
            }
        }

        private void ValidateEORAngleUI(EORModel eorData)
        {
            // The angle high limit counts as reached at equality (>=), while the torque check
            // below fails only above its limit (>).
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

        public void NotifyEOR(EORModel eorData)
        {
            // The stored reference is the one passed in, which the UI block then reads. A null
            // event still schedules the hide timer but does not update the footer.
            eorInfo = new EORModel();
            eorInfo = eorData;
            RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    // The normal footer is swapped for the EOR footer only when the EOR footer is
                    // not already on screen. Repeated events just refresh its contents.
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }
                // After 4000 ms the normal footer comes back, but only if the EOR footer is still
                // visible. If the close icon already hid it, this does nothing.
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    {
                        if (EORFooterLayout.Visibility == ViewStates.Visible)
                        {
                            FooterLayout.Visibility = ViewStates.Visible;
                            EORFooterLayout.Visibility = ViewStates.Gone;
                        }
                    }
                }), 4000);
            });
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Touches reach the swipe detector only while the EOR footer is visible. At other
            // times gestures on this screen are not interpreted.
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
            }
            return base.OnTouchEvent(e);
        }

        public void OpenActivity()
        {
            // Starts EndOfRunActivity on top of this screen, which stays on the back stack.
            Intent intent = new Intent(this, typeof(EndOfRunActivity));
            this.StartActivity(intent);
        }
        #endregion
    }
}
