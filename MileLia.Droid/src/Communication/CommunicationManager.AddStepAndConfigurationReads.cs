/*
 * Builds a one-step tool configuration, writes it to the tool page by page, and collects
 * configuration pages read back from the tool. Pages are kept as hex strings in dictionaries keyed
 * by Constants.KEY_PAGE plus the page number. SetToolConfigurationToAddOneStep fills configData
 * and ToolConfigDictionary, then calls SetToolConfigToQxTool, which patches the stored bytes for
 * one page and sends them with CommandGenerator.SetPack and ProcessMessage. SetToolConfigResponse
 * handles each write reply and keeps writing the next page while NumberSteps stays non-negative.
 * The read handlers store each reply, then either request another page through GetAllPages or,
 * once their target count is reached, pass ToolConfigDictionary to _listener and set opeState back
 * to NONE.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using AndroidHUD;
using Com.Ir.Tool.Comm.Message.Payload.Enumeration;
using Newtonsoft.Json;
using MileLia.BusinessLogic;
using MileLia.Model;
using MileLia.Utilities;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using Constants = MileLia.Droid.Utilities.Constants;
using MileLia.Droid.ViewController.Fragments;
using SQLite;
using ToastLength = Android.Widget.ToastLength;
using Android.Media;

namespace MileLia.Droid.Communication
{
    public partial class CommunicationManager : Android.App.Service, ICommunicator
    {
        /// <summary>
        /// Prepares configData for a single step of the selected strategy and writes two pages to
        /// the tool, pausing TOOL_COMMUNICATION_DELAY between tool calls. The first page number
        /// comes from UpdateActiveConfigurationPage(stepId), and the second is one higher. The
        /// method then hands the first page to ToolConfigurationforMoreSteps. A null
        /// ToolConfiguration sends nothing and only logs. Exceptions are caught and logged and are
        /// not rethrown, so the returned task still completes normally.
        /// </summary>
        public async Task SetToolConfigurationToAddOneStep(Dictionary<string, string> ToolConfiguration, string parameter, int stepId, int selectedStrategy)
        {
            // LogStr builds up across this whole partial class and is written out by SaveToFile on
            // both the normal path and the exception path.
            LogStr = LogStr + "SET Tool Configuration\n";
            try
            {
                if (ToolConfiguration != null)
                {
                    // Marks the operation in progress as a steps update until a later handler sets
                    // opeState back to NONE.
                    opeState = OperationProgress.STEPS_UPDATE;
                    LogStr = LogStr + "ToolConfiguration NOT NULL\n";
                    // The new dictionary is replaced at once by the caller's reference. Pages that
                    // the read handlers store later therefore change the caller's dictionary as
                    // well.
                    ToolConfigDictionary = new Dictionary<string, string>();
                    ToolConfigDictionary = ToolConfiguration;
                    SelectedParameter = parameter;
                    configData = new ConfigurationDataUpdate();
                    // A fresh ConfigurationDataUpdate starts with one current step and one
                    // programmed step. StepsProgrammedInConfig1 and the page packers read the
                    // count from here.
                    configData.Cur_Num_Steps = 1;
                    configData.ProgrammedSteps = 1;
                    // Applies the torque unit from the settings screen first. If the tool manager
                    // already holds an UpdateConfig, its DisplayUnit then replaces DisplayUnit.
                    TorqueUnitSelected(AppSettingsFragment.selectedTorqueUnits);
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit;
                        configData.DisplayUnit = DisplayUnit;
                    }
                    // The unit finally chosen is saved back to Utility, so later reads of the
                    // selected torque units match what is sent.
                    Utility.UpdateSelectedTorqueUnits(DisplayUnit);
                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    NumberSteps = 1;
                    int currentConfigPage = 1;
                    int pageno = 0;
                    uint r = 0;
                    // These stay at zero when ToolInfo is missing, so the free speed and the
                    // shift-down speeds computed below also become zero.
                    float toolMaxTorque = 0;
                    float HighLimit = 0;
                    float LowLimit = 0;
                    float shiftDown = 0;
                    float threshold = 0;
                    float freeSpeedInRPM = 0;
                    if (QxToolManager.GetInstance()?.ToolInfo != null)
                    {
                        toolMaxTorque =  QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                        // The limits, shift-down point and threshold are taken as percentages of a
                        // base of 1, the same base that the torque strategy later sets as
                        // configData.Target.
                        HighLimit = Util.GetPercentVal(1, QxConstants.MAXIMUM_TORQUE_LIMIT);
                        LowLimit = Util.GetPercentVal(1, QxConstants.MINIMUM_TORQUE_LIMIT);
                        shiftDown = Util.GetPercentVal(1, QxConstants.SHIFTDOWN_POINT_DEFAULT_VALUE); 
                        threshold = Util.GetPercentVal(1, QxConstants.THRESHOLD_VALUE);
                        r = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;
                        // Tools rated at 200 or more keep their free speed as a float. Smaller
                        // tools round it up to a whole RPM: a computed 812.3 becomes 813 and is
                        // stored as the int FreeSpeedInRPM.
                        if (toolMaxTorque >= 200)
                        {
                            // The angle scale constant is rounded to four decimals before the
                            // output speed is derived from the motor speed and the pole count.
                            freeSpeedInRPM = Util.ToolOutputSpeedInRPM(r,
                                Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                            var _freeSpeedInRPM = Util.GetPercentVal(freeSpeedInRPM, 100);
                            HomeToolSettingsFragment.LastPagedata.FreeSpeedInFloat = _freeSpeedInRPM;
                        }
                        else
                        {
                            freeSpeedInRPM = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(r, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                            var _freeSpeedInRPM = Util.GetPercentVal(freeSpeedInRPM, 100);
                            HomeToolSettingsFragment.LastPagedata.FreeSpeedInRPM = (int)_freeSpeedInRPM;
                        }

                    }
                    // UpdateActiveConfigurationPage maps the step id to the first page of the
                    // active configuration. That page is written before the last page and the step
                    // data are built.
                    pageno = QxToolManager.GetInstance().UpdateActiveConfigurationPage(stepId);
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    // RequestedPageNumber is set before every write, so the reply can be matched
                    // to the page that was asked for.
                    RequestedPageNumber = pageno;
                    SetToolConfigToQxTool(pageno);
                    // h carries fixed values for the page that SetLastPage builds: step 9, a
                    // target of 32000, an angle high limit of 35200, and a torque high limit of
                    // 1.20 times the tool's maximum torque. Only the display unit and Config_ID
                    // come from UpdateConfig.
                    CustomConfigurationData h = new CustomConfigurationData()
                    {
                        Acceleration = 90,
                        AngleLowLimit = 0,
                        Angle_High_Limit = 35200,
                        Cur_Step = 9,
                        DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit,
                        Direction = 0,
                        Torque_High_Limit = (float)(QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque * 1.20),
                        Step_Timeout = 60,
                        Strategy = 1,
                        Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID,
                        Target = 32000,
                        Threshold = 0,
                        Torque_Low_Limit = 0,
                        ShiftdownPoint = 0,
                    };
                    // Uses the same 200 split as above. The shift-down speed is 20 percent of the
                    // free speed. On the integer path, a free speed of 813 gives 162.6 for 20
                    // percent, which rounds up to 163.
                    if (toolMaxTorque >= 200)
                    {
                        var _freeSpeedInRPM = Util.GetPercentVal(freeSpeedInRPM, 100);
                        h.FreeSpeedInFloat = (float)_freeSpeedInRPM;
                        var _shiftDownInRPM = Util.GetPercentVal(freeSpeedInRPM, 20);
                        h.ShiftDownSpeedInFloat = (float)_shiftDownInRPM;
                    }
                    else
                    {
                        var _freeSpeedInRPM = Math.Ceiling(Util.GetPercentVal(freeSpeedInRPM, 100));
                        h.FreeSpeedInRPM = (int)_freeSpeedInRPM;
                        var _shiftDownInRPM = Math.Ceiling(Util.GetPercentVal(freeSpeedInRPM, 20));
                        h.ShiftDownSpeedInRPM = (int)_shiftDownInRPM;
                    }
                 
                    // SetLastPage is awaited before the step fields are set, so the last page is
                    // built from h and ToolConfigDictionary and not from configData.
                    await SetLastPage(ToolConfigDictionary, "", h);
                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    // After the header is reset, the configuration holds page 1 as its current
                    // step, the active Config_ID and one programmed step.
                    configData.Cur_Step = currentConfigPage;
                    configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
                    configData.Cur_Num_Steps = StepsProgrammedInConfig1;
                    configData.Strategy = selectedStrategy;
                    // For a torque step the target is 1, and the high and low torque limits are
                    // 120 and 80 percent of that target. The shift-down point and the threshold
                    // use the percentage values only when the tool reported a maximum torque, and
                    // otherwise fall back to the strategy defaults.
                    if (selectedStrategy == (int)ToolTighteningStrategy.Torque)
                    {
                        configData.Target = 1;
                        var torqueUnits = Utility.GetSelectedTorqueUnits();
                        configData.DisplayUnit = DisplayUnit;
                        configData.Torque_High_Limit = Util.GetPercentVal(configData.Target, 120);
                        configData.Torque_Low_Limit = Util.GetPercentVal(configData.Target, 80);
                        configData.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                        configData.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                        configData.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                        configData.ShiftdownPoint = toolMaxTorque != 0 ? shiftDown : ToolTighteningStrategyDefaults.TORQUE_THRESHOLD__SHIFTDOWN;
                        configData.Threshold = toolMaxTorque != 0 ? threshold : ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
                    }
                    else if (selectedStrategy == (int)ToolTighteningStrategy.Angle)
                    {
                        configData.Target = 1;
                        configData.DisplayUnit = DisplayUnit;
                        configData.Torque_High_Limit = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                        configData.Torque_Low_Limit = 0;
                        configData.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                        configData.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                        configData.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
                        configData.Threshold = 0;
                        configData.ShiftdownPoint = 0;
                        configData.Strategy = (int)ToolTighteningStrategy.Angle;
                    }
                    configData.ProgrammedSteps = StepsProgrammedInConfig1;
                    // configData receives the same free speed and the same 20 percent shift-down
                    // speed as h, with the same float or rounded-int choice.
                    if (toolMaxTorque >= 200)
                    {
                        var _freeSpeedInRPM = Util.GetPercentVal(freeSpeedInRPM, 100);
                        configData.FreeSpeedInFloat = (float)_freeSpeedInRPM;
                        var _shiftDownInRPM = Util.GetPercentVal(freeSpeedInRPM, 20);
                        configData.ShiftDownSpeedInFloat = (float)_shiftDownInRPM;
                    }
                    else
                    {
                        var _freeSpeedInRPM = Math.Ceiling(Util.GetPercentVal(freeSpeedInRPM, 100));
                        configData.FreeSpeedInRPM = (int)_freeSpeedInRPM;
                        var _shiftDownInRPM = Math.Ceiling(Util.GetPercentVal(freeSpeedInRPM, 20));
                        configData.ShiftDownSpeedInRPM = (int)_shiftDownInRPM;
                    }
                    configData.Step_Timeout = (int)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
                    configData.Direction = (int)ToolTightenDirection.Tighten;
                    // The strategy must be saved before the next write, because
                    // SetToolConfigToQxTool reads it back through Utility.GetSelectedStrategy when
                    // it packs pages. The earlier write at the first page used whatever strategy
                    // was saved before this call.
                    Utility.UpdateSelectedStrategy(selectedStrategy);
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    // If UpdateActiveConfigurationPage returns P, this write targets page P + 1,
                    // and ToolConfigurationforMoreSteps then receives P.
                    pageno = currentConfigPage + QxToolManager.GetInstance().UpdateActiveConfigurationPage(stepId);
                    RequestedPageNumber = pageno;
                    SetToolConfigToQxTool(pageno);
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    ToolConfigurationforMoreSteps(pageno - 1);
                }
                else
                {
                    LogStr = LogStr + "Else SetToolConfiguration\n";
                }
                SaveToFile(LogStr);
            }
            catch (Exception ex1)
            {
                // The error text and stack trace are added to the same LogStr and saved, so the
                // log keeps the steps that ran before the failure.
                LogStr = LogStr + "Exception during setting tool configuration: \n";
                LogStr = LogStr + ex1.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nErro=handled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(ex1.StackTrace) ? ex1.ToString() : ex1.StackTrace);
                SaveToFile(LogStr);
            }
        }

        /// <summary>
        /// Converts the hex string stored for pagenumber into bytes, rewrites the fields that
        /// belong to that page, and sends it with the tool id. A page with no stored entry sends
        /// nothing, so no write reply arrives to drive SetToolConfigResponse onward.
        /// </summary>
        public void SetToolConfigToQxTool(int pagenumber)
        {
            try
            {
                // The motor speed comes from the ToolInfo field, while the pole count, angle
                // constant and maximum torque come from the QxToolManager instance. The step
                // packers receive all four.
                var r = ToolInfo.ToolMaxMotorSpeed;
                var pole  = QxToolManager.GetInstance().ToolInfo.NumberOfPoles;
                var angle = QxToolManager.GetInstance().ToolInfo.AngleScaleConstant;
                var maxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                if (ToolConfigDictionary != null)
                {
                    if (ToolConfigDictionary.ContainsKey(Constants.KEY_PAGE + pagenumber))
                    {
                        LogStr = LogStr + "Page Number: " + pagenumber + "\n";
                        var byteArr = Util.StringToByteArray(ToolConfigDictionary[Constants.KEY_PAGE + pagenumber]);
                        // On the general settings page, the old display unit in byte 1 and the
                        // rattle mode in byte 32 are saved before configData overwrites them.
                        if (pagenumber == Constants.currentConfiguration)
                        {
                            LogStr = LogStr + "Page: " + pagenumber + "\n";
                            PreviousDisplayUnit = Convert.ToUInt16(byteArr[1]);
                            PreviousrattleMode = Convert.ToInt16(byteArr[32]);
                            LogStr = LogStr + "Display Unit: " + PreviousDisplayUnit + "\n";
                            // Each Array.Copy writes one configData value at a fixed byte offset.
                            // Convert.ToByte throws on values above 255, and the catch below then
                            // logs the error and sends nothing.
                            Array.Copy(new Byte[] { Convert.ToByte(configData.Cur_RattlerMode) }, 0, byteArr, 32, 1);
                            Array.Copy(new Byte[] { Convert.ToByte(configData.DisplayUnit) }, 0, byteArr, 1, 1);
                            Array.Copy(new Byte[] { Convert.ToByte(configData.DisableReverse) }, 0, byteArr, 8, 1);
                            Array.Copy(new Byte[] { Convert.ToByte(configData.Total_Gang_Count) }, 0, byteArr, 4, 1);
                            Array.Copy(new Byte[] { Convert.ToByte(configData.AssemblyCompleteFlag) }, 0, byteArr, TOOL_FACTORY_SETTINGSB_PAGE, 1);
                            Array.Copy(new Byte[] { Convert.ToByte(configData.SocketSelection) }, 0, byteArr, 23, 1);
                            Array.Copy(new Byte[] { Convert.ToByte(configData.ResetTo) }, 0, byteArr, 22, 1);
                            // Only the first byte of AutoIncrement's BitConverter output is copied
                            // to offset 6, while CycleDelay fills the four bytes from offset 17 to
                            // 20.
                            Array.Copy(BitConverter.GetBytes(configData.AutoIncrement), 0, byteArr, 6, 1);
                            Array.Copy(BitConverter.GetBytes(configData.CycleDelay), 0, byteArr, 17, 4);
                            byteArr = ToolConfigurationManager.PackToolConfigurationGeneralSettings(byteArr, Utility.GetSelectedStrategy(), StepsProgrammedInConfig1);
                            LogStr += "Page 100 Payload: " + Util.ByteArrayToHexString(byteArr) + "\n";
                            // The step count is read back from byte 2 after packing.
                            // SetToolConfigResponse copies it into NumberSteps to decide how many
                            // step pages to write next.
                            configData.Cur_Num_Steps = Convert.ToUInt16(byteArr[2]);
                            LogStr = LogStr + "configData.Cur_Num_Steps: " + configData.Cur_Num_Steps + "\n";
                            byte[] sendArr = CommandGenerator.SetPack(toolId, pagenumber, byteArr);
                            LogStr = LogStr + "Page 100 Bytes: " + Util.ByteArrayToHexString(byteArr) + "\n";
                            ProcessMessage(sendArr);
                        }
                        else if (pagenumber == Constants.currentConfiguration + 1 || pagenumber == Constants.currentConfiguration + 2 || pagenumber == Constants.currentConfiguration + 3 || pagenumber == Constants.currentConfiguration + 4 || pagenumber == Constants.currentConfiguration + 5 || pagenumber == Constants.currentConfiguration + 6 || pagenumber == Constants.currentConfiguration + 7 || pagenumber == Constants.currentConfiguration + 8)
                        {
                            // Offsets 1 to 8 from the current configuration are step pages. Every
                            // one of them is packed by PackToolConfigurationStepOne from the same
                            // configData, user mode, strategy and tool constants.
                            LogStr = LogStr + "Writing Page: " + pagenumber + "\n";
                            byteArr = ToolConfigurationManager.PackToolConfigurationStepOne(byteArr, Utility.GetSelectedUserMode(), Utility.GetSelectedStrategy(), SelectedParameter, StepsProgrammedInConfig1, configData, pole, angle, r, maxTorque);
                            LogStr = LogStr + "Page 101 Payload: " + Util.ByteArrayToHexString(byteArr) + "\n";
                            byte[] sendArr = CommandGenerator.SetPack(toolId, pagenumber, byteArr);
                            LogStr = LogStr + "Page 101 Bytes: " + Util.ByteArrayToHexString(sendArr) + "\n";
                            ProcessMessage(sendArr);
                        }
                        else if (pagenumber == Constants.currentConfiguration + 9)
                        {
                            // Offset 9 is packed as the reverse step, using the same strategy,
                            // step count and tool constants.
                            byteArr = ToolConfigurationManager.PackToolConfigurationReverseStep(byteArr, Utility.GetSelectedStrategy(), SelectedParameter, StepsProgrammedInConfig1, r, configData,  pole, angle, maxTorque);
                            byte[] sendArr = CommandGenerator.SetPack(toolId, pagenumber, byteArr);
                            ProcessMessage(sendArr);
                            LogStr = LogStr + "Page 109 Bytes: " + Util.ByteArrayToHexString(sendArr) + "\n";
                        }
                        else
                        {
                            // Pages outside offsets 0 to 9 are sent back exactly as they were
                            // stored.
                            byte[] sendArr = CommandGenerator.SetPack(toolId, pagenumber, byteArr);
                            ProcessMessage(sendArr);
                        }
                    }
                }
                SaveToFile(LogStr);
            }
            catch (Exception e)
            {
                LogStr = LogStr + e.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(e.StackTrace) ? e.ToString() : e.StackTrace);
                SaveToFile(LogStr);
            }
        }

        /// <summary>
        /// Handles the reply to a page write. Writes continue until NumberSteps goes negative, and
        /// the sequence ends when the tool answers for TOOL_CONFIGURATION_ONE_LAST_PAGE.
        /// </summary>
        public void SetToolConfigResponse(Command cmd)
        {
            int page = cmd.PageNumber;
            int configPageStartAddress = 0;
            if (configData != null)
            {
                // Each configuration occupies TOOL_MEMORYMAP_PAGE pages. With Config_ID 1 the
                // range starts at TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS, and each higher id
                // moves it one block further. If configData is null, the start stays 0 and
                // NumberSteps keeps its old value.
                configPageStartAddress = (configData.Config_ID - 1)
                                                     * TOOL_MEMORYMAP_PAGE + TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS;
                NumberSteps = configData.Cur_Num_Steps;
            }
            if (page == TOOL_CONFIGURATION_ONE_LAST_PAGE)
            {
                // The success notice is skipped for rattler-mode changes. PreviousDisplayUnit is
                // reset to -1 and opeState to NONE before ToolConfiguration() is called.
                LogStr += "Set tool configuration completed successfully\n";
                if (!SelectedParameter.Equals(Constants.KEY_RATTLER_MODE))
                    _listener.OnResponse(Constants.KEY_SUCCESS_SET_CONFIG);
                PreviousDisplayUnit = -1;
                opeState = OperationProgress.NONE;
                ToolConfiguration();
            }
            else if (page >= configPageStartAddress && page <= (configPageStartAddress + 9))
            {
                // With one step, the reply for the general page asks for the next page and leaves
                // NumberSteps at 0, so that page is written. Its reply then drops NumberSteps to
                // -1, and the writes stop.
                page++;
                NumberSteps--;
                LogStr = LogStr + "SetToolConfigResponsePage Number: " + page + "\n";
                LogStr = LogStr + "SetToolConfigResponseNumberSteps: " + NumberSteps + "\n";
                if (NumberSteps >= 0)
                {
                    LogStr = LogStr + "SetToolConfigResponse: Inside NumberSteps >=0: " + page + "\n";
                    RequestedPageNumber = page;
                    SetToolConfigToQxTool(page);
                }
            }
        }

        /// <summary>
        /// Handles a read reply while pages are collected into MoreStepsToolConfiguration, one
        /// request at a time. It finishes once that dictionary holds TOOL_MEMORYMAP_PAGE pages, one
        /// full configuration block.
        /// </summary>
        private async void ToolConfigResponseAfterUpdate(Command cmd)
        {
            int page = cmd.PageNumber;
            try
            {
                // A reply with no payload, or below the first configuration page, restarts the
                // read at ActiveConfigCommonSettingsPage.
                if (cmd.Payload != null && cmd.PageNumber >= TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS)
                {
                    string key1 = Constants.KEY_PAGE + page;
                    string value1 = Util.ByteArrayToHexString(cmd.Payload);

                    // A page that was already collected is not counted again, and the read moves
                    // on to the next page.
                    if (MoreStepsToolConfiguration.ContainsKey(key1))
                    {
                        await Task.Delay(TOOL_COMMUNICATION_DELAY);
                        page++;
                        GetAllPages(page);
                    }
                    else
                    {
                        // The new page's hex is also written into ToolConfigDictionary, which
                        // replaces any older value for that key.
                        MoreStepsToolConfiguration.Add(key1, value1);
                        if (MoreStepsToolConfiguration.ContainsKey(key1))
                        {
                            ToolConfigDictionary[key1] = value1;
                        }
                        if (MoreStepsToolConfiguration.Count == TOOL_MEMORYMAP_PAGE)
                        {
                            _listener.ToolConfiguration(ToolConfigDictionary);
                            opeState = OperationProgress.NONE;
                        }
                        else
                        {
                            await Task.Delay(TOOL_COMMUNICATION_DELAY);
                            page++;
                            GetAllPages(page);
                        }
                    }
                }
                else
                {
                    page = ActiveConfigCommonSettingsPage;
                    GetAllPages(page);
                }
            }
            catch (Exception)
            {
                // NumberOfTrails is reset to zero on any error, and the same page is requested
                // again.
                NumberOfTrails = 0;
                GetAllPages(page);
            }
        }

        /// <summary>
        /// Collects the active configuration through read replies until ToolConfigDictionary holds
        /// Curr_Step + 2 pages. These are the common settings page, one page per step, and the page
        /// at offset 9.
        /// </summary>
        private async void ToolConfigurationPagesResponse(Command cmd)
        {
            int page = cmd.PageNumber;
            try
            {
                if (page >= TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS)
                {
                    LogStr = LogStr + "Tool Configuration Pages Response\n";
                    if (cmd.Payload != null)
                    {
                        // The key matches the format that SetToolConfigToQxTool looks up, so pages
                        // read here can be written back later.
                        string key1 = Constants.KEY_PAGE + page;
                        string value1 = Util.ByteArrayToHexString(cmd.Payload);
                        LogStr = LogStr + "Page Number: " + cmd.PageNumber + "\n";
                        LogStr = LogStr + "Page Payload: " + Util.ByteArrayToHexString(cmd.Payload) + "\n";
                        // Each reply comes here after its own 800 ms pause and replies can
                        // overlap, so each page is added and the count checked under a lock.
                        bool complete;
                        lock (ToolConfigDictionary)
                        {
                        if (ToolConfigDictionary.ContainsKey(key1))
                        {
                            ToolConfigDictionary[key1] = value1;
                        }
                        else
                        {
                            ToolConfigDictionary.Add(key1, value1);
                        }

                        if (opeState == OperationProgress.TOOL_CONFIGURATION)
                        {
                            // During a full configuration read, the step count is re-read from the
                            // common settings page each time. If that page is not stored yet, the
                            // lookup throws, and the catch below requests the same page again.
                            var generalConfigData = QxUtility.GetGeneralConfigDetails(Util.StringToByteArray(ToolConfigDictionary[Constants.KEY_PAGE + ActiveConfigCommonSettingsPage]));

                            Curr_Step = generalConfigData.Cur_Num_Steps;
                        }

                        // With Curr_Step 2 and the common page at P, the replies for P, P + 1 and
                        // P + 2 give three keys. The jump below then fetches P + 9, and the fourth
                        // key completes the read.
                        complete = ToolConfigDictionary.Keys.Count == Curr_Step + 2;
                        if (complete)
                        {
                            _listener.ToolConfiguration(ToolConfigDictionary);
                            opeState = OperationProgress.NONE;
                        }
                        }
                        // When the last step page has just arrived, the read jumps once to the
                        // page at offset 9 of the configuration. This is the page that
                        // SetToolConfigToQxTool packs as the reverse step.
                        if (!complete && page == ActiveConfigCommonSettingsPage + Curr_Step)
                        {
                            page = ActiveConfigCommonSettingsPage + 9;
                            GetAllPages(page);
                        }
                        else if (!complete && !ToolConfigDictionary.ContainsKey(Constants.KEY_PAGE + (ActiveConfigCommonSettingsPage + Curr_Step)))
                        {
                            // Requests the next page only while the last step page is still
                            // missing. If that page is already stored and the count is still
                            // short, this handler sends no further request.
                            await Task.Delay(TOOL_COMMUNICATION_DELAY);
                            page++;
                            GetAllPages(page);
                        }

                    }
                }
                else
                {
                    // A reply below the first configuration page restarts the read at the common
                    // settings page.
                    page = ActiveConfigCommonSettingsPage;
                    GetAllPages(page);
                }
            }
            catch (Exception)
            {
                // On any error the same page is requested again, with no limit on retries here.
                GetAllPages(page);
            }

        }

        /// <summary>
        /// Gathers common settings pages into TempToolConfigDictionary. It expects 64 pages when
        /// the display software version starts with "100" or "120", and 16 otherwise. A reply for
        /// page 191 or 200 on those versions also requests page 2200.
        /// </summary>
        public async Task GetallCommonSettingsPage(Command cmd)
        {
            int page = cmd.PageNumber;
            int lastPageCount =0;
            if (page >= TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS)
            {
                if (ToolInfo.ToolDisplaySWVersion.StartsWith("100") || ToolInfo.ToolDisplaySWVersion.StartsWith("120"))
                {
                    lastPageCount = 64;
                    if(page == 191 || page == 200)
                    {
                        page = 2200;
                        GetAllPages(page);
                        await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    }

                }
                else
                {
                    lastPageCount = 16;
                }
                string key1 = Constants.KEY_PAGE + page;
                string value1 = Util.ByteArrayToHexString(cmd.Payload);
                LogStr = LogStr + "Page Number: " + cmd.PageNumber + "\n";
                LogStr = LogStr + "Page Payload: " + Util.ByteArrayToHexString(cmd.Payload) + "\n";
                if (TempToolConfigDictionary.ContainsKey(key1))
                {
                    TempToolConfigDictionary[key1] = value1;
                }
                else
                {
                    TempToolConfigDictionary.Add(key1, value1);
                }
                // Once the count is reached, only keys that ToolConfigDictionary lacks are merged
                // in, so pages it already holds keep their values. TempToolConfigDictionary is not
                // cleared here.
                if (TempToolConfigDictionary.Keys.Count == lastPageCount)
                {
                    foreach (KeyValuePair<string, string> value in TempToolConfigDictionary)
                    {
                        if (!ToolConfigDictionary.ContainsKey(value.Key))
                        {
                            ToolConfigDictionary.Add(value.Key, value.Value);
                        }
                    }
                    _listener.ToolConfiguration(ToolConfigDictionary);
                    opeState = OperationProgress.NONE;
                }
                else if (page % TOOL_MEMORYMAP_PAGE == 1)
                {
                    page = page - 1 + TOOL_MEMORYMAP_PAGE;
                    GetAllPages(page);
                }
                else if (page % TOOL_MEMORYMAP_PAGE == 0)
                {
                    page += 1;
                    GetAllPages(page);
                }
            }
        }
        /// <summary>
        /// Works like GetallCommonSettingsPage but targets 32 or 8 pages and redirects only on page
        /// 200. It reads only replies at block offset 0 and steps ten pages ahead from each.
        /// </summary>
        public async Task GetCommonSettingsPages(Command cmd)
        {
            int page = cmd.PageNumber;
            int lastPageCount = 0;
            if (page >= TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS)
            {
                if (ToolInfo.ToolDisplaySWVersion.StartsWith("100") || ToolInfo.ToolDisplaySWVersion.StartsWith("120"))
                {
                    lastPageCount = 32;
                    if (page == 200)
                    {
                        page = 2200;
                        GetAllPages(page);
                        await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    }
                }
                else
                {
                    lastPageCount = 8;
                }
                string key1 = Constants.KEY_PAGE + page;
                string value1 = Util.ByteArrayToHexString(cmd.Payload);
                LogStr = LogStr + "Page Number: " + cmd.PageNumber + "\n";
                LogStr = LogStr + "Page Payload: " + Util.ByteArrayToHexString(cmd.Payload) + "\n";
                if (TempToolConfigDictionary.ContainsKey(key1))
                {
                    TempToolConfigDictionary[key1] = value1;
                }
                else
                {
                    TempToolConfigDictionary.Add(key1, value1);

                }
                // Pages already in ToolConfigDictionary keep their values, and only new keys are
                // copied over.
                if (TempToolConfigDictionary.Keys.Count == lastPageCount)
                {
                    foreach (KeyValuePair<string, string> value in TempToolConfigDictionary)
                    {
                        if (!ToolConfigDictionary.ContainsKey(value.Key))
                        {
                            ToolConfigDictionary.Add(value.Key, value.Value);
                        }
                    }
                    _listener.ToolConfiguration(ToolConfigDictionary);
                    opeState = OperationProgress.NONE;
                }
                else if (page % TOOL_MEMORYMAP_PAGE == 0)
                {
                    // A reply at a page that is not at block offset 0 stores its payload but
                    // requests nothing further.
                    GetAllPages(page + 10);
                }
            }
        }

        /// <summary>
        /// Completes as soon as MoreConfigCurrentDictionary holds exactly one page. It requests no
        /// further pages, and it copies that page only if ToolConfigDictionary has no entry for it
        /// yet.
        /// </summary>
        public void GetPage9(Command cmd)
        {
            int page = cmd.PageNumber;
            try
            {
                if (page >= TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS)
                {
                    string key1 = Constants.KEY_PAGE + page;
                    string value1 = Util.ByteArrayToHexString(cmd.Payload);
                    LogStr = LogStr + "Page Number: " + cmd.PageNumber + "\n";
                    LogStr = LogStr + "Page Payload: " + Util.ByteArrayToHexString(cmd.Payload) + "\n";
                    if (MoreConfigCurrentDictionary.ContainsKey(key1))
                    {
                        MoreConfigCurrentDictionary[key1] = value1;
                    }
                    else
                    {
                        MoreConfigCurrentDictionary.Add(key1, value1);
                    }
                    if (MoreConfigCurrentDictionary.Keys.Count == 1)
                    {
                        foreach (KeyValuePair<string, string> value in MoreConfigCurrentDictionary)
                        {
                            if (!ToolConfigDictionary.ContainsKey(value.Key))
                            {
                                ToolConfigDictionary.Add(value.Key, value.Value);
                            }
                        }
                        _listener.ToolConfiguration(ToolConfigDictionary);
                        opeState = OperationProgress.NONE;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Completes when MoreConfigCurrentDictionary holds two pages, moving between block offsets
        /// 0 and 1 as GetallCommonSettingsPage does.
        /// </summary>
        public void GetRequestedConfigData(Command cmd)
        {
            int page = cmd.PageNumber;
            try
            {
                if (page >= TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS)
                {
                    string key1 = Constants.KEY_PAGE + page;
                    string value1 = Util.ByteArrayToHexString(cmd.Payload);
                    LogStr = LogStr + "Page Number: " + cmd.PageNumber + "\n";
                    LogStr = LogStr + "Page Payload: " + Util.ByteArrayToHexString(cmd.Payload) + "\n";
                    if (MoreConfigCurrentDictionary.ContainsKey(key1))
                    {
                        MoreConfigCurrentDictionary[key1] = value1;
                    }
                    else
                    {
                        MoreConfigCurrentDictionary.Add(key1, value1);
                    }
                    if (MoreConfigCurrentDictionary.Keys.Count == 2)
                    {
                        // Unlike GetPage9 and the common settings readers, both pages overwrite
                        // any existing entries in ToolConfigDictionary.
                        foreach (KeyValuePair<string, string> value in MoreConfigCurrentDictionary)
                        {
                            ToolConfigDictionary[value.Key] = value.Value;
                        }
                        _listener.ToolConfiguration(ToolConfigDictionary);
                        opeState = OperationProgress.NONE;
                    }
                    else if (page % TOOL_MEMORYMAP_PAGE == 1)
                    {
                        page = page - 1 + TOOL_MEMORYMAP_PAGE;
                        GetAllPages(page);
                    }
                    else if (page % TOOL_MEMORYMAP_PAGE == 0)
                    {
                        page += 1;
                        GetAllPages(page);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
