/*
 * Shows and toggles six on/off tool settings and briefly shows the latest end-of-run result in a
 * footer. OnCreate binds the shared QxController to the serial port and registers this activity
 * for responses and end-of-run notices. InitComp then wires the views and seeds cached status
 * flags from QxToolManager. A row click sends at once with write permission, or replays the row
 * saved in SelectedView after a valid passcode. The send transmits the inverse of the cached flag,
 * flips the label and leaves a please-wait dialog that ToolInfo closes after refreshing the flags;
 * NotifyEOR fills the footer and hides it after four seconds.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Model;
using MileLia.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using static MileLia.Utilities.Util;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "GeneralSettingsActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class GeneralSettingsActivity : BaseActivity, INotifyListener, IResponseListener, IPasscodeAlertDialogListener, IAlertDialogListener, IEORListener, Interface.ISwipeGestureListener
    {
        /// <summary>
        /// Serial port read from Utilities.Constants.SerialPort in OnCreate; null means no tool is
        /// attached, and then the controller is not rebound.
        /// </summary>
        private Hoho.Android.UsbSerial.Driver.UsbSerialPort port;
        /// <summary>
        /// Static, so every instance of this activity shares it, and it keeps the last bound
        /// controller even when a later OnCreate finds no port; each Send...ToTool method sends
        /// nothing while it is null.
        /// </summary>
        private static QxController controller;
        private RelativeLayout RlTaHeadLightEnable;
        private RelativeLayout RlKeypadLockOut;
        private RelativeLayout RlInterlock;
        private RelativeLayout RlWirelessRetry;
        private RelativeLayout RlSmartSocket;
        private RelativeLayout RlWirelessMode;
        /// <summary>
        /// Latest end-of-run result stored by NotifyEOR and read by the UI-thread callback it
        /// posts.
        /// </summary>
        private EORModel eorInfo;
        public TextView TxtHeadLight;
        public TextView TxtKeypadLockout;
        public TextView TxtInterlock;
        public TextView TxtWirelessRetry;
        public TextView TxtSmartSocket;
        public TextView TxtWirelessMode;
        /// <summary>
        /// Cached copies of the tool's settings. Each Send...ToTool method sends the opposite of
        /// its flag, and only InitComp and ToolInfo write these flags, so a flag keeps its old
        /// value until ToolInfo runs; a second click before that sends the same value again.
        /// </summary>
        private bool headLightStatus;
        private bool KeypadLockoutStatus;
        private bool interlockStatus;
        /// <summary>
        /// Created in OnCreate on the UI thread; used to post the delayed dismissal in ToolInfo and
        /// the four-second footer hide in NotifyEOR.
        /// </summary>
        private Android.OS.Handler handler;
        /// <summary>
        /// Row last clicked; ValidateToolPasscode switches on its Id to replay that row's command
        /// after a correct passcode.
        /// </summary>
        private Android.Views.View SelectedView;
        /// <summary>
        /// Same role as the flags above, for wireless retry, smart socket and wireless mode.
        /// </summary>
        private bool wirelessRetryStatus;
        private bool smartSocketStatus;
        private bool wirelessModeStatus;
        /// <summary>
        /// Overlay shown over the settings while the controller is not connected.
        /// </summary>
        private Android.Views.View DisabledView;
        private TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        private LinearLayout EORCycleStatusLayout;
        private LinearLayout FooterLayout;
        private RelativeLayout EORFooterLayout;
        /// <summary>
        /// Receives touch events only while the end-of-run footer is visible.
        /// </summary>
        private Android.Views.GestureDetector _detector;
        private ImageView CycleStatusImage;
        private ImageView EORTorqueLimitImage;
        private ImageView EORAngleLimitImage;
        private ProgressBar EORGangCountProgressbarImage;
        private ImageView EORCloseImage;

        /// <summary>
        /// The handler is created first because ToolInfo and NotifyEOR post to it. The controller
        /// is then bound when a port exists, and the views are built last.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Android.OS.Handler();
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.uiGeneralSettings));
            ShowBackButton();
            var customGestureDetector = new SwipeGestureListener(this, this);
            _detector = new Android.Views.GestureDetector(this, customGestureDetector);
            port = Utilities.Constants.SerialPort;

            if (port != null)
            {
                // GetInstance receives this activity and the port; SetListener and NotifyEOR
                // register this activity for tool responses and end-of-run results.
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.NotifyEOR(this);

                // The connected message needs both the controller's connection flag and the global
                // tool flag; if either is false, the bottom bar is left unchanged.
                if (QxController.IsConnected && Utilities.Constants.isToolConnected)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.uiTAConnected));
                }
            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.uiNoToolDetected));
            }
            ShowBackButton();
            SetToolbarTitle(Resources.GetString(Resource.String.uiGeneralSettings));
            InitComp();
        }

        /// <summary>
        /// Looks up every view and attaches the click handlers. It then sets the overlay from
        /// QxController.IsConnected and seeds the six flags and labels from the tool manager's
        /// cached ToolInfo. When that is null, the flags stay false and the labels keep their
        /// layout text.
        /// </summary>
        private void InitComp()
        {
            RlTaHeadLightEnable = FindViewById<RelativeLayout>(Resource.Id.RlGeneralHeadLightEnable);
            RlKeypadLockOut = FindViewById<RelativeLayout>(Resource.Id.RlKeypadLockOut);
            RlInterlock = FindViewById<RelativeLayout>(Resource.Id.RlInterlock);
            RlWirelessRetry = FindViewById<RelativeLayout>(Resource.Id.RlWirelessRetry);
            RlSmartSocket = FindViewById<RelativeLayout>(Resource.Id.RlSmartSocket);
            RlWirelessMode = FindViewById<RelativeLayout>(Resource.Id.RlWirelessMode);
            TxtHeadLight = FindViewById<TextView>(Resource.Id.TxtGeneralHeadlight);
            TxtKeypadLockout = FindViewById<TextView>(Resource.Id.TxtKeypadLockOut);
            TxtInterlock = FindViewById<TextView>(Resource.Id.TxtInterlock);
            TxtWirelessRetry = FindViewById<TextView>(Resource.Id.TxtWirelessRetry);
            TxtSmartSocket = FindViewById<TextView>(Resource.Id.TxtSmartSocket);
            TxtWirelessMode = FindViewById<TextView>(Resource.Id.TxtWirelessMode);
            DisabledView = FindViewById<Android.Views.View>(Resource.Id.viewGeneralToolConfigurationTransparent);

            // Each row has its own handler, which records the row in SelectedView before the
            // permission check.
            RlTaHeadLightEnable.Click += SendHeadLightCommand;
            RlKeypadLockOut.Click += KeypadLockoutCommand;
            RlInterlock.Click += SendInterlockCommand;
            RlWirelessRetry.Click += SendWirelessRetryCommand;
            RlSmartSocket.Click += SendSmartSocketCommand;
            RlWirelessMode.Click += SendWirelessMode;

            CycleStatusImage = FindViewById<ImageView>(Resource.Id.ivEORCycleStatus);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.txtEORTorqueLimit);
            EORTorqueLimitImage = FindViewById<ImageView>(Resource.Id.ivEORTorqueLimit);
            EORGangCountProgressbarImage = FindViewById<ProgressBar>(Resource.Id.ivEORGangCountProgressbar);
            TxtGangCount = FindViewById<TextView>(Resource.Id.txtEORGangCount);
            EORCloseImage = FindViewById<ImageView>(Resource.Id.ivEORClose);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.txtEORAngleLimit);
            EORCycleStatusLayout = FindViewById<LinearLayout>(Resource.Id.EORCycleStatusLayout);
            FooterLayout = FindViewById<LinearLayout>(Resource.Id.rlFooter);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.llEORFooterLayout);
            EORAngleLimitImage = FindViewById<ImageView>(Resource.Id.ivEORAngleLimit);
            EORCloseImage.Click += OnEORCloseIconClick;

            // The overlay depends only on QxController.IsConnected, not on whether OnCreate found
            // a port.
            if (!QxController.IsConnected)
            {
                DisableUI();
            }
            else
            {
                DisabledView.Visibility = ViewStates.Gone;
            }

            // Each flag chooses between its enabled and disabled strings; for example,
            // HeadLightStatus true shows the headlight-enabled text.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                headLightStatus = QxToolManager.GetInstance().ToolInfo.HeadLightStatus;
                TxtHeadLight.Text = headLightStatus ? Resources.GetString(Resource.String.uiHeadlightEnabled) : Resources.GetString(Resource.String.uiHeadlightDisabled);
                KeypadLockoutStatus = QxToolManager.GetInstance().ToolInfo.KeypadEnabledStatus;
                TxtKeypadLockout.Text = KeypadLockoutStatus ? Resources.GetString(Resource.String.uiKeypadEnabled) : Resources.GetString(Resource.String.uiKeypadDisabled);
                interlockStatus = QxToolManager.GetInstance().ToolInfo.InterlockStatus;
                TxtInterlock.Text = interlockStatus ? Resources.GetString(Resource.String.uiInterlockEnabled) : Resources.GetString(Resource.String.uiInterlockDisabled);
                wirelessRetryStatus = QxToolManager.GetInstance().ToolInfo.WirelessRetryStatus;
                TxtWirelessRetry.Text = wirelessRetryStatus ? Resources.GetString(Resource.String.uiWirelessRetryEnabled) : Resources.GetString(Resource.String.uiWirelessRetryDisabled);
                smartSocketStatus = QxToolManager.GetInstance().ToolInfo.SmartSocketStatus;
                TxtSmartSocket.Text = smartSocketStatus ? Resources.GetString(Resource.String.uiSmartSocketEnabled) : Resources.GetString(Resource.String.uiSmartSocketDisabled);
                wirelessModeStatus = QxToolManager.GetInstance().ToolInfo.WirelessMode;
                TxtWirelessMode.Text = wirelessModeStatus ? Resources.GetString(Resource.String.uiWirelessACEnabled) : Resources.GetString(Resource.String.uiWirelessACDisabled);
            }
        }

        /// <summary>
        /// Flow shared by all six rows: remember the row, then send at once if the tool manager
        /// grants write permission. Otherwise open the passcode dialog, whose OnOk leads to
        /// ValidateToolPasscode.
        /// </summary>
        private void SendHeadLightCommand(object sender, EventArgs e)
        {
            SelectedView = RlTaHeadLightEnable;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                // The please-wait dialog goes up before the command is sent; the delayed dismissal
                // in ToolInfo closes it.
                ShowProgressDialog();
                SendHeadlightToTool();
            }
            else
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
        }

        /// <summary>
        /// Sends the inverse of headLightStatus; for example, true sends SetHeadLightOnOff(false)
        /// and the label switches to the disabled text at once. headLightStatus itself changes only
        /// when ToolInfo runs. With a null controller, nothing is sent and the label is not
        /// touched.
        /// </summary>
        private void SendHeadlightToTool()
        {
            if (controller != null)
            {
                if (headLightStatus)
                {
                    controller.SetHeadLightOnOff(false);
                }
                else
                {
                    controller.SetHeadLightOnOff(true);
                }

                // RunOnUiThread runs the update immediately when already on the UI thread, so in
                // the click path the label flips before this method returns.
                RunOnUiThread(() =>
                {
                    TxtHeadLight.Text = headLightStatus ? Resources.GetString(Resource.String.uiHeadlightDisabled) : Resources.GetString(Resource.String.uiHeadlightEnabled);
                });
            }
        }

        private void KeypadLockoutCommand(object sender, EventArgs e)
        {
            SelectedView = RlKeypadLockOut;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                ShowProgressDialog();
                SendKeypadLockoutToTool();
            }
            else
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
        }

        /// <summary>
        /// Same toggle scheme for keypad lockout: KeypadLockoutStatus true sends
        /// SetKeypadLockOut(false) and shows the keypad-disabled text.
        /// </summary>
        private void SendKeypadLockoutToTool()
        {
            if (controller != null)
            {
                if (KeypadLockoutStatus)
                {
                    controller.SetKeypadLockOut(false);
                }
                else
                {
                    controller.SetKeypadLockOut(true);
                }

                RunOnUiThread(() =>
                {
                    TxtKeypadLockout.Text = KeypadLockoutStatus ? Resources.GetString(Resource.String.uiKeypadDisabled) : Resources.GetString(Resource.String.uiKeypadEnabled);
                });
            }
        }
        private void SendInterlockCommand(object sender, EventArgs e)
        {
            SelectedView = RlInterlock;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                ShowProgressDialog();
                SendInterlockToTool();
            }
            else
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
        }

        /// <summary>
        /// Same toggle scheme for interlock: interlockStatus true sends SetInterlock(false) and
        /// shows the interlock-disabled text.
        /// </summary>
        private void SendInterlockToTool()
        {
            if (controller != null)
            {
                if (interlockStatus)
                {
                    controller.SetInterlock(false);
                }
                else
                {
                    controller.SetInterlock(true);
                }

                RunOnUiThread(() =>
                {
                    TxtInterlock.Text = interlockStatus ? Resources.GetString(Resource.String.uiInterlockDisabled) : Resources.GetString(Resource.String.uiInterlockEnabled);
                });
            }
        }

        private void SendWirelessRetryCommand(object sender, EventArgs e)
        {
            SelectedView = RlWirelessRetry;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                ShowProgressDialog();
                SendWirelessRetryToTool();
            }
            else
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
        }

        /// <summary>
        /// Same toggle scheme for wireless retry: wirelessRetryStatus true sends
        /// SetWirelessRetry(false) and shows the disabled text.
        /// </summary>
        private void SendWirelessRetryToTool()
        {
            if (controller != null)
            {
                if (wirelessRetryStatus)
                {
                    controller.SetWirelessRetry(false);
                }
                else
                {
                    controller.SetWirelessRetry(true);
                }

                RunOnUiThread(() =>
                {
                    TxtWirelessRetry.Text = wirelessRetryStatus ? Resources.GetString(Resource.String.uiWirelessRetryDisabled) : Resources.GetString(Resource.String.uiWirelessRetryEnabled);
                });
            }
        }

        private void SendSmartSocketCommand(object sender, EventArgs e)
        {
            SelectedView = RlSmartSocket;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                ShowProgressDialog();
                SendSocketToTool();
            }
            else
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
        }

        /// <summary>
        /// Click handler for the wireless mode row, following the same flow as the other rows.
        /// </summary>
        private void SendWirelessMode(object sender, EventArgs e)
        {
            SelectedView = RlWirelessMode;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                ShowProgressDialog();
                SendWirelessModeTool();
            }
            else
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
        }
        /// <summary>
        /// Same toggle scheme for wireless mode: wirelessModeStatus true sends
        /// SetWirelessMode(false) and shows the disabled text.
        /// </summary>
        private void SendWirelessModeTool()
        {
            if (controller != null)
            {
                if (wirelessModeStatus)
                {
                    controller.SetWirelessMode(false);
                }
                else
                {
                    controller.SetWirelessMode(true);
                }

                RunOnUiThread(() =>
                {
                    TxtWirelessMode.Text = wirelessModeStatus ? Resources.GetString(Resource.String.uiWirelessACDisabled) : Resources.GetString(Resource.String.uiWirelessACEnabled);
                });
            }
        }
        /// <summary>
        /// Smart socket toggle, reached from SendSmartSocketCommand and from the passcode replay;
        /// smartSocketStatus true sends SetSmartSocket(false).
        /// </summary>
        private void SendSocketToTool()
        {
            if (controller != null)
            {
                if (smartSocketStatus)
                {
                    controller.SetSmartSocket(false);
                }
                else
                {
                    controller.SetSmartSocket(true);
                }

                RunOnUiThread(() =>
                {
                    TxtSmartSocket.Text = smartSocketStatus ? Resources.GetString(Resource.String.uiSmartSocketDisabled) : Resources.GetString(Resource.String.uiSmartSocketEnabled);
                });
            }
        }
        /// <summary>
        /// Cancelling the passcode dialog closes it without sending anything; SelectedView keeps
        /// the last clicked row.
        /// </summary>
        public void OnCancel()
        {
            CustomPasscodeAlertDialog.DismissDialog();
        }

        /// <summary>
        /// Only the PASS_CODE identifier is handled; any other identifier is ignored.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(passcode);
            }
        }

        /// <summary>
        /// On a correct passcode, replays the command for the row saved in SelectedView. For
        /// example, tapping the interlock row without write permission and then entering a valid
        /// code runs ShowProgressDialog and then SendInterlockToTool. With a null controller, the
        /// passcode dialog is shown again. A wrong code closes the passcode dialog and opens a
        /// login-failed alert instead.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                if (controller != null)
                {
                    // SelectedView was set by the row click that opened the passcode dialog; an id
                    // that matches no case sends nothing.
                    switch (SelectedView.Id)
                    {
                        case Resource.Id.RlGeneralHeadLightEnable:
                            {
                                ShowProgressDialog();
                                SendHeadlightToTool();
                            }
                            break;

                        case Resource.Id.RlKeypadLockOut:
                            {
                                ShowProgressDialog();
                                SendKeypadLockoutToTool();
                            }
                            break;

                        case Resource.Id.RlInterlock:
                            {
                                ShowProgressDialog();
                                SendInterlockToTool();
                            }
                            break;
                        case Resource.Id.RlWirelessRetry:
                            {
                                ShowProgressDialog();
                                SendWirelessRetryToTool();
                            }
                            break;

                        case Resource.Id.RlSmartSocket:
                            {
                                ShowProgressDialog();
                                SendSocketToTool();
                            }
                            break;
                        case Resource.Id.RlWirelessMode:
                            {
                                ShowProgressDialog();
                                SendWirelessModeTool();
                            }
                            break;
                    }
                }
                else
                    CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
            }
            else
            {
                CustomPasscodeAlertDialog.DismissDialog();
                ShowValidationDialog(Resources.GetString(Resource.String.uiIncorrectPasswordMessage));
            }
        }

        /// <summary>
        /// Closes any open alert first so the login-failed message does not stack on another
        /// CustomAlertDialog; the alert carries the PASS_CODE identifier.
        /// </summary>
        private void ShowValidationDialog(string message)
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.uiLoginFailed), message, false, false, true, this, AlertDialogIdentifiers.PASS_CODE);
        }

        /// <summary>
        /// Closes both the alert and the passcode dialogs before showing the please-wait dialog, so
        /// the passcode dialog does not stay behind it after a valid code. The dialog is tagged
        /// RESTORE_IN_PROGRESS and closed by the delayed dismissal in ToolInfo.
        /// </summary>
        private void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomPasscodeAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.uiPleaseWait), Resources.GetString(Resource.String.uiUpdatingCommand), false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
        }
        /// <summary>
        /// Listener members with empty bodies, like this one, leave the screen unchanged.
        /// </summary>
        public void ConnectedToolInformation(ToolInformation ToolInfo)
        {
        }

        public void ConnectedToolStatus(ToolInformation toolInformation)
        {

        }

        public void IsFileExists(bool FileExists)
        {
        }

        public void LoadConfiguration(string str)
        {
        }

        public Task OnBackup(ToolMetaData metadata, Dictionary<string, string> backup)
        {
            return Task.CompletedTask;
        }

        public void OnBackupCompleted(string message, string filename)
        {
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

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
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

        /// <summary>
        /// Posts the message to the bottom bar through RunOnUiThread, which works from any calling
        /// thread.
        /// </summary>
        public void OnToolConnected(string message)
        {
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
            });
        }
        /// <summary>
        /// On disconnect, the stored end-of-run record is deleted from the database and this screen
        /// closes.
        /// </summary>
        public void OnToolDisconnected()
        {
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
            this.Finish();
        }

        /// <summary>
        /// Shows the overlay and turns off clicks on the rows listed here; InitComp calls it when
        /// the controller is not connected.
        /// </summary>
        private void DisableUI()
        {
            DisabledView.Visibility = ViewStates.Visible;
            RlTaHeadLightEnable.Clickable = false;
            RlKeypadLockOut.Clickable = false;
            RlInterlock.Clickable = false;
            RlSmartSocket.Clickable = false;
            RlWirelessRetry.Clickable = false;
        }

        private void EnableUI()
        {
            DisabledView.Visibility = ViewStates.Gone;
            RlTaHeadLightEnable.Clickable = true;
            RlKeypadLockOut.Clickable = true;
            RlInterlock.Clickable = true;
            RlSmartSocket.Clickable = true;
            RlWirelessRetry.Clickable = true;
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

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }

        public void ToolConfiguration(Dictionary<string, string> ToolConfig)
        {
        }

        /// <summary>
        /// Refreshes all six cached flags from the first list entry; an empty list throws
        /// ArgumentOutOfRangeException before any flag changes. Each Equals(true) ? true : false
        /// yields the flag value itself. The please-wait dialog is then closed 500 ms later through
        /// the handler, which runs the Runnable on the UI thread it was created on.
        /// </summary>
        public void ToolInfo(List<ToolInformation> toolInfo)
        {
            KeypadLockoutStatus = toolInfo[0].KeypadEnabledStatus.Equals(true) ? true : false;
            headLightStatus = toolInfo[0].HeadLightStatus.Equals(true) ? true : false;
            interlockStatus = toolInfo[0].InterlockStatus.Equals(true) ? true : false;
            wirelessRetryStatus = toolInfo[0].WirelessRetryStatus.Equals(true) ? true : false;
            smartSocketStatus = toolInfo[0].SmartSocketStatus.Equals(true) ? true : false;
            wirelessModeStatus = toolInfo[0].WirelessMode.Equals(true) ? true : false;

            handler.PostDelayed(new Java.Lang.Runnable(() =>
            {
                CustomAlertDialog.DismissDialog();

            }), 500);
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

        /// <summary>
        /// Torque low-limit styling: recolours the text and icon with the low-limit colour and
        /// shows the torque icon. The icon is hidden while its image and tint change and is made
        /// visible at the end.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_torque_icon);
            EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Torque high-limit styling, using the high-limit colour and its own image for both the
        /// text and the icon.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_red_torque_icon);
            EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Angle low-limit styling: the same steps as the torque version, applied to the angle
        /// views and also using the torque icon image.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_torque_icon);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Angle high-limit styling, using the high-limit colour and image.
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_red_torque_icon);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Marks the whole cycle as failed with the error background and the error status image.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.red_gradient_shape);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_eor_settings_error);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Resets torque styling to white text and a hidden icon, undoing failure styling left from
        /// an earlier result, because the same views are reused for each result.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;

        }

        /// <summary>
        /// Marks the whole cycle as passed with the passed image and the passed background.
        /// </summary>
        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_eor_settings_passed);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.green_gradient_shape);
        }

        /// <summary>
        /// Resets angle styling and also sets the passed background, which SuccessCycle or
        /// FailedCycle in UpdateEORUI replaces right afterwards.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.green_gradient_shape);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The close icon swaps back to the normal footer at once, ahead of the four-second timer
        /// from NotifyEOR.
        /// </summary>
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Sets the bar's range and position on the UI thread; for example, 3 of 5 gives Max 5 and
        /// Progress 3.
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
        /// Fills the end-of-run footer. The gang progress bar is hidden first and shown again only
        /// when a total gang count exists. Both peaks are compared with their limits: the four
        /// combined branches handle pairs where both values are out of range, and every other case
        /// falls to the separate angle and torque checks.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            // The tool reports peak torque in Nm. It is converted to the unit chosen in
            // the app and rounded to two decimals. For example, a converted 12.3456 is shown as
            // "12.35" followed by the unit label.
            TorqueUnits torqueUnits = TorqueDispUnits(Droid.Utilities.Utility.GetSelectedTorqueUnits());
            float convertTorqueVal = UpdateTorqueParams(eorData.EOR_Peak_Torque, TorqueUnits.Nm, torqueUnits);
            TxtEORTorqueLimit.Text = MathF.Round(convertTorqueVal, 2) + " " + UpdateUnit(torqueUnits.ToString());

            // Example: peak angle 10 with low limit 20 and peak torque 5 with low limit 8 takes
            // this branch and styles both as low. With angle 10 but torque 9 inside its limits,
            // none of the four branches match, and the else branch styles the angle as low and the
            // torque as passed.
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                SetEORFailedCycle_AngleLowLimit();
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                // An angle counts as high when it equals its high limit (>=), while torque counts
                // as high only when above its limit (>).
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
                // Each check sets its own styling, so one value can show as failed while the other
                // shows as passed.
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }

            // The overall status comes only from fault codes and runs after the limit styling, so
            // its background replaces the one from SetEORSuccessCycle_AngleLimit. A cycle with
            // out-of-range peaks but no fault code still shows the passed status.
            if (Droid.Utilities.Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }
            // A total of zero clears the label and leaves the progress bar hidden. For example, 2
            // of 4 shows "2/4" with the bar half full.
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
        /// An angle below the low limit is low, and one at or above the high limit is high. For
        /// example, with limits 20 and 90, a peak of 90 is high and 89 passes.
        /// </summary>
        private void ValidateEORAngleUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
                return;
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                return;
            }
            SetEORSuccessCycle_AngleLimit();
        }

        /// <summary>
        /// The upper test is strict, so a torque exactly at the high limit passes. For example,
        /// with limits 8 and 12, a peak of 12 passes and 12.1 is high.
        /// </summary>
        private void ValidateEORTorqueUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                return;
            }
            else if (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_TorqueHighLimit();
                return;
            }
            SetEORSuccessCycle_TorqueLimit();
        }

        /// <summary>
        /// Stores the result, then on the UI thread puts the end-of-run footer in place of the
        /// normal one if it is not already shown, and fills it. A 4000 ms hide is posted on every
        /// call, even when eorData is null, and earlier posts are not removed. So with two results
        /// one second apart, the footer hides about three seconds after the second.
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
        /// <summary>
        /// Swipes are detected only while the end-of-run footer is visible; every event still goes
        /// to the base handler, whose result is returned.
        /// </summary>
        public override bool OnTouchEvent(Android.Views.MotionEvent e)
        {
            if (EORFooterLayout.Visibility == ViewStates.Visible)
                _detector.OnTouchEvent(e);
            return base.OnTouchEvent(e);
        }
        /// <summary>
        /// Public method that starts EndOfRunActivity from this screen.
        /// </summary>
        public void OpenActivity()
        {
            Android.Content.Intent openNewActivity = new Android.Content.Intent(this, typeof(EndOfRunActivity));
            StartActivity(openNewActivity);
        }
        /// <summary>
        /// Layout id supplied to BaseActivity through this override.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.activity_generalsettings;
            }
        }
    }
}
