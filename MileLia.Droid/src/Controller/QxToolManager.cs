/*
 * Decodes a tool's configuration pages, stored as strings in a dictionary keyed by page number,
 * into ConfigurationDataUpdate objects, and keeps the results in one shared manager instance.
 * GetCustomToolConfiguration chooses which page numbers to visit and sets configIDPage.
 * UpdateMoreConfigScreenData reads that page's header, its step pages and its ninth sub-page, then
 * files the result in configsData. UpdateActiveConfigurationPage then points UpdateConfig at the
 * active configuration's page if it has been decoded. ToolInfo must be set before decoding,
 * because the step decoders read its torque, scale and pole values. The same instance also checks
 * the passcode and the strategy the user picked, and writes cycle logs to a CSV file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;

namespace MileLia.Droid.Controller
{
    /// <summary>
    /// One instance, reached through GetInstance, carries all of this state, so every screen that
    /// calls it sees the same ToolInfo, UpdateConfig and configsData.
    /// </summary>
    public class QxToolManager
    {
        /// <summary>
        /// Holds the shared instance; GetInstance creates it on first use and returns the same
        /// object after that.
        /// </summary>
        public static QxToolManager QxToolMgr;
        /// <summary>
        /// Replaced with a new editor on every EnableWritePermissions call; nothing else in this
        /// class uses it.
        /// </summary>
        ISharedPreferencesEditor editor;
        /// <summary>
        /// Page number being decoded right now. GetCustomToolConfiguration sets it, and
        /// UpdateMoreConfigScreenData builds every dictionary key from this field, so it has to be
        /// set before that method runs.
        /// </summary>
        int configIDPage = 0;
        /// <summary>
        /// Page 100 holds the header of configuration 0, and GetGeneralConfigParams reads its
        /// general settings from it; UpdateActiveConfigurationPage also maps configuration 0 here.
        /// </summary>
        const int TOOL_CONFIG_ONE_GENERAL_SETTINGS_PAGE = 100;
        /// <summary>
        /// The page just after 100, which holds the first step of configuration 0;
        /// GetConfigurationParams decodes it.
        /// </summary>
        const int TOOL_CONFIG_ONE_STEP1 = 101;

        /// <summary>
        /// Maps a configuration's header page number (100, 110, ... 2200, ...) to its decoded data.
        /// GetCustomToolConfiguration replaces it with an empty map on each call.
        /// </summary>
        public Dictionary<int, ConfigurationDataUpdate> configsData;
        public ToolInformation ToolInfo;
        public string ToolPasscode;

        public Dictionary<string, string> ToolConfiguration;

        public ConfigurationData ConfigData;
        public GeneralConfiguration GenralConfigData;

        /// <summary>
        /// The configuration being decoded while pages are read, and afterwards the one
        /// UpdateActiveConfigurationPage picks as active. The strategy validators and
        /// UpdateToolStrategy read it.
        /// </summary>
        public ConfigurationDataUpdate UpdateConfig;
        public ConfigurationDataUpdate TempUpdateConfig;
        private QxToolManager() { }

        public bool ReadConfigurationRequest = false;
        public bool ReadMoreConfiguration = true;

        public String PreviousFragment = "";
        /// <summary>
        /// Set by SaveToolCycleLogs to the name passed in, without the file extension added there.
        /// </summary>
        public string ToolCycleLogsFileName = "";
        #region Qx Tool Manage APIs

        /// <summary>
        /// Creates the instance lazily on the first call. Every later call returns that same object
        /// until QxToolMgr is reassigned.
        /// </summary>
        public static QxToolManager GetInstance()
        {
            if (QxToolMgr == null)
            {
                QxToolMgr = new QxToolManager();
            }
            return QxToolMgr;
        }

        /// <summary>
        /// Clears the tool identity, its passcode and both pending configuration objects.
        /// configsData, ConfigData and GenralConfigData stay as they are.
        /// </summary>
        public void ClearToolInfo()
        {
            ToolInfo = null;
            ToolPasscode = "";
            TempUpdateConfig = null;
            UpdateConfig = null;
        }

        /// <summary>
        /// Looks up key KEY_PAGE + "101", turns the stored string into bytes and decodes them with
        /// QxUtility.GetConfigData. The result is cached in ConfigData and a decoded object is
        /// returned. If the dictionary is null or the key is missing, it returns null and
        /// ConfigData is left unchanged.
        /// </summary>
        public ConfigurationData GetConfigurationParams(Dictionary<string, string> ToolConfigDict)
        {
            if (ToolConfigDict != null)
            {
                if (ToolConfigDict.ContainsKey(Constants.KEY_PAGE + TOOL_CONFIG_ONE_STEP1.ToString()))
                {
                    byte[] Payload = Util.StringToByteArray(ToolConfigDict[Constants.KEY_PAGE + TOOL_CONFIG_ONE_STEP1.ToString()]);
                    ConfigData = QxUtility.GetConfigData(Payload);
                    return QxUtility.GetConfigData(Payload);
                }
            }
            return null;
        }

        /// <summary>
        /// Works like GetConfigurationParams but reads page 100 with
        /// QxUtility.GetGeneralConfigDetails and caches the result in GenralConfigData. It returns
        /// null, leaving the cache alone, when the dictionary is null or the page is missing.
        /// </summary>
        public GeneralConfiguration GetGeneralConfigParams(Dictionary<string, string> ToolConfigDict)
        {
            if (ToolConfigDict != null)
            {
                if (ToolConfigDict.ContainsKey(Constants.KEY_PAGE + TOOL_CONFIG_ONE_GENERAL_SETTINGS_PAGE.ToString()))
                {
                    byte[] Payload = Util.StringToByteArray(ToolConfigDict[Constants.KEY_PAGE + TOOL_CONFIG_ONE_GENERAL_SETTINGS_PAGE.ToString()]);
                    GenralConfigData = QxUtility.GetGeneralConfigDetails(Payload);
                    return QxUtility.GetGeneralConfigDetails(Payload);
                }
            }
            return null;
        }

        /// <summary>
        /// Reduces control-flag byte 1 of a step payload to one alert code: 16 if bit 0x10 is set,
        /// otherwise 4 if bit 0x04 is set, otherwise 0. Bit 0x10 is checked first, so a byte of
        /// 0x14 (both bits set) gives 16.
        /// </summary>
        public int SetAudibleAlertUI(byte[] payload)
        {
            int flag2 = payload[1] & 16;
            int flag3 = payload[1] & 4;
            if (flag2 == 16)
            {
                return flag2;
            }
            else if (flag3 == 4)
            {
                return flag3;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// With no decoded configuration yet, or one whose Config_ID is 0, it decodes only the
        /// active configuration's page. Otherwise it decodes every configuration page in turn.
        /// Either way configsData is emptied first, so only pages read in this call remain in it.
        /// </summary>
        public void GetCustomToolConfiguration(Dictionary<string, string> ToolConfigDict)
        {
            // Clear Previous Tool Configuration Payload
            configsData = new Dictionary<int, ConfigurationDataUpdate>();
            int steps = 0;

            // The first-load path. configsData was just emptied, so the lookup inside
            // UpdateActiveConfigurationPage finds nothing and is used only for its page number,
            // e.g. active configuration 3 gives page 130.
            if (UpdateConfig == null || UpdateConfig.Config_ID == 0)
            {
                //Get the last updated tool configuration 
                configIDPage = GetInstance().UpdateActiveConfigurationPage(ToolInfo.ActiveToolConfiguration);
                UpdateMoreConfigScreenData(ToolConfigDict, configIDPage);
            }
            else
            {
                // The display software version string sets how far the walk goes. It needs
                // ToolInfo to be non-null; otherwise the exception reaches the caller, since this
                // method has no catch.
                if (ToolInfo.ToolDisplaySWVersion.StartsWith("100") || ToolInfo.ToolDisplaySWVersion.StartsWith("12"))
                {
                    steps = 2420;
                }
                else
                {
                    steps = 180;
                }
                // Trace with limit 180: pages 100, 110, ... 170, which is eight pages. With limit
                // 2420: 100 through 190 (ten pages), then the jump to 2200 and 2210 through 2410
                // (twenty-two more). That is 32 pages, matching configurations 0 to 31 in
                // UpdateActiveConfigurationPage.
                configIDPage = TOOL_CONFIG_ONE_GENERAL_SETTINGS_PAGE;
                while (configIDPage < steps)
                {
                    // Manually skipping page 200 as its not used. 
                    if (configIDPage == 200)
                    {
                        configIDPage = 2200;
                    }
                    // Decodes the page whose number is now in configIDPage; the method reads the
                    // field rather than its own argument to build keys.
                    UpdateMoreConfigScreenData(ToolConfigDict, configIDPage);

                    // Pages are 10 apart because each configuration takes a header page followed
                    // by up to nine sub-pages numbered page+1 to page+9.
                    configIDPage = configIDPage + 10;
                }
            }
        }

        /// <summary>
        /// Decodes the configuration whose header page number is in configIDPage. Key page is the
        /// header, page+1 the first step, page+2 onward the further steps, and page+9 the safety
        /// parameters. The result goes into configsData, and then the active configuration is
        /// selected. Any exception outside the per-step try ends the method quietly, so a bad
        /// header leaves that page out of configsData.
        /// </summary>
        public void UpdateMoreConfigScreenData(Dictionary<string, string> ToolConfigDict, int configId)
        {
            try
            {
                if (ToolConfigDict != null)
                {
                    // Only a present header page creates a new UpdateConfig. Each stored
                    // configsData entry is therefore its own object, and later pages do not
                    // overwrite earlier entries.
                    if (ToolConfigDict.ContainsKey(Constants.KEY_PAGE + configIDPage.ToString()))
                    {
                        //Create new tool config page instance
                        UpdateConfig = new ConfigurationDataUpdate();
                        UpdateConfig.ConfigsArray = new List<CustomConfigurationData>();

                        if (ToolConfigDict.ContainsKey(Constants.KEY_PAGE + configIDPage.ToString()))
                        {
                            byte[] payload = Util.StringToByteArray(ToolConfigDict[Constants.KEY_PAGE + configIDPage.ToString()]);

                            // Header layout: byte 0 configuration ID, 1 display unit, 2 step
                            // count, 3 current step, 4 total gang, 5 current gang, 6
                            // auto-increment, 7 tightening mode, 8 flags, 17-20 cycle delay, 21
                            // assembly complete, 22 reset-to, 23 socket, 25 programmed steps, 32
                            // rattler mode. A payload shorter than 33 bytes throws and the page is
                            // skipped.
                            byte[] speedPayload = new byte[4];
                            Array.Copy(payload, 17, speedPayload, 0, 4);

                            UpdateConfig.Cur_Num_Steps = (int)Convert.ToUInt16(payload[2]);
                            UpdateConfig.Config_ID = (int)Convert.ToUInt16(payload[0]);
                            UpdateConfig.DisplayUnit = (int)Convert.ToUInt16(payload[1]);


                            UpdateConfig.Cur_Step = (int)Convert.ToUInt16(payload[3]);
                            UpdateConfig.Cur_Tightening_Mode = (int)Convert.ToUInt16(payload[7]);
                            UpdateConfig.ProgrammedSteps = (int)Convert.ToUInt16(payload[25]);
                            UpdateConfig.Cur_RattlerMode = (int)Convert.ToInt16(payload[32]);
                            UpdateConfig.Cur_Gang_Count = (int)Convert.ToInt16(payload[5]);
                            UpdateConfig.Total_Gang_Count = (int)Convert.ToInt16(payload[4]);

                            UpdateConfig.AssemblyCompleteFlag = (int)Convert.ToUInt16(payload[21]);

                            UpdateConfig.ResetTo = (int)Convert.ToUInt16(payload[22]);
                            UpdateConfig.CycleDelay = Util.ConvertBytesToInt(speedPayload);
                            UpdateConfig.AutoIncrement = (int)Convert.ToUInt16(payload[6]);
                            // Masks bit 0x40, so DisableReverse is 64 when the bit is set and 0
                            // when it is not, never 1.
                            UpdateConfig.DisableReverse = (int)Convert.ToUInt16(payload[8] & 64);

                            UpdateConfig.SocketSelection = (int)Convert.ToUInt16(payload[23]);
                        }


                        // Trace for header page 110 with Cur_Num_Steps 3: keys 111, 112 and 113.
                        // Key 111 fills UpdateConfig's own step fields; 112 and 113 are appended
                        // to ConfigsArray in that order. Missing keys are skipped, so ConfigsArray
                        // can hold fewer entries than the step count.
                        for (int i = 1; i <= UpdateConfig.Cur_Num_Steps; i++)
                        {
                            int step = i + configIDPage;
                            // A step whose payload is too short or fails to decode is dropped on
                            // its own, and the loop goes on to the next step.
                            try
                            {
                                if (ToolConfigDict.ContainsKey(Constants.KEY_PAGE + (i + configIDPage).ToString()))
                                {
                                    byte[] payload = Util.StringToByteArray(ToolConfigDict[Constants.KEY_PAGE + (i + configIDPage).ToString()]);

                                    // Only the first step, page+1, is stored in UpdateConfig's own
                                    // fields; every later step becomes a CustomConfigurationData
                                    // entry.
                                    if (step == (configIDPage + 1))
                                    {
                                        var maxSpeed = GetInstance().ToolInfo.ToolMaxMotorSpeed;
                                        byte[] target, torqueHighLimit, torqueLowLimit, angleHighLimit, angleLowLimit, shiftdownPoint, freeSpeedPoint, threshold;
                                        target = new byte[4];
                                        torqueLowLimit = new byte[4];
                                        torqueHighLimit = new byte[4];
                                        angleHighLimit = new byte[4];
                                        angleLowLimit = new byte[4];
                                        shiftdownPoint = new byte[4];
                                        freeSpeedPoint = new byte[4];
                                        threshold = new byte[4];
                                        // Step layout: byte 0 step ID, 1-2 control flags, 3
                                        // strategy, 4-5 timeout, 6-9 threshold, 10-13 shiftdown
                                        // point, 14 shiftdown type, 15-18 target, 19-22 torque
                                        // high, 23-26 torque low, 27-30 angle high, 31-34 angle
                                        // low, 35-36 motor speed, 37-38 shiftdown speed, 39-40
                                        // free speed, 41-44 acceleration. Step payloads need at
                                        // least 45 bytes.
                                        byte[] controlFlags = { payload[1], payload[2] };
                                        byte[] shiftdownFreeSpeed = { payload[39], payload[40] };
                                        byte[] shiftdownSpeed = { payload[37], payload[38] };
                                        byte[] motorSpeed = { payload[35], payload[36] };
                                        byte[] stepTimeout = { payload[4], payload[5] };

                                        Array.Copy(payload, 10, shiftdownPoint, 0, 4);
                                        Array.Copy(payload, 6, threshold, 0, 4);
                                        Array.Copy(payload, 41, freeSpeedPoint, 0, 4);
                                        Array.Copy(payload, 27, angleHighLimit, 0, 4);
                                        Array.Copy(payload, 31, angleLowLimit, 0, 4);
                                        Array.Copy(payload, 19, torqueHighLimit, 0, 4);
                                        Array.Copy(payload, 23, torqueLowLimit, 0, 4);
                                        Array.Copy(payload, 15, target, 0, 4);

                                        UpdateConfig.Acceleration = Util.ValueInPercent(Util.ByteArrayToFloat(freeSpeedPoint));
                                        // Angle limits are read as Int32 in the platform's byte
                                        // order with BitConverter and then cast to uint.
                                        // GetConfigurationData decodes the same bytes with
                                        // Util.BytesToUInt instead.
                                        UpdateConfig.Angle_High_Limit = (uint)BitConverter.ToInt32(angleHighLimit, 0);
                                        UpdateConfig.AngleLowLimit = (uint)BitConverter.ToInt32(angleLowLimit, 0);
                                        UpdateConfig.Control_Flags = Util.ConvertBytesToInt(controlFlags);
                                        UpdateConfig.MotorSpeed = Util.ConvertBytesToInt(motorSpeed);
                                        UpdateConfig.ShiftdownPoint = Util.ByteArrayToFloat(shiftdownPoint);
                                        int shiftdownFreeSpeedPoint = Util.ConvertBytesToInt(shiftdownFreeSpeed);
                                        int shiftdownSpeedPoint = Util.ConvertBytesToInt(shiftdownSpeed);

                                        // Tools rated 200 or more get speeds rounded to 2 decimals
                                        // and stored in the float fields; smaller tools get speeds
                                        // rounded up and stored in the RPM integer fields. Only
                                        // one pair is set. Example: 123.456 rpm becomes 123.46 in
                                        // the first case and 124 in the second. The angle scale
                                        // constant is rounded to 4 decimals before the conversion.
                                        if (ToolInfo.ToolMaxTorque >= 200)
                                        {
                                            float outputSpeedShiftdownFreeSpeed = Util.ToolOutputSpeedInRPM((uint)shiftdownFreeSpeedPoint, Math.Round(GetInstance().ToolInfo.AngleScaleConstant, 4), GetInstance().ToolInfo.NumberOfPoles);
                                            float outputSpeedShiftdownSpeed = Util.ToolOutputSpeedInRPM((uint)shiftdownSpeedPoint, Math.Round(GetInstance().ToolInfo.AngleScaleConstant, 4), GetInstance().ToolInfo.NumberOfPoles);
                                            double FreeSpeedRound = Math.Round(outputSpeedShiftdownFreeSpeed, 2);
                                            double ShiftSpeedRound = Math.Round(outputSpeedShiftdownSpeed, 2);
                                            UpdateConfig.FreeSpeedInFloat = (float)FreeSpeedRound;
                                            UpdateConfig.ShiftDownSpeedInFloat = (float)ShiftSpeedRound;
                                        }
                                        else
                                        {
                                            float outputSpeedShiftdownFreeSpeed = Util.ToolOutputSpeedInRPM((uint)shiftdownFreeSpeedPoint, Math.Round(GetInstance().ToolInfo.AngleScaleConstant, 4), GetInstance().ToolInfo.NumberOfPoles);
                                            float outputSpeedShiftdownSpeed = Util.ToolOutputSpeedInRPM((uint)shiftdownSpeedPoint, Math.Round(GetInstance().ToolInfo.AngleScaleConstant, 4), GetInstance().ToolInfo.NumberOfPoles);
                                            double FreeSpeedCeiling = Math.Ceiling(outputSpeedShiftdownFreeSpeed);
                                            double ShiftSpeedCeiling = Math.Ceiling(outputSpeedShiftdownSpeed);
                                            UpdateConfig.FreeSpeedInRPM = (int)FreeSpeedCeiling;
                                            UpdateConfig.ShiftDownSpeedInRPM = (int)ShiftSpeedCeiling;
                                        }



                                        UpdateConfig.ShiftdownType = (int)Convert.ToUInt16(payload[14]);
                                        UpdateConfig.Step_Id = (int)Convert.ToUInt16(payload[0]);
                                        // BitConverter.ToUInt16 reads the two timeout bytes in the
                                        // platform's byte order, as bytes 4 and 5 of the step
                                        // payload.
                                        UpdateConfig.Step_Timeout = (int)BitConverter.ToUInt16(stepTimeout, 0);
                                        UpdateConfig.Strategy = (int)Convert.ToUInt16(payload[3]);
                                        UpdateConfig.Target = Util.ByteArrayToFloat(target);

                                        UpdateConfig.Threshold = Util.ByteArrayToFloat(threshold);

                                        UpdateConfig.Torque_High_Limit = Util.ByteArrayToFloat(torqueHighLimit);

                                        UpdateConfig.Torque_Low_Limit = Util.ByteArrayToFloat(torqueLowLimit);
                                        // Direction is bit 0 of byte 1, so it is 0 or 1.
                                        // GangDecrement masks bit 0x20, so it is 32 or 0 rather
                                        // than 1. AudibleAlert uses the same byte through
                                        // SetAudibleAlertUI.
                                        UpdateConfig.Direction = payload[1] & 0x01;
                                        UpdateConfig.GangDecrement = payload[1] & 0x20;
                                        UpdateConfig.AudibleAlert = SetAudibleAlertUI(payload);
                                    }
                                    else
                                    {
                                        CustomConfigurationData CustConfig = GetConfigurationData(payload);
                                        UpdateConfig.ConfigsArray.Add(CustConfig);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // Get safety parameters info from 10th step
                    if (ToolConfigDict.ContainsKey(Constants.KEY_PAGE + (configIDPage + 9).ToString()))
                    {
                        // Key page+9 (e.g. 119 for page 110) is decoded like an ordinary step and
                        // appended after the steps read above, so when present it is the last
                        // ConfigsArray entry.
                        byte[] payload = Util.StringToByteArray(ToolConfigDict[Constants.KEY_PAGE + (configIDPage + 9).ToString()]);
                        CustomConfigurationData CustConfig = GetConfigurationData(payload);
                        UpdateConfig.ConfigsArray.Add(CustConfig);
                    }

                    // write tool configuration data to local dictionary
                    if (ToolConfigDict.ContainsKey(Constants.KEY_PAGE + configIDPage.ToString()))
                        configsData.Add(configIDPage, UpdateConfig);

                    // Update active tool configuration
                    UpdateActiveConfigurationPage(Constants.ToolConfigurationID);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decodes one step payload with the same byte layout as the first-step branch above, into
        /// a new entry for ConfigsArray. AudibleAlert and GangDecrement are not set here. It needs
        /// ToolInfo, and the caller catches any exception.
        /// </summary>
        private CustomConfigurationData GetConfigurationData(byte[] payload)
        {
            CustomConfigurationData CustomConfigData = new CustomConfigurationData();

            var maxSpeed = GetInstance().ToolInfo.ToolMaxMotorSpeed;
            byte[] target, torqueHighLimit, torqueLowLimit, angleHighLimit, angleLowLimit, shiftdownPoint, freeSpeedPoint, threshold;
            target = new byte[4];
            torqueLowLimit = new byte[4];
            torqueHighLimit = new byte[4];
            angleHighLimit = new byte[4];
            angleLowLimit = new byte[4];
            shiftdownPoint = new byte[4];
            freeSpeedPoint = new byte[4];
            threshold = new byte[4];
            byte[] controlFlags = { payload[1], payload[2] };
            byte[] shiftdownFreeSpeed = { payload[39], payload[40] };
            byte[] shiftdownSpeed = { payload[37], payload[38] };
            byte[] motorSpeed = { payload[35], payload[36] };
            byte[] stepTimeout = { payload[4], payload[5] };

            Array.Copy(payload, 10, shiftdownPoint, 0, 4);
            Array.Copy(payload, 6, threshold, 0, 4);
            Array.Copy(payload, 41, freeSpeedPoint, 0, 4);
            Array.Copy(payload, 27, angleHighLimit, 0, 4);
            Array.Copy(payload, 31, angleLowLimit, 0, 4);
            Array.Copy(payload, 19, torqueHighLimit, 0, 4);
            Array.Copy(payload, 23, torqueLowLimit, 0, 4);
            Array.Copy(payload, 15, target, 0, 4);

            CustomConfigData.Acceleration = Util.ValueInPercent(Util.ByteArrayToFloat(freeSpeedPoint));
            CustomConfigData.Angle_High_Limit = Util.BytesToUInt(angleHighLimit);
            CustomConfigData.AngleLowLimit = Util.BytesToUInt(angleLowLimit);
            CustomConfigData.Control_Flags = Util.ConvertBytesToInt(controlFlags);
            int shiftdownFreeSpeedPoint = Util.ConvertBytesToInt(shiftdownFreeSpeed);
            int shiftdownSpeedPoint = Util.ConvertBytesToInt(shiftdownSpeed);
            // Same threshold of 200 as for the first step: either rounded float speeds or
            // rounded-up integer RPM values, never both.
            if (ToolInfo.ToolMaxTorque >= 200)
            {
                float outputSpeedShiftdownFreeSpeed = Util.ToolOutputSpeedInRPM((uint)shiftdownFreeSpeedPoint, Math.Round(GetInstance().ToolInfo.AngleScaleConstant, 4), GetInstance().ToolInfo.NumberOfPoles);
            float outputSpeedShiftdownSpeed = Util.ToolOutputSpeedInRPM((uint)shiftdownSpeedPoint, Math.Round(GetInstance().ToolInfo.AngleScaleConstant, 4), GetInstance().ToolInfo.NumberOfPoles);
                double FreeSpeedRound = Math.Round(outputSpeedShiftdownFreeSpeed, 2);
                double ShiftSpeedRound = Math.Round(outputSpeedShiftdownSpeed, 2);
                CustomConfigData.FreeSpeedInFloat = (float)FreeSpeedRound;
                CustomConfigData.ShiftDownSpeedInFloat = (float)ShiftSpeedRound;
            }
            else
            {
                float outputSpeedShiftdownFreeSpeed = Util.ToolOutputSpeedInRPM((uint)shiftdownFreeSpeedPoint, Math.Round(GetInstance().ToolInfo.AngleScaleConstant, 4), GetInstance().ToolInfo.NumberOfPoles);
                float outputSpeedShiftdownSpeed = Util.ToolOutputSpeedInRPM((uint)shiftdownSpeedPoint, Math.Round(GetInstance().ToolInfo.AngleScaleConstant, 4), GetInstance().ToolInfo.NumberOfPoles);
                double FreeSpeedCeiling = Math.Ceiling(outputSpeedShiftdownFreeSpeed);
                double ShiftSpeedCeiling = Math.Ceiling(outputSpeedShiftdownSpeed);
                CustomConfigData.FreeSpeedInRPM = (int)FreeSpeedCeiling;
                CustomConfigData.ShiftDownSpeedInRPM = (int)ShiftSpeedCeiling;
            }
            CustomConfigData.MotorSpeed = Util.ConvertBytesToInt(motorSpeed);
            CustomConfigData.ShiftdownPoint = Util.ByteArrayToFloat(shiftdownPoint);
            CustomConfigData.ShiftdownType = (int)Convert.ToUInt16(payload[14]);
            CustomConfigData.Step_Id = (int)Convert.ToUInt16(payload[0]);
            CustomConfigData.Step_Timeout = BitConverter.ToUInt16(stepTimeout, 0);
            CustomConfigData.Strategy = (int)Convert.ToUInt16(payload[3]);
            CustomConfigData.Target = Util.ByteArrayToFloat(target);
            CustomConfigData.Threshold = Util.ByteArrayToFloat(threshold);
            CustomConfigData.Torque_High_Limit = Util.ByteArrayToFloat(torqueHighLimit);
            CustomConfigData.Torque_Low_Limit = Util.ByteArrayToFloat(torqueLowLimit);
            CustomConfigData.Direction = payload[1] & 0x01;

            return CustomConfigData;
        }

        /// <summary>
        /// Updates the app's selected strategy and torque units to match UpdateConfig, and does
        /// nothing if UpdateConfig is null. With 0 or 1 steps, the first step's strategy is
        /// selected directly. With 2 steps, strategy 2 is selected only for torque then angle in
        /// industrial mode. Any other step count leaves the strategy alone.
        /// </summary>
        public void UpdateToolStrategy()
        {
            if (GetInstance().UpdateConfig != null)
            {
                switch (GetInstance().UpdateConfig.Cur_Num_Steps)
                {
                    case 0:
                        Util.CurrentToolStrategy(GetInstance().UpdateConfig.Strategy);
                        Utility.UpdateSelectedStrategy(GetInstance().UpdateConfig.Strategy);
                        break;
                    case 1:
                        Util.CurrentToolStrategy(GetInstance().UpdateConfig.Strategy);
                        Utility.UpdateSelectedStrategy(GetInstance().UpdateConfig.Strategy);
                        break;
                    case 2:
                        // ConfigsArray[0] is the second step, page+2, or the page+9 entry when
                        // page+2 was missing. The Count check prevents an index error when neither
                        // was present.
                        if (GetInstance().UpdateConfig.ConfigsArray.Count > 0)
                        {
                            if (Util.CurrentToolStrategy(GetInstance().UpdateConfig.Strategy)
                                .Equals(Constants.KEY_TORQUE) && Util
                                    .CurrentToolStrategy(GetInstance().UpdateConfig.ConfigsArray[0].Strategy)
                                    .Equals(Constants.KEY_ANGLE)
                                && Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL,
                                    StringComparison.InvariantCultureIgnoreCase))
                                Utility.UpdateSelectedStrategy(2);
                        }

                        break;
                    default:
                        break;
                }
                // Runs for every step count, including the ones that change no strategy.
                Utility.UpdateSelectedTorqueUnits(GetInstance().UpdateConfig.DisplayUnit);
            }
        }

        /// <summary>
        /// Writes one CSV file named filename plus the cycle-log extension under the cycle-logs
        /// folder: a header row, then one row per decoded log entry. The using block disposes the
        /// writer even when an exception occurs.
        /// </summary>
        public void SaveToolCycleLogs(Context context, ConcurrentDictionary<string, string> ToolCycleLogs, string filename)
        {
            ToolCycleLogsFileName = filename;
            var fileManager = new FileManager();
            String FileName = filename + Constants.CYCLE_LOGS_FILE_FORMAT;
            String StoragePath = fileManager.CreatePathToFile(FileManager.CYCLE_LOGS, FileName);
            try
            {
                using (CsvFileWriter writer = new CsvFileWriter(StoragePath))
                {
                    CsvRow CycleLogHeader = CreateCycleLogsHeader(context);
                    writer.WriteRow(CycleLogHeader);

                    // The keys are copied into a list before decoding, so entries added to the
                    // concurrent dictionary after this point are not written.
                    List<String> ToolKeylist = ToolCycleLogs.Keys.ToList();
                    List<CycleLogData> LstCycleLogObjs = new List<CycleLogData>();

                    foreach (string s in ToolKeylist)
                    {
                        // A value that fails to decode throws to the catch below, which ends the
                        // file after the header and writes no rows.
                        LstCycleLogObjs.Add(QxUtility.GetCycleLogData(Util.StringToByteArray(ToolCycleLogs[s])));
                    }

                    // Rows are written newest first by lifetime count, e.g. 1500, 1499, 1498,
                    // whatever order the dictionary keys had.
                    foreach (CycleLogData i in LstCycleLogObjs.OrderByDescending(CycleLogData => CycleLogData.LifetimeCycleCount))
                    {
                        CycleLogResult CycleReslut = new CycleLogResult();
                        CycleReslut = QxUtility.GetCycleLogResults((int)i.RawMotorStatus);

                        // Stored torques are in Nm (as in the EOR record and the configuration
                        // pages) and are converted to each entry's own display unit.
                        float FinalTorque = Util.UpdateTorqueParams(
                                                i.FinalTorque, Util.TorqueUnits.Nm, (Util.TorqueUnits)i.TorqueDisplayUnit);
                        float TorqueHigh = Util.UpdateTorqueParams(
                                              i.TorqueHighLimit, Util.TorqueUnits.Nm, (Util.TorqueUnits)i.TorqueDisplayUnit);
                        float TorqueLow = Util.UpdateTorqueParams(
                                              i.TorqueLowLimit, Util.TorqueUnits.Nm, (Util.TorqueUnits)i.TorqueDisplayUnit);
                        float TorqueTarget = Util.UpdateTorqueParams(
                                                i.Target, Util.TorqueUnits.Nm, (Util.TorqueUnits)i.TorqueDisplayUnit);

                        // The columns must stay in the same order as CreateCycleLogsHeader (23
                        // columns, plus the strategy column when enabled), or values will sit
                        // under the wrong headings.
                        CsvRow row = new CsvRow();
                        row.Add(i.LocationID.ToString());
                        row.Add(i.LifetimeCycleCount.ToString());
                        row.Add(i.CycleCount.ToString());
                        row.Add(i.ConfigurationNumber.ToString());
                        row.Add(i.EORTimeStamp.ToString(Constants.DATETIME_FORMAT));

                        row.Add(CycleReslut.CycleResult);

                        row.Add((Math.Round(FinalTorque, 2)).ToString());
                        row.Add(CycleReslut.TorqueResult);
                        row.Add(i.FinalAngle.ToString());
                        row.Add(CycleReslut.AngleResult);

                        row.Add(i.CurrentGangCount.ToString());
                        row.Add(i.TotalGang.ToString());

                        row.Add(Util.TorqueUnitsInString(i.TorqueDisplayUnit));

                        // In time mode, the target is written converted and rounded to 2 decimals;
                        // in every other mode it is written as stored, with no unit conversion.
                        if (i.TighteningMode == (int)Util.Tightening_Mode.TimeMode)
                        {
                            row.Add((Math.Round(TorqueTarget, 2)).ToString());
                        }
                        else
                        {
                            row.Add(i.Target.ToString());
                        }
                        row.Add(Util.CurrentTighteningMode(i.TighteningMode));
                        row.Add(i.JointType.ToString());

                        row.Add(TorqueHigh.ToString());
                        row.Add(TorqueLow.ToString());

                        row.Add(i.AngleHighLimit.ToString());
                        row.Add(i.AngleLowLimit.ToString());
                        // Dividing by 1.00 turns the step number into a double before rounding it
                        // to 2 decimals.
                        row.Add((Math.Round((i.LastExecutedConfigurationStep / 1.00), 2)).ToString());

                        // A raw motor status of 0 is written as the no-fault text; any other value
                        // is written as the fault text.
                        if (i.RawMotorStatus == 0)
                        {
                            row.Add(Constants.CYCLE_LOGS_NO_FAULT);
                        }
                        else
                        {
                            row.Add(Constants.CYCLE_LOGS_FAULT);
                        }

                        row.Add(i.MotorCurrent.ToString());

                        // Adds the strategy column under the same ETSQXFeatures == 1 check as the
                        // header at 534, so header and rows have the same column count.
                        if (GetInstance().ToolInfo.ETSQXFeatures == 1)
                        {
                            row.Add(i.EOR_Strategy);
                        }

                        writer.WriteRow(row);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only logged and not rethrown, so the caller cannot tell success
                // from failure, and a partly written file may remain.
                Android.Util.Log.Error("Exception", ex.Message);
            }
        }

        /// <summary>
        /// Builds the header row from localized string resources, in the order SaveToolCycleLogs
        /// writes its columns.
        /// </summary>
        private CsvRow CreateCycleLogsHeader(Context context)
        {
            CsvRow header = new CsvRow
            {
                context.Resources.GetString(Resource.String.CycleLogLocationID),
                context.Resources.GetString(Resource.String.CycleLogLifeTimeCycleCount),
                context.Resources.GetString(Resource.String.CycleLogCycleCount),
                context.Resources.GetString(Resource.String.CycleLogConfigNumber),
                context.Resources.GetString(Resource.String.CycleLogTimestamp),

                context.Resources.GetString(Resource.String.CycleLogCycleResult),
                context.Resources.GetString(Resource.String.CycleLogFinalTorque),
                context.Resources.GetString(Resource.String.CycleLogTorqueResult),
                context.Resources.GetString(Resource.String.CycleLogFinalAngle),
                context.Resources.GetString(Resource.String.CycleLogAngleResult),

                context.Resources.GetString(Resource.String.CycleLogCurrentGang),
                context.Resources.GetString(Resource.String.CycleLogTotalGang),
                context.Resources.GetString(Resource.String.CycleLogTorqueDisplayUnit),
                context.Resources.GetString(Resource.String.CycleLogTargetTorqueTime),
                context.Resources.GetString(Resource.String.CycleLogTighteningMode),

                context.Resources.GetString(Resource.String.CycleLogJointType),
                context.Resources.GetString(Resource.String.CycleLogTorqueHighLimit),
                context.Resources.GetString(Resource.String.CycleLogTorqueLowLimit),
                context.Resources.GetString(Resource.String.CycleLogAngleHighLimit),
                context.Resources.GetString(Resource.String.CycleLogAngleLowLimit),

                context.Resources.GetString(Resource.String.CycleLogLastExecutedConfigStep),
                context.Resources.GetString(Resource.String.CycleLogRawMotorStatus),
                context.Resources.GetString(Resource.String.CycleLogMotorCurrent)
            };

            if (GetInstance().ToolInfo.ETSQXFeatures == 1)
            {
                header.Add(context.Resources.GetString(Resource.String.CycleLogEORStrategy));
            }

            return header;
        }

        /// <summary>
        /// Compares the entered passcode with ToolPasscode ignoring case, so "abc1" matches "ABC1".
        /// It stores the result as the write-permission preference and returns the value read back
        /// from preferences. If either string is null, permission is set to false.
        /// </summary>
        public bool ValidateToolPasscode(string UserEnteredPasscode)
        {
            if (UserEnteredPasscode != null && ToolPasscode != null)
            {
                bool WritePermission = UserEnteredPasscode.Equals(ToolPasscode, StringComparison.InvariantCultureIgnoreCase);
                EnableWritePermissions(WritePermission);
            }
            else
            {
                EnableWritePermissions(false);
            }
            return ValidateWritePermissions();
        }

        /// <summary>
        /// Commit writes the preference before returning, so ValidateWritePermissions called right
        /// after sees the new value.
        /// </summary>
        public void EnableWritePermissions(bool WritePermission)
        {
            editor = MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Edit();
            editor.PutBoolean(Constants.PREFERENCEKEY_WRITE_PERMISSIONS, WritePermission);
            editor.Commit();
        }

        /// <summary>
        /// Returns the stored write-permission flag, or false when it has never been saved.
        /// </summary>
        public bool ValidateWritePermissions()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetBoolean(Constants.PREFERENCEKEY_WRITE_PERMISSIONS, false))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when the user's selected strategy equals the strategy of the tool's
        /// current step, or when the user picked torque-angle and step one has strategy 0 with step
        /// two strategy 1. Every other case returns true, including a step count of 0 or less and
        /// any exception.
        /// </summary>
        public bool ValidateUserSelectedStrategy()
        {
            try
            {
                String UserSelectedStrategy = Utility.GetSelectedStrategy();
                string strategy = "";
                if (GetInstance().UpdateConfig != null)
                {
                    // Current step 2 maps to ConfigsArray[0], 3 to [1], and so on. Step 1, step 9
                    // and anything lower use the first step's strategy. An index beyond the list
                    // throws and the method returns true.
                    if ((GetInstance().UpdateConfig.Cur_Step > 1 & GetInstance().UpdateConfig != null) && (GetInstance().UpdateConfig.Cur_Step != 9))
                    {
                        strategy = Util.CurrentToolStrategy(GetInstance().UpdateConfig.ConfigsArray[UpdateConfig.Cur_Step - 2].Strategy);
                    }
                    else
                    {
                        strategy = Util.CurrentToolStrategy(GetInstance().UpdateConfig.Strategy);
                    }
                }

                // A step count of 0 or less returns true before any comparison, even when the
                // strategies match.
                if ((GetInstance().UpdateConfig != null) && (GetInstance().UpdateConfig.Cur_Num_Steps <= 0)) // The program did not read the configurations correctly on that case just ignore the strategy validation
                {
                    return true;
                }
                else if (UserSelectedStrategy.Equals(strategy))
                {
                    return false;
                }
                else if (UserSelectedStrategy.Equals(Constants.KEY_TORQUEANGLE))
                {
                    // Torque-angle counts as a match only when step one has strategy 0 and step
                    // two strategy 1; any other pair falls through and returns true.
                    if ((GetInstance().UpdateConfig != null) && (GetInstance().UpdateConfig.ConfigsArray != null) && GetInstance().UpdateConfig.ConfigsArray.Count > 0)
                    {
                        if ((GetInstance().UpdateConfig.Strategy == 0) && (GetInstance()
                                .UpdateConfig.ConfigsArray[0].Strategy == 1))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return true;
                }

                return true;
            }
            catch (Exception)
            {
                // The program did not read the configurations correctly on that case just ignore the strategy validation
            }
            // Reached only when an exception was caught; the strategy check is treated as passed.
            return true;
        }

        /// <summary>
        /// Same decision as ValidateUserSelectedStrategy, but it reads the virtual-mode
        /// configuration held by AppSettingsFragment. It has no try/catch, so an index beyond
        /// ConfigsArray throws to the caller instead of returning true.
        /// </summary>
        public bool ValidateUserStrategyOffline()
        {
            String UserSelectedStrategy = Utility.GetSelectedStrategy();
            string strategy = "";
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                if ((AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step > 1 && AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step != 9))
                {
                    strategy = Util.CurrentToolStrategy(AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step - 2].Strategy);
                }
                else
                {
                    strategy = Util.CurrentToolStrategy(AppSettingsFragment.VirtualModeUpdateConfig.Strategy);
                }
            }
            if ((AppSettingsFragment.VirtualModeUpdateConfig != null) && (AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps <= 0)) // The program did not read the configurations correctly on that case just ignore the strategy validation
            {
                return true;
            }
            else if (UserSelectedStrategy.Equals(strategy))
            {
                return false;
            }
            else if (UserSelectedStrategy.Equals(Constants.KEY_TORQUEANGLE))
            {
                if ((AppSettingsFragment.VirtualModeUpdateConfig != null) && (AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray != null) && AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Count > 0)
                {
                    if ((AppSettingsFragment.VirtualModeUpdateConfig.Strategy == 0) && (AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[0].Strategy == 1))
                    {
                        return false;
                    }
                }
            }
            else
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Copies the editable fields of PageConfig2 into PageConfig1, field by field; nothing
        /// happens if either is null. Fields not listed here, such as step count, gang values and
        /// timeouts, keep PageConfig1's values.
        /// </summary>
        public void UpdateConfigValues(ConfigurationDataUpdate PageConfig1, ConfigurationDataUpdate PageConfig2)
        {
            if ((PageConfig1 != null) && (PageConfig2 != null))
            {
                PageConfig1.Target = PageConfig2.Target;
                PageConfig1.DisplayUnit = PageConfig2.DisplayUnit;
                PageConfig1.Torque_High_Limit = PageConfig2.Torque_High_Limit;
                PageConfig1.Torque_Low_Limit = PageConfig2.Torque_Low_Limit;
                PageConfig1.Angle_High_Limit = PageConfig2.Angle_High_Limit;
                PageConfig1.AngleLowLimit = PageConfig2.AngleLowLimit;
                PageConfig1.ShiftdownPoint = PageConfig2.ShiftdownPoint;
                PageConfig1.Threshold = PageConfig2.Threshold;
                // The virtual tool's maximum torque decides which speed pair is copied, using the
                // same threshold of 200 the decoders use; the other pair is left unchanged.
                if (VirtualModeFragment.VirtualToolMaxTorque >= 200)
                {
                    PageConfig1.FreeSpeedInFloat = PageConfig2.FreeSpeedInFloat;
                    PageConfig1.ShiftDownSpeedInFloat = PageConfig2.ShiftDownSpeedInFloat;
                }
                else
                {
                    PageConfig1.FreeSpeedInRPM = PageConfig2.FreeSpeedInRPM;
                    PageConfig1.ShiftDownSpeedInRPM = PageConfig2.ShiftDownSpeedInRPM;
                }
                
                PageConfig1.Acceleration = PageConfig2.Acceleration;
                PageConfig1.Strategy = PageConfig2.Strategy;
                PageConfig1.Direction = PageConfig2.Direction;
                // If PageConfig2 has no steps, PageConfig1's existing step list is kept as it is.
                if (PageConfig2.ConfigsArray != null && PageConfig2.ConfigsArray.Count > 0)
                {
                    if (PageConfig1.ConfigsArray != null)
                        PageConfig1.ConfigsArray.Clear();
                    else
                        PageConfig1.ConfigsArray = new List<CustomConfigurationData>();

                    // this loop will have proper sequence
                    for (int i = (PageConfig2.ConfigsArray.Count -1); i >= 0; i--)
                    {
                        var ConfigArrayObj = PageConfig2.ConfigsArray[i];
                        CustomConfigurationData ConfigArray = new CustomConfigurationData();
                        ConfigArray.Target = ConfigArrayObj.Target;
                        ConfigArray.Torque_High_Limit = ConfigArrayObj.Torque_High_Limit;
                        ConfigArray.Torque_Low_Limit = ConfigArrayObj.Torque_Low_Limit;
                        ConfigArray.Angle_High_Limit = ConfigArrayObj.Angle_High_Limit;
                        ConfigArray.AngleLowLimit = ConfigArrayObj.AngleLowLimit;
                        ConfigArray.ShiftdownPoint = ConfigArrayObj.ShiftdownPoint;
                        ConfigArray.Threshold = ConfigArrayObj.Threshold;
                        if (VirtualModeFragment.VirtualToolMaxTorque >= 200)
                        {
                        ConfigArray.FreeSpeedInFloat = ConfigArrayObj.FreeSpeedInFloat;
                            ConfigArray.ShiftDownSpeedInFloat = ConfigArrayObj.ShiftDownSpeedInFloat;
                    }
                        else
                    {
                            ConfigArray.FreeSpeedInRPM = ConfigArrayObj.FreeSpeedInRPM;
                            ConfigArray.ShiftDownSpeedInRPM = ConfigArrayObj.ShiftDownSpeedInRPM;
                    }
                        ConfigArray.Acceleration = ConfigArrayObj.Acceleration;
                        ConfigArray.Strategy = ConfigArrayObj.Strategy;
                        ConfigArray.Direction = ConfigArrayObj.Direction;
                        // Walking backward and inserting at index 0 keeps the source order. Source
                        // [A, B, C]: C gives [C], then B gives [B, C], then A gives [A, B, C].
                        // Each entry is a new object, so later edits to PageConfig2 do not reach
                        // PageConfig1.
                        PageConfig1.ConfigsArray.Insert(0,ConfigArray);
                    }
                }
            }
        }

        /// <summary>
        /// Maps configuration number to header page: 0 to 100, n from 1 to 9 to 100 + 10n, and n
        /// from 10 to 31 to 2200 + 10(n - 10), e.g. 12 gives 2220. Any other number gives 0. It
        /// then makes that page's decoded configuration the active one, if present.
        /// </summary>
        public int UpdateActiveConfigurationPage(int activeConfiguration)
        {
            int activeConfigurationPage = 0;
            // map the active config id with config page
            if (activeConfiguration == 0)
            {
                activeConfigurationPage = TOOL_CONFIG_ONE_GENERAL_SETTINGS_PAGE;
            }
            else if (activeConfiguration == 1)
            {
                activeConfigurationPage = 110;
            }
            else if (activeConfiguration == 2)
            {
                activeConfigurationPage = 120;
            }
            else if (activeConfiguration == 3)
            {
                activeConfigurationPage = 130;
            }
            else if (activeConfiguration == 4)
            {
                activeConfigurationPage = 140;
            }
            else if (activeConfiguration == 5)
            {
                activeConfigurationPage = 150;
            }
            else if (activeConfiguration == 6)
            {
                activeConfigurationPage = 160;
            }
            else if (activeConfiguration == 7)
            {
                activeConfigurationPage = 170;
            }
            else if (activeConfiguration == 8)
            {
                activeConfigurationPage = 180;
            }
            else if (activeConfiguration == 9)
            {
                activeConfigurationPage = 190;
            }
            else if (activeConfiguration == 10)
            {
                activeConfigurationPage = 2200;
            }
            else if (activeConfiguration == 11)
            {
                activeConfigurationPage = 2210;
            }
            else if (activeConfiguration == 12)
            {
                activeConfigurationPage = 2220;
            }
            else if (activeConfiguration == 13)
            {
                activeConfigurationPage = 2230;
            }
            else if (activeConfiguration == 14)
            {
                activeConfigurationPage = 2240;
            }
            else if (activeConfiguration == 15)
            {
                activeConfigurationPage = 2250;
            }
            else if (activeConfiguration == 16)
            {
                activeConfigurationPage = 2260;
            }
            else if (activeConfiguration == 17)
            {
                activeConfigurationPage = 2270;
            }
            else if (activeConfiguration == 18)
            {
                activeConfigurationPage = 2280;
            }
            else if (activeConfiguration == 19)
            {
                activeConfigurationPage = 2290;
            }
            else if (activeConfiguration == 20)
            {
                activeConfigurationPage = 2300;
            }
            else if (activeConfiguration == 21)
            {
                activeConfigurationPage = 2310;
            }
            else if (activeConfiguration == 22)
            {
                activeConfigurationPage = 2320;
            }
            else if (activeConfiguration == 23)
            {
                activeConfigurationPage = 2330;
            }
            else if (activeConfiguration == 24)
            {
                activeConfigurationPage = 2340;
            }
            else if (activeConfiguration == 25)
            {
                activeConfigurationPage = 2350;
            }
            else if (activeConfiguration == 26)
            {
                activeConfigurationPage = 2360;
            }
            else if (activeConfiguration == 27)
            {
                activeConfigurationPage = 2370;
            }
            else if (activeConfiguration == 28)
            {
                activeConfigurationPage = 2380;
            }
            else if (activeConfiguration == 29)
            {
                activeConfigurationPage = 2390;
            }
            else if (activeConfiguration == 30)
            {
                activeConfigurationPage = 2400;
            }
            else if (activeConfiguration == 31)
            {
                activeConfigurationPage = 2410;
            }

            try
            {
                // The indexer throws when the page is not in configsData, and for page 0. The
                // empty catch then leaves UpdateConfig and Constants.currentConfiguration
                // unchanged.
                var tigntningConfig = configsData[activeConfigurationPage];
                UpdateConfig = tigntningConfig;
                Constants.currentConfiguration = activeConfigurationPage;
            }
            catch (Exception)
            { }
            
            // The page number is returned even when the lookup failed, so callers can use it to
            // decode the page.
            return activeConfigurationPage;
        }
        #endregion
    }
}
