/*
 * Decodes each raw reply from the tool and decides what to do next from the parsed command and the
 * shared operation state (opeState). Most branches send the following request themselves, through
 * GetAllPages or ProcessMessage, so every reply drives the next step of the exchange. That
 * exchange may be a retry, a flash image upload, an end-of-run acknowledgement, a configuration or
 * backup step, or the page chain read on connect. The branches share several fields:
 * NumberOfTrails counts retries, RequestedPageNumber is the page last asked for, and the page
 * fields and ToolInfo hold decoded data. ExecuteMCE sends the MCE commit packet, and UploadImage
 * sends one row of the flash image as a page write.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Android.Util;
using Hoho.Android.UsbSerial.Driver;
using Hoho.Android.UsbSerial.Extensions;
using Newtonsoft.Json;
using MileLia.BusinessLogic;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using Constants = MileLia.Droid.Utilities.Constants;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Android.Hardware.Display.DisplayManager;
using static MileLia.Droid.Utilities.Constants;
using Permission = Android.Content.PM.Permission;

namespace MileLia.Droid.Communication
{
    public partial class CommunicationManager : Service, ICommunicator
    {
         /// <summary>
         /// Branches are tested in order and only the first match runs, so moving a branch changes
         /// which state handles a page. Any exception, such as a short payload, is caught at the
         /// end and the method returns null.
         /// </summary>
         private async Task<Command> ParseResponseAsync(byte[] data)
        {
            try
            {
                // LogStr keeps growing across calls and is only written out by SaveToFile in the
                // catch block.
                LogStr += "Received Data: " + Util.ByteArrayToHexString(data) + "\n";
                // Byte 4 is logged as the message type. A reply shorter than five bytes throws
                // here, skips the rest and returns null from the catch.
                LogStr += "Message Type: " + Convert.ToUInt16(data[4]).ToString() + "\n";
                Command command = CommandParser.ParseResponse(data);
                LogStr += "Operation State: " + opeState.ToString() + "\n";

                #region //Check if response is Invalid
                // A null command means the parser rejected the reply, so the last page request is
                // retried instead of being dispatched.
                if (command == null)
                {
                    LogStr += "Retry\n";

                    // Once the retry limit is reached the counter is reset for the next request. A
                    // flash page in the range 3000 to 4504 is then asked for again one page lower;
                    // for example, RequestedPageNumber 3005 leads to GetAllPages(3004).
                    if (NumberOfTrails >= MaxNumberOfTrails)
                    {
                        _listener.OnResponse("Retry completed");

                        LogStr += "Retry Completed\n";
                        NumberOfTrails = 0;
                        if ((RequestedPageNumber >= 3000) && (RequestedPageNumber <= 4504))
                        {
                            GetAllPages(RequestedPageNumber - 1);
                        }
                    }
                    else
                    {
                        // The same page is requested again after the communication delay. Success
                        // branches below set NumberOfTrails back to 0, so the limit applies to
                        // consecutive failures only.
                        NumberOfTrails++;
                        await Task.Delay(TOOL_COMMUNICATION_DELAY);
                        LogStr += "Retry Trails: " + NumberOfTrails.ToString() +"Requested Page Number: " + RequestedPageNumber.ToString() + "\n";
                        GetAllPages(RequestedPageNumber);
                    }
                }
                #endregion
                #region //Flash Tool Operation
                else if (command != null && (command.PageNumber == 3000) && ((command.Payload == null))
                        && (opeState == OperationProgress.SET_PAGE))
                {
                    // During SET_PAGE, an empty page-3000 reply keeps the state and polls page
                    // 3000 again until a reply arrives with data.
                    opeState = OperationProgress.SET_PAGE;
                    GetAllPages(3000);
                }
                else if (command != null && (command.PageNumber == 3000) && ((command.Payload != null))
                        && (opeState == OperationProgress.SET_PAGE))
                {
                    // A page-3000 reply with data ends the handshake, and writing starts with the
                    // image row for FLASH_PAGE_NUMBER.
                    opeState = OperationProgress.WRITING_FLASH;
                    UploadImage(FLASH_IMG_DATA, FLASH_PAGE_NUMBER);
                }
                else if (command.PageNumber == -1 && (opeState == OperationProgress.UPDATE_DISPLAY))
                {
                    // The page -1 reply during a display update is treated as the end and reports
                    // full progress.
                    _progressListener.UpdateProgress(100);
                }
                else if ((command.PageNumber == (3000 + FLASH_NUMBEROF_PAGES)) && ((command.Payload != null)))
                {
                    // A reply for the last flash page (for example page 3100 when
                    // FLASH_NUMBEROF_PAGES is 100) has no state check and comes before the
                    // WRITING_FLASH branches. It therefore sends the upload-software command
                    // instead of another row. The display or MCE checksum and image id are chosen
                    // by QxController.FirmwareType.
                    byte[] bytes1;
                    if (QxController.FirmwareType.Equals(Constants.DisplayFirmware))
                    {
                        bytes1 = CommandGenerator.UploadSoftware(toolId, DISPLAYCHECKSUM, FLASH_NUMBEROF_PAGES, Constants.BootloaderImageID);
                    }
                    else
                    {
                        bytes1 = CommandGenerator.UploadSoftware(toolId, MCEFirmwareCheckSum, FLASH_NUMBEROF_PAGES, MCEImageID);
                    }
                    // A null result from the generator sends nothing.
                    if (bytes1 != null)
                    {
                        ProcessMessage(bytes1);
                    }
                }

                else if (command != null && (command.PageNumber == 0) &&
                       (opeState == OperationProgress.TOOL_CURRENTSTATUS))
                {
                    // Only the status fields are refreshed here. The state is then set to NONE, so
                    // a later page-0 reply goes through the connect chain in the fallback instead.
                    page0 = QxUtility.GetToolCurrentStatus(command.Payload);
                    ToolInfo.PulseCount = page0.DebugCounter1;
                    ToolInfo.ActiveToolConfiguration = page0.ActiveConfig;
                    ToolInfo.ToolMotorSWVersion = page0.MotorSoftwareVersion;
                    ToolInfo.LifeTimeCycleCount = page0.LifeTimeCycleCount;
                    // PulseCount is reversed in place after it is taken from page0, so its byte
                    // order differs from the decoded page.
                    Array.Reverse(ToolInfo.PulseCount);
                 
                    _listener.ConnectedToolStatus(ToolInfo);

                    _listener.ConnectedToolInformation(ToolInfo);
                    opeState = OperationProgress.NONE;
                }

                else if (command != null && (command.PageNumber == 3000) &&
                       ((command.Payload == null)))
                {
                    //Update Display Firmware
                    opeState = OperationProgress.UPDATE_DISPLAY;
                    // An empty page-3000 reply outside SET_PAGE starts a display update. The state
                    // is switched first, so the reply with data is handled by the UPDATE_DISPLAY
                    // branch that follows.
                    GetAllPages(3000);
                }
                else if ((command.Payload != null) && (command.PageNumber == 3000)
                        && (opeState == OperationProgress.UPDATE_DISPLAY))
                {

                    // The generated command depends on firmwareType. Display and Temp both use the
                    // display update command, and BootLoader uses its own. MCE builds no command
                    // here and only asks the user to wake the tool, because ExecuteMCE builds the
                    // MCE commit separately.
                    byte[] bytes = null;

                    switch (firmwareType)
                    {
                        case Constants.FirmwareTypes.Display:
                            Firmware = 1;
                            bytes = CommandGenerator.ExecuteDisplaySoftwareUpdate(toolId);
                            break;
                        case Constants.FirmwareTypes.Temp:
                            Firmware = 1;
                            bytes = CommandGenerator.ExecuteDisplaySoftwareUpdate(toolId);
                            break;
                        case Constants.FirmwareTypes.BootLoader:
                            Firmware = 1;
                            bytes = CommandGenerator.ExecuteBootLoaderSoftwareUpdate(toolId);
                            break;
                        case Constants.FirmwareTypes.MCE:
                            Firmware = 0;
                            _progressListener.UpdateUserMsg("Please pull the trigger to wake up the tool and press Ok.");

                            break;
                    }
                    ProcessMessage(bytes);
                }

                else if (command != null && (opeState == OperationProgress.WRITING_FLASH) &&
                       (command.Payload == null))
                {
                    // While writing flash, an empty reply leads to a fresh read of the current
                    // flash page until a reply comes back with data.
                    GetAllPages(FLASH_PAGE_NUMBER);
                }
              
                else if (command != null && (opeState == OperationProgress.WRITING_FLASH) && (command.Payload != null))
                {
                    opeState = OperationProgress.WRITING_FLASH;
                    // The page counter must already be past 3000. Worked example for the progress
                    // value: with FLASH_NUMBEROF_PAGES 100 and a reply for page 3025, (3100 -
                    // 3025) * 100 / 100 = 75, so the reported progress is 100 - 75 = 25. The
                    // counter then moves one page and the next image row is sent.
                    if (FLASH_PAGE_NUMBER < (FLASH_PAGE_NUMBER + FLASH_NUMBEROF_PAGES) && (FLASH_PAGE_NUMBER > 3000))
                    {
                        float progress = 100 - MathF.Round(((3000 + FLASH_NUMBEROF_PAGES - command.PageNumber) * 100f) / FLASH_NUMBEROF_PAGES, 2);
                        _progressListener.UpdateProgress(progress);
                        FLASH_PAGE_NUMBER += 1;
                        UploadImage(FLASH_IMG_DATA, FLASH_PAGE_NUMBER);
                    }
                    if (FLASH_PAGE_NUMBER >= (FLASH_PAGE_NUMBER + FLASH_NUMBEROF_PAGES))
                    {
                        byte[] bytes1 = CommandGenerator.UploadSoftware(toolId, DISPLAYCHECKSUM, FLASH_NUMBEROF_PAGES, Constants.BootloaderImageID);
                        ProcessMessage(bytes1);
                    }
                }
                #endregion
                #region //Wireless Page Request
                else if (command != null && (command.PageNumber == TOOL_WIRELESS_PAGE) && (command.Payload == null))
                {
                    // During a backup or restore, the wireless page is requested again without
                    // changing state, so its reply with data reaches the BackupRestore branch.
                    if (opeState == OperationProgress.RESTORE || opeState == OperationProgress.BACKUP)
                    {
                        GetAllPages(TOOL_WIRELESS_PAGE);
                    }
                    else
                    {
                        // In any other state, the switch to TRANSIENT_PAGE sends the reply with
                        // data to the Transient Page branch below.
                        opeState = OperationProgress.TRANSIENT_PAGE;
                        GetAllPages(TOOL_WIRELESS_PAGE);
                    }

                }
                #endregion
                #region //EOR Data
                else if (command != null && command.CommandId == CommandParser.Commands.EOR)
                {
                    NumberOfTrails = 0;
                    if (command.Payload != null)
                    {
                        LogStr += "EOR Payload: " + Util.ByteArrayToHexString(command.Payload) + "\n";
                        // Payload bytes 4 to 7 are echoed back in the acknowledgement. A payload
                        // shorter than eight bytes makes Array.Copy throw, and no acknowledgement
                        // is sent.
                        byte[] eorCheckSum = new byte[4];
                        Array.Copy(command.Payload, 4, eorCheckSum, 0, 4);
                        // The stored EOR record is deleted before the new data is decoded, and the
                        // new record is inserted only after the acknowledgement has been sent.
                        MileLiaApplication.Instance.DbManager.DeleteEORRecord();
                        EORData = QxUtility.EndofRunData(command.Payload);
                        byte[] acknowledgeEOR = CommandGenerator.AcknowledgeEOR(toolId, eorCheckSum);
                        LogStr += "Ack EOR: " + Util.ByteArrayToHexString(acknowledgeEOR) + "\n";
                        ProcessMessage(acknowledgeEOR);
                        Utility.InsertEORDataRecord(EORData);
                        _eorListener.NotifyEOR(EORData);
                    }
                }
                #endregion
                #region //Reset Tool Configuration 1
                else if (command != null && opeState == OperationProgress.RESET_TOOL_CONFIG_1)
                {
                    NumberOfTrails = 0;
                    ResetToolConfig1Response(command);
                }
                #endregion
                #region //Torque Display
                else if (command != null && opeState == OperationProgress.SET_TORQUE_DISPLAY_UNIT)
                {
                    NumberOfTrails = 0;
                    SetTorqueDisplayUnitResponse(command);
                }
                #endregion
                #region //Transient Page
                else if (command.Payload != null && command.PageNumber == TOOL_WIRELESS_PAGE && opeState.Equals(OperationProgress.TRANSIENT_PAGE))
                {
                    // The decoding here is the same as the page-3 case in the connect chain. The
                    // raw RF channel is offset by 11, so a raw 0 becomes 11 and a raw 15 becomes
                    // 26. PanId is reversed in place.
                    page3 = QxUtility.GetToolTransientData(command.Payload);
                    MacId = page3.ToolLocalMacAddress;
                    ConnectedToolMetaData.ToolMacID = page3.ToolLocalMacAddress;
                    ToolInfo.WirelessMode = page3.WirelessEnabledFlag;
                    ToolInfo.PanId = page3.PanId;
                    Array.Reverse(ToolInfo.PanId);
                    ToolInfo.RFChannel = page3.RFChannel + 11;
                    ToolInfo.TXPower = page3.TXPower;
                    ToolInfo.MACAddress = page3.ToolLocalMacAddress;
                    SetWirelessModeUI(command.Payload);
                    _listener.ConnectedToolInformation(ToolInfo);
                    NumberOfTrails = 0;
                    // The state stays TRANSIENT_PAGE, and the wireless setup command is sent only
                    // after the communication delay.
                    await Task.Delay(TOOL_COMMUNICATION_DELAY);
                    ProcessMessage(CommandGenerator.WirelessSetup(toolId));
                }
                #endregion
                #region //Tool Configuration Update Steps
                else if (command != null && opeState == OperationProgress.STEPS_UPDATE)
                {
                    if (command.CommandId == CommandParser.Commands.GET_PAGES)
                    {
                        NumberOfTrails = 0;

                        // The active configuration's common settings page is read from the cached
                        // dictionary and not from the reply. Its key is KEY_PAGE followed by the
                        // page number, and a missing key throws into the catch block. Curr_Step
                        // must be set before ToolConfigResponseAfterUpdate runs.
                        GeneralConfiguration activePage9CurrStps = QxUtility.GetGeneralConfigDetails(Util.StringToByteArray(ToolConfigDictionary[Constants.KEY_PAGE + ActiveConfigCommonSettingsPage.ToString()]));

                        Curr_Step = activePage9CurrStps.Cur_Num_Steps;
                        ToolConfigResponseAfterUpdate(command);
                    }
                    else if (command.CommandId == CommandParser.Commands.SET_PAGE)
                    {
                        NumberOfTrails = 0;
                        LogStr += "CommandParser.Commands.SET_PAGE" + command.CommandId.ToString() + "\n";
                        // A SET_PAGE confirmation in a steps update is handled by the restore
                        // path.
                        RestoreResponse(command);
                    }
                }
                #endregion
                #region //All Configurations
                else if (command != null && opeState == OperationProgress.ALL_CONFIGURATIONS)
                {
                    if (command.CommandId == CommandParser.Commands.GET_PAGES)
                    {
                        NumberOfTrails = 0;
                        // Only GET_PAGES replies are handled in this state, and each one waits 100
                        // ms before the next common settings page is processed.
                        await Task.Delay(100);
                        GetallCommonSettingsPage(command);
                    }
                }
                #endregion
                #region //Common Settings Data
                else if (command != null && opeState == OperationProgress.GET_COMMON_SETTINGSDATA)
                {
                    if (command.CommandId == CommandParser.Commands.GET_PAGES)
                    {
                        NumberOfTrails = 0;
                        // Other command ids in this state fall out of the whole chain with no
                        // action and no log.
                        await Task.Delay(100);
                        GetCommonSettingsPages(command);
                    }
                }
                #endregion
                #region //Latest Configuration Data
                else if (command != null && opeState == OperationProgress.LATEST_CONFIG_DATA)
                {
                    if (command.CommandId == CommandParser.Commands.GET_PAGES)
                    {
                        NumberOfTrails = 0;
                        // The handler gets the reply with no delay, unlike the other configuration
                        // reads.
                        GetRequestedConfigData(command);
                    }
                }
                #endregion
                #region //Last Page Config Settings
                else if (command != null && opeState == OperationProgress.LASTPAGE_CONFIG_DATA)
                {
                    if (command.CommandId == CommandParser.Commands.GET_PAGES)
                    {
                        NumberOfTrails = 0;
                        // The handler for the last configuration page gets the reply with no
                        // delay.
                        GetPage9(command);
                    }
                }
                #endregion
                #region //Edit Configuration
                else if (command != null && opeState == OperationProgress.EDIT_CONFIGURATION)
                {
                    if (command.CommandId == CommandParser.Commands.GET_PAGES)
                    {
                        NumberOfTrails = 0;
                        // Edit confirmations reuse the post-update handler used by STEPS_UPDATE,
                        // but without refreshing Curr_Step.
                        ToolConfigResponseAfterUpdate(command);
                    }
                }
                #endregion
                #region //Tool Configuration
                else if (command != null && opeState == OperationProgress.TOOL_CONFIGURATION)
                {
                    // Every reply in this state is logged before its command id is checked.
                    LogStr += "Start" + command.CommandId.ToString() + "\n";
                    if (command.CommandId == CommandParser.Commands.GET_PAGES)
                    {
                        NumberOfTrails = 0;
                        // This is a fixed 800 ms pause between configuration page reads, not
                        // TOOL_COMMUNICATION_DELAY. A reply whose read was replaced during the
                        // pause by a new configuration read (e.g. after a re-plug) is dropped.
                        var configuration = ToolConfigDictionary;
                        await Task.Delay(800);
                        if (configuration == ToolConfigDictionary)
                        {
                            // The configuration is processed only if the check above passes.
                            ToolConfigurationPagesResponse(command);
                        }
                    }
                    else if (command.CommandId == CommandParser.Commands.SET_PAGE)
                    {
                        NumberOfTrails = 0;
                        LogStr += "CommandParser.Commands.SET_PAGE" + command.CommandId.ToString() + "\n";
                        // During a configuration read, SET_PAGE replies are routed to the restore
                        // handler.
                        RestoreResponse(command);
                    }
                }

                #endregion
                #region //Save Configuration
                else if (command != null && opeState == OperationProgress.SAVE_CONFIGURATION)
                {
                    if (command.CommandId == CommandParser.Commands.GET_PAGES)
                    {
                        NumberOfTrails = 0;
                        // Both outcomes wait the communication delay. Page reads are saved, and
                        // SET_PAGE confirmations go to the load handler.
                        await Task.Delay(TOOL_COMMUNICATION_DELAY);
                        SaveConfigurationResponse(command);
                    }
                    else if (command.CommandId == CommandParser.Commands.SET_PAGE)
                    {
                        NumberOfTrails = 0;
                        await Task.Delay(TOOL_COMMUNICATION_DELAY);

                        LoadConfigurationResponse(command);
                    }
                }
                #endregion
                #region //Save Tool Logs
                else if (command != null && opeState == OperationProgress.SAVE_TOOL_LOGS)
                {
                    if (command.CommandId == CommandParser.Commands.GET_PAGES)
                    {
                        NumberOfTrails = 0;
                        // Log pages are passed on only for GET_PAGES replies, with no delay.
                        SaveToolLogsResponse(command);
                    }
                }
                #endregion
                #region //SET DATE AND TIME
                else if (command != null && opeState == OperationProgress.SYNC_DATE_TIME)
                {
                    // The state is cleared before the command id is checked. A reply other than
                    // DATE_TIME_SYNC therefore ends the sync without a success notice or a configuration
                    // read.
                    opeState = OperationProgress.NONE;
                    if (command.CommandId == CommandParser.Commands.DATE_TIME_SYNC)
                    {
                        NumberOfTrails = 0;
                        // The payload is decoded as the tool's current time only for the log.
                        LogStr += "Current Tool Time: " + Util.ByteArrayToDateTime(command.Payload).ToString() + "\n";
                        _listener.OnResponse(Constants.KEY_TIME_SYNC_SUCCESS);
                        // A successful time sync goes straight into a tool configuration read.
                        ToolConfiguration();
                    }
                }

                #endregion
                #region //FAC1Reset
                else if (command != null && command.CommandResponseCode == (byte)0x00 && opeState == OperationProgress.FAC1RESET)
                {
                }

                else if (command != null && command.CommandResponseCode.Equals("FF")
                      && opeState == OperationProgress.FAC1RESET)
                {
                }
                #endregion
                #region //BackupRestore
                else if (command != null && command.PageNumber == TOOL_WIRELESS_PAGE
                        && (opeState == OperationProgress.RESTORE || opeState == OperationProgress.BACKUP))
                {
                    // Empty replies for the wireless page were already taken by the Wireless Page
                    // Request branch, so the replies that reach this point carry data.
                    if ((command != null && (command.PageNumber != 0)) || (command != null && (command.PageNumber == -1) && (command.CommandId == CommandParser.Commands.WIRELESS_PAGE)))
                    {
                        // A page read during a backup stores one page. A wireless-page SET_PAGE
                        // while wireless is enabled also enters this branch but only resets the
                        // counter, because the nested check calls the backup handler only in
                        // BACKUP.
                        if ((opeState == OperationProgress.BACKUP && (command.CommandId == CommandParser.Commands.GET_PAGES)) ||
                            ((command.PageNumber == TOOL_WIRELESS_PAGE) && command.CommandId == CommandParser.Commands.SET_PAGE && WirelessEnabledFlag))
                        {
                            NumberOfTrails = 0;

                            if (opeState == OperationProgress.BACKUP)
                            {
                                BackupSinglePageResponse(command);
                            }
                        }
                        else if (command.CommandId == CommandParser.Commands.GET_PAGES || command.CommandId == CommandParser.Commands.SET_PAGE || command.CommandId == CommandParser.Commands.WIRELESS_PAGE)
                        {
                            NumberOfTrails = 0;
                            // Any other page command during a restore continues the restore.
                            if (opeState == OperationProgress.RESTORE)
                            {
                                RestoreResponse(command);
                            }
                        }
                    }

                }
                #endregion

                else
                {
                    #region //GetAllPages
                    // The fallback walks the tool's pages in a fixed chain: 0, 3, 10, 20, 21, 30,
                    // 40, then the wireless page, then the general settings page (60), each case
                    // requesting the next page. The wireless page is matched exactly, so -1 falls
                    // through to the branches below.
                    if ((command != null && command.PageNumber >= 0 && command.PageNumber <= TOOL_USER_CALIBRATION_SETTINGS_PAGE) || command.PageNumber == TOOL_WIRELESS_PAGE || (command.PageNumber == TOOL_GENERAL_SETTINGS_PAGE && FetchToolPasscodeBool))
                    {
                        // Each reply that enters the connect chain is logged at error level with
                        // its page number.
                        Log.Error(TAG, "Page Number: " + command.PageNumber);
                        switch (command.PageNumber)
                        {

                            case TOOL_CURRENTSTATUS_PAGE:
                                // The tool id is taken from the page-0 reply, and every later
                                // CommandGenerator call in this file uses it.
                                toolId = command.ToolId;
                                // A new page-0 read replaces the list of pending configuration
                                // updates.
                                MoreConfigurationsFragment.updatedList =
                                    new Dictionary<int, ConfigurationDataUpdate>();
                                page0 = QxUtility.GetToolCurrentStatus(command.Payload);
                                ToolInfo.ActiveToolConfiguration = page0.ActiveConfig;
                                ToolConfigurationID = page0.ActiveConfig;
                                ToolInfo.ToolDisplaySWVersion = page0.DisplaySoftwareVersion;
                                ToolInfo.ToolMotorSWVersion = page0.MotorSoftwareVersion;
                                ToolInfo.ToolMaxTorque = page0.ToolMaxTorque;
                                ToolInfo.ToolMaxMotorSpeed = page0.MaxMotorSpeed;
                                ConnectedToolMetaData.RfSoftwareVersion = page0.RfSoftwareVersion;
                                ConnectedToolMetaData.ToolMaxTorque = ToolInfo.ToolMaxTorque.ToString();
                                ConnectedToolMetaData.ETSQxFeatures = page0.QXFeatures.ToString();
                                LogStr += "Page 0 Bytes: " + Util.ByteArrayToHexString(command.Payload) + "\n";
                                LogStr += "Cycle Log Ref: " + page0.CycleLogRef + "\n";
                                LogStr += "Cycle Log Roll Over: " + page0.CycleLogRollOver + "\n";
                                LogStr += "Life Time Cycle Count: " + page0.LifeTimeCycleCount + "\n";
                                LogStr += "Cycle Log Tx Ref: " + page0.CycleLogTXRef + "\n";
                                LogStr += "Cycle Count: " + page0.CycleCount + "\n";
                                LogStr += "Last Cycle State: " + page0.LastCycleState + "\n";
                                QxToolManager.GetInstance().ReadMoreConfiguration = true;
                                LogStr += "ETS QX Features: " + page0.QXFeatures + "\n";
                                ToolInfo.ETSQXFeatures = page0.QXFeatures;
                                ToolInfo.LifeTimeCycleCount = page0.LifeTimeCycleCount;
                                ToolInfo.PulseCount = page0.DebugCounter1;
                                Array.Reverse(ToolInfo.PulseCount);
                                LogStr += "Tool Max Motor Speed: " + ToolInfo.ToolMaxMotorSpeed + "\n";
                                LogStr += "Tool Display Software Version: " + ToolInfo.ToolDisplaySWVersion + "\n";
                                LogStr += "Tool Motor Software Version: " + ToolInfo.ToolMotorSWVersion + "\n";
                                LogStr += "ToolMetaData.RfSoftwareVersion: " + ConnectedToolMetaData.RfSoftwareVersion + "\n";
                                LogStr += "ToolMetaData.ETSQxFeatures: " + ConnectedToolMetaData.ETSQxFeatures + "\n";

                                // In TOOL_STATUS the chain stops after reporting tool information.
                                // Otherwise the status is reported and the chain continues with
                                // the transient page.
                                if (opeState == OperationProgress.TOOL_STATUS)
                                {
                                    _listener.ConnectedToolInformation(ToolInfo);
                                }
                                else
                                {

                                    _listener.ConnectedToolStatus(ToolInfo);
                                    NumberOfTrails = 0;
                                    GetAllPages(TOOL_TRANSIENT_PAGE);
                                }
                                break;

                            case TOOL_TRANSIENT_PAGE:
                                // The chain continues to the memory map whatever the current
                                // state.
                                page3 = QxUtility.GetToolTransientData(command.Payload);
                                MacId = page3.ToolLocalMacAddress;
                                ConnectedToolMetaData.ToolMacID = page3.ToolLocalMacAddress;
                                ToolInfo.WirelessMode = page3.WirelessEnabledFlag;
                                ToolInfo.PanId = page3.PanId;
                                Array.Reverse(ToolInfo.PanId);
                                ToolInfo.RFChannel = page3.RFChannel + 11;
                                ToolInfo.TXPower = page3.TXPower;
                                ToolInfo.MACAddress = page3.ToolLocalMacAddress;
                                SetWirelessModeUI(command.Payload);
                                _listener.ConnectedToolInformation(ToolInfo);
                                NumberOfTrails = 0;
                                GetAllPages(TOOL_MEMORYMAP_PAGE);
                                break;
                            case TOOL_MEMORYMAP_PAGE:
                                // The memory map gives the start pages used later in the chain.
                                // The reply for the requested page is decoded only if its number
                                // equals one of the case constants, since the switch matches on
                                // constants.
                                memorymap = QxUtility.GetMemoryMap(command.Payload);
                                LogStr += "Cycle Log Start Page: " + memorymap.CycleLogDataStartPage + "\n";
                                NumberOfTrails = 0;
                                GetAllPages(memorymap.FactorySettingsStartPage);
                                break;
                            case TOOL_FACTORYSETTINGS_PAGE:
                                page20 = QxUtility.GetFactorySettingsA(command.Payload);
                                ToolInfo.ToolModelNumber = page20.FactorySetModelNumber;
                                // NUL padding in the model number becomes spaces and is then
                                // trimmed, so "ABC\0\0" becomes "ABC".
                                if (ToolInfo.ToolModelNumber.Contains('\0'))
                                {
                                    String ModelNumber = ToolInfo.ToolModelNumber.Replace("\0", " ");
                                    ModelNumber = ModelNumber.Trim();
                                    ToolInfo.ToolModelNumber = ModelNumber;
                                }
                                ToolInfo.ToolSerialNumber = page20.ToolSerialNumber;
                                // The metadata keeps only the first three characters of the raw
                                // model number. A model string shorter than three characters
                                // throws into the catch block, and the chain stops.
                                ConnectedToolMetaData.ToolModelNumber = page20.FactorySetModelNumber.Substring(0, 3);
                                // OnConnect is raised here, once the model and serial number are
                                // known and before the remaining pages are read.
                                _listener.OnConnect(Util.BytesToUInt(toolId).ToString() ?? "", ToolInfo.ToolModelNumber, ToolInfo.ToolSerialNumber);
                                NumberOfTrails = 0;
                                GetAllPages(TOOL_FACTORY_SETTINGSB_PAGE);
                                break;
                            case TOOL_FACTORY_SETTINGSB_PAGE:
                                LogStr += "Factory Settings B: " + Util.ByteArrayToHexString(command.Payload) + "\n";
                                page21 = QxUtility.GetFactorySettingB(command.Payload);
                                ToolInfo.NumberOfPoles = page21.NumberOfPoles;
                                LogStr += "Number of Poles from Page21: " + page21.NumberOfPoles + "\n";
                                // When the tool reports no pole count, the count is taken from max
                                // torque, and every torque value gets one. For example, 15 or 250
                                // gives 6, while 20 or 50 gives 4.
                                if (ToolInfo.NumberOfPoles <= 0)
                                {
                                    if (((ToolInfo.ToolMaxTorque <= 27) && (ToolInfo.ToolMaxTorque != 20))
                                        || (ToolInfo.ToolMaxTorque >= 200))
                                    {
                                        ToolInfo.NumberOfPoles = 6;
                                    }
                                    else if ((ToolInfo.ToolMaxTorque > 27) || (ToolInfo.ToolMaxTorque == 20))
                                    {
                                        ToolInfo.NumberOfPoles = 4;
                                    }
                                }
                                LogStr += "Number of Poles: " + ToolInfo.NumberOfPoles + "\n";
                                NumberOfTrails = 0;
                                GetAllPages(TOOL_FACTORY_CALIBRATION_SETTINGS_PAGE);
                                break;
                            case TOOL_FACTORY_CALIBRATION_SETTINGS_PAGE:
                                FactoryCalibrationSettings page30 = QxUtility.GetFactoryCalibSettings(command.Payload);
                                ToolInfo.AngleScaleConstant = page30.AngleScaleConstant;
                                ToolInfo.FactoryTrValue = page30.TRValue;
                                LogStr += "Angle Scale Constant: " + page30.AngleScaleConstant + "\n";
                                // Unlike its neighbours, this step does not reset NumberOfTrails.
                                GetAllPages(TOOL_USER_CALIBRATION_SETTINGS_PAGE);
                                break;
                            case TOOL_USER_CALIBRATION_SETTINGS_PAGE:
                                UserCalibrationSettings page40 = QxUtility.GetUserCalibrationSettings(command.Payload);
                                // The raw payload of this page is kept whole in
                                // FactorySettingPage.
                                FactorySettingPage = command.Payload;
                                LogStr += "Time Stamp: " + Util.ByteArrayToHexString(command.Payload) + "\n";
                                ToolInfo.UserAngleScaleConstant = page40.AngleScaleConstant;
                                ToolInfo.TrValue = page40.TRValue;

                                ToolInfo.ToolTRCalibrationTimeStamp = page40.TRCalibTimeStamp;


                                ToolInfo.ToolASCCalibratiomTimeStamp = page40.ASCCalibTimeStamp;
                                // Setting FetchToolPasscodeBool lets the general settings reply
                                // enter this switch, where the passcode is read.
                                FetchToolPasscodeBool = true;
                                NumberOfTrails = 0;
                                // The next page comes from the memory map. Its reply matches the
                                // wireless case only if it equals TOOL_WIRELESS_PAGE.
                                GetAllPages(memorymap.WirlessSettingsStartPage);

                                break;
                            case TOOL_WIRELESS_PAGE:
                                if (command.Payload != null)
                                {
                                    // An empty wireless reply leaves the previous
                                    // TransientDataPage unchanged, but the chain still moves on.
                                    TransientDataPage = command.Payload;
                                }

                                GetAllPages((int)memorymap.GeneralSettingsDataStartPage);
                                break;
                            case TOOL_GENERAL_SETTINGS_PAGE:
                                // The passcode is the hex form of the first two payload bytes in
                                // swapped order. For example, payload bytes 0x34 then 0x12 give
                                // the hex of {0x12, 0x34}.
                                var PageData = new byte[]
                                {
                                 command.Payload[1], command.Payload[0]
                                };

                                ConnectedToolPassCode = Util.ByteArrayToHexString(PageData);
                                _listener.ToolPasscode(ConnectedToolPassCode);
                                // After the flag is cleared, later page-60 replies skip this case
                                // and go to the General settings branch, so the passcode is read
                                // and the time is set only once per chain.
                                FetchToolPasscodeBool = false;
                                GeneralSettingsPage = command.Payload;
                                SetETSModeUI(command.Payload);
                                NumberOfTrails = 0;
                                // SetDateTime is called in the middle of the UI updates, and the
                                // remaining setters then run on the same payload.
                                SetDateTime();
                                SetHeadLightUI(command.Payload);

                                SetKeypadLockoutUI(command.Payload);
                                SetInterlockUI(command.Payload);
                                SetWirelessRetryUI(command.Payload);
                                SetSmartSocketUI(command.Payload);
                                SetGeneralSettingValues(command.Payload);
                                SetEORBufferingUI(command.Payload);
                                SetEORRetryUI(command.Payload);
                                SetInvertLEDUI(command.Payload);
                                SetSimplifiedToolDisplayUI(command.Payload);
                                break;

                        }
                    }
                    #endregion
                    #region //Transient Settings
                    else if (command != null && command.CommandId == CommandParser.Commands.GET_PAGES && opeState == OperationProgress.TRANSIENT_PAGE && command.PageNumber == 3)
                    {
                        // Page 3 also satisfies the page range of the first fallback test, which
                        // is checked before this one.
                        SetWirelessModeUI(command.Payload);
                    }

                    #endregion
                    #region //General settings
                    else if (command != null && command.PageNumber == TOOL_GENERAL_SETTINGS_PAGE && command.CommandId == CommandParser.Commands.GET_PAGES && opeState == OperationProgress.GENERAL_SETTINGS)
                    {
                        // This branch is reached by a page-60 read in GENERAL_SETTINGS once the
                        // passcode has been fetched. It refreshes the settings UI without reading
                        // the passcode again or syncing the time.
                        SetETSModeUI(command.Payload);
                        SetHeadLightUI(command.Payload);

                        SetKeypadLockoutUI(command.Payload);
                        SetInterlockUI(command.Payload);
                        SetWirelessRetryUI(command.Payload);
                        SetSmartSocketUI(command.Payload);
                        SetGeneralSettingValues(command.Payload);
                        SetEORBufferingUI(command.Payload);
                        SetEORRetryUI(command.Payload);
                        SetInvertLEDUI(command.Payload);
                        SetSimplifiedToolDisplayUI(command.Payload);
                    }
                    #endregion
                    #region //Backup
                    else if ((command != null && (command.PageNumber != 0)) || (command != null && (command.PageNumber == -1) && (command.CommandId == CommandParser.Commands.WIRELESS_PAGE)))
                    {
                        // Pages 0 to 40 and the wireless page were taken above, so only other
                        // nonzero pages arrive here. A page read stores a backup page, but only
                        // while BACKUP is active.
                        if (command.CommandId == CommandParser.Commands.GET_PAGES || ((command.PageNumber == TOOL_WIRELESS_PAGE) && command.CommandId == CommandParser.Commands.SET_PAGE && WirelessEnabledFlag))
                        {
                            NumberOfTrails = 0;
                            if (opeState == OperationProgress.BACKUP)
                            {
                                BackupSinglePageResponse(command);
                            }
                        }

                        else if (command.CommandId == CommandParser.Commands.SET_PAGE || command.CommandId == CommandParser.Commands.WIRELESS_PAGE)
                        {
                            NumberOfTrails = 0;
                            // The restore continues only while RESTORE is active. In any other
                            // state the counter is reset and nothing else happens.
                            if (opeState == OperationProgress.RESTORE)
                            {
                                RestoreResponse(command);
                            }
                        }
                    }
                    #endregion
                    else
                    {
                        // Replies that no branch matched are only logged.
                        LogStr += "Data Received in Else\n";
                    }

                }

                // The parsed command is returned after its side effects. A reply that was rejected
                // by the parser also returns null, after its retry has been scheduled.
                return command;
            }
            catch (Exception ex)
            {
                // Exceptions are always swallowed. The log is saved and the error reported only
                // when LOG_DEBUG is set.
                if (Constants.LOG_DEBUG)
                {
                    LogStr += ex.Message + "\n";
                    SaveToFile(LogStr);
                    Log.Error(TAG, "Exception while Parse Response:" + ex.Message);
                }
            }
            return null;
        }
        public void ExecuteMCE()
        {
            // The MCE commit packet is logged to previousData, and full progress is reported
            // before the packet is sent.
            byte[] bytes = CommandGenerator.ExecuteMCESoftwareUpdate(toolId);
            previousData += "Commit Packet :" + Util.ByteArrayToHexString(bytes) + "\n";
            _progressListener.UpdateProgress(100);
            ProcessMessage(bytes);
        }
        private void UploadImage(byte[,] ImageData, int startPage)
        {
            try
            {
                // Image rows start at page 3001, so page 3001 uses row 0 and page 3010 uses row 9.
                // An index outside the array throws, and the catch block drops the page without
                // sending it.
                int index = startPage - 3001;
                byte[] bytes = new byte[ImageData.GetLength(1)];
                for (int i = 0; i < ImageData.GetLength(1); i++)
                {
                    bytes[i] = ImageData[index, i];
                }
                // The state is set before sending, so the reply to this write reaches the
                // WRITING_FLASH branches.
                opeState = OperationProgress.WRITING_FLASH;
                byte[] data = CommandGenerator.SetPack(toolId, startPage,
                      bytes);
                // The log uses FLASH_PAGE_NUMBER, which both callers in this file pass as
                // startPage.
                previousData += "Page  " + FLASH_PAGE_NUMBER + " : " + Util.ByteArrayToHexString(bytes) + "\n";
                ProcessMessage(data);
            }
            catch (Exception ex)
            {
                // The exception message is read into a local and nothing else is done with it, so
                // a failed row upload ends the flash write with no report.
                String msg = ex.Message;
            }
        }
    }
}
