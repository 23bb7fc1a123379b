/*
 * Lets the user name a backup file, asks the connected tool's controller to back up to it, and
 * shows the latest end-of-run (EOR) result in a footer that hides itself. OnCreate takes the
 * serial port from Constants, gets the shared QxController and registers this activity as its
 * listener and EOR receiver. A save click passes the permission check, then StartBackup, which
 * shows a progress dialog and calls BackupData. Later callbacks (file exists, passcode request,
 * completion, responses) post their UI work with RunOnUiThread. The operationStarted flag blocks a
 * second start until one of them clears it.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using MileLia.Droid.Utilities;
using Android.OS;
using MileLia.Utilities;
using Android.Views;
using MileLia.Droid.Interface;
using MileLia.Droid.Controller;
using Android.Graphics;
using MileLia.Droid.CustomDialogs;
using MileLia.Model;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Portrait only; because Locale is listed in ConfigurationChanges, a locale change does not
    /// recreate the activity, so fields such as operationStarted and DialogPending survive it.
    /// </summary>
    [Android.App.Activity(Label = "BackupActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Locale, ScreenOrientation = ScreenOrientation.Portrait)]
    public class BackupActivity : BaseActivity, View.IOnClickListener, IResponseListener, IAlertDialogListener, IPasscodeAlertDialogListener, IEORListener, ISwipeGestureListener
    {
        /// <summary>
        /// Created in OnCreate on the main thread; NotifyEOR uses it to hide the EOR footer after a
        /// delay.
        /// </summary>
        Handler handler;
        EditText edtFileName;
        Button btnSaveFile;
        InputMethodManager InputMgr;
        private EORModel eorInfo;
        private GestureDetector _detector;
        /// <summary>
        /// Set true just before BackupData is called; StartBackup returns early while it is set. It
        /// is cleared by completion, an existing file, the no-connection response or a rejected
        /// passcode.
        /// </summary>
        bool operationStarted;
        /// <summary>
        /// Static, so every instance of this activity shares the controller from the last
        /// QxController.GetInstance call.
        /// </summary>
        private static QxController controller;
        private Hoho.Android.UsbSerial.Driver.UsbSerialPort port;
        private static readonly string TAG = typeof(BackupActivity).FullName;
        /// <summary>
        /// True between OnResume and OnPause; ShowDialog checks it before showing the success
        /// dialog.
        /// </summary>
        bool IsActive;
        /// <summary>
        /// Set when a backup completes while the activity is paused, so OnResume can show the
        /// success dialog it could not show then.
        /// </summary>
        bool DialogPending;
        /// <summary>
        /// Display path built in OnBackupCompleted, appended to the success dialog text and cleared
        /// when that dialog's OK is pressed.
        /// </summary>
        string FilePath;

        TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout, FooterLayout;
        RelativeLayout EORFooterLayout;
        ImageView CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage;
        ProgressBar EORGangCountProgressbarImage;
        ImageView EORCloseImage;

        protected override int LayoutResource => Resource.Layout.activity_backup;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Created here, on the UI thread, so the delayed footer hide in NotifyEOR runs on the
            // UI thread too.
            handler = new Handler();
            InputMgr = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.backup));
            ShowBackButton();
            // The views must be looked up before the file name is filled in below and before any
            // callback touches them.
            InitComp();
            // This activity is both the context and the swipe listener; the detector is only fed
            // touches in OnTouchEvent while the EOR footer is visible.
            SwipeGestureListener OnTouchListener = new SwipeGestureListener(this, this);
            this._detector = new GestureDetector(this, OnTouchListener);
            edtFileName.Text = DefaultBackupFileName();
            port = Constants.SerialPort;

            if (port != null)
            {
                // SetListener routes the backup callbacks below to this instance, and NotifyEOR
                // registers it to receive EOR results.
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.NotifyEOR(this);

                // Both the controller and the Constants flag must report a connection; otherwise
                // no notification is set here.
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.backup_notification));
                }
            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.no_tool_connection_msg));
            }
        }

        /// <summary>
        /// Builds the suggested name from the first three characters of the model number, the
        /// serial number from index 5 onward, and the date as MMddyy. Model "QXA-9" and serial
        /// "SN00012345" give "QXA-12345-" followed by the date. A serial of exactly five characters
        /// leaves an empty middle part. Missing or too-short info returns "".
        /// </summary>
        private string DefaultBackupFileName()
        {
            string fileName = "";
            // The null checks come before the Length checks, so the Substring calls below cannot
            // fail for a short or missing value.
            if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolModelNumber != null && QxToolManager.GetInstance().ToolInfo.ToolSerialNumber != null && QxToolManager.GetInstance().ToolInfo.ToolModelNumber.Length >= 3 && QxToolManager.GetInstance().ToolInfo.ToolSerialNumber.Length >= 5)
            {
                string ModelCode = QxToolManager.GetInstance().ToolInfo.ToolModelNumber.Substring(0, 3);
                string SerialCode = QxToolManager.GetInstance().ToolInfo.ToolSerialNumber.Substring(5);

                fileName = ModelCode + "-"
                            + SerialCode + "-"
                            + DateTime.Now.ToString("MMddyy");
            }
            return fileName;
        }
        void InitComp()
        {
            edtFileName = FindViewById<EditText>(Resource.Id.edtFileName);
            btnSaveFile = FindViewById<Button>(Resource.Id.btnSaveFile);
            btnSaveFile.SetOnClickListener(this);

            CycleStatusImage = FindViewById<ImageView>(Resource.Id.cycleStatusImage);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.txtEORTorqueLimit);
            EORTorqueLimitImage = FindViewById<ImageView>(Resource.Id.EORTorqueLimitImage);
            EORGangCountProgressbarImage = FindViewById<ProgressBar>(Resource.Id.EORGangCountProgressbarImage);
            TxtGangCount = FindViewById<TextView>(Resource.Id.txtGangCount);
            EORCloseImage = FindViewById<ImageView>(Resource.Id.EORCloseImage);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.txtEORAngleLimit);
            EORCycleStatusLayout = FindViewById<LinearLayout>(Resource.Id.EORCycleStatusLayout);
            FooterLayout = FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.EORFooterLayout);
            EORAngleLimitImage = FindViewById<ImageView>(Resource.Id.EORAngleLimitImage);
            // Closing the EOR footer by hand swaps the normal footer back at once, without waiting
            // for the timer in NotifyEOR.
            EORCloseImage.Click += OnEORCloseIconClick;
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.btnSaveFile)
            {
                // When this returns false nothing starts here. The backup can then start from
                // OnRequestPermissionsResult with the ReadWrite_Access request code.
                if (CheckReadWritePermissions())
                {
                    StartBackup();
                }
            }
        }

        /// <summary>
        /// Does nothing, and shows nothing, when the tool is not connected. A blank or
        /// whitespace-only name shows the file-name hint instead of starting.
        /// </summary>
        private void StartBackup()
        {
            try
            {
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    InputMgr.HideSoftInputFromWindow(edtFileName.WindowToken, 0);
                    bool enableStart = false;
                    if (!string.IsNullOrWhiteSpace(edtFileName.Text.ToString()) && edtFileName.Text.ToString().Length > 0)
                    {
                        enableStart = true;
                    }
                    else
                    {
                        enableStart = false;
                    }

                    // A second click while a backup is running only hides the keyboard.
                    if (operationStarted)
                    {
                        return;
                    }
                    if (enableStart)
                    {
                        edtFileName.SetCursorVisible(false);
                        // The flag is set before the dialog and the controller call, so a click
                        // that arrives meanwhile is ignored.
                        operationStarted = true;
                        CustomAlertDialog.DismissDialog();
                        CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.backup),
                            Resources.GetString(Resource.String.backup_in_progress),
                            false, false, false, this,
                            AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

                        // The name is sent as typed; the controller reports back through
                        // IsFileExists, ValidateWritePermissionsInBackup, OnResponse or
                        // OnBackupCompleted.
                        controller.BackupData(edtFileName.Text.ToString());
                    }
                    else
                    {
                        SetBottomBarNotifications(Resources.GetString(Resource.String.file_name_hint));
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception above removes the progress dialog and shows the exception's
                // message in the bottom bar.
                CustomAlertDialog.DismissDialog();
                SetBottomBarNotifications(e.Message);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == (int)AppPermissionsEnum.ReadWrite_Access)
            {
                // Both the first and the second grant result must be Granted; a denial of either
                // leaves the screen idle.
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted && grantResults[1] == Permission.Granted)
                {
                    // After the permission grant the backup goes through the same checks as a
                    // click on the save button.
                    StartBackup();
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

        /// <summary>
        /// Every response goes to the bottom bar. Only the no-connection message, compared without
        /// case, also closes the dialog, clears the name and allows a new start.
        /// </summary>
        public void OnResponse(string message)
        {
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
                if (message.Equals(Resources.GetString(Resource.String.no_tool_connection_msg), StringComparison.OrdinalIgnoreCase))
                {
                    CustomAlertDialog.DismissDialog();
                    operationStarted = false;
                    edtFileName.Text = "";
                }
            });
        }

        /// <summary>
        /// Closes whatever dialog is open and shows the message; operationStarted is left as it is.
        /// </summary>
        public void RestoreValidationsHandler(string message)
        {
            RunOnUiThread(() =>
            {
                CustomAlertDialog.DismissDialog();
                SetBottomBarNotifications(message);
            });
        }

        /// <summary>
        /// Only the true case is handled. It ends the operation and shows the already-exists
        /// message, so the user can pick another name. False changes nothing.
        /// </summary>
        public void IsFileExists(bool FileExists)
        {
            RunOnUiThread(() =>
            {
                if (FileExists)
                {
                    operationStarted = false;
                    CustomAlertDialog.DismissDialog();
                    SetBottomBarNotifications(Resources.GetString(Resource.String.file_already_exists_msg));
                }
            });
        }

        protected override void OnResume()
        {
            base.OnResume();

            IsActive = true;


            //Check DialogPending Flag and Show Dialog
            if (DialogPending)
            {
                DialogPending = false;
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.backup),
                             Resources.GetString(Resource.String.backup_file_created_success) + FilePath,
                             false, false, true, this,
                             AlertDialogIdentifiers.BACKUP_SUCCESS);
            }
        }
        protected override void OnPause()
        {
            base.OnPause();
            IsActive = false;
        }

        public void OnBackupCompleted(string message, string filename)
        {
            // The shown path is this fixed prefix plus the file name the callback reports.
            FilePath = "sdcard/MileLia/Backup/" + filename;
            // The shown path uses '>' as its separator, so "sdcard/MileLia/Backup/a" is
            // displayed as "sdcard>MileLia>Backup>a". FilePath is only used for this dialog
            // text.
            FilePath = FilePath.Replace('/', '>');
            // Cleared on the calling thread, before the UI work is posted, so a new backup can
            // start as soon as this callback returns.
            operationStarted = false;
            RunOnUiThread(() =>
            {
                edtFileName.Text = "";
                edtFileName.SetCursorVisible(true);
                SetBottomBarNotifications(message);
                ShowDialog();
            });
        }

        /// <summary>
        /// Shows the success dialog now if the activity is resumed; otherwise it leaves it for
        /// OnResume.
        /// </summary>
        void ShowDialog()
        {
            if (IsActive)
            {

                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.backup),
                                Resources.GetString(Resource.String.backup_file_created_success) + FilePath,
                                false, false, true, this,
                                AlertDialogIdentifiers.BACKUP_SUCCESS);
            }
            else
            {
                //ONPause case
                DialogPending = true;
            }
        }
        public void OnRestoreCompleted(string message)
        {
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            // Only the success dialog clears FilePath; other dialogs' OK presses leave it
            // unchanged.
            if (dialogEnum == AlertDialogIdentifiers.BACKUP_SUCCESS)
            {
                FilePath = "";
            }
        }

        public void OnCancel() { }

        /// <summary>
        /// Replaces the progress dialog with the passcode dialog; the entered code comes back
        /// through OnOk(dialogEnum, passcode).
        /// </summary>
        public void ValidateWritePermissionsInBackup()
        {
            RunOnUiThread(() =>
            {
                CustomAlertDialog.DismissDialog();
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
            });
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(passcode);
            }
        }

        /// <summary>
        /// A valid passcode brings back the progress dialog and calls WritePage50. A rejected one
        /// resets the screen like a fresh start: flag cleared, name emptied, cursor shown. With a
        /// valid passcode but no controller, nothing happens.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                if (controller != null)
                {
                    CustomAlertDialog.DismissDialog();
                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.backup),
                           Resources.GetString(Resource.String.backup_in_progress),
                           false, false, false, this,
                           AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    controller.WritePage50();
                }
            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.failed_validate_passcode_msg));
                operationStarted = false;
                edtFileName.Text = "";
                edtFileName.SetCursorVisible(true);
            }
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

        public void ToolInfo(System.Collections.Generic.List<ToolInformation> toolInfo)
        {
        }

        /// <summary>
        /// Deletes the stored EOR record on the calling thread; the screen's views are not touched.
        /// </summary>
        public void OnToolDisconnected()
        {
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }

        /// <summary>
        /// Shows the low-limit warning on torque: the outline error icon in the low-limit color.
        /// The icon is hidden, changed, then shown again.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_round_error_outline_24px);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Shows the high-limit warning on torque: the filled error icon in a different color from
        /// the low-limit one.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_round_error_24px);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_round_error_outline_24px);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;

        }

        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_round_error_24px);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;

        }

        /// <summary>
        /// Sets the failure background and the error icon on the cycle status area; UpdateEORUI
        /// calls this when the fault codes report a failure.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_bottom_fallback_background);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_round_error_24px);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_round_done_24px);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_bottom_sucees_background);
        }

        /// <summary>
        /// Also sets the success background. UpdateEORUI later replaces the background through
        /// FailedCycle or SuccessCycle.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_bottom_sucees_background);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }
        private void OnEORCloseIconClick(object sender, System.EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Max is set before Progress because ProgressBar clamps Progress to the current Max.
        /// Setting 8 of 10 after a max of 5 would otherwise be cut to 5.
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
        /// Fills the footer from one EOR result. Peak torque is converted from the default
        /// TorqueUnits value to the selected display unit and rounded to two decimals. The four
        /// combined branches cover both measures out of range; the final branch checks each measure
        /// on its own.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            Util.TorqueUnits outputUnit = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            float eorPeakTorque = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque,
                default(Util.TorqueUnits), outputUnit);
            TxtEORTorqueLimit.Text = MathF.Round(eorPeakTorque, 2) + " "
                + Util.UpdateUnit(outputUnit.ToString());

            // The bounds differ: an angle equal to its high limit counts as high (>=), but a
            // torque equal to its high limit passes (>). With angle limits 10..30 and torque
            // limits 5..8, angle 30 with torque 8 marks only the angle high.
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

            // The overall pass or fail icon comes from the fault codes, not from the limit checks
            // above, so a cycle can show limit warnings and still the success background.
            if (Utility.ValidateEORFaultCodes(eorData))
                FailedCycle();
            else
                SuccessCycle();

            // A zero total hides the gang progress (made Gone at the top of this method) and
            // clears its text; a count of 3 of 5 shows "3/5".
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount.ToString();
            }
            else
            {
                TxtGangCount.Text = string.Empty;
            }
        }

        /// <summary>
        /// Low means below the low limit; high means at or above the high limit. Anything else
        /// shows the in-range style.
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
        /// Torque is only high when strictly above its high limit, unlike the angle check.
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
        /// The result is kept in eorInfo and drawn on the UI thread. The normal footer is swapped
        /// out only if the EOR footer is not already on screen.
        /// </summary>
        public void NotifyEOR(EORModel eorData)
        {
            eorInfo = new EORModel();
            eorInfo = eorData;
            RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }
                // Scheduled even when eorData is null. After 4000 ms it restores the normal footer
                // if the EOR footer is still visible.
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
        /// Swipes are detected only while the EOR footer is visible; the event is always passed on
        /// to the base class as well.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                this._detector.OnTouchEvent(e);
            }
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Starts EndOfRunActivity on top of this screen; this activity is not finished.
        /// </summary>
        public void OpenActivity()
        {
            Android.Content.Intent intent = new Android.Content.Intent(this, typeof(EndOfRunActivity));
            this.StartActivity(intent);
        }
    }
}
