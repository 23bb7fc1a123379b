/*
 * Defines the listener actions connected, disconnected and response, and the callback contract for
 * tool events: connection changes, responses, backup and restore completion, configuration loading
 * and saving, cycle-log saving and tool information. Completion callbacks pass a message, and the
 * backup and save-configuration callbacks also pass a file name.
 */
using MileLia.Model;
using System.Collections.Generic;

namespace MileLia.Droid.Interface
{
    public enum ListenerAction
    {
        Connected,
        Disconnected,
        Response

    }
    public interface IResponseListener
    {
        void OnToolConnected(string message);
        void OnToolDisconnected();

        void OnResponse(string message);

        void IsFileExists(bool FileExists);

        void OnBackupCompleted(string message,string filename);
        
        void OnRestoreCompleted(string message);

        void RestoreValidationsHandler(string message);

        void ValidateWritePermissionsInBackup();
        void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams);
        void OnSaveConfigurationCompleted(string message, string filename);
        void OnLoadConfiguration(string message);
        
        void OnSaveToolCycleLogs(string message);

        void ToolInfo(List<ToolInformation> toolInfo);

        void ToolStatusPage(ToolInformation toolInformation);
            

    }
}
