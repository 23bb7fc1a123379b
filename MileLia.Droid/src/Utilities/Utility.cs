using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Hardware.Usb;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MileLia.Droid.Utilities
{
	/// <summary>
	/// App-wide helpers: the user's stored selections, their localized labels, database inserts,
	/// file and folder helpers, backup encryption and USB driver discovery.
	/// </summary>
	public static class Utility
	{
		/// <summary>
		/// Strategy values as stored and as CustomConfigurationData.Strategy holds them.
		/// </summary>
		public const int TorqueIndex = 0;
		public const int AngleIndex = 1;

		// The list orders below are the radio-group orders of the screens that edit each
		// selection; the stored value is the index into them.
		static readonly string[] TorqueUnitKeys = { Constants.KEY_TORQUE_UNIT_NM, Constants.KEY_TORQUE_UNIT_IN_LBS, Constants.KEY_TORQUE_UNIT_FT_LBS, Constants.KEY_TORQUE_UNIT_DNM };
		static readonly string[] UserModeKeys = { Constants.KEY_ASSEMBLY, Constants.KEY_INDUSTRIAL };
		// AppSettingsFragment: browser default, English, Chinese, French, German, Italian, Spanish; then
		// Portuguese and Russian, which only LegalScreenActivity lists. "" keeps the system locale;
		// ChangeLanguage has no Italian, Portuguese or Russian locale, so those keep it too.
		static readonly string[] LanguageKeys = { "", Constants.KEY_ENGLISH_US, Constants.KEY_CHINESE_SIMPLIFIED, Constants.KEY_FRENCH, Constants.KEY_GERMAN, "", Constants.KEY_SPANISH, "", "" };
		// LegalScreenActivity lists English, Spanish, Italian, French, Portuguese, German, Russian:
		// the stored (LanguageKeys) position of each.
		static readonly int[] LicenceLanguagePositions = { 1, 6, 5, 3, 7, 4, 8 };
		static readonly string[] ConfigurationModeKeys = { "Clutch", "Programmer2", "Programmer5" };
		static readonly string[] SizeSuffixes = { "bytes", "KB", "MB", "GB", "TB" };

		#region Preferences

		static ISharedPreferences Prefs => MileLiaApplication.GetPreferences(Android.App.Application.Context);

		static int GetInt(string key, int defaultValue) => Prefs.GetInt(key, defaultValue);

		static void PutInt(string key, int value)
		{
			var editor = Prefs.Edit();
			editor.PutInt(key, value);
			editor.Commit();
		}

		static string Pick(string[] keys, int index) => index >= 0 && index < keys.Length ? keys[index] : keys[0];

		public static bool IsFirstTimeLaunch() => Prefs.GetBoolean(Constants.PREFERENCEKEY_FIRST_TIME, true);

		public static void UpdateFirstTimeLaunch(bool isFirstTime)
		{
			var editor = Prefs.Edit();
			editor.PutBoolean(Constants.PREFERENCEKEY_FIRST_TIME, isFirstTime);
			editor.Commit();
		}

		public static string GetSelectedTorqueUnits() => Pick(TorqueUnitKeys, GetInt(Constants.PREFERENCEKEY_TORQUE_UNITS, 0));

		public static void UpdateSelectedTorqueUnits(int unit) => PutInt(Constants.PREFERENCEKEY_TORQUE_UNITS, unit);

		public static int GetSelectedStrategyPostion() => GetInt(Constants.PREFERENCEKEY_TOOL_STRATEGY, TorqueIndex);

		/// <summary>
		/// 0 torque, 1 angle; 2 is the third strategy option: Prevailing Torque in assembly mode,
		/// Torque + Angle in industrial mode.
		/// </summary>
		public static string GetSelectedStrategy()
		{
			switch (GetSelectedStrategyPostion())
			{
				case AngleIndex:
					return Constants.KEY_ANGLE;
				case 2:
					return GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY) ? Constants.KEY_PREVAILINGTORQUE : Constants.KEY_TORQUEANGLE;
				default:
					return Constants.KEY_TORQUE;
			}
		}

		public static void UpdateSelectedStrategy(int strategy) => PutInt(Constants.PREFERENCEKEY_TOOL_STRATEGY, strategy);

		/// <summary>
		/// 0 assembly, 1 industrial (the default).
		/// </summary>
		public static int GetUserSelectedPostion() => GetInt(Constants.PREFERENCEKEY_USERMODE, 1);

		public static string GetSelectedUserMode() => Pick(UserModeKeys, GetUserSelectedPostion());

		public static void UpdateSelectedUserMode(int mode) => PutInt(Constants.PREFERENCEKEY_USERMODE, mode);

		/// <summary>
		/// The position in AppSettingsFragment's list, or with licenceList in LegalScreenActivity's
		/// (-1 when that list lacks the stored language).
		/// </summary>
		public static int GetSelectedLanguagePostion(bool licenceList = false) => licenceList
			? Array.IndexOf(LicenceLanguagePositions, GetInt(Constants.PREFERENCEKEY_LANGUAGE, 0)) : GetInt(Constants.PREFERENCEKEY_LANGUAGE, 0);

		public static string GetSelectedLanguage() => Pick(LanguageKeys, GetSelectedLanguagePostion());

		public static void UpdateSelectedLanguage(int index, bool licenceList = false) =>
			PutInt(Constants.PREFERENCEKEY_LANGUAGE, licenceList ? LicenceLanguagePositions[index] : index);

		/// <summary>
		/// Radio index: 0 clockwise (stored in a step as Direction 1), 1 counter-clockwise.
		/// </summary>
		public static int GetSelectedDirectionPosition() => GetInt(Constants.PREFERENCEKEY_DIRECTION, 0);

		public static void UpdateSelectedDirection(int direction) => PutInt(Constants.PREFERENCEKEY_DIRECTION, direction);

		/// <summary>
		/// 0 Clutch, 1 Programmer2, 2 Programmer5, as ToolInformation.ConfigurationMode.
		/// </summary>
		public static int GetSelectedConfigurationPosition() => GetInt(Constants.PREFERENCEKEY_CONFIGURATIONMODE, 0);

		public static string GetSelectedConfigurationMode() => Pick(ConfigurationModeKeys, GetSelectedConfigurationPosition());

		public static void UpdateSelectedConfiguration(int mode) => PutInt(Constants.PREFERENCEKEY_CONFIGURATIONMODE, mode);

		public static void UpdateSelectedAudibleAlert(int index) => PutInt(Constants.PREFERENCEKEY_AUDIBLEALERT, index);

		public static void UpdateSelectedSocket(int index) => PutInt(Constants.PREFERENCEKEY_SOCKETSELECTION, index);

		public static void UpdateSelectedResetToConfig(int index) => PutInt(Constants.PREFERENCEKEY_RESETCONFIG, index);

		public static void UpdateSelectedJumpToConfig(int index) => PutInt(Constants.PREFERENCEKEY_AUTOJUMPTOCONFIG, index);

		public static void UpdateSelectedJointType(int index) => PutInt(Constants.PREFERENCEKEY_JOINTTYPE, index);

		public static void UpdateCalibration(int index) => PutInt(Constants.PREFERENCEKEY_CALIBRATRION, index);

		#endregion

		#region Localized strings

		/// <summary>
		/// The resource text of the first key equal to the given one, or the given text unchanged.
		/// </summary>
		static string Localize(Context context, string key, params (string Key, int Id)[] map)
		{
			foreach (var entry in map)
			{
				if (entry.Key.Equals(key))
				{
					return context.Resources.GetString(entry.Id);
				}
			}
			return key;
		}

		public static string UpdateSelectedTorqueUnitResourceString(Context context, string unit) => Localize(context, unit,
			(Constants.KEY_TORQUE_UNIT_NM, Resource.String.torque_unit_nm), (Constants.KEY_TORQUE_UNIT_IN_LBS, Resource.String.torque_unit_in_lbs),
			(Constants.KEY_TORQUE_UNIT_FT_LBS, Resource.String.torque_unit_ft_lbs), (Constants.KEY_TORQUE_UNIT_DNM, Resource.String.torque_unit_dnm));

		public static string UpdateSelectedStrategyResourceString(Context context, string strategy) => Localize(context, strategy,
			(Constants.KEY_TORQUE, Resource.String.strategytorque), (Constants.KEY_ANGLE, Resource.String.strategyangle),
			(Constants.KEY_TORQUEANGLE, Resource.String.strategyTorqueAngle), (Constants.KEY_PREVAILINGTORQUE, Resource.String.strategyPrevailingTorque));

		public static string UpdateUserModeResourceString(Context context, string mode) => Localize(context, mode,
			(Constants.KEY_ASSEMBLY, Resource.String.assembly_mode), (Constants.KEY_INDUSTRIAL, Resource.String.remote_control));

		public static string UpdateSelectedLanguageResourceString(Context context, string lang) => Localize(context, lang,
			("", Resource.String.browser_default), (Constants.KEY_ENGLISH_US, Resource.String.english), (Constants.KEY_CHINESE_SIMPLIFIED, Resource.String.chinese),
			(Constants.KEY_FRENCH, Resource.String.french), (Constants.KEY_GERMAN, Resource.String.german), (Constants.KEY_SPANISH, Resource.String.spanish));

		public static string UpdateConfigurationModeResourceString(Context context, string mode) => Localize(context, mode,
			(ConfigurationModeKeys[0], Resource.String.Clutch), (ConfigurationModeKeys[1], Resource.String.Programmer2), (ConfigurationModeKeys[2], Resource.String.Programmer5));

		public static string UpdateJointTypeResourceString(Context context, string jointType) => Localize(context, jointType,
			(Constants.KEY_HARD, Resource.String.joint_type_hard), (Constants.KEY_SOFT, Resource.String.joint_type_soft));

		public static string UpdateAudibleAlertResourceString(Context context, string alert) => Localize(context, alert,
			(Constants.KEY_OFF, Resource.String.Off), (Constants.KEY_GANGCOMPLETE, Resource.String.GangComplete), (Constants.KEY_FAILED, Resource.String.Failed));

		/// <summary>
		/// Localizes a status message of the communication layer. The screens compare the result
		/// with these resource strings (e.g. str_successfull closes the edit screen,
		/// tool_passcode_changed saves the new torque unit, status_restore_wait asks to restore to
		/// the same tool), so each message must map to the string its screen waits for.
		/// </summary>
		public static string UpdateBottomBarResourceString(Context context, string message) => Localize(context, message,
			(Constants.KEY_CONNECTED, Resource.String.control_key_connection_connected_qx),
			(Constants.KEY_TIME_SYNC_SUCCESS, Resource.String.time_sync_success),
			(Constants.KEY_SUCCESS_CYCLE_LOGS, Resource.String.tool_cycle_logs_saved),
			(Constants.KEY_SUCCESS_UPDATE_TORQUE_DISPLAY_UNITS, Resource.String.tool_passcode_changed),
			(Constants.KEY_SUCCESS_SET_CONFIG, Resource.String.str_successfull),
			(Constants.KEY_SUCCESS_DELETE_CONFIG, Resource.String.success_delete_config),
			(Constants.KEY_READ_PAGE_NUMBER, Resource.String.reading_page_number),
			(Constants.KEY_WRITE_PAGE_NUMBER, Resource.String.writing_page_number),
			(Constants.LOADING, Resource.String.data_loading_status),
			(Constants.KEY_READ_CYCLE_LOGS, Resource.String.reading_cycle_logs_page),
			(Constants.KEY_SUCCESS_RESTORE, Resource.String.RestoreSuccess),
			(Constants.KEY_SUCCESS_LOAD_CONFIG, Resource.String.str_load_configuration_success),
			(Constants.KEY_UNABLE_TO_LOAD_CONFIG, Resource.String.unable_to_load_config),
			(Constants.KEY_NOTIFY_RESTORE_SAME_TOOL, Resource.String.status_restore_wait),
			(Constants.KEY_UNABLE_TO_RESTORE, Resource.String.error_restore_response),
			(Constants.KEY_UNABLE_TO_RESTORE_MAX_TORQUE_HIGHER, Resource.String.unable_to_restore_max_torque),
			(Constants.KEY_COPY_RADIO_CEL, Resource.String.copy_radio_to_cel),
			(Constants.KEY_COPY_CEL_TO_RADIO, Resource.String.copy_cel_to_radio),
			(Constants.KEY_ETS_MODE_ENABLE, Resource.String.ets_mode_enabled),
			(Constants.KEY_ETS_MODE_DISABLE, Resource.String.ets_mode_disabled));

		/// <summary>
		/// "&lt;model&gt;\n&lt;connected&gt;" while a tool is connected (the text OnConnect shows),
		/// otherwise the localized template.
		/// </summary>
		public static string UpdateBottomBarConnectedQxToolText(Context context, string toolModelNumber, string template)
		{
			if (Constants.KEY_CONNECTED.Equals(template))
			{
				return toolModelNumber + "\n" + context.Resources.GetString(Resource.String.control_key_connection_connected_qx);
			}
			return UpdateBottomBarResourceString(context, template);
		}

		/// <summary>
		/// Localized name of a rattler (ETS) mode: 0 disabled, 1 to 3 the ETS modes.
		/// </summary>
		public static string ETSMode(int rattlerMode, Context context)
		{
			int[] names = { Resource.String.ets_disable, Resource.String.ets_mode_2, Resource.String.ets_mode_3, Resource.String.ets_mode_4 };
			return rattlerMode >= 0 && rattlerMode < names.Length ? context.Resources.GetString(names[rattlerMode]) : string.Empty;
		}

		#endregion

		#region Database

		public static void InsertAuditRecord(Context context, string toolId, string toolSerial, string message)
		{
			var db = MileLiaApplication.Instance.DbManager;
			var user = db.ListUserData().FirstOrDefault(u => u.isLoggedIn);
			db.InsertAuditRecord(new AuditLog
			{
				QxToolId = toolId,
				QxToolSerial = toolSerial,
				EventName = message,
				DeviceId = Android.OS.Build.Model,
				UserName = user?.Name,
				LogDateTime = DateTime.Now.ToString(Constants.DATETIME_FORMAT, CultureInfo.InvariantCulture)
			});
		}

		public static void InsertEORDataRecord(EORModel record) => MileLiaApplication.Instance.DbManager.InsertEORDataRecord(record);

		public static void InsertErrorRecord(ErrorCodes record) => MileLiaApplication.Instance.DbManager.InsertErrorCodeRecord(record);

		public static void InsertModelNumber(ToolModelNumber record) => MileLiaApplication.Instance.DbManager.InsertModelNumber(record);

		public static void InsertUserDataRecord(UserDataModel record) => MileLiaApplication.Instance.DbManager.InsertUserDataRecord(record);

		#endregion

		#region Files

		public static bool IsDirectory(this FileSystemInfo info) => (info.Attributes & FileAttributes.Directory) == FileAttributes.Directory;

		public static bool IsFile(this FileSystemInfo info) => !info.IsDirectory();

		public static bool IsFileVisible(this FileSystemInfo info) => info.Exists && (info.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden;

		/// <summary>
		/// E.g. 1536 gives "1.5 KB".
		/// </summary>
		public static string FileSizeSuffix(long value)
		{
			int i = 0;
			decimal size = value;
			while (size >= 1024 && i < SizeSuffixes.Length - 1)
			{
				size /= 1024;
				i++;
			}
			return string.Format("{0:n1} {1}", size, SizeSuffixes[i]);
		}

		/// <summary>
		/// Drops the characters a file name may not hold on the phone's storage.
		/// </summary>
		public static string CleanFileName(string fileName)
		{
			var invalid = Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|");
			return new string(fileName.Where(c => !char.IsControl(c) && !invalid.Contains(c)).ToArray());
		}

		/// <summary>
		/// Creates MileLia/... (the folders FileManager and Constants name) under external storage.
		/// </summary>
		public static void MakeAppFolderStructure()
		{
			string root = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
			string appDir = Path.GetDirectoryName(Constants.BackupDirectory);
			var folders = new[] { FileManager.BACKUP, FileManager.CONFIGURATION, FileManager.AUDIT_LOGS, FileManager.CYCLE_LOGS, FileManager.CRASH_LOGS, FileManager.LOGS }
				.Select(f => Path.Combine(appDir, f))
				.Concat(new[] { Constants.MCEFirmwareLocalPath, Constants.DisplayFirmwareLocalPath, Constants.MCEFirmwareCloudPath, Constants.DisplayFirmwareCloudPath });
			foreach (var folder in folders)
			{
				Directory.CreateDirectory(Path.Combine(root, Path.GetRelativePath("/sdcard", folder)));
			}
		}

		#endregion

		#region Backup encryption and JSON

		public static byte[] GetBytes(string text) => Encoding.UTF8.GetBytes(text);

		public static string GetString(byte[] bytes) => Encoding.UTF8.GetString(bytes);

		/// <summary>
		/// Rotates the bytes n places to the left: "RIGHTKEY" by 1 gives "IGHTKEYR".
		/// </summary>
		public static byte[] RotateLeft(byte[] data, int n) => Rotate(data, n);

		/// <summary>
		/// Rotates the bytes n places to the right: "LEFT_KEY" by 1 gives "YLEFT_KE".
		/// </summary>
		public static byte[] RotateRight(byte[] data, int n) => Rotate(data, -n);

		static byte[] Rotate(byte[] data, int n)
		{
			var result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				result[i] = data[((i + n) % data.Length + data.Length) % data.Length];
			}
			return result;
		}

		/// <summary>
		/// The AES key of .cfg/.bac files: the left half kept in preferences by
		/// BaseActivity.SaveAesKeyDetails, then the right half Constants.AES_RIGHTKEY.
		/// </summary>
		static byte[] BackupKey(Context context) =>
			GetBytes(MileLiaApplication.GetPreferences(context).GetString(Constants.PREFERENCEKEY_AES_LEFTKEY, "") + Constants.AES_RIGHTKEY);

		static string Encrypt(string text, byte[] key) => text == null ? null : Convert.ToBase64String(AesHelper.EncryptStringToBytes(text, key));

		static string Decrypt(string text, byte[] key) => text == null ? null : AesHelper.DecryptStringFromBytes(Convert.FromBase64String(text), key);

		static ToolMetaData MapMetaData(ToolMetaData metaData, Func<string, string> map)
		{
			var result = new ToolMetaData();
			foreach (var property in typeof(ToolMetaData).GetProperties())
			{
				property.SetValue(result, map((string)property.GetValue(metaData)));
			}
			return result;
		}

		public static ToolMetaData EncryptMetaData(Context context, ToolMetaData metaData)
		{
			var key = BackupKey(context);
			return MapMetaData(metaData, v => Encrypt(v, key));
		}

		/// <summary>
		/// Null when the metadata is missing or was not encrypted with this key.
		/// </summary>
		public static ToolMetaData DecryptMetaData(Context context, ToolMetaData metaData)
		{
			try
			{
				var key = BackupKey(context);
				return metaData == null ? null : MapMetaData(metaData, v => Decrypt(v, key));
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Encrypts each page value; the keys stay readable.
		/// </summary>
		public static Dictionary<string, string> EncryptBackupDictionary(Context context, Dictionary<string, string> data)
		{
			var key = BackupKey(context);
			return data.ToDictionary(e => e.Key, e => Encrypt(e.Value, key));
		}

		public static Dictionary<string, string> DecryptBackupDictionary(Context context, Dictionary<string, string> data)
		{
			var key = BackupKey(context);
			return data.ToDictionary(e => e.Key, e => Decrypt(e.Value, key));
		}

		public static string DictionaryToJsonConv(Dictionary<string, string> data) => JsonConvert.SerializeObject(data);

		/// <summary>
		/// Null when the text is not a JSON object of strings.
		/// </summary>
		public static Dictionary<string, string> JsonToDictionaryConv(string json)
		{
			try
			{
				return JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static bool IsValidJson(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				return false;
			}
			text = text.Trim();
			if (!(text.StartsWith("{") && text.EndsWith("}")) && !(text.StartsWith("[") && text.EndsWith("]")))
			{
				return false;
			}
			try
			{
				JToken.Parse(text);
				return true;
			}
			catch (JsonReaderException)
			{
				return false;
			}
		}

		#endregion

		#region Tool

		/// <summary>
		/// One driver per attached device with the tool's vendor/product id (CDC-ACM serial).
		/// </summary>
		public static Task<IList<IUsbSerialDriver>> FindAllDriversAsync(UsbManager usbManager)
		{
			var table = UsbSerialProber.DefaultProbeTable;
			table.AddProduct(Constants.VENDOR_ID, Constants.PRODUCT_ID, typeof(CdcAcmSerialDriver));
			return new UsbSerialProber(table).FindAllDriversAsync(usbManager);
		}

		/// <summary>
		/// True when the end-of-run record carries any of the tool's fault flags (the same flags
		/// EndOfRunActivity lists).
		/// </summary>
		public static bool ValidateEORFaultCodes(EORModel eor)
		{
			if (eor == null)
			{
				return false;
			}
			int[] faults =
			{
				eor.Battery, eor.InvalidHallState, eor.I2T, eor.MotorStall, eor.HighCurrentFailure, eor.HigTemperatureFailure,
				eor.CurrentOffsetFailure, eor.ShuntCalibrationFailure, eor.TorqueOffsetFailure, eor.TransducerFailure, eor.StepTimeout,
				eor.ConfigurationDownloadTimeout, eor.HighTorque, eor.HighAngle, eor.LowTorque, eor.CurrentPlausibilityHigh, eor.LowAngle,
				eor.CurrentPlausibilityLowFailure, eor.EarlyTriggerRelease, eor.watchdog, eor.BrakeTimeout, eor.FailuretoSendEOR,
				eor.StateMachineReset, eor.InvalidConfiguration, eor.StepIncomplete, eor.TareCompensationFault, eor.Spare, eor.BatteryFault,
				eor.LowBusVoltage, eor.CriticalLowBatteryFault, eor.ToolShuttingDown, eor.Wakeup
			};
			return faults.Any(f => f != 0);
		}

		#endregion
	}
}
