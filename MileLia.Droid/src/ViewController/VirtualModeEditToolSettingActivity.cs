using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.InputMethodServices;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using MileLia.BusinessLogic;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;
using System;
using System.Globalization;
using System.Linq;
using static Android.InputMethodServices.KeyboardView;


namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// The screen is portrait only, and the system soft keyboard is kept hidden because input comes
    /// from the KeyboardView in the layout. Declaring Locale in ConfigurationChanges stops Android
    /// from recreating the activity on a locale change, so param and the entry in progress survive
    /// it. The class is its own keyboard, alert-dialog, touch and focus listener. Its static
    /// fields, such as isDataSent, ReverseSpeed and ReverseSpeedFloat, keep their values after an
    /// instance finishes.
    /// </summary>
    [Activity(Label = "VirtualModeEditToolSettingActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateAlwaysHidden, ConfigurationChanges = ConfigChanges.Locale)]


    public class VirtualModeEditToolSettingActivity : BaseActivity, IOnKeyboardActionListener, CustomDialogs.IAlertDialogListener, View.IOnTouchListener, View.IOnFocusChangeListener
    {
        /// <summary>
        /// Receives each key from mKeyboardView, which OnCreate wires to this activity. Enter runs
        /// the save path. Every other key becomes a synthetic key-down event dispatched through the
        /// activity, so the focused EdtValue edits its text as if a hardware key were pressed,
        /// subject to the KeyListener that CheckKeyboard installs.
        /// </summary>
        public void OnKey([GeneratedEnum] Keycode primaryCode, [GeneratedEnum] Keycode[] keyCodes)
        {
            var time = Java.Lang.JavaSystem.CurrentTimeMillis();
            // Both the down time and the event time are the current time, and only a key-down
            // event is built, one per press. SoftKeyboard marks the event as coming from an
            // on-screen keyboard. KeepTouchMode stops the dispatch from taking the window out of
            // touch mode.
            var ev = new KeyEvent(time, time, KeyEventActions.Down, primaryCode, 0, 0, 0, 0, KeyEventFlags.SoftKeyboard | KeyEventFlags.KeepTouchMode);
            if (ev.KeyCode == Keycode.Enter)
            {
                // Without a parameter name from the Intent there is nothing to validate against,
                // so Enter is ignored. The text check below repeats the one in GoEditorAction, so
                // an empty or non-numeric entry gets the null-value message before any strategy
                // check runs.
                if (param != null)
                {
                    if (!string.IsNullOrEmpty(EdtValue.Text.ToString()) && MileLia.Utilities.Util.ValidateNumber(EdtValue.Text.ToString()))
                    {
                        GoEditorAction();
                    }
                    else
                    {
                        // Empty text and text that Util.ValidateNumber rejects both get the same
                        // message.
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_null));
                    }
                }
            }
            else
            {
                // On the first key after the screen opens, or after a validation dialog, the
                // prefilled value is cleared so typing replaces it instead of appending. For
                // example, a loaded 10 followed by pressing 5 gives 5, not 105. The flag is then
                // cleared, so later keys append normally.
                if (isTextPreexists)
                {
                    EdtValue.SetText("", TextView.BufferType.Editable);
                    isTextPreexists = false;
                }
                // DispatchKeyEvent routes the event down the view tree to the focused view, which
                // is EdtValue after CheckKeyboard has requested focus for it.
                DispatchKeyEvent(ev);
            }

        }

        /// <summary>
        /// The remaining IOnKeyboardActionListener callbacks have empty bodies, so presses, text
        /// and swipes from the keyboard are handled through OnKey alone.
        /// </summary>
        public void OnPress([GeneratedEnum] Keycode primaryCode)
        {

        }
        public void OnRelease([GeneratedEnum] Keycode primaryCode)
        {

        }
        public void OnText(Java.Lang.ICharSequence text)
        {

        }
        public void SwipeDown()
        {

        }
        public void SwipeLeft()
        {

        }
        public void SwipeRight()
        {

        }

        public void SwipeUp()
        {

        }

        /// <summary>
        /// InitComp finds these views. UpdateView and UpdateToolMaxTorque fill TxtMaxTorque with
        /// the capacity line, or clear it for settings that are not torques. EdtValue is the single
        /// entry field the custom keyboard types into.
        /// </summary>
        Android.Widget.RelativeLayout RlValueView;
        Android.Widget.TextView TxtMaxTorque;
        public Android.Widget.EditText EdtValue;
        public static bool SetWirelessValue;
        /// <summary>
        /// Static controller taken in OnStart when a serial port is set. Being static, it is shared
        /// by every instance of this activity.
        /// </summary>
        private static MileLia.Droid.Controller.QxController controller = null;
        /// <summary>
        /// Serial port copied from Utilities.Constants.SerialPort in OnStart. It is null whenever
        /// that shared value is null, and then no controller is set up.
        /// </summary>
        private UsbSerialPort port;
        /// <summary>
        /// Name of the setting being edited, one of the PARAM_ values, read from the Intent in
        /// UpdateView. It selects the title, the Intent extra that seeds EdtValue, and the
        /// ValidateAndUpdate method that ValidateConfigData calls. When it is null or empty, Enter
        /// does nothing and validation returns false.
        /// </summary>
        private string param = null;
        /// <summary>
        /// Display unit text from the Intent, set only for torque settings. UpdateToolMaxTorque
        /// uses it to decide whether to convert the capacity line. The torque validators pass it to
        /// Util.TorqueDispUnits to convert entries to Nm and to fill DisplayUnit.
        /// </summary>
        private string TorqueUnit = null;
        /// <summary>
        /// Capacity in Nm last chosen by UpdateToolMaxTorque, before conversion to the display
        /// unit. The validation methods declare their own local toolMaxTorque, read from
        /// ModelNumberActivity, and do not read this field.
        /// </summary>
        float toolMaxTorque = 0;
        /// <summary>
        /// True only while the shift-down point is being edited. It makes UpdateToolMaxTorque show
        /// the tool-type threshold limit instead of the tool capacity.
        /// </summary>
        bool IsshiftDownPoint = false;

        /// <summary>
        /// Each PARAM_ value is matched against the SelectedParameter extra. The switch in
        /// UpdateTitleInToolbar compares exactly, while UpdateView and ValidateConfigData ignore
        /// case, so a caller must send the exact text for the title to match.
        /// </summary>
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
        /// <summary>
        /// Intent extra key whose value is one of the PARAM_ names. It is not a setting itself.
        /// </summary>
        public const string PARAM_SELECTED_PARAM = "SelectedParameter";
        public const string PARAM_STEP_TIMEOUT = "Step TimeOut";
        public const string PARAM_PAN_ID = "PAN Id";
        public const string PARAM_HEADLIGHT_TIMEOUT = "HeadLight Timeout";
        public const string PARAM_SlEEP_TIMEOUT = "Sleep Timeout";
        public const string PARAM_EOR_BUFFERCOUNT = "EOR Buffer Count";
        public const string PARAM_GANGCOUNT = "Gang Count";
        public const string PARAM_CYCLEDELAY = "Cycle Delay";
        public const string PARAM_REVERSESPEED = "Reverse Speed";
        private static readonly string TAG = typeof(EditToolSettingsActivity).FullName;
        /// <summary>
        /// Set true by GoEditorAction after a value has been accepted and saved. It is static, so
        /// it stays readable after this activity has called Finish.
        /// </summary>
        public static bool isDataSent = false;
        /// <summary>
        /// Reverse speed as last accepted by ValidateAndUpdateFreeSpeed. Tools under 200 capacity
        /// use this field, in whole RPM. Tools of 200 or more use ReverseSpeedFloat instead.
        /// </summary>
        public static int ReverseSpeed = 0;
        public static float ReverseSpeedFloat = 0;
        public static bool TextWatcherIsEnabled = false;

        /// <summary>
        /// True while EdtValue still shows a value the user has not typed over. OnCreate and
        /// ShowValidationDialog set it, and OnKey clears it on the first non-Enter key, right after
        /// emptying the field.
        /// </summary>
        bool isTextPreexists = true;
        /// <summary>
        /// Text of EdtValue as UpdateView loaded it from the Intent, captured again on every
        /// reload.
        /// </summary>
        private string BaseValue;
        /// <summary>
        /// OnCreate sets this for headlight timeout, EOR buffer count, sleep timeout and the three
        /// angle settings. When it is set, CheckKeyboard does not replace EdtValue's key listener
        /// with the digits-plus-separator listener, so no decimal separator key is accepted through
        /// that listener.
        /// </summary>
        bool DecimalDisabled = false;
        /// <summary>
        /// Created in OnCreate on the thread that runs it, the UI thread. ShowProgressDialog posts
        /// its delayed close through this handler, so that method must not run before OnCreate.
        /// </summary>
        private Handler handler;
        private bool isValueChanged;
        /// <summary>
        /// OnCreate builds customKeyboard from the myKeyboard XML resource and shows it in
        /// mKeyboardView. Presses on that view arrive in OnKey.
        /// </summary>
        private Keyboard customKeyboard;
        private KeyboardView mKeyboardView;
        /// <summary>
        /// Layout resource this activity supplies through the overridden LayoutResource property.
        /// InitComp and OnCreate look up their views in it, so it must contain the value field, the
        /// capacity text and the keyboardview id.
        /// </summary>
        protected override int LayoutResource
        {
            get { return Resource.Layout.activity_virtualmode_edit_tool_setting; }
        }
        /// <summary>
        /// Maps the parameter name to a localized toolbar title. A name that matches no case falls
        /// through and keeps the generic tool settings title assigned first.
        /// </summary>
        private string UpdateTitleInToolbar(string param)
        {
            string title = Resources.GetString(Resource.String.toolSettings_title);
            switch (param)
            {
                case PARAM_ACCLERATION:
                    title = Resources.GetString(Resource.String.acceleration_percent);
                    break;
                case PARAM_FREESPEED:
                    title = Resources.GetString(Resource.String.FreeSpeed_title);
                    break;
                case PARAM_SHIFTDOWNSPEED:
                    title = Resources.GetString(Resource.String.ShiftdownSpeed_title);
                    break;
                case PARAM_ANGLE_TARGET:
                    title = Resources.GetString(Resource.String.TargetAngle);
                    break;
                case PARAM_ANGLE_HIGH_LIMIT:
                    title = Resources.GetString(Resource.String.Angle_HighLimit);
                    break;
                case PARAM_ANGLE_LOW_LIMIT:
                    title = Resources.GetString(Resource.String.Angle_LowLimit);
                    break;

                case PARAM_LOWLIMIT:
                    title = Resources.GetString(Resource.String.acceleration_percent);
                    break;
                case PARAM_SHIFTDOWNPOINT:
                    title = Resources.GetString(Resource.String.ShiftdownPoint);
                    break;
                case PARAM_TORQUE_TARGET:
                    title = Resources.GetString(Resource.String.Target);
                    break;
                case PARAM_TORQUE_HIGH_LIMIT:
                    title = Resources.GetString(Resource.String.TorqueHighLimit);
                    break;
                case PARAM_TORQUE_LOW_LIMIT:
                    title = Resources.GetString(Resource.String.TorqueLowLimit);
                    break;
                case PARAM_TORQUE_THRESHOLD_COUNTING_ANGLE:
                    title = Resources.GetString(Resource.String.TorqueThresholdForCountingAngle);
                    break;
                case PARAM_STEP_TIMEOUT:
                    title = Resources.GetString(Resource.String.StepTimeout);
                    break;
                case PARAM_PAN_ID:
                    title = Resources.GetString(Resource.String.PANID);
                    break;
                case PARAM_HEADLIGHT_TIMEOUT:
                    title = Resources.GetString(Resource.String.HeadLightTimeout);
                    break;
                case PARAM_SlEEP_TIMEOUT:
                    title = Resources.GetString(Resource.String.SleepTimeout);
                    break;
                case PARAM_EOR_BUFFERCOUNT:
                    title = Resources.GetString(Resource.String.EOR_BufferCount);
                    break;
                case PARAM_GANGCOUNT:
                    title = Resources.GetString(Resource.String.gangCount);
                    break;
                case PARAM_CYCLEDELAY:
                    title = Resources.GetString(Resource.String.cycleDelay);
                    break;
                case PARAM_REVERSESPEED:
                    title = Resources.GetString(Resource.String.reverseSpeed);
                    break;
            }
            return title;
        }
        /// <summary>
        /// Seeds the screen from the Intent: the capacity line, the toolbar title, the current
        /// value of the chosen setting, the cursor position and the input type. Each branch reads
        /// the extra that matches the setting and its stored type. A caller must therefore put the
        /// value with that same type (double, int, float or string), or Android's typed getter
        /// returns its default. It runs from OnCreate, again for integer-only settings, and from
        /// ShowValidationDialog, where it restores the original value after a rejected entry.
        /// </summary>
        private void UpdateView()
        {
            // The default capacity line shows 0 Nm. It is replaced with
            // ModelNumberActivity.ToolMaxTorque when a virtual-mode configuration exists, and the
            // branches below then overwrite or clear it per setting.
            TxtMaxTorque.Text = Resources.GetString(Resource.String.toolsettings_torquemaxvalue) + 0.ToString() + " " + Resources.GetString(Resource.String.NM);
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                TxtMaxTorque.Text = Resources.GetString(Resource.String.toolsettings_torquemaxvalue) + ModelNumberActivity.ToolMaxTorque.ToString() + " " + Resources.GetString(Resource.String.NM);
            }
            if (Intent != null)
            {
                // When the extra is missing, param keeps its earlier value (null on the first
                // load), the title set in OnCreate remains, and EdtValue keeps the text from the
                // layout.
                if (Intent.HasExtra(PARAM_SELECTED_PARAM))
                {
                    param = Intent.GetStringExtra(PARAM_SELECTED_PARAM);
                    if (!string.IsNullOrEmpty(param))
                    {
                        SetToolbarTitle(UpdateTitleInToolbar(param));
                    }
                    else
                    {
                        SetToolbarTitle(Resources.GetString(Resource.String.toolSettings_title));
                    }
                    // The names are distinct and compared ignoring case, so exactly one branch can
                    // match. For example, "torque target" selects the same branch as "Torque
                    // Target".
                    if (!string.IsNullOrEmpty(param))
                    {
                        if (param.Equals(PARAM_TORQUE_TARGET, StringComparison.OrdinalIgnoreCase))
                        {
                            // A missing extra gives 0.0. Convert.ToString formats a double with
                            // the current culture, so in a locale with a comma separator 12.5
                            // appears as "12,5". ValidateConfigData turns commas back into dots
                            // before parsing.
                            var target = Intent.GetDoubleExtra(Utilities.Constants.KEY_TARGET_VALUE, 0.0);
                            EdtValue.Text = Convert.ToString(target);
                            // Places the cursor after the last character, so digits typed after
                            // the first key append to the end.
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            // Torque settings also carry the display unit. UpdateToolMaxTorque
                            // needs it to show the capacity in that unit, and the
                            // ValidateAndUpdate methods need it to convert the entry to Nm.
                            TorqueUnit = Intent.GetStringExtra(Utilities.Constants.KEY_TARGET_VALUE_UNIT);
                            IsshiftDownPoint = false;
                            UpdateToolMaxTorque();
                            // Torque values accept decimals. Most of the settings below use
                            // ClassNumber alone, without the decimal flag.
                            EdtValue.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                        }
                        else if (param.Equals(PARAM_TORQUE_HIGH_LIMIT, StringComparison.OrdinalIgnoreCase))
                        {
                            var targetHighLimit = Intent.GetDoubleExtra(Utilities.Constants.KEY_HIGH_LIMIT_VALUE, 0.0);
                            EdtValue.Text = Convert.ToString(targetHighLimit);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            TorqueUnit = Intent.GetStringExtra(Utilities.Constants.KEY_TARGET_VALUE_UNIT);
                            IsshiftDownPoint = false;
                            UpdateToolMaxTorque();
                            EdtValue.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                        }
                        else if (param.Equals(PARAM_TORQUE_LOW_LIMIT, StringComparison.OrdinalIgnoreCase))
                        {
                            var lowLimitValue = Intent.GetDoubleExtra(Utilities.Constants.KEY_LOW_LIMIT_VALUE, 0.0);
                            EdtValue.Text = Convert.ToString(lowLimitValue);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            TorqueUnit = Intent.GetStringExtra(Utilities.Constants.KEY_TARGET_VALUE_UNIT);
                            IsshiftDownPoint = false;
                            UpdateToolMaxTorque();
                            EdtValue.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                        }
                        else if (param.Equals(PARAM_FREESPEED, StringComparison.OrdinalIgnoreCase))
                        {
                            var freeSpeed = Intent.GetDoubleExtra(Utilities.Constants.KEY_FREE_SPEED_VALUE, 0.0);
                            EdtValue.Text = Convert.ToString(freeSpeed);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            UpdateToolMaxTorque();
                            // UpdateToolMaxTorque may have filled the capacity line just above,
                            // but this assignment clears it, so free speed shows no capacity.
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_STEP_TIMEOUT, StringComparison.OrdinalIgnoreCase))
                        {
                            // Step timeout is read as an int, and acceleration below is too. A
                            // double or string stored under this key would read as 0.
                            var stepTimeout = Intent.GetIntExtra(Utilities.Constants.KEY_STEP_TIMEOUT_VALUE, 0);
                            EdtValue.Text = Convert.ToString(stepTimeout);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_PAN_ID, StringComparison.OrdinalIgnoreCase))
                        {
                            // PAN Id and the other settings read with GetStringExtra arrive as
                            // text. A missing extra gives null here rather than 0.
                            var PANIdValue = Intent.GetStringExtra(Utilities.Constants.KEY_PANID_VALUE);
                            EdtValue.Text = Convert.ToString(PANIdValue);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_EOR_BUFFERCOUNT, StringComparison.OrdinalIgnoreCase))
                        {
                            var EORBufferCount = Intent.GetStringExtra(Utilities.Constants.KEY_EORBUFFERCOUNT_VALUE);
                            EdtValue.Text = Convert.ToString(EORBufferCount);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_HEADLIGHT_TIMEOUT, StringComparison.OrdinalIgnoreCase))
                        {
                            var HeadlightTimeout = Intent.GetStringExtra(Utilities.Constants.KEY_HEADLIGHTTIMEOUT_VALUE);
                            EdtValue.Text = Convert.ToString(HeadlightTimeout);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_SlEEP_TIMEOUT, StringComparison.OrdinalIgnoreCase))
                        {
                            var sleepTimeout = Intent.GetStringExtra(Utilities.Constants.KEY_SLEEPTIMEOUT_VALUE);
                            EdtValue.Text = Convert.ToString(sleepTimeout);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_SHIFTDOWNSPEED, StringComparison.OrdinalIgnoreCase))
                        {
                            // Tools of 200 capacity or more keep speeds as floats, and smaller
                            // tools keep whole RPM, matching the field that
                            // ValidateAndUpdateShiftDownSpeed writes. The same extra key is read
                            // with the getter for that type.
                            if (ModelNumberActivity.ToolMaxTorque >= 200)
                            {
                                var shiftDownSpeed = Intent.GetFloatExtra(Utilities.Constants.KEY_SHIFT_DOWN_SPEED_VALUE, 0);
                                EdtValue.Text = Convert.ToString(shiftDownSpeed);
                            }
                            else
                            {
                                var shiftDownSpeed = Intent.GetIntExtra(Utilities.Constants.KEY_SHIFT_DOWN_SPEED_VALUE, 0);
                                EdtValue.Text = Convert.ToString(shiftDownSpeed);
                            }

                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            UpdateToolMaxTorque();
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_SHIFTDOWNPOINT, StringComparison.OrdinalIgnoreCase))
                        {
                            var shiftDownPoint = Intent.GetDoubleExtra(Utilities.Constants.KEY_SHIFT_DOWN_POINT_VALUE, 0.0);
                            EdtValue.Text = Convert.ToString(shiftDownPoint);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            TorqueUnit = Intent.GetStringExtra(Utilities.Constants.KEY_TARGET_VALUE_UNIT);
                            // For the shift-down point, the capacity line first shows the raw
                            // ToolMaxTorque with the unit text. UpdateToolMaxTorque then replaces
                            // it with the converted threshold limit when the unit is not Nm and
                            // tool info is loaded.
                            TxtMaxTorque.Text = Resources.GetString(Resource.String.toolsettings_torquemaxvalue) + ModelNumberActivity.ToolMaxTorque.ToString() + " " + TorqueUnit;
                            // Set before UpdateToolMaxTorque runs, so that call picks the pistol
                            // or angle threshold limit instead of
                            // ModelNumberActivity.ToolMaxTorque.
                            IsshiftDownPoint = true;
                            UpdateToolMaxTorque();
                            EdtValue.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                        }
                        else if (param.Equals(PARAM_ACCLERATION, StringComparison.OrdinalIgnoreCase))
                        {
                            var accValue = Intent.GetIntExtra(Utilities.Constants.KEY_ACCELERATION_VALUE, 0);
                            EdtValue.Text = Convert.ToString(accValue);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            TxtMaxTorque.Text = "";
                            IsshiftDownPoint = false;
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_ANGLE_TARGET, StringComparison.OrdinalIgnoreCase))
                        {
                            // The angle target and angle limits share extra keys with the torque
                            // target and torque limits. The value of param decides which meaning
                            // the stored number has.
                            var Angle_TargetValue = Intent.GetDoubleExtra(Utilities.Constants.KEY_TARGET_VALUE, 0.0);
                            EdtValue.Text = Convert.ToString(Angle_TargetValue);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_ANGLE_HIGH_LIMIT, StringComparison.OrdinalIgnoreCase))
                        {
                            var Angle_HighLimitValue = Intent.GetDoubleExtra(Utilities.Constants.KEY_HIGH_LIMIT_VALUE, 0.0);
                            EdtValue.Text = Convert.ToString(Angle_HighLimitValue);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_ANGLE_LOW_LIMIT, StringComparison.OrdinalIgnoreCase))
                        {
                            var Angle_LowLimitValue = Intent.GetDoubleExtra(Utilities.Constants.KEY_LOW_LIMIT_VALUE, 0.0);
                            EdtValue.Text = Convert.ToString(Angle_LowLimitValue);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_TORQUE_THRESHOLD_COUNTING_ANGLE, StringComparison.OrdinalIgnoreCase))
                        {
                            var TorqueThresholdValue = Intent.GetDoubleExtra(Utilities.Constants.KEY_THRESHOLD_COUNTING_ANGLE_VALUE, 0.0);
                            EdtValue.Text = Convert.ToString(TorqueThresholdValue);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            TorqueUnit = Intent.GetStringExtra(Utilities.Constants.KEY_TARGET_VALUE_UNIT);
                            IsshiftDownPoint = false;
                            UpdateToolMaxTorque();
                            EdtValue.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                        }
                        else if (param.Equals(PARAM_GANGCOUNT, StringComparison.OrdinalIgnoreCase))
                        {
                            var GangCount = Intent.GetStringExtra(Utilities.Constants.KEY_GANGCOUNT_VALUE);
                            EdtValue.Text = Convert.ToString(GangCount);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_CYCLEDELAY, StringComparison.OrdinalIgnoreCase))
                        {
                            var CycleDelay = Intent.GetStringExtra(Utilities.Constants.KEY_CYCLEDELAY_VALUE);
                            EdtValue.Text = Convert.ToString(CycleDelay);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                        else if (param.Equals(PARAM_REVERSESPEED, StringComparison.OrdinalIgnoreCase))
                        {

                            // This local shadows the static ReverseSpeed field, so loading the
                            // screen leaves the static value unchanged.
                            var ReverseSpeed = Intent.GetStringExtra(Utilities.Constants.KEY_REVERSESPEED_VALUE);
                            EdtValue.Text = Convert.ToString(ReverseSpeed);
                            EdtValue.SetSelection(EdtValue.Text.Length);
                            IsshiftDownPoint = false;
                            TxtMaxTorque.Text = "";
                            EdtValue.InputType = InputTypes.ClassNumber;
                        }
                    }
                }
            }
            // Saved after whichever branch ran. It holds the value as loaded, or the layout's text
            // when no extra matched.
            BaseValue = EdtValue.Text;

        }
        /// <summary>
        /// Writes the capacity line in the chosen display unit for torque settings. Nothing happens
        /// when TorqueUnit is empty, when it equals the Nm text (the line set by UpdateView stays),
        /// or when QxToolManager has no tool info. For the shift-down point the limit comes from
        /// the pistol or angle threshold constant; otherwise it comes from
        /// ModelNumberActivity.ToolMaxTorque. If the tool type matches neither constant, the
        /// previous toolMaxTorque is reused, which is 0 on the first call.
        /// </summary>
        private void UpdateToolMaxTorque()
        {
            if (!string.IsNullOrEmpty(TorqueUnit))
            {
                // The comparison is against the localized Nm resource string, so TorqueUnit must
                // hold that same text for Nm to skip conversion.
                if (!TorqueUnit.Equals(Resources.GetString(Resource.String.NM)))
                {
#pragma warning disable CS0252
                    // Without tool info from QxToolManager, the capacity line is left as
                    // UpdateView set it.
                    if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        if (IsshiftDownPoint)
                        {
                            // The tool type comes from the shared Constants.ToolTypeId. For the
                            // shift-down point, the pistol and angle threshold constants take the
                            // place of the tool's capacity.
                            if (Utilities.Constants.ToolTypeId.Equals(Utilities.Constants.PISTOL_TOOL))
                            {
                                toolMaxTorque = Utilities.Constants.MAX_THRESHOLD_PISTOL;
                            }
                            else if (Utilities.Constants.ToolTypeId.Equals(Utilities.Constants.ANGLE_TOOL))
                            {
                                toolMaxTorque = Utilities.Constants.MAX_THRESHOLD_ANGLE;
                            }
                        }
                        else
                        {
                            toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                        }

                        // Util.TorqueDispUnits turns the unit text into the unit enum, and
                        // Util.ConvertTorque converts the Nm value into that unit.
                        double value = Util.ConvertTorque(toolMaxTorque, Util.TorqueDispUnits(TorqueUnit));
                        // Truncates rather than rounds to two decimals, so the shown positive
                        // limit is never above the converted capacity. For example, 36.879 gives
                        // 36.87, where rounding would give 36.88.
                        double unit = Math.Truncate(100 * value) / 100;
                        // The unit label comes from a localized resource chosen for TorqueUnit,
                        // not from the raw Intent text.
                        var toolTorqueUnitsString = Utilities.Utility.UpdateSelectedTorqueUnitResourceString(this, TorqueUnit);
                        TxtMaxTorque.Text = Resources.GetString(Resource.String.toolsettings_torquemaxvalue) + unit.ToString() + " " +
                        (toolTorqueUnitsString);
                    }
#pragma warning restore CS0252
                }
            }
        }

        /// <summary>
        /// The order here is fixed. InitComp must find the views before UpdateView writes to them,
        /// and UpdateView must set param before the integer-only check at the end. The custom
        /// keyboard is then attached and the system input method is suppressed for the field.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The toolbar gets a generic title first. UpdateView replaces it with the setting's
            // own title when the Intent names one.
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.toolSettings_title));
            ShowBackButton();
            InitComp();
            UpdateView();
            handler = new Handler();
            EdtValue.AddTextChangedListener(new ClearEditText(EdtValue));




            // The key layout comes from the myKeyboard XML resource. mKeyboardView displays it and
            // sends each press to this activity's OnKey.
            customKeyboard = new Keyboard(this, Resource.Xml.myKeyboard);

            mKeyboardView = FindViewById<KeyboardView>(Resource.Id.keyboardview);
            mKeyboardView.Keyboard = customKeyboard;
            mKeyboardView.OnKeyboardActionListener = this;
            // With InputType Null the field opens no system input method of its own, so typing
            // reaches it only through the key events OnKey dispatches. If UpdateView runs again
            // below, it sets a numeric input type back.
            EdtValue.InputType = InputTypes.Null;
            // On Android O and later, focusability is set through SetFocusable with the Focusable
            // value; earlier versions use the boolean Focusable property. Either way the field can
            // take focus, so dispatched keys reach it.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                isTextPreexists = true;
                EdtValue.SetFocusable(Android.Views.ViewFocusability.Focusable);
            }
            else
            {
                EdtValue.Focusable = true;
            }

            // Key previews are turned off, so no popup appears above a pressed key.
            mKeyboardView.PreviewEnabled = false;
            isTextPreexists = true;
            EdtValue.AddTextChangedListener(new ClearEditText(EdtValue));
            // OnTouch and OnFocusChange keep the system keyboard away when the field is touched or
            // focused. ShowSoftInputOnFocus set to false stops focus alone from opening it.
            EdtValue.SetOnTouchListener(this);
            EdtValue.OnFocusChangeListener = this;
            EdtValue.ShowSoftInputOnFocus = false;
            // Shows the custom keyboard straight away, since the field never brings up an input
            // method by itself.
            OpenKeyboard();

            if (param != null)
            {
                // These six settings take whole numbers only, and here they are compared exactly,
                // unlike the case-insensitive checks in UpdateView. UpdateView then runs a second
                // time, reloading the value and setting a numeric input type again after the Null
                // set above.
                if (param.Equals(PARAM_HEADLIGHT_TIMEOUT) || param.Equals(PARAM_EOR_BUFFERCOUNT) || param.Equals(PARAM_SlEEP_TIMEOUT) || param.Equals(PARAM_ANGLE_TARGET) || param.Equals(PARAM_ANGLE_HIGH_LIMIT) || param.Equals(PARAM_ANGLE_LOW_LIMIT))
                {
                    DecimalDisabled = true;
                    UpdateView();
                }
            }

        }

        /// <summary>
        /// Makes the custom keyboard visible and enabled. It then asks InputMethodManager to hide
        /// any system keyboard attached to the window, using the root view's window token, and
        /// makes that call only when the decor view has a root view.
        /// </summary>
        private void OpenKeyboard()
        {
            mKeyboardView.Visibility = ViewStates.Visible;
            mKeyboardView.Enabled = true;
            if (Window.DecorView.RootView != null)
            {
                (GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager).HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
            }
        }

        /// <summary>
        /// Finds the three views by id. Each is used without a null check, so the ids must exist in
        /// the layout from LayoutResource.
        /// </summary>
        private void InitComp()
        {
            RlValueView = FindViewById<Android.Widget.RelativeLayout>(Resource.Id.mainViewValue);
            TxtMaxTorque = FindViewById<Android.Widget.TextView>(Resource.Id.qxtoolsettings_maxTorqueValueTxt);
            EdtValue = FindViewById<Android.Widget.EditText>(Resource.Id.qxEdtproductDescription);
            // Puts the cursor after whatever text the layout gave the field, before UpdateView
            // loads the real value.
            EdtValue.SetSelection(EdtValue.Text.Length);
        }

        /// <summary>
        /// Lets a touch place the cursor in EdtValue without bringing up the system keyboard. The
        /// input type is set to Null while the EditText handles the touch itself, then restored.
        /// Returning true marks every touch on a view using this listener as consumed, whether or
        /// not it is the value field.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (v.Id == Resource.Id.qxEdtproductDescription)
            {
                EditText edittext = v as EditText;
                var inType = edittext.InputType;
                edittext.InputType = InputTypes.Null;
                edittext.OnTouchEvent(e);
                edittext.InputType = inType;
                return true;
            }
            return true;
        }

        /// <summary>
        /// Called from OnResume. It builds a digits listener from the current locale's decimal
        /// separator, so dispatched key events are limited to digits and that one separator. For
        /// example, with German the allowed set is 0123456789 plus a comma. Settings flagged in
        /// DecimalDisabled keep the listener that comes with their input type.
        /// </summary>
        private void CheckKeyboard()
        {
            ISharedPreferences prefs = MileLiaApplication.GetPreferences(this);
            // Only the locale's language is used, and user overrides are turned off by the false
            // argument, so the separator follows that language's default number format.
            CultureInfo culture = new CultureInfo(Resources.Configuration.Locale.Language, false);
            var decimalSeparator = culture.NumberFormat.NumberDecimalSeparator;

            if (!DecimalDisabled)
            {
                EdtValue.KeyListener = DigitsKeyListener.GetInstance("0123456789" + decimalSeparator);
                DecimalDisabled = false;
            }
            // Focus is requested so the events that OnKey dispatches land on EdtValue.
            EdtValue.RequestFocus();
        }
        /// <summary>
        /// Pre-check run before ValidateConfigData. Under the torque or torque-angle strategy,
        /// editing the torque target or either angle limit passes, and any other setting is refused
        /// while the active config's Target is 0. Under other strategies it passes. The config is
        /// chosen as in ValidateConfigData: the temp config when it exists and the user strategy is
        /// offline, otherwise the main one. With neither config set, it passes.
        /// </summary>
        private bool ValidateTargetTorque()
        {
            if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_TORQUE) || Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_TORQUEANGLE))
            {
                // The target itself is exempt; a zero-target rule applied to it would block
                // setting a first target.
                if (!string.IsNullOrEmpty(param) && param.Equals(VirtualModeEditToolSettingActivity.PARAM_TORQUE_TARGET, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                else
                {
                    // The angle limits are compared exactly here, while the torque target check
                    // above ignores case.
                    if (!string.IsNullOrEmpty(param) && (param.Equals(VirtualModeEditToolSettingActivity.PARAM_ANGLE_HIGH_LIMIT) || param.Equals(VirtualModeEditToolSettingActivity.PARAM_ANGLE_LOW_LIMIT)))
                    {
                        return true;
                    }
                    if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                    {
                        // A zero target blocks the edit, and GoEditorAction then shows the
                        // torque-angle strategy message.
                        if (AppSettingsFragment.VirtualModetempUpdateConfig.Target == 0)
                        {
                            return false;
                        }
                    }
                    else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                    {
                        if (AppSettingsFragment.VirtualModeUpdateConfig.Target == 0)
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                return true;
            }
            return true;
        }

        /// <summary>
        /// Acceleration is stored as a whole-number percentage from 5 to 100. The entry is
        /// truncated first, so 4.9 becomes 4 and is refused, while 100.7 becomes 100 and is
        /// accepted. From step 2 on, the value goes to that step's entry at Cur_Step - 2; step 1,
        /// or a config without entries, uses the top-level field. On success the method stores the
        /// config as VirtualModeUpdateConfig, finishes the activity and returns true.
        /// </summary>
        private bool ValidateAndUpdateAcceleration(float value, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                // Cur_Step 2 maps to index 0 and Cur_Step 3 to index 1, so ConfigsArray must hold
                // at least Cur_Step - 1 entries for the write to succeed.
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    int val = (int)value;
                    if (val >= 5 && val <= 100)
                    {
                        if (Config != null)
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].Acceleration = val;
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            // Finish only asks Android to close the activity, so this method still
                            // returns true to ValidateConfigData, and GoEditorAction still sets
                            // its flags.
                            Finish();
                            isValid = true;
                        }
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_acceleration));
                    }
                }
                else
                {
                    int val = (int)value;
                    if (val >= 5 && val <= 100)
                    {
                        if (Config != null)
                        {
                            Config.Acceleration = val;
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_acceleration));
                    }
                }
            }
            catch (Exception e)
            {

            }
            // Any exception in the try block, such as an index past the end of ConfigsArray, is
            // caught without a dialog. The method then returns isValid as it stood at that moment.
            return isValid;
        }

        private void DefaultTorqueValues()
        {

        }

        private void DefaultAngleValues()
        {

        }

        /// <summary>
        /// Parses EdtValue and routes the number to the ValidateAndUpdate method for param, which
        /// does the range check, the write and the Finish call. Commas become dots before Java's
        /// Float.ParseFloat, so "2,5" and "2.5" both give 2.5; GoEditorAction has already checked
        /// the text with Util.ValidateNumber. When neither configuration applies, no method runs
        /// and the result is false with no dialog.
        /// </summary>
        private bool ValidateConfigData(bool IsUpdate)
        {
            bool isValid = false;
            // The main config's stored strategy is handed to Util.CurrentToolStrategy before any
            // branch runs.
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                Util.CurrentToolStrategy(AppSettingsFragment.VirtualModeUpdateConfig.Strategy);
            }
            // With no setting name there is nothing to update, so the result is false and no
            // dialog is shown.
            if (string.IsNullOrEmpty(param))
            {
                isValid = false;
                return isValid;
            }

            // Acceleration has no strategy branch, so the same 5 to 100 rule applies under every
            // strategy.
            if (param.Equals(PARAM_ACCLERATION, StringComparison.OrdinalIgnoreCase))
            {
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                // The temp config is used when it exists and
                // QxToolManager.ValidateUserStrategyOffline returns true; otherwise the main
                // VirtualModeUpdateConfig is used when set. The same test opens every branch
                // below.
                if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                {
                    var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                    isValid = ValidateAndUpdateAcceleration(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                    isValid = ValidateAndUpdateAcceleration(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
            }
            else if (param.Equals(PARAM_FREESPEED, StringComparison.OrdinalIgnoreCase))
            {
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                // valueForInt is the truncated form used for tools under 200 capacity, which store
                // whole RPM. For example, 850.9 becomes 850 before the range checks.
                var valueForInt = (int)value;

                // The torque-angle strategy uses its own free-speed rules, with no comparison
                // against the shift-down speed. Other strategies go through
                // ValidateAndUpdateFreeSpeed.
                if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_TORQUEANGLE, StringComparison.OrdinalIgnoreCase))
                {
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                    if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                    {
                        // The 200-capacity split decides whether the speed keeps its fraction. The
                        // same test inside the method picks the float or RPM fields.
                        if (ModelNumberActivity.ToolMaxTorque >= 200)
                        {
                            isValid = ValidateAndUpdateTorqueAngleFreeSpeed(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                        }
                        else
                        {
                            isValid = ValidateAndUpdateTorqueAngleFreeSpeed(valueForInt, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                        }
                    }
                    else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                    {
                        if (ModelNumberActivity.ToolMaxTorque >= 200)
                        {
                            isValid = ValidateAndUpdateTorqueAngleFreeSpeed(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                        }
                        else
                        {
                            isValid = ValidateAndUpdateTorqueAngleFreeSpeed(valueForInt, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                        }
                    }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
                }
                else
                {
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                    if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                    {
                        // In the temp path the per-step entries are rebuilt from the temp config
                        // before the update.
                        UpdateStrategyForMoreSteps();
                        if (ModelNumberActivity.ToolMaxTorque >= 200)
                        {
                            isValid = ValidateAndUpdateFreeSpeed(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                        }
                        else
                        {
                            isValid = ValidateAndUpdateFreeSpeed(valueForInt, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                        }
                    }
                    else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                    {
                        if (ModelNumberActivity.ToolMaxTorque >= 200)
                        {
                            isValid = ValidateAndUpdateFreeSpeed(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                        }
                        else
                        {
                            isValid = ValidateAndUpdateFreeSpeed(valueForInt, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                        }
                    }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
                }
            }
            else if (param.Equals(PARAM_SHIFTDOWNSPEED, StringComparison.OrdinalIgnoreCase))
            {
                // Shift-down speed is prepared in both forms, as free speed is, and the capacity
                // test picks which one is passed.
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                var valueForInt = (int)value;
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                {
                    UpdateStrategyForMoreSteps();
                    if (ModelNumberActivity.ToolMaxTorque >= 200)
                    {
                        isValid = ValidateAndUpdateShiftDownSpeed(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        isValid = ValidateAndUpdateShiftDownSpeed(valueForInt, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                    }
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    if (ModelNumberActivity.ToolMaxTorque >= 200)
                    {
                        isValid = ValidateAndUpdateShiftDownSpeed(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);

                    }
                    else
                    {
                        isValid = ValidateAndUpdateShiftDownSpeed(valueForInt, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                    }
                }
                else
                {
                    // This is the one branch that sets false explicitly when neither configuration
                    // is present; elsewhere isValid simply keeps its initial false.
                    isValid = false;
                }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
            }
            else if (param.Equals(PARAM_STEP_TIMEOUT, StringComparison.OrdinalIgnoreCase))
            {
                // Step timeout is parsed as a float and cast to ushort, which drops the fraction.
                // For example, 30.7 gives 30 seconds before the 1 to 65 check.
                var value = (ushort)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                {
                    isValid = ValidateAndUpdateStepTimeOut(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    isValid = ValidateAndUpdateStepTimeOut(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
            }
            else if (param.Equals(PARAM_TORQUE_TARGET, StringComparison.OrdinalIgnoreCase))
            {
                // Torque values are passed in the display unit, and each torque ValidateAndUpdate
                // method converts them to Nm using TorqueUnit.
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                {
                    isValid = ValidateAndUpdateTargetTorque(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    isValid = ValidateAndUpdateTargetTorque(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
            }
            else if (param.Equals(PARAM_TORQUE_HIGH_LIMIT, StringComparison.OrdinalIgnoreCase))
            {
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                {
                    isValid = ValidateAndUpdateTorqueHighLimit(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    isValid = ValidateAndUpdateTorqueHighLimit(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
            }
            else if (param.Equals(PARAM_TORQUE_LOW_LIMIT, StringComparison.OrdinalIgnoreCase))
            {
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                {
                    isValid = ValidateAndUpdateTorqueLowLimit(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    isValid = ValidateAndUpdateTorqueLowLimit(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
            }
            else if (param.Equals(PARAM_SHIFTDOWNPOINT, StringComparison.OrdinalIgnoreCase))
            {
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                {
                    isValid = ValidateAndUpdateShiftDownPoint(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    isValid = ValidateAndUpdateShiftDownPoint(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
            }
            else if (param.Equals(PARAM_ANGLE_TARGET, StringComparison.OrdinalIgnoreCase))
            {
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                // Under the angle strategy the target angle goes straight to
                // ValidateAndUpdateTargetAngle. Under other strategies the temp path first
                // rebuilds the step entries, and both paths then call the same method.
                if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                {
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                    if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                    {
                        isValid = ValidateAndUpdateTargetAngle(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                    }
                    else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                    {
                        isValid = ValidateAndUpdateTargetAngle(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                    }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
                }
                else
                {
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                    if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                    {
                        UpdateStrategyForMoreSteps();
                        isValid = ValidateAndUpdateTargetAngle(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                    }
                    else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                    {
                        isValid = ValidateAndUpdateTargetAngle(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                    }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
                }
            }
            else if (param.Equals(PARAM_ANGLE_HIGH_LIMIT, StringComparison.OrdinalIgnoreCase))
            {
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                // The angle limits have two rule sets. The angle strategy bounds them by the
                // target angle, while other strategies bound them by the opposite limit and fixed
                // maximums.
                if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                {
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                    if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                    {
                        UpdateStrategyForMoreSteps();
                        isValid = ValidateAndUpdateAngleHighLimit(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                    }
                    else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                    {
                        isValid = ValidateAndUpdateAngleHighLimit(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                    }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
                }
                else
                {
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                    if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                    {
                        isValid = ValidateAndUpdateTorqueAngle_AngleHighLimit(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                    }
                    else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                    {
                        isValid = ValidateAndUpdateTorqueAngle_AngleHighLimit(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                    }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
                }
            }
            else if (param.Equals(PARAM_ANGLE_LOW_LIMIT, StringComparison.OrdinalIgnoreCase))
            {
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                {
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                    if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                    {
                        isValid = ValidateAndUpdateAngleLowLimit(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                    }
                    else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                    {
                        isValid = ValidateAndUpdateAngleLowLimit(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                    }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
                }
                else
                {
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                    if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                    {
                        isValid = ValidateAndUpdateTorqueAngle_AngleLowLimit(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                    }
                    else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                    {
                        isValid = ValidateAndUpdateTorqueAngle_AngleLowLimit(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                    }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
                }
            }
            else if (param.Equals(PARAM_GANGCOUNT, StringComparison.OrdinalIgnoreCase))
            {
                // Gang count is cast to ushort like step timeout, so 12.8 becomes 12.
                var value = (ushort)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));

                if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                {
                    UpdateStrategyForMoreSteps();
                    isValid = ValidateAndUpdateGangCount(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    isValid = ValidateAndUpdateGangCount(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
            }
            else if (param.Equals(PARAM_CYCLEDELAY, StringComparison.OrdinalIgnoreCase))
            {

                // Cycle delay keeps its fraction, because ValidateAndUpdateCycleDelay converts
                // seconds to milliseconds.
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                {
                    UpdateStrategyForMoreSteps();
                    isValid = ValidateAndUpdateCycleDelay(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    isValid = ValidateAndUpdateCycleDelay(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
            }
            else if (param.Equals(PARAM_REVERSESPEED, StringComparison.OrdinalIgnoreCase))
            {

                // Reverse speed reuses the free-speed rules. Its whole-number form is cast to
                // ushort here rather than to int.
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                var valueForInt = (ushort)value;
#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                {
                    // Cur_Step 9 sends ValidateAndUpdateFreeSpeed into its reverse-speed branch
                    // instead of a step's free speed. The assignment changes the stored step of
                    // the config it is made on.
                    AppSettingsFragment.VirtualModetempUpdateConfig.Cur_Step = 9;
                    if (ModelNumberActivity.ToolMaxTorque >= 200)
                    {
                        isValid = ValidateAndUpdateFreeSpeed(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        isValid = ValidateAndUpdateFreeSpeed(valueForInt, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                    }
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    // The same reverse-speed marker is set on the main config before the
                    // free-speed update.
                    AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step = 9;
                    if (ModelNumberActivity.ToolMaxTorque >= 200)
                    {
                        isValid = ValidateAndUpdateFreeSpeed(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        isValid = ValidateAndUpdateFreeSpeed(valueForInt, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                    }
                }
            }

            else if (param.Equals(PARAM_TORQUE_THRESHOLD_COUNTING_ANGLE, StringComparison.OrdinalIgnoreCase))
            {
                // The threshold is compared in Nm after conversion inside the method, so the
                // display-unit entry is passed unchanged.
                var value = Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));

#pragma warning disable CS0252 // Possible unintended reference comparison; left hand side needs cast
                if (AppSettingsFragment.VirtualModetempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserStrategyOffline())
                {
                    UpdateStrategyForMoreSteps();
                    isValid = ValidateAndUpdateTorqueThreshldForCountingAngle(value, AppSettingsFragment.VirtualModetempUpdateConfig, IsUpdate, isValid);
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    isValid = ValidateAndUpdateTorqueThreshldForCountingAngle(value, AppSettingsFragment.VirtualModeUpdateConfig, IsUpdate, isValid);
                }
#pragma warning restore CS0252 // Possible unintended reference comparison; left hand side needs cast
            }

            // The result is true only when the chosen method accepted and saved the value. A false
            // may follow a rejection with a dialog, or a silent one such as a "." in an angle
            // entry.
            return isValid;
        }

        /// <summary>
        /// Rebuilds the temp config's ConfigsArray with Cur_Step - 1 entries, each a copy of the
        /// temp config's top-level values. With Cur_Step 3, two entries are made at indices 0 and
        /// 1, and the step being edited uses index 1 (Cur_Step - 2). Any entries the list held
        /// before are replaced. The step count is read from VirtualModeUpdateConfig, so both
        /// configs must be set; at Cur_Step 1 or less nothing changes.
        /// </summary>
        private static void UpdateStrategyForMoreSteps()
        {
            if (AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step > 1)
            {
                AppSettingsFragment.VirtualModetempUpdateConfig.ConfigsArray = new System.Collections.Generic.List<CustomConfigurationData>();
                // The counter runs from 1 up to and including Cur_Step - 1, giving exactly
                // Cur_Step - 1 copies.
                for (ushort i = 1; i <= AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step - 1; i++)
                {
                    CustomConfigurationData stepData = new CustomConfigurationData();
                    stepData.Acceleration = AppSettingsFragment.VirtualModetempUpdateConfig.Acceleration;
                    stepData.AngleLowLimit = AppSettingsFragment.VirtualModetempUpdateConfig.AngleLowLimit;
                    stepData.Angle_High_Limit = AppSettingsFragment.VirtualModetempUpdateConfig.Angle_High_Limit;
                    // Each copy records the temp config's Cur_Step, not its own position in the
                    // list.
                    stepData.Cur_Step = AppSettingsFragment.VirtualModetempUpdateConfig.Cur_Step;
                    stepData.Torque_High_Limit = AppSettingsFragment.VirtualModetempUpdateConfig.Torque_High_Limit;
                    stepData.Torque_Low_Limit = AppSettingsFragment.VirtualModetempUpdateConfig.Torque_Low_Limit;
                    stepData.ShiftdownPoint = AppSettingsFragment.VirtualModetempUpdateConfig.ShiftdownPoint;
                    stepData.ShiftDownSpeedInRPM = AppSettingsFragment.VirtualModetempUpdateConfig.ShiftDownSpeedInRPM;
                    stepData.Step_Timeout = AppSettingsFragment.VirtualModetempUpdateConfig.Step_Timeout;
                    stepData.FreeSpeedInRPM = AppSettingsFragment.VirtualModetempUpdateConfig.FreeSpeedInRPM;
                    stepData.Threshold = AppSettingsFragment.VirtualModetempUpdateConfig.Threshold;
                    stepData.Target = AppSettingsFragment.VirtualModetempUpdateConfig.Target;
                    stepData.Strategy = AppSettingsFragment.VirtualModetempUpdateConfig.Strategy;
                    stepData.Direction = AppSettingsFragment.VirtualModetempUpdateConfig.Direction;
                    AppSettingsFragment.VirtualModetempUpdateConfig.ConfigsArray.Add(stepData);
                }
            }
        }

        /// <summary>
        /// Accepts a gang count from 0 to 99 and writes it to Config and to the main
        /// VirtualModeUpdateConfig. ValidateConfigData passes the main config here in both of its
        /// branches, so both writes reach the same object.
        /// </summary>
        private bool ValidateAndUpdateGangCount(ushort finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            if (finalValue >= 0 && finalValue <= 99)
            {
                if (Config != null)
                {
                    Config.Total_Gang_Count = (int)finalValue;
                    AppSettingsFragment.VirtualModeUpdateConfig.Total_Gang_Count = Config.Total_Gang_Count;
                    Finish();
                    isValid = true;
                }
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_gangCount));
            }
            return isValid;
        }
        /// <summary>
        /// Takes a delay in seconds from 0 to 10 and stores it in milliseconds, rounded by
        /// Convert.ToInt32. For example, 2.5 gives 2500 and 0.0004 gives 0.
        /// </summary>
        private bool ValidateAndUpdateCycleDelay(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            if (finalValue >= 0 && finalValue <= 10)
            {
                if (Config != null)
                {
                    Config.CycleDelay = Convert.ToInt32((finalValue) * 1000);
                    AppSettingsFragment.VirtualModeUpdateConfig = Config;
                    Finish();
                    isValid = true;
                }
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_cycleDelay));
            }
            return isValid;
        }
        /// <summary>
        /// Step timeout in whole seconds from 1 to 65, stored in milliseconds, so 30 gives 30000.
        /// The largest value, 65, gives 65000, which still fits the ushort cast used for step
        /// entries. Step entries take the value at Cur_Step - 2, and step 1 uses the top-level
        /// field.
        /// </summary>
        private bool ValidateAndUpdateStepTimeOut(ushort finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    if (finalValue >= 1 && finalValue <= 65)
                    {
                        if (Config != null)
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].Step_Timeout = (ushort)(finalValue * 1000);//converting to ms
                            isValid = true;
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                        }
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_StepTimeOut));
                    }
                }
                else
                {
                    if (finalValue >= 1 && finalValue <= 65)
                    {
                        if (Config != null)
                        {
                            Config.Step_Timeout = finalValue * 1000; //converting to ms
                            isValid = true;
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                        }
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_StepTimeOut));
                    }
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }

        /// <summary>
        /// The valid window is 10% to 110% of the tool's computed output speed. For example, with
        /// 1000 RPM the window is 100 to 1100. In industrial mode the shift-down speed is moved to
        /// the entry, capped at 100%, so entering 1050 sets it to 1000. In other modes the entry
        /// must also be above the current shift-down speed, which is left unchanged. Reverse speed
        /// (Cur_Step 9) on a configuration without step entries sets only the static reverse-speed
        /// fields and leaves the forward speeds as they are.
        /// </summary>
        private bool ValidateAndUpdateFreeSpeed(float value, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                // Step path: steps 2 and up write their entry at Cur_Step - 2, while reverse speed
                // (Cur_Step 9) writes the last entry.
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    // The output speed is computed from ModelNumberActivity's motor data and is
                    // the base for the 10%, 100% and 110% bounds. ASC is passed as stored here,
                    // while the torque-angle and shift-down methods round it to four decimals
                    // first.
                    float maxOutputSpeed = Util.ToolOutputSpeedInRPM(ModelNumberActivity.MotorSpeed, ModelNumberActivity.ASC, (int)ModelNumberActivity.NumberOfPoles);
                    float toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    // The current shift-down speed is read from the top-level fields, in the float
                    // or RPM field according to capacity. The non-industrial rule compares against
                    // it.
                    var shiftDownSpeed = toolMaxTorque >= 200 ? Config.ShiftDownSpeedInFloat : Config.ShiftDownSpeedInRPM;
                    if (Utility.GetSelectedUserMode().Equals(Utilities.Constants.KEY_INDUSTRIAL))
                    {
                        if (value >= Util.GetPercentVal(maxOutputSpeed, 10) && value <= Util.GetPercentVal(maxOutputSpeed, 110))
                        {
                            // Industrial mode moves the shift-down speed with the entry and caps
                            // it at 100%. With 1000 RPM output, 900 gives a shift-down speed of
                            // 900 and 1080 gives 1000.
                            if (value <= Util.GetPercentVal(maxOutputSpeed, 100))
                            {
                                shiftDownSpeed = value;
                            }
                            else
                            {
                                shiftDownSpeed = Util.GetPercentVal(maxOutputSpeed, 100);
                            }
                            if (Config.Cur_Step == 9)
                            {
                                if (toolMaxTorque >= 200)
                                {
                                    ReverseSpeedFloat = value;
                                    // Reverse speed goes to the last entry, so with three entries
                                    // it is written to index 2, whatever Cur_Step says.
                                    int Count = Config.ConfigsArray.Count;
                                    Config.ConfigsArray[Count - 1].FreeSpeedInFloat = value;
                                    Config.ConfigsArray[Count - 1].ShiftDownSpeedInFloat = (float)shiftDownSpeed;
                                }
                                else
                                {
                                    ReverseSpeed = (int)value;
                                    int Count = Config.ConfigsArray.Count;
                                    Config.ConfigsArray[Count - 1].FreeSpeedInRPM = (int)value;
                                    Config.ConfigsArray[Count - 1].ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                                }

                            }
                            else
                            {
                                if (toolMaxTorque >= 200)
                                {
                                    Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInFloat = value;
                                    Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInFloat = (float)shiftDownSpeed;
                                }
                                else
                                {
                                    Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInRPM = (int)value;
                                    Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                                }
                            }
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_freeSpeed));
                        }
                    }
                    else
                    {
                        // Non-industrial mode needs a non-zero value above the current shift-down
                        // speed. With 1000 RPM output and a shift-down speed of 300, 250 is
                        // refused and 900 is accepted, and the shift-down speed stays at 300.
                        if (value != 0 && value >= Util.GetPercentVal(maxOutputSpeed, 10) && value > shiftDownSpeed && value <= Util.GetPercentVal(maxOutputSpeed, 110))
                        {
                            if (Config.Cur_Step == 9)
                            {
                                if (toolMaxTorque >= 200)
                                {
                                    ReverseSpeedFloat = value;
                                    int Count = Config.ConfigsArray.Count;
                                    Config.ConfigsArray[Count - 1].FreeSpeedInFloat = value;
                                }
                                else
                                {
                                    ReverseSpeed = (int)value;
                                    int Count = Config.ConfigsArray.Count;
                                    Config.ConfigsArray[Count - 1].FreeSpeedInRPM = (int)value;
                                }
                            }
                            else
                            {
                                if (toolMaxTorque >= 200)
                                {
                                    Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInFloat = value;
                                }
                                else
                                {
                                    Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInRPM = (int)value;
                                }
                            }
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_freeSpeed_shiftdownPointError));
                        }
                    }
                }
                else
                {
                    // Path for step 1 or a config without entries: the top-level fields are
                    // written, and reverse speed sets only the static fields.
                    float maxOutputSpeed = Util.ToolOutputSpeedInRPM(ModelNumberActivity.MotorSpeed, ModelNumberActivity.ASC, (int)ModelNumberActivity.NumberOfPoles);
                    float toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    var shiftDownSpeed = toolMaxTorque >= 200 ? Config.ShiftDownSpeedInFloat : Config.ShiftDownSpeedInRPM;
                    if (Utility.GetSelectedUserMode().Equals(Utilities.Constants.KEY_INDUSTRIAL))
                    {
                        if (value >= Util.GetPercentVal(maxOutputSpeed, 10) && value <= Util.GetPercentVal(maxOutputSpeed, 110))
                        {
                            if (value <= Util.GetPercentVal(maxOutputSpeed, 100))
                            {
                                shiftDownSpeed = value;
                            }
                            else
                            {
                                shiftDownSpeed = Util.GetPercentVal(maxOutputSpeed, 100);
                            }
                            if (Config.Cur_Step == 9)
                            {
                                if (toolMaxTorque >= 200)
                                {
                                    ReverseSpeedFloat = value;
                                }
                                else
                                {
                                    ReverseSpeed = (int)value;
                                }
                            }
                            else if (toolMaxTorque >= 200)
                            {
                                Config.FreeSpeedInFloat = value;
                                // Tools using float fields store the shift-down speed after an int
                                // cast, so a capped 987.6 is saved as 987.
                                Config.ShiftDownSpeedInFloat = (int)shiftDownSpeed;
                            }
                            else
                            {
                                Config.FreeSpeedInRPM = (int)value;
                                Config.ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                            }
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_freeSpeed));
                        }
                    }
                    else
                    {
                        if (value != 0 && value >= Util.GetPercentVal(maxOutputSpeed, 10) && value > shiftDownSpeed && value <= Util.GetPercentVal(maxOutputSpeed, 110))
                        {
                            if (Config.Cur_Step == 9)
                            {
                                if (toolMaxTorque >= 200)
                                {
                                    ReverseSpeedFloat = value;
                                }
                                else
                                {
                                    ReverseSpeed = (int)value;
                                }
                            }
                            else if (toolMaxTorque >= 200)
                            {
                                Config.FreeSpeedInFloat = value;
                            }
                            else
                            {
                                Config.FreeSpeedInRPM = (int)value;
                            }
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_freeSpeed_shiftdownPointError));
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }

        /// <summary>
        /// Shows the restore-in-progress dialog, then closes it and the activity after 800 ms
        /// through handler. Any dialog already open is dismissed first.
        /// </summary>
        private void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.confirm_title), Resources.GetString(Resource.String.RestoreConfignProgress), false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
            handler.PostDelayed(new Java.Lang.Runnable(() =>
            {
                CustomAlertDialog.DismissDialog();
                Finish();

            }), 800);
        }

        /// <summary>
        /// The entry is converted from the display unit to Nm and rounded to three decimals. It
        /// must be greater than 0 and at most the tool capacity. An accepted target also resets the
        /// dependent torque values: low limit 80%, high limit 120% and shift-down point 25% of the
        /// rounded Nm value, and threshold 50% of the same value. For example, a target of 10
        /// Nm gives low limit 8, high limit 12, shift-down point 2.5 and threshold 5.
        /// </summary>
        private bool ValidateAndUpdateTargetTorque(float value, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                // Steps 2 and up write their entry at Cur_Step - 2. Step 1, or a config without
                // entries, writes the top-level fields with the same rules.
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    float toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    // The display-unit entry is converted to Nm and rounded to three decimals
                    // before the checks and before the derived values are computed, so every
                    // stored value is in Nm.
                    var roundedValue = (float)Math.Round(Util.UpdateTorqueParams(value, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm), 3);
                    var Torque_Low_Limit = Config.ConfigsArray[Config.Cur_Step - 2].Torque_Low_Limit;
                    var Torque_High_Limit = Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit;

                    // Zero, negative values and anything above ModelNumberActivity.ToolMaxTorque
                    // in Nm are refused. With a capacity of 50, 50 passes and 50.001 fails.
                    if (roundedValue > 0 && roundedValue <= toolMaxTorque)
                    {
                        float target = roundedValue;
                        float low_Limit = roundedValue - Util.GetPercentVal(roundedValue, 20);
                        float High_Limit = roundedValue + Util.GetPercentVal(roundedValue, 20);
                        float ShiftDownPoint = Util.GetPercentVal(roundedValue, 25);

                        Config.ConfigsArray[Config.Cur_Step - 2].Target = target;
                        Config.ConfigsArray[Config.Cur_Step - 2].Torque_Low_Limit = low_Limit;
                        Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit = High_Limit;
                        Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = ShiftDownPoint;

                        // DisplayUnit stores the unit of the entry as the integer value of the
                        // unit enum.
                        Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));

                        // Threshold is also taken from the rounded Nm value, like the other three
                        // values.
                        Config.ConfigsArray[Config.Cur_Step - 2].Threshold = Util.GetPercentVal(roundedValue, 50);
                        AppSettingsFragment.VirtualModeUpdateConfig = Config;
                        Finish();
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target));
                    }
                }
                else
                {
                    float toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    var roundedValue = (float)Math.Round(Util.UpdateTorqueParams(value, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm), 3);
                    var Torque_Low_Limit = Config.Torque_Low_Limit;
                    var Torque_High_Limit = Config.Torque_High_Limit;

                    if (roundedValue > 0 && roundedValue <= toolMaxTorque)
                    {
                        float target = roundedValue;
                        float low_Limit = roundedValue - Util.GetPercentVal(roundedValue, 20);
                        float High_Limit = roundedValue + Util.GetPercentVal(roundedValue, 20);
                        float ShiftDownPoint = Util.GetPercentVal(roundedValue, 25);

                        Config.Target = target;
                        Config.Torque_Low_Limit = low_Limit;
                        Config.Torque_High_Limit = High_Limit;
                        Config.ShiftdownPoint = ShiftDownPoint;
                        Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                        Config.Threshold = Util.GetPercentVal(roundedValue, 50);
                        AppSettingsFragment.VirtualModeUpdateConfig = Config;
                        Finish();
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target));
                    }
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }
        /// <summary>
        /// Angle low limit under a non-angle strategy. A step entry needs a value from 0 up to just
        /// below that step's Angle_High_Limit. Step 1 needs a value below both the top-level
        /// Angle_High_Limit and the default ANGLE_HIGH_LIMIT, with no lower bound checked. The
        /// value is stored as uint, which drops fractions, so 10.9 becomes 10.
        /// </summary>
        private bool ValidateAndUpdateTorqueAngle_AngleLowLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                float Angle_HighLimit = Config.Angle_High_Limit;
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    float ang_HighLimit = Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit;
                    if (finalValue >= 0 && finalValue < ang_HighLimit)
                    {
                        Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit = (uint)finalValue;
                        AppSettingsFragment.VirtualModeUpdateConfig = Config;
                        Finish();
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_AngleLowLimit));
                    }
                }
                else
                {
                    if (finalValue < Angle_HighLimit && finalValue < ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT)
                    {
                        Config.AngleLowLimit = (uint)finalValue;
                        AppSettingsFragment.VirtualModeUpdateConfig = Config;
                        Finish();
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_HighLimt));
                    }
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }

        /// <summary>
        /// Angle high limit under a non-angle strategy. A step entry accepts 1 up to 110% of
        /// ANGLE_STEP_MAX_TARGET_ANGLE and must exceed that step's low limit. Step 1 accepts 1 to
        /// 32000 and must exceed the top-level low limit; with a low limit of 30, 30 is refused and
        /// 31 accepted. The value is stored as uint.
        /// </summary>
        private bool ValidateAndUpdateTorqueAngle_AngleHighLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    var target = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                    var ang_LowLimit = Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit;
                    if (finalValue >= 1 && finalValue <= Util.GetPercentVal(ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE, 110) && finalValue > ang_LowLimit)
                    {
                        Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit = (uint)finalValue;
                        isValid = true;
                        AppSettingsFragment.VirtualModeUpdateConfig = Config;
                        Finish();
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_AngleHighLimit));
                    }
                }
                else
                {
                    var angleLowLimit = Config.AngleLowLimit;
                    if (finalValue >= 1 && finalValue <= 32000 && finalValue > angleLowLimit)
                    {
                        Config.Angle_High_Limit = (uint)finalValue;
                        isValid = true;
                        AppSettingsFragment.VirtualModeUpdateConfig = Config;
                        Finish();
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_Angle_HighLimit));
                    }
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }

        /// <summary>
        /// Shift-down point in Nm, checked by strategy, by tool type, and by whether the tool
        /// reports the ETSQX feature enabled with a non-zero rattler mode. Under the torque
        /// strategy the target bounds the point; under the angle strategy capacity and the high
        /// limit do. If the tool type matches neither pistol nor angle while those features are on,
        /// or the strategy is neither torque nor angle, nothing is written, no dialog appears and
        /// false is returned.
        /// </summary>
        private bool ValidateAndUpdateShiftDownPoint(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    // The conversion to Nm is not rounded further here, unlike the target torque.
                    var roundedValue = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase))
                    {
#pragma warning disable CS0252
                        // The tool-type limits apply only when all four hold: tool info is loaded,
                        // ETSQXFeatures equals 1, ETSQXEnabled is set, and the general config's
                        // Cur_RattlerMode is non-zero.
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ETSQXFeatures == 1 && QxToolManager.GetInstance().ToolInfo.ETSQXEnabled && QxToolManager.GetInstance().GenralConfigData.Cur_RattlerMode != 0)
                        {
                            if (Utilities.Constants.ToolTypeId.Equals(Utilities.Constants.PISTOL_TOOL))
                            {
                                // Step checks compare against the step entry's own target.
                                if (roundedValue >= 0 && roundedValue <= Utilities.Constants.MAX_THRESHOLD_PISTOL && roundedValue < Config.ConfigsArray[Config.Cur_Step - 2].Target)
                                {
                                    Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = roundedValue;
                                    Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                    AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                    Finish();
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint));
                                }
                            }
                            else if (Utilities.Constants.ToolTypeId.Equals(Utilities.Constants.ANGLE_TOOL))
                            {
                                // Angle tools may set the point equal to the step target, while
                                // pistols must stay strictly below it.
                                if (roundedValue >= 0 && roundedValue <= Utilities.Constants.MAX_THRESHOLD_ANGLE && roundedValue <= Config.ConfigsArray[Config.Cur_Step - 2].Target)
                                {
                                    Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = roundedValue;
                                    Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                    AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                    Finish();
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint));
                                }
                            }
                        }
                        else
                        {
                            // Without those features only the target bounds a step's point,
                            // strictly below it. With a target of 10, 10 is refused and 9.99
                            // accepted.
                            if (roundedValue >= 0 && roundedValue < Config.ConfigsArray[Config.Cur_Step - 2].Target)
                            {
                                Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = roundedValue;
                                Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                isValid = true;
                                AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                Finish();
                            }
                            else
                            {
                                ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint));
                            }
                        }
#pragma warning restore CS0252
                    }
                    else if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                    {
                        // The step path reads capacity from the connected tool's info when it is
                        // loaded, and otherwise from ModelNumberActivity.ToolMaxTorque as the
                        // step-1 path does.
                        var toolMaxTorque = QxToolManager.GetInstance().ToolInfo != null ? QxToolManager.GetInstance().ToolInfo.ToolMaxTorque : ModelNumberActivity.ToolMaxTorque;
#pragma warning disable CS0252
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ETSQXFeatures == 1 && QxToolManager.GetInstance().ToolInfo.ETSQXEnabled && QxToolManager.GetInstance().GenralConfigData.Cur_RattlerMode != 0)
                        {
                            if (Utilities.Constants.ToolTypeId.Equals(Utilities.Constants.PISTOL_TOOL))
                            {
                                if (roundedValue >= 0 && roundedValue <= Utilities.Constants.MAX_THRESHOLD_PISTOL && roundedValue <= toolMaxTorque)
                                {
                                    Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = roundedValue;
                                    Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                    AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                    Finish();
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint_Angle));
                                }
                            }
                            else if (Utilities.Constants.ToolTypeId.Equals(Utilities.Constants.ANGLE_TOOL))
                            {
                                if (roundedValue >= 0 && roundedValue <= Utilities.Constants.MAX_THRESHOLD_ANGLE && roundedValue <= toolMaxTorque)
                                {
                                    Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = roundedValue;
                                    Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                    AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                    Finish();
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint_Angle));
                                }
                            }
                        }
                        else
                        {
                            // Without the features, the angle strategy bounds a step's point by
                            // that step's torque high limit and keeps it below capacity. With a
                            // high limit of 12 and capacity 50, 12 is accepted and 12.5 refused.
                            if (roundedValue >= 0 && roundedValue <= Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit && roundedValue < toolMaxTorque)
                            {
                                Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = roundedValue;
                                Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                Finish();
                                isValid = true;
                            }
                            else
                            {
                                ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint_Angle));
                            }
                        }
#pragma warning restore CS0252
                    }
                }
                else
                {
                    // Step-1 path: the same strategy and tool-type split, applied to the top-level
                    // fields.
                    var roundedValue = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase))
                    {
#pragma warning disable CS0252
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ETSQXFeatures == 1 && QxToolManager.GetInstance().ToolInfo.ETSQXEnabled && QxToolManager.GetInstance().GenralConfigData.Cur_RattlerMode != 0)
                        {
                            if (Utilities.Constants.ToolTypeId.Equals(Utilities.Constants.PISTOL_TOOL))
                            {
                                if (roundedValue >= 0 && roundedValue <= Utilities.Constants.MAX_THRESHOLD_PISTOL && roundedValue < Config.Target)
                                {
                                    Config.ShiftdownPoint = roundedValue;
                                    Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                    AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                    Finish();
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint));
                                }
                            }
                            else if (Utilities.Constants.ToolTypeId.Equals(Utilities.Constants.ANGLE_TOOL))
                            {
                                if (roundedValue >= 0 && roundedValue <= Utilities.Constants.MAX_THRESHOLD_ANGLE && roundedValue <= Config.Target)
                                {
                                    Config.ShiftdownPoint = roundedValue;
                                    Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                    isValid = true;
                                    AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                    Finish();
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint));
                                }
                            }
                        }
                        else
                        {
                            // Here the point may equal the target, so a target of 10 accepts 10.
                            if (roundedValue >= 0 && roundedValue <= Config.Target)
                            {
                                Config.ShiftdownPoint = roundedValue;
                                Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                Finish();
                                isValid = true;
                            }
                            else
                            {
                                ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint));
                            }
                        }
#pragma warning restore CS0252
                    }
                    else if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                    {
                        // Step 1 under the angle strategy takes the capacity from
                        // ModelNumberActivity directly.
                        var toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
#pragma warning disable CS0252
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ETSQXFeatures == 1 && QxToolManager.GetInstance().ToolInfo.ETSQXEnabled && QxToolManager.GetInstance().GenralConfigData.Cur_RattlerMode != 0)
                        {
                            if (Utilities.Constants.ToolTypeId.Equals(Utilities.Constants.PISTOL_TOOL))
                            {
                                if (roundedValue >= 0 && roundedValue <= Utilities.Constants.MAX_THRESHOLD_PISTOL && roundedValue <= toolMaxTorque)
                                {
                                    Config.ShiftdownPoint = roundedValue;
                                    Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                    AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                    Finish();
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint_Angle));
                                }
                            }
                            else if (Utilities.Constants.ToolTypeId.Equals(Utilities.Constants.ANGLE_TOOL))
                            {
                                if (roundedValue >= 0 && roundedValue <= Utilities.Constants.MAX_THRESHOLD_ANGLE && roundedValue <= toolMaxTorque)
                                {
                                    Config.ShiftdownPoint = roundedValue;
                                    Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                    AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                    Finish();
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint_Angle));
                                }
                            }
                        }
                        else
                        {
                            if (roundedValue >= 0 && roundedValue <= Config.Torque_High_Limit && roundedValue < toolMaxTorque)
                            {
                                Config.ShiftdownPoint = roundedValue;
                                Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                                AppSettingsFragment.VirtualModeUpdateConfig = Config;
                                Finish();
                                isValid = true;
                            }
                            else
                            {
                                ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownPoint_Angle));
                            }
                        }
#pragma warning restore CS0252
                    }
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }

        /// <summary>
        /// Target angle in whole degrees, from 1 to ANGLE_STEP_MAX_TARGET_ANGLE. An entry
        /// containing "." gets false with no dialog. An accepted target also resets both limits to
        /// 10% either side, truncated to uint: 90 gives 81 and 99, and 25 gives 22 and 27. The step
        /// entry at Cur_Step - 2 or the top-level fields are written, depending on the step.
        /// </summary>
        private bool ValidateAndUpdateTargetAngle(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (!EdtValue.Text.Contains("."))
                {
                    if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                    {
                        float angle = finalValue;
                        var Angle_LowLimit = Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit;
                        var Angle_HighLimit = Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit;
                        if (angle >= 1 && angle <= ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE)
                        {
                            float angle_Low = angle - Util.GetPercentVal(angle, 10);
                            float angle_High = angle + Util.GetPercentVal(angle, 10);

                            Config.ConfigsArray[Config.Cur_Step - 2].Target = angle;
                            Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit = (uint)angle_Low;
                            Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit = (uint)angle_High;

                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_Angle));
                        }
                    }
                    else
                    {
                        float angle = finalValue;
                        var Angle_LowLimit = Config.AngleLowLimit;
                        var Angle_HighLimit = Config.Angle_High_Limit;
                        if (angle >= 1 && angle <= ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE)
                        {
                            float angle_Low = angle - Util.GetPercentVal(angle, 10);
                            float angle_High = angle + Util.GetPercentVal(angle, 10);

                            Config.Target = angle;
                            Config.AngleLowLimit = (uint)angle_Low;
                            Config.Angle_High_Limit = (uint)angle_High;

                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_Angle));
                        }
                    }
                }
                else
                {
                    isValid = false;
                }
            }
            catch (Exception e)
            {
                // Unlike the other methods, this catch sets false explicitly.
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Torque threshold for counting angle, converted from the display unit to Nm. Under the
        /// angle strategy it must lie between 0 and both the torque high limit and the tool
        /// capacity. Under other strategies the converted value must be at most the target. The
        /// 50% clause cannot pass on its own when the target is
        /// positive.
        /// </summary>
        private bool ValidateAndUpdateTorqueThreshldForCountingAngle(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    float toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    var Torque_High_Limit = Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit;
                    var Target = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                    // Converted to Nm without further rounding. The high limit and target read
                    // above are already in Nm.
                    var roundedValue = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                    {
                        // With a high limit of 12 and capacity 50, 12 is accepted and 12.5
                        // refused, and negative values are refused.
                        if (roundedValue >= 0 && roundedValue <= Torque_High_Limit && roundedValue <= toolMaxTorque)
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].Threshold = roundedValue;
                            Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_ThresholdForCountingAngle));
                        }
                    }
                    else
                    {
                        if (roundedValue <= Util.GetPercentVal(Target, 50) || roundedValue <= Target)
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].Threshold = roundedValue;
                            Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_ThresholdForCountingAngle_Torque));
                        }
                    }
                }
                else
                {
                    float toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    var Torque_High_Limit = Config.Torque_High_Limit;
                    var Target = Config.Target;
                    var roundedValue = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                    {
                        if (roundedValue >= 0 && roundedValue <= Torque_High_Limit && roundedValue <= toolMaxTorque)
                        {
                            Config.Threshold = roundedValue;
                            Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_ThresholdForCountingAngle));
                        }
                    }
                    else
                    {
                        if (roundedValue <= Util.GetPercentVal(Target, 50) || roundedValue <= Target)
                        {
                            Config.Threshold = roundedValue;
                            Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_ThresholdForCountingAngle_Torque));
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }

        /// <summary>
        /// Angle high limit under the angle strategy, in whole degrees. The truncated value must be
        /// at least the top-level Config.Target and at most 110% of ANGLE_STEP_MAX_TARGET_ANGLE;
        /// the step path compares with that same Target but writes the step entry. A "." in the
        /// text gets false with no dialog. With a target of 90, 90 is accepted and 89 refused.
        /// </summary>
        private bool ValidateAndUpdateAngleHighLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (!EdtValue.Text.Contains("."))
                {
                    if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                    {
                        float angle = Config.Target;
                        int value = (int)finalValue;
                        // The (int) cast drops the fraction for the comparison, and the uint cast
                        // used for storage drops it again.
                        if (value >= angle && value <= Util.GetPercentVal(ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE, 110))
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit = (uint)finalValue;
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_AngleHighLimitWithTargetAngle));
                        }
                    }
                    else
                    {
                        float angle = Config.Target;
                        int value = (int)finalValue;
                        if (value >= angle && value <= Util.GetPercentVal(ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE, 110))
                        {
                            Config.Angle_High_Limit = (uint)finalValue;
                            isValid = true;
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_AngleHighLimitWithTargetAngle));
                        }
                    }
                }
                else
                {
                    isValid = false;
                }
            }
            catch (Exception e)
            {
            }
            return isValid;
        }

        /// <summary>
        /// Angle low limit under the angle strategy: from 0 up to the target, and strictly below
        /// the high limit, using the step entry's values from step 2 on. With a target of 90 and a
        /// high limit of 99, 90 is accepted and 91 refused. A "." in the text gets false with no
        /// dialog, and the value is stored as uint.
        /// </summary>
        private bool ValidateAndUpdateAngleLowLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (!EdtValue.Text.Contains("."))
                {
                    if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                    {
                        var value = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                        if (finalValue >= 0 && finalValue <= value && finalValue < Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit)
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit = (uint)finalValue;
                            isValid = true;
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_AngleLowLimitWithTargetAngle));
                        }
                    }
                    else
                    {
                        var value = Config.Target;
                        if (finalValue >= 0 && finalValue <= value && finalValue < Config.Angle_High_Limit)
                        {
                            Config.AngleLowLimit = (uint)finalValue;
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_AngleLowLimitWithTargetAngle));
                        }
                    }
                }
                else
                {
                    isValid = false;
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }

        /// <summary>
        /// Free speed under the torque-angle strategy. Step 1 writes the top-level fields and later
        /// steps write their ConfigsArray entry. The entry must
        /// lie within 10% to 110% of the computed output speed, and the shift-down speed follows
        /// it, capped at 100%.
        /// </summary>
        private bool ValidateAndUpdateTorqueAngleFreeSpeed(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null)
                {
                    float maxOutputSpeed = 0;
                    float toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    // ASC is rounded to four decimals before the output speed is computed.
                    maxOutputSpeed = Util.ToolOutputSpeedInRPM(ModelNumberActivity.MotorSpeed, Math.Round(ModelNumberActivity.ASC, 4), (int)ModelNumberActivity.NumberOfPoles);
                    // Step 1, or a configuration without step entries, uses the top-level fields.
                    if (Config.ConfigsArray == null || Config.Cur_Step <= 1)
                    {
                        var shiftDownSpeed = toolMaxTorque >= 200 ? Config.ShiftDownSpeedInFloat : Config.ShiftDownSpeedInRPM;
                        // The bounds are 10% to 110% of the output speed, so 1500 RPM output gives
                        // 150 to 1650.
                        if (finalValue >= Util.GetPercentVal(maxOutputSpeed, 10) && finalValue <= Util.GetPercentVal(maxOutputSpeed, 110))
                        {
                            // The shift-down speed follows the entry but is capped at 100%. With
                            // 1500 RPM output, 1600 stores a free speed of 1600 and a shift-down
                            // speed of 1500.
                            if (finalValue <= Util.GetPercentVal(maxOutputSpeed, 100))
                            {
                                shiftDownSpeed = (float)finalValue;
                            }
                            else
                            {
                                shiftDownSpeed = Util.GetPercentVal(maxOutputSpeed, 100);
                            }
                            if (toolMaxTorque >= 200)
                            {
                                Config.FreeSpeedInFloat = (float)finalValue;
                                Config.ShiftDownSpeedInFloat = (float)shiftDownSpeed;
                            }
                            else
                            {
                                Config.FreeSpeedInRPM = (int)finalValue;
                                Config.ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                            }
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_freeSpeed_torqueAngleStrategy));
                        }
                    }
                    else
                    {
                        // Later steps edit their own entry at index Cur_Step - 2.
                        var shiftDownSpeed = toolMaxTorque >= 200 ? Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInFloat : Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInRPM;
                        if (finalValue >= Util.GetPercentVal(maxOutputSpeed, 10) && finalValue <= Util.GetPercentVal(maxOutputSpeed, 110))
                        {
                            if (finalValue <= Util.GetPercentVal(maxOutputSpeed, 100))
                            {
                                shiftDownSpeed = (float)finalValue;
                            }
                            else
                            {
                                shiftDownSpeed = Util.GetPercentVal(maxOutputSpeed, 100);
                            }
                            if (toolMaxTorque >= 200)
                            {
                                Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInFloat = (float)finalValue;
                                Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInFloat = (float)shiftDownSpeed;
                            }
                            else
                            {
                                Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInRPM = (int)finalValue;
                                Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                            }

                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_freeSpeed_torqueAngleStrategy_NM));
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }
        /// <summary>
        /// Torque low limit in Nm. Under the torque strategy it must lie from 0 up to the target,
        /// and a step entry must also be below that step's high limit. Under other strategies it
        /// must be below both the high limit and the capacity, with no lower bound. With a target
        /// of 10 and a high limit of 12, 11 is refused under torque because it is above the target,
        /// but accepted under torque-angle.
        /// </summary>
        private bool ValidateAndUpdateTorqueLowLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    float toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    var high_Limit = (float)Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit;
                    var roundedValue = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    var target = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                    if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        if (roundedValue >= 0 && roundedValue <= target && roundedValue < high_Limit)
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].Torque_Low_Limit = roundedValue;
                            Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_TorqueLowLimit));
                        }
                    }
                    else
                    {
                        if (roundedValue < high_Limit && roundedValue < toolMaxTorque)
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].Torque_Low_Limit = roundedValue;
                            Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_TorqueLowLimit_HighLimit));
                        }
                    }
                }
                else
                {
                    float toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    var high_Limit = Config.Torque_High_Limit;
                    var roundedValue = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    var target = Config.Target;
                    if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        // Step 1 under the torque strategy checks only against the target, not the
                        // high limit.
                        if (roundedValue >= 0 && roundedValue <= target)
                        {
                            Config.Torque_Low_Limit = roundedValue;
                            Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_TorqueLowLimit));
                        }
                    }
                    else
                    {
                        if (roundedValue < high_Limit && roundedValue < toolMaxTorque)
                        {
                            Config.Torque_Low_Limit = roundedValue;
                            Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_TorqueLowLimit_HighLimit));
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }

        /// <summary>
        /// Torque high limit in Nm, allowed up to capacity plus 20%, so a capacity of 50 gives a
        /// ceiling of 60. The angle strategy needs it above the shift-down point, the threshold and
        /// the low limit. Other strategies need it above the target and the shift-down point; with
        /// a target of 10 and a shift-down point of 2.5, 10 is refused and 10.5 accepted. Step
        /// entries or top-level fields are checked and written depending on the step.
        /// </summary>
        private bool ValidateAndUpdateTorqueHighLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    var target = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                    var roundedValue = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    var ShiftDownPoint = Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint;
                    var Threshold = Config.ConfigsArray[Config.Cur_Step - 2].Threshold;
                    var _toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    // This local toolMaxTorque holds the 120% ceiling, not the capacity itself.
                    float toolMaxTorque = _toolMaxTorque + Util.GetPercentVal(_toolMaxTorque, 20);
                    float lowLimit = Config.ConfigsArray[Config.Cur_Step - 2].Torque_Low_Limit;
                    if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                    {

                        if (roundedValue > ShiftDownPoint && roundedValue > Threshold && roundedValue <= toolMaxTorque && roundedValue > lowLimit)
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit = roundedValue;
                            Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_TorqueHighLimitLessThanTorque));
                        }
                    }
                    else
                    {
                        if (roundedValue > target && roundedValue <= toolMaxTorque && roundedValue > ShiftDownPoint)
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit = roundedValue;
                            Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            isValid = true;
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_TorqueHighLimitStrategywithMoresteps));
                        }
                    }
                }
                else
                {
                    var target = Config.Target;
                    var roundedValue = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    var ShiftDownPoint = Config.ShiftdownPoint;
                    var Threshold = Config.Threshold;
                    var _toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    float toolMaxTorque = _toolMaxTorque + Util.GetPercentVal(_toolMaxTorque, 20);
                    float lowLimit = Config.Torque_Low_Limit;
                    if (Utility.GetSelectedStrategy().Equals(Utilities.Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                    {

                        if (roundedValue > ShiftDownPoint && roundedValue > Threshold && roundedValue <= toolMaxTorque && roundedValue > lowLimit)
                        {
                            Config.Torque_High_Limit = roundedValue;
                            Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_TorqueHighLimitLessThanTorque));
                        }
                    }
                    else
                    {
                        if (roundedValue > target && roundedValue <= toolMaxTorque && roundedValue > ShiftDownPoint)
                        {
                            Config.Torque_High_Limit = roundedValue;
                            Config.DisplayUnit = (int)(Util.TorqueDispUnits(TorqueUnit));
                            isValid = true;
                            AppSettingsFragment.VirtualModeUpdateConfig = Config;
                            Finish();
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_TorqueHighLimit));
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }

        /// <summary>
        /// Shows the rejection message and resets the screen for a fresh entry. isTextPreexists
        /// makes the next key clear the field. Any open dialog is dismissed before the new one is
        /// shown, and UpdateView puts the value from the Intent back in place of the refused text.
        /// </summary>
        private void ShowValidationDialog(string message)
        {
            isTextPreexists = true;
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.confirm_title), message, false, false, true, this, AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG);
            UpdateView();
        }

        /// <summary>
        /// Save path run on Enter. Empty or non-numeric text shows the null-value message, and a
        /// failed ValidateTargetTorque shows the torque-angle strategy message. Otherwise
        /// ValidateConfigData saves the value and finishes the activity, and a true result sets
        /// both flags. A false result sets nothing here; any message comes from the validation
        /// method itself.
        /// </summary>
        private void GoEditorAction()
        {
            if (!string.IsNullOrEmpty(EdtValue.Text.ToString()) && MileLia.Utilities.Util.ValidateNumber(EdtValue.Text.ToString()))
            {
                if (ValidateTargetTorque())
                {
                    if (ValidateConfigData(false))
                    {
                        isDataSent = true;
                        isValueChanged = true;
                    }
                }
                else
                {
                    isTextPreexists = true;
                    ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_target_strategyTorqueAngle));
                }
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_null));
            }
        }

        /// <summary>
        /// Picks up the shared serial port when one is set and registers this activity as the
        /// QxController listener. With no port, the static controller keeps whatever value it
        /// already had.
        /// </summary>
        protected override void OnStart()
        {
#pragma warning disable CS0252
            base.OnStart();
            port = Utilities.Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
            }

#pragma warning restore CS0252
        }

        /// <summary>
        /// Shift-down speed must be at least 10% of the computed output speed. It can be at most
        /// the lower of the free speed and 100% of the output speed. For example,
        /// with 1000 RPM output and a free speed of 800, the valid range is 100 to 800. Tools of
        /// 200 capacity or more store the float field, smaller tools the truncated RPM.
        /// </summary>
        private bool ValidateAndUpdateShiftDownSpeed(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    // ASC is rounded to four decimals, as in the torque-angle free-speed method.
                    float maxOutputSpeed = Util.ToolOutputSpeedInRPM(ModelNumberActivity.MotorSpeed, Math.Round(ModelNumberActivity.ASC, 4), (int)ModelNumberActivity.NumberOfPoles);
                    float toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    // The step entry's free speed, in the field matching the tool's capacity, is
                    // used as the cap.
                    var freeSpeed = toolMaxTorque >= 200 ? Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInFloat : Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInRPM;
                    // Three bounds apply: at least 10% of output, at most the step's free speed,
                    // and at most 100% of output. With 1000 RPM output and a free speed of 1200,
                    // the 100% bound wins and 1000 is the highest accepted value.
                    if (finalValue >= Util.GetPercentVal(maxOutputSpeed, 10) && finalValue <= freeSpeed && finalValue <= Util.GetPercentVal(maxOutputSpeed, 100))
                    {
                        if (toolMaxTorque >= 200)
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInFloat = (float)finalValue;
                        }
                        else
                        {
                            Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInRPM = (int)finalValue;
                        }
                        isValid = true;
                        AppSettingsFragment.VirtualModeUpdateConfig = Config;
                        Finish();
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownSpeed));
                    }
                }
                else
                {
                    float maxOutputSpeed = Util.ToolOutputSpeedInRPM(ModelNumberActivity.MotorSpeed, Math.Round(ModelNumberActivity.ASC, 4), (int)ModelNumberActivity.NumberOfPoles);
                    float toolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                    // For step 1, the cap comes from the top-level free speed, in the field that
                    // matches the tool's capacity.
                    var freeSpeed = toolMaxTorque >= 200 ? Config.FreeSpeedInFloat : Config.FreeSpeedInRPM;
                    if (finalValue >= Util.GetPercentVal(maxOutputSpeed, 10) && finalValue <= freeSpeed && finalValue <= Util.GetPercentVal(maxOutputSpeed, 100))
                    {
                        if (toolMaxTorque >= 200)
                        {
                            Config.ShiftDownSpeedInFloat = (float)finalValue;
                        }
                        else
                        {
                            Config.ShiftDownSpeedInRPM = (int)finalValue;
                        }
                        AppSettingsFragment.VirtualModeUpdateConfig = Config;
                        Finish();
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.errorMessage_outOfRange_shiftDownSpeed));
                    }
                }
            }
            catch (Exception e)
            {

            }
            return isValid;
        }
        /// <summary>
        /// CheckKeyboard runs on every resume, so the key listener follows the current locale's
        /// separator and focus returns to the field.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            CheckKeyboard();
        }

        /// <summary>
        /// When the value field gains focus, any system keyboard that was shown implicitly is
        /// hidden. ImplicitOnly leaves in place a keyboard the user opened explicitly.
        /// </summary>
        public void OnFocusChange(View v, bool hasFocus)
        {
            if (v.Id == Resource.Id.qxEdtproductDescription)
            {
                if (hasFocus)
                {
                    (GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager).HideSoftInputFromWindow(EdtValue.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.ImplicitOnly);


                }
            }
        }
    }
}
