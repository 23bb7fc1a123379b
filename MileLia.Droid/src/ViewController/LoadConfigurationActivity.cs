/*
 * Lists configuration files from a folder, lets the user pick one and sends it to the connected
 * tool through the shared QxController, then reports the outcome. OnCreate wires the views, builds
 * the listing when storage permissions are already held, and registers this activity as the
 * controller's response and end-of-run listener. A tap on a list row sets SelectedFile and
 * IsFileSelected; the restore button runs LoadConfigurationToTool, or the passcode dialog whose
 * OnOk leads to ValidateToolPasscode. Failure messages arrive through OnResponse and NotifyUI,
 * which set IsLoadFailed; success arrives through OnLoadConfiguration, which sets
 * IsSuccessMsgVisible, and both flags gate a delayed fallback success dialog. End-of-run records
 * swap the normal footer for a result footer for four seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Android.App;
using Android.Content.PM;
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
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;

using static MileLia.Droid.Utilities.Utility;


namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Fixed to portrait, and because Orientation is listed in ConfigurationChanges, Android does
    /// not recreate the activity on an orientation change, so fields such as SelectedFile and the
    /// load flags survive it.
    /// </summary>
    [Activity(Label = "LoadConfigurationActivity",
            Theme = "@style/AppTheme",
            ScreenOrientation = ScreenOrientation.Portrait,
            ConfigurationChanges = ConfigChanges.Orientation)]
    public class LoadConfigurationActivity : BaseActivity, View.IOnClickListener, IResponseListener,
        IAlertDialogListener, IPasscodeAlertDialogListener, IEORListener, ISwipeGestureListener
    {
        #region Variable Declarations
        /// <summary>
        /// Tag for the Log.Error call in ListFiles.
        /// </summary>
        private static readonly string TAG = typeof(LoadConfigurationActivity).FullName;
        /// <summary>
        /// Created in OnCreate; it runs the delayed fallback success check and the delayed
        /// end-of-run footer hiding, so neither may be posted before OnCreate.
        /// </summary>
        Handler handler;
        private ListView LstFiles;
        private Button BtnRestore;
        EORModel eorInfo;
        /// <summary>
        /// Set when restore is tapped; on Home it decides whether ReadConfigurationRequest is
        /// raised before the screen closes.
        /// </summary>
        private bool isLoadingStarted = false;
        private FilesListAdapter FilesListAdapter;
        private DirectoryInfo Dir;
        /// <summary>
        /// Holds the directory being listed after UpdateView and the chosen file after a row tap;
        /// the load sends whatever it holds, guarded only by IsFileSelected.
        /// </summary>
        private Java.IO.File SelectedFile;
        private UsbSerialPort port;
        /// <summary>
        /// Set by OnLoadConfiguration so the 6000 ms fallback in LoadConfigurationToTool does not
        /// show a second success dialog.
        /// </summary>
        bool IsSuccessMsgVisible = false;
        /// <summary>
        /// Reset at the start of each load in LoadConfigurationToTool and set by NotifyUI on a
        /// failure message; the fallback reports success only while it is false.
        /// </summary>
        bool IsLoadFailed = false;
        /// <summary>
        /// Static, so it is shared by every instance of this activity; it is set only when a serial
        /// port exists, and while null a load reports that the tool is not connected.
        /// </summary>
        static QxController controller;
        private bool IsFileSelected;
        /// <summary>
        /// Last known ETS state of the tool; OnLoadConfiguration compares it with the tool's state
        /// after a load, and ToolInfo refreshes it.
        /// </summary>
        private bool ETSCurrentStatus;
        #endregion
        #region EOR Mobile View Declarations
        private TextView TxtEORTorqueLimit;
        private TextView TxtGangCount;
        private TextView TxtEORAngleLimit;
        private LinearLayout EORCycleStatusLayout, FooterLayout;
        private RelativeLayout EORFooterLayout;
        private ImageView CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage, EORCloseImage;
        private ProgressBar EORGangCountProgressbarImage;
        /// <summary>
        /// Receives touch events only while the end-of-run footer is visible; see OnTouchEvent.
        /// </summary>
        private GestureDetector _detector;
        #endregion


        /// <summary>
        /// The order matters: InitComp must run before UpdateView because UpdateView uses LstFiles,
        /// and the handler must exist before the controller can call back into this activity.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.str_load_configuration));
            ShowBackButton();
            var listener = new SwipeGestureListener(this, this);
            _detector = new GestureDetector(this, listener);
            InitComp();
            // Records the ETS state before any load, so OnLoadConfiguration can tell whether the
            // loaded file changed it.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                ETSCurrentStatus = QxToolManager.GetInstance().ToolInfo.ETSQXEnabled;
            }
            // Without permission the list stays empty here; OnRequestPermissionsResult builds it
            // once access is granted.
            if (CheckReadWritePermissions())
            {
                UpdateView();
            }
            // The serial port comes from shared Constants; with a port, the controller's response
            // and end-of-run callbacks are routed to this activity.
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.NotifyEOR(this);
                // The connected notice appears only when both the controller and the shared flag
                // agree; otherwise the bottom bar is left unchanged.
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.str_CONNECTED));
                }

            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.str_TOOL_CONNECTION_FAILED));
            }
        }

        /// <summary>
        /// Starts from a fresh, empty adapter on each call, so any earlier row selection is
        /// dropped, then fills it through ListFiles.
        /// </summary>
        private void UpdateView()
        {
            FilesListAdapter = new FilesListAdapter(this, new FileSystemInfo[] { });
            LstFiles.Adapter = FilesListAdapter;
            // SelectedFile falls back to external storage when no folder is configured, and the
            // listing below uses the same folder.
            if (!string.IsNullOrWhiteSpace(Constants.ConfigurationFilesDirectory))
            {
                SelectedFile = new Java.IO.File(Constants.ConfigurationFilesDirectory);
            }
            else
            {
                SelectedFile = Android.OS.Environment.ExternalStorageDirectory;
            }
            // Lists the configured folder, or external storage, creating the folder first if it is
            // missing.
            ListFiles(SelectedFile);
        }

        private void InitComp()
        {
            // Looks up the views in the layout given by LayoutResource and attaches the click
            // handlers.
            LstFiles = FindViewById<ListView>(Resource.Id.listResult);
            BtnRestore = FindViewById<Button>(Resource.Id.btnRestore);
            LstFiles.ItemClick += ListFiles_ItemClick;
            BtnRestore.SetOnClickListener(this);
            CycleStatusImage = FindViewById<ImageView>(Resource.Id.EOR_cycle_status_img);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.EOR_torque_limit);
            EORTorqueLimitImage = FindViewById<ImageView>(Resource.Id.EOR_torque_limit_img);
            EORGangCountProgressbarImage = FindViewById<ProgressBar>(Resource.Id.gang_count_AsyncLayout);
            TxtGangCount = FindViewById<TextView>(Resource.Id.gang_count_text);
            EORCloseImage = FindViewById<ImageView>(Resource.Id.EOR_Close_Icon);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.EOR_angle_limit);
            EORCycleStatusLayout = FindViewById<LinearLayout>(Resource.Id.ll_EOR_cycle_status);
            FooterLayout = FindViewById<LinearLayout>(Resource.Id.llFooter);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.llEORFooter);
            EORAngleLimitImage = FindViewById<ImageView>(Resource.Id.EOR_Angle_limit_img);
            // The close icon swaps back from the end-of-run footer to the normal footer.
            EORCloseImage.Click += OnEORCloseIconClick;
        }

        /// <summary>
        /// On the toolbar back arrow, a restore that was started raises ReadConfigurationRequest
        /// and clears isLoadingStarted; otherwise the request flag is cleared. The screen then
        /// closes.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    if (isLoadingStarted)
                    {
                        QxToolManager.GetInstance().ReadConfigurationRequest = true;
                        isLoadingStarted = false;
                    }
                    else
                    {
                        QxToolManager.GetInstance().ReadConfigurationRequest = false;
                    }
                    Finish();
                    break;
            }
            return false;
        }

        void ListFiles_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Tapping a file selects it for the load. Tapping a directory opens it and clears
            // IsFileSelected, so restore asks for a file instead of loading an earlier choice.
            FilesListAdapter.UpdateSelectedFileView(e.Position);
            LstFiles.RefreshDrawableState();
            IsFileSelected = true;
            // The adapter decides what a position maps to; the item's type then chooses between
            // selecting a file and opening a folder.
            FileSystemInfo item = FilesListAdapter.GetItem(e.Position);
            if (item.IsFile())
            {
                // A new Java file object is built from the full path; this is what
                // LoadToolConfiguration receives.
                SelectedFile = new Java.IO.File(item.FullName);
            }
            else
            {
                IsFileSelected = false;
                ListFiles(item.FullName);
            }
        }

        /// <summary>
        /// Creates the folder when missing, then keeps visible items that are either folders or
        /// files whose extension equals CONFIG_FILE_FORMAT ignoring case. FileSystemInfo.Extension
        /// includes the leading period and the comparison is on the whole string, so if the
        /// constant were ".abc", both a.abc and b.ABC would be listed while a.abc.bak would not.
        /// </summary>
        void ListFiles(Java.IO.File directory)
        {
            try
            {
                if (!Directory.Exists(directory.AbsolutePath))
                {
                    Directory.CreateDirectory(directory.AbsolutePath);
                }

                IList<FileSystemInfo> listItems = new List<FileSystemInfo>();
                DirectoryInfo dir = new DirectoryInfo(directory.Path);

                foreach (FileSystemInfo item in dir.GetFileSystemInfos().Where((item) => item.IsFileVisible()))
                {
                    if (item.IsDirectory() || item.Extension.Equals(Constants.CONFIG_FILE_FORMAT, StringComparison.CurrentCultureIgnoreCase))
                    {
                        listItems.Add(item);
                    }
                }
                // Kept for the error log below; it is assigned only after the folder has been
                // read.
                Dir = dir;
                // The list is never null here, so only the count decides; a non-empty result goes
                // to the adapter, and an empty one shows the empty-view text.
                if (listItems != null && listItems.ToList().Count > 0)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String._STR_FileIsSelected));
                    FilesListAdapter.AddDirectoryContents(listItems);
                    LstFiles.RefreshDrawableState();
                }
                else
                {
                    LstFiles.EmptyView = FindViewById<TextView>(Resource.Id.empty);
                }
            }
            catch (Exception e)
            {
                // Dir can still be null if reading failed before any listing succeeded, so the
                // null-conditional leaves the folder name empty in the log.
                Log.Error(TAG, "Can't access the directory " + Dir?.FullName + ":" + e);

                SetBottomBarNotifications(Resources.GetString(Resource.String._STR_UnhandledException_) + e.Message);
            }
        }

        /// <summary>
        /// Wraps a path in a Java file, lists it, then disposes the Java wrapper, which is not kept
        /// past the listing.
        /// </summary>
        void ListFiles(string path)
        {
            Java.IO.File directory = new Java.IO.File(path);
            ListFiles(directory);

            directory.Dispose();
        }

        #region On Button Click Listener

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btnRestore:
                    if (CheckReadWritePermissions())
                    {
                        // Set before any check, so a later back press raises
                        // ReadConfigurationRequest even when no file was chosen.
                        isLoadingStarted = true;
                        // For a prevailing strategy, the list entry at index Config_ID - 1 is
                        // replaced with 0; RemoveAt followed by Insert keeps the list length. For
                        // example, with Config_ID 3, index 2 becomes 0.
                        if (HomeToolSettingsFragment.IsPrevailingStrategy &&
                            HomeToolSettingsFragment.PrevailingStrategyList.Count > 0)
                        {
                            HomeToolSettingsFragment.IsPrevailingStrategy = false;
                            Constants.LoadConfigPageStart = QxToolManager.GetInstance().UpdateConfig.Config_ID - 1;
                            HomeToolSettingsFragment.PrevailingStrategyList.RemoveAt(Constants.LoadConfigPageStart);
                            HomeToolSettingsFragment.PrevailingStrategyList.Insert(Constants.LoadConfigPageStart, 0);
                        }
                        // Same reset for the torque-angle strategy list, which is also checked for
                        // null first.
                        if (HomeToolSettingsFragment.IsTorqueAngleStrategy && HomeToolSettingsFragment.TorqueAngleStrategyList != null &&
                            HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0)
                        {
                            HomeToolSettingsFragment.IsTorqueAngleStrategy = false;
                            Constants.LoadConfigPageStart = QxToolManager.GetInstance().UpdateConfig.Config_ID - 1;
                            HomeToolSettingsFragment.TorqueAngleStrategyList.RemoveAt(Constants.LoadConfigPageStart);
                            HomeToolSettingsFragment.TorqueAngleStrategyList.Insert(Constants.LoadConfigPageStart, 0);
                        }
                        // Async void, so OnClick returns at once; the load's errors are handled
                        // inside LoadConfigurationToTool.
                        LoadConfigurationToTool();
                    }
                    break;
            }
        }

        /// <summary>
        /// For request code 0, the listing skipped in OnCreate is built once the permission results
        /// show access granted.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            switch (requestCode)
            {
                case 0:
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted && grantResults[1] == Permission.Granted)
                    {
                        UpdateView();
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks run in order: a file must be selected, write permission must hold, and a
        /// controller must exist. Without write permission the passcode dialog opens, and a correct
        /// passcode continues in ValidateToolPasscode.
        /// </summary>
        async void LoadConfigurationToTool()
        {
            try
            {
                if (IsFileSelected)
                {
                    if (QxToolManager.GetInstance().ValidateWritePermissions())
                    {
                        if (controller != null)
                        {
                            IsLoadFailed = false;
                            // The progress dialog stays open until NotifyUI reports a failure,
                            // OnLoadConfiguration or the fallback replaces it, or the catch below
                            // closes it.
                            ShowProgressDialog();
                            // An exception from the awaited load lands in the catch below and
                            // stops the fallback from being posted.
                            await controller.LoadToolConfiguration(SelectedFile);
                            // Fallback success message after 6000 ms. It is shown only if
                            // OnLoadConfiguration has not already set IsSuccessMsgVisible, so the
                            // user never sees two success dialogs, and only if NotifyUI has not
                            // seen the load fail (IsLoadFailed).
                            handler.PostDelayed(() =>
                            {
                                // The delayed action goes back to the UI thread before it touches
                                // the views and dialogs.
                                RunOnUiThread(() =>
                                {
                                    if (!IsSuccessMsgVisible && !IsLoadFailed)
                                    {
                                        SetBottomBarNotifications(Resources.GetString(Resource.String.str_load_configuration_success));
                                        QxToolManager.GetInstance().ReadConfigurationRequest = true;
                                        // Passing -1, a position that matches no row, to the
                                        // adapter's selection update removes the highlight from
                                        // the loaded file.
                                        FilesListAdapter.UpdateSelectedFileView(-1);
                                        LstFiles.RefreshDrawableState();
                                        CustomAlertDialog.DismissDialog();
                                        CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.str_Success), Resources.GetString(Resource.String.str_load_configuration_success),
                                          false, false, true, this, AlertDialogIdentifiers.LOAD_CONFIG_SUCCESS);
                                    }
                                });
                            }, 6000);
                        }
                        else
                        {
                            SetBottomBarNotifications(Resources.GetString(Resource.String.str_TOOL_NOT_CONNECTED));
                        }
                    }
                    else
                    {
                        // The passcode dialog reports back through the OnOk overload that takes a
                        // passcode.
                        CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                    }
                }
                else
                {
                    // With no file chosen, only the bottom bar changes and nothing is sent.
                    SetBottomBarNotifications(Resources.GetString(Resource.String._STR_FileIsSelected));
                }
            }
            catch (Exception e)
            {
                // Closes the progress dialog so a failed load does not leave the screen blocked,
                // then shows the exception text.
                CustomAlertDialog.DismissDialog();
                SetBottomBarNotifications(e.Message);
            }
        }

        private void ShowProgressDialog()
        {
            // The current dialog is dismissed first, so only the progress dialog is shown.
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.str_Success),
                Resources.GetString(Resource.String.str_load_configuration_in_progress), false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
        }

        private void NotifyUI(string notifyMsg)
        {
            RunOnUiThread(() =>
            {
                // Every message reaches the bottom bar first; a message matching none of the
                // checks below, such as a connected notice, leaves the progress dialog open and
                // IsLoadFailed unchanged.
                this.SetBottomBarNotifications(notifyMsg);
                // Connection, write, read, invalid-file, wrong-config and load-exception messages
                // all close the progress dialog and mark the load failed, so the fallback in
                // LoadConfigurationToTool does not report success. The first four are matched
                // ignoring case; the wrong-config one by substring and the exception one (from
                // QxController.LoadToolConfiguration) by its start.
                if (notifyMsg.Equals(Resources.GetString(Resource.String.str_TOOL_CONNECTION_FAILED), StringComparison.CurrentCultureIgnoreCase))
                {
                    IsLoadFailed = true;
                    CustomAlertDialog.DismissDialog();
                }
                else if (notifyMsg.Equals(Resources.GetString(Resource.String.str_WriteFailed), StringComparison.CurrentCultureIgnoreCase))
                {
                    IsLoadFailed = true;
                    CustomAlertDialog.DismissDialog();
                }
                else if (notifyMsg.Equals(Resources.GetString(Resource.String.str_Read_Failed), StringComparison.CurrentCultureIgnoreCase))
                {
                    IsLoadFailed = true;
                    CustomAlertDialog.DismissDialog();
                }
                else if (notifyMsg.Equals(Resources.GetString(Resource.String.invalid_saved_file), StringComparison.CurrentCultureIgnoreCase))
                {
                    IsLoadFailed = true;
                    CustomAlertDialog.DismissDialog();
                }
                else if (notifyMsg.Contains(Constants.WRONG_CONFIG_LOADING))
                {
                    IsLoadFailed = true;
                    CustomAlertDialog.DismissDialog();
                }
                else if (notifyMsg.StartsWith("Exception in load tool configuration"))
                {
                    IsLoadFailed = true;
                    CustomAlertDialog.DismissDialog();
                }
            });
        }

        #region Listener handlers

        /// <summary>
        /// Callbacks can arrive off the UI thread, so the bar is updated through RunOnUiThread.
        /// </summary>
        public void OnToolConnected(string message)
        {
            RunOnUiThread(() => { SetBottomBarNotifications(message); });
        }

        /// <summary>
        /// Only the stored end-of-run record is removed; the screen itself does not change.
        /// </summary>
        public void OnToolDisconnected()
        {
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
        }

        /// <summary>
        /// Every controller response goes through NotifyUI, which decides whether it ends the load
        /// as failed.
        /// </summary>
        public void OnResponse(string message)
        {
            NotifyUI(message);
        }

        /// <summary>
        /// These listener callbacks are left empty; this screen reacts only to connection,
        /// response, load-completion and tool-info events.
        /// </summary>
        public void IsFileExists(bool FileExists) { }

        public void OnBackupCompleted(string message, string filename) { }

        public void OnRestoreCompleted(string message) { }

        public void RestoreValidationsHandler(string message) { }

        public void ValidateWritePermissionsInBackup() { }

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams) { }

        public void OnSaveConfigurationCompleted(string message, string filename) { }

        /// <summary>
        /// When the tool's ETS state after the load differs from the one recorded earlier, the
        /// tool's current state is sent back through SetETSOnOff; this runs on the calling thread,
        /// before the UI work is posted.
        /// </summary>
        public void OnLoadConfiguration(string message)
        {
            if (QxToolManager.GetInstance().ToolInfo.ETSQXEnabled != ETSCurrentStatus)
            {
                controller.SetETSOnOff(QxToolManager.GetInstance().ToolInfo.ETSQXEnabled, string.Empty);
            }
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
                QxToolManager.GetInstance().ReadConfigurationRequest = true;
                FilesListAdapter.UpdateSelectedFileView(-1);
                LstFiles.RefreshDrawableState();
                CustomAlertDialog.DismissDialog();
                // Stops the 6000 ms fallback from showing a second success dialog.
                IsSuccessMsgVisible = true;
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.str_Success), message,
              false, false, true, this, AlertDialogIdentifiers.LOAD_CONFIG_SUCCESS);
            });
        }

        /// <summary>
        /// Nothing happens when the success or progress dialog is confirmed or cancelled.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
        }

        public void OnCancel()
        {
        }

        /// <summary>
        /// Only the passcode dialog's identifier leads to a passcode check.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(passcode);
            }
        }

        /// <summary>
        /// After a correct passcode it loads the same SelectedFile; unlike LoadConfigurationToTool
        /// it neither resets IsLoadFailed nor posts the fallback, so success is reported only
        /// through OnLoadConfiguration. IsFileSelected was already checked before the passcode
        /// dialog opened.
        /// </summary>
        private async void ValidateToolPasscode(string passcode)
        {
            try
            {
                if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
                {
                    if (controller != null)
                    {
                        ShowProgressDialog();
                        await controller.LoadToolConfiguration(SelectedFile);
                    }
                    else
                    {
                        SetBottomBarNotifications(Resources.GetString(Resource.String.str_TOOL_NOT_CONNECTED));
                    }
                }
                else
                {
                    // A wrong passcode sends nothing; the user has to tap restore again.
                    SetBottomBarNotifications(Resources.GetString(Resource.String.str_ErrPasscode));
                }
            }
            catch (Exception e)
            {
                // As in LoadConfigurationToTool, any exception during the load closes the progress
                // dialog, so the screen is not left blocked.
                CustomAlertDialog.DismissDialog();
                SetBottomBarNotifications(e.Message);
            }
        }

        public void OnSaveToolCycleLogs(string message)
        {
        }

        /// <summary>
        /// Shows the load success text and takes the ETS state from the first entry; an empty list,
        /// or a null first entry, leaves ETSCurrentStatus as it was.
        /// </summary>
        public void ToolInfo(List<ToolInformation> toolInfo)
        {
            RunOnUiThread(() => { SetBottomBarNotifications(Resources.GetString(Resource.String.str_load_configuration_success)); });
            if (toolInfo.Count > 0 && toolInfo[0] != null)
            {
                ETSCurrentStatus = toolInfo[0].ETSQXEnabled;
            }
        }

        public void ToolStatusPage(ToolInformation toolInformation) { }
        #endregion

        #region EOR
        /// <summary>
        /// Below the low limit: the text and icon take the low-limit color with the down-arrow
        /// icon. The icon is hidden while it changes and then shown again.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.down_arrow);
            EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Above the high limit: same steps as the low-limit case, but with the circle icon and the
        /// high-limit color.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.circle_icon);
            EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// The angle counterpart of the torque low-limit marking.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.down_arrow);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;

        }

        /// <summary>
        /// The angle counterpart of the torque high-limit marking.
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.circle_icon);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Marks the whole cycle as failed with the dark-orange background and the failed icon.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.roundcorner_darkorange);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.Failed);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Within limits: white text and no icon.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Marks the whole cycle as passed with the check mark icon and the dark-green background.
        /// </summary>
        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.Checkmark);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.roundcorner_darkGreen);
        }

        /// <summary>
        /// This also sets the green background, but UpdateEORUI calls FailedCycle or SuccessCycle
        /// afterwards, so the final background follows the fault-code check.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.roundcorner_darkGreen);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Shows the normal footer again in place of the end-of-run footer.
        /// </summary>
        void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Max is set before Progress because ProgressBar clamps progress to the current maximum;
        /// with an old max of 2, setting progress 3 first would be clamped to 2.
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
        /// Shows peak angle and torque, then marks each against its limits. The combined branches
        /// catch both values out of range, and the else checks each value on its own. For example,
        /// with angle 30, angle limits 10 and 30, and torque within its limits, no combined branch
        /// matches, so the else marks the angle high (&gt;=) and the torque as passed.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            // Peak torque is converted from Nm to the selected display unit, rounded to two
            // decimals and followed by the unit label; a converted 12.3456 shows as 12.35.
            var EORDispUnits = Util.TorqueDispUnits(GetSelectedTorqueUnits());
            float torqueValue = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, EORDispUnits);
            TxtEORTorqueLimit.Text = MathF.Round(torqueValue, 2) + " " + Util.UpdateUnit(EORDispUnits.ToString());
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

            // The overall pass or fail icon comes from the fault codes alone, apart from the limit
            // markings above.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }
            // A zero total hides the gang count, since the bar was hidden at the start; otherwise,
            // with 2 of 5, the bar shows 2 out of 5 and the text reads "2/5".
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
        /// The angle high limit is inclusive: a peak equal to the high limit is marked as failed.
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
        /// The torque high limit is exclusive: a peak equal to the high limit still passes, unlike
        /// the angle check.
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
        /// Stores the record, then on the UI thread shows the end-of-run footer, fills it, and
        /// posts a 4000 ms timer that brings back the normal footer if the result footer is still
        /// showing.
        /// </summary>
        public void NotifyEOR(EORModel eorData)
        {
            eorInfo = new EORModel();
            eorInfo = eorData;
            RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    // IsShown is false when the view or any of its parents is hidden, so the
                    // footers are swapped only when the result footer is not on screen.
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }
                handler.PostDelayed(() =>
                {
                    if (EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }
                }, 4000);
            });
        }
        #endregion
        /// <summary>
        /// Gestures are passed to the detector only while the end-of-run footer is showing; the
        /// base result is returned in either case.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
            }
            return base.OnTouchEvent(e);

        }
        /// <summary>
        /// Opens EndOfRunActivity on top of this screen, with no extras in the intent.
        /// </summary>
        public void OpenActivity()
        {
            var intent = new Android.Content.Intent(this, typeof(EndOfRunActivity));
            this.StartActivity(intent);
        }

        #endregion

        /// <summary>
        /// The layout whose views InitComp looks up.
        /// </summary>
        protected override int LayoutResource => Resource.Layout.layout_loadconfiguration;
    }
}
