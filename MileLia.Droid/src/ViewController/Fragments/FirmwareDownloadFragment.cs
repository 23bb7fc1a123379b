using System;
using System.Collections.Generic;
using System.IO;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.IO;
using MileLia.BusinessLogic;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using static MileLia.Droid.Utilities.Constants;
using File = Java.IO.File;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.ViewController.Fragments
{
    public class FirmwareDownloadFragment : Android.Support.V4.App.Fragment, View.IOnClickListener, INotifyFragmentChangeListner, MainActivity.IFragmentCommunicator, IPasscodeAlertDialogListener, IAlertDialogListener,  ISwipeGestureListener, View.IOnTouchListener,IProgressDismissBarStatus
    {
        private BaseActivity mActivity;
        private TextView mceText;
        private FirmwareDownloadAdapter firmwareDownloadAdapter;
        private RecyclerView.LayoutManager mLayoutManager;
        private RecyclerView lstFirmware;
        /// <summary>
        /// Shared by all instances: set to false when the upload confirmation is shown and back to
        /// true when a dialog is cancelled.
        /// </summary>
        public static bool IsFirstTime = true;
        /// <summary>
        /// One entry per directory entry, in listing order, so a list position maps straight to an
        /// element here.
        /// </summary>
        private List<FirmwareUpdateModel> filenames;
        /// <summary>
        /// Static and assigned only when a serial port exists at OnCreate; the upload, reset and
        /// EOR paths all call through it.
        /// </summary>
        public static QxController controller;
        /// <summary>
        /// Raw bytes of the selected qx_mce.out; null until a file is chosen or after a read fails,
        /// and UploadMCEFirmware does nothing while it is null.
        /// </summary>
        private byte[] content;
        private Hoho.Android.UsbSerial.Driver.UsbSerialPort port;
        private Button btnUpdateFirmware;
        private Handler handler;
        private Button btnDisableFirmware;
        private TextView mceCurrentVersion;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = (FirmwareMCEActivity)Activity;
            FetchFilesFromStorage();
            port = Constants.SerialPort;
            handler = new Handler();
            if (port != null)
            {
                controller = QxController.GetInstance(mActivity, port);
                controller.SetListener(mActivity);
            }
        }


        /// <summary>
        /// The division is on longs, so the fraction is dropped before widening: 1536 bytes gives
        /// 1, shown as "1Kbs", and anything under 1024 bytes gives 0.
        /// </summary>
        private double BytesToKilobytes(long bytes)
        {
            return bytes / 1024;
        }

        public void FetchFilesFromStorage()
        {
            try
            {
                // Assigned before the directory is read, so the list is never null afterwards,
                // even when listing fails and SetListViewAdapter reads its Count.
                filenames = new List<FirmwareUpdateModel>();
                string path = MCEFirmwareLocalPath;
                Java.IO.File directory = new Java.IO.File(path);
                // Java's listFiles returns null when the path is not a readable directory; the
                // Length access then throws and the catch shows the storage alert.
                File[] files = directory.ListFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    FirmwareUpdateModel firmwareModel = new FirmwareUpdateModel();
                    firmwareModel.Filename = files[i].Name;
                    double sizeInKbs = BytesToKilobytes(files[i].Length());
                    firmwareModel.Size = sizeInKbs.ToString() + "Kbs";
                    filenames.Add(firmwareModel);

                }
              
            }
            catch (Exception e)
            {
               
                // Any listing failure is reported as a storage-permission problem; the dialog
                // carries BACKPRESSED as its identifier.
                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.alert), GetString(Resource.String.must_allow_storage_permission), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
            }
        }


        public void SetListViewAdapter()
        {
            // With no entries the RecyclerView gets no adapter and stays empty.
            if (filenames.Count > 0)
            {
                firmwareDownloadAdapter = new FirmwareDownloadAdapter(this, mActivity, filenames);
                lstFirmware.SetAdapter(firmwareDownloadAdapter);
                firmwareDownloadAdapter.NotifyDataSetChanged();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_firmwaremcelist, container, false);
            // The host must be a FirmwareMCEActivity; any other host makes this cast throw.
            mActivity = (FirmwareMCEActivity)Activity;
            // Must run before the layout manager is set, since it assigns lstFirmware.
            InitComp(view);
            mLayoutManager = new LinearLayoutManager(mActivity);
            lstFirmware.SetLayoutManager(mLayoutManager);
            SetListViewAdapter();
            return view;
        }


        public void UploadSelectedFile(int position)
        {
            try
            {
                
                // Each listed name is treated as a folder; for an entry "folderA" the file read is
                // MCEFirmwareLocalPath/folderA/qx_mce.out.
                string outFile = Path.Combine(filenames[position].Filename , "qx_mce.out");
                var settings = new File(MCEFirmwareLocalPath);
                string outPath = Path.Combine(settings.AbsolutePath, outFile);
                content = System.IO.File.ReadAllBytes(outPath);
                // Once an image is loaded the active update button replaces the disabled one.
                btnUpdateFirmware.Visibility = ViewStates.Visible;
                btnDisableFirmware.Visibility = ViewStates.Gone;
            }
            catch (Exception e)
            {
                // Cleared so an image from an earlier selection cannot be uploaded after a failed
                // read.
                content = null;
                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.alert), GetString(Resource.String.must_allow_storage_permission), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
            }
        }

        private void InitComp(View view)
        {
            try
            {
                lstFirmware = view.FindViewById<RecyclerView>(Resource.Id.lstFirmware);
                btnUpdateFirmware = view.FindViewById<Button>(Resource.Id.btnUpdateFirmware);
                btnDisableFirmware = view.FindViewById<Button>(Resource.Id.btnDisableFirmware);
                // Start with only the disabled button visible until UploadSelectedFile loads a
                // file.
                btnUpdateFirmware.Visibility = ViewStates.Gone;
                btnDisableFirmware.Visibility = ViewStates.Visible;
                mceText = view.FindViewById<TextView>(Resource.Id.txtMCE);
                mceCurrentVersion = view.FindViewById<TextView>(Resource.Id.txtMCEversiontxt);
                // Without tool info both labels keep their layout defaults and no reset prompt
                // appears.
                if(QxToolManager.GetInstance().ToolInfo != null)
                {
                    mceText.Text = GetString(Resource.String.controller_version);
                    mceCurrentVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion;
                    if(QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion.Equals("0.0.0.0"))
                    {
                        // Closes any open MCE dialog before showing the reset prompt.
                        CustomMceDialog.DismissDialog();
                        CustomMceDialog.ShowDialog(Context, GetString(Resource.String.alert), GetString(Resource.String.reset_controller_text), false, false, true, this, AlertDialogIdentifiers.RESET_TOOL);
                    }
                }



                // Subscribed on every InitComp call, which happens once per OnCreateView.
                btnUpdateFirmware.Click += UploadMCESoftware;
            }
            catch (Exception e)
            {
            }
        }

        private void UploadMCESoftware(object sender, EventArgs e)
        {
            try
            {
                // The ETSMODE_SELECT identifier routes this dialog's OK to the upload branch of
                // OnOk.
                CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.alert), GetString(Resource.String.upload_firmware), false, true, true, this, AlertDialogIdentifiers.ETSMODE_SELECT);
                IsFirstTime = false;
            }
            catch (Exception ex)
            {
            }
        }




        public void UploadMCEFirmware() 
        {
            try
            {
                MCEFileDownload mceFileDownload = new MCEFileDownload();
                if (content != null)
                {
                    // The order matters: the file is parsed and its text payload extracted before
                    // the image, checksum and size are read.
                    mceFileDownload.ParseMCEFile(content);
                    mceFileDownload.GetTextDataPayload();
                    byte[,] mceData = mceFileDownload.GetFirmwareImage();
                    byte[] checkSum = new byte[2];
                    ushort mceCheckSum = mceFileDownload.GetImageChecksum();
                    // The 16-bit checksum is split low byte first; 0x1234 becomes { 0x34, 0x12 }.
                    checkSum[0] = (byte)(mceCheckSum & 0xff);
                    checkSum[1] = (byte)(mceCheckSum >> 8);
                    ushort mceImageSize = mceFileDownload.GetImageSize();
                    controller.UploadMCESoftware(mceData, mceImageSize, checkSum, FirmwareTypes.MCE);

                }

            }
            catch (Exception e)
            {

            }
        }

        public void OnClick(View v)
        {
            
        }

        /// <summary>
        /// Returning false leaves the touch unconsumed so other handlers still receive it.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return false;
        }

        public void DismissProgress(string msg)
        {
           
        }

        public void PassdataToToolSettings(string title,int position)
        {
           
           
        }


        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            try
            {
                // Reset flow: while the version is still zero, usage data is requested after 150
                // ms, and at 200 ms the version is checked again.
                if (dialogEnum.Equals(AlertDialogIdentifiers.RESET_TOOL))
                {
                    if(QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion.Equals("0.0.0.0"))
                    {
                        handler.PostDelayed(new Java.Lang.Runnable(delegate
                        {
                            controller.ToolUsageData();
                        }), 150);
                    }
                    
                    handler.PostDelayed(new Java.Lang.Runnable(delegate
                    {
                        // Still zero re-shows the same dialog, so each OK repeats the poll until a
                        // real version arrives; otherwise the label is refreshed and the dialog
                        // closed.
                        if (QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion.Equals("0.0.0.0"))
                        {
                            CustomMceDialog.DismissDialog();
                            CustomMceDialog.ShowDialog(Context, GetString(Resource.String.alert), GetString(Resource.String.reset_controller_text), false, false, true, this, AlertDialogIdentifiers.RESET_TOOL);
                        }
                        else
                        {
                            mceCurrentVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion;
                            CustomMceDialog.DismissDialog();
                        }
                    }), 200);
                    
                  
                }
                else if (dialogEnum.Equals(AlertDialogIdentifiers.ETSMODE_SELECT))
                {
                    // Starts the progress screen and then the upload; without a connection only an
                    // alert is shown and content is kept for a later try.
                    if (QxController.IsConnected)
                    {
                        var myIntent = new Android.Content.Intent(mActivity, typeof(ProgressBarActivity));
                        StartActivity(myIntent);
                        UploadMCEFirmware();
                    }
                    else
                    {
                        CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.alert), GetString(Resource.String.cable_disconnected_message), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Closes the alert and re-arms IsFirstTime, undoing what UploadMCESoftware set.
        /// </summary>
        public  void OnCancel()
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

        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
            
        }

        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
           
        }

        public void EORData(EORModel eorInfo)
        {
            // New end-of-run data triggers a usage-data request; 10 ms later the label shows
            // whatever motor version QxToolManager then holds.
            controller.ToolUsageData();
            handler.PostDelayed(new Java.Lang.Runnable(delegate
            {
                mceCurrentVersion.Text = "v" + QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion;
            }), 10);
        }
    }
}
