/*
 * Builds tightening-step configurations for the connected tool and sends them page by page. One
 * method programs a two-step sequence, a torque step then an angle step. Another programs a single
 * torque or angle step chosen by a parameter. A third records the torque display unit picked from
 * a label. Both programming methods copy settings from the QxToolManager singleton's UpdateConfig
 * into a fresh configData, send a page at a base page number, fill and send each step on the pages
 * after it with TOOL_COMMUNICATION_DELAY pauses, then call ToolConfigurationforMoreSteps and save
 * the accumulated LogStr, catching and logging any exception instead of letting it propagate.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using MileLia.Droid.Utilities;
using Constants = MileLia.Droid.Utilities.Constants;
using MileLia.Droid.Interface;
using MileLia.Droid.BusinessLogic;
using MileLia.BusinessLogic;
using Android.Hardware.Usb;
using MileLia.Utilities;
using MileLia.Droid.ViewController.Fragments;
using System.Timers;
using MileLia.Model;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using MileLia.Droid.Controller;

namespace MileLia.Droid.Communication
{
    public partial class CommunicationManager : Service, ICommunicator
    {
        /// <summary>
        /// Programs step 1 as a torque step and step 2 as an angle step. The work runs in a fixed
        /// order: the base page P, step 1 on P plus 1, step 2 on P plus 2, then
        /// ToolConfigurationforMoreSteps. Because every delay is awaited, a caller that awaits this
        /// method resumes only after all of these sends.
        /// </summary>
        public async Task SetTorqueAngleStrategy(Dictionary<string, string> ToolConfiguration)
        {
            // The log line is appended before the null check, so even a call with a null
            // dictionary leaves a trace in the saved log.
            LogStr += "SET Tool Configuration\n";
            try
            {
                if (ToolConfiguration != null)
                {
                    // opeState is set to STEPS_UPDATE before any page is sent, so it is already in
                    // place while the sends below run.
                    opeState = OperationProgress.STEPS_UPDATE;
                    LogStr += "ToolConfiguration NOT NULL\n";
                    ToolConfigDictionary = new Dictionary<string, string>();
                    // The field ends up referring to the caller's own dictionary object, so
                    // changes the caller later makes through that reference are visible through
                    // ToolConfigDictionary.
                    ToolConfigDictionary = ToolConfiguration;

                    configData = new ConfigurationDataUpdate();
                    // A two-step program: the current and programmed step counts are both 2. The
                    // count is also copied into the static Constants.StepsProgrammedInConfig1 so
                    // code outside this instance reads the same value.
                    configData.Cur_Num_Steps = 2;
                    configData.ProgrammedSteps = 2;
                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    Constants.StepsProgrammedInConfig1 = StepsProgrammedInConfig1;

                    int pagenumber = 0;
                    // Settings that do not belong to any one step are carried over unchanged from
                    // the configuration QxToolManager currently holds.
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
                    // The index passed is Config_ID minus one, so Config_ID 3 passes 2. The page
                    // returned is the base P from which both step pages below are offset.
                    pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);

                    // RequestedPageNumber is assigned before every SetToolConfigToQxTool call, so
                    // it always matches the page most recently requested.
                    RequestedPageNumber = pagenumber;
                    SetToolConfigToQxTool(pagenumber);

                    // These stay 0 when QxToolManager has no ToolInfo. A zero ToolMaxTorque also
                    // sends both speed calculations below down the under-200 branch, with a free
                    // speed of 0.
                    float ToolMaxTorque = 0;
                    float TorquePoint = 0;
                    float Threshold = 0;
                    float FreeSpeedInRPM = 0;
                    if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        ToolMaxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                        // The shift-down point and threshold come from the strategy's default
                        // target torque, via GetPercentVal with 25 and 50. They are not taken from
                        // the tool's own maximum torque.
                        TorquePoint = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 25);
                        Threshold = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 50);
                        UInt32 toolmotorspeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;

                        // Tools rated 200 or more keep the fractional output speed, while smaller
                        // tools round it up with Math.Ceiling, so 812.3 becomes 813.
                        // AngleScaleConstant is first rounded to four decimals, so 0.123456 is
                        // passed as 0.1235.
                        if (ToolMaxTorque >= 200)
                        {
                            FreeSpeedInRPM = Util.ToolOutputSpeedInRPM(toolmotorspeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                        }
                        else
                        {
                            FreeSpeedInRPM = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(toolmotorspeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                        }
                    }
                    // Read once and reused for the DisplayUnit of both steps.
                    string UserSelectedTorqueUnits = Utility.GetSelectedTorqueUnits();

                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    // Step 1 uses the torque strategy with a nominal target of 1.0, torque limits
                    // from GetPercentVal of that target with 120 and 80, and the default angle
                    // limits, acceleration and step timeout.
                    configData.Cur_Step = 1;
                    configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
                    configData.Cur_Num_Steps = StepsProgrammedInConfig1;
                    configData.Strategy = (int)StepStrategy.TORQUE;
                    configData.Target = 1.0f;
                    configData.ProgrammedSteps = configData.ProgrammedSteps;
                    configData.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                    configData.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                    configData.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
                    // Only one pair of speed fields is written. Tools at 200 or more get
                    // FreeSpeedInFloat and ShiftDownSpeedInFloat; all others get FreeSpeedInRPM
                    // and ShiftDownSpeedInRPM. Free speed uses GetPercentVal with 100 and
                    // shift-down speed uses 20.
                    if (ToolMaxTorque >= 200)
                    {
                        float FreeSpeedInFloat = Util.GetPercentVal(FreeSpeedInRPM, 100);
                        configData.FreeSpeedInFloat = FreeSpeedInFloat;
                        float ShiftDownSpeedInFloat = Util.GetPercentVal(FreeSpeedInRPM, 20);
                        configData.ShiftDownSpeedInFloat = ShiftDownSpeedInFloat;
                    }
                    else
                    {
                        // Math.Ceiling before the int cast makes any fraction round up, so 162.2
                        // is stored as 163 rather than truncated to 162.
                        double FreeSpeedInRPM1 = Math.Ceiling(Util.GetPercentVal(FreeSpeedInRPM, 100));
                        configData.FreeSpeedInRPM = (int)FreeSpeedInRPM1;
                        double ShiftDownSpeedInRPM = Math.Ceiling(Util.GetPercentVal(FreeSpeedInRPM, 20));
                        configData.ShiftDownSpeedInRPM = (int)ShiftDownSpeedInRPM;
                    }
                    configData.ShiftdownPoint = TorquePoint;
                    configData.Threshold = Threshold;
                    configData.Step_Timeout = (int)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
                    configData.DisplayUnit = (int)Util.TorqueDispUnits(UserSelectedTorqueUnits);
                    configData.Torque_High_Limit = Util.GetPercentVal(configData.Target, 120);
                    configData.Torque_Low_Limit = Util.GetPercentVal(configData.Target, 80);
                    // Direction 1 is used for both steps.
                    configData.Direction = 1;
                    // The selected strategy is recorded as torque before step 1 is sent.
                    Utility.UpdateSelectedStrategy((int)StepStrategy.TORQUE);
                    // Step 1 goes to page P plus 1. Without UpdateConfig, the page is based on the
                    // tool's ActiveToolConfiguration instead, which is passed without subtracting
                    // one.
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1) + 1;
                        RequestedPageNumber = pagenumber;
                        SetToolConfigToQxTool(pagenumber);
                    }
                    else if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration) + 1;
                        RequestedPageNumber = pagenumber;
                        SetToolConfigToQxTool(pagenumber);
                    }
                    // Two communication delays separate the step 1 send from the step 2 changes
                    // made to configData below.
                    await Task.Delay(TOOL_COMMUNICATION_DELAY * 2);

                    // Step 2 reuses the same configData and replaces the step number and the
                    // strategy. Every other field is rewritten with the same values as the torque step.
                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    configData.Cur_Step = 2;
                    configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
                    configData.Cur_Num_Steps = StepsProgrammedInConfig1;
                    configData.Strategy = (int)StepStrategy.ANGLE;
                    configData.Target = 1.0f;
                    configData.ProgrammedSteps = configData.ProgrammedSteps;
                    configData.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                    configData.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                    configData.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
                    if (ToolMaxTorque >= 200)
                    {
                        float FreeSpeedInFloat = Util.GetPercentVal(FreeSpeedInRPM, 100);
                        configData.FreeSpeedInFloat = FreeSpeedInFloat;
                        float ShiftDownSpeedInFloat = Util.GetPercentVal(FreeSpeedInRPM, 20);
                        configData.ShiftDownSpeedInFloat = ShiftDownSpeedInFloat;
                    }
                    else
                    {
                        double FreeSpeedInRPM1 = Math.Ceiling(Util.GetPercentVal(FreeSpeedInRPM, 100));
                        configData.FreeSpeedInRPM = (int)FreeSpeedInRPM1;
                        double ShiftDownSpeedInRPM = Math.Ceiling(Util.GetPercentVal(FreeSpeedInRPM, 20));
                        configData.ShiftDownSpeedInRPM = (int)ShiftDownSpeedInRPM;
                    }
                    configData.ShiftdownPoint = TorquePoint;
                    configData.Threshold = Threshold;
                    configData.Step_Timeout = (int)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
                    configData.DisplayUnit = (int)Util.TorqueDispUnits(UserSelectedTorqueUnits);
                    configData.Torque_High_Limit = Util.GetPercentVal(configData.Target, 120);
                    configData.Torque_Low_Limit = Util.GetPercentVal(configData.Target, 80);
                    configData.Direction = 1;
                    // Another two delays pass before the strategy is recorded as angle and step 2
                    // is sent, so four delays lie between the step 1 and step 2 sends.
                    await Task.Delay(TOOL_COMMUNICATION_DELAY * 2);
                    Utility.UpdateSelectedStrategy((int)StepStrategy.ANGLE);
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        // Step 2 goes to page P plus 2, with the same ActiveToolConfiguration
                        // fallback as step 1.
                        pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1) + 2;
                        RequestedPageNumber = pagenumber;
                        SetToolConfigToQxTool(pagenumber);
                    }
                    else if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration) + 2;
                        RequestedPageNumber = pagenumber;
                        SetToolConfigToQxTool(pagenumber);
                    }

                    // After one more delay, pagenumber still holds P plus 2, so
                    // ToolConfigurationforMoreSteps receives P plus 1, the page of step 1.
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);

                    await ToolConfigurationforMoreSteps(pagenumber - 1);
                }
                else
                {
                    // A null dictionary sends nothing and leaves configData and opeState
                    // untouched; the log is still saved below.
                    LogStr += "Else SetToolConfiguration\n";
                }
                // LogStr is only ever appended to in these methods, so each save writes everything
                // logged so far.
                SaveToFile(LogStr);
            }
            catch (Exception ec)
            {
                // The exception is logged with a timestamp and its stack trace, or the full
                // exception text if the trace is empty. The method then completes normally, so
                // awaiting callers do not see the failure.
                LogStr += "Exception during setting tool configuration: \n";
                LogStr += ec.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(ec.StackTrace) ? ec.ToString() : ec.StackTrace);
                SaveToFile(LogStr);
            }
        }

        /// <summary>
        /// Programs a single step whose type comes from parameter: Constants.KEY_TORQUE gives a
        /// torque step, and any other value, null included, gives an angle step. It follows the
        /// two-step sequence with one step: base page P, the step on P plus 1, one delay, then
        /// ToolConfigurationforMoreSteps with P. parameter is also kept in SelectedParameter.
        /// </summary>
        public async Task SetToolConfigurationforDelete(Dictionary<string, string> ToolConfiguration, string parameter)
        {
            LogStr += "SET Tool Configuration\n";
            try
            {
                if (ToolConfiguration != null)
                {
                    opeState = OperationProgress.STEPS_UPDATE;
                    LogStr += "ToolConfiguration NOT NULL\n";
                    ToolConfigDictionary = new Dictionary<string, string>();
                    ToolConfigDictionary = ToolConfiguration;
                    SelectedParameter = parameter;

                    configData = new ConfigurationDataUpdate();
                    // One programmed step, copied into Constants.StepsProgrammedInConfig1 just as
                    // in the two-step path.
                    configData.Cur_Num_Steps = 1;
                    configData.ProgrammedSteps = 1;
                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    Constants.StepsProgrammedInConfig1 = StepsProgrammedInConfig1;

                    int pagenumber = 0;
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
                    // Base page P is computed from Config_ID minus one, exactly as in
                    // SetTorqueAngleStrategy.
                    pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);

                    RequestedPageNumber = pagenumber;
                    SetToolConfigToQxTool(pagenumber);

                    // With no ToolInfo every value here stays 0. That zero ToolMaxTorque is what
                    // the torque branch below tests when it falls back to strategy defaults.
                    float ToolMaxTorque = 0;
                    float HighTorqueLimt = 0;
                    float LowTorqueLimit = 0;
                    float TargetTorque = 0;
                    float ShiftDown = 0;
                    float FreeSpeedInRPM = 0;
                    if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        ToolMaxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                        // These values are fractions of the nominal 1.0 target, obtained from
                        // GetPercentVal with 120, 80, 25 and 50.
                        HighTorqueLimt = Util.GetPercentVal(1.0f, 120);
                        LowTorqueLimit = Util.GetPercentVal(1.0f, 80);
                        TargetTorque = Util.GetPercentVal(1.0f, 25);
                        ShiftDown = Util.GetPercentVal(1f, 50);
                        UInt32 toolmotorspeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;

                        // This test and the one before the speed fields read ToolMaxTorque from
                        // this class's own ToolInfo member, not the QxToolManager ToolInfo used on
                        // the neighbouring lines.
                        if (ToolInfo.ToolMaxTorque >= 200)
                        {
                            FreeSpeedInRPM = Util.ToolOutputSpeedInRPM(toolmotorspeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                        }
                        else
                        {
                            FreeSpeedInRPM = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(toolmotorspeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                        }

                    }
                    string UserSelectedUnits = Utility.GetSelectedTorqueUnits();

                    StepsProgrammedInConfig1 = configData.ProgrammedSteps;
                    configData.Cur_Step = 1;
                    configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
                    configData.Cur_Num_Steps = StepsProgrammedInConfig1;
                    // The strategy is chosen by string equality with Constants.KEY_TORQUE, and C#
                    // string == compares ordinally and is case-sensitive.
                    if (parameter == Constants.KEY_TORQUE)
                    {
                        configData.Strategy = (int)StepStrategy.TORQUE;
                        configData.Target = 1.0f;
                        Utility.UpdateSelectedStrategy((int)StepStrategy.TORQUE);
                        // When ToolMaxTorque is 0, the threshold and shift-down point use strategy
                        // defaults. Otherwise Threshold takes ShiftDown, the 50 value, and
                        // ShiftdownPoint takes TargetTorque, the 25 value, matching the pairing
                        // used in the two-step method.
                        configData.Threshold = ToolMaxTorque == 0 ? ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE : ShiftDown;
                        configData.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                        configData.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                        configData.Torque_High_Limit = Util.GetPercentVal(1f, 120);
                        configData.Torque_Low_Limit = Util.GetPercentVal(1f, 80);
                        configData.ShiftdownPoint = ToolMaxTorque != 0 ? TargetTorque : ToolTighteningStrategyDefaults.TORQUE_THRESHOLD__SHIFTDOWN;
                    }
                    else
                    {
                        UserSelectedUnits = Utility.GetSelectedTorqueUnits();
                        configData.Target = 1.0f;
                        configData.DisplayUnit = (int)Util.TorqueDispUnits(UserSelectedUnits);
                        // The angle step bounds torque by the tool's full maximum torque and a
                        // default low limit. It sets both threshold and shift-down point to 0.
                        configData.Torque_High_Limit = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                        configData.Torque_Low_Limit = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_LOW_LIMIT;
                        configData.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                        configData.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                        configData.Threshold = 0.0f;
                        configData.Strategy = (int)StepStrategy.ANGLE;
                        configData.ShiftdownPoint = 0.0f;
                        Utility.UpdateSelectedStrategy((int)StepStrategy.ANGLE);
                    }
                    configData.ProgrammedSteps = configData.ProgrammedSteps;
                    configData.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
                    // Same 200 rule as above: float speed fields for large tools, ceiling-rounded
                    // integer RPM fields for the rest.
                    if (ToolInfo.ToolMaxTorque >= 200)
                    {
                        float FreeSpeedInFloat = Util.GetPercentVal(FreeSpeedInRPM, 100);
                        configData.FreeSpeedInFloat = FreeSpeedInFloat;
                        float ShiftDownSpeedInFloat = Util.GetPercentVal(FreeSpeedInRPM, 20);
                        configData.ShiftDownSpeedInFloat = ShiftDownSpeedInFloat;
                    }
                    else
                    {
                        double FreeSpeedInRPM1 = Math.Ceiling(Util.GetPercentVal(FreeSpeedInRPM, 100));
                        configData.FreeSpeedInRPM = (int)FreeSpeedInRPM1;
                        double ShiftDownSpeedInRPM = Math.Ceiling(Util.GetPercentVal(FreeSpeedInRPM, 20));
                        configData.ShiftDownSpeedInRPM = (int)ShiftDownSpeedInRPM;
                    }
                    configData.Step_Timeout = (int)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
                    // DisplayUnit is written here for both branches; the angle branch has already
                    // set it from the same units.
                    configData.DisplayUnit = (int)Util.TorqueDispUnits(UserSelectedUnits);
                    configData.Direction = 1;
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1) + 1;
                        RequestedPageNumber = pagenumber;
                        SetToolConfigToQxTool(pagenumber);
                    }
                    else if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        pagenumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration) + 1;
                        RequestedPageNumber = pagenumber;
                        SetToolConfigToQxTool(pagenumber);
                    }
                    // Only one delay follows the single step. Then pagenumber minus 1, which is P,
                    // goes to ToolConfigurationforMoreSteps.
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);

                    await ToolConfigurationforMoreSteps(pagenumber - 1);
                }
                else
                {
                    LogStr += "Else SetToolConfiguration\n";
                }
                SaveToFile(LogStr);
            }
            catch (Exception ec)
            {
                LogStr += "Exception during setting tool configuration: \n";
                LogStr += ec.Message + "\n";
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(ec.StackTrace) ? ec.ToString() : ec.StackTrace);
                SaveToFile(LogStr);
            }
        }
        /// <summary>
        /// Stores the chosen torque display unit on QxToolManager's UpdateConfig by mapping the
        /// labels Nm, In-lbs, Ft-lbs and d-Nm to Util.TorqueUnits values. Matching is exact and
        /// case-sensitive. An unknown or null label, or a null UpdateConfig, leaves DisplayUnit
        /// unchanged. This method sends nothing to the tool.
        /// </summary>
        public void TorqueUnitSelected(string TorqueUnit)
        {
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                switch (TorqueUnit)
                {
                    case "Nm":
                        {
                            QxToolManager.GetInstance().UpdateConfig.DisplayUnit = (int)Util.TorqueUnits.Nm;
                        }
                        break;
                    case "In-lbs":
                        {
                            QxToolManager.GetInstance().UpdateConfig.DisplayUnit = (int)Util.TorqueUnits.Inlbs;
                        }
                        break;
                    case "Ft-lbs":
                        {
                            QxToolManager.GetInstance().UpdateConfig.DisplayUnit = (int)Util.TorqueUnits.Ftlbs;
                        }
                        break;
                    case "d-Nm":
                        {
                            QxToolManager.GetInstance().UpdateConfig.DisplayUnit = (int)Util.TorqueUnits.dNm;
                        }
                        break;
                }
            }
        }
    }
}
