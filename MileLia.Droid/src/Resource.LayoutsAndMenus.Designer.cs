#pragma warning disable 1591

namespace MileLia.Droid {
	public partial class Resource {
		
		public partial class Id {
			
			static Id() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id() {
			}
		}
		
		public class Integer {
			
			// aapt resource value: 0x7f0d0000
			public const int abc_config_activityDefaultDur = 2131558400;
			
			// aapt resource value: 0x7f0d0001
			public const int abc_config_activityShortDur = 2131558401;
			
			// aapt resource value: 0x7f0d0002
			public const int cancel_button_image_alpha = 2131558402;
			
			// aapt resource value: 0x7f0d0003
			public const int config_tooltipAnimTime = 2131558403;
			
			// aapt resource value: 0x7f0d0004
			public const int design_snackbar_text_max_lines = 2131558404;
			
			// aapt resource value: 0x7f0d0005
			public const int app_bar_elevation_anim_duration = 2131558405;
			
			// aapt resource value: 0x7f0d0006
			public const int bottom_sheet_slide_duration = 2131558406;
			
			// aapt resource value: 0x7f0d0007
			public const int hide_password_duration = 2131558407;
			
			// aapt resource value: 0x7f0d0008
			public const int show_password_duration = 2131558408;
			
			// aapt resource value: 0x7f0d0009
			public const int status_bar_notification_info_maxnum = 2131558409;
			
			static Integer() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Integer() {
			}
		}
		
		public class Layout {
			public const int nav_header = 2130903263;
			public const int AlertDialog = 2130903184;
			public const int AlertMceTwoButtons = 2130903185;
			public const int AlertMeasuredPopUp = 2130903186;
			public const int AlertRadioGroup = 2130903187;
			public const int AlertRadioGroupAndTextView = 2130903188;
			public const int Connected_tool_card = 2130903189;
			public const int ETSMode = 2130903190;
			public const int ErrorCodeListItem = 2130903191;
			public const int ErrorCodesDescActivity = 2130903192;
			public const int FileSystemView = 2130903193;
			public const int FirmwareDisplayActivity = 2130903194;
			public const int FirmwareDownloadLayout = 2130903195;
			public const int FragmentToolSettingsView = 2130903196;
			public const int FragmentToolSetup = 2130903197;
			public const int HomeToolSettingsFragmentLayout = 2130903198;
			public const int InputPinDialog = 2130903199;
			public const int LayToolSettingGroup = 2130903200;
			public const int LayTorqueAngleAssemblyTask = 2130903201;
			public const int ListAuditLogAdapter = 2130903202;
			public const int ListErrorCodesAdapter = 2130903203;
			public const int LoadOfflineConfigView = 2130903204;
			public const int ModifySteps = 2130903205;
			public const int MoreConfigurationsFragment = 2130903206;
			public const int My_tools_screen = 2130903207;
			public const int RowMoreConfigs = 2130903208;
			public const int SaveToolLogsLayout = 2130903209;
			public const int SignIn_OptionsLayout = 2130903210;
			public const int SignUpLayout = 2130903211;
			public const int Site_Org_Layout = 2130903212;
			public const int ToolLogsFragment = 2130903213;
			public const int UserToolRow = 2130903214;
			public const int VirtualModeCommonSettingsScreen = 2130903215;
			public const int VirtualModeFragment = 2130903216;
			public const int account_profile = 2130903217;
			public const int activity_EoR = 2130903218;
			public const int activity_backup = 2130903219;
			public const int activity_display_firmware = 2130903220;
			public const int activity_generalsettings = 2130903221;
			public const int activity_main = 2130903222;
			public const int activity_model_numbers = 2130903223;
			public const int activity_progress_bar = 2130903224;
			public const int activity_restore = 2130903225;
			public const int activity_save_config = 2130903226;
			public const int activity_virtual_mode_sharedconfig = 2130903227;
			public const int activity_virtualmode_edit_tool_setting = 2130903228;
			public const int calibrationNonOnlineItem = 2130903229;
			public const int custom_keyboard_edittext = 2130903230;
			public const int firmware_download = 2130903231;
			public const int firmware_management_layout = 2130903232;
			public const int fragment_CloudMCE = 2130903233;
			public const int fragment_appabout_layout = 2130903234;
			public const int fragment_auditlogs_layout = 2130903235;
			public const int fragment_firmware_display_download = 2130903236;
			public const int fragment_firmwaremcelist = 2130903237;
			public const int fragment_tool_diagnostics = 2130903238;
			public const int layout_calibration_manual = 2130903239;
			public const int layout_edit_config_parameters = 2130903240;
			public const int layout_loadconfiguration = 2130903241;
			public const int licenseactivity = 2130903242;
			public const int listview_modelnumber = 2130903243;
			public const int listview_offline_config_item = 2130903244;
			public const int login = 2130903245;
			public const int mce_update_layout = 2130903246;
			public const int measuredCalibrationfragment_layout = 2130903247;
			public const int modify_step_list_item = 2130903248;
			public const int modifystepsconfigitem = 2130903249;
			public const int modifystepslayout = 2130903250;
			public const int passwordSetupLayout = 2130903251;
			public const int reconfigure_header = 2130903252;
			public const int save_configuration = 2130903253;
			public const int set_virtual_mode_confiuration = 2130903254;
			public const int spelling = 2130903255;
			public const int tool_info = 2130903256;
			public const int tools_settings_layout = 2130903257;
			public const int toolusage = 2130903258;
			public const int user_info = 2130903259;
			public const int virtual_ets_mode_activty = 2130903260;
			public const int window_resettool_successful = 2130903261;
			
			// aapt resource value: 0x7f030000
			public const int abc_action_bar_title_item = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int abc_action_bar_up_container = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int abc_action_bar_view_list_nav_layout = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int abc_action_menu_item_layout = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int abc_action_menu_layout = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int abc_action_mode_bar = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int abc_action_mode_close_item_material = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int abc_activity_chooser_view = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int abc_activity_chooser_view_list_item = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int abc_alert_dialog_button_bar_material = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int abc_alert_dialog_material = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int abc_alert_dialog_title_material = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int abc_dialog_title_material = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int abc_expanded_menu_layout = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int abc_list_menu_item_checkbox = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int abc_list_menu_item_icon = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int abc_list_menu_item_layout = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int abc_list_menu_item_radio = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int abc_popup_menu_header_item_layout = 2130903058;
			
			// aapt resource value: 0x7f030013
			public const int abc_popup_menu_item_layout = 2130903059;
			
			// aapt resource value: 0x7f030014
			public const int abc_screen_content_include = 2130903060;
			
			// aapt resource value: 0x7f030015
			public const int abc_screen_simple = 2130903061;
			
			// aapt resource value: 0x7f030016
			public const int abc_screen_simple_overlay_action_mode = 2130903062;
			
			// aapt resource value: 0x7f030017
			public const int abc_screen_toolbar = 2130903063;
			
			// aapt resource value: 0x7f030018
			public const int abc_search_dropdown_item_icons_2line = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int abc_search_view = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public const int abc_select_dialog_material = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int Backup = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int ChangePassword = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public const int CommonSettings = 2130903069;
			
			// aapt resource value: 0x7f03001e
			public const int ConfigListItems = 2130903070;
			
			// aapt resource value: 0x7f03001f
			public const int Custom_Alert = 2130903071;
			
			// aapt resource value: 0x7f030020
			public const int Custom_Alert_RadioGroup = 2130903072;
			
			// aapt resource value: 0x7f030021
			public const int Custom_PasscodeAlert = 2130903073;
			
			// aapt resource value: 0x7f030022
			public const int CustomAlertToolCalibration = 2130903074;
			
			// aapt resource value: 0x7f030023
			public const int design_bottom_navigation_item = 2130903075;
			
			// aapt resource value: 0x7f030024
			public const int design_bottom_sheet_dialog = 2130903076;
			
			// aapt resource value: 0x7f030025
			public const int design_layout_snackbar = 2130903077;
			
			// aapt resource value: 0x7f030026
			public const int design_layout_snackbar_include = 2130903078;
			
			// aapt resource value: 0x7f030027
			public const int design_layout_tab_icon = 2130903079;
			
			// aapt resource value: 0x7f030028
			public const int design_layout_tab_text = 2130903080;
			
			// aapt resource value: 0x7f030029
			public const int design_menu_item_action_area = 2130903081;
			
			// aapt resource value: 0x7f03002a
			public const int design_navigation_item = 2130903082;
			
			// aapt resource value: 0x7f03002b
			public const int design_navigation_item_header = 2130903083;
			
			// aapt resource value: 0x7f03002c
			public const int design_navigation_item_separator = 2130903084;
			
			// aapt resource value: 0x7f03002d
			public const int design_navigation_item_subheader = 2130903085;
			
			// aapt resource value: 0x7f03002e
			public const int design_navigation_menu = 2130903086;
			
			// aapt resource value: 0x7f03002f
			public const int design_navigation_menu_item = 2130903087;
			
			// aapt resource value: 0x7f030030
			public const int design_text_input_password_icon = 2130903088;
			
			// aapt resource value: 0x7f030031
			public const int EditToolSettings = 2130903089;
			
			// aapt resource value: 0x7f030032
			public const int EnterReadingLayout = 2130903090;
			
			// aapt resource value: 0x7f030033
			public const int EORScreen = 2130903091;
			
			// aapt resource value: 0x7f030034
			public const int EORSetup = 2130903092;
			
			// aapt resource value: 0x7f030035
			public const int ErrorCodesLayout = 2130903093;
			
			// aapt resource value: 0x7f030036
			public const int ErrorListItemRow = 2130903094;
			
			// aapt resource value: 0x7f030037
			public const int ETSModeTypes = 2130903095;
			
			// aapt resource value: 0x7f030038
			public const int FirmwareCloudItem = 2130903096;
			
			// aapt resource value: 0x7f030039
			public const int FirmwareDetails = 2130903097;
			
			// aapt resource value: 0x7f03003a
			public const int FirmwareDownloadItem = 2130903098;
			
			// aapt resource value: 0x7f03003b
			public const int FirmwareDownloadsFragment = 2130903099;
			
			// aapt resource value: 0x7f03003c
			public const int FirmwareManagement = 2130903100;
			
			// aapt resource value: 0x7f03003d
			public const int fragment_app_about = 2130903101;
			
			// aapt resource value: 0x7f03003e
			public const int fragment_app_settings = 2130903102;
			
			// aapt resource value: 0x7f03003f
			public const int fragment_app_toolSetup = 2130903103;
			
			// aapt resource value: 0x7f030040
			public const int fragment_app_Utilities = 2130903104;
			
			// aapt resource value: 0x7f030041
			public const int fragment_audit_logs = 2130903105;
			
			// aapt resource value: 0x7f030042
			public const int fragment_clone = 2130903106;
			
			// aapt resource value: 0x7f030043
			public const int fragment_tool_logs = 2130903107;
			
			// aapt resource value: 0x7f030044
			public const int fragment_toolsettings = 2130903108;
			
			// aapt resource value: 0x7f030045
			public const int GeneralSettingsLayout = 2130903109;
			
			// aapt resource value: 0x7f030046
			public const int HeaderCustomLayout = 2130903110;
			
			// aapt resource value: 0x7f030047
			public const int InterfaceSetup = 2130903111;
			
			// aapt resource value: 0x7f030048
			public const int Legal_Layout = 2130903112;
			
			// aapt resource value: 0x7f030049
			public const int LoadConfiguration = 2130903113;
			
			// aapt resource value: 0x7f03004a
			public const int loading = 2130903114;
			
			// aapt resource value: 0x7f03004b
			public const int loadingimage = 2130903115;
			
			// aapt resource value: 0x7f03004c
			public const int loadingprogress = 2130903116;
			
			// aapt resource value: 0x7f03004d
			public const int Login = 2130903117;
			
			// aapt resource value: 0x7f03004e
			public const int Main = 2130903118;
			
			// aapt resource value: 0x7f03004f
			public const int ManualCalibration = 2130903119;
			
			// aapt resource value: 0x7f030050
			public const int MCEFirmware = 2130903120;
			
			// aapt resource value: 0x7f030051
			public const int MCEFirmwareActivity = 2130903121;
			
			// aapt resource value: 0x7f030052
			public const int MeasuredFragment = 2130903122;
			
			// aapt resource value: 0x7f030053
			public const int MeasurementPopup = 2130903123;
			
			// aapt resource value: 0x7f030054
			public const int menu_mytoolsdashboard = 2130903124;
			
			// aapt resource value: 0x7f030055
			public const int ModelNumberList = 2130903125;
			
			// aapt resource value: 0x7f030056
			public const int ModelNumberListItem = 2130903126;
			
			// aapt resource value: 0x7f030057
			public const int ModifyStepsLayout = 2130903127;
			
			// aapt resource value: 0x7f030058
			public const int MoreConfiguration = 2130903128;
			
			// aapt resource value: 0x7f030059
			public const int MoreConfigurationLayout = 2130903129;
			
			// aapt resource value: 0x7f03005a
			public const int MyToolsFragmentLayout = 2130903130;
			
			// aapt resource value: 0x7f03005b
			public const int nav_header_main = 2130903131;
			
			// aapt resource value: 0x7f03005c
			public const int notification_action = 2130903132;
			
			// aapt resource value: 0x7f03005d
			public const int notification_action_tombstone = 2130903133;
			
			// aapt resource value: 0x7f03005e
			public const int notification_media_action = 2130903134;
			
			// aapt resource value: 0x7f03005f
			public const int notification_media_cancel_action = 2130903135;
			
			// aapt resource value: 0x7f030060
			public const int notification_template_big_media = 2130903136;
			
			// aapt resource value: 0x7f030061
			public const int notification_template_big_media_custom = 2130903137;
			
			// aapt resource value: 0x7f030062
			public const int notification_template_big_media_narrow = 2130903138;
			
			// aapt resource value: 0x7f030063
			public const int notification_template_big_media_narrow_custom = 2130903139;
			
			// aapt resource value: 0x7f030064
			public const int notification_template_custom_big = 2130903140;
			
			// aapt resource value: 0x7f030065
			public const int notification_template_icon_group = 2130903141;
			
			// aapt resource value: 0x7f030066
			public const int notification_template_lines_media = 2130903142;
			
			// aapt resource value: 0x7f030067
			public const int notification_template_media = 2130903143;
			
			// aapt resource value: 0x7f030068
			public const int notification_template_media_custom = 2130903144;
			
			// aapt resource value: 0x7f030069
			public const int notification_template_part_chronometer = 2130903145;
			
			// aapt resource value: 0x7f03006a
			public const int notification_template_part_time = 2130903146;
			
			// aapt resource value: 0x7f03006b
			public const int PasswordSetup = 2130903147;
			
			// aapt resource value: 0x7f03006c
			public const int ProgressBarLayout = 2130903148;
			
			// aapt resource value: 0x7f03006d
			public const int Restore = 2130903149;
			
			// aapt resource value: 0x7f03006e
			public const int Row_AuditLogs = 2130903150;
			
			// aapt resource value: 0x7f03006f
			public const int Row_CloneFeatures = 2130903151;
			
			// aapt resource value: 0x7f030070
			public const int Row_CycleLogs = 2130903152;
			
			// aapt resource value: 0x7f030071
			public const int Row_FileManager = 2130903153;
			
			// aapt resource value: 0x7f030072
			public const int Row_fragmenttoolSettings = 2130903154;
			
			// aapt resource value: 0x7f030073
			public const int row_ToolCalibration = 2130903155;
			
			// aapt resource value: 0x7f030074
			public const int RowModifySteps = 2130903156;
			
			// aapt resource value: 0x7f030075
			public const int SaveConfiguration = 2130903157;
			
			// aapt resource value: 0x7f030076
			public const int SaveToolLogs = 2130903158;
			
			// aapt resource value: 0x7f030077
			public const int SearchToolBar = 2130903159;
			
			// aapt resource value: 0x7f030078
			public const int select_dialog_item_material = 2130903160;
			
			// aapt resource value: 0x7f030079
			public const int select_dialog_multichoice_material = 2130903161;
			
			// aapt resource value: 0x7f03007a
			public const int select_dialog_singlechoice_material = 2130903162;
			
			// aapt resource value: 0x7f03007b
			public const int SetPassword = 2130903163;
			
			// aapt resource value: 0x7f03007c
			public const int ShareConfiguration = 2130903164;
			
			// aapt resource value: 0x7f03007d
			public const int Signin_Options = 2130903165;
			
			// aapt resource value: 0x7f03007e
			public const int SignUp = 2130903166;
			
			// aapt resource value: 0x7f03007f
			public const int Site_OrgLayout = 2130903167;
			
			// aapt resource value: 0x7f030080
			public const int SlidingGesture = 2130903168;
			
			// aapt resource value: 0x7f030081
			public const int Splash = 2130903169;
			
			// aapt resource value: 0x7f030082
			public const int StatisticsLayout = 2130903170;
			
			// aapt resource value: 0x7f030083
			public const int support_simple_spinner_dropdown_item = 2130903171;
			
			// aapt resource value: 0x7f030084
			public const int Toolbar = 2130903172;
			
			// aapt resource value: 0x7f030085
			public const int ToolCalibrationLayout = 2130903173;
			
			// aapt resource value: 0x7f030086
			public const int ToolDashboarditem = 2130903174;
			
			// aapt resource value: 0x7f030087
			public const int ToolInformation = 2130903175;
			
			// aapt resource value: 0x7f030088
			public const int ToolReset = 2130903176;
			
			// aapt resource value: 0x7f030089
			public const int ToolSettings_AdvanceSettings = 2130903177;
			
			// aapt resource value: 0x7f03008a
			public const int ToolSettings_TorqueAngle = 2130903178;
			
			// aapt resource value: 0x7f03008b
			public const int tooltip = 2130903179;
			
			// aapt resource value: 0x7f03008c
			public const int ToolUsage = 2130903180;
			
			// aapt resource value: 0x7f03008d
			public const int UserDetails = 2130903181;
			
			// aapt resource value: 0x7f03008e
			public const int UserFragmentLayout = 2130903182;
			
			// aapt resource value: 0x7f03008f
			public const int WirelessSetup = 2130903183;
			
			static Layout() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout() {
			}
		}
		
		public class Menu {
			public const int ToolLogsMenu = 2131623943;
			public const int home_drawer = 2131623944;
			public const int home_screen_mytools = 2131623945;
			public const int home_top_menu = 2131623946;
			public const int menu_hometoolsettings = 2131623947;
			public const int menu_main_hamburger = 2131623948;
			public const int options_virtual_modules_steps = 2131623949;
			public const int statistics_menu = 2131623950;
			public const int toolsettings = 2131623951;
			public const int virtual_mode_menu = 2131623952;
			
			// aapt resource value: 0x7f0e0000
			public const int menu_auditlogs = 2131623936;
			
			// aapt resource value: 0x7f0e0001
			public const int menu_ModifySteps = 2131623937;
			
			// aapt resource value: 0x7f0e0002
			public const int menu_mytoolsdashboard = 2131623938;
			
			// aapt resource value: 0x7f0e0003
			public const int menu_toollogs = 2131623939;
			
			// aapt resource value: 0x7f0e0004
			public const int menu_toolsettings = 2131623940;
			
			// aapt resource value: 0x7f0e0005
			public const int MenuToolCalibration = 2131623941;
			
			// aapt resource value: 0x7f0e0006
			public const int navigation_menu = 2131623942;
			
			static Menu() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Menu() {
			}
		}
	}
}
#pragma warning restore 1591
