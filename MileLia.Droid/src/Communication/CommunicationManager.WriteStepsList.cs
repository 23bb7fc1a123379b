/*
 * Pushes an edited multi-step tool configuration to the connected tool page by page, in three
 * near-identical methods that differ mainly in how the page parameter arrives. Each one copies
 * configuration-wide settings from QxToolManager's UpdateConfig into a fresh configData object and
 * sends a header at the base page returned by UpdateActiveConfigurationPage. It then awaits
 * SetLastPage and reuses the same configData for every step, sending step n to base plus n with a
 * 200 ms pause between steps, and finishes with ToolConfigurationforMoreSteps on the base page.
 * The methods share class state: opeState, ToolConfigDictionary, configData,
 * StepsProgrammedInConfig1, DisplayUnit, RequestedPageNumber, and the accumulated LogStr text that
 * SaveToFile receives at the end of each run. Exceptions are caught and logged rather than
 * faulting the returned task.
 */
using System;
using System.Threading.Tasks;
using System.Net.Sockets;
using Android.App;
using Android.Content;
using Android.OS;
using Java.IO;
using MileLia.Droid.Controller;
using MileLia.Droid.Utilities;
using MileLia.Droid.Interface;
using MileLia.Model;
using System.Collections.Generic;
using static MileLia.Droid.ViewController.Fragments.AppSettingsFragment;
using static MileLia.Droid.ViewController.Fragments.HomeToolSettingsFragment;
using MileLia.Droid.ViewController.Fragments;


namespace MileLia.Droid.Communication
{
    public partial class CommunicationManager : Service, ICommunicator
    {
        /// <summary>
        /// Sends the header page, the last page and then one page per entry of modifiedData, in
        /// list order. The integer parameter is passed to UpdateActiveConfigurationPage, whose
        /// result is the base page number. Example: if that call returns 10 and the list holds
        /// three steps, the header goes to page 10 and the steps go to pages 11, 12 and 13.
        /// </summary>
        public async Task SetToolConfiguration(Dictionary<string, string> ToolConfiguration, List<CustomConfigurationData> modifiedData, int parameter)
        {

            // LogStr is appended to, not reset, so text from earlier operations stays in front of
            // this run's lines when it is saved.
            LogStr += "SET Tool Configuration\n";

            // Any exception in the block below, including a null modifiedData failing at
            // ConfigData.Count, is caught and logged, so callers awaiting this task do not see it.
            try
            {
                // Both the dictionary and the manager's UpdateConfig must be non-null; otherwise
                // nothing is sent, and only the else line is logged before the save. modifiedData
                // itself is not checked here.
                if ((null != ToolConfiguration) && (null != QxToolManager.GetInstance().UpdateConfig))
                {
                    // Marks the operation as a steps update before any page is sent, so other code
                    // reading opeState sees this state for the whole transfer.
                    opeState = OperationProgress.STEPS_UPDATE;
                    LogStr += "ToolConfiguration NOT NULL\n";
                    // After these two lines, ToolConfigDictionary refers to the caller's
                    // dictionary itself, and that dictionary is what SetLastPage receives below.
                    ToolConfigDictionary = new Dictionary<string, string>();
                    ToolConfigDictionary = ToolConfiguration;
                    // The assignment two lines down makes ConfigData refer to the caller's
                    // modifiedData list, so any change the caller makes to the list during the
                    // awaits shows up in the loop.
                    List<CustomConfigurationData> ConfigData = new List<CustomConfigurationData>();
                    configData = new ConfigurationDataUpdate();
                    ConfigData = modifiedData;
                    SelectedParameter = string.Empty;
                    // Both step counts equal the number of list entries. An empty list gives 0,
                    // and then the header, last page and closing call still run, but no step pages
                    // are sent.
                    configData.Cur_Num_Steps = ConfigData.Count;
                    configData.ProgrammedSteps = ConfigData.Count;
                    // The step count is mirrored into the instance field and into
                    // Constants.StepsProgrammedInConfig1, so code reading either one sees this
                    // configuration's count.
                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    DisplayUnit = configData.DisplayUnit;
                    Constants.StepsProgrammedInConfig1 = StepsProgrammedInConfig1;
                    // Configuration-wide settings are taken from the manager's UpdateConfig, not
                    // from the dictionary or the step list; only the per-step fields come from
                    // modifiedData.
                    configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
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
                    // The app-wide torque unit is applied first. DisplayUnit is then replaced by
                    // UpdateConfig's unit below, so the configuration's own unit is what each step
                    // carries.
                    TorqueUnitSelected(AppSettingsFragment.selectedTorqueUnits);
                    // UpdateConfig is read again here. If it has become null since the check
                    // above, DisplayUnit keeps the value taken from the fresh configData.
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit;
                        configData.DisplayUnit = DisplayUnit;
                    }
                    // Reports the chosen display unit to Utility before any page goes out.
                    Utility.UpdateSelectedTorqueUnits(DisplayUnit);
                    // Step numbers start at 1. The header page uses the base page with no offset,
                    // so the first step's page is one above it.
                    int stepIndex = 1;
                    int pageToRequest = 0;
                    // RequestedPageNumber is set to the same page value just before every
                    // SetToolConfigToQxTool call in this method.
                    pageToRequest = QxToolManager.GetInstance().UpdateActiveConfigurationPage(parameter);
                    RequestedPageNumber = pageToRequest;
                    // Waits TOOL_COMMUNICATION_DELAY before the header is sent. The per-step sends
                    // use a fixed 200 ms pause instead.
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    SetToolConfigToQxTool(pageToRequest);
                    // Awaited, so the last page is handled completely before the first step page
                    // is prepared.
                    await SetLastPage(ToolConfigDictionary, "", HomeToolSettingsFragment.LastPagedata);
                    // configData is reused, not recreated, for each step, so any field a step does
                    // not overwrite keeps its earlier value.
                    foreach (var item in ConfigData)
                    {
                        #region Loop
                        // Keeps StepsProgrammedInConfig1, Cur_Num_Steps and ProgrammedSteps equal
                        // to the list count on every step, because all three are re-set from one
                        // another here.
                        StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                        // Cur_Step is 1-based: the first list entry is step 1 and the third is
                        // step 3.
                        configData.Cur_Step = stepIndex;
                        // Config_ID is re-read from the manager on every pass. If UpdateConfig
                        // becomes null during the awaits, the resulting exception ends the loop
                        // and is logged.
                        configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
                        configData.Cur_Num_Steps = StepsProgrammedInConfig1;
                        configData.Strategy = item.Strategy;
                        configData.Target = item.Target;
                        configData.ProgrammedSteps = StepsProgrammedInConfig1;
                        configData.AngleLowLimit = item.AngleLowLimit;
                        configData.Angle_High_Limit = item.Angle_High_Limit;
                        configData.Acceleration = item.Acceleration;
                        configData.Threshold = item.Threshold;
                        configData.Torque_High_Limit = item.Torque_High_Limit;
                        configData.Torque_Low_Limit = item.Torque_Low_Limit;
                        configData.ShiftdownPoint = item.ShiftdownPoint;
                        // Only one pair of speed fields is copied for each step: the float pair
                        // when ToolInfo exists and ToolMaxTorque is at least 200, otherwise the
                        // RPM pair. A missing ToolInfo selects the RPM pair.
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                        {
                            configData.FreeSpeedInFloat = item.FreeSpeedInFloat;
                            configData.ShiftDownSpeedInFloat = item.ShiftDownSpeedInFloat;
                        }
                        else
                        {
                            configData.FreeSpeedInRPM = item.FreeSpeedInRPM;
                            configData.ShiftDownSpeedInRPM = item.ShiftDownSpeedInRPM;
                        }
                        // If Step_Timeout is a floating value, the cast truncates toward zero; for
                        // example, 2.9 becomes 2.
                        configData.Step_Timeout = (int)item.Step_Timeout;
                        configData.Direction = item.Direction;
                        configData.DisplayUnit = DisplayUnit;
                        // Called once per step in list order, so the last call carries the final
                        // step's strategy.
                        Utility.UpdateSelectedStrategy(item.Strategy);
                        // UpdateActiveConfigurationPage is called again on every step, and the
                        // step number is added to its current result.
                        pageToRequest = stepIndex + QxToolManager.GetInstance().UpdateActiveConfigurationPage(parameter);
                        // Adds a 200 ms pause before each step page is sent, so pages go out at
                        // least that far apart.
                        await Task.Delay(200);
                        RequestedPageNumber = pageToRequest;
                        SetToolConfigToQxTool(pageToRequest);
                        stepIndex++;
                        #endregion

                    }
                    // After the last step, the method waits TOOL_COMMUNICATION_DELAY again, then
                    // makes the closing call with the base page, not with any step page.
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    ToolConfigurationforMoreSteps(QxToolManager.GetInstance().UpdateActiveConfigurationPage(parameter));
                    ConfigData = null;
                }
                else
                    LogStr += "Else SetToolConfiguration\n";
                // Runs after both branches of the check above, so a run that sends nothing still
                // saves its log line.
                SaveToFile(LogStr);
            }
            catch (Exception ex)
            {
                // The log keeps the message and then a block with the time and either the stack
                // trace or, when the stack trace is empty, the full ex.ToString() text.
                LogStr += "Exception during setting tool configuration: \n";
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }

        /// <summary>
        /// Follows the same sequence as the integer SetToolConfiguration: the same guards, fields,
        /// page numbering, delays and logging, including the same "SET Tool Configuration" log
        /// text. Runs of the two methods therefore cannot be told apart in LogStr.
        /// </summary>
        public async Task UpdateToolConfiguration(Dictionary<string, string> ToolConfiguration, List<CustomConfigurationData> modifiedData, int parameter)
        {
            LogStr += "SET Tool Configuration\n";

            try
            {
                if ((null != ToolConfiguration) && (null != QxToolManager.GetInstance().UpdateConfig))
                {
                    opeState = OperationProgress.STEPS_UPDATE;
                    LogStr += "ToolConfiguration NOT NULL\n";
                    ToolConfigDictionary = new Dictionary<string, string>();
                    ToolConfigDictionary = ToolConfiguration;
                    List<CustomConfigurationData> ConfigData = new List<CustomConfigurationData>();
                    configData = new ConfigurationDataUpdate();
                    ConfigData = modifiedData;
                    SelectedParameter = string.Empty;
                    configData.Cur_Num_Steps = ConfigData.Count;
                    configData.ProgrammedSteps = ConfigData.Count;
                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    DisplayUnit = configData.DisplayUnit;
                    Constants.StepsProgrammedInConfig1 = StepsProgrammedInConfig1;
                    // The local copy is used only for Config_ID. The other settings below are read
                    // through GetInstance again, so all of them come from the same UpdateConfig
                    // only if it is not replaced in between.
                    var updateConfig = QxToolManager.GetInstance().UpdateConfig;
                    configData.Config_ID = updateConfig.Config_ID;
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
                    TorqueUnitSelected(AppSettingsFragment.selectedTorqueUnits);
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit;
                        configData.DisplayUnit = DisplayUnit;
                    }
                    Utility.UpdateSelectedTorqueUnits(DisplayUnit);
                    // stepNumber is 1-based and page starts at the base page, so with a base of 4
                    // and two steps, the pages sent are 4, 5 and 6.
                    int stepNumber = 1;
                    int page = 0;
                    page = QxToolManager.GetInstance().UpdateActiveConfigurationPage(parameter);
                    RequestedPageNumber = page;
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    SetToolConfigToQxTool(page);
                    await SetLastPage(ToolConfigDictionary, "", HomeToolSettingsFragment.LastPagedata);
                    // configData is overwritten in place for each step, and the loop pauses 200 ms
                    // before each step is sent.
                    foreach (var step in ConfigData)
                    {
                        StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                        configData.Cur_Step = stepNumber;
                        configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
                        configData.Cur_Num_Steps = StepsProgrammedInConfig1;
                        configData.Strategy = step.Strategy;
                        configData.Target = step.Target;
                        configData.ProgrammedSteps = StepsProgrammedInConfig1;
                        configData.AngleLowLimit = step.AngleLowLimit;
                        configData.Angle_High_Limit = step.Angle_High_Limit;
                        configData.Acceleration = step.Acceleration;
                        configData.Threshold = step.Threshold;
                        configData.Torque_High_Limit = step.Torque_High_Limit;
                        configData.Torque_Low_Limit = step.Torque_Low_Limit;
                        configData.ShiftdownPoint = step.ShiftdownPoint;
                        // ToolInfo is read again on every step, so each step checks the tool's
                        // current torque rating.
                        ToolInformation toolInfo = QxToolManager.GetInstance().ToolInfo;
                        // A missing ToolInfo counts as not high-torque, which sends the RPM speed
                        // pair.
                        bool highTorqueTool = toolInfo != null && toolInfo.ToolMaxTorque >= 200;
                        if (highTorqueTool)
                        {
                            configData.FreeSpeedInFloat = step.FreeSpeedInFloat;
                            configData.ShiftDownSpeedInFloat = step.ShiftDownSpeedInFloat;
                        }
                        else
                        {
                            configData.FreeSpeedInRPM = step.FreeSpeedInRPM;
                            configData.ShiftDownSpeedInRPM = step.ShiftDownSpeedInRPM;
                        }
                        configData.Step_Timeout = (int)step.Step_Timeout;
                        configData.Direction = step.Direction;
                        configData.DisplayUnit = DisplayUnit;
                        Utility.UpdateSelectedStrategy(step.Strategy);
                        // Each step's page is the current base page plus its 1-based step number.
                        page = stepNumber + QxToolManager.GetInstance().UpdateActiveConfigurationPage(parameter);
                        await Task.Delay(200);
                        RequestedPageNumber = page;
                        SetToolConfigToQxTool(page);
                        stepNumber++;
                    }
                    // The closing call gets the base page, computed again from parameter after a
                    // TOOL_COMMUNICATION_DELAY wait.
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    ToolConfigurationforMoreSteps(QxToolManager.GetInstance().UpdateActiveConfigurationPage(parameter));
                    ConfigData = null;
                }
                else
                    LogStr += "Else SetToolConfiguration\n";
                // Saves the accumulated log text whether or not the guard passed.
                SaveToFile(LogStr);
            }
            catch (Exception ex)
            {
                // Same logging format as the integer overload, so exceptions from the two methods
                // look identical in the saved text.
                LogStr += "Exception during setting tool configuration: \n";
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }

        /// <summary>
        /// This overload takes the parameter as a string and passes it, as an int, to
        /// UpdateActiveConfigurationPage. It follows the same order as the integer overload:
        /// header, then last page, then one page per step, then the closing call.
        /// </summary>
        public async Task SetToolConfiguration(Dictionary<string, string> ToolConfiguration, string parameter, List<CustomConfigurationData> modifiedData)
        {
            // All three methods write the same opening line to LogStr.
            LogStr += "SET Tool Configuration\n";

            try
            {
                // Same precondition as the other methods: a null dictionary or a null UpdateConfig
                // skips every send.
                if ((null != ToolConfiguration) && (null != QxToolManager.GetInstance().UpdateConfig))
                {
                    opeState = OperationProgress.STEPS_UPDATE;
                    LogStr += "ToolConfiguration NOT NULL\n";
                    ToolConfigDictionary = new Dictionary<string, string>();
                    ToolConfigDictionary = ToolConfiguration;
                    List<CustomConfigurationData> ConfigData = new List<CustomConfigurationData>();
                    configData = new ConfigurationDataUpdate();
                    ConfigData = modifiedData;
                    SelectedParameter = string.Empty;
                    // A null modifiedData throws here and goes to the catch block, before any page
                    // is sent.
                    configData.Cur_Num_Steps = ConfigData.Count;
                    configData.ProgrammedSteps = ConfigData.Count;
                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    DisplayUnit = configData.DisplayUnit;
                    Constants.StepsProgrammedInConfig1 = StepsProgrammedInConfig1;
                    configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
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
                    TorqueUnitSelected(AppSettingsFragment.selectedTorqueUnits);
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit;
                        configData.DisplayUnit = DisplayUnit;
                    }
                    Utility.UpdateSelectedTorqueUnits(DisplayUnit);
                    int stepIndex = 1;
                    int pageToRequest = 0;
                    // Convert.ToInt32 turns a null string into 0 and throws FormatException for
                    // non-numeric text, which the catch block logs. The string is parsed again
                    // each time the base page is needed.
                    pageToRequest = QxToolManager.GetInstance().UpdateActiveConfigurationPage(Convert.ToInt32(parameter));
                    RequestedPageNumber = pageToRequest;
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    SetToolConfigToQxTool(pageToRequest);
                    await SetLastPage(ToolConfigDictionary, "", HomeToolSettingsFragment.LastPagedata);
                    // Same per-step sequence as the integer overload: fill configData, pause 200
                    // ms, set RequestedPageNumber, send.
                    foreach (var item in ConfigData)
                    {
                        #region Loop
                        StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                        configData.Cur_Step = stepIndex;
                        configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
                        configData.Cur_Num_Steps = StepsProgrammedInConfig1;
                        configData.Strategy = item.Strategy;
                        configData.Target = item.Target;
                        configData.ProgrammedSteps = StepsProgrammedInConfig1;
                        configData.AngleLowLimit = item.AngleLowLimit;
                        configData.Angle_High_Limit = item.Angle_High_Limit;
                        configData.Acceleration = item.Acceleration;
                        configData.Threshold = item.Threshold;
                        configData.Torque_High_Limit = item.Torque_High_Limit;
                        configData.Torque_Low_Limit = item.Torque_Low_Limit;
                        configData.ShiftdownPoint = item.ShiftdownPoint;
                        // Same speed-pair choice as above: the float fields when ToolMaxTorque is
                        // 200 or more, otherwise the RPM fields.
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                        {
                            configData.FreeSpeedInFloat = item.FreeSpeedInFloat;
                            configData.ShiftDownSpeedInFloat = item.ShiftDownSpeedInFloat;
                        }
                        else
                        {
                            configData.FreeSpeedInRPM = item.FreeSpeedInRPM;
                            configData.ShiftDownSpeedInRPM = item.ShiftDownSpeedInRPM;
                        }
                        configData.Step_Timeout = (int)item.Step_Timeout;
                        configData.Direction = item.Direction;
                        configData.DisplayUnit = DisplayUnit;
                        Utility.UpdateSelectedStrategy(item.Strategy);
                        // Example: with parameter "2", and if UpdateActiveConfigurationPage(2)
                        // returns 20, step 1 goes to page 21 and step 2 goes to page 22.
                        pageToRequest = stepIndex + QxToolManager.GetInstance().UpdateActiveConfigurationPage(Convert.ToInt32(parameter));
                        await Task.Delay(200);
                        RequestedPageNumber = pageToRequest;
                        SetToolConfigToQxTool(pageToRequest);
                        stepIndex++;
                        #endregion
                    }
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    // Ends with the base page from the parsed parameter. Here the local list
                    // reference is not cleared afterward; it simply goes out of scope.
                    ToolConfigurationforMoreSteps(QxToolManager.GetInstance().UpdateActiveConfigurationPage(Convert.ToInt32(parameter)));
                }
                else
                    LogStr += "Else SetToolConfiguration\n";
                    // Only the line above belongs to the else. This save runs after both branches,
                    // as in the other two methods.
                    SaveToFile(LogStr);
            }
            catch (Exception ex)
            {
                // Errors from parsing the string parameter also end up here, logged in the same
                // format as the other methods.
                LogStr += "Exception during setting tool configuration: \n";
                LogStr += ex.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }
        }
    }
}
