/*
 * Turns the virtual-mode tool settings into hex-encoded configuration pages and saves them as an
 * encrypted file on the device. A tap on the save button passes a permission check.
 * SaveConfiguration then has ToolConfigPages fill a fresh TempToolConfigOfflineDictionary: for
 * each page, CreateOfflinePayload takes the stored hex from ToolConfigOfflineDictionary, patches
 * its bytes from configData and stores the result under the same key. SaveOfflineConfigurationFile
 * refuses an existing file name, shows a progress dialog, awaits SaveConfigurationData and then
 * posts a success dialog whose OK closes the activity. The settings come from static members of
 * AppSettingsFragment and ModelNumberActivity, and OperationStarted keeps a second file save from
 * starting while one is running.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Newtonsoft.Json;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MileLia.BusinessLogic;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// The activity is portrait only, and because ConfigChanges.Locale is declared it is not
    /// recreated when the locale changes.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Locale, Label = "SaveOfflineConfiguration", Theme = "@style/AppTheme",
              ScreenOrientation = ScreenOrientation.Portrait)]
    public class SaveOfflineConfiguration : BaseActivity, View.IOnClickListener, IResponseListener, CustomDialogs.IAlertDialogListener
    {
        private static readonly string TAG = typeof(BackupActivity).FullName;
        /// <summary>
        /// Shared working record that ToolConfigPages rebuilds on each save and that
        /// CreateOfflinePayload, LastPageData and PackToolConfigurationStepOne all read, so it only
        /// holds meaningful values during one ToolConfigPages run.
        /// </summary>
        private ConfigurationDataUpdate configData;
        /// <summary>
        /// Display unit and rattler mode read back from the stored page 100 and compared with
        /// configData, so that those bytes are rewritten only when they differ.
        /// </summary>
        private int PreviousDisplayUnit, PreviousrattleMode;
        /// <summary>
        /// Set true just before the file save starts; reset to false when the name already exists,
        /// when the save fails and when the delayed success runnable runs. SaveConfiguration stops
        /// early while it is true.
        /// </summary>
        private bool OperationStarted = false;

        /// <summary>
        /// Used to post the success dialog two seconds after the file has been written.
        /// </summary>
        private Handler handler;
        private EditText EdtFileName;
        private Button BtnSaveFile;
        private InputMethodManager InputMgr;
        /// <summary>
        /// Count of ConfigsArray entries; it chooses the single-step or multi-step path in
        /// ToolConfigPages, bounds the step loop, locates the entry used for page 109 and is passed
        /// to every packing call as the step count.
        /// </summary>
        private int StepsProgrammedInConfig1;
        private static QxController controller;
        private FileManager FileMgr;
        /// <summary>
        /// Cleaned file name without extension, set by SaveOfflineConfigurationFile and read by
        /// SaveConfigurationData, so the two must run in that order.
        /// </summary>
        private string ConfigurationFileName;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A Handler built with no arguments binds to the looper of the calling thread, here
            // the UI thread, so runnables posted to it run there.
            handler = new Handler();
            FileMgr = new FileManager();
            InputMgr = (InputMethodManager)GetSystemService(Context.InputMethodService);
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.save_config));
            ShowBackButton();
            // InitComp has to run before the default name is written, because it is what assigns
            // EdtFileName.
            InitComp();
            EdtFileName.Text = DefaultConfigFileName();
        }

        /// <summary>
        /// Builds the suggested name from the first three characters of the selected model number,
        /// a fixed block of five zeros and the local date as month, day and two-digit year; a model
        /// "ABC123" gives "ABC-00000-" followed by those six digits. The model number needs at
        /// least three characters or Substring throws.
        /// </summary>
        private string DefaultConfigFileName()
        {
            string ModelNo = ModelNumberActivity.SelectedModelNumber.Substring(0, 3);
            string Sno = "00000";
            return ModelNo + "-" + Sno + "-" + DateTime.Now.ToString("MMddyy");
        }

        /// <summary>
        /// Supplies the save_configuration layout, which must contain the modelNumberTxt and
        /// save_configuration_btn views that InitComp looks up.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.save_configuration;
            }
        }
        /// <summary>
        /// Looks up the name field and the save button and routes button taps to OnClick.
        /// </summary>
        private void InitComp()
        {
            EdtFileName = FindViewById<EditText>(Resource.Id.modelNumberTxt);
            BtnSaveFile = FindViewById<Button>(Resource.Id.save_configuration_btn);
            BtnSaveFile.SetOnClickListener(this);

        }
        /// <summary>
        /// Builds every page of the offline configuration into TempToolConfigOfflineDictionary.
        /// Page 100 holds the general settings, pages 101 to 108 hold steps 1 to 8, and page 109 is
        /// written last by LastPageData when ConfigsArray holds an entry. One configData instance
        /// is reused for every page, so any field a page does not set keeps the value left by the
        /// page before it.
        /// </summary>
        private void ToolConfigPages()
        {
            int pageNumber = 100;
            // A new record each run, so no value from a previous save carries into this one.
            configData = new ConfigurationDataUpdate();
            configData.Config_ID = 1;
            configData.Cur_Num_Steps = AppSettingsFragment.VirtualModeUpdateConfig.Cur_Gang_Count;
            configData.DisplayUnit = AppSettingsFragment.VirtualModeUpdateConfig.DisplayUnit;
            configData.Cur_Tightening_Mode = AppSettingsFragment.VirtualModeUpdateConfig.Cur_Tightening_Mode;
            configData.ProgrammedSteps = AppSettingsFragment.VirtualModeUpdateConfig.ProgrammedSteps;
            configData.AudibleAlert = AppSettingsFragment.VirtualModeUpdateConfig.AudibleAlert;
            configData.AssemblyComplete = AppSettingsFragment.VirtualModeUpdateConfig.AssemblyComplete;
            configData.AssemblyCompleteFlag = AppSettingsFragment.VirtualModeUpdateConfig.AssemblyCompleteFlag;
            configData.AutoIncrement = AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement;
            configData.Total_Gang_Count = AppSettingsFragment.VirtualModeUpdateConfig.Total_Gang_Count;
            configData.Cur_RattlerMode = AppSettingsFragment.VirtualModeUpdateConfig.Cur_RattlerMode;
            configData.CycleDelay = AppSettingsFragment.VirtualModeUpdateConfig.CycleDelay;
            configData.DisableReverse = AppSettingsFragment.VirtualModeUpdateConfig.DisableReverse;
            configData.GangDecrement = AppSettingsFragment.VirtualModeUpdateConfig.GangDecrement;
            configData.ResetTo = AppSettingsFragment.VirtualModeUpdateConfig.ResetTo;
            configData.SocketSelection = AppSettingsFragment.VirtualModeUpdateConfig.SocketSelection;
            // Read before page 100 is packed, because PackToolConfigurationGeneralSettings
            // receives this count.
            StepsProgrammedInConfig1 = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Count;

            // Page 100 is packed from the general fields only, before any UpdateSelectedStrategy
            // call in this run, so it is packed with the strategy that was selected beforehand.
            CreateOfflinePayload(100);


            // With zero or one ConfigsArray entries, page 101 is the only step page and comes from
            // the top-level step fields; with exactly one entry, page 109 is still written
            // afterwards from ConfigsArray[0].
            if (StepsProgrammedInConfig1 <= 1)
            {
                pageNumber = 101;
                configData.Acceleration = AppSettingsFragment.VirtualModeUpdateConfig.Acceleration;
                configData.AngleLowLimit = AppSettingsFragment.VirtualModeUpdateConfig.AngleLowLimit;
                configData.Angle_High_Limit = AppSettingsFragment.VirtualModeUpdateConfig.Angle_High_Limit;
                configData.Step_Id = 1;
                configData.Cur_Step = 1;
                configData.Torque_High_Limit = AppSettingsFragment.VirtualModeUpdateConfig.Torque_High_Limit;
                configData.Torque_Low_Limit = AppSettingsFragment.VirtualModeUpdateConfig.Torque_Low_Limit;

                configData.ShiftdownPoint = AppSettingsFragment.VirtualModeUpdateConfig.ShiftdownPoint;
                configData.Step_Timeout = AppSettingsFragment.VirtualModeUpdateConfig.Step_Timeout;
                // Tools rated 200 or more carry free and shift-down speeds in the float fields,
                // smaller tools in the RPM fields; PackToolConfigurationStepOne and LastPageData
                // use the same test to pick the pair.
                if (ModelNumberActivity.ToolMaxTorque >= 200)
                {
                    configData.FreeSpeedInFloat = AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInFloat;
                    configData.ShiftDownSpeedInFloat = AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInFloat;
                }
                else
                {
                    configData.FreeSpeedInRPM = AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInRPM;
                    configData.ShiftDownSpeedInRPM = AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInRPM;
                }
                configData.Threshold = AppSettingsFragment.VirtualModeUpdateConfig.Threshold;

                configData.Target = AppSettingsFragment.VirtualModeUpdateConfig.Target;
                configData.Direction = AppSettingsFragment.VirtualModeUpdateConfig.Direction;
                configData.Strategy = AppSettingsFragment.VirtualModeUpdateConfig.Strategy;
                configData.Cur_RattlerMode = AppSettingsFragment.VirtualModeUpdateConfig.Cur_RattlerMode;

                // Stores the strategy so that the packing call, which reads
                // Utility.GetSelectedStrategy, sees this step's strategy; it must come before
                // CreateOfflinePayload.
                Utility.UpdateSelectedStrategy(configData.Strategy);
                CreateOfflinePayload(pageNumber);
            }
            else
            {
                // With several entries, step 1 again comes from the top-level fields and step n
                // from ConfigsArray[n - 2]. With three entries, page 101 is built from the
                // top-level fields, 102 from entry 0 and 103 from entry 1, and entry 2 is left for
                // page 109.
                pageNumber = 101;
                for (int step = 1; step <= StepsProgrammedInConfig1; step++)
                {
                    // pageNumber becomes 0 right after page 101 is written, so only the first pass
                    // takes this branch and every later pass takes the else branch.
                    if (pageNumber == 101)
                    {
                        configData.Acceleration = AppSettingsFragment.VirtualModeUpdateConfig.Acceleration;
                        configData.AngleLowLimit = AppSettingsFragment.VirtualModeUpdateConfig.AngleLowLimit;
                        configData.Angle_High_Limit = AppSettingsFragment.VirtualModeUpdateConfig.Angle_High_Limit;
                        configData.Step_Id = step;
                        configData.Cur_Step = step;
                        configData.Torque_High_Limit = AppSettingsFragment.VirtualModeUpdateConfig.Torque_High_Limit;
                        configData.Torque_Low_Limit = AppSettingsFragment.VirtualModeUpdateConfig.Torque_Low_Limit;
                        configData.ShiftdownPoint = AppSettingsFragment.VirtualModeUpdateConfig.ShiftdownPoint;
                        configData.Step_Timeout = AppSettingsFragment.VirtualModeUpdateConfig.Step_Timeout;
                        if (ModelNumberActivity.ToolMaxTorque >= 200)
                        {
                            configData.FreeSpeedInFloat = AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInFloat;
                            configData.ShiftDownSpeedInFloat = AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInFloat;
                        }
                        else
                        {
                            configData.FreeSpeedInRPM = AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInRPM;
                            configData.ShiftDownSpeedInRPM = AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInRPM;
                        }
                        configData.Threshold = AppSettingsFragment.VirtualModeUpdateConfig.Threshold;

                        configData.Target = AppSettingsFragment.VirtualModeUpdateConfig.Target;
                        configData.Direction = AppSettingsFragment.VirtualModeUpdateConfig.Direction;
                        configData.Strategy = AppSettingsFragment.VirtualModeUpdateConfig.Strategy;
                        Utility.UpdateSelectedStrategy(configData.Strategy);
                        pageNumber = 101;
                        CreateOfflinePayload(pageNumber);
                        pageNumber = 0;
                    }
                    else
                    {
                        // Seeds a default stored page for this step if none exists, because
                        // CreateOfflinePayload writes nothing for a page missing from
                        // ToolConfigOfflineDictionary.
                        AssignDummyPayloads(step);
                        configData.Acceleration = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].Acceleration;
                        configData.AngleLowLimit = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].AngleLowLimit;
                        configData.Angle_High_Limit = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].Angle_High_Limit;
                        configData.Step_Id = step;
                        configData.Cur_Step = step;
                        configData.Torque_High_Limit = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].Torque_High_Limit;
                        configData.Torque_Low_Limit = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].Torque_Low_Limit;
                        configData.ShiftdownPoint = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].ShiftdownPoint;
                        configData.Step_Timeout = (int)AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].Step_Timeout;
                        if (ModelNumberActivity.ToolMaxTorque >= 200)
                        {
                            configData.FreeSpeedInFloat = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].FreeSpeedInFloat;
                            configData.ShiftDownSpeedInFloat = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].ShiftDownSpeedInFloat;
                        }
                        else
                        {
                            configData.FreeSpeedInRPM = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].FreeSpeedInRPM;
                            configData.ShiftDownSpeedInRPM = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].ShiftDownSpeedInRPM;
                        }
                        configData.Threshold = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].Threshold;

                        configData.Target = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].Target;
                        configData.Direction = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].Direction;
                        configData.Strategy = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[(step - 2)].Strategy;
                        Utility.UpdateSelectedStrategy(configData.Strategy);
                        // Steps 2 to 8 map to pages 102 to 108.
                        pageNumber = step + 100;
                        CreateOfflinePayload(pageNumber);
                    }
                }
            }
            // Page 109 comes from the last ConfigsArray entry, so a configuration without
            // entries is saved without it.
            if (StepsProgrammedInConfig1 > 0)
                LastPageData(AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[StepsProgrammedInConfig1 - 1]);
        }
        /// <summary>
        /// Only OK on the success dialog closes the activity; OK on any other dialog is ignored.
        /// </summary>
        public void OnOk(CustomDialogs.AlertDialogIdentifiers dialogEnum)
        {
            switch (dialogEnum)
            {
                case CustomDialogs.AlertDialogIdentifiers.SAVE_CONFIG_SUCCESS:
                    Finish();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Only the step id, the high torque limit and the speed pair are replaced. Cur_Step and
        /// every other field keep the values of the last step page, and
        /// PackToolConfigurationReverseStep receives them unchanged.
        /// </summary>
        private void LastPageData(CustomConfigurationData customConfigurationData)
        {
            configData.Step_Id = 9;
            configData.Torque_High_Limit = customConfigurationData.Torque_High_Limit;

            if (ModelNumberActivity.ToolMaxTorque >= 200)
            {
                configData.FreeSpeedInFloat = customConfigurationData.FreeSpeedInFloat;
                configData.ShiftDownSpeedInFloat = customConfigurationData.ShiftDownSpeedInFloat;
            }
            else
            {
                configData.FreeSpeedInRPM = customConfigurationData.FreeSpeedInRPM;
                configData.ShiftDownSpeedInRPM = customConfigurationData.ShiftDownSpeedInRPM;
            }
            CreateOfflinePayload(109);
        }

        /// <summary>
        /// Works only on pages already held in ToolConfigOfflineDictionary: the stored hex is
        /// turned into bytes, patched according to the page number and added to
        /// TempToolConfigOfflineDictionary under the same key. A missing dictionary or page writes
        /// nothing, and because Add throws on a duplicate key, each page can be produced only once
        /// per run.
        /// </summary>
        private void CreateOfflinePayload(int pagenumber)
        {
            if (AppSettingsFragment.ToolConfigOfflineDictionary != null &&
            AppSettingsFragment.ToolConfigOfflineDictionary.ContainsKey(Constants.KEY_PAGE + pagenumber))
            {
                string getValues = AppSettingsFragment.ToolConfigOfflineDictionary[Constants.KEY_PAGE + pagenumber];
                byte[] payload = Util.StringToByteArray(getValues);
                if (pagenumber == 100)
                {
                    PreviousDisplayUnit = Convert.ToUInt16(payload[1]);
                    PreviousrattleMode = Convert.ToInt16(payload[32]);
                    if (PreviousDisplayUnit != configData.DisplayUnit)
                    {
                        Array.Copy(new byte[] { Convert.ToByte(configData.DisplayUnit) }, 0, payload, 1, 1);
                    }
                    if (PreviousrattleMode != configData.Cur_RattlerMode)
                    {
                        Array.Copy(new byte[] { Convert.ToByte(configData.Cur_RattlerMode) }, 0, payload, 32, 1);
                    }
                    // Bit value 64 of byte 8 is set when DisableReverse equals 64 and cleared for
                    // any other value; only the low byte of the int result is copied back.
                    if (configData.DisableReverse == 64)
                    {
                        Array.Copy(BitConverter.GetBytes(payload[8] | 64), 0, payload, 8, 1);
                    }
                    else
                    {
                        Array.Copy(BitConverter.GetBytes(payload[8] & ~(64)), 0, payload, 8, 1);
                    }
                    // Convert.ToByte throws OverflowException for numeric values outside 0 to 255,
                    // which ends the build and reaches SaveConfiguration's catch.
                    Array.Copy(new byte[] { Convert.ToByte(configData.Total_Gang_Count) }, 0, payload, 4, 1);
                    Array.Copy(new byte[] { Convert.ToByte(configData.AssemblyCompleteFlag) }, 0, payload, 21, 1);
                    Array.Copy(new byte[] { Convert.ToByte(configData.SocketSelection) }, 0, payload, 23, 1);
                    Array.Copy(new byte[] { Convert.ToByte(configData.ResetTo) }, 0, payload, 22, 1);
                    // Only the first byte of the BitConverter result is kept for AutoIncrement,
                    // while CycleDelay fills four bytes, 17 to 20.
                    Array.Copy(BitConverter.GetBytes(configData.AutoIncrement), 0, payload, 6, 1);
                    Array.Copy(BitConverter.GetBytes(configData.CycleDelay), 0, payload, 17, 4);
                    // The patched bytes then pass through PackToolConfigurationGeneralSettings
                    // with the current strategy and step count, and its result is what gets
                    // stored.
                    payload = ToolConfigurationManager.PackToolConfigurationGeneralSettings(payload, Utility.GetSelectedStrategy(), StepsProgrammedInConfig1);
                    string parsepayload = (Util.ByteArrayToHexString(payload));
                    AppSettingsFragment.TempToolConfigOfflineDictionary.Add(Constants.KEY_PAGE + pagenumber, parsepayload);
                }
                else if (pagenumber == 101 || pagenumber == 102 || pagenumber == 103 || pagenumber == 104 || pagenumber == 105 || pagenumber == 106 || pagenumber == 107 || pagenumber == 108)
                {
                    payload = PackToolConfigurationStepOne(payload, Utility.GetSelectedUserMode(), Utility.GetSelectedStrategy(),
                                                                     "", StepsProgrammedInConfig1, configData, ModelNumberActivity.NumberOfPoles, ModelNumberActivity.ASC, ModelNumberActivity.MotorSpeed, ModelNumberActivity.ToolMaxTorque);
                    string parsepayload = (Util.ByteArrayToHexString(payload));

                    AppSettingsFragment.TempToolConfigOfflineDictionary.Add(Constants.KEY_PAGE + pagenumber, parsepayload);
                }
                else if (pagenumber == 109)
                {
                    // Page 109 alone goes through the reverse-step packer, with the motor speed,
                    // pole count, angle scale constant and maximum torque of the selected model.
                    payload = ToolConfigurationManager.PackToolConfigurationReverseStep(payload, Utility.GetSelectedStrategy(), "", StepsProgrammedInConfig1,
                                                                                        ModelNumberActivity.MotorSpeed, configData, ModelNumberActivity.NumberOfPoles, ModelNumberActivity.ASC, ModelNumberActivity.ToolMaxTorque);

                    string parsepayload = (Util.ByteArrayToHexString(payload));
                    AppSettingsFragment.TempToolConfigOfflineDictionary.Add(Constants.KEY_PAGE + pagenumber, parsepayload);
                }
            }
        }
        /// <summary>
        /// Steps 2 to 8 each get a fixed default hex page when ToolConfigOfflineDictionary lacks
        /// one, and an existing page is never replaced. The seed is added to the stored dictionary
        /// itself, so it remains there after this save.
        /// </summary>
        private void AssignDummyPayloads(int StepId)
        {
            string responsePayload = string.Empty;
            int pageNumber = 0;
            switch (StepId)
            {
                case 2:
                    pageNumber = 102;
                    responsePayload = "02030000983A0000000000000000009A991941CDCC2C41666606410F27000000000000204EA00F204E0000803F00000000000000000000000000000000000000";
                    break;
                case 3:
                    pageNumber = 103;
                    responsePayload = "03030000983A0000000000000000009A991941CDCC2C41666606410F27000000000000204EA00F204E0000803F00000000000000000000000000000000000000";
                    break;
                case 4:
                    pageNumber = 104;
                    responsePayload = "04030000983A0000000000000000009A991941CDCC2C41666606410F27000000000000204EA00F204E0000803F00000000000000000000000000000000000000";
                    break;
                case 5:
                    pageNumber = 105;
                    responsePayload = "05030000983A0000000000000000009A991941CDCC2C41666606410F27000000000000204EA00F204E0000803F00000000000000000000000000000000000000";
                    break;
                case 6:
                    pageNumber = 106;
                    responsePayload = "06030000983A0000000000000000009A991941CDCC2C41666606410F27000000000000204EA00F204E0000803F00000000000000000000000000000000000000";
                    break;
                case 7:
                    pageNumber = 107;
                    responsePayload = "07030000983A0000000000000000009A991941CDCC2C41666606410F27000000000000204EA00F204E0000803F00000000000000000000000000000000000000";
                    break;
                case 8:
                    pageNumber = 108;
                    responsePayload = "08030000983A0000000000000000009A991941CDCC2C41666606410F27000000000000204EA00F204E0000803F00000000000000000000000000000000000000";
                    break;
            }
            if (AppSettingsFragment.ToolConfigOfflineDictionary.ContainsKey(Constants.KEY_PAGE + pageNumber) == false)
                AppSettingsFragment.ToolConfigOfflineDictionary.Add(Constants.KEY_PAGE + pageNumber, responsePayload);
        }
        /// <summary>
        /// Writes one step's values into a step page in place and returns the same array. Byte 3
        /// gets 0 for the torque strategy and 1 for the angle strategy, and is left alone for any
        /// other. The target and the four limits take four bytes each, covering bytes 15 to 34.
        /// </summary>
        private static byte[] PackToolConfigurationStepOne(byte[] payload, string SelectedUserMode, string UserSelectedStrategy,  string SelectedParameter, int StepsProgrammedInConfig, ConfigurationDataUpdate ConfigData, int NumberOfPoles, float AngleScaleConstant, uint ToolMaxMotorSpeed, float ToolMaxTorque)
        {
            if (UserSelectedStrategy.Equals(Constants.KEY_TORQUE))
            {
                Array.Copy(new Byte[] { Convert.ToByte(0) }, 0, payload, 3, 1);
            }
            else if (UserSelectedStrategy.Equals(Constants.KEY_ANGLE))
            {
                Array.Copy(new Byte[] { Convert.ToByte(1) }, 0, payload, 3, 1);
            }
            Array.Copy(BitConverter.GetBytes(ConfigData.Target), 0, payload, 15, 4);
            Array.Copy(BitConverter.GetBytes(ConfigData.Torque_High_Limit), 0, payload, 19, 4);
            Array.Copy(BitConverter.GetBytes(ConfigData.Torque_Low_Limit), 0, payload, 23, 4);
            Array.Copy(BitConverter.GetBytes(ConfigData.Angle_High_Limit), 0, payload, 27, 4);
            Array.Copy(BitConverter.GetBytes(ConfigData.AngleLowLimit), 0, payload, 31, 4);
            // A timeout below 1000 is taken as seconds and scaled, so 5 becomes 5000 while 1500
            // stays 1500; two bytes of the Util.ConvertIntToBytes result go to bytes 4 and 5.
            var timeout = ConfigData.Step_Timeout;
            if ( timeout < 1000)
            {
                timeout = (ConfigData.Step_Timeout * 1000);
            }
            Array.Copy(Util.ConvertIntToBytes(timeout), 0, payload, 4, 2);
            Array.Copy(BitConverter.GetBytes(ConfigData.ShiftdownPoint), 0, payload, 10, 4);
            Array.Copy(BitConverter.GetBytes(ConfigData.Threshold), 0, payload, 6, 4);
            // Both speeds go through Util.ActualToolSpeed with the tool's motor speed, the angle
            // scale constant rounded to four places and the pole count; free speed goes to bytes
            // 39 and 40, shift-down speed to bytes 37 and 38.
            if (ToolMaxTorque >= 200)
            {
                var stall = Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles);
                var stalldw = Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.ShiftDownSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles);
                Array.Copy(Util.ConvertIntToBytes((int)stall), 0, payload, 39, 2);
                Array.Copy(Util.ConvertIntToBytes((int)stalldw), 0, payload, 37, 2);
            }
            else
            {
                // Smaller tools pass the RPM values, cast to uint.
                var stall = Util.ActualToolSpeed(ToolMaxMotorSpeed, (uint)ConfigData.FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles);
                var stalldw = Util.ActualToolSpeed(ToolMaxMotorSpeed, (uint)ConfigData.ShiftDownSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles);
                Array.Copy(Util.ConvertIntToBytes((int)stall), 0, payload, 39, 2);
                Array.Copy(Util.ConvertIntToBytes((int)stalldw), 0, payload, 37, 2);
            }

            // Acceleration is converted by Util.ActualValue before four bytes are written from
            // byte 41.
            Array.Copy(BitConverter.GetBytes(Util.ActualValue(ConfigData.Acceleration)), 0, payload, 41, 4);

            // Byte 1 holds flag bits: direction 0 clears bit value 1, direction 1 sets it, and any
            // other direction leaves it as stored.
            if (ConfigData.Direction == 0)
                Array.Copy(BitConverter.GetBytes(payload[1] & ~(1)), 0, payload, 1, 2);
            else if (ConfigData.Direction == 1)
                Array.Copy(BitConverter.GetBytes(payload[1] | 1), 0, payload, 1, 2);

            // Bits 4 and 16 are kept exclusive: 4 sets bit 4 and clears 16, 16 does the reverse,
            // and any other value clears both. AudibleAlert and GangDecrement are set once from
            // the general settings, so every step page gets the same bits.
            if (ConfigData.AudibleAlert == 4)
            {
                Array.Copy(BitConverter.GetBytes(payload[1] | 4), 0, payload, 1, 2);
                Array.Copy(BitConverter.GetBytes(payload[1] & ~(16)), 0, payload, 1, 2);
            }
            else if (ConfigData.AudibleAlert == 16)
            {
                Array.Copy(BitConverter.GetBytes(payload[1] | 16), 0, payload, 1, 2);
                Array.Copy(BitConverter.GetBytes(payload[1] & ~(4)), 0, payload, 1, 2);
            }
            else
            {
                Array.Copy(BitConverter.GetBytes(payload[1] & ~(16)), 0, payload, 1, 2);
                Array.Copy(BitConverter.GetBytes(payload[1] & ~(4)), 0, payload, 1, 2);
            }

            // A GangDecrement of exactly 32 sets bit value 32; any other value clears it.
            if (ConfigData.GangDecrement == 32)
            {
                Array.Copy(BitConverter.GetBytes(payload[1] | 32), 0, payload, 1, 2);
            }
            else
            {
                Array.Copy(BitConverter.GetBytes(payload[1] & ~(32)), 0, payload, 1, 2);
            }
            return payload;
        }
        /// <summary>
        /// Hides the soft keyboard first. A blank or whitespace name shows the required-data notice
        /// and builds nothing; otherwise the pages are rebuilt in a new
        /// TempToolConfigOfflineDictionary before OperationStarted is checked.
        /// </summary>
        private void SaveConfiguration()
        {
            try
            {

                InputMgr.HideSoftInputFromWindow(EdtFileName.WindowToken, 0);
                Boolean ValidData = false;
                if (!string.IsNullOrWhiteSpace(EdtFileName.Text.ToString()) && EdtFileName.Text.ToString().Length > 0)
                {
                    AppSettingsFragment.TempToolConfigOfflineDictionary = new Dictionary<string, string>();
                    ToolConfigPages();
                    ValidData = true;
                }
                else
                {
                    ValidData = false;
                }
                // A save already in progress stops here, after the pages were rebuilt but before a
                // second file write starts.
                if (OperationStarted == true)
                    return;
                if (ValidData == true)
                {
                    // The cursor stays hidden while saving and is shown again when the save
                    // succeeds.
                    EdtFileName.SetCursorVisible(false);
                    OperationStarted = true;
                    SaveOfflineConfigurationFile(EdtFileName.Text.ToString(), AppSettingsFragment.TempToolConfigOfflineDictionary);
                }
                else
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.fill_req_data));
                }
            }
            catch (Exception ex)
            {
                // Errors raised while building the pages, such as a byte overflow or a missing
                // ConfigsArray entry, close any open dialog and show the exception message.
                MileLia.Droid.CustomDialogs.CustomAlertDialog.DismissDialog();
                SetBottomBarNotifications(ex.Message);
            }
        }
        /// <summary>
        /// The metadata and the page dictionary are each encrypted, then wrapped together in a
        /// BackupSaved JSON that is written under the cleaned file name. The caller awaits it, so
        /// a failed write reaches the caller's catch.
        /// </summary>
        public async System.Threading.Tasks.Task SaveConfigurationData(ToolMetaData metadata, Dictionary<string, string> ToolConfiguration)
        {
            var metaDataToEncrypt = Utility.EncryptMetaData(MileLiaApplication.Instance, metadata);

            string metaDataNew = JsonConvert.SerializeObject(metaDataToEncrypt);
            var ToolConfigurationData = Utility.EncryptBackupDictionary(MileLiaApplication.Instance, ToolConfiguration);
            string ToolconfigData = Utility.DictionaryToJsonConv(ToolConfigurationData);
            // The encrypted metadata and page dictionary are each serialized to JSON strings
            // first, then nested as string values inside the outer BackupSaved JSON.
            var savetocloud = new BackupSaved() { MetaData = metaDataNew, ActualData = ToolconfigData };
            string resultbackupjson = JsonConvert.SerializeObject(savetocloud);
            await FileMgr.SaveFile(FileManager.CONFIGURATION, ConfigurationFileName + Constants.CONFIG_FILE_FORMAT, resultbackupjson);
        }
        public async void SaveOfflineConfigurationFile(string filename, Dictionary<string, string> ConfigurationDictionary)
        {

            try
            {
                // The name is trimmed and cleaned before the existence check, and both the check
                // and the write append CONFIG_FILE_FORMAT to it.
                ConfigurationFileName = Utility.CleanFileName(filename.Trim());
                // An existing file is never overwritten: the user is told, and OperationStarted is
                // reset so another name can be tried.
                if (FileMgr.IsFileExists(FileManager.CONFIGURATION, ConfigurationFileName + Constants.CONFIG_FILE_FORMAT))
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.file_exists));
                    OperationStarted = false;
                }
                else
                {
                    MileLia.Droid.CustomDialogs.CustomAlertDialog.DismissDialog();
                    // The progress dialog replaces any open dialog and stays until the delayed
                    // runnable or the catch dismisses it.
                    MileLia.Droid.CustomDialogs.CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.file_save), Resources.GetString(Resource.String.config_file_save_progress), false, false, false, this, MileLia.Droid.CustomDialogs.AlertDialogIdentifiers.SAVE_CONFIG_IN_PROGRESS);
                    // The metadata records the selected model number in both model fields and the
                    // maximum torque as text. The remaining fields take fixed values: empty MAC
                    // and version strings, and "1" for the ETS flag and the active configuration.
                    ToolMetaData baseData = new ToolMetaData();
                    baseData.ToolModelNumber = ModelNumberActivity.SelectedModelNumber;
                    baseData.ToolMaxTorque = ModelNumberActivity.ToolMaxTorque.ToString();
                    baseData.ToolMacID = "" ;
                    baseData.ETSQxFeatures = ModelNumberActivity.ETSQXFeatureEnabled;
                    baseData.IsETSEnabled = "1";
                    baseData.RfSoftwareVersion = "";
                    baseData.ActiveConfiguration = "1";
                    baseData.CompleteToolModelNumber = ModelNumberActivity.SelectedModelNumber;
                    baseData.DisplaySoftwareVersion = "" ;
                    

                    await SaveConfigurationData(baseData, AppSettingsFragment.TempToolConfigOfflineDictionary);
                    // The success dialog is posted 2 seconds after the file write completes. A
                    // failed write goes to the catch instead.
                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                        // The shown path is built from the field's text as typed, without the file
                        // extension.
                        String completedFilePath = "sdcard/MileLia/Configuration/" + EdtFileName.Text.ToString();
                        // The shown path uses '>' in place of '/', for example
                        // "sdcard>MileLia>Configuration>name".
                        var savefilePath = completedFilePath.Replace('/', '>');
                        OperationStarted = false;
                        // The field is cleared and the success dialog opens with this activity as
                        // its listener, so its OK reaches OnOk and finishes the activity.
                        RunOnUiThread(() =>
                        {
                            EdtFileName.Text = "";
                            EdtFileName.SetCursorVisible(true);
                            SetBottomBarNotifications(Resources.GetString(Resource.String.config_save_success));
                            MileLia.Droid.CustomDialogs.CustomAlertDialog.DismissDialog();
                            MileLia.Droid.CustomDialogs.CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.file_save), Resources.GetString(Resource.String.config_file_save) + savefilePath, false, false, true, this, MileLia.Droid.CustomDialogs.AlertDialogIdentifiers.SAVE_CONFIG_SUCCESS);
                        });
                    }), 2000);
                }
            }
            catch (Exception ex)
            {
                // A failed save closes the progress dialog, shows the error and lets the user
                // try again.
                MileLia.Droid.CustomDialogs.CustomAlertDialog.DismissDialog();
                string message = ex.Message;
                OperationStarted = false;
                SetBottomBarNotifications(message);
            }
        }
        /// <summary>
        /// Completes a save the same way as the delayed runnable in SaveOfflineConfigurationFile,
        /// but takes the bottom-bar message and the file name for the shown path from its caller.
        /// </summary>
        public void OnSaveConfigurationCompleted(string message, string filename)
        {
            String completedFilePath = "sdcard/MileLia/Configuration/" + filename;
            var savefilePath = completedFilePath.Replace('/', '>');
            OperationStarted = false;
            RunOnUiThread(() =>
            {
                EdtFileName.Text = "";
                EdtFileName.SetCursorVisible(true);
                SetBottomBarNotifications(message);
                MileLia.Droid.CustomDialogs.CustomAlertDialog.DismissDialog();
                MileLia.Droid.CustomDialogs.CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.file_save), Resources.GetString(Resource.String.config_file_save) + savefilePath, false, false, true, this, MileLia.Droid.CustomDialogs.AlertDialogIdentifiers.SAVE_CONFIG_SUCCESS);
            });
        }
        /// <summary>
        /// A save starts only from the save button and only when CheckReadWritePermissions returns
        /// true; otherwise the tap does nothing here.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.save_configuration_btn)
            {
                if (CheckReadWritePermissions() == false)
                    return;
                SaveConfiguration();
            }
        }

        #region Implement : IResponseListener
        /// <summary>
        /// These listener callbacks are empty, so the activity ignores connection, response,
        /// backup, restore and tool information events.
        /// </summary>
        public void OnToolConnected(string message) { }
        public void OnToolDisconnected() { }
        public void OnResponse(string message) { }
        public void IsFileExists(bool FileExists) { }
        public void OnBackupCompleted(string message, string filename) { }
        public void OnRestoreCompleted(string message) { }
        public void RestoreValidationsHandler(string message) { }
        public void ValidateWritePermissionsInBackup() { }
        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams) { }
        public void OnLoadConfiguration(string message) { }
        public void OnSaveToolCycleLogs(string message) { }
        public void ToolInfo(List<ToolInformation> toolInfo) { }
        public void ToolStatusPage(ToolInformation toolInformation) { }

        #endregion
    }
}
