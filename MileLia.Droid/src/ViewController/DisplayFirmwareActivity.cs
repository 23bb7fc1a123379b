/*
 * Lets the user pick a firmware file and upload it over a serial port to a connected tool, either
 * as display firmware (when the "FirmwareUpdate" intent extra is 1) or as motor-controller (MCE)
 * firmware (any other value). The QxController singleton performs the upload and reports back
 * through this activity's listener methods: UpdateProgress drives the circular progress view,
 * UpdateUserMsg and OnToolDisconnected show dialogs, and NotifyEOR fills an end-of-run footer with
 * cycle results. For display firmware, CheckDisplayVersion and the static flags
 * Constants.Bootloader_required and Constants.TempFile_required decide whether the next file is
 * treated as a Temp, BootLoader or Display image. Those flags outlive this activity, and
 * UpdateProgress changes them when an upload reaches 100. A file pick fills both fileData and
 * contents, and the upload button does nothing until contents is non-empty.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using MileLia.BusinessLogic;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Utilities;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using static MileLia.Droid.CustomDialogs.CustomAlertDialog;
using static MileLia.Droid.Utilities.Constants;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Portrait-only screen that also acts as the controller's response, progress, end-of-run and
    /// alert-dialog listener, so most public methods here are callbacks invoked from the controller
    /// or dialogs rather than from this class.
    /// </summary>
    [Activity(Label = "DisplayFirmwareActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DisplayFirmwareActivity : BaseActivity, IResponseListener, IProgressBarStatus, IAlertDialogListener, IEORListener, ISwipeGestureListener
    {
        /// <summary>
        /// Swipe detector fed from OnTouchEvent, but only while the end-of-run footer is visible.
        /// </summary>
        private GestureDetector _detector = null;
        /// <summary>
        /// Static, so every instance of this activity shares the controller obtained in OnCreate;
        /// it stays null when no serial port was available.
        /// </summary>
        private static Controller.QxController controller = null;
        private UsbSerialPort port = null;
        private LinearLayout LlSelectFirmware;
        private TextView TvSelectedFileName, TvToolModelName;
        private Button BtnUploadFirmware;
        private ProgressBar circularbar;
        /// <summary>
        /// Display upload stage from CheckDisplayVersion or forced to 2: 1 selects a Temp image, 3
        /// a BootLoader image and 2 the Display image.
        /// </summary>
        private int versionUpdateResult;
        private EORModel eorInfo = null;
        /// <summary>
        /// Created in OnCreate on the UI thread and used only to post delayed dialog dismissals and
        /// the footer hide timer.
        /// </summary>
        private Handler handler = null;
        private TextView progressText = null;
        private string fileName = "";
        /// <summary>
        /// UTF-8 text of the last picked file; an empty or null value blocks UploadDisplayFirmware,
        /// and UpdateCompleteDisplayFirmware clears it before each new pick.
        /// </summary>
        private string contents = null;
        private TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        private LinearLayout EORCycleStatusLayout, FooterLayout;
        private RelativeLayout EORFooterLayout;
        private ImageView CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage;
        private ProgressBar EORGangCountProgressbarImage;
        private ImageView EORCloseImage;
        /// <summary>
        /// Display version read from the tool in InitComp and compared by CheckDisplayVersion;
        /// MCECurrentVersion is read there only in MCE mode.
        /// </summary>
        private string MCECurrentVersion, DisplayCurrentVersion = null;
        /// <summary>
        /// Raw bytes of the last picked file, used by the MCE path, which parses binary data
        /// instead of the decoded contents.
        /// </summary>
        FileData fileData = null;
        /// <summary>
        /// Image kind passed to DisplayFirmwareManager and the controller; UpdateProgress checks it
        /// at 100 to decide which stage flags to set.
        /// </summary>
        private Constants.FirmwareTypes firmwareType;
        /// <summary>
        /// 1 selects the display-firmware flow; any other value, including 0 when the extra is
        /// absent (Bundle.GetInt returns 0 for a missing key), selects the MCE flow.
        /// </summary>
        private int firmwaredata = 0;
        /// <summary>
        /// Elapsed-realtime stamp of the last accepted upload click, used to drop clicks that come
        /// within 900 ms of it.
        /// </summary>
        private long previousClickTime = 0;

        /// <summary>
        /// Hooks this activity into the controller only when Constants.SerialPort exists; otherwise
        /// it just shows the disconnected notice, and the later controller calls have no instance
        /// to use.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            SetToolbarTitle(this.Resources.GetString(Resource.String.strUpgradeFirmware));
            ShowBackButton();
            SwipeGestureListener swipeGestureListener = new SwipeGestureListener(this, this);
            this._detector = new GestureDetector(this, swipeGestureListener);
            handler = new Handler();
            // Read before InitComp, because InitComp picks which tool version to show and which
            // version checks to run based on this value.
            firmwaredata = this.Intent.Extras.GetInt("FirmwareUpdate");
            this.port = Constants.SerialPort;
            if (this.port != null)
            {
                // Registers this activity for responses, end-of-run notices and upload progress,
                // so the controller's callbacks land in the methods below.
                controller = Controller.QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.NotifyEOR(this);
                controller.SetProgressListener(this);
                // The connected notice needs both the controller's connection state and the global
                // tool flag; if either is false, no bottom-bar message is set on this path.
                if (Controller.QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(this.Resources.GetString(Resource.String.strToolConnected));
                }
            }
            else
            {
                SetBottomBarNotifications(this.Resources.GetString(Resource.String.strToolDisconnected));
            }
            ShowBackButton();
            SetToolbarTitle(this.Resources.GetString(Resource.String.strUpgradeFirmware));
            InitComp();
        }

        /// <summary>
        /// Binds the views, shows the current file name or a placeholder, and shows the tool's
        /// firmware version for the chosen mode prefixed with "V".
        /// </summary>
        private void InitComp()
        {
            LlSelectFirmware = FindViewById<LinearLayout>(Resource.Id.LlSelectFirmware);
            TvSelectedFileName = FindViewById<TextView>(Resource.Id.TvSelectedFileName);
            BtnUploadFirmware = FindViewById<Button>(Resource.Id.BtnUploadFirmware);
            TvToolModelName = FindViewById<TextView>(Resource.Id.TvToolModelName);
            circularbar = FindViewById<ProgressBar>(Resource.Id.circularProgressBar);
            progressText = FindViewById<TextView>(Resource.Id.progsresText);

            if (!string.IsNullOrEmpty(fileName))
            {
                this.TvSelectedFileName.Text = fileName;
            }
            else
            {
                this.TvSelectedFileName.Text = this.Resources.GetString(Resource.String.strSelectFromFile);
            }

            if (firmwaredata == 1)
            {
                if (Controller.QxToolManager.GetInstance().ToolInfo != null && Controller.QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null)
                {
                    this.TvToolModelName.Text = "V" + Controller.QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion;
                }

            }
            else
            {
                if (Controller.QxToolManager.GetInstance().ToolInfo != null && Controller.QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion != null)
                {
                    this.TvToolModelName.Text = "V" + Controller.QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion;
                }
            }

            // Tapping the file area starts the pick flow in OpenFileManager; the button starts the
            // upload in UploadDisplayFirmware.
            this.LlSelectFirmware.Click += this.OpenFileManager;
            this.BtnUploadFirmware.Click += this.UploadDisplayFirmware;

            if (Controller.QxToolManager.GetInstance().ToolInfo != null)
            {

                // A null version is stored as an empty string, so CheckDisplayVersion skips its
                // comparisons and returns 1.
                DisplayCurrentVersion = Controller.QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion ?? "";

                if (firmwaredata == 1)
                {
                    if ((DisplayCurrentVersion.Equals("2.0.0.0") || DisplayCurrentVersion.Equals("2.1.1.0") || DisplayCurrentVersion.Equals("3.0.0.0")) && Constants.Bootloader_required != 1)
                    {
                        Constants.Bootloader_required = 0;
                    }
                }
                else
                {
                    MCECurrentVersion = Controller.QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion ?? "";

                    if (MCECurrentVersion != null && MCECurrentVersion.Equals("0.0.0.0"))
                    {
                        CustomAlertDialog.ShowDialog(this, GetString(Resource.String.strConnectionError), GetString(Resource.String.strToolDisconnectedMessage), false, false, true, this,
                              AlertDialogIdentifiers.TOOL_DISCONNECTED);


                        handler.PostDelayed(new Java.Lang.Runnable(() =>
                        {
                            CustomAlertDialog.DismissDialog();
                        }), 30000);
                    }
                }
            }

            CycleStatusImage = FindViewById<ImageView>(Resource.Id.EORIcon);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.EORtorqueLimit);
            EORTorqueLimitImage = FindViewById<ImageView>(Resource.Id.EORTorqueLimitImage);
            EORGangCountProgressbarImage = FindViewById<ProgressBar>(Resource.Id.gangcount_progressbar);
            TxtGangCount = FindViewById<TextView>(Resource.Id.txt_gangcount);
            EORCloseImage = FindViewById<ImageView>(Resource.Id.eor_close_img);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.EORDegreesLimit);
            EORCycleStatusLayout = FindViewById<LinearLayout>(Resource.Id.eor_cyclestatus);
            FooterLayout = FindViewById<LinearLayout>(Resource.Id.footerlayout);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.eor_footer);
            EORAngleLimitImage = FindViewById<ImageView>(Resource.Id.EORDegreesLimitImage);

            this.EORCloseImage.Click += this.OnEORCloseIconClick;

        }
        /// <summary>
        /// Returns 1 by default, 2 when the display version is at or above NEWDISPLAY_VERSION, and
        /// 3 when it equals DL_TEMP_VERSION; the equality check runs second, so it overrides 2. It
        /// first clears both static flags and sets Bootloader_required and TempFile_required to 1
        /// only for result 2. An empty version leaves result 1 with both flags at 0, and a string
        /// that System.Version cannot parse makes its constructor throw.
        /// </summary>
        public int CheckDisplayVersion()
        {
            int result = 1;

            Constants.TempFile_required = 0;
            Constants.Bootloader_required = 0;

            if (!string.IsNullOrEmpty(DisplayCurrentVersion))
            {
                System.Version currentDisplayVersion = new Version(DisplayCurrentVersion);
                System.Version tempVersion = new System.Version(Constants.DL_TEMP_VERSION);
                System.Version tempUpdatedVersion = new System.Version(Constants.DL_Version);
                System.Version newDisplayVersion = new Version(Constants.NEWDISPLAY_VERSION);

                if (currentDisplayVersion.CompareTo(newDisplayVersion) >= 0)
                {
                    result = 2;
                    Constants.Bootloader_required = 1;
                    Constants.TempFile_required = 1;
                }
                if (currentDisplayVersion.CompareTo(tempVersion) == 0)
                {
                    result = 3;
                    Constants.Bootloader_required = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Controller progress callback, marshalled to the UI thread. The bar gets the truncated
        /// integer and the label the value rounded to two decimals, so 42.567 shows the bar at 42
        /// and the text "42.57%". Any value other than exactly 100 locks the button and shows the
        /// progress views.
        /// </summary>
        public void UpdateProgress(float value)
        {
            this.RunOnUiThread(() =>
            {
                circularbar.Progress = (int)value;
                var val = MathF.Round(value, 2);
                progressText.Text = val.ToString() + "%";

                // A finished Temp upload marks TempFile_required=1 and Bootloader_required=0,
                // which changes the path OpenFileManager takes on the next pick.
                if (value == 100 && firmwareType.Equals(Constants.FirmwareTypes.Temp))
                {
                    CustomAlertDialog.ShowDialog(this, this.GetString(Resource.String.strUploadCompleted), this.GetString(Resource.String.strDLTempUploadCompletedMessage), false, false, false, this,
                                 AlertDialogIdentifiers.RESTORE_SUCCESS);

                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                        CustomAlertDialog.DismissDialog();
                    }), 15000);

                    Constants.TempFile_required = 1;
                    Constants.Bootloader_required = 0;
                }
                else if (value == 100 && firmwareType.Equals(Constants.FirmwareTypes.BootLoader))
                {
                    CustomAlertDialog.ShowDialog(this, this.GetString(Resource.String.strUploadCompleted), this.GetString(Resource.String.strBootlaoderUploadCompletedMessage), false, false, false, this,
                               AlertDialogIdentifiers.RESTORE_SUCCESS);
                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                        CustomAlertDialog.DismissDialog();
                    }), 60000);
                    Constants.Bootloader_required = 1;

                }

                // On completion the progress views are hidden, the button is re-enabled and a
                // completion message for the current mode is shown, dismissed after 60 seconds for
                // MCE and 15 seconds for display.
                if (value == 100)
                {
                    this.RunOnUiThread(() =>
                    {
                        this.circularbar.Visibility = ViewStates.Gone;
                        this.progressText.Visibility = ViewStates.Gone;
                        this.BtnUploadFirmware.Enabled = true;


                        if (this.firmwaredata == 0)
                        {
                            CustomAlertDialog.ShowDialog(this, this.GetString(Resource.String.strUploadCompleted), this.GetString(Resource.String.strMCEUploadCompletedMessage), false, false, false, this,
                            AlertDialogIdentifiers.RESTORE_SUCCESS);

                            handler.PostDelayed(new Java.Lang.Runnable(() =>
                            {
                                CustomAlertDialog.DismissDialog();
                            }), 60000);
                        }
                        else
                        {
                            CustomAlertDialog.ShowDialog(this, this.GetString(Resource.String.strUploadCompleted), this.GetString(Resource.String.strDisplayUploadCompletedMessage), false, false, false, this,
                                          AlertDialogIdentifiers.RESTORE_SUCCESS);

                            handler.PostDelayed(new Java.Lang.Runnable(() =>
                            {
                                CustomAlertDialog.DismissDialog();
                            }), 15000);
                        }

                    });
                }
                else
                {
                    BtnUploadFirmware.Enabled = false;
                    circularbar.Visibility = ViewStates.Visible;
                    progressText.Visibility = ViewStates.Visible;
                }

            });
        }
        /// <summary>
        /// Ignores clicks within 900 ms of the last accepted one. For example, an accepted click at
        /// 1000 ms stores 1000, and a click at 1500 ms returns because 500 &lt; 900. Only a click
        /// with loaded contents updates the stamp. When the controller is not connected, nothing
        /// happens.
        /// </summary>
        private void UploadDisplayFirmware(object sender, EventArgs e)
        {
            if (SystemClock.ElapsedRealtime() - previousClickTime < 900)
            {
                return;
            }
            if (Controller.QxController.IsConnected)
            {
                this.circularbar.Visibility = ViewStates.Visible;
                this.progressText.Visibility = ViewStates.Visible;

                // When no file content is loaded, the progress views are hidden again and the
                // button stays enabled.
                if (!string.IsNullOrEmpty(contents))
                {
                    // The button is disabled before sending so a second upload cannot start;
                    // UpdateProgress at 100, OnOk for BACKUP_IN_PROGRESS and the MCE error path
                    // turn it back on.
                    BtnUploadFirmware.Enabled = false;
                    CustomAlertDialog.DismissDialog();
                    previousClickTime = SystemClock.ElapsedRealtime();
                    if (!string.IsNullOrEmpty(this.TvSelectedFileName.Text))
                    {
                        // Dispatches to the display or MCE upload based on the mode chosen from
                        // the intent extra.
                        if (firmwaredata == 1)
                        {
                            UploadDisplaySoftwareToTool();
                        }
                        else
                        {
                            UploadMCEFirmware();
                        }
                    }
                    else
                    {
                        this.RunOnUiThread(() =>
                        {
                            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.strWarning), GetString(Resource.String.strSelectFileForUpload), false, false, true, this,
                                  AlertDialogIdentifiers.TOOL_DISCONNECTED);
                        });
                    }

                }
                else
                {
                    this.circularbar.Visibility = ViewStates.Gone;
                    this.progressText.Visibility = ViewStates.Gone;
                }
            }


        }

        /// <summary>
        /// Opens the file picker after deciding which image kind the next file is. In MCE mode the
        /// picker just opens. In display mode a set Bootloader_required flag forces stage 2;
        /// otherwise CheckDisplayVersion decides. That also resets the flags, so the stage may
        /// differ from the one OpenFileManager saw.
        /// </summary>
        private void UpdateCompleteDisplayFirmware()
        {
            switch (firmwaredata)
            {
                case 0:
                    Task.Run(async () => { await FileManager(); });
                    break;
                case 1:
                    if (Constants.Bootloader_required == 1)
                    {
                        versionUpdateResult = 2;
                    }
                    else
                    {
                        versionUpdateResult = CheckDisplayVersion();
                    }

                    // Runs on a background task; each case clears contents first so the upload
                    // button stays inert until the new pick finishes, then starts the picker and
                    // records the image kind and the image ID bytes used for that stage.
                    Task.Run(() =>
                   {
                       switch (versionUpdateResult)
                       {
                           case 1:
                               contents = "";
                               Task.Run(async () => { await FileManager(); });

                               // Stage 1 uploads the Temp image.
                               firmwareType = Constants.FirmwareTypes.Temp;
                               Constants.BootloaderImageID = new byte[] { 53, 50, 51, 4 };

                               break;
                           case 3:
                               contents = "";
                               Task.Run(async () => { await FileManager(); });

                               // Stage 3 uploads the BootLoader image, with a different last image
                               // ID byte from stages 1 and 2.
                               firmwareType = Constants.FirmwareTypes.BootLoader;
                               Constants.BootloaderImageID = new byte[] { 53, 50, 51, 6 };
                               break;
                           case 2:
                               contents = "";
                               Task.Run(async () => { await FileManager(); });
                               // Stage 2 uploads the Display image.
                               firmwareType = Constants.FirmwareTypes.Display;
                               Constants.BootloaderImageID = new byte[] { 53, 50, 51, 4 };
                               break;

                       }
                   });
                    break;
            }
        }

        /// <summary>
        /// DisplayFirmwareManager parses the text file for the current firmwareType, and its image
        /// ID data, page count and checksum are handed to the controller, which reports progress
        /// back through UpdateProgress.
        /// </summary>
        public void UploadDisplaySoftwareToTool()
        {
            if (!string.IsNullOrEmpty(contents))
            {
                DisplayFirmwareManager displayFirmwareManager = new DisplayFirmwareManager(contents, firmwareType);
                controller.UploadDisplaySoftware(displayFirmwareManager.FlashImageIDData, displayFirmwareManager.FlashNoOfPages, displayFirmwareManager.DisplayFirmwareCheckSum, firmwareType);
            }
        }

        /// <summary>
        /// Dispatch for the OK button of dialogs raised by this activity. UPLOADHEXFILE continues
        /// the staged pick, and MCEUPDATED tells the controller to run the newly sent MCE image
        /// before closing.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            switch (dialogEnum)
            {
                case AlertDialogIdentifiers.TOOL_DISCONNECTED:
                    CustomAlertDialog.DismissDialog();
                    break;
                case AlertDialogIdentifiers.BACKUP_IN_PROGRESS:
                    CustomAlertDialog.DismissDialog();
                    this.BtnUploadFirmware.Enabled = true;
                    this.circularbar.Visibility = ViewStates.Gone;
                    this.progressText.Visibility = ViewStates.Gone;
                    break;
                case AlertDialogIdentifiers.UPLOADHEXFILE:
                    UpdateCompleteDisplayFirmware();
                    break;
                case AlertDialogIdentifiers.MCEUPDATED:
                    controller.ExcuteMCEFirmware();
                    CustomAlertDialog.DismissDialog();
                    break;
                default:
                    CustomAlertDialog.DismissDialog();
                    break;
            }
        }

        /// <summary>
        /// Entry point of the pick flow. In display mode with a live connection it may first show a
        /// warning whose OK continues in UpdateCompleteDisplayFirmware through OnOk. In MCE mode,
        /// or without a connection, it opens the picker directly and leaves firmwareType unchanged.
        /// </summary>
        private void OpenFileManager(object sender, EventArgs e)
        {
            if (Controller.QxController.IsConnected)
            {
                if (firmwaredata == 1)
                {
                    // The stage is recomputed only while neither flag is set; after a Temp or
                    // BootLoader upload has set a flag, the previous versionUpdateResult is reused
                    // for the checks below.
                    if (Constants.Bootloader_required != 1 && Constants.TempFile_required != 1)
                    {
                        versionUpdateResult = CheckDisplayVersion();
                    }
                    //File validation to check display version
                    if (versionUpdateResult == 1 && Constants.TempFile_required == 0)
                    {
                        this.RunOnUiThread(() =>
                        {
                            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.strWarning), GetString(Resource.String.strBLPartNAmePopup), false, false, true, this,
                                  AlertDialogIdentifiers.UPLOADHEXFILE);
                        });
                    }
                    else if (versionUpdateResult == 3 && Constants.Bootloader_required == 0)
                    {
                        this.RunOnUiThread(() =>
                        {
                            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.strWarning), GetString(Resource.String.strBLFlashPartNowFailedAlert), false, false, true, this,
                                 AlertDialogIdentifiers.UPLOADHEXFILE);

                        });
                    }
                    else
                    {
                        UpdateCompleteDisplayFirmware();
                    }
                }
                else
                {
                    Task.Run(async () => { await FileManager(); });
                }
            }
            else
            {
                Task.Run(async () => { await FileManager(); });
            }
        }

        /// <summary>
        /// Callers start this on a background task, so the label update is posted to the UI thread.
        /// A cancelled pick returns early and keeps the previous file state. fileName is set before
        /// contents, and contents becomes non-empty last, which is what enables an upload.
        /// Exceptions from picking or decoding are only written to the console, and contents may
        /// keep an empty value set by UpdateCompleteDisplayFirmware.
        /// </summary>
        public async Task FileManager()
        {
            try
            {
                fileData = await CrossFilePicker.Current.PickFile(null);
                if (fileData == null)
                {
                    return; // user canceled file picking
                }
                fileName = fileData.FileName;

                this.RunOnUiThread(() =>
                {
                    this.TvSelectedFileName.Text = fileName;
                });

                contents = System.Text.Encoding.UTF8.GetString(fileData.DataArray);
                System.Console.WriteLine(
                    "File name chosen: " + fileName);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception choosing file: " + e.ToString());
            }

        }

        /// <summary>
        /// For Restore Backup config data
        /// </summary>
        /// <param name="FileExists"></param>
        public void IsFileExists(bool FileExists)
        {
        }

        /// <summary>
        /// The IResponseListener callbacks below that have empty bodies are not used by this
        /// screen; only OnToolDisconnected does work.
        /// </summary>
        public void OnBackupCompleted(string message, string filename)
        {
        }

        public void OnLoadConfiguration(string message)
        {
        }

        //To Receiver Response.
        public void OnResponse(string message)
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
        /// Deletes the stored end-of-run record, hides the progress views and shows a disconnect
        /// dialog that closes itself after 30 seconds; the upload button is left in its current
        /// state.
        /// </summary>
        public void OnToolDisconnected()
        {

            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
            this.circularbar.Visibility = ViewStates.Gone;
            this.progressText.Visibility = ViewStates.Gone;
            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.strToolDisconnectedTitle), GetString(Resource.String.strToolDisconnectedAlert), false, false, true, this,
                                 AlertDialogIdentifiers.TOOL_DISCONNECTED);

            handler.PostDelayed(new Java.Lang.Runnable(() =>
            {
                CustomAlertDialog.DismissDialog();
            }), 30000);


        }
        /// <summary>
        /// This uses fileData from the last pick. Any exception while parsing or sending is caught
        /// here, so nothing is uploaded, the upload controls are reset and the error is shown.
        /// </summary>
        public void UploadMCEFirmware()
        {
            try
            {
                MCEFileDownload mceFileDownload = new MCEFileDownload();

                mceFileDownload.ParseMCEFile(fileData.DataArray);

                //get payload
                mceFileDownload.GetTextDataPayload();


                //get firmare image
                var firmwareImage = mceFileDownload.GetFirmwareImage();

                // The 16-bit image checksum is split low byte first, so 0x1234 becomes { 0x34,
                // 0x12 }.
                byte[] checkSum = new byte[2];

                //get image checksum
                ushort imageChecksumVal = mceFileDownload.GetImageChecksum();
                checkSum[0] = ((byte)(imageChecksumVal & 0xFF));
                checkSum[1] = ((byte)((imageChecksumVal >> 8) & 0xFF));


                //get image size
                ushort imageSize = mceFileDownload.GetImageSize();

                // The controller gets the image bytes, its size and the two checksum bytes, and
                // reports progress back through UpdateProgress.
                controller.UploadMCESoftware(firmwareImage, imageSize, checkSum, Constants.FirmwareTypes.MCE);
            }
            catch (Exception ex)
            {
                // Posted to the UI thread because this method can be reached from the upload click
                // and then fails with the parser's message; the controls return to the idle state
                // so another file can be tried.
                this.RunOnUiThread(() =>
                {
                    this.BtnUploadFirmware.Enabled = true;
                    this.circularbar.Visibility = ViewStates.Gone;
                    this.progressText.Visibility = ViewStates.Gone;
                    CustomAlertDialog.ShowDialog(this, GetString(Resource.String.strWarning), ex.Message, false, false, true, this,
                          AlertDialogIdentifiers.TOOL_DISCONNECTED);
                });
            }

        }

        public void RestoreValidationsHandler(string message)
        {

        }

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {

        }

        public void ToolInfo(List<ToolInformation> toolInfo)
        {

        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {

        }

        public void ValidateWritePermissionsInBackup()
        {

        }

        /// <summary>
        /// Cancel the alert dialog
        /// </summary>
        public void OnCancel()
        {
            // Cancelling any of this activity's dialogs closes the whole screen.
            this.Finish();

        }

        /// <summary>
        /// Marks torque below its low limit: the text and icon get the low-limit color and the
        /// warning icon. The icon is hidden while its drawable and tint change, then shown again.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            //TorqueLimit                
            this.TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            this.EORTorqueLimitImage.Visibility = ViewStates.Gone;
            this.EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_warning1);
            this.EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            this.EORTorqueLimitImage.Alpha = 100f;
            this.EORTorqueLimitImage.Visibility = ViewStates.Visible;

        }
        /// <summary>
        /// Marks torque above its high limit with the high-limit color and the priority icon.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            this.TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            this.EORTorqueLimitImage.Visibility = ViewStates.Gone;
            this.EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_priority_high);
            this.EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            this.EORTorqueLimitImage.Alpha = 100f;
            this.EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Angle counterpart of the torque low-limit marker, using the same color and icon.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            //AngleLimit                
            this.TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            this.EORAngleLimitImage.Visibility = ViewStates.Gone;
            this.EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_warning1);
            this.EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            this.EORAngleLimitImage.Alpha = 100f;
            this.EORAngleLimitImage.Visibility = ViewStates.Visible;

        }
        /// <summary>
        /// Angle counterpart of the torque high-limit marker.
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            this.TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            this.EORAngleLimitImage.Visibility = ViewStates.Gone;
            this.EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_priority_high);
            this.EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            this.EORAngleLimitImage.Alpha = 100f;
            this.EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Red status background with the error icon; UpdateEORUI calls it when the fault-code
        /// check fails.
        /// </summary>
        private void FailedCycle()
        {
            this.EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_cyclestatus_bg_red);
            CycleStatusImage.Visibility = ViewStates.Gone;
            this.CycleStatusImage.SetImageResource(Resource.Drawable.ic_error);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Torque within limits: white text and no limit icon.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }
        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            this.CycleStatusImage.SetImageResource(Resource.Drawable.ic_check);
            CycleStatusImage.Visibility = ViewStates.Visible;
            this.EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_cyclestatus_bg_green);
        }
        /// <summary>
        /// Angle within limits; it also sets the green background, which the fault-code result in
        /// UpdateEORUI then overwrites.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_cyclestatus_bg_green);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Close icon on the end-of-run footer: hides it and restores the normal footer.
        /// </summary>
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            this.EORFooterLayout.Visibility = ViewStates.Gone;
            this.FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Sets the gang-count bar's maximum before its progress, posted to the UI thread; for
        /// example, 3 of 5 shows a bar at 3 with maximum 5.
        /// </summary>
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {

            this.RunOnUiThread(() =>
            {
                EORGangCountProgressbarImage.Max = totalGangCount;
                EORGangCountProgressbarImage.Progress = currentGangCount;
            });

        }
        /// <summary>
        /// Fills the end-of-run footer from one cycle record. Torque arrives in Nm and is shown in
        /// the selected unit, while the angle is shown as received. Limit colors are applied first,
        /// then the cycle background from the fault codes. Gang count is shown only when a total
        /// exists.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            this.EORGangCountProgressbarImage.Visibility = ViewStates.Gone;

            //Angle

            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();


            //Torque
            Util.TorqueUnits toolTorqueUnits = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());

            // Peak torque arrives in Nm and is converted to the unit the user selected
            // before it is rounded to two decimals.
            float torqueDisplayValue = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, toolTorqueUnits);

            TxtEORTorqueLimit.Text = MathF.Round(torqueDisplayValue, 2) + " " + Util.UpdateUnit(toolTorqueUnits.ToString());

            // Combined cases are handled first because each pair of markers is applied together.
            // For example, with angle limits 10 and 90 and a peak of 95, and torque limits 2 and 5
            // and a peak of 1, the fourth branch marks angle-high and torque-low. The angle high
            // limit uses >= but the torque high limit uses >, so an angle equal to its high limit
            // counts as high.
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
                // When only one value is out of range, or neither, each is checked on its own
                // below.
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }


            // Fault codes decide the overall pass or fail background, independent of the limit
            // checks above.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }

            // A total of 0 means no gang counting, so the text is cleared and the bar stays hidden
            // from the start of this method.
            if (eorData.CL_Total_GangCount != 0)
            {
                this.EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                this.TxtGangCount.Text = eorData.CL_Gang_Count + "/" + eorData.CL_Total_GangCount;
            }
            else
            {
                this.TxtGangCount.Text = string.Empty;
            }
        }
        /// <summary>
        /// Below the low limit is low, at or above the high limit is high, otherwise within range.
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
        /// Below the low limit is low, strictly above the high limit is high, otherwise within
        /// range.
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
        /// Controller end-of-run callback. It stores the record, then on the UI thread swaps in the
        /// end-of-run footer if it is not already shown and refreshes it. Each call posts its own
        /// 4-second timer that restores the normal footer if the end-of-run footer is still
        /// visible.
        /// </summary>
        public void NotifyEOR(EORModel eorData)
        {
            this.eorInfo = new EORModel();
            this.eorInfo = eorData;
            this.RunOnUiThread(() =>
            {
                //Footer eor layout will be shown only when a cycle is completed.
                if (eorInfo != null)
                {
                    // The footers are swapped only when needed, so a second cycle arriving while
                    // the footer is shown just refreshes its contents.
                    if (!this.EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }

                    UpdateEORUI(eorInfo);

                }

                //After 4000ms the EOR footer is hidden and the footer layout is shown again.
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    if (this.EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        this.FooterLayout.Visibility = ViewStates.Visible;
                        this.EORFooterLayout.Visibility = ViewStates.Gone;
                    }
                }), 4000);
            });
        }

        /// <summary>
        /// Controller message callback. In MCE mode the dialog uses MCEUPDATED, so its OK runs the
        /// new MCE firmware, and it closes itself after 50 seconds. In display mode it is a plain
        /// notice that closes after 30 seconds.
        /// </summary>
        public void UpdateUserMsg(string msg)
        {
            this.RunOnUiThread(() =>
            {
                if (firmwaredata == 0)
                {
                    CustomAlertDialog.ShowDialog(this, this.GetString(Resource.String.strConnectionError), msg, false, false, true, this,
                                          AlertDialogIdentifiers.MCEUPDATED);

                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                        CustomAlertDialog.DismissDialog();
                    }), 50000);
                }
                else
                {
                    CustomAlertDialog.ShowDialog(this, this.GetString(Resource.String.strConnectionError), msg, false, false, true, this,
                                      AlertDialogIdentifiers.TOOL_DISCONNECTED);

                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                        CustomAlertDialog.DismissDialog();
                    }), 30000);
                }
            });

        }

        /// <summary>
        /// Swipes are detected only while the end-of-run footer is visible; the base handler's
        /// result is returned in every case.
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
        /// Opens the end-of-run screen.
        /// </summary>
        public void OpenActivity()
        {
            var intent = new Android.Content.Intent(this, typeof(EndOfRunActivity));
            this.StartActivity(intent);
        }

        public void UpdateToolResponseMsg(string msg)
        {
        }

        /// <summary>
        /// Layout resource for this screen; the view IDs looked up in InitComp come from it.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.activity_display_firmware;
            }
        }

    }
}
