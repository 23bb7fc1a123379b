/*
 * Holds the app's shared values as static members. These are fixed USB ids, folder paths, file
 * extensions, key strings, messages, bit masks and small numeric codes, along with writable fields
 * that describe the connected tool and serial port, which any code can read or overwrite. Const
 * members are copied into the calling code at compile time, while static readonly ones are read at
 * run time, so changing a const means rebuilding everything that uses it. The writable fields are
 * plain statics without synchronization, so every thread sees the last value written.
 */
using System;
using Android.Support.V4.App;
using Hoho.Android.UsbSerial.Driver;
using Hoho.Android.UsbSerial.Extensions;

namespace MileLia.Droid.Utilities
{
	/// <summary>
	/// Every member is static or const, so callers use it by class name and never need an instance.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// Static readonly, not const: they cannot be reassigned, but they also cannot serve as
		/// switch case labels.
		/// </summary>
		public static readonly int VENDOR_ID = 7035;
		public static readonly int PRODUCT_ID = 18;
		/// <summary>
		/// Int fields without an initializer, such as this one, LoadConfigPageStart and
		/// ToolConfigurationID, start at 0 and are shared process-wide.
		/// </summary>
		public static int currentConfiguration;
		/// <summary>
		/// Members are numbered from 0 in order, so MCE is 0 and Radio is 4.
		/// </summary>
		public enum FirmwareTypes { MCE, Display, BootLoader, Temp, Radio }
		/// <summary>
		/// A public non-readonly array, so any caller can replace the reference or change any of
		/// its four bytes. Copy it before editing if other code compares against it.
		/// </summary>
		public static byte[] DisplayImageID = new byte[] { 0x35, 0x32, 0x33, 0x04 };
		/// <summary>
		/// No initializer, so it is null until assigned, and reading its Length before then throws
		/// NullReferenceException.
		/// </summary>
		public static byte[] BootloaderImageID;
		public static readonly String MCEFirmware = "MCE_UPDATE";
		public static readonly String DisplayFirmware = "DISPLAY_UPDATE";
		public static bool IsAutoJumpEnabled = false;
		public static int LoadConfigPageStart;
		public static int configId = 0;
		public static readonly String URL = "http://www.tools-vendor.example/connect";
		public static readonly String MailTo = "mailto:support@tools-vendor.example";
		public static readonly String CallTo = "tel:1-555-010-0000";
		public static readonly String URL_TermsOfService = "https://company.tools-vendor.example/terms-of-use.html";
		public static readonly String URL_PrivacyPolicy = "https://company.tools-vendor.example/privacy-policy.html";
		public static readonly int OPERATION_TIMEOUT = 7000;
		/// <summary>
		/// Directory constants like this one have no trailing slash, so a file name needs a
		/// separator or Path.Combine before it.
		/// </summary>
		public static readonly String BackupDirectory = "/sdcard/MileLia/Backup";
		public static readonly String AuditLogsDirectory = "/sdcard/MileLia/AuditLogs";
		public static readonly String ConfigurationFilesDirectory = "/sdcard/MileLia/Configurations";
		public static readonly String ToolCycleLogFilesDirectory = "/sdcard/MileLia/CycleLogs";
		public static readonly String FirmwareDirectory = "/sdcard/MileLia/Firmware";
		/// <summary>
		/// The Downloads and Cloud folders sit under FirmwareDirectory, and the MCE and Display
		/// paths below sit under those.
		/// </summary>
		public static readonly String FirmwareDirectoryLocal = "/sdcard/MileLia/Firmware/Downloads";
		public static readonly String FirmwareDirectoryCloud = "/sdcard/MileLia/Firmware/Cloud";
		/// <summary>
		/// These four paths end in a slash, so a name appends directly: MCEFirmwareLocalPath + "a"
		/// + MCE_FILE_FORMAT ends in "/Downloads/MCE/a.out".
		/// </summary>
		public static readonly String MCEFirmwareLocalPath = "/sdcard/MileLia/Firmware/Downloads/MCE/";
		public static readonly String DisplayFirmwareLocalPath = "/sdcard/MileLia/Firmware/Downloads/Display/";
		public static readonly String MCEFirmwareCloudPath = "/sdcard/MileLia/Firmware/Cloud/MCE/";
		public static readonly String DisplayFirmwareCloudPath = "/sdcard/MileLia/Firmware/Cloud/Display/";
		/// <summary>
		/// The two values differ in form, "RIGHTKEY" against "LEFT_KEY", so lookups should use
		/// these fields rather than retyped text.
		/// </summary>
		public static readonly String RightKey = "RIGHTKEY";
		public static readonly string LeftKey = "LEFT_KEY";
		/// <summary>
		/// Writable, unlike the readonly RightKey above, so any code can replace it.
		/// </summary>
		public static string AES_RIGHTKEY = "";
		/// <summary>
		/// Connection state shared by every screen. ToolId is null until assigned.
		/// </summary>
		public static bool isToolConnected = false;
		public static string ToolId;
		public static int ToolConfigurationID;
		public static string ToolTypeId="";
		/// <summary>
		/// One-letter codes compared as strings, so the comparison is case-sensitive and "p"
		/// matches neither.
		/// </summary>
		public static readonly string PISTOL_TOOL = "P";
		public static readonly string ANGLE_TOOL = "A";
		public static string LAST_BOTTOM_BAR_MESSAGE = "";
		public static string CONNECTED_TOOL_BOTTOM_BAR_MESSAGE = "";
		/// <summary>
		/// Each field holds one port, null until assigned, and a later assignment replaces it for
		/// every reader.
		/// </summary>
		public static UsbSerialPortInfo USBSerialPort;
		public static UsbSerialPort SerialPort;
		public static bool LOG_DEBUG = false;
		public static bool SAVE_DEBUG_LOGS = true;

		/// <summary>
		/// Key strings are matched exactly, including case and embedded spaces, so "Cycle Delay"
		/// and "CycleDelay" are different keys. Changing a value means data stored under the old
		/// text is no longer found.
		/// </summary>
		public static readonly String KEY_GANGCOUNT_VALUE = "GangCount";
		public static readonly String KEY_CYCLEDELAY_VALUE = "Cycle Delay";
		public static readonly String KEY_REVERSESPEED_VALUE = "Reverse Speed";
		public static readonly String KEY_CURRENT_CONFIGURATION_STRATEGY = "CurrentConfigStrategy";
		public static readonly String KEY_TARGET_VALUE = "TargetVal";
		public static readonly String KEY_TARGET_VALUE_UNIT = "TargetTorqueValUnit";
		public static readonly String KEY_HIGH_LIMIT_VALUE = "HighLimitVal";
		public static readonly String KEY_LOW_LIMIT_VALUE = "LowLimitVal";
		public static readonly String KEY_FREE_SPEED_VALUE = "FreeSpeedVal";
		public static readonly String KEY_SHIFT_DOWN_SPEED_VALUE = "ShiftDownSpeedVal";
		public static readonly String KEY_SHIFT_DOWN_POINT_VALUE = "ShiftDownPointVal";
		public static readonly String KEY_ACCELERATION_VALUE = "AcclerationVal";
		public static readonly String KEY_THRESHOLD_COUNTING_ANGLE_VALUE = "ThresholdCountingAngleVal";
		public static readonly String KEY_STEP_TIMEOUT_VALUE = "StepTimeOut";
		public static readonly String KEY_PANID_VALUE = "PanId";
		public static readonly String KEY_HEADLIGHTTIMEOUT_VALUE = "HeadLightTimeout";
		public static readonly String KEY_SLEEPTIMEOUT_VALUE = "SleepTimeout";
		public static readonly String KEY_OFF = "Off";
		public static readonly String KEY_GANGCOMPLETE = "Gang Complete";
		public static readonly String KEY_FAILED = "For Failed Cycle";
		public static readonly String KEY_HARD = "Hard";
		public static readonly String KEY_SOFT = "Soft";
		public static readonly String KEY_EORBUFFERCOUNT_VALUE = "EOR Buffer Count";
		/// <summary>
		/// The same rule applies to these keys: altering the text strands whatever was saved under
		/// the previous value.
		/// </summary>
		public static readonly String PREFERENCEKEY_AES_LEFTKEY = "AES_LEFTKEY";
		public static readonly String PREFERENCEKEY_TORQUE_UNITS = "TORQUE_UNITS_SELECTED";
		public static readonly String PREFERENCEKEY_USERMODE = "USER_MODE_SELECTED";
		public static readonly String PREFERENCEKEY_TOOL_STRATEGY = "TOOL_STRATEGY_SELECTED";
		public static readonly String PREFERENCEKEY_LANGUAGE = "LANG_SELECTED";
		public static readonly String PREFERENCEKEY_FIRST_TIME = "FIRST_TIME";
		public static readonly String PREFERENCEKEY_WRITE_PERMISSIONS = "WritePermissions";
		public static readonly String PREFERENCEKEY_CONFIGURATIONMODE = "CONFIGURATION_MODE_SELECTED";
		public static readonly String PREFERENCEKEY_RFCHANNEL = "RFCHANNEL_SELECTED";
		public static readonly String PREFERENCEKEY_TRANSMITPOWER = "TRANSMITPOWER_SELECTED";
		public static readonly String PREFERENCEKEY_AUDIBLEALERT = "AUDIBLEALERT_SELECTED";
		public static readonly String PREFERENCEKEY_SOCKETSELECTION = "SOCKETSELECTION_SELECTED";
		public static readonly String PREFERENCEKEY_RESETCONFIG = "RESETCONFIG_SELECTED";
		public static readonly String PREFERENCEKEY_AUTOJUMPTOCONFIG = "AUTOJUMPTOCONFIG_SELECTED";
		public static readonly String PREFERENCEKEY_JOINTTYPE = "JOINTTYPE_SELECTED";
		public static readonly String PREFERENCEKEY_CALIBRATRION = "CALIBRATION";
		/// <summary>
		/// All eleven fragment key values are distinct, so none collide when used together as
		/// dictionary keys.
		/// </summary>
		public static readonly String KEY_VIRTUALMODE_FRAGMENT = "VIRTUALMODE";
		public static readonly String KEY_TOOLSETTINGS_FRAGMENT = "TOOL_SETTINGS";
		public static readonly String KEY_CLONE_FRAGMENT = "CLONE";
		public static readonly String KEY_TOOLLOGS_FRAGMENT = "TOOL_LOGS";
		public static readonly String KEY_AUDITLOGS_FRAGMENT = "AUDIT_LOGS";
		public static readonly String KEY_APPSETTINS_FRAGMENT = "APP_SETTINGS";
		public static readonly String KEY_ABOUTAPP_FRAGMENT = "ABOUT_APP";
		public static readonly String KEY_MORECONFIGURATIONS_FRAGMENT = "MORE_CONFIGURATIONS";
		public static readonly String KEY_HOMETOOLSETTING_FRAGMENT = "HOME_TOOLSETTINGS";
		public static readonly String KEY_ETSSETUP_FRAGMENT = "ETS_SETUP";
		public static readonly String KEY_UTILITIES_FRAGMENT = "TOOL_UTILITIES";
		public static readonly String LOADING = "Data loading status";
		/// <summary>
		/// The trailing space lets a number be appended directly: "Page " + 3 gives "Page 3".
		/// </summary>
		public static readonly String KEY_PAGE = "Page ";

		public static bool registered_User = false;
		/// <summary>
		/// Float thresholds: 6.3f widens to 6.300000190734863 as a double, so an exact comparison
		/// against the double 6.3 is false.
		/// </summary>
		public static readonly float MAX_THRESHOLD_PISTOL = 6.3f;
		public static readonly float MAX_THRESHOLD_ANGLE = 40.0f;
		/// <summary>
		/// Starts at 0, which matches none of the three codes below (1, 2, 3). TempFile_required
		/// also starts at 0.
		/// </summary>
		public static int Bootloader_required = 0;
		public static int TempFile_required;
		/// <summary>
		/// Being const, these three codes can be used as switch case labels, unlike the static
		/// readonly fields.
		/// </summary>
		public const int TEMP_REQUIRED = 1;
		public const int NEWDISPLAY_EXISTS = 2;
		public const int NEED_BOOTLOADER_FILE = 3;
		public static string DL_TEMP_VERSION = "3.0.0.0";
		public static string DL_Version = "2.0.0.0";
		public static string NEWDISPLAY_VERSION = "3.1.0.0";
		/// <summary>
		/// The literal holds MM\/dd\/yyyy. In a .NET custom format the backslash makes each '/' a
		/// literal slash rather than the culture's date separator, and HH is 24-hour. So month 3,
		/// day 7 at 14:05:09 formats as "03/07/&lt;year&gt; 14:05:09" in every culture.
		/// </summary>
		public static readonly String DATETIME_FORMAT = "MM\\/dd\\/yyyy HH:mm:ss";
		/// <summary>
		/// "Fault" is a substring of "No Fault", so Contains("Fault") is true for both. Only an
		/// equality check tells them apart.
		/// </summary>
		public static readonly String CYCLE_LOGS_NO_FAULT = "No Fault";
		public static readonly String CYCLE_LOGS_FAULT = "Fault";
		public static readonly String KEY_TORQUE = "Torque";
		public static readonly String KEY_ANGLE = "Angle";
		public static readonly String KEY_TORQUEANGLE = "Torque + Angle";
		public static readonly String KEY_PREVAILINGTORQUE = "Prevailing Torque";
		public static readonly String KEY_ASSEMBLY = "Assembly";
		public static readonly String KEY_INDUSTRIAL = "Industrial";
		/// <summary>
		/// KEY_POUND_INCH, KEY_POUND_FEET and KEY_DECI_NMETER below hold the same text as these, so
		/// either field compares equal.
		/// </summary>
		public static readonly String KEY_TORQUE_UNIT_NM = "Nm";
		public static readonly String KEY_TORQUE_UNIT_IN_LBS = "In-lbs";
		public static readonly String KEY_TORQUE_UNIT_FT_LBS = "Ft-lbs";
		public static readonly String KEY_TORQUE_UNIT_DNM = "d-Nm";
		public static readonly String KEY_ENGLISH_US = "English US";
		public static readonly String KEY_ENGLISH_UK = "English UK";
		public static readonly String KEY_FRENCH = "French";
		public static readonly String KEY_SPANISH = "Spanish";
		public static readonly String KEY_GERMAN = "German";
		public static readonly String KEY_CHINESE_TRADITIONAL = "Chinese(Traditional)";
		public static readonly String KEY_CHINESE_SIMPLIFIED = "Chinese(Simplified)";
		public static readonly String KEY_CONNECTED = "Connected to QX Tool";
		public static readonly String KEY_TIME_SYNC_SUCCESS = "Time Sync Success";
		public static readonly String KEY_UNABLE_TO_LOAD_CONFIG = "Unable to load configuration";
		public static readonly String KEY_SUCCESS_LOAD_CONFIG = "Successfully loaded the configuration";
		public static readonly String KEY_UNABLE_TO_RESTORE_MAX_TORQUE_HIGHER = "Unable to restore since max torque is higher";
		public static readonly String KEY_SUCCESS_CYCLE_LOGS = "Cycle Logs Saved Successfully";
		public static readonly String KEY_SUCCESS_UPDATE_TORQUE_DISPLAY_UNITS = "Torque display units updated successfully";
		public static readonly String KEY_SUCCESS_RESTORE = "Restore completed successfully";
		public static readonly String KEY_SUCCESS_SET_CONFIG = "Set tool configuration completed successfully";
		public static readonly String KEY_RATTLER_MODE = "Set current rattler mode completed successfully";
		public static readonly String KEY_ETS_MODE_ENABLE = "ETS is Enabled";
		public static readonly String KEY_ETS_MODE_DISABLE = "ETS is Disabled";
		public static readonly String KEY_SUCCESS_BACKUP = "Backup completed successfully";
		public static readonly String KEY_COPY_RADIO_CEL = "Trying to copy from anaren radio board to cel radio board";
		public static readonly String KEY_COPY_CEL_TO_RADIO = "Trying to copy from cel radio board to anaren radio board";
		public static readonly String KEY_SUCCESS_DELETE_CONFIG = "Deleted current settings in Configuration 1 successfully";
		/// <summary>
		/// These prefixes end in ": ", so an appended number reads "Reading Page Number: 5".
		/// </summary>
		public static readonly String KEY_READ_CYCLE_LOGS = "Reading Cycle Logs Page Number: ";
		public static readonly String KEY_NOTIFY_RESTORE_SAME_TOOL = "Trying to restore to the same tool.Are you sure you want to restore?";
		public static readonly String KEY_UNABLE_TO_RESTORE = "Unable to restore since connected model is different from the backup model";
		public static readonly String KEY_READ_PAGE_NUMBER = "Reading Page Number: ";
		public static readonly String KEY_WRITE_PAGE_NUMBER = "Writing Page Number: ";
		public static readonly string WRONG_CONFIG_LOADING = "Cannot load different config data.";
		public static readonly string NO_DRIVER = "Driver specified in extra tag not found.";
		public static readonly String NO_SERIAL_DEVICE = "No serial device";
		public static int StepsProgrammedInConfig1 = 0;
		/// <summary>
		/// Two-letter language codes. The country codes follow after PREFERENCEKEY_DIRECTION, which
		/// is a key string like the other PREFERENCEKEY_* values.
		/// </summary>
		public static readonly String KEY_LOCALE_ENGLISH = "en";
		public static readonly String KEY_LOCALE_FRENCH = "fr";
		public static readonly String KEY_LOCALE_GERMAN = "de";
		public static readonly String KEY_LOCALE_SPANISH = "es";
		public static readonly String KEY_LOCALE_CHINESE = "zh";
		public static readonly String PREFERENCEKEY_DIRECTION = "DIRECTION_SELECTED";
		public static readonly String KEY_LOCALE_UK_COUNTRY_CODE = "gb";
		public static readonly String KEY_LOCALE_FRANCE_COUNTRY_CODE = "Fr";
		public static readonly String KEY_LOCALE_TAIWAN_COUNTRY_CODE = "tw";
		/// <summary>
		/// Extensions include the dot, as Path.GetExtension returns them: "x" + CONFIG_FILE_FORMAT
		/// is "x.cfg". DISPLAYFIRMWARE_FILE_FORMAT and DISPLAY_FILE_FORMAT are both ".hex", so the
		/// extension alone cannot tell those files apart.
		/// </summary>
		public static readonly String MCE_FILE_FORMAT = ".out";
		public static readonly String DISPLAYFIRMWARE_FILE_FORMAT = ".hex";
		public static readonly String CONFIG_FILE_FORMAT = ".cfg";
		public static readonly String BACKUP_FILE_FORMAT = ".bac";
		public static readonly String CYCLE_LOGS_FILE_FORMAT = ".csv";
		public static readonly String DISPLAY_FILE_FORMAT = ".hex";
		public static readonly String KEY_ANY = "Any";
		public static readonly String KEY_INTERNAl = "Internal";
		public static readonly String KEY_EXTERNAL = "External";
		/// <summary>
		/// Small numbers used as array sizes, offsets, counts and decimal places.
		/// </summary>
		public const int ZERO = 0, ONE = 1, TWO = 2, FOUR = 4, FIVE = 5, NINE = 9, FIFTEEN = 15, TWENTY = 20;
		/// <summary>
		/// The same value as TWO, kept under its own name.
		/// </summary>
		public const int TWO_DECIMAL_PLACES = 2;
		/// <summary>
		/// Placeholder for a step detail the caller leaves unset.
		/// </summary>
		public const int X = 0;
		/// <summary>
		/// Bit values and masks of the page bytes: bit 0 (direction, flags), bit 2 (simplified
		/// display, failed-cycle alert), bit 4 (gang-complete alert).
		/// </summary>
		public const int SET_BIT_0 = 0x01, SET_BIT_2 = 0x04, SET_BIT_4 = 0x10, MASK_SET_BIT_0 = 0x01;
		/// <summary>
		/// These masks equal SET_BIT_4 (0x10) and SET_BIT_2 (0x04). For a byte 0x14, 0x14 &amp;
		/// 0x10 is 0x10 and 0x14 &amp; 0x04 is 0x04, so both bits are set. For 0x10, 0x10 &amp;
		/// 0x04 is 0.
		/// </summary>
		public const int AUDIBLE_ALERT_CYCLE_END_MASK = 0x10, AUDIBLE_ALERT_RATTLER_MASK = 0x04;
		/// <summary>
		/// The same two bits written in decimal: 16 is 0x10 and 4 is 0x04.
		/// </summary>
		public const int MASK_BEEP_ON_TIGHTENING_CYCLE_END = 16, MASK_BEEP_WHEN_OPERATING_TOOL = 4;
		/// <summary>
		/// Page-write request type (MileLia.BusinessLogic.Constants.MSGTYPE_REQUEST_SET_PAGE).
		/// </summary>
		public const int WRITE_BULK = 0x86;
		/// <summary>
		/// Step numbers are one-based, from 1 to 3.
		/// </summary>
		public const int CONFIGURATION_TIGHTENING_STEP_1 = 1, CONFIGURATION_TIGHTENING_STEP_2 = 2, CONFIGURATION_TIGHTENING_STEP_3 = 3;
		/// <summary>
		/// Parameter names of ModifyToolConfiguration (as MileLia.BusinessLogic.Constants.PARAM_*).
		/// </summary>
		public const string AUDIBLE_ALERT = "Audible Alert", DIRECTION = "Direction";
		/// <summary>
		/// A single member, PREVAILINGTORQUE, with value 0.
		/// </summary>
		public enum ConfigParam { PREVAILINGTORQUE }
		public const int TWO_HUNDRED = 200;
		public const float MIN_TARGET = 1f;
		/// <summary>
		/// Step direction: 1 tightens (clockwise).
		/// </summary>
		public const int DirectionCW = 1;
		/// <summary>
		/// Display unit codes, numbered as Util.TorqueUnits, and the names Util.TorqueDispUnits takes.
		/// </summary>
		public const int Nm = 0, Inlb = 1, Ftlb = 2, dNm = 3;
		public static readonly String KEY_POUND_INCH = "In-lbs";
		public static readonly String KEY_POUND_FEET = "Ft-lbs";
		public static readonly String KEY_DECI_NMETER = "d-Nm";
		/// <summary>
		/// Percentages passed to Util.GetPercentVal.
		/// </summary>
		public const float TIGHTENINGSPEED_20_PERCENT = 20f, TIGHTENINGSPEED_50_PERCENT = 50f, TIGHTENINGSPEED_80_PERCENT = 80f,
			TIGHTENINGSPEED_100_PERCENT = 100f, TIGHTENINGSPEED_120_PERCENT = 120f;
		/// <summary>
		/// configsData key (first page) of configuration 1.
		/// </summary>
		public const int KEY_ConfigIndex1 = 100;
		/// <summary>
		/// MCE flashing: delays in milliseconds and messages to the listener.
		/// </summary>
		public const int ONE_SECOND = 1000, FIVE_SECOND = 5000, FIVESECOND = 5000;
		/// <summary>
		/// The two checksum prefixes below end in ": ", so a checksum value can be appended
		/// directly.
		/// </summary>
		public static readonly String WAIT_DONT_DISCONNECT_TOOL = "Please wait, do not disconnect the tool";
		public static readonly String WAIT_FIRMWAREFILE_SECTION = "Writing firmware file, checksum: ";
		public static readonly String FIRMWARE_CHECK = "Firmware checksum: ";
		/// <summary>
		/// Upper-case result tokens. Comparisons with them are case-sensitive.
		/// </summary>
		public static readonly String SUCCESS_MESSAGE = "SUCCESS";
		public static readonly String FAILED_MESSAGE = "FAILED";
		public static readonly String FIRMWARE_MISMATCH = "FIRMWARE_MISMATCH";

	}
}
