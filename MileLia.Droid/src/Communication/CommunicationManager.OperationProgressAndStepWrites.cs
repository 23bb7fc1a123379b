using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Android.Runtime;
using IntelHexFormatReader.Model;

using Java.Nio;
using MileLia.Droid.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Util = Android.Util;
using MileLia.Droid.Interface;
using MileLia.Droid.Controller;
using Java.IO;
using Environment = Android.OS.Environment;
using MileLia.Droid.ViewController.Fragments;
using static Android.Media.Session.MediaSession;
namespace MileLia.Droid.Communication
{
	public partial class CommunicationManager : Service, ICommunicator
	{
		#region Constructors and declarations

		/// <summary>
		/// The operation progress.
		/// </summary>
		public enum OperationProgress
		{
			/// <summary>
			/// The none.
			/// </summary>
			NONE = 0,
			/// <summary>
			/// The backup.
			/// </summary>
			BACKUP = 1,
			/// <summary>
			/// The restore.
			/// </summary>
			RESTORE = 2,
			/// <summary>
			/// The tool configuration.
			/// </summary>
			TOOL_CONFIGURATION = 3,
			/// <summary>
			/// The save configuration.
			/// </summary>
			SAVE_CONFIGURATION = 4,
			/// <summary>
			/// The save tool logs.
			/// </summary>
			SAVE_TOOL_LOGS = 5,
			/// <summary>
			/// The sync date time.
			/// </summary>
			SYNC_DATE_TIME = 6,
			/// <summary>
			/// The set torque display unit.
			/// </summary>
			SET_TORQUE_DISPLAY_UNIT = 7,
			/// <summary>
			/// The reset tool.
			/// </summary>
			RESET_TOOL_CONFIG_1 = 8,
			/// <summary>
			/// The general settings.
			/// </summary>
			GENERAL_SETTINGS = 9,
			/// <summary>
			/// The fac reset.
			/// </summary>
			FAC1RESET = 10,
			/// <summary>
			/// The transient page
			/// </summary>
			TRANSIENT_PAGE = 11,
			/// <summary>
			/// The commit wireless parameters
			/// </summary>
			COMMIT_WIRELESS_PARAMETERS = 12,
			/// <summary>
			/// The current configuration data
			/// </summary>
			CURRENT_CONFIGURATIONDATA = 13,
			/// <summary>
			/// The set page
			/// </summary>
			SET_PAGE = 14,
			/// <summary>
			/// The update display
			/// </summary>
			UPDATE_DISPLAY = 15,
			/// <summary>
			/// The writing flash.
			/// </summary>
			WRITING_FLASH = 16,


			/// <summary>
			/// The tool status
			/// </summary>
			TOOL_STATUS = 17,

			/// <summary>
			/// The active configuration
			/// </summary>
			ACTIVE_CONFIG = 18,
			/// <summary>
			/// The steps update
			/// </summary>
			STEPS_UPDATE = 19,
			/// <summary>
			/// All configuration data
			/// </summary>
			ALL_CONFIGURATIONS = 20,

			/// <summary>
			/// Edit configuration data
			/// </summary>
			EDIT_CONFIGURATION = 21,

			/// <summary>
			/// Get the current tool status
			/// </summary>
			TOOL_CURRENTSTATUS = 22,

			/// <summary>
			/// Get tool page 0 data
			/// </summary>
			TOOL_PAGE0_DATA = 23,


			/// <summary>
			/// Get latest config data
			/// </summary>
			LATEST_CONFIG_DATA = 24,

			/// <summary>
			/// Get last page config data
			/// </summary>
			LASTPAGE_CONFIG_DATA = 25,

			/// <summary>
			/// Value 26 follows LASTPAGE_CONFIG_DATA, and the numbering stays contiguous so that
			/// each stage keeps a distinct value.
			/// </summary>
			GET_COMMON_SETTINGSDATA = 26,
		}
		#endregion
		/// <summary>
		/// Set Tool settings on QDT tool
		/// </summary>
		/// <param name="ToolConfiguration">Setting description</param>
		/// <param name="parameter">selceted parameter from all above</param>
		/// <param name="modifiedData">Data which need to set to tool</param>
		/// <returns></returns>
		public async Task SetToolConfiguration(Dictionary<string, string> ToolConfiguration, string parameter, List<MileLia.Model.CustomConfigurationData> modifiedData, int configToEdit = 1)
		{
			// Entries build up in LogStr across calls, and the whole string is written out again
			// by SaveToFile at the end of this method.
			LogStr += "SET Tool Configuration\n";
			try
			{
				// With either value null, nothing is sent to the tool. The call only logs the else
				// branch and saves the log.
				if (ToolConfiguration != null && QxToolManager.GetInstance().UpdateConfig != null)
				{
					// The operation state is set before any page is sent, so replies that arrive
					// during this write are handled as a steps update.
					opeState = OperationProgress.STEPS_UPDATE;
					LogStr += "ToolConfiguration NOT NULL\n";
					ToolConfigDictionary = new Dictionary<string, string>();
					ToolConfigDictionary = ToolConfiguration;
					SelectedParameter = parameter;
					List<MileLia.Model.CustomConfigurationData> toolConfigList = new List<MileLia.Model.CustomConfigurationData>();
					configData = new MileLia.Model.ConfigurationDataUpdate();
					toolConfigList = modifiedData;
					// The pause comes before the first page is written. Removing it would send the
					// general settings page right after any earlier traffic.
					await Task.Delay(100);
					// Update configData.Cur_Num_Steps
					configData.Cur_Num_Steps = toolConfigList.Count;
					configData.ProgrammedSteps = toolConfigList.Count;
					StepsProgrammedInConfig1 = configData.ProgrammedSteps;
					// configData was created just above, so this still reads its default unit. The
					// value from UpdateConfig a few lines below is the one that counts.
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
					if (QxToolManager.GetInstance().UpdateConfig != null)
					{
						DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit;
						configData.DisplayUnit = DisplayUnit;
					}
					Utility.UpdateSelectedTorqueUnits(DisplayUnit);
					int QxToolconfigurationStepNumber = 1;
					int currentPage = 0;
					// Config_ID is 1-based, while UpdateActiveConfigurationPage takes a 0-based
					// index. Config 1 therefore passes 0.
					currentPage = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
					await Task.Delay(100);
					RequestedPageNumber = currentPage;
					// The general settings page goes first, and the last page follows it. Step
					// pages are only written after both.
					SetToolConfigToQxTool(currentPage);
					await SetLastPage(this.ToolConfigDictionary, "", HomeToolSettingsFragment.LastPagedata);
					foreach (var data in toolConfigList)
					{
						// ProgrammedSteps is set once, from the list count, and is not changed
						// inside the loop. Every step page therefore carries the same total step
						// count.
						StepsProgrammedInConfig1 = configData.ProgrammedSteps;
						// Update Configuration Data
						configData.Cur_Step = QxToolconfigurationStepNumber;
						configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;

						configData.Cur_Num_Steps = StepsProgrammedInConfig1;
						configData.Strategy = data.Strategy;
						configData.Target = data.Target;
						configData.ProgrammedSteps = StepsProgrammedInConfig1;
						configData.AngleLowLimit = data.AngleLowLimit;
						configData.Angle_High_Limit = data.Angle_High_Limit;

						configData.Acceleration = data.Acceleration;
						configData.Threshold = data.Threshold;
						configData.Torque_High_Limit = data.Torque_High_Limit;
						configData.Torque_Low_Limit = data.Torque_Low_Limit;
						configData.ShiftdownPoint = data.ShiftdownPoint;
						// If ToolInfo is null, the lifted comparison is false and the RPM fields
						// are used. Tools at 200 or more take the float speeds, so only one pair
						// of speed fields is filled for each step.
						if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
						{
							configData.FreeSpeedInFloat = data.FreeSpeedInFloat;
							configData.ShiftDownSpeedInFloat = data.ShiftDownSpeedInFloat;
						}
						else
						{
							configData.FreeSpeedInRPM = data.FreeSpeedInRPM;
							configData.ShiftDownSpeedInRPM = data.ShiftDownSpeedInRPM;
						}
						configData.Step_Timeout = (int)data.Step_Timeout;
						configData.Direction = data.Direction;
						// The unit was resolved once before the loop, so every step page uses the
						// same unit.
						configData.DisplayUnit = DisplayUnit; //Torque Unit [NM,IN,FT]
						Utility.UpdateSelectedStrategy(data.Strategy);
						// Step pages follow the configuration's base page. For example, if the
						// base page is 20, step 1 goes to page 21 and step 3 goes to page 23.
						currentPage = QxToolconfigurationStepNumber + QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
						// Each step page is spaced 200 ms from the last one. The other overload
						// waits 500 ms here.
						await Task.Delay(200);

						RequestedPageNumber = currentPage;
						SetToolConfigToQxTool(currentPage);
						QxToolconfigurationStepNumber = QxToolconfigurationStepNumber + 1;
					}
					// Once FAC1 Mode is ON, set the Lastpage data to FAC1 mode config page 3
					if (HomeToolSettingsFragment.IsPrevailingStrategy)
					{
						await Task.Delay(200);
						// This runs only after all step pages are sent, and only for the
						// prevailing strategy. It passes the base page, not a step page.
						ToolConfigurationforMoreSteps(QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1));
					}
					toolConfigList = null;
				}
				else
				{
					LogStr += "Else SetToolConfiguration\n";
				}
				// Save Debug Log
				SaveToFile(LogStr);
			}
			catch (Exception ex)
			{
				// On failure, the steps sent before the exception stay on the tool. The error is
				// logged and rethrown, so the caller's task fails.
				LogStr += "Exception during setting tool configuration: \n";
				LogStr += ex.Message + "\n";
				LogStr += String.Format
				(
					"Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
					DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace
				);
				SaveToFile(LogStr);
				throw;
			}
		}

		/// <summary>
		/// Update one step based on the QDT tool's current screen status
		/// </summary>
		/// <param name="modifiedData"></param>
		/// <returns></returns>
		public async Task SetQxToolAndCurrentStepConfiguration(MileLia.Model.CustomConfigurationData modifiedData)
		{
			int currentPage = 0;
			// This method always writes step 9, whatever the step count of the configuration. The
			// page is the base page plus 9.
			configData.Cur_Step = 9;
			// This method has no null check, so UpdateConfig and ToolInfo must be set before the
			// call. It also reuses configData from an earlier SetToolConfiguration, so fields not
			// assigned here keep their old values.
			configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;
			DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit;
			configData.Strategy = modifiedData.Strategy;
			configData.Target = modifiedData.Target;
			configData.AngleLowLimit = modifiedData.AngleLowLimit;
			configData.Angle_High_Limit = modifiedData.Angle_High_Limit;
			configData.Acceleration = modifiedData.Acceleration;
			configData.Step_Timeout = (int)modifiedData.Step_Timeout;
			configData.Threshold = modifiedData.Threshold;
			// This overwrites the caller's own object. The high torque limit is forced to 120% of
			// the tool maximum, so a 100 max gives 120, and any value passed in is lost.
			modifiedData.Torque_High_Limit = (float)(QxToolManager.GetInstance().ToolInfo.ToolMaxTorque * 1.2);
			configData.Torque_High_Limit = modifiedData.Torque_High_Limit;
			configData.Torque_Low_Limit = modifiedData.Torque_Low_Limit;
			configData.ShiftdownPoint = modifiedData.ShiftdownPoint;
			if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
			{
				configData.FreeSpeedInFloat = modifiedData.FreeSpeedInFloat;
				configData.ShiftDownSpeedInFloat = modifiedData.ShiftDownSpeedInFloat;
			}
			else
			{
				configData.FreeSpeedInRPM = modifiedData.FreeSpeedInRPM;
				configData.ShiftDownSpeedInRPM = modifiedData.ShiftDownSpeedInRPM;
			}
			currentPage = 9 + QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
			await Task.Delay(100);
			RequestedPageNumber = currentPage;
			SetToolConfigToQxTool(currentPage);

		}


#if false // duplicate of SetToolConfiguration(Dictionary, string, List<CustomConfigurationData>) in CommunicationManager.WriteStepsList.cs, which is built
		/// <summary>
		/// Set tool settings of the selected configuration on the QDT tool
		/// </summary>
		/// <param name="ToolConfiguration"></param>
		/// <param name="parameter"></param>
		/// <param name="modifiedData"></param>
		/// <returns></returns>
		public async Task SetToolConfiguration(Dictionary<string, string> ToolConfiguration, string parameter, List<MileLia.Model.CustomConfigurationData> modifiedData)
		{
			LogStr += "SET Tool Configuration\n";
			try
			{
				if (ToolConfiguration != null && QxToolManager.GetInstance().UpdateConfig != null)
				{
					opeState = OperationProgress.STEPS_UPDATE;
					LogStr += "ToolConfiguration NOT NULL\n";
					ToolConfigDictionary = new Dictionary<string, string>();
					ToolConfigDictionary = ToolConfiguration;
					SelectedParameter = parameter;
					List<MileLia.Model.CustomConfigurationData> toolConfigList = new List<MileLia.Model.CustomConfigurationData>();
					configData = new MileLia.Model.ConfigurationDataUpdate();
					toolConfigList = modifiedData;
					await Task.Delay(100);
					// Update configData.Cur_Num_Steps
					configData.Cur_Num_Steps = toolConfigList.Count;
					configData.ProgrammedSteps = toolConfigList.Count;
					StepsProgrammedInConfig1 = configData.ProgrammedSteps;
					// The unit comes straight from UpdateConfig, before any page is sent.
					DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit;
					configData.DisplayUnit = DisplayUnit;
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
					int QxToolconfigurationStepNumber = 1;
					int currentPage = 0;
					currentPage = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
					await Task.Delay(100);
					RequestedPageNumber = currentPage;
					SetToolConfigToQxTool(currentPage);
					await SetLastPage(this.ToolConfigDictionary, "", HomeToolSettingsFragment.LastPagedata);
					foreach (var data in toolConfigList)
					{
						StepsProgrammedInConfig1 = configData.ProgrammedSteps;
						// Update Configuration Data
						configData.Cur_Step = QxToolconfigurationStepNumber;
						configData.Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID;

						configData.Cur_Num_Steps = StepsProgrammedInConfig1;
						configData.Strategy = data.Strategy;
						configData.Target = data.Target;
						configData.ProgrammedSteps = StepsProgrammedInConfig1;
						configData.AngleLowLimit = data.AngleLowLimit;
						configData.Angle_High_Limit = data.Angle_High_Limit;

						configData.Acceleration = data.Acceleration;
						configData.Threshold = data.Threshold;
						configData.Torque_High_Limit = data.Torque_High_Limit;
						configData.Torque_Low_Limit = data.Torque_Low_Limit;
						configData.ShiftdownPoint = data.ShiftdownPoint;
						if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
						{
							configData.FreeSpeedInFloat = data.FreeSpeedInFloat;
							configData.ShiftDownSpeedInFloat = data.ShiftDownSpeedInFloat;
						}
						else
						{
							configData.FreeSpeedInRPM = data.FreeSpeedInRPM;
							configData.ShiftDownSpeedInRPM = data.ShiftDownSpeedInRPM;
						}
						configData.Step_Timeout = (int)data.Step_Timeout;
						configData.Direction = data.Direction;
						Utility.UpdateSelectedStrategy(data.Strategy);
						currentPage = QxToolconfigurationStepNumber + QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
						// The gap between step pages here is 500 ms, longer than in the overload
						// that takes configToEdit.
						await Task.Delay(500);

						RequestedPageNumber = currentPage;
						SetToolConfigToQxTool(currentPage);
						QxToolconfigurationStepNumber = QxToolconfigurationStepNumber + 1;	
					}
					toolConfigList = null;
				}
				else
				{
					LogStr += "Else SetToolConfiguration\n";
				}
				// Save Debug Log
				SaveToFile(LogStr);
			}
			catch (Exception ex)
			{
				LogStr += "Exception during setting tool configuration: \n";
				LogStr += ex.Message + "\n";
				LogStr += String.Format
				(
					"Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
					DateTime.Now, string.IsNullOrEmpty(ex.StackTrace) ? ex.ToString() : ex.StackTrace
				);
				SaveToFile(LogStr);
				throw;
			}
		}
#endif


	}
}
