/*
 * Collects a measured calibration reading through an on-screen custom KeyboardView, keeping the
 * system soft keyboard hidden, and checks the reading against the tool reading passed in the
 * Intent. OnCreate and InitComp build and show the keyboard, and OnResume limits the field to
 * digits and the locale's decimal separator. Each key press arrives in OnKey, which replays it
 * into the focused field or, on Enter, validates the value. An accepted reading goes into the
 * static lists and fields of MeasuredCalibrationFragment and closes the activity.
 * EnterMeasuredReadings must set _ListData before Enter is accepted, because that model is what
 * gets inserted.
 */
using System;
using System.Globalization;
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
using Java.Lang;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "EnterMeasuredReadingsActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Locale, WindowSoftInputMode = SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class EnterMeasuredReadingsActivity : BaseActivity, IAlertDialogListener, IEORListener, View.IOnFocusChangeListener, KeyboardView.IOnKeyboardActionListener
    {
        private Keyboard customKeyboard;
        KeyboardView mKeyboardView;
        /// <summary>
        /// Set true only when Enter accepts a valid reading; OnCreate, OnStart, Up navigation and
        /// failed validation reset it to false.
        /// </summary>
        public static bool isMeasuredReadingRecorded = false;
        TextView tvToolReadings;
        public static bool TextWatcherIsEnabled = false;
        EditText edtValue;
        /// <summary>
        /// Model supplied through EnterMeasuredReadings; an accepted Enter inserts it into
        /// MeasuredCalibrationFragment.toolCalibrationModels.
        /// </summary>
        public static ToolCalibrationModel _ListData;

        public static bool isEORDataNeeded = true;
        /// <summary>
        /// While true, the next non-Enter key clears the field before it is dispatched, so the
        /// first key typed replaces the existing text instead of appending to it.
        /// </summary>
        bool isTextPreexists = true;

        #region Life Cycle Methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.str_calibration));
            ShowBackButton();
            InitComp();

            // InputTypes.Null stops the system input method from attaching to the field, so
            // characters come only from the custom KeyboardView through OnKey.
            edtValue.InputType = InputTypes.Null;
            isMeasuredReadingRecorded = false;

            //show keyboards.
            //disable default onscreen keyboard.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                isTextPreexists = true;
                edtValue.SetFocusable(ViewFocusability.Focusable); // call firstly
            }
            else
            {
                edtValue.Focusable = true;
            }

            mKeyboardView.PreviewEnabled = false;

            isTextPreexists = true;
            edtValue.AddTextChangedListener(new CalibrationEditText(edtValue));


            edtValue.OnFocusChangeListener = this;
            edtValue.ShowSoftInputOnFocus = false;
        }

        protected override void OnStart()
        {
            base.OnStart();
            isMeasuredReadingRecorded = false;
            // Cleared on start and set true again only when the activity finishes through Up
            // navigation or an accepted Enter.
            isEORDataNeeded = false;
        }
        public override void OnBackPressed()
        {
            base.OnBackPressed();
      
        }
        #endregion

        #region Methods

        private void InitComp()
        {
            customKeyboard = new Keyboard(this, Resource.Xml.Keyboard);
            mKeyboardView = FindViewById<KeyboardView>(Resource.Id.keyboardview);
            edtValue = FindViewById<EditText>(Resource.Id.edtValue);
            tvToolReadings = FindViewById<TextView>(Resource.Id.tvtoolReading);
            // Falls back to 0 when the extra is absent; ValidateToolMeasuredReading reads the same
            // extra again to derive its bounds.
            double toolReading = Intent.GetDoubleExtra("ToolReading", 0);

            tvToolReadings.Text = GetString(Resource.String.str_tool_readings) + System.Convert.ToString(toolReading);
            mKeyboardView.Keyboard = customKeyboard;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                edtValue.FocusedByDefault = true;
            mKeyboardView.OnKeyboardActionListener = this;
            // Shows the custom keyboard and hides any system keyboard the window may already have
            // open.
            OpenKeyboard();
        }

        void OpenKeyboard()
        {
            mKeyboardView.Visibility = ViewStates.Visible;
            mKeyboardView.Enabled = true;

            if (this.Window.DecorView.RootView != null)
            {
                InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Handle item selection
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                isMeasuredReadingRecorded = false;
                isEORDataNeeded = true;

                //Remove Last Tool Reading from Adapter If Added
                if (MeasuredCalibrationFragment.toolCalibrationModels.Count > 1 && MeasuredCalibrationFragment.toolCalibrationModels[MeasuredCalibrationFragment.toolCalibrationModels.Count - 1].ToolReading != 0)
                    MeasuredCalibrationFragment.toolCalibrationModels.RemoveAt(MeasuredCalibrationFragment.toolCalibrationModels.Count - 1);

                Finish();

            }
            // Returns true for every menu item, so items other than Home are consumed without any
            // action.
            return true;
        }
        public bool OnTouch(View v, MotionEvent e)
        {
            if (v.Id == Resource.Id.edtValue)
            {
                EditText edittext = v as EditText;
                // The input type is nulled only for the duration of the native touch handling, so
                // the cursor moves without the system keyboard opening, and it is then restored.
                InputTypes inTyp = edittext.InputType; // Backup the input type
                edittext.InputType = InputTypes.Null; // Disable standard keyboard
                edittext.OnTouchEvent(e); // Call native handler
                edittext.InputType = inTyp; // Restore input 

            }
            return true;
        }
        #endregion

        public void NotifyEOR(EORModel eorData)
        {
        }

        public void OnFocusChange(View v, bool hasFocus)
        {
            if (v.Id == Resource.Id.edtValue)
            {
                if (hasFocus)
                {
                    // hide virtual keyboard
                    InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    // Focus alone can bring up the input method, so it is hidden again whenever
                    // the field gains focus.
                    imm.HideSoftInputFromWindow(edtValue.WindowToken, HideSoftInputFlags.ImplicitOnly);
                }

            }
        }
        protected override void OnResume()
        {
            base.OnResume();
            CheckKeyboard();
        }

        private void CheckKeyboard()
        {
            var _Pref = MileLiaApplication.GetPreferences(this);

            // Builds the culture from the language of the resource configuration. For a language
            // whose decimal separator is a comma, the allowed characters become "0123456789,".
            var defaultLocale = new CultureInfo(Resources.Configuration.Locale.Language, false);
            string decimalSeperator = defaultLocale.NumberFormat.NumberDecimalSeparator;
            edtValue.KeyListener = DigitsKeyListener.GetInstance("0123456789" + decimalSeperator);

            // Requesting focus runs OnFocusChange, which hides the system keyboard again.
            edtValue.RequestFocus();
        }

        public void OnKey([GeneratedEnum] Keycode primaryCode, [GeneratedEnum] Keycode[] keyCodes)
        {
            long eventTime = JavaSystem.CurrentTimeMillis();
            // Turns the custom key code into a key-down event flagged as coming from a soft
            // keyboard, so that dispatching it to the window types into the focused field.
            KeyEvent zeroDotEvent = new KeyEvent(eventTime, eventTime, KeyEventActions.Down, primaryCode, 0, 0, 0, 0, Android.Views.KeyEventFlags.SoftKeyboard | Android.Views.KeyEventFlags.KeepTouchMode);

            if (zeroDotEvent.KeyCode == Keycode.Enter)
            {

                if (ValidateToolMeasuredReading())
                {
                    MeasuredCalibrationFragment.measuredReading = float.Parse(edtValue.Text);
                    // Inserting at Count - 1 puts the model just before the current last element.
                    // For a list of three items it lands at index 2, and the former last item
                    // stays last.
                    MeasuredCalibrationFragment.toolCalibrationModels.Insert(MeasuredCalibrationFragment.toolCalibrationModels.Count - 1, _ListData);
                    isMeasuredReadingRecorded = true;
                    isEORDataNeeded = true;
                    Finish();
                }
                else
                {
                    isMeasuredReadingRecorded = false;
                    // Non-numeric or out-of-range text keeps the activity open and shows the
                    // invalid-values warning.
                    CustomAlertDialog.ShowDialog(this, GetString(Resource.String.str_alert), GetString(Resource.String.str_enter_valid_values), false, false, true, this, AlertDialogIdentifiers.WARNING_MESSAGE);
                }
                return;
            }

            if (isTextPreexists)
            {
                edtValue.SetText("", TextView.BufferType.Editable);
                isTextPreexists = false;
            }
            // Every key other than Enter, including digits, the separator and editing keys, is
            // forwarded as a normal key event.
            this.DispatchKeyEvent(zeroDotEvent);
        }

        public static void EnterMeasuredReadings(ToolCalibrationModel listData)
        {
            _ListData = listData;
        }

        private bool ValidateToolMeasuredReading()
        {
            double toolReading = Intent.GetDoubleExtra("ToolReading", 0);

            // The accepted band is the tool reading plus or minus 20 percent, inclusive. A tool
            // reading of 50 gives bounds of 40 and 60, so 60 passes and 61 fails.
            double upperTolerance = (toolReading * 0.2) + toolReading;
            double lowerTolerance = toolReading - (toolReading * 0.2);

            if (!string.IsNullOrEmpty(edtValue.Text))
            {
                // Text that cannot be parsed as a float fails validation without a dialog here;
                // OnKey shows the warning instead.
                if (!float.TryParse(edtValue.Text, out float parsedReading))
                    return false;
                double measuredReading = parsedReading;

                if (measuredReading >= lowerTolerance && measuredReading <= upperTolerance)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Empty text gets its own prompt asking for a measured reading before the method
                // returns false.
                CustomAlertDialog.ShowDialog(this, GetString(Resource.String.str_alert), GetString(Resource.String.str_enter_measured_reading), false, false, true, this, AlertDialogIdentifiers.DISPLAYUPDATED);
                return false;
            }
        }

        /// <summary>
        /// The remaining keyboard listener callbacks are intentionally empty; only OnKey acts on
        /// input.
        /// </summary>
        public void OnPress([GeneratedEnum] Keycode primaryCode)
        {

        }

        public void OnRelease([GeneratedEnum] Keycode primaryCode)
        {

        }

        public void OnText(ICharSequence text)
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

        protected override int LayoutResource
        {
            get
            {
                // The layout must contain the edtValue, keyboardview and tvtoolReading views that
                // InitComp looks up.
                return Resource.Layout.custom_keyboard_edittext;
            }
        }
    }
}
