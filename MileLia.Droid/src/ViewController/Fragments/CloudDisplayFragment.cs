/*
 * Lists display firmware packages from a cloud service and downloads each package's files into
 * folders under Constants.DisplayFirmwareCloudPath. It reads the hex file of a selected package
 * into memory and, after the user confirms, uploads it to the connected tool through the shared
 * QxController on a background task. The static Displayfilenames and DisplayList lists are shared
 * by the fetch, download and select steps, and the adapter and download code refer to entries by
 * position. UploadSelectedFile sets the path and content fields, which OnOk and
 * UploadDisplaySoftwareToTool then read, and the stored "firmwareType" preference links the
 * *Details helpers to later OnOk checks. The order of calls matters: OnCreateView sets mActivity
 * and the views, OnStart builds the preferences from mActivity, and OnResume starts the cloud
 * fetch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using Java.IO;
using Java.Net;
using MileLia.BusinessLogic;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using static MileLia.Droid.Utilities.Constants;
using MileLia.Model;
using static MileLia.Model.ArticleModel;
using MileLia.Services;
using static Android.Support.V7.Widget.RecyclerView;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.ViewController.Fragments
{
    public class CloudDisplayFragment : Android.Support.V4.App.Fragment, Android.Views.View.IOnClickListener, INotifyFragmentChangeListner, MainActivity.IFragmentCommunicator, IPasscodeAlertDialogListener, IAlertDialogListener, IProgressDismissBarStatus
    {

        /// <summary>
        /// Static, so entries outlive the fragment. FetchFilesFromCloud adds an entry only when no
        /// entry already has the same Filename, so repeated fetches do not duplicate rows.
        /// </summary>
        public static List<FirmwareUpdateModel> Displayfilenames = new List<FirmwareUpdateModel>();
        /// <summary>
        /// Static list of cloud articles, replaced on each fetch; DownloadFile reads the article id
        /// and name from it by the same position that it uses for Displayfilenames.
        /// </summary>
        public static List<Model.FirmwareModel.Article> DisplayList = new List<Model.FirmwareModel.Article>();
        BaseActivity mActivity;
        private FirmwareDisplayDownloadAdapter firmwareDownloadAdapter;
        private RecyclerView.LayoutManager mLayoutManager;
        private RecyclerView lstFirmware;
        public static QxController controller;
        /// <summary>
        /// Raw bytes of the selected hex file, set by UploadSelectedFile and set to null when
        /// reading fails; UploadDisplaySoftwareToTool does nothing while it is null.
        /// </summary>
        byte[] content;
        UsbSerialPort port;
        private Button btnUpdateFirmware;
        private TextView mceCurrentVersion;
        object bootloaderId;
        private ISharedPreferencesEditor editor;
        private ISharedPreferences pref;
        List<UserDataModel> userdata;
        private TextView mceText;
        /// <summary>
        /// Static flag that allows OnResume to fetch from the cloud only once, until OnCancel sets
        /// it back to true.
        /// </summary>
        public static bool IsfirstCloudUpdate = true;
        /// <summary>
        /// Set by one of the *Details helpers just before an upload and passed both to
        /// DisplayFirmwareManager and to the controller.
        /// </summary>
        FirmwareTypes firmwareType;
        private Button btnDisableFirmware;
        /// <summary>
        /// Relative path inside the cloud folder, for example "temp/temp.hex", built by
        /// UploadSelectedFile; OnOk tests its text to decide which upload branch applies.
        /// </summary>
        private string path;
        public override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            port = Constants.SerialPort;
            if (port != null)
            {
                // The controller is static and shared across instances. It is created only when a
                // serial port already exists, so without a port it keeps its previous value or
                // stays null. mActivity is assigned only in OnCreateView, so the fragment's
                // Activity is passed.
                controller = QxController.GetInstance(Activity, port);
                controller.SetListener(Activity);
            }
        }
        public override async void OnResume()
        {
            base.OnResume();
            // Any exception during loading or fetching is swallowed, so a failure here leaves the
            // screen without data and shows no message.
            try
            {
                if (userdata != null && userdata.Count > 0)
                {
                    // Clears the previous list before reloading user records from the local
                    // database.
                    userdata.Clear();
                }
                userdata = MileLiaApplication.Instance.DbManager.ListUserData();
                // A cloud fetch happens only when a stored user exists, the first record is marked
                // logged in, and no fetch has run yet; the flag is cleared only after the fetch
                // finishes.
                if (userdata.Count > 0 && IsfirstCloudUpdate == true && userdata != null && userdata[0].isLoggedIn == true)
                {
                    await FetchFilesFromCloud();
                    IsfirstCloudUpdate = false;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Hides the active update button and shows the disabled one, the same toggle DownloadFile
        /// makes after a download, so an upload needs a file to be selected again.
        /// </summary>
        public void DisableUpdateButton()
        {
            btnUpdateFirmware.Visibility = ViewStates.Gone;
            btnDisableFirmware.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Fetches the article list, records package names and local folders, and binds the list.
        /// When FirmwareDisplayActivity.isDisplayClickFirstTime is false, it skips the network call
        /// and only rebinds the static list it already holds.
        /// </summary>
        public async Task FetchFilesFromCloud()
        {
            try
            {
                ServiceRequest s = new ServiceRequest();
                if (s.IsInternetAvailable())
                {
                    // A sync dialog stays open while the article list downloads and is dismissed
                    // after the loop ends; the later DismissDialog calls run only if the loop
                    // finishes without an exception.
                    if (FirmwareDisplayActivity.isDisplayClickFirstTime == true)
                    {
                        CustomAlertDialog.ShowDialog(this.Context, this.GetString(Resource.String.title_sync), this.GetString(Resource.String.txt_AppSync), false, false, false, this, AlertDialogIdentifiers.BACKPRESSED);
                        DisplayList = new List<Model.FirmwareModel.Article>();
                        DisplayList = await s.FirmwareDisplayData();
                        int n = 0;
                        foreach (var a in DisplayList)
                        {
                            FirmwareUpdateModel firmwareUpdateModel = new FirmwareUpdateModel();
                            // The local folder uses the article name. A folder is created only
                            // when it resolves inside the cloud folder.
                            var path = System.IO.Path.Combine(new Java.IO.File(Constants.DisplayFirmwareCloudPath).AbsolutePath, a.name);
                            // Articles whose name contains "100." get no list row and no folder,
                            // though they stay in DisplayList.
                            if (a.name.Contains("100.") != true)
                            {
                                firmwareUpdateModel.Filename = a.name;
                                if (Displayfilenames.Any(f => f.Filename.Equals(firmwareUpdateModel.Filename)) == false)
                                {
                                    Displayfilenames.Add(firmwareUpdateModel);
                                }
                                // Folder creation is skipped when the folder already exists or the
                                // combined path lands outside the cloud folder, for example when
                                // the name contains "..".
                                if (Directory.Exists(path) != true && IsWithinFolder(new Java.IO.File(Constants.DisplayFirmwareCloudPath).AbsolutePath, path))
                                {
                                    Directory.CreateDirectory(path);
                                }
                            }
                            n = n + 1;
                        }
                        CustomAlertDialog.DismissDialog();
                    }
                    // Runs whether or not a fetch took place, so the static list is rebound each
                    // time while the device is online.
                    SetListViewAdapter();
                }
                else
                {
                    // When offline, shows a connection dialog with BACKUP_IN_PROGRESS, which OnOk
                    // has no case for, so confirming it has no effect here.
                    CustomAlertDialog.ShowDialog(this.Context, this.Resources.GetString(Resource.String.err_connection_title), this.Resources.GetString(Resource.String.err_check_your_internet), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

                }
            }
            catch (Exception e)
            {
                // Any failure in the fetch, including a null article name, ends here; the sync
                // dialog is replaced by a generic error dialog.
                CustomAlertDialog.ShowDialog(this.Context, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_somthing_wrong), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
            }
        }
        private double BytesToKilobytes(long bytes)
        {
            return bytes / 1024;
        }

        /// <summary>
        /// Checks that candidate resolves inside folder. Both paths are made absolute and given a
        /// trailing separator, so "/sdcard/Cloud/Display 3" matches root "/sdcard/Cloud/",
        /// "/sdcard/Cloud/../x" resolves to "/sdcard/x/" and fails, and "/sdcard/CloudX" fails
        /// because the separator follows the root. A candidate equal to the folder itself passes,
        /// and an empty folder falls back to the current directory.
        /// </summary>
        private static bool IsWithinFolder(string folder, string candidate)
        {
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath(candidate) + System.IO.Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Builds a new adapter over the static list each time and gives it this fragment and
        /// mActivity. An empty list shows a "no data" dialog in place of a list.
        /// </summary>
        public void SetListViewAdapter()
        {
            if (Displayfilenames.Count > 0)
            {
                firmwareDownloadAdapter = new FirmwareDisplayDownloadAdapter(this, mActivity, Displayfilenames);
                lstFirmware.SetAdapter(firmwareDownloadAdapter);
                firmwareDownloadAdapter.NotifyDataSetChanged();
            }
            else
            {
                CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_sorry), this.GetString(Resource.String.error_noData), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
            }
        }
        /// <summary>
        /// Downloads every attachment of the article at position into a folder named after the
        /// article and marks that row as downloaded. Any failure, including a path outside the
        /// cloud folder, dismisses the progress dialog, clears the downloaded flag and rebinds the
        /// list.
        /// </summary>
        public async Task DownloadFile(int position)
        {
            try

            {
                ServiceRequest serviceRequest = new ServiceRequest();
                if (serviceRequest.IsInternetAvailable())
                {
                    CustomAlertDialog.ShowDialog(this.Context, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_UpdateData), false, false, false, this, AlertDialogIdentifiers.BACKPRESSED);
                    // The position from the list row indexes DisplayList here, and
                    // Displayfilenames further below.
                    List<ArticleAttachment> article = await serviceRequest.ArticleData(DisplayList[position].id);
                    FirmwareUpdateModel firmwareUpdateModel = new FirmwareUpdateModel();
                    foreach (var Aticle in article)
                    {
                        String url = Aticle.content_url;
                        var path = System.IO.Path.Combine(new Java.IO.File(Constants.DisplayFirmwareCloudPath).AbsolutePath, DisplayList[position].name);
                        // Each attachment is written as a file named by its display_file_name
                        // inside the article folder, so an attachment with the same name as an
                        // earlier one overwrites it.
                        path = System.IO.Path.Combine(path + "/", Aticle.display_file_name);
                        // Throwing here sends control to the catch block, which marks the row as
                        // not downloaded.
                        if (!IsWithinFolder(new Java.IO.File(Constants.DisplayFirmwareCloudPath).AbsolutePath, path))
                        {
                            throw new System.IO.IOException("Invalid firmware file location.");
                        }
                        Java.Net.URL uRL = new Java.Net.URL(url);
                        byte[] arrayOfByte = await serviceRequest.Downloadfile(url);
                        // Size uses integer division, so 2560 bytes gives "2Kbs"; with several
                        // attachments, the size of the last one stays.
                        Displayfilenames[position].Size = (arrayOfByte.Length/1024).ToString() + "Kbs";
                       
                        System.IO.File.WriteAllBytes(path, arrayOfByte);
                    }
                    CustomAlertDialog.DismissDialog();
                    Displayfilenames[position].isDownloaded = true;
                    // SetListViewAdapter builds a fresh adapter, so this notify call acts on the
                    // new adapter; if the list is empty, the no-data dialog shows in place of a
                    // bound list.
                    SetListViewAdapter();
                    firmwareDownloadAdapter.NotifyDataSetChanged();
                    btnUpdateFirmware.Visibility = ViewStates.Gone;
                    btnDisableFirmware.Visibility = ViewStates.Visible;
                }
                else
                {
                    CustomAlertDialog.ShowDialog(this.Context, this.Resources.GetString(Resource.String.err_connection_title), this.Resources.GetString(Resource.String.err_check_your_internet), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

                }
            }
            catch (System.Exception e)
            {
                CustomAlertDialog.DismissDialog();
                Displayfilenames[position].isDownloaded = false;
                SetListViewAdapter();
            }
        }
        public void UploadSelectedFile(int position)
        {
            try
            {
                
                if (Displayfilenames[position].Filename.Equals("temp", StringComparison.OrdinalIgnoreCase))
                {

                    path = System.IO.Path.Combine(Displayfilenames[position].Filename, "temp.hex");

                }
                else if (Displayfilenames[position].Filename.Equals("bootloader", StringComparison.OrdinalIgnoreCase))
                {
                    path = System.IO.Path.Combine(Displayfilenames[position].Filename, "bootloader.hex");


                }
                else if (Displayfilenames[position].Filename.Equals("Display 2.1.1.0", StringComparison.OrdinalIgnoreCase))
                {
                    path = System.IO.Path.Combine(Displayfilenames[position].Filename, "qx_display.hex");

                }
                else
                {
                    path = System.IO.Path.Combine(Displayfilenames[position].Filename, "qx_irdisplay.hex");

                }
                Java.IO.File file = new Java.IO.File(Constants.DisplayFirmwareCloudPath);
                string filepath = file.AbsolutePath;
                string Path = System.IO.Path.Combine(filepath, path);
                // Throws if the package was not downloaded or the file is missing. The catch then
                // sets content to null and keeps the update button in its current state.
                content = System.IO.File.ReadAllBytes(Path);
                // The active update button is shown only after a file has been read.
                btnUpdateFirmware.Visibility = ViewStates.Visible;
                btnDisableFirmware.Visibility = ViewStates.Gone;

            }
            catch (System.Exception s)
            {
                content = null;
                CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_sorry), this.GetString(Resource.String.error_notSelected), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);

            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            var fragmentView = inflater.Inflate(Resource.Layout.firmware_download, container, false);
            // The cast ties this fragment to FirmwareDisplayActivity. mActivity must be set here
            // before OnStart, which needs it to open the preferences.
            mActivity = (FirmwareDisplayActivity)base.Activity;
            InitComp(fragmentView);
            mLayoutManager = new LinearLayoutManager(mActivity);
            lstFirmware.SetLayoutManager(mLayoutManager);


            return fragmentView;
        }
        private void InitComp(View view)
        {
            lstFirmware = view.FindViewById<RecyclerView>(Resource.Id.lstFirmware);
            btnUpdateFirmware = view.FindViewById<Button>(Resource.Id.btnUpdate);
            btnDisableFirmware = view.FindViewById<Button>(Resource.Id.btnDisableFirmware);
            // The update button starts hidden; UploadSelectedFile shows it after a successful
            // read.
            btnUpdateFirmware.Visibility = ViewStates.Gone;
            btnDisableFirmware.Visibility = ViewStates.Visible;
            mceText = view.FindViewById<TextView>(Resource.Id.txt_ToolName);
            mceCurrentVersion = view.FindViewById<TextView>(Resource.Id.txtVersion);
            // Tool name and version labels are filled only when tool information has already been
            // received; otherwise they keep their layout text.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                mceText.Text = this.GetString(Resource.String.txt_qxToolDisplay);
                mceCurrentVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion;
            }
            // The update button opens a confirmation dialog tagged ETSMODE_SELECT, which OnOk
            // handles.
            btnUpdateFirmware.Click += UploadDisplayFile;



        }

        private void UploadDisplayFile(object sender, EventArgs e)
        {
            try
            {
                // Closes any open dialog first so the confirmation dialog is not shown on top of
                // another one.
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this.Context, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_FirmwareUpdatesrecommended), false, true, true, this, AlertDialogIdentifiers.ETSMODE_SELECT);

            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Opens ProgressBarActivity; OnOk calls this on the UI thread just before the background
        /// upload starts.
        /// </summary>
        public void ShowProgressBarActivity()
        {
            Intent intent = new Intent(mActivity, typeof(ProgressBarActivity));
            StartActivity(intent);
        }
        /// <summary>
        /// Each helper sets firmwareType and the shared bootloader image ID and stores the type in
        /// preferences before the upload reads them. The stored values are 1 for Temp, 2 for
        /// BootLoader and 3 for Display, and OnOk reads them back. These helpers use editor, which
        /// exists only after OnStart.
        /// </summary>
        private void NewDisplaydetails()
        {
            firmwareType = FirmwareTypes.Display;
            Constants.BootloaderImageID = new byte[] { 0x35, 0x32, 0x33, 0x04 };
            editor.PutInt("firmwareType", 3);
            editor.Commit();
        }
        private void TempFileDetails()
        {
            firmwareType = FirmwareTypes.Temp;
            Constants.BootloaderImageID = new byte[] { 0x35, 0x32, 0x33, 0x04 };
            editor.PutInt("firmwareType", 1);
            editor.Commit();


        }
        private void BootLoaderFileDetails()
        {

            firmwareType = FirmwareTypes.BootLoader;
            Constants.BootloaderImageID = new byte[] { 0x35, 0x32, 0x33, 0x06 };
            editor.PutInt("firmwareType", 2);
            editor.Commit();

        }
        public void UploadDisplayFirmware()
        {
        }
        /// <summary>
        /// OnClick, DismissProgress and the other empty members take no action; the update button
        /// works through the Click handler wired in InitComp.
        /// </summary>
        public void OnClick(View v)
        {
        }
        public void DismissProgress(string msg)
        {
        }
        public void PassdataToToolSettings(string title, int position)
        {
        }
        public override void OnStart()
        {
            base.OnStart();
            // Preferences are opened only when mActivity is set, which OnCreateView does earlier
            // in the lifecycle; pref and editor stay null otherwise.
            if (mActivity != null)
            {
                pref = mActivity.GetSharedPreferences("MyPref", FileCreationMode.Private);
                editor = pref.Edit();

            }
        }

        /// <summary>
        /// Handles the confirmed dialogs. For ETSMODE_SELECT, it first requires a connected
        /// controller and known tool information. It then branches on the tool's versions and the
        /// selected path to choose which file type may be uploaded, or shows a dialog that explains
        /// why the upload cannot go ahead.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            switch (dialogEnum)
            {

                case AlertDialogIdentifiers.ETSMODE_SELECT:
                    int enumValue = pref.GetInt("firmwareType", 0);
                    if (MileLia.Droid.Controller.QxController.IsConnected == true && QxToolManager.GetInstance().ToolInfo != null)
                    {
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("2"))
                        {
                            if (QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion.Equals("2.0.0.1"))
                            {
                                if (path.Contains("temp", StringComparison.OrdinalIgnoreCase))
                                {
                                    // A temp path with null content means the file could not be
                                    // read, so an error dialog shows in place of an upload.
                                    if (content == null)
                                    {
                                        mActivity.RunOnUiThread(() =>
                                        {
                                            CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_Qx_SW_Error), false, false, true, this, AlertDialogIdentifiers.TEMP_FILE);
                                        });
                                    }
                                    else
                                    {
                                        if (QxController.IsConnected == true)
                                        {
                                            Toast toast = Toast.MakeText(mActivity, this.GetString(Resource.String.txt_FirmwareProceed), ToastLength.Long);
                                            toast.Show();

                                            // The long toast is cancelled 3000 ms after it is
                                            // shown.
                                            new Handler().PostDelayed(new Java.Lang.Runnable(() =>
                                            {
                                                toast.Cancel();
                                            }), 3000);
                                            mActivity.RunOnUiThread(() =>
                                            {
                                                ShowProgressBarActivity();
                                            });
                                            // The helper runs before the upload on the same
                                            // background task, so firmwareType and the bootloader
                                            // image ID are set before UploadDisplaySoftwareToTool
                                            // reads them.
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
                                                CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_ToolNotConnected), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                                            });
                                        }

                                    }
                                }
                                else
                                {
                                    mActivity.RunOnUiThread(() =>
                                      {
                                          CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_Firmware1) + QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion + this.GetString(Resource.String.err_Firmware2), false, false, true, this, AlertDialogIdentifiers.TEMP_FILE);
                                      });

                                }
                            }
                            else
                            {
                                mActivity.RunOnUiThread(() =>
                                    {
                                        CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_ToolMotorFirmware) + QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion + this.GetString(Resource.String.err_ToolMotorFirmware1), false, false, true, this, AlertDialogIdentifiers.TEMP_FILE);
                                    });
                            }
                        }
                        else if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.Equals("3.0.0.0") && enumValue != 2)
                        {
                            if (path.Contains("bootloader", StringComparison.OrdinalIgnoreCase) != true)
                            {
                                mActivity.RunOnUiThread(() =>
                                {
                                    CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_BootLoader), false, false, true, this, AlertDialogIdentifiers.BOOTLOADER_FILE);
                                });

                            }
                            else
                            {
                                // Repeats the test from the outer condition, so inside this else
                                // branch it always holds.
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
                                            CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_ToolNotConnected), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                                        });
                                    }

                                }

                            }
                        }
                        else
                        {
                            if (path.Contains("Display 2.1.1.0", StringComparison.OrdinalIgnoreCase))
                            {
                                CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.txt_ToolAlreadyInstalled), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);

                            }
                            else
                            {
                                // Only a regular display package is uploaded here; temp and
                                // bootloader files are refused with a dialog on this path.
                                if (path.Contains("temp", StringComparison.OrdinalIgnoreCase) != true && path.Contains("bootloader", StringComparison.OrdinalIgnoreCase) != true)
                                {
                                    if (QxController.IsConnected == true)
                                    {
                                        Toast toast = Toast.MakeText(mActivity, this.GetString(Resource.String.txt_FirmwareProceed), ToastLength.Long);
                                        toast.Show();

                                        new Handler().PostDelayed(new Java.Lang.Runnable(() =>
                                        {
                                            toast.Cancel();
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
                                        // This dialog and the one below are shown directly,
                                        // without RunOnUiThread, unlike the matching calls in the
                                        // other branches.
                                        CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_ToolNotConnected), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                                    }


                                }
                                else
                                {
                                    CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_FirmwareAvailable), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                                }
                            }
                        }

                    }
                    else
                    {
                        CustomAlertDialog.ShowDialog(mActivity, this.GetString(Resource.String.title_please_wait), this.GetString(Resource.String.err_ToolNotConnected), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                    }


                    break;
                // Closes the dialog; it is also the identifier given to error and notice dialogs
                // throughout the fragment.
                case AlertDialogIdentifiers.BACKPRESSED:
                    CustomAlertDialog.DismissDialog();
                    break;


            }

        }
        /// <summary>
        /// Decodes the loaded hex bytes as UTF-8 text and has DisplayFirmwareManager parse them
        /// into the flash image ID data, page count and checksum. These go, with firmwareType, to
        /// the static controller that OnCreate set up. Exceptions are swallowed, so a failed upload
        /// gives no message from here.
        /// </summary>
        public void UploadDisplaySoftwareToTool()
        {
            try
            {
                if (content != null)
                {
                    DisplayFirmwareManager displayFirmwareManager = new DisplayFirmwareManager(System.Text.Encoding.UTF8.GetString(content), firmwareType);

                    controller.UploadDisplaySoftware(displayFirmwareManager.FlashImageIDData, displayFirmwareManager.FlashNoOfPages, displayFirmwareManager.DisplayFirmwareCheckSum, firmwareType);
                }

            }
            catch (System.Exception s)
            {

            }
        }
        /// <summary>
        /// Cancelling a dialog closes it and sets the static fetch flag back to true, so the next
        /// OnResume fetches from the cloud again.
        /// </summary>
        public void OnCancel()
        {
            CustomAlertDialog.DismissDialog();
            IsfirstCloudUpdate = true;
        }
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
