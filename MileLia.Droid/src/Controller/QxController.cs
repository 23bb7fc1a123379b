/*
 * Serves as one shared gateway between Android screens and the bound CommunicationManager service
 * that talks to a connected tool over a USB serial port. Screen requests go out through the
 * service binder, mostly inside try blocks that either swallow failures or report them as text to
 * the registered response listener. Results come back later through ReceiveResponse callbacks,
 * which the service receives when the binding completes; they update QxToolManager, write
 * encrypted backup, configuration and cycle-log files, add audit records and notify the listeners.
 * A file name is stored on the controller when a save is requested and read again when the data
 * arrives, so the request and its callback share that state. Listeners must be registered from a
 * Context before the matching callbacks fire.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Android.Runtime;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Communication;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;

namespace MileLia.Droid.Controller
{
    /// <summary>
    /// Holds one process-wide instance. Every tool operation goes through the service binder, which
    /// stays null until Android reports the binding as connected.
    /// </summary>
    public class QxController
    {
        /// <summary>
        /// Owns the binder. Calls made before OnServiceConnected, or after OnServiceDisconnected,
        /// dereference a null Binder.
        /// </summary>
        ServiceConnection serviceConnection;
        /// <summary>
        /// Singleton instance created by the first GetInstance call and reused afterwards.
        /// </summary>
        private static QxController qxController;
        FileManager FileMgr;
        UsbSerialPort SerialPort;
        /// <summary>
        /// Set by the firmware-typed upload overloads just before they forward the image, so other
        /// code can read which kind of firmware is being sent.
        /// </summary>
        public static string FirmwareType;
        /// <summary>
        /// The listener fields are filled by the registration methods below, which cast the given
        /// Context. A Context that does not implement the interface throws InvalidCastException at
        /// registration.
        /// </summary>
        IUpdateWarningListener warning_Listener;
        IProgressDismissBarStatus dismissProgressbar;
        IEORListener eorListener;
        INotifyFragmentChangeListner Fragment_listener;
        Context mContext;
        /// <summary>
        /// Target of nearly every catch block and of most ReceiveResponse callbacks, so SetListener
        /// should run before any operation is started.
        /// </summary>
        IResponseListener listener;
        /// <summary>
        /// Names chosen at request time by BackupData, SaveConfiguration and SaveToolLogs.
        /// ReceiveResponse reads them later to name the file it writes, so a new request replaces
        /// the name used by any answer still pending.
        /// </summary>
        string FileName, ConfigurationFileName, ToolLogsFileName = null;
        const string LOAD_TOOL_CONFIG_DICT_KEY = "Page 100";
        /// <summary>
        /// RestoreData accepts a backup only if its decrypted dictionary contains this key.
        /// </summary>
        const string RESTORE_DATA_DICT_KEY = "Page 60";
        /// <summary>
        /// The Context most recently passed to any registration method. ReceiveResponse uses it to
        /// load localized strings, so it follows whichever screen registered last.
        /// </summary>
        Context ActivityContext;

        /// <summary>
        /// Set true by Init and OnServiceConnected, and false by Close and OnServiceDisconnected.
        /// It reflects the binding and init calls, not a confirmed reply from the tool.
        /// </summary>
        public static bool IsConnected { get; private set; }

        /// <summary>
        /// Binding starts here. Android connects asynchronously, so Binder is still null when the
        /// constructor returns.
        /// </summary>
        private QxController(Context context)
        {
            serviceConnection = new ServiceConnection(this);
            mContext = context;
            FileMgr = new FileManager();

            StartService(mContext);

        }

        /// <summary>
        /// Only the first call's context is kept. Later calls return the same instance whatever
        /// they pass. The port argument is not stored here; InitPort does that.
        /// </summary>
        public static QxController GetInstance(Context context, UsbSerialPort port)
        {
            if (qxController == null)
            {
                qxController = new QxController(context);
            }
            return qxController;
        }

        /// <summary>
        /// OnServiceConnected passes the stored port to the service's Init. If the port is set only
        /// after the bind completes, Init must be called again to use it.
        /// </summary>
        public void InitPort(UsbSerialPort port)
        {
            SerialPort = port;
        }



        /// <summary>
        /// Bind.AutoCreate creates the service if it is not already running, so binding alone is
        /// enough to start it.
        /// </summary>
        private void StartService(Context context)
        {
            Intent intent = new Intent(context, typeof(CommunicationManager));
            context.BindService(intent, serviceConnection, Bind.AutoCreate);
        }

        /// <summary>
        /// Uses the context kept from construction, the same one that did the binding.
        /// </summary>
        public void UnBindService()
        {
            mContext.UnbindService(serviceConnection);
        }

        /// <summary>
        /// Not wrapped in try, so a missing binder raises the exception to the caller.
        /// </summary>
        public void SetProgressListener(IProgressBarStatus listener)
        {
            serviceConnection.Binder.GetService().SetProgressListener(listener);
        }

        /// <summary>
        /// This and the four methods below each store one callback target and also make the given
        /// Context the ActivityContext used for resource lookups.
        /// </summary>
        public void DismissProgressBar(Context context)
        {
            this.dismissProgressbar = (IProgressDismissBarStatus)context;
            ActivityContext = context;
        }

        public void SetListener(Context context)
        {
            listener = (IResponseListener)context;
            ActivityContext = context;
        }

        public void NotifyUserWarning(Context context)
        {
            warning_Listener = (IUpdateWarningListener)context;
            ActivityContext = context;
        }

        public void NotifyEOR(Context context)
        {
            eorListener = (IEORListener)context;
            ActivityContext = context;
        }

        public void NotifyFragmentFlip(Context context)
        {
            Fragment_listener = (INotifyFragmentChangeListner)context;
            ActivityContext = context;
        }

        /// <summary>
        /// Re-initializes the service with the current SerialPort. IsConnected is set without
        /// waiting for any answer from the tool.
        /// </summary>
        public void Init()
        {
            serviceConnection.Binder.GetService().Init(SerialPort);
            IsConnected = true;
        }

        /// <summary>
        /// Any failure is swallowed. If the binder is null, the listener is not told and
        /// IsConnected keeps its previous value, because both steps come after the failing call.
        /// </summary>
        public void Close()
        {
            try
            {
                serviceConnection.Binder.GetService().Close();
                listener.OnToolDisconnected();
                IsConnected = false;

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Unlike most forwarders, this has no try block, so failures reach the caller.
        /// </summary>
        public void WritePage50()
        {
            serviceConnection.Binder.GetService().WriteWirelessSettingToTool();
        }
        /// <summary>
        /// This and the read requests below forward to the service and drop any exception silently.
        /// Results arrive later through ReceiveResponse, not as return values.
        /// </summary>
        public void ToolConfiguration()
        {
            try
            {
                serviceConnection.Binder.GetService().ToolConfiguration();
            }
            catch (Exception) { }
        }

        public void ConfigurationCommonSettingsData()
        {
            try
            {
                serviceConnection.Binder.GetService().GetallConfigurations();
            }
            catch (Exception) { }
        }


        public void GetCommonSettingsData()
        {
            try
            {
                serviceConnection.Binder.GetService().GetCommonSettingsData();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The page number is forwarded unchanged; the service decides which tool page it reads.
        /// </summary>
        public void CurrentConfigData(int pageNumber)
        {
            try
            {
                serviceConnection.Binder.GetService().GetCurrentConfigurationData(pageNumber);
            }
            catch (Exception) { }
        }

        public void GetPage9ConfigurationData(int pageNumber)
        {
            try
            {
                serviceConnection.Binder.GetService().GetPage9ConfigurationData(pageNumber);
            }
            catch (Exception) { }
        }

        public void EditConfigurationsData(int pagenumber)
        {

            try
            {
                serviceConnection.Binder.GetService().EditToolConfigurations(pagenumber);
            }
            catch (Exception) { }


        }

        /// <summary>
        /// float.Parse uses the current culture, so whether "12.5" or "12,5" parses depends on the
        /// device locale. Text that does not parse throws FormatException, which is swallowed, and
        /// nothing is sent.
        /// </summary>
        public void SendAscVlaueToTool(string val)
        {
            try
            {
                float ascVal = float.Parse(val);
                serviceConnection.Binder.GetService().ASCValue(ascVal);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same parse rules as SendAscVlaueToTool. An unparseable value sends nothing and reports
        /// nothing.
        /// </summary>
        public void SendTRVlaueToTool(string val)
        {
            try
            {
                float trVal = float.Parse(val);
                serviceConnection.Binder.GetService().TRValue(trVal);
            }
            catch (Exception) { }
        }
        public void ToolConfigurationMoreSteps(int pageNumber)
        {
            try
            {
                serviceConnection.Binder.GetService().ToolConfigurationforMoreSteps(pageNumber);
            }
            catch (Exception) { }
        }

        public void GeneralSettings()
        {
            try
            {
                serviceConnection.Binder.GetService().GeneralSettings();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// From here on, most setters report a failure to the response listener as "Exception
        /// during …" text plus the exception message, instead of dropping it.
        /// </summary>
        public void SetActiveToolConfiguration(int parameter)
        {
            try
            {
                serviceConnection.Binder.GetService().SetActiveConfigTool(parameter);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetToolConfig " + ex.Message);
            }
        }

        public void ExcuteMCEFirmware()
        {
            try
            {
                serviceConnection.Binder.GetService().ExecuteMCE();
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected ETS on/Off " + ex.Message);
            }
        }

        /// <summary>
        /// This overload leaves FirmwareType as it was and has no try block.
        /// </summary>
        public void UploadDisplaySoftware(byte[,] ImageData, int flashPagenumber, Byte[] checkSum)
        {
            serviceConnection.Binder.GetService().UploadDisplaySoftware(ImageData, flashPagenumber, checkSum);
        }

        public void ToolUsageData()
        {
            try
            {
                serviceConnection.Binder.GetService().GetToolUsageData();
            }
            catch (Exception) { }
        }

        public void ToolPage0Data()
        {
            try
            {
                serviceConnection.Binder.GetService().GetTool0Data();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Forwards to the service's tool-usage reset. Failures reach the listener as text.
        /// </summary>
        public void FACRestTool()
        {
            try
            {
                serviceConnection.Binder.GetService().RestToolUsageData();
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected ETS on/Off " + ex.Message);
            }

        }

        /// <summary>
        /// The boolean setters below each pass one flag straight to the matching service setter.
        /// The service is responsible for writing it to the tool.
        /// </summary>
        public void SetHeadLightOnOff(bool status)
        {
            try
            {
                serviceConnection.Binder.GetService().SetHeadLightValue(status);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected ETS on/Off " + ex.Message);
            }
        }

        public void SeInvertLED(bool status)
        {
            try
            {
                serviceConnection.Binder.GetService().SetInvertLEDValue(status);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected ETS on/Off " + ex.Message);
            }
        }

        public void SetSimplifiedToolDisplay(bool status)
        {
            try
            {
                serviceConnection.Binder.GetService().SetSimplifiedDisplayToolValue(status);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected ETS on/Off " + ex.Message);
            }
        }

        public void SetWirelessMode(bool status)
        {
            try
            {
                serviceConnection.Binder.GetService().SetWirelessModeValue(status);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected ETS on/Off " + ex.Message);
            }
        }

        public void SetKeypadLockOut(bool status)
        {
            try
            {
                serviceConnection.Binder.GetService().SetKeypadLockoutValue(status);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected Keypad Lockout on/Off " + ex.Message);
            }
        }

        public void SetEOR(bool status)
        {
            try
            {
                serviceConnection.Binder.GetService().SetEORValue(status);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected Keypad Lockout on/Off " + ex.Message);
            }
        }

        public void SetEORRetry(bool status)
        {
            try
            {
                serviceConnection.Binder.GetService().SetEORRetryValue(status);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected Keypad Lockout on/Off " + ex.Message);
            }
        }
        public void SetInterlock(bool status)
        {
            try
            {
                serviceConnection.Binder.GetService().SetInterlockValue(status);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set SetInterlock " + ex.Message);
            }
        }

        /// <summary>
        /// The integer setters below forward the value unchecked. Any range checking happens in the
        /// service or the tool.
        /// </summary>
        public void SetConfigurationMode(int value)
        {
            try
            {
                serviceConnection.Binder.GetService().SetConfigurationModeValue(value);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set SetConfigurationMode " + ex.Message);
            }
        }

        public void SetRFChannel(int value)
        {
            try
            {
                serviceConnection.Binder.GetService().SetRFChannelValue(value);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set SetConfigurationMode " + ex.Message);
            }
        }

        public void SetTransmitPower(int value)
        {
            try
            {
                serviceConnection.Binder.GetService().SetTransmitPowerValue(value);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set SetConfigurationMode " + ex.Message);
            }
        }

        public void SetPanID(int value)
        {
            try
            {
                serviceConnection.Binder.GetService().SetPANIDValue(value);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set SetConfigurationMode " + ex.Message);
            }
        }
        public void SetHeadLightTimeoutValue(int value)
        {
            try
            {
                serviceConnection.Binder.GetService().SetHeadLightTimeoutValue(value);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetHeadLightTimeoutValue " + ex.Message);
            }
        }
        public void SetEORBufferCountValue(int value)
        {
            try
            {
                serviceConnection.Binder.GetService().SetbufferCountValue(value);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetEORBufferCountValue " + ex.Message);
            }
        }
        public void SetSleepTimeoutValue(int value)
        {
            try
            {
                serviceConnection.Binder.GetService().SetSleepTimeoutValue(value);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetSleepTimeoutValue " + ex.Message);
            }
        }

        public void SetWirelessRetry(bool status)
        {
            try
            {
                serviceConnection.Binder.GetService().SetWirelessRetryValue(status);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected Keypad Lockout on/Off " + ex.Message);
            }
        }

        public void SetSmartSocket(bool status)
        {
            try
            {
                serviceConnection.Binder.GetService().SetSmartSocketValue(status);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected SmartSocket Enabled/Disabled" + ex.Message);
            }

        }

        /// <summary>
        /// Forwards to the same SetWirelessModeValue call as SetWirelessMode, so the two methods
        /// produce the same service request.
        /// </summary>
        public void SetWirelessFeature(bool status)
        {
            try
            {
                serviceConnection.Binder.GetService().SetWirelessModeValue(status);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected SmartSocket Enabled/Disabled" + ex.Message);
            }

        }

        /// <summary>
        /// Checks for a name clash first. If the file exists, only the listener is told and no
        /// backup starts. Otherwise the service reads the tool, and ReceiveResponse.OnBackup later
        /// writes the file under FileName.
        /// </summary>
        public void BackupData(string filename)
        {
            try
            {
                // Trimmed and cleaned before the existence check, so " unit7 " is checked and
                // saved as "unit7" plus the backup extension.
                FileName = Utility.CleanFileName(filename.Trim());
                var isFileExists = FileMgr.IsFileExists(FileManager.BACKUP, FileName + Constants.BACKUP_FILE_FORMAT);

                if (isFileExists)
                {
                    listener.IsFileExists(isFileExists);
                }
                else
                {
                    serviceConnection.Binder.GetService().Backup();
                }
            }
            catch (Exception ex)
            {
                // Exceptions reach the log and the listener only when LOG_DEBUG is on. Otherwise
                // the failure is silent.
                if (Constants.LOG_DEBUG)
                {
                    Android.Util.Log.Error("Exception", ex.Message);
                    listener.OnResponse("Exception during backup " + ex.Message);
                }
            }
        }

        public void SaveConfiguration(string filename)
        {
            try
            {
                // Config_ID is one-based, so Config_ID 3 gives slot 2. The start page is worked
                // out before the file check, and only the service call uses it.
                int configStart = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);

                ConfigurationFileName = Utility.CleanFileName(filename.Trim());
                // If the file exists, the listener decides what happens next.
                // ReceiveResponse.SaveConfiguration writes the file only after the service returns
                // the data.
                var isFileExists = FileMgr.IsFileExists(FileManager.CONFIGURATION, ConfigurationFileName + Constants.CONFIG_FILE_FORMAT);
                if (isFileExists)
                {
                    listener.IsFileExists(isFileExists);
                }
                else
                {
                    serviceConnection.Binder.GetService().SaveConfigurations(configStart);
                }
            }
            catch (Exception exc)
            {
                Android.Util.Log.Error("Exception", exc.Message);
                listener.OnResponse("Exception during save configuration " + exc.Message);
            }


        }

        /// <summary>
        /// No try block; a missing binder surfaces to the caller.
        /// </summary>
        public void GetResponseforSteps(int pageNumber)
        {
            serviceConnection.Binder.GetService().GetMultiStepsData(pageNumber);
        }


        /// <summary>
        /// Records the firmware kind in the static FirmwareType before the upload starts, so it is
        /// already set while the transfer runs.
        /// </summary>
        public void UploadDisplaySoftware(byte[,] ImageData, int flashPagenumber, Byte[] checkSum, Constants.FirmwareTypes firmwareType)
        {
            FirmwareType = Constants.DisplayFirmware;
            serviceConnection.Binder.GetService().UploadDisplaySoftware(ImageData, flashPagenumber, checkSum, firmwareType);
        }

        /// <summary>
        /// Same pattern as the typed display upload, with MCEFirmware recorded first.
        /// </summary>
        public void UploadMCESoftware(byte[,] firmwareImageData, int NoOfPages, Byte[] checkSum, Constants.FirmwareTypes firmwareType)
        {
            FirmwareType = Constants.MCEFirmware;
            serviceConnection.Binder.GetService().UploadMCESoftware(firmwareImageData, NoOfPages, checkSum, firmwareType);
        }
        /// <summary>
        /// The awaited service call means asynchronous failures are caught here and reported to the
        /// listener as text.
        /// </summary>
        public async Task SetToolConfiguration(Dictionary<string, string> ToolConfiguration, string parameter, ConfigurationDataUpdate config)
        {
            try
            {
                await serviceConnection.Binder.GetService().SetToolConfiguration(ToolConfiguration, parameter, config);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetToolConfig " + ex.Message);
            }
        }

        public async Task SetToolConfigurationToAddOneStep(Dictionary<string, string> ToolConfiguration, string parameter, int stepId, int targetStrategy )
        {
            try
            {
                await serviceConnection.Binder.GetService().SetToolConfigurationToAddOneStep(ToolConfiguration, parameter, stepId, targetStrategy);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetToolConfig " + ex.Message);
            }
        }

        /// <summary>
        /// The service call is not awaited, so this task completes as soon as the request is
        /// issued. Only synchronous failures reach the catch.
        /// </summary>
        public async Task GetUserCalibrationData(int pageNumber)
        {
            try
            {
                serviceConnection.Binder.GetService().GetUserCalibrationData(pageNumber);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetToolConfig " + ex.Message);
            }
        }

        public async Task SetToolConfigurationforDeleteAll(Dictionary<string, string> ToolConfiguration, string parameter)
        {
            try
            {
                await serviceConnection.Binder.GetService().SetToolConfigurationforDeleteAll(ToolConfiguration, parameter);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetToolConfig " + ex.Message);
            }
        }

        public async Task SetToolConfigurationforDelete(Dictionary<string, string> ToolConfiguration, string parameter)
        {
            try
            {
                await serviceConnection.Binder.GetService().SetToolConfigurationforDelete(ToolConfiguration, parameter);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetToolConfig " + ex.Message);
            }
        }

        public async Task ToolConfigurationPage_PrevailingTorque(Dictionary<string, string> ToolConfiguration, string parameter, List<CustomConfigurationData> data)
        {
            try
            {
                await serviceConnection.Binder.GetService().ToolConfigurationPage_PrevailingTorque(ToolConfiguration, parameter, data);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetToolConfig " + ex.Message);
            }
        }

        public async Task SetToolConfigurationForModifySteps(Dictionary<string, string> ToolConfiguration, string parameter, List<CustomConfigurationData> data)
        {
            try
            {
                // The steps are written as the active configuration's step pages (header, steps, read-back).
                await serviceConnection.Binder.GetService().SetToolConfiguration(ToolConfiguration, data, QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetToolConfig " + ex.Message);
            }
        }

        public async Task ToolConfiguration_PrevailingTorque(Dictionary<string, string> ToolConfiguration, int parameter, List<CustomConfigurationData> data)
        {
            try
            {
                // The default steps are written as slot `parameter`'s step pages (header, steps, read-back).
                await serviceConnection.Binder.GetService().SetToolConfiguration(ToolConfiguration, data, parameter);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetToolConfig " + ex.Message);
            }
        }
        public async Task ToolConfiguration_TorqueAngle(Dictionary<string, string> ToolConfiguration, int parameter, List<CustomConfigurationData> data)
        {
            try
            {
                // The default steps are written as slot `parameter`'s step pages (header, steps, read-back).
                await serviceConnection.Binder.GetService().SetToolConfiguration(ToolConfiguration, data, parameter);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during SetToolConfig " + ex.Message);
            }
        }

        /// <summary>
        /// Runs a chain of checks: extension, JSON shape, outer object, encrypted metadata, data
        /// dictionary. Every failed check sends invalid_saved_file to the listener and stops. Only
        /// a file that passes all of them is sent to the service, targeting the active
        /// configuration's pages.
        /// </summary>
        public async Task LoadToolConfiguration(Java.IO.File SelectedFile)
        {
            try
            {

                var Path = SelectedFile.AbsolutePath;
                // Path.GetExtension returns the extension with its leading dot, and the comparison
                // ignores case, so ".CFG" and ".cfg" match alike if the constant is ".cfg".
                if (System.IO.Path.GetExtension(Path).Equals(Constants.CONFIG_FILE_FORMAT, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Only the parent folder's own name is passed on. For example,
                    // "/a/b/Configs/x.cfg" gives "Configs", and FileMgr resolves that folder
                    // itself.
                    var folder = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(Path));
                    var filedata = await FileMgr.LoadFile(folder, SelectedFile.Name);
                    BackupSaved backupData = new BackupSaved();
                    if (Utility.IsValidJson(filedata))
                    {
                        backupData = Newtonsoft.Json.JsonConvert.DeserializeObject<BackupSaved>(filedata);
                        if (backupData == null)
                        {
                            listener.OnResponse(mContext.Resources.GetString(Resource.String.invalid_saved_file));
                            return;
                        }

                        // MetaData is a JSON string nested inside the outer JSON, so it is
                        // deserialized a second time before decryption.
                        var MetaDataEncrpted = Newtonsoft.Json.JsonConvert.DeserializeObject<ToolMetaData>(backupData.MetaData);
                        var metaData = Utility.DecryptMetaData(mContext, MetaDataEncrpted);
                        if (metaData == null)
                        {
                            listener.OnResponse(mContext.Resources.GetString(Resource.String.invalid_saved_file));
                            return;
                        }

                        var Dictionarydata = Utility.JsonToDictionaryConv(backupData.ActualData);
                        if (Dictionarydata == null)
                        {
                            listener.OnResponse(mContext.Resources.GetString(Resource.String.invalid_saved_file));
                            return;
                        }

                        var DecryptDictionary = Utility.DecryptBackupDictionary(mContext, Dictionarydata);
                        // Stored in the shared Constants field as well as passed to the service,
                        // so other code can see where the load started.
                        Constants.LoadConfigPageStart = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                        serviceConnection.Binder.GetService().LoadConfiguration(metaData, DecryptDictionary, Constants.LoadConfigPageStart);
                        return;

                    }
                    else
                    {
                        listener.OnResponse(mContext.Resources.GetString(Resource.String.invalid_saved_file));
                    }
                }
                else
                {
                    listener.OnResponse(mContext.Resources.GetString(Resource.String.invalid_saved_file));
                }

            }
            catch (Exception exc)
            {
                Android.Util.Log.Error("Exception", exc.Message);
                listener.OnResponse("Exception in load tool configuration: " + exc.Message);
            }
        }

        public void SetSelectedTorqueUnits(Dictionary<string, string> ToolConfiguration, string TorqueUnit)
        {
            try
            {
                serviceConnection.Binder.GetService().SetTorqueDisplayUnit(ToolConfiguration, TorqueUnit);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected TorqueUnits " + ex.Message);
            }
        }

        public void SetETSOnOff(bool status, string transVal)
        {
            try
            {
                serviceConnection.Binder.GetService().SetETSValue(status, transVal);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during Set Selected ETS on/Off " + ex.Message);
            }
        }

        public void ResetConfiguration1(Dictionary<string, string> ToolConfiguration, int NumberOfSteps)
        {
            try
            {
                serviceConnection.Binder.GetService().ResetConfiguration1InTool(ToolConfiguration, NumberOfSteps);
            }
            catch (Exception ex)
            {
                listener.OnResponse("Exception during reset configuration 1" + ex.Message);
            }
        }

        /// <summary>
        /// Same clash check as BackupData. The logs are written later by
        /// ReceiveResponse.SaveToolCycleLogs under ToolLogsFileName.
        /// </summary>
        public void SaveToolLogs(string filename)
        {
            try
            {
                ToolLogsFileName = Utility.CleanFileName(filename.Trim());
                var isFileExists = FileMgr.IsFileExists(FileManager.CYCLE_LOGS, ToolLogsFileName + Constants.CYCLE_LOGS_FILE_FORMAT);
                if (isFileExists)
                {
                    listener.IsFileExists(isFileExists);
                }
                else
                {
                    serviceConnection.Binder.GetService().SaveToolLogs();
                }
            }
            catch (Exception exc)
            {
                Android.Util.Log.Error("Exception", exc.Message);
                listener.OnResponse("Exception during save tool logs " + exc.Message);
            }
        }

        /// <summary>
        /// Runs the same validation chain as LoadToolConfiguration. It also requires
        /// RESTORE_DATA_DICT_KEY in the decrypted data, so a configuration file cannot be restored
        /// as a backup. IsUserAllowed is passed through to the service unchanged.
        /// </summary>
        public async Task RestoreData(Java.IO.File filename, bool IsUserAllowed)
        {
            try
            {
                var Path = filename.AbsolutePath;
                if (System.IO.Path.GetExtension(Path).Equals(Constants.BACKUP_FILE_FORMAT, StringComparison.InvariantCultureIgnoreCase))
                {
                    var folder = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(Path));
                    var filedata = await FileMgr.LoadFile(folder, filename.Name);
                    BackupSaved backupData = new BackupSaved();
                    if (Utility.IsValidJson(filedata))
                    {
                        backupData = Newtonsoft.Json.JsonConvert.DeserializeObject<BackupSaved>(filedata);
                        if (backupData == null)
                        {
                            listener.OnResponse(mContext.Resources.GetString(Resource.String.invalid_saved_file));
                            return;
                        }

                        var MetaDataEncrpted = Newtonsoft.Json.JsonConvert.DeserializeObject<ToolMetaData>(backupData.MetaData);
                        var metaData = Utility.DecryptMetaData(mContext, MetaDataEncrpted);

                        if (metaData == null)
                        {
                            listener.OnResponse(mContext.Resources.GetString(Resource.String.invalid_saved_file));
                            return;
                        }

                        var Dictionarydata = Utility.JsonToDictionaryConv(backupData.ActualData);
                        if (Dictionarydata == null)
                        {
                            listener.OnResponse(mContext.Resources.GetString(Resource.String.invalid_saved_file));
                            return;
                        }

                        var DecryptDictionary = Utility.DecryptBackupDictionary(mContext, Dictionarydata);

                        // A dictionary without the key is rejected with the same invalid-file
                        // message as a damaged file.
                        if (DecryptDictionary.ContainsKey(RESTORE_DATA_DICT_KEY))
                        {
                            serviceConnection.Binder.GetService().Restore(metaData, DecryptDictionary, IsUserAllowed);
                        }
                        else
                        {
                            listener.OnResponse(mContext.Resources.GetString(Resource.String.invalid_saved_file));
                            return;
                        }
                    }
                    else
                    {
                        listener.OnResponse(mContext.Resources.GetString(Resource.String.invalid_saved_file));
                    }
                }
                else
                {
                    listener.OnResponse(mContext.Resources.GetString(Resource.String.invalid_saved_file));
                }

            }
            catch (Exception exc)
            {
                // Unlike the load path, exceptions here are only logged, and only under LOG_DEBUG.
                // The listener is not told.
                if (Constants.LOG_DEBUG)
                {
                    Android.Util.Log.Error("Exception", exc.Message);
                }
            }
        }

        /// <summary>
        /// Receives Android's bind callbacks and exposes the typed binder through which the
        /// controller reaches the service.
        /// </summary>
        public class ServiceConnection : Java.Lang.Object, IServiceConnection
        {
            private QxController qxController;

            public CommunicationManager.CommunicationManagerBinder Binder
            {
                get;
                private set;
            }


            public ServiceConnection(QxController qxController)
            {
                Binder = null;
                this.qxController = qxController;
            }

            /// <summary>
            /// Registers a separate ReceiveResponse for each callback channel. All of them share
            /// the same controller, so they see the same listeners and file names. The service is
            /// then initialized with whatever port InitPort stored before the bind completed.
            /// </summary>
            public void OnServiceConnected(ComponentName name, IBinder service)
            {
                Binder = service as CommunicationManager.CommunicationManagerBinder;
                Binder.GetService().SetListener(new ReceiveResponse(qxController));
                Binder.GetService().NotifyUserWarning(new ReceiveResponse(qxController));
                Binder.GetService().NotifyEOR(new ReceiveResponse(qxController));
                Binder.GetService().DismissProgress(new ReceiveResponse(qxController));
                Binder.GetService().Init(qxController.SerialPort);
                IsConnected = true;

            }

            /// <summary>
            /// Clearing Binder makes later forwarders fail with a null reference, which most of
            /// them catch.
            /// </summary>
            public void OnServiceDisconnected(ComponentName name)
            {
                IsConnected = false;
                this.Binder = null;
            }
        }

        /// <summary>
        /// Receives the service's results on the controller's behalf and reads its private fields,
        /// such as listeners, file names and FileMgr, which a nested class may access.
        /// </summary>
        public class ReceiveResponse : INotifyListener, IUpdateWarningListener, IEORListener, IProgressDismissBarStatus
        {
            private QxController qxController;

            public ReceiveResponse(QxController qxController)
            {
                this.qxController = qxController;
            }

            /// <summary>
            /// Encrypts the metadata and the page dictionary separately, then wraps both as JSON
            /// strings inside a BackupSaved object. This is the layout RestoreData unpacks. The
            /// file name comes from the most recent BackupData call.
            /// </summary>
            public async Task OnBackup(ToolMetaData metadata, Dictionary<string, string> backup)
            {
                var MetaDataEncrpted = Utility.EncryptMetaData(MileLiaApplication.Instance, metadata);
                var MetaData = Newtonsoft.Json.JsonConvert.SerializeObject(MetaDataEncrpted);

                var DictionaryEncrypted = Utility.EncryptBackupDictionary(MileLiaApplication.Instance, backup);

                string ActualData = Utility.DictionaryToJsonConv(DictionaryEncrypted);

                BackupSaved backupData = new BackupSaved()
                {
                    MetaData = MetaData,
                    ActualData = ActualData

                };

                // Writes the feature value to the console only; it does not affect the saved file.
                Console.WriteLine("***************************" + metadata.ETSQxFeatures + "**************");

                string BackupData = Newtonsoft.Json.JsonConvert.SerializeObject(backupData);
                await qxController.FileMgr.SaveFile(FileManager.BACKUP, qxController.FileName + Constants.BACKUP_FILE_FORMAT, BackupData);
                Utility.InsertAuditRecord(MileLiaApplication.Instance, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber, MileLiaApplication.Instance.Resources.GetString
                          (Resource.String.control_key_connection_data_backup_file_saved));
                qxController.listener.OnBackupCompleted(qxController.ActivityContext.Resources.GetString(Resource.String.backup_success), qxController.FileName + Constants.BACKUP_FILE_FORMAT);
            }

            /// <summary>
            /// Sets the shared Constants.ToolId first, because the audit record and later callbacks
            /// read it. The tool type is set last, from the model number.
            /// </summary>
            public void OnConnect(string toolId, string toolModelNumber, string toolSerialNumber)
            {
                Constants.ToolId = toolId;
                Utility.InsertAuditRecord(MileLiaApplication.Instance, toolId, toolSerialNumber, MileLiaApplication.Instance.Resources.GetString
                                                                       (Resource.String.control_key_connection_connected_qx));
                string ConMsg = toolModelNumber + "\n" + qxController.ActivityContext.Resources.GetString(Resource.String.control_key_connection_connected_qx);
                Constants.CONNECTED_TOOL_BOTTOM_BAR_MESSAGE = Constants.KEY_CONNECTED;
                qxController.listener.OnToolConnected(ConMsg);
                Constants.isToolConnected = true;
                Constants.ToolTypeId = ToolTypeInformation(toolModelNumber);
            }

            /// <summary>
            /// Decides the tool type from the fifth character of the model number (index 4). 'P'
            /// gives PISTOL_TOOL and 'A' gives ANGLE_TOOL. A null or empty model, or any other
            /// character, gives an empty string.
            /// </summary>
            public static string ToolTypeInformation(string modelNumber)
            {
                string ToolTypeId = "";
                if (!(String.IsNullOrEmpty(modelNumber)))
                {
                    // The capacity argument only sizes the builder; indexing reads the same
                    // characters as the string.
                    StringBuilder toolmodelNumber = new StringBuilder(modelNumber, modelNumber.Length);
                    if ((toolmodelNumber[4]).Equals('P'))
                    {
                        ToolTypeId = Constants.PISTOL_TOOL;
                    }
                    else if ((toolmodelNumber[4]).Equals('A'))
                    {
                        ToolTypeId = Constants.ANGLE_TOOL;
                    }

                }
                return ToolTypeId;
            }

            /// <summary>
            /// Has three stages. First it records restore outcomes in the audit log. Then it
            /// translates known status keys, replacing exact matches whole and otherwise swapping
            /// just the key inside a longer message. Finally it audits a saved-backup message. Any
            /// exception, such as a missing listener, is swallowed.
            /// </summary>
            public void OnResponse(string str)
            {
                try
                {

                    if (str.Equals(qxController.ActivityContext.Resources.GetString(Resource.String.restore_completed_retry), StringComparison.InvariantCultureIgnoreCase))
                    {
                        Utility.InsertAuditRecord(qxController.ActivityContext, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber,
                                                  qxController.ActivityContext.Resources.GetString(Resource.String.restore_completed_retry));
                    }
                    else if (str.Equals(qxController.ActivityContext.Resources.GetString(Resource.String.restored_incomplete), StringComparison.InvariantCultureIgnoreCase))
                    {

                        Utility.InsertAuditRecord(qxController.ActivityContext, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber,
                                                  qxController.ActivityContext.Resources.GetString(Resource.String.restored_incomplete));
                    }

                    // Exact matches are checked before the Contains branches, so a bare key is
                    // replaced whole, while a key followed by a page number goes to the
                    // substitution branches below.
                    if (str.Equals(Constants.KEY_TIME_SYNC_SUCCESS) ||
                        str.Equals(Constants.KEY_SUCCESS_CYCLE_LOGS) ||
                        str.Equals(Constants.KEY_SUCCESS_UPDATE_TORQUE_DISPLAY_UNITS) ||
                        str.Equals(Constants.KEY_SUCCESS_SET_CONFIG) ||
                        str.Equals(Constants.KEY_SUCCESS_DELETE_CONFIG) ||
                        str.Equals(Constants.KEY_READ_PAGE_NUMBER) ||
                        str.Equals(Constants.KEY_WRITE_PAGE_NUMBER) ||
                        str.Equals(Constants.LOADING)
                        )
                    {

                        qxController.listener.OnResponse(Utility.UpdateBottomBarResourceString(qxController.ActivityContext, str));
                    }

                    else if (str.Contains(Constants.KEY_READ_PAGE_NUMBER))
                    {
                        // Keeps the rest of the message. For example, the read-page key followed
                        // by " 12" becomes the localized key text followed by " 12". A message
                        // that also contains the write key matches here first.
                        string reading = str.Replace(Constants.KEY_READ_PAGE_NUMBER, Utility.UpdateBottomBarResourceString(qxController.ActivityContext, Constants.KEY_READ_PAGE_NUMBER));
                        qxController.listener.OnResponse(reading);
                    }
                    else if (str.Contains(Constants.KEY_WRITE_PAGE_NUMBER))
                    {
                        string reading = str.Replace(Constants.KEY_WRITE_PAGE_NUMBER, Utility.UpdateBottomBarResourceString(qxController.ActivityContext,
                                                     Constants.KEY_WRITE_PAGE_NUMBER));
                        qxController.listener.OnResponse(reading);

                    }
                    else if (str.Contains(Constants.LOADING))
                    {
                        string reading = str.Replace(Constants.LOADING, Utility.UpdateBottomBarResourceString(qxController.ActivityContext,
                                                     Constants.LOADING));
                        qxController.listener.OnResponse(reading);

                    }
                    else if (str.Contains(Constants.KEY_READ_CYCLE_LOGS))
                    {
                        string reading = str.Replace(Constants.KEY_READ_CYCLE_LOGS, Utility.UpdateBottomBarResourceString(qxController.ActivityContext, Constants.KEY_READ_CYCLE_LOGS));
                        qxController.listener.OnResponse(reading);
                    }
                    else if (str.Contains(Constants.WRONG_CONFIG_LOADING))
                    {
                        // Passed through untranslated. A message that matches none of these
                        // branches is not forwarded to the listener.
                        qxController.listener.OnResponse(str);
                    }

                    // Compared against the application's resources instead of ActivityContext, so
                    // this check does not depend on which screen registered last.
                    if (str.Equals(MileLiaApplication.Instance.Resources.GetString(Resource.String.comm_control_key_connection_backup_file_saved), StringComparison.InvariantCultureIgnoreCase))
                    {
                        Utility.InsertAuditRecord(MileLiaApplication.Instance, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber,
                                                   MileLiaApplication.Instance.Resources.GetString(Resource.String.control_key_connection_data_backup_file_saved));
                    }

                }
                catch (Exception) { }
            }

            /// <summary>
            /// The validation audit record is written before the result is inspected, so it is
            /// logged for both success and failure.
            /// </summary>
            public void OnRestore(string str)
            {
                Utility.InsertAuditRecord(MileLiaApplication.Instance, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber, MileLiaApplication.Instance.Resources.GetString
                    (Resource.String.tool_backup_file_validated));
                if (str.Equals(Constants.KEY_SUCCESS_RESTORE))
                {
                    qxController.listener.OnRestoreCompleted(Utility.UpdateBottomBarResourceString(qxController.ActivityContext, str));
                }
                else
                {
                    qxController.listener.OnRestoreCompleted(str);
                }

            }

            /// <summary>
            /// "BACKUP" and "RESTORE", compared case-insensitively, also add a specific audit
            /// record. Every branch shows the same generic response_error to the user.
            /// </summary>
            public void OnError(string errorMsg)
            {

                if (errorMsg.Equals("BACKUP", StringComparison.InvariantCultureIgnoreCase))
                {
                    Utility.InsertAuditRecord(MileLiaApplication.Instance, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber, MileLiaApplication.Instance.Resources.GetString
                    (Resource.String.tool_backup_file_Error));
                    qxController.listener.OnResponse(qxController.ActivityContext.Resources.GetString(Resource.String.response_error));
                }
                else if (errorMsg.Equals("RESTORE", StringComparison.InvariantCultureIgnoreCase))
                {
                    Utility.InsertAuditRecord(MileLiaApplication.Instance, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber, MileLiaApplication.Instance.Resources.GetString
                    (Resource.String.tool_restore_file_Error));
                    qxController.listener.OnResponse(qxController.ActivityContext.Resources.GetString(Resource.String.response_error));
                }
                else {
                    qxController.listener.OnResponse(qxController.ActivityContext.Resources.GetString(Resource.String.response_error));
                }
            }


            /// <summary>
            /// Replaces the stored tool information and starts a fresh TempUpdateConfig for this
            /// tool. The listener receives the information as a one-item list.
            /// </summary>
            public void ConnectedToolInformation(ToolInformation ToolInfo)
            {
                QxToolManager.GetInstance().ToolInfo = ToolInfo;
                QxToolManager.GetInstance().TempUpdateConfig = new ConfigurationDataUpdate();
                List<ToolInformation> tool = new List<ToolInformation>();
                tool.Add(ToolInfo);
                qxController.listener.ToolInfo(tool);
            }

            public void ConnectedToolStatus(ToolInformation toolInformation)
            {
                qxController.listener.ToolStatusPage(toolInformation);
            }

            /// <summary>
            /// The stored passcode is replaced, and write permissions are turned off, only when
            /// there is no passcode yet or it differs. Receiving the same passcode again leaves
            /// permissions as they are.
            /// </summary>
            public void ToolPasscode(string Passcode)
            {

                string curPasscode = QxToolManager.GetInstance().ToolPasscode;

                if (curPasscode == null || (curPasscode != null && !curPasscode.Equals(Passcode)))
                {
                    QxToolManager.GetInstance().ToolPasscode = Passcode;
                    QxToolManager.GetInstance().EnableWritePermissions(false);
                }
            }

            public void RestoreValidationListenerHandler(string msg, bool success)
            {
                if (msg.Equals(Constants.KEY_UNABLE_TO_RESTORE) || msg.Equals(Constants.KEY_NOTIFY_RESTORE_SAME_TOOL) || msg.Equals(Constants.KEY_UNABLE_TO_RESTORE_MAX_TORQUE_HIGHER) || msg.Equals(Constants.KEY_COPY_RADIO_CEL) || msg.Equals(Constants.KEY_COPY_CEL_TO_RADIO))

                {

                    qxController.listener.RestoreValidationsHandler(Utility.UpdateBottomBarResourceString(qxController.ActivityContext, msg));
                }
                else
                {
                    qxController.listener.RestoreValidationsHandler(msg);
                }

            }

            public void ValidateWritePermissionsInBackup()
            {
                qxController.listener.ValidateWritePermissionsInBackup();
            }

            /// <summary>
            /// Order matters. The raw dictionary is stored and parsed, and the strategy updated,
            /// before the general and configuration parameters are read back from QxToolManager for
            /// the listener.
            /// </summary>
            public void ToolConfiguration(Dictionary<string, string> ToolConfig)
            {
                QxToolManager.GetInstance().ToolConfiguration = ToolConfig;
                QxToolManager.GetInstance().GetCustomToolConfiguration(ToolConfig);
                QxToolManager.GetInstance().UpdateToolStrategy();
                GeneralConfiguration generalcon = QxToolManager.GetInstance().GetGeneralConfigParams(ToolConfig);
                ConfigurationData configuration_data = QxToolManager.GetInstance().GetConfigurationParams(ToolConfig);

                qxController.listener.ToolConfig(generalcon, configuration_data);

                // The connected bottom-bar text is sent only once tool information is known. The
                // audit record below reads ToolSerialNumber regardless.
                if (QxToolManager.GetInstance().ToolInfo != null)
                {
                    string str = Utility.UpdateBottomBarConnectedQxToolText(qxController.ActivityContext, QxToolManager.GetInstance().ToolInfo.ToolModelNumber, Constants.CONNECTED_TOOL_BOTTOM_BAR_MESSAGE);
                    qxController.listener.OnResponse(str);
                }

                Utility.InsertAuditRecord(MileLiaApplication.Instance, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber,
                                      qxController.ActivityContext.Resources.GetString(Resource.String.tool_configuration_file_validated));

            }

            /// <summary>
            /// Declared async void, so the service cannot await it. Any failure in encrypting,
            /// saving or notifying is swallowed. The file uses the same BackupSaved layout as
            /// backups, named from the most recent SaveConfiguration call.
            /// </summary>
            public async void SaveConfiguration(ToolMetaData metadata, Dictionary<string, string> ToolConfiguration)
            {
                try
                {
                    var MetaDataEncrpted = Utility.EncryptMetaData(MileLiaApplication.Instance, metadata);
                    var MetaData = Newtonsoft.Json.JsonConvert.SerializeObject(MetaDataEncrpted);

                    var DictionaryEncrypted = Utility.EncryptBackupDictionary(MileLiaApplication.Instance, ToolConfiguration);

                    string ActualData = Utility.DictionaryToJsonConv(DictionaryEncrypted);

                    BackupSaved backupData = new BackupSaved()
                    {
                        MetaData = MetaData,
                        ActualData = ActualData

                    };

                    string configurationData = Newtonsoft.Json.JsonConvert.SerializeObject(backupData);
                    await qxController.FileMgr.SaveFile(FileManager.CONFIGURATION, qxController.ConfigurationFileName + Constants.CONFIG_FILE_FORMAT, configurationData);
                    Utility.InsertAuditRecord(MileLiaApplication.Instance, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber,
                                              MileLiaApplication.Instance.Resources.GetString(Resource.String.configuration_file_saved));

                    qxController.listener.OnSaveConfigurationCompleted(qxController.ActivityContext.Resources.GetString(Resource.String.configuration_file_saved),
                                                qxController.ConfigurationFileName + Constants.CONFIG_FILE_FORMAT);
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// The same string is used both as the audit text and as the key translated for the
            /// listener.
            /// </summary>
            public void LoadConfiguration(string str)
            {

                Utility.InsertAuditRecord(MileLiaApplication.Instance, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber, str);
                qxController.listener.OnLoadConfiguration(Utility.UpdateBottomBarResourceString(qxController.ActivityContext, str));
            }

            /// <summary>
            /// Writes the logs under the name chosen by the most recent SaveToolLogs, using the
            /// current ActivityContext.
            /// </summary>
            public void SaveToolCycleLogs(ConcurrentDictionary<string, string> ToolCycleLogs)
            {
                QxToolManager.GetInstance().SaveToolCycleLogs(qxController.ActivityContext, ToolCycleLogs, qxController.ToolLogsFileName);
                Utility.InsertAuditRecord(MileLiaApplication.Instance, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber,
                                       MileLiaApplication.Instance.Resources.GetString(Resource.String.tool_cycle_logs_saved));
                qxController.listener.OnSaveToolCycleLogs(qxController.ActivityContext.Resources.GetString(Resource.String.tool_cycle_logs_saved));
            }

            /// <summary>
            /// This and the two methods below forward directly to listeners registered through
            /// NotifyUserWarning, NotifyEOR and DismissProgressBar. Each registration must happen
            /// before its callback fires.
            /// </summary>
            public void NotifyUserWarning(string msg)
            {
                qxController.warning_Listener.NotifyUserWarning(msg);
            }

            public void NotifyEOR(EORModel eorData)
            {
                qxController.eorListener.NotifyEOR(eorData);
            }

            public void DismissProgress(string msg)
            {
                qxController.dismissProgressbar.DismissProgress(msg);
            }
        }
    }
}
