/*
 * Holds the shared constants: message-type bytes for the tool protocol, parameter display names,
 * mode, model and key strings, and display image sizing values. CommandParser.ParseResponse reads
 * the byte at offset 4 of a reply and matches it against the MSGTYPE_RESPONSE values.
 */
namespace MileLia.BusinessLogic
{
    /// <summary>
    /// Class to hold the constants that are used through the application
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The page, set-page, wireless and date-time request codes are their reply codes with the
        /// high bit set: 0x85/0x05, 0x86/0x06, 0x87/0x07, and 145 is 0x91, pairing with 0x11.
        /// </summary>
        public const byte MSGTYPE_REQUEST_GET_PAGE = 0x85;
        public const byte MSGTYPE_COMMIT_WIRELESS_PAGE = 0x87;
        public const byte MSGTYPE_COMMIT_DATE_TIME = (byte)145;
        public const byte MSGTYPE_REQUEST_GET_PAGES = 0x8A;
        public const byte MSGTYPE_REQUEST_SET_PAGE = 0x86;
        /// <summary>
        /// The MSGTYPE_RESPONSE values must stay const because CommandParser uses them as switch
        /// case labels. Changing one changes which replies ParseResponse recognizes, and a byte
        /// matching none of them makes it return null.
        /// </summary>
        public const byte MSGTYPE_RESPONSE_GET_PAGES = 0x05;
        public const byte MSGTYPE_RESPONSE_SET_PAGE = 0x06;
        public const byte MSGTYPE_RESPONSE_WIRELESS_PAGE = 0x07;
        public const byte MSGTYPE_RESPONSE_DATE_TIME_SYNC = 0x11;
        public const byte MSGTYPE_RESPONSE_EOR = 0x04;
        /// <summary>
        /// ParseResponse sends FAC replies down the same path as EOR replies, but GenerateCommand
        /// has no case for this value, so it sets no CommandId for them.
        /// </summary>
        public const byte MSGTYPE_RESPONSE_FAC = 0xA6;
        public const string PARAM_ACCLERATION = "Acceleration";
        public const string PARAM_FREESPEED = "Free Speed";
        public const string PARAM_SHIFTDOWNSPEED = "Shift Down Speed";
        public const string PARAM_ANGLE_TARGET = "Angle Target";
        public const string PARAM_ANGLE_HIGH_LIMIT = "Angle High Limit";
        public const string PARAM_ANGLE_LOW_LIMIT = "Angle Low Limit";
        public const string PARAM_LOWLIMIT = "Low Limit";
        public const string PARAM_SHIFTDOWNPOINT = "Shift Down Point";
        public const string PARAM_TORQUE_TARGET = "Torque Target";
        public const string PARAM_TORQUE_HIGH_LIMIT = "Torque High Limit";
        public const string PARAM_TORQUE_LOW_LIMIT = "Torque Low Limit";
        public const string PARAM_TORQUE_THRESHOLD_COUNTING_ANGLE = "Torque Threshold for Counting Angle";
        public const string PARAM_STEP_TIMEOUT = "Step TimeOut";
        public const string PARAM_PANID = "PAN Id";
        public const string PARAM_SLEEPTIMEOUT = "Sleep Timeout";
        public const string PARAM_HEADLIGHTTIMEOUT = "HeadLight Timeout";
        public const string PARAM_EORBUFFERCOUNT = "EOR Buffer Count";
        public const string PARAM_DIRECTION = "Direction";
        public const string PARAM_ALERT = "Audible Alert";
        public const string PARAM_REVERSESPEED = "Reverse Speed";
        public const string PARAM_GANGDECREMENT = "Gang Decrement";
        public const string PARAM_GANGCOUNT = "Gang Count";
        public const string PARAM_CYCLEDEAY = "Cycle Delay";
        public const string KEY_CYCLE_PASS = "Pass";
        public const string KEY_CYCLE_FAIL = "Fail";
        public const int TEMP_EXISTS = 1;//To Identify the temporary firmware
        public const int NEWDISPLAY_EXISTS = 2;
        public const int ONLY_OLDDISPLAY_EXISTS = 3;
        public enum ETSModeTypes
        {
            Direct,
            Ergonomics,
            Performance,
            Productivity
        }
        /// <summary>
        /// These are static readonly, not const, so they cannot be used as case labels, and code in
        /// other assemblies reads their values at run time.
        /// </summary>
        public static readonly string KEY_TORQUE = "Torque";
        public static readonly string KEY_ANGLE = "Angle";
        public static readonly string KEY_TORQUEANGLE = "Torque + Angle";
        public static readonly string KEY_ASSEMBLY = "Assembly";
        public static readonly string KEY_INDUSTRIAL = "Industrial";
        public static readonly string TOOL_MODEL_QXX = "QXX";
        public static readonly string TOOL_MODEL_QXC = "QXC";
        public static readonly string TOOL_MODEL_QXN = "QXN";
        /// <summary>
        /// Display Data Constants
        /// </summary>
        public static int DISPLAY_BUFFER_SIZE = 102400; // 100KB
        public static long DISPLAY_START_ADDRESS = 0x08001000;
        public static byte DISPLAY_FILL_TYPE = 0xFF;
        public static byte DISPLAY_PAGE_SIZE = 64;
        public static string DL_TEMP_VERSION = "3.0.0.0";
        public static string NEWDISPLAY_VERSION = "3.1.0.0";
    }
}
