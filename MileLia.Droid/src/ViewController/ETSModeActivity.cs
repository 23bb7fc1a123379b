/*
 * Screen that lets the user pick one of four ETS modes and writes that choice to a connected tool,
 * while also briefly showing end-of-run results in a footer. OnCreate registers the serial port's
 * controller listeners. InitComp reads the current mode and the interactable flag from the Intent
 * and marks the matching radio image. A tap must pass a write-permission or passcode check before
 * SetSelectionView updates the radios and calls SetETSModeonTool, which changes Cur_RattlerMode on
 * the shared UpdateConfig, sends it, writes an audit record and closes the screen. NotifyEOR uses
 * RunOnUiThread to swap in the EOR footer, fills it through UpdateEORUI and hides it again four
 * seconds later.
 */
namespace MileLia.Droid.ViewController
{
    using System;
    using Android.App;
    using Android.Content.PM;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using MileLia.Droid.Controller;
    using MileLia.Droid.CustomDialogs;
    using MileLia.Droid.Interface;
    using MileLia.Droid.Utilities;
    using Hoho.Android.UsbSerial.Driver;
    using System.Collections.Generic;
    using MileLia.Model;
    using MileLia.Utilities;
    using Android.Graphics.Pdf;
    using Android.Graphics;
    using Newtonsoft.Json;
    using Android.Support.V4.Content;
    using Android.Support.V4.App;
    using Android.Content;
    using Android.Support.V7.Widget;
    using MileLia.BusinessLogic;
    using static MileLia.BusinessLogic.Constants;
    using Constants = MileLia.Droid.Utilities.Constants;

    /// <summary>
    /// The screen is locked to portrait. Because ScreenSize is listed in ConfigurationChanges,
    /// Android does not recreate the activity on a screen-size change, so the fields below survive
    /// it.
    /// </summary>
    [Activity(Label = "ETSModeActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize)]
    public class ETSModeActivity : BaseActivity, View.IOnClickListener, CustomDialogs.IPasscodeAlertDialogListener,
        CustomDialogs.IAlertDialogListener, Interface.IResponseListener, Interface.IEORListener, Interface.ISwipeGestureListener, View.IOnTouchListener
    {
        /// <summary>
        /// Built in OnCreate with this activity as its ISwipeGestureListener. OnTouch feeds it
        /// events only while the EOR footer is visible.
        /// </summary>
        private GestureDetector _detector;
        private FrameLayout FrameDirect, FrameErgonomics, FramePerformance, FrameProductivity;
        private EORModel eorInfo;
        /// <summary>
        /// Mode index read from the "ETSMode" extra. InitComp maps "0" to "3" onto the Direct,
        /// Ergonomics, Performance and Productivity radios. It becomes null when the extra is
        /// absent.
        /// </summary>
        private string CURRENT_ETS_MODE_VALUE = "0";
        private ImageView ImgRadioDirect, ImgRadioErgonomics, ImgRadioPerformance, ImgRadioProductivity;
        /// <summary>
        /// The frame last tapped, kept so that a later passcode callback can apply the same
        /// selection.
        /// </summary>
        private View SelectedView;
        private readonly static string TAG = typeof(ETSModeActivity).FullName;
        private Android.OS.Handler handler;
        /// <summary>
        /// Static, so it is shared by every instance of this screen. It stays null if no serial
        /// port was present when OnCreate ran.
        /// </summary>
        private static QxController controller;
        /// <summary>
        /// Set to true in SetETSModeonTool just before the configuration is sent. This class never
        /// sets it back to false.
        /// </summary>
        public static bool IsETSActivity = false;

        private UsbSerialPort port;
        /// <summary>
        /// Read from the "IsInteractable" extra, defaulting to false. When false, InitComp hides
        /// every radio and disables all four frames.
        /// </summary>
        private bool IsInteractable = false;
        /// <summary>
        /// Text for the audit record. SetSelectionView sets it just before SetETSModeonTool writes
        /// the record.
        /// </summary>
        private string curr_rattler_audit = "";
        TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout, FooterLayout;
        RelativeLayout EORFooterLayout;
        ScrollView scrollview;
        ImageView CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage;
        ProgressBar EORGangCountProgressbarImage;
        ImageView EORCloseImage;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetToolbar();

            SetToolbarTitle(Resources.GetString(Resource.String.sync_tool_ets_header_title));

            //The home menu should always be visible to all the users
            ShowBackButton();

            var swipeListener = new SwipeGestureListener(this, this);

            _detector = new GestureDetector(this, swipeListener);

            handler = new Android.OS.Handler();

            // A null port means no cable is attached, so the user is told to connect one and no
            // controller listeners are registered.
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance((Context)this, port);
                // SetListener routes responses such as ToolConfig to this activity, and NotifyEOR
                // registers it for end-of-run data.
                controller.SetListener(this);
                controller.NotifyEOR(this);
                // The tightening message appears only when both connection flags agree. Otherwise
                // the bottom bar is left as it was.
                if(QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.tightening_mode));
                }
                
            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.connect_serial_cable));
            }

            // Must run before the touch listener is attached, because InitComp is what assigns
            // scrollview.
            InitComp();

            scrollview.SetOnTouchListener(this);

            // InitComp has already registered the click listeners, so the first branch
            // re-registers the same ones. In the other cases, SetSelection either highlights the
            // Direct frame or disables every option.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                if (QxController.IsConnected && Constants.isToolConnected && QxToolManager.GetInstance().ToolInfo.ETSQXEnabled)
                {
                    SetClicks();
                }
                else
                {
                    SetSelection(FrameDirect);
                }
            }
            else
            {
                SetSelection(FrameDirect);
            }

        }
         
        /// <summary>
        /// Binds every view, reads the mode and interactable extras, marks the radio for the
        /// current mode, and then either leaves the radios visible or disables all options.
        /// </summary>
        private void InitComp()
        {
            FrameDirect = FindViewById<FrameLayout>(Resource.Id.frame_ets_direct);
            FrameErgonomics = FindViewById<FrameLayout>(Resource.Id.frame_ets_ergonomics);
            FramePerformance = FindViewById<FrameLayout>(Resource.Id.frame_ets_performance);
            FrameProductivity = FindViewById<FrameLayout>(Resource.Id.frame_ets_productivity);
            FrameDirect = FindViewById<FrameLayout>(Resource.Id.frame_ets_direct);
            ImgRadioDirect = FindViewById<ImageView>(Resource.Id.img_ets_direct);
            ImgRadioErgonomics = FindViewById<ImageView>(Resource.Id.img_ets_ergonomics);
            ImgRadioPerformance = FindViewById<ImageView>(Resource.Id.img_ets_performance);
            ImgRadioProductivity = FindViewById<ImageView>(Resource.Id.img_ets_productivity);
            scrollview = FindViewById<ScrollView>(Resource.Id.scrollview);
            CycleStatusImage = FindViewById<ImageView>(Resource.Id.cycle_status_image);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.eor_torque_limit);
            EORTorqueLimitImage = FindViewById<ImageView>(Resource.Id.eor_torque_limit_image);
            EORGangCountProgressbarImage = FindViewById<ProgressBar>(Resource.Id.eor_gang_count_image);
            TxtGangCount = FindViewById<TextView>(Resource.Id.txt_eor_gang_count);
            EORCloseImage = FindViewById<ImageView>(Resource.Id.eor_close_image);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.eor_angle_limit);
            EORCycleStatusLayout = FindViewById<LinearLayout>(Resource.Id.eor_cycle_status_layout);
            FooterLayout = FindViewById<LinearLayout>(Resource.Id.ll_footer);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.eor_footer_layout);
            EORAngleLimitImage = FindViewById<ImageView>(Resource.Id.eor_angle_limit_image);
            EORCloseImage.Click += OnEORCloseIconClick;
           
            CURRENT_ETS_MODE_VALUE = Intent.GetStringExtra("ETSMode");
            IsInteractable = Intent.GetBooleanExtra("IsInteractable", false);
            

            // A null mode marks no radio. Any value other than "0" to "3" also matches no case and
            // marks nothing.
            if (CURRENT_ETS_MODE_VALUE != null)
            {
                switch (CURRENT_ETS_MODE_VALUE)
                {
                    case "0":
                        ImgRadioDirect.SetImageResource(Resource.Mipmap.radio_button);
                        break;
                    case "1":
                        ImgRadioErgonomics.SetImageResource(Resource.Mipmap.radio_button);
                        break;
                    case "2":
                        ImgRadioPerformance.SetImageResource(Resource.Mipmap.radio_button);
                        break;
                    case "3":
                        ImgRadioProductivity.SetImageResource(Resource.Mipmap.radio_button);
                        break;
                }
            }

            // Clicks are registered even when the screen is not interactable. In that case
            // DisableAllOptions turns the frames off, and a disabled view does not deliver taps to
            // its click listener.
            SetClicks();

            if (!IsInteractable)
            {
                DisableAllOptions();
            }
            else
            {
                ImgRadioDirect.Visibility = ViewStates.Visible;
                ImgRadioErgonomics.Visibility = ViewStates.Visible;
                ImgRadioPerformance.Visibility = ViewStates.Visible;
                ImgRadioProductivity.Visibility = ViewStates.Visible;
            }
            

        }

        /// <summary>
        /// Only the three non-Direct frames get the cycle background. The Direct frame keeps its
        /// own, while all four radios are hidden and all four frames are disabled.
        /// </summary>
        private void DisableAllOptions()
        {
            FrameErgonomics.SetBackgroundResource(Resource.Drawable.cycle);
            FramePerformance.SetBackgroundResource(Resource.Drawable.cycle);
            FrameProductivity.SetBackgroundResource(Resource.Drawable.cycle);
            ImgRadioDirect.Visibility = ViewStates.Gone;
            ImgRadioErgonomics.Visibility = ViewStates.Gone;
            ImgRadioPerformance.Visibility = ViewStates.Gone;
            ImgRadioProductivity.Visibility = ViewStates.Gone;
            FrameDirect.Enabled = false;
            FrameErgonomics.Enabled = false;
            FramePerformance.Enabled = false;
            FrameProductivity.Enabled = false;
        }

        private void SetClicks()
        {
            FrameDirect.SetOnClickListener(this);
            FrameErgonomics.SetOnClickListener(this);
            FramePerformance.SetOnClickListener(this);
            FrameProductivity.SetOnClickListener(this);
        }

        /// <summary>
        /// Highlights the given frame only when the controller reports a connection and the screen
        /// is interactable. When connected but not interactable it does nothing, and when
        /// disconnected it disables every option. The Constants.isToolConnected flag is not checked
        /// here.
        /// </summary>
        private void SetSelection(FrameLayout layout)
        {
            if (QxController.IsConnected)
            {
                if (IsInteractable)
                {
                    layout.SetBackgroundResource(Resource.Drawable.producivityButton);
                }
            }
            else
            {
               DisableAllOptions();
            }
        }

        /// <summary>
        /// Registers this activity again for EOR notifications each time it returns to the
        /// foreground. This is skipped when no controller was created.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (controller !=null)
            {
                controller.NotifyEOR(this);
            }
            
        }

        /// <summary>
        /// The tapped view is stored first so the passcode path can replay it. With write
        /// permission the selection is applied at once; otherwise the passcode dialog opens and
        /// ValidateToolPasscode continues the flow.
        /// </summary>
        public void OnClick(View v)
        {
            SelectedView = v;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                SetSelectionView(SelectedView);
            }
            else
            {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
            }
           
        }

        public void OnToolConnected(string message)
        {
            SetBottomBarNotifications(message);
        }

        /// <summary>
        /// The stored EOR record is deleted before the screen closes, so no stale end-of-run data
        /// remains once the tool is gone.
        /// </summary>
        public void OnToolDisconnected()
        {
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
            this.Finish();
        }

        public void OnResponse(string message)
        {
           
        }

        public void OnCancel()
        {
            CustomPasscodeAlertDialog.DismissDialog();
        }

        /// <summary>
        /// Reached from the OK button of the invalid-passcode alert. Both dialogs are dismissed and
        /// the passcode dialog is reopened so the user can try again; dialogEnum is not examined.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            CustomAlertDialog.DismissDialog();
            CustomPasscodeAlertDialog.DismissDialog();
            CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
        }

        /// <summary>
        /// Only the passcode dialog's OK leads to validation; any other identifier is ignored.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(passcode);
            }
        }

        /// <summary>
        /// Checks the radio for the tapped frame, clears the other three, sets the matching audit
        /// text and sends the mode. A view id other than the four frames does nothing.
        /// </summary>
        private void SetSelectionView(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.frame_ets_direct:
                    ImgRadioDirect.SetImageResource(Resource.Mipmap.radio_button);
                    ImgRadioErgonomics.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    ImgRadioPerformance.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    ImgRadioProductivity.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    curr_rattler_audit = Resources.GetString(Resource.String.activity_rattler_mode_screen_rattler_mode_direct);
                    SetETSModeonTool(ETSModeTypes.Direct);
                
                    break;

                case Resource.Id.frame_ets_ergonomics:
                    ImgRadioErgonomics.SetImageResource(Resource.Mipmap.radio_button);
                    ImgRadioDirect.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    ImgRadioPerformance.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    ImgRadioProductivity.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    curr_rattler_audit = Resources.GetString(Resource.String.activity_rattler_mode_screen_rattler_mode_ergonomic);
                    SetETSModeonTool(ETSModeTypes.Ergonomics);
                
                    break;

                case Resource.Id.frame_ets_performance:

                    ImgRadioPerformance.SetImageResource(Resource.Mipmap.radio_button);
                    ImgRadioDirect.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    ImgRadioErgonomics.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    ImgRadioProductivity.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    curr_rattler_audit = Resources.GetString(Resource.String.activity_rattler_mode_screen_rattler_mode_performance);
                    SetETSModeonTool(ETSModeTypes.Performance);
                    break;

                case Resource.Id.frame_ets_productivity:

                    ImgRadioProductivity.SetImageResource(Resource.Mipmap.radio_button);
                    ImgRadioDirect.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    ImgRadioErgonomics.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    ImgRadioPerformance.SetImageResource(Resource.Mipmap.unchecked_radio_button);
                    curr_rattler_audit = Resources.GetString(Resource.String.activity_rattler_mode_screen_rattler_mode_productivity);
                    SetETSModeonTool(ETSModeTypes.Productivity);
                    break;
            }
        }

        

        /// <summary>
        /// A correct passcode replays the stored SelectedView. A wrong one closes the passcode
        /// dialog and shows an alert whose OK returns through OnOk to reopen it.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                SetSelectionView(SelectedView);
            }
            else
            {
                CustomPasscodeAlertDialog.DismissDialog();
                ShowValidationDialog(Resources.GetString(Resource.String.tool_passcode_invalid));
            }
        }

        /// <summary>
        /// The current alert is dismissed first so only one CustomAlertDialog is shown at a time.
        /// </summary>
        private void ShowValidationDialog(string message)
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.app_name), message, false, false, true, this, AlertDialogIdentifiers.PASS_CODE);
        }

        /// <summary>
        /// The empty members from here on satisfy the listener interfaces and do nothing on this
        /// screen.
        /// </summary>
        public void IsFileExists(bool FileExists)
        {
        }

        public void OnBackupCompleted(string message, string filename)
        {
        }

        public void OnRestoreCompleted(string message)
        {
        }

        public void RestoreValidationsHandler(string message)
        {
        }

        public void ValidateWritePermissionsInBackup()
        {
        }

        /// <summary>
        /// Whatever configuration arrives, the dialog is closed and the screen finishes 500 ms
        /// later. This can happen before the 2000 ms timer from ShowProgressDialog runs.
        /// </summary>
        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
            handler.PostDelayed(() =>
            {
                CustomAlertDialog.DismissDialog();
                Finish();
            }, 500);
        }

        public void OnSaveConfigurationCompleted(string message, string filename)
        {
        }

        public void OnLoadConfiguration(string message)
        {
        }

        public void OnSaveToolCycleLogs(string message)
        {
        }

        public void ToolInfo(List<ToolInformation> toolInfo)
        {
            
        }

        /// <summary>
        /// Nothing is sent when UpdateConfig is null, and the user gets no feedback. Without a
        /// controller the passcode dialog is shown instead of sending. Any exception raised in
        /// either case is caught below and written to the console.
        /// </summary>
        private void SetETSModeonTool(ETSModeTypes eTSModeTypes)
        {
            try
            {
                if (controller != null)
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        int oldVal = QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode;
                        IsETSActivity = true;
                        // The enum's numeric value is stored in the shared UpdateConfig, so later
                        // readers of that object see the new mode even before the tool confirms
                        // it.
                        QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode = (int)eTSModeTypes;
                        ShowProgressDialog();
                        CommonSettingActivity.isDataEdited = false;
                        // The whole UpdateConfig is sent, with KEY_RATTLER_MODE naming the field
                        // that changed. The audit record is written right after the send is
                        // issued.
                        controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, Constants.KEY_RATTLER_MODE, QxToolManager.GetInstance().UpdateConfig);
                        Utility.InsertAuditRecord(MileLiaApplication.Instance, Constants.ToolId, QxToolManager.GetInstance().ToolInfo.ToolSerialNumber, curr_rattler_audit);
                    }
                }
                else
                {
                    CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);

                }
            }
            catch (System.Exception)
            {
                System.Console.WriteLine("**************I am wrong********");
            }
        }

        /// <summary>
        /// Layout resource supplied to the base class for this screen.
        /// </summary>
        protected override int LayoutResource
        {

            get
            {
                return Resource.Layout.ETSMode;
            }
        }


        /// <summary>
        /// Shows a non-cancellable validation dialog, then closes it and finishes the screen after
        /// 2000 ms whether or not the tool has answered.
        /// </summary>
        private void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.validating_tool_config), Resources.GetString(Resource.String.tool_config_validation_timer), false, false, false, this, AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG);

            handler.PostDelayed(() =>
            {
                CustomAlertDialog.DismissDialog();
                Finish();
            }, 2000);
        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {
            
        }

        /// <summary>
        /// Low-limit style for torque: the text and the indicator image take the same color, and
        /// the "low" icon is shown.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Mipmap.low);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// High-limit style for torque: it uses a different color from the low style, together with
        /// the "high" icon.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Mipmap.high);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Same low-limit style as for torque, applied to the angle text and image.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Mipmap.low);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Same high-limit style as for torque, applied to the angle text and image.
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Mipmap.high);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Failure look for the cycle status block: the failed background and the failed icon.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_failed_cycle_background);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Mipmap.failed_icon);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// An in-limit torque is shown as white text with its indicator hidden.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Success look for the cycle status block: the success icon and the success background.
        /// </summary>
        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Mipmap.success_icon);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_success_cycle_background);
        }

        /// <summary>
        /// This also sets the success background on the status block. UpdateEORUI then overrides
        /// that background through FailedCycle or SuccessCycle.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_success_cycle_background);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Closing the EOR footer restores the normal footer right away, without waiting for the
        /// four-second timer in NotifyEOR.
        /// </summary>
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Max is set before Progress because a ProgressBar clamps progress to its current maximum.
        /// Going from 4 of 5 to 7 of 8 in the other order would first clamp 7 to 5.
        /// </summary>
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            RunOnUiThread(() =>
            {
                EORGangCountProgressbarImage.Max = totalGangCount;
                EORGangCountProgressbarImage.Progress = currentGangCount;
            });
        }

        /// <summary>
        /// Fills the EOR footer. The progress bar is hidden first and shown again only when there
        /// is a gang total. Limit colors come from the peak values, while the status icon comes
        /// from the fault codes.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            Util.TorqueUnits selectedTorqueUnits = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            // The peak torque arrives in Nm and is converted to the units the user picked before
            // it is shown. The result is rounded to two decimals, so for example 12.3456 is shown
            // as "12.35" followed by the unit label.
            float torque = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, selectedTorqueUnits);
            TxtEORTorqueLimit.Text = System.MathF.Round(torque,2).ToString() + " " + Util.UpdateUnit(selectedTorqueUnits.ToString());
            // The four combined branches cover cases where both angle and torque are out of
            // limits. The angle high check uses >=, but the torque high check uses a strict >. For
            // example, with limits angle 10 to 50 and torque 5 to 20, a peak of 60 and 3 takes the
            // fourth branch. A peak of 50 and 20 falls to the else branch, where the angle is
            // shown as high and the torque as in limit.
            if (eorData.EOR_Peak_Angle <eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                SetEORFailedCycle_AngleLowLimit();
            }
            else if (eorData.EOR_Peak_Angle >=eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            
            else if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle >=eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueLowLimit();
            }
            

            else
            {
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }

            // The status icon and background follow the fault-code check only, so a cycle can show
            // a failure icon even when both peaks are inside their limits.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }

            // With a total of 8 and a count of 3, the bar shows 3 of 8 and the text reads "3/8". A
            // zero total leaves the bar hidden and clears the text.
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
        /// The angle is low below the low limit and high at or above the high limit. Anything else
        /// is shown as in limit.
        /// </summary>
        private void ValidateEORAngleUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
            }
            else if (eorData.EOR_Peak_Angle >=eorData.EOR_Angle_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
            }
            else
            {
                SetEORSuccessCycle_AngleLimit();
            }
        }

        /// <summary>
        /// The torque is high only when strictly above the high limit, unlike the angle check.
        /// </summary>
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
        /// While the EOR footer is visible, touches go to the gesture detector and are consumed, so
        /// the scroll view does not scroll. Otherwise false is returned and the scroll view handles
        /// the touch itself.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            bool retVal = false;
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
                retVal = true;
            }
            return retVal;
        }

        #region ISwipeGestureListener

        /// <summary>
        /// Swipe target: starts EndOfRunActivity on top of this screen without finishing it.
        /// </summary>
        public void OpenActivity()
        {
            Intent intent = new Intent(ApplicationContext, typeof(EndOfRunActivity));
            StartActivity(intent);
        }
        #endregion

        /// <summary>
        /// Keeps the latest data in eorInfo, then does all view work on the UI thread.
        /// </summary>
        public void NotifyEOR(EORModel eorData)
        {
            eorInfo = new EORModel();
            eorInfo = eorData;

            RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    // The normal footer is swapped out only when the EOR footer is not already on
                    // screen. Repeated notifications therefore just refresh its contents.
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }
                // Each notification schedules its own hide, and earlier timers are not cancelled.
                // The footer therefore goes away four seconds after the first pending
                // notification, and a hide is scheduled even when the data was null.
                handler.PostDelayed(() =>
                {
                    if (EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }
                }, 4000);
            });
        }
    }
}
