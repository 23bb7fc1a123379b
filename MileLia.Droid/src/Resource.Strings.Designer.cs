#pragma warning disable 1591

namespace MileLia.Droid
{
	/// <summary>
	///  A resource management class
	/// </summary>
	public partial class Resource
	{
		
		public partial class String
		{
			
			// aapt resource value: 0x7f0c01bb
			public const int Account = 2131296699;
			
			// aapt resource value: 0x7f0c01ac
			public const int Alert = 2131296684;
			
			// aapt resource value: 0x7f0c002b
			public const int ApplicationName = 2131296299;
			
			// aapt resource value: 0x7f0c019f
			public const int Changepassword = 2131296671;
			
			// aapt resource value: 0x7f0c01a2
			public const int CompleteRegistration = 2131296674;
			
			// aapt resource value: 0x7f0c019d
			public const int ConfirmPassword = 2131296669;
			
			// aapt resource value: 0x7f0c0196
			public const int CreateRegister = 2131296662;
			
			// aapt resource value: 0x7f0c01b7
			public const int DeleteSelected = 2131296695;
			
			// aapt resource value: 0x7f0c0059
			public const int ETSModeType = 2131296345;
			
			// aapt resource value: 0x7f0c019b
			public const int Email = 2131296667;
			
			// aapt resource value: 0x7f0c01a3
			public const int Error = 2131296675;
			
			// aapt resource value: 0x7f0c0194
			public const int ForgotPassword = 2131296660;
			
			// aapt resource value: 0x7f0c002a
			public const int Hello = 2131296298;
			
			// aapt resource value: 0x7f0c01a4
			public const int Invalid_Credentials = 2131296676;
			
			// aapt resource value: 0x7f0c01a7
			public const int Loading = 2131296679;
			
			// aapt resource value: 0x7f0c0195
			public const int LogIn = 2131296661;
			
			// aapt resource value: 0x7f0c0198
			public const int Name = 2131296664;
			
			// aapt resource value: 0x7f0c01a1
			public const int NetworkError = 2131296673;
			
			// aapt resource value: 0x7f0c01aa
			public const int NewPassword = 2131296682;
			
			// aapt resource value: 0x7f0c01a9
			public const int OldPassword = 2131296681;
			
			// aapt resource value: 0x7f0c019a
			public const int Organisation = 2131296666;
			
			// aapt resource value: 0x7f0c01a5
			public const int Organization_Site = 2131296677;
			
			// aapt resource value: 0x7f0c019c
			public const int Password = 2131296668;
			
			// aapt resource value: 0x7f0c01ab
			public const int PasswordMismatch = 2131296683;
			
			// aapt resource value: 0x7f0c019e
			public const int Register = 2131296670;
			
			// aapt resource value: 0x7f0c01a8
			public const int Registered = 2131296680;
			
			// aapt resource value: 0x7f0c0145
			public const int Reset = 2131296581;
			
			// aapt resource value: 0x7f0c01a6
			public const int Sign_Up = 2131296678;
			
			// aapt resource value: 0x7f0c01a0
			public const int Signout = 2131296672;
			
			// aapt resource value: 0x7f0c0199
			public const int Site = 2131296665;
			
			// aapt resource value: 0x7f0c01bc
			public const int Step = 2131296700;
			
			// aapt resource value: 0x7f0c00e0
			public const int ToolMaxTorque = 2131296480;
			
			// aapt resource value: 0x7f0c01b3
			public const int ToolReading = 2131296691;
			
			// aapt resource value: 0x7f0c01b8
			public const int TxtVirtualMode = 2131296696;
			
			// aapt resource value: 0x7f0c01c3
			public const int VirtualMode = 2131296707;
			
			// aapt resource value: 0x7f0c0000
			public const int abc_action_bar_home_description = 2131296256;
			
			// aapt resource value: 0x7f0c0001
			public const int abc_action_bar_home_description_format = 2131296257;
			
			// aapt resource value: 0x7f0c0002
			public const int abc_action_bar_home_subtitle_description_format = 2131296258;
			
			// aapt resource value: 0x7f0c0003
			public const int abc_action_bar_up_description = 2131296259;
			
			// aapt resource value: 0x7f0c0004
			public const int abc_action_menu_overflow_description = 2131296260;
			
			// aapt resource value: 0x7f0c0005
			public const int abc_action_mode_done = 2131296261;
			
			// aapt resource value: 0x7f0c0006
			public const int abc_activity_chooser_view_see_all = 2131296262;
			
			// aapt resource value: 0x7f0c0007
			public const int abc_activitychooserview_choose_application = 2131296263;
			
			// aapt resource value: 0x7f0c0008
			public const int abc_capital_off = 2131296264;
			
			// aapt resource value: 0x7f0c0009
			public const int abc_capital_on = 2131296265;
			
			// aapt resource value: 0x7f0c0015
			public const int abc_font_family_body_1_material = 2131296277;
			
			// aapt resource value: 0x7f0c0016
			public const int abc_font_family_body_2_material = 2131296278;
			
			// aapt resource value: 0x7f0c0017
			public const int abc_font_family_button_material = 2131296279;
			
			// aapt resource value: 0x7f0c0018
			public const int abc_font_family_caption_material = 2131296280;
			
			// aapt resource value: 0x7f0c0019
			public const int abc_font_family_display_1_material = 2131296281;
			
			// aapt resource value: 0x7f0c001a
			public const int abc_font_family_display_2_material = 2131296282;
			
			// aapt resource value: 0x7f0c001b
			public const int abc_font_family_display_3_material = 2131296283;
			
			// aapt resource value: 0x7f0c001c
			public const int abc_font_family_display_4_material = 2131296284;
			
			// aapt resource value: 0x7f0c001d
			public const int abc_font_family_headline_material = 2131296285;
			
			// aapt resource value: 0x7f0c001e
			public const int abc_font_family_menu_material = 2131296286;
			
			// aapt resource value: 0x7f0c001f
			public const int abc_font_family_subhead_material = 2131296287;
			
			// aapt resource value: 0x7f0c0020
			public const int abc_font_family_title_material = 2131296288;
			
			// aapt resource value: 0x7f0c000a
			public const int abc_search_hint = 2131296266;
			
			// aapt resource value: 0x7f0c000b
			public const int abc_searchview_description_clear = 2131296267;
			
			// aapt resource value: 0x7f0c000c
			public const int abc_searchview_description_query = 2131296268;
			
			// aapt resource value: 0x7f0c000d
			public const int abc_searchview_description_search = 2131296269;
			
			// aapt resource value: 0x7f0c000e
			public const int abc_searchview_description_submit = 2131296270;
			
			// aapt resource value: 0x7f0c000f
			public const int abc_searchview_description_voice = 2131296271;
			
			// aapt resource value: 0x7f0c0010
			public const int abc_shareactionprovider_share_with = 2131296272;
			
			// aapt resource value: 0x7f0c0011
			public const int abc_shareactionprovider_share_with_application = 2131296273;
			
			// aapt resource value: 0x7f0c0012
			public const int abc_toolbar_collapse_description = 2131296274;
			
			// aapt resource value: 0x7f0c00ca
			public const int angleHighLimit = 2131296458;
			
			// aapt resource value: 0x7f0c00cb
			public const int angleLowLimit = 2131296459;
			
			// aapt resource value: 0x7f0c00c1
			public const int angleResult = 2131296449;
			
			// aapt resource value: 0x7f0c0029
			public const int app_name = 2131296297;
			
			// aapt resource value: 0x7f0c0021
			public const int appbar_scrolling_view_behavior = 2131296289;
			
			// aapt resource value: 0x7f0c00d5
			public const int backupData = 2131296469;
			
			// aapt resource value: 0x7f0c00ea
			public const int backupSavedPath = 2131296490;
			
			// aapt resource value: 0x7f0c0022
			public const int bottom_sheet_behavior = 2131296290;
			
			// aapt resource value: 0x7f0c0083
			public const int btnStartBackup = 2131296387;
			
			// aapt resource value: 0x7f0c013a
			public const int cancel = 2131296570;
			
			// aapt resource value: 0x7f0c0023
			public const int character_counter_pattern = 2131296291;
			
			// aapt resource value: 0x7f0c00dc
			public const int chckQxToolConnection = 2131296476;
			
			// aapt resource value: 0x7f0c013d
			public const int close_drawer = 2131296573;
			
			// aapt resource value: 0x7f0c00bb
			public const int configNumber = 2131296443;
			
			// aapt resource value: 0x7f0c00f5
			public const int configSavedPath = 2131296501;
			
			// aapt resource value: 0x7f0c00c2
			public const int currentGangCount = 2131296450;
			
			// aapt resource value: 0x7f0c00ba
			public const int cycleCount = 2131296442;
			
			// aapt resource value: 0x7f0c00bd
			public const int cycleResult = 2131296445;
			
			// aapt resource value: 0x7f0c00bc
			public const int dateTime = 2131296444;
			
			// aapt resource value: 0x7f0c0105
			public const int degree = 2131296517;
			
			// aapt resource value: 0x7f0c00fe
			public const int deviceId = 2131296510;
			
			// aapt resource value: 0x7f0c0137
			public const int dialogMsg = 2131296567;
			
			// aapt resource value: 0x7f0c0138
			public const int dialogMsgAuditLogExported = 2131296568;
			
			// aapt resource value: 0x7f0c0136
			public const int dialogTitle = 2131296566;
			
			// aapt resource value: 0x7f0c00d9
			public const int discoveredQXTool = 2131296473;
			
			// aapt resource value: 0x7f0c0278
			public const int displaywarningMsg = 2131296888;
			
			// aapt resource value: 0x7f0c00d7
			public const int dropDuringBackup = 2131296471;
			
			// aapt resource value: 0x7f0c00d8
			public const int dropDuringRestore = 2131296472;
			
			// aapt resource value: 0x7f0c0082
			public const int edtBackupHnt = 2131296386;
			
			// aapt resource value: 0x7f0c0168
			public const int edtConfirmPswdHint = 2131296616;
			
			// aapt resource value: 0x7f0c0167
			public const int edtNewPswdHint = 2131296615;
			
			// aapt resource value: 0x7f0c00e6
			public const int enterFileName = 2131296486;
			
			// aapt resource value: 0x7f0c00ef
			public const int errorAccessingDir = 2131296495;
			
			// aapt resource value: 0x7f0c00f4
			public const int errorFetchParse = 2131296500;
			
			// aapt resource value: 0x7f0c0101
			public const int etsMode = 2131296513;
			
			// aapt resource value: 0x7f0c00fc
			public const int eventName = 2131296508;
			
			// aapt resource value: 0x7f0c00ff
			public const int exportAuditLogsPath = 2131296511;
			
			// aapt resource value: 0x7f0c00e9
			public const int fileNameExists = 2131296489;
			
			// aapt resource value: 0x7f0c00c7
			public const int index = 2131296455;
			
			// aapt resource value: 0x7f0c00f1
			public const int invalidFileFormat = 2131296497;
			
			// aapt resource value: 0x7f0c002c
			public const int library_name = 2131296300;
			
			// aapt resource value: 0x7f0c0042
			public const int license_text = 2131296322;
			
			// aapt resource value: 0x7f0c00b9
			public const int lifeTimeCycleCount = 2131296441;
			
			// aapt resource value: 0x7f0c00b8
			public const int locationID = 2131296440;
			
			// aapt resource value: 0x7f0c0034
			public const int menuAbout = 2131296308;
			
			// aapt resource value: 0x7f0c0030
			public const int menuActiveConfig = 2131296304;
			
			// aapt resource value: 0x7f0c0033
			public const int menuAppSettings = 2131296307;
			
			// aapt resource value: 0x7f0c0032
			public const int menuAuditLogs = 2131296306;
			
			// aapt resource value: 0x7f0c002f
			public const int menuClone = 2131296303;
			
			// aapt resource value: 0x7f0c0038
			public const int menuToolConfigurations = 2131296312;
			
			// aapt resource value: 0x7f0c0031
			public const int menuToolLogs = 2131296305;
			
			// aapt resource value: 0x7f0c027b
			public const int menuToolSettings = 2131296891;
			
			// aapt resource value: 0x7f0c0037
			public const int menuToolSetup = 2131296311;
			
			// aapt resource value: 0x7f0c0036
			public const int menuUtilities = 2131296310;
			
			// aapt resource value: 0x7f0c00cd
			public const int motorStatus = 2131296461;
			
			// aapt resource value: 0x7f0c0247
			public const int msgDeleteAllSteps = 2131296839;
			
			// aapt resource value: 0x7f0c00ed
			public const int noAvailableBackupFiles = 2131296493;
			
			// aapt resource value: 0x7f0c00ec
			public const int noBackupFiles = 2131296492;
			
			// aapt resource value: 0x7f0c00db
			public const int noCommunication = 2131296475;
			
			// aapt resource value: 0x7f0c00df
			public const int noConfigFiles = 2131296479;
			
			// aapt resource value: 0x7f0c0139
			public const int ok = 2131296569;
			
			// aapt resource value: 0x7f0c013c
			public const int open_drawer = 2131296572;
			
			// aapt resource value: 0x7f0c013b
			public const int passcode = 2131296571;
			
			// aapt resource value: 0x7f0c0024
			public const int password_toggle_content_description = 2131296292;
			
			// aapt resource value: 0x7f0c0025
			public const int path_password_eye = 2131296293;
			
			// aapt resource value: 0x7f0c0026
			public const int path_password_eye_mask_strike_through = 2131296294;
			
			// aapt resource value: 0x7f0c0027
			public const int path_password_eye_mask_visible = 2131296295;
			
			// aapt resource value: 0x7f0c0028
			public const int path_password_strike_through = 2131296296;
			
			// aapt resource value: 0x7f0c00c0
			public const int peakAngle = 2131296448;
			
			// aapt resource value: 0x7f0c00ce
			public const int peakCurrent = 2131296462;
			
			// aapt resource value: 0x7f0c00be
			public const int peakTorque = 2131296446;
			
			// aapt resource value: 0x7f0c0121
			public const int permissionEtsenable = 2131296545;
			
			// aapt resource value: 0x7f0c00da
			public const int qxToolConnected = 2131296474;
			
			// aapt resource value: 0x7f0c00de
			public const int qxToolDetached = 2131296478;
			
			// aapt resource value: 0x7f0c00dd
			public const int qxToolDisconnected = 2131296477;
			
			// aapt resource value: 0x7f0c00fa
			public const int qxToolId = 2131296506;
			
			// aapt resource value: 0x7f0c00fb
			public const int qxToolSerialId = 2131296507;
			
			// aapt resource value: 0x7f0c00d2
			public const int readCycleLogPage = 2131296466;
			
			// aapt resource value: 0x7f0c00d1
			public const int readPage = 2131296465;
			
			// aapt resource value: 0x7f0c00f9
			public const int recordId = 2131296505;
			
			// aapt resource value: 0x7f0c00f7
			public const int recordsNotFound = 2131296503;
			
			// aapt resource value: 0x7f0c00f8
			public const int recordsNotFoundToExport = 2131296504;
			
			// aapt resource value: 0x7f0c00d6
			public const int restoreData = 2131296470;
			
			// aapt resource value: 0x7f0c00ee
			public const int restoreFileMsg = 2131296494;
			
			// aapt resource value: 0x7f0c0013
			public const int search_menu_title = 2131296275;
			
			// aapt resource value: 0x7f0c027a
			public const int selectfile = 2131296890;
			
			// aapt resource value: 0x7f0c002d
			public const int splashText = 2131296301;
			
			// aapt resource value: 0x7f0c0014
			public const int status_bar_notification_info_overflow = 2131296276;
			
			// aapt resource value: 0x7f0c00cc
			public const int stepNumber = 2131296460;
			
			// aapt resource value: 0x7f0c00cf
			public const int storage = 2131296463;
			
			// aapt resource value: 0x7f0c00d3
			public const int successfulBackup = 2131296467;
			
			// aapt resource value: 0x7f0c00d4
			public const int successfulRestore = 2131296468;
			
			// aapt resource value: 0x7f0c00c5
			public const int targetValue = 2131296453;
			
			// aapt resource value: 0x7f0c00c6
			public const int tighteningMode = 2131296454;
			
			// aapt resource value: 0x7f0c0107
			public const int toolAdvSettingsDescription = 2131296519;
			
			// aapt resource value: 0x7f0c0108
			public const int toolAdvSettingsOptions = 2131296520;
			
			// aapt resource value: 0x7f0c0102
			public const int toolConfiguration = 2131296514;
			
			// aapt resource value: 0x7f0c0100
			public const int toolCycleLogsPath = 2131296512;
			
			// aapt resource value: 0x7f0c00f6
			public const int toolLogsNotFound = 2131296502;
			
			// aapt resource value: 0x7f0c00c8
			public const int torqueHighLimit = 2131296456;
			
			// aapt resource value: 0x7f0c00c9
			public const int torqueLowLimit = 2131296457;
			
			// aapt resource value: 0x7f0c00bf
			public const int torqueResult = 2131296447;
			
			// aapt resource value: 0x7f0c00c4
			public const int torqueUnits = 2131296452;
			
			// aapt resource value: 0x7f0c00c3
			public const int totalGangCount = 2131296451;
			
			// aapt resource value: 0x7f0c016d
			public const int txt2HandedReverse = 2131296621;
			
			// aapt resource value: 0x7f0c01ea
			public const int txtASC = 2131296746;
			
			// aapt resource value: 0x7f0c0075
			public const int txtAccleration = 2131296373;
			
			// aapt resource value: 0x7f0c0177
			public const int txtActiveConfig = 2131296631;
			
			// aapt resource value: 0x7f0c0054
			public const int txtAdvancedSettings = 2131296340;
			
			// aapt resource value: 0x7f0c0068
			public const int txtAngle = 2131296360;
			
			// aapt resource value: 0x7f0c0079
			public const int txtAngleAdvanced = 2131296377;
			
			// aapt resource value: 0x7f0c0077
			public const int txtAngleHighLimit = 2131296375;
			
			// aapt resource value: 0x7f0c005a
			public const int txtAngleHighLimitInTorque = 2131296346;
			
			// aapt resource value: 0x7f0c0078
			public const int txtAngleLowLimit = 2131296376;
			
			// aapt resource value: 0x7f0c005b
			public const int txtAngleLowLimitInTorgue = 2131296347;
			
			// aapt resource value: 0x7f0c00ad
			public const int txtAngleUnits = 2131296429;
			
			// aapt resource value: 0x7f0c00ae
			public const int txtAngleUnitsSelected = 2131296430;
			
			// aapt resource value: 0x7f0c016b
			public const int txtAny = 2131296619;
			
			// aapt resource value: 0x7f0c008d
			public const int txtAppVersion = 2131296397;
			
			// aapt resource value: 0x7f0c0252
			public const int txtAsActive = 2131296850;
			
			// aapt resource value: 0x7f0c008c
			public const int txtAscCalib = 2131296396;
			
			// aapt resource value: 0x7f0c00a5
			public const int txtAssembly = 2131296421;
			
			// aapt resource value: 0x7f0c01c2
			public const int txtAssemblyComplete = 2131296706;
			
			// aapt resource value: 0x7f0c0249
			public const int txtAtleastonestepshouldbepresent = 2131296841;
			
			// aapt resource value: 0x7f0c0183
			public const int txtAudibleAlert = 2131296643;
			
			// aapt resource value: 0x7f0c0081
			public const int txtAuditLog = 2131296385;
			
			// aapt resource value: 0x7f0c0186
			public const int txtAutoJumpToConfig = 2131296646;
			
			// aapt resource value: 0x7f0c01c0
			public const int txtAutoJumptoConfig = 2131296704;
			
			// aapt resource value: 0x7f0c0043
			public const int txtAvailableDevices = 2131296323;
			
			// aapt resource value: 0x7f0c007e
			public const int txtBackup = 2131296382;
			
			// aapt resource value: 0x7f0c0092
			public const int txtBackupDescription = 2131296402;
			
			// aapt resource value: 0x7f0c022b
			public const int txtBattery = 2131296811;
			
			// aapt resource value: 0x7f0c0242
			public const int txtBatteryFault = 2131296834;
			
			// aapt resource value: 0x7f0c021e
			public const int txtBootloaderUpdation = 2131296798;
			
			// aapt resource value: 0x7f0c0084
			public const int txtBottomNotificationBar = 2131296388;
			
			// aapt resource value: 0x7f0c023c
			public const int txtBrakeTimeout = 2131296828;
			
			// aapt resource value: 0x7f0c01c4
			public const int txtCalibration = 2131296708;
			
			// aapt resource value: 0x7f0c01d8
			public const int txtCalibrationMode = 2131296728;
			
			// aapt resource value: 0x7f0c024a
			public const int txtCannotaddmorethan8steps = 2131296842;
			
			// aapt resource value: 0x7f0c01f0
			public const int txtChangingStrategy = 2131296752;
			
			// aapt resource value: 0x7f0c00b5
			public const int txtChineseSimplified = 2131296437;
			
			// aapt resource value: 0x7f0c00b6
			public const int txtChineseTraditional = 2131296438;
			
			// aapt resource value: 0x7f0c01c8
			public const int txtCloud = 2131296712;
			
			// aapt resource value: 0x7f0c017f
			public const int txtCommonSettings = 2131296639;
			
			// aapt resource value: 0x7f0c01c6
			public const int txtConfig = 2131296710;
			
			// aapt resource value: 0x7f0c01ec
			public const int txtConfigData = 2131296748;
			
			// aapt resource value: 0x7f0c0192
			public const int txtConfigNotProgrammed = 2131296658;
			
			// aapt resource value: 0x7f0c01f2
			public const int txtConfignotprogrammed = 2131296754;
			
			// aapt resource value: 0x7f0c0234
			public const int txtConfigurationDownloadTimeout = 2131296820;
			
			// aapt resource value: 0x7f0c0264
			public const int txtConfigurationLoadedSuccessFully = 2131296868;
			
			// aapt resource value: 0x7f0c0151
			public const int txtConfigurationMode = 2131296593;
			
			// aapt resource value: 0x7f0c0039
			public const int txtConfigurations = 2131296313;
			
			// aapt resource value: 0x7f0c010d
			public const int txtConnectedToQxTool = 2131296525;
			
			// aapt resource value: 0x7f0c020d
			public const int txtContactSelviRel = 2131296781;
			
			// aapt resource value: 0x7f0c013e
			public const int txtContinue = 2131296574;
			
			// aapt resource value: 0x7f0c01c1
			public const int txtControllerParameters = 2131296705;
			
			// aapt resource value: 0x7f0c0050
			public const int txtConversionCalculator = 2131296336;
			
			// aapt resource value: 0x7f0c0091
			public const int txtCopyRights = 2131296401;
			
			// aapt resource value: 0x7f0c01fd
			public const int txtCp = 2131296765;
			
			// aapt resource value: 0x7f0c01fc
			public const int txtCpk = 2131296764;
			
			// aapt resource value: 0x7f0c0244
			public const int txtCriticalLowBatteryFault = 2131296836;
			
			// aapt resource value: 0x7f0c0212
			public const int txtCurrentDisplayVersion = 2131296786;
			
			// aapt resource value: 0x7f0c0215
			public const int txtCurrentMCEVersion = 2131296789;
			
			// aapt resource value: 0x7f0c0231
			public const int txtCurrentOffsetFailure = 2131296817;
			
			// aapt resource value: 0x7f0c0238
			public const int txtCurrentPlausibilityHigh = 2131296824;
			
			// aapt resource value: 0x7f0c023a
			public const int txtCurrentPlausibilityLowFailure = 2131296826;
			
			// aapt resource value: 0x7f0c0204
			public const int txtCurrentTR = 2131296772;
			
			// aapt resource value: 0x7f0c0203
			public const int txtCurrentValue = 2131296771;
			
			// aapt resource value: 0x7f0c008f
			public const int txtCustomerService = 2131296399;
			
			// aapt resource value: 0x7f0c01ae
			public const int txtCutInZoneSettings = 2131296686;
			
			// aapt resource value: 0x7f0c01dc
			public const int txtCycle = 2131296732;
			
			// aapt resource value: 0x7f0c0188
			public const int txtCycleDelay = 2131296648;
			
			// aapt resource value: 0x7f0c010e
			public const int txtCycleLogsSavedSuccessfullyMsg = 2131296526;
			
			// aapt resource value: 0x7f0c01c9
			public const int txtCycleStatus = 2131296713;
			
			// aapt resource value: 0x7f0c026b
			public const int txtDeleteAllSavedSteps = 2131296875;
			
			// aapt resource value: 0x7f0c0179
			public const int txtDeleteAllSteps = 2131296633;
			
			// aapt resource value: 0x7f0c01db
			public const int txtDeleteReading = 2131296731;
			
			// aapt resource value: 0x7f0c01fa
			public const int txtDeleteSettings = 2131296762;
			
			// aapt resource value: 0x7f0c011a
			public const int txtDeletedCurrentSettingsSuccessMsg = 2131296538;
			
			// aapt resource value: 0x7f0c0055
			public const int txtDeviceIPAddress = 2131296341;
			
			// aapt resource value: 0x7f0c018f
			public const int txtDirection = 2131296655;
			
			// aapt resource value: 0x7f0c0191
			public const int txtDirectionCCW = 2131296657;
			
			// aapt resource value: 0x7f0c0190
			public const int txtDirectionCW = 2131296656;
			
			// aapt resource value: 0x7f0c0089
			public const int txtDispFirmware = 2131296393;
			
			// aapt resource value: 0x7f0c0226
			public const int txtDisplay = 2131296806;
			
			// aapt resource value: 0x7f0c014c
			public const int txtDisplayFirmware = 2131296588;
			
			// aapt resource value: 0x7f0c0250
			public const int txtDisplayendofrunresultsandstatus = 2131296848;
			
			// aapt resource value: 0x7f0c0213
			public const int txtDisplayfilenotfound = 2131296787;
			
			// aapt resource value: 0x7f0c020e
			public const int txtDownloadSoftware = 2131296782;
			
			// aapt resource value: 0x7f0c0211
			public const int txtDownloadandtry = 2131296785;
			
			// aapt resource value: 0x7f0c020f
			public const int txtDownloading = 2131296783;
			
			// aapt resource value: 0x7f0c01c7
			public const int txtDownloads = 2131296711;
			
			// aapt resource value: 0x7f0c0251
			public const int txtDoyouwanttomaketheconfiguration = 2131296849;
			
			// aapt resource value: 0x7f0c017c
			public const int txtEOR = 2131296636;
			
			// aapt resource value: 0x7f0c0160
			public const int txtEORBufferCount = 2131296608;
			
			// aapt resource value: 0x7f0c015f
			public const int txtEORBufferingDisabled = 2131296607;
			
			// aapt resource value: 0x7f0c015e
			public const int txtEORBufferingEnabled = 2131296606;
			
			// aapt resource value: 0x7f0c017d
			public const int txtEORDescription = 2131296637;
			
			// aapt resource value: 0x7f0c017b
			public const int txtEOROK = 2131296635;
			
			// aapt resource value: 0x7f0c015d
			public const int txtEORRetryDisabled = 2131296605;
			
			// aapt resource value: 0x7f0c015c
			public const int txtEORRetryEnabled = 2131296604;
			
			// aapt resource value: 0x7f0c0153
			public const int txtEORSetup = 2131296595;
			
			// aapt resource value: 0x7f0c003e
			public const int txtETSDisable = 2131296318;
			
			// aapt resource value: 0x7f0c0119
			public const int txtETSDisabled = 2131296537;
			
			// aapt resource value: 0x7f0c003d
			public const int txtETSEnable = 2131296317;
			
			// aapt resource value: 0x7f0c0118
			public const int txtETSEnabled = 2131296536;
			
			// aapt resource value: 0x7f0c0120
			public const int txtETSMessage = 2131296544;
			
			// aapt resource value: 0x7f0c0040
			public const int txtETSMode = 2131296320;
			
			// aapt resource value: 0x7f0c004c
			public const int txtETSModeDirect = 2131296332;
			
			// aapt resource value: 0x7f0c0046
			public const int txtETSModeEgronomics = 2131296326;
			
			// aapt resource value: 0x7f0c0047
			public const int txtETSModePerformance = 2131296327;
			
			// aapt resource value: 0x7f0c004a
			public const int txtETSModePerformanceSubheading = 2131296330;
			
			// aapt resource value: 0x7f0c0048
			public const int txtETSModeProductivity = 2131296328;
			
			// aapt resource value: 0x7f0c004b
			public const int txtETSModeProductivitySubheading = 2131296331;
			
			// aapt resource value: 0x7f0c003f
			public const int txtETSModeType = 2131296319;
			
			// aapt resource value: 0x7f0c011f
			public const int txtETSModeUpdation = 2131296543;
			
			// aapt resource value: 0x7f0c004d
			public const int txtETSpulsedisabled = 2131296333;
			
			// aapt resource value: 0x7f0c01cb
			public const int txtEarlyTriggerRelease = 2131296715;
			
			// aapt resource value: 0x7f0c00e1
			public const int txtEditScreenVal = 2131296481;
			
			// aapt resource value: 0x7f0c0049
			public const int txtEgronomicsSubheading = 2131296329;
			
			// aapt resource value: 0x7f0c01f7
			public const int txtEmptyValue = 2131296759;
			
			// aapt resource value: 0x7f0c0176
			public const int txtEndOfRun = 2131296630;
			
			// aapt resource value: 0x7f0c00b1
			public const int txtEnglishUk = 2131296433;
			
			// aapt resource value: 0x7f0c00b0
			public const int txtEnglishUs = 2131296432;
			
			// aapt resource value: 0x7f0c0202
			public const int txtEnterMeasuredReading = 2131296770;
			
			// aapt resource value: 0x7f0c0273
			public const int txtEnterMin3Letters = 2131296883;
			
			// aapt resource value: 0x7f0c01cf
			public const int txtErrorCodes = 2131296719;
			
			// aapt resource value: 0x7f0c025e
			public const int txtErrorCodesListUpdated = 2131296862;
			
			// aapt resource value: 0x7f0c0276
			public const int txtErrorwhileaccessingdirectory = 2131296886;
			
			// aapt resource value: 0x7f0c01eb
			public const int txtExit = 2131296747;
			
			// aapt resource value: 0x7f0c01f8
			public const int txtExitingMeasuredScreen = 2131296760;
			
			// aapt resource value: 0x7f0c009c
			public const int txtExportLog = 2131296412;
			
			// aapt resource value: 0x7f0c016a
			public const int txtExternal = 2131296618;
			
			// aapt resource value: 0x7f0c014a
			public const int txtFacReset = 2131296586;
			
			// aapt resource value: 0x7f0c01d4
			public const int txtFactoryValue = 2131296724;
			
			// aapt resource value: 0x7f0c0180
			public const int txtFailed = 2131296640;
			
			// aapt resource value: 0x7f0c023d
			public const int txtFailuretoSendEOR = 2131296829;
			
			// aapt resource value: 0x7f0c01ca
			public const int txtFaultCodes = 2131296714;
			
			// aapt resource value: 0x7f0c0208
			public const int txtFileNotFound = 2131296776;
			
			// aapt resource value: 0x7f0c01b2
			public const int txtFinalTorque = 2131296690;
			
			// aapt resource value: 0x7f0c014e
			public const int txtFirmwareManagement = 2131296590;
			
			// aapt resource value: 0x7f0c0175
			public const int txtFirmwareManagementValue = 2131296629;
			
			// aapt resource value: 0x7f0c0070
			public const int txtFreeSpeed = 2131296368;
			
			// aapt resource value: 0x7f0c00b3
			public const int txtFrench = 2131296435;
			
			// aapt resource value: 0x7f0c01df
			public const int txtFrommeasuredcalibrationresultstotool = 2131296735;
			
			// aapt resource value: 0x7f0c00ab
			public const int txtFtlbs = 2131296427;
			
			// aapt resource value: 0x7f0c0170
			public const int txtFull2HandedOperation = 2131296624;
			
			// aapt resource value: 0x7f0c0181
			public const int txtGangComplete = 2131296641;
			
			// aapt resource value: 0x7f0c0187
			public const int txtGangCount = 2131296647;
			
			// aapt resource value: 0x7f0c01be
			public const int txtGangDecrement = 2131296702;
			
			// aapt resource value: 0x7f0c01bd
			public const int txtGangParameters = 2131296701;
			
			// aapt resource value: 0x7f0c0062
			public const int txtGateWay = 2131296354;
			
			// aapt resource value: 0x7f0c00a1
			public const int txtGeneralSettings = 2131296417;
			
			// aapt resource value: 0x7f0c00b2
			public const int txtGerman = 2131296434;
			
			// aapt resource value: 0x7f0c0110
			public const int txtGetToolConfigSuccessfullyMsg = 2131296528;
			
			// aapt resource value: 0x7f0c018b
			public const int txtHard = 2131296651;
			
			// aapt resource value: 0x7f0c00a0
			public const int txtHeadLightDisabled = 2131296416;
			
			// aapt resource value: 0x7f0c009f
			public const int txtHeadLightEnabled = 2131296415;
			
			// aapt resource value: 0x7f0c0157
			public const int txtHeadLightTimeout = 2131296599;
			
			// aapt resource value: 0x7f0c0236
			public const int txtHighAngle = 2131296822;
			
			// aapt resource value: 0x7f0c022f
			public const int txtHighCurrentFailure = 2131296815;
			
			// aapt resource value: 0x7f0c0230
			public const int txtHighTemperatureFailure = 2131296816;
			
			// aapt resource value: 0x7f0c0235
			public const int txtHighTorque = 2131296821;
			
			// aapt resource value: 0x7f0c022d
			public const int txtI2T = 2131296813;
			
			// aapt resource value: 0x7f0c0060
			public const int txtIPMode = 2131296352;
			
			// aapt resource value: 0x7f0c016e
			public const int txtITriggerOnly = 2131296622;
			
			// aapt resource value: 0x7f0c010c
			public const int txtInProgress = 2131296524;
			
			// aapt resource value: 0x7f0c010a
			public const int txtIncorrectPwd = 2131296522;
			
			// aapt resource value: 0x7f0c00a6
			public const int txtIndustrial = 2131296422;
			
			// aapt resource value: 0x7f0c00aa
			public const int txtInlbs = 2131296426;
			
			// aapt resource value: 0x7f0c0152
			public const int txtInterfaceSetup = 2131296594;
			
			// aapt resource value: 0x7f0c0141
			public const int txtInterlockActive = 2131296577;
			
			// aapt resource value: 0x7f0c0142
			public const int txtInterlockDeactive = 2131296578;
			
			// aapt resource value: 0x7f0c0169
			public const int txtInternal = 2131296617;
			
			// aapt resource value: 0x7f0c023f
			public const int txtInvalidConfiguration = 2131296831;
			
			// aapt resource value: 0x7f0c0265
			public const int txtInvalidFileFormat = 2131296869;
			
			// aapt resource value: 0x7f0c022c
			public const int txtInvalidHallState = 2131296812;
			
			// aapt resource value: 0x7f0c015a
			public const int txtInvertLEDDisabled = 2131296602;
			
			// aapt resource value: 0x7f0c0159
			public const int txtInvertLEDEnabled = 2131296601;
			
			// aapt resource value: 0x7f0c018a
			public const int txtJointType = 2131296650;
			
			// aapt resource value: 0x7f0c0140
			public const int txtKeypadDisabled = 2131296576;
			
			// aapt resource value: 0x7f0c013f
			public const int txtKeypadEnabled = 2131296575;
			
			// aapt resource value: 0x7f0c0056
			public const int txtLCycleCount = 2131296342;
			
			// aapt resource value: 0x7f0c00af
			public const int txtLanguage = 2131296431;
			
			// aapt resource value: 0x7f0c0229
			public const int txtLoad = 2131296809;
			
			// aapt resource value: 0x7f0c0099
			public const int txtLoadConfigDescription = 2131296409;
			
			// aapt resource value: 0x7f0c011b
			public const int txtLoadConfigSuccessfullyMsg = 2131296539;
			
			// aapt resource value: 0x7f0c0094
			public const int txtLoadConfiguration = 2131296404;
			
			// aapt resource value: 0x7f0c0206
			public const int txtLoading = 2131296774;
			
			// aapt resource value: 0x7f0c01ef
			public const int txtLoadingdata = 2131296751;
			
			// aapt resource value: 0x7f0c0259
			public const int txtLoggingIn = 2131296857;
			
			// aapt resource value: 0x7f0c0239
			public const int txtLowAngle = 2131296825;
			
			// aapt resource value: 0x7f0c0243
			public const int txtLowBusVoltage = 2131296835;
			
			// aapt resource value: 0x7f0c0237
			public const int txtLowTorque = 2131296823;
			
			// aapt resource value: 0x7f0c0163
			public const int txtMACAddress = 2131296611;
			
			// aapt resource value: 0x7f0c01d2
			public const int txtMANUAL = 2131296722;
			
			// aapt resource value: 0x7f0c0228
			public const int txtMCE = 2131296808;
			
			// aapt resource value: 0x7f0c014b
			public const int txtMCEFirmware = 2131296587;
			
			// aapt resource value: 0x7f0c0214
			public const int txtMCEfilenotfound = 2131296788;
			
			// aapt resource value: 0x7f0c01d3
			public const int txtMEASURED = 2131296723;
			
			// aapt resource value: 0x7f0c0201
			public const int txtMeasureValuetoollimit = 2131296769;
			
			// aapt resource value: 0x7f0c01da
			public const int txtMeasured = 2131296730;
			
			// aapt resource value: 0x7f0c01f9
			public const int txtMeasuredValueLimit = 2131296761;
			
			// aapt resource value: 0x7f0c0087
			public const int txtModelNumber = 2131296391;
			
			// aapt resource value: 0x7f0c0178
			public const int txtModifySteps = 2131296632;
			
			// aapt resource value: 0x7f0c016c
			public const int txtMomentaryReverse = 2131296620;
			
			// aapt resource value: 0x7f0c016f
			public const int txtMomentaryToggeleDirection = 2131296623;
			
			// aapt resource value: 0x7f0c01ba
			public const int txtMoreConfigurations = 2131296698;
			
			// aapt resource value: 0x7f0c008e
			public const int txtMoreInfo = 2131296398;
			
			// aapt resource value: 0x7f0c01ed
			public const int txtMoreSteps = 2131296749;
			
			// aapt resource value: 0x7f0c008a
			public const int txtMotorControlFirmware = 2131296394;
			
			// aapt resource value: 0x7f0c022e
			public const int txtMotorStall = 2131296814;
			
			// aapt resource value: 0x7f0c0277
			public const int txtMyToolInfo = 2131296887;
			
			// aapt resource value: 0x7f0c01d1
			public const int txtMyTools = 2131296721;
			
			// aapt resource value: 0x7f0c017a
			public const int txtNOK = 2131296634;
			
			// aapt resource value: 0x7f0c0061
			public const int txtNetMask = 2131296353;
			
			// aapt resource value: 0x7f0c005f
			public const int txtNetworkBandwidth = 2131296351;
			
			// aapt resource value: 0x7f0c011d
			public const int txtNext = 2131296541;
			
			// aapt resource value: 0x7f0c00a9
			public const int txtNm = 2131296425;
			
			// aapt resource value: 0x7f0c003a
			public const int txtNotSupported = 2131296314;
			
			// aapt resource value: 0x7f0c01f3
			public const int txtNotabletoCommunicatetoQXtool = 2131296755;
			
			// aapt resource value: 0x7f0c0269
			public const int txtNotabletodiscoverQXTool = 2131296873;
			
			// aapt resource value: 0x7f0c0182
			public const int txtOff = 2131296642;
			
			// aapt resource value: 0x7f0c0256
			public const int txtOrgOptional = 2131296854;
			
			// aapt resource value: 0x7f0c0164
			public const int txtPANId = 2131296612;
			
			// aapt resource value: 0x7f0c0058
			public const int txtPCountLastCycle = 2131296344;
			
			// aapt resource value: 0x7f0c0052
			public const int txtPassword = 2131296338;
			
			// aapt resource value: 0x7f0c0155
			public const int txtPasswordSetup = 2131296597;
			
			// aapt resource value: 0x7f0c0210
			public const int txtPlacefile = 2131296784;
			
			// aapt resource value: 0x7f0c0216
			public const int txtPlacefileinDisplay = 2131296790;
			
			// aapt resource value: 0x7f0c0219
			public const int txtPlacefileinMCE = 2131296793;
			
			// aapt resource value: 0x7f0c0271
			public const int txtPleaseenterSameorgnameinthesitenameasinorgfield = 2131296881;
			
			// aapt resource value: 0x7f0c0272
			public const int txtPleaseentersitewithorgname = 2131296882;
			
			// aapt resource value: 0x7f0c026a
			public const int txtPleaseselectthefiletoshareconfiguration = 2131296874;
			
			// aapt resource value: 0x7f0c0270
			public const int txtPleaseunplugbatteryanddisconnectUSBcabletorestartyourtool = 2131296880;
			
			// aapt resource value: 0x7f0c026d
			public const int txtPressSavetosaveconfiguration = 2131296877;
			
			// aapt resource value: 0x7f0c026c
			public const int txtPressoktosaveconfiguration = 2131296876;
			
			// aapt resource value: 0x7f0c0248
			public const int txtPressoktosendconfigurationtotool = 2131296840;
			
			// aapt resource value: 0x7f0c01f1
			public const int txtPrevailingzoneSettings = 2131296753;
			
			// aapt resource value: 0x7f0c01ad
			public const int txtPrevailngTorque = 2131296685;
			
			// aapt resource value: 0x7f0c01d6
			public const int txtPullTrigger = 2131296726;
			
			// aapt resource value: 0x7f0c0057
			public const int txtPulseCount = 2131296343;
			
			// aapt resource value: 0x7f0c0224
			public const int txtPushTrigger = 2131296804;
			
			// aapt resource value: 0x7f0c01f4
			public const int txtQXToolnotdiscovered = 2131296756;
			
			// aapt resource value: 0x7f0c025d
			public const int txtQxToolisnotdetected = 2131296861;
			
			// aapt resource value: 0x7f0c0207
			public const int txtQxToolnotconnected = 2131296775;
			
			// aapt resource value: 0x7f0c0165
			public const int txtRFChannel = 2131296613;
			
			// aapt resource value: 0x7f0c007c
			public const int txtRPM = 2131296380;
			
			// aapt resource value: 0x7f0c014d
			public const int txtRadioFirmware = 2131296589;
			
			// aapt resource value: 0x7f0c01b4
			public const int txtReading = 2131296692;
			
			// aapt resource value: 0x7f0c00a3
			public const int txtRefreshToolUsage = 2131296419;
			
			// aapt resource value: 0x7f0c024d
			public const int txtRefreshfeature = 2131296845;
			
			// aapt resource value: 0x7f0c0220
			public const int txtRequiredBootloaderFile = 2131296800;
			
			// aapt resource value: 0x7f0c0221
			public const int txtRequiredBootloaderTempFile = 2131296801;
			
			// aapt resource value: 0x7f0c0080
			public const int txtReset = 2131296384;
			
			// aapt resource value: 0x7f0c01e8
			public const int txtResetASC = 2131296744;
			
			// aapt resource value: 0x7f0c0185
			public const int txtResetConfig = 2131296645;
			
			// aapt resource value: 0x7f0c026f
			public const int txtResetSuccessful = 2131296879;
			
			// aapt resource value: 0x7f0c01e7
			public const int txtResetTR = 2131296743;
			
			// aapt resource value: 0x7f0c007f
			public const int txtRestore = 2131296383;
			
			// aapt resource value: 0x7f0c0093
			public const int txtRestoreDescription = 2131296403;
			
			// aapt resource value: 0x7f0c00f3
			public const int txtRestoreToDiffModel = 2131296499;
			
			// aapt resource value: 0x7f0c00f2
			public const int txtRestoreToSameToolMsg = 2131296498;
			
			// aapt resource value: 0x7f0c00e5
			public const int txtRestoreWarnMaxTorqueHigher = 2131296485;
			
			// aapt resource value: 0x7f0c00e3
			public const int txtRestoreWarnMsgAnarenToCel = 2131296483;
			
			// aapt resource value: 0x7f0c00e4
			public const int txtRestoreWarnMsgCelToAnaren = 2131296484;
			
			// aapt resource value: 0x7f0c0205
			public const int txtResultantTR = 2131296773;
			
			// aapt resource value: 0x7f0c00b7
			public const int txtRetrieve = 2131296439;
			
			// aapt resource value: 0x7f0c0096
			public const int txtRetrieveLogs = 2131296406;
			
			// aapt resource value: 0x7f0c009b
			public const int txtRetrieveToolLogs = 2131296411;
			
			// aapt resource value: 0x7f0c009d
			public const int txtRetrieveToolLogsDescription = 2131296413;
			
			// aapt resource value: 0x7f0c01c5
			public const int txtReverse = 2131296709;
			
			// aapt resource value: 0x7f0c01bf
			public const int txtReverseParameters = 2131296703;
			
			// aapt resource value: 0x7f0c0189
			public const int txtReverseSpeed = 2131296649;
			
			// aapt resource value: 0x7f0c0085
			public const int txtSave = 2131296389;
			
			// aapt resource value: 0x7f0c0041
			public const int txtSaveCancel = 2131296321;
			
			// aapt resource value: 0x7f0c022a
			public const int txtSaveConfig = 2131296810;
			
			// aapt resource value: 0x7f0c009a
			public const int txtSaveConfigDescription = 2131296410;
			
			// aapt resource value: 0x7f0c0095
			public const int txtSaveConfiguration = 2131296405;
			
			// aapt resource value: 0x7f0c024c
			public const int txtSavinginprogress = 2131296844;
			
			// aapt resource value: 0x7f0c026e
			public const int txtSavingtheData = 2131296878;
			
			// aapt resource value: 0x7f0c024f
			public const int txtSearchforerrorcodesdescriptions = 2131296847;
			
			// aapt resource value: 0x7f0c005e
			public const int txtSecurityType = 2131296350;
			
			// aapt resource value: 0x7f0c0097
			public const int txtSelectAll = 2131296407;
			
			// aapt resource value: 0x7f0c021f
			public const int txtSelectFile = 2131296799;
			
			// aapt resource value: 0x7f0c00e7
			public const int txtSelectFileToRestore = 2131296487;
			
			// aapt resource value: 0x7f0c00e8
			public const int txtSelectFileToShare = 2131296488;
			
			// aapt resource value: 0x7f0c0209
			public const int txtSelectbootloaderfile = 2131296777;
			
			// aapt resource value: 0x7f0c0063
			public const int txtSend = 2131296355;
			
			// aapt resource value: 0x7f0c01ee
			public const int txtSendingdata = 2131296750;
			
			// aapt resource value: 0x7f0c01f6
			public const int txtSendingvaluetotool = 2131296758;
			
			// aapt resource value: 0x7f0c01de
			public const int txtSendresultantTR = 2131296734;
			
			// aapt resource value: 0x7f0c0088
			public const int txtSerialNumber = 2131296392;
			
			// aapt resource value: 0x7f0c0051
			public const int txtServerIPAddress = 2131296337;
			
			// aapt resource value: 0x7f0c0113
			public const int txtSetETSConfigSuccessfullyMsg = 2131296531;
			
			// aapt resource value: 0x7f0c0114
			public const int txtSetETSDirect = 2131296532;
			
			// aapt resource value: 0x7f0c0115
			public const int txtSetETSmode1 = 2131296533;
			
			// aapt resource value: 0x7f0c0116
			public const int txtSetETSmode2 = 2131296534;
			
			// aapt resource value: 0x7f0c0117
			public const int txtSetETSmode3 = 2131296535;
			
			// aapt resource value: 0x7f0c0111
			public const int txtSetTighteningConfigSuccessfullyMsg = 2131296529;
			
			// aapt resource value: 0x7f0c0112
			public const int txtSetToolConfigSuccessfullyMsg = 2131296530;
			
			// aapt resource value: 0x7f0c01b9
			public const int txtShareConfig = 2131296697;
			
			// aapt resource value: 0x7f0c025a
			public const int txtShareConfiguration = 2131296858;
			
			// aapt resource value: 0x7f0c0098
			public const int txtShareSelected = 2131296408;
			
			// aapt resource value: 0x7f0c0073
			public const int txtShiftDownPoint = 2131296371;
			
			// aapt resource value: 0x7f0c0071
			public const int txtShiftDownSpeed = 2131296369;
			
			// aapt resource value: 0x7f0c0072
			public const int txtShiftDownSpeedVal = 2131296370;
			
			// aapt resource value: 0x7f0c0232
			public const int txtShuntCalibrationFailure = 2131296818;
			
			// aapt resource value: 0x7f0c0255
			public const int txtSigninwithzendesk = 2131296853;
			
			// aapt resource value: 0x7f0c015b
			public const int txtSimplifiedToolDisplay = 2131296603;
			
			// aapt resource value: 0x7f0c0257
			public const int txtSiteOptional = 2131296855;
			
			// aapt resource value: 0x7f0c0158
			public const int txtSleepTimeout = 2131296600;
			
			// aapt resource value: 0x7f0c0147
			public const int txtSmartSocketDisabled = 2131296583;
			
			// aapt resource value: 0x7f0c0146
			public const int txtSmartSocketEnabled = 2131296582;
			
			// aapt resource value: 0x7f0c01b0
			public const int txtSnugTorque = 2131296688;
			
			// aapt resource value: 0x7f0c0184
			public const int txtSocketSelection = 2131296644;
			
			// aapt resource value: 0x7f0c018c
			public const int txtSoft = 2131296652;
			
			// aapt resource value: 0x7f0c00b4
			public const int txtSpanish = 2131296436;
			
			// aapt resource value: 0x7f0c0241
			public const int txtSpare = 2131296833;
			
			// aapt resource value: 0x7f0c01d5
			public const int txtStart = 2131296725;
			
			// aapt resource value: 0x7f0c020c
			public const int txtStartFirmwareUpgrade = 2131296780;
			
			// aapt resource value: 0x7f0c023e
			public const int txtStateMachineReset = 2131296830;
			
			// aapt resource value: 0x7f0c01e5
			public const int txtStatistics = 2131296741;
			
			// aapt resource value: 0x7f0c007a
			public const int txtStep1TorqueTarget = 2131296378;
			
			// aapt resource value: 0x7f0c007b
			public const int txtStep2AngleTarget = 2131296379;
			
			// aapt resource value: 0x7f0c007d
			public const int txtStepTimeOut = 2131296381;
			
			// aapt resource value: 0x7f0c01cd
			public const int txtStepTimeout = 2131296717;
			
			// aapt resource value: 0x7f0c003c
			public const int txtSteps = 2131296316;
			
			// aapt resource value: 0x7f0c01cc
			public const int txtStepsIncomplete = 2131296716;
			
			// aapt resource value: 0x7f0c017e
			public const int txtStepsNotConfigured = 2131296638;
			
			// aapt resource value: 0x7f0c0066
			public const int txtStrategy = 2131296358;
			
			// aapt resource value: 0x7f0c0279
			public const int txtSubErrorCodes = 2131296889;
			
			// aapt resource value: 0x7f0c014f
			public const int txtSubFac1Reset = 2131296591;
			
			// aapt resource value: 0x7f0c01b6
			public const int txtSubheadingCalibration = 2131296694;
			
			// aapt resource value: 0x7f0c021b
			public const int txtSuccess = 2131296795;
			
			// aapt resource value: 0x7f0c025c
			public const int txtSwitchOffVirtualMode = 2131296860;
			
			// aapt resource value: 0x7f0c0193
			public const int txtTAConfigNotProgrammed = 2131296659;
			
			// aapt resource value: 0x7f0c01e9
			public const int txtTR = 2131296745;
			
			// aapt resource value: 0x7f0c0240
			public const int txtTareCompensationFault = 2131296832;
			
			// aapt resource value: 0x7f0c0076
			public const int txtTargetAngle = 2131296374;
			
			// aapt resource value: 0x7f0c01af
			public const int txtTargetCutInAngle = 2131296687;
			
			// aapt resource value: 0x7f0c006a
			public const int txtTargetTorque = 2131296362;
			
			// aapt resource value: 0x7f0c006b
			public const int txtTargetTorqueVal = 2131296363;
			
			// aapt resource value: 0x7f0c006c
			public const int txtTargetTorqueValUnit = 2131296364;
			
			// aapt resource value: 0x7f0c0090
			public const int txtTechnicalSupport = 2131296400;
			
			// aapt resource value: 0x7f0c0225
			public const int txtTempfileUpdation = 2131296805;
			
			// aapt resource value: 0x7f0c00a2
			public const int txtTermAndServices = 2131296418;
			
			// aapt resource value: 0x7f0c00e2
			public const int txtTimeSyncSuccess = 2131296482;
			
			// aapt resource value: 0x7f0c01d9
			public const int txtTool = 2131296729;
			
			// aapt resource value: 0x7f0c010f
			public const int txtToolConfigSavedSuccessfullyMsg = 2131296527;
			
			// aapt resource value: 0x7f0c011e
			public const int txtToolConfiguration = 2131296542;
			
			// aapt resource value: 0x7f0c0223
			public const int txtToolDisconnected = 2131296803;
			
			// aapt resource value: 0x7f0c0086
			public const int txtToolInfo = 2131296390;
			
			// aapt resource value: 0x7f0c01fb
			public const int txtToolMeasured = 2131296763;
			
			// aapt resource value: 0x7f0c0254
			public const int txtToolNotConnected = 2131296852;
			
			// aapt resource value: 0x7f0c01fe
			public const int txtToolOnly = 2131296766;
			
			// aapt resource value: 0x7f0c01ff
			public const int txtToolReading = 2131296767;
			
			// aapt resource value: 0x7f0c004f
			public const int txtToolReset = 2131296335;
			
			// aapt resource value: 0x7f0c0245
			public const int txtToolShuttingDown = 2131296837;
			
			// aapt resource value: 0x7f0c021c
			public const int txtToolUpdate15 = 2131296796;
			
			// aapt resource value: 0x7f0c021d
			public const int txtToolUpdate60 = 2131296797;
			
			// aapt resource value: 0x7f0c004e
			public const int txtToolUsage = 2131296334;
			
			// aapt resource value: 0x7f0c0035
			public const int txtToolUsageSubHeading = 2131296309;
			
			// aapt resource value: 0x7f0c0067
			public const int txtTorque = 2131296359;
			
			// aapt resource value: 0x7f0c006f
			public const int txtTorqueAdvanced = 2131296367;
			
			// aapt resource value: 0x7f0c0069
			public const int txtTorqueAngle = 2131296361;
			
			// aapt resource value: 0x7f0c0109
			public const int txtTorqueDisplayUnitsUpdatedSuccessfullyMsg = 2131296521;
			
			// aapt resource value: 0x7f0c006d
			public const int txtTorqueHighLimit = 2131296365;
			
			// aapt resource value: 0x7f0c006e
			public const int txtTorqueLowLimit = 2131296366;
			
			// aapt resource value: 0x7f0c0233
			public const int txtTorqueOffsetFailure = 2131296819;
			
			// aapt resource value: 0x7f0c0074
			public const int txtTorqueThreshold = 2131296372;
			
			// aapt resource value: 0x7f0c00a8
			public const int txtTorqueUnits = 2131296424;
			
			// aapt resource value: 0x7f0c008b
			public const int txtTrCalib = 2131296395;
			
			// aapt resource value: 0x7f0c01ce
			public const int txtTransducerFailure = 2131296718;
			
			// aapt resource value: 0x7f0c0166
			public const int txtTransmitPower = 2131296614;
			
			// aapt resource value: 0x7f0c0156
			public const int txtTriggerMode = 2131296598;
			
			// aapt resource value: 0x7f0c011c
			public const int txtUnableToLoadConfig = 2131296540;
			
			// aapt resource value: 0x7f0c0135
			public const int txtUnableToReset = 2131296565;
			
			// aapt resource value: 0x7f0c010b
			public const int txtUnableToSet = 2131296523;
			
			// aapt resource value: 0x7f0c025b
			public const int txtUnabletofetchthedata = 2131296859;
			
			// aapt resource value: 0x7f0c0263
			public const int txtUnabletoprocessfile = 2131296867;
			
			// aapt resource value: 0x7f0c0266
			public const int txtUnabletostartthedownload = 2131296870;
			
			// aapt resource value: 0x7f0c0150
			public const int txtUpdate = 2131296592;
			
			// aapt resource value: 0x7f0c020b
			public const int txtUpdateHigherVersion = 2131296779;
			
			// aapt resource value: 0x7f0c01d7
			public const int txtUpdateTR = 2131296727;
			
			// aapt resource value: 0x7f0c024e
			public const int txtUpdatefirmwarefortool = 2131296846;
			
			// aapt resource value: 0x7f0c0222
			public const int txtUpdationSuspended = 2131296802;
			
			// aapt resource value: 0x7f0c01d0
			public const int txtUser = 2131296720;
			
			// aapt resource value: 0x7f0c0258
			public const int txtUserInfo = 2131296856;
			
			// aapt resource value: 0x7f0c00a4
			public const int txtUserMode = 2131296420;
			
			// aapt resource value: 0x7f0c00a7
			public const int txtUserSelectedMode = 2131296423;
			
			// aapt resource value: 0x7f0c003b
			public const int txtValidFile = 2131296315;
			
			// aapt resource value: 0x7f0c0122
			public const int txtValidateAcceleration = 2131296546;
			
			// aapt resource value: 0x7f0c012f
			public const int txtValidateAngleHighLimit = 2131296559;
			
			// aapt resource value: 0x7f0c012d
			public const int txtValidateAngleHighLimitInTorqueAngleStep = 2131296557;
			
			// aapt resource value: 0x7f0c0130
			public const int txtValidateAngleLowLimit = 2131296560;
			
			// aapt resource value: 0x7f0c012c
			public const int txtValidateAngleLowLimitInTorqueAngleStep = 2131296556;
			
			// aapt resource value: 0x7f0c0174
			public const int txtValidateBufferCount = 2131296628;
			
			// aapt resource value: 0x7f0c018e
			public const int txtValidateCycleDelay = 2131296654;
			
			// aapt resource value: 0x7f0c0124
			public const int txtValidateFreeSpeed = 2131296548;
			
			// aapt resource value: 0x7f0c0132
			public const int txtValidateFreeSpeedInTAAngleStep = 2131296562;
			
			// aapt resource value: 0x7f0c0131
			public const int txtValidateFreeSpeedInTATorqueStep = 2131296561;
			
			// aapt resource value: 0x7f0c0123
			public const int txtValidateFreeSpeedIndustrial = 2131296547;
			
			// aapt resource value: 0x7f0c018d
			public const int txtValidateGangCount = 2131296653;
			
			// aapt resource value: 0x7f0c0172
			public const int txtValidateHeadLightTimeout = 2131296626;
			
			// aapt resource value: 0x7f0c005c
			public const int txtValidateLowLimitInAngle = 2131296348;
			
			// aapt resource value: 0x7f0c0171
			public const int txtValidatePanId = 2131296625;
			
			// aapt resource value: 0x7f0c0064
			public const int txtValidatePassword = 2131296356;
			
			// aapt resource value: 0x7f0c0126
			public const int txtValidateShiftDownInAngle = 2131296550;
			
			// aapt resource value: 0x7f0c0125
			public const int txtValidateShiftDownInTorque = 2131296549;
			
			// aapt resource value: 0x7f0c012a
			public const int txtValidateShiftDownSpeed = 2131296554;
			
			// aapt resource value: 0x7f0c0173
			public const int txtValidateSleepTimeout = 2131296627;
			
			// aapt resource value: 0x7f0c009e
			public const int txtValidateStepTimeOut = 2131296414;
			
			// aapt resource value: 0x7f0c012b
			public const int txtValidateTargetAngle = 2131296555;
			
			// aapt resource value: 0x7f0c012e
			public const int txtValidateTargetAngleInTorqueAngleStep = 2131296558;
			
			// aapt resource value: 0x7f0c0128
			public const int txtValidateTargetTorque = 2131296552;
			
			// aapt resource value: 0x7f0c0134
			public const int txtValidateTorqueHighLimit = 2131296564;
			
			// aapt resource value: 0x7f0c0133
			public const int txtValidateTorqueHighLimitInAngle = 2131296563;
			
			// aapt resource value: 0x7f0c0129
			public const int txtValidateTorqueLowLimit = 2131296553;
			
			// aapt resource value: 0x7f0c0127
			public const int txtValidateTorqueThresholdForCountAngle = 2131296551;
			
			// aapt resource value: 0x7f0c005d
			public const int txtValidateTorqueThresholdForCountAngleInTorque = 2131296349;
			
			// aapt resource value: 0x7f0c01f5
			public const int txtValueLimit = 2131296757;
			
			// aapt resource value: 0x7f0c0200
			public const int txtValuecannotbeempty = 2131296768;
			
			// aapt resource value: 0x7f0c01e4
			public const int txtVirtualConfiguration = 2131296740;
			
			// aapt resource value: 0x7f0c0246
			public const int txtWakeup = 2131296838;
			
			// aapt resource value: 0x7f0c01dd
			public const int txtWarn = 2131296733;
			
			// aapt resource value: 0x7f0c0148
			public const int txtWarning = 2131296584;
			
			// aapt resource value: 0x7f0c0149
			public const int txtWarningMessage = 2131296585;
			
			// aapt resource value: 0x7f0c01b5
			public const int txtWarningToolCalibration = 2131296693;
			
			// aapt resource value: 0x7f0c023b
			public const int txtWatchdog = 2131296827;
			
			// aapt resource value: 0x7f0c0065
			public const int txtWifiPassword = 2131296357;
			
			// aapt resource value: 0x7f0c0053
			public const int txtWifiPort = 2131296339;
			
			// aapt resource value: 0x7f0c0045
			public const int txtWifiRetryDisabled = 2131296325;
			
			// aapt resource value: 0x7f0c002e
			public const int txtWifiSettings = 2131296302;
			
			// aapt resource value: 0x7f0c0044
			public const int txtWifideviceName = 2131296324;
			
			// aapt resource value: 0x7f0c0162
			public const int txtWirelessDisabled = 2131296610;
			
			// aapt resource value: 0x7f0c0161
			public const int txtWirelessEnabled = 2131296609;
			
			// aapt resource value: 0x7f0c0144
			public const int txtWirelessRetryDisabled = 2131296580;
			
			// aapt resource value: 0x7f0c0143
			public const int txtWirelessRetryEnabled = 2131296579;
			
			// aapt resource value: 0x7f0c0154
			public const int txtWirelessSetup = 2131296596;
			
			// aapt resource value: 0x7f0c0260
			public const int txtWirelessmodeDisabled = 2131296864;
			
			// aapt resource value: 0x7f0c025f
			public const int txtWirelessmodeEnabled = 2131296863;
			
			// aapt resource value: 0x7f0c01e0
			public const int txtWouldyouliketodeletetheCycle = 2131296736;
			
			// aapt resource value: 0x7f0c01e2
			public const int txtWouldyouliketoresetallthereadings = 2131296738;
			
			// aapt resource value: 0x7f0c01e6
			public const int txtWouldyouliketoresettheASCvaluetofactorysetting = 2131296742;
			
			// aapt resource value: 0x7f0c01e3
			public const int txtWouldyouliketoresettheTRvaluetofactorysetting = 2131296739;
			
			// aapt resource value: 0x7f0c024b
			public const int txtWouldyouliketosavethechangesyouhavemade = 2131296843;
			
			// aapt resource value: 0x7f0c020a
			public const int txtYourcurrentversion = 2131296778;
			
			// aapt resource value: 0x7f0c0197
			public const int txtZendeskRegister = 2131296663;
			
			// aapt resource value: 0x7f0c00ac
			public const int txtdNm = 2131296428;
			
			// aapt resource value: 0x7f0c0227
			public const int txtfeatureforloggedinusers = 2131296807;
			
			// aapt resource value: 0x7f0c0268
			public const int txtfrimwaredownloadedrestarttoolafter15 = 2131296872;
			
			// aapt resource value: 0x7f0c0267
			public const int txtfrimwaredownloadedrestarttoolafter60 = 2131296871;
			
			// aapt resource value: 0x7f0c0253
			public const int txtheaderLoadingData = 2131296851;
			
			// aapt resource value: 0x7f0c0275
			public const int txtpasswordvalidation = 2131296885;
			
			// aapt resource value: 0x7f0c0274
			public const int txtpleaseentervalidmailid = 2131296884;
			
			// aapt resource value: 0x7f0c021a
			public const int txtpulltriggerMCE = 2131296794;
			
			// aapt resource value: 0x7f0c01e1
			public const int txtreading = 2131296737;
			
			// aapt resource value: 0x7f0c01b1
			public const int txttargetPrevailingAngle = 2131296689;
			
			// aapt resource value: 0x7f0c0218
			public const int txtupdatehigherversiontemp = 2131296792;
			
			// aapt resource value: 0x7f0c0262
			public const int txtwirelessModeStatusEnabled = 2131296866;
			
			// aapt resource value: 0x7f0c0261
			public const int txtwirelessModeStatusdisabled = 2131296865;
			
			// aapt resource value: 0x7f0c0217
			public const int txtyourCurrentMCEVersion = 2131296791;
			
			// aapt resource value: 0x7f0c00eb
			public const int unableToCommunicate = 2131296491;
			
			// aapt resource value: 0x7f0c00f0
			public const int unableToProcessFile = 2131296496;
			
			// aapt resource value: 0x7f0c00fd
			public const int userName = 2131296509;
			
			// aapt resource value: 0x7f0c0103
			public const int validateEmptyOrInvalid = 2131296515;
			
			// aapt resource value: 0x7f0c0104
			public const int validateTargetTorqueWithZero = 2131296516;
			
			// aapt resource value: 0x7f0c0106
			public const int warnMessage = 2131296518;
			
			// aapt resource value: 0x7f0c00d0
			public const int writePage = 2131296464;
		}
	}
}
#pragma warning restore 1591
