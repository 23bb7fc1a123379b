/*
 * Shows a confirm-or-cancel screen for factory resetting a tool reached over a USB serial port,
 * and shows end-of-run (EOR) results in a footer panel while the screen is open. OnCreate takes
 * the shared port from Constants and gets the QxController for it. It registers this activity for
 * controller responses and EOR events, then InitComp wires the buttons. Confirming sends the reset
 * command, rebuilds the strategy state held in static fields on HomeToolSettingsFragment, and
 * shows a completion dialog that leads to the activity closing. EOR events are marshalled to the
 * UI thread, swap the normal footer for the EOR footer, and colour the torque and angle values
 * against their limits; the panel is hidden again after four seconds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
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
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;
using Util = MileLia.Utilities.Util;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Orientation changes are declared as handled and the screen is locked to portrait, so
    /// rotating the device does not recreate the activity and rerun OnCreate.
    /// </summary>
    [Activity(Label = "ToolResetActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ToolResetActivity : BaseActivity, INotifyListener, IResponseListener, IPasscodeAlertDialogListener, IAlertDialogListener, IEORListener, ISwipeGestureListener
    {
        /// <summary>
        /// Created in OnCreate with this activity as the swipe callback target; OnTouchEvent feeds
        /// it only while the EOR footer is visible.
        /// </summary>
        private GestureDetector _detector;
        private Button BtnOkReset;
        private Button BtncancelReset;
        /// <summary>
        /// Static, so it holds the controller from the most recent OnCreate. It stays null if no
        /// serial port was available, which ResetToolFAC checks before sending the reset command.
        /// </summary>
        static QxController controller;
        UsbSerialPort port;
        /// <summary>
        /// Created in OnCreate on the UI thread, so the delayed runnables posted to it (dialog
        /// dismissal, EOR footer hiding) also run on the UI thread.
        /// </summary>
        private Handler handler;
        /// <summary>
        /// Set true once a reset has gone through ResetToolFAC; it is static and nothing here
        /// clears it, so the value outlives this activity.
        /// </summary>
        public static bool IsRest;
        /// <summary>
        /// Latest record passed to NotifyEOR. The queued UI action reads this field when it runs,
        /// not when it was queued.
        /// </summary>
        private EORModel eorInfo;
        private TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout, FooterLayout;
        RelativeLayout EORFooterLayout;
        private ImageView CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage;
        private ProgressBar EORGangCountProgressbarImage;
        ImageView EORCloseImage;

        /// <summary>
        /// Toolbar and swipe detection are set up first, then the controller, and InitComp runs
        /// last. All of InitComp's FindViewById lookups depend on the layout from LayoutResource
        /// being in place.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.txt_resetassemblytool));
            ShowBackButton();
            SwipeGestureListener gestureListener = new SwipeGestureListener(this, this);
            _detector = new GestureDetector(this, gestureListener);
            // Constants.SerialPort is shared state. When it is null, no controller or listener is
            // registered, and the bottom bar asks the user to connect.
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                // After these two registrations, controller responses and EOR events are delivered
                // to this activity's IResponseListener and IEORListener methods.
                controller.SetListener(this);
                controller.NotifyEOR(this);
                // The no-alarms text appears only when both the controller and the Constants flag
                // report a connection; otherwise the bottom bar is left unchanged.
                if (QxController.IsConnected && Constants.isToolConnected)
                    SetBottomBarNotifications(Resources.GetString(Resource.String.no_active_alarms));
            }
            else
                SetBottomBarNotifications(Resources.GetString(Resource.String.connect_switch_to_communicate));

            ShowBackButton();
            SetToolbarTitle(Resources.GetString(Resource.String.txt_resetassemblytool));
            InitComp();
        }
        /// <summary>
        /// Caches every footer and EOR view used by the EOR methods below and attaches the
        /// close-icon and button click handlers.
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
            EORCloseImage.Click += OnEORCloseIconClick;
            //alert dialog buttons
            BtncancelReset = FindViewById<Button>(Resource.Id.BtncancelReset);
            BtnOkReset = FindViewById<Button>(Resource.Id.BtnOkReset);
            BtncancelReset.Click += CancelResetProcess;
            BtnOkReset.Click += ResetToolFAC;
        }

        /// <summary>
        /// Appends one zero for each k from 1 to 32. ResetToolFAC first replaces the list with an
        /// empty one, so after a reset it holds exactly 32 zeros. Calling this without that
        /// replacement would push the list past 32 entries.
        /// </summary>
        public void TorqueAngleStrategy()
        {
            for (int k = 1; k <= 32; k++)
                HomeToolSettingsFragment.TorqueAngleStrategyList.Add(0);
        }

        /// <summary>
        /// Same pattern as TorqueAngleStrategy for the prevailing list: 32 zeros appended to
        /// whatever the list already contains.
        /// </summary>
        public void PrevailingStrategy()
        {
            for (int k = 1; k <= 32; k++)
                HomeToolSettingsFragment.PrevailingStrategyList.Add(0);
        }

        /// <summary>
        /// Does nothing unless QxController reports a connection. When connected, the local
        /// strategy state is reset even if controller is null and no command was sent.
        /// </summary>
        private void ResetToolFAC(object sender, EventArgs e)
        {
            if (QxController.IsConnected)
            {
                if (controller != null)
                    controller.FACRestTool();

                //Prevailing Strategy
                HomeToolSettingsFragment.IsPrevailingStrategy = false;
                // A fresh list followed by PrevailingStrategy yields exactly 32 zeros. Both lists
                // are static on the fragment, so other screens see the reset values.
                HomeToolSettingsFragment.PrevailingStrategyList = new List<int>();
                PrevailingStrategy();
                HomeToolSettingsFragment.PreviousStrategy = string.Empty;

                //Torque and Angle Strategy
                HomeToolSettingsFragment.IsTorqueAngleStrategy = false;
                HomeToolSettingsFragment.TorqueAngleStrategyList = new List<int>();
                TorqueAngleStrategy();
                HomeToolSettingsFragment.PreviousStrategy = string.Empty;

                // Clears the shared count of steps programmed in the first configuration along
                // with the strategy state.
                Constants.StepsProgrammedInConfig1 = 0;

                IsRest = true;
                // The null check keeps StartsWith from throwing when the display software version
                // is unknown; such tools take the else branch. Versions starting with "100." close
                // the whole activity after 8000 ms (8 s). Other versions only dismiss the dialog
                // after 30000 ms (30 s), leaving the activity open until OnOk runs.
                if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null && QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("100."))
                {
                    // Passing this as listener with RESET_TOOL routes the dialog's OK to
                    // OnOk(AlertDialogIdentifiers), which finishes the activity.
                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.ConfigComplete), Resources.GetString(Resource.String.ConfigCompleteMessage), false, false, false, this, AlertDialogIdentifiers.RESET_TOOL);
                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                        CustomAlertDialog.DismissDialog();
                        Finish();
                    }), 8000);
                }
                else
                {
                    // Differs from the branch above only in the sixth argument (true here) and in
                    // the timer that follows.
                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.ConfigComplete), Resources.GetString(Resource.String.ConfigCompleteMessage), false, false, true, this, AlertDialogIdentifiers.RESET_TOOL);
                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                        CustomAlertDialog.DismissDialog();
                    }), 30000);
                }
            }
        }

        /// <summary>
        /// Closes the screen without sending a command or touching the shared strategy state, so
        /// nothing is reset.
        /// </summary>
        private void CancelResetProcess(object sender, EventArgs e)
        {
            Finish();
        }

        public void ConnectedToolInformation(ToolInformation ToolInfo)
        {
            throw new NotImplementedException();
        }

        public void ConnectedToolStatus(ToolInformation toolInformation)
        {
            throw new NotImplementedException();
        }

        public void IsFileExists(bool FileExists)
        {
            throw new NotImplementedException();
        }

        public void LoadConfiguration(string str)
        {
            throw new NotImplementedException();
        }

        public Task OnBackup(ToolMetaData metadata, Dictionary<string, string> backup)
        {
            throw new NotImplementedException();
        }

        public void OnBackupCompleted(string message, string filename)
        {
            throw new NotImplementedException();
        }

        public void OnCancel()
        {
            throw new NotImplementedException();
        }

        public void OnConnect(string toolId, string toolModelNumber, string toolSerialNumber)
        {
            throw new NotImplementedException();
        }

        public void OnError(string errorMsg)
        {
            throw new NotImplementedException();
        }

        public void OnLoadConfiguration(string message)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The passcode overload ignores its call; only the single-argument overload closes the
        /// screen.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
        }

        /// <summary>
        /// Finishes for any identifier, not just RESET_TOOL, because dialogEnum is never inspected.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            Finish();
        }

        /// <summary>
        /// Controller responses are ignored here; only the EOR and disconnect callbacks affect this
        /// screen.
        /// </summary>
        public void OnResponse(string str)
        {
        }

        public void OnRestore(string str)
        {
            throw new NotImplementedException();
        }

        public void OnRestoreCompleted(string message)
        {
            throw new NotImplementedException();
        }

        public void OnSaveConfigurationCompleted(string message, string filename)
        {
            throw new NotImplementedException();
        }

        public void OnSaveToolCycleLogs(string message)
        {
            throw new NotImplementedException();
        }

        public void OnToolConnected(string message)
        {
        }

        /// <summary>
        /// Deletes the stored EOR record through the application's DbManager when the tool
        /// disconnects; the footer on screen is left as it is.
        /// </summary>
        public void OnToolDisconnected()
        {
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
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

        public void ToolInfo(List<ToolInformation> toolInfo)
        {
        }

        public void ToolPasscode(string Passcode)
        {
            throw new NotImplementedException();
        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {
            throw new NotImplementedException();
        }

        public void ValidateWritePermissionsInBackup()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Low-limit style for torque: text and arrow get the low-limit colour shared with the
        /// angle-low case. The image is hidden, swapped to the low arrow and shown again.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.arrow_low);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// High-limit style for torque: uses the arrow drawable and the high-limit colour shared
        /// with SetEORFailedCycle_AngleHighLimit.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.arrow);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Angle counterpart of SetEORFailedCycle_TorqueLowLimit, with the same drawable and
        /// colour.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.arrow_low);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Angle counterpart of SetEORFailedCycle_TorqueHighLimit.
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.arrow);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Marks the whole cycle as failed via the cycle_failed background and the fail icon,
        /// whatever the per-value colouring shows.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Color.cycle_failed);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.fail);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Resets the torque value to white and hides its arrow. Unlike the angle success method,
        /// it leaves the cycle status background alone.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.pass);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Color.cycle_success);
        }

        /// <summary>
        /// Also sets the success background, but UpdateEORUI always calls FailedCycle or
        /// SuccessCycle afterwards, which sets the final background.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Color.cycle_success);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Swaps the footers back immediately; the four-second timer from NotifyEOR then finds the
        /// EOR footer hidden and does nothing.
        /// </summary>
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }
        
        /// <summary>
        /// Posts to the UI thread so it can be called from any thread. Max is set before Progress
        /// because ProgressBar clamps progress to the current max. For example, with an old Max of
        /// 5, new total 10 and current 8, setting Progress first would store 5.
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
        /// The progress bar is hidden first and shown again only when a total gang count exists.
        /// Peak torque is taken as Nm and converted to the user's selected unit. It is then rounded
        /// to two decimals: 12.3456 becomes "12.35" followed by the unit label.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            Util.TorqueUnits currentTorqueUnit = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            float eor_torque = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, currentTorqueUnit);
            TxtEORTorqueLimit.Text = (MathF.Round(eor_torque, 2).ToString() + " " + Util.UpdateUnit(currentTorqueUnit.ToString()));

            // The four combined branches cover the cases where both angle and torque are out of
            // range; anything else is checked per value. The high checks differ: angle uses >= but
            // torque uses >. An angle of 90 with high limit 90 is flagged high, while a torque of
            // 10 with high limit 10 passes.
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
            // The pass/fail status comes only from Utility.ValidateEORFaultCodes. A true result
            // shows failure even when both values are within limits, and false shows success even
            // when a value is coloured as out of range.
            if (Utility.ValidateEORFaultCodes(eorData))
                FailedCycle();
            else
                SuccessCycle();

            // A total of zero means no gang count: the text is cleared and the bar stays hidden.
            // With 3 of 8, the text reads "3/8" and the bar gets Max 8, Progress 3.
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount.ToString();
            }
            else
                TxtGangCount.Text = string.Empty;
        }

        /// <summary>
        /// Low is checked before high, and the first match returns. Angle passes only when low
        /// limit &lt;= angle &lt; high limit.
        /// </summary>
        private void ValidateEORAngleUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
                return;
            }

            if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                return;
            }
            SetEORSuccessCycle_AngleLimit();
        }

        /// <summary>
        /// Torque passes when low limit &lt;= torque &lt;= high limit; both bounds are inclusive,
        /// unlike the angle check.
        /// </summary>
        private void ValidateEORTorqueUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                return;
            }
            if (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_TorqueHighLimit();
                return;
            }
            SetEORSuccessCycle_TorqueLimit();
        }

        /// <summary>
        /// Safe to call from a non-UI thread, since all view work is queued through RunOnUiThread.
        /// The footer swap happens only if the EOR footer is not already shown.
        /// </summary>
        public void NotifyEOR(EORModel eorData)
        {
            eorInfo = new EORModel();
            eorInfo = eorData;
            RunOnUiThread(() =>
            {
                // check for null for eor data
                if (eorInfo != null)
                {
                    //hide footer layout and show eor footer if it is not visible
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    //update eor UI 
                    UpdateEORUI(eorInfo);
                }
                // Queued on every call, even when the record is null. The visibility check makes
                // it do nothing if the close icon already hid the panel.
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
        /// Swipes reach the detector only while the EOR footer is visible. The base result is
        /// always returned, so detection never consumes the event.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (EORFooterLayout.Visibility == ViewStates.Visible)
                _detector.OnTouchEvent(e);
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Starts EndOfRunActivity on top of this screen with a plain intent that carries no
        /// extras.
        /// </summary>
        public void OpenActivity()
        {
            Intent i = new Intent(this, typeof(EndOfRunActivity));
            StartActivity(i);
        }

        /// <summary>
        /// Supplies the layout whose view IDs InitComp looks up; every Resource.Id used above must
        /// exist in it.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.window_resettool_successful;
            }
        }

    }
}
