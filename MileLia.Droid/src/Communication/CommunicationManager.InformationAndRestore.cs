/*
 * Loads saved configurations into a QX tool, saves its configuration pages and cycle logs, and
 * restores a backup to it, one memory page per request. Each public entry point sets opeState,
 * resets the dictionary it fills or reads, and sends the first page through ProcessMessage. The
 * matching private response handler then requests or writes the next page until its end condition,
 * and reports to _listener. The operations share the opeState, toolId and LogStr fields and the
 * page dictionaries, so only one operation can be in progress at a time. GetAllPages checks
 * opeState to decide which kind of read pack to build.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using MileLia.BusinessLogic;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using Constants = MileLia.Droid.Utilities.Constants;
using MileLia.Model;
using MileLia.Utilities;
using static MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.Communication
{
    public partial class CommunicationManager : Service, Interface.ICommunicator
    {
        #region Information

        /// <summary>
        /// Takes a slice of the model number that starts at index 6. Its length, from 2 to 5,
        /// depends on how many characters from index 8 on contain no letter.
        /// ValidateToolModelNumber compares these slices between two model numbers.
        /// </summary>
        private string GetToolMaxTorque(string ModelNumber)
        {
            int size = 0;
            try
            {
                // These are windows of one, two and three characters starting at index 8. The
                // variable names do not match the lengths they hold.
                string firstThreeDigits = ModelNumber.Substring(8, 1);
                string firstFourDigits = ModelNumber.Substring(8, 2);
                string firstFiveDigits = ModelNumber.Substring(8, 3);
                // The pattern matches any string that contains at least one ASCII letter anywhere
                // in it.
                Regex reg = new(".*?[a-zA-Z].*?");
                bool bl = reg.IsMatch(firstFiveDigits);

                // The widest window with no letter decides the length. For example, if index 8
                // onward reads "25A", the three-character window has a letter but "25" does not,
                // so size is 4 and characters 6 to 9 are returned. If index 8 is already a letter,
                // size is 2.
                if (!bl)
                {
                    size = 5;
                }
                else if (!reg.IsMatch(firstFourDigits))
                {
                    size = 4;
                }
                else if (!reg.IsMatch(firstThreeDigits))
                {
                    size = 3;
                }
                else
                {
                    size = 2;
                }
            }
            catch (System.Exception e)
            {
                // A model number shorter than 11 characters throws inside the try and leaves size
                // at 0. The method then returns an empty string, or throws from the Substring
                // below if the string is shorter than 6 characters.
                string messageValue = e.Message;
            }

            return ModelNumber.Substring(6, size);
        }

        /// <summary>
        /// Two model numbers count as compatible only when characters 3 to 5 match exactly and both
        /// give the same GetToolMaxTorque slice. Either string being shorter than 6 characters
        /// throws, and the caller catches it.
        /// </summary>
        private bool ValidateToolModelNumber(string SavedToolModelNumber, string ConnectedToolModelNumber)
        {
            // The second check runs only when this three-character segment matches.
            if (SavedToolModelNumber.Substring(3, 3).Equals(ConnectedToolModelNumber.Substring(3, 3)))
            {
                if (GetToolMaxTorque(SavedToolModelNumber).Equals(GetToolMaxTorque(ConnectedToolModelNumber)))
                {
                    return true;
                }
                else
                    return false;

            }
            else
                return false;
        }

        /// <summary>
        /// Compares the two feature strings with exact, case-sensitive ordinal equality. The caller
        /// passes the tool's numeric feature value as a string, so "1" and "01" do not match.
        /// </summary>
        private bool ValidateToolQXFeature(string SavedToolQxFeature, string ConnectedToolQxFeature)
        {
            if (SavedToolQxFeature.Equals(ConnectedToolQxFeature))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// LoadConfiguration is used to set the existing configuration loaded to qx tool.
        /// </summary>
        /// <param name="pageNumber"></param>
        public void LoadConfiguration(ToolMetaData toolMetaData, Dictionary<string, string> ConfigurationDict, int pageNumber)
        {
            try
            {
                // The operation state is set before any write so that responses arriving from the
                // tool are sent to the load-configuration handling.
                opeState = OperationProgress.SAVE_CONFIGURATION;
                ConfigurationDictionary = new();
                // If either model number is empty, nothing is written and the listener is not told
                // anything.
                if (!string.IsNullOrEmpty(toolMetaData.ToolModelNumber) && !string.IsNullOrEmpty(page20.FactorySetModelNumber))
                {
                    if (ValidateToolModelNumber(toolMetaData.ToolModelNumber, page20.FactorySetModelNumber))
                    {
                        LoadConfigurationDictionary = new();
                        TempLoadConfigurationDictionary = new();
                        // LoadConfigurationDictionary now refers to the caller's dictionary, not a
                        // copy. The instance created just above is thrown away at once.
                        LoadConfigurationDictionary = ConfigurationDict;
                        // Every path inside this branch resets i and
                        // TempLoadConfigurationDictionary before LoadConfigToQxTool. This matters
                        // because that method adds remapped keys to the temporary dictionary and
                        // does not clear it itself.
                        if (ValidateToolQXFeature(toolMetaData.ETSQxFeatures, page0.QXFeatures.ToString()))
                        {
                            // The ETS handling applies only when both the saved file and the
                            // connected tool report feature value 1.
                            if (toolMetaData.ETSQxFeatures.Equals("1") && page0.QXFeatures == 1)
                            {
                                // When both the saved data and the connected tool have ETS
                                // enabled, the pages are written unchanged.
                                if (toolMetaData.IsETSEnabled.Equals("1") && ToolInfo.ETSQXEnabled)
                                {
                                    i = 0;
                                    TempLoadConfigurationDictionary = new();

                                    LoadConfigToQxTool(pageNumber);
                                }
                                else
                                {
                                    // Otherwise the tool manager's ETS flag is set to the saved
                                    // file's setting before writing. A file saved with ETS off
                                    // therefore turns the flag off.
                                    bool isETS = toolMetaData.IsETSEnabled.Equals("1");
                                    QxToolManager.GetInstance().ToolInfo.ETSQXEnabled = isETS;
                                    i = 0;
                                    TempLoadConfigurationDictionary = new();
                                    LoadConfigToQxTool(pageNumber);
                                }
                            }
                            else
                            {
                                i = 0;
                                TempLoadConfigurationDictionary = new();
                                LoadConfigToQxTool(pageNumber);
                            }
                        }
                        else
                        {
                            // The feature values differ. Loading goes ahead only if the file has
                            // the requested page, and the stored value is changed first. Without
                            // that page, nothing happens and the listener is not notified.
                            if (LoadConfigurationDictionary.ContainsKey(KEY_PAGE + pageNumber.ToString()))
                            {
                                byte[] toolConfigurationByteArray = Util.StringToByteArray(LoadConfigurationDictionary[KEY_PAGE + pageNumber.ToString()]);

                                if (QxToolManager.GetInstance().GenralConfigData != null)
                                {
                                    // Byte 32 of the page is replaced by the first byte of the
                                    // connected tool's current Cur_RattlerMode, so the tool keeps
                                    // its own rattler setting. This step is skipped when
                                    // GenralConfigData has not been loaded.
                                    toolConfigurationByteArray[32] = Util.ConvertIntToBytes(QxToolManager.GetInstance().GenralConfigData.Cur_RattlerMode)[0];
                                }
                                LoadConfigurationDictionary[KEY_PAGE + pageNumber.ToString()] = Util.ByteArrayToHexString(toolConfigurationByteArray);
                                i = 0;
                                TempLoadConfigurationDictionary = new();
                                LoadConfigToQxTool(pageNumber);
                            }
                        }
                    }
                    else
                    {
                        // The model numbers are present but incompatible, so the listener is told
                        // the configuration cannot be loaded.
                        _listener.LoadConfiguration(Constants.KEY_UNABLE_TO_LOAD_CONFIG);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Failures are only appended to LogStr and flushed to file. opeState stays
                // SAVE_CONFIGURATION and the listener gets no result.
                LogStr = LogStr + e.Message + "\n";
                LogStr = LogStr + string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(e.StackTrace) ? e.ToString() : e.StackTrace);
                SaveToFile(LogStr);
            }


        }

        /// <summary>
        /// Maps a configuration page number to an id from 1 to 32. Pages 110 to 190 in steps of 10
        /// give 2 to 10, and pages 2200 to 2410 in steps of 10 give 11 to 32. For example, 2250
        /// gives 16.
        /// </summary>
        private int UpdateConfigId(int pageNumber)
        {
            int configId = 1;

            if (pageNumber == TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS)
            {
                configId = 1;
            }
            else if (pageNumber == 110)
            {
                configId = 2;

            }
            else if (pageNumber == 120)
            {
                configId = 3;

            }
            else if (pageNumber == 130)
            {
                configId = 4;

            }
            else if (pageNumber == 140)
            {
                configId = 5;

            }
            else if (pageNumber == 150)
            {
                configId = 6;

            }
            else if (pageNumber == 160)
            {
                configId = 7;

            }
            else if (pageNumber == 170)
            {
                configId = 8;

            }
            else if (pageNumber == 180)
            {
                configId = 9;

            }
            else if (pageNumber == 190)
            {
                configId = 10;

            }
            else if (pageNumber == 2200)
            {
                configId = 11;

            }
            else if (pageNumber == 2210)
            {
                configId = 12;

            }
            else if (pageNumber == 2220)
            {
                configId = 13;

            }
            else if (pageNumber == 2230)
            {
                configId = 14;

            }
            else if (pageNumber == 2240)
            {
                configId = 15;

            }
            else if (pageNumber == 2250)
            {
                configId = 16;

            }
            else if (pageNumber == 2260)
            {
                configId = 17;

            }
            else if (pageNumber == 2270)
            {
                configId = 18;

            }
            else if (pageNumber == 2280)
            {
                configId = 19;

            }
            else if (pageNumber == 2290)
            {
                configId = 20;

            }
            else if (pageNumber == 2300)
            {
                configId = 21;

            }
            else if (pageNumber == 2310)
            {
                configId = 22;

            }
            else if (pageNumber == 2320)
            {
                configId = 23;

            }
            else if (pageNumber == 2330)
            {
                configId = 24;

            }
            else if (pageNumber == 2340)
            {
                configId = 25;

            }
            else if (pageNumber == 2350)
            {
                configId = 26;

            }
            else if (pageNumber == 2360)
            {
                configId = 27;

            }
            else if (pageNumber == 2370)
            {
                configId = 28;

            }
            else if (pageNumber == 2380)
            {
                configId = 29;

            }
            else if (pageNumber == 2390)
            {
                configId = 30;

            }
            else if (pageNumber == 2400)
            {
                configId = 31;

            }
            else if (pageNumber == 2410)
            {
                configId = 32;

            }


            // Any page number not listed, such as 115, falls through with the default id of 1, the
            // same id as the general-settings page.
            return configId;
        }

        /// <summary>
        /// Moves the loaded file onto the target slot and writes the first page. It fills
        /// TempLoadConfigurationDictionary, which LoadConfigurationForSteps later reads for every
        /// following page.
        /// </summary>
        private async void LoadConfigToQxTool(int pagenumber)
        {
            byte[] emptyByteArray = new byte[80];
            // The file's pages are written to the slot's pages from pagenumber on, each at its
            // offset from the file's lowest page (the file's header becomes this slot's header).
            int firstFilePage = int.MaxValue;
            // Each key is expected to be KEY_PAGE followed by an integer. A key with any other
            // suffix makes int.Parse throw. An empty dictionary leaves the minimum at
            // int.MaxValue, and the lookup below then fails.
            foreach (var key in LoadConfigurationDictionary.Keys) firstFilePage = Math.Min(firstFilePage, int.Parse(key.Substring(KEY_PAGE.Length)));
            // Example: file keys for pages 120, 121 and 122 with pagenumber 140 become keys for
            // 140, 141 and 142.
            foreach (var page in LoadConfigurationDictionary) TempLoadConfigurationDictionary[KEY_PAGE + (pagenumber + int.Parse(page.Key.Substring(KEY_PAGE.Length)) - firstFilePage)] = page.Value;
            // This key always exists for a non-empty file, because the lowest file page maps
            // exactly onto pagenumber.
            byte[] data = Util.StringToByteArray(TempLoadConfigurationDictionary[KEY_PAGE + pagenumber.ToString()]);


            // The pack addresses the tool with the current toolId. Sending it through
            // ProcessMessage only starts the exchange; LoadConfigurationResponse handles the
            // acknowledgement.
            byte[] pack = CommandGenerator.SetPack(toolId, pagenumber, data);
            // On a configuration's header page, byte 2 of the payload holds the number of
            // programmed steps. It sets how many further step pages the response handler writes.
            if (pagenumber % TOOL_MEMORYMAP_PAGE == 0)
            {
                StepsProgrammedInLoadConfig = Convert.ToUInt16(data[2]);
                Constants.StepsProgrammedInConfig1 = StepsProgrammedInLoadConfig;
                LogStr = LogStr + "Steps Programmed in load configuration: " + StepsProgrammedInLoadConfig.ToString() + "\n";
            }
            // The next page is written only when the tool answers. LoadConfigurationResponse then
            // calls LoadConfigurationForSteps.
            ProcessMessage(pack);
        }

        ///<summary>
        /// LoadConfigurationForSteps method helps to calculate steps to set pack to QXtool
        /// </summary>
        /// <param name="pagenumber"></param>
        public void LoadConfigurationForSteps(int pagenumber)
        {
            // Writes one already remapped page from TempLoadConfigurationDictionary. If the
            // requested page was not in the file, this indexer throws. If pagenumber is a header
            // page, it reloads the step count from byte 2, just as LoadConfigToQxTool does.
            byte[] read_data = Util.StringToByteArray(TempLoadConfigurationDictionary[KEY_PAGE + pagenumber.ToString()]);
            byte[] new_pack = CommandGenerator.SetPack(toolId, pagenumber, read_data);

            if (pagenumber % TOOL_MEMORYMAP_PAGE == 0)
            {
                StepsProgrammedInLoadConfig = Convert.ToUInt16(read_data[2]);
                Constants.StepsProgrammedInConfig1 = StepsProgrammedInLoadConfig;
                LogStr = LogStr + "Steps Programmed in load configuration: " + StepsProgrammedInLoadConfig.ToString() + "\n";
            }
            ProcessMessage(new_pack);
        }



        /// <summary>
        /// LoadConfigurationResponse method handles each written page and writes the next one.
        /// </summary>
        /// <param name="cmd"></param>
        private async void LoadConfigurationResponse(Command cmd)
        {
            try
            {
                // The closing page is fixed at nine pages after Constants.LoadConfigPageStart.
                // That start must already refer to the slot being written, because acknowledging
                // this page is what finishes the load.
                int endPage = Constants.LoadConfigPageStart + 9;
                // ConfigurationDictionary is cleared on every acknowledgement, so it holds nothing
                // useful while a load runs.
                ConfigurationDictionary = new();
                if (cmd != null)
                {
                    int pagenumber = cmd.PageNumber;
                    LogStr = LogStr + "In Load Configuration Response: " + KEY_WRITE_PAGE_NUMBER + pagenumber.ToString() + "\n";
                    // The acknowledgement of the closing page ends the operation. Its state
                    // returns to NONE before success is reported.
                    if (pagenumber == endPage)
                    {
                        opeState = OperationProgress.NONE;



                        _listener.LoadConfiguration(Constants.KEY_SUCCESS_LOAD_CONFIG);
                        return;
                    }

                    // Acknowledgements for pages below the general-settings constant trigger no
                    // further write, so the load stops there without reporting a result.
                    if (pagenumber >= TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS)
                    {
                        pagenumber = pagenumber + 1;
                        // Each acknowledgement uses up one step. For example, with header page P
                        // and 2 steps, the ack of P writes P+1 and the ack of P+1 writes P+2. The
                        // ack of P+2 drops the count below zero, so the closing page is written
                        // next.
                        StepsProgrammedInLoadConfig--;

                        if (StepsProgrammedInLoadConfig >= 0)
                        {
                            // The short pause before each write spaces the requests to the tool. A
                            // failing write inside this async void method is caught by the
                            // surrounding try.
                            await Task.Delay(100);
                            LoadConfigurationForSteps(pagenumber);
                        }
                        else
                        {
                            await Task.Delay(100);
                            // Skipping straight to endPage means pages between the last step page
                            // and the closing page are not written.
                            LoadConfigurationForSteps(endPage);
                        }


                    }
                }
            }
            catch (System.Exception e)
            {
                LogStr = LogStr + e.Message + "\n";

                LogStr = LogStr + string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(e.StackTrace) ? e.ToString() : e.StackTrace);
                SaveToFile(LogStr);
            }

        }


        /// <summary>
        /// configurations should save the all saved configurations from qx tool.
        /// </summary>
        /// <param name="pageNumber"></param>
        public void SaveConfigurations(int pageNumber)
        {
            // Starts a backup of one configuration block. The connected tool's model number,
            // feature value and ETS flag are captured first, so they travel with the pages to the
            // listener.
            opeState = OperationProgress.SAVE_CONFIGURATION;
            backupMetaData = new();
            ConfigurationDictionary = new();

            backupMetaData.ToolModelNumber = page20.FactorySetModelNumber;
            backupMetaData.ETSQxFeatures = page0.QXFeatures.ToString();

            // The ETS flag is stored as the string "1" or "0", the same form LoadConfiguration
            // compares against.
            backupMetaData.IsETSEnabled = ToolInfo.ETSQXEnabled == true ? "1" : "0";


            ConfigurationDictionary = new();

            // This pack asks for TOOL_MEMORYMAP_PAGE pages starting at pageNumber.
            // SaveConfigurationResponse collects the replies until that many distinct pages are
            // stored.
            byte[] pack = CommandGenerator.Pack(toolId, pageNumber, TOOL_MEMORYMAP_PAGE);
            ProcessMessage(pack);
        }

        /// <summary>
        /// Sends the same multi-page read as SaveConfigurations but leaves opeState and
        /// ConfigurationDictionary unchanged, so the replies go to whatever operation is current.
        /// </summary>
        public void GetMultiStepsData(int PageNumber)
        {
            byte[] pack = CommandGenerator.Pack(toolId, PageNumber, TOOL_MEMORYMAP_PAGE);
            ProcessMessage(pack);
        }

        public void SaveToolLogs()
        {
            // The state must be set before GetAllPages, because that method checks it to build a
            // log read pack and to catch the case of zero logs.
            opeState = OperationProgress.SAVE_TOOL_LOGS;
            ToolLogsDictionary = new();

            // The log line is added after the request is sent, so it appears after GetAllPages'
            // own request entry.
            GetAllPages(memorymap.CycleLogDataStartPage);
            LogStr = LogStr + "Save Tool Logs Start Page: " + memorymap.CycleLogDataStartPage.ToString() + "\n";
        }
        /// <summary>
        /// Latest protocol only increments by 1 
        ///  packs requests would be made for pages store all QX tool logs.
        /// </summary>
        /// <param name="cmd"></param>
        private async void SaveToolLogsResponse(Command cmd)
        {
            try
            {
                LogStr = LogStr + "=========Save Tool Logs Response=========\n";
                // When bit 0 of the rollover flag is set, the log buffer has wrapped and the
                // maximum count is read. Otherwise the running reference is read. For example, a
                // rollover of 0 and a reference of 25 gives 25 pages.
                int NumberOfPages =  (int)(((page0.CycleLogRollOver & 1) == 1) ? TOOL_MAX_CYCLE_LOGS : page0.CycleLogRef);
                LogStr = LogStr + "NumberOfPages: " + NumberOfPages.ToString() + "\n";

                if (cmd != null)
                {
                    int pagenumber = cmd.PageNumber;
                    _listener.OnResponse(KEY_READ_CYCLE_LOGS + pagenumber.ToString());

                    string key_page = Constants.KEY_PAGE + pagenumber.ToString();
                    string data = Util.ByteArrayToHexString(cmd.Payload);

                    // TryAdd keeps the first payload seen for a page, so a repeated reply does not
                    // overwrite it.
                    ToolLogsDictionary.TryAdd(key_page, data);

                    LogStr = LogStr + "Page Number: " + cmd.PageNumber.ToString() + "\n";
                    LogStr = LogStr + "Page Payload: " + Util.ByteArrayToHexString(cmd.Payload) + "\n";

                    // The end is measured from TOOL_CYCLE_LOGS_START_PAGE, not from
                    // memorymap.CycleLogDataStartPage, which was used to start. With 25 pages, the
                    // reply for start+25 ends the read.
                    if (pagenumber == TOOL_CYCLE_LOGS_START_PAGE + NumberOfPages)
                    {
                        LogStr = LogStr + "== Page Number Stopped: " + (pagenumber).ToString() + " == \n";
                        // The reply for the page just past the count is not a log page. It is
                        // removed before the dictionary goes to the listener, leaving pages start
                        // to start+24 in the 25-page example.
                        ToolLogsDictionary.TryRemove(key_page, out _);
                        _listener.SaveToolCycleLogs(ToolLogsDictionary);
                        _listener.OnResponse(KEY_SUCCESS_CYCLE_LOGS);
                        opeState = OperationProgress.NONE;
                    }
                    else
                    {
                        // Each next page is requested only after TOOL_COMMUNICATION_DELAY, so
                        // requests go out one at a time, in order.
                        await Task.Delay(TOOL_COMMUNICATION_DELAY);
                        pagenumber = pagenumber + 1;
                        GetAllPages(pagenumber);
                    }

                    // The whole accumulated LogStr is written out after every page, so the file
                    // always reflects the latest reply.
                    SaveToFile(LogStr);
                }
            }

            catch (System.Exception e)
            {
                opeState = OperationProgress.NONE;

                LogStr = LogStr + string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(e.StackTrace) ? e.ToString() : e.StackTrace);
                SaveToFile(LogStr);
            }


        }

        /// <summary>
        /// after receiving save Configuration from qx tool, 
        ///  packs should request the next page.
        /// </summary>
        /// <param name="cmd"></param>
        private void SaveConfigurationResponse(Command cmd)
        {
            try
            {

                LogStr = LogStr + "Save Configuration Pages Response\n";

                if (cmd != null)
                {
                    int pagenumber = cmd.PageNumber;
                    string key_page = Constants.KEY_PAGE + pagenumber.ToString();
                    string data = Util.ByteArrayToHexString(cmd.Payload);

                    // A page that arrives twice is stored once. The next page is still requested
                    // below, and only distinct pages count toward completion.
                    if (!ConfigurationDictionary.ContainsKey(key_page))
                    {
                        ConfigurationDictionary.Add(key_page, data);
                    }

                    LogStr = LogStr + "Page Number: " + cmd.PageNumber.ToString() + "\n";
                    LogStr = LogStr + "Page Payload: " + Util.ByteArrayToHexString(cmd.Payload) + "\n";



                    // The backup is complete once exactly TOOL_MEMORYMAP_PAGE distinct pages are
                    // stored. The listener then receives the metadata captured in
                    // SaveConfigurations together with the pages.
                    if (ConfigurationDictionary.Keys.Count == TOOL_MEMORYMAP_PAGE)
                    {
                        if (backupMetaData != null)
                        {
                            LogStr = LogStr + "Tool Model Number: " + backupMetaData.ToolModelNumber + "\n";
                            LogStr = LogStr + "QX Feature: " + backupMetaData.ETSQxFeatures + "\n";
                        }

                        _listener.SaveConfiguration(backupMetaData, ConfigurationDictionary);
                        opeState = OperationProgress.NONE;

                        SaveToFile(LogStr);
                    }
                    else
                    {
                        // While opeState is SAVE_CONFIGURATION, GetAllPages sends a single-page
                        // read. Unlike log reads, there is no delay between requests here.
                        pagenumber++;
                        GetAllPages(pagenumber);
                    }
                }
            }
            catch (System.Exception e)
            {
                opeState = OperationProgress.NONE;

                LogStr = LogStr + string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(e.StackTrace) ? e.ToString() : e.StackTrace);
                SaveToFile(LogStr);
            }

        }

        /// <summary>
        /// its a common method to get pack with page number.
        /// </summary>
        /// <param name="PageNumber"></param> 
        private void GetAllPages(int PageNumber)
        {
            try
            {
                // RequestedPageNumber records the last page asked for, for use by other parts of
                // CommunicationManager.
                RequestedPageNumber = PageNumber;

                LogStr = LogStr + "Requested Page Number: " + RequestedPageNumber.ToString() + "\n";


                // The listener receives the bare page number as its progress message.
                _listener.OnResponse(RequestedPageNumber.ToString());

                byte[] pack;

                // For log reads the pack carries the total page count. A count of zero shows a
                // toast, sends nothing and ends the operation.
                if (opeState == OperationProgress.SAVE_TOOL_LOGS)
                {
                    int NumberOfPages = (int)(((page0.CycleLogRollOver & 1) == 1) ? TOOL_MAX_CYCLE_LOGS : page0.CycleLogRef);
                    pack = CommandGenerator.Pack(toolId, PageNumber, NumberOfPages);
                    if (NumberOfPages == 0)
                    {
                        CustomAlertDialog.DismissDialog();
                        Toast.MakeText(this, "No Tool Logs Found", ToastLength.Long).Show();
                        opeState = OperationProgress.NONE;
                    }
                    else
                    {
                        ProcessMessage(pack);
                    }
                }
                else
                {
                    // Every state other than SAVE_TOOL_LOGS reads exactly one page per request.
                    pack = CommandGenerator.GetSinglePagePack(toolId, PageNumber);
                    ProcessMessage(pack);
                }

                // The page read is recorded in the Android log at error level under TAG.
                Android.Util.Log.Error(TAG, "Read Page Number: " + PageNumber.ToString());
            }
            catch(System.Exception ex)
            {
                
            }
        }

        #region Restore

        /// <summary>
        /// Restore to master qx tool
        /// </summary>
        /// <param name="metaInfo"></param>
        /// <param name="restoreDataDictionary"></param>
        public void Restore(ToolMetaData metaInfo, Dictionary<string, string> restoreDataDictionary, bool IsUserAllowed)
        {
            try
            {
                // The RESTORE state is set even when a check below stops the restore. None of the
                // early returns in this method reset it.
                opeState = OperationProgress.RESTORE;
                // The model-number result starts as FAIL. If either model number is empty, the
                // restore is rejected through ValidateRestoreByToolModelNumber.
                MileLia.BusinessLogic.CloningManager.RestoreValidations ModelNumberValidations = MileLia.BusinessLogic.CloningManager.RestoreValidations.FAIL;

                LogStr = LogStr + "==============RESTORE===============\n";

                LogStr = LogStr + "Connected Tool Model Number: " + page20.FactorySetModelNumber + " Backup Tool Model Number: " + metaInfo.CompleteToolModelNumber
                               + "\n";
                LogStr = LogStr + "Connected Tool Max Torque: " + page0.ToolMaxTorque.ToString() + " Backup Tool Max Torque: " + metaInfo.ToolMaxTorque + "\n";
                LogStr = LogStr + "Connected Tool MacID: " + page3.ToolLocalMacAddress + " Backup Tool MacID: " + metaInfo.ToolMacID + "\n";
                LogStr = LogStr + "Connected RFSoftware Version: " + page0.RfSoftwareVersion + " Backup RfSoftware Version: " + metaInfo.RfSoftwareVersion + "\n";


                // CompleteToolModelNumber is checked here, while the MAC and Wi-Fi checks below
                // use metaInfo.ToolModelNumber.
                if (!string.IsNullOrEmpty(metaInfo.CompleteToolModelNumber) && !string.IsNullOrEmpty(page20.FactorySetModelNumber))
                {
                    ModelNumberValidations = MileLia.BusinessLogic.CloningManager.ValidateToolModelNumber(metaInfo.CompleteToolModelNumber, page20.FactorySetModelNumber);
                }





                #region Handling another tool's model number
                // Only a FAIL result stops the restore here, after the listener has been told. Any
                // other result continues to the MAC check.
                if (ValidateRestoreByToolModelNumber(ModelNumberValidations))
                    return;

                #endregion

                #region MAC ID
                // When the user has allowed it, the MAC check is skipped and counted as WRITE_ALL,
                // so a backup from another tool can be restored.
                if (IsUserAllowed)
                {
                    MacAddressValidations = MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL;
                }
                else
                {
                    // If any of these strings is empty, MacAddressValidations keeps whatever value
                    // the field already held, possibly from an earlier restore. The same holds for
                    // the Wi-Fi, torque, RF, feature and display results below.
                    if (!string.IsNullOrEmpty(metaInfo.ToolModelNumber) && !string.IsNullOrEmpty(metaInfo.ToolMacID) && !string.IsNullOrEmpty(page3.ToolLocalMacAddress))
                    {
                        MacAddressValidations = MileLia.BusinessLogic.CloningManager.ValidateMacAddress(metaInfo.ToolModelNumber, metaInfo.ToolMacID, page3.ToolLocalMacAddress);

                    }

                    // Only FAIL stops the restore here. NONE passes this switch, but the final
                    // all-WRITE_ALL check below still prevents any write.
                    switch (MacAddressValidations)
                    {
                        case MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL:
                            break;
                        case MileLia.BusinessLogic.CloningManager.RestoreValidations.NONE:
                            break;
                        case MileLia.BusinessLogic.CloningManager.RestoreValidations.FAIL:
                            _listener.RestoreValidationListenerHandler(Constants.KEY_NOTIFY_RESTORE_SAME_TOOL, false);
                            return;
                    }

                }
                #endregion

                #region Default Wifi
                // The connected model number is cut to its first three characters. A model number
                // shorter than three characters throws, and the catch below handles it.
                if (!string.IsNullOrEmpty(metaInfo.ToolModelNumber) && !string.IsNullOrEmpty(page20.FactorySetModelNumber.Substring(0, 3)))
                {
                    WifiSettingValidations = MileLia.BusinessLogic.CloningManager.ValidateWifiSettings(metaInfo.ToolModelNumber, page20.FactorySetModelNumber.Substring(0, 3));

                }
                #endregion

                #region Torque
                float SavedmaxTorque = 0.0f;
                if (!string.IsNullOrEmpty(metaInfo.ToolMaxTorque))
                {
                    // The saved torque is parsed with the invariant culture, so "12.5" reads the
                    // same whatever the device's locale. Text that is not a number throws.
                    SavedmaxTorque = float.Parse(metaInfo.ToolMaxTorque, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    MaxTorqueValidations = MileLia.BusinessLogic.CloningManager.ValidateToolMaxTorque(SavedmaxTorque, page0.ToolMaxTorque);
                }


                // A FAIL here stops the restore with the message for a backup torque higher than
                // the connected tool allows.
                switch (MaxTorqueValidations)
                {
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL:
                        break;
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.FAIL:
                        _listener.RestoreValidationListenerHandler(Constants.KEY_UNABLE_TO_RESTORE_MAX_TORQUE_HIGHER, false);
                        return;
                }
                #endregion

                #region RF Software version
                if (!string.IsNullOrEmpty(metaInfo.RfSoftwareVersion) && !string.IsNullOrEmpty(page0.RfSoftwareVersion))
                {
                    RfswValidations = MileLia.BusinessLogic.CloningManager.ValidateRfsw(metaInfo.RfSoftwareVersion, page0.RfSoftwareVersion);

                }

                // A difference in RF software only notifies the listener about moving the transmit
                // power up or down, and the restore continues. RestoreToQxTool applies the actual
                // change to byte 11 of the wireless page.
                switch (RfswValidations)
                {
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.TX_POWER_INCREMNT:
                        _listener.RestoreValidationListenerHandler(Constants.KEY_COPY_RADIO_CEL, false);
                        break;
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.TX_POWER_DECREMNT:
                        _listener.RestoreValidationListenerHandler(Constants.KEY_COPY_CEL_TO_RADIO, false);
                        break;
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL:
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.SKIP_WIFI_PAGE:
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.FAIL:
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.NONE:
                        break;
                }
                #endregion

                #region QxFeature
                if (metaInfo != null)
                {
                    // The feature check is delegated to CloningManager, and only its FAIL result
                    // stops the restore below.
                    ETSQxfeaturesValidation = MileLia.BusinessLogic.CloningManager.ValidateQXFEature(metaInfo.ETSQxFeatures, page0.QXFeatures.ToString());
                }

                switch (ETSQxfeaturesValidation)
                {
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL:
                        break;
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.FAIL:
                        _listener.RestoreValidationListenerHandler(Constants.KEY_UNABLE_TO_RESTORE, false);
                        return;
                }
                #endregion

                #region DisplayVersionValidation
                if (metaInfo != null)
                {
                    // The display software versions are compared the same way. A FAIL ends the
                    // restore with the general message that it cannot be done.
                    DisplayFeatureValidation = MileLia.BusinessLogic.CloningManager.ValidateDisplayofTool(metaInfo.DisplaySoftwareVersion, page0.DisplaySoftwareVersion);
                }


                switch (DisplayFeatureValidation)
                {
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL:
                        break;
                    case MileLia.BusinessLogic.CloningManager.RestoreValidations.FAIL:
                        _listener.RestoreValidationListenerHandler(Constants.KEY_UNABLE_TO_RESTORE, false);
                        return;
                }


                #endregion


                // The display result is not written to this log, although it is part of the final
                // check.
                LogStr = LogStr + "ToolModelNumberValidations: " + ModelNumberValidations.ToString() + "\n";
                LogStr = LogStr + "MacAddressValidations: " + MacAddressValidations.ToString() + "\n";
                LogStr = LogStr + "MaxTorqueValidations: " + MaxTorqueValidations.ToString() + "\n";
                LogStr = LogStr + "WifiSettingValidations: " + WifiSettingValidations.ToString() + "\n";
                LogStr = LogStr + "ETSQXFeatures: " + ETSQxfeaturesValidation.ToString() + "\n";


                // Writing starts only when every listed check is exactly WRITE_ALL. Any other
                // combination only logs.
                if ((ModelNumberValidations == MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL) &&
                    (MacAddressValidations == MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL) &&
                    (MaxTorqueValidations == MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL) &&
                    (ETSQxfeaturesValidation == MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL) &&
                    (DisplayFeatureValidation == MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL))
                {
                    // The Wi-Fi result is not part of the gate above. It only chooses the first
                    // page to write: SKIP_WIFI_PAGE starts at general settings, WRITE_ALL starts
                    // at the wireless page, and any other value writes nothing.
                    int pagenumber = TOOL_WIRELESS_PAGE;

                    if (WifiSettingValidations == MileLia.BusinessLogic.CloningManager.RestoreValidations.SKIP_WIFI_PAGE)
                    {
                        pagenumber = TOOL_GENERAL_SETTINGS_PAGE;
                        restoreDictionary = new();
                        // restoreDictionary refers to the caller's dictionary. Changes the caller
                        // makes afterwards are visible to later RestoreToQxTool calls.
                        restoreDictionary = restoreDataDictionary;
                        RestoreToQxTool(pagenumber);
                    }
                    else if (WifiSettingValidations == MileLia.BusinessLogic.CloningManager.RestoreValidations.WRITE_ALL)
                    {
                        restoreDictionary = new();
                        restoreDictionary = restoreDataDictionary;
                        RestoreToQxTool(pagenumber);
                    }

                }
                else
                {
                    LogStr = LogStr + "ELSE  \n";
                }
                // LogStr is flushed on every path that gets past the validations, including the
                // one that writes nothing.
                SaveToFile(LogStr);
            }
            catch (System.Exception e)
            {

                // Exceptions are logged only when LOG_DEBUG is set. Otherwise they are dropped,
                // and the listener gets no result.
                if (Constants.LOG_DEBUG)
                {
                    LogStr = LogStr + "Restore Exception: " + e.Message + "\n";

                    LogStr = LogStr + string.Format("Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n", DateTime.Now, string.IsNullOrEmpty(e.StackTrace) ? e.ToString() : e.StackTrace);
                    SaveToFile(LogStr);
                }
            }

        }

        /// <summary>
        /// Returns true, after notifying the listener, only for a FAIL result. Restore uses this as
        /// its cue to return.
        /// </summary>
        private bool ValidateRestoreByToolModelNumber(MileLia.BusinessLogic.CloningManager.RestoreValidations ToolModelNumberValidations)
        {
            switch (ToolModelNumberValidations)
            {
                case MileLia.BusinessLogic.CloningManager.RestoreValidations.FAIL:
                    _listener.RestoreValidationListenerHandler(Constants.KEY_UNABLE_TO_RESTORE, false);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Writes one page from restoreDictionary to the tool. Some pages are changed first so that
        /// the restored tool keeps its own identity values. A page missing from the backup sends
        /// nothing and only logs.
        /// </summary>
        private void RestoreToQxTool(int pagenumber)
        {
            LogStr = LogStr + "Restore To Qx Tool Page Number: " + pagenumber.ToString() + "\n";
            if (restoreDictionary != null)
            {
                // The page numbers 0xBF and 0xC8 are both redirected to page 2200 before the
                // lookup.
                if (pagenumber == 0xBF || pagenumber == 0xC8)
                {
                    pagenumber = 2200;
                }

                if (restoreDictionary.ContainsKey(KEY_PAGE + pagenumber.ToString()))
                {
                    LogStr = LogStr + "Contains Key: " + restoreDictionary.ContainsKey(KEY_PAGE + pagenumber.ToString()).ToString() + "\n";


                    string dataToSave = restoreDictionary[KEY_PAGE + pagenumber.ToString()];

                    LogStr = LogStr + "Value: " + dataToSave + "\n";


                    if (pagenumber == TOOL_WIRELESS_PAGE)
                    {
                        // The backup page is changed in place before sending.
                        byte[] read_data = Util.StringToByteArray(dataToSave);
                        byte[] macID = new byte[8];
                        // The first 8 bytes of the wireless page are overwritten with the
                        // connected tool's own MAC, so the backup's MAC is never written. The
                        // macID array is used only for its length, and the connected MAC must
                        // convert to at least 8 bytes.
                        Array.Copy(Util.StringToByteArray(page3.ToolLocalMacAddress), 0, read_data, 0, macID.Length);

                        if (RfswValidations == MileLia.BusinessLogic.CloningManager.RestoreValidations.TX_POWER_DECREMNT ||
                            RfswValidations == MileLia.BusinessLogic.CloningManager.RestoreValidations.TX_POWER_INCREMNT)
                        {

                            // Byte 11 is read as an unsigned value from 0 to 255. It changes only
                            // when the RF check asked for a power change.
                            int rfValue = Convert.ToInt16(read_data[11]);

                            if (RfswValidations == MileLia.BusinessLogic.CloningManager.RestoreValidations.TX_POWER_INCREMNT)
                            {
                                rfValue++;

                                // Incrementing is capped at 4. For example, a stored 4 stays 4,
                                // and a stored 2 becomes 3.
                                if (rfValue > 4)
                                {
                                    rfValue = 4;
                                }
                            }
                            else if (RfswValidations == MileLia.BusinessLogic.CloningManager.RestoreValidations.TX_POWER_DECREMNT)
                            {
                                rfValue--;

                                // Decrementing stops at -1. For example, a stored 0 becomes -1,
                                // which is written below as the byte 0xFF.
                                if (rfValue < -1)
                                {
                                    rfValue = -1;
                                }

                            }

                            // Only the low byte of rfValue is stored, so -1 is written as 255.
                            Array.Copy(new byte[] { (byte)rfValue }, 0, read_data, 11, 1);
                        }


                        byte[] new_pack = CommandGenerator.SetPack(toolId, pagenumber, read_data);
                        ProcessMessage(new_pack);

                    }
                    else if (pagenumber == TOOL_GENERAL_SETTINGS_PAGE)
                    {
                        byte[] read_data = Util.StringToByteArray(dataToSave);
                        byte[] TempValue = new byte[2];


                        // The connected tool's passcode replaces the first two bytes of the page,
                        // so a restore does not change the tool's passcode. The bytes are reversed
                        // before copying, so the last two bytes of the converted string land in
                        // bytes 0 and 1, in swapped order.
                        byte[] PasscodeToRestore = Util.StringToByteArray(ConnectedToolPassCode);                     
                        // SetETSModeUI is called before the passcode is copied in, so it receives
                        // the page as the backup stored it.
                        SetETSModeUI(read_data);
                        Array.Reverse(PasscodeToRestore);
                        Array.Copy(PasscodeToRestore, 0, read_data, 0, TempValue.Length);
                        byte[] new_pack = CommandGenerator.SetPack(toolId, pagenumber, read_data);
                        ProcessMessage(new_pack);
                        // toolId takes bytes 15 to 18 of the restored page only after the pack has
                        // been built and sent. This page therefore goes out under the old id, and
                        // later packs use the restored one.
                        Array.Copy(read_data, 15, toolId, 0, 4);
                    }
                    else
                    {
                        byte[] read_data = Util.StringToByteArray(dataToSave);
                        byte[] new_pack = CommandGenerator.SetPack(toolId, pagenumber, read_data);
                        ProcessMessage(new_pack);
                    }

                }
                else
                {
                    // A missing page stops the sequence at this point, and the log entry is made
                    // only under LOG_DEBUG.
                    if (Constants.LOG_DEBUG)
                    {
                        LogStr = LogStr + "Data unavailable for this " + pagenumber.ToString() + "\n";
                    }
                }
            }
            else
            {
                if (Constants.LOG_DEBUG)
                {
                    LogStr = LogStr + "Data unavailable for this" + "\n";
                }
            }
        }
        #endregion Restore
        #endregion Information


    }
}
