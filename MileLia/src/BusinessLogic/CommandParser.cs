using MileLia.Model;
using MileLia.Utilities;
using System;
using System.Linq;

namespace MileLia.BusinessLogic
{
    /// <summary>
    /// CommandParser class used to parse the response received from the tool to the application Command object.
    /// </summary>
    public class CommandParser
    {
        /// <summary>
        /// Enum for the types of Application commands
        /// </summary>
        public enum Commands
        {
            /// <summary>
            /// To get the pages data from the tool
            /// </summary>
            GET_PAGES,
            /// <summary>
            /// To set the data to the tool
            /// </summary>
            SET_PAGE,
            /// <summary>
            /// To perform a wireless firmware download
            /// </summary>
            WIRELESS_PAGE,
            /// <summary>
            /// Whether to start (SUCCESS) or abort a session (ERROR_TIME_SYNC)
            /// </summary>
            DATE_TIME_SYNC,
            /// <summary>
            /// To notify the completion of the firmware update process
            /// </summary>
            EOR,
            /// <summary>
            /// A page the tool sends unasked; no reply type is parsed into it
            /// </summary>
            BroadCast
        };

        public static bool isdatasenttotool = true;

            /// <summary>
            /// Method used to parse the response received from the tool and generate a Command object for the same.
            /// </summary>
            /// <param name="response"></param>
            /// <returns></returns>
            public static Command ParseResponse(byte[] response)
        {
            Command commandResponse = null;
            byte MessageType = 0;
            byte PageIdHigh = 0;
            byte PageIdLow = 0;
            byte CheckSum = 0;
            byte[] ToolIdentifier = new byte[4];
            if (response.Length > 4)
            {
                for (int i = 0; i < 4; i++)
                {
                    ToolIdentifier[i] = response[i];
                }
            }
            if (response.Length >= 5)
            {
                MessageType = response[4];
            }
            if (response.Length >= 6)
            {
                PageIdHigh = response[5];
            }
            if (response.Length >= 7)
            {
                PageIdLow = response[6];
            }
            switch (MessageType)
            {
                case Constants.MSGTYPE_RESPONSE_GET_PAGES:
                    commandResponse = GenerateGetPagesResponseCommand(response, commandResponse, ToolIdentifier, MessageType, PageIdHigh, PageIdLow, CheckSum);
                    break;
                case Constants.MSGTYPE_RESPONSE_SET_PAGE:
                    commandResponse = GenerateSetPagesResponseCommand(response, commandResponse, ToolIdentifier, MessageType, PageIdHigh, PageIdLow, CheckSum);
                    break;
                case Constants.MSGTYPE_RESPONSE_WIRELESS_PAGE:
                    commandResponse = GenerateWirelessPageResponseCommand(response, commandResponse, ToolIdentifier, MessageType, PageIdHigh, PageIdLow, CheckSum);
                    break;
                case Constants.MSGTYPE_RESPONSE_DATE_TIME_SYNC:
                    commandResponse = GenerateDateTimeSyncResponseCommand(response, commandResponse, ToolIdentifier, MessageType, PageIdHigh, PageIdLow, CheckSum);
                    break;
                case Constants.MSGTYPE_RESPONSE_EOR:
                    commandResponse = GenerateEorResponseCommand(response, commandResponse, ToolIdentifier, MessageType, PageIdHigh, PageIdLow, CheckSum);
                    break;
                case Constants.MSGTYPE_RESPONSE_FAC:
                    commandResponse = GenerateEorResponseCommand(response, commandResponse, ToolIdentifier, MessageType, PageIdHigh, PageIdLow, CheckSum);
                    break;
                default:
                    return null;
            }
            return commandResponse;
        }

        /// <summary>
        /// Method used to generate a EOR Response command
        /// </summary>
        /// <param name="response"></param>
        /// <param name="command"></param>
        /// <param name="ToolIdentifier"></param>
        /// <param name="MessageType"></param>
        /// <param name="PageIdHigh"></param>
        /// <param name="PageIdLow"></param>
        /// <param name="CheckSum"></param>
        /// <returns></returns>
        private static Command GenerateEorResponseCommand(byte[] response, Command command, byte[] ToolIdentifier, byte MessageType, byte PageIdHigh, byte PageIdLow, byte CheckSum)
        {
            command = GenerateCommand(MessageType);
            byte[] payload = new byte[64];
            if (response.Length >= 64 + 14 - 8)
            {
                for (int i = 0; i < payload.Length; i++)
                {
                    payload[i] = response[5 + i];
                }
            }
            if (command != null)
            {
                command.ToolId = ToolIdentifier;
                command.Payload = payload;
            }
            return command;
        }

        /// <summary>
        /// Method used to generate a DateTime Sync Response command
        /// </summary>
        /// <param name="response"></param>
        /// <param name="command"></param>
        /// <param name="ToolIdentifier"></param>
        /// <param name="MessageType"></param>
        /// <param name="PageIdHigh"></param>
        /// <param name="PageIdLow"></param>
        /// <param name="CheckSum"></param>
        /// <returns></returns>
        private static Command GenerateDateTimeSyncResponseCommand(byte[] response, Command command, byte[] ToolIdentifier, byte MessageType, byte PageIdHigh, byte PageIdLow, byte CheckSum)
        {
            command = GenerateCommand(MessageType);
            byte[] payload = new byte[8];
            if (response.Length >= 8 + 14 - 8)
            {
                for (int i = 0; i < payload.Length; i++)
                {
                    payload[i] = response[5 + i];
                }
            }
            if (command != null)
            {
                command.ToolId = ToolIdentifier;
                command.Payload = payload;
                command.PageNumber = -1;
            }
            return command;
        }

        /// <summary>
        /// Method used to generate a wireless page Response command
        /// </summary>
        /// <param name="response"></param>
        /// <param name="command"></param>
        /// <param name="ToolIdentifier"></param>
        /// <param name="MessageType"></param>
        /// <param name="PageIdHigh"></param>
        /// <param name="PageIdLow"></param>
        /// <param name="CheckSum"></param>
        /// <returns></returns>
        private static Command GenerateWirelessPageResponseCommand(byte[] response, Command command, byte[] ToolIdentifier, byte MessageType, byte PageIdHigh, byte PageIdLow, byte CheckSum)
        {
            if (response.Length >= 7)
            {
                CheckSum = response[6];
            }
            command = GenerateCommand(MessageType);
            if (command != null)
            {
                command.ToolId = ToolIdentifier;
                command.Payload = null;
                command.PageNumber = -1;
                if (response.Length >= 6)
                {
                    command.CommandResponseCode = response[5];
                }
            }
            if (command.CommandResponseCode == 1)
            {
                isdatasenttotool = false;
            }
            else
            {
                isdatasenttotool = true;
            }
            return command;
        }

        /// <summary>
        /// Method used to generate a set page Response command
        /// </summary>
        /// <param name="response"></param>
        /// <param name="command"></param>
        /// <param name="ToolIdentifier"></param>
        /// <param name="MessageType"></param>
        /// <param name="PageIdHigh"></param>
        /// <param name="PageIdLow"></param>
        /// <param name="CheckSum"></param>
        /// <returns></returns>
        private static Command GenerateSetPagesResponseCommand(byte[] response, Command command, byte[] ToolIdentifier, byte MessageType, byte PageIdHigh, byte PageIdLow, byte CheckSum)
        {
            if (response.Length >= 8)
            {
                CheckSum = response[7];
            }
            command = GenerateCommand(MessageType);
            if (command != null)
            {
                command.ToolId = ToolIdentifier;
                byte[] PageId = new byte[] { PageIdHigh, PageIdLow };
                command.PageNumber = Util.ConvertBytesToInt(PageId);
                command.Payload = null;
            }
            return command;
        }

        /// <summary>
        /// Method used to generate a get page Response command
        /// </summary>
        /// <param name="response"></param>
        /// <param name="command"></param>
        /// <param name="ToolIdentifier"></param>
        /// <param name="MessageType"></param>
        /// <param name="PageIdHigh"></param>
        /// <param name="PageIdLow"></param>
        /// <param name="CheckSum"></param>
        /// <returns></returns>
        private static Command GenerateGetPagesResponseCommand(byte[] response, Command command, byte[] ToolIdentifier, byte MessageType, byte PageIdHigh, byte PageIdLow, byte CheckSum)
        {
            byte[] payload = new byte[64];
            if (response.Length >= 64 + 16 - 8)
            {
                for (int i = 0; i < payload.Length; i++)
                {
                    payload[i] = response[7 + i];
                }
            }
            if (response.Length >= 64 + 16 - 8)
            {
                CheckSum = response[71];
            }
            command = GenerateCommand(MessageType);
            if (command != null)
            {
                command.ToolId = ToolIdentifier;
                int PageNumber = Util.CombineConvertBytesToInt(PageIdHigh, PageIdLow);
                if (PageNumber >= 0)
                {
                    command.PageNumber = PageNumber;
                }
                command.Payload = payload;
            }
            return command;
        }

        /// <summary>
        /// Method used to generate a command object based on the message type received in the response
        /// </summary>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public static Command GenerateCommand(byte msgType)
        {
            Command response = new Command();
            switch (msgType)
            {
                case Constants.MSGTYPE_RESPONSE_GET_PAGES:
                    response.CommandId = Commands.GET_PAGES;
                    break;
                case Constants.MSGTYPE_RESPONSE_SET_PAGE:
                    response.CommandId = Commands.SET_PAGE;
                    break;
                case Constants.MSGTYPE_RESPONSE_WIRELESS_PAGE:
                    response.CommandId = Commands.WIRELESS_PAGE;
                    break;
                case Constants.MSGTYPE_RESPONSE_DATE_TIME_SYNC:
                    response.CommandId = Commands.DATE_TIME_SYNC;
                    break;
                case Constants.MSGTYPE_RESPONSE_EOR:
                    response.CommandId = Commands.EOR;
                    break;
            }
            return response;
        }
    }
}
