/*
 * Lists the display firmware folders stored on the device, loads the chosen folder's hex file into
 * memory and, after the user confirms, uploads it to the connected tool. OnCreate reads the folder
 * list and takes the shared serial controller, and OnCreateView binds that list to the
 * RecyclerView. UploadSelectedFile takes a list position, records the relative path and the file
 * bytes in the path and content fields, and reveals the update button. Pressing that button opens
 * a confirmation dialog whose OK lands in OnOk. OnOk checks the tool's reported display and motor
 * versions against the selected path and starts one of three upload kinds on a background task.
 * Each upload kind first stores its firmware type in the "MyPref" preferences opened in OnStart,
 * and that stored value steers the next OnOk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using MileLia.Droid.Adapters;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Controller;
using MileLia.Model;
using static MileLia.Droid.Utilities.Constants;
using System.Threading.Tasks;
using MileLia.Droid.Interface;
using Hoho.Android.UsbSerial.Driver;
using MileLia.BusinessLogic;
using Debug = System.Diagnostics.Debug;

namespace MileLia.Droid.ViewController.Fragments
{
    public class FirmwareDisplayDownloadFragment : Fragment, View.IOnClickListener, INotifyFragmentChangeListner,
        MainActivity.IFragmentCommunicator, IPasscodeAlertDialogListener, IAlertDialogListener, ISwipeGestureListener,
        View.IOnTouchListener, IProgressDismissBarStatus
    {
        /// <summary>
        /// Set to false when the update button is pressed and back to true when the confirmation
        /// dialog is cancelled.
        /// </summary>
        public static bool IsFirstDownloadDisplay = true;
        public static int FirmwareUpdatedFile = 0;
        private BaseActivity mActivity;
        private TextView mceText;

        private FirmwareDisplayDownloadAdapter firmwareDownloadAdapter;
        RecyclerView.LayoutManager mLayoutManager;
        private RecyclerView lstFirmware;
        private List<FirmwareUpdateModel> filenames;
        /// <summary>
        /// Static, so a controller created here is shared with any other code that reads this
        /// field; it stays null when no serial port was available at OnCreate.
        /// </summary>
        public static QxController controller;
        /// <summary>
        /// Raw bytes of the selected hex file, or null when nothing is selected or the last read
        /// failed; UploadDisplaySoftwareToTool does nothing while it is null.
        /// </summary>
        private byte[] content;
        private Button btnDisableFirmware;
        UsbSerialPort port;
        private Button btnUpdateFirmware;
        /// <summary>
        /// Set by NewDisplaydetails, TempFileDetails or BootLoaderFileDetails just before an
        /// upload, and passed to both the firmware manager and the controller.
        /// </summary>
        FirmwareTypes firmwareType;
        private TextView mceCurrentVersion;
        public static bool isFirstTime = true;
        /// <summary>
        /// Relative path "&lt;folder&gt;/&lt;hex file&gt;" of the selected firmware, resolved later
        /// against DisplayFirmwareLocalPath; OnOk inspects its text to decide which upload is
        /// allowed.
        /// </summary>
        String path;
        string DisplayCurrentVersion;
        ISharedPreferencesEditor editor;
        ISharedPreferences pref;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Runs before the view exists, so filenames is ready when OnCreateView calls
            // SetListViewAdapter.
            FetchFilesFromStorage();

            port = Utilities.Constants.SerialPort;

            if (port != null)
            {
                // mActivity is assigned only in OnCreateView, after OnCreate, so the controller and
                // the listener get the fragment's Activity.
                controller = QxController.GetInstance(Activity, port);
                controller.SetListener(Activity);
            }

        }

        /// <summary>
        /// Builds filenames from the entries of the local display firmware directory, skipping any
        /// whose name contains "100". If the directory is missing, Java's ListFiles returns null,
        /// files.Length throws, and the catch shows the no-display-file error instead of a list.
        /// </summary>
        public void FetchFilesFromStorage()
        {
            try
            {
                filenames = new List<FirmwareUpdateModel>();
                var files = new Java.IO.File(Utilities.Constants.DisplayFirmwareLocalPath).ListFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    FirmwareUpdateModel info = new FirmwareUpdateModel();
                    if (!files[i].Name.Contains("100"))
                    {
                        info.Filename = files[i].Name;
                        var size = BytesToKilobytes(files[i].Length());
                        // For example, an entry of 2048 bytes becomes the text "2Kbs".
                        info.Size = size.ToString() + "Kbs";
                        filenames.Add(info);
                    }

                }
            }
            catch (Exception ex)
            {
                CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.Error), GetString(Resource.String.NoDisplayFileDownloaded), false, false, true, this, AlertDialogIdentifiers.ACTIVECONFIGURATIONDIALOG);
            }
        }

        /// <summary>
        /// The division is done on long values before the conversion to double, so the fraction is
        /// dropped: 1536 bytes gives 1, and anything under 1024 bytes gives 0.
        /// </summary>
        private double BytesToKilobytes(long bytes)
        {
            return bytes / 1024;
        }

        /// <summary>
        /// With an empty list no adapter is attached and the RecyclerView stays blank. Each call
        /// builds a fresh adapter over the current filenames, which is how OKing a BACKPRESSED
        /// dialog redraws the list.
        /// </summary>
        public void SetListViewAdapter()
        {
            if (filenames.Count > 0)
            {
                firmwareDownloadAdapter = new FirmwareDisplayDownloadAdapter(this, Activity, filenames);
                lstFirmware.SetAdapter(firmwareDownloadAdapter);
                firmwareDownloadAdapter.NotifyDataSetChanged();
            }
        }

        public void UploadSelectedFile(int position)
        {
            try
            {
                if (filenames[position].Filename.Equals("temp", StringComparison.OrdinalIgnoreCase))
                {
                    path = Path.Combine(filenames[position].Filename, "temp.hex");
                }
                else if (filenames[position].Filename.Equals("bootloader", StringComparison.OrdinalIgnoreCase))
                {
                    path = Path.Combine(filenames[position].Filename, "bootloader.hex");
                }
                else if (filenames[position].Filename.Equals("Display 2.1.1.0", StringComparison.OrdinalIgnoreCase))
                {
                    path = Path.Combine(filenames[position].Filename, "qx_display.hex");
                }
                else
                {
                    path = Path.Combine(filenames[position].Filename, "qx_irdisplay.hex");
                }

                var dir = new Java.IO.File(Utilities.Constants.DisplayFirmwareLocalPath).AbsolutePath;
                var filePath = Path.Combine(dir, path);
                // The update button only appears after the file has been read successfully. If
                // reading fails, the catch shows a warning instead, and content is cleared.
                content = File.ReadAllBytes(filePath);
                btnUpdateFirmware.Visibility = ViewStates.Visible;
                btnDisableFirmware.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                content = null;
                // Bootloader and temp folders get their own missing-file warning; all other
                // folders get the display-image warning. Both use BACKPRESSED, so OK dismisses the
                // dialog and rebuilds the list.
                if (filenames[position].Filename.Equals("bootloader", StringComparison.OrdinalIgnoreCase) || filenames[position].Filename.Equals("temp", StringComparison.OrdinalIgnoreCase))
                {
                    CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Warning), GetString(Resource.String.NoBootloaderFileDownloaded), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                }
                else
                {
                    CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Warning), GetString(Resource.String.NoDisplayImageFileDownloaded), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_firmware_display_download, container, false);
            // The cast fixes the host type: hosting this fragment in any activity other than
            // FirmwareDisplayActivity throws here.
            mActivity = (FirmwareDisplayActivity)Activity;
            InitComp(view);
            mLayoutManager = new Android.Support.V7.Widget.LinearLayoutManager(mActivity);
            lstFirmware.SetLayoutManager(mLayoutManager);
            SetListViewAdapter();

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // The preferences and editor are created only when OnCreateView has already set
            // mActivity; the three *Details methods and OnOk rely on them.
            if (mActivity != null)
            {
                pref = mActivity.GetSharedPreferences("MyPref", FileCreationMode.Private);
                editor = pref.Edit();
            }
        }
        /// <summary>
        /// Starts with the update button hidden and the disabled button shown, until
        /// UploadSelectedFile reads a file successfully. The current version line is filled only
        /// when the tool manager already holds tool information.
        /// </summary>
        private void InitComp(View view)
        {
            lstFirmware = view.FindViewById<RecyclerView>(Resource.Id.lstFirmware);
            btnUpdateFirmware = view.FindViewById<Button>(Resource.Id.btnUpdateFirmware);
            mceCurrentVersion = view.FindViewById<TextView>(Resource.Id.mceCurrentVersion);
            btnDisableFirmware = view.FindViewById<Button>(Resource.Id.btnDisableFirmware);
            mceText = view.FindViewById<TextView>(Resource.Id.mceText);
            btnUpdateFirmware.Visibility = ViewStates.Gone;
            btnDisableFirmware.Visibility = ViewStates.Visible;
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                mceText.Text = GetString(Resource.String.mceCurrentVersion);
                mceCurrentVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion;
            }
            btnUpdateFirmware.Click += UploadDisplayFile;

        }



        /// <summary>
        /// Closes any open dialog first so only the confirmation is showing. Its ETSMODE_SELECT
        /// identifier routes the OK to the upload branch of OnOk.
        /// </summary>
        private void UploadDisplayFile(object sender, EventArgs e)
        {
            CustomAlertDialog.DismissDialog();

            CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.Error), GetString(Resource.String.uploadNewDisplay), false, true, true, this, AlertDialogIdentifiers.ETSMODE_SELECT);
            IsFirstDownloadDisplay = false;

        }
        public void ShowProgressBarActivity()
        {
            Intent intent = new Intent(mActivity, typeof(ProgressBarActivity));
            StartActivity(intent);
        }
        /// <summary>
        /// Decodes the hex bytes as UTF-8 text for DisplayFirmwareManager, then sends the manager's
        /// image ID, page count and checksum to the controller together with the current
        /// firmwareType.
        /// </summary>
        public void UploadDisplaySoftwareToTool()
        {
            if (content != null)
            {
                DisplayFirmwareManager firmwareManager = new DisplayFirmwareManager(Encoding.UTF8.GetString(content), firmwareType);
                controller.UploadDisplaySoftware(firmwareManager.FlashImageIDData,
                    firmwareManager.FlashNoOfPages,
                    firmwareManager.DisplayFirmwareCheckSum, firmwareType);
            }

        }

        /// <summary>
        /// Each *Details method sets firmwareType, writes a four-byte BootloaderImageID into the
        /// shared constants and commits a type number to preferences: 3 here, 1 for temp, 2 for
        /// bootloader. OnOk reads this number on the next confirmation.
        /// </summary>
        private void NewDisplaydetails()
        {
            firmwareType = FirmwareTypes.Display;
            Utilities.Constants.BootloaderImageID = new byte[] { (byte)'5', (byte)'2', (byte)'3', (byte)'\x04' };
            editor.PutInt("firmwareType", 3);
            // Commit writes synchronously, which is acceptable here because these methods run
            // inside Task.Run rather than on the UI thread.
            editor.Commit();
        }

        private void TempFileDetails()
        {
            firmwareType = FirmwareTypes.Temp;
            Utilities.Constants.BootloaderImageID = new byte[] { (byte)'5', (byte)'2', (byte)'3', (byte)'\x04' };
            editor.PutInt("firmwareType", 1);
            editor.Commit();
        }

        private void BootLoaderFileDetails()
        {
            firmwareType = FirmwareTypes.BootLoader;
            Utilities.Constants.BootloaderImageID = new byte[] { (byte)'5', (byte)'2', (byte)'3', (byte)'\x06' };
            editor.PutInt("firmwareType", 2);
            editor.Commit();
        }

        /// <summary>
        /// Clears both requirement flags, then compares DisplayCurrentVersion with three version
        /// constants. The result is 1 when there is no current version, 2 when it is at or above
        /// NEWDISPLAY_VERSION, and 3 when it equals DL_TEMP_VERSION. The equality test runs last,
        /// so a version that matches both conditions ends at 3, with TempFile_required 1 and
        /// Bootloader_required 0. new Version throws on text that is not a dotted number.
        /// </summary>
        public int CheckDisplayVersion()
        {
            int retvalue = 1;
            Utilities.Constants.TempFile_required = 0;
            Utilities.Constants.Bootloader_required = 0;
            if (null != DisplayCurrentVersion)
            {
                Version PCversion = new Version(DisplayCurrentVersion);
                Version TempFile_version = new Version(DL_TEMP_VERSION);
                Version Bootloader_version = new Version(DL_Version);
                Version NewDisplay_version = new Version(NEWDISPLAY_VERSION);
                if (PCversion.CompareTo(NewDisplay_version) >= 0)
                {
                    retvalue = 2;
                    Utilities.Constants.Bootloader_required = 1;
                    Utilities.Constants.TempFile_required = 1;
                }
                if (PCversion.CompareTo(TempFile_version) == 0)
                {
                    retvalue = 3;
                    Utilities.Constants.Bootloader_required = 0;
                }
            }
            return retvalue;
        }

        public void OnClick(View v)
        {
        }

        /// <summary>
        /// Returning false leaves every touch unconsumed, so the views handle it normally.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return false;
        }

        public void DismissProgress(string msg)
        {

        }
        public void PassdataToToolSettings(string title, int position)
        {

        }
        /// <summary>
        /// BACKPRESSED closes the dialog and rebuilds the list, BOOTLOADER_FILE only closes it, and
        /// ETSMODE_SELECT, the update confirmation, decides whether and how to upload.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            switch (dialogEnum)
            {

                case AlertDialogIdentifiers.BACKPRESSED:

                    CustomAlertDialog.DismissDialog();
                    SetListViewAdapter();
                    break;
                case AlertDialogIdentifiers.BOOTLOADER_FILE:
                    CustomAlertDialog.DismissDialog();
                    break;
                case AlertDialogIdentifiers.ETSMODE_SELECT:

                    // This local copy is the preference value written by the last *Details call, 0
                    // if none was ever written; it hides the firmwareType field inside this case.
                    int firmwareType = pref.GetInt("firmwareType", 0);
                    if (QxController.IsConnected == true && QxToolManager.GetInstance().ToolInfo != null)
                    {
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("2"))
                        {
                            if (QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion.Equals("2.0.0.1"))
                            {
                                if (path.Contains("temp", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (content == null)
                                    {
                                        mActivity.RunOnUiThread(() =>
                                        {
                                            CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Error), GetString(Resource.String.NoBootloaderFileDownloaded), false, false, true, this, AlertDialogIdentifiers.TEMP_FILE);
                                        });

                                    }
                                    else
                                    {
                                        if (QxController.IsConnected == true)
                                        {
                                            Toast t = Toast.MakeText(mActivity, GetString(Resource.String.TryntoInstalltheSelectedSoftware), ToastLength.Long);
                                            t.Show();
                                            // The long toast is cancelled after 3000 ms, so it
                                            // disappears a little before Android's long duration
                                            // ends.
                                            new Handler().PostDelayed(new Java.Lang.Runnable(() =>
                                            {
                                                t.Cancel();
                                            }), 3000);
                                            mActivity.RunOnUiThread(() =>
                                            {
                                                ShowProgressBarActivity();
                                            });
                                            // The details call must run before the upload because
                                            // it sets the firmwareType that the upload passes on.
                                            // Both run off the UI thread while the progress
                                            // activity is shown.
                                            Task.Run(() =>
                                            {
                                                TempFileDetails();
                                                UploadDisplaySoftwareToTool();
                                            });
                                        }
                                        else
                                        {
                                            mActivity.RunOnUiThread(() =>
                                            {
                                                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Error), GetString(Resource.String.ToolCommunicationError), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                                            });
                                        }
                                    }
                                }
                                else
                                {
                                    mActivity.RunOnUiThread(() =>
                                    {
                                        CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Error), GetString(Resource.String.MotorSoftwareIslowerthanToolDisplaySWVersion) + QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion + GetString(Resource.String.SoftwareversionrequiredfortoolDisplaySWversion), false, false, true, this, AlertDialogIdentifiers.TEMP_FILE);
                                    });
                                }
                            }
                            else
                            {
                                mActivity.RunOnUiThread(() =>
                                {
                                    CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Error), GetString(Resource.String.MotorSoftwareIteTmpFileDwnldRequired) + QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion + GetString(Resource.String.SeriesmotortoinstallTempFile), false, false, true, this, AlertDialogIdentifiers.TEMP_FILE);
                                });
                            }
                        }
                        else if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.Equals("3.0.0.0") && firmwareType != 2)
                        {
                            if (!path.Contains("bootloader", StringComparison.OrdinalIgnoreCase))
                            {
                                Toast t = Toast.MakeText(mActivity, GetString(Resource.String.TryntoInstalltheSelectedSoftware), ToastLength.Long);
                                t.Show();
                                new Handler().PostDelayed(new Java.Lang.Runnable(() =>
                                {
                                    t.Cancel();
                                }), 3000);
                                mActivity.RunOnUiThread(() =>
                                {
                                    CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Error), GetString(Resource.String.AuxilaryDownloadBootloaderWarning), false, false, true, this, AlertDialogIdentifiers.BOOTLOADER_FILE);
                                });
                            }
                            else
                            {
                                if (path.Contains("bootloader", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (QxController.IsConnected == true)
                                    {
                                        mActivity.RunOnUiThread(() =>
                                        {
                                            ShowProgressBarActivity();
                                        });
                                        Task.Run(() =>
                                        {
                                            BootLoaderFileDetails();
                                            UploadDisplaySoftwareToTool();
                                        });

                                    }
                                    else
                                    {
                                        mActivity.RunOnUiThread(() =>
                                        {
                                            CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Error), GetString(Resource.String.ToolCommunicationError), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                                        });
                                    }
                                }
                            }
                        }

                        else
                        {
                            if (!path.Contains("Display 2.1.1.0", StringComparison.OrdinalIgnoreCase))
                            {
                                // GetDirectoryName returns the folder part of path, for example
                                // "temp" from "temp/temp.hex", so temp and bootloader selections
                                // are refused here with the bootloader-already-downloaded message.
                                if (!Path.GetDirectoryName(path).Equals("temp", StringComparison.OrdinalIgnoreCase) && !Path.GetDirectoryName(path).Equals("bootloader", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (QxController.IsConnected == true)
                                    {
                                        Toast t = Toast.MakeText(mActivity, GetString(Resource.String.TryntoInstalltheSelectedSoftware), ToastLength.Long);
                                        t.Show();
                                        new Handler().PostDelayed(new Java.Lang.Runnable(() =>
                                        {
                                            t.Cancel();
                                        }), 3000);
                                        mActivity.RunOnUiThread(() =>
                                        {
                                            ShowProgressBarActivity();
                                        });
                                        Task.Run(() =>
                                        {
                                            NewDisplaydetails();
                                            UploadDisplaySoftwareToTool();
                                        });

                                    }
                                    else
                                    {
                                        CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Error), GetString(Resource.String.ToolCommunicationError), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);

                                    }

                                }
                                else
                                {
                                    CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Error), GetString(Resource.String.BootloaderFileIsAlreadyDownloaded), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                                }
                            }
                            else
                            {
                                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Error), GetString(Resource.String.ImageFlashRevisionIdAlreadyDownloaded), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);

                            }
                        }
                    }
                    else
                    {
                        // Reached when the controller is not connected or the tool manager holds
                        // no tool information.
                        CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Error), GetString(Resource.String.ToolCommunicationError), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                    }
                    break;
            }
        }

        /// <summary>
        /// Undoes the flag change made by UploadDisplayFile when the confirmation dialog is
        /// dismissed without OK.
        /// </summary>
        public void OnCancel()
        {
            CustomAlertDialog.DismissDialog();
            IsFirstDownloadDisplay = true;
        }

        /// <summary>
        /// The members from here to the end satisfy the implemented interfaces and do nothing.
        /// </summary>
        public void OpenActivity()
        {
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
        }

        public void PassDataToFragment(string responseCode)
        {
        }

        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
        }

        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }

        public void EORData(EORModel eorInfo)
        {
        }
    }
}
