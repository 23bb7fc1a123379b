/*
 * Lets the user browse device storage for configuration backup files and restore one into the
 * app's virtual-mode tool settings. OnCreate looks up the list and restore button, then lists the
 * configured folder or external storage, showing only folders and files with the configuration
 * extension; tapping a folder opens it and tapping a file records it. The restore button rechecks
 * permissions, shows a progress dialog and awaits LoadToolConfiguration, which reads and decrypts
 * the backup, compares its model number with ModelNumberActivity's selected one and hands the
 * pages to LoadConfiguration. LoadConfiguration decodes the pages into static fields on
 * AppSettingsFragment rather than onto this activity, and a success dialog's OK finishes the
 * activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Adapters;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MileLia.Utilities;
using Newtonsoft.Json;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Portrait is fixed, and declaring Orientation in ConfigurationChanges keeps Android from
    /// recreating the activity on rotation, so the listed folder and the selection survive it.
    /// </summary>
    [Activity(Label = "LoadOfflineConfigurationActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation)]
    public class LoadOfflineConfigurationActivity : BaseActivity, View.IOnClickListener, IAlertDialogListener
    {
        #region Private declarations
        Android.OS.Handler handler;
        private ListView LstFiles;
        private Button BtnRestore;
        private FilesListAdapter FilesListAdapter;
        private FileManager FileMgr;
        /// <summary>
        /// Set by ListFiles to the folder it last read, even when that folder held no matching
        /// entries.
        /// </summary>
        private DirectoryInfo Dir;
        /// <summary>
        /// Holds the starting folder after UpdateView and the tapped file after a file tap; restore
        /// only uses it while IsFileSelected is true.
        /// </summary>
        private Java.IO.File SelectedFile;
        /// <summary>
        /// True only after a file tap; a folder tap resets it, and LoadConfigurationToTool refuses
        /// to load while it is false.
        /// </summary>
        private bool IsFileSelected;
        private bool isLoadingStarted=false;
        #endregion

        #region Overriden Classes
        /// <summary>
        /// Order matters: InitComp must find the views before UpdateView attaches the adapter to
        /// LstFiles. Without read/write permission no adapter is attached and nothing is listed.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Create your application here
            handler = new Android.OS.Handler();
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.LoadOfflineConfigurationPageTitle));
            ShowBackButton();
            FileMgr = new FileManager();
            InitComp();

            //Initialization
            if (CheckReadWritePermissions())
            {
                UpdateView();
            }
            
        }


        private void ListFiles_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The row highlight is updated before the folder check, so a folder tap also marks its
            // row before that folder's contents are added.
            FilesListAdapter.UpdateSelectedFileView(e.Position);
            LstFiles.RefreshDrawableState();
            IsFileSelected = true;

            var fileSystemInfo = FilesListAdapter.GetItem(e.Position);
            // Tapping a folder lists its contents and clears IsFileSelected, so restore asks for a
            // file instead of using an earlier choice. Tapping a file only records it as the
            // restore target.
            if (!Utility.IsFile(fileSystemInfo))
            {
                IsFileSelected = false;
                ListFiles(fileSystemInfo.FullName);
            }
            else
            {
                // A new Java.IO.File replaces whatever SelectedFile held, including the starting
                // folder set by UpdateView.
                SelectedFile = new Java.IO.File(fileSystemInfo.FullName);
            }
        }

        /// <summary>
        /// Lists one folder into the adapter. A missing folder is created first, so a configured
        /// folder exists after the first visit. Any exception while creating or reading it is
        /// caught and ignored, leaving the list as it was.
        /// </summary>
        private void ListFiles(Java.IO.File directory)
        {

            try
            {
                if (!System.IO.Directory.Exists(directory.AbsolutePath))
                {
                    System.IO.Directory.CreateDirectory(directory.AbsolutePath);
                }

                var contents = new List<System.IO.FileSystemInfo>();
                var dir = new System.IO.DirectoryInfo(directory.Path);
                // Hidden entries are dropped first, as judged by Utility.IsFileVisible.
                var dirFiles = dir.GetFileSystemInfos().Where(item => Utility.IsFileVisible(item));
                foreach (System.IO.FileSystemInfo fileSystemInfo in dirFiles)
                {
                    // Only folders, so the user can keep browsing, and files with the
                    // configuration extension are kept. The comparison ignores letter case.
                    // FileSystemInfo.Extension and Path.GetExtension both include the leading dot,
                    // so this filter and the check in LoadToolConfiguration accept the same files.
                    if (Utility.IsDirectory(fileSystemInfo) || fileSystemInfo.Extension.Equals(Constants.CONFIG_FILE_FORMAT, StringComparison.OrdinalIgnoreCase))
                    {
                        contents.Add(fileSystemInfo);
                    }
                }

                Dir = dir;

                // With no matching entries the adapter is left untouched and the message text view
                // becomes the list's empty view, which ListView shows only while the adapter holds
                // no items.
                if (contents != null && contents.ToList().Count > 0)
                {
                    // The bottom bar shows the same prompt that restore shows when no file has
                    // been picked.
                    SetBottomBarNotifications(Resources.GetString(Resource.String.BInfo_Str2));
                    FilesListAdapter.AddDirectoryContents(contents);
                    LstFiles.RefreshDrawableState();
                }
                else
                {
                    LstFiles.EmptyView = this.FindViewById<TextView>(Resource.Id.txtFilesMessage);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// The Java file object exists only for this call and is disposed once the listing is done.
        /// </summary>
        private void ListFiles(string path)
        {
            Java.IO.File directory = new Java.IO.File(path);
            ListFiles(directory);
            directory.Dispose();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Starts the adapter with an empty array, attaches it, then lists the starting folder.
        /// </summary>
        private void UpdateView()
        {
            FilesListAdapter = new FilesListAdapter(this, new System.IO.FileSystemInfo[0]);
            LstFiles.Adapter = FilesListAdapter;

            if (!string.IsNullOrWhiteSpace(Constants.ConfigurationFilesDirectory))
            {
                // SelectedFile points at a folder here, but IsFileSelected stays false, so restore
                // cannot use it until a file is tapped.
                SelectedFile = new Java.IO.File(Constants.ConfigurationFilesDirectory);
            }
            else
            {
                // With no configured directory, SelectedFile and the listing below both use
                // external storage.
                SelectedFile = Android.OS.Environment.ExternalStorageDirectory; ;
            }
            ListFiles(SelectedFile);
        }

        private void InitComp()
        {
            // Both ids come from the LoadOfflineConfigView layout returned by LayoutResource.
            LstFiles = this.FindViewById<ListView>(Resource.Id.lstFiles);
            BtnRestore = this.FindViewById<Button>(Resource.Id.btnrestore);

            //Wiring Events
            LstFiles.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(ListFiles_ItemClick);
            // The activity is its own click listener; OnClick tells the restore button apart by
            // its id.
            BtnRestore.SetOnClickListener(this);
        }


        private void ShowProgressDialog()
        {
            // Any open dialog is closed first, so only one custom dialog shows at a time.
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.Alert_Str3), Resources.GetString(Resource.String.Alert_Str7),
                                false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
        }

        /// <summary>
        /// Public and static, so the value outlives this activity. LoadToolConfiguration sets it
        /// from the decrypted metadata, and LoadConfiguration reads it, so it must be set before
        /// LoadConfiguration runs. It is set even when later checks reject the file.
        /// </summary>
        public static string SavedModelNumber = string.Empty;


        /// <summary>
        /// Compares only the five characters starting at index 3. For example, "ABC12345X" and
        /// "QRS12345Y" both give "12345" and match, whatever their other characters are.
        /// </summary>
        private bool ValidateToolModelNumber(string SavedToolModelNumber, string ConnectedToolModelNumber)
        {
            string SavedModel = SavedToolModelNumber.Substring(3, 5);
            string ConnectedModel = ConnectedToolModelNumber.Substring(3, 5);
            if (SavedModel.Equals(ConnectedModel))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Plain case-sensitive equality. The caller has already ruled out a null or empty saved
        /// value.
        /// </summary>
        private bool ValidateToolQXFeature(string SavedToolQxFeature, string ConnectedToolQxFeature)
        {
            if (SavedToolQxFeature.Equals(ConnectedToolQxFeature))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Reads the chosen backup and, if it passes each check, loads it. Every outcome except a
        /// wrong extension closes the progress dialog and shows either a bottom-bar message or the
        /// success dialog.
        /// </summary>
        public async Task LoadToolConfiguration(Java.IO.File SelectedFile)
        {
            try
            {
                var filePath = SelectedFile.AbsolutePath;

                if (System.IO.Path.GetExtension(filePath).Equals(Constants.CONFIG_FILE_FORMAT, StringComparison.OrdinalIgnoreCase))
                {
                    // FileMgr.LoadFile gets only the name of the file's parent folder, not its
                    // full path, plus the file name. For a file in /root/Backups, the arguments
                    // are "Backups" and that file's name.
                    var toolConfigurationContent = await FileMgr.LoadFile(System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(filePath)), SelectedFile.Name);

                    // Content that is not JSON gets the Alert_Str44 message; every later content
                    // failure uses Alert_Str43 instead.
                    if (Utility.IsValidJson(toolConfigurationContent))
                    {
                        var backupObject = JsonConvert.DeserializeObject<BackupSaved>(toolConfigurationContent);
                        if (backupObject != null)
                        {
                            // MetaData is itself a JSON string inside the backup, so it is
                            // deserialized a second time before decryption. ActualData is handled
                            // the same way below.
                            ToolMetaData metaData = JsonConvert.DeserializeObject<ToolMetaData>(backupObject.MetaData);

                            ToolMetaData decryptedMetaData = Utility.DecryptMetaData(this, metaData);

                            var toolModelNumber = string.Empty;
                            var toolQxFeature = string.Empty;
                            if (decryptedMetaData != null)
                            {
                                toolModelNumber = decryptedMetaData.ToolModelNumber;
                                // The model number is also kept in the static field so that
                                // LoadConfiguration can pass it to
                                // ModelNumberActivity.GetTargetTorque_ModelNumber.
                                SavedModelNumber = decryptedMetaData.ToolModelNumber;
                                toolQxFeature = decryptedMetaData.ETSQxFeatures;
                            }
                            else
                            {
                                CustomAlertDialog.DismissDialog();
                                SetBottomBarNotifications(Resources.GetString(Resource.String.Alert_Str43));
                                return;
                            }
                            // A null result ends the load with the invalid-file message.
                            var tempToolConfig = Utility.JsonToDictionaryConv(backupObject.ActualData);

                            if (tempToolConfig == null)
                            {
                                CustomAlertDialog.DismissDialog();
                                SetBottomBarNotifications(Resources.GetString(Resource.String.Alert_Str43));
                                return;
                            }

                            // The decrypted page dictionary is what LoadConfiguration decodes.
                            var ToolConfigOffline = Utility.DecryptBackupDictionary(this, tempToolConfig);

                            // If the metadata has no model number or no QX feature, nothing is
                            // loaded and the invalid-file message is shown.
                            if (!string.IsNullOrEmpty(toolModelNumber) && !string.IsNullOrEmpty(toolQxFeature))
                            {
                                // The backup must match the model number ModelNumberActivity
                                // currently holds as selected; a mismatch shows
                                // KEY_UNABLE_TO_LOAD_CONFIG.
                                if (ValidateToolModelNumber(toolModelNumber, ModelNumberActivity.SelectedModelNumber))
                                {
                                    if (!ValidateToolQXFeature(toolQxFeature, ModelNumberActivity.ETSQXFeatureEnabled))
                                    {
                                        // A QX-feature mismatch does not stop the load; it only
                                        // sets ModelNumberActivity's shared QX flag to "0" before
                                        // loading.
                                        ModelNumberActivity.ETSQXFeatureEnabled = "0";
                                    }

                                    // The 100 is only a starting value; when the dictionary has
                                    // more than one entry, LoadConfiguration replaces it with the
                                    // number parsed from the first key.
                                    LoadConfiguration(ToolConfigOffline, 100);
                                    CustomAlertDialog.DismissDialog();
                                    // This dialog carries LOAD_CONFIG_SUCCESS, which OnOk uses to
                                    // close the activity.
                                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.Alert_Str3), Resources.GetString(Resource.String.LoadConfigSuccess),
                                                        false, false, true, this, AlertDialogIdentifiers.LOAD_CONFIG_SUCCESS);
                                }
                                else
                                {
                                    CustomAlertDialog.DismissDialog();
                                    SetBottomBarNotifications(Constants.KEY_UNABLE_TO_LOAD_CONFIG);
                                }
                            }
                            else
                            {
                                CustomAlertDialog.DismissDialog();
                                SetBottomBarNotifications(Resources.GetString(Resource.String.Alert_Str43));
                            }
                        }
                        else
                        {
                            CustomAlertDialog.DismissDialog();
                            SetBottomBarNotifications(Resources.GetString(Resource.String.Alert_Str43));
                        }
                    }
                    else
                    {
                        CustomAlertDialog.DismissDialog();
                        SetBottomBarNotifications(Resources.GetString(Resource.String.Alert_Str44));
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure in this method, including a too-short model number or a backup page
                // that cannot be decoded, closes the progress dialog and shows that the
                // configuration could not be loaded.
                Android.Util.Log.Error("Exception", e.Message);
                CustomAlertDialog.DismissDialog();
                SetBottomBarNotifications(Constants.KEY_UNABLE_TO_LOAD_CONFIG);
            }
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            // Only the success dialog closes the activity; OK on any other identifier, such as
            // RESTORE_IN_PROGRESS, does nothing here.
            if (dialogEnum == AlertDialogIdentifiers.LOAD_CONFIG_SUCCESS)
            {
                Finish();
            }
        }

        /// <summary>
        /// Decodes the backup pages into AppSettingsFragment.VirtualModeUpdateConfig. A base page
        /// gives the header, the next page gives the first step's fields, later step pages become
        /// ConfigsArray entries, and page base+9 is added when present. Exceptions go back to
        /// LoadToolConfiguration.
        /// </summary>
        public void LoadConfiguration(Dictionary<string, string> ConfigurationDict, int pageNumber)
        {
            try
            {
                ModelNumberActivity.GetTargetTorque_ModelNumber(SavedModelNumber);
                AppSettingsFragment.TempToolConfigOfflineDictionary = new Dictionary<string, string>();
                AppSettingsFragment.VirtualModeUpdateConfig = new ConfigurationDataUpdate();
                // ConfigsArray starts empty on every load, so steps from an earlier restore are
                // not kept.
                AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray = new List<CustomConfigurationData>();

                AppSettingsFragment.TempToolConfigOfflineDictionary = ConfigurationDict;

                AppSettingsFragment.TempToolConfigOfflineDictionary = ConfigurationDict;

                if (AppSettingsFragment.TempToolConfigOfflineDictionary != null)
                {
                    // The header is decoded only when the dictionary has at least two entries.
                    if (AppSettingsFragment.TempToolConfigOfflineDictionary.Count > 1)
                    {
                        string key = string.Empty;

                        foreach (KeyValuePair<string, string> keyValue in AppSettingsFragment.TempToolConfigOfflineDictionary)
                        {
                            key = keyValue.Key;
                            // Keys have the form "<word> <number>", and the first key the
                            // enumeration yields sets the base page: a key "P 120" gives 120. A
                            // key with no space throws, and the load fails.
                            pageNumber = Convert.ToInt32(key.Split(' ')[1]);
                            break;
                        }

                        byte[] configPageByteArray = AppSettingsFragment.TempToolConfigOfflineDictionary[key].StringToByteArray();

                        byte[] switchDownBytes = new byte[4];
                        // Bytes 17 to 20 of the header page form the four-byte cycle delay; the
                        // other header fields below are single bytes at fixed offsets.
                        Array.Copy(configPageByteArray, 17, switchDownBytes, 0, 4);

                        AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps = Convert.ToUInt16(configPageByteArray[2]);
                        AppSettingsFragment.VirtualModeUpdateConfig.Config_ID = 1;
                        AppSettingsFragment.VirtualModeUpdateConfig.DisplayUnit = Convert.ToUInt16(configPageByteArray[1]);
                        AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step = Convert.ToUInt16(configPageByteArray[3]);
                        AppSettingsFragment.VirtualModeUpdateConfig.Cur_Tightening_Mode = Convert.ToUInt16(configPageByteArray[7]);
                        AppSettingsFragment.VirtualModeUpdateConfig.ProgrammedSteps = Convert.ToUInt16(configPageByteArray[25]);
                        AppSettingsFragment.VirtualModeUpdateConfig.Cur_RattlerMode = Convert.ToInt16(configPageByteArray[32]);
                        AppSettingsFragment.VirtualModeUpdateConfig.Cur_Gang_Count = Convert.ToInt16(configPageByteArray[5]);
                        AppSettingsFragment.VirtualModeUpdateConfig.Total_Gang_Count = Convert.ToInt16(configPageByteArray[4]);
                        AppSettingsFragment.VirtualModeUpdateConfig.AssemblyCompleteFlag = Convert.ToUInt16(configPageByteArray[21]);
                        AppSettingsFragment.VirtualModeUpdateConfig.ResetTo = Convert.ToUInt16(configPageByteArray[22]);
                        AppSettingsFragment.VirtualModeUpdateConfig.CycleDelay = switchDownBytes.ConvertBytesToInt();
                        AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement = Convert.ToUInt16(configPageByteArray[6]);

                        // The masked byte is kept as it is, so DisableReverse holds 64 when bit
                        // 0x40 is set and 0 otherwise, not 1 or 0.
                        AppSettingsFragment.VirtualModeUpdateConfig.DisableReverse = Convert.ToUInt16(configPageByteArray[8] & 0x40);
                        AppSettingsFragment.VirtualModeUpdateConfig.SocketSelection = Convert.ToUInt16(configPageByteArray[23]);
                    }
                }
                // Step pages follow the base page. With base 100 and 3 steps, pages 101, 102 and
                // 103 are read: 101 fills the top-level fields and 102 and 103 are appended to
                // ConfigsArray. Missing pages are skipped.
                for (int i = 1; i <= AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps; i++)
                {
                    int pageCounter = i + pageNumber;

                    if (AppSettingsFragment.TempToolConfigOfflineDictionary.ContainsKey(Constants.KEY_PAGE + (i + pageNumber).ToString()))
                    {
                        byte[] configPageByteArray = AppSettingsFragment.TempToolConfigOfflineDictionary[Constants.KEY_PAGE + (i + pageNumber).ToString()].StringToByteArray();

                        if (pageCounter == (pageNumber + 1))
                        {
                            var motorSpeed = ModelNumberActivity.MotorSpeed;
                            

                            byte[] targetBytes = new byte[4];
                            byte[] TorqueLowLimitBytes = new byte[4];
                            byte[] ThresholdBytes = new byte[4];
                            byte[] AngleHighLimitBytes = new byte[4];
                            byte[] AngleLowLimitBytes = new byte[4];
                            byte[] TorqueHighLimitBytes = new byte[4];
                            byte[] SwitchDownBytes = new byte[4];
                            byte[] AccelerationBytes = new byte[4];

                            // Two-byte fields are taken as adjacent byte pairs at fixed offsets;
                            // four-byte fields are copied out just below.
                            byte[] ControlFlagsBytes = { configPageByteArray[1], configPageByteArray[2] };
                            byte[] freeSpeedBytes = { configPageByteArray[39], configPageByteArray[40] };
                            byte[] motorSpeedBytes = { configPageByteArray[35], configPageByteArray[36] };
                            byte[] shiftdownSpeedBytes = { configPageByteArray[37], configPageByteArray[38] };
                            byte[] stepTimeoutBytes = { configPageByteArray[4], configPageByteArray[5] };

                            Array.Copy(configPageByteArray, 10, SwitchDownBytes, 0, 4);
                            Array.Copy(configPageByteArray, 6, ThresholdBytes, 0, 4);
                            Array.Copy(configPageByteArray, 41, AccelerationBytes, 0, 4);
                            Array.Copy(configPageByteArray, 27, AngleHighLimitBytes, 0, 4);
                            Array.Copy(configPageByteArray, 31, AngleLowLimitBytes, 0, 4);
                            Array.Copy(configPageByteArray, 19, TorqueHighLimitBytes, 0, 4);
                            Array.Copy(configPageByteArray, 23, TorqueLowLimitBytes, 0, 4);
                            Array.Copy(configPageByteArray, 15, targetBytes, 0, 4);

                            // Acceleration is stored as a percentage through Util.ValueInPercent,
                            // not as the raw float.
                            AppSettingsFragment.VirtualModeUpdateConfig.Acceleration = Util.ValueInPercent(AccelerationBytes.ByteArrayToFloat());
                            // BitConverter uses the platform's byte order, and the cast to uint
                            // reinterprets a negative value instead of rejecting it.
                            AppSettingsFragment.VirtualModeUpdateConfig.Angle_High_Limit = (uint)BitConverter.ToInt32(AngleHighLimitBytes, 0);
                            AppSettingsFragment.VirtualModeUpdateConfig.AngleLowLimit = (uint)BitConverter.ToInt32(AngleLowLimitBytes, 0);
                            AppSettingsFragment.VirtualModeUpdateConfig.Control_Flags = ControlFlagsBytes.ConvertBytesToInt();
                            AppSettingsFragment.VirtualModeUpdateConfig.MotorSpeed = motorSpeedBytes.ConvertBytesToInt();
                            AppSettingsFragment.VirtualModeUpdateConfig.ShiftdownPoint = SwitchDownBytes.ByteArrayToFloat();

                            var _freespeed = freeSpeedBytes.ConvertBytesToInt();
                            var _shiftdownSpeed = shiftdownSpeedBytes.ConvertBytesToInt();
                            // The raw free and shift-down speeds become RPM using
                            // ModelNumberActivity's ASC rounded to four decimals and its pole
                            // count, so those values must already describe the selected tool.
                            float _FreeSpeedRpm = Util.ToolOutputSpeedInRPM((uint)_freespeed, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);
                            float _ShiftdownSpeedRpm = Util.ToolOutputSpeedInRPM((uint)_shiftdownSpeed, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);

                            // Tools rated at 200 or more keep fractional speeds in the *InFloat
                            // fields; smaller tools get whole RPM rounded up in the *InRPM fields,
                            // for example 1234.2 becomes 1235. Only one pair is set per load.
                            if (ModelNumberActivity.ToolMaxTorque >= 200f)
                            {
                                var _freeSpeedConverted = _FreeSpeedRpm;
                                var _shiftdownSpeedConverted = _ShiftdownSpeedRpm;
                                AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInFloat = (float)_freeSpeedConverted;
                                AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInFloat = (float)_shiftdownSpeedConverted;
                            }
                            else
                            {
                                var _freeSpeedConverted = Math.Ceiling(_FreeSpeedRpm);
                                var _shiftdownSpeedConverted = Math.Ceiling(_ShiftdownSpeedRpm);
                                AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInRPM = (int)_freeSpeedConverted;
                                AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInRPM = (int)_shiftdownSpeedConverted;
                            }

                            AppSettingsFragment.VirtualModeUpdateConfig.ShiftdownType = Convert.ToUInt16(configPageByteArray[14]);
                            AppSettingsFragment.VirtualModeUpdateConfig.Step_Id = Convert.ToUInt16(configPageByteArray[0]);
                            AppSettingsFragment.VirtualModeUpdateConfig.Step_Timeout = BitConverter.ToUInt16(stepTimeoutBytes, 0);
                            AppSettingsFragment.VirtualModeUpdateConfig.Strategy = Convert.ToUInt16(configPageByteArray[3]);
                            AppSettingsFragment.VirtualModeUpdateConfig.Target = targetBytes.ByteArrayToFloat();
                            AppSettingsFragment.VirtualModeUpdateConfig.Threshold = ThresholdBytes.ByteArrayToFloat();
                            AppSettingsFragment.VirtualModeUpdateConfig.Torque_High_Limit = TorqueHighLimitBytes.ByteArrayToFloat();
                            AppSettingsFragment.VirtualModeUpdateConfig.Torque_Low_Limit = TorqueLowLimitBytes.ByteArrayToFloat();

                            // Direction is bit 0, giving 0 or 1; GangDecrement keeps the masked
                            // 0x20 bit, giving 0 or 32.
                            AppSettingsFragment.VirtualModeUpdateConfig.Direction = configPageByteArray[1] & 0x1;
                            AppSettingsFragment.VirtualModeUpdateConfig.GangDecrement = configPageByteArray[1] & 0x20;
                            AppSettingsFragment.VirtualModeUpdateConfig.AudibleAlert = SetAudibleAlertUI(configPageByteArray);
                        }

                        else
                        {
                            // Every step page except the first is decoded by
                            // AppSettingsFragment.GetConfigurationData and appended in page order.
                            CustomConfigurationData _configData = AppSettingsFragment.GetConfigurationData(configPageByteArray);

                            AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Add(_configData);
                        }
                    }
                }
                // Page base+9, for example 109 when the base is 100, is appended after the step
                // pages whenever it exists, whatever the step count.
                if (AppSettingsFragment.TempToolConfigOfflineDictionary.ContainsKey(Constants.KEY_PAGE + (pageNumber + 9).ToString()))
                {
                    byte[] configPageByteArray9 = AppSettingsFragment.TempToolConfigOfflineDictionary[Constants.KEY_PAGE + (pageNumber + 9).ToString()].StringToByteArray();

                    CustomConfigurationData configData9 = AppSettingsFragment.GetConfigurationData(configPageByteArray9);

                    AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Add(configData9);
                }

                // The finished configuration is also assigned to VirtualModetempUpdateConfig.
                AppSettingsFragment.VirtualModetempUpdateConfig = AppSettingsFragment.VirtualModeUpdateConfig;
            }
            catch (Exception)
            {
                // A page that cannot be decoded fails the load, so LoadToolConfiguration reports
                // it instead of the success dialog.
                throw;
            }
        }

        /// <summary>
        /// Reads the alert setting from bits of byte 1, giving priority to 0x10. For example, 0x14
        /// returns 16, 0x04 returns 4 and 0x00 returns 0.
        /// </summary>
        public int SetAudibleAlertUI(byte[] payload)
        {
            int buzzerOn = payload[1] & 0x10;
            int buzzerOff = payload[1] & 0x04;


            if (buzzerOn == 0x10)
            {
                return buzzerOn;
            }
            else if (buzzerOff == 0x04)
            {
                return buzzerOff;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Because this method is async void, its own try/catch is the only place to handle errors
        /// from the awaited load; the exception message goes straight to the bottom bar.
        /// </summary>
        private async void LoadConfigurationToTool()
        {
            try
            {
                if (IsFileSelected)
                {
          
                    // The bottom bar is cleared before the load so that an old message cannot be
                    // mistaken for this result.
                    SetBottomBarNotifications("");
                    ShowProgressDialog();
                    await LoadToolConfiguration(SelectedFile);
                }
                else
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.BInfo_Str2));
                }
            }
            catch (Exception e)
            {
                CustomAlertDialog.DismissDialog();
                SetBottomBarNotifications(e.Message);
            }
        }
        #endregion

        #region Public Overriden Methods
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.LoadOfflineConfigView;
            }
        }

        /// <summary>
        /// Permissions are checked again on every click, because the check in OnCreate may have
        /// failed or permission may have changed since then.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == BtnRestore.Id)
            {
                if (CheckReadWritePermissions())
                {
                    isLoadingStarted = true;
                    LoadConfigurationToTool();

                }
            }
        }
        #endregion
    }
}
