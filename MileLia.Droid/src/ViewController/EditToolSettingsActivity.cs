/*
 * Lets the user edit one tool parameter, chosen by an intent extra, on an on-screen number pad,
 * checks the typed value against tool and step limits, and writes it to the connected tool through
 * the shared serial controller. OnCreate fills the field through UpdateView, OnStart attaches the
 * controller, and Enter on the pad sends the value either to a direct sender (PAN Id, sleep,
 * headlight, EOR buffer) or to GoEditorAction. GoEditorAction runs ValidateConfigData once only to
 * check, then SetConfigurationToQxTool runs it again to store the value in UpdateConfig or
 * TempUpdateConfig and in HomeToolSettingsFragment's static step data before sending. Without
 * write permission, a passcode dialog opens and its OK handler repeats the send. Tool replies come
 * back through OnResponse, and either a reply or the progress dialog's timer closes the screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.InputMethodServices;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Locking the screen to portrait and declaring ConfigChanges.Locale mean neither rotation nor
    /// a locale change recreates the activity. Fields such as isTextPreexists and param therefore
    /// survive those events. StateAlwaysHidden keeps the system soft keyboard closed when the
    /// window opens, so only the custom pad is shown.
    /// </summary>
    [Activity(Label = "EditToolSettingsActivity", Theme = "@style/AppTheme", WindowSoftInputMode = SoftInput.StateAlwaysHidden, ConfigurationChanges = ConfigChanges.Locale, ScreenOrientation = ScreenOrientation.Portrait)]
    public class EditToolSettingsActivity : BaseActivity, IResponseListener, IPasscodeAlertDialogListener, IAlertDialogListener, View.IOnTouchListener, View.IOnFocusChangeListener, KeyboardView.IOnKeyboardActionListener
    {
        /// <summary>
        /// Android creates activities through a parameterless constructor. All setup happens in
        /// OnCreate and OnStart, not here.
        /// </summary>
        public EditToolSettingsActivity() { }
        /// <summary>
        /// When true, the next digit key clears the field before typing.
        /// </summary>
        private bool isTextPreexists = true;
        static readonly string TAG = typeof(EditToolSettingsActivity).FullName;
        RelativeLayout RlValueView;
        /// <summary>
        /// This label shows the maximum torque for torque-type parameters. UpdateView empties it
        /// for speed, timeout, count and angle parameters.
        /// </summary>
        TextView TxtMaxTorque;
        /// <summary>
        /// This is the single input field. Its text is the source for every validator, sender and
        /// parser in this class. UpdateView resets it to the intent value after each validation
        /// dialog.
        /// </summary>
        public EditText EdtValue;
        /// <summary>
        /// These statics outlive the activity and are shared with other screens. isDataSent is set
        /// when a configuration write is started. SetWirelessValue is set when a PAN Id is sent.
        /// </summary>
        public static bool isDataSent = false; //Flag to identify that configs to be set.
        public static bool SetWirelessValue = false;
        /// <summary>
        /// This holds the last reverse speed accepted for tools below 200 Nm. ReverseSpeedFloat
        /// holds it for tools at 200 Nm and above.
        /// </summary>
        public static int ReverseSpeed = 0;
        public static float ReverseSpeedFloat = 0;
        /// <summary>
        /// The controller is static, so every instance of this screen shares one reference. OnStart
        /// replaces it only when a serial port exists. When there is no port, the field keeps
        /// whatever value it already held.
        /// </summary>
        static QxController controller;
        /// <summary>
        /// This is copied from Constants.SerialPort in OnStart and is used only to obtain the
        /// controller.
        /// </summary>
        private UsbSerialPort port;
        /// <summary>
        /// This is the parameter name read from the PARAM_SELECTED_PARAM extra in UpdateView. It
        /// chooses the toolbar title, the intent keys used to prefill the field, the parser and
        /// validator in ValidateConfigData, and the sender picked in OnKey. It stays null when the
        /// intent lacks the extra.
        /// </summary>
        string param;
        /// <summary>
        /// UpdateView sets this only for torque parameters, from KEY_TARGET_VALUE_UNIT. For other
        /// parameters it stays null or keeps an earlier value. Util.TorqueDispUnits maps it to the
        /// unit used when converting input to Nm and when filling DisplayUnit.
        /// </summary>
        string TorqueUnit = null;

        /// <summary>
        /// Parameter to be selectd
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
        /// This one is the intent extra key that carries the parameter name, not a parameter name
        /// itself.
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
        public static bool TextWatcherIsEnabled = false;

        /// <summary>
        /// The tool's maximum torque is in Nm before conversion. For a rattler-mode shift-down
        /// point it is replaced by the per-tool-type constant.
        /// </summary>
        private float toolMaxTorque;
        /// <summary>
        /// This is true only while the shift-down point is being edited. It selects the
        /// rattler-mode maximum in UpdateToolMaxTorque.
        /// </summary>
        bool IsshiftDownPoint = false;
        string BaseValue;
        /// <summary>
        /// OnCreate sets this to true for headlight timeout, EOR buffer count, sleep timeout and
        /// the three angle parameters. CheckKeyboard reads it to decide whether to install a
        /// digits-plus-separator key listener.
        /// </summary>
        bool DecimalDisabled = false;
        /// <summary>
        /// This is created in OnCreate and used only by ShowProgressDialog to schedule the delayed
        /// close. It is disposed in NotifyUI on a success reply.
        /// </summary>
        Handler handler;
        /// <summary>
        /// GoEditorAction sets this once a value passes the check-only validation. The Home button
        /// reads it to decide whether the previous screen should re-read the configuration.
        /// </summary>
        bool isValueChanged = false;
        /// <summary>
        /// This is the key layout loaded from the qwerty XML resource and attached to
        /// mKeyboardView.
        /// </summary>
        Keyboard customKeyboard;
        /// <summary>
        /// This is the on-screen pad. Its key presses reach OnKey. Its visibility is switched off
        /// while the passcode dialog is up and on again after a cancel or a wrong passcode.
        /// </summary>
        KeyboardView mKeyboardView;

        /// <summary>
        /// BaseActivity reads this to pick the screen layout. The views looked up in InitComp and
        /// OnCreate all come from it.
        /// </summary>
        protected override int LayoutResource { get => Resource.Layout.layout_edit_config_parameters; }

        /// <summary>
        /// The order here matters. The views must be found before UpdateView writes to them, and
        /// UpdateView must run before the final block because it sets param. The keyboard wiring
        /// follows because OpenKeyboard and the listeners need mKeyboardView and EdtValue.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The toolbar gets the generic edit title first. UpdateView then replaces it with the
            // parameter-specific title when the extra names a parameter.
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.str_edit_parameter));
            ShowBackButton();
            // InitComp must precede UpdateView, which writes TxtMaxTorque and EdtValue and would
            // fail on unassigned fields.
            InitComp();
            UpdateView();

            // The handler must exist before any ShowProgressDialog call, which posts the delayed
            // close through it.
            handler = new Handler();
            //Add view.
            EdtValue.AddTextChangedListener(new ClearEditText(EdtValue));
            // The pad's keys and their codes come from the qwerty XML resource. OnKey receives
            // those codes.
            customKeyboard = new Keyboard(this, Resource.Xml.qwerty);
            mKeyboardView = FindViewById<KeyboardView>(Resource.Id.keyboardview);
            mKeyboardView.Keyboard = customKeyboard;
            // Registering the activity routes every pad key press to OnKey, which both edits the
            // text and handles Enter as submit.
            mKeyboardView.OnKeyboardActionListener = this;
            // A null input type stops the system keyboard. Digits come from the custom
            // KeyboardView through OnKey.
            EdtValue.InputType = InputTypes.Null;
            // The ViewFocusability overload exists only on newer API levels. Older devices use the
            // boolean property.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                isTextPreexists = true;
                EdtValue.SetFocusable(ViewFocusability.Focusable);
            }
            else
            {
                EdtValue.Focusable = true;
            }
            // Turning off the preview means no popup appears above a pressed key.
            mKeyboardView.PreviewEnabled = false;
            isTextPreexists = true;
            EdtValue.AddTextChangedListener(new ClearEditText(EdtValue));
            // OnTouch consumes every touch on the field, so taps move the cursor without letting
            // the field open the system keyboard.
            EdtValue.SetOnTouchListener(this);
            EdtValue.OnFocusChangeListener = this;
            // With ShowSoftInputOnFocus false, the platform does not raise the system keyboard
            // when the field gains focus. OnFocusChange hides it as a second guard.
            EdtValue.ShowSoftInputOnFocus = false;
            // The pad is made visible at once so the user can type without first tapping the
            // field.
            OpenKeyboard();
            // param is null when the intent had no PARAM_SELECTED_PARAM extra. In that case every
            // parameter keeps decimal input and Enter in OnKey does nothing.
            if (param != null)
            {
                // These parameters take whole numbers only. DecimalDisabled must be set before
                // OnResume runs CheckKeyboard. UpdateView runs again so the view matches.
                if (param.Equals(PARAM_HEADLIGHT_TIMEOUT) || param.Equals(PARAM_EOR_BUFFERCOUNT) || param.Equals(PARAM_SlEEP_TIMEOUT) || param.Equals(PARAM_ANGLE_TARGET) || param.Equals(PARAM_ANGLE_HIGH_LIMIT) || param.Equals(PARAM_ANGLE_LOW_LIMIT))
                {
                    DecimalDisabled = true;
                    UpdateView();
                }
            }
        }

        /// <summary>
        /// The input type is cleared just for the native touch handling, so the cursor moves
        /// without the system keyboard opening. It is then restored, and the event is consumed.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            // Only the value field gets the native touch handling. Touches on any other view
            // registered here would still be consumed by the return below.
            if (v.Id == Resource.Id.EdtValue)
            {
                var edit = (EditText)v;
                var inType = edit.InputType; // Backup the input type
                edit.InputType = InputTypes.Null; // Disable standard keyboard
                edit.OnTouchEvent(e); // Call native handler
                edit.InputType = inType; // Restore input type
            }

            return true; // Consume touch event
        }
        /// <summary>
        /// If the field still gains focus with the system keyboard showing, that keyboard is hidden
        /// so only the on-screen number pad is used.
        /// </summary>
        public void OnFocusChange(View v, bool hasFocus)
        {
            // Only the value field is handled, and only when it gains focus. Losing focus needs no
            // action.
            if (v.Id == Resource.Id.EdtValue)
            {
                if (hasFocus)
                {
                    InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    // ImplicitOnly asks the input method manager to hide the keyboard only if it
                    // was not opened explicitly by the user.
                    imm.HideSoftInputFromWindow(EdtValue.WindowToken, HideSoftInputFlags.ImplicitOnly);
                }
            }
        }
        /// <summary>
        /// The decimal separator follows the app locale, so the accepted characters match what the
        /// user types. Integer-only parameters keep the listener from the input type and get no
        /// separator.
        /// </summary>
        private void CheckKeyboard()
        {
            MileLiaApplication.GetPreferences(this);
            // The separator comes from the .NET culture for the app locale's language code, with
            // user overrides ignored because of the false argument. Example: a language whose
            // culture uses a comma gives ",", while English gives ".". ValidateConfigData turns
            // any comma back into a dot before parsing.
            var sep = new System.Globalization.CultureInfo(Resources.Configuration.Locale.Language, false).NumberFormat.NumberDecimalSeparator;
            if (!DecimalDisabled)
            {
                // The listener accepts only the ten digits plus that single separator character.
                // Example: with a comma separator, "12,5" can be typed but "12.5" cannot.
                EdtValue.KeyListener = DigitsKeyListener.GetInstance("0123456789" + sep);
                DecimalDisabled = false;
            }
            // The field must hold focus because OnKey hands synthetic key events to the activity,
            // which passes them to the focused view.
            EdtValue.RequestFocus();
        }

        /// <summary>
        /// The shared serial port is taken in OnStart, and this screen registers as the
        /// controller's listener so write replies reach OnResponse. With no port, controller stays
        /// null and every send path does nothing.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
            }
        }

        /// <summary>
        /// The key listener is reapplied on every resume, after DecimalDisabled has been set in
        /// OnCreate.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            CheckKeyboard();
        }

        /// <summary>
        /// The maximum torque label is rebuilt only for units other than Nm. For Nm the label set
        /// by UpdateView stays. The maximum is converted to the display unit and rounded to a whole
        /// number. With rattler mode on, a shift-down point uses the per-tool-type threshold
        /// constant as its maximum.
        /// </summary>
        private void UpdateToolMaxTorque()
        {
            // Non-torque parameters never set TorqueUnit, so they skip this method. Nm keeps the
            // unconverted label that UpdateView wrote.
            if (!string.IsNullOrEmpty(TorqueUnit) && !TorqueUnit.Equals(Resources.GetString(Resource.String.str_unit_nm)))
            {
                if (QxToolManager.GetInstance().ToolInfo != null)
                {
                    // The rattler-mode maximum applies only to the shift-down point, and only when
                    // the tool reports ETSQX feature 1, has ETSQX enabled and the tool's
                    // UpdateConfig has a nonzero rattler mode. Tool types other than pistol and
                    // angle leave toolMaxTorque at its previous value.
                    if (IsshiftDownPoint && QxToolManager.GetInstance().ToolInfo.ETSQXFeatures == 1 && QxToolManager.GetInstance().ToolInfo.ETSQXEnabled && QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode != 0)
                    {
                        if (Constants.ToolTypeId.Equals(Constants.PISTOL_TOOL))
                        {
                            toolMaxTorque = Constants.MAX_THRESHOLD_PISTOL;
                        }
                        else if (Constants.ToolTypeId.Equals(Constants.ANGLE_TOOL))
                        {
                            toolMaxTorque = Constants.MAX_THRESHOLD_ANGLE;
                        }
                    }
                    else
                    {
                        // Every other case takes the tool's own maximum torque, which is in Nm.
                        toolMaxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    }
                    // Math.Round with zero decimals uses .NET's default round-half-to-even.
                    // Example: a converted maximum of 36.5 shows as 36, and 37.5 shows as 38.
                    var maxValue = Math.Round(Util.ConvertTorque(toolMaxTorque, Util.TorqueDispUnits(TorqueUnit)), 0);
                    // The unit text comes from a resource lookup for the chosen unit, so the label
                    // follows the app language rather than the raw unit string.
                    string unit = Utility.UpdateSelectedTorqueUnitResourceString(this, TorqueUnit);
                    // The label is built as the max-torque prefix, the rounded number, a space and
                    // the localized unit.
                    TxtMaxTorque.Text = Resources.GetString(Resource.String.str_max_torque) + maxValue.ToString() + " " + unit;
                }
            }
        }

        /// <summary>
        /// This fills the field and label from the intent extras for the selected parameter. It
        /// records the shown value in BaseValue and sets which input type applies. It is called
        /// again after each validation dialog, which puts the original value back in the field.
        /// </summary>
        private void UpdateView()
        {
            // The label defaults to 0 Nm until tool info is known.
            TxtMaxTorque.Text = Resources.GetString(Resource.String.str_max_torque) + 0.ToString() + " " + Resources.GetString(Resource.String.str_unit_nm);
            // Once tool info exists, the 0 is replaced by the tool's raw maximum in Nm. It is
            // printed without rounding. The branches below then overwrite or blank the label per
            // parameter.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                TxtMaxTorque.Text = Resources.GetString(Resource.String.str_max_torque) + (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque) + " " + Resources.GetString(Resource.String.str_unit_nm);
            }
            // Without the extra, none of the field, title, param or BaseValue is updated, so the
            // field keeps whatever text it had.
            if (Intent != null && Intent.HasExtra(PARAM_SELECTED_PARAM))
            {
                param = Intent.GetStringExtra(PARAM_SELECTED_PARAM);
                //Update toolbar text.
                if (!string.IsNullOrEmpty(param))
                {
                    // UpdateTitleInToolbar maps the name to a localized title and falls back to
                    // the generic edit title for unknown names.
                    SetToolbarTitle(UpdateTitleInToolbar(param));
                }
                else
                {
                    SetToolbarTitle(Resources.GetString(Resource.String.str_edit_parameter));
                }
                if (!string.IsNullOrEmpty(param))
                {
                    // All branches here compare ignoring case. Each branch reads its own intent
                    // key with a default of 0 or null, fills the field, moves the cursor to the
                    // end, sets IsshiftDownPoint and picks the label and input type.
                    if (param.Equals(PARAM_TORQUE_TARGET, StringComparison.OrdinalIgnoreCase))
                    {
                        // A missing extra gives 0. Convert.ToString on a double uses the current
                        // culture, so 12.5 may appear as "12,5", which ValidateConfigData later
                        // parses by swapping the comma for a dot.
                        double torqueValue = Intent.GetDoubleExtra(Constants.KEY_TARGET_VALUE, 0);
                        EdtValue.Text = Convert.ToString(torqueValue);
                        // The cursor is placed after the last character so pad keys append, unless
                        // isTextPreexists clears the field first.
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        // All torque parameters read their unit from the same
                        // KEY_TARGET_VALUE_UNIT extra.
                        TorqueUnit = Intent.GetStringExtra(Constants.KEY_TARGET_VALUE_UNIT);
                        IsshiftDownPoint = false;
                        // This must come after TorqueUnit is set, because UpdateToolMaxTorque
                        // decides from TorqueUnit whether to convert the label.
                        UpdateToolMaxTorque();
                        // On the first UpdateView call, OnCreate then sets the input type to null,
                        // so this value does not stay. Only the second call, made for integer-only
                        // parameters, leaves its ClassNumber type in place.
                        EdtValue.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_TORQUE_HIGH_LIMIT, StringComparison.OrdinalIgnoreCase))
                    {
                        // The torque high limit is read from KEY_HIGH_LIMIT_VALUE. The angle high
                        // limit shares the same key.
                        double torqueValue = Intent.GetDoubleExtra(Constants.KEY_HIGH_LIMIT_VALUE, 0);
                        EdtValue.Text = Convert.ToString(torqueValue);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        TorqueUnit = Intent.GetStringExtra(Constants.KEY_TARGET_VALUE_UNIT);
                        IsshiftDownPoint = false;
                        UpdateToolMaxTorque();
                        EdtValue.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_TORQUE_LOW_LIMIT, StringComparison.OrdinalIgnoreCase))
                    {
                        // The torque low limit is read from KEY_LOW_LIMIT_VALUE. The angle low
                        // limit shares the same key.
                        double torqueValue = Intent.GetDoubleExtra(Constants.KEY_LOW_LIMIT_VALUE, 0);
                        EdtValue.Text = Convert.ToString(torqueValue);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        TorqueUnit = Intent.GetStringExtra(Constants.KEY_TARGET_VALUE_UNIT);
                        IsshiftDownPoint = false;
                        UpdateToolMaxTorque();
                        EdtValue.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_FREESPEED, StringComparison.OrdinalIgnoreCase))
                    {
                        // Free speed arrives as a double, even though tools below 200 Nm store it
                        // as whole RPM.
                        double speedValue = Intent.GetDoubleExtra(Constants.KEY_FREE_SPEED_VALUE, 0);
                        EdtValue.Text = Convert.ToString(speedValue);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        // Speed, timeout and count parameters have no torque maximum, so the label
                        // is emptied.
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_STEP_TIMEOUT, StringComparison.OrdinalIgnoreCase))
                    {
                        // The step timeout extra is shown as passed. ValidateAndUpdateStepTimeOut
                        // treats the typed value as seconds.
                        double stepTimeOutValue = Intent.GetDoubleExtra(Constants.KEY_STEP_TIMEOUT_VALUE, 0);
                        EdtValue.Text = Convert.ToString(stepTimeOutValue);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_PAN_ID, StringComparison.OrdinalIgnoreCase))
                    {
                        // The PAN Id arrives as a string extra rather than a number, so the field
                        // shows it unchanged.
                        string panIdValue = Intent.GetStringExtra(Constants.KEY_PANID_VALUE);
                        EdtValue.Text = Convert.ToString(panIdValue);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_EOR_BUFFERCOUNT, StringComparison.OrdinalIgnoreCase))
                    {
                        // The EOR buffer count is a string extra. OnCreate marks this parameter as
                        // integer-only.
                        string eorBufferCount = Intent.GetStringExtra(Constants.KEY_EORBUFFERCOUNT_VALUE);
                        EdtValue.Text = Convert.ToString(eorBufferCount);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_HEADLIGHT_TIMEOUT, StringComparison.OrdinalIgnoreCase))
                    {
                        // The headlight timeout is a string extra. SendHeadLightTimeoutValue
                        // treats the typed value as seconds.
                        string headLightTimeout = Intent.GetStringExtra(Constants.KEY_HEADLIGHTTIMEOUT_VALUE);
                        EdtValue.Text = Convert.ToString(headLightTimeout);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_SlEEP_TIMEOUT, StringComparison.OrdinalIgnoreCase))
                    {
                        // The sleep timeout is a string extra and is also integer-only.
                        string sleepTimeout = Intent.GetStringExtra(Constants.KEY_SLEEPTIMEOUT_VALUE);
                        EdtValue.Text = Convert.ToString(sleepTimeout);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_SHIFTDOWNSPEED, StringComparison.OrdinalIgnoreCase))
                    {
                        // At 200 Nm and above, the shift-down speed is carried as a float extra.
                        // Below that it is an int extra, matching the float/RPM split used when
                        // storing.
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                        {
                            // The float form can show a fraction such as 850.5. The int form below
                            // shows whole RPM.
                            float speedValue = Intent.GetFloatExtra(Constants.KEY_SHIFT_DOWN_SPEED_VALUE, 0);
                            EdtValue.Text = Convert.ToString(speedValue);
                        }
                        else
                        {
                            int speedValue = Intent.GetIntExtra(Constants.KEY_SHIFT_DOWN_SPEED_VALUE, 0);
                            EdtValue.Text = Convert.ToString(speedValue);
                        }
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_SHIFTDOWNPOINT, StringComparison.OrdinalIgnoreCase))
                    {
                        // The shift-down point is prefilled from its own double extra and is
                        // validated in the chosen torque unit.
                        var torqueValue = Intent.GetDoubleExtra(Constants.KEY_SHIFT_DOWN_POINT_VALUE, 0);
                        EdtValue.Text = Convert.ToString(torqueValue);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        TorqueUnit = Intent.GetStringExtra(Constants.KEY_TARGET_VALUE_UNIT);
                        // This label shows the raw maximum with the chosen unit.
                        // UpdateToolMaxTorque then replaces it with the converted value for units
                        // other than Nm.
                        TxtMaxTorque.Text = Resources.GetString(Resource.String.str_max_torque) + (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque) + " " + TorqueUnit;
                        // This must be set before UpdateToolMaxTorque so the rattler-mode maximum
                        // is considered for this parameter only.
                        IsshiftDownPoint = true;
                        UpdateToolMaxTorque();
                        // Decimal input is allowed because torque values may have fractions.
                        EdtValue.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_ACCLERATION, StringComparison.OrdinalIgnoreCase))
                    {
                        // Acceleration is an int extra. The validator later truncates the typed
                        // value to a whole number.
                        int accelrate = Intent.GetIntExtra(Constants.KEY_ACCELERATION_VALUE, 0);
                        EdtValue.Text = Convert.ToString(accelrate);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        TxtMaxTorque.Text = "";
                        IsshiftDownPoint = false;
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_ANGLE_TARGET, StringComparison.OrdinalIgnoreCase))
                    {
                        // The angle target shares KEY_TARGET_VALUE with the torque target. param
                        // alone tells them apart.
                        var torqueValue = Intent.GetDoubleExtra(Constants.KEY_TARGET_VALUE, 0);
                        EdtValue.Text = Convert.ToString(torqueValue);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_ANGLE_HIGH_LIMIT, StringComparison.OrdinalIgnoreCase))
                    {
                        // The angle high limit shares KEY_HIGH_LIMIT_VALUE with the torque high
                        // limit.
                        var torqueValue = Intent.GetDoubleExtra(Constants.KEY_HIGH_LIMIT_VALUE, 0);
                        EdtValue.Text = Convert.ToString(torqueValue);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_ANGLE_LOW_LIMIT, StringComparison.OrdinalIgnoreCase))
                    {
                        // The angle low limit shares KEY_LOW_LIMIT_VALUE with the torque low
                        // limit.
                        double torqueValue = Intent.GetDoubleExtra(Constants.KEY_LOW_LIMIT_VALUE, 0);
                        EdtValue.Text = Convert.ToString(torqueValue);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_TORQUE_THRESHOLD_COUNTING_ANGLE, StringComparison.OrdinalIgnoreCase))
                    {
                        // The threshold is a torque value, so it takes the unit and label logic of
                        // the other torque branches.
                        var torqueValue = Intent.GetDoubleExtra(Constants.KEY_THRESHOLD_COUNTING_ANGLE_VALUE, 0);
                        EdtValue.Text = Convert.ToString(torqueValue);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        TorqueUnit = Intent.GetStringExtra(Constants.KEY_TARGET_VALUE_UNIT);
                        IsshiftDownPoint = false;
                        // UpdateToolMaxTorque runs with IsshiftDownPoint false, so the label shows
                        // the tool's own maximum.
                        UpdateToolMaxTorque();
                        EdtValue.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_GANGCOUNT, StringComparison.OrdinalIgnoreCase))
                    {
                        // The gang count is a string extra. ValidateAndUpdateGangCount later
                        // truncates the typed value to UInt16.
                        string gangCount = Intent.GetStringExtra(Constants.KEY_GANGCOUNT_VALUE);
                        EdtValue.Text = Convert.ToString(gangCount);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_CYCLEDELAY, StringComparison.OrdinalIgnoreCase))
                    {
                        // The cycle delay is a string extra. ValidateAndUpdateCycleDelay treats
                        // the typed value as seconds.
                        string cycleDelay = Intent.GetStringExtra(Constants.KEY_CYCLEDELAY_VALUE);
                        EdtValue.Text = Convert.ToString(cycleDelay);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                    else if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_REVERSESPEED, StringComparison.OrdinalIgnoreCase))
                    {
                        // The reverse speed is a string extra, although it is later validated as a
                        // free speed.
                        string reverseSpeed = Intent.GetStringExtra(Constants.KEY_REVERSESPEED_VALUE);
                        EdtValue.Text = Convert.ToString(reverseSpeed);
                        EdtValue.SetSelection(EdtValue.Text.Length);
                        IsshiftDownPoint = false;
                        TxtMaxTorque.Text = "";
                        EdtValue.InputType = InputTypes.ClassNumber;
                    }
                }
                // BaseValue keeps the value the screen opened with.
                BaseValue = EdtValue.Text;
            }
        }

        /// <summary>
        /// This maps the parameter name to its toolbar title and falls back to the generic edit
        /// title. The torque threshold shows as target torque for prevailing torque in group 0.
        /// </summary>
        private string UpdateTitleInToolbar(string param)
        {
            // Names that match no case keep this generic title.
            string title = Resources.GetString(Resource.String.str_edit_parameter);
            switch (param)
            {
                // Case labels must be constants, so this switch relies on the PARAM_ fields being
                // const strings. Matching here is exact and case-sensitive.
                case PARAM_ACCLERATION:
                    title = Resources.GetString(Resource.String.acceleration_rate);
                    break;
                case PARAM_FREESPEED:
                    title = Resources.GetString(Resource.String.free_speed);
                    break;
                case PARAM_SHIFTDOWNSPEED:
                    title = Resources.GetString(Resource.String.shift_down_speed);
                    break;
                case PARAM_ANGLE_TARGET:
                    title = Resources.GetString(Resource.String.target);
                    break;
                case PARAM_ANGLE_HIGH_LIMIT:
                    title = Resources.GetString(Resource.String.high_limit);
                    break;
                case PARAM_ANGLE_LOW_LIMIT:
                    title = Resources.GetString(Resource.String.low_limit);
                    break;
                case PARAM_LOWLIMIT:
                    title = Resources.GetString(Resource.String.acceleration_rate);
                    break;
                case PARAM_SHIFTDOWNPOINT:
                    title = Resources.GetString(Resource.String.shift_down_point);
                    break;
                case PARAM_TORQUE_TARGET:
                    title = Resources.GetString(Resource.String.target_torque);
                    break;
                case PARAM_TORQUE_HIGH_LIMIT:
                    title = Resources.GetString(Resource.String.high_limit);
                    break;
                case PARAM_TORQUE_LOW_LIMIT:
                    title = Resources.GetString(Resource.String.low_limit);
                    break;
                case PARAM_TORQUE_THRESHOLD_COUNTING_ANGLE:
                    // The threshold title depends on two shared settings: the strategy chosen
                    // elsewhere, and the group index that HomeToolSettingsFragment keeps in a
                    // static field.
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        if (HomeToolSettingsFragment.groupPosition == 0)
                        {
                            title = Resources.GetString(Resource.String.target_torque);
                            // This break leaves the switch early, so the threshold title below is
                            // not assigned.
                            break;
                        }
                    }
                    // Every other strategy or group shows the threshold-for-counting-angle title.
                    title = Resources.GetString(Resource.String.torque_threshold_counting_angle);
                    break;
                case PARAM_STEP_TIMEOUT:
                    title = Resources.GetString(Resource.String.step_timeout);
                    break;
                case PARAM_PAN_ID:
                    title = Resources.GetString(Resource.String.panId);
                    break;
                case PARAM_HEADLIGHT_TIMEOUT:
                    title = Resources.GetString(Resource.String.headLightTimeout);
                    break;
                case PARAM_SlEEP_TIMEOUT:
                    title = Resources.GetString(Resource.String.sleepTimeout);
                    break;
                case PARAM_EOR_BUFFERCOUNT:
                    title = Resources.GetString(Resource.String.eorBufferCount);
                    break;
                case PARAM_GANGCOUNT:
                    title = Resources.GetString(Resource.String.gang_count);
                    break;
                case PARAM_CYCLEDELAY:
                    title = Resources.GetString(Resource.String.cycle_delay);
                    break;
                case PARAM_REVERSESPEED:
                    title = Resources.GetString(Resource.String.reverse_speed);
                    break;
            }
            return title;
        }

        private void InitComp()
        {
            // The view ids must exist in the layout set by LayoutResource. This lookup is never
            // null-checked.
            RlValueView = FindViewById<RelativeLayout>(Resource.Id.RlValueview);
            TxtMaxTorque = FindViewById<TextView>(Resource.Id.TxtMaxTorque);
            EdtValue = FindViewById<EditText>(Resource.Id.EdtValue);
            // At this point the field holds the layout's initial text. UpdateView moves the cursor
            // again after filling it.
            EdtValue.SetSelection(EdtValue.Text.Length);
        }

        /// <summary>
        /// This checks the value first without storing anything, then hands it to
        /// SetConfigurationToQxTool, which stores and sends it. isDataSent and isValueChanged are
        /// set only when the check passes.
        /// </summary>
        private void GoEditorAction()
        {
            // Empty or non-numeric text never reaches the parsers, which would throw on it.
            if (!string.IsNullOrEmpty(EdtValue.Text.ToString()) && Util.ValidateNumber(EdtValue.Text.ToString()))
            {
                // The zero-target rule runs before the per-parameter check. A torque-strategy edit
                // of anything except the target and angle limits is refused until a target exists.
                if (ValidateTargetTorque())
                {
                    // IsUpdate false means only the check runs and dialogs are shown. Nothing is
                    // written to the configs or step data at this stage.
                    if (ValidateConfigData(false))
                    {
                        isDataSent = true;
                        isValueChanged = true;
                        // This stores and sends, or opens the passcode dialog when write
                        // permission is missing.
                        SetConfigurationToQxTool();
                    }
                }
                else
                {
                    // After the error dialog, the next typed digit starts a fresh value instead of
                    // appending to the restored one.
                    isTextPreexists = true;
                    ShowValidationDialog(Resources.GetString(Resource.String.str_validate_target_torque));
                }
            }
            else
            {
                // This branch covers an empty field or text that Util.ValidateNumber rejects.
                ShowValidationDialog(Resources.GetString(Resource.String.str_validate_empty_parameter));
            }
        }

        /// <summary>
        /// Leaving with Home asks the previous screen to re-read the configuration only if a value
        /// was sent from here. The flag is reset so it does not carry over.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Android.Resource.Id.Home is the toolbar's up button, shown by ShowBackButton in
            // OnCreate.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                if (isValueChanged)
                {
                    QxToolManager.GetInstance().ReadConfigurationRequest = true;
                    isValueChanged = false;
                }
                else
                {
                    // Leaving without a change clears any earlier request, so the previous screen
                    // does not re-read needlessly.
                    QxToolManager.GetInstance().ReadConfigurationRequest = false;
                }
                // Other menu items fall through, and the method returns false in every case.
                Finish();
            }
            return false;
        }

        /// <summary>
        /// This runs before every validator on the TempUpdateConfig path. The validators index
        /// ConfigsArray[Cur_Step - 2], so the array must already hold Cur_Step - 1 entries.
        /// </summary>
        private static void UpdateStrategyForMoreSteps()
        {
            // The loop bound comes from UpdateConfig.Cur_Step, while the values are copied from
            // TempUpdateConfig. The two objects are read for different purposes.
            if (QxToolManager.GetInstance().UpdateConfig.Cur_Step > 1)
            {
                // ConfigsArray is rebuilt from scratch each time. Values written to it earlier are
                // replaced by copies of the current TempUpdateConfig fields.
                QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray = new System.Collections.Generic.List<CustomConfigurationData>();
                // The loop runs Cur_Step - 1 times, so ConfigsArray ends with one entry per step
                // after the first. Example: Cur_Step 3 gives two entries. Each pass creates its own
                // updateConfig object.
                for (int i = 1; i <= QxToolManager.GetInstance().UpdateConfig.Cur_Step - 1; i++)
                {
                    // Every entry copies the same TempUpdateConfig fields, so all entries start
                    // identical. Example: Cur_Step 4 yields three equal copies, and the validator
                    // then changes only entry Cur_Step - 2.
                    CustomConfigurationData updateConfig = new CustomConfigurationData();
                    updateConfig.Acceleration = QxToolManager.GetInstance().TempUpdateConfig.Acceleration;
                    updateConfig.AngleLowLimit = QxToolManager.GetInstance().TempUpdateConfig.AngleLowLimit;
                    updateConfig.Angle_High_Limit = QxToolManager.GetInstance().TempUpdateConfig.Angle_High_Limit;
                    updateConfig.Cur_Step = QxToolManager.GetInstance().TempUpdateConfig.Cur_Step;
                    updateConfig.Torque_High_Limit = QxToolManager.GetInstance().TempUpdateConfig.Torque_High_Limit;
                    updateConfig.Torque_Low_Limit = QxToolManager.GetInstance().TempUpdateConfig.Torque_Low_Limit;
                    updateConfig.ShiftdownPoint = QxToolManager.GetInstance().TempUpdateConfig.ShiftdownPoint;
                    // Only one speed pair is copied, following the 200 Nm split. The other pair
                    // stays at the new object's defaults.
                    if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                    {
                        updateConfig.ShiftDownSpeedInFloat = QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInFloat;
                        updateConfig.FreeSpeedInFloat = QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInFloat;
                    }
                    else
                    {
                        updateConfig.ShiftDownSpeedInRPM = QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInRPM;
                        updateConfig.FreeSpeedInRPM = QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM;
                    }
                    updateConfig.Step_Timeout = QxToolManager.GetInstance().TempUpdateConfig.Step_Timeout;
                    updateConfig.Threshold = QxToolManager.GetInstance().TempUpdateConfig.Threshold;
                    updateConfig.Target = QxToolManager.GetInstance().TempUpdateConfig.Target;
                    updateConfig.Strategy = QxToolManager.GetInstance().TempUpdateConfig.Strategy;
                    updateConfig.Direction = QxToolManager.GetInstance().TempUpdateConfig.Direction;
                    // The list replaces any earlier ConfigsArray on TempUpdateConfig, so
                    // validators write into these fresh copies.
                    QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray.Add(updateConfig);
                }
            }
        }

        /// <summary>
        /// Without write permission, nothing is stored yet. The passcode dialog is shown instead,
        /// and ValidateToolPasscode repeats the store-and-send once the passcode is accepted.
        /// </summary>
        private void SetConfigurationToQxTool()
        {
            // Write permission is checked on each send. Without it, the branch below opens the
            // passcode flow instead of storing anything.
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                // With no controller, the method returns silently. The user sees neither a dialog
                // nor a progress indicator.
                if (controller != null)
                {
                    // The return value is not needed here, because GoEditorAction already ran the
                    // same check with IsUpdate false. This call only performs the writes.
                    ValidateConfigData(true);
                    // Opening the progress dialog also starts the 3000 ms auto-close. A reply that
                    // takes longer than that still closes the screen first.
                    ShowProgressDialog();
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                        // Pending strategy edits in TempUpdateConfig are merged into UpdateConfig
                        // before sending, so the tool receives the combined configuration.
                        if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
                        {
                            // The merge happens after ValidateConfigData(true), so values just
                            // stored in TempUpdateConfig are included in what UpdateConfig carries
                            // to the tool.
                            QxToolManager.GetInstance().UpdateConfigValues(QxToolManager.GetInstance().UpdateConfig, QxToolManager.GetInstance().TempUpdateConfig);
                        }
                        // ReadConfigurationRequest asks the previous screen to read the
                        // configuration back after this write.
                        QxToolManager.GetInstance().ReadConfigurationRequest = true;
                        // param is passed with the configuration so the controller knows which
                        // field was edited. The reply comes back through OnResponse.
                        controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, param, QxToolManager.GetInstance().UpdateConfig);
                    }
                }
            }
            else
            {
                // The activity is passed as both context and listener, so OnOk with a passcode and
                // OnCancel handle the result.
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                // The number pad is hidden while the passcode dialog is up, so its keys cannot
                // edit the value underneath. OnCancel and a rejected passcode show it again.
                mKeyboardView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Any open dialog, including the progress dialog, is dismissed first so only one alert
        /// shows. The trailing UpdateView puts the intent's original value back into the field,
        /// discarding the rejected text.
        /// </summary>
        private void ShowValidationDialog(string message)
        {
            isTextPreexists = true;
            CustomAlertDialog.DismissDialog();
            // The dialog id VALIDATE_TOOL_CONFIG makes OnOk take no action when the user confirms.
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.str_error), message, false, false, true, this, AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG);
            UpdateView();
        }

        /// <summary>
        /// For torque and torque-angle strategies, a configuration whose target torque is still 0
        /// blocks every edit except the target itself and the angle limits. The target must
        /// therefore be set first.
        /// </summary>
        private bool ValidateTargetTorque()
        {
            // The strategy comparison here is exact and case-sensitive, unlike the ignore-case
            // comparisons in the validators.
            if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE) || Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE))
            {
                // If the torque fields are rawly updating no need to validate against 0 torque value.
                if (!string.IsNullOrEmpty(param) && param.Equals(PARAM_TORQUE_TARGET, StringComparison.OrdinalIgnoreCase))
                {
                    // Editing the target itself is the way out of the zero-target state, so it is
                    // never blocked.
                    return true;
                }
                if (!string.IsNullOrEmpty(param) && (param.Equals(PARAM_ANGLE_HIGH_LIMIT) || param.Equals(PARAM_ANGLE_LOW_LIMIT)))
                {
                    return true;
                }
                // The pending TempUpdateConfig is checked when a user-selected strategy is in
                // effect. Otherwise the tool's UpdateConfig is checked.
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
                {
                    // A pending strategy edit is judged by its own target, even if the tool's
                    // UpdateConfig already has one.
                    if (QxToolManager.GetInstance().TempUpdateConfig.Target == 0)
                    {
                        return false;
                    }
                }
                else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                {
                    // Without a user-selected strategy, or when TempUpdateConfig is null, the
                    // tool's own target decides.
                    if (QxToolManager.GetInstance().UpdateConfig.Target == 0)
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Strategies other than torque and torque-angle have no zero-target rule.
                return true;
            }
            return true;
        }

        /// <summary>
        /// This follows the pattern of every ValidateAndUpdate method. isValid comes in false,
        /// becomes true only when the range test passes, and is returned unchanged on failure or
        /// exception. IsUpdate decides whether the values are also written.
        /// </summary>
        private bool ValidateAndUpdateAcceleration(float value, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                // A config counts as multi-step only when it has a ConfigsArray and a current step
                // above 1. Step 1 and configs without steps use the top-level fields.
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    // The cast truncates toward zero, so 100.9 becomes 100 and passes.
                    int finalValue = (int)value;
                    // Acceleration must be 5 to 100 after truncation. Example: 4.9 becomes 4 and
                    // is rejected.
                    if (finalValue >= 5 && finalValue <= 100)
                    {
                        // Config is already known to be non-null on this path, so this test always
                        // succeeds here.
                        if (Config != null)
                        {
                            if (IsUpdate)
                            {
                                // Index convention used by every validator: stepsData is
                                // zero-based per step, so step n is stepsData[n - 1]. Step 1 lives
                                // in Config itself, so step n (n > 1) is ConfigsArray[n - 2].
                                // Example: Cur_Step 3 writes stepsData[2] and ConfigsArray[1].
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Acceleration = finalValue;
                                Config.ConfigsArray[Config.Cur_Step - 2].Acceleration = finalValue;
                            }
                            isValid = true;
                        }
                    }
                    else
                    {
                        // Values outside 5 to 100 show the acceleration message, and the method
                        // returns the incoming isValid.
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_acceleration));
                    }
                }
                else
                {
                    // Step 1 uses the same 5 to 100 rule. When Config is null, an in-range value
                    // still returns the incoming isValid.
                    int finalValue = (int)value;
                    if (finalValue >= 5 && finalValue <= 100)
                    {
                        if (Config != null)
                        {
                            if (IsUpdate)
                            {
                                // Step 1 is stored both in the fragment's first step entry and on
                                // Config, so the list screen and the outgoing config agree.
                                HomeToolSettingsFragment.stepsData[0].Acceleration = finalValue;
                                Config.Acceleration = finalValue;
                            }
                            isValid = true;
                        }
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_acceleration));
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        /// <summary>
        /// Gang count has no per-step copy. It is stored once on the config passed in, which
        /// ValidateConfigData sets to UpdateConfig on both paths.
        /// </summary>
        private bool ValidateAndUpdateGangCount(UInt16 finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            // Gang count must be 0 to 99.
            if (finalValue >= 0 && finalValue <= 99)
            {
                if (Config != null)
                {
                    if (IsUpdate)
                    {
                        // stepsData is not touched, so the fragment's step list does not change
                        // for this setting.
                        Config.Total_Gang_Count = finalValue;
                    }
                    isValid = true;
                }
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.str_validate_gang_count));
            }
            return isValid;
        }

        /// <summary>
        /// Negative and above-10 values are refused. Unlike most validators, this one has no try
        /// block, so an exception here propagates to the caller.
        /// </summary>
        private bool ValidateAndUpdateCycleDelay(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            if (finalValue >= 0 && finalValue <= 10)
            {
                if (Config != null)
                {
                    if (IsUpdate)
                    {
                        // Cycle delay is entered in seconds, with decimals allowed, and stored as
                        // whole milliseconds. Example: 2.5 becomes 2500. The upper bound of 10
                        // gives at most 10000.
                        Config.CycleDelay = Convert.ToInt32(finalValue * 1000);
                    }
                    isValid = true;
                }
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.str_validate_cycle_delay));
            }
            return isValid;
        }

        private bool ValidateAndUpdateFreeSpeed(float value, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    // The maximum output speed comes from the tool's motor speed, angle scale
                    // constant and pole count. A null ToolInfo makes this line throw, and the
                    // catch returns isValid unchanged.
                    var maxMotorSpeedInRPM = Util.ToolOutputSpeedInRPM(QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed, QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                    // ToolMaxTorque of 200 or more switches the speed fields to their float
                    // variants. Below that, the integer RPM fields are used. Every read and write
                    // of a speed follows the same split.
                    float shiftDownSpeed = (QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200) ? Config.ShiftDownSpeedInFloat : Config.ShiftDownSpeedInRPM;
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL))
                    {
                        // In industrial mode the free speed may range from 10% to 110% of the
                        // tool's maximum output speed. The shift-down speed follows it, capped at
                        // 100%. Example, with a maximum of 1000 rpm: the accepted range is 100 to
                        // 1100, and entering 1050 sets the shift-down speed to 1000.
                        if (value >= Util.GetPercentVal(maxMotorSpeedInRPM, 10) && value <= Util.GetPercentVal(maxMotorSpeedInRPM, 110))
                        {
                            if (value <= Util.GetPercentVal(maxMotorSpeedInRPM, 100))
                            {
                                // At or below 100%, the shift-down speed is set equal to the typed
                                // free speed.
                                shiftDownSpeed = value;
                            }
                            else
                            {
                                shiftDownSpeed = Util.GetPercentVal(maxMotorSpeedInRPM, 100);
                            }
                            if (IsUpdate)
                            {
                                // Step 9 stands for the reverse step. Its speed goes to the last
                                // ConfigsArray entry (Count - 1), not to Cur_Step - 2, and is also
                                // kept in the static ReverseSpeed fields.
                                if (Config.Cur_Step == 9)
                                {//If REVERSE is the selected Step Type.
                                    // The reverse page is taken to be the last ConfigsArray entry.
                                    // An empty list gives index -1, which throws and ends in the
                                    // catch.
                                    var index = Config.ConfigsArray.Count;
                                    if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                                    {
                                        ReverseSpeedFloat = (float)value;
                                        // LastPagedata is the fragment's static record for the
                                        // reverse page, kept in step with the entry written to
                                        // ConfigsArray.
                                        HomeToolSettingsFragment.LastPagedata.FreeSpeedInFloat = (float)value;
                                        Config.ConfigsArray[index - 1].FreeSpeedInFloat = (float)value;
                                        HomeToolSettingsFragment.LastPagedata.ShiftDownSpeedInFloat = shiftDownSpeed;
                                        Config.ConfigsArray[index - 1].ShiftDownSpeedInFloat = shiftDownSpeed;
                                    }
                                    else
                                    {
                                        // Below 200 Nm, the float value is truncated to whole RPM,
                                        // so 850.7 becomes 850.
                                        ReverseSpeed = (int)value;
                                        HomeToolSettingsFragment.LastPagedata.FreeSpeedInRPM = (int)value;
                                        Config.ConfigsArray[index - 1].FreeSpeedInRPM = (int)value;
                                        HomeToolSettingsFragment.LastPagedata.ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                                        Config.ConfigsArray[index - 1].ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                                    }
                                }
                                else
                                {
                                    if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                                    {
                                        // Step n is written to stepsData[n - 1] and ConfigsArray[n
                                        // - 2], following the convention described in the
                                        // acceleration validator.
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].FreeSpeedInFloat = (float)value;
                                        Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInFloat = (float)value;
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftDownSpeedInFloat = shiftDownSpeed;
                                        Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInFloat = shiftDownSpeed;
                                    }
                                    else
                                    {
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].FreeSpeedInRPM = (int)value;
                                        Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInRPM = (int)value;
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                                        Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                                    }
                                }
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_free_speed));
                        }
                    }
                    else
                    {
                        //If the Free Speed is 0, then not necessary to validate the shift down speed.
                        if (value != 0 && value >= Util.GetPercentVal(maxMotorSpeedInRPM, 10) && value > shiftDownSpeed && value <= Util.GetPercentVal(maxMotorSpeedInRPM, 110))
                        {
                            if (IsUpdate)
                            {
                                // Outside industrial mode, the reverse step stores only the free
                                // speed. Neither the shift-down speed nor LastPagedata is changed.
                                if (Config.Cur_Step == 9)
                                {//If REVERSE is the selected Step Type.
                                    if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                                    {
                                        ReverseSpeedFloat = (float)value;
                                        int index = Config.ConfigsArray.Count;
                                        Config.ConfigsArray[index - 1].FreeSpeedInFloat = value;
                                    }
                                    else
                                    {
                                        ReverseSpeed = (int)value;
                                        int index = Config.ConfigsArray.Count;
                                        Config.ConfigsArray[index - 1].FreeSpeedInRPM = (int)value;
                                    }
                                }
                                else
                                {
                                    if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                                    {
                                        // Only the free speed is written for ordinary steps here.
                                        // The shift-down speed stays as it was, since the rule
                                        // above already keeps it below the new value.
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].FreeSpeedInFloat = (float)value;
                                        Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInFloat = (float)value;
                                    }
                                    else
                                    {
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].FreeSpeedInRPM = (int)value;
                                        Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInRPM = (int)value;
                                    }
                                }
                            }
                            isValid = true;
                        }
                        else
                        {
                            // Failing any part of the non-industrial test, including a value of 0,
                            // shows the free-speed-high message.
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_free_speed_high));
                        }
                    }
                }
                else
                {
                    // This is the step-1 path. It also runs with Cur_Step 9 whenever ConfigsArray
                    // is null, because 9 passes the Cur_Step > 1 test.
                    var maxMotorSpeedInRPM = Util.ToolOutputSpeedInRPM(QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed, QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                    float shiftDownSpeed = (QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200) ? Config.ShiftDownSpeedInFloat : Config.ShiftDownSpeedInRPM;
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL))
                    {
                        if (value >= Util.GetPercentVal(maxMotorSpeedInRPM, 10) && value <= Util.GetPercentVal(maxMotorSpeedInRPM, 110))
                        {
                            if (value <= Util.GetPercentVal(maxMotorSpeedInRPM, 100))
                            {
                                shiftDownSpeed = value;
                            }
                            else
                            {
                                shiftDownSpeed = Util.GetPercentVal(maxMotorSpeedInRPM, 100);
                            }
                            if (IsUpdate)
                            {
                                if (Config.Cur_Step == 9)
                                {//If REVERSE is the selected Step Type.
                                    // On this path the reverse step only records the static
                                    // reverse speed. The writes below then update step 1's free
                                    // speed as well.
                                    if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                                    {
                                        ReverseSpeedFloat = (float)value;
                                    }
                                    else
                                    {
                                        ReverseSpeed = (int)value;
                                    }
                                }
                                if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                                {
                                    HomeToolSettingsFragment.stepsData[0].FreeSpeedInFloat = (float)value;
                                    // Here the single-step stepsData entry takes the typed value
                                    // as its shift-down speed, while Config takes the capped
                                    // shiftDownSpeed. The two differ when the value lies above
                                    // 100% of the maximum.
                                    HomeToolSettingsFragment.stepsData[0].ShiftDownSpeedInFloat = (float)value;
                                    Config.FreeSpeedInFloat = (float)value;
                                    Config.ShiftDownSpeedInFloat = shiftDownSpeed;
                                }
                                else
                                {
                                    // The RPM branch truncates both values to int. For step 1,
                                    // stepsData takes the typed value as its shift-down speed and
                                    // Config takes the capped one, as in the float branch.
                                    HomeToolSettingsFragment.stepsData[0].FreeSpeedInRPM = (int)value;
                                    HomeToolSettingsFragment.stepsData[0].ShiftDownSpeedInRPM = (int)value;
                                    Config.FreeSpeedInRPM = (int)value;
                                    Config.ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                                }
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_free_speed));
                        }
                    }
                    else
                    {
                        //If the Free Speed is 0, then not necessary to validate the shift down speed.
                        if (value != 0 && value >= Util.GetPercentVal(maxMotorSpeedInRPM, 10) && value > shiftDownSpeed && value <= Util.GetPercentVal(maxMotorSpeedInRPM, 110))
                        {
                            if (IsUpdate)
                            {
                                if (Config.Cur_Step == 9)
                                {//If REVERSE is the selected Step Type.
                                    if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                                    {
                                        ReverseSpeedFloat = (float)value;
                                    }
                                    else
                                    {
                                        ReverseSpeed = (int)value;
                                    }
                                }
                                if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                                {
                                    // Only the free speed is written on this path. The shift-down
                                    // speed keeps its earlier value.
                                    HomeToolSettingsFragment.stepsData[0].FreeSpeedInFloat = (float)value;
                                    Config.FreeSpeedInFloat = (float)value;
                                }
                                else
                                {
                                    HomeToolSettingsFragment.stepsData[0].FreeSpeedInRPM = (int)value;
                                    Config.FreeSpeedInRPM = (int)value;
                                }
                            }
                            isValid = true;
                        }
                        else
                        {
                            // Any failure, including a value at or below the shift-down speed,
                            // shows the high free speed message.
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_free_speed_high));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        private bool ValidateAndUpdateShiftDownPoint(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    // Input is converted from the display unit to Nm, so the comparisons below are
                    // made against stored Nm values such as Target.
                    float value = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    // Shift-down point rules depend on the strategy and, for prevailing torque, on
                    // the group selected in HomeToolSettingsFragment. Group 2 uses the torque
                    // rules. Groups 0 and 1 use the angle rules, which are bounded by the tool
                    // maximum instead of the target.
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase) || (Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase) && HomeToolSettingsFragment.groupPosition == 2))
                    {
                        // When the tool reports ETSQX support, has it enabled and rattler mode is
                        // on, the shift-down point is capped by a per-tool-type constant. Tool
                        // types other than pistol and angle match neither branch and stay invalid
                        // without a dialog.
                        if (QxToolManager.GetInstance().ToolInfo.ETSQXFeatures == 1 && QxToolManager.GetInstance().ToolInfo.ETSQXEnabled && QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode != 0)
                        {
                            // Tool type is a shared setting in Constants, compared by Equals
                            // against the pistol and angle identifiers.
                            if (Constants.ToolTypeId.Equals(Constants.PISTOL_TOOL))
                            {
                                // For a pistol tool the point must lie strictly below the target.
                                // For an angle tool it may equal the target.
                                if (value >= 0 && value <= Constants.MAX_THRESHOLD_PISTOL && value < Config.ConfigsArray[Config.Cur_Step - 2].Target)
                                {
                                    if (IsUpdate)
                                    {
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftdownPoint = value;
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                        Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = value;
                                        Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                    }
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_point));
                                }
                            }
                            else if (Constants.ToolTypeId.Equals(Constants.ANGLE_TOOL))
                            {
                                if (value >= 0 && value <= Constants.MAX_THRESHOLD_ANGLE && value <= Config.ConfigsArray[Config.Cur_Step - 2].Target)
                                {
                                    if (IsUpdate)
                                    {
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftdownPoint = value;
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                        Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = value;
                                        Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                    }
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_point));
                                }
                            }
                        }
                        else if (value >= 0 && value < Config.ConfigsArray[Config.Cur_Step - 2].Target)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftdownPoint = value;
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = value;
                                Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_point));
                        }
                    }
                    else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase) || (Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase) && (HomeToolSettingsFragment.groupPosition == 0 || HomeToolSettingsFragment.groupPosition == 1)))
                    {
                        // In the angle rules, finalTorquevalue holds the tool's maximum torque,
                        // not the typed value.
                        float finalTorquevalue = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                        // This branch reads rattler mode from GenralConfigData, whereas the torque
                        // branch of the multi-step path reads UpdateConfig.
                        if (QxToolManager.GetInstance().ToolInfo.ETSQXFeatures == 1 && QxToolManager.GetInstance().ToolInfo.ETSQXEnabled && QxToolManager.GetInstance().GenralConfigData.Cur_RattlerMode != 0)
                        {
                            if (Constants.ToolTypeId.Equals(Constants.PISTOL_TOOL))
                            {
                                if (value >= 0 && value <= Constants.MAX_THRESHOLD_PISTOL && value <= finalTorquevalue)
                                {
                                    if (IsUpdate)
                                    {
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftdownPoint = value;
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                        Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = value;
                                        Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                    }
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_line));
                                }
                            }
                            else if (Constants.ToolTypeId.Equals(Constants.ANGLE_TOOL))
                            {
                                if (value >= 0 && value <= Constants.MAX_THRESHOLD_ANGLE && value <= finalTorquevalue)
                                {
                                    if (IsUpdate)
                                    {
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftdownPoint = value;
                                        HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                        Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = value;
                                        Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                    }
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_line));
                                }
                            }
                        }
                        else if (value >= 0 && value <= Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit && value < finalTorquevalue)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftdownPoint = value;
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = value;
                                Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_line));
                        }
                    }
                }
                else
                {
                    // The single-step path checks rattler mode on GenralConfigData in both
                    // strategy groups. A null GenralConfigData throws, and the catch returns
                    // false.
                    float value = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase) || (Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase) && HomeToolSettingsFragment.groupPosition == 2))
                    {
                        if (QxToolManager.GetInstance().ToolInfo.ETSQXFeatures == 1 && QxToolManager.GetInstance().ToolInfo.ETSQXEnabled && QxToolManager.GetInstance().GenralConfigData.Cur_RattlerMode != 0)
                        {
                            if (Constants.ToolTypeId.Equals(Constants.PISTOL_TOOL))
                            {
                                // The pistol bound is strict against Config.Target. The angle tool
                                // below may equal the target.
                                if (value >= 0 && value <= Constants.MAX_THRESHOLD_PISTOL && value < Config.Target)
                                {
                                    if (IsUpdate)
                                    {
                                        HomeToolSettingsFragment.stepsData[0].ShiftdownPoint = value;
                                        HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                        Config.ShiftdownPoint = value;
                                        Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                    }
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_point));
                                }
                            }
                            else if (Constants.ToolTypeId.Equals(Constants.ANGLE_TOOL))
                            {
                                if (value >= 0 && value <= Constants.MAX_THRESHOLD_ANGLE && value <= Config.Target)
                                {
                                    if (IsUpdate)
                                    {
                                        HomeToolSettingsFragment.stepsData[0].ShiftdownPoint = value;
                                        HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                        Config.ShiftdownPoint = value;
                                        Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                    }
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_point));
                                }
                            }
                        }
                        else if (value >= 0 && value <= Config.Target)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[0].ShiftdownPoint = value;
                                HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.ShiftdownPoint = value;
                                Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_point));
                        }
                    }
                    else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase) || (Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase) && (HomeToolSettingsFragment.groupPosition == 0 || HomeToolSettingsFragment.groupPosition == 1)))
                    {
                        // As on the multi-step path, the angle rules bound the point by the tool's
                        // maximum torque instead of a target.
                        float finalTorquevalue = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                        if (QxToolManager.GetInstance().ToolInfo.ETSQXFeatures == 1 && QxToolManager.GetInstance().ToolInfo.ETSQXEnabled && QxToolManager.GetInstance().GenralConfigData.Cur_RattlerMode != 0)
                        {
                            if (Constants.ToolTypeId.Equals(Constants.PISTOL_TOOL))
                            {
                                if (value >= 0 && value <= Constants.MAX_THRESHOLD_PISTOL && value <= finalTorquevalue)
                                {
                                    if (IsUpdate)
                                    {
                                        HomeToolSettingsFragment.stepsData[0].ShiftdownPoint = value;
                                        HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                        Config.ShiftdownPoint = value;
                                        Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                    }
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_line));
                                }
                            }
                            else if (Constants.ToolTypeId.Equals(Constants.ANGLE_TOOL))
                            {
                                if (value >= 0 && value <= Constants.MAX_THRESHOLD_ANGLE && value <= finalTorquevalue)
                                {
                                    if (IsUpdate)
                                    {
                                        HomeToolSettingsFragment.stepsData[0].ShiftdownPoint = value;
                                        HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                        Config.ShiftdownPoint = value;
                                        Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                    }
                                    isValid = true;
                                }
                                else
                                {
                                    ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_line));
                                }
                            }
                        }
                        else if (value >= 0 && value <= Config.Torque_High_Limit && value < finalTorquevalue)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[0].ShiftdownPoint = value;
                                HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.ShiftdownPoint = value;
                                Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_line));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        private bool ValidateAndUpdateTorqueThreshldForCountingAngle(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    float finalTorquevalue = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    // Despite the variable name, this is the step's torque high limit, which caps
                    // the threshold below.
                    float torqueThresHoldLimit = Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit;
                    float target = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                    // Conversion to Nm happens before any comparison, so a threshold typed in
                    // another unit is checked against Nm limits.
                    float value = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    // For multi-step configs only the angle strategy gets the bounded check. For
                    // step 1, prevailing torque gets it too.
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                    {
                        // The threshold must not exceed the step's torque high limit or the tool's
                        // maximum torque.
                        if (value >= 0 && value <= torqueThresHoldLimit && value <= finalTorquevalue)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Threshold = value;
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.ConfigsArray[Config.Cur_Step - 2].Threshold = value;
                                Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_torque_threshold_counting_angle));
                        }
                    }
                    else if (value <= Util.GetPercentVal(target, 50f) || value <= target)
                    {
                        if (IsUpdate)
                        {
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Threshold = value;
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            Config.ConfigsArray[Config.Cur_Step - 2].Threshold = value;
                            Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                        }
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_torque_threshold));
                    }
                }
                else
                {
                    float finalTorquevalue = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    // For step 1, the bounds come from the top-level high limit and target.
                    float torqueThresHoldLimit = Config.Torque_High_Limit;
                    float target = Config.Target;
                    float value = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    // Step 1 applies the bounded check to prevailing torque as well as angle. All
                    // other strategies use the target-only rule below.
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase) || Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        if (value >= 0 && value <= torqueThresHoldLimit && value <= finalTorquevalue)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[0].Threshold = value;
                                HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.Threshold = value;
                                Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_torque_threshold_counting_angle));
                        }
                    }
                    else if (value <= Util.GetPercentVal(target, 50f) || value <= target)
                    {
                        if (IsUpdate)
                        {
                            HomeToolSettingsFragment.stepsData[0].Threshold = value;
                            HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            Config.Threshold = value;
                            Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                        }
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_torque_threshold));
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        private bool ValidateAndUpdateTargetTorque(float value, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    // The maximum is the tool's rated torque in Nm, so the converted input is
                    // compared in the same unit.
                    float targetMaxLimit = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    // Input is converted from the display unit to newton-metres and rounded to 3
                    // decimals before the range check. Stored torques are therefore always in Nm,
                    // while DisplayUnit records the unit the user typed in.
                    float finalTorquevalue = (float)Math.Round(Util.UpdateTorqueParams(value, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm), 3);
                    float torqueLowLimit = Config.ConfigsArray[Config.Cur_Step - 2].Torque_Low_Limit;
                    float torqueHighLimit = Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit;
                    // The target must be strictly above 0 and no more than the tool's maximum
                    // torque, which is in Nm.
                    if (finalTorquevalue > 0 && finalTorquevalue <= targetMaxLimit)
                    {
                        if (IsUpdate)
                        {
                            // A new target torque resets the step's dependent values from the
                            // target itself. The low and high limits become target minus and plus
                            // 20%, the shift-down point 25%, and the threshold 50%. Example,
                            // taking GetPercentVal as that percent of the value: a target of 10 Nm
                            // gives a low limit of 8, a high limit of 12, a shift-down point of
                            // 2.5 and a threshold of 5.
                            float lowlimit4Target = finalTorquevalue - Util.GetPercentVal(finalTorquevalue, 20);
                            float highlimit4Target = finalTorquevalue + Util.GetPercentVal(finalTorquevalue, 20);
                            float shiftDownPoint = Util.GetPercentVal(finalTorquevalue, 25);
                            // The target and every derived value are written to both the
                            // fragment's step list and ConfigsArray. The screen list and the
                            // outgoing configuration then show the same numbers.
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Target = finalTorquevalue;
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Torque_Low_Limit = lowlimit4Target;
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Torque_High_Limit = highlimit4Target;
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftdownPoint = shiftDownPoint;
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            // The threshold is set to half the target. A target of 10 Nm gives 5.
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Threshold = Util.GetPercentVal(finalTorquevalue, 50f);

                            Config.ConfigsArray[Config.Cur_Step - 2].Target = finalTorquevalue;
                            Config.ConfigsArray[Config.Cur_Step - 2].Torque_Low_Limit = lowlimit4Target;
                            Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit = highlimit4Target;
                            Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint = shiftDownPoint;
                            Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            Config.ConfigsArray[Config.Cur_Step - 2].Threshold = Util.GetPercentVal(finalTorquevalue, 50f);
                        }
                        isValid = true;
                    }
                    else
                    {
                        // A value of 0 or below, or one above the tool maximum, shows the
                        // out-of-range message and leaves both configs untouched.
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_target_torque_not_in_range));
                    }
                }
                else
                {
                    float targetMaxLimit = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    // The same 3-decimal rounding is applied to step 1. Example: a converted
                    // 12.34567 is stored as 12.346.
                    float finalTorquevalue = (float)Math.Round(Util.UpdateTorqueParams(value, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm), 3);
                    float torqueLowLimit = Config.Torque_Low_Limit;
                    float torqueHighLimit = Config.Torque_High_Limit;
                    // The same strict lower bound of 0 applies, so a target of exactly 0 is
                    // refused.
                    if (finalTorquevalue > 0 && finalTorquevalue <= targetMaxLimit)
                    {
                        if (IsUpdate)
                        {
                            // This is the same derivation as the multi-step branch, applied to
                            // step 1, which lives in Config and stepsData[0].
                            float lowlimit4Target = finalTorquevalue - Util.GetPercentVal(finalTorquevalue, 20);
                            float highlimit4Target = finalTorquevalue + Util.GetPercentVal(finalTorquevalue, 20);
                            float shiftDownPoint = Util.GetPercentVal(finalTorquevalue, 25);
                            HomeToolSettingsFragment.stepsData[0].Target = finalTorquevalue;
                            HomeToolSettingsFragment.stepsData[0].Torque_Low_Limit = lowlimit4Target;
                            HomeToolSettingsFragment.stepsData[0].Torque_High_Limit = highlimit4Target;
                            HomeToolSettingsFragment.stepsData[0].ShiftdownPoint = shiftDownPoint;
                            HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            HomeToolSettingsFragment.stepsData[0].Threshold = Util.GetPercentVal(finalTorquevalue, 50f);

                            // Writing Config.Target is what later lets ValidateTargetTorque accept
                            // edits to other parameters under the torque strategies.
                            Config.Target = finalTorquevalue;
                            Config.Torque_Low_Limit = lowlimit4Target;
                            Config.Torque_High_Limit = highlimit4Target;
                            Config.ShiftdownPoint = shiftDownPoint;
                            Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            Config.Threshold = Util.GetPercentVal(finalTorquevalue, 50f);
                        }
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_target_torque_not_in_range));
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        /// <summary>
        /// Every comparison here is made in Nm after conversion. Which rule applies depends on the
        /// strategy and, for torque-angle, on the user mode.
        /// </summary>
        private bool ValidateAndUpdateTorqueLowLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    float finalTorquevalue = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    float torqueHighLimit = Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit;
                    float value = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    float target = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                    // The stricter rule applies to the torque strategy in any mode, and to
                    // torque-angle only in industrial mode.
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase) || (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase) && Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE, StringComparison.OrdinalIgnoreCase)))
                    {
                        // In the torque strategy, or torque-angle in industrial mode, the low
                        // limit may not pass the target. For later steps it must also stay below
                        // the high limit. For step 1 only the target bound applies.
                        if (value >= 0 && value <= target && value < torqueHighLimit)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Torque_Low_Limit = value;
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.ConfigsArray[Config.Cur_Step - 2].Torque_Low_Limit = value;
                                Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_torque_low_limit));
                        }
                    }
                    else if (value <= torqueHighLimit && value < finalTorquevalue)
                    {
                        if (IsUpdate)
                        {
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Torque_Low_Limit = value;
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            Config.ConfigsArray[Config.Cur_Step - 2].Torque_Low_Limit = value;
                            Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                        }
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.validate_torque_angle_low_limit));
                    }
                }
                else
                {
                    float finalTorquevalue = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    float torqueHighLimit = Config.Torque_High_Limit;
                    float value = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    float target = Config.Target;
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase) || (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase) && Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE, StringComparison.OrdinalIgnoreCase)))
                    {
                        // For step 1, only the range from 0 to the target is checked. The high
                        // limit is not consulted on this path.
                        if (value >= 0 && value <= target)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[0].Torque_Low_Limit = value;
                                HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.Torque_Low_Limit = value;
                                Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_torque_low_limit));
                        }
                    }
                    else if (value <= torqueHighLimit && value < finalTorquevalue)
                    {
                        if (IsUpdate)
                        {
                            HomeToolSettingsFragment.stepsData[0].Torque_Low_Limit = value;
                            HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            Config.Torque_Low_Limit = value;
                            Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                        }
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.validate_torque_angle_low_limit));
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        private bool ValidateAndUpdateShiftDownSpeed(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    // The angle scale constant is rounded to 4 decimals here before the speed is
                    // computed. The free-speed validator passes it unrounded.
                    float maxMotorSpeedInRPM = Util.ToolOutputSpeedInRPM(QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                    // This reads the current step's free speed, following the 200 Nm split between
                    // float and RPM fields.
                    float freeSpeed = (QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200) ? Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInFloat : Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInRPM;
                    // The shift-down speed must be at least 10% of the maximum output speed and no
                    // more than either the free speed or 100% of the maximum. Example, with a 1000
                    // rpm maximum and a free speed of 800: the accepted range is 100 to 800.
                    if (finalValue >= Util.GetPercentVal(maxMotorSpeedInRPM, 10) && finalValue <= freeSpeed && finalValue <= Util.GetPercentVal(maxMotorSpeedInRPM, 100))
                    {
                        if (IsUpdate)
                        {
                            if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                            {
                                // Tools at 200 Nm and above keep the fraction. The caller passes
                                // the untruncated float for them.
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftDownSpeedInFloat = (float)finalValue;
                                Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInFloat = (float)finalValue;
                            }
                            else
                            {
                                // Below 200 Nm, the caller has already truncated the value to an
                                // int, so this cast keeps it.
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftDownSpeedInRPM = (int)finalValue;
                                Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInRPM = (int)finalValue;
                            }
                        }
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_speed));
                    }
                }
                else
                {
                    float maxMotorSpeedInRPM = Util.ToolOutputSpeedInRPM(QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                    // Step 1 is bounded by its own top-level free speed.
                    float freeSpeed = (QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200) ? Config.FreeSpeedInFloat : Config.FreeSpeedInRPM;
                    // This is the same three-part bound as for later steps: at least 10% of the
                    // maximum, no more than the free speed, and no more than 100% of the maximum.
                    if (finalValue >= Util.GetPercentVal(maxMotorSpeedInRPM, 10) && finalValue <= freeSpeed && finalValue <= Util.GetPercentVal(maxMotorSpeedInRPM, 100))
                    {
                        if (IsUpdate)
                        {
                            if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                            {
                                HomeToolSettingsFragment.stepsData[0].ShiftDownSpeedInFloat = (float)finalValue;
                                Config.ShiftDownSpeedInFloat = (float)finalValue;
                            }
                            else
                            {
                                HomeToolSettingsFragment.stepsData[0].ShiftDownSpeedInRPM = (int)finalValue;
                                Config.ShiftDownSpeedInRPM = (int)finalValue;
                            }
                        }
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_speed));
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        private bool ValidateAndUpdateStepTimeOut(UInt16 finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    // The caller truncated the typed value to UInt16, so "0.5" arrives as 0 and is
                    // refused.
                    if (finalValue >= 1 && finalValue <= 65)
                    {
                        // Config is already non-null on this path, so this check always passes.
                        if (Config != null)
                        {
                            if (IsUpdate)
                            {
                                // The step timeout is entered in seconds and stored in
                                // milliseconds. Example: 65 becomes 65000. The upper bound of 65
                                // keeps the product below the UInt16 maximum of 65535.
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Step_Timeout = finalValue * 1000;
                                // C# promotes UInt16 to int for the multiplication, so the product
                                // is an int before it is stored.
                                Config.ConfigsArray[Config.Cur_Step - 2].Step_Timeout = finalValue * 1000;
                            }
                            isValid = true;
                        }
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_step_timeout));
                    }
                }
                else
                {
                    // This is the same 1 to 65 second rule for step 1 and configs without steps.
                    if (finalValue >= 1 && finalValue <= 65)
                    {
                        if (Config != null)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[0].Step_Timeout = finalValue * 1000;
                                // Step 1's timeout is stored on the config passed in, which
                                // ValidateConfigData sets to UpdateConfig.
                                Config.Step_Timeout = finalValue * 1000;
                            }
                            isValid = true;
                        }
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_step_timeout));
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        private bool ValidateAndUpdateTargetAngle(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                // Angle values must be whole numbers. Text with a decimal point returns false with
                // no dialog, so nothing is sent and the user sees no message.
                if (!EdtValue.Text.Contains("."))
                {
                    // This is the multi-step path. The target must be from 1 up to the
                    // ANGLE_STEP_MAX_TARGET_ANGLE default.
                    if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                    {
                        float value = finalValue;
                        float anglelowlimit = Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit;
                        float anglehighlimit = Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit;
                        // The lower bound of 1 means a target angle of 0 is refused with the
                        // target-angle message.
                        if (value >= 1 && value <= MileLia.BusinessLogic.ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE)
                        {
                            if (IsUpdate)
                            {
                                // A new target angle resets the angle limits to plus and minus
                                // 10%, truncated to uint. Example: 100 gives 90 and 110. A target
                                // of 15 gives 13 (from 13.5) and 16 (from 16.5).
                                float anglelowlimit4Target = value - Util.GetPercentVal(value, 10);
                                float anglehighlimit4Target = value + Util.GetPercentVal(value, 10);
                                // The target and both derived limits are written to both stores,
                                // replacing any limits the user set before.
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Target = value;
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].AngleLowLimit = (uint)anglelowlimit4Target;
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Angle_High_Limit = (uint)anglehighlimit4Target;
                                Config.ConfigsArray[Config.Cur_Step - 2].Target = value;
                                Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit = (uint)anglelowlimit4Target;
                                Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit = (uint)anglehighlimit4Target;
                            }
                            isValid = true;
                        }
                        else
                        {
                            // Out-of-range values show the target-angle message and leave the
                            // existing limits untouched.
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_target_angle));
                        }
                    }
                    else
                    {
                        float value = finalValue;
                        float anglelowlimit = Config.AngleLowLimit;
                        float anglehighlimit = Config.Angle_High_Limit;
                        // Step 1 uses the same 1-to-maximum bound as later steps.
                        if (value >= 1 && value <= MileLia.BusinessLogic.ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE)
                        {
                            if (IsUpdate)
                            {
                                float anglelowlimit4Target = value - Util.GetPercentVal(value, 10);
                                float anglehighlimit4Target = value + Util.GetPercentVal(value, 10);
                                HomeToolSettingsFragment.stepsData[0].Target = value;
                                HomeToolSettingsFragment.stepsData[0].AngleLowLimit = (uint)anglelowlimit4Target;
                                HomeToolSettingsFragment.stepsData[0].Angle_High_Limit = (uint)anglehighlimit4Target;
                                // Step 1's target and derived limits land on the top-level config
                                // fields.
                                Config.Target = value;
                                Config.AngleLowLimit = (uint)anglelowlimit4Target;
                                Config.Angle_High_Limit = (uint)anglehighlimit4Target;
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_target_angle));
                        }
                    }
                }
                else
                {
                    // This branch returns false and shows no dialog, so on the check-only pass
                    // GoEditorAction neither sends nor warns.
                    isValid = false;
                }
                return isValid;
            }
            catch (Exception e)
            {
                return isValid;
            }
        }

        /// <summary>
        /// This is called twice per write. It is first called with IsUpdate false, only to check
        /// the value and show a dialog. It is then called with IsUpdate true, from
        /// SetConfigurationToQxTool or ValidateToolPasscode, to store it. Checks and writes must
        /// stay identical in both modes.
        /// </summary>
        private bool ValidateConfigData(bool IsUpdate)
        {
            // isValid is passed into each validator and returned when a validator throws. An
            // exception therefore reads as invalid and shows no dialog.
            bool isValid = false;
            // The tool's current strategy is set from UpdateConfig on every call, before any
            // validator reads the selected strategy.
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
            }
            // Without a parameter name there is nothing to edit, so the result is invalid.
            if (string.IsNullOrEmpty(param))
            {
                // An empty param leads no validator to run, so GoEditorAction sends nothing.
                isValid = false;
            }
            else if (param.Equals(PARAM_ACCLERATION, StringComparison.OrdinalIgnoreCase))
            {
                // Decimal commas are turned into dots because Java's Float.parseFloat accepts only
                // a dot. Example: "12,5" from a locale with a comma separator parses as 12.5.
                var value = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                // TempUpdateConfig is used only for a user-selected strategy other than prevailing
                // torque. Prevailing torque always edits the tool's UpdateConfig.
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    // This must run before the validator, which indexes the ConfigsArray that
                    // UpdateStrategyForMoreSteps rebuilds.
                    UpdateStrategyForMoreSteps();
                    isValid = ValidateAndUpdateAcceleration(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                }
                else
                {
                    // If UpdateConfig or ToolInfo is null, no validator runs and the result stays
                    // false.
                    if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                        isValid = ValidateAndUpdateAcceleration(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
            }
            else if (param.Equals(PARAM_FREESPEED, StringComparison.OrdinalIgnoreCase))
            {
                // The untruncated float is kept for tools at 200 Nm and above. The truncated int
                // below is for smaller tools.
                var result = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                // Tools below 200 Nm take speeds as whole RPM, so the parsed value is truncated
                // before validation.
                int value = (int)result;
                // The torque-angle strategy has its own free-speed rule.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE, StringComparison.OrdinalIgnoreCase))
                {
                    if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateStrategyForMoreSteps();
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                        {
                            // At 200 Nm and above, the float is passed so fractional speeds
                            // survive. Below that, the int form is passed.
                            isValid = ValidateAndUpdateTorqueAngleFreeSpeed(result, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                        }
                        else
                        {
                            isValid = ValidateAndUpdateTorqueAngleFreeSpeed(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                        }
                    }
                    else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                    {
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                        {
                            isValid = ValidateAndUpdateTorqueAngleFreeSpeed(result, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                        }
                        else
                        {
                            isValid = ValidateAndUpdateTorqueAngleFreeSpeed(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                        }
                    }
                }
                else
                {
                    if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        // The TempUpdateConfig path is taken only for a user-selected strategy
                        // other than prevailing torque, as in every branch of this method.
                        UpdateStrategyForMoreSteps();
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                        {
                            isValid = ValidateAndUpdateFreeSpeed(result, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                        }
                        else
                        {
                            isValid = ValidateAndUpdateFreeSpeed(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                        }
                    }
                    else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                    {
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                        {
                            isValid = ValidateAndUpdateFreeSpeed(result, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                        }
                        else
                        {
                            isValid = ValidateAndUpdateFreeSpeed(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                        }
                    }
                }
            }
            else if (param.Equals(PARAM_SHIFTDOWNSPEED, StringComparison.OrdinalIgnoreCase))
            {
                var value = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                // Truncation here matches the RPM fields used below 200 Nm. Example: 849.9 becomes
                // 849.
                int finalValue = (int)value;
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateStrategyForMoreSteps();
                    if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                    {
                        // Tools at 200 Nm and above validate the exact typed value against their
                        // float speed fields.
                        isValid = ValidateAndUpdateShiftDownSpeed(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        isValid = ValidateAndUpdateShiftDownSpeed(finalValue, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                    }
                }
                else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                {
                    if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                    {
                        isValid = ValidateAndUpdateShiftDownSpeed(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        isValid = ValidateAndUpdateShiftDownSpeed(finalValue, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                    }
                }
            }
            else if (param.Equals(PARAM_STEP_TIMEOUT, StringComparison.OrdinalIgnoreCase))
            {
                // The cast to UInt16 drops any fraction. Example: "12.7" becomes 12 before the
                // 1..65 second check.
                UInt16 finalValue = (UInt16)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateStrategyForMoreSteps();
                    // Step timeout, gang count and cycle delay are stored on UpdateConfig even on
                    // the TempUpdateConfig path.
                    isValid = ValidateAndUpdateStepTimeOut(finalValue, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
                else
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                        isValid = ValidateAndUpdateStepTimeOut(finalValue, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
            }
            else if (param.Equals(PARAM_TORQUE_TARGET, StringComparison.OrdinalIgnoreCase))
            {
                // Torque input stays in the display unit here. The validator converts it to Nm and
                // rounds it to 3 decimals.
                var value = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateStrategyForMoreSteps();
                    // For a user-selected strategy, the new target and its derived limits land in
                    // the rebuilt TempUpdateConfig copies and in the fragment's step data.
                    isValid = ValidateAndUpdateTargetTorque(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                }
                else
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                        isValid = ValidateAndUpdateTargetTorque(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
            }
            else if (param.Equals(PARAM_TORQUE_HIGH_LIMIT, StringComparison.OrdinalIgnoreCase))
            {
                float value = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateStrategyForMoreSteps();
                    // The high limit is validated against the step's shift-down point, threshold,
                    // low limit or target, depending on the strategy.
                    isValid = ValidateAndUpdateTorqueHighLimit(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                }
                else
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                        isValid = ValidateAndUpdateTorqueHighLimit(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
            }
            else if (param.Equals(PARAM_TORQUE_LOW_LIMIT, StringComparison.OrdinalIgnoreCase))
            {
                float value = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateStrategyForMoreSteps();
                    // The low limit follows the strategy and user-mode rules in
                    // ValidateAndUpdateTorqueLowLimit.
                    isValid = ValidateAndUpdateTorqueLowLimit(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                }
                else
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                        isValid = ValidateAndUpdateTorqueLowLimit(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
            }
            else if (param.Equals(PARAM_SHIFTDOWNPOINT, StringComparison.OrdinalIgnoreCase))
            {
                float value = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateStrategyForMoreSteps();
                    // The shift-down point rules also depend on the group index in
                    // HomeToolSettingsFragment for prevailing torque.
                    isValid = ValidateAndUpdateShiftDownPoint(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                }
                else
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                        isValid = ValidateAndUpdateShiftDownPoint(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
            }
            else if (param.Equals(PARAM_ANGLE_TARGET, StringComparison.OrdinalIgnoreCase))
            {
                // The angle strategy and the others both call ValidateAndUpdateTargetAngle. The
                // split below changes only which config object is passed.
                float value = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                {
                    if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateStrategyForMoreSteps();
                        isValid = ValidateAndUpdateTargetAngle(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                            isValid = ValidateAndUpdateTargetAngle(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                    }
                }
                else
                {
                    if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateStrategyForMoreSteps();
                        isValid = ValidateAndUpdateTargetAngle(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                            isValid = ValidateAndUpdateTargetAngle(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                    }
                }
            }
            else if (param.Equals(PARAM_ANGLE_HIGH_LIMIT, StringComparison.OrdinalIgnoreCase))
            {
                float value = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                string currentType = Utility.GetSelectedStrategy();
                // In prevailing torque, groups 0 and 1 use the angle-strategy limits. Group 2 and
                // the other strategies use the torque-angle limits.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase) || (Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase) && (HomeToolSettingsFragment.groupPosition == 0 || HomeToolSettingsFragment.groupPosition == 1)))
                {
                    if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateStrategyForMoreSteps();
                        // The angle strategy, and prevailing-torque groups 0 and 1, use the
                        // angle-strategy rule: at least the target and at most 110% of the maximum
                        // target angle.
                        isValid = ValidateAndUpdateAngleHighLimit(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                            isValid = ValidateAndUpdateAngleHighLimit(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                    }
                }
                else
                {
                    if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateStrategyForMoreSteps();
                        // Other cases use the torque-angle rule: above the low limit, with a
                        // ceiling of 32000 for step 1 or 110% of the maximum angle for later
                        // steps.
                        isValid = ValidateAndUpdateTorqueAngle_AngleHighLimit(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                            isValid = ValidateAndUpdateTorqueAngle_AngleHighLimit(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                    }
                }
            }
            else if (param.Equals(PARAM_ANGLE_LOW_LIMIT, StringComparison.OrdinalIgnoreCase))
            {
                float value = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                // The low-limit choice looks only at the strategy. Prevailing torque always takes
                // the angle rule here, whatever group is selected, unlike the high-limit branch
                // above.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase) || (Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase)))
                {
                    if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateStrategyForMoreSteps();
                        isValid = ValidateAndUpdateAngleLowLimit(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                            isValid = ValidateAndUpdateAngleLowLimit(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                    }
                }
                else
                {
                    if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateStrategyForMoreSteps();
                        // Torque and torque-angle strategies use the torque-angle low-limit rule,
                        // which for group 2 works on fixed index 2.
                        isValid = ValidateAndUpdateTorqueAngle_AngleLowLimit(value, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                            isValid = ValidateAndUpdateTorqueAngle_AngleLowLimit(value, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                    }
                }
            }
            else if (param.Equals(PARAM_GANGCOUNT, StringComparison.OrdinalIgnoreCase))
            {
                // The typed value is truncated to UInt16, so "12.9" is checked as 12.
                UInt16 finalValue = (UInt16)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateStrategyForMoreSteps();
                    // Gang count is stored only on UpdateConfig, which has no per-step copy.
                    isValid = ValidateAndUpdateGangCount(finalValue, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
                else
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                        isValid = ValidateAndUpdateGangCount(finalValue, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
            }
            else if (param.Equals(PARAM_CYCLEDELAY, StringComparison.OrdinalIgnoreCase))
            {
                // The cycle delay keeps its fraction here, because the validator converts seconds
                // to milliseconds with rounding.
                float finalValue = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateStrategyForMoreSteps();
                    isValid = ValidateAndUpdateCycleDelay(finalValue, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
                else
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                        isValid = ValidateAndUpdateCycleDelay(finalValue, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
            }
            else if (param.Equals(PARAM_REVERSESPEED, StringComparison.OrdinalIgnoreCase))
            {
                float result = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                // The UInt16 form drops the fraction for tools below 200 Nm. The float form,
                // result, is used at 200 Nm and above.
                var finalValue = (UInt16)result;
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateStrategyForMoreSteps();
                    // Forcing Cur_Step to 9 makes ValidateAndUpdateFreeSpeed treat the entry as
                    // the reverse step. That routes the value into ReverseSpeed or
                    // ReverseSpeedFloat and into the last ConfigsArray entry, not the current
                    // step. The marker is set on UpdateConfig, the config the validator below is
                    // passed, whose last ConfigsArray entry is the reverse page.
                    QxToolManager.GetInstance().UpdateConfig.Cur_Step = 9;
                    if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                    {
                        // Reverse speed goes through the free-speed rules, including the
                        // industrial-mode cap on the shift-down speed.
                        isValid = ValidateAndUpdateFreeSpeed(result, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                    }
                    else
                    {
                        isValid = ValidateAndUpdateFreeSpeed(finalValue, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                    }
                }
                else
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                    {
                        // Reverse speed is edited through the free-speed validator. Cur_Step 9 is
                        // the marker that makes that validator write the reverse fields, so it
                        // must be set before the call.
                        QxToolManager.GetInstance().UpdateConfig.Cur_Step = 9;
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                        {
                            isValid = ValidateAndUpdateFreeSpeed(result, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                        }
                        else
                        {
                            isValid = ValidateAndUpdateFreeSpeed(finalValue, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                        }
                    }
                }
            }
            else if (param.Equals(PARAM_TORQUE_THRESHOLD_COUNTING_ANGLE, StringComparison.OrdinalIgnoreCase))
            {
                float finalValue = (float)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy() && !Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateStrategyForMoreSteps();
                    // The threshold validator converts the typed value to Nm before comparing it
                    // with the step's limits.
                    isValid = ValidateAndUpdateTorqueThreshldForCountingAngle(finalValue, QxToolManager.GetInstance().TempUpdateConfig, IsUpdate, isValid);
                }
                else
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null)
                        isValid = ValidateAndUpdateTorqueThreshldForCountingAngle(finalValue, QxToolManager.GetInstance().UpdateConfig, IsUpdate, isValid);
                }
            }

            // This result drives both the check in GoEditorAction and the ignored second call on
            // the store paths.
            return isValid;
        }

        /// <summary>
        /// This is the PAN Id sender. It sends directly through the controller instead of through a
        /// tool configuration. Without a controller or connection, it does nothing.
        /// </summary>
        private void SendPanID()
        {
            if (controller != null)
            {
                // Commas are turned into dots so the dot test and the float parser both see one
                // separator.
                string s = EdtValue.Text.ToString().Replace(',', '.');
                int finalValue;
                if (s.Contains("."))
                {
                    // When the text has a decimal point, it is parsed as a float and truncated
                    // through UInt16. Example: "300.9" gives 300. Plain digits go through
                    // Convert.ToInt32 instead.
                    finalValue = (UInt16)Java.Lang.Float.ParseFloat(s);
                }
                else
                {
                    // Convert.ToInt32 parses the digits with the current culture. OnKey's
                    // Util.ValidateNumber check runs before this on the Enter path.
                    finalValue = Convert.ToInt32(s);
                }
                // While disconnected, neither an error nor a send happens.
                if (QxController.IsConnected)
                {
                    // PAN Id accepts 0 through 65534. A value written with a decimal part is
                    // truncated first.
                    if (finalValue >= 0 && finalValue <= 65534)
                    {
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            // The flag is set before sending and stays true after this screen
                            // closes.
                            SetWirelessValue = true;
                            controller.SetPanID(finalValue);
                            // The PAN Id path closes the screen right after sending. It shows no
                            // progress dialog and does not wait for a reply. SetWirelessValue is
                            // the static flag left for other screens to see.
                            Finish();
                        }
                        else
                        {
                            // After a correct passcode, ValidateToolPasscode calls this sender
                            // again from the start, re-reading the field.
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                            mKeyboardView.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        // Values above 65534 show the PAN Id message. A negative typed value is
                        // also refused by this range test.
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_pan_id));
                    }
                }
            }
        }

        private void SendHeadLightTimeoutValue()
        {
            if (controller != null)
            {
                // The fraction is dropped by the UInt16 cast, so "12.8" is sent as 12 seconds.
                UInt16 finalValue = (UInt16)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (QxController.IsConnected)
                {
                    // A UInt16 is never negative, so only values above 999 fail here.
                    if (finalValue >= 0 && finalValue <= 999)
                    {
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            // The progress dialog closes the screen after 3000 ms or when the tool
                            // replies through NotifyUI.
                            ShowProgressDialog();
                            // The headlight timeout is entered in seconds and sent in
                            // milliseconds. Example: 999 becomes 999000, which is well inside int
                            // range.
                            int timeout = finalValue * 1000;
                            // The controller receives the timeout in milliseconds.
                            controller.SetHeadLightTimeoutValue(timeout);
                        }
                        else
                        {
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                            mKeyboardView.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        // Values above 999 seconds show the headlight timeout message.
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_headlight_timeoutvalue));
                    }
                }
            }
        }

        private void SendEORBufferCountValue()
        {
            if (controller != null)
            {
                // The cast to UInt16 truncates, so "0.9" becomes 0 and is refused by the 1 to 1200
                // range.
                UInt16 finalValue = (UInt16)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (QxController.IsConnected)
                {
                    // The EOR buffer count must be 1 to 1200, so 0 is rejected here, unlike the
                    // timeouts.
                    if (finalValue >= 1 && finalValue <= 1200)
                    {
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            ShowProgressDialog();
                            // The count is sent as the UInt16 value, with no unit conversion.
                            controller.SetEORBufferCountValue(finalValue);
                        }
                        else
                        {
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                            mKeyboardView.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        // Out-of-range counts show the EOR buffer message.
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_eor_buffer_count_value));
                    }
                }
            }
        }

        private void SendSleepTimeOutValue()
        {
            if (controller != null)
            {
                // As for the other timeouts, the typed seconds are truncated to a whole UInt16.
                UInt16 finalValue = (UInt16)Java.Lang.Float.ParseFloat(EdtValue.Text.ToString().Replace(',', '.'));
                if (QxController.IsConnected)
                {
                    // A UInt16 is never negative, so only values above 9999 fail here.
                    if (finalValue >= 0 && finalValue <= 9999)
                    {
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            ShowProgressDialog();
                            // The sleep timeout is entered in seconds and sent in milliseconds.
                            // The largest accepted value, 9999, becomes 9999000.
                            int timeout = finalValue * 1000;
                            // The controller receives the timeout in milliseconds.
                            controller.SetSleepTimeoutValue(timeout);
                        }
                        else
                        {
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                            mKeyboardView.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        // Values above 9999 seconds show the sleep timeout message.
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_sleep_timeoutvalue));
                    }
                }
            }
        }

        private bool ValidateAndUpdateTorqueAngle_AngleLowLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                // For prevailing torque, or group 2 in any strategy, the angle low limit is read
                // and written at fixed index 2 of ConfigsArray and stepsData, whatever Cur_Step
                // is. Config.ConfigsArray is read before the null checks, so a missing array
                // throws and the catch returns false.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase) || HomeToolSettingsFragment.groupPosition == 2)
                {
                    float updatedHighLimit = (float)Config.ConfigsArray[2].Angle_High_Limit;
                    if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                    {
                        float target = Config.ConfigsArray[2].Target;
                        // The multi-step rule for index 2 is 0 up to strictly below that entry's
                        // target.
                        if (finalValue >= 0 && finalValue < target)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[2].AngleLowLimit = (uint)finalValue;
                                // The uint cast drops any fraction. The low limit is stored in
                                // both the step list and the config entry at index 2.
                                Config.ConfigsArray[2].AngleLowLimit = (uint)finalValue;
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_angle_low_limit));
                        }
                    }
                    else
                    {
                        // In single-step form the low limit must stay below both the current high
                        // limit and the ANGLE_HIGH_LIMIT default. No lower bound is checked.
                        if (finalValue < updatedHighLimit && finalValue < MileLia.BusinessLogic.ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[2].AngleLowLimit = (uint)finalValue;
                                Config.ConfigsArray[2].AngleLowLimit = (uint)finalValue;
                            }
                            isValid = true;
                        }
                        else
                        {
                            // Failing the single-step bounds shows the low-limit-value message
                            // rather than the target-based one.
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_angle_low_limit_value));
                        }
                    }
                }
                else
                {
                    // On this path the high limit is read from the top-level field, because
                    // Cur_Step selects the entry.
                    float updatedHighLimit = (float)Config.Angle_High_Limit;
                    if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                    {
                        float target = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                        // For later steps, the value must be from 0 up to strictly below that
                        // step's target.
                        if (finalValue >= 0 && finalValue < target)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].AngleLowLimit = (uint)finalValue;
                                Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit = (uint)finalValue;
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_angle_low_limit));
                        }
                    }
                    else
                    {
                        // Step 1 is bounded by the top-level high limit and the ANGLE_HIGH_LIMIT
                        // default. There is no lower bound.
                        if (finalValue < updatedHighLimit && finalValue < MileLia.BusinessLogic.ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[0].AngleLowLimit = (uint)finalValue;
                                Config.AngleLowLimit = (uint)finalValue;
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_angle_low_limit_value));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        private bool ValidateAndUpdateTorqueAngle_AngleHighLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    float target = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                    // The low limit of the current step is read so the new high limit can be
                    // required to exceed it strictly.
                    float updatedLowLimit = (float)Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit;
                    // For later steps the high limit may reach 110% of the maximum target angle
                    // and must exceed the low limit. For step 1 the fixed ceiling of 32000 applies
                    // instead.
                    if (finalValue >= 1 && finalValue <= Util.GetPercentVal(MileLia.BusinessLogic.ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE, 110f) && finalValue > updatedLowLimit)
                    {
                        if (IsUpdate)
                        {
                            // The uint cast drops any fraction before storing.
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Angle_High_Limit = (uint)finalValue;
                            Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit = (uint)finalValue;
                        }
                        isValid = true;
                    }
                    else
                    {
                        // Any failure, such as a value not above the low limit, shows the
                        // angle-high-limit message.
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_angle_high_limit));
                    }
                }
                else
                {
                    float updatedLowLimit = (float)Config.AngleLowLimit;
                    // Step 1 accepts 1 to 32000 and needs a value strictly above its low limit.
                    // Example: a low limit of 90 accepts 91 to 32000.
                    if (finalValue >= 1 && finalValue <= 32000 && finalValue > updatedLowLimit)
                    {
                        if (IsUpdate)
                        {
                            HomeToolSettingsFragment.stepsData[0].Angle_High_Limit = (uint)finalValue;
                            Config.Angle_High_Limit = (uint)finalValue;
                        }
                        isValid = true;
                    }
                    else
                    {
                        // Step 1 failures show a different message resource from the multi-step
                        // one.
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_angle_high_limit_line));
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        /// <summary>
        /// This applies the same derivation as ValidateAndUpdateTargetAngle: a target from 1 up to
        /// the maximum, with limits set to plus and minus 10% and truncated. Unlike that method, it
        /// does not check the text for a decimal point.
        /// </summary>
        private bool ValidateAndUpdateTorqueAngle_AngleTarget(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    float value = finalValue;
                    float anglelowlimit = Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit;
                    float anglehighlimit = Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit;
                    if (value >= 1 && value <= MileLia.BusinessLogic.ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE)
                    {
                        if (IsUpdate)
                        {
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Target = value;
                            // The target is written before the limits are derived, and both stores
                            // receive the same values.
                            Config.ConfigsArray[Config.Cur_Step - 2].Target = value;
                            float anglelowlimit4Target = value - Util.GetPercentVal(value, 10);
                            float anglehighlimit4Target = value + Util.GetPercentVal(value, 10);
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].AngleLowLimit = (uint)anglelowlimit4Target;
                            HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Angle_High_Limit = (uint)anglehighlimit4Target;
                            Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit = (uint)anglelowlimit4Target;
                            Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit = (uint)anglehighlimit4Target;
                        }
                        isValid = true;
                    }
                    else
                    {
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_target_angle));
                    }
                }
                else
                {
                    float value = finalValue;
                    float anglelowlimit = Config.AngleLowLimit;
                    float anglehighlimit = Config.Angle_High_Limit;
                    if (value >= 1 && value <= MileLia.BusinessLogic.ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE)
                    {
                        if (IsUpdate)
                        {
                            // Step 1 writes Config before stepsData[0]. Both end with the same
                            // target and limits.
                            Config.Target = value;
                            float anglelowlimit4Target = value - Util.GetPercentVal(value, 10);
                            float anglehighlimit4Target = value + Util.GetPercentVal(value, 10);
                            Config.AngleLowLimit = (uint)anglelowlimit4Target;
                            Config.Angle_High_Limit = (uint)anglehighlimit4Target;
                            HomeToolSettingsFragment.stepsData[0].AngleLowLimit = (uint)anglelowlimit4Target;
                            HomeToolSettingsFragment.stepsData[0].Angle_High_Limit = (uint)anglehighlimit4Target;
                            HomeToolSettingsFragment.stepsData[0].Target = value;
                        }
                        isValid = true;
                    }
                    else
                    {
                        // Targets outside 1 up to the maximum show the target-angle message.
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_target_angle));
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        private bool ValidateAndUpdateAngleHighLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                // As with the target angle, a decimal point makes this return false without
                // showing a dialog.
                if (!EdtValue.Text.Contains("."))
                {
                    if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                    {
                        float target = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                        // The comparison uses the truncated int, while the stored value below is
                        // cast from the float. Both drop the same fraction because the dot check
                        // above refuses decimals.
                        int value = (int)finalValue;
                        // The high limit may not be below the target. Its ceiling is 110% of the
                        // maximum target angle. Each branch compares against its own step's target.
                        if (value >= target && value <= Util.GetPercentVal(MileLia.BusinessLogic.ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE, 110f))
                        {
                            if (IsUpdate)
                            {
                                // The accepted high limit is stored for the current step in both
                                // the step list and the config entry.
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Angle_High_Limit = (uint)finalValue;
                                Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit = (uint)finalValue;
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_angle_high_limit_line_percent));
                        }
                    }
                    else
                    {
                        // Step 1 compares with the top-level target and the same 110% ceiling.
                        float target = Config.Target;
                        int value = (int)finalValue;
                        // Example, with a target of 100: the accepted range runs from 100 up to
                        // 110% of the ANGLE_STEP_MAX_TARGET_ANGLE default.
                        if (value >= target && value <= Util.GetPercentVal(MileLia.BusinessLogic.ToolTighteningStrategyDefaults.ANGLE_STEP_MAX_TARGET_ANGLE, 110f))
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[0].Angle_High_Limit = (uint)finalValue;
                                Config.Angle_High_Limit = (uint)finalValue;
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_angle_high_limit_line_percent));
                        }
                    }
                }
                else
                {
                    // A decimal point returns false with no dialog, so nothing is sent and no
                    // message appears.
                    isValid = false;
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        private bool ValidateAndUpdateAngleLowLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                // Text containing a dot is refused without a dialog, as for the other angle
                // fields.
                if (!EdtValue.Text.Contains("."))
                {
                    if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                    {
                        // Later steps read the target and high limit from the current ConfigsArray
                        // entry.
                        float target = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                        // The angle low limit must be between 0 and the target, and strictly below
                        // the high limit.
                        if (finalValue >= 0 && finalValue <= target && finalValue < (float)Config.ConfigsArray[Config.Cur_Step - 2].Angle_High_Limit)
                        {
                            if (IsUpdate)
                            {
                                // Both stores receive the limit as uint.
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].AngleLowLimit = (uint)finalValue;
                                Config.ConfigsArray[Config.Cur_Step - 2].AngleLowLimit = (uint)finalValue;
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_angle_low_limit_value_not_in_range));
                        }
                    }
                    else
                    {
                        float target = Config.Target;
                        // Example: a target of 100 with a high limit of 110 accepts 0 to 100. A
                        // value equal to the high limit is refused.
                        if (finalValue >= 0 && finalValue <= target && finalValue < (float)Config.Angle_High_Limit)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[0].AngleLowLimit = (uint)finalValue;
                                Config.AngleLowLimit = (uint)finalValue;
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_angle_low_limit_value_not_in_range));
                        }
                    }
                }
                else
                {
                    // As in the other angle validators, a dot fails silently.
                    isValid = false;
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        /// <summary>
        /// This is the free-speed rule for the torque-angle strategy. It requires only the 10% to
        /// 110% band and does not compare the free speed with the current shift-down speed.
        /// </summary>
        private bool ValidateAndUpdateTorqueAngleFreeSpeed(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                // Step 1 is handled by the first branch below. Later steps use the second branch,
                // which reads and writes ConfigsArray[Cur_Step - 2].
                if (Config != null)
                {
                    // When ToolInfo is null the maximum stays 0, but the ToolMaxTorque read below
                    // then throws, and the catch returns isValid unchanged.
                    float maxMotorSpeedInRPM = 0;
                    if (QxToolManager.GetInstance().ToolInfo != null)
                        maxMotorSpeedInRPM = Util.ToolOutputSpeedInRPM(QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                    // Step 1, or a configuration without step entries, uses the top-level fields.
                    if (Config.ConfigsArray == null || Config.Cur_Step <= 1)
                    {
                        float shiftDownSpeed = (QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200) ? Config.ShiftDownSpeedInFloat : Config.ShiftDownSpeedInRPM;
                        // Example, reading GetPercentVal(x, p) as p percent of x: with a 1000 rpm
                        // maximum, 100 to 1100 is accepted. 800 sets the shift-down speed to 800,
                        // and 1050 caps it at 1000.
                        if (finalValue >= Util.GetPercentVal(maxMotorSpeedInRPM, 10) && finalValue <= Util.GetPercentVal(maxMotorSpeedInRPM, 110))
                        {
                            if (finalValue <= Util.GetPercentVal(maxMotorSpeedInRPM, 100))
                            {
                                shiftDownSpeed = finalValue;
                            }
                            else
                            {
                                shiftDownSpeed = Util.GetPercentVal(maxMotorSpeedInRPM, 100);
                            }
                            if (IsUpdate)
                            {
                                // The write is skipped when the value is between 100% and 110% of
                                // the maximum, although the value still counts as valid.
                                if (finalValue <= Util.GetPercentVal(maxMotorSpeedInRPM, 100))
                                {
                                    if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                                    {
                                        // Step 1 stores the same free speed and shift-down pair in
                                        // the fragment's first entry and on Config.
                                        HomeToolSettingsFragment.stepsData[0].FreeSpeedInFloat = (float)finalValue;
                                        HomeToolSettingsFragment.stepsData[0].ShiftDownSpeedInFloat = shiftDownSpeed;
                                        Config.FreeSpeedInFloat = (float)finalValue;
                                        Config.ShiftDownSpeedInFloat = shiftDownSpeed;
                                    }
                                    else
                                    {
                                        HomeToolSettingsFragment.stepsData[0].FreeSpeedInRPM = (int)finalValue;
                                        HomeToolSettingsFragment.stepsData[0].ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                                        Config.FreeSpeedInRPM = (int)finalValue;
                                        Config.ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                                    }
                                }
                            }
                            isValid = true;
                        }
                        else
                        {
                            // Out-of-band values show the free-speed-to-shift-speed message.
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_free_speed_to_shift_speed));
                        }
                    }
                    else
                    {
                        // For later steps, the current shift-down speed is read from the step's
                        // ConfigsArray entry, following the 200 Nm split.
                        float shiftDownSpeed = (QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200) ? Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInFloat : Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInRPM;
                        if (finalValue >= Util.GetPercentVal(maxMotorSpeedInRPM, 10) && finalValue <= Util.GetPercentVal(maxMotorSpeedInRPM, 110))
                        {
                            if (finalValue <= Util.GetPercentVal(maxMotorSpeedInRPM, 100))
                            {
                                shiftDownSpeed = finalValue;
                            }
                            else
                            {
                                shiftDownSpeed = Util.GetPercentVal(maxMotorSpeedInRPM, 100);
                            }
                            // Unlike the step-1 branch, later steps store the values even above
                            // 100%, with the shift-down speed capped.
                            if (IsUpdate)
                            {
                                if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMaxTorque >= 200)
                                {
                                    // The step list and ConfigsArray receive the same free and
                                    // shift-down speeds.
                                    HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].FreeSpeedInFloat = (float)finalValue;
                                    Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInFloat = (float)finalValue;
                                    HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftDownSpeedInFloat = shiftDownSpeed;
                                    Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInFloat = shiftDownSpeed;
                                }
                                else
                                {
                                    HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].FreeSpeedInRPM = (int)finalValue;
                                    Config.ConfigsArray[Config.Cur_Step - 2].FreeSpeedInRPM = (int)finalValue;
                                    HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                                    Config.ConfigsArray[Config.Cur_Step - 2].ShiftDownSpeedInRPM = (int)shiftDownSpeed;
                                }
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_free_speed_to_shift_speed));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        private bool ValidateAndUpdateTorqueHighLimit(float finalValue, ConfigurationDataUpdate Config, bool IsUpdate, bool isValid)
        {
            try
            {
                if (Config != null && Config.ConfigsArray != null && Config.Cur_Step > 1)
                {
                    float targetTorque = Config.ConfigsArray[Config.Cur_Step - 2].Target;
                    // The typed limit is converted from the display unit to Nm before comparing it
                    // with the stored values.
                    float value = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    float shiftDownPointValue = Config.ConfigsArray[Config.Cur_Step - 2].ShiftdownPoint;
                    float threshold = Config.ConfigsArray[Config.Cur_Step - 2].Threshold;
                    float maxTorqueValue = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    // The torque high limit may go up to 120% of the tool's maximum torque.
                    // Example: a 50 Nm tool allows up to 60.
                    float maxValue = maxTorqueValue + Util.GetPercentVal(maxTorqueValue, 20);
                    float torqueLowLimit = Config.ConfigsArray[Config.Cur_Step - 2].Torque_Low_Limit;
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase) || Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        // For angle and prevailing-torque strategies, the high limit must stay
                        // above the shift-down point, the threshold and the low limit. For the
                        // others, it must exceed the shift-down point and the target.
                        if (value > shiftDownPointValue && value > threshold && value <= maxValue && value > torqueLowLimit)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Torque_High_Limit = value;
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit = value;
                                Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_point_line));
                        }
                    }
                    else
                    {
                        // Torque and other strategies need the value strictly above the target and
                        // the shift-down point and at most 120% of the tool maximum. Example:
                        // target 10, shift-down point 2.5 and a 50 Nm tool accept just above 10 up
                        // to 60.
                        if (value <= maxValue && value > shiftDownPointValue && value > targetTorque)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].Torque_High_Limit = value;
                                HomeToolSettingsFragment.stepsData[Config.Cur_Step - 1].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.ConfigsArray[Config.Cur_Step - 2].Torque_High_Limit = value;
                                Config.ConfigsArray[Config.Cur_Step - 2].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            // Both strategy groups report failure with the same shift-down-point
                            // message.
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_point_line));
                        }
                    }
                }
                else
                {
                    // Step 1 reads its bounds from the top-level fields and applies the same two
                    // strategy rules.
                    float targetTorque = Config.Target;
                    float value = Util.UpdateTorqueParams(finalValue, Util.TorqueDispUnits(TorqueUnit), Util.TorqueUnits.Nm);
                    float shiftDownPointValue = Config.ShiftdownPoint;
                    float threshold = Config.Threshold;
                    float maxTorqueValue = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    float maxValue = maxTorqueValue + Util.GetPercentVal(maxTorqueValue, 20);
                    float torqueLowLimit = Config.Torque_Low_Limit;
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase) || Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE, StringComparison.OrdinalIgnoreCase))
                    {
                        // Example for angle or prevailing torque: shift-down point 2, threshold 5
                        // and low limit 8 on a 50 Nm tool accept just above 8 up to 60.
                        if (value > shiftDownPointValue && value > threshold && value <= maxValue && value > torqueLowLimit)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[0].Torque_High_Limit = value;
                                HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.Torque_High_Limit = value;
                                Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_point_line));
                        }
                    }
                    else
                    {
                        // This is the step-1 form of the target rule: above the target and the
                        // shift-down point, and within 120% of the tool maximum.
                        if (value <= maxValue && value > shiftDownPointValue && value > targetTorque)
                        {
                            if (IsUpdate)
                            {
                                HomeToolSettingsFragment.stepsData[0].Torque_High_Limit = value;
                                HomeToolSettingsFragment.stepsData[0].DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                                Config.Torque_High_Limit = value;
                                Config.DisplayUnit = (int)Util.TorqueDispUnits(TorqueUnit);
                            }
                            isValid = true;
                        }
                        else
                        {
                            ShowValidationDialog(Resources.GetString(Resource.String.str_validate_shift_down_point_line));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return isValid;
            }
            return isValid;
        }

        /// <summary>
        /// The interface requires this member. Connection changes do not affect this screen.
        /// </summary>
        public void OnToolConnected(string message)
        {
            //Not Required for this class.
        }

        public void OnToolDisconnected()
        {
            //Not Required for this class.
        }

        /// <summary>
        /// The controller calls this for replies to the writes sent from here. NotifyUI acts only
        /// on the success and failure texts.
        /// </summary>
        public void OnResponse(string message)
        {
            NotifyUI(message);
        }

        /// <summary>
        /// This and the following empty members are interface requirements for backup, restore and
        /// configuration events that this screen does not use.
        /// </summary>
        public void IsFileExists(bool FileExists)
        {
            //Not Required for this class.
        }

        public void OnBackupCompleted(string message, string filename)
        {
            //Not Required for this class.
        }

        public void OnRestoreCompleted(string message)
        {
            //Not Required for this class.
        }

        public void RestoreValidationsHandler(string message)
        {
            //Not Required for this class.
        }

        public void ValidateWritePermissionsInBackup()
        {
            //Not Required for this class.
        }

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
            //Not Required for this class.
        }

        /// <summary>
        /// Responses arrive through the controller listener, so UI work is posted to the UI thread.
        /// Both success and failure close the screen. Other messages are ignored.
        /// </summary>
        private void NotifyUI(string notifyMsg)
        {
            // Listener callbacks may arrive off the UI thread, so dialog and Finish calls are
            // posted to it.
            RunOnUiThread(() =>
            {
                // Matching is against the resource text in the current locale, ignoring case. A
                // reply with any other wording leaves the screen open until the progress timer
                // fires.
                if (notifyMsg.Equals(Resources.GetString(Resource.String.str_successfull), StringComparison.OrdinalIgnoreCase))
                {
                    // The handler is disposed on success.
                    handler.Dispose();
                    CustomAlertDialog.DismissDialog();
                    // Finishing returns to the previous screen. ReadConfigurationRequest, set
                    // before sending, asks that screen to re-read.
                    Finish();
                }
                else if (notifyMsg.Equals(Resources.GetString(Resource.String.str_message_fail), StringComparison.OrdinalIgnoreCase))
                {
                    // A failure reply closes the screen without showing an error.
                    CustomAlertDialog.DismissDialog();
                    Finish();
                }
            });
        }

        /// <summary>
        /// The passcode dialog reports through this overload. Only the PASS_CODE identifier leads
        /// to checking the passcode.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(passcode);
            }
        }

        private void UpdateConfigDataOnStrategySelected()
        {

        }


        /// <summary>
        /// When the passcode is accepted, the pending action is redone. Wireless settings return
        /// early through their own senders. Everything else is stored with IsUpdate true and sent
        /// as a tool configuration.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            // The manager decides whether the typed passcode grants write access. A failure drops
            // to the error branch below.
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                if (controller != null)
                {
                    // Wireless settings re-enter their own senders, which re-read the field and
                    // now pass the permission check.
                    if (param.Equals(PARAM_PAN_ID))
                    {
                        SendPanID();
                        return;
                    }
                    else if (param.Equals(PARAM_SlEEP_TIMEOUT))
                    {
                        SendSleepTimeOutValue();
                        return;
                    }
                    else if (param.Equals(PARAM_HEADLIGHT_TIMEOUT))
                    {
                        SendHeadLightTimeoutValue();
                        return;
                    }
                    else if (param.Equals(PARAM_EOR_BUFFERCOUNT))
                    {
                        SendEORBufferCountValue();
                        return;
                    }
                    // With a null UpdateConfig, the passcode is accepted but nothing is stored or
                    // sent.
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        // The value was checked in GoEditorAction before the passcode dialog
                        // opened, so this call only performs the writes.
                        ValidateConfigData(true);
                        ShowProgressDialog();
                        if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
                        {
                            // Pending strategy edits are merged after the writes, as on the direct
                            // send path.
                            QxToolManager.GetInstance().UpdateConfigValues(QxToolManager.GetInstance().UpdateConfig, QxToolManager.GetInstance().TempUpdateConfig);
                        }
                        // This path sets isDataSent but not ReadConfigurationRequest, unlike
                        // SetConfigurationToQxTool.
                        isDataSent = true;
                        controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, param, QxToolManager.GetInstance().UpdateConfig);
                    }
                }
            }
            else
            {
                // After a wrong passcode the number pad comes back so the user can try again from
                // the error dialog.
                mKeyboardView.Visibility = ViewStates.Visible;
                // The validation dialog also restores the original value and arms the
                // clear-on-first-key behaviour.
                ShowValidationDialog(Resources.GetString(Resource.String.str_validate_password));
            }
        }

        /// <summary>
        /// The progress dialog closes itself, and with it the screen, after 3000 ms whether or not
        /// the tool has replied. NotifyUI may close it sooner.
        /// </summary>
        private void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            // The progress dialog uses the RESTORE_IN_PROGRESS identifier. Because it is dismissed
            // first, only one alert is open.
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.str_error), Resources.GetString(Resource.String.str_validate_edit_tool_progress), false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
            // The runnable is posted on the handler created in OnCreate, so ShowProgressDialog
            // must not run before OnCreate sets it.
            handler.PostDelayed(new Java.Lang.Runnable(() =>
            {
                CustomAlertDialog.DismissDialog();
                // The screen closes at the timeout even when no reply arrived, so a slow reply
                // does not reach NotifyUI on this screen.
                Finish();
            }), 3000);
        }

        /// <summary>
        /// Cancelling a dialog brings the number pad back. The field keeps its text.
        /// </summary>
        public void OnCancel()
        {
            mKeyboardView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// A validation error needs no action on OK. The keyboard-download choice opens the store
        /// page for it.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            // Only the two identifiers below are handled. Other dialogs need no follow-up on OK.
            switch (dialogEnum)
            {
                case AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG:
                    break;
                case AlertDialogIdentifiers.DOWNLOAD_KEYBOARD:
                    // The fixed store URI names a keyboard app listing on the public app store.
                    var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.google.android.inputmethod.latin");
                    var intent = new Intent(Intent.ActionView, uri);
                    // The store link opens in whatever app handles ACTION_VIEW for it, and the
                    // dialog is then dismissed.
                    StartActivity(intent);
                    CustomAlertDialog.DismissDialog();
                    break;
            }
        }

        public void OnSaveConfigurationCompleted(string message, string filename)
        {
            //Not Required for this class.
        }

        public void OnLoadConfiguration(string message)
        {
            //Not Required for this class.
        }

        public void OnSaveToolCycleLogs(string message)
        {
            //Not Required for this class.
        }

        public void ToolInfo(System.Collections.Generic.List<ToolInformation> toolInfo)
        {
            //Not Required for this class.
        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {
            //Not Required for this class.
        }

        #region Keyboard function

        /// <summary>
        /// This shows and enables the custom pad, then hides any system keyboard attached to the
        /// window.
        /// </summary>
        private void OpenKeyboard()
        {
            mKeyboardView.Visibility = ViewStates.Visible;
            mKeyboardView.Enabled = true;
            // Hiding needs a window token, so the call is skipped while the decor view has no
            // root.
            if (this.Window.DecorView.RootView != null)
            {
                ((InputMethodManager)GetSystemService(InputMethodService)).HideSoftInputFromWindow(this.Window.DecorView.RootView.WindowToken, HideSoftInputFlags.None);
            }

        }

        public void OnKey([GeneratedEnum] Keycode primaryCode, [GeneratedEnum] Keycode[] keyCodes)
        {
            // Both the down time and the event time use the current wall-clock milliseconds, since
            // the event is synthetic.
            var eventTime = Java.Lang.JavaSystem.CurrentTimeMillis();
            // The custom KeyboardView only reports key codes. A synthetic key-down event is built
            // here so the focused EditText receives the key through DispatchKeyEvent as if it were
            // typed.
            KeyEvent key = new KeyEvent(eventTime, eventTime, KeyEventActions.Down, primaryCode, 0, 0, 0, 0, KeyEventFlags.SoftKeyboard | KeyEventFlags.KeepTouchMode);
            // Enter is the only submit path. Wireless settings (PAN Id, sleep, headlight, EOR
            // buffer) are written by their own senders. Every other parameter goes through
            // GoEditorAction and the tightening configuration.
            if (key.KeyCode == Keycode.Enter)
            {
                // With no parameter name, Enter does nothing and no dialog appears.
                if (param != null)
                {
                    // This pre-check runs before every sender. It keeps empty or non-numeric text
                    // away from the parsers, which would throw on it.
                    if (!string.IsNullOrEmpty(EdtValue.Text.ToString()) && Util.ValidateNumber(EdtValue.Text.ToString()))
                    {
                        // The comparisons here are exact. A differently cased parameter name falls
                        // through to GoEditorAction.
                        if (param.Equals(PARAM_PAN_ID))
                        {
                            SendPanID();
                        }
                        else if (param.Equals(PARAM_SlEEP_TIMEOUT))
                        {
                            SendSleepTimeOutValue();
                        }
                        else if (param.Equals(PARAM_HEADLIGHT_TIMEOUT))
                        {
                            SendHeadLightTimeoutValue();
                        }
                        else if (param.Equals(PARAM_EOR_BUFFERCOUNT))
                        {
                            SendEORBufferCountValue();
                        }
                        else
                        {
                            GoEditorAction();
                        }
                    }
                    else
                    {
                        // Enter on an empty or non-numeric field shows the empty-parameter message
                        // and restores the original value.
                        ShowValidationDialog(Resources.GetString(Resource.String.str_validate_empty_parameter));
                    }
                }
            }
            else
            {
                // The prefilled value is cleared on the first typed key, so typing replaces it
                // instead of appending. isTextPreexists is set back to true after each validation
                // dialog, so the next key starts a fresh value again.
                if (isTextPreexists)
                {
                    EdtValue.SetText("", TextView.BufferType.Editable);
                    isTextPreexists = false;
                }
                // The activity passes the synthetic key to the focused view, the value field
                // focused in CheckKeyboard. Only a down event is sent.
                this.DispatchKeyEvent(key);
            }
        }

        /// <summary>
        /// Only OnKey does work. The press, release, text and swipe callbacks are required by the
        /// keyboard listener interface and do nothing.
        /// </summary>
        public void OnPress([GeneratedEnum] Keycode primaryCode)
        { }

        public void OnRelease([GeneratedEnum] Keycode primaryCode)
        { }

        public void OnText(Java.Lang.ICharSequence text)
        { }

        public void SwipeDown()
        { }

        public void SwipeLeft()
        { }

        public void SwipeRight()
        { }

        public void SwipeUp()
        { }

        #endregion
    }
}
