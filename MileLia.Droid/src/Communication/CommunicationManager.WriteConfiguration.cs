/*
 * Writes one tool configuration to the connected tool as a run of pages. SetToolConfiguration
 * keeps the caller's dictionary, parameter and config in fields shared across the partial class.
 * It merges global settings from QxToolManager's UpdateConfig into the config. It then writes a
 * base page, a last page through SetLastPage, and one page per step filled from
 * HomeToolSettingsFragment.stepsData. Every write sets RequestedPageNumber just before
 * SetToolConfigToQxTool, with short awaited delays between writes. Progress text builds up in
 * LogStr and is saved with SaveToFile at the end, or when an exception is caught.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Android.Text.Format;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Communication;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using System.Threading.Tasks;
using MileLia.Model;
using String = System.String;
using Context = Android.Content.Context;
using Activity = Android.App.Activity;
using Application = Android.App.Application;
using Object = Java.Lang.Object;
using IntentFilter = Android.Content.IntentFilter;

namespace MileLia.Droid.Communication
{
    public partial class CommunicationManager : Service, ICommunicator
    {
        /// <summary>
        /// A null ToolConfiguration only adds a log line and saves the log, and nothing is sent.
        /// Exceptions are caught below and not rethrown, so the returned task completes normally
        /// even when a write fails part way, and pages already written stay on the tool.
        /// </summary>
        public async Task SetToolConfiguration(Dictionary<string, string> ToolConfiguration, string parameter, ConfigurationDataUpdate config)
        {
            LogStr += "SET Tool Configuration\n";

            try
            {
                if (ToolConfiguration != null)
                {
                    // The operation state is set to STEPS_UPDATE before any page is written, so
                    // code reading opeState sees the update in progress for the whole sequence.
                    opeState = OperationProgress.STEPS_UPDATE;

                    LogStr += "ToolConfiguration NOT NULL\n";
                    ToolConfigDictionary = new Dictionary<String, String>();
                    // After this assignment the field refers to the caller's dictionary itself, so
                    // later changes through either reference are visible to both.
                    ToolConfigDictionary = ToolConfiguration;
                    SelectedParameter = parameter;
                    configData = new ConfigurationDataUpdate();
                    configData = config;
                    DisplayUnit = configData.DisplayUnit;
                    // Cur_Num_Steps fixes how many step pages are written: NumberSteps drives the
                    // loop and StepsProgrammedInConfig1 feeds ProgrammedSteps.
                    NumberSteps = configData.Cur_Num_Steps;
                    StepsProgrammedInConfig1 = configData.Cur_Num_Steps;
                    configData.Cur_Num_Steps = NumberSteps;
                    configData.ProgrammedSteps = NumberSteps;
                    DisplayUnit = configData.DisplayUnit;

                    // Config_ID is taken from UpdateConfig, not from the passed config, and
                    // Config_ID - 1 is the argument used for every page lookup below.
                    configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
                    configData.Cur_Num_Steps = StepsProgrammedInConfig1;
                    configData.Strategy = configData.Strategy;
                    configData.Target = configData.Target;
                    configData.ProgrammedSteps = StepsProgrammedInConfig1;
                    configData.AngleLowLimit = configData.AngleLowLimit;
                    configData.Angle_High_Limit = configData.Angle_High_Limit;
                    configData.Acceleration = configData.Acceleration;
                    // Tools rated at 200 or more use the float speed fields and others use the RPM
                    // fields. With a null ToolInfo the lifted comparison is false, so the RPM
                    // branch runs.
                    if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                    {
                        configData.FreeSpeedInFloat = config.FreeSpeedInFloat;
                        configData.ShiftDownSpeedInFloat = configData.ShiftDownSpeedInFloat;
                    }
                    else
                    {
                        configData.FreeSpeedInRPM = config.FreeSpeedInRPM;
                        configData.ShiftDownSpeedInRPM = configData.ShiftDownSpeedInRPM;
                    }

                    configData.Threshold = configData.Threshold;
                    configData.Torque_High_Limit = configData.Torque_High_Limit;
                    configData.Torque_Low_Limit = configData.Torque_Low_Limit;
                    configData.ShiftdownPoint = configData.ShiftdownPoint;
                    // These global settings come from UpdateConfig and replace whatever the passed
                    // config held for them.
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

                    LogStr += "StepsProgrammedInConfig1: " + StepsProgrammedInConfig1 + "\n";
                    LogStr += "SetToolConfigurationNumberSteps: " + NumberSteps + "\n";

					// Base page for this configuration; step pages follow it. For example, if this
					// returns 10, the base page is 10 and steps 1, 2, 3 go to pages 11, 12, 13.
					int _requestedPage = QxToolManager.GetInstance().UpdateActiveConfigurationPage(configData.Config_ID - 1);
					// More than one step uses the loop below. Any other count, including zero,
					// takes the else branch, which still writes one step page from stepsData[0].
					if (NumberSteps > 1)
					{
						await Task.Delay(60);
						RequestedPageNumber = _requestedPage;
						SetToolConfigToQxTool(_requestedPage);
						// In this branch the last page is sent right after the base page, with no
						// delay after SetToolConfigToQxTool.
						await SetLastPage(ToolConfigDictionary, XmlConstants.FALSE, HomeToolSettingsFragment.LastPagedata);

						// Seeding the value to base + 1 makes the first loop pass take the first
						// branch.
						_requestedPage = 1 + QxToolManager.GetInstance().UpdateActiveConfigurationPage(configData.Config_ID - 1);
						for (int j = 1; j <= NumberSteps; j++)
						{
							// This only matches when j is 1, because the first branch resets the
							// value to 0 and the else branch sets base + j. Trace with base 10 and
							// three steps: j=1 compares 11 with 11 and writes page 11; j=2
							// compares 0 with 11 and writes page 12; j=3 compares 12 with 11 and
							// writes page 13. stepsData must hold at least NumberSteps entries.
							if (_requestedPage == 1 + QxToolManager.GetInstance().UpdateActiveConfigurationPage(configData.Config_ID - 1))
							{
								configData.Acceleration = HomeToolSettingsFragment.stepsData[0].Acceleration;
								configData.AngleLowLimit = HomeToolSettingsFragment.stepsData[0].AngleLowLimit;
								configData.Angle_High_Limit = HomeToolSettingsFragment.stepsData[0].Angle_High_Limit;
								configData.Step_Id = j;
								configData.Cur_Step = j;
								configData.Torque_High_Limit = HomeToolSettingsFragment.stepsData[0].Torque_High_Limit;
								configData.Torque_Low_Limit = HomeToolSettingsFragment.stepsData[0].Torque_Low_Limit;
								configData.ShiftdownPoint = HomeToolSettingsFragment.stepsData[0].ShiftdownPoint;
								// Here the speed choice reads the ToolInfo field of this class,
								// not QxToolManager's ToolInfo.
								if (ToolInfo.ToolMaxTorque >= 200f)
								{
									configData.ShiftDownSpeedInFloat = HomeToolSettingsFragment.stepsData[0].ShiftDownSpeedInFloat;
									configData.FreeSpeedInFloat = HomeToolSettingsFragment.stepsData[0].FreeSpeedInFloat;
								}
								else
								{
									configData.ShiftDownSpeedInRPM = HomeToolSettingsFragment.stepsData[0].ShiftDownSpeedInRPM;
									configData.FreeSpeedInRPM = HomeToolSettingsFragment.stepsData[0].FreeSpeedInRPM;
								}
								// The step timeout is cast to int, which drops any fractional
								// part.
								configData.Step_Timeout = (int)(HomeToolSettingsFragment.stepsData[0].Step_Timeout);
								configData.Threshold = HomeToolSettingsFragment.stepsData[0].Threshold;
								configData.Target = HomeToolSettingsFragment.stepsData[0].Target;
								configData.Direction = HomeToolSettingsFragment.stepsData[0].Direction;
								configData.Strategy = HomeToolSettingsFragment.stepsData[0].Strategy;
								// The selected strategy is updated for every step, so after the
								// loop it holds the last step's strategy.
								Utility.UpdateSelectedStrategy(configData.Strategy);

								// The base page is looked up again before this write rather than
								// reused from above.
								_requestedPage = 1 + QxToolManager.GetInstance().UpdateActiveConfigurationPage(configData.Config_ID - 1);
								// Each step write waits 100 ms first, so writes are spaced apart.
								await Task.Delay(100);
								RequestedPageNumber = _requestedPage;
								SetToolConfigToQxTool(_requestedPage);
								// Setting 0 keeps later iterations out of the first branch.
								_requestedPage = 0;
							}
							else
							{
								configData.Acceleration = HomeToolSettingsFragment.stepsData[j - 1].Acceleration;
								configData.AngleLowLimit = HomeToolSettingsFragment.stepsData[j - 1].AngleLowLimit;
								configData.Angle_High_Limit = HomeToolSettingsFragment.stepsData[j - 1].Angle_High_Limit;
								configData.Step_Id = j;
								configData.Cur_Step = j;
								configData.Torque_High_Limit = HomeToolSettingsFragment.stepsData[j - 1].Torque_High_Limit;
								configData.Torque_Low_Limit = HomeToolSettingsFragment.stepsData[j - 1].Torque_Low_Limit;
								configData.ShiftdownPoint = HomeToolSettingsFragment.stepsData[j - 1].ShiftdownPoint;
								if (ToolInfo.ToolMaxTorque >= 200f)
								{
									configData.ShiftDownSpeedInFloat = HomeToolSettingsFragment.stepsData[j - 1].ShiftDownSpeedInFloat;
									configData.FreeSpeedInFloat = HomeToolSettingsFragment.stepsData[j - 1].FreeSpeedInFloat;
								}
								else
								{
									configData.ShiftDownSpeedInRPM = HomeToolSettingsFragment.stepsData[j - 1].ShiftDownSpeedInRPM;
									configData.FreeSpeedInRPM = HomeToolSettingsFragment.stepsData[j - 1].FreeSpeedInRPM;
								}
								configData.Step_Timeout = (int)(HomeToolSettingsFragment.stepsData[j - 1].Step_Timeout);
								configData.Threshold = HomeToolSettingsFragment.stepsData[j - 1].Threshold;
								configData.Target = HomeToolSettingsFragment.stepsData[j - 1].Target;
								configData.Direction = HomeToolSettingsFragment.stepsData[j - 1].Direction;
								configData.Strategy = HomeToolSettingsFragment.stepsData[j - 1].Strategy;
								Utility.UpdateSelectedStrategy(configData.Strategy);

								// Step j goes to page base + j, using stepsData[j - 1].
								_requestedPage = j + QxToolManager.GetInstance().UpdateActiveConfigurationPage(configData.Config_ID - 1);
								await Task.Delay(100);
								RequestedPageNumber = _requestedPage;
								SetToolConfigToQxTool(_requestedPage);
							}
						}
					}
					else
                    {
						// For a single step the base page is written first, then the last page,
						// with 120 ms waits around SetLastPage.
						RequestedPageNumber = _requestedPage;
						SetToolConfigToQxTool(_requestedPage);
						await Task.Delay(120);
						await SetLastPage(ToolConfigDictionary, XmlConstants.FALSE, HomeToolSettingsFragment.LastPagedata);
						await Task.Delay(120);

						_requestedPage = 1 + QxToolManager.GetInstance().UpdateActiveConfigurationPage(configData.Config_ID - 1);
						// The single step page always uses stepsData[0] and step number 1.
						configData.Acceleration = HomeToolSettingsFragment.stepsData[0].Acceleration;
						configData.AngleLowLimit = HomeToolSettingsFragment.stepsData[0].AngleLowLimit;
						configData.Angle_High_Limit = HomeToolSettingsFragment.stepsData[0].Angle_High_Limit;
						configData.Step_Id = 1;
						configData.Cur_Step = 1;
						configData.Torque_High_Limit = HomeToolSettingsFragment.stepsData[0].Torque_High_Limit;
						configData.Torque_Low_Limit = HomeToolSettingsFragment.stepsData[0].Torque_Low_Limit;
						configData.ShiftdownPoint = HomeToolSettingsFragment.stepsData[0].ShiftdownPoint;
						if (ToolInfo.ToolMaxTorque >= 200f)
						{
							configData.ShiftDownSpeedInFloat = HomeToolSettingsFragment.stepsData[0].ShiftDownSpeedInFloat;
							configData.FreeSpeedInFloat = HomeToolSettingsFragment.stepsData[0].FreeSpeedInFloat;
						}
						else
						{
							configData.ShiftDownSpeedInRPM = HomeToolSettingsFragment.stepsData[0].ShiftDownSpeedInRPM;
							configData.FreeSpeedInRPM = HomeToolSettingsFragment.stepsData[0].FreeSpeedInRPM;
						}
						configData.Step_Timeout = (int)(HomeToolSettingsFragment.stepsData[0].Step_Timeout);
						configData.Threshold = HomeToolSettingsFragment.stepsData[0].Threshold;
						configData.Target = HomeToolSettingsFragment.stepsData[0].Target;
						configData.Direction = HomeToolSettingsFragment.stepsData[0].Direction;
						configData.Strategy = HomeToolSettingsFragment.stepsData[0].Strategy;
						Utility.UpdateSelectedStrategy(configData.Strategy);

						// The final step write waits TOOL_COMMUNICATION_DELAY instead of the fixed
						// delays used elsewhere in this method.
						await Task.Delay(TOOL_COMMUNICATION_DELAY);
						RequestedPageNumber = _requestedPage;
						SetToolConfigToQxTool(_requestedPage);
					}
				}
				else
                    LogStr += "Else SetToolConfiguration\n";

                // LogStr is not cleared here, so the saved text contains everything appended to it
                // so far.
                SaveToFile(LogStr);

            }
            catch (Exception ex)
            {
                LogStr += "Exception during setting tool configuration: \n";
                LogStr += ex.Message + "\n";

                // The entry records the current time and the stack trace. When the stack trace is
                // null or empty, the full exception text is recorded instead.
                LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
                                                        DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace);
                SaveToFile(LogStr);
            }


        }
    }
}
