/*
 * Shows and edits the connected tool's common settings (gang, reverse, controller, auto-jump,
 * cycle delay and ETS mode) on one Android screen. Values are read from the shared QxToolManager
 * UpdateConfig and changes are written back to the tool through a shared QxController. Each toggle
 * or picker handler first records the pending parameter in param (and the picker position in
 * selectedIndex). It then writes at once when ValidateWritePermissions passes, or opens a passcode
 * dialog whose OnOk replays the same write by switching on param. End-of-run messages from
 * NotifyEOR temporarily replace the footer with a result panel that colors torque and angle
 * against their limits. Leaving through the toolbar uses the static isDataEdited flag to decide
 * whether the configuration is re-read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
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
using static Android.App.ActionBar;
using static MileLia.Droid.Controller.QxController;
using Android.Support.V4.View;
using Android.Graphics;
using MileLia.Droid.ViewController.Fragments;
using Newtonsoft.Json;
using Android.Support.V7.Widget;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "CommonSettingActivity", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CommonSettingActivity : BaseActivity, INotifyListener, IRadioGroupAlertDialogListener, IResponseListener, IPasscodeAlertDialogListener, IAlertDialogListener, IEORListener, ISwipeGestureListener
    {
        /// <summary>
        /// Latest end-of-run record received in NotifyEOR; the UI-thread block there reads it, so
        /// it is a field rather than a local.
        /// </summary>
        EORModel eorInfo;
        /// <summary>
        /// Created first in OnCreate on the UI thread, so everything posted to it runs there. It
        /// closes the sending dialog after 2000 ms, hides the end-of-run panel after 4000 ms and
        /// refreshes the ETS label after 200 ms.
        /// </summary>
        Handler handler;
        /// <summary>
        /// Filled in OnResume from UpdateConfig.CycleDelay via Util.MillisecondsToSeconds, without
        /// the " sec" suffix that the label carries. OpenCycleDelayEditScreen hands this bare value
        /// to the edit screen.
        /// </summary>
        string cycleDelay;
        /// <summary>
        /// These keys are stored in param by the click or picker handlers. ValidateToolPasscode
        /// switches on them after a correct passcode to run the write that the permission check had
        /// held back.
        /// </summary>
        public const string PARAM_AUTOJUMPTOCONFIG = "AutoJumpTOConfig";
        public const string PARAM_GANGDECREMENT = "GangDecrement";
        public const string PARAM_DISABLEREVERSE = "DisableReverse";
        public const string PARAM_ASSEMBLYCOMPLETE = "AssemblyComplete";
        public const string PARAM_AUDIBLEALERT = "AudibleAlert";
        public const string PARAM_RESETTO = "ResetTo";
        public const string PARAM_SOCKETSELECTION = "Socket";
        /// <summary>
        /// The joint type and auto-jump index keys are private because only this class's picker
        /// OnOk and passcode switch use them.
        /// </summary>
        private const string PARAM_JOINTTYPE = "JointType";
        private const string PARAM_AUTOJUMPINDEX = "AutoJumpIndex";


        /// <summary>
        /// Copied from Constants.SerialPort in OnCreate. When it is null, OnCreate creates no
        /// controller and only shows the not-connected notice.
        /// </summary>
        UsbSerialPort port = null;
        /// <summary>
        /// Static, so the flag outlives this activity instance. Each write path sets it to false.
        /// The toolbar back handler turns false into a ReadConfigurationRequest and sets it back to
        /// true.
        /// </summary>
        public static bool isDataEdited = true;
        /// <summary>
        /// Picker position saved by OnOk(dialogEnum, int) before the permission check. The
        /// Send...ToTool methods read it either immediately or after the passcode dialog succeeds.
        /// </summary>
        int selectedIndex;
        /// <summary>
        /// Static and shared, assigned in OnCreate only when a serial port exists. Every
        /// SetToolConfiguration write and the ETS enable command go through it.
        /// </summary>
        private static QxController controller;
        View SelectedView;
        /// <summary>
        /// Built in OnCreate around a SwipeGestureListener. OnTouchEvent feeds it only while the
        /// end-of-run panel is visible.
        /// </summary>
        Android.Views.GestureDetector _detector;
        /// <summary>
        /// Single-element list rebuilt in OnResume whenever ToolInfo exists. It stays null until
        /// then, and the ETS logic reads only element 0.
        /// </summary>
        List<ToolInformation> toolDetails;
        GeneralConfiguration GenConfigParams;

        /// <summary>
        /// Name of the parameter awaiting a write. It is set by every click or picker handler
        /// before the permission check, so a later passcode success knows which write to run.
        /// </summary>
        string param;

        /// <summary>
        /// Views of the end-of-run footer panel, which NotifyEOR swaps in for FooterLayout and
        /// UpdateEORUI fills.
        /// </summary>
        TextView TxtEORTorqueLimit;
        TextView TxtGangCount;
        TextView TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout;
        LinearLayout FooterLayout;
        RelativeLayout EORFooterLayout;
        ImageView CycleStatusImage;
        ImageView EORTorqueLimitImage;
        ImageView EORAngleLimitImage;
        ProgressBar EORGangCountProgressbarImage;
        ImageView EORCloseImage;

        /// <summary>
        /// Setting rows. The three section headers expand their child rows, and UpdateConnectUI and
        /// UpdateDisconnectUI switch the rows' Clickable state.
        /// </summary>
        RelativeLayout RlGangParameters;
        RelativeLayout RlReverseParameters;
        RelativeLayout RlControllerParameters;
        RelativeLayout RlGangCount;
        RelativeLayout RlGangDecrement;
        RelativeLayout RlReverse;
        RelativeLayout RlReverseSpeed;
        RelativeLayout RlAssemblyComplete;
        RelativeLayout RlResetConfigTo;
        RelativeLayout RlSocketSelection;
        RelativeLayout RlJointType;
        RelativeLayout RlAudibleAert;
        RelativeLayout RlAutoJumpToConfig;
        RelativeLayout RlCycleDelay;
        RelativeLayout RlETSMode;
        RelativeLayout RlConfig;

        /// <summary>
        /// Chevron images on the section headers and on/off switch images on the toggle rows.
        /// </summary>
        ImageView ImgGangParameters;
        ImageView ImgReverseParameters;
        ImageView ImgControllerParameters;
        ImageView ImgGangDecrementToggle;
        ImageView ImgAssemblyCompleteToggle;
        ImageView ImgReverseToggle;
        ImageView ImgAutoJumpToggle;

        /// <summary>
        /// Value labels beside each row, filled in InitComp and OnResume and updated after each
        /// write.
        /// </summary>
        TextView TxtAudibleAlert;
        TextView TxtSocketSelection;
        TextView TxtResetConfig;
        TextView TxtJumpToConfig;
        TextView TxtGangCountCommonSettings;
        TextView TxtCycleDelay;
        TextView TxtReverseSpeed;
        TextView TxtJointType;
        TextView TxtConfig;
        TextView ReverseSpeedText;
        TextView TxtETSModeSelectedTA;

        protected override int LayoutResource => Resource.Layout.CommonSettings;

        /// <summary>
        /// Order matters here: handler is created before InitComp wires clicks that post to it, and
        /// views are bound before the controller is asked to call back into this activity.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(this.Resources.GetString(Resource.String.CommonSettingsTitle));
            ShowBackButton();

            // The swipe listener receives this activity both as context and as the
            // ISwipeGestureListener that handles recognized gestures.
            var swipeGestureListener = new SwipeGestureListener(this, this);
            _detector = new Android.Views.GestureDetector(this, swipeGestureListener);
            port = Constants.SerialPort;
            InitComp();

            // Without a port no controller is fetched and the rows keep whatever clickable state
            // the layout gives them.
            if (port != null)
            {
                // Registers this activity for the controller's callbacks and for end-of-run
                // notifications before checking connection state.
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);

                //Sign up for Operation Status messages
                controller.NotifyEOR(this);

                // Rows are enabled only when both the controller's IsConnected and
                // Constants.isToolConnected are true; either flag being false disables them.
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    UpdateConnectUI();
                    SetBottomBarNotifications(this.Resources.GetString(Resource.String.readCommonSettingData));
                }
                else
                {
                    UpdateDisconnectUI();
                }


            }
            else
            {
                SetBottomBarNotifications(this.Resources.GetString(Resource.String.not_connect));
            }


            // The back button and title are applied a second time after the connection setup,
            // repeating the calls made right after SetToolbar.
            ShowBackButton();
            SetToolbarTitle(this.Resources.GetString(Resource.String.CommonSettingsTitle));
        }
        /// <summary>
        /// Binds every view, collapses the sections, attaches click handlers and then fills the
        /// labels from UpdateConfig. The fill runs inside one try, so an exception at any step
        /// leaves the labels after it with their layout text.
        /// </summary>
        private void InitComp()
        {
            CycleStatusImage = FindViewById<ImageView>(Resource.Id.CycleStatusImage);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.TxtEORTorqueLimit);
            EORTorqueLimitImage = FindViewById<ImageView>(Resource.Id.EORTorqueLimitImage);
            EORGangCountProgressbarImage = FindViewById<ProgressBar>(Resource.Id.EORGangCountProgressbarImage);
            TxtGangCount = FindViewById<TextView>(Resource.Id.TxtGangCount);
            EORCloseImage = FindViewById<ImageView>(Resource.Id.EORCloseImage);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.TxtEORAngleLimit);
            EORCycleStatusLayout = FindViewById<LinearLayout>(Resource.Id.EORCycleStatusLayout);
            FooterLayout = FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.EORFooterLayout);
            EORAngleLimitImage = FindViewById<ImageView>(Resource.Id.EORAngleLimitImage);

            // The close icon on the end-of-run panel restores the normal footer immediately
            // instead of waiting for the auto-hide timer.
            EORCloseImage.Click += OnEORCloseIconClick;

            RlGangParameters = FindViewById<RelativeLayout>(Resource.Id.RlGangParameters);
            RlReverseParameters = FindViewById<RelativeLayout>(Resource.Id.RlReverseParameters);
            RlControllerParameters = FindViewById<RelativeLayout>(Resource.Id.RlControllerParameters);
            RlGangCount = FindViewById<RelativeLayout>(Resource.Id.RlGangCount);
            RlGangDecrement = FindViewById<RelativeLayout>(Resource.Id.RlGangDecrement);
            RlReverse = FindViewById<RelativeLayout>(Resource.Id.RlReverse);
            RlReverseSpeed = FindViewById<RelativeLayout>(Resource.Id.RlReverseSpeed);
            RlAssemblyComplete = FindViewById<RelativeLayout>(Resource.Id.RlAssemblyComplete);
            RlResetConfigTo = FindViewById<RelativeLayout>(Resource.Id.RlResetConfigTo);
            RlSocketSelection = FindViewById<RelativeLayout>(Resource.Id.RlSocketSelection);
            RlJointType = FindViewById<RelativeLayout>(Resource.Id.RlJointType);
            RlAudibleAert = FindViewById<RelativeLayout>(Resource.Id.RlAudibleAert);
            RlAutoJumpToConfig = FindViewById<RelativeLayout>(Resource.Id.RlAutoJumpToConfig);
            RlCycleDelay = FindViewById<RelativeLayout>(Resource.Id.RlCycleDelay);
            RlConfig = FindViewById<RelativeLayout>(Resource.Id.RlConfig);
            RlETSMode = FindViewById<RelativeLayout>(Resource.Id.RlETSMode);

            ImgGangParameters = FindViewById<ImageView>(Resource.Id.ImgGangParameters);
            ImgReverseParameters = FindViewById<ImageView>(Resource.Id.ImgReverseParameters);
            ImgControllerParameters = FindViewById<ImageView>(Resource.Id.ImgControllerParameters);

            ImgGangDecrementToggle = FindViewById<ImageView>(Resource.Id.ImgGangDecrementToggle);

            ImgReverseToggle = FindViewById<ImageView>(Resource.Id.ImgReverseToggle);
            ImgAssemblyCompleteToggle = FindViewById<ImageView>(Resource.Id.ImgAssemblyCompleteToggle);
            ImgAutoJumpToggle = FindViewById<ImageView>(Resource.Id.ImgAutoJumpToggle);

            TxtAudibleAlert = FindViewById<TextView>(Resource.Id.TxtAudibleAlert);
            TxtJumpToConfig = FindViewById<TextView>(Resource.Id.TxtJumpToConfig);
            TxtResetConfig = FindViewById<TextView>(Resource.Id.TxtResetConfig);
            TxtSocketSelection = FindViewById<TextView>(Resource.Id.TxtSocketSelection);
            TxtGangCountCommonSettings = FindViewById<TextView>(Resource.Id.TxtGangCountCommonSettings);
            TxtCycleDelay = FindViewById<TextView>(Resource.Id.TxtCycleDelay);
            TxtReverseSpeed = FindViewById<TextView>(Resource.Id.TxtReverseSpeed);
            TxtJointType = FindViewById<TextView>(Resource.Id.TxtJointType);
            TxtConfig = FindViewById<TextView>(Resource.Id.TxtConfig);
            ReverseSpeedText = FindViewById<TextView>(Resource.Id.ReverseSpeedText);
            TxtETSModeSelectedTA = FindViewById<TextView>(Resource.Id.TxtETSModeSelectedTA);
            // Sections are collapsed before click handlers are attached, so each header's first
            // tap expands its rows.
            HideParameters();
            RlAutoJumpToConfig.Click += SendAutoJump;
            RlConfig.Click += SelectedAutoJumpToConfig;
            RlGangParameters.Click += OpenGangParameters;
            RlReverseParameters.Click += OpenReverseParameters;
            RlControllerParameters.Click += OpenControllerParameters;
            RlAudibleAert.Click += SelectedAudibleAlert;
            RlResetConfigTo.Click += SelectedResetConfig;
            RlJointType.Click += SelectedJointType;
            RlSocketSelection.Click += SelectedSocketSelection;
            RlGangCount.Click += OpenGangCountEditScreen;
            RlCycleDelay.Click += OpenCycleDelayEditScreen;
            RlReverseSpeed.Click += OpenReverseSpeedEditScreen;
            RlReverse.Click += SendDisableReverse;
            RlETSMode.Click += OpenETSMode;
            RlAssemblyComplete.Click += SendAssemblyComplete;
            RlGangDecrement.Click += SendGangDecrement;

            // When UpdateConfig is null nothing below runs, and the labels keep their layout text
            // until OnResume.
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                try
                {
                    TxtGangCountCommonSettings.Text = QxToolManager.GetInstance().UpdateConfig.Total_Gang_Count.ToString();
                    // The suffix here is "sec" with no space, while OnResume later writes " sec".
                    TxtCycleDelay.Text = Util.MillisecondsToSeconds(QxToolManager.GetInstance().UpdateConfig.CycleDelay).ToString() + "sec";
                    SetAudibleAlertText();
                    TxtResetConfig.Text = QxToolManager.GetInstance().UpdateConfig.ResetTo.ToString();
                    // ResetTo is 1-based on the tool, while the stored picker preference is
                    // 0-based. A value of 0 is shown as "1" with preference index 0. Otherwise,
                    // for example, ResetTo 5 shows "5" and stores index 4, matching the reset
                    // picker where position 4 lists "5".
                    if (TxtResetConfig.Text == "0")
                    {
                        TxtResetConfig.Text = "1";
                        Utility.UpdateSelectedResetToConfig(0);
                    }
                    else
                    {
                        TxtResetConfig.Text = QxToolManager.GetInstance().UpdateConfig.ResetTo.ToString();
                        Utility.UpdateSelectedResetToConfig(QxToolManager.GetInstance().UpdateConfig.ResetTo - 1);
                    }

                    // Socket values are stored unchanged as the preference index because the
                    // socket picker list starts at 0, so position n lists "n".
                    TxtSocketSelection.Text = QxToolManager.GetInstance().UpdateConfig.SocketSelection.ToString();
                    Utility.UpdateSelectedSocket(QxToolManager.GetInstance().UpdateConfig.SocketSelection);
                    SetAssemblyCompleteIcon();
                    SetGangDecrementIcon();
                    SetDisableReverseIcon();
                    SetAutoJumpIcon();
                    // Reverse speed is read from the last entry of the active configuration page's
                    // ConfigsArray. An empty array gives LastIndex -1, the indexer throws, and the
                    // catch below absorbs it.
                    int page = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                    int LastIndex = QxToolManager.GetInstance().configsData[page].ConfigsArray.Count - 1;
                    // With ToolInfo null the lifted comparison is false, so the RPM value is used.
                    // At 200 or more the float speed is shown.
                    if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                    {
                        TxtReverseSpeed.Text = QxToolManager.GetInstance().configsData[page].ConfigsArray[LastIndex].FreeSpeedInFloat.ToString();
                    }
                    else
                    {
                        TxtReverseSpeed.Text = QxToolManager.GetInstance().configsData[page].ConfigsArray[LastIndex].FreeSpeedInRPM.ToString();
                    }
                }
                catch (Exception ex)
                {
                    var msg = ex.Message;

                }
            }
        }
        /// <summary>
        /// Click handler for the auto-jump switch. Storing param first lets a later passcode
        /// success call AutoJumpToConfig.
        /// </summary>
        void SendAutoJump(object sender, EventArgs e)
        {
            param = PARAM_AUTOJUMPTOCONFIG;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                AutoJumpToConfig();
            }
            else
            {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
            }
        }

        /// <summary>
        /// Flips AutoIncrement between 0 and 1. Both directions reset the stored jump preference to
        /// index 0 and the label to "1". Turning it on also makes the config picker row clickable
        /// and restores label alpha; turning it off dims them. The change is then sent like every
        /// other write.
        /// </summary>
        private void AutoJumpToConfig()
        {
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (QxToolManager.GetInstance().UpdateConfig.AutoIncrement == 0)
                {
                    QxToolManager.GetInstance().UpdateConfig.AutoIncrement = 1;
                    Utility.UpdateSelectedJumpToConfig(0);
                    TxtJumpToConfig.Text = "1";
                    ImgAutoJumpToggle.SetImageResource(Resource.Drawable.switchon);
                    RlConfig.Clickable = true;

                    TxtJumpToConfig.Alpha = 100;
                    TxtConfig.Alpha = 100;
                }
                else
                {
                    QxToolManager.GetInstance().UpdateConfig.AutoIncrement = 0;
                    Utility.UpdateSelectedJumpToConfig(0);
                    TxtJumpToConfig.Text = "1";
                    ImgAutoJumpToggle.SetImageResource(Resource.Drawable.switchoff);
                    RlConfig.Clickable = false;
                    TxtJumpToConfig.Alpha = 0.5f;
                    TxtConfig.Alpha = 0.5f;
                }
                // This path also raises EditToolSettingsActivity.isDataSent before sending, which
                // the other toggle writes do not.
                EditToolSettingsActivity.isDataSent = true;
                // Any open dialog is dismissed before the sending dialog is shown. Every write
                // here reuses the AUTOJUMPTOCONFIG_SELECTED identifier for that dialog.
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.AlertTitleWarning), this.Resources.GetString(Resource.String.AlertDataBeingSent), false,
                                  false, false, this, AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED);
                // The whole UpdateConfig object is sent along with ToolConfiguration. The label
                // argument is empty here, while the gang decrement and audible alert writes pass a
                // name.
                controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, "", QxToolManager.GetInstance().UpdateConfig);
                isDataEdited = false;
                // The sending dialog closes on a fixed 2000 ms timer, not on a response callback.
                handler.PostDelayed(new Java.Lang.Runnable(() => { CustomAlertDialog.DismissDialog(); }), 2000);

            }
        }
        /// <summary>
        /// Enables the fourteen setting rows. RlConfig is left to the auto-jump logic and RlETSMode
        /// is not touched.
        /// </summary>
        void UpdateConnectUI()
        {
            RlAssemblyComplete.Clickable = true;
            RlAudibleAert.Clickable = true;
            RlGangCount.Clickable = true;
            RlGangDecrement.Clickable = true;
            RlResetConfigTo.Clickable = true;
            RlJointType.Clickable = true;
            RlReverse.Clickable = true;
            RlSocketSelection.Clickable = true;
            RlControllerParameters.Clickable = true;
            RlAutoJumpToConfig.Clickable = true;
            RlCycleDelay.Clickable = true;
            RlReverseSpeed.Clickable = true;
            RlGangParameters.Clickable = true;
            RlReverseParameters.Clickable = true;
        }
        /// <summary>
        /// Disables the same fourteen rows that UpdateConnectUI enables.
        /// </summary>
        void UpdateDisconnectUI()
        {
            RlAssemblyComplete.Clickable = false;
            RlAudibleAert.Clickable = false;
            RlGangCount.Clickable = false;
            RlGangDecrement.Clickable = false;
            RlResetConfigTo.Clickable = false;
            RlJointType.Clickable = false;
            RlReverse.Clickable = false;
            RlSocketSelection.Clickable = false;
            RlControllerParameters.Clickable = false;
            RlAutoJumpToConfig.Clickable = false;
            RlCycleDelay.Clickable = false;
            RlReverseSpeed.Clickable = false;
            RlGangParameters.Clickable = false;
            RlReverseParameters.Clickable = false;
        }
        /// <summary>
        /// Mirrors AutoIncrement onto the switch, label and stored preference. At 0 the label is "
        /// 1" with a leading space and the preference is set to 0. Otherwise, for example,
        /// AutoIncrement 3 shows "3" and stores index 2, which is the position listing "3" in the
        /// jump picker.
        /// </summary>
        private void SetAutoJumpIcon()
        {
            if (QxToolManager.GetInstance().UpdateConfig.AutoIncrement == 0)
            {
                ImgAutoJumpToggle.SetImageResource(Resource.Drawable.switchoff);
                TxtJumpToConfig.Text = " 1";
                RlConfig.Clickable = false;
                TxtJumpToConfig.Alpha = 0.5f;
                TxtConfig.Alpha = 0.5f;
                Utility.UpdateSelectedJumpToConfig(QxToolManager.GetInstance().UpdateConfig.AutoIncrement);
            }
            else
            {
                ImgAutoJumpToggle.SetImageResource(Resource.Drawable.switchon);
                RlConfig.Clickable = true;
                TxtJumpToConfig.Alpha = 100;
                TxtConfig.Alpha = 100;
                TxtJumpToConfig.Text = QxToolManager.GetInstance().UpdateConfig.AutoIncrement.ToString();

                Utility.UpdateSelectedJumpToConfig(QxToolManager.GetInstance().UpdateConfig.AutoIncrement - 1);
            }
        }
        /// <summary>
        /// Click handler for the gang decrement switch; records param before the permission check.
        /// </summary>
        void SendGangDecrement(object sender, EventArgs e)
        {
            param = PARAM_GANGDECREMENT;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                SendGangDecrementToTool();
            }
            else
            {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
            }
        }
        /// <summary>
        /// Toggles GangDecrement between 0 and 32. Any other stored value leaves the field and
        /// switch unchanged, but the configuration is still sent.
        /// </summary>
        private void SendGangDecrementToTool()
        {
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (QxToolManager.GetInstance().UpdateConfig.GangDecrement == 0)
                {
                    QxToolManager.GetInstance().UpdateConfig.GangDecrement = 32;
                    ImgGangDecrementToggle.SetImageResource(Resource.Drawable.switchon);
                }
                else if (QxToolManager.GetInstance().UpdateConfig.GangDecrement == 32)
                {
                    QxToolManager.GetInstance().UpdateConfig.GangDecrement = 0;
                    ImgGangDecrementToggle.SetImageResource(Resource.Drawable.switchoff);
                }
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.AlertTitleWarning), this.Resources.GetString(Resource.String.AlertDataBeingSent), false,
                                  false, false, this, AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED);
                controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, "Gang Decrement", QxToolManager.GetInstance().UpdateConfig);
                isDataEdited = false;
                handler.PostDelayed(new Java.Lang.Runnable(() => { CustomAlertDialog.DismissDialog(); }), 2000);
            }
        }
        /// <summary>
        /// Click handler for the assembly complete switch; records param before the permission
        /// check.
        /// </summary>
        void SendAssemblyComplete(object sender, EventArgs e)
        {
            param = PARAM_ASSEMBLYCOMPLETE;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                SendAssemblyCompleteTool();
            }
            else
            {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
            }
        }
        /// <summary>
        /// Toggles AssemblyCompleteFlag between 0 and 1. Other values are left as they are and
        /// still sent.
        /// </summary>
        private void SendAssemblyCompleteTool()
        {
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (QxToolManager.GetInstance().UpdateConfig.AssemblyCompleteFlag == 0)
                {
                    QxToolManager.GetInstance().UpdateConfig.AssemblyCompleteFlag = 1;
                    ImgAssemblyCompleteToggle.SetImageResource(Resource.Drawable.switchon);
                }
                else if (QxToolManager.GetInstance().UpdateConfig.AssemblyCompleteFlag == 1)
                {
                    QxToolManager.GetInstance().UpdateConfig.AssemblyCompleteFlag = 0;
                    ImgAssemblyCompleteToggle.SetImageResource(Resource.Drawable.switchoff);
                }
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.AlertTitleWarning), this.Resources.GetString(Resource.String.AlertDataBeingSent), false,
                                  false, false, this, AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED);
                controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, "", QxToolManager.GetInstance().UpdateConfig);
                isDataEdited = false;
                handler.PostDelayed(new Java.Lang.Runnable(() => { CustomAlertDialog.DismissDialog(); }), 2000);

            }
        }
        /// <summary>
        /// Opens the ETS screen when tool details are not loaded yet or the tool reports ETS
        /// enabled. Otherwise it shows the ETS prompt, whose OK enables ETS through
        /// OnOk(dialogEnum). GetIntentETSMode decides the extras.
        /// </summary>
        void OpenETSMode(object sender, EventArgs e)
        {
            Intent i = GetIntentETSMode();
            if (toolDetails != null && toolDetails[0].ETSQXEnabled)
            {
                this.StartActivity(i);
            }
            else if (toolDetails == null)
            {
                this.StartActivity(i);
            }
            else
            {
                ShowETSDialog();
            }
        }
        /// <summary>
        /// Click handler for the reverse switch; records param before the permission check.
        /// </summary>
        void SendDisableReverse(object sender, EventArgs e)
        {
            param = PARAM_DISABLEREVERSE;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                SendDisableReverseToTool();
            }
            else
            {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
            }
        }
        /// <summary>
        /// Toggles DisableReverse between 0 and 64. The switch is drawn on when the field becomes 0
        /// and off at 64. The reverse speed row stays clickable in both cases, and only its labels'
        /// alpha changes.
        /// </summary>
        private void SendDisableReverseToTool()
        {
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (QxToolManager.GetInstance().UpdateConfig.DisableReverse == 0)
                {
                    QxToolManager.GetInstance().UpdateConfig.DisableReverse = 64;
                    ImgReverseToggle.SetImageResource(Resource.Drawable.switchoff);
                    RlReverseSpeed.Clickable = true;
                    TxtReverseSpeed.Alpha = 0.5f;
                    ReverseSpeedText.Alpha = 0.5f;
                }
                else if (QxToolManager.GetInstance().UpdateConfig.DisableReverse == 64)
                {
                    QxToolManager.GetInstance().UpdateConfig.DisableReverse = 0;
                    ImgReverseToggle.SetImageResource(Resource.Drawable.switchon);
                    RlReverseSpeed.Clickable = true;
                    TxtReverseSpeed.Alpha = 100;
                    ReverseSpeedText.Alpha = 100;
                }
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.AlertTitleWarning), this.Resources.GetString(Resource.String.AlertDataBeingSent), false,
                                  false, false, this, AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED);
                controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, "", QxToolManager.GetInstance().UpdateConfig);
                isDataEdited = false;
                handler.PostDelayed(new Java.Lang.Runnable(() => { CustomAlertDialog.DismissDialog(); }), 2000);
            }
        }

        /// <summary>
        /// Shows the ETS prompt with identifier ETSMODE_SELECT, so its OK reaches OnOk(dialogEnum)
        /// and sends the ETS enable command.
        /// </summary>
        private void ShowETSDialog()
        {
            try
            {
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, "", Resources.GetString(Resource.String.ets_alert_msg), false,
                                          true, true, this, AlertDialogIdentifiers.ETSMODE_SELECT);

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Same mapping as the toggle: 0 draws the switch on with full labels, and any other value
        /// draws it off with dimmed labels.
        /// </summary>
        private void SetDisableReverseIcon()
        {
            SelectedView = RlReverse;
            if (QxToolManager.GetInstance().UpdateConfig.DisableReverse == 0)
            {
                ImgReverseToggle.SetImageResource(Resource.Drawable.switchon);
                RlReverseSpeed.Clickable = true;
                TxtReverseSpeed.Alpha = 100;
                ReverseSpeedText.Alpha = 100;
            }
            else
            {
                ImgReverseToggle.SetImageResource(Resource.Drawable.switchoff);
                RlReverseSpeed.Clickable = true;
                TxtReverseSpeed.Alpha = 0.5f;
                ReverseSpeedText.Alpha = 0.5f;
            }
        }

        /// <summary>
        /// Registers as listener and end-of-run receiver on every resume, not only in OnCreate,
        /// then refreshes the labels that the edit screens can change.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (controller != null)
            {
                controller.NotifyEOR(this);
                controller.SetListener(this);
            }
            //Get the common tool details
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                TxtGangCountCommonSettings.Text = QxToolManager.GetInstance().UpdateConfig.Total_Gang_Count.ToString();
                // Cycle delay is refreshed from UpdateConfig on each resume, so a value saved by
                // the edit screen shows on return.
                cycleDelay = Util.MillisecondsToSeconds(QxToolManager.GetInstance().UpdateConfig.CycleDelay).ToString();
                TxtCycleDelay.Text = cycleDelay + " sec";
                // The edit screen passes reverse speed back through static fields. A nonzero value
                // that differs from the label is shown and then reset to 0, so it is consumed
                // once. A value of 0 means nothing is pending, so a real speed of 0 would not
                // appear this way.
                if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                {

                    if (EditToolSettingsActivity.ReverseSpeedFloat != 0 && TxtReverseSpeed.Text != EditToolSettingsActivity.ReverseSpeedFloat.ToString())
                    {
                        TxtReverseSpeed.Text = EditToolSettingsActivity.ReverseSpeedFloat.ToString();
                        EditToolSettingsActivity.ReverseSpeedFloat = 0;
                    }
                }
                else
                {
                    if (EditToolSettingsActivity.ReverseSpeed != 0 && TxtReverseSpeed.Text != EditToolSettingsActivity.ReverseSpeed.ToString())
                    {
                        TxtReverseSpeed.Text = EditToolSettingsActivity.ReverseSpeed.ToString();
                        EditToolSettingsActivity.ReverseSpeed = 0;
                    }
                }


            }

            // With ToolInfo null the previous toolDetails list is kept, possibly still null.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                toolDetails = new List<ToolInformation>();
                toolDetails.Add(QxToolManager.GetInstance().ToolInfo);
            }
            // The ETS row is hidden when the tool reports ETSQXFeatures 0 and shown with a
            // refreshed label otherwise.
            if (toolDetails != null && toolDetails.Count > 0)
            {
                if (toolDetails[0].ETSQXFeatures == 0)
                {
                    RlETSMode.Visibility = ViewStates.Gone;
                }
                else
                {
                    RlETSMode.Visibility = ViewStates.Visible;
                    UpdateETSView();
                }
            }
            // When general configuration data exists, one UI-thread block shows the progress
            // dialog, refreshes the ETS label and dismisses the dialog again in that same pass.
            if (QxToolManager.GetInstance().GenralConfigData != null)
            {
                GenConfigParams = QxToolManager.GetInstance().GenralConfigData;
                RunOnUiThread(() =>
                {
                    ShowProgressDialog();
                    UpdateETSView();
                    CustomAlertDialog.DismissDialog();
                });
            }
        }
        /// <summary>
        /// Chooses the ETS label. Features 0 hides the row and leaves the label empty. When
        /// enabled, Cur_RattlerMode 0 to 3 map to four strings and any other mode gives an empty
        /// label. A null UpdateConfig, ETS not enabled, or no tool details give the disabled
        /// string; in the last case the row is also made visible.
        /// </summary>
        void UpdateETSView()
        {
            string ETSModeValue = "";
            if (toolDetails != null && toolDetails.Count > 0)
            {
                if (toolDetails[0].ETSQXFeatures == 0)
                {
                    RlETSMode.Visibility = ViewStates.Gone;
                }
                else if (toolDetails[0].ETSQXEnabled)
                {
                    RlETSMode.Visibility = ViewStates.Visible;
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        switch (QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode)
                        {
                            case 0:
                                ETSModeValue = this.Resources.GetString(Resource.String.ets_disable);
                                break;
                            case 1:
                                ETSModeValue = this.Resources.GetString(Resource.String.ets_mode_2);
                                break;
                            case 2:
                                ETSModeValue = this.Resources.GetString(Resource.String.ets_mode_3);
                                break;
                            case 3:
                                ETSModeValue = this.Resources.GetString(Resource.String.ets_mode_4);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        ETSModeValue = this.Resources.GetString(Resource.String.ets_disable);
                    }
                }
                else
                {
                    ETSModeValue = this.Resources.GetString(Resource.String.ets_disable);
                }
            }
            else
            {
                ETSModeValue = this.Resources.GetString(Resource.String.ets_disable);
                RlETSMode.Visibility = ViewStates.Visible;
            }
            // The label write is posted to the UI thread because ToolConfig and OnToolDisconnected
            // call this method too. The chosen text is copied to ToolUsageActivity only while
            // HomeToolSettingsFragment.IsActiveConfig is true.
            RunOnUiThread(() =>
            {
                TxtETSModeSelectedTA.Text = ETSModeValue;
                if (HomeToolSettingsFragment.IsActiveConfig)
                {
                    ToolUsageActivity.CurrentETSMode = ETSModeValue;
                }
            });
        }
        /// <summary>
        /// Replaces any open dialog with a please-wait dialog using the RESTORE_IN_PROGRESS
        /// identifier.
        /// </summary>
        void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.Retreving_info),
                                       this.Resources.GetString(Resource.String.PleaseWait), false,
                                       false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
        }
        /// <summary>
        /// Only exactly 32 draws the switch on; every other value draws it off. Assembly complete
        /// uses the opposite test: only 0 is off.
        /// </summary>
        private void SetGangDecrementIcon()
        {
            SelectedView = RlGangDecrement;
            if (QxToolManager.GetInstance().UpdateConfig.GangDecrement == 32)
            {
                ImgGangDecrementToggle.SetImageResource(Resource.Drawable.switchon);
            }
            else
            {
                ImgGangDecrementToggle.SetImageResource(Resource.Drawable.switchoff);
            }
        }
        private void SetAssemblyCompleteIcon()
        {
            SelectedView = RlAssemblyComplete;
            if (QxToolManager.GetInstance().UpdateConfig.AssemblyCompleteFlag == 0)
            {
                ImgAssemblyCompleteToggle.SetImageResource(Resource.Drawable.switchoff);
            }
            else
            {
                ImgAssemblyCompleteToggle.SetImageResource(Resource.Drawable.switchon);
            }
        }
        /// <summary>
        /// Maps AudibleAlert to a label and returns the picker index: 4 gives completion and 2, 16
        /// gives failed and 1, anything else gives off and 0. With UpdateConfig null the label is
        /// untouched and 0 is returned. SendAudibleAlertTotool writes the reverse mapping.
        /// </summary>
        private int SetAudibleAlertText()
        {
            int index = 0;
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (QxToolManager.GetInstance().UpdateConfig.AudibleAlert == 4)
                {
                    TxtAudibleAlert.Text = this.Resources.GetString(Resource.String.completion);
                    index = 2;
                }
                else if (QxToolManager.GetInstance().UpdateConfig.AudibleAlert == 16)
                {
                    TxtAudibleAlert.Text = this.Resources.GetString(Resource.String.failed);
                    index = 1;
                }
                else
                {
                    TxtAudibleAlert.Text = this.Resources.GetString(Resource.String.off);
                    index = 0;
                }
            }
            return index;
        }
        /// <summary>
        /// Each edit screen is the same EditToolSettingsActivity, selected by the SelectedParameter
        /// string and given the current value as an extra.
        /// </summary>
        void OpenGangCountEditScreen(object o, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(EditToolSettingsActivity));
            intent.PutExtra("SelectedParameter", "Gang Count");
            intent.PutExtra(Constants.KEY_GANGCOUNT_VALUE, TxtGangCountCommonSettings.Text);
            this.StartActivity(intent);
        }
        void OpenCycleDelayEditScreen(object o, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(EditToolSettingsActivity));
            intent.PutExtra("SelectedParameter", "Cycle Delay");
            // The bare seconds value from OnResume is passed, not the label text with its suffix.
            intent.PutExtra(Constants.KEY_CYCLEDELAY_VALUE, cycleDelay);
            this.StartActivity(intent);
        }
        void OpenReverseSpeedEditScreen(object o, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(EditToolSettingsActivity));
            intent.PutExtra("SelectedParameter", "Reverse Speed");
            intent.PutExtra(Constants.KEY_REVERSESPEED_VALUE, TxtReverseSpeed.Text);
            this.StartActivity(intent);
        }
        /// <summary>
        /// Socket choices run from 0 to max inclusive: nine entries normally, and thirty-three when
        /// the display software version starts with "100.". The stored preference preselects the
        /// radio button.
        /// </summary>
        void SelectedSocketSelection(object sender, EventArgs e)
        {
            List<string> socketSelection = new List<string>();
            int max = 8;
            if (QxToolManager.GetInstance().ToolInfo != null)
            {

                if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null && QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("100."))
                {
                    max = 32;
                }
            }

            // Because the list starts at 0, picker position and socket value are the same number.
            for (int i = 0; i <= max; i++)
            {
                socketSelection.Add(i.ToString());
            }

            CustomAlertDialogWithRadioGroup.ShowDialog(this, this.Resources.GetString(Resource.String.socketSelection), GetSelectedSocketSelectionPosition(), socketSelection,
                                                true, true, this, AlertDialogIdentifiers.SOCKETSELECTION_SELECTED);

        }
        /// <summary>
        /// Reset choices run from 1 to max: eight or thirty-two entries. Position i lists i + 1,
        /// matching the index-plus-one write in SendResetConfigToTool.
        /// </summary>
        void SelectedResetConfig(object sender, EventArgs e)
        {
            List<string> resetConfigTo = new List<string>();
            int max = 8;
            if (QxToolManager.GetInstance().ToolInfo != null)
            {

                if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null && QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("100."))
                {
                    max = 32;
                }
            }
            for (int i = 1; i <= max; i++)
            {
                resetConfigTo.Add(i.ToString());
            }

            CustomAlertDialogWithRadioGroup.ShowDialog(this, this.Resources.GetString(Resource.String.ResetConfigTo), GetSelectedResetConfigPosition(), resetConfigTo,
                                                 true, true, this, AlertDialogIdentifiers.RESETCONFIG_SELECTED);
        }

        /// <summary>
        /// Same 1-to-max list as the reset picker. This row only responds once auto-jump is
        /// switched on and RlConfig is clickable.
        /// </summary>
        void SelectedAutoJumpToConfig(object sender, EventArgs e)
        {
            List<string> autoJumpTo = new List<string>();
            int max = 8;
            if (QxToolManager.GetInstance().ToolInfo != null)
            {

                if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null && QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("100."))
                {
                    max = 32;
                }
            }
            for (int i = 1; i <= max; i++)
            {
                autoJumpTo.Add(i.ToString());
            }

            CustomAlertDialogWithRadioGroup.ShowDialog(this, this.Resources.GetString(Resource.String.AutoJumpToConfig), GetSelectedJumpConfigPosition(), autoJumpTo,
                                                 true, true, this, AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED);
        }

        /// <summary>
        /// Picker order Hard then Soft must match GetSelectedJointType, which maps the chosen
        /// position back to a key.
        /// </summary>
        void SelectedJointType(object sender, EventArgs e)
        {
            List<string> jointType = new List<string>();
            jointType.Add("Hard");
            jointType.Add("Soft");

            CustomAlertDialogWithRadioGroup.ShowDialog(this, this.Resources.GetString(Resource.String.jointType), GetSelectedJointTypePosition(), jointType,
                                                 true, true, this, AlertDialogIdentifiers.JOINTTYPE_SELECTED);
        }


        /// <summary>
        /// Collapses the gang, reverse and controller sections and points their chevrons right. The
        /// auto-jump, cycle delay, config and ETS rows are not affected.
        /// </summary>
        void HideParameters()
        {
            ImgReverseParameters.SetImageResource(Resource.Drawable.ic_right);
            ImgGangParameters.SetImageResource(Resource.Drawable.ic_right);
            ImgControllerParameters.SetImageResource(Resource.Drawable.ic_right);

            RlGangCount.Visibility = ViewStates.Gone;
            RlGangDecrement.Visibility = ViewStates.Gone;

            RlReverse.Visibility = ViewStates.Gone;
            RlReverseSpeed.Visibility = ViewStates.Gone;

            RlAssemblyComplete.Visibility = ViewStates.Gone;
            RlResetConfigTo.Visibility = ViewStates.Gone;
            RlSocketSelection.Visibility = ViewStates.Gone;
            RlJointType.Visibility = ViewStates.Gone;

        }
        private void SetaudibleAlert()
        {
            if (QxToolManager.GetInstance().ToolInfo.ConfigurationMode == 0)
            {
                TxtAudibleAlert.Text = this.Resources.GetString(Resource.String.off);
            }
            else if (QxToolManager.GetInstance().ToolInfo.ConfigurationMode == 1)
            {
                TxtAudibleAlert.Text = this.Resources.GetString(Resource.String.failed);
            }
            else
            {
                TxtAudibleAlert.Text = this.Resources.GetString(Resource.String.completion);
            }
        }

        /// <summary>
        /// SetAudibleAlertText supplies the preselected index and also refreshes the label from
        /// UpdateConfig as a side effect.
        /// </summary>
        void SelectedAudibleAlert(object sender, EventArgs e)
        {
            List<string> audibleAlert = new List<string>();
            audibleAlert.Add(this.Resources.GetString(Resource.String.off));
            audibleAlert.Add(this.Resources.GetString(Resource.String.failed));
            audibleAlert.Add(this.Resources.GetString(Resource.String.completion));
            CustomAlertDialogWithRadioGroup.ShowDialog(this, this.Resources.GetString(Resource.String.audibleAlert), SetAudibleAlertText(), audibleAlert,
                                                 true, true, this, AlertDialogIdentifiers.AUDIBLEALERT_SELECTED);
        }
        /// <summary>
        /// Each of these static getters returns the stored picker position for one setting, or 0
        /// when the preference key has never been written.
        /// </summary>
        public static int GetSelectedAudibleAlertPosition()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_AUDIBLEALERT))
            {
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_AUDIBLEALERT, 0);
            }
            else
                return 0;
        }
        public static int GetSelectedSocketSelectionPosition()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_SOCKETSELECTION))
            {
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_SOCKETSELECTION, 0);
            }
            else
                return 0;
        }
        public static int GetSelectedResetConfigPosition()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_RESETCONFIG))
            {
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_RESETCONFIG, 0);
            }
            else
                return 0;
        }
        public static int GetSelectedJumpConfigPosition()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_AUTOJUMPTOCONFIG))
            {
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_AUTOJUMPTOCONFIG, 0);
            }
            else
                return 0;
        }
        public static int GetSelectedJointTypePosition()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_JOINTTYPE))
            {
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_JOINTTYPE, 0);
            }
            else
                return 0;
        }
        /// <summary>
        /// Toggles the controller rows by their own IsShown state. Visibility is applied before the
        /// chevron check, so the chevron follows the new state of RlAssemblyComplete.
        /// </summary>
        void OpenControllerParameters(object sender, EventArgs e)
        {
            RlAssemblyComplete.Visibility = RlAssemblyComplete.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RlResetConfigTo.Visibility = RlResetConfigTo.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RlSocketSelection.Visibility = RlSocketSelection.IsShown ? ViewStates.Gone : ViewStates.Visible;
            if (RlAssemblyComplete.IsShown)
            {
                ImgControllerParameters.SetImageResource(Resource.Drawable.ic_down);
            }
            else
            {
                ImgControllerParameters.SetImageResource(Resource.Drawable.ic_right);
            }

        }
        /// <summary>
        /// Toggles the reverse rows; the chevron follows RlReverse after the toggle.
        /// </summary>
        void OpenReverseParameters(object sender, EventArgs e)
        {
            RlReverse.Visibility = RlReverse.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RlReverseSpeed.Visibility = RlReverseSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;

            if (RlReverse.IsShown)
            {
                ImgReverseParameters.SetImageResource(Resource.Drawable.ic_down);
            }
            else
            {
                ImgReverseParameters.SetImageResource(Resource.Drawable.ic_right);
            }
        }
        /// <summary>
        /// Toggles the gang rows; the chevron follows RlGangCount after the toggle.
        /// </summary>
        void OpenGangParameters(object sender, EventArgs e)
        {
            RlGangCount.Visibility = RlGangCount.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RlGangDecrement.Visibility = RlGangDecrement.IsShown ? ViewStates.Gone : ViewStates.Visible;

            if (RlGangCount.IsShown)
            {
                ImgGangParameters.SetImageResource(Resource.Drawable.ic_down);
            }
            else
            {
                ImgGangParameters.SetImageResource(Resource.Drawable.ic_right);
            }
        }

        public void IsFileExists(bool FileExists)
        {
        }

        public void LoadConfiguration(string str)
        {
        }
        /// <summary>
        /// Marks torque below its low limit: the text and icon get the low-limit color and the
        /// triangle image. The icon is hidden, changed, then made visible.
        /// </summary>
        void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#f18d05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_triangle);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#f18d05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Marks torque above its high limit with the high-limit color and the upward arrow.
        /// </summary>
        void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#e54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.upwardsarrow);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#e54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Angle counterpart of the torque low-limit marking, using the same color and triangle.
        /// </summary>
        void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#f18d05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_triangle);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#f18d05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Angle counterpart of the torque high-limit marking, using the same color and upward
        /// arrow.
        /// </summary>
        void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#e54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.upwardsarrow);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#e54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Overall failed state: failed background color and failed symbol on the cycle status
        /// image.
        /// </summary>
        void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Color.FailedBackgroundColor);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.failed_symbol);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Torque within limits: white text and the limit icon hidden. The panel background is left
        /// to SuccessCycle or FailedCycle.
        /// </summary>
        void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;

        }
        /// <summary>
        /// Overall success state: success symbol and success background color.
        /// </summary>
        void SuccessCycle()
        {

            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_success);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Color.SuccessBackgroundColor);
        }


        /// <summary>
        /// Angle within limits. The background set here is overwritten afterwards by FailedCycle or
        /// SuccessCycle in UpdateEORUI.
        /// </summary>
        void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Color.SuccessBackgroundColor);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }
        void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Max is set before Progress because ProgressBar clamps progress to the current max. For
        /// example, 4 of 10 after a previous max of 3 would otherwise be cut to 3.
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
        /// Fills the end-of-run panel. Angle is shown raw. Torque is converted from Nm to the
        /// selected unit and rounded to two places, so a converted 12.3456 shows as 12.35 with its
        /// unit. Limit marking comes first, then overall status from the fault codes, then gang
        /// progress.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();

            Util.TorqueUnits torqueUnits = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            var torque = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, torqueUnits);
            TxtEORTorqueLimit.Text = Math.Round(torque, 2).ToString() + " " + Util.UpdateUnit(torqueUnits.ToString());

            // The four combined branches cover both values out of range together and only call
            // failure markers. The else branch checks each value separately, so a single in-range
            // value gets its success styling.
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                SetEORFailedCycle_AngleLowLimit();

            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueLowLimit();
            }
            else
            {
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }
            // Overall pass or fail comes only from Utility.ValidateEORFaultCodes, independent of
            // the limit comparisons above.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }
            // A total of 0 keeps the progress bar hidden (it was hidden at the start) and clears
            // the text. Otherwise, for example, 3 of 5 shows the bar at 3 with max 5 and the text
            // "3/5".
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
        /// Angle below low is low, at or above high is high, and anything else is in range.
        /// </summary>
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
        /// Torque below low is low, strictly above high is high, and the limits themselves count as
        /// in range.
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
        /// Swipes are recognized only while the end-of-run panel is visible. The base result is
        /// returned in every case, so the detector never consumes the event.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
            }
            return base.OnTouchEvent(e);
        }
        /// <summary>
        /// Starts EndOfRunActivity; the swipe listener constructed with this activity can call it.
        /// </summary>
        public void OpenActivity()
        {
            Intent intent = new Intent(this, typeof(EndOfRunActivity));
            this.StartActivity(intent);
        }

        /// <summary>
        /// Swaps the end-of-run panel in for the normal footer if it is not already showing, then
        /// fills it. All view work runs inside RunOnUiThread.
        /// </summary>
        public void NotifyEOR(EORModel eorData)
        {
            eorInfo = new EORModel();
            eorInfo = eorData;
            RunOnUiThread(() =>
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
                //Auto hide the EOR screen if the screen is in viewable state only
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


        public Task OnBackup(ToolMetaData metadata, Dictionary<string, string> backup)
        {
            return Task.CompletedTask;
        }

        public void OnBackupCompleted(string message, string filename)
        {
        }

        /// <summary>
        /// Any dialog cancel simply closes the current custom dialog.
        /// </summary>
        public void OnCancel()
        {
            CustomAlertDialog.DismissDialog();
        }

        public void OnConnect(string toolId, string toolModelNumber, string toolSerialNumber)
        {
        }

        public void OnError(string errorMsg)
        {
        }

        public void OnLoadConfiguration(string message)
        {
        }

        /// <summary>
        /// Only the passcode dialog's OK carries a passcode; other identifiers are ignored here.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(passcode);
            }
        }
        /// <summary>
        /// After the tool accepts the passcode, the write that param names is replayed. For picker
        /// writes it uses the selectedIndex saved before the dialog. A rejected passcode leaves
        /// everything unchanged.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                switch (param)
                {
                    case PARAM_AUTOJUMPTOCONFIG:
                        AutoJumpToConfig();
                        break;
                    case PARAM_GANGDECREMENT:
                        SendGangDecrementToTool();
                        break;
                    case PARAM_DISABLEREVERSE:
                        SendDisableReverseToTool();
                        break;
                    case PARAM_ASSEMBLYCOMPLETE:
                        SendAssemblyCompleteTool();
                        break;
                    case PARAM_AUDIBLEALERT:
                        SendAudibleAlertTotool();
                        break;
                    case PARAM_SOCKETSELECTION:
                        SendSocketSelectionToTool();
                        break;
                    case PARAM_RESETTO:
                        SendResetConfigToTool();
                        break;
                    case PARAM_AUTOJUMPINDEX:
                        SendAutoJumpToTool();
                        break;
                    case PARAM_JOINTTYPE:
                        SendJointTypeToTool();
                        break;
                    default:
                        break;
                }

            }
        }
        /// <summary>
        /// ETS enable. The Replace call turns the whole constant into the string returned by
        /// Utility.UpdateBottomBarResourceString. The command is sent only while connected with a
        /// controller. The label refresh and dismissal run after 200 ms either way.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            if (dialogEnum == AlertDialogIdentifiers.ETSMODE_SELECT)
            {
                string startCommand = Constants.KEY_ETS_MODE_ENABLE.Replace(Constants.KEY_ETS_MODE_ENABLE, Utility.UpdateBottomBarResourceString(this, Constants.KEY_ETS_MODE_ENABLE));
                if (QxController.IsConnected && controller != null)
                {
                    controller.SetETSOnOff(true, startCommand);
                }
                handler.PostDelayed(() =>
                {
                    UpdateETSView();
                    CustomAlertDialog.DismissDialog();
                }, 200);
            }
        }
        public void OnResponse(string str)
        {
        }

        public void OnRestore(string str)
        {
        }

        public void OnRestoreCompleted(string message)
        {
        }

        public void OnSaveConfigurationCompleted(string message, string filename)
        {
        }

        public void OnSaveToolCycleLogs(string message)
        {
        }

        public void OnToolConnected(string message)
        {
        }

        /// <summary>
        /// Only the item with this id finishes the screen, but true is returned for every item, so
        /// any other item is consumed with no action.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == 16908332)
            {

                // A write happened on this screen, so the next screen is asked to read the
                // configuration again. The flag is reset so the request is raised once.
                if (!isDataEdited)
                {
                    QxToolManager.GetInstance().ReadConfigurationRequest = true;
                    isDataEdited = true;
                }
                else
                {
                    QxToolManager.GetInstance().ReadConfigurationRequest = false;
                }
                this.Finish();

            }
            return true;
        }

        /// <summary>
        /// On disconnect the rows are disabled, the ETS label is refreshed and the activity closes,
        /// all on the UI thread.
        /// </summary>
        public void OnToolDisconnected()
        {
            RunOnUiThread(() =>
            {
                UpdateDisconnectUI();
                UpdateETSView();
                this.Finish();
            });

        }

        public void RestoreValidationListenerHandler(string msg, bool success)
        {
        }

        public void RestoreValidationsHandler(string message)
        {
        }

        public void SaveConfiguration(ToolMetaData metadata, Dictionary<string, string> ToolConfiguration)
        {
        }

        public void SaveToolCycleLogs(ConcurrentDictionary<string, string> ToolCycleLogs)
        {
        }

        /// <summary>
        /// Stores the new general configuration and refreshes the ETS label on the UI thread.
        /// </summary>
        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
            GenConfigParams = generalConfigParams;
            RunOnUiThread(() =>
            {
                UpdateETSView();
            });
        }

        public void ToolConfiguration(Dictionary<string, string> ToolConfig)
        {
        }

        public void ToolInfo(List<ToolInformation> toolInfo)
        {
        }

        public void ToolPasscode(string Passcode)
        {
        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }

        public void ValidateWritePermissionsInBackup()
        {
        }

        public void ConnectedToolInformation(ToolInformation ToolInfo)
        {
        }

        public void ConnectedToolStatus(ToolInformation toolInformation)
        {
        }

        /// <summary>
        /// Positions 0, 1, 2 map to off, failed and gang complete keys in the same order as the
        /// audible alert picker. Any other position throws.
        /// </summary>
        string GetSelectedAudibleAlert(int position)
        {
            List<string> audibleAlert = new List<string>();
            audibleAlert.Add(Constants.KEY_OFF);
            audibleAlert.Add(Constants.KEY_FAILED);
            audibleAlert.Add(Constants.KEY_GANGCOMPLETE);

            return audibleAlert[position];
        }

        /// <summary>
        /// Positions 0 and 1 map to the hard and soft keys, matching the Hard and Soft picker
        /// order.
        /// </summary>
        string GetSelectedJointType(int position)
        {
            List<string> jointType = new List<string>();
            jointType.Add(Constants.KEY_HARD);
            jointType.Add(Constants.KEY_SOFT);
            return jointType[position];
        }

        /// <summary>
        /// Ignored entirely when UpdateConfig is null. Each case stores both param and
        /// selectedIndex before the permission check, so the passcode path can finish the same
        /// write later.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                switch (dialogEnum)
                {
                    case AlertDialogIdentifiers.AUDIBLEALERT_SELECTED:
                        param = PARAM_AUDIBLEALERT;
                        selectedIndex = SelectedIndex;
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            SendAudibleAlertTotool();
                        }
                        else
                        {
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                        }
                        break;
                    case AlertDialogIdentifiers.SOCKETSELECTION_SELECTED:
                        param = PARAM_SOCKETSELECTION;
                        selectedIndex = SelectedIndex;
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            SendSocketSelectionToTool();
                        }
                        else
                        {
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                        }
                        break;
                    case AlertDialogIdentifiers.RESETCONFIG_SELECTED:
                        param = PARAM_RESETTO;
                        selectedIndex = SelectedIndex;
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            SendResetConfigToTool();
                        }
                        else
                        {
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                        }
                        break;
                    case AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED:
                        param = PARAM_AUTOJUMPINDEX;
                        selectedIndex = SelectedIndex;
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            SendAutoJumpToTool();
                        }
                        else
                        {
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                        }
                        break;
                    case AlertDialogIdentifiers.JOINTTYPE_SELECTED:
                        param = PARAM_JOINTTYPE;
                        selectedIndex = SelectedIndex;
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            SendJointTypeToTool();
                        }
                        else
                        {
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Joint type is only stored in preferences and shown on the label. It is not added to
        /// UpdateConfig and no configuration is sent, though isDataEdited is still cleared.
        /// </summary>
        public void SendJointTypeToTool()
        {
            Utility.UpdateSelectedJointType(selectedIndex);
            isDataEdited = false;
            TxtJointType.Text = Utility.UpdateJointTypeResourceString(this, GetSelectedJointType(selectedIndex));
        }

        /// <summary>
        /// Stores the 0-based position and writes AutoIncrement as position + 1. Position 2 shows
        /// "3" and sends AutoIncrement 3, the same mapping SetAutoJumpIcon reads back.
        /// </summary>
        public void SendAutoJumpToTool()
        {
            Utility.UpdateSelectedJumpToConfig(selectedIndex);
            isDataEdited = false;
            TxtJumpToConfig.Text = (GetSelectedJumpConfigPosition() + 1).ToString();
            QxToolManager.GetInstance().UpdateConfig.AutoIncrement = selectedIndex + 1;
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.AlertTitleWarning), this.Resources.GetString(Resource.String.AlertDataBeingSent), false,
                                  false, false, this, AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED);
            controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, "", QxToolManager.GetInstance().UpdateConfig);
            handler.PostDelayed(new Java.Lang.Runnable(() => { CustomAlertDialog.DismissDialog(); }), 2000);

        }
        /// <summary>
        /// Same 0-based to 1-based mapping for ResetTo. Position 0 sends ResetTo 1, which InitComp
        /// later shows as "1" with index 0.
        /// </summary>
        public void SendResetConfigToTool()
        {
            Utility.UpdateSelectedResetToConfig(selectedIndex);
            isDataEdited = false;
            TxtResetConfig.Text = (GetSelectedResetConfigPosition() + 1).ToString();
            QxToolManager.GetInstance().UpdateConfig.ResetTo = selectedIndex + 1;
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.AlertTitleWarning), this.Resources.GetString(Resource.String.AlertDataBeingSent), false,
                                  false, false, this, AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED);
            controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, "", QxToolManager.GetInstance().UpdateConfig);
            handler.PostDelayed(new Java.Lang.Runnable(() => { CustomAlertDialog.DismissDialog(); }), 2000);

        }

        /// <summary>
        /// Socket position and value are the same number, so the index is written to
        /// SocketSelection unchanged. The label comes from reading the preference back.
        /// </summary>
        public void SendSocketSelectionToTool()
        {
            Utility.UpdateSelectedSocket(selectedIndex);
            isDataEdited = false;
            TxtSocketSelection.Text = GetSelectedSocketSelectionPosition().ToString();
            QxToolManager.GetInstance().UpdateConfig.SocketSelection = selectedIndex;
            CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.AlertTitleWarning), this.Resources.GetString(Resource.String.AlertDataBeingSent), false,
                                  false, false, this, AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED);
            controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, "", QxToolManager.GetInstance().UpdateConfig);
            handler.PostDelayed(new Java.Lang.Runnable(() => { CustomAlertDialog.DismissDialog(); }), 2000);
        }

        /// <summary>
        /// Stores the picker position, relabels the row, then converts the position to the tool's
        /// AudibleAlert code before sending with the "Audible Alert" label.
        /// </summary>
        public void SendAudibleAlertTotool()
        {
            Utility.UpdateSelectedAudibleAlert(selectedIndex);
            isDataEdited = false;
            // The label comes from the constant list in GetSelectedAudibleAlert, which uses the
            // same index order as the picker.
            TxtAudibleAlert.Text = Utility.UpdateAudibleAlertResourceString(this, GetSelectedAudibleAlert(selectedIndex));
            // Position 0 becomes 0, position 1 becomes 16, and any higher position becomes 4: the
            // reverse of the mapping in SetAudibleAlertText.
            if (selectedIndex == 0)
            {
                QxToolManager.GetInstance().UpdateConfig.AudibleAlert = 0;
            }
            else if (selectedIndex == 1)
            {
                QxToolManager.GetInstance().UpdateConfig.AudibleAlert = 16;
            }
            else
            {
                QxToolManager.GetInstance().UpdateConfig.AudibleAlert = 4;
            }
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.AlertTitleWarning), this.Resources.GetString(Resource.String.AlertDataBeingSent), false,
                                  false, false, this, AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED);
            controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, "Audible Alert", QxToolManager.GetInstance().UpdateConfig);
            handler.PostDelayed(new Java.Lang.Runnable(() => { CustomAlertDialog.DismissDialog(); }), 2000);
        }

        /// <summary>
        /// Builds the ETS screen intent. Extras are added only when tool details exist. The current
        /// mode with IsInteractable true is passed only when ETSQXFeatures is exactly 1,
        /// UpdateConfig exists and ETS is enabled. Every other case with tool details passes mode
        /// "0" and false. With no tool details the intent has no extras.
        /// </summary>
        private Intent GetIntentETSMode()
        {
            Intent intent = new Intent(this, typeof(ETSModeActivity));
            if (toolDetails != null && toolDetails.Count > 0)
            {
                if (toolDetails[0].ETSQXFeatures == 1)
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        if (toolDetails[0].ETSQXEnabled)
                        {
                            intent.PutExtra("ETSMode", QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode.ToString());
                            intent.PutExtra("IsInteractable", true);
                        }
                        else
                        {
                            intent.PutExtra("ETSMode", 0.ToString());
                            intent.PutExtra("IsInteractable", false);
                        }
                    }
                    else
                    {
                        intent.PutExtra("ETSMode", 0.ToString());
                        intent.PutExtra("IsInteractable", false);
                    }
                }
                else
                {
                    intent.PutExtra("ETSMode", 0.ToString());
                    intent.PutExtra("IsInteractable", false);
                }
            }
            return intent;
        }
    }

}
