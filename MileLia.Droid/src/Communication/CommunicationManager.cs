/*
 * Runs an Android service that talks to a connected tool over a USB serial link, reading numbered
 * pages from it and writing pages and commands back. Init starts a looper thread for the message
 * handler, opens the port at 115200 baud with 8 data bits, no parity and one stop bit, and sends
 * every received chunk to ParseResponseAsync. It then requests page 0 through GetToolId. Most
 * public methods follow one pattern: set opeState to name the operation, reset the dictionary that
 * will collect results, then either call GetAllPages with a page number or build a command with
 * CommandGenerator and hand it to ProcessMessage. The settings setters edit one field in a cached
 * copy of a page, write the whole page back, and often re-read it. Firmware uploads either store
 * the image for later page writes (display) or push 64-byte pages from a background task on fixed
 * delays (MCE).
 */
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Android.Util;
using Hoho.Android.UsbSerial.Driver;
using Hoho.Android.UsbSerial.Extensions;
using Java.Lang;
using Java.Util;
using Java.Util.Concurrent;
using Newtonsoft.Json;
using MileLia.BusinessLogic;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Interface;
using MileLia.Model;
using MileLia.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static MileLia.BusinessLogic.CloningManager;
using String = System.String;
using Thread = System.Threading.Thread;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.Communication
{
    [Service(Name = "com.example.insightconnect.CommunicationManager", Enabled = true)]
    public partial class CommunicationManager : Service,ICommunicator
    {
        private const int READ_WAIT_MILLIS = 200;
        private int i;
        private const int WRITE_WAIT_MILLIS = 200;
        /// <summary>
        /// Applied to the SerialInputOutputManager in Init together with StopBits.One and
        /// Parity.None.
        /// </summary>
        private const int BAUD_RATE = 115200;
        private const int DATA_BITS = 8;
        public static int Firmware = 0;
        public override void OnCreate()
        {
            base.OnCreate();
        }
        public IBinder Binder { get; private set; }

        /// <summary>
        /// Each bind creates a new CommunicationManagerBinder wrapping this service and keeps it in
        /// Binder, replacing any earlier one.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            Binder = new CommunicationManagerBinder(this);
            return Binder;
        }

        /// <summary>
        /// UploadMCESoftware calls it for percentages and messages with no check, so it has to be
        /// assigned before an MCE upload starts.
        /// </summary>
        private IProgressBarStatus _progressListener;
        private IProgressDismissBarStatus _dismissProgressBar;

        /// <summary>
        /// _listener receives OnResponse and OnError calls from reads, uploads and Init's serial
        /// error handler, all without a null check, so set it before Init.
        /// </summary>
        public void SetListener(INotifyListener listenr)
        {
            _listener = listenr;
        }

        public void DismissProgress(IProgressDismissBarStatus listenr)
        {
            _dismissProgressBar = listenr;
        }
        public void NotifyUserWarning(IUpdateWarningListener listener)
        {
            _warningListner = listener;
        }
        public void NotifyEOR(IEORListener listener)
        {
            _eorListener = listener;
        }

        private int Curr_Step = 0;
        private Constants.FirmwareTypes firmwareType;
        private const int TOOL_CURRENTSTATUS_PAGE = 0;
        private const int TOOL_TRANSIENT_PAGE = 3;
        /// <summary>
        /// Besides naming pages, TOOL_MEMORYMAP_PAGE (10) and TOOL_FACTORYSETTINGS_PAGE (20) are
        /// used as byte offsets by ASCValue, SetbufferCountValue, SetWirelessModeValue and
        /// SetRFChannelValue, so changing them also moves those fields.
        /// </summary>
        private const int TOOL_MEMORYMAP_PAGE = 10;
        private const int TOOL_FACTORYSETTINGS_PAGE = 20;
        private const int TOOL_FACTORY_SETTINGSB_PAGE = 21;
        private const int TOOL_FACTORY_CALIBRATION_SETTINGS_PAGE = 30;
        private const int TOOL_USER_CALIBRATION_SETTINGS_PAGE = 40;
        private const int TOOL_WIRELESS_PAGE = 50;
        private const int TOOL_CURRENTCONFIGURATION_PAGE = 5;
        private const int TOOL_GENERAL_SETTINGS_PAGE = 60;
        /// <summary>
        /// GetActiveConfigAllPages sets lastPageNumber to this minus one (2419) when the display
        /// version contains "100.", and to TOOL_CONFIGURATION_LAST_CONFIG_PAGE (179) otherwise.
        /// </summary>
        private const int TOOL_CONFIGURATION_END_PAGE = 2420;
        private const int TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS = 100;
        private const int TOOL_CONFIGURATION_ONE_STEP_ONE = 101;
        private const int TOOL_CONFIGURATION_ONE_STEP_TWO = 102;
        private const int TOOL_CONFIGURATION_ONE_LAST_PAGE = 109;
        private const int TOOL_CONFIGURATION_LAST_CONFIG_PAGE = 179;
        private const int TOOL_CYCLE_LOGS_START_PAGE = 1000;
        private const int TOOL_MAX_CYCLE_LOGS = 1200;
        private int lastPageNumber = 0;
        private byte[] MCEFirmwareVersion;
        private byte[] MCEFirmwareCheckSum;
        private byte[,] FlashImageData;
        /// <summary>
        /// Milliseconds waited after each 64-byte MCE page is sent, since those sends do not wait
        /// for a reply.
        /// </summary>
        private const int TOOL_COMMUNICATION_DELAY = 80;
        private byte[] DisplayFirmwareVersion;
        EORModel page6 = null;
        private SerialInputOutputManager serialIoManager;
        private UsbManager usbManager;
        private UsbSerialPort serialPort;

        private INotifyListener _listener;
        //PAGE0 VALUE TO COMPARE
        private bool ETSCurrentStatus = false;
        private bool HeadLightCurrStatus = false;
        private bool KeypadLockCurrStatus = false;
        private bool InterlockCurrStatus = false;
        private bool WirelessRetryCurrStatus = false;
        private bool SmartSocketCurrStatus = false;
        private bool WirelessModeCurrStatus = false;
        private bool EORBufferingCurrStatus = false;
        private bool InvertLEDCurrStatus = false;
        private bool SimplifiedToolDisplayCurrStatus = false;

        private bool EORRetryCurrStatus = false;

        private IUpdateWarningListener _warningListner;

        /// <summary>
        /// Created on the looper thread started in Init, not on the caller's thread; the serial
        /// error handler clears it and stops that thread, so only a new Init creates it again.
        /// </summary>
        private CommunicationManager.MesssageProcessHandler mMessageProcessor;
        private IEORListener _eorListener;
        /// <summary>
        /// Names the operation the next reply belongs to; request methods set it before sending,
        /// and methods such as GeneralSettings and TransientPage keep whatever the previous call
        /// set.
        /// </summary>
        private OperationProgress opeState = OperationProgress.NONE;

        private Dictionary<string, string> backupDictionary;
        private Dictionary<string, string> restoreDictionary;

        private ToolInformation ToolInfo;

        /// <summary>
        /// Backup reads page0, page3 and page20 directly, so these must already hold parsed pages
        /// before it runs.
        /// </summary>
        private ToolCurrentStatusPage page0;
        private ToolTransientData page3;
        private FactorySettingsA page20;
        private FactorySettingsB page21;
        private MemoryMap memorymap;
        private ToolMetaData backupMetaData;
        ToolTransientData page50;

        EORModel EORData;
        /// <summary>
        /// Set by UploadDisplaySoftware: the image rows, the page count, the next page number
        /// (starting at 3001) and the checksum.
        /// </summary>
        byte[,] FLASH_IMG_DATA;
        int FLASH_PAGE_NUMBER, FLASH_NUMBEROF_PAGES;
        byte[] DISPLAYCHECKSUM;
        string SelectedParameter;

        private ToolMetaData ConnectedToolMetaData;
        private Dictionary<string, string> ToolConfigDictionary;
        private Dictionary<string, string> MoreStepsToolConfiguration;
        private Dictionary<string, string> ConfigurationDictionary;
        private Dictionary<string, string> LoadConfigurationDictionary;
        private Dictionary<string, string> TempToolConfigDictionary;
        private Dictionary<string, string> MoreConfigCurrentDictionary;
        /// <summary>
        /// Unlike the other dictionaries, which operations recreate, this one is created once with
        /// the service and is a concurrent type.
        /// </summary>
        private ConcurrentDictionary<string, string> ToolLogsDictionary = new ConcurrentDictionary<string, string>();

        private ConfigurationDataUpdate configData;
        int DisplayUnit = 0, NumberSteps = 0, StepsProgrammedInConfig1 = 0, StepsProgrammedInConfig = 0, StepsProgrammedInLoadConfig = 0,PreviousDisplayUnit = 0;
        private int PreviousrattleMode = 0;
        bool FetchToolPasscodeBool = false;
        bool WirelessEnabledFlag = false;
        RestoreValidations RfswValidations, WifiSettingValidations, MaxTorqueValidations, MacAddressValidations, ETSQxfeaturesValidation, DisplayFeatureValidation;
        int RequestedPageNumber = 0, NumberOfTrails = 0;

        /// <summary>
        /// Runs the Looper that mMessageProcessor is bound to; Looper.Loop blocks, so the thread
        /// lives until it is interrupted or its looper quits.
        /// </summary>
        Thread thread;

        /// <summary>
        /// Being async void, Init returns to its caller at the first await, so the page 0 request
        /// in GetToolId goes out about 50 ms after Init has returned, and the caller cannot await
        /// it or see its exceptions.
        /// </summary>
        public async void Init(UsbSerialPort port)
        {
            LogStr += "INSIDE INIT\n";

            try
            {
                // Looper.Prepare must run on this thread before the handler is built so the
                // handler attaches to this thread's queue; mMessageProcessor is assigned on this
                // thread, not on the caller's.
                thread = new Thread(() =>
                {
                    Looper.Prepare();
                    mMessageProcessor = new MesssageProcessHandler(this);
                    Log.Error(TAG, "Create Message Processor");
                    Looper.Loop();
                });
                thread.Start();

                LogStr += "INSIDE INIT 2\n";

                // Open needs the UsbManager, so it is fetched before the port is opened.
                usbManager = GetSystemService(Context.UsbService) as UsbManager;

                serialPort = port;

                serialIoManager = new SerialInputOutputManager(serialPort)
                {
                    BaudRate = BAUD_RATE,
                    DataBits = DATA_BITS,
                    StopBits = StopBits.One,
                    Parity = Parity.None
                };

                LogStr += "INSIDE INIT 3\n";

                // The async lambda runs as an async void handler, so the serial manager does not
                // wait for one chunk to be parsed before raising the next event.
                serialIoManager.DataReceived += async (sender, e) =>
                {
                    await ParseResponseAsync(e.Data);
                };
                // On a serial error the listener gets the current opeState name, pending handler
                // messages are dropped, and the looper thread is interrupted and released;
                // mMessageProcessor is left null afterwards.
                serialIoManager.ErrorReceived += (sender, e) =>
                {
                    System.Exception exception = (System.Exception)e.ExceptionObject;
                    _listener.OnError(opeState.ToString());
                    LogStr = LogStr + "Error Received: " + exception.Message + "\n";
                    Android.Util.Log.Error(TAG, "Error Received" + exception.Message);
                    mMessageProcessor.RemoveCallbacksAndMessages(null);
                    mMessageProcessor = null;
                    thread.Interrupt();
                    thread = null;
                };

                try
                {
                    LogStr = LogStr + "Check Serial IO Manager Status: " + serialIoManager.IsOpen + "\n";
                    // An already-open manager is closed first so a repeated Init reopens the port
                    // instead of failing on a port that is open.
                    if (serialIoManager.IsOpen)
                    {
                        serialIoManager.Close();
                    }
                    serialIoManager.Open(usbManager, 4096);
                }
                catch (Java.IO.IOException e)
                {
                    // If opening fails, Init logs and returns without sending the tool id request,
                    // so no page is ever read.
                    LogStr = LogStr + "Error Received: " + e.Message + "\n";
                    return;
                }
                // A fresh 4-byte toolId is made before the first request; every CommandGenerator
                // call in this class takes it as its first argument.
                toolId = new byte[4];
                // Waits 50 ms so the port can settle before the first page request.
                var p = Task.Delay(50);
                await p;
                GetToolId();
            }
            catch (Java.IO.IOException e)
            {
                // Other I/O failures are only logged, and only when LOG_DEBUG is set.
                if (Constants.LOG_DEBUG)
                {
                    Android.Util.Log.Error(TAG, "Error opening device: " + e.Message);
                    LogStr = LogStr + "Error Received: " + e.Message + "\n";
                }
            }
        }

        #region Tool Communication
        /// <summary>
        /// GetToolId() description: to get the tool id from the connected tool
        /// </summary>
        public void GetToolId()
        {
            // GetToolUsageData requests the same page 0 but sets TOOL_CURRENTSTATUS, so opeState
            // is the only thing that tells the two replies apart.
            opeState = OperationProgress.NONE;
            // ToolInfo and ConnectedToolMetaData are recreated before the request goes out, so
            // data from a previously connected tool is dropped and the reply fills the new ones.
            ToolInfo = new ToolInformation();
            ConnectedToolMetaData = new ToolMetaData();
            GetAllPages(TOOL_CURRENTSTATUS_PAGE);
        }

 
        /// <summary>
        /// Copies identity values from the cached pages into backupMetaData and then starts the
        /// page reads at the wireless page 50. The model number is taken whole and also cut to its
        /// first three characters, so "ABC123" gives ToolModelNumber "ABC"; a model number shorter
        /// than three characters throws.
        /// </summary>
        public void Backup()
        {
            try
            {
                opeState = OperationProgress.BACKUP;
                backupMetaData = new ToolMetaData();
                backupMetaData.RfSoftwareVersion = page0.RfSoftwareVersion.ToString();
                backupMetaData.ToolMaxTorque = page0.ToolMaxTorque.ToString();
                backupMetaData.ToolMacID = page3.ToolLocalMacAddress;
                backupMetaData.ToolModelNumber = page20.FactorySetModelNumber.Substring(0, 3);
                backupMetaData.CompleteToolModelNumber = page20.FactorySetModelNumber;
                backupMetaData.ETSQxFeatures = page0.QXFeatures.ToString();
                backupMetaData.DisplaySoftwareVersion = page0.DisplaySoftwareVersion;
                backupMetaData.ActiveConfiguration = page0.ActiveConfig.ToString();
                System.Console.WriteLine("*********"+backupMetaData.ETSQxFeatures+"***********");
                backupDictionary = new Dictionary<string, string>();
                GetAllPages(TOOL_WIRELESS_PAGE);
            }
            catch (System.Exception ex)
            {
                // The exception is dropped, so nothing is requested, and opeState stays BACKUP
                // because it was set before the failing step.
                var msg = ex.Message;
            }
        }

        public void SetDateTime()
        {
            opeState = OperationProgress.SYNC_DATE_TIME;
            // The phone's local time at the moment of the call is converted by
            // Util.DateTimeToByteArray and sent as one command.
            byte[] DateTime = Util.DateTimeToByteArray(System.DateTime.Now);
            var data = CommandGenerator.SetDateTimeToTool(toolId, DateTime);
            ProcessMessage(data);
        }
        #endregion
        #region Tool Configuration
        /// <summary>
        /// Picks the page for the active configuration through QxToolManager and stores it in
        /// ActiveConfigCommonSettingsPage as well; when ToolInfo is null, PageNumber stays 0 and
        /// page 0 is requested instead.
        /// </summary>
        public void ToolConfiguration()
        {
            LogStr += "Tool Configuration\n";
            ToolConfigDictionary = new Dictionary<string, string>();
            lastPageNumber = 0;
            int PageNumber = 0;
            opeState = OperationProgress.TOOL_CONFIGURATION;
            if (ToolInfo != null)
            {
                ActiveConfigCommonSettingsPage = QxToolManager.GetInstance().UpdateActiveConfigurationPage(ToolInfo.ActiveToolConfiguration);
                PageNumber = QxToolManager.GetInstance().UpdateActiveConfigurationPage(ToolInfo.ActiveToolConfiguration);  //Upadte page number here
            }
            GetAllPages(PageNumber);
        }

        /// <summary>
        /// GetallConfigurations and GetCommonSettingsData send the same page 100 request into a
        /// fresh TempToolConfigDictionary and differ only in the opeState they set.
        /// </summary>
        public void GetallConfigurations()
        {
            int PageNumber = TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS;  ////Start with Page 100
            opeState = OperationProgress.ALL_CONFIGURATIONS;
            TempToolConfigDictionary = new Dictionary<string, string>();
            GetAllPages(PageNumber);
        }

        public void GetCommonSettingsData()
        {
            int PageNumber = TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS;  ////Start with Page 100
            opeState = OperationProgress.GET_COMMON_SETTINGSDATA;
            TempToolConfigDictionary = new Dictionary<string, string>();
            GetAllPages(PageNumber);
        }

        /// <summary>
        /// GetPage9ConfigurationData and GetCurrentConfigurationData both read the given page into
        /// a fresh MoreConfigCurrentDictionary and differ only in opeState.
        /// </summary>
        public void GetPage9ConfigurationData(int pageNumber) 
        {
            opeState = OperationProgress.LASTPAGE_CONFIG_DATA;
            MoreConfigCurrentDictionary = new Dictionary<string, string>();
            GetAllPages(pageNumber);
        }

        public void GetCurrentConfigurationData(int pageNumber)
        {
            opeState = OperationProgress.LATEST_CONFIG_DATA;
            MoreConfigCurrentDictionary = new Dictionary<string, string>();
            GetAllPages(pageNumber);
        }

        /// <summary>
        /// Records the given page as ActiveConfigCommonSettingsPage and resets both
        /// MoreStepsToolConfiguration and TempToolConfigDictionary before reading.
        /// </summary>
        public void EditToolConfigurations(int pageNumber)
        {
            MoreStepsToolConfiguration = new Dictionary<string, string>();
            opeState = OperationProgress.EDIT_CONFIGURATION;
            int PageNumber = pageNumber;
            ActiveConfigCommonSettingsPage = pageNumber;
            TempToolConfigDictionary = new Dictionary<string, string>();
            GetAllPages(PageNumber);
        }

        /// <summary>
        /// Sends one read of PageNumber built with a count argument of 9 and reports "Loading :"
        /// plus the page number to the listener. Whether the display version string contains "100."
        /// picks lastPageNumber: version "100.4" gives 2419, version "3.2" gives 179. Any exception
        /// is swallowed and nothing is sent.
        /// </summary>
        private void GetActiveConfigAllPages(int PageNumber)
        {
            try
            {
                LogStr = LogStr + "Requested Page Number: " + RequestedPageNumber + "\n";
                _listener.OnResponse(RequestedPageNumber.ToString());
                // The request is built before lastPageNumber is updated, so the bytes sent do not
                // depend on the version check below.
                var bytes = CommandGenerator.Pack(toolId, PageNumber, 9);
                if (ToolInfo != null)
                {
                    ActiveConfigCommonSettingsPage = QxToolManager.GetInstance().UpdateActiveConfigurationPage(ToolInfo.ActiveToolConfiguration);
                }
                if (page0 != null)
                {
                    if (page0.DisplaySoftwareVersion.Contains("100."))
                    {
                        lastPageNumber = TOOL_CONFIGURATION_END_PAGE - 1;
                        float PrePercentCal = (float)(lastPageNumber - PageNumber) * (float)(100.0 / lastPageNumber);
                        MathF.Round(PrePercentCal, 2);
                        _listener.OnResponse(Constants.LOADING + "Loading :" + PageNumber);
                    }
                    else
                    {
                        lastPageNumber = TOOL_CONFIGURATION_LAST_CONFIG_PAGE;
                        float PrePercentCal = (float)(lastPageNumber - PageNumber) * (float)(100.0 / lastPageNumber);
                        MathF.Round(PrePercentCal, 2);
                        _listener.OnResponse(Constants.LOADING + "Loading :" + PageNumber);
                    }
                }
                Log.Error(TAG, "Read Page Number: " + PageNumber);
                ProcessMessage(bytes);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Declared async but holds no await, so the read starts and the returned Task is already
        /// complete when the method returns; lastPageNumber is fixed at 8 for this operation.
        /// </summary>
        public async Task ToolConfigurationforMoreSteps(int PageNumber)
        {
            LogStr += "Tool Configuration\n";
            MoreStepsToolConfiguration = new Dictionary<string, string>();
            lastPageNumber = 8;
            opeState = OperationProgress.STEPS_UPDATE;
            GetAllPages(PageNumber);
        }

        /// <summary>
        /// Async void, so a setter that calls this returns at once; the page 60 read leaves at
        /// least 100 ms after the setter's write, under the GENERAL_SETTINGS state the setter set.
        /// </summary>
        public async void GeneralSettings()
        {
            await Task.Delay(100);
            GetAllPages(TOOL_GENERAL_SETTINGS_PAGE);
        }

        /// <summary>
        /// Does not change opeState, so the page 50 reply is handled under whatever state the
        /// caller left, such as TRANSIENT_PAGE from SetWirelessModeValue.
        /// </summary>
        public void TransientPage()
        {
            GetAllPages(TOOL_WIRELESS_PAGE);
        }
        #endregion
        #region SETTINGS_ACTIVE_CONFIGURATION

        /// <summary>
        /// Sends the active configuration choice as one command under ACTIVE_CONFIG.
        /// </summary>
        public void SetActiveConfigTool(int parameter)
        {
            opeState = OperationProgress.ACTIVE_CONFIG;
            var bytes = CommandGenerator.SetActiveConfigToTool(toolId,parameter);
            ProcessMessage(bytes);   //here to set active config in connected tool
        }
        /// <summary>
        /// Reads page 5 and keeps the current opeState.
        /// </summary>
        public void GetCurrentConfigurationDataPage()
        {
            GetAllPages(TOOL_CURRENTCONFIGURATION_PAGE);
        }
        #endregion
        public void GetToolUsageData()
        {
            opeState = OperationProgress.TOOL_CURRENTSTATUS;
            GetAllPages(TOOL_CURRENTSTATUS_PAGE);
        }
        /// <summary>
        /// Reads page 6 under TOOL_PAGE0_DATA; the page number is a literal, not one of the page
        /// constants.
        /// </summary>
        public void GetTool0Data()
        {
            opeState = OperationProgress.TOOL_PAGE0_DATA;
            GetAllPages(6);
        }
        #region SETTINGS_TOOL_USAGE
        /// <summary>
        /// Sends the reset command built from toolId alone, under FAC1RESET.
        /// </summary>
        public void RestToolUsageData()
        {
            opeState = OperationProgress.FAC1RESET;
            var bytes = CommandGenerator.ToolFAC1Reset(toolId);
            ProcessMessage(bytes);
        }
        #endregion
        #region SETTINGS_ADVANCED
        /// <summary>
        /// Writes the float's 4 bytes, in machine byte order, into FactorySettingPage at byte
        /// offset 20 (the value of TOOL_FACTORYSETTINGS_PAGE), then sends the whole buffer as page
        /// 40. FactorySettingPage must already hold a full copy of that page, and opeState is not
        /// changed here.
        /// </summary>
        public void ASCValue(float val)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            Array.Copy(bytes, 0, FactorySettingPage, TOOL_FACTORYSETTINGS_PAGE, 4);
            var data = CommandGenerator.SetPack(toolId, TOOL_USER_CALIBRATION_SETTINGS_PAGE, FactorySettingPage);
            ProcessMessage(data);
        }

        /// <summary>
        /// Same write into bytes 8 to 11; on a little-endian device 1.5f becomes 00 00 C0 3F.
        /// </summary>
        public void TRValue(float val)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            Array.Copy(bytes, 0, FactorySettingPage, 8, 4);
            var data = CommandGenerator.SetPack(toolId, TOOL_USER_CALIBRATION_SETTINGS_PAGE, FactorySettingPage);
            ProcessMessage(data);
        }

        /// <summary>
        /// Replaces byte 4 of the cached page 60 copy with 1 or 0, writes the whole page back and
        /// re-reads it through GeneralSettings; GeneralSettingsPage must be loaded first, because
        /// every other byte is sent unchanged from it.
        /// </summary>
        public void SetHeadLightValue(bool status)
        {
            if (status)
            {
                GeneralSettingsPage[4] = Convert.ToByte(1);
            }
            else
            {
                GeneralSettingsPage[4] = Convert.ToByte(0);
            }
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }

        /// <summary>
        /// Only bit 0 of byte 22 changes and the other bits are kept: 0x06 with true becomes 0x07,
        /// and 0x07 with false becomes 0x06.
        /// </summary>
        public void SetEORRetryValue(bool status)
        {
            int value;
            if (status)
            {
                value = GeneralSettingsPage[22] | (1 << 0);
            }
            else
            {
                value = GeneralSettingsPage[22] & ~(1 << 0);
            }
            GeneralSettingsPage[22] = Convert.ToByte(value);
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }

        /// <summary>
        /// The bit is inverted relative to the argument: true clears bit 0 of byte 13 (0x01 becomes
        /// 0x00) and false sets it.
        /// </summary>
        public void SetKeypadLockoutValue(bool status)
        {
            int value;
            if (status)
            {
                value = GeneralSettingsPage[13] & ~(1 << 0);
            }
            else
            {
                value = GeneralSettingsPage[13] | (1 << 0);
            }
            GeneralSettingsPage[13] = Convert.ToByte(value);
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }

        /// <summary>
        /// Sets or clears bit 0 of byte 14, keeping the other bits, then writes and re-reads page
        /// 60.
        /// </summary>
        public void SetEORValue(bool status)
        {
            int value;
            if (status)
            {
                value = GeneralSettingsPage[14] | (1 << 0);
            }
            else
            {
                value = GeneralSettingsPage[14] & ~(1 << 0);
            }
            GeneralSettingsPage[14] = Convert.ToByte(value);
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }

        /// <summary>
        /// Stores the image, page count and checksum for the later page writes and sends page 3000
        /// filled with 64 bytes of 0xFF under SET_PAGE; FLASH_PAGE_NUMBER starts at 3001, one past
        /// the page sent here.
        /// </summary>
        public void UploadDisplaySoftware(byte[,] flashImageData, int flashPageNo, byte[] checkSum, Constants.FirmwareTypes firmType)
        {
            FLASH_IMG_DATA = flashImageData;
            FLASH_NUMBEROF_PAGES = flashPageNo;
            FLASH_PAGE_NUMBER = 3001;
            DISPLAYCHECKSUM = checkSum;
            firmwareType = firmType;
            byte[] data = new byte[64];
            for (int i = 0; i < 64; i++)
            {
                data[i] = 255;
            }
            opeState = OperationProgress.SET_PAGE;
            var bytes = CommandGenerator.SetPack(toolId, 3000, data);
            ProcessMessage(bytes);
        }

        /// <summary>
        /// Runs the whole upload on a thread-pool task and returns at once; each step is spaced by
        /// fixed delays instead of waiting for replies. Order: flag page 3062, MCE mode command,
        /// checksum check, page writes, trailing zero pages, completion command, boot loader
        /// command, then a prompt to the user.
        /// </summary>
        public void UploadMCESoftware(byte[,] firmwareImageData, int NoOfPages, byte[] checkSum, Constants.FirmwareTypes firmType)
        {
            Task.Run(async () =>
            {
                int totalLength = 0;
                MCEFirmwareCheckSum = checkSum;
                //TO INDICATE USER THAT MCE FLASHING STARTED
                _listener.OnResponse(Constants.WAIT_DONT_DISCONNECT_TOOL);
                //AUTO JUMP TO MCE (flag 0x01 in a 64-byte page)
                byte[] data = CommandGenerator.SetPack(toolId, 3062, new byte[] { 0x01 }.Concat(new byte[63]).ToArray());
                ProcessMessage(data);
                //MAKE A DELAY, TOOL IS BUSY FLASHING THE PREVIOUS DATA "1"
                await Task.Delay(Constants.ONE_SECOND);
                //INITIATE MCE FLASHING MODE
                byte[] bytedata = CommandGenerator.MCEModeWrite(toolId);
                ProcessMessage(bytedata);
                //MAKING SURE DATA WRITE IS SENT
                await Task.Delay(Constants.ONE_SECOND);
                _listener.OnResponse(Constants.WAIT_FIRMWAREFILE_SECTION + checkSum + " Pages :" + NoOfPages);

                //MAKE A BYTES FROM THE FIRMWAREIMAGEDATA
                byte[] firmwarebytes = new byte[firmwareImageData.Length];
                int firmcount = 0;
                for (int i = 0; i < firmwareImageData.GetLength(0); i++)
                {
                    for (int j = 0; j < firmwareImageData.GetLength(1); j++)
                    {
                        firmwarebytes[firmcount] = firmwareImageData[i, j];
                        firmcount += 1;
                    }
                }
                //CALCULATE THE CHECKSUM OF THE FIRMWARE FILE
                int firmcheck = Util.CalculateChecksum(firmwarebytes);

                // Only checkSum[0] and checkSum[1] are compared, combined by
                // Util.CombineConvertBytesToInt. On a mismatch the listener gets FAILED_MESSAGE
                // then FIRMWARE_MISMATCH, but the flag page and MCE mode command have already been
                // sent.
                if (firmcheck == Util.CombineConvertBytesToInt(checkSum[0], checkSum[1]))
                {
                    Log.Debug("rcv", "data[0]" + firmcheck);
                    try
                    {
                        //MAKING SURE DATA WRITE IS SENT MAKE A DELAY AGAIN
                        await Task.Delay(Constants.ONE_SECOND);

                        _listener.OnResponse(Constants.FIRMWARE_CHECK + firmcheck);

                        // Pass i sends bytes 64·i to 64·i+63, so i = 3 sends bytes 192 to 255;
                        // bytes 0 to 63 are not sent by this loop. Progress is i·100/NoOfPages, so
                        // i = 50 of 200 pages reports 25.
                        for (int i = 1; i < NoOfPages; i++)
                        {
                            //MAKE 64 BYTES FROM THE BYTES OF FIRMWAREFILE
                            byte[] PageData = Util.SliceMyByteArray(firmwarebytes, 0x40 * i, 0x40);

                            //CALCULATE ERROR HANDLING 
                            Int32 check = Util.CalculateChecksum(PageData);
                            byte[] Cksum = BitConverter.GetBytes(check);

                            //ENCODE THE PAGE DATA
                            var encodePage = Util.ConvertToEncodedData(PageData);

                            //SEND TO TOOL
                            var result = CommandGenerator.SetPack(toolId, 1, encodePage);
                            ProcessMessage(result);

                            await Task.Delay(TOOL_COMMUNICATION_DELAY);
                            totalLength += 0x40;
                            float PrePercentCal = (float)i * (float)((100.0) / NoOfPages);
                            _progressListener.UpdateProgress(MathF.Round(PrePercentCal,2));
                        }
                        //count zero
                        int last = 0;
                        // Walks backward from the last 64-byte block of the image, counting
                        // consecutive blocks that are all zero and stopping at the first block
                        // with any nonzero byte; an image ending in two zero blocks gives last =
                        // 2.
                        bool IsZero;
                        while (true)
                        {
                            byte[] PageData = Util.SliceMyByteArray(firmwarebytes, (firmwarebytes.Length - 0x40) - (0x40 * last), 0x40);

                            byte[][] pageRows = Util.BytesToByteArray(PageData, 8);

                            IsZero = true;

                            for (int i = 0; i < pageRows.Length; i++)
                            {
                                for (int j = 0; j < pageRows[i].Length; j++)
                                {
                                    if (pageRows[i][j] != 0x00)
                                    {
                                        IsZero = false;
                                    }
                                }
                            }
                            if (IsZero)
                                last += 1;

                            else
                                break;
                        }
                        //final loop
                        for (int i = 0; i < last; i++)
                        {
                            //MAKE 64 BYTES FROM THE BYTES OF FIRMWAREFILE
                            byte[] PageData = Util.SliceMyByteArray(firmwarebytes, 0x40 * NoOfPages, 0x40);

                            //CALCULATE ERROR HANDLING 
                            Int32 check = Util.CalculateChecksum(PageData);
                            byte[] Cksum = BitConverter.GetBytes(check);

                            //ENCODE THE PAGE DATA
                            var encodePage = Util.ConvertToEncodedData(PageData);

                            //SEND TO TOOL
                            var result = CommandGenerator.SetPack(toolId, 1, encodePage);
                            ProcessMessage(result);

                            await Task.Delay(TOOL_COMMUNICATION_DELAY);
                            totalLength += 0x40;
                            NoOfPages += 1;
                        }
                        //OPEN THE EOF
                        var complete = CommandGenerator.MCEFirmwareCompleteSet(toolId);
                        ProcessMessage(complete);

                        await Task.Delay(Constants.FIVE_SECOND);
                        //jump to boot loader
                        var bootData = CommandGenerator.BootLoader(toolId);
                        ProcessMessage(bootData);

                        await Task.Delay(Constants.FIVE_SECOND);
                        _listener.OnResponse(Constants.SUCCESS_MESSAGE);

                        var userValidation = Task.Delay(Constants.FIVESECOND);

                        await userValidation;
                        _listener.OnResponse("WAITING_FOR_USER_VALIDATION");
                        // The upload ends by asking the user to wake the tool; no reply from the
                        // tool is checked here.
                        _progressListener.UpdateUserMsg("Please pull the trigger to wake up the tool and press Ok.");
                    }
                    catch (System.Exception)
                    {
                        // A failure while sending stops the upload; the listener gets the same
                        // failure message as a checksum mismatch, and the progress screen shows it.
                        _listener.OnResponse(Constants.FAILED_MESSAGE);
                        _progressListener.UpdateToolResponseMsg(Resources.GetString(Resource.String.str_WriteFailed));
                    }
                }
                else
                {
                    _listener.OnResponse(Constants.FAILED_MESSAGE);
                    _listener.OnResponse(Constants.FIRMWARE_MISMATCH);
                    Log.Debug("Response from sender","data"+ firmcheck);
                    Log.Debug("Response from check", "checksum" + checkSum);
                }

            });
        }

        /// <summary>
        /// Sets or clears bit 0 of byte 2, keeping the other bits, then writes and re-reads page
        /// 60.
        /// </summary>
        public void SetInterlockValue(bool status)
        {
            int value;
            if (status)
            {
                value = GeneralSettingsPage[2] | (1 << 0);
            }
            else
            {
                value = GeneralSettingsPage[2] & ~(1 << 0);
            }
            GeneralSettingsPage[2] = Convert.ToByte(value);
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }

        /// <summary>
        /// Writes the int's 4 bytes into bytes 5 to 8, so 30 becomes 1E 00 00 00 on a little-endian
        /// device; the sleep timeout follows in bytes 9 to 12, and keypad lockout is in byte 13.
        /// </summary>
        public void SetHeadLightTimeoutValue(int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Copy(bytes, 0, GeneralSettingsPage, 5, 4);
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }

        /// <summary>
        /// Writes the int's 4 bytes into bytes 9 to 12 of the cached page 60 copy.
        /// </summary>
        public void SetSleepTimeoutValue(int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Copy(bytes, 0, GeneralSettingsPage, 9, 4);
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException for values outside 0 to 255, and then nothing is
        /// sent.
        /// </summary>
        public void SetConfigurationModeValue(int value)
        {
            GeneralSettingsPage[3] = Convert.ToByte(value);
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }

        /// <summary>
        /// Stores the value in byte 24; the same 0 to 255 range applies.
        /// </summary>
        public void SetTriggerModeValue(int value)
        {
            GeneralSettingsPage[24] = Convert.ToByte(value);
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }

        /// <summary>
        /// Copies only the low 2 bytes of the int into bytes 20 and 21, so 300 becomes 2C 01 and
        /// values above 65535 lose their high bytes.
        /// </summary>
        public void SetbufferCountValue(int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Copy(bytes, 0, GeneralSettingsPage, TOOL_FACTORYSETTINGS_PAGE, 2);
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }

        /// <summary>
        /// Stores the flag as a whole byte, 1 or 0, in byte 19 rather than as a single bit.
        /// </summary>
        public void SetWirelessRetryValue(bool status)
        {
            if (status)
            {
                GeneralSettingsPage[19] = Convert.ToByte(1);
            }
            else
            {
                GeneralSettingsPage[19] = Convert.ToByte(0);
            }
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }
        
        /// <summary>
        /// Stores the flag as a whole byte, 1 or 0, in byte 23.
        /// </summary>
        public void SetSmartSocketValue(bool status)
        {
            if (status)
            {
                GeneralSettingsPage[23] = Convert.ToByte(1);
            }
            else
            {
                GeneralSettingsPage[23] = Convert.ToByte(0);
            }
            opeState = OperationProgress.GENERAL_SETTINGS;
            var data = CommandGenerator.SetPack(toolId, TOOL_GENERAL_SETTINGS_PAGE, GeneralSettingsPage);
            ProcessMessage(data);
            GeneralSettings();
        }

        /// <summary>
        /// Does nothing, not even change opeState, until TransientDataPage holds a read copy.
        /// Otherwise it sets or clears bit 0 of byte 20, writes the whole page 50 back and re-reads
        /// it with no delay.
        /// </summary>
        public void SetWirelessModeValue(bool status)
        {
            if (TransientDataPage != null && TransientDataPage.Length > 0)
            {
                int value;
                if (status)
                {
                    value = TransientDataPage[TOOL_FACTORYSETTINGS_PAGE]
                            | Convert.ToInt32(Convert.ToBoolean(status) ? 1 : 0);
                }
                else
                {
                    value = TransientDataPage[TOOL_FACTORYSETTINGS_PAGE] & ~(1 << 0);
                }
                TransientDataPage[TOOL_FACTORYSETTINGS_PAGE] = Convert.ToByte(value);
                opeState = OperationProgress.TRANSIENT_PAGE;
                var data = CommandGenerator.SetPack(toolId, TOOL_WIRELESS_PAGE, TransientDataPage);
                ProcessMessage(data);
                TransientPage();
            }

        }
        /// <summary>
        /// Sends page 50 with no re-read and no check that TransientDataPage is loaded.
        /// </summary>
        public void SetRFChannelValue(int value)
        {
            // The channel goes to byte 10.
            byte[] bytes_wireless_channel = new byte[] { Convert.ToByte(value) };
            Array.Copy(bytes_wireless_channel, 0, TransientDataPage, TOOL_MEMORYMAP_PAGE, 1);
            opeState = OperationProgress.TRANSIENT_PAGE;
            var data = CommandGenerator.SetPack(toolId, TOOL_WIRELESS_PAGE, TransientDataPage);
            ProcessMessage(data);
        }

        /// <summary>
        /// Stores the transmit power in byte 11 and sends page 50 without re-reading it.
        /// </summary>
        public void SetTransmitPowerValue(int value)
        {
            byte[] bytes_wireless_gain = new byte[] { Convert.ToByte(value) };
            Array.Copy(bytes_wireless_gain, 0, TransientDataPage, 11, 1);
            opeState = OperationProgress.TRANSIENT_PAGE;
            var data = CommandGenerator.SetPack(toolId, TOOL_WIRELESS_PAGE, TransientDataPage);
            ProcessMessage(data);
        }
        /// <summary>
        /// The ushort cast keeps the low 16 bits, stored low byte first in bytes 8 and 9: 0x1234
        /// becomes 34 12, and 70000 wraps to 0x1170, becoming 70 11.
        /// </summary>
        public void SetPANIDValue(int value)
        {
            Array.Copy(BitConverter.GetBytes(((ushort)value)), 0, TransientDataPage, 8, 2);
            // Update Pan_Id
            opeState = OperationProgress.TRANSIENT_PAGE;
            var data = CommandGenerator.SetPack(toolId, TOOL_WIRELESS_PAGE, TransientDataPage);
            ProcessMessage(data);
        }
        #endregion
        #region ResetConfiguration1InTool

        /// <summary>
        /// Takes the stored string form of page 100 from the caller's dictionary, replaces byte 2
        /// with the step count and writes the page back. A null dictionary or missing key sends
        /// nothing but still saves the log; a count above 255 makes Convert.ToByte throw, which is
        /// caught and logged.
        /// </summary>
        public void ResetConfiguration1InTool(Dictionary<String, String> ToolConfiguration, Int32 NumberOfSteps)
        {
            int page = TOOL_CONFIGURATION_ONE_GENERAL_SETTINGS; //page 100
            LogStr += "Reset Configuration1 In Connected Tool\n";
            try
            {
                if (ToolConfiguration != null)
                {
                    opeState = OperationProgress.RESET_TOOL_CONFIG_1;

                    if (ToolConfiguration.ContainsKey(Constants.KEY_PAGE + page.ToString()))
                    {
                        byte[] Page_100_Bytes = Util.StringToByteArray(ToolConfiguration[Constants.KEY_PAGE + page.ToString()]);
                        Array.Copy(new byte[] { Convert.ToByte(NumberOfSteps) }, 0, Page_100_Bytes, 2, 1);
                        var data = CommandGenerator.SetPack(toolId, page, Page_100_Bytes);

                        LogStr = LogStr + "Number of tightening steps: " + NumberOfSteps.ToString() + "\n";
                        LogStr = LogStr + "Page 100 Bytes: " + Util.ByteArrayToHexString(Page_100_Bytes) + "\n";

                        ProcessMessage(data);
                    }
                }
                // SaveToFile gets the whole accumulated LogStr each time, not just the lines from
                // this call.
                SaveToFile(LogStr);
            }
            catch (System.Exception e)
            {
                LogStr += "Exception during deleting steps in tool configuration 1\n";
                LogStr = LogStr + e.Message + "\n";
                LogStr += $"Time: {DateTime.Now}\r\nError: Unhandled Exception\r\n{ (String.IsNullOrEmpty(e.StackTrace) ? e.ToString() : e.StackTrace)}\n\n";
                SaveToFile(LogStr);
            }
        }
        #endregion

        #region SET SETTINGS IN EDIT CONFIGURATION
        /// <summary>
        /// The page is chosen by passing Config_ID minus one to UpdateActiveConfigurationPage, so
        /// Page_100_Bytes holds that page, not always page 100. Byte 1 is replaced only when it
        /// differs from the unit code for TorqueUnit, but the page is written back in either case.
        /// </summary>
        public void SetTorqueDisplayUnit(Dictionary<String, String> ToolConfiguration, String TorqueUnit)
        {
            LogStr += "SET Torque Display Unit\n";

            try
            {
                int page = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                if (ToolConfiguration != null)
                {
                    opeState = OperationProgress.SET_TORQUE_DISPLAY_UNIT;
                    if (ToolConfiguration.ContainsKey(Constants.KEY_PAGE + page.ToString()))
                    {
                        byte[] Page_100_Bytes = Util.StringToByteArray(ToolConfiguration[Constants.KEY_PAGE + page.ToString()]);

                        if (Convert.ToUInt16(Page_100_Bytes[0x01]) != (UInt16)Util.TorqueDispUnits(TorqueUnit))
                        {
                            LogStr = LogStr + "Torque Display Unit: " + ((UInt16)Util.TorqueDispUnits(TorqueUnit)).ToString() + "\n";
                            Array.Copy(new byte[] { Convert.ToByte((UInt16)Util.TorqueDispUnits(TorqueUnit)) }, 0, Page_100_Bytes, 1, 1);
                        }
                        var data = CommandGenerator.SetPack(toolId, page, Page_100_Bytes);

                        LogStr = LogStr + "Page 100 Bytes: " + Util.ByteArrayToHexString(Page_100_Bytes) + "\n";

                        ProcessMessage(data);
                    }
                }
                SaveToFile(LogStr);
            }
            catch (System.Exception e)
            {
                LogStr += "Exception during setting torque display unit: \n";
                LogStr = LogStr + e.Message + "\n";
                LogStr += $"Time: {DateTime.Now}\r\nError: Unhandled Exception\r\n{ (String.IsNullOrEmpty(e.StackTrace) ? e.ToString() : e.StackTrace)}\n\n";
                SaveToFile(LogStr);
            }
        }

        #endregion

    }
}
