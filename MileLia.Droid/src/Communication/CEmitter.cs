using MileLia.BusinessLogic;
using MileLia.Model;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.Communication
{
    /// <summary>
    /// Writes a Command built by CommandGenerator.SetPack(toolId, command, payload) to the tool's
    /// open port (Constants.SerialPort) as a page write, after its CommunicationDelay.
    /// </summary>
    public static class CEmitter
    {
        public static void Run(Command cmd)
        {
            System.Threading.Thread.Sleep(cmd.CommunicationDelay);
            Constants.SerialPort.Write(CommandGenerator.SetPack(cmd.ToolId, cmd.PageNumber, cmd.Payload), 200);
        }
    }
}
