/*
 * Lets the user browse a backup folder on device storage, pick a backup file and restore it to a
 * tool reached over a USB serial port, while also showing end-of-run results that the tool
 * reports. File browsing runs through ListFiles and the adapter. The chosen file is kept in
 * selectedFile, and isFileSelected decides whether the restore button does anything. A restore
 * goes from StartRestore, or from the passcode dialog, to the shared QxController. The
 * controller's callbacks (RestoreValidationsHandler, OnRestoreCompleted, OnResponse, NotifyEOR)
 * wrap their UI work in RunOnUiThread, so they can be called from any thread. The success dialog
 * is put off through IsActive and DialogPending while the screen is paused, and NotifyEOR swaps
 * the normal footer for a result panel that it hides again after four seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Utilities;
using AlertDialogIdentifiers = MileLia.Droid.CustomDialogs.AlertDialogIdentifiers;
using Environment = Android.OS.Environment;
using File = Java.IO.File;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Locked to portrait, and orientation changes are declared as handled by the activity, so
    /// rotating does not recreate it and the selection, controller listener and pending-dialog
    /// flags survive.
    /// </summary>
    [Activity(Label = "RestoreActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class RestoreActivity : BaseActivity, View.IOnClickListener, IResponseListener, IAlertDialogListener, IPasscodeAlertDialogListener,IEORListener, ISwipeGestureListener
    {
        /// <summary>
        /// Log tag used when a directory cannot be listed.
        /// </summary>
        private static readonly string TAG = typeof(RestoreActivity).FullName;
        /// <summary>
        /// Most recent end-of-run data from the controller, kept so the UI-thread lambda in
        /// NotifyEOR can read it.
        /// </summary>
        private EORModel eorInfo;
        private ListView lstFiles;
        private Button btnRestore;
        private Handler handler;
        private FilesListAdapter filesListAdapter;
        /// <summary>
        /// Directory that was last listed successfully, used only in the error log of ListFiles.
        /// </summary>
        private DirectoryInfo dir;
        /// <summary>
        /// File handed to the controller for restore. UpdateView sets it to the backup folder as a
        /// default, but restore only proceeds once a list click has set it to a real file.
        /// </summary>
        private File selectedFile;
        private UsbSerialPort port;
        /// <summary>
        /// Static, so it outlives this activity instance; OnCreate sets this screen as its listener
        /// again every time it runs.
        /// </summary>
        private static QxController controller;
        /// <summary>
        /// Gate for StartRestore. It is set only by clicking a file, and cleared when a restore
        /// completes or a dialog is cancelled.
        /// </summary>
        private bool isFileSelected;
        /// <summary>
        /// True between OnResume and OnPause. ShowDialog uses it to decide whether a dialog can be
        /// shown now or must wait.
        /// </summary>
        private bool IsActive;
        /// <summary>
        /// Set when a restore finishes while the screen is paused. OnResume then shows the success
        /// dialog using RestoreSuccessMsg.
        /// </summary>
        private bool DialogPending;
        /// <summary>
        /// Completion text kept so that the delayed dialog in OnResume shows the same message as
        /// the bottom bar did.
        /// </summary>
        private string RestoreSuccessMsg;
        /// <summary>
        /// Fed touch events only while the end-of-run panel is visible; see OnTouchEvent.
        /// </summary>
        private GestureDetector _detector;
        private TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        private LinearLayout EORCycleStatusLayout,FooterLayout;
        private RelativeLayout EORFooterLayout;
        private ImageView CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage;
        private ProgressBar EORGangCountProgressbarImage;
        private ImageView EORCloseImage;

                protected override void OnCreate(Bundle bundle)
        {
            // The handler is created before any controller callback can arrive, because NotifyEOR
            // posts its delayed hide through it.
            base.OnCreate(bundle);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.restore_title));
            ShowBackButton();

            SwipeGestureListener fingerControl = new SwipeGestureListener(this, this);
            _detector = new GestureDetector(this, fingerControl);

            // Views must be looked up before UpdateView runs, since UpdateView sets the list
            // adapter.
            InitComp();

            // The list is filled only when permissions are already held. Otherwise
            // OnRequestPermissionsResult fills it after the user grants them.
            if (CheckReadWritePermissions())
            {
                UpdateView();
            }

            port = Droid.Utilities.Constants.SerialPort;
            if (port != null)
            {
                // The controller is bound to the current port and this activity receives both its
                // responses and its end-of-run notifications. Without a port, controller keeps
                // whatever value an earlier instance left in it.
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.NotifyEOR(this);
                // Connected is shown only when the controller and the app-wide flag both report a
                // tool. With a port but no tool, the bottom bar is left unchanged.
                if (QxController.IsConnected && Droid.Utilities.Constants.isToolConnected)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.status_connected));
                }
            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.status_no_port_found));
            }
        }

        private void UpdateView()
        {
            // Starts with an empty adapter so the list has one to fill before ListFiles adds the
            // folder contents.
            filesListAdapter = new FilesListAdapter(this, new FileSystemInfo[0]);
            lstFiles.Adapter = filesListAdapter;
            // The configured backup folder is used when set; otherwise device external storage
            // becomes the default target.
            if (!string.IsNullOrWhiteSpace(Droid.Utilities.Constants.BackupDirectory))
            {
                selectedFile = new File(Droid.Utilities.Constants.BackupDirectory);
            }
            else
            {
                selectedFile = Environment.ExternalStorageDirectory;
            }

            ListFiles(Droid.Utilities.Constants.BackupDirectory);
        }

        private void InitComp()
        {
            lstFiles = FindViewById<ListView>(Resource.Id.lst_files);
            btnRestore = FindViewById<Button>(Resource.Id.btn_restore);

            lstFiles.ItemClick += ListFiles_ItemClick;

            btnRestore.SetOnClickListener(this);

            CycleStatusImage = FindViewById<ImageView>(Resource.Id.eorCycleStatusImageView);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.eorTorqueLimitTV);
            EORTorqueLimitImage = FindViewById<ImageView>(Resource.Id.eorTorqueLimitImage);
            EORGangCountProgressbarImage = FindViewById<ProgressBar>(Resource.Id.gangCountProgressbar);
            TxtGangCount = FindViewById<TextView>(Resource.Id.gangSuccessCountTV);
            EORCloseImage = FindViewById<ImageView>(Resource.Id.eorCloseImage);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.eorAngleLimitTV);
            EORCycleStatusLayout = FindViewById<LinearLayout>(Resource.Id.eorCycleStatusLayout);
            FooterLayout = FindViewById<LinearLayout>(Resource.Id.footerLayout);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.eorFooterLayout);
            EORAngleLimitImage = FindViewById<ImageView>(Resource.Id.eorAngleLimitImage);
            EORCloseImage.Click += OnEORCloseIconClick;
        }

        void View.IOnClickListener.OnClick(View v)
        {
            // Only the restore button is handled. Permissions are checked again here because they
            // may have been revoked since the screen opened.
            switch (v.Id)
            {
                case Resource.Id.btn_restore:
                    if (CheckReadWritePermissions())
                    {
                        StartRestore();
                    }

                    break;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            switch (requestCode)
            {
                // Request code 0 is the only one handled. The list is filled only when the first
                // two results are both granted.
                case 0:
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted &&
                        grantResults[1] == Permission.Granted)
                    {
                        UpdateView();
                    }
                    else if (grantResults.Length > 0 && grantResults[0] == Permission.Denied)
                    {
                        var result = grantResults[1];
                    }

                    break;
            }
        }

        private async void StartRestore()
        {
            try
            {
                // Order of checks: a file must be picked, then write permission must be confirmed
                // (or a passcode asked for), then a controller must exist. Only after all three
                // does the restore start.
                if (isFileSelected)
                {
                    if (QxToolManager.GetInstance().ValidateWritePermissions())
                    {
                        if (controller != null)
                        {
                            // This flag is set only on this direct path. The passcode path in
                            // ValidateToolPasscode starts the same restore without it.
                            QxToolManager.GetInstance().ReadMoreConfiguration = true;
                            ShowProgressDialog();

                            // The second argument is false here and true only in
                            // RestoreToSameTool, after the user confirms the restore-wait dialog.
                            await controller.RestoreData(selectedFile, false);
                        }
                        else
                        {
                            SetBottomBarNotifications(Resources.GetString(Resource.String.error_tool_not_connected));
                        }
                    }
                    else
                    {
                        // When write permission is not confirmed, the passcode dialog answers
                        // through OnOk(dialogEnum, passcode), which continues in
                        // ValidateToolPasscode.
                        CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                    }

                }
                else
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.status_select_a_file));
                }
            }
            catch (Exception e)
            {
                CustomAlertDialog.DismissDialog();
                SetBottomBarNotifications(e.Message);
            }
        }

        /// <summary>
        /// Clicking a file selects it for restore; clicking a directory navigates into it.
        /// isFileSelected is set only for files, so after entering a directory a restore asks for
        /// a file first.
        /// </summary>
        private void ListFiles_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Highlights the clicked row before it is known whether the row is a file or a folder,
            // so folders get highlighted too.
            filesListAdapter.UpdateSelectedFileView(e.Position);
            lstFiles.RefreshDrawableState();
            var file = filesListAdapter.GetItem(e.Position);
            isFileSelected = Droid.Utilities.Utility.IsFile(file);
            if (Droid.Utilities.Utility.IsFile(file))
            {
                selectedFile = new File(file.FullName);
            }
            else
            {
                ListFiles(file.FullName);
            }
        }

        /// <summary>
        /// Lists one folder, creating it first if it does not exist, so a configured backup folder
        /// that is missing shows as empty instead of failing.
        /// </summary>
        private void ListFiles(File directory)
        {
            try
            {
                if (!Directory.Exists(directory.AbsolutePath))
                {
                    Directory.CreateDirectory(directory.AbsolutePath);
                }

                IList<FileSystemInfo> fileList = new List<FileSystemInfo>();
                var dir = new DirectoryInfo(directory.Path);
                // Hidden entries are dropped by IsFileVisible. Of the rest, only folders, for
                // navigation, and files whose extension matches BACKUP_FILE_FORMAT, compared
                // case-insensitively, are kept.
                var files = dir.GetFileSystemInfos().Where(item => Droid.Utilities.Utility.IsFileVisible(item));

                foreach (var file in files)
                {
                    if (Droid.Utilities.Utility.IsDirectory(file) ||
                        file.Extension.Equals(MileLia.Droid.Utilities.Constants.BACKUP_FILE_FORMAT,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        fileList.Add(file);
                    }
                }

                this.dir = dir;

                // The prompt to select a file is shown only when something was found. An empty
                // folder instead sets the list's empty view to the no-files text.
                if (fileList != null && fileList.ToList().Count > 0)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.status_select_a_file));
                    filesListAdapter.AddDirectoryContents(fileList);
                    lstFiles.RefreshDrawableState();
                }
                else
                {
                    lstFiles.EmptyView = FindViewById<TextView>(Resource.Id.txt_no_files);
                }
            }
            catch (Exception e)
            {
                Log.Error(TAG, "Can't access the directory " + this.dir?.FullName + ":" + e);
                SetBottomBarNotifications(Resources.GetString(Resource.String.toast_directory_access_error) + e.Message);
            }
        }

        /// <summary>
        /// Wraps a path in a Java file for the listing, then disposes it to release its Java peer,
        /// since nothing keeps it afterwards.
        /// </summary>
        private void ListFiles(string path)
        {
            var file = new File(path);
            ListFiles(file);
            file.Dispose();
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
            // Disconnecting deletes the stored end-of-run record, so stale results are not kept
            // after the tool goes away.
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
        }

        public void OnResponse(string message)
        {
            NotifyUI(message);
        }

        public void IsFileExists(bool FileExists)
        {
        }

        public void OnBackupCompleted(string message, string filename)
        {
        }

        /// <summary>
        /// Reacts to restore progress text from the controller by comparing it with resource
        /// strings. The first two checks ignore case, and the last two use the default exact
        /// comparison.
        /// </summary>
        public void RestoreValidationsHandler(string message)
        {
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);

                // The restore-wait message opens a confirmation dialog tagged RESTORE_FILE. Its OK
                // button leads to RestoreToSameTool.
                if (message.Equals(Resources.GetString(Resource.String.status_restore_wait), StringComparison.OrdinalIgnoreCase))
                {
                    CustomAlertDialog.DismissDialog();

                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.lbl_restore),
                        message, false, true, true, this, AlertDialogIdentifiers.RESTORE_FILE);
                }
                else if (message.Equals(Resources.GetString(Resource.String.error_restore_response), StringComparison.OrdinalIgnoreCase))
                {
                    CustomAlertDialog.DismissDialog();
                    // A failed restore clears the row highlight (-1 means no row) and replaces the
                    // progress dialog with a failure dialog.
                    filesListAdapter.UpdateSelectedFileView(-1);
                    lstFiles.RefreshDrawableState();

                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.lbl_restore),
                        message, false, false, true, this, AlertDialogIdentifiers.RESTORE_FAIL);
                }
                else if (!message.Equals(Resources.GetString(Resource.String.status_writing_ptp_data)) &&
                         !message.Equals(Resources.GetString(Resource.String.status_writing_configuration)))
                {
                    filesListAdapter.UpdateSelectedFileView(-1);
                    lstFiles.RefreshDrawableState();
                    CustomAlertDialog.DismissDialog();
                }
            });
        }

        public void OnRestoreCompleted(string message)
        {
            // Cleared before posting to the UI thread, so a button press that arrives after
            // completion asks for a new file instead of restoring the same one again.
            isFileSelected = false;
            // Stored before posting so that ShowDialog, or OnResume if the screen is paused, can
            // read it.
            RestoreSuccessMsg = message;
            RunOnUiThread(() =>
            {
                // Flags the tool manager to read configuration again after the restore.
                QxToolManager.GetInstance().ReadConfigurationRequest = true;
                SetBottomBarNotifications(message);
                filesListAdapter.UpdateSelectedFileView(-1);
                lstFiles.RefreshDrawableState();
                ShowDialog();
            });
        }

        protected override void OnPause()
        {
            base.OnPause();
            IsActive = false;
        }

        protected override void OnResume()
        {
            base.OnResume();
            IsActive = true;
            // Shows the success dialog that was held back because the restore finished while the
            // screen was paused. The flag is cleared first so the dialog appears only once.
            if (DialogPending)
            {
                DialogPending = false;
                CustomAlertDialog.DismissDialog();

                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.lbl_restore),
                                                           RestoreSuccessMsg, false, false, true, this, AlertDialogIdentifiers.RESTORE_SUCCESS);
            }
        }

        /// <summary>
        /// Shows the restore success dialog right away if the screen is in the foreground;
        /// otherwise it marks the dialog as pending for OnResume.
        /// </summary>
        private void ShowDialog()
        {
            if (IsActive)
            {
                CustomAlertDialog.DismissDialog();

                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.lbl_restore),
                                                      RestoreSuccessMsg, false, false, true, this, AlertDialogIdentifiers.RESTORE_SUCCESS);
            }
            else
            {
                DialogPending = true;
            }
        }
        /// <summary>
        /// Every message goes to the bottom bar. Three terminal messages (no port, transfer
        /// stopped, write terminated) also close any open dialog, such as the restore progress
        /// dialog.
        /// </summary>
        private void NotifyUI(string notifyMsg)
        {
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(notifyMsg);

                if (notifyMsg.Equals(Resources.GetString(Resource.String.status_no_port_found), StringComparison.OrdinalIgnoreCase))
                {
                    CustomAlertDialog.DismissDialog();
                }
                else if (notifyMsg.Equals(Resources.GetString(Resource.String.status_data_transfering_stop), StringComparison.OrdinalIgnoreCase))
                {
                    CustomAlertDialog.DismissDialog();

                }
                else if (notifyMsg.Equals(Resources.GetString(Resource.String.status_write_data_terminate), StringComparison.OrdinalIgnoreCase))
                {
                    CustomAlertDialog.DismissDialog();
                }

            });
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            // Only the restore confirmation leads to more work. Acknowledging success has no
            // further effect.
            switch (dialogEnum)
            {
                case AlertDialogIdentifiers.RESTORE_FILE:
                    RestoreToSameTool();
                    break;
                case AlertDialogIdentifiers.RESTORE_SUCCESS:
                    break;
            }
        }

        /// <summary>
        /// Runs after the user confirms the RESTORE_FILE dialog, sending the same selected file
        /// with the second argument set to true.
        /// </summary>
        private async void RestoreToSameTool()
        {
            if (controller != null)
            {
                ShowProgressDialog();
                await controller.RestoreData(selectedFile, true);
            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.error_tool_not_connected));
            }
        }

        /// <summary>
        /// Any dialog cancel clears the selection, so the next restore needs a new file click;
        /// selectedFile itself is kept.
        /// </summary>
        public void OnCancel()
        {
            isFileSelected = false;
        }

        /// <summary>
        /// Non-cancelable progress dialog tagged RESTORE_IN_PROGRESS. Any other dialog is closed
        /// first, so only one is on screen.
        /// </summary>
        private void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this,
                Resources.GetString(Resource.String.lbl_restore), Resources.GetString(Resource.String.restore_in_progress), false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            // Only the passcode dialog is handled; other identifiers are ignored.
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(passcode);
            }
        }

        private async void ValidateToolPasscode(string passcode)
        {
            try
            {
                // A valid passcode starts the same restore as StartRestore with the second
                // argument false. An invalid one only shows an error in the bottom bar.
                if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
                {
                    if (controller != null)
                    {
                        ShowProgressDialog();
                        await controller.RestoreData(selectedFile, false);
                    }
                    else
                    {
                        SetBottomBarNotifications(Resources.GetString(Resource.String.error_tool_not_connected));
                    }
                }
                else
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.error_invalid_passcode));
                }
            }
            catch (Exception e)
            {
                Log.Error("Exception in validate tool passcode: ", e.Message);
                CustomAlertDialog.DismissDialog();
            }
        }

        public void ValidateWritePermissionsInBackup()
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

        /// <summary>
        /// Marks torque as under its low limit: the value text and the down arrow take the
        /// low-limit colour. The image is hidden while its resource and filter change, then shown.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.arrow_down);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Marks torque as over its high limit with the up arrow and the high-limit colour. The
        /// low-limit variant uses the same steps.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.arrow_up);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// The angle version of the low-limit marker, which uses the same colour and the down
        /// arrow.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.arrow_down);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// The angle version of the high-limit marker, which uses the same colour and the up arrow.
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.arrow_up);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Applies the failed background and icon to the cycle status panel. UpdateEORUI calls this
        /// when ValidateEORFaultCodes returns true.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.failed_cycle_drawable);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.iss_failedcycle);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Torque in range: white text and no arrow.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit() { 
                TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.White);
                EORTorqueLimitImage.Visibility= ViewStates.Gone;
        }

        /// <summary>
        /// Applies the success icon and background to the cycle status panel. This runs after the
        /// per-limit setters, so it decides the final background.
        /// </summary>
        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.iss_checkred);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.success_cycle_drawable);
        }

        /// <summary>
        /// Angle in range: white text and no arrow. The background set here is replaced afterwards
        /// by FailedCycle or SuccessCycle in UpdateEORUI.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit() {
                TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.White);
                EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.success_cycle_drawable);
                EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Closing the result panel brings back the normal footer straight away, without waiting
        /// for the four-second timer.
        /// </summary>
        private void OnEORCloseIconClick(object sender, System.EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Wrapped in RunOnUiThread so it can also be called from off the UI thread. When called
        /// from the UI thread, as UpdateEORUI does, it runs at once.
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
            // The progress bar is hidden first and shown again further down only when a gang total
            // is present.
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            //Angle Value
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
           
            //Torque Value
            var torqueUnits = Util.TorqueDispUnits(Droid.Utilities.Utility.GetSelectedTorqueUnits());
            // Peak torque is treated as Nm and converted to the user's chosen unit. It is then
            // rounded to two decimals, so 12.3456 becomes 12.35, and the unit label is appended.
            var SelectedTorqueUnit = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, torqueUnits);
            TxtEORTorqueLimit.Text =MathF.Round(SelectedTorqueUnit,2).ToString() + " "+Util.UpdateUnit(torqueUnits.ToString()); 

            //Angle & Torque Limit IS NOT matching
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

            //Angle & Torque Limit IS matching
            else
            {
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }

			// Fault codes alone decide the overall failed or success state, regardless of the
			// limit checks above.
			if (Droid.Utilities.Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
			}
            else 
            {
				SuccessCycle();
			}

            // A gang total of zero means no gang count to show: the bar stays hidden and the text
            // is cleared. Otherwise, for example, 3 of 10 fills the bar to 3 out of 10 and shows
            // "3/10".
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

        /// <summary>
        /// Angle check used when at least one axis is in range: below the low limit, at or above
        /// the high limit, otherwise success.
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
        /// Torque check that pairs with the angle check. Here the high limit triggers only when the
        /// value is strictly above it.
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
        public void NotifyEOR(EORModel eorData)
        {
            eorInfo = new EORModel();
            eorInfo = eorData;

            // UI work is posted to the UI thread. When the data is null, the panel update is
            // skipped, but the hide timer is still scheduled.
            RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    // The normal footer is swapped for the result panel only when the panel is not
                    // already shown; the values are refreshed either way.
                    if (EORFooterLayout.IsShown == false)
                    {
                       FooterLayout.Visibility = ViewStates.Gone;
                       EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }

                // After 4000 ms the normal footer comes back, but only if the panel is still
                // visible, so closing it by hand before then is not undone.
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

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Gestures are detected only while the result panel is showing. The base return value
            // is passed through unchanged.
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
            }
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Starts the end-of-run records screen on top of this one.
        /// </summary>
        public void OpenActivity()
        {
            Intent intentEOREcords = new Intent(this, typeof(EndOfRunActivity));
            this.StartActivity(intentEOREcords);
        }

        /// <summary>
        /// The layout that supplies every view looked up in InitComp.
        /// </summary>
        protected override int LayoutResource => Resource.Layout.activity_restore;
    }
}
