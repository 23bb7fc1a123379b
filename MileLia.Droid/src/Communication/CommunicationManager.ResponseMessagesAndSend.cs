using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Newtonsoft.Json;
using MileLia.BusinessLogic;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using Constants = MileLia.Droid.Utilities.Constants;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;
using SQLitePCL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace MileLia.Droid.Communication
{
    public partial class CommunicationManager : Service, ICommunicator
    {
        #region "Response Messages"

        public void SetETSModeUI(byte[] payload)
        {
            // Bit 3 (mask 8) of byte 28 carries the ETS flag. Other bits of the same byte are
            // ignored here, because byte 28 also holds the simplified-display and invert-LED bits
            // read further down.
            if ((payload[28] & 8) == 8)
            {
                ToolInfo.ETSQXEnabled = true;
            }
            else
            {
                ToolInfo.ETSQXEnabled = false;
            }

            // The cached status is kept equal to ToolInfo so later change reports compare against
            // what the tool last sent.
            ETSCurrentStatus = ToolInfo.ETSQXEnabled;
            _listener.ConnectedToolInformation(ToolInfo);

        }
        /// <summary>
        /// Changes only bit 0 of byte 1 of the cached configuration page and keeps every other bit.
        /// For example, 0x12 becomes 0x13 when set, and 0x13 becomes 0x12 when cleared.
        /// </summary>
        public void SetDirectionValue(bool value)
        {
            int updateConfiguration;

            if (value)
            {
                // OR-ing a byte with a small mask stays within 0..255, so Convert.ToByte below
                // cannot overflow.
                updateConfiguration = ((CurrentConfigurationDataPage[1]) | (Constants.MASK_SET_BIT_0));
            }
            else
            {
                // AND-ing with the inverted mask yields a value within 0..255, because the byte
                // operand is never negative.
                updateConfiguration = ((CurrentConfigurationDataPage[1]) & ~(Constants.MASK_SET_BIT_0));
            }

            CurrentConfigurationDataPage[1] = Convert.ToByte(updateConfiguration);

            // The operation state is set before the write so the reply is handled as a
            // configuration data page response.
            opeState = OperationProgress.CURRENT_CONFIGURATIONDATA;
            ProcessMessage(CommandGenerator.SetPack(toolId, TOOL_CURRENTCONFIGURATION_PAGE, CurrentConfigurationDataPage));
            // The page is read back after the write so the cached copy matches what the tool
            // actually stored.
            GetCurrentConfigurationDataPage();
        }


        /// <summary>
        /// Bit 0 of byte 1 is the same bit that SetDirectionValue writes, so a read-back reflects
        /// the last direction sent.
        /// </summary>
        public void SetDirectionUI(byte[] payload)
        {

            if ((payload[1] & Constants.MASK_SET_BIT_0) == Constants.MASK_SET_BIT_0)
            {
                ToolInfo.Direction = true;
            }
            else
            {
                ToolInfo.Direction = false;
            }
        }

        /// <summary>
        /// AudibleAlert stores the raw masked value (16, 4 or 0), not a boolean. Consumers compare
        /// against those numbers.
        /// </summary>
        public void SetAudibleAlertUI(byte[] payload)
        {
            var SetAudibleAlertEnabled = payload[1] & 16;
            var SetAudibleAlertDisabled = payload[1] & 4;
            // When both bits are set, the value-16 bit wins and 16 is stored.
            if (SetAudibleAlertEnabled == 16)
            {
                ToolInfo.AudibleAlert = SetAudibleAlertEnabled;
            }
            else if (SetAudibleAlertDisabled == 4)
            {
                ToolInfo.AudibleAlert = SetAudibleAlertDisabled;
            }
            else
            {
                // When neither bit is set, the alert reads as 0.
                ToolInfo.AudibleAlert = 0;
            }
        }

        public void SetHeadLightUI(byte[] payload)
        {
            // Only an exact value of 1 in byte 4 counts as on. Any other value, including 2 or
            // 255, reads as off.
            if (payload[4] == 1)
            {
                ToolInfo.HeadLightStatus = true;
            }
            else
            {
                ToolInfo.HeadLightStatus = false;
            }

            HeadLightCurrStatus = ToolInfo.HeadLightStatus;
            _listener.ConnectedToolInformation(ToolInfo);
        }

        public void SetWirelessModeUI(byte[] payload)
        {
            // TOOL_FACTORYSETTINGS_PAGE is used here as a byte index into the payload. Only an
            // exact 1 at that index means wireless mode is on.
            if (payload[TOOL_FACTORYSETTINGS_PAGE] == 1)
            {
                ToolInfo.WirelessMode = true;
            }
            else
            {
                ToolInfo.WirelessMode = false;
            }

            WirelessModeCurrStatus = ToolInfo.WirelessMode;
        }

        public void GetUserCalibrationData(int pageNumber)
        {
            GetAllPages(pageNumber);
        }

        /// <summary>
        /// The sense is inverted: a cleared bit 0 in byte 13 means the keypad is enabled, and a set
        /// bit means it is locked out.
        /// </summary>
        public void SetKeypadLockoutUI(byte[] payload)
        {
            if ((payload[13] & 1) == 0)
            {
                ToolInfo.KeypadEnabledStatus = true;
            }
            else
            {
                ToolInfo.KeypadEnabledStatus = false;
            }

            KeypadLockCurrStatus = ToolInfo.KeypadEnabledStatus;
            _listener.ConnectedToolInformation(ToolInfo);
        }

        public void SetInterlockUI(byte[] payload)
        {
            // A set bit 0 of byte 2 means the interlock is on. Higher bits of that byte do not
            // affect the result.
            if ((payload[2] & 1) == 0x01)
            {
                ToolInfo.InterlockStatus = true;
            }
            else
            {
                ToolInfo.InterlockStatus = false;
            }

            InterlockCurrStatus = ToolInfo.InterlockStatus;
            _listener.ConnectedToolInformation(ToolInfo);
        }

        public void SetWirelessRetryUI(byte[] payload)
        {
            // The whole byte 19 is compared, not just bit 0. If any other bit is set, the retry
            // status reads as off.
            if (payload[19] == Constants.SET_BIT_0)
            {
                ToolInfo.WirelessRetryStatus = true;
            }
            else
            {
                ToolInfo.WirelessRetryStatus = false;
            }

            WirelessRetryCurrStatus = ToolInfo.WirelessRetryStatus;
            _listener.ConnectedToolInformation(ToolInfo);
        }

        public void SetSmartSocketUI(byte[] payload)
        {
            // As with wireless retry, byte 23 must equal SET_BIT_0 exactly. Extra bits make the
            // status read as off.
            if (payload[23] == Constants.SET_BIT_0)
            {
                ToolInfo.SmartSocketStatus = true;
            }
            else
            {
                ToolInfo.SmartSocketStatus = false;
            }

            SmartSocketCurrStatus = ToolInfo.SmartSocketStatus;
            _listener.ConnectedToolInformation(ToolInfo);
        }

        public void SetEORBufferingUI(byte[] payload)
        {
            // Only bit 0 of byte 14 is tested, so other bits in that byte do not change the
            // result.
            if ((payload[14] & 1) == Constants.SET_BIT_0)
            {
                ToolInfo.EORBuffering = true;
            }
            else
            {
                ToolInfo.EORBuffering = false;
            }

            EORBufferingCurrStatus = ToolInfo.EORBuffering;
            _listener.ConnectedToolInformation(ToolInfo);
        }

        public void SetEORRetryUI(byte[] payload)
        {

            // Only bit 0 of byte 22 is tested, so other bits in that byte do not change the
            // result.
            if ((payload[22] & 1) == Constants.SET_BIT_0)
            {
                ToolInfo.EORRetry = true;
            }
            else
            {
                ToolInfo.EORRetry = false;
            }

            EORRetryCurrStatus = ToolInfo.EORRetry;
            _listener.ConnectedToolInformation(ToolInfo);
        }

        public void SetSimplifiedToolDisplayUI(byte[] payload)
        {
            // The simplified display flag is the SET_BIT_2 bit of byte 28, the same byte that
            // holds the ETS and invert-LED bits.
            if ((payload[28] & Constants.SET_BIT_2) == Constants.SET_BIT_2)
            {
                ToolInfo.SimplifiedToolDisplay = true;
            }
            else
            {
                ToolInfo.SimplifiedToolDisplay = false;
            }

            SimplifiedToolDisplayCurrStatus = ToolInfo.SimplifiedToolDisplay;
            _listener.ConnectedToolInformation(ToolInfo);
        }

        public void SetInvertLEDUI(byte[] payload)
        {
            // The sense is inverted: a set bit 0 in byte 28 means InvertLED is false.
            if ((payload[28] & Constants.SET_BIT_0) == Constants.SET_BIT_0)
            {
                ToolInfo.InvertLED = false;
            }
            else
            {
                ToolInfo.InvertLED = true;
            }

            InvertLEDCurrStatus = ToolInfo.InvertLED;
            _listener.ConnectedToolInformation(ToolInfo);
        }

        /// <summary>
        /// Field layout assumed by the offsets below: byte 3 is the configuration mode, bytes 5..8
        /// the head light timeout, bytes 9..12 the sleep timeout, bytes 15..18 the location id,
        /// bytes 20..21 the buffer count and byte 24 the trigger mode. The payload must be at least
        /// 25 bytes long, or Array.Copy and the indexers throw.
        /// </summary>
        public void SetGeneralSettingValues(byte[] payload)
        {
            byte[] locationId = new byte[Constants.FOUR];
            // The location id bytes are passed to the converter in wire order, unlike the timeouts
            // and buffer count below, which are reversed.
            Array.Copy(payload, Constants.FIFTEEN, locationId, Constants.ZERO, 4);
            ToolInfo.LocationId = Util.ConvertBytesToInt(locationId);
            ToolInfo.ConfigurationMode = Convert.ToInt32(payload[3]);

            byte[] HeadLightTimeout = new byte[Constants.FOUR];
            Array.Copy(payload, Constants.FIVE, HeadLightTimeout, Constants.ZERO, Constants.FOUR);
            // ToolInfo takes the same array that is reversed on the next line, so the stored value
            // is in reversed byte order. For example, wire bytes 00 00 01 2C are stored as 2C 01
            // 00 00.
            ToolInfo.HeadLightTimeout = HeadLightTimeout;
            Array.Reverse(ToolInfo.HeadLightTimeout);

            byte[] SleepTimeout = new byte[Constants.FOUR];
            Array.Copy(payload, Constants.NINE, SleepTimeout, Constants.ZERO, Constants.FOUR);
            ToolInfo.SleepTimeout = SleepTimeout;
            Array.Reverse(ToolInfo.SleepTimeout);

            byte[] BufferCount = new byte[Constants.TWO];
            Array.Copy(payload, Constants.TWENTY, BufferCount, Constants.ZERO, Constants.TWO);
            // The two buffer count bytes are reversed in place the same way. Wire 01 F4 is kept as
            // F4 01.
            ToolInfo.BufferCount = BufferCount;
            Array.Reverse(ToolInfo.BufferCount);


            ToolInfo.TriggerMode = Convert.ToInt32(payload[24]);
            _listener.ConnectedToolInformation(ToolInfo);
            // Success is reported only after ToolInfo has been pushed to the listener, so the UI
            // can read the new values when it handles the success key.
            _listener.OnResponse(Constants.KEY_SUCCESS_SET_CONFIG);
        }

        /// <summary>
        /// Handles the tool's reply to a reset of configuration 1. Only a reply for the
        /// configuration 1 general settings page counts as success. Any other page is just logged.
        /// </summary>
        private void ResetToolConfig1Response(Command cmd)
        {
            try
            {
                LogStr += "=========Reset Configuration 1 Response=========" + "\n";
                if (cmd != null)
                {
                    if (cmd.PageNumber == TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS)
                    {
                        LogStr += "Deleted current settings in Configuration 1 successfully" + "\n";
                        _listener.OnResponse(Constants.KEY_SUCCESS_DELETE_CONFIG);
                        // The state is cleared before the re-read below, so those requests are not
                        // treated as part of the reset.
                        opeState = OperationProgress.NONE;
                        // After a reset the selected strategy goes back to 0, matching the default
                        // single step written elsewhere.
                        Utility.UpdateSelectedStrategy(0);/* Update Strategy to parameter. */

                        // Configuration and general settings are re-read so the stored copy
                        // follows the tool after the reset.
                        ToolConfiguration(); /* To update in DB */
                        GeneralSettings();
                    }

                    SaveToFile(LogStr);
                }
            }
            catch (System.Exception ex)
            {
                // The operation state is cleared on failure too, so a failed reply does not leave
                // the manager stuck in this operation.
                opeState = OperationProgress.NONE;
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
                System.DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }



        private void SetTorqueDisplayUnitResponse(Command cmd)
        {
            try
            {
                LogStr += "=========Torque Display Unis Response=========" + "\n";
                if (cmd != null)
                {
                    int PageNumber = cmd.PageNumber;
                    // Pages 100 to 2419, both ends included, count as a torque unit update. The
                    // state is reset and configuration re-read whatever the page number.
                    if (PageNumber >= 100 && PageNumber <= 2419)
                    {
                        LogStr += "Torque display units updated successfully" + "\n";
                        _listener.OnResponse(Constants.KEY_SUCCESS_UPDATE_TORQUE_DISPLAY_UNITS);
                    }
                    opeState = OperationProgress.NONE;
                    SaveToFile(LogStr);
                    ToolConfiguration();
                }
            }
            catch (System.Exception ex)
            {
                opeState = OperationProgress.NONE;
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
                System.DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }

        #endregion

        #region Send

#if false // duplicate of SetToolConfiguration(Dictionary, string, ConfigurationDataUpdate) in CommunicationManager.WriteConfiguration.cs, which is built
        /// <summary>
        /// Writes a default single-step configuration. The general fields are copied from the
        /// pending configuration, the step fields are set to defaults, then the current page and
        /// the next page are written, and the remaining steps follow.
        /// </summary>
        public async Task SetToolConfiguration(Dictionary<string, string> ToolConfiguration, string parameter, ConfigurationDataUpdate config)
        {
            try
            {
                if (ToolConfiguration != null)
                {
                    opeState = OperationProgress.STEPS_UPDATE;
                    ToolConfigDictionary = new Dictionary<string, string>();
                    ToolConfigDictionary = ToolConfiguration;
                    SelectedParameter = parameter;
                    List<CustomConfigurationData> configDataList = new List<CustomConfigurationData>();
                    var stepsData = HomeToolSettingsFragment.stepsData;

                    configData = new ConfigurationDataUpdate();
                    // A default configuration always has exactly one programmed step, and the
                    // shared step count is updated to match.
                    configData.Cur_Num_Steps = 1;
                    configData.ProgrammedSteps = 1;
                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    Constants.StepsProgrammedInConfig1 = StepsProgrammedInConfig1;
                    int pagenumber = 0;


                    // The general settings (alert, assembly, gang, rattler, delay, reverse, reset,
                    // socket) are kept from the pending configuration, so only step data is
                    // replaced.
                    configData.AudibleAlert = QxToolManager.GetInstance().UpdateConfig.AudibleAlert;
                    configData.AssemblyComplete = QxToolManager.GetInstance().UpdateConfig.AssemblyComplete;
                    configData.AssemblyCompleteFlag = QxToolManager.GetInstance().UpdateConfig.AssemblyCompleteFlag;
                    configData.AutoIncrement = QxToolManager.GetInstance().UpdateConfig.AutoIncrement;
                    configData.Total_Gang_Count = QxToolManager.GetInstance().UpdateConfig.Total_Gang_Count;
                    configData.Cur_RattlerMode = QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode;
                    configData.CycleDelay = QxToolManager.GetInstance().UpdateConfig.CycleDelay;
                    configData.DisableReverse = QxToolManager.GetInstance().UpdateConfig.DisableReverse;
                    configData.GangDecrement = QxToolManager.GetInstance().UpdateConfig.GangDecrement;
                    configData.ResetTo = QxToolManager.GetInstance().UpdateConfig.ResetTo;
                    configData.SocketSelection = QxToolManager.GetInstance().UpdateConfig.SocketSelection;

                    // Config_ID counts from 1 while the page lookup expects a zero-based index,
                    // hence the -1.
                    pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                    SetToolConfigToQxTool(pagenumber);

                    var ToolMaxTorque = 0f;
                    var torquelow = 0f;
                    var torquehigh = 0f;
                    var shiftdownpoint = 0f;
                    var threshold = 0f;
                    float rpmtoolmaxspeed = 0f;
                    if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        ToolMaxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                        // The defaults are fixed percentages of the default target torque: low 80
                        // %, high 120 %, shift-down point 25 %, threshold 50 %. For example, with
                        // a target of 10 these are 8, 12, 2.5 and 5.
                        torquelow = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 80f);
                        torquehigh = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 120f);
                        shiftdownpoint = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 25f);
                        threshold = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 50f);
                        uint ToolMaxMotorSpeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;
                        // At 200 or more max torque the output speed keeps its fraction. Below
                        // that it is rounded up to a whole rpm, so 1234.2 becomes 1235.
                        if (ToolMaxTorque >= Constants.TWO_HUNDRED)
                            rpmtoolmaxspeed = Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed, (Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, Constants.FOUR)),
                            QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                        else
                            rpmtoolmaxspeed = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed,
                           (Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, Constants.FOUR)), QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                    }

                    // The unit is read once here and stored in DisplayUnit below.
                    string SelectedUnit = Utility.GetSelectedTorqueUnits();

                    StepsProgrammedInConfig1 = Constants.ONE;
                    configData.Cur_Step = Constants.ONE;
                    configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
                    configData.Cur_Num_Steps = StepsProgrammedInConfig1;
                    configData.Strategy = 0;
                    // The target starts at MIN_TARGET. The high and low limits further down are
                    // 120 % and 80 % of this value, not of the default target used for the
                    // shift-down point and threshold.
                    configData.Target = Constants.MIN_TARGET;
                    configData.ProgrammedSteps = configData.ProgrammedSteps;
                    configData.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                    configData.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;

                    configData.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
                    // Tools with 200 or more max torque take float speeds, and smaller tools take
                    // whole rpm. Free speed is 100 % and shift-down speed 20 % of the max output
                    // speed. For example, 1235 rpm gives a free speed of 1235 and a shift-down
                    // speed of 247.
                    if (ToolMaxTorque >= 200)
                    {
                        float freeSpeed = Util.GetPercentVal(rpmtoolmaxspeed, 100f);
                        configData.FreeSpeedInFloat = (float)freeSpeed;

                        float shiftDownSpeed = Util.GetPercentVal(rpmtoolmaxspeed, 20f);
                        configData.ShiftDownSpeedInFloat = (float)shiftDownSpeed;
                    }
                    else
                    {
                        // Rounding up means a fractional percentage never falls below the computed
                        // speed. For example, 20 % of 1234 is 246.8, which becomes 247.
                        double freeSpeed = Math.Ceiling(Util.GetPercentVal(rpmtoolmaxspeed, 100f));
                        configData.FreeSpeedInRPM = (int)freeSpeed;

                        double shiftDownSpeed = Math.Ceiling(Util.GetPercentVal(rpmtoolmaxspeed, 20f));
                        configData.ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                    }
                    configData.ShiftdownPoint = shiftdownpoint;
                    configData.Threshold = threshold;
                    configData.Step_Timeout = (int)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;

                    configData.DisplayUnit = (int)Util.TorqueDispUnits(SelectedUnit);
                    configData.Torque_High_Limit = Util.GetPercentVal(configData.Target, 120f);
                    configData.Torque_Low_Limit = Util.GetPercentVal(configData.Target, 80f);
                    configData.Direction = Constants.ONE;

                    // The selected strategy is reset to match Strategy = 0 set above.
                    Utility.UpdateSelectedStrategy(0);/* Update Strategy to parameter. */

                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        /* 30th May 2018: It should configure only Config_ID + 1 ~ 3 
                       * or Config_ID - 1 ~ 3 */
                        pagenumber = Constants.ONE + /*Increase Page Number*/
                        QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.
                        GetInstance().UpdateConfig.Config_ID - 1 /* Send New Config ID - 1  */);

                        SetToolConfigToQxTool(pagenumber);

                        configDataList.Add(configData);
                    }
                    else if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        /* 30th May 2018: It should configure only next Config_ID 
                       * or previous Config_ID of Active Config ID */
                        /* Note : Active Config of tool starts at 0 */
                        pagenumber = Constants.ONE + /*Increase Page Number*/
                        QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.
                        GetInstance().ToolInfo.ActiveToolConfiguration); /* 30th May 2018: It should be ACTIVE CONFIG of tool*/

                        SetToolConfigToQxTool(pagenumber);
                        configDataList.Add(configData);
                    }

                    // This pause spaces consecutive page writes by TOOL_COMMUNICATION_DELAY before
                    // the remaining steps are sent.
                    await System.Threading.Tasks.Task.Delay(TOOL_COMMUNICATION_DELAY);

                    // pagenumber was raised by one above, so the -1 passes the base page on to the
                    // remaining-steps write.
                    await ToolConfigurationforMoreSteps(pagenumber - 1);
                }
                else
                {
                    LogStr += "Else SetToolConfiguration" + "\n";
                }

                SaveToFile(LogStr);
            }
            catch (Exception ex)
            {
                LogStr += "Exception during setting tool configuration: " + "\n";
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
                System.DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }
#endif

        /// <summary>
        /// Writes edited prevailing-torque steps one page write per list entry. Only parameter 1
        /// builds a payload, and only entries 0, 1 and 2 map to tightening steps 1, 2 and 3. For
        /// any other parameter or later entries the payload stays null.
        /// </summary>
        public async Task ToolConfiguration_PrevailingTorque(Dictionary<string, string> ToolConfiguration,
                   int parameter, List<CustomConfigurationData> modifiedData)
        {
            try
            {
                if (modifiedData != null)
                {
                    List<CustomConfigurationData> configDataList = new List<CustomConfigurationData>();
                    for (int i = 0; i < modifiedData.Count; i++)
                    {
                        int pagenumber = 0;
                        byte[] configStepPayLoad = null;
                        switch (parameter)
                        {
                            case 1:
                                // The target is converted into the entry's own display unit before
                                // the payload is built. The payload is built here, before the unit
                                // handling below, so later changes to Target or Strategy are not
                                // part of what is sent.
                                float target = Util.ConvertNm_To_DisplayUnit(modifiedData[i].Target,
                                    modifiedData[i].DisplayUnit);
                                modifiedData[i].Target = target;

                                if (i == 0)
                                {
                                    configStepPayLoad = CommandGenerator.WriteConfigPayload
                                    ((byte)Constants.CONFIGURATION_TIGHTENING_STEP_1, (byte)modifiedData[i].Cur_Num_Steps,
                                    (byte)modifiedData[i].Strategy, modifiedData[i].Target, (uint)modifiedData[i].LowerLimit);
                                }
                                if (i == 1)
                                {
                                    configStepPayLoad = CommandGenerator.WriteConfigPayload
                                   ((byte)Constants.CONFIGURATION_TIGHTENING_STEP_2, (byte)modifiedData[i].Cur_Num_Steps,
                                   (byte)modifiedData[i].Strategy, modifiedData[i].Target, (uint)modifiedData[i].LowerLimit);
                                }
                                if (i == 2)
                                {
                                    configStepPayLoad = CommandGenerator.WriteConfigPayload
                                   ((byte)Constants.CONFIGURATION_TIGHTENING_STEP_3, (byte)modifiedData[i].Cur_Num_Steps,
                                   (byte)modifiedData[i].Strategy, modifiedData[i].Target, (uint)modifiedData[i].LowerLimit);
                                }
                                break;

                        }

                        // The parameter is used as a position among the dictionary keys. ElementAt
                        // throws if it is not below the number of keys, and the catch below then
                        // logs it.
                        SelectedParameter = ToolConfiguration.Keys.ElementAt(parameter);
                        ToolConfigDictionary = ToolConfiguration;
                        int updatedParameterIndex = parameter;

                        string SelectedUnit = Utility.GetSelectedTorqueUnits();
                        int parameterVal = 0;

                        int TargetDisplayUnit = (int)Util.TorqueDispUnits(SelectedUnit);

                        // When the entry's unit differs from the selected unit, the target goes
                        // back to Nm, the limits become 120 % and 80 % of it, and the high limit
                        // is capped at the tool's max torque. For example, a target of 50 gives
                        // limits of 60 and 40, and with a max of 55 the high limit becomes 55.
                        if (modifiedData[i].DisplayUnit != TargetDisplayUnit)
                        {
                            modifiedData[i].Target = Util.ConvertDisplayUnit_To_Nm(modifiedData[i].Target, modifiedData[i].DisplayUnit);

                            modifiedData[i].Torque_High_Limit = Util.GetPercentVal(modifiedData[i].Target, 120f);
                            modifiedData[i].Torque_Low_Limit = Util.GetPercentVal(modifiedData[i].Target, 80f);

                            if (modifiedData[i].Torque_High_Limit > QxToolManager.GetInstance().ToolInfo.ToolMaxTorque)
                                modifiedData[i].Torque_High_Limit = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;

                            /* Round off to 3 decimals */
                            Util.ConvertNm_To_DisplayUnit(modifiedData[i].Target, TargetDisplayUnit);

                            parameterVal = Utility.GetSelectedStrategyPostion();
                            modifiedData[i].Strategy = parameterVal;
                        }
                        // Case 1 has converted the target already.
                        else if (parameter != 1)
                        {
                            modifiedData[i].Target = Util.ConvertNm_To_DisplayUnit(modifiedData[i].Target, modifiedData[i].DisplayUnit);
                        }

                        // Here the base page itself is written; no step offset is added.
                        pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(modifiedData[i].Config_ID - 1);

                        Command cmdSet = CommandGenerator.SetPack(toolId, (uint)Constants.WRITE_BULK, configStepPayLoad);

                        cmdSet.PageNumber = pagenumber;
                        // No per-command delay is set. Spacing comes from the await at the end of
                        // each loop pass.
                        cmdSet.CommunicationDelay = Constants.ZERO;
                        CEmitter.Run(cmdSet);

                        await System.Threading.Tasks.Task.Delay(TOOL_COMMUNICATION_DELAY);
                    }
                }
            }
            catch (Exception ex)
            {
                LogStr += "Exception during Setting PrevailingTorque: " + "\n";
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
                System.DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }

        /// <summary>
        /// Resets each listed step to default torque-angle values on that step's page. The user's
        /// values are replaced, not kept.
        /// </summary>
        public async Task ToolConfiguration_TorqueAngle(Dictionary<string, string> ToolConfiguration,
            int parameter, List<CustomConfigurationData> modifiedData)
        {
            try
            {
                if (modifiedData != null)
                {
                    /* Objects to Parse steps data. */
                    List<CustomConfigurationData> configDataList = new List<CustomConfigurationData>();

                    /* Send Data Step wise.  Each data is per One Step. */
                    for (int i = 0; i < modifiedData.Count; i++)
                    {
                        /* Calculate Page number. */
                        int pagenumber = QxToolManager.GetInstance().
                        UpdateActiveConfigurationPage(modifiedData[i].Config_ID - 1);

                        /* Stores Current configuration in tool. */
                        RequestedPageNumber = pagenumber;
                        SetToolConfigToQxTool(pagenumber);

                        var ToolMaxTorque = 0f;
                        var torquelow = 0f;
                        var torquehigh = 0f;
                        var shiftdownpoint = 0f;
                        var threshold = 0f;
                        float rpmtoolmaxspeed = 0f;

                        if (QxToolManager.GetInstance().ToolInfo != null)
                        {
                            ToolMaxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;

                            torquelow = Util.GetPercentVal(ToolTighteningStrategyDefaults.
                           TARGET_TORQUE_NM, 80f);

                            torquehigh = Util.GetPercentVal(ToolTighteningStrategyDefaults.
                            TARGET_TORQUE_NM, 120f);

                            shiftdownpoint = Util.GetPercentVal(ToolTighteningStrategyDefaults.
                            TARGET_TORQUE_NM, 25f);

                            threshold = Util.GetPercentVal(ToolTighteningStrategyDefaults.
                            TARGET_TORQUE_NM, 50f);

                            uint ToolMaxMotorSpeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;

                            if (ToolMaxTorque >= Constants.TWO_HUNDRED)
                                rpmtoolmaxspeed = Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed,
                                (Math.Round(QxToolManager.GetInstance().ToolInfo.
                                AngleScaleConstant, Constants.FOUR)),
                                QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                            else
                                rpmtoolmaxspeed = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM
                               (ToolMaxMotorSpeed, (Math.Round(QxToolManager.
                               GetInstance().ToolInfo.AngleScaleConstant, Constants.FOUR)),
                               QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                        }

                        string SelectedUnit = Utility.GetSelectedTorqueUnits();

                        /* Update Total Steps, Parameter(Strategy), Target,  
                       * Low Limit, High Limit,  */
                        modifiedData[i].Cur_Num_Steps = modifiedData[i].ProgrammedSteps;
                        modifiedData[i].Strategy = Constants.ZERO;
                        modifiedData[i].Target = Constants.MIN_TARGET;

                        modifiedData[i].AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                        modifiedData[i].Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                        modifiedData[i].Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;

                        if (ToolMaxTorque >= 200)
                        {
                            float freeSpeed = Util.GetPercentVal(rpmtoolmaxspeed, 100f);
                            modifiedData[i].FreeSpeedInFloat = (float)freeSpeed;
                            float shiftDownSpeed = Util.GetPercentVal(rpmtoolmaxspeed, 20f);
                            modifiedData[i].ShiftDownSpeedInFloat = (float)shiftDownSpeed;
                        }
                        else
                        {
                            double freeSpeed = Math.Ceiling(Util.GetPercentVal(rpmtoolmaxspeed, 100f));
                            modifiedData[i].FreeSpeedInRPM = (int)freeSpeed;
                            double shiftDownSpeed = Math.Ceiling(Util.GetPercentVal(rpmtoolmaxspeed, 20f));
                            modifiedData[i].ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                        }

                        modifiedData[i].ShiftdownPoint = shiftdownpoint;
                        modifiedData[i].Threshold = threshold;
                        modifiedData[i].Step_Timeout = (int)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;

                        modifiedData[i].DisplayUnit = (int)Util.TorqueDispUnits(SelectedUnit);
                        // The limits derive from MIN_TARGET set above, giving 120 % and 80 % of
                        // it.
                        modifiedData[i].Torque_High_Limit = Util.GetPercentVal(modifiedData[i].Target, 120f);
                        modifiedData[i].Torque_Low_Limit = Util.GetPercentVal(modifiedData[i].Target, 80f);

                        modifiedData[i].Direction = Constants.ONE;

                        Utility.UpdateSelectedStrategy(0);/* Update Strategy to parameter. */

                        /* Sets the CurrentToolConfig to the tool. */
                        RequestedPageNumber = pagenumber;
                        SetToolConfigToQxTool(pagenumber);

                        await System.Threading.Tasks.Task.Delay(TOOL_COMMUNICATION_DELAY);
                    }
                }
            }
            catch (Exception ex)
            {
                LogStr += "Exception during Setting TorqueAngle: " + "\n";
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
                System.DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }

        /// <summary>
        /// Resets each entry to one default step. The shift-down point and threshold come from the
        /// entry's incoming target, before that target is overwritten with MIN_TARGET.
        /// </summary>
        public async Task ToolConfigurationPage_PrevailingTorque(Dictionary<string, string> ToolConfiguration,
                    string parameter, List<CustomConfigurationData> modifiedData)
        {
            try
            {
                if (modifiedData != null)
                {
                    foreach (var value in modifiedData)
                    {
                        int pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(value.Config_ID - 1);

                        var ToolMaxTorque = 0f;
                        var torquelow = 0f;
                        var torquehigh = 0f;
                        var shiftdownpoint = 0f;
                        var threshold = 0f;
                        float rpmtoolmaxspeed = 0f;
                        if (QxToolManager.GetInstance().ToolInfo != null)
                        {
                            ToolMaxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                            // These must stay ahead of the Target assignment below. For example,
                            // an incoming target of 40 gives a shift-down point of 10 and a
                            // threshold of 20, while the limits later use MIN_TARGET.
                            torquelow = Util.GetPercentVal(value.Target, 80f);
                            torquehigh = Util.GetPercentVal(value.Target, 120f);
                            shiftdownpoint = Util.GetPercentVal(value.Target, 25f);
                            threshold = Util.GetPercentVal(value.Target, 50f);
                            uint ToolMaxMotorSpeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;
                            if (ToolMaxTorque >= Constants.TWO_HUNDRED)
                                rpmtoolmaxspeed = Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed,
                               (Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, Constants.FOUR)),
                               QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                            else
                                rpmtoolmaxspeed = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed,
                               (Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, Constants.FOUR)),
                               QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                        }

                        string SelectedUnit = Utility.GetSelectedTorqueUnits();

                        // Every entry becomes a single-step configuration, whatever its previous
                        // step count.
                        value.Cur_Num_Steps = 1;
                        value.Strategy = Constants.ZERO;
                        value.Target = Constants.MIN_TARGET;
                        value.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                        value.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                        value.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
                        if (ToolMaxTorque >= 200)
                        {
                            float freeSpeed = Util.GetPercentVal(rpmtoolmaxspeed, 100f);
                            value.FreeSpeedInFloat = (float)freeSpeed;
                            float shiftDownSpeed = Util.GetPercentVal(rpmtoolmaxspeed, 20f);
                            value.ShiftDownSpeedInFloat = (float)shiftDownSpeed;
                        }
                        else
                        {
                            double freeSpeed = Math.Ceiling(Util.GetPercentVal(rpmtoolmaxspeed, 100f));
                            value.FreeSpeedInRPM = (int)freeSpeed;
                            double shiftDownSpeed = Math.Ceiling(Util.GetPercentVal(rpmtoolmaxspeed, 20f));
                            value.ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                        }
                        value.ShiftdownPoint = shiftdownpoint;
                        value.Threshold = threshold;
                        value.Step_Timeout = (int)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
                        value.DisplayUnit = (int)Util.TorqueDispUnits(SelectedUnit);
                        value.Torque_High_Limit = Util.GetPercentVal(value.Target, 120f);
                        value.Torque_Low_Limit = Util.GetPercentVal(value.Target, 80f);
                        value.Direction = Constants.ONE;

                        Utility.UpdateSelectedStrategy(0);/* Update Strategy to parameter. */

                        /* Sets the CurrentToolConfig to the tool. */
                        RequestedPageNumber = pagenumber;
                        SetToolConfigToQxTool(pagenumber);

                        await System.Threading.Tasks.Task.Delay(TOOL_COMMUNICATION_DELAY);
                    }
                }
            }
            catch (Exception ex)
            {
                LogStr += "Exception during Setting PrevailingTorque: " + "\n";
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
                System.DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }

        /// <summary>
        /// Applies one edited parameter to each entry and writes it. Audible alert and direction
        /// only change the entry. Only the prevailing-torque case builds a write payload, and only
        /// for entries 0 to 2.
        /// </summary>
        public async Task ModifyToolConfiguration(Dictionary<string, string> ToolConfiguration,
            string parameter, List<CustomConfigurationData> modifiedData)
        {
            try
            {
                if (modifiedData != null)
                {
                    List<CustomConfigurationData> configDataList = new List<CustomConfigurationData>();
                    for (int i = 0; i < modifiedData.Count; i++)
                    {
                        int pagenumber = 0;
                        byte[] configStepPayLoad = null;
                        switch (parameter)
                        {
                            case Constants.AUDIBLE_ALERT:
                                // The cycle-end bit has priority over the rattler bit, and an
                                // entry with neither bit ends up with alert 0.
                                if ((modifiedData[i].AudibleAlert & Constants.AUDIBLE_ALERT_CYCLE_END_MASK) == Constants.SET_BIT_4)
                                    modifiedData[i].AudibleAlert = Constants.MASK_BEEP_ON_TIGHTENING_CYCLE_END;
                                else if ((modifiedData[i].AudibleAlert & Constants.AUDIBLE_ALERT_RATTLER_MASK) == Constants.SET_BIT_2)
                                    modifiedData[i].AudibleAlert = Constants.MASK_BEEP_WHEN_OPERATING_TOOL;
                                else
                                    modifiedData[i].AudibleAlert = Constants.ZERO;
                                break;

                            case nameof(Constants.ConfigParam.PREVAILINGTORQUE):
                                float target = Util.ConvertNm_To_DisplayUnit(modifiedData[i].Target,
                                    modifiedData[i].DisplayUnit);
                                modifiedData[i].Target = target;

                                if (i == 0)
                                {
                                    configStepPayLoad = CommandGenerator.WriteConfigPayload
                                    ((byte)Constants.CONFIGURATION_TIGHTENING_STEP_1, (byte)modifiedData[i].Cur_Num_Steps,
                                    (byte)modifiedData[i].Strategy, modifiedData[i].Target, (uint)modifiedData[i].LowerLimit);
                                }
                                if (i == 1)
                                {
                                    configStepPayLoad = CommandGenerator.WriteConfigPayload
                                   ((byte)Constants.CONFIGURATION_TIGHTENING_STEP_2, (byte)modifiedData[i].Cur_Num_Steps,
                                   (byte)modifiedData[i].Strategy, modifiedData[i].Target, (uint)modifiedData[i].LowerLimit);
                                }
                                if (i == 2)
                                {
                                    configStepPayLoad = CommandGenerator.WriteConfigPayload
                                   ((byte)Constants.CONFIGURATION_TIGHTENING_STEP_3, (byte)modifiedData[i].Cur_Num_Steps,
                                   (byte)modifiedData[i].Strategy, modifiedData[i].Target, (uint)modifiedData[i].LowerLimit);
                                }
                                break;

                            case Constants.DIRECTION:
                                // Direction toggles between 1 and 0. Any value other than 1
                                // becomes 1.
                                if (modifiedData[i].Direction == 1)
                                    modifiedData[i].Direction = 0;
                                else
                                    modifiedData[i].Direction = Constants.ONE;
                                break;
                        }

                        /* 08th June 2018: After setting all data. 
                         * It has to set last contents of Configuration_1 again, 
                         * as tool stores Configuration_1 at first. */
                        if (HomeToolSettingsFragment.IsStepToolConfiguration)
                        {
                            // The flag is cleared before the call, so only the first entry in one
                            // pass triggers the last-page write.
                            HomeToolSettingsFragment.IsStepToolConfiguration = false;

                            /* Assume Data is Step wise. */
                            SetLastPage(ToolConfiguration, parameter, modifiedData[i]);
                        }

                        SelectedParameter = parameter;
                        ToolConfigDictionary = ToolConfiguration;
                        // IndexOf returns -1 for a parameter that is not a key. The next index is
                        // then 0, which selects the first key.
                        int updatedParameterIndex = ToolConfiguration.Keys.ToList().IndexOf(parameter);

                        int NextParameter = updatedParameterIndex + 1;
                        // The selection moves to the key after the edited one and wraps to the
                        // first key after the last. For example, with keys A, B, C, editing C
                        // selects A.
                        if (NextParameter < ToolConfiguration.Count)
                        {
                            updatedParameterIndex = NextParameter;
                            /* There is a new item or seems to be walid. */
                            SelectedParameter = ToolConfiguration.Keys.ElementAt(NextParameter);
                        }
                        else
                        {
                            /* No New Item to update.. */
                            SelectedParameter = ToolConfiguration.Keys.First();
                            updatedParameterIndex = ToolConfiguration.Keys.ToList().IndexOf(SelectedParameter);
                        }

                        string SelectedUnit = Utility.GetSelectedTorqueUnits();
                        int parameterVal = 0;

                        int TargetDisplayUnit = (int)Util.TorqueDispUnits(SelectedUnit);

                        // This is the same unit handling as in ToolConfiguration_PrevailingTorque.
                        // It runs after the payload is built, so it changes only the entry.
                        if (modifiedData[i].DisplayUnit != TargetDisplayUnit)
                        {
                            /* If the modifiedData DisplayUnit is 0(nm),
                             * ConvertDisplayUnit_To_Nm() just returns Target..  */
                            modifiedData[i].Target = Util.ConvertDisplayUnit_To_Nm(modifiedData[i].Target, modifiedData[i].DisplayUnit);

                            modifiedData[i].Torque_High_Limit = Util.GetPercentVal(modifiedData[i].Target, 120f);
                            modifiedData[i].Torque_Low_Limit = Util.GetPercentVal(modifiedData[i].Target, 80f);

                            if (modifiedData[i].Torque_High_Limit > QxToolManager.GetInstance().ToolInfo.ToolMaxTorque)
                                modifiedData[i].Torque_High_Limit = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;

                            /* Round off to 3 decimals */
                            Util.ConvertNm_To_DisplayUnit(modifiedData[i].Target, TargetDisplayUnit);

                            parameterVal = Utility.GetSelectedStrategyPostion();
                            modifiedData[i].Strategy = parameterVal;
                        }
                        // The prevailing-torque case has converted the target already.
                        else if (parameter != nameof(Constants.ConfigParam.PREVAILINGTORQUE))
                        {
                            modifiedData[i].Target = Util.ConvertNm_To_DisplayUnit(modifiedData[i].Target, modifiedData[i].DisplayUnit);
                        }

                        pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(modifiedData[i].Config_ID - 1);

                        Command cmdSet = CommandGenerator.SetPack(toolId, (uint)Constants.WRITE_BULK, configStepPayLoad);

                        cmdSet.PageNumber = pagenumber;
                        cmdSet.CommunicationDelay = Constants.ZERO;
                        // Unlike ToolConfiguration_PrevailingTorque, which hands the command to
                        // CEmitter.Run, this path sends through WriteDataToTool.
                        WriteDataToTool(cmdSet);

                        await System.Threading.Tasks.Task.Delay(TOOL_COMMUNICATION_DELAY);
                    }
                }
            }
            catch (Exception ex)
            {
                LogStr += "Exception during Setting SetToolDefaults: " + "\n";
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
                System.DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }
        #endregion

        /* 08th June 2018: After setting all data. 
         * It has to set last contents of Configuration_1 again, 
         * as tool stores Configuration_1 at first. */
        public async Task SetLastPage(Dictionary<string, string> ToolConfiguration,
                    string parameter, CustomConfigurationData modifiedData)
        {
            try
            {
                if (modifiedData != null)
                {
                    string SelectedUnit = Utility.GetSelectedTorqueUnits();
                    int parameterVal = 0;

                    int TargetDisplayUnit = (int)Util.TorqueDispUnits(SelectedUnit);
                    float target;

                    // The unit handling matches the per-entry handling in ModifyToolConfiguration,
                    // so both paths send targets prepared the same way. The converted target is
                    // kept for this write only; the entry's own target is left as it was, so a
                    // caller that converts the entry afterwards converts it once.
                    if (modifiedData.DisplayUnit != TargetDisplayUnit)
                    {
                        target = Util.ConvertDisplayUnit_To_Nm(modifiedData.Target, modifiedData.DisplayUnit);

                        modifiedData.Torque_High_Limit = Util.GetPercentVal(target, 120f);
                        modifiedData.Torque_Low_Limit = Util.GetPercentVal(target, 80f);

                        if (modifiedData.Torque_High_Limit > QxToolManager.GetInstance().ToolInfo.ToolMaxTorque)
                            modifiedData.Torque_High_Limit = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;

                        /* Round off to 3 decimals */
                        Util.ConvertNm_To_DisplayUnit(target, TargetDisplayUnit);

                        parameterVal = Utility.GetSelectedStrategyPostion();
                        modifiedData.Strategy = parameterVal;
                    }
                    else
                    {
                        target = Util.ConvertNm_To_DisplayUnit(modifiedData.Target, modifiedData.DisplayUnit);
                    }

                    /* The last page is the reverse step, page 9 of the configuration whose header was just written. */
                    int pagenumber = 9 + Constants.currentConfiguration;
                    // The helper is loaded with the step, trigger and direction before the payload
                    // is built, so the write goes out with them.
                    toolHelper.SetStepByStepDetail(modifiedData.Config_ID, modifiedData.ProgrammedSteps, Constants.X,
                        target, Constants.X);

                    toolHelper.Trigger = (byte)modifiedData.TriggerMode;
                    toolHelper.SetGeneralCycleDetail(modifiedData.Config_ID, modifiedData.Trigger);

                    toolHelper.Direction = modifiedData.Direction;

                    byte[] values = ToolConfigurationPayload_SetTool(toolHelper);

                    // The reverse step is packed from the last page's speeds and torque ceiling.
                    configData.FreeSpeedInRPM = modifiedData.FreeSpeedInRPM;
                    configData.FreeSpeedInFloat = modifiedData.FreeSpeedInFloat;
                    configData.Torque_High_Limit = modifiedData.Torque_High_Limit;
                    RequestedPageNumber = pagenumber;
                    SetToolConfigToQxTool(pagenumber);
                }
            }
            catch (Exception ex)
            {
                LogStr += "Exception during Setting SetLastPage: " + "\n";
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
                System.DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }

        /// <summary>
        /// The step, trigger and direction SetLastPage loads before packing.
        /// </summary>
        ToolHelper toolHelper = new ToolHelper();

        /// <summary>
        /// Packs the step held by helper as step 1 of a step page, with its direction in bit 0 of
        /// byte 1. The configuration id and trigger have no place on a step page.
        /// </summary>
        byte[] ToolConfigurationPayload_SetTool(ToolHelper helper)
        {
            byte[] payload = CommandGenerator.WriteConfigPayload((byte)Constants.CONFIGURATION_TIGHTENING_STEP_1, (byte)helper.ProgrammedSteps,
                (byte)helper.Strategy, helper.Target, helper.LowerLimit);
            payload[1] = (byte)(helper.Direction & Constants.MASK_SET_BIT_0);
            return payload;
        }

        /// <summary>
        /// Sends a Command built by CommandGenerator.SetPack(toolId, command, payload) as a page
        /// write through ProcessMessage, after its CommunicationDelay.
        /// </summary>
        void WriteDataToTool(Command cmd)
        {
            System.Threading.Thread.Sleep(cmd.CommunicationDelay);
            ProcessMessage(CommandGenerator.SetPack(cmd.ToolId, cmd.PageNumber, cmd.Payload));
        }

        /// <summary>
        /// Same sequence as SetToolConfiguration, but the default target is 1 instead of
        /// MIN_TARGET, and no entry is added to a list.
        /// </summary>
        public async Task SetToolConfigurationforDeleteAll(Dictionary<string, string> ToolConfiguration, string parameter)
        {
            LogStr += "SET Tool Configuration" + "\n";
            try
            {
                if (ToolConfiguration != null)
                {
                    opeState = OperationProgress.STEPS_UPDATE;
                    LogStr += "ToolConfiguration NOT NULL" + "\n";
                    ToolConfigDictionary = new Dictionary<string, string>();
                    ToolConfigDictionary = ToolConfiguration;
                    SelectedParameter = parameter;
                    List<CustomConfigurationData> configDataList = new List<CustomConfigurationData>();
                    var stepsData = HomeToolSettingsFragment.stepsData;

                    configData = new ConfigurationDataUpdate();
                    configData.Cur_Num_Steps = 1;
                    configData.ProgrammedSteps = 1;
                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    Constants.StepsProgrammedInConfig1 = StepsProgrammedInConfig1;
                    int pagenumber = 0;


                    // UpdateConfig is read here before the null check further down, so it must
                    // already be set when this runs.
                    configData.AudibleAlert = QxToolManager.GetInstance().UpdateConfig.AudibleAlert;
                    configData.AssemblyComplete = QxToolManager.GetInstance().UpdateConfig.AssemblyComplete;
                    configData.AssemblyCompleteFlag = QxToolManager.GetInstance().UpdateConfig.AssemblyCompleteFlag;
                    configData.AutoIncrement = QxToolManager.GetInstance().UpdateConfig.AutoIncrement;
                    configData.Total_Gang_Count = QxToolManager.GetInstance().UpdateConfig.Total_Gang_Count;
                    configData.Cur_RattlerMode = QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode;
                    configData.CycleDelay = QxToolManager.GetInstance().UpdateConfig.CycleDelay;
                    configData.DisableReverse = QxToolManager.GetInstance().UpdateConfig.DisableReverse;
                    configData.GangDecrement = QxToolManager.GetInstance().UpdateConfig.GangDecrement;
                    configData.ResetTo = QxToolManager.GetInstance().UpdateConfig.ResetTo;
                    configData.SocketSelection = QxToolManager.GetInstance().UpdateConfig.SocketSelection;

                    pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                    RequestedPageNumber = pagenumber;
                    SetToolConfigToQxTool(pagenumber);

                    var ToolMaxTorque = 0f;
                    var torquelow = 0f;
                    var torquehigh = 0f;
                    var shiftdownpoint = 0f;
                    var threshold = 0f;
                    float rpmtoolmaxspeed = 0f;
                    if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        ToolMaxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                        torquelow = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 80f);
                        torquehigh = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 120f);
                        shiftdownpoint = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 25f);
                        threshold = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 50f);
                        uint ToolMaxMotorSpeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;
                        if (ToolMaxTorque >= Constants.TWO_HUNDRED)
                            rpmtoolmaxspeed = Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed, (Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, Constants.FOUR)),
                            QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                        else
                            rpmtoolmaxspeed = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed,
                           (Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, Constants.FOUR)), QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                    }

                    string SelectedUnit = Utility.GetSelectedTorqueUnits();

                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    configData.Cur_Step = Constants.ONE;
                    configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
                    configData.Cur_Num_Steps = StepsProgrammedInConfig1;
                    configData.Strategy = 0;
                    // With a target of 1, the limits below come out as 1.2 and 0.8.
                    configData.Target = 1f;
                    configData.ProgrammedSteps = configData.ProgrammedSteps;
                    configData.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                    configData.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;

                    configData.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
                    if (ToolMaxTorque >= 200)
                    {
                        float freeSpeed = Util.GetPercentVal(rpmtoolmaxspeed, 100f);
                        configData.FreeSpeedInFloat = (float)freeSpeed;

                        float shiftDownSpeed = Util.GetPercentVal(rpmtoolmaxspeed, 20f);
                        configData.ShiftDownSpeedInFloat = (float)shiftDownSpeed;
                    }
                    else
                    {
                        double freeSpeed = Math.Ceiling(Util.GetPercentVal(rpmtoolmaxspeed, 100f));
                        configData.FreeSpeedInRPM = (int)freeSpeed;

                        double shiftDownSpeed = Math.Ceiling(Util.GetPercentVal(rpmtoolmaxspeed, 20f));
                        configData.ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                    }
                    configData.ShiftdownPoint = shiftdownpoint;
                    configData.Threshold = threshold;
                    configData.Step_Timeout = (int)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;

                    configData.DisplayUnit = (int)Util.TorqueDispUnits(SelectedUnit);
                    configData.Torque_High_Limit = Util.GetPercentVal(configData.Target, 120f);
                    configData.Torque_Low_Limit = Util.GetPercentVal(configData.Target, 80f);
                    configData.Direction = Constants.ONE;

                    Utility.UpdateSelectedStrategy(0);/* Update Strategy to parameter. */

                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        /* 30th May 2018: It should configure only Config_ID + 1 ~ 3 
                     * or Config_ID - 1 ~ 3 */
                        pagenumber = Constants.ONE + /*Increase Page Number*/
                        QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.
                        GetInstance().UpdateConfig.Config_ID - 1 /* Send New Config ID - 1  */);

                        RequestedPageNumber = pagenumber;
                        SetToolConfigToQxTool(pagenumber);
                    }
                    else if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        /* Note : Active Config of tool starts at 0 */
                        pagenumber = Constants.ONE + /*Increase Page Number*/
                        QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.
                        GetInstance().ToolInfo.ActiveToolConfiguration);

                        RequestedPageNumber = pagenumber;
                        SetToolConfigToQxTool(pagenumber);
                    }
                    // This pause spaces the single-step write from the writes for the remaining
                    // steps.
                    await System.Threading.Tasks.Task.Delay(TOOL_COMMUNICATION_DELAY);

                    await ToolConfigurationforMoreSteps(pagenumber - 1);
                }
                else
                {
                    LogStr += "Else SetToolConfiguration" + "\n";
                }

                SaveToFile(LogStr);
            }
            catch (Exception ex)
            {
                LogStr += "Exception during setting tool configuration: " + "\n";
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
                System.DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }
    }
}
