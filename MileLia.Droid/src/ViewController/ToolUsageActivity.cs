/*
 * Shows a connected tool's usage counters (lifetime cycle count, pulse count, pulses per cycle
 * since the last refresh, ETS mode) and, on each EOR notification, a temporary footer with peak
 * torque, peak angle, limit colouring and gang-count progress. The shared static QxController
 * drives it: NotifyEOR arrives with cycle data, schedules ToolUsageData, and the controller
 * answers through ToolStatusPage, which feeds RefreshUI. OldLifecycleCount and oldPulseCount are
 * snapshots of the on-screen text taken just before new tool data is applied, and RefreshUI
 * divides the pulse delta by the cycle delta between snapshot and new data. LogStr accumulates
 * every refresh and, when debug logging is on, is written out whole each time.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using Newtonsoft.Json;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using static Android.Renderscripts.ScriptGroup;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Declaring Orientation in ConfigurationChanges keeps the activity alive instead of recreating
    /// it on rotation, and the screen is locked to portrait anyway.
    /// </summary>
    [Activity(Label = "ToolUsageActivity", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ToolUsageActivity : BaseActivity, INotifyListener, IResponseListener, IPasscodeAlertDialogListener, IAlertDialogListener, IEORListener, ISwipeGestureListener
    {
        private static readonly string TAG = typeof(ToolUsageActivity).FullName;

        /// <summary>
        /// Latest tool data; stays null until QxToolManager has ToolInfo at creation,
        /// OnToolConnected runs, or ToolStatusPage delivers data, and InitComp shows zeros while it
        /// is null.
        /// </summary>
        ToolInformation currentToolInformation;
        ToolInformation oldToolInformation;
        /// <summary>
        /// Snapshots of LifeTimeCycleCount.Text and PulseCount.Text taken before new data is
        /// applied; RefreshUI parses them as longs, so they must hold plain decimal numbers.
        /// </summary>
        string OldLifecycleCount;
        string oldPulseCount;

        /// <summary>
        /// Pulses per cycle from the last successful computation; it keeps its old value when
        /// RefreshUI skips the computation, and that old value is still logged.
        /// </summary>
        private long pulseLastCount;

        TextView LifeTimeCycleCount;
        TextView PulseCount;
        TextView PulseCountLastCycle;
        TextView ETSMode;
        /// <summary>
        /// Static, so the mode text outlives this activity and is only replaced when
        /// HomeToolSettingsFragment.IsActiveConfig is true in InitComp.
        /// </summary>
        public static string? CurrentETSMode = string.Empty;
        /// <summary>
        /// Static and obtained through GetInstance, so every instance of this activity shares one
        /// controller bound to the serial port.
        /// </summary>
        static QxController? controller;
        UsbSerialPort port;

        MileLia.Model.EORModel eorInfo;
        ImageButton refreshButton;

        /// <summary>
        /// Created on the UI thread in OnCreate, so the delayed runnables NotifyEOR posts run on
        /// the main looper and may touch views.
        /// </summary>
        Handler handler;

        private TextView TxtEORTorqueLimit;
        private TextView TxtGangCount;
        private TextView TxtEORAngleLimit;
        private LinearLayout EORCycleStatusLayout;
        private LinearLayout FooterLayout;
        private RelativeLayout EORFooterLayout;
        ImageView CycleStatusImage;
        ImageView EORTorqueLimitImage;
        ImageView EORAngleLimitImage;
        ProgressBar EORGangCountProgressbarImage;
        ImageView EORCloseImage;

        GestureDetector _detector;

        /// <summary>
        /// The toolusage layout holds every view id that InitComp looks up.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.toolusage;
            }
        }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.ToolStatusETSMode));
            ShowBackButton();
            
            SwipeGestureListener listener = new SwipeGestureListener(this, this);

            _detector = new GestureDetector(this, listener);

            // The serial port comes from shared Constants; a null port means no device was chosen
            // and no controller is set up.
            port = Utilities.Constants.SerialPort;

            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                // Registers this activity both as response listener (ToolStatusPage) and as EOR
                // listener (NotifyEOR) on the shared controller.
                controller.SetListener(this);
                controller.NotifyEOR(this);
                // The connected message needs both the controller's flag and
                // Constants.isToolConnected; with a port but either flag false, no bottom-bar
                // message is set here.
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.ToolConnectedSuccessfully));
                }

            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.no_device_selected));
            }

            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                currentToolInformation = QxToolManager.GetInstance().ToolInfo;
            }

            ShowBackButton();
            
            // This title call runs after the one at the top of OnCreate, so its string is the one
            // applied last.
            SetToolbarTitle(Resources.GetString(Resource.String.toolbar_settings));
            // InitComp must come after currentToolInformation is set, since it chooses between
            // real counts and zeros based on it.
            InitComp();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Re-registering on resume points the shared controller's callbacks back at this
            // activity after another screen may have taken them.
            if (controller != null)
            {
                controller.NotifyEOR(this);
                controller.SetListener(this);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Asks the controller for fresh usage data; the answer arrives asynchronously through
        /// ToolStatusPage, not as a return value.
        /// </summary>
        public void ToolUsageData()
        {
            if (controller != null)
            {
                controller.ToolUsageData();
            }

        }

        /// <summary>
        /// Grows for the life of the activity and is never cleared, so each saved log file contains
        /// the full history since the screen opened.
        /// </summary>
        private string LogStr = "";
        void InitComp()
        {
            LifeTimeCycleCount = FindViewById<TextView>(Resource.Id.LifeTimeCycleCount);
            PulseCount = FindViewById<TextView>(Resource.Id.PulseCount);
            PulseCountLastCycle = FindViewById<TextView>(Resource.Id.PulseCountLastCycle);
            ETSMode = FindViewById<TextView>(Resource.Id.etsMode);

            // With no active config the mode keeps whatever static value an earlier instance left
            // behind.
            if (HomeToolSettingsFragment.IsActiveConfig)
            {
                CurrentETSMode = Utility.ETSMode(QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode, this);
            }

            
            refreshButton = FindViewById<ImageButton>(Resource.Id.refreshIcon);
            refreshButton.SetImageResource(Resource.Drawable.ic_refresh_white);
            // The refresh button starts hidden; its click handler is still wired so the manual
            // refresh path works whenever it is shown.
            refreshButton.Visibility = ViewStates.Gone;
            refreshButton.Enabled = true;
           refreshButton.Click += RefreshButton_Click;

            CycleStatusImage = FindViewById<ImageView>(Resource.Id.cycleStatus);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.txtEorTorqueLimit);
            EORTorqueLimitImage = FindViewById<ImageView>(Resource.Id.eorTorqueLimitIcon);
            EORGangCountProgressbarImage = FindViewById<ProgressBar>(Resource.Id.eorGangCountProgressbarIcon);
            TxtGangCount = FindViewById<TextView>(Resource.Id.gangCountTxt);
            EORCloseImage = FindViewById<ImageView>(Resource.Id.eorCloseIcon);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.txtEorAngleLimit);
            EORCycleStatusLayout = FindViewById<LinearLayout>(Resource.Id.cycleStatusLayout);
            FooterLayout = FindViewById<LinearLayout>(Resource.Id.footerLayout);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.eorFooterLayoutContainer);
            EORAngleLimitImage = FindViewById<ImageView>(Resource.Id.eorAngleLimitIcon);
            EORCloseImage.Click += OnEORCloseIconClick;

            if (currentToolInformation != null)
            {
                PulseCountLastCycle.Text = "0";
                LifeTimeCycleCount.Text = currentToolInformation.LifeTimeCycleCount.ToString();
                String pc = Util.ByteArrayToHexString(currentToolInformation.PulseCount);
                // PulseCount is two bytes, so int.Parse cannot overflow here; RefreshUI parses the
                // same bytes as long.
                PulseCount.Text = int.Parse(pc, System.Globalization.NumberStyles.HexNumber).ToString();
                // The ETS check reads QxToolManager's ToolInfo, not currentToolInformation, though
                // the two are the same object when set in OnCreate.
                if (QxToolManager.GetInstance().ToolInfo.ETSQXEnabled)
                {
                    if (!string.IsNullOrEmpty(CurrentETSMode))
                    {
                        // The mode text keeps its full form when it matches Utility.ETSMode(0);
                        // any other mode has its first two characters removed before display.
                        var modeTxt = CurrentETSMode.Equals(Utility.ETSMode(0, this)) ? CurrentETSMode : CurrentETSMode.Remove(0, 2);
                        ETSMode.Text = Resources.GetString(Resource.String.ToolStatusETSMode) + ":" + modeTxt;
                    }
                }
                else
                {
                    ETSMode.Text = Resources.GetString(Resource.String.ToolStatusETSMode) + ":" + Utility.ETSMode(0, this);
                }
            }
            else
            {
                LifeTimeCycleCount.Text = "0";
                PulseCount.Text = "0";
                PulseCountLastCycle.Text = "0";
                ETSMode.Text = "ETS Mode: ";
            }
        }

        /// <summary>
        /// Manual refresh: disables the button until ToolStatusPage re-enables it, snapshots the
        /// shown counts, logs them, then requests new usage data.
        /// </summary>
        void RefreshButton_Click(object? sender, EventArgs e)
        {
            refreshButton.Enabled = false;
            oldPulseCount = PulseCount.Text;
            OldLifecycleCount = LifeTimeCycleCount.Text;

            LogStr = LogStr + "***********Old pulse count:" + oldPulseCount + "\n";
            LogStr = LogStr + "**********Old Lifecycle count:" + OldLifecycleCount + "\n";

            SaveToFile(LogStr);
            ToolUsageData();
        }

        /// <summary>
        /// Writes only when Constants.SAVE_DEBUG_LOGS is set; the file name is stamped to the
        /// minute and WriteAllText replaces content, so writes in the same minute overwrite one
        /// file with the latest full LogStr.
        /// </summary>
        private void SaveToFile(string logStr)
        {
            try
            {
                if (Constants.SAVE_DEBUG_LOGS)
                {
                    FileManager mgr = new FileManager();
                    string filename = "Log_ToolUsage" + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt";
                    System.IO.File.WriteAllText(mgr.CreatePathToFile(FileManager.LOGS, filename), logStr + "at :" + DateTime.Now.ToString("yyyyMMddHHmm"));
                }
            }
            catch (Exception e)
            {
                // Any I/O failure is logged and swallowed so logging never interrupts the screen.
                Android.Util.Log.Debug("Exception", e.ToString());
            }
        }

        /// <summary>
        /// Controller callback with new tool data. Snapshots are taken from the on-screen text
        /// before currentToolInformation is replaced, so RefreshUI compares what was shown with
        /// what just arrived.
        /// </summary>
        public void ToolStatusPage(ToolInformation? toolInformation)
        {
            refreshButton.Enabled = true;
            OldLifecycleCount = LifeTimeCycleCount.Text;
            oldPulseCount = PulseCount.Text;
            currentToolInformation = toolInformation;

            RefreshUI();

        }

        /// <summary>
        /// Recomputes counts only when the lifetime cycle count changed. Example: shown 10 cycles
        /// and 1200 pulses, new data 13 cycles and 1290 pulses gives (1290 − 1200) / (13 − 10) = 30
        /// pulses per cycle, using integer division.
        /// </summary>
        private void RefreshUI()
        {
            try
            {
                // An empty snapshot means nothing was captured yet, so only the log section runs.
                if (!string.IsNullOrEmpty(OldLifecycleCount))
                {
                    // Compares as strings; equal text means the count did not move and the
                    // displayed values stay as they are.
                    if (!OldLifecycleCount.Equals(currentToolInformation.LifeTimeCycleCount.ToString()))
                    {
                        string pc = Util.ByteArrayToHexString(currentToolInformation.PulseCount);
                        // Parsed as long here, while InitComp parses the same bytes with
                        // int.Parse.
                        long newPulseCount = long.Parse(pc, System.Globalization.NumberStyles.HexNumber);

                        // View updates are posted with RunOnUiThread because this callback is not
                        // guaranteed to run on the UI thread.
                        RunOnUiThread(() =>
                        {
                            PulseCount.Text = newPulseCount.ToString();
                            PulseCountLastCycle.Text = "0";
                        });
                        
                        try
                        {
                            // A cycle delta of zero throws DivideByZeroException, handled below; a
                            // malformed snapshot throws a format error that escapes to the outer
                            // catch, leaving the last-cycle value at 0.
                            pulseLastCount = ((newPulseCount - long.Parse(oldPulseCount)) / (long.Parse(currentToolInformation.LifeTimeCycleCount.ToString()) - (long.Parse(OldLifecycleCount))));
                            RunOnUiThread(() =>
                            {
                                LifeTimeCycleCount.Text = currentToolInformation.LifeTimeCycleCount.ToString();
                                // A negative result, where the new pulse count is below the
                                // snapshot, is shown as 0 instead.
                                if (pulseLastCount < 0)
                                {
                                    PulseCountLastCycle.Text = "0";
                                }
                                else
                                {
                                    PulseCountLastCycle.Text = pulseLastCount.ToString();
                                }

                            });

                        }
                        catch (DivideByZeroException)
                        {
                            // With no cycle delta, the lifetime count is still updated but the
                            // per-cycle value is reset to 0.
                            RunOnUiThread(() =>
                            {
                                LifeTimeCycleCount.Text = currentToolInformation.LifeTimeCycleCount.ToString();
                                PulseCountLastCycle.Text = "0";

                            });
                        }
                        
                    }
                }
                // PulseCount.Text is read here right after the UI update was posted, so it may
                // still hold the earlier value when this runs off the UI thread.
                LogStr = LogStr + "New pulse count:" + PulseCount.Text + "\n";
                LogStr = LogStr + "New Lifecycle count:" + currentToolInformation.LifeTimeCycleCount.ToString() + "\n";
                LogStr = LogStr + "Pulse Last count:" + pulseLastCount.ToString() + "\n";
                LogStr = LogStr + "**********************************************" + "\n";

                SaveToFile(LogStr);

            }
            catch (Exception e)
            {
                // Every other failure, including a null currentToolInformation, is swallowed; the
                // screen keeps its previous values and nothing is logged.
                string msg = e.Message;
            }
        }


        /// <summary>
        /// These listener callbacks have empty bodies: the controller may call them, but this
        /// screen takes no action on them.
        /// </summary>
        public void OnConnect(string toolId, string toolModelNumber, string toolSerialNumber)
        {
        }

        public void OnResponse(string str)
        {
        }

        /// <summary>
        /// Closes any open alert or passcode dialog first, then shows a restore-in-progress dialog
        /// that reports back to this activity under RESTORE_IN_PROGRESS.
        /// </summary>
        void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomPasscodeAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this,
               Resources.GetString(Resource.String.backup_restore_restoring_tool_parameters),
               Resources.GetString(Resource.String.restore_in_progress),
               false,
               false,
               false,
               this,
               AlertDialogIdentifiers.RESTORE_IN_PROGRESS);

        }
        public void OnRestore(string str)
        {
        }

        public void OnError(string errorMsg)
        {
        }

        public void ConnectedToolInformation(ToolInformation ToolInfo)
        {
        }

        public void ToolPasscode(string Passcode)
        {
        }

        public void RestoreValidationListenerHandler(string msg, bool success)
        {
        }

        public void ValidateWritePermissionsInBackup()
        {
        }

        public void ToolConfiguration(Dictionary<string, string> ToolConfig)
        {
        }

        public void SaveConfiguration(ToolMetaData metadata, Dictionary<string, string> ToolConfiguration)
        {
        }

        public void LoadConfiguration(string str)
        {

        }

        public void SaveToolCycleLogs(ConcurrentDictionary<string, string> ToolCycleLogs)
        {

        }

        /// <summary>
        /// Returns a completed task so callers awaiting the backup callback continue at once.
        /// </summary>
        public Task OnBackup(ToolMetaData metadata, Dictionary<string, string> backup)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Picks up the tool manager's current info so later EOR and refresh callbacks have an
        /// object to update.
        /// </summary>
        public void OnToolConnected(string message)
        {
            currentToolInformation = QxToolManager.GetInstance().ToolInfo;
        }

        /// <summary>
        /// On disconnect the stored EOR record is deleted from the database and the screen closes.
        /// </summary>
        public void OnToolDisconnected()
        {
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
            Finish();
        }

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

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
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

        public void ConnectedToolStatus(ToolInformation toolInformation)
        {
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
        }

        public void OnCancel()
        {
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
        }

        /// <summary>
        /// Low-limit styling for torque: warning icon and text tinted in the low-limit colour; the
        /// high-limit variants below use the close icon and a different colour.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_warning_white);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_close_white);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_warning_white);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_close_white);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Overall cycle result styling: fail background and fail icon on the cycle status area.
        /// </summary>
        private void FailedCycle() 
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.custom_cycle_stauts_bg_fail);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_cycle_status_fail);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_cycle_status_pass);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.custom_cycle_stauts_bg);
        }

        /// <summary>
        /// The background set here is always overwritten afterwards by FailedCycle or SuccessCycle
        /// in UpdateEORUI, which decide the overall status from fault codes.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.custom_cycle_stauts_bg);
            EORAngleLimitImage.Visibility= ViewStates.Gone;
        }

        /// <summary>
        /// Closing the EOR footer by hand restores the normal footer before the 4-second timer in
        /// NotifyEOR would.
        /// </summary>
        private void OnEORCloseIconClick(object? sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Posted to the UI thread; Max is set before Progress so the progress value is read
        /// against the new total.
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
        /// Called on the UI thread from NotifyEOR. Limit styling and the overall pass/fail status
        /// are decided separately: limits colour the torque and angle fields, while fault codes
        /// alone choose the cycle status image.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            // Peak angle is shown as received, with no unit conversion.
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();

            var torqueUnits = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());

            // Peak torque arrives in Nm and is converted to the user's chosen units before
            // display.
            float peakTorque = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, torqueUnits);

            TxtEORTorqueLimit.Text = MathF.Round(peakTorque, 2) + " " + Util.UpdateUnit(torqueUnits.ToString());

            // Limit checks compare the raw peak torque against the limits, not the converted
            // display value. When angle and torque are both out of range the two styles are set
            // together; otherwise each axis is checked on its own.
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

            // Fault codes alone choose fail or pass, so a cycle within both limits can still show
            // as failed.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }

            // A total gang count of zero means no gang counting; the progress bar stays hidden
            // from the start of this method and the text is cleared.
            if(eorData.CL_Total_GangCount != 0)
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
        /// Example: low limit 20, high limit 90; a peak of 15 gets low styling, 90 gets high
        /// styling, and 45 is styled as passing.
        /// </summary>
        private void ValidateEORAngleUI(EORModel eorData)
        {
            if(eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
            }
            else if(eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
            }
            else
            {
                SetEORSuccessCycle_AngleLimit();
            }
        }

        /// <summary>
        /// Unlike the angle check, a peak torque exactly equal to the high limit passes here.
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
        /// EOR callback from the controller. On the UI thread it copies the new lifetime count into
        /// the current tool data, asks for fresh usage data after 300 ms, shows the EOR footer in
        /// place of the normal one, fills it, and hides it again after 4 seconds.
        /// </summary>
        public void NotifyEOR(EORModel eorData)
        {
            eorInfo = new MileLia.Model.EORModel();
            eorInfo = eorData;

            RunOnUiThread(() =>
            {
                // currentToolInformation stays null when no tool info existed at creation and
                // no connect callback has fired.
                if (currentToolInformation != null)
                {
                    // The delayed ToolUsageData reply goes through ToolStatusPage, which snapshots
                    // the on-screen text rather than this object, so this change alone does not
                    // move the displayed count.
                    currentToolInformation.LifeTimeCycleCount = eorData.LifeTimeCycleCount;
                }
                var cyclecount = eorData.CycleCount;

                //fetch usage data to refresh pulse count and life time count
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    ToolUsageData();
                }), 300);

                if (eorInfo != null)
                {
                    // The footers are swapped only when the EOR footer is not already showing, so
                    // repeated notifications just refresh its contents.
                    if (EORFooterLayout.IsShown == false)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }

                    UpdateEORUI(eorInfo);
                    
                }

                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    // The timer leaves things alone if the footer was already closed by hand; each
                    // notification posts its own timer.
                    if (EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }
                    
                }), 4000);
            });
        }

        /// <summary>
        /// The swipe detector only sees touches while the EOR footer is visible, and the base
        /// handler always gets the event afterwards.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent? e)
        {
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
            }

            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Starts EndOfRunActivity on top of this screen without finishing it, so going back
        /// returns here.
        /// </summary>
        public void OpenActivity()
        {
            var intent = new Intent(this, typeof(EndOfRunActivity));
            StartActivity(intent);
        }
    }
}
