/*
 * Lists the configuration files in the configuration directory as a checkbox list and shares the
 * ticked ones by email. OnCreate sets up the toolbar and views, then calls UpdateView if
 * read/write permissions are already granted; otherwise the permission callback for request code 0
 * calls it later. UpdateView fills visibleFiles through ListFiles and binds the adapter. Tick
 * changes come back from the adapter through Checkedchange as row positions. The share button
 * turns those positions into file names and passes them to SendToMail, which builds FileProvider
 * URIs for an ActionSendMultiple intent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using Java.IO;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using IntelHexFormatReader;
using System.IO;
using Android.Net;
using Android.Runtime;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Portrait only, and screen-size changes are handled without recreating the activity, so
    /// checkboxes and visibleFiles survive them.
    /// </summary>
    [Activity(Label = "VirtualModeShareConfigurationActivity", Theme = "@style/AppTheme",
      ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize,
      ScreenOrientation = ScreenOrientation.Portrait)]
    public class VirtualModeShareConfigurationActivity : BaseActivity, View.IOnClickListener, IResponseListener, OfflineConfigSharingAdapter.EventListener
    {

        private static readonly string TAG = typeof(VirtualModeShareConfigurationActivity).FullName;
        private Handler handler;
        private RecyclerView LstFiles;
        private Button BtnRestore;
        private EORModel eorInfo;
        private bool isLoadingStarted;

        private OfflineConfigSharingAdapter offlineConfigSharingAdapter;
        private DirectoryInfo Dir;
        private Java.IO.File SelectedFile;
        /// <summary>
        /// Row positions into visibleFiles, not file names; the same list instance is returned to
        /// the adapter by Checkedchange.
        /// </summary>
        public List<int> checkboxes;
        private UsbSerialPort port;
        private static QxController controller;
        private bool IsFileSelected;
        private bool ETSCurrentStatus;
        private RecyclerView.LayoutManager mLayoutManager;
        /// <summary>
        /// Rebuilt from scratch on every ListFiles call and handed to a newly built adapter each
        /// time.
        /// </summary>
        private IList<FileSystemInfo> visibleFiles;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(this.Resources.GetString(Resource.String.ShareConnfig));
            ShowBackButton();
            InitComp();
            // list files
            if (CheckReadWritePermissions())
            { 
                // Without permissions the list stays empty until OnRequestPermissionsResult calls
                // UpdateView.
                UpdateView();
            }
            // Created after UpdateView has run, so Checkedchange has to tolerate a null list.
            checkboxes = new List<int>();
        }

        private void UpdateView()
        {
            ListFiles(Constants.ConfigurationFilesDirectory);
            // The adapter is attached only when at least one entry survived the filter; an empty
            // directory leaves the RecyclerView with no adapter.
            if (visibleFiles != null && visibleFiles.ToList().Count > 0)
            {
                LstFiles.SetAdapter(offlineConfigSharingAdapter);

            }
            // SelectedFile falls back to the external storage root when the directory constant is
            // blank.
            if (!string.IsNullOrWhiteSpace(Constants.ConfigurationFilesDirectory))
            {              
                SelectedFile =  new Java.IO.File(Constants.ConfigurationFilesDirectory);
            }
            else
            {
                SelectedFile =  Android.OS.Environment.ExternalStorageDirectory;
            }
        }

        protected override int LayoutResource
        {
            get { return Resource.Layout.activity_virtual_mode_sharedconfig; }
        }

        private void InitComp()
        {
            LstFiles = FindViewById<RecyclerView>(Resource.Id.lstFiles);

            BtnRestore = FindViewById<Button>(Resource.Id.btnShare);
            // Permissions are checked again on every click; if they are missing, nothing is
            // shared.
            BtnRestore.Click += delegate
            {
                if (CheckReadWritePermissions())
                {
                    ShareSelectedFiles();
                }
            };

            mLayoutManager = new LinearLayoutManager(this);
            LstFiles.SetLayoutManager(mLayoutManager);
        }

        /// <summary>
        /// Up/Home stores in ReadConfigurationRequest whether a load was in progress, clears that
        /// flag and finishes. The method returns false for every item, Home included.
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


        private void ShareSelectedFiles()
        {
            try
            {
                if (checkboxes.Count > 0)
                {
                    StringBuilder builderSharedDir = new StringBuilder();

                    List<string> strings = new List<string>();
                    // Each stored position indexes visibleFiles, and directories are dropped by
                    // IsFile. Example: visibleFiles [folder, fileA, fileB] with checkboxes [2, 0]
                    // gives strings ["fileB"].
                    for (int i = 0; i < checkboxes.Count; i++)
                    {
                        // get the file    
                        FileSystemInfo item = visibleFiles[checkboxes[i]];
                        if (Utility.IsFile(item))
                        {
                            Java.IO.File file = new Java.IO.File(item.FullName);
                            var filename = file.Name;
                            builderSharedDir.Append(filename + "\n");
                            strings.Add(file.Name);
                        }
                    }

                    // share file
                    SendToMail(strings);
                   
                }
                else
                {
                    SetBottomBarNotifications(GetString(Resource.String.NoAttachment));
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(TAG, "The selected file can't be shared" + ex.Message);
            }
        }

        /// <summary>
        /// Attachments are bare names, resolved again against ConfigurationFilesDirectory, so files
        /// from other folders would not be found.
        /// </summary>
        private void SendToMail(List<string> Attachments)
        {
            if (Attachments != null && Attachments.Count > 0)
            {
                List<IParcelable> uris = new List<IParcelable>();

                //convert from paths to Android friendly Parcelable Uris
                for (int i = 0; i < Attachments.Count; i++)
                {
                    Java.IO.File fileIn = new Java.IO.File(Constants.ConfigurationFilesDirectory, Attachments[i]);
                    // Made readable by all users before the URI is handed to another app.
                    fileIn.SetReadable(true, false);
                    if (fileIn.Exists() || fileIn.CanRead())
                    {
                        // The authority is the package name plus ".provider" and has to match a
                        // FileProvider declared with that authority, or GetUriForFile throws.
                        var uri = FileProvider.GetUriForFile(MileLiaApplication.Instance, MileLiaApplication.Instance.PackageName + ".provider", fileIn);
                        uris.Add(uri);
                    }
                }

                Intent emailIntent = null;
                emailIntent = new Intent(Intent.ActionSendMultiple);
                emailIntent.SetData(Android.Net.Uri.Parse("mailto:"));
                emailIntent.SetType("text/plain");
                emailIntent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
                // Lets the receiving app open the content URIs without holding storage permissions
                // itself.
                emailIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

                // When no installed app accepts the intent, the share silently does nothing.
                if (emailIntent.ResolveActivity(PackageManager) != null)
                {
                    StartActivity(emailIntent);
                }
            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.CannotFindAttachment));
            }
        }

        /// <summary>
        /// Creates the directory if it is missing, then keeps only the entries that pass
        /// IsFileVisible and the directory/extension test.
        /// </summary>
        private void ListFiles(Java.IO.File directory)
        {
            try
            {
                if (!System.IO.Directory.Exists(directory.AbsolutePath))
                {
                    System.IO.Directory.CreateDirectory(directory.AbsolutePath);
                }
                visibleFiles = new List<FileSystemInfo>();
                offlineConfigSharingAdapter = new OfflineConfigSharingAdapter(this, this, visibleFiles, visibleFiles);
                DirectoryInfo dirInfo = new DirectoryInfo(directory.Path);


                // only directories and configuration files selected to be visible
                var visibleEntries = dirInfo.GetFileSystemInfos().Where(item => Utility.IsFileVisible(item));
                foreach (var item in visibleEntries)
                {
                    // FileSystemInfo.Extension includes the leading dot and the comparison ignores
                    // case, so the constant must be in the same dotted form.
                    if (Utility.IsDirectory(item) || item.Extension.Equals(Constants.CONFIG_FILE_FORMAT, StringComparison.CurrentCultureIgnoreCase))
                    {
                        visibleFiles.Add(item);
                    }
                }
                Dir = dirInfo;
                if (visibleFiles != null && visibleFiles.ToList().Count > 0)
                {
                    // Reached only when the filtered list is non-empty.
                    offlineConfigSharingAdapter.AddDirectoryContents(visibleFiles);
                    LstFiles.RefreshDrawableState();
                }
            }
            catch (Exception e)
            {
                Log.Error(TAG, "Can't access the directory " + directory.AbsolutePath + ":" + e);
                SetBottomBarNotifications("Error while accessing directory" + e.Message);
            }
        }

        private void ListFiles(string path)
        {
            // The temporary Java file wrapper is disposed once listing finishes.
            Java.IO.File directory = new Java.IO.File(path);
            ListFiles(directory);
            directory.Dispose();
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {

            // Only request code 0 is handled, and both the first and second results must be
            // granted before the list is loaded.
            if (requestCode == 0)
            {// Both requested permissions need to be granted.
                if (grantResults.Length > 0
                        && grantResults[0] == Permission.Granted
                        && grantResults[1] == Permission.Granted)
                {
                        UpdateView();
                }
            }
        }



        /// <summary>
        /// RunOnUiThread lets callers on any thread update the bottom bar. The dialog is dismissed
        /// for three exact messages compared case-insensitively, or for any message containing
        /// WRONG_CONFIG_LOADING.
        /// </summary>
        private void NotifyUI(string notifyMsg)
        {
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(notifyMsg);

                if (notifyMsg.Equals(Resources.GetString(Resource.String.ReadConfigCompleteAllert), StringComparison.CurrentCultureIgnoreCase))
                {
                    CustomAlertDialog.DismissDialog();
                }
                else if (notifyMsg.Equals(Resources.GetString(Resource.String.ISPEnd), StringComparison.CurrentCultureIgnoreCase))
                {
                    CustomAlertDialog.DismissDialog();
                }
                else if (notifyMsg.Equals(Resources.GetString(Resource.String.RestoreSuccess), StringComparison.CurrentCultureIgnoreCase))
                {
                    CustomAlertDialog.DismissDialog();
                }
                else if (notifyMsg.Contains(Constants.WRONG_CONFIG_LOADING))
                {
                    CustomAlertDialog.DismissDialog();
                }
            });
        }


        #region OnResponse-Implementation

        public void OnToolConnected(String message)
        {
        }

        public void OnToolDisconnected()
        {
        }

        /// <summary>
        /// The only tool callback that does anything here; every other listener method is empty.
        /// </summary>
        public void OnResponse(String message)
        {
            NotifyUI(message);
        }

        public void IsFileExists(bool FileExists)
        {
        }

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

        public void OnSaveConfigurationCompleted(string message, string filename)
        {
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
        }

        public void OnCancel()
        {
        }

        #endregion

        /// <summary>
        /// Adds or removes one position and returns the same list instance, or null if it has not
        /// been created yet.
        /// </summary>
        public List<int> Checkedchange(int position, bool value)
        {

            if (checkboxes != null)
            {
                if (value)
                {
                    // Stored values are row positions in visibleFiles. ShareSelectedFiles looks
                    // them up there, so they only match while the list they were ticked against is
                    // still in place.
                    checkboxes.Add(position);
                }
                else
                {
                    // Removes only the first matching occurrence and does nothing if the position
                    // is absent.
                    checkboxes.Remove(position);
                }
            }
            return checkboxes;
        }

        // overrides

        public void OnClick(View v)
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

        public void OnLoadConfiguration(string message)
        {
        }

    }
}
