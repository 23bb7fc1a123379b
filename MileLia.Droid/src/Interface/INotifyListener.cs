/*
 * Callback contract for tool communication events: connection details, raw responses, errors,
 * backup, restore, configuration and cycle-log data are pushed to the implementer. Backup is the
 * only asynchronous callback and returns a Task the caller can await. Cycle logs arrive as a
 * ConcurrentDictionary, so the collection can be shared across threads.
 */
using MileLia.Model;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MileLia.Droid.Interface
{
    public interface INotifyListener
    {
        void OnConnect(string toolId, string toolModelNumber, string toolSerialNumber);
        void OnResponse(string str);
        Task OnBackup(ToolMetaData metadata, Dictionary<string,string> backup);
        void OnRestore(string str);
        void OnError(string errorMsg);
        void ConnectedToolInformation(ToolInformation ToolInfo);

        void ToolPasscode(string Passcode);

        void RestoreValidationListenerHandler(string msg, bool success);

        void ValidateWritePermissionsInBackup();

        void ToolConfiguration(Dictionary<string, string> ToolConfig);
        void SaveConfiguration(ToolMetaData metadata, Dictionary<string, string> ToolConfiguration);
        void LoadConfiguration(string str);

        void SaveToolCycleLogs(ConcurrentDictionary<string, string> ToolCycleLogs);
        void ConnectedToolStatus(ToolInformation toolInformation);
    }
}
