/*
 * Drives a tool attached over a USB serial port from inside an Android service, one 64-byte page
 * command at a time. ProcessMessage wraps each command in a Bundle and queues it on
 * mMessageProcessor, whose HandleMessage calls WriteData on the handler's looper thread.
 * RestoreResponse and BackupSinglePageResponse run once per tool response: each takes the page
 * just handled, picks the next page to write or read, and ends by calling the listener and
 * resetting opeState to NONE. The general-settings setters flip single bits in byte 28 of the
 * cached GeneralSettingsPage and send the whole page back. Every step appends to LogStr, which
 * SaveToFile writes out when debug logging is on.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Hoho.Android.UsbSerial.Driver;
using Hoho.Android.UsbSerial.Extensions;
using Hoho.Android.UsbSerial.Util;
using MileLia.BusinessLogic;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using Constants = MileLia.Droid.Utilities.Constants;
using MileLia.Interface;
using MileLia.Model;
using System.Collections.Generic;
using MileLia.Utilities;
using static MileLia.BusinessLogic.CloningManager;

namespace MileLia.Droid.Communication
{
    /// <summary>
    /// This class is resposible for communication between USB and QX Tool.        
    /// </summary>
    public partial class CommunicationManager : Service, ICommunicator
    {
        /// <summary>
        /// The reference to Communication Manager, tag
        /// </summary>
        private static readonly string TAG = typeof(CommunicationManager).FullName;

        #region INSIGHTCONNECT_CONFIGURATION

        /// <summary>
        /// The current Active Config Common Settings Page
        /// </summary>
        public static int ActiveConfigCommonSettingsPage = 0;

        /// <summary>
        /// Flag to detect whether Ets is enabled in Tool or not
        /// </summary>
        public static bool IsETSEnabled = false;

        #endregion

        #region TOOL PARAMETERS
        /// <summary>
        ///  Tool ID is 4bytes
        /// </summary>
        private byte[] toolId = new byte[4];

        /// <summary>
        /// The MCE image id
        /// </summary>
        private static byte[] MCEImageID = new byte[] { 53, 50, 51, 0 };

        #endregion

        string previousData = "";

        #region FlashSoftwarevariables
        public string MacId = string.Empty;

        #endregion

        #region Log
        /// <summary>
        /// The log string.
        /// </summary>
        string LogStr = "";
        #endregion

        /// <summary>
        /// Tool password :Conncted tool password is 8char
        /// </summary>
        string ConnectedToolPassCode = "";

        #region Reverse flow pages

        /// <summary>
        /// The final pack of disable reverse in all 180 steps
        /// </summary>
        byte[] disableReversePage = new byte[64];

        /// <summary>
        /// The final pack of enable reverse in all 180 steps
        /// </summary>
        byte[] EnableReversePage = new byte[64];

        #endregion

        #region ForConfigurationSteps
        /// <summary>
        /// The Temporary LoadConfigurationDictionary for process of loading the 180 steps
        /// </summary>
        Dictionary<string, string> TempLoadConfigurationDictionary = new Dictionary<string, string>();
        #endregion

        #region Pages

        /// <summary>
        /// The Wifi Settings page.
        /// </summary>
        byte[] WifiSettingsPage = new byte[64];

        /// <summary>
        /// The General Settings page.
        /// </summary>
        byte[] GeneralSettingsPage = new byte[64];

        /// <summary>
        /// The Transient Data Page
        /// </summary>
        byte[] TransientDataPage = new byte[64];

        /// <summary>
        /// The current Configuration data page
        /// </summary>
        byte[] CurrentConfigurationDataPage = new byte[64];

        /// <summary>
        /// The Factory setting page.
        /// </summary>
        byte[] FactorySettingPage = new byte[64];
        #endregion

        #region log

        /// <summary>
        /// Saves to file.
        /// </summary>
        /// <param name="logStr">The log string.</param>
        void SaveToFile(string logStr)
        {
            // Failures while writing the log are only reported to the Android debug log and never
            // reach the caller, so logging cannot break a restore or backup.
            try
            {
                // When SAVE_DEBUG_LOGS is off, the call does nothing and LogStr keeps growing in
                // memory only.
                if (Constants.SAVE_DEBUG_LOGS)
                {
                    FileManager FM = new FileManager();
                    // The name has minute resolution, so two saves within the same minute share
                    // one file. WriteAllText replaces it, and because LogStr is cumulative the
                    // later save still holds the earlier text.
                    string fileName = "Log_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt";
                    System.IO.File.WriteAllText(FM.CreatePathToFile(FileManager.LOGS, fileName), logStr + "at :" + DateTime.Now.ToString("yyyyMMddHHmm"));
                }
            }
            catch (Exception e)
            {
                Android.Util.Log.Debug("Exception", e.ToString());
            }

        }
        #endregion

        #region Restore
        /// <summary>
        /// Restores the response.
        /// </summary>
        /// <param name="cmd">The command.</param>
        void RestoreResponse(Command cmd)
        {
            try
            {
                // The page number of the command the tool just answered, which is the page that
                // was last restored; this method works out the next page from it.
                int pagenumber = cmd.PageNumber;
                int configSteps = 0;
                // Display software versions containing "100." or starting with "12" use the longer
                // layout that runs up to TOOL_CONFIGURATION_END_PAGE. Every other version stops at
                // page 180.
                if (page0.DisplaySoftwareVersion.Contains("100.") || page0.DisplaySoftwareVersion.StartsWith("12"))
                {
                    configSteps = TOOL_CONFIGURATION_END_PAGE;
                }
                else
                {
                    configSteps = 180;
                }
                LogStr += "In Restore Response: " + Constants.KEY_WRITE_PAGE_NUMBER + pagenumber.ToString() + "\n";
                // Restore order is wireless page, then general settings, then the configuration
                // step pages. Once the wireless page is written, a WirelessSetup command is queued
                // before moving on.
                if (pagenumber == TOOL_WIRELESS_PAGE)
                {
                    ProcessMessage(CommandGenerator.WirelessSetup(toolId));
                    pagenumber = TOOL_GENERAL_SETTINGS_PAGE;
                }
                else if (pagenumber == TOOL_GENERAL_SETTINGS_PAGE)
                {
                    pagenumber = TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS;
                }

                //For Step Pages
                else if (pagenumber >= TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS && pagenumber < configSteps)
                {
                    // A page whose number is a multiple of TOOL_MEMORYMAP_PAGE heads a block. Byte
                    // 2 of its saved hex data is the number of steps programmed in that block, and
                    // it is kept in StepsProgrammedInConfig for the responses that follow.
                    if (pagenumber % TOOL_MEMORYMAP_PAGE == 0)
                    {
                        // If the backup has no entry for this header page, pagenumber is left
                        // unchanged, so the same page number is passed on to RestoreToQxTool.
                        if (restoreDictionary != null && restoreDictionary.ContainsKey(Constants.KEY_PAGE + pagenumber.ToString()))
                        {

                            byte[] b = Util.StringToByteArray(restoreDictionary[Constants.KEY_PAGE + pagenumber.ToString()]);
                            StepsProgrammedInConfig = Convert.ToUInt16(b[2]);
                            LogStr += "Steps Programmed in Config: " + StepsProgrammedInConfig.ToString() + "\n";

                            // A block with no programmed steps is skipped by jumping from the
                            // header to offset 9 of the same block, so only the header and that
                            // page are written.
                            if (StepsProgrammedInConfig == 0)
                            {
                                pagenumber = pagenumber + 9;
                            }
                            else
                            {
                                pagenumber++;
                                StepsProgrammedInConfig--;
                            }
                        }
                    }
                    else
                    {
                        // StepsProgrammedInConfig is shared across calls and is counted down once
                        // per page written. Once it reaches zero, the remaining step pages of the
                        // block are skipped.
                        if (StepsProgrammedInConfig > 0)
                        {
                            pagenumber++;
                            StepsProgrammedInConfig--;
                        }
                        else
                        {
                            int leftoverPages = pagenumber % TOOL_MEMORYMAP_PAGE;

                            // The jump lands on offset 9 of the block, or moves one page past it
                            // when already there. For example, with leftover 4 the page advances
                            // by 5 to offset 9, and the response for that page then advances by 1.
                            pagenumber = pagenumber + ((leftoverPages == 9) ? 1 : (9 - (leftoverPages)));
                        }
                    }
                }

                // Reaching configSteps ends the restore. When WifiSettingValidations is WRITE_ALL,
                // the wireless parameters are committed first, then the listener is told of
                // success, state returns to NONE and the trace is saved.
                if (pagenumber == configSteps)
                {
                    if (WifiSettingValidations == RestoreValidations.WRITE_ALL)
                    {
                        ProcessMessage(CommandGenerator.CommitWirelessParams(toolId));
                        _listener.OnRestore(Constants.KEY_SUCCESS_RESTORE);
                        opeState = OperationProgress.NONE;
                        SaveToFile(LogStr);
                    }

                    else
                    {
                        _listener.OnRestore(Constants.KEY_SUCCESS_RESTORE);
                        opeState = OperationProgress.NONE;
                        SaveToFile(LogStr);
                    }
                }
                else if (pagenumber == -1 && cmd.CommandId == CommandParser.Commands.GET_PAGES) //RESTORED WITH CORRECT DATA
                {
                    _listener.OnRestore(Constants.KEY_SUCCESS_RESTORE);
                    opeState = OperationProgress.NONE;
                }
                else
                {
                    // Any other outcome writes the chosen page next, and the tool's answer comes
                    // back into this method. Exceptions are swallowed, so a failure here ends the
                    // chain without a listener call.
                    RestoreToQxTool(pagenumber);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region GENERAL_SETTINGS

        /// <summary>
        /// Sets the ets value.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        /// <param name="transVal">The value passed on to the listener.</param>
        public void SetETSValue(bool value, string transVal)
        {
            try
            {
                // Nothing is sent when the requested state matches ETSCurrentStatus. The status is
                // updated before the page is written.
                if (ETSCurrentStatus != value)
                {
                    ETSCurrentStatus = value;
                    if (GeneralSettingsPage != null && GeneralSettingsPage.Length != 0)
                    {
                        byte originalVal = GeneralSettingsPage[28];
                        int etsValue;
                        if (value)
                        {
                            // Bit 3 of byte 28 holds ETS. For example, 0x05 becomes 0x0D when
                            // enabling, and 0x0D goes back to 0x05 when disabling. The listener
                            // gets transVal in both branches.
                            etsValue = originalVal | (1 << 3);
                            Console.WriteLine("ETS is Enabled : from communication ***********************");
                            _listener.OnResponse(transVal);
                        }
                        else
                        {
                            etsValue = originalVal & ~(1 << 3);
                            Console.WriteLine("ETS is Enabled : from communication ***********************");
                            _listener.OnResponse(transVal);
                        }
                        GeneralSettingsPage[28] = Convert.ToByte(etsValue);
                        // The operation is marked GENERAL_SETTINGS before the modified page is
                        // queued, and the whole 64-byte page is written back, not just the changed
                        // byte.
                        opeState = OperationProgress.GENERAL_SETTINGS;
                        ProcessMessage(CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage));
                        GeneralSettings();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the invert led value.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetInvertLEDValue(bool value)
        {
            try
            {
                // An empty or null cached page means the settings were never read, and the call is
                // then a no-op.
                if (GeneralSettingsPage != null && GeneralSettingsPage.Length != 0)
                {
                    byte originalVal = GeneralSettingsPage[28];
                    int ledValue;
                    if (value)
                    {
                        // Bit 0 of byte 28 is inverted: true clears it and false sets it. For
                        // example, 0x05 with true becomes 0x04.
                        ledValue = originalVal & ~(1 << 0);
                    }
                    else
                    {
                        ledValue = originalVal | (1 << 0);
                    }
                    GeneralSettingsPage[28] = Convert.ToByte(ledValue);
                    opeState = OperationProgress.GENERAL_SETTINGS;
                    ProcessMessage(CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage));
                    GeneralSettings();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the simplified display tool value.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetSimplifiedDisplayToolValue(bool value)
        {
            try
            {
                if (GeneralSettingsPage != null && GeneralSettingsPage.Length != 0)
                {
                    byte originalVal = GeneralSettingsPage[28];
                    int displayValue;
                    if (value)
                    {
                        // Bit 2 of byte 28 holds the simplified display flag. For example, 0x01
                        // with true becomes 0x05, and false turns 0x05 back into 0x01.
                        displayValue = originalVal | (1 << 2);
                    }
                    else
                    {
                        displayValue = originalVal & ~(1 << 2);
                    }
                    GeneralSettingsPage[28] = Convert.ToByte(displayValue);
                    opeState = OperationProgress.GENERAL_SETTINGS;
                    ProcessMessage(CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage));
                    GeneralSettings();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region WIFI
        /// <summary>
        /// Writes the Wifi setting to tool.
        /// </summary>
        public void WriteWirelessSettingToTool()
        {
            //  Wifi setting
            if (WifiSettingsPage != null && WifiSettingsPage.Length != 0)
            {
                // The byte at index TOOL_FACTORYSETTINGS_PAGE is the one BackupSinglePageResponse
                // reads as the wireless-enabled flag. It is zeroed in the cached page before the
                // page is written.
                WifiSettingsPage[TOOL_FACTORYSETTINGS_PAGE] = 0;
                ProcessMessage(CommandGenerator.SetPack(toolId, TOOL_WIRELESS_PAGE, WifiSettingsPage));
            }
        }

        #endregion

        #region BACKUP

        /// <summary>
        /// Sets the progress listener.
        /// </summary>
        /// <param name="listener">The listener.</param>
        public void SetProgressListener(IProgressBarStatus listener)
        {
            _progressListener = listener;
        }

        /// <summary>
        /// Backups the toolsettings.
        /// </summary>
        void BackupSinglePageResponse(Command cmd)
        {
            try
            {
                // The page number of the page just read. Its payload is stored and the next page
                // is requested from here.
                int pagenumber = cmd.PageNumber;
                int configSteps = 0;
                int totalCount = 0;

                // The longer layout reads up to page 2419 and counts 322 stored pages as a
                // complete backup. Other versions stop at TOOL_CONFIGURATION_LAST_CONFIG_PAGE with
                // 82 pages.
                if (page0.DisplaySoftwareVersion.Contains("100.") || page0.DisplaySoftwareVersion.StartsWith("12"))
                {
                    configSteps = 2419;
                    totalCount = 322;
                }
                else
                {
                    configSteps = TOOL_CONFIGURATION_LAST_CONFIG_PAGE;
                    totalCount = 82;
                }
                // Every response is reported to the listener as read progress, whether or not its
                // payload ends up stored.
                _listener.OnResponse(Constants.KEY_READ_PAGE_NUMBER + pagenumber.ToString());

                // A broadcast that arrives on the wireless page ends the backup with whatever has
                // been collected, and clears WirelessEnabledFlag.
                if (pagenumber == TOOL_WIRELESS_PAGE && cmd.CommandId == CommandParser.Commands.BroadCast)
                {
                    _listener.OnBackup(backupMetaData, backupDictionary);
                    WirelessEnabledFlag = false;

                    opeState = OperationProgress.NONE;
                }

                else if (pagenumber >= TOOL_WIRELESS_PAGE && pagenumber <= configSteps)
                {
                    string pageName = Constants.KEY_PAGE + pagenumber.ToString();

                    if (cmd.Payload != null)
                    {
                        string fileContent = Util.ByteArrayToHexString(cmd.Payload);

                        // Pages already present are ignored, so a repeated response cannot push
                        // the key count past totalCount or throw on Add.
                        if (!backupDictionary.ContainsKey(pageName))
                        {

                            // Pages up to 180 are always kept. Beyond that, only pages below 200
                            // or from 2200 up are kept, so pages 200 to 2199 never enter the
                            // dictionary.
                            if (pagenumber <= 180)
                            {

                                backupDictionary.Add(pageName, fileContent);

                                // Completion is detected by count and not by page number. As soon
                                // as the dictionary holds totalCount pages, the listener receives
                                // the backup.
                                if (backupDictionary.Keys.Count == totalCount)
                                {
                                    _listener.OnBackup(backupMetaData, backupDictionary);
                                    opeState = OperationProgress.NONE;
                                }

                            }

                            else if (pagenumber < 200 || pagenumber >= 2200)
                            {

                                backupDictionary.Add(pageName, fileContent);

                                if (backupDictionary.Keys.Count == totalCount)
                                {
                                    _listener.OnBackup(backupMetaData, backupDictionary);
                                    opeState = OperationProgress.NONE;
                                }
                            }
                        }
                    }
                }
                if (pagenumber == TOOL_WIRELESS_PAGE)
                {
                    if (cmd.Payload != null)
                    {
                        // Convert.ToBoolean treats any non-zero byte as true. The whole payload is
                        // cached as WifiSettingsPage for a later WriteWirelessSettingToTool.
                        WirelessEnabledFlag = System.Convert.ToBoolean(cmd.Payload[TOOL_FACTORYSETTINGS_PAGE]);
                        WifiSettingsPage = cmd.Payload;
                        pagenumber = TOOL_GENERAL_SETTINGS_PAGE;
                        GetAllPages(pagenumber);
                    }
                }
                else if (pagenumber == TOOL_GENERAL_SETTINGS_PAGE)
                {
                    pagenumber = TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS;
                    GetAllPages(pagenumber);
                }
                else if (pagenumber >= TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS && pagenumber <= configSteps)
                {
                    // In the longer layout, page 200 is followed by page 2200, skipping the range
                    // in between. Pages below 200 and from 2200 up to 2418 each request the
                    // following page, and page 2419 requests nothing further.
                    if (configSteps == 2419)
                    {
                        if (pagenumber == 200)
                        {
                            GetAllPages(2200);
                            pagenumber++;
                        }

                        else if (pagenumber >= 2200 && pagenumber < configSteps)
                        {
                            pagenumber++;
                            GetAllPages(pagenumber);
                        }

                        else if (pagenumber < 200)
                        {
                            pagenumber++;
                            GetAllPages(pagenumber);
                        }
                    }
                    else
                    {
                        // The standard layout simply requests the next page number each time,
                        // including after configSteps itself.
                        pagenumber++;
                        GetAllPages(pagenumber);
                    }
                }
                else if (pagenumber == configSteps)
                {
                    _listener.OnBackup(backupMetaData, backupDictionary);
                    opeState = OperationProgress.NONE;
                }
            }
            catch (Exception e)
            {
                // With LOG_DEBUG on, the stack trace is appended to LogStr and saved. In either
                // case the listener receives the partial backup and the state returns to NONE.
                if (Constants.LOG_DEBUG)
                {
                    Android.Util.Log.Error(TAG, e.Message);
                    LogStr += string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(e.StackTrace) ? e.ToString() : e.StackTrace);
                    SaveToFile(LogStr);
                    _listener.OnBackup(backupMetaData, backupDictionary);
                    opeState = OperationProgress.NONE;
                }
                _listener.OnBackup(backupMetaData, backupDictionary);
                opeState = OperationProgress.NONE;
            }
        }
        #endregion

        #region USB_COMMUNICATION

        /// <summary>
        /// Writes the data.
        /// </summary>
        /// <param name="data">The data.</param>
        private void WriteData(byte[] data)
        {
            // When the serial IO manager is missing or closed, the command is dropped. Only the
            // log records it, and there is no retry.
            if (serialIoManager != null && serialIoManager.IsOpen)
            {
                LogStr = LogStr + "Data= " + Util.ByteArrayToHexString(data) + "Length: " + data.Length + "\n";
                // The second argument is the write timeout in milliseconds. The returned byte
                // count is only logged, so a short write is not detected here.
                int count = serialPort.Write(data, 200);
                Android.Util.Log.Error(TAG, "Writing Page");
                LogStr = LogStr + "Wrote amt= " + count + "\n";
            }
            else
            {
                LogStr += "Unable to write\n";
            }
        }

        /// <summary>
        /// Delegate to process message
        /// </summary>
        private class MesssageProcessHandler : Handler
        {
            /// <summary>
            /// The owning manager. ProcessMessage reassigns it on every send, so writes always go
            /// through the instance that queued them.
            /// </summary>
            public CommunicationManager communciationMgr;

            public MesssageProcessHandler(CommunicationManager mgr)
            {
                communciationMgr = mgr;
            }

            /// <summary>
            /// Runs on the looper of the handler's thread, so queued commands are written one at a
            /// time in the order they were sent.
            /// </summary>
            public override void HandleMessage(Message msg)
            {

                try
                {
                    communciationMgr.LogStr = communciationMgr.LogStr + "Yet to write\n";
                    var messsageBundle = msg.Data;

                    // The "message" key must match the one ProcessMessage uses when it fills the
                    // Bundle.
                    var messageContent = messsageBundle.GetByteArray("message");
                    communciationMgr.LogStr = communciationMgr.LogStr + "Writing\n";
                    communciationMgr.WriteData(messageContent);
                }

                catch (Exception e)
                {
                    Android.Util.Log.Error(TAG, "Error opening device: " + e.Message);
                    communciationMgr.LogStr = communciationMgr.LogStr + e.Message + "\n";
                    communciationMgr.LogStr = communciationMgr.LogStr + string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(e.StackTrace) ? e.ToString() : e.StackTrace);
                    communciationMgr.SaveToFile(communciationMgr.LogStr);
                    communciationMgr._listener.OnError(communciationMgr.opeState.ToString());
                }

            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            try
            {
                // The serial IO manager is closed first, so no further reads arrive while the
                // write thread is being stopped.
                if (serialIoManager != null)
                {
                    serialIoManager.Close();
                }

                // Pending commands are discarded and the looper is quit. The handler and thread
                // fields are nulled, so later ProcessMessage calls only log "mMessageProcessor
                // null". The thread is interrupted only when the handler still exists.
                if (mMessageProcessor != null)
                {
                    Android.Util.Log.Error(TAG, "Close");
                    mMessageProcessor.RemoveCallbacksAndMessages(null);
                    mMessageProcessor.Looper.Quit();
                    mMessageProcessor.Looper.Thread.Interrupt();
                    mMessageProcessor = null;
                    thread.Interrupt();
                    thread = null;
                    LogStr = LogStr + "Inside Close\n";
                }
            }
            catch (Exception e)
            {
                Android.Util.Log.Error(TAG, "Error while closing device: " + e.Message);
            }
        }
        #endregion

        #region FlashDisplaySoftware
        private int MaxNumberOfTrails = 2;

        /// <summary>
        /// Starts writing the display software image to the tool.
        /// </summary>
        /// <param name="flashImageData">The image data, page by page.</param>
        /// <param name="flashPageNo">The number of pages.</param>
        /// <param name="checkSum">The checksum of the image.</param>
        public void UploadDisplaySoftware(byte[,] flashImageData, int flashPageNo, byte[] checkSum)
        {
            // The image, its page count and checksum are kept in shared fields, with the next data
            // page set to 3001. This method does not send the image itself.
            FLASH_IMG_DATA = flashImageData;
            FLASH_NUMBEROF_PAGES = flashPageNo;
            FLASH_PAGE_NUMBER = 3001;
            DISPLAYCHECKSUM = checkSum;
            // Page 3000 is written first as 64 bytes of 0xFF, with opeState set to SET_PAGE.
            byte[] dummy = new byte[64];
            for (int i = 0; i < 64; i++)
            {
                dummy[i] = 0xff;
            }
            opeState = OperationProgress.SET_PAGE;
            byte[] cmd = CommandGenerator.SetPack(toolId, 3000, dummy);
            ProcessMessage(cmd);
        }
        #endregion



        /// <summary>
        /// Process the message.
        /// </summary>
        /// <param name="data">A byte array containing the data like command.</param>
        public void ProcessMessage(byte[] data)
        {
            try
            {
                // Message.Obtain takes a message from Android's pool. The command travels in its
                // Bundle under the "message" key that HandleMessage reads.
                Message m = Message.Obtain();
                Bundle b = new Bundle();
                b.PutByteArray("message", data);
                m.Data = b;
                if (mMessageProcessor != null)
                {
                    mMessageProcessor.communciationMgr = this;
                    // SendMessage only queues the command and returns whether it was queued. The
                    // actual write happens later on the handler's thread.
                    var ret = mMessageProcessor.SendMessage(m);
                    LogStr = LogStr + "mMessageProcessor not null" + "\nLast MEssage status : " + ret;
                    Android.Util.Log.Error(TAG, "mMessageProcessor not nullLast MEssage status : " + ret);
                }
                else
                {
                    // Without a handler, for example after Close, the command is discarded and
                    // only the log records it.
                    LogStr += "mMessageProcessor null\n";
                }
            }
            catch (Exception e)
            {
                Android.Util.Log.Error(TAG, "Error in Process Message " + e.Message);
                LogStr = LogStr + "Error in Process Message " + e.Message + "\n";

            }
        }

        #region SERVICE_BINDER
        /// <summary>
        /// Returned to clients binding to the service in the same process, so they can call
        /// GetService and use the CommunicationManager directly.
        /// </summary>
        public class CommunicationManagerBinder : Binder
        {
            private CommunicationManager service;

            public CommunicationManagerBinder(CommunicationManager service)
            {
                this.service = service;
            }
            public CommunicationManager GetService()
            {
                return service;
            }
        }

        /// <summary>
        /// Returns the base result. By Android's contract a false result means OnRebind will not be
        /// called for later bindings.
        /// </summary>
        public override bool OnUnbind(Intent intent)
        {
            return base.OnUnbind(intent);
        }

        public override void OnDestroy()
        {
            // The Binder reference is cleared before the base teardown, so the service instance is
            // no longer reachable through it.
            Binder = null;
            base.OnDestroy();

        }
        #endregion
    }
}
