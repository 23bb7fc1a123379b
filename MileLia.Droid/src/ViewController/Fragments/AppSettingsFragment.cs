/*
 * Runs the app settings screen, where the user picks user mode, torque units and language and can
 * switch a virtual mode on or off. Each picker opens a radio-group dialog with this fragment as
 * its listener, and the choice comes back through the OnOk overloads, keyed by
 * AlertDialogIdentifiers. A torque unit change is sent to the tool through the static
 * QxController, either at once or after a passcode check. Turning virtual mode on seeds static
 * page dictionaries with built-in hex pages and parses them into static configuration objects that
 * other screens read. The fragment also registers itself on MainActivity in OnAttach; through that
 * link it gets tool notifications and end-of-run results, which it shows in a footer for four
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Utilities;
using static Android.Support.V4.Widget.DrawerLayout;
using static MileLia.Droid.ViewController.MainActivity;

namespace MileLia.Droid.ViewController.Fragments
{
    /// <summary>
    /// Implements the dialog, gesture and touch listener interfaces so that it can pass itself as
    /// the callback target to CustomAlertDialog, CustomAlertDialogWithRadioGroup,
    /// CustomPasscodeAlertDialog and SwipeGestureListener.
    /// </summary>
    public class AppSettingsFragment : Android.Support.V4.App.Fragment, IRadioGroupAlertDialogListener, IFragmentCommunicator, IPasscodeAlertDialogListener, IAlertDialogListener, ISwipeGestureListener, View.IOnTouchListener
    {
        /// <summary>
        /// Flag to specify, if app settings fragment is launched initially.
        /// </summary>
        public static bool IsFirstLaunch = true;
        /// <summary>
        /// Created anew in each OnStart. It posts the delayed dismissal of the backup dialog and
        /// the delayed hiding of the end-of-run footer in EORData.
        /// </summary>
        private Handler handler;

        /// <summary>
        /// RelativeLayout user mode
        /// </summary>
        private RelativeLayout RlUserMode;

        /// <summary>
        /// RelativeLayout torque units
        /// </summary>
        private RelativeLayout RlTorqueUnits;

        /// <summary>
        /// RelativeLayout language selection
        /// </summary>
        private RelativeLayout RlLanguageSelection;

        /// <summary>
        /// Row that holds the virtual mode toggle. It is dimmed and enabled together with
        /// RlTorqueUnits, and the two rows are always set to opposite states.
        /// </summary>
        private RelativeLayout RlVirtualMode;
        /// <summary>
        /// Display text of the torque unit last applied or shown. It is set in OnStart, in
        /// ValidateToolPasscode and in the TORQUE_UNITS_SELECTED case of OnOk.
        /// </summary>
        public static string selectedTorqueUnits;
        /// <summary>
        /// Assigned from VirtualModeUpdateConfig when the virtual configuration is first registered
        /// in VirtualconfigsData.
        /// </summary>
        public static ConfigurationDataUpdate VirtualModetempUpdateConfig;
        /// <summary>
        /// Recreated each time virtual mode is switched on, then filled from the offline pages by
        /// UpdateToolData_ModelNumber.
        /// </summary>
        public static ConfigurationDataUpdate VirtualModeUpdateConfig;
        /// <summary>
        /// Virtual configurations keyed by page number. Only key 100 is added in this file.
        /// </summary>
        public static Dictionary<int, ConfigurationDataUpdate> VirtualconfigsData;
        /// <summary>
        /// Obtained by casting the hosting context. OnStart uses it only to decide whether to
        /// request the common settings.
        /// </summary>
        private ToolsSettingsFragment.IOnToolConfigurationUpdateListener mOnToolConfigurationUpdateListener;

        /// <summary>
        /// The hosting activity must implement this interface. OnAttach casts the context to it, so
        /// attaching to any other activity throws InvalidCastException.
        /// </summary>
        public interface IOnLanguageChangeListener
        {
            /// <summary>
            /// On change lang.
            /// </summary>
            /// <param name="flag">If set to <c>true</c> flag.</param>
            void ChangeLang(bool flag);
        }

        /// <summary>
        /// To Specify, if Virtual Mode is On
        /// </summary>
        public static bool IsVirtualMode = false;

        /// <summary>
        /// Offline page store for virtual mode. Each key is Constants.KEY_PAGE followed by a page
        /// number, and each value is the page as a hex string. It is replaced by an empty
        /// dictionary each time virtual mode is switched on.
        /// </summary>
        public static Dictionary<string, string> ToolConfigOfflineDictionary;
        /// <summary>
        /// Recreated empty together with ToolConfigOfflineDictionary whenever virtual mode is
        /// switched on.
        /// </summary>
        public static Dictionary<string, string> TempToolConfigOfflineDictionary;

        /// <summary>
        /// Text view connection.
        /// </summary>
        TextView TxtUserMode, TxtTorqueUnits, TxtLanguageSelection, txtLanguageSelected, txtUserModeSelected, txtTorqueUnitsSelected, tvVirtualMode;
        /// <summary>
        /// Image that shows the on or off state of virtual mode. Its Click handler is
        /// OnVirtualModeToggleIconClick.
        /// </summary>
        private ImageView VirtualModeToggle;

        /// <summary>
        /// Set in OnCreateView by casting Activity to MainActivity. It is therefore null for any
        /// callback that arrives before the view is created.
        /// </summary>
        private BaseActivity mActivity;
        /// <summary>
        /// Static, so it is shared by every instance of this fragment. It is set only in
        /// ConnectToTool, and it keeps its old value when no serial port is present.
        /// </summary>
        private static QxController controller;
        private UsbSerialPort port;
        /// <summary>
        /// Index chosen in the torque unit dialog. It is kept so that ValidateToolPasscode can
        /// apply the choice after the passcode has been entered.
        /// </summary>
        private int selectedTorqueIndex;
        private IOnLanguageChangeListener mOnLangChangeListner;
        /// <summary>
        /// Constants key of the chosen torque unit, for example KEY_TORQUE_UNIT_IN_LBS for index 1.
        /// PassDataToFragment and ValidateToolPasscode read it after the tool or the passcode has
        /// answered.
        /// </summary>
        private string TorqueUnitsSelected;
        private EORModel eorData;
        private TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        private LinearLayout EORCycleStatusLayout, FooterLayout;
        private RelativeLayout EORFooterLayout;
        private ImageView ImgTarget, CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage;
        private ProgressBar EORGangCountProgressbarImage;
        private ImageView EORCloseImage;
        /// <summary>
        /// Built in OnCreateView. OnTouch passes events to it only while the end-of-run footer is
        /// visible.
        /// </summary>
        private GestureDetector _detector;
        /// <summary>
        /// Torque unit text that was shown before the latest change was sent to the tool.
        /// </summary>
        private string OldTorqueUnitSelected = "";

        /// <summary>
        /// Registers this fragment as MainActivity's fragmentCommunicator and takes both listeners
        /// from the context. The context must be a MainActivity that implements both interfaces, or
        /// a cast throws.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            ((MainActivity)context).fragmentCommunicator = this;
            mOnLangChangeListner = (IOnLanguageChangeListener)context;
            mOnToolConfigurationUpdateListener = (ToolsSettingsFragment.IOnToolConfigurationUpdateListener)context;
        }

        /// <summary>
        /// Takes both listeners again, this time from mActivity. OnCreateView has already set
        /// mActivity to the same activity by this point in the fragment lifecycle, so the
        /// references match the ones set in OnAttach.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            mOnLangChangeListner = (IOnLanguageChangeListener)mActivity;
            mOnToolConfigurationUpdateListener = (ToolsSettingsFragment.IOnToolConfigurationUpdateListener)mActivity;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Builds the virtual mode configuration without a tool. It stores built-in pages 100, 101
        /// and 109 where they are missing, then parses page 100 into tool-wide fields, page 101
        /// into step fields, and page 109 into one CustomConfigurationData entry. Finally it
        /// registers the result under key 100. VirtualModeUpdateConfig, its ConfigsArray and the
        /// dictionaries must already exist, as OnVirtualModeToggleIconClick creates them just
        /// before calling this. Any exception is swallowed, which can leave the configuration
        /// partly filled.
        /// </summary>
        public void UpdateToolData_ModelNumber()
        {
            try
            {
                // Common Settings Data - page100
                string page100 = "01000100000000010100000000000000006400000000000000000000000040400000000000000000000000000000000000000000000000000000000000000000";

                // ramp speed, motor settings etc
                string page101 = "01030000983A0000000000000000009A991941CDCC2C41666606410F27000000000000204EA00F204E0000803F00000000000000000000000000000000000000";

                // RPM Based page: 109
                string page109 = "09020001983A0000000000000000000000FA466666664100000000007D000000000000204E204E204E0000803F00000000000000000000000000000000000000";

                // Builds each key the same way as the lookups below, Constants.KEY_PAGE followed
                // by the page number, so stores and reads match.
                string keyPage100 = Constants.KEY_PAGE + 100;
                string keyPage101 = Constants.KEY_PAGE + 101;
                string keyPage109 = Constants.KEY_PAGE + 109;
                // Stores a built-in page only when that key is absent, so a page already held in
                // the dictionary keeps its content.
                if (!ToolConfigOfflineDictionary.ContainsKey(keyPage100))
                {
                    ToolConfigOfflineDictionary.Add(keyPage100, page100);
                }
                if (!ToolConfigOfflineDictionary.ContainsKey(keyPage101))
                {
                    ToolConfigOfflineDictionary.Add(keyPage101, page101);
                }
                if (!ToolConfigOfflineDictionary.ContainsKey(keyPage109))
                {
                    ToolConfigOfflineDictionary.Add(keyPage109, page109);
                }

                // Converts the stored page 100 string to bytes through Util.StringToByteArray. The
                // fixed offsets below index into that byte array.
                byte[] datapage100100 = Util.StringToByteArray(ToolConfigOfflineDictionary[Constants.KEY_PAGE + 100]);
                byte[] AngleHighLimit = new byte[4];
                // The four bytes at offsets 17 to 20 feed CycleDelay in the assignment below.
                Array.Copy(datapage100100, 17, AngleHighLimit, 0, 4);
                if (datapage100100 != null)
                {
                    // Each single-byte field is widened with Convert.ToUInt16 or Convert.ToInt16,
                    // so its value stays in the range 0 to 255.
                    VirtualModeUpdateConfig.Cur_Num_Steps = Convert.ToUInt16(datapage100100[2]);
                    VirtualModeUpdateConfig.Config_ID = Convert.ToUInt16(datapage100100[0]);
                    VirtualModeUpdateConfig.DisplayUnit = Convert.ToUInt16(datapage100100[1]);
                    VirtualModeUpdateConfig.Cur_Step = Convert.ToUInt16(datapage100100[3]);
                    VirtualModeUpdateConfig.Cur_Tightening_Mode = Convert.ToUInt16(datapage100100[7]);
                    VirtualModeUpdateConfig.ProgrammedSteps = Convert.ToUInt16(datapage100100[25]);
                    VirtualModeUpdateConfig.Cur_RattlerMode = Convert.ToInt16(datapage100100[32]);
                    VirtualModeUpdateConfig.Cur_Gang_Count = Convert.ToInt16(datapage100100[5]);
                    VirtualModeUpdateConfig.Total_Gang_Count = Convert.ToInt16(datapage100100[4]);
                    VirtualModeUpdateConfig.AssemblyCompleteFlag = Convert.ToUInt16(datapage100100[21]);
                    VirtualModeUpdateConfig.ResetTo = Convert.ToUInt16(datapage100100[22]);

                    VirtualModeUpdateConfig.CycleDelay = Util.ConvertBytesToInt(AngleHighLimit);
                    VirtualModeUpdateConfig.AutoIncrement = Convert.ToUInt16(datapage100100[6]);
                    // Keeps only bit 6 of byte 8 (mask 64), so DisableReverse is 0 or 64, not 0 or
                    // 1. For example, a byte of 0x41 gives 64 and a byte of 0x01 gives 0.
                    VirtualModeUpdateConfig.DisableReverse = Convert.ToUInt16((datapage100100[8] & 64));
                    VirtualModeUpdateConfig.SocketSelection = Convert.ToUInt16(datapage100100[23]);

                }
                // This check always passes here, because page 101 was either already present or
                // was added above.
                if (ToolConfigOfflineDictionary.ContainsKey(Constants.KEY_PAGE + 101))
                {
                    byte[] datapage10101 = Util.StringToByteArray(ToolConfigOfflineDictionary[Constants.KEY_PAGE + 101]);
                    byte[] Target = new byte[4], Acceleration = new byte[4], TorqueLowLimit = new byte[4], TorqueHighLimit = new byte[4],
                        FreeSpeed = new byte[4], ShiftDownPoint = new byte[4], ShiftDownSpeed = new byte[4], Threshold = new byte[4];

                    // Two-byte fields are taken as explicit byte pairs: control flags from bytes 1
                    // and 2, step timeout from bytes 4 and 5, and the two raw motor speeds from
                    // bytes 35 to 40.
                    byte[] ControlFlags = new byte[] { datapage10101[1], datapage10101[2] };
                    byte[] ShiftDown = new byte[] { datapage10101[39], datapage10101[40] };
                    byte[] Motorspeed = new byte[] { datapage10101[35], datapage10101[36] };
                    byte[] ShiftDownSpeed1 = new byte[] { datapage10101[37], datapage10101[38] };
                    byte[] StepTimeout = new byte[] { datapage10101[4], datapage10101[5] };

                    // Parse page101 data
                    Array.Copy(datapage10101, 10, ShiftDownPoint, 0, 4);
                    // Four-byte fields start at offsets 6, 10, 15, 19, 23, 27, 31 and 41.
                    // GetConfigurationData uses the same layout for page 109, so both methods read
                    // the same step record format, 45 bytes at least.
                    Array.Copy(datapage10101, 6, Threshold, 0, 4);
                    Array.Copy(datapage10101, 41, Acceleration, 0, 4);
                    Array.Copy(datapage10101, 27, FreeSpeed, 0, 4);
                    Array.Copy(datapage10101, 31, ShiftDownSpeed, 0, 4);
                    Array.Copy(datapage10101, 19, TorqueHighLimit, 0, 4);
                    Array.Copy(datapage10101, 23, TorqueLowLimit, 0, 4);
                    Array.Copy(datapage10101, 15, Target, 0, 4);

                    // The float at offset 41 is turned into a percentage by Util.ValueInPercent
                    // before it is stored.
                    VirtualModeUpdateConfig.Acceleration = Util.ValueInPercent(Util.ByteArrayToFloat(Acceleration));
                    // The angle limits are read with BitConverter.ToUInt32, which uses the
                    // platform's byte order.
                    VirtualModeUpdateConfig.Angle_High_Limit = BitConverter.ToUInt32(FreeSpeed, 0);
                    VirtualModeUpdateConfig.AngleLowLimit = BitConverter.ToUInt32(ShiftDownSpeed, 0);
                    VirtualModeUpdateConfig.Control_Flags = Util.ConvertBytesToInt(ControlFlags);
                    VirtualModeUpdateConfig.MotorSpeed = Util.ConvertBytesToInt(Motorspeed);
                    VirtualModeUpdateConfig.ShiftdownPoint = Util.ByteArrayToFloat(ShiftDownPoint);
                    // ShiftDown_speed comes from bytes 39 and 40, and ShiftDownSpeed_1 from bytes
                    // 37 and 38. Both are raw values that the RPM conversion below turns into
                    // output speeds.
                    int ShiftDown_speed = Util.ConvertBytesToInt(ShiftDown);
                    int ShiftDownSpeed_1 = Util.ConvertBytesToInt(ShiftDownSpeed1);
                    // These static model values must be set before the page 109 block, because
                    // GetConfigurationData reads ModelNumberActivity.ASC, NumberOfPoles and
                    // ToolMaxTorque.
                    ModelNumberActivity.ASC = 0.751f;
                    ModelNumberActivity.MotorSpeed = 20000;
                    ModelNumberActivity.ToolMaxTorque = 12;
                    ModelNumberActivity.NumberOfPoles = 6;
                    ModelNumberActivity.SelectedModelNumber = "QXX2PT12PQ4";
                    ModelNumberActivity.ETSQXFeatureEnabled = "1"; 
                    ModelNumberActivity.ASC = 0.751f;

                    // The speed fields are chosen by the model's torque set above, as the
                    // virtual-mode screens and the save choose them.
                    if (ModelNumberActivity.ToolMaxTorque >= 200)
                    {
                        // Tools rated 200 or more keep the unrounded output speeds in the InFloat
                        // fields.
                        float freeSpeed = Util.ToolOutputSpeedInRPM((uint)ShiftDown_speed, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);
                        float shiftDownSpeed = Util.ToolOutputSpeedInRPM((uint)ShiftDownSpeed_1, Math.Round(0.751, 4), ModelNumberActivity.NumberOfPoles);
                        float freespeed = freeSpeed;
                        float shiftdownspeed = shiftDownSpeed;
                        VirtualModeUpdateConfig.FreeSpeedInFloat = freespeed;
                        VirtualModeUpdateConfig.ShiftDownSpeedInFloat = shiftdownspeed;
                    }
                    else
                    {
                        // ToolMaxTorque was set to 12 just above, so this branch runs. Each speed
                        // is rounded up with Math.Ceiling and stored as an int; for example,
                        // 1234.2 RPM becomes 1235.
                        float freeSpeed = Util.ToolOutputSpeedInRPM((uint)ShiftDown_speed, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);
                        float shiftDownSpeed = Util.ToolOutputSpeedInRPM((uint)ShiftDownSpeed_1, Math.Round(0.751, 4), ModelNumberActivity.NumberOfPoles);
                        double freespeed = Math.Ceiling(freeSpeed);
                        double shiftdownspeed = Math.Ceiling(shiftDownSpeed);
                        VirtualModeUpdateConfig.FreeSpeedInRPM = (int)freespeed;
                        VirtualModeUpdateConfig.ShiftDownSpeedInRPM = (int)shiftdownspeed;
                    }
                    // The remaining step fields are single bytes: shift-down type at 14, step id
                    // at 0 and strategy at 3.
                    VirtualModeUpdateConfig.ShiftdownType = Convert.ToUInt16(datapage10101[14]);
                    VirtualModeUpdateConfig.Step_Id = Convert.ToUInt16(datapage10101[0]);
                    // Step_Timeout is read from bytes 4 and 5 with BitConverter.ToUInt16, in the
                    // platform's byte order.
                    VirtualModeUpdateConfig.Step_Timeout = BitConverter.ToUInt16(StepTimeout, 0);
                    VirtualModeUpdateConfig.Strategy = Convert.ToUInt16(datapage10101[3]);
                    VirtualModeUpdateConfig.Target = Util.ByteArrayToFloat(Target);
                    VirtualModeUpdateConfig.Threshold = Util.ByteArrayToFloat(Threshold);
                    VirtualModeUpdateConfig.Torque_High_Limit = Util.ByteArrayToFloat(TorqueHighLimit);
                    VirtualModeUpdateConfig.Torque_Low_Limit = Util.ByteArrayToFloat(TorqueLowLimit);
                    // Direction is bit 0 of byte 1, so it is 0 or 1. GangDecrement is masked with
                    // 32, so it is 0 or 32.
                    VirtualModeUpdateConfig.Direction = (datapage10101[1] & 1);
                    VirtualModeUpdateConfig.GangDecrement = ((datapage10101[1] & 32));
                    // The audible alert is fixed to 0 for virtual mode.
                    VirtualModeUpdateConfig.AudibleAlert = 0;
                }
                // Parse page 109 data
                if (ToolConfigOfflineDictionary.ContainsKey(Constants.KEY_PAGE + 109))
                {
                    // The page 109 bytes go through the same parser that serves other callers.
                    // ConfigsArray must not be null here.
                    byte[] datapage109 = Util.StringToByteArray(ToolConfigOfflineDictionary[Constants.KEY_PAGE + 109]);
                    CustomConfigurationData customConfig = GetConfigurationData(datapage109);
                    // Each call appends a new entry. Calling this method again on the same
                    // VirtualModeUpdateConfig adds a second page 109 entry.
                    VirtualModeUpdateConfig.ConfigsArray.Add(customConfig);
                }

                // Only the first registration under key 100 happens. After that, neither the
                // dictionary entry nor VirtualModetempUpdateConfig changes.
                if (!VirtualconfigsData.ContainsKey(100))
                {
                    VirtualconfigsData.Add(100, VirtualModeUpdateConfig);
                    VirtualModetempUpdateConfig = VirtualModeUpdateConfig;
                    // Resets VirtualModeFragment's static group position to the first group.
                    VirtualModeFragment.groupPosition = 0;
                }
            }
            catch (Exception ex)
            {
                // The message is read and discarded, so the method returns silently with whatever
                // fields it had already set.
                var error = ex.Message;
            }
        }

        /// <summary>
        /// Parses one 45-byte step record, using the same offsets as page 101, into a new
        /// CustomConfigurationData. A shorter payload makes Array.Copy or the indexer throw, and
        /// this method has no catch. Unlike the page 101 parse, it leaves GangDecrement and
        /// AudibleAlert unset. The ModelNumberActivity statics must be set before it is called.
        /// </summary>
        public static CustomConfigurationData GetConfigurationData(byte[] payload)
        {
            CustomConfigurationData generalConfigParams = new CustomConfigurationData();

            // Configuration Data Arrays
            byte[] Target = new byte[4], Threshold = new byte[4], TorqueHighLimit = new byte[4],
                  TorqueLowLimit = new byte[4], FreeSpeed = new byte[4], ShiftDownSpeed = new byte[4], ShiftDown = new byte[4], Acceleration = new byte[4];

            // Byte pairs: control flags from 1 and 2, shift-down from 39 and 40, motor speed from
            // 35 and 36, shift-down speed from 37 and 38, and timeout from 4 and 5.
            byte[] ControlFlags = new byte[] { payload[1], payload[2] };
            byte[] Shiftdown = new byte[] { payload[39], payload[40] };
            byte[] Motorspeed = new byte[] { payload[35], payload[36] };
            byte[] ShiftDowns = new byte[] { payload[37], payload[38] };
            byte[] StepTimout = new byte[] { payload[4], payload[5] };

            // Motor Settings
            Array.Copy(payload, 10, ShiftDown, 0, 4);
            Array.Copy(payload, 6, Threshold, 0, 4);
            Array.Copy(payload, 41, Acceleration, 0, 4);
            Array.Copy(payload, 27, FreeSpeed, 0, 4);
            Array.Copy(payload, 31, ShiftDownSpeed, 0, 4);
            Array.Copy(payload, 19, TorqueHighLimit, 0, 4);
            Array.Copy(payload, 23, TorqueLowLimit, 0, 4);
            Array.Copy(payload, 15, Target, 0, 4);

            generalConfigParams.Acceleration = Util.ValueInPercent(Util.ByteArrayToFloat(Acceleration));
            // The angle limits are read here through Util.BytesToUInt from offsets 27 and 31.
            generalConfigParams.Angle_High_Limit = Util.BytesToUInt(FreeSpeed);
            generalConfigParams.AngleLowLimit = Util.BytesToUInt(ShiftDownSpeed);
            generalConfigParams.Control_Flags = Util.ConvertBytesToInt(ControlFlags);
            // freespeed is the raw value from bytes 39 and 40, and shiftDownSpeeds is the raw
            // value from bytes 37 and 38. Both are converted to tool output RPM below.
            int freespeed = Util.ConvertBytesToInt(Shiftdown);
            int shiftDownSpeeds = Util.ConvertBytesToInt(ShiftDowns);
            // ModelNumberActivity.ASC, NumberOfPoles and ToolMaxTorque must already be set, because
            // both branches convert with them and the torque picks the branch.
            if (ModelNumberActivity.ToolMaxTorque >= 200)
            {
                float freeSpeed = Util.ToolOutputSpeedInRPM((uint)freespeed, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);
                float shiftDownSpeed = Util.ToolOutputSpeedInRPM((uint)shiftDownSpeeds, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);
                float freespeeds = freeSpeed;
                float shiftDownSpeeda = shiftDownSpeed;
                generalConfigParams.FreeSpeedInFloat = freespeeds;
                generalConfigParams.ShiftDownSpeedInFloat = shiftDownSpeeda;
            }
            else
            {
                // Below 200 the speeds are rounded up to whole RPM; for example, 980.01 becomes
                // 981.
                float freeSpeed = Util.ToolOutputSpeedInRPM((uint)freespeed, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);
                float shiftDownSpeed = Util.ToolOutputSpeedInRPM((uint)shiftDownSpeeds, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);
                double freespeeds = Math.Ceiling(freeSpeed);
                double shiftDownSpeeda = Math.Ceiling(shiftDownSpeed);
                generalConfigParams.FreeSpeedInRPM = (int)freespeeds;
                generalConfigParams.ShiftDownSpeedInRPM = (int)shiftDownSpeeda;
            }
            generalConfigParams.MotorSpeed = Util.ConvertBytesToInt(Motorspeed);
            generalConfigParams.ShiftdownPoint = Util.ByteArrayToFloat(ShiftDown);
            generalConfigParams.ShiftdownType = Convert.ToUInt16(payload[14]);
            generalConfigParams.Step_Id = Convert.ToUInt16(payload[0]);
            // The step timeout is read in the platform's byte order from bytes 4 and 5.
            generalConfigParams.Step_Timeout = BitConverter.ToUInt16(StepTimout, 0);
            generalConfigParams.Strategy = Convert.ToUInt16(payload[3]);
            generalConfigParams.Target = Util.ByteArrayToFloat(Target);
            generalConfigParams.Threshold = Util.ByteArrayToFloat(Threshold);
            generalConfigParams.Torque_High_Limit = Util.ByteArrayToFloat(TorqueHighLimit);
            generalConfigParams.Torque_Low_Limit = Util.ByteArrayToFloat(TorqueLowLimit);
            // Only bit 0 of byte 1 is kept, so Direction is 0 or 1.
            generalConfigParams.Direction = (payload[1] & 1);

            return generalConfigParams;
        }

        /// <summary>
        /// Sets mActivity first, because InitComp, ConnectToTool and every later callback use it.
        /// Then it inflates the layout, attaches the swipe detector, looks up the views and tries
        /// to reach the tool.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            mActivity = (MainActivity)Activity;
            base.OnCreateView(inflater, container, savedInstanceState);

            // Use this to return your custom view for this Fragment
            View view = inflater.Inflate(Resource.Layout.tools_settings_layout, null);
            // The listener gets this fragment as its ISwipeGestureListener callback target.
            SwipeGestureListener onSwipeGestureListener = new SwipeGestureListener(mActivity, this);
            _detector = new GestureDetector(mActivity, onSwipeGestureListener);
            // Routes every touch on the root view to OnTouch, which decides whether the gesture
            // detector sees it.
            view.SetOnTouchListener(this);
            // Initialize components
            InitComp(view);

            // ConnectToTool also runs in OnStart and ToolConfigurationParams. Each call gets the
            // controller again from QxController.GetInstance.
            ConnectToTool();
            return view;
        }

        /// <summary>
        /// Connects to tool.
        /// </summary>
        private void ConnectToTool()
        {
            // With no serial port, nothing is changed, and the static controller keeps whatever an
            // earlier call stored.
            port = Constants.SerialPort;
            if (port != null)
            {
                // The controller's listener and end-of-run target are both set to the activity,
                // not to this fragment.
                controller = QxController.GetInstance(mActivity, port);
                controller.SetListener(mActivity);
                controller.NotifyEOR(mActivity);
            }
        }

        /// <summary>
        /// Refreshes the torque unit label from preferences and records it as the old and current
        /// unit, then reconnects. When a tool is connected, it shows a backup dialog, requests the
        /// common settings and closes the dialog 800 ms later.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            handler = new Handler();
            // The stored index (0 if unset) is mapped to a unit key, which Utility turns into
            // display text.
            txtTorqueUnitsSelected.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, GetSelectedTorqueUnits(GetSelectedTorqueUnitPostion()));
            OldTorqueUnitSelected = txtTorqueUnitsSelected.Text;
            selectedTorqueUnits = txtTorqueUnitsSelected.Text;
            ConnectToTool();
            if (QxController.IsConnected)
            {
                // Shows the backup-in-progress dialog with this fragment as its listener.
                CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.BACKUP_), Resources.GetString(Resource.String.backup_in_progress), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

                // This type test is true whenever the field is not null, because the field already
                // has that interface type.
                if (mOnToolConfigurationUpdateListener is ToolsSettingsFragment.IOnToolConfigurationUpdateListener)
                {
                    if (controller != null)
                    {
                        // Asks the tool for its common settings. The answer is not read in this
                        // method.
                        controller.GetCommonSettingsData();
                    }
                    IsFirstLaunch = false;
                }
                // The dialog is closed after 800 ms whether or not the settings request has
                // finished.
                handler.PostDelayed(() => { CustomAlertDialog.DismissDialog(); }, 800);
            }
        }

        /// <summary>
        /// Tells the activity to apply the language on each resume, then rewrites all labels.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if (mOnLangChangeListner != null)
            {
                mOnLangChangeListner.ChangeLang(true);
            }

            UpdateView();
        }

        /// <summary>
        /// Inits the comp.
        /// </summary>
        /// <param name="view">View.</param>
        void InitComp(View view)
        {
            // Every id must be present in tools_settings_layout. A missing one makes FindViewById
            // return null, and the event wiring or UpdateView then throws.
            RlUserMode = view.FindViewById<RelativeLayout>(Resource.Id.RlUserMode);
            RlTorqueUnits = view.FindViewById<RelativeLayout>(Resource.Id.RlTorqueUnits);
            RlLanguageSelection = view.FindViewById<RelativeLayout>(Resource.Id.RlLanguageSelection);
            RlVirtualMode = view.FindViewById<RelativeLayout>(Resource.Id.RlVirtualMode);
            TxtUserMode = view.FindViewById<TextView>(Resource.Id.TxtUserMode);
            TxtTorqueUnits = view.FindViewById<TextView>(Resource.Id.TxtTorqueUnits);
            TxtLanguageSelection = view.FindViewById<TextView>(Resource.Id.TxtLanguageSelection);
            txtUserModeSelected = view.FindViewById<TextView>(Resource.Id.txtUserModeSelected);
            txtLanguageSelected = view.FindViewById<TextView>(Resource.Id.txtLanguageSelected);
            txtTorqueUnitsSelected = view.FindViewById<TextView>(Resource.Id.txtTorqueUnitsSelected);
            VirtualModeToggle = view.FindViewById<ImageView>(Resource.Id.VirtualModeToggle);
            tvVirtualMode = view.FindViewById<TextView>(Resource.Id.tvVirtualMode);

            // RlVirtualMode gets no handler here, because the toggle image handles its own clicks.
            RlUserMode.Click += UserModeSelection;
            RlLanguageSelection.Click += LanguageSelection;
            RlTorqueUnits.Click += TorqueUnitsSelection;

            CycleStatusImage = view.FindViewById<ImageView>(Resource.Id.EORCycleStatusImage);
            TxtEORTorqueLimit = view.FindViewById<TextView>(Resource.Id.TxtEORTorqueLimit);
            EORTorqueLimitImage = view.FindViewById<ImageView>(Resource.Id.EORTorqueLimitImage);
            EORGangCountProgressbarImage = view.FindViewById<ProgressBar>(Resource.Id.EORGangCounProgressbartImage);
            TxtGangCount = view.FindViewById<TextView>(Resource.Id.TxtGangCount);
            EORCloseImage = view.FindViewById<ImageView>(Resource.Id.EORCloseImage);
            TxtEORAngleLimit = view.FindViewById<TextView>(Resource.Id.TxtEORAngleLimit);
            EORCycleStatusLayout = view.FindViewById<LinearLayout>(Resource.Id.EORCycleStatusLayout);
            FooterLayout = view.FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = view.FindViewById<RelativeLayout>(Resource.Id.EORFooterLayout);
            EORAngleLimitImage = view.FindViewById<ImageView>(Resource.Id.EORAngleLimitImage);

            EORCloseImage.Click += OnEORCloseIconClick;
            VirtualModeToggle.Click += OnVirtualModeToggleIconClick;
            // IsVirtualMode is static, so a new fragment restores the toggle state. Alpha 0.4
            // marks a dimmed row and 100 an active one throughout this file; the torque row is
            // dimmed and disabled while virtual mode is on.
            if (IsVirtualMode)
            {
                RlTorqueUnits.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF333333"));
                RlTorqueUnits.Alpha = (float)0.4;
                RlTorqueUnits.Clickable = false;
                VirtualModeToggle.SetImageResource(Resource.Drawable.ic_toggle_on_icon);
                RlVirtualMode.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF333333"));
                RlVirtualMode.Alpha = (float)100;
                VirtualModeToggle.Clickable = true;
                    
            }
            else
            {
                VirtualModeToggle.SetImageResource(Resource.Drawable.ic_toggle_off_icon);
                // With virtual mode off and a tool connected, the virtual row is dimmed and locked
                // and the torque row is enabled. With no tool connected, neither row is changed
                // here.
                if (QxController.IsConnected)
                {
                    RlVirtualMode.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF333333"));
                    RlVirtualMode.Alpha = (float)0.4;
                    VirtualModeToggle.Clickable = false;
                    RlTorqueUnits.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF333333"));
                    RlTorqueUnits.Alpha =(float)100;
                    RlTorqueUnits.Clickable = true;
                }
            }

            // Fills every label once the views are known.
            UpdateView();
        }

        /// <summary>
        /// Switching on requires no connected tool and virtual mode currently off. Every other
        /// click, including one made while a tool is connected, runs the off branch and re-enables
        /// the torque row.
        /// </summary>
        protected void OnVirtualModeToggleIconClick(object sender, EventArgs e)
        {
            if (!QxController.IsConnected && !IsVirtualMode)
            {
                
                // Fresh containers drop any earlier virtual data. They must exist before
                // UpdateToolData_ModelNumber, which adds to all of them.
                VirtualModeUpdateConfig = new ConfigurationDataUpdate();
                VirtualModetempUpdateConfig = new ConfigurationDataUpdate();
                VirtualModeUpdateConfig.ConfigsArray = new List<CustomConfigurationData>();
                VirtualconfigsData = new Dictionary<int, ConfigurationDataUpdate>();
                ToolConfigOfflineDictionary = new Dictionary<string, string>();
                TempToolConfigOfflineDictionary = new Dictionary<string, string>();
                // Stores position 0 in the "MyPref" preferences with Commit, which writes the
                // value before it returns.
                var editor = mActivity.GetSharedPreferences("MyPref", FileCreationMode.Private).Edit();
                editor.PutInt("position", 0);
                editor.Commit();
                VirtualModeToggle.SetImageResource(Resource.Drawable.ic_toggle_on_icon);
                RlTorqueUnits.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF333333"));
                RlTorqueUnits.Alpha = (float)0.4;
                RlTorqueUnits.Clickable = false;
                // Virtual mode forces torque unit index 0, the Nm key, on both the label and the
                // stored preference.
                txtTorqueUnitsSelected.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, GetSelectedTorqueUnits(0));
                Utility.UpdateSelectedTorqueUnits(0);
                // The flag is set before parsing, so it stays on even if
                // UpdateToolData_ModelNumber fails inside its catch.
                IsVirtualMode = true;
                UpdateToolData_ModelNumber();
               
            }
            else
            {
                // Turning off changes only the flag and the row states. The static virtual data
                // stays in memory until virtual mode is next switched on.
                IsVirtualMode = false;
                VirtualModeToggle.SetImageResource(Resource.Drawable.ic_toggle_off_icon);
                RlTorqueUnits.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF333333"));
                RlTorqueUnits.Alpha = (float)100;
                RlTorqueUnits.Clickable = true;

                
            }
        }

        /// <summary>
        /// Reloads all titles from resources so that they follow a language change. The three
        /// selected values are rebuilt from the stored preferences.
        /// </summary>
        private void UpdateView()
        {
            TxtUserMode.Text = Resources.GetString(Resource.String.user_mode_);

            TxtTorqueUnits.Text = Resources.GetString(Resource.String.torque_units);

            TxtLanguageSelection.Text = Resources.GetString(Resource.String.language_selection);

            tvVirtualMode.Text = Resources.GetString(Resource.String.virtual_mode);

            txtUserModeSelected.Text = Utility.UpdateUserModeResourceString(mActivity, Utility.GetSelectedUserMode());

            txtTorqueUnitsSelected.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, GetSelectedTorqueUnits(GetSelectedTorqueUnitPostion()));

            txtLanguageSelected.Text = Utility.UpdateSelectedLanguageResourceString(mActivity, Utility.GetSelectedLanguage());
        }

        /// <summary>
        /// Gets the selected torque units.
        /// </summary>
        /// <returns>The selected torque units.</returns>
        /// <param name="position">Position.</param>
        string GetSelectedTorqueUnits(int position)
        {
            List<string> torqueList = new List<string>
            {
                Constants.KEY_TORQUE_UNIT_NM,
                Constants.KEY_TORQUE_UNIT_IN_LBS,
                Constants.KEY_TORQUE_UNIT_FT_LBS,
                Constants.KEY_TORQUE_UNIT_DNM
            };

            return torqueList[position];
        }

        /// <summary>
        /// Gets the selected torque unit pos.
        /// </summary>
        /// <returns>The selected torque unit pos.</returns>
        public int GetSelectedTorqueUnitPostion()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_TORQUE_UNITS))
            {
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_TORQUE_UNITS, 0);
            }

            return 0;
        }

        /// <summary>
        /// User mode selection.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void UserModeSelection(object sender, EventArgs e)
        {
            List<string> listItems = new List<string>();
            listItems.Add(Resources.GetString(Resource.String.assembly_mode));
            listItems.Add(Resources.GetString(Resource.String.remote_control));

            CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.user_mode_), Utility.GetUserSelectedPostion(), listItems, true, true, this, AlertDialogIdentifiers.USERMODE_SELECTED);
        }

        /// <summary>
        /// Torques the units selection.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void TorqueUnitsSelection(object sender, EventArgs e)
        {
            List<string> listItems = new List<string>();
            listItems.Add(Resources.GetString(Resource.String.torque_unit_nm));
            listItems.Add(Resources.GetString(Resource.String.torque_unit_in_lbs));
            listItems.Add(Resources.GetString(Resource.String.torque_unit_ft_lbs));
            listItems.Add(Resources.GetString(Resource.String.torque_unit_dnm));

            // Fixes the torque unit not updating after cancel is clicked in the confirmation dialog
            CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.torque_units), GetSelectedTorqueUnitPostion(), listItems, true, true, this, AlertDialogIdentifiers.TORQUE_UNITS_SELECTED);

        }

        /// <summary>
        /// Languages the selection.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void LanguageSelection(object sender, EventArgs e)
        {
            List<string> listItems = new List<string>();
            listItems.Add(Resources.GetString(Resource.String.browser_default));
            listItems.Add(Resources.GetString(Resource.String.english));
            listItems.Add(Resources.GetString(Resource.String.chinese));
            listItems.Add(Resources.GetString(Resource.String.french));
            listItems.Add(Resources.GetString(Resource.String.german));
            listItems.Add(Resources.GetString(Resource.String.italian));
            listItems.Add(Resources.GetString(Resource.String.spanish));

            // Fixes the language not updating after cancel is clicked in the confirmation dialog
            CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.language_selection), Utility.GetSelectedLanguagePostion(), listItems, true, true, this, AlertDialogIdentifiers.LANGUAGE_SELECTED);
        }

        #region IAlertDialogListener implementation

        /// <summary>
        /// Raises the ok event.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string text)
        {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(text);
            }
        }

        /// <summary>
        /// Raises the ok event.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            if (dialogEnum == AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG)
            {
                txtTorqueUnitsSelected.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, GetSelectedTorqueUnits(GetSelectedTorqueUnitPostion()));
            }
        }

        /// <summary>
        /// Raises canel event.
        /// </summary>
        public void OnCancel()
        {
            txtTorqueUnitsSelected.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, GetSelectedTorqueUnits(GetSelectedTorqueUnitPostion()));
        }

        #endregion

        /// <summary>
        /// Sets the selected torque units to tool.
        /// </summary>
        /// <returns>The selected torque units to tool.</returns>
        /// <param name="torqueUnit">Torque unit.</param>
        void SetSelectedTorqueUnitsToTool(string torqueUnit)
        {
            try
            {
                OldTorqueUnitSelected = txtTorqueUnitsSelected.Text;
                if (controller != null)
                {
                    ShowProgressDialog();
                    QxToolManager.GetInstance().ReadMoreConfiguration = true;
                    controller.SetSelectedTorqueUnits(QxToolManager.GetInstance().ToolConfiguration, torqueUnit);
                }
                else
                {
                    mActivity.SetBottomBarNotifications(Resources.GetString(Resource.String.tool_not_connected));
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
            }
        }

        /// <summary>
        /// Validates the tool passcode.
        /// </summary>
        /// <param name="passcode">Passcode.</param>
        void ValidateToolPasscode(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                if (controller != null)
                {
                    txtTorqueUnitsSelected.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, GetSelectedTorqueUnits(selectedTorqueIndex));
                    selectedTorqueUnits = txtTorqueUnitsSelected.Text;
                    OldTorqueUnitSelected = txtTorqueUnitsSelected.Text;
                    ShowProgressDialog();
                    if (!string.IsNullOrEmpty(TorqueUnitsSelected))
                    {
                        QxToolManager.GetInstance().ReadMoreConfiguration = true;
                        controller.SetSelectedTorqueUnits(QxToolManager.GetInstance().ToolConfiguration, TorqueUnitsSelected);
                    }
                }
                else
                {
                    mActivity.SetBottomBarNotifications(Resources.GetString(Resource.String.tool_not_connected));
                }
            }
            else
            {
                // The label still shows the previous unit at this point, so writing its unit back
                // keeps the preference on the old choice.
                Utility.UpdateSelectedTorqueUnits((int)Util.TorqueDispUnits(txtTorqueUnitsSelected.Text));
                ShowValidationDialog(Resources.GetString(Resource.String.invalid_tool_passcode));
            }
        }

        /// <summary>
        /// Shows the validation dialog.
        /// </summary>
        /// <param name="message">Message.</param>
        void ShowValidationDialog(string message)
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.warning),
                                              message, false, false, true, this, AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG);
        }

        /// <summary>
        /// Shows the progress dialog.
        /// </summary>
        void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.warning),
                                               Resources.GetString(Resource.String.tool_busy), false, false, false, this,
                                               AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
        }

        /// <summary>
        /// Updates the selected language.
        /// </summary>
        /// <param name="SelectedLang">Selected lang.</param>
        private void UpdateSelectedLanguage(string SelectedLang)
        {
            if (!string.IsNullOrEmpty(SelectedLang))
            {
                MileLiaApplication.Instance.ChangeLanguage(mActivity, SelectedLang);
            }
        }

        /// <summary>
        /// Receives a notification message from the activity and updates the view state.
        /// </summary>
        /// <param name="responseCode">Some value.</param>
        public void PassDataToFragment(string responseCode)
        {
            try
            {
                mActivity.RunOnUiThread(() =>
                {
                    mActivity.SetBottomBarNotifications(responseCode);
                    if (responseCode.Equals(Resources.GetString(Resource.String.tool_passcode_changed), StringComparison.OrdinalIgnoreCase))
                    {
                        CustomAlertDialog.DismissDialog();
                        // The tool has confirmed, so the chosen unit becomes the stored
                        // preference.
                        Utility.UpdateSelectedTorqueUnits((int)Util.TorqueDispUnits(TorqueUnitsSelected));
                    }
                    else if (responseCode.Equals(Resources.GetString(Resource.String.tool_torque_unit_failed_restore), StringComparison.OrdinalIgnoreCase))
                    {
                        CustomAlertDialog.DismissDialog();
                    }
                    // A connection forces virtual mode off and shows a toast about it.
                    if (QxController.IsConnected && IsVirtualMode)
                    {
                        Toast.MakeText(mActivity, Resources.GetString(Resource.String.disable_virtual_mode), ToastLength.Long).Show();
                        IsVirtualMode= false;
                    }
                    
                    // Both QxController.IsConnected and Constants.isToolConnected must be true to
                    // enable the torque row. Otherwise the virtual row is enabled and the torque
                    // row is dimmed.
                    if (QxController.IsConnected && Constants.isToolConnected)
                    {
                        VirtualModeToggle.SetImageResource(Resource.Drawable.ic_toggle_off_icon);
                        RlVirtualMode.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF333333"));
                        RlVirtualMode.Alpha = (float)0.4;
                        VirtualModeToggle.Clickable = false;
                        RlTorqueUnits.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF333333"));
                        RlTorqueUnits.Alpha = (float)100;
                        RlTorqueUnits.Clickable = true;
                    }
                    else
                    {
                        RlVirtualMode.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF333333"));
                        RlVirtualMode.Alpha = (float)100;
                        VirtualModeToggle.Clickable = true;
                        RlTorqueUnits.SetBackgroundColor(Android.Graphics.Color.ParseColor("#FF333333"));
                        RlTorqueUnits.Alpha = (float)0.4;
                        RlTorqueUnits.Clickable = false;
                    }
                

                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Tools the info.
        /// </summary>
        /// <param name="ToolInfo">Tool info.</param>
        public void ToolInfo(List<ToolInformation> ToolInfo)
        {

        }

        /// <summary>
        /// Tools the configuration parameters.
        /// </summary>
        /// <param name="generalConfigParams">General config parameters.</param>
        /// <param name="configParams">Config parameters.</param>
        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
            CustomAlertDialog.DismissDialog();
            mActivity.RunOnUiThread(() =>
            {
                txtTorqueUnitsSelected.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, GetSelectedTorqueUnits(GetSelectedTorqueUnitPostion()));
                Utility.UpdateSelectedTorqueUnits(GetSelectedTorqueUnitPostion());
                ConnectToTool();
            });
        }

        /// <summary>
        /// Raises the ok event.
        /// </summary>
        /// <param name="SelectedIndex">Selected index.</param>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {
            try
            {
                switch (dialogEnum)
                {
                    case AlertDialogIdentifiers.LANGUAGE_SELECTED:
                        // Choosing the current language returns at once, so neither the locale nor
                        // the labels change.
                        if (SelectedIndex == Utility.GetSelectedLanguagePostion())
                        {
                            return;
                        }
                        // Stores the index, then applies the locale through
                        // MileLiaApplication.ChangeLanguage, notifies the activity and redraws
                        // every label in the new language.
                        MileLia.Droid.Utilities.Utility.UpdateSelectedLanguage(SelectedIndex);
                        txtLanguageSelected.Text = Utility.UpdateSelectedLanguageResourceString(mActivity, Utility.GetSelectedLanguage());
                        UpdateSelectedLanguage(Utility.GetSelectedLanguage());
                        if (mOnLangChangeListner != null)
                        {
                            mOnLangChangeListner.ChangeLang(true);
                        }
                        UpdateView();
                        break;

                    case AlertDialogIdentifiers.USERMODE_SELECTED:
                        
                        // Assembly mode resets the torque-angle strategy list to 32 zeros. Any
                        // other mode resets the prevailing strategy list instead.
                        Utility.UpdateSelectedUserMode(SelectedIndex);

                        txtUserModeSelected.Text = Utility.UpdateUserModeResourceString(mActivity, Utility.GetSelectedUserMode());
                        if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase)) // Added Assembly Mode
                        {
                            HomeToolSettingsFragment.IsTorqueAngleStrategy = false;
                            HomeToolSettingsFragment.TorqueAngleStrategyList = new List<int>();
                            TorqueAngleStrategy();

                        }
                        else
                        {
                            HomeToolSettingsFragment.IsPrevailingStrategy = false;
                            HomeToolSettingsFragment.PrevailingStrategyList = new List<int>();
                            PrevailingStrategy();
                        }

                        // The strategy preference is updated only when the tool manager holds a
                        // configuration.
                        if (QxToolManager.GetInstance().UpdateConfig != null)
                        {
                            Utility.UpdateSelectedStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                        }
                        break;

                    case AlertDialogIdentifiers.TORQUE_UNITS_SELECTED:
                        // The key and index are saved before the permission check, because the
                        // passcode path reads them later in ValidateToolPasscode.
                        TorqueUnitsSelected = GetSelectedTorqueUnits(SelectedIndex);
                        selectedTorqueIndex = SelectedIndex;
                        // With write permission the unit is applied at once. Otherwise the
                        // passcode dialog opens, and its result arrives in OnOk(dialogEnum, text).
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            txtTorqueUnitsSelected.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, GetSelectedTorqueUnits(SelectedIndex));
                            selectedTorqueUnits = txtTorqueUnitsSelected.Text;
                            SetSelectedTorqueUnitsToTool(Util.TorqueUnitsInString(SelectedIndex));
                        }
                        else
                        {
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the switch is swallowed, so a failed selection leaves the
                // earlier labels as they were.
                var error = ex.Message;
            }
        }
        /// <summary>
        /// Fills the torque angle strategy list with 32 default entries.
        /// </summary>
        private void TorqueAngleStrategy()
        {
           
            for (int i = 1; i <= 32; i++)
            {
                HomeToolSettingsFragment.TorqueAngleStrategyList.Add(0);
            }
        }
        /// <summary>
        /// Appends 32 zeros to HomeToolSettingsFragment.PrevailingStrategyList, which OnOk creates
        /// just before the call.
        /// </summary>
        private void PrevailingStrategy()
        {
            for (int i = 1; i <= 32; i++)
            {
                HomeToolSettingsFragment.PrevailingStrategyList.Add(0);
            }
        }
        #region IFragmentCommunicator methods

        #region Ett Failed
        /// <summary>
        /// Sets the failedECT cycle torque low limit.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_arrow_down_line);
            EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Sets the failedECT cycle torque high limit.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_arrowup_line);
            EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Sets the failedECT cycle angle low limit.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_arrow_down_line);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Sets the failedECT cycle angle high limit.
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_arrowup_line);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Sets the failed cycle.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_failure_background);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_cross);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Sets the successECT cycle torque limit.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }
        #endregion

        #region Ett Success
        /// <summary>
        /// Sets the success cycle.
        /// </summary>
        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.check);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_success_background);
        }

        /// <summary>
        /// Sets the successECT cycle angle limit.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_success_background);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }
        #endregion
        /// <summary>
        /// handle close icon click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Updates Gang Count progress.
        /// </summary>
        /// <param name="currentGangCount">Current gang count.</param>
        /// <param name="totalGangCount">Total gang count.</param>
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            mActivity.RunOnUiThread(() =>
            {
                EORGangCountProgressbarImage.Max = totalGangCount;
                EORGangCountProgressbarImage.Progress =  currentGangCount;
               
            });
        }

        /// <summary>
        /// Updates the EORUI.
        /// </summary>
        /// <param name="eorData">Eor data.</param>
        private void UpdateEORUI(EORModel eorData)
        {
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            //Angle default should be there as it may change from time to time
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();

            //Converting torque to selected units
            Util.TorqueUnits Units = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            // The limits are compared with EOR_Peak_Torque, not with the converted torque, so all
            // comparisons stay in Nm.
            float torque = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, Units);
            TxtEORTorqueLimit.Text = System.MathF.Round(torque, 2)+ " "  + Util.UpdateUnit(Units.ToString());
            //angle
            if ((eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim) && (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim))
            {
                SetEORFailedCycle_TorqueLowLimit();
                SetEORFailedCycle_AngleLowLimit();
            }
            else if ((eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim) && (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim))
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if ((eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim) && (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim))
            {
                SetEORFailedCycle_AngleLowLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if ((eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim) && (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim))
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueLowLimit();
            }
            else
            {
                // Validates EOR Angle for passed cycle
                ValidateEORAngleUI(eorData);

                // Validates EOR Torque for passed cycle
                ValidateEORTorqueUI(eorData);
            }

            // The fault code check alone decides the cross or check. It runs after the limit
            // styling, so its background wins.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }

            // Gang progress shows only when the total is not zero. For example, count 3 of 5 shows
            // "3/5" with the bar at 3 of 5.
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount.ToString();
            }
            else
            {
                TxtGangCount.Text = string.Empty;
            }
        }

        /// <summary>
        /// Validates EOR Angle for passed cycle.
        /// </summary>
        /// <param name="eorData">Eor data.</param>
        private void ValidateEORAngleUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
            }
            else
            {
                SetEORSuccessCycle_AngleLimit();
            }
        }

        /// <summary>
        /// Validates EOR Torque for passed cycle.
        /// </summary>
        /// <param name="eorData">Eor data.</param>
        private void ValidateEORTorqueUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
            }
            else if (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_TorqueHighLimit();
            }
            else
            {
                SetEORSuccessCycle_TorqueLimit();
            }
        }

        /// <summary>
        /// Receives the eor data.
        /// </summary>
        /// <param name="eorInfo">Eor info.</param>
        public void EORData(EORModel eorInfo)
        {
            mActivity.RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }

                    UpdateEORUI(eorInfo);
                }

                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    if (EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }

                }), 4000);
            });
        }
        #endregion

        /// <summary>
        /// Passes touches to the gesture detector and consumes them only while the end-of-run
        /// footer is visible. Otherwise it returns false so the touch goes on as normal.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            bool touchHandled = false;
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
                touchHandled = true;
            }
            return touchHandled;
        }

        /// <summary>
        /// Starts EndOfRunActivity with no extras.
        /// </summary>
        public void OpenActivity()
        {
            // swipe action
            Intent intent = new Intent(mActivity, typeof(EndOfRunActivity));
            StartActivity(intent);
        }
    }
}
