/*
 * Shows two on/off tool settings and opens an editor for a third numeric one, then reports each
 * finished run cycle in a temporary footer. On create it gets the shared controller for the serial
 * port held in Constants, registers itself for responses and for run-cycle notifications, and
 * fills the toggles and buffer count from QxToolManager's cached tool information. All three rows
 * are disabled while the controller reports no connection. A toggle tap first checks write
 * permission; if that fails it asks for a passcode and resumes the same action through OnOk once
 * the passcode validates. Run-cycle data arrives through NotifyEOR, which swaps in the cycle
 * footer, colours torque and angle against their limits, and swaps the normal footer back after
 * four seconds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Utilities;
using Android.Views;
using MileLia.Droid.Utilities;
using MileLia.Model;
using Hoho.Android.UsbSerial.Driver;
using static MileLia.Utilities.Util;
using Android.Graphics;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Locked to portrait. Because Orientation is listed in ConfigurationChanges, Android does not
    /// recreate the activity on an orientation change, so the fields below survive it.
    /// </summary>
    [Activity(Label = "EORSetupActivity", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class EORSetupActivity : BaseActivity, INotifyListener, IResponseListener, IPasscodeAlertDialogListener, IAlertDialogListener, IEORListener, ISwipeGestureListener
    {
        #region Member Variables.

        /// <summary>
        /// Created in OnCreate on the main thread with the no-argument constructor, so it is bound
        /// to the UI looper and every PostDelayed callback below runs on the UI thread.
        /// </summary>
        Handler handler;

        /// <summary>
        /// Copied from Constants.SerialPort in OnCreate. When it is null no controller is obtained
        /// and the bottom bar asks the user to connect the tool.
        /// </summary>
        UsbSerialPort port;

        /// <summary>
        /// Static, so it is shared by every instance of this activity and keeps the last controller
        /// after an instance finishes. The null checks in OnResume, the send methods and
        /// ValidateToolPasscode cover the case where no port was found.
        /// </summary>
        static QxController controller;

        /// <summary>
        /// Records which row started a write, so ValidateToolPasscode can resume that row's action
        /// after the passcode dialog. Only the two toggle click handlers set it; the buffer count
        /// row never does.
        /// </summary>
        View SelectedView;

        /// <summary>
        /// Holds the latest run-cycle data. The UI lambda in NotifyEOR reads this field rather than
        /// its parameter, so it shows whatever was stored last when the lambda runs.
        /// </summary>
        EORModel eorInfo;

        #region Parameters
        /// <summary>
        /// Last known buffering state of the tool. A tap sends the opposite value. The field is
        /// refreshed only from tool information and is not flipped after a send.
        /// </summary>
        bool EORStatus;

        /// <summary>
        /// Plays the same role as EORStatus for the retry setting.
        /// </summary>
        bool EORRetryStatus;
        #endregion Parameters

        #region Layouts
        RelativeLayout RLEORBuffering, RLEORRetry;
        RelativeLayout RLEORBufferCount;
        #endregion Layouts

        #region Labels
        TextView TxtEORBuffering, TxtEORRetry;
        TextView TxtEORBufferCount;
        #endregion Labels

        #region Images
        ImageView EORToggleImage;
        /// <summary>
        /// Overlay that UpdateView shows over the buffering row while disconnected.
        /// DisableEORRetryView and DisableEORBufferCountView do the same for their rows.
        /// </summary>
        View DisableEORBufferView;
        ImageView EORRetryToggleImage;
        View DisableEORRetryView;
        View DisableEORBufferCountView;
        #endregion Images

        //EOR recent Cycle status.

        TextView TxtEORTorqueLimit;
        TextView TxtGangCount;
        TextView TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout;
        /// <summary>
        /// FooterLayout and EORFooterLayout are swapped against each other. NotifyEOR shows the
        /// cycle footer and hides the normal one; the close icon and the four-second timer reverse
        /// that.
        /// </summary>
        LinearLayout FooterLayout;
        RelativeLayout EORFooterLayout;

        ImageView CycleStatusImage;
        ImageView EORTorqueLimitImage;
        ImageView EORAngleLimitImage;
        /// <summary>
        /// Hidden at the start of each UpdateEORUI call and shown again only when the cycle carries
        /// a nonzero total gang count.
        /// </summary>
        ProgressBar EORGangCountProgressbarImage;

        ImageView EORCloseImage;

        /// <summary>
        /// Receives touches from OnTouchEvent only while the cycle footer is visible. Its swipe
        /// listener is built in OnCreate with this activity as the callback target.
        /// </summary>
        GestureDetector _detector;

        #endregion Member Variables.

        /// <summary>
        /// Supplies the EORSetup layout to BaseActivity.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.EORSetup;
            }
        }

        #region Methods
        /// <summary>
        /// Called the first time the activity is created
        /// </summary>
        /// <param name="savedInstanceState"></param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(this.Resources.GetString(Resource.String.toolExtensionString));
            ShowBackButton();
            SwipeGestureListener swipeGestureListener = new SwipeGestureListener(this, this);
            _detector = new GestureDetector(this, swipeGestureListener);
            port = Constants.SerialPort;

            // The controller is bound to the port, then this activity becomes both its response
            // listener and its run-cycle target. The connected message appears only when the port,
            // the controller's connection flag and the Constants flag all agree.
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.NotifyEOR(this);
                if (port != null && QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(this.Resources.GetString(Resource.String.strConnectedToTool));
                }
            }
            else
            {
                SetBottomBarNotifications(this.Resources.GetString(Resource.String.PleaseConnectTool));  
            }          
            ShowBackButton();
            SetToolbarTitle(this.Resources.GetString(Resource.String.toolExtensionString));
            InitComp();
        }

        /// <summary>
        /// Binds every view, wires the three row click handlers and the close icon, and seeds the
        /// toggles and buffer count from cached tool information when it exists. Without that
        /// information the toggles keep their layout defaults. UpdateView then sets the enabled
        /// state.
        /// </summary>
        private void InitComp()
        {
            RLEORBuffering = FindViewById<RelativeLayout>(Resource.Id.RLEORBuffering);
            RLEORRetry = FindViewById<RelativeLayout>(Resource.Id.RLEORRetry);
            RLEORBufferCount = FindViewById<RelativeLayout>(Resource.Id.RLEORBufferCount);

            TxtEORBuffering = FindViewById<TextView>(Resource.Id.TxtEORBuffering);
            TxtEORRetry = FindViewById<TextView>(Resource.Id.TxtEORRetry);
            TxtEORBufferCount = FindViewById<TextView>(Resource.Id.TxtEORBufferCount);

            EORToggleImage = FindViewById<ImageView>(Resource.Id.EORToggleImage);
            DisableEORBufferView = FindViewById(Resource.Id.DisableEORBufferView);
            EORRetryToggleImage = FindViewById<ImageView>(Resource.Id.EORRetryToggleImage);
            DisableEORRetryView = FindViewById(Resource.Id.DisableEORRetryView);
            DisableEORBufferCountView = FindViewById(Resource.Id.DisableEORBufferCountView);

            CycleStatusImage = FindViewById<ImageView>(Resource.Id.EORCycleStatusImage);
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

            EORCloseImage.Click += OnEORCloseIconClick;

            RLEORBuffering.Click += SendEORCommand;
            RLEORRetry.Click += SendEORRetryCommand;
            RLEORBufferCount.Click += OpenEORBufferCountPage;     

            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                EORStatus = QxToolManager.GetInstance().ToolInfo.EORBuffering;
                // SetEORStatus changes nothing while disconnected; UpdateView below then writes
                // the off texts instead.
                SetEORStatus();

                EORRetryStatus = QxToolManager.GetInstance().ToolInfo.EORRetry;
                SetEORRetryStatus();

                // The buffer count is stored as bytes. They are turned into a hex string and
                // parsed as one hexadecimal integer, so if the helper yields "012C" the label
                // shows 300. An empty string throws FormatException, and more than eight hex
                // digits overflow int.
                string BufferCount = ByteArrayToHexString(QxToolManager.GetInstance().ToolInfo.BufferCount);
                TxtEORBufferCount.Text = int.Parse(BufferCount, System.Globalization.NumberStyles.HexNumber).ToString();
            }

            // Runs whether or not tool information exists; connection state alone decides which
            // rows are enabled.
            UpdateView();
        }

        /// <summary>
        /// Each time the screen returns to the foreground, it registers again as the run-cycle
        /// target. It also rereads the buffer count from cached tool information, so a value
        /// changed while the screen was in the background shows on return.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (controller != null)
            {
                controller.NotifyEOR(this);
            }
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                string BufferCount = ByteArrayToHexString(QxToolManager.GetInstance().ToolInfo.BufferCount);
                TxtEORBufferCount.Text = int.Parse(BufferCount, System.Globalization.NumberStyles.HexNumber).ToString();
            }
        }

        /// <summary>
        /// Passes the parameter name and the currently displayed count, as text, to
        /// EditToolSettingsActivity.
        /// </summary>
        private void OpenEORBufferCountPage(object o, EventArgs e)
        {
            Intent editToolSettings = new Intent(this, typeof(EditToolSettingsActivity));
            editToolSettings.PutExtra("SelectedParameter", "EOR Buffer Count");
            editToolSettings.PutExtra(Constants.KEY_EORBUFFERCOUNT_VALUE, TxtEORBufferCount.Text);
            StartActivity(editToolSettings);
        }

        /// <summary>
        /// Paints the buffering row from EORStatus. While disconnected it does nothing and leaves
        /// the text and image as they were.
        /// </summary>
        private void SetEORStatus()
        {
            if (QxController.IsConnected)
            {
                if (EORStatus)
                {
                    TxtEORBuffering.Text = this.Resources.GetString(Resource.String.eorOn);
                    EORToggleImage.SetImageResource(Resource.Drawable.ToggleSelect);
                }
                else
                {
                    EORToggleImage.SetImageResource(Resource.Drawable.ToggleUnSelect);
                    TxtEORBuffering.Text = this.Resources.GetString(Resource.String.eorOff);
                }
            }
        }

        /// <summary>
        /// Retry counterpart of SetEORStatus, with the same connected-only rule.
        /// </summary>
        private void SetEORRetryStatus()
        {
            if (QxController.IsConnected)
            {
                if (EORRetryStatus)
                {
                    TxtEORRetry.Text = this.Resources.GetString(Resource.String.eorRetryOn);
                    EORRetryToggleImage.SetImageResource(Resource.Drawable.ToggleSelect);
                }
                else
                {
                    EORRetryToggleImage.SetImageResource(Resource.Drawable.ToggleUnSelect);
                    TxtEORRetry.Text = this.Resources.GetString(Resource.String.eorRetryOff);
                }
            }
        }

        /// <summary>
        /// Update UI.
        /// </summary>
        private void UpdateView()
        {
            // Enabled state depends on QxController.IsConnected alone, and all three rows change
            // together. When disconnected, each overlay is shown, both toggle labels are forced to
            // their off text, and Enabled and Clickable are turned off. When connected this is
            // reversed, but the labels are left to SetEORStatus, SetEORRetryStatus and the send
            // methods.
            if (!QxController.IsConnected)
            {
                TxtEORBuffering.Text = this.Resources.GetString(Resource.String.eorOff);
                DisableEORBufferView.Visibility = ViewStates.Visible;
                RLEORBuffering.Enabled = false;
                RLEORBuffering.Clickable = false;

                TxtEORRetry.Text = this.Resources.GetString(Resource.String.eorRetryOff);
                DisableEORRetryView.Visibility = ViewStates.Visible;
                RLEORRetry.Enabled = false;
                RLEORRetry.Clickable = false;

                DisableEORBufferCountView.Visibility = ViewStates.Visible;
                RLEORBufferCount.Enabled = false;
                RLEORBufferCount.Clickable = false;
            }
            else
            {
                RLEORBuffering.Enabled = true;
                RLEORBuffering.Clickable = true;
                DisableEORBufferView.Visibility = ViewStates.Gone;

                RLEORRetry.Enabled = true;
                RLEORRetry.Clickable = true;
                DisableEORRetryView.Visibility = ViewStates.Gone;

                DisableEORBufferCountView.Visibility = ViewStates.Gone;
                RLEORBufferCount.Enabled = true;
                RLEORBufferCount.Clickable = true;
            }
        }

        #endregion Methods

        #region Handlers

        /// <summary>
        /// Handler to Send EOR enable/disable command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendEORCommand(object sender, EventArgs e)
        {
            // Stored before the permission check, so a passcode entered later resumes this row's
            // action.
            SelectedView = RLEORBuffering;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                // Order matters. ShowProgressDialog reapplies cached tool information through
                // ToolInfo, which refreshes EORStatus; SendEORToTool then sends the inverse of
                // that refreshed value.
                ShowProgressDialog();
                SendEORToTool();
            }
            else
            {
                // Nothing is sent yet. OnOk receives the passcode and continues from SelectedView.
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
            }
        }

        private void SendEORRetryCommand(object sender,EventArgs e)
        {
            // Stored for the same reason as in SendEORCommand, so a later passcode resumes the
            // retry toggle.
            SelectedView = RLEORRetry;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                ShowProgressDialog();
                SendEORRetryToTool();
            }
            else
            {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
            }
        }

        /// <summary>
        /// Sends the inverse of EORRetryStatus and shows the new state on the UI thread at once,
        /// without waiting for a reply; EORRetryStatus itself is left unchanged. For example, with
        /// EORRetryStatus true it calls SetEORRetry(false) and shows the retry-off text with the
        /// unselected toggle. Nothing happens when the controller is null.
        /// </summary>
        private void SendEORRetryToTool()
        {
            if (controller != null)
            {
                if (EORRetryStatus)
                {
                    controller.SetEORRetry(false);
                }
                else
                {
                    controller.SetEORRetry(true);
                }

                RunOnUiThread(() =>
                {
                    if (EORRetryStatus)
                    {
                        TxtEORRetry.Text = this.Resources.GetString(Resource.String.eorRetryOff);
                        EORRetryToggleImage.SetImageResource(Resource.Drawable.ToggleUnSelect);
                    }
                    else
                    {
                        TxtEORRetry.Text = this.Resources.GetString(Resource.String.eorRetryOn);
                        EORRetryToggleImage.SetImageResource(Resource.Drawable.ToggleSelect);
                    }
                });
            }
        }

        /// <summary>
        /// Buffering counterpart of SendEORRetryToTool. For example, EORStatus false sends
        /// SetEOR(true) and shows the on text with the selected toggle image.
        /// </summary>
        private void SendEORToTool()
        {
            if (controller != null)
            {
                if (EORStatus)
                {
                    controller.SetEOR(false);
                }
                else
                {
                    controller.SetEOR(true);
                }

                RunOnUiThread(() =>
                {
                    if (EORStatus)
                    {
                        TxtEORBuffering.Text = this.Resources.GetString(Resource.String.eorOff);
                        EORToggleImage.SetImageResource(Resource.Drawable.ToggleUnSelect);
                    }
                    else
                    {
                        TxtEORBuffering.Text = this.Resources.GetString(Resource.String.eorOn);
                        EORToggleImage.SetImageResource(Resource.Drawable.ToggleSelect);
                    }
                });
            }
        }

        /// <summary>
        /// Shows Progress dialog
        /// </summary>
        private void ShowProgressDialog()
        {
            // Both dialogs are closed first, so the loading dialog is the only one shown. Two
            // timers then close it: 1500 ms here, and 500 ms from ToolInfo when cached tool
            // information exists. Whichever fires first closes the dialog.
            CustomAlertDialog.DismissDialog();
            CustomPasscodeAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.strLoadingText), this.Resources.GetString(Resource.String.strWriteSuccessMsg), false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
            handler.PostDelayed(() =>
            {
                CustomAlertDialog.DismissDialog();
            }, 1500);

            // Wraps the cached tool information in a one-item list and applies it as if the tool
            // had reported it. This refreshes both toggle flags and the buffer count before the
            // caller sends its command.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                List<ToolInformation> ToolInfo = new List<ToolInformation>();
                ToolInfo.Add(QxToolManager.GetInstance().ToolInfo);
                this.ToolInfo(ToolInfo);
            }
        }

        /// <summary>
        /// The empty callbacks in this region satisfy the implemented listener interfaces; this
        /// screen does not react to them.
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

        /// <summary>
        /// Returns an already completed task, so a caller awaiting this callback continues at once.
        /// </summary>
        public Task OnBackup(ToolMetaData metadata, Dictionary<string, string> backup)
        {
            return Task.CompletedTask;
        }

        public void OnBackupCompleted(string message, string filename)
        {
        }

        /// <summary>
        /// Cancelling only closes the passcode dialog. SelectedView keeps its value and nothing is
        /// sent.
        /// </summary>
        public void OnCancel()
        {
            CustomPasscodeAlertDialog.DismissDialog();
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

        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            // Only the passcode dialog's OK is handled; other identifiers are ignored.
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(passcode);
            }
        }

        /// <summary>
        /// With a valid passcode it replays the action of the row stored in SelectedView, using the
        /// same progress-then-send order as the click handlers. A null controller brings the
        /// passcode dialog back instead of sending. A wrong passcode closes the dialog and shows
        /// the invalid-passcode message. An id that matches neither case does nothing.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                if (controller != null)
                {
                    switch (SelectedView.Id)
                    {
                        case Resource.Id.RLEORRetry:
                            ShowProgressDialog();
                            SendEORRetryToTool();
                            break;

                        case Resource.Id.RLEORBuffering:
                            ShowProgressDialog();
                            SendEORToTool();
                            break;
                    }
                }
                else
                {
                    CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
                }
            }
            else
            {
                CustomPasscodeAlertDialog.DismissDialog();
                ShowValidationDialog(this.Resources.GetString(Resource.String.strInvalidPasscode));
            }
        }

        /// <summary>
        /// Clears any open alert before showing the message, so the message replaces it. It reuses
        /// the PASS_CODE identifier.
        /// </summary>
        private void ShowValidationDialog(string message)
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.strAppName), message, false, false, true, this, AlertDialogIdentifiers.PASS_CODE);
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

        public void OnToolConnected(string message)
        {
            // Marshalled to the UI thread before the bottom bar view is touched.
            this.RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
            });
        }              

        public void OnToolDisconnected()
        {
            // On disconnect the stored run-cycle record is deleted and the screen closes, so it
            // does not stay open without a tool.
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
            this.Finish();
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

        public void SaveToolCycleLogs(System.Collections.Concurrent.ConcurrentDictionary<string, string> ToolCycleLogs)
        {
        }

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }

        public void ToolConfiguration(Dictionary<string, string> ToolConfig)
        {
        }

        /// <summary>
        /// Applies the first entry of the list, so the list must hold at least one item. Both flags
        /// are copied from that entry, but the buffer count is read from QxToolManager's cached
        /// tool information, not from the list. The view update runs on the UI thread, and the
        /// loading dialog is dismissed 500 ms later.
        /// </summary>
        public void ToolInfo(List<ToolInformation> toolInfo)
        {
            EORStatus = (toolInfo[0].EORBuffering.Equals(true) ? true : false);
            EORRetryStatus = (toolInfo[0].EORRetry.Equals(true) ? true : false);

            string BufferCount = ByteArrayToHexString(QxToolManager.GetInstance().ToolInfo.BufferCount);

            RunOnUiThread(() =>
            {
                TxtEORBufferCount.Text = int.Parse(BufferCount, System.Globalization.NumberStyles.HexNumber).ToString();
                UpdateView();
            });

            handler.PostDelayed(() =>
            {
                CustomAlertDialog.DismissDialog();
            }, 500);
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

        private void SetEORFailedCycle_TorqueLowLimit()
        {
            // Low-torque style: the label and arrow take the low-limit colour and a downward
            // arrow. The image is hidden while it changes and shown again at the end. The other
            // three limit helpers follow the same steps with their own row, arrow and colour.
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ArrowDownFaded);
            EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_TorqueHighLimit()
        {
            // High-torque style: an upward arrow in the high-limit colour, shared with the
            // high-angle helper.
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ArrowUpFaded);
            EORTorqueLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_AngleLowLimit()
        {
            // Low-angle style, using the same colour and downward arrow as the low-torque helper.
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ArrowDownFaded);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_AngleHighLimit()
        {
            // High-angle style, using the same colour and upward arrow as the high-torque helper.
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ArrowUpFaded);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        private void FailedCycle()
        {
            // Marks the whole cycle as failed, with the red-bordered background and the failed
            // icon. SuccessCycle is its counterpart.
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.rounded_border_red);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.Failed);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        private void SetEORSuccessCycle_TorqueLimit()
        {
            // Torque within limits: white label and no arrow.
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.tick);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.rounded_border);
        }

        private void SetEORSuccessCycle_AngleLimit()
        {
            // Angle within limits. This also resets the cycle background, but UpdateEORUI
            // overwrites it straight afterwards through FailedCycle or SuccessCycle.
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.rounded_border);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        #endregion Handlers

        #region On CloseButton Click
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            // Manual close of the cycle footer. It restores the normal footer before the
            // four-second timer would.
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }
        #endregion

        #region On UpdateProgress
        /// <summary>
        /// Updates the gang count progress bar.
        /// </summary>
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            // Runs on the UI thread. Max is set before Progress because Android clamps progress to
            // the current maximum. For example, with an old maximum of 5 and new data of 8 of 10,
            // setting Progress first would leave it at 5.
            RunOnUiThread(() =>
            {
                this.EORGangCountProgressbarImage.Max = totalGangCount;
                this.EORGangCountProgressbarImage.Progress = currentGangCount;
            });
        }
        #endregion

        #region Update EOR UI

        private void UpdateEORUI(EORModel eorData)
        {
            // Angle is shown as received. Torque arrives in Nm, is converted to the user's
            // selected unit and rounded to two decimals, so 12.3456 shows as 12.35 followed by the
            // unit text.
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            var selectedType = TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            float torqueInSelectedUnit = UpdateTorqueParams((float)eorData.EOR_Peak_Torque, TorqueUnits.Nm, selectedType);
            TxtEORTorqueLimit.Text = MathF.Round(torqueInSelectedUnit, 2) + " " + UpdateUnit(selectedType.ToString());

            // The four combined branches cover cycles where both values are out of range. Any
            // cycle with at least one value within limits falls to the else, where each value is
            // judged on its own. Angle counts as high at its limit (>=), but torque only above it
            // (>). With limits 10 to 30, an angle of 30 is high while a torque of 30 is within.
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

            // Overall pass or fail comes only from the fault-code check; the limit arrows set
            // above do not affect it.
            if(Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }

            // The gang count is shown only when the total is nonzero. For example, 3 of 10 shows
            // "3/10" and fills the bar to 3 of 10. A total of 0 leaves the bar hidden and clears
            // the text.
            if(eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count + "/" + eorData.CL_Total_GangCount;
            }
            else
            {
                TxtGangCount.Text = string.Empty;
            }
        }

        private void ValidateEORAngleUI(EORModel eorData)
        {
            // Judges angle alone: below the low limit is low, at or above the high limit is high,
            // and anything else is within limits.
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

        private void ValidateEORTorqueUI(EORModel eorData)
        {
            // Judges torque alone: below the low limit is low, strictly above the high limit is
            // high, and anything else is within limits.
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
        #endregion Update EOR UI

        #region Swipe Motion

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Swipes are detected only while the cycle footer is visible. The event is passed to
            // the base class in every case.
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
            }
            return base.OnTouchEvent(e);
        }

        public void OpenActivity()
        {
            // Opens EndOfRunActivity with no extras.
            Intent eor = new Intent(this, typeof(EndOfRunActivity));
            StartActivity(eor);
        }

        #endregion Swipe Motion

        #region EOR
        public void NotifyEOR(EORModel eorData)
        {
            // Called with each run-cycle result. The data is stored in eorInfo and everything else
            // runs on the UI thread. A null result changes no views; otherwise the cycle footer
            // replaces the normal one and UpdateEORUI fills it.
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

                // Every call, even with null data, schedules its own four-second timer that swaps
                // the footers back. Earlier timers are not cancelled, so after two quick
                // notifications the footer may close less than four seconds after the second one.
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
        #endregion EOR
    }
}
