/*
 * Lets the user name a file and has the connected tool save its cycle logs through the shared
 * QxController. On create it fills the name box with a default built from the tool's model and
 * serial numbers. It then binds the controller to the serial port held in Constants and registers
 * itself as the controller's listener. Tapping save checks read/write permissions, and
 * SaveToolLogs shows a progress dialog, sets OperationStarted and passes the name to the
 * controller. The result comes back through listener callbacks: IsFileExists, OnResponse and
 * OnSaveToolCycleLogs clear OperationStarted and the dialog, and the success callback also runs a
 * media scan and shows the saved path.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MileLia.Droid.CustomDialogs;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Controller;
using MileLia.Droid.Utilities;
using MileLia.Model;
using Java.IO;
using Android.Media;
using Android.Views.InputMethods;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// The screen is locked to portrait, and listing Orientation in ConfigurationChanges tells
    /// Android not to recreate the activity when the orientation changes.
    /// </summary>
    [Activity(Label = "SaveToolLogsActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SaveToolLogsActivity : BaseActivity, View.IOnClickListener, Interface.IResponseListener, IAlertDialogListener
    {
        //Widgets
        private EditText EdtFileName;
        private Button BtnSaveFile;

        //Objects
        InputMethodManager InputMgr;
        private static readonly string TAG = typeof(SaveToolLogsActivity).FullName;
        /// <summary>
        /// Static, so it keeps the controller from an earlier instance; ConnectToTool only assigns
        /// it when a serial port is present.
        /// </summary>
        static QxController controller;
        private UsbSerialPort port;
        /// <summary>
        /// Blocks a second save while one is pending. SaveToolLogs sets it; IsFileExists(true),
        /// OnResponse with the not-connected message and OnSaveToolCycleLogs clear it.
        /// </summary>
        private bool OperationStarted = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Used by SaveToolLogs to hide the soft keyboard before a save starts.
            InputMgr = (InputMethodManager)GetSystemService(InputMethodService);

            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.title_activity_QR_Code));
            ShowBackButton();
            InitComp();

            // The default name is filled in before the controller is bound, so it depends only on
            // whatever tool info QxToolManager already holds.
            EdtFileName.Text = DefaultConfigFileName();
            ConnectToTool();
        }

        /// <summary>
        /// The controller is built with this activity and the port, and SetListener routes its
        /// callbacks here. The bottom bar reads "connected" only when both connection flags are
        /// true; a port with the tool not connected shows no message.
        /// </summary>
        private void ConnectToTool()
        {
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);

                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.tool_connected));
                }

            }
            else 
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.tool_not_connected));
            }
        }

        private void InitComp()
        {
            EdtFileName = FindViewById<EditText>(Resource.Id.edt_filename);
            BtnSaveFile = FindViewById<Button>(Resource.Id.btn_save);
            BtnSaveFile.SetOnClickListener(this);
        }

        /// <summary>
        /// Returns an empty string when ToolInfo is null, when either number is null, or when the
        /// model is shorter than 3 or the serial shorter than 5 characters. Otherwise it joins the
        /// first 3 model characters, the serial from index 5 onward, and today's date as two-digit
        /// month, day and year.
        /// </summary>
        private string DefaultConfigFileName()
        {
            String toolconfigname = "";
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                if (QxToolManager.GetInstance().ToolInfo.ToolModelNumber != null && QxToolManager.GetInstance().ToolInfo.ToolSerialNumber != null)
                {
                    if (QxToolManager.GetInstance().ToolInfo.ToolModelNumber.Length >= 3 && QxToolManager.GetInstance().ToolInfo.ToolSerialNumber.Length >= 5)
                    {
                        String ModelNumber = QxToolManager.GetInstance().ToolInfo.ToolModelNumber.Substring(0, 3);
                        String SerialNumber = QxToolManager.GetInstance().ToolInfo.ToolSerialNumber.Substring(5);
                        // Example: model "ABCDE" and serial "12345678" give "ABC-678-" plus the
                        // date; a serial of exactly 5 characters leaves an empty middle part, as
                        // in "ABC--" plus the date.
                        toolconfigname = ModelNumber + "-" + SerialNumber + "-" + DateTime.Now.ToString("MMddyy");
                    }
                    else
                    {
                        toolconfigname = "";
                    }

                }
                else
                {
                    toolconfigname = "";
                }
            }
            return toolconfigname;
        }
        /// <summary>
        /// Gets or sets the layout resource.
        /// </summary>
        /// <value>The layout resource.</value>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.SaveToolLogsLayout;
            }
        }

        /// <summary>
        /// When CheckReadWritePermissions returns false, nothing starts here;
        /// OnRequestPermissionsResult calls SaveToolLogs for request code 0 once both results are
        /// granted.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btn_save:
                    if (CheckReadWritePermissions())
                    {
                        SaveToolLogs();
                    }
                    break;
            }
        }

        /// <summary>
        /// Does nothing unless QxController.IsConnected and Constants.isToolConnected are both
        /// true. Any exception dismisses the dialog and shows its message in the bottom bar.
        /// </summary>
        private void SaveToolLogs()
        {
            try
            {
                if (QxController.IsConnected)
                {
                    if (Constants.isToolConnected)
                    {

                        InputMgr.HideSoftInputFromWindow(EdtFileName.WindowToken, 0);
                        bool CanStartOperation = false;
                        // A name that is empty or only whitespace is rejected and shows the
                        // empty-filename notice.
                        if (!string.IsNullOrWhiteSpace(EdtFileName.Text.ToString()) && EdtFileName.Text.ToString().Length > 0)
                        {
                            CanStartOperation = true;
                        }
                        else
                        {
                            CanStartOperation = false;
                        }

                        // Checked after the keyboard is hidden but before any dialog, so repeated
                        // taps while a save is pending send no second request.
                        if (OperationStarted)
                        {
                            return;
                        }
                        if (CanStartOperation)
                        {
                            EdtFileName.SetCursorVisible(false);
                            OperationStarted = true;
                            // Any earlier dialog is dismissed before the progress dialog is shown.
                            CustomAlertDialog.DismissDialog();
                            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.title_activity_QR_Code), Resources.GetString(Resource.String.saving_tool_logs), false, false, false, this, AlertDialogIdentifiers.SAVE_TOOL_LOGS_IN_PROGRESS);
                            // Returns before the save finishes; the outcome arrives later through
                            // IsFileExists, OnResponse or OnSaveToolCycleLogs.
                            controller.SaveToolLogs(EdtFileName.Text.ToString());
                        }
                        else
                        {
                            SetBottomBarNotifications(Resources.GetString(Resource.String.empty_filename));
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                CustomAlertDialog.DismissDialog();
                SetBottomBarNotifications(ex.Message);
            }
        }

        /// <summary>
        /// Only request code 0 is handled. The save runs only when the first two results are both
        /// granted; the denied branch takes no action.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == 0)
            {
                if (grantResults.Length > 0)
                {
                    if (grantResults[0] == Permission.Granted && grantResults[1] == Permission.Granted)
                    {
                        // Once both permissions are granted, the save goes through SaveToolLogs
                        // with its connection, name and in-progress checks.
                        SaveToolLogs();
                    }
                    else if (grantResults.Length > 0 && grantResults[0] == Permission.Denied)
                    {
                        if (grantResults[1] == Permission.Denied)
                        {
                            // Permission Denied
                        }

                    }
                }
            }
        }
        //Checks for the existing filename
        public void IsFileExists(bool FileExists)
        {
            // Runs on the UI thread because it touches views. Only a true result resets the state;
            // false leaves the save in progress.
            RunOnUiThread(() =>
            {
                if (FileExists)
                {
                    OperationStarted = false;
                    CustomAlertDialog.DismissDialog();
                    SetBottomBarNotifications(Resources.GetString(Resource.String.existing_filename));
                }
            });
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {

        }

        public void OnCancel()
        {

        }



        /// <summary>
        /// Every message is shown in the bottom bar. Only a case-insensitive match with the
        /// tool-not-connected text also closes the dialog, clears OperationStarted and empties the
        /// name.
        /// </summary>
        public void OnResponse(string message)
        {
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
                if (message.Equals(Resources.GetString(Resource.String.tool_not_connected), StringComparison.OrdinalIgnoreCase))
                {
                    CustomAlertDialog.DismissDialog();
                    OperationStarted = false;
                    EdtFileName.Text = "";

                }
            });

        }

        public void OnToolConnected(string message)
        {
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
            });
        }

        /// <summary>
        /// Deletes the EOR record through the application's DbManager; the screen itself is not
        /// updated.
        /// </summary>
        public void OnToolDisconnected()
        {
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
        }

        public void OnBackupCompleted(string message, string filename)
        {

        }

        public void OnLoadConfiguration(string message)
        {

        }

        public void OnRestoreCompleted(string message)
        {

        }

        public void OnSaveConfigurationCompleted(string message, string filename)
        {

        }

        public void RestoreValidationsHandler(string message)
        {

        }

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {

        }

        public void ValidateWritePermissionsInBackup()
        {

        }

        /// <summary>
        /// The path is rebuilt from QxToolManager's ToolCycleLogsFileName plus
        /// CYCLE_LOGS_FILE_FORMAT inside ToolCycleLogFilesDirectory. OperationStarted is cleared on
        /// the calling thread before the UI work is posted.
        /// </summary>
        public void OnSaveToolCycleLogs(string message)
        {
            String filename = QxToolManager.GetInstance().ToolCycleLogsFileName + Constants.CYCLE_LOGS_FILE_FORMAT;
            String ConfigFilePath = Constants.ToolCycleLogFilesDirectory + "/" + filename;
            // Only the displayed path is changed; for example "dir/sub/name.ext" is shown as
            // "dir>sub>name.ext". The scan below gets the original path.
            String SavedFilePath = ConfigFilePath.Replace('/', '>');
            // Asks the media scanner to index the new file, with no MIME types and no completion
            // callback.
            MediaScannerConnection.ScanFile(Android.App.Application.Context, new string[] { ConfigFilePath }, null, null);
            OperationStarted = false;

            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
                //Cleanup all the fields on Successful Operation
                EdtFileName.Text = "";
                EdtFileName.SetCursorVisible(true);
                CustomAlertDialog.DismissDialog();
                // The success dialog appends the display path to the operation message.
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.title_activity_QR_Code),Resources.GetString(Resource.String.tool_cycle_logs_operation_message1)+ SavedFilePath, false, false, true, this, AlertDialogIdentifiers.SAVE_TOOL_LOGS_SUCCESS);
            });

        }

        public void ToolInfo(System.Collections.Generic.List<ToolInformation> toolInfo)
        {

        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {

        }

    }
}
