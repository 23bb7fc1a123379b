using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.InputMethodServices;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Tool calibration (Diagnostics): tab 0 edits the user TR and angle scale constant by hand on
    /// the screen's own number pad, tab 1 records calibration cycles from the tool's end-of-run
    /// results. Page 40 is read back after each write and refreshes the current TR.
    /// </summary>
    [Activity(Label = "ToolCalibrationActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ToolCalibrationActivity : ToolScreenActivity, KeyboardView.IOnKeyboardActionListener
    {
        /// <summary>
        /// Set by ManualCalibrationFragment when a value field is touched: the next key replaces
        /// the field's text instead of appending to it.
        /// </summary>
        public static bool isTextPreexists;
        KeyboardView mKeyboardView;
        ManualCalibrationFragment manualFragment;
        MeasuredCalibrationFragment measuredFragment;

        protected override int LayoutResource => Resource.Layout.ToolCalibrationLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            InitToolScreen(Resource.String.str_calibration);
            Listen();

            mKeyboardView = FindViewById<KeyboardView>(Resource.Id.keyboardview);
            mKeyboardView.Keyboard = new Keyboard(this, Resource.Xml.Keyboard);
            mKeyboardView.OnKeyboardActionListener = this;
            mKeyboardView.PreviewEnabled = false;

            // Tab order: 0 manual, 1 measured.
            ViewPager viewpager = FindViewById<ViewPager>(Resource.Id.viewpager);
            ToolCalibrationAdapter adapter = new ToolCalibrationAdapter(SupportFragmentManager);
            manualFragment = new ManualCalibrationFragment(this);
            measuredFragment = new MeasuredCalibrationFragment();
            adapter.AddFragment(manualFragment, GetString(Resource.String.txtMANUAL));
            adapter.AddFragment(measuredFragment, GetString(Resource.String.txtMEASURED));
            viewpager.Adapter = adapter;
            FindViewById<TabLayout>(Resource.Id.tabs).SetupWithViewPager(viewpager);
        }

        public void OpenKeyboard()
        {
            mKeyboardView.Visibility = ViewStates.Visible;
            mKeyboardView.Enabled = true;
            ((InputMethodManager)GetSystemService(InputMethodService)).HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
        }

        public void HideKeyBoard()
        {
            mKeyboardView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Enter sends the focused value to the tool. Any other key goes to the focused field as a
        /// key event; the first key after a touch clears the field first.
        /// </summary>
        public void OnKey([GeneratedEnum] Keycode primaryCode, [GeneratedEnum] Keycode[] keyCodes)
        {
            if (primaryCode == Keycode.Enter)
            {
                HideKeyBoard();
                manualFragment.SendUserValueToTool();
                return;
            }
            if (isTextPreexists && QxToolManager.GetInstance().ToolInfo != null)
            {
                manualFragment.ClearTextView();
            }
            isTextPreexists = false;
            long eventTime = JavaSystem.CurrentTimeMillis();
            DispatchKeyEvent(new KeyEvent(eventTime, eventTime, KeyEventActions.Down, primaryCode, 0, 0, 0, 0, KeyEventFlags.SoftKeyboard | KeyEventFlags.KeepTouchMode));
        }

        /// <summary>
        /// Each end of run shows the result footer for 4 s. While measured calibration is
        /// recording, and no reading is being entered, the cycle's torque also becomes the next
        /// tool reading with its limits.
        /// </summary>
        public override void NotifyEOR(EORModel eorData)
        {
            RunOnUiThread(() =>
            {
                ShowEORFooter(eorData);
                if (MeasuredCalibrationFragment.StartReading && EnterMeasuredReadingsActivity.isEORDataNeeded)
                {
                    measuredFragment.GetUpdatedData(new ToolCalibrationModel
                    {
                        ToolReading = System.Math.Round(eorData.EOR_Peak_Torque, 2),
                        IsReadingAvailable = true,
                        HighTorqueValue = eorData.EOR_Torque_High_Lim,
                        LowTorqueValue = eorData.EOR_Torque_Low_Lim
                    });
                }
            });
        }

        /// <summary>
        /// Tool information arrives after each read-back of page 40; the measured tab shows the
        /// tool's current TR.
        /// </summary>
        public override void ToolInfo(List<ToolInformation> toolInfo)
        {
            RunOnUiThread(() =>
            {
                if (measuredFragment.View != null && QxToolManager.GetInstance().ToolInfo != null)
                {
                    measuredFragment.UpdateCurrentTr();
                }
            });
        }

        public override void OnToolDisconnected()
        {
            Finish();
        }

        public void OnPress([GeneratedEnum] Keycode primaryCode) { }
        public void OnRelease([GeneratedEnum] Keycode primaryCode) { }
        public void OnText(ICharSequence text) { }
        public void SwipeDown() { }
        public void SwipeLeft() { }
        public void SwipeRight() { }
        public void SwipeUp() { }
    }
}
