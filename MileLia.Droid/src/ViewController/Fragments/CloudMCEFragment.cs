/*
 * Lists MCE firmware articles from a cloud service, downloads one article's attachment into a
 * per-article folder under MCEFirmwareCloudPath, and sends that folder's qx_mce.out to the
 * connected tool through QxController. OnResume calls FetchFilesFromCloud when the first stored
 * user is logged in and IsFirstTime is set, which fills the static MCEList and filenames and binds
 * the list adapter. DownloadFile and UploadSelectedFile take a list position and index MCEList and
 * filenames with that same position. A successful UploadSelectedFile stores the bytes in content
 * and shows the Update button. Clicking it raises an ETSMODE_SELECT dialog, and confirming in OnOk
 * starts ProgressBarActivity and runs UploadMCEFirmware on a background task.
 */
namespace MileLia.Droid.ViewController.Fragments
{
    using Android.Content;
    using Android.OS;
    using Android.Support.V4.App;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using MileLia.BusinessLogic;
    using MileLia.Droid.Adapters;
    using MileLia.Droid.Controller;
    using MileLia.Droid.CustomDialogs;
    using MileLia.Droid.Interface;
    using MileLia.Droid.Utilities;
    using MileLia.Model;
    using MileLia.Services;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using static MileLia.Droid.Utilities.Constants;
    using Path = System.IO.Path;
    using Constants = MileLia.Droid.Utilities.Constants;

    /// <summary>
    /// Besides its own flow, the fragment answers dialog, progress and controller callbacks, and
    /// many of those members are left empty.
    /// </summary>
    public class CloudMCEFragment : Android.Support.V4.App.Fragment, View.IOnClickListener, INotifyFragmentChangeListner, MainActivity.IFragmentCommunicator, IPasscodeAlertDialogListener, IAlertDialogListener, IProgressDismissBarStatus
    {
        #region Field Members
        private BaseActivity mActivity;
        private FirmwareDownloadAdapter firmwareDownloadAdapter;
        private RecyclerView.LayoutManager mLayoutManager;
        private RecyclerView lstFirmware;
        /// <summary>
        /// Article list from the last cloud fetch; it is static, so it outlives a single fragment
        /// instance.
        /// </summary>
        public static List<FirmwareModel.Article> MCEList;

        /// <summary>
        /// Static row list that backs the adapter; a name is added only when it is not already
        /// present, so repeated fetches do not duplicate rows.
        /// </summary>
        public static List<FirmwareUpdateModel> filenames = new List<FirmwareUpdateModel>();
        /// <summary>
        /// Static and assigned only in OnCreate when a serial port exists; otherwise it keeps
        /// whatever value it already held.
        /// </summary>
        public static QxController controller;
        /// <summary>
        /// Raw bytes of the selected qx_mce.out; null means there is nothing to upload.
        /// </summary>
        private byte[] content;
        private List<UserDataModel> userdata;

        private Hoho.Android.UsbSerial.Driver.UsbSerialPort port;

        /// <summary>
        /// Gates the cloud fetch in OnResume; it is cleared after a fetch or an Update click and
        /// reset to true by OnCancel.
        /// </summary>
        public static bool IsFirstTime = true;

        Button btnUpdateFirmware, btnDisableFirmware;
        TextView mceCurrentVersion, mceText;
        #endregion FieldMembers
        /// <summary>
        /// Takes the shared serial port from Constants and binds the controller singleton to this
        /// activity.
        /// </summary>
        public override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            port = Constants.SerialPort;
            mActivity = (FirmwareMCEActivity)Activity;
            if(port != null)
            {
                controller = QxController.GetInstance(mActivity, port);
                controller.SetListener(Activity);
            }

        }

        #region Cloud Related functions

        /// <summary>
        /// Offline, it shows a no-internet dialog and binds nothing; online, it binds the adapter
        /// in every case, but it only queries the service when FirmwareMCEActivity.isFirsttime is
        /// set; any exception becomes a network-issue dialog.
        /// </summary>
        public async Task FetchFilesFromCloud()
        {
            ServiceRequest _serviceHelper = new ServiceRequest();
            bool NetworkConnectivity;
            NetworkConnectivity = _serviceHelper.IsInternetAvailable();
            try
            {
                if (NetworkConnectivity)
                {
                    if (FirmwareMCEActivity.isFirsttime)
                    {
                        CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.availableFirmware),
                       GetString(Resource.String.mce_loading), false, false, false, this, AlertDialogIdentifiers.BACKPRESSED);

                        MCEList = new List<FirmwareModel.Article>();

                        MCEList = await _serviceHelper.FirmwareMCEData();
                        var path = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/" + "Firmware";
                        foreach (var item in MCEList)
                        {
                            FirmwareUpdateModel fw = new FirmwareUpdateModel();
                            // Null when the article name would resolve outside the cloud folder;
                            // then no folder is created, but the name is still recorded below.
                            string newPath = CombineWithinFolder(new Java.IO.File(Constants.MCEFirmwareCloudPath).AbsolutePath, item.name);
                            fw.Filename = item.name;
                            // string.Equals here is ordinal and case-sensitive, so "A.out" and
                            // "a.out" are kept as separate rows.
                            if (!filenames.Any(s => s.Filename.Equals(fw.Filename)))
                            {
                                filenames.Add(fw);
                            }
                            if (newPath != null && !System.IO.Directory.Exists(newPath))
                            {
                                System.IO.Directory.CreateDirectory(newPath);
                            }
                        }
                        CustomAlertDialog.DismissDialog();
                    }
                   
                    SetListViewAdapter();
                }
                else
                {
                    CustomAlertDialog.ShowDialog(Context, Resources.GetString(Resource.String.firmwareFilelist), Resources.GetString(Resource.String.firmwareFilelist_No_Internet),
                        false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                }
            }
            catch (Exception)
            {
                CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.Network_issue), GetString(Resource.String.txtCheckInternetConnection),
                false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
            }
        }

        /// <summary>
        /// Looks up the attachments of the article at position and downloads the first one to
        /// &lt;cloud folder&gt;/&lt;article name&gt;/&lt;display file name&gt;.
        /// </summary>
        public async Task DownloadFile(int position)
        {
            try
            {
                ServiceRequest _serviceHelper = new ServiceRequest();
                bool NetworkConnectivity;
                NetworkConnectivity = _serviceHelper.IsInternetAvailable();
                if (NetworkConnectivity)
                {
                    CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.Network_issue),
                     GetString(Resource.String.license_loading), false, false, false, this, AlertDialogIdentifiers.BACKPRESSED);
                    // If the list is empty, FirstOrDefault yields null, the next member access
                    // throws, and the catch below handles it.
                    List<ArticleModel.ArticleAttachment> article = await _serviceHelper.ArticleData(MCEList[position].id);
                    FirmwareUpdateModel fw = new FirmwareUpdateModel();
                    string url = article.FirstOrDefault().content_url;
                    string path = CombineWithinFolder(new Java.IO.File(Constants.MCEFirmwareCloudPath).AbsolutePath, MCEList[position].name, article.FirstOrDefault().display_file_name);
                    if (path == null)
                    {
                        // Sends a path that escapes the cloud folder to the catch block, which
                        // marks the row as not downloaded.
                        throw new UnauthorizedAccessException();
                    }
                    byte[] newcontent = await _serviceHelper.Downloadfile(url);
                    File.WriteAllBytes(path, newcontent);

                    CustomAlertDialog.DismissDialog();
                    // Integer division truncates, e.g. 5000 bytes gives 4 and the label "4Kbs".
                    filenames[position].Size = (newcontent.Length/1024).ToString() + "Kbs";
                    filenames[position].isDownloaded = true;
                    SetListViewAdapter();
                    firmwareDownloadAdapter.NotifyDataSetChanged();
                    // After a new download the Update button hides again, so a file must be
                    // selected through UploadSelectedFile before uploading.
                    btnUpdateFirmware.Visibility = ViewStates.Gone;
                    btnDisableFirmware.Visibility = ViewStates.Visible;
                }
                else
                {
                    CustomAlertDialog.ShowDialog(Context, Resources.GetString(Resource.String.firmwareFilelist), Resources.GetString(Resource.String.firmwareFilelist_No_Internet),
                        false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                }
            }
            catch (Exception)
            {
                // The failure is shown only through the row state; no error dialog appears.
                CustomAlertDialog.DismissDialog();
                filenames[position].isDownloaded = false;
                SetListViewAdapter();

            }
        }
        public void DisableUpdateButton()
        {
            btnUpdateFirmware.Visibility = ViewStates.Gone;
            btnDisableFirmware.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Leaves the label unchanged when the tool has not reported its info yet.
        /// </summary>
        public void UpdateFirmwareVersion()
        {
            if (QxToolManager.GetInstance().ToolInfo != null)
            {

                mceCurrentVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion;
            }
        }
        /// <summary>
        /// Normalises root and the joined parts with GetFullPath so ".." segments collapse, then
        /// accepts the result only if it starts with root plus a separator. E.g. root "/sdcard/MCE"
        /// with parts "a","b.out" gives "/sdcard/MCE/a/b.out", while "../x" resolves to "/sdcard/x"
        /// and returns null. Empty parts resolve to root itself, which lacks the trailing separator
        /// and also returns null.
        /// </summary>
        private static string CombineWithinFolder(string baseDir, params string[] parts)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            string full = Path.GetFullPath(Path.Combine(root, Path.Combine(parts)));
            string prefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
            return full.StartsWith(prefix, StringComparison.Ordinal) ? full : null;
        }
        /// <summary>
        /// Divides as longs before widening to double, so 1500 bytes gives 1, not 1.46.
        /// </summary>
        private double BytesToKilobytes(long bytes)
        {
            const long divisor = 1024; // 1024 bytes to a kb
            return (bytes / divisor);
        }
        /// <summary>
        /// Builds a new adapter over the shared filenames list on each call; an empty list shows a
        /// no-records dialog instead, and exceptions are swallowed.
        /// </summary>
        public void SetListViewAdapter()
        {
            try
            {
                if (filenames.Count > 0)
                {

                    firmwareDownloadAdapter = new FirmwareDownloadAdapter(this, mActivity, filenames);
                    lstFirmware.SetAdapter(firmwareDownloadAdapter);
                    firmwareDownloadAdapter.NotifyDataSetChanged();
                }
                else
                {
                    CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.no_Records),
                GetString(Resource.String.Updatefirmware), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                }

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Always reads the fixed file qx_mce.out inside the row's folder, whatever display name
        /// the download was stored under.
        /// </summary>
        public void UploadSelectedFile(int position)
        {
            try
            {
                string fileName = Path.Combine(filenames[position].Filename, "qx_mce.out");
                string newPath = CombineWithinFolder(new Java.IO.File(Constants.MCEFirmwareCloudPath).AbsolutePath, fileName);
                if (newPath == null)
                {
                    throw new UnauthorizedAccessException();
                }
                content = File.ReadAllBytes(newPath);
                btnUpdateFirmware.Visibility = ViewStates.Visible;
                btnDisableFirmware.Visibility = ViewStates.Gone;
            }
            catch (Exception)
            {
                // Clearing content makes a later UploadMCEFirmware do nothing.
                content = null;
                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.no_Records),
                GetString(Resource.String.Updatefirmware), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
            }
        }
        #endregion cloud functions

        /// <summary>
        /// Inflates the layout, wires the views and gives the RecyclerView a vertical linear layout
        /// before any adapter is bound.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            View view = inflater.Inflate(Resource.Layout.fragment_CloudMCE, container, false);
            mActivity = (FirmwareMCEActivity)Activity;
            InitComp(view);
            mLayoutManager = new LinearLayoutManager(mActivity);
            lstFirmware.SetLayoutManager(mLayoutManager);
            return view;
        }
        /// <summary>
        /// The initial state shows the disabled button, and Update stays hidden until
        /// UploadSelectedFile loads a file.
        /// </summary>
        private void InitComp(View view)
        {

            try
            {
                lstFirmware = view.FindViewById<RecyclerView>(Resource.Id.recycleCMCEView);
                btnUpdateFirmware = view.FindViewById<Button>(Resource.Id.btnUpdateCMCE);
                btnDisableFirmware = view.FindViewById<Button>(Resource.Id.btnDisableCMCE);
                mceCurrentVersion = view.FindViewById<TextView>(Resource.Id.CurrentCMCEversionNo);
                mceText = view.FindViewById<TextView>(Resource.Id.txt_CurrentCMCE);

                btnUpdateFirmware.Visibility = ViewStates.Gone;
                btnDisableFirmware.Visibility = ViewStates.Visible;

                if (QxToolManager.GetInstance().ToolInfo != null)
                {
                    mceText.Text = GetString(Resource.String.currentmwversion);
                    mceCurrentVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion;
                }

                btnUpdateFirmware.Click += UploadDisplayFile;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Only asks for confirmation; the upload itself starts in OnOk when the ETSMODE_SELECT
        /// dialog is accepted.
        /// </summary>
        private void UploadDisplayFile(object sender, EventArgs e)
        {
            try
            {

                CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.Network_issue), GetString(Resource.String.faceplate_check), false, true, true, this, AlertDialogIdentifiers.ETSMODE_SELECT);
                IsFirstTime = false;
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Reloads user records from the database on each resume; only the first record's
        /// isLoggedIn decides whether the cloud list is fetched.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            try
            {
                if (userdata != null && userdata.Count > 0)
                {
                    userdata.Clear();
                }
                userdata = MileLiaApplication.Instance.DbManager.ListUserData();

                if (userdata.Count > 0 && IsFirstTime && userdata != null)
                {
                    if (userdata[0].isLoggedIn)
                    {
                        await FetchFilesFromCloud();
                        IsFirstTime = false;
                    }
                }


            }
            catch (Exception)
            {
            }
        }
        #region Firmware Related functions

        /// <summary>
        /// Parses content into a two-dimensional image, size and 16-bit checksum and hands them to
        /// the controller; it runs off the UI thread, and its exceptions are swallowed.
        /// </summary>
        public void UploadMCEFirmware()
        {
            try
            {
                MCEFileDownload fileDecoder = new MCEFileDownload();
                if (content != null)
                {

                    fileDecoder.ParseMCEFile(content);
                    fileDecoder.GetTextDataPayload();
                    byte[,] firmwareFile = fileDecoder.GetFirmwareImage();
                    byte[] checksum = new byte[2];
                    ushort earchecksum = fileDecoder.GetImageChecksum();
                    // The checksum is split low byte first, e.g. 0x1234 becomes {0x34, 0x12}.
                    checksum[0] = (byte)(earchecksum & 0xFF);
                    checksum[1] = (byte)(earchecksum >> 8);
                    ushort size = fileDecoder.GetImageSize();
                    controller.UploadMCESoftware(firmwareFile, size, checksum, FirmwareTypes.MCE);
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region ListenerInterfaceMethods
        /// <summary>
        /// Empty; clicks on the Update button go through UploadDisplayFile instead.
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
        /// <summary>
        /// Only ETSMODE_SELECT is acted on; without a tool connection a connection dialog is shown
        /// and nothing is uploaded.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            try
            {
                if (dialogEnum.Equals(AlertDialogIdentifiers.ETSMODE_SELECT))
                {

                    if (QxController.IsConnected)
                    {
                        Toast toast = Toast.MakeText(mActivity, GetString(Resource.String.firmwarecommunications), ToastLength.Long);
                        toast.Show();
                        // The long toast is cancelled after 3000 ms through the handler, while the
                        // progress screen opens at once.
                        Handler handler = new Handler(); mActivity.RunOnUiThread(() =>
                        {
                            handler.PostDelayed(new Java.Lang.Runnable(() =>
                            {
                                toast.Cancel();
                            }), 3000);
                            Intent intent = new Intent(mActivity, typeof(ProgressBarActivity));
                            StartActivity(intent);
                        });
                        // The upload runs on the thread pool so the UI thread stays free while the
                        // progress activity is shown.
                        Task.Run(() =>
                        {
                            UploadMCEFirmware();
                        });
                    }
                    else
                    {
                        CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Network_issue),
                                GetString(Resource.String.connection), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                    }

                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Resetting IsFirstTime lets the next OnResume fetch the cloud list again when the user is
        /// logged in.
        /// </summary>
        public void OnCancel()
        {
            CustomAlertDialog.DismissDialog();
            IsFirstTime = true;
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
        /// <summary>
        /// Tool info, configuration and EOR callbacks are ignored by this fragment.
        /// </summary>
        public void ToolInfo(List<ToolInformation> ToolInfo) { }
        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams) { }
        public void EORData(EORModel eorInfo) { }
        #endregion
    }
}
