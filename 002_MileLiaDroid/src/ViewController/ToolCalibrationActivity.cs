using System;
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
using Android.Widget;
using Java.Lang;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using static MileLia.Utilities.Util;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Tool calibration (Diagnostics): tab 0 edits the user TR and angle scale constant by hand on
    /// the screen's own number pad, tab 1 records calibration cycles from the tool's end-of-run
    /// results. Page 40 is read back after each write and refreshes the current TR.
    /// </summary>
    [Activity(Label = "ToolCalibrationActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ToolCalibrationActivity : BaseActivity, IResponseListener, IEORListener, KeyboardView.IOnKeyboardActionListener
    {
        /// <summary>
        /// Set by ManualCalibrationFragment when a value field is touched: the next key replaces
        /// the field's text instead of appending to it.
        /// </summary>
        public static bool isTextPreexists;
        static QxController controller;
        Handler handler;
        KeyboardView mKeyboardView;
        ManualCalibrationFragment manualFragment;
        MeasuredCalibrationFragment measuredFragment;
        LinearLayout FooterLayout;
        RelativeLayout EORFooterLayout;
        TextView TxtEORTorqueLimit, TxtEORAngleLimit, TxtGangCount;
        ImageView CycleStatusImage;

        protected override int LayoutResource => Resource.Layout.ToolCalibrationLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(GetString(Resource.String.str_calibration));
            ShowBackButton();
            if (Constants.SerialPort != null)
            {
                controller = QxController.GetInstance(this, Constants.SerialPort);
                controller.SetListener(this);
                controller.NotifyEOR(this);
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(GetString(Resource.String.strConnectedToTool));
                }
            }
            else
            {
                SetBottomBarNotifications(GetString(Resource.String.PleaseConnectTool));
            }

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

            FooterLayout = FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.EORFooterLayout);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.TxtEORTorqueLimit);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.TxtEORAngleLimit);
            TxtGangCount = FindViewById<TextView>(Resource.Id.TxtGangCount);
            CycleStatusImage = FindViewById<ImageView>(Resource.Id.EORCycleStatusImage);
            FindViewById<ImageView>(Resource.Id.EORCloseImage).Click += (s, e) => HideEORFooter();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // EnterMeasuredReadingsActivity and other screens take the listeners while in front.
            if (controller != null)
            {
                controller.SetListener(this);
                controller.NotifyEOR(this);
            }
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
        public void NotifyEOR(EORModel eorData)
        {
            RunOnUiThread(() =>
            {
                FooterLayout.Visibility = ViewStates.Gone;
                EORFooterLayout.Visibility = ViewStates.Visible;
                TorqueUnits unit = TorqueDispUnits(Utility.GetSelectedTorqueUnits());
                TxtEORTorqueLimit.Text = MathF.Round(UpdateTorqueParams(eorData.EOR_Peak_Torque, TorqueUnits.Nm, unit), 2) + " " + UpdateUnit(unit.ToString());
                TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
                TxtGangCount.Text = eorData.CL_Total_GangCount != 0 ? eorData.CL_Gang_Count + "/" + eorData.CL_Total_GangCount : string.Empty;
                CycleStatusImage.SetImageResource(Utility.ValidateEORFaultCodes(eorData) ? Resource.Drawable.Failed : Resource.Drawable.tick);
                handler.PostDelayed(HideEORFooter, 4000);

                if (MeasuredCalibrationFragment.StartReading && EnterMeasuredReadingsActivity.isEORDataNeeded)
                {
                    measuredFragment.GetUpdatedData(new ToolCalibrationModel
                    {
                        ToolReading = eorData.EOR_Peak_Torque,
                        IsReadingAvailable = true,
                        HighTorqueValue = eorData.EOR_Torque_High_Lim,
                        LowTorqueValue = eorData.EOR_Torque_Low_Lim
                    });
                }
            });
        }

        void HideEORFooter()
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Tool information arrives after each read-back of page 40; the measured tab shows the
        /// tool's current TR.
        /// </summary>
        public void ToolInfo(List<ToolInformation> toolInfo)
        {
            RunOnUiThread(() =>
            {
                if (measuredFragment.View != null && QxToolManager.GetInstance().ToolInfo != null)
                {
                    measuredFragment.UpdateCurrentTr();
                }
            });
        }

        public void OnToolConnected(string message)
        {
            RunOnUiThread(() => SetBottomBarNotifications(message));
        }

        public void OnToolDisconnected()
        {
            Finish();
        }

        public void OnResponse(string message) { }
        public void IsFileExists(bool FileExists) { }
        public void OnBackupCompleted(string message, string filename) { }
        public void OnRestoreCompleted(string message) { }
        public void RestoreValidationsHandler(string message) { }
        public void ValidateWritePermissionsInBackup() { }
        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams) { }
        public void OnSaveConfigurationCompleted(string message, string filename) { }
        public void OnLoadConfiguration(string message) { }
        public void OnSaveToolCycleLogs(string message) { }
        public void ToolStatusPage(ToolInformation toolInformation) { }
        public void OnPress([GeneratedEnum] Keycode primaryCode) { }
        public void OnRelease([GeneratedEnum] Keycode primaryCode) { }
        public void OnText(ICharSequence text) { }
        public void SwipeDown() { }
        public void SwipeLeft() { }
        public void SwipeRight() { }
        public void SwipeUp() { }
    }
}
