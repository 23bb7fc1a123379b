/*
 * Shows the result of the most recent tightening cycle (end of run) reported by a connected tool,
 * and keeps the screen updated as new results arrive. On creation it registers itself with the
 * shared QxController for the serial port, so later results come in through NotifyEOR. It then
 * fills the screen from the first stored EOR record, if there is one. Each record flows through
 * two steps: SetEORText writes the peak, target and limit values into two tiles, and UpdateEORUI
 * styles the cycle, tile and limit indicators as passed or failed and lists up to three active
 * fault codes. Most listener callbacks are left empty; only connect, disconnect and EOR
 * notifications change the screen.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Utilities;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "EndOfRunActivity",
          Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation,
          ScreenOrientation = ScreenOrientation.Portrait)]
    public class EndOfRunActivity : BaseActivity, INotifyListener, IResponseListener, IEORListener
    {
        Handler handler;
        UsbSerialPort port;

        /// <summary>
        /// Static, so every instance of this screen shares the same controller reference; it is
        /// reassigned each time OnCreate finds a serial port.
        /// </summary>
        static QxController controller;

        FrameLayout CycleStatusMainFrame;
        ImageView CycleStatusImage;
        FrameLayout TorqueMainFrame;
        FrameLayout AngleMainFrame;

        TextView TorqueLowLimitTextView;
        TextView AngleLowLimitTextview;
        TextView CycleStatusTextView;
        TextView TorqueStatusTextView;
        TextView AngleStatusTextView;
        TextView TorqueHighLimitTextView;
        TextView AngleHighLimitTextView;
        TextView TorqueTargetTextview;
        TextView PeakAngleTargetTextview;
        TextView AngleTileText;
        TextView StatusTextView, StepIdTextview, AngleTextView, PeakTorqueTextview, PeakTorqueUnitTextview;
        ImageView TorqueLowLimitImage, TorqueHighLimitImage, AngleHighLimitImage, AngleLowLimitImage;
        TextView Status1TextView, StepIdTextView;
        /// <summary>
        /// Records read from the database in InitComp; only the first entry is ever displayed.
        /// </summary>
        List<EORModel> eorData;

        FrameLayout FaultCodeMainFrame;
        TextView FaultCodeText1, FaultCodeText2, FaultCodeText3;
        /// <summary>
        /// Filled by SetFaultCodeText in a fixed order that must line up index by index with
        /// faultCodes.
        /// </summary>
        List<int> lstFaultCodeBit;
        /// <summary>
        /// Localized fault labels built by FaultCodes; entry i names the fault whose flag sits at
        /// index i of lstFaultCodeBit.
        /// </summary>
        List<string> faultCodes;

        protected override int LayoutResource => Resource.Layout.activity_EoR;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            handler = new Handler();

            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.endOfRun));
            ShowBackButton();

            // The port is set up elsewhere and held in Constants; a null port means no tool link
            // is available to this screen.
            port = Constants.SerialPort;

            if (port != null)
            {
                // The controller gets this activity and the port, then this activity is set as its
                // response listener and its EOR listener, so later results reach NotifyEOR.
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.NotifyEOR(this);

                // The connected label is shown only when both the controller and the shared tool
                // flag report a connection; otherwise the bottom bar is left unchanged.
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.connected));
                }
            }
            else
            {
                // Without a port no listener is registered, so the screen shows only what is
                // already stored and does not receive new results.
                SetBottomBarNotifications(Resources.GetString(Resource.String.torqueToolBusyAlert));
            }

            ShowBackButton();
            SetToolbarTitle(Resources.GetString(Resource.String.endOfRun));

            // Views are looked up after the toolbar setup; InitComp also draws the stored result,
            // so it must run after base.OnCreate has set the layout.
            this.InitComp();
        }

        /// <summary>
        /// Binds every view used later and then shows the stored result. All the view fields must
        /// be assigned here before any SetEORText or UpdateEORUI call, including those made by
        /// NotifyEOR.
        /// </summary>
        private void InitComp()
        {

            this.CycleStatusMainFrame = FindViewById<FrameLayout>(Resource.Id.cyclestatus_frame);
            this.CycleStatusImage = FindViewById<ImageView>(Resource.Id.CyclestatusImage);

            StatusTextView = FindViewById<TextView>(Resource.Id.status_text_view);
            Status1TextView = FindViewById<TextView>(Resource.Id.status1_text_view);
            FaultCodeMainFrame = FindViewById<FrameLayout>(Resource.Id.faultcode_frame);
            FaultCodeText1 = FindViewById<TextView>(Resource.Id.faultcode_text_view);
            FaultCodeText2 = FindViewById<TextView>(Resource.Id.faultcode_text1_view);
            FaultCodeText3 = FindViewById<TextView>(Resource.Id.faultcode_text2_view);

            PeakTorqueUnitTextview = FindViewById<TextView>(Resource.Id.textview_torque_unit);
            PeakTorqueTextview = FindViewById<TextView>(Resource.Id.textview_torque);

            TorqueMainFrame = FindViewById<FrameLayout>(Resource.Id.Torquemain_frame);
            TorqueLowLimitTextView = FindViewById<TextView>(Resource.Id.torquelowlimittextview);
            TorqueHighLimitTextView = FindViewById<TextView>(Resource.Id.torquehighlimittextview);
            TorqueTargetTextview = FindViewById<TextView>(Resource.Id.torquetargettextview);
            TorqueLowLimitImage = FindViewById<ImageView>(Resource.Id.torquelowlimitimageview);

            CycleStatusTextView = FindViewById<TextView>(Resource.Id.CyclestatusTextview);
            TorqueStatusTextView = FindViewById<TextView>(Resource.Id.Torquestatustextview);
            TorqueHighLimitImage = FindViewById<ImageView>(Resource.Id.torquehighlimitimageview);
            AngleTileText = FindViewById<TextView>(Resource.Id.angletiletext);
            PeakAngleTargetTextview = FindViewById<TextView>(Resource.Id.peakangletargetlayout);
            AngleHighLimitTextView = FindViewById<TextView>(Resource.Id.anglehighlimittextview);
            AngleHighLimitImage = FindViewById<ImageView>(Resource.Id.anglehighlimitimageview);
            AngleLowLimitTextview = FindViewById<TextView>(Resource.Id.anglelowlimittextview);
            AngleLowLimitImage = FindViewById<ImageView>(Resource.Id.anglelowlimitimageview);
            AngleStatusTextView = FindViewById<TextView>(Resource.Id.Anglestatustextview);
            AngleMainFrame = FindViewById<FrameLayout>(Resource.Id.Anglemain_frame);

            // When records exist, only index 0 is shown: values first through SetEORText, then
            // pass or fail styling through UpdateEORUI.
            eorData = MileLiaApplication.Instance.DbManager.ListEORDataRecords();
            if (eorData != null && eorData.Count > 0)
            {
                this.SetEORText(eorData[0]);
                this.UpdateEORUI(eorData[0]);
            }
            else
            {
                // With no stored record (null or empty list) the cycle, angle, torque and fault
                // frames are all hidden, leaving just the toolbar and bottom bar until a result
                // arrives.
                CycleStatusMainFrame.Visibility = ViewStates.Gone;
                AngleMainFrame.Visibility = ViewStates.Gone;
                TorqueMainFrame.Visibility = ViewStates.Gone;
                FaultCodeMainFrame.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Back arrow handling: the home item clears the tool manager's configuration-read request
        /// flag before closing the screen.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Controller.QxToolManager.GetInstance().ReadConfigurationRequest = false;
                Finish();
            }

            // Always returns false, so menu handling is never marked as consumed here, for the
            // home item as well as any other.
            return false;
        }

        /// <summary>
        /// Looks up the user's selected torque unit and returns its display string from the
        /// resources.
        /// </summary>
        public string GetCurrentTorqueUnit()
        {
            var setTorqueUnit = Utility.GetSelectedTorqueUnits();
            Util.TorqueDispUnits(setTorqueUnit);
            return Utility.UpdateSelectedTorqueUnitResourceString(this, setTorqueUnit);
        }

        /// <summary>
        /// Writes the values of one record into the two tiles and makes the cycle, angle and torque
        /// frames visible. Torque values are stored in Nm and converted to the selected unit, then
        /// rounded to two decimals; for example a converted 12.3456 shows as 12.35. Angle values
        /// are shown as stored, labelled in degrees. For a strategy other than TORQUE or ANGLE only
        /// the frames are made visible and the texts keep their earlier content.
        /// </summary>
        private void SetEORText(EORModel eorData)
        {
            CycleStatusMainFrame.Visibility = ViewStates.Visible;
            AngleMainFrame.Visibility = ViewStates.Visible;
            TorqueMainFrame.Visibility = ViewStates.Visible;
            Util.TorqueUnits settedunit = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());

            // TORQUE strategy: the main tile holds peak torque, its limits and the target; the
            // second tile holds peak angle and the angle limits.
            if (eorData.EOR_Strategy == (int)StrategyType.TORQUE)
            {
                float TorquePT = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, settedunit);
                PeakTorqueTextview.Text = System.MathF.Round(TorquePT, 2).ToString();
                PeakTorqueUnitTextview.Text = GetString(Resource.String.peaktorque) + UpdateUnit(settedunit.ToString());

                float TorqueLowlimit = Util.UpdateTorqueParams(eorData.EOR_Torque_Low_Lim, Util.TorqueUnits.Nm, settedunit);
                TorqueLowLimitTextView.Text = System.MathF.Round(TorqueLowlimit, 2).ToString();

                float TorqueHighlimit = Util.UpdateTorqueParams(eorData.EOR_Torque_High_Lim, Util.TorqueUnits.Nm, settedunit);
                TorqueHighLimitTextView.Text = System.MathF.Round(TorqueHighlimit, 2).ToString();

                float Target = Util.UpdateTorqueParams(eorData.EOR_Target, Util.TorqueUnits.Nm, settedunit);
                TorqueTargetTextview.Text = System.MathF.Round(Target, 2).ToString();

                // The degree label is appended directly to the resource string, unlike torque
                // labels, which go through UpdateUnit.
                AngleTileText.Text = GetString(Resource.String.peakangle) + "(°)";
                AngleLowLimitTextview.Text = eorData.EOR_Angle_Low_Lim.ToString();
                AngleHighLimitTextView.Text = eorData.EOR_Angle_High_Lim.ToString();
                PeakAngleTargetTextview.Text = eorData.EOR_Peak_Angle.ToString();
            }
            else if (eorData.EOR_Strategy == (int)StrategyType.ANGLE)
            {
                this.PeakTorqueUnitTextview.Text = GetString(Resource.String.peakangle) + "(°)";
                this.PeakTorqueTextview.Text = eorData.EOR_Peak_Angle.ToString();

                this.TorqueLowLimitTextView.Text = eorData.EOR_Angle_Low_Lim.ToString();
                this.TorqueHighLimitTextView.Text = eorData.EOR_Angle_High_Lim.ToString();
                // The target goes out unconverted here, as an angle value, while in the TORQUE
                // branch it is converted as a torque.
                this.TorqueTargetTextview.Text = eorData.EOR_Target.ToString();

                float AngleLowlimit = Util.UpdateTorqueParams(eorData.EOR_Torque_Low_Lim, Util.TorqueUnits.Nm, settedunit);
                this.AngleLowLimitTextview.Text = System.MathF.Round(AngleLowlimit, 2).ToString();

                float AngleHighlimit = Util.UpdateTorqueParams(eorData.EOR_Torque_High_Lim, Util.TorqueUnits.Nm, settedunit);
                this.AngleHighLimitTextView.Text = System.MathF.Round(AngleHighlimit, 2).ToString();

                float PeakAngle = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, settedunit);
                this.PeakAngleTargetTextview.Text = System.MathF.Round(PeakAngle, 2).ToString();

                // The second tile's title becomes the peak torque label plus the unit suffix,
                // since it now shows torque.
                this.AngleTileText.Text = GetString(Resource.String.peaktorque) + UpdateUnit(settedunit.ToString());
            }
        }

        /// <summary>
        /// Turns a torque unit enum name into a bracketed label for tile titles, for example
        /// "Inlbs" becomes "(In-lbs)". An unknown name is returned unchanged, with no brackets
        /// added.
        /// </summary>
        private string UpdateUnit(string CurrentUnit)
        {
            switch (CurrentUnit)
            {
                case "Nm":
                    return "(Nm)";
                case "Inlbs":
                    return "(In-lbs)";
                case "Ftlbs":
                    return "(Ft-lbs)";
                case "dNm":
                    return "(d-Nm)";
                default:
                    return CurrentUnit;
            }
        }

        /// <summary>
        /// Marks the torque low limit as breached: white text and the red low-limit drawable. The
        /// image is hidden, swapped and shown again; the other limit helpers below follow the same
        /// pattern.
        /// </summary>
        private void SetBackgroundColorForFailedCycle_TorqueLowLimit()
        {
            TorqueLowLimitTextView.SetTextColor(Color.ParseColor("#FFFFFF"));
            TorqueLowLimitTextView.Alpha = 100f;
            TorqueLowLimitImage.Visibility = ViewStates.Gone;
            TorqueLowLimitImage.SetImageResource(Resource.Drawable.torquelowlimitred);
            TorqueLowLimitImage.Alpha = 100f;
            TorqueLowLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Marks the torque high limit as breached with white text and the red high-limit drawable.
        /// </summary>
        private void SetBackgroundColorForFailedCycle_TorqueHighLimit()
        {
            TorqueHighLimitTextView.SetTextColor(Color.ParseColor("#FFFFFF"));
            TorqueHighLimitTextView.Alpha = 100f;
            TorqueHighLimitImage.Visibility = ViewStates.Gone;
            TorqueHighLimitImage.SetImageResource(Resource.Drawable.torquehighlimitred);
            TorqueHighLimitImage.Alpha = 100f;
            TorqueHighLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Sets only the overall cycle header to failed (border, icon and text); each tile's own
        /// status is set by the Validate methods.
        /// </summary>
        private void FailedCycle()
        {
            CycleStatusMainFrame.SetBackgroundResource(Resource.Drawable.eorstatusfailedborder);
            this.CycleStatusImage.SetImageResource(Resource.Drawable.statusfailed);
            this.CycleStatusTextView.Text = Resources.GetString(Resource.String.failed);
        }

        /// <summary>
        /// Marks the angle low limit as breached; it reuses the torque red low-limit drawable.
        /// </summary>
        private void SetBackgroundColorForFailedCycle_AngleLowLimit()
        {
            AngleLowLimitTextview.SetTextColor(Color.ParseColor("#FFFFFF"));
            AngleLowLimitTextview.Alpha = 100f;
            AngleLowLimitImage.Visibility = ViewStates.Gone;
            AngleLowLimitImage.SetImageResource(Resource.Drawable.torquelowlimitred);
            AngleLowLimitImage.Alpha = 100f;
            AngleLowLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Marks the angle high limit as breached; it reuses the torque red high-limit drawable.
        /// </summary>
        private void SetBackgroundColorForFailedCycle_AngleHighLimit()
        {
            AngleHighLimitTextView.SetTextColor(Color.ParseColor("#FFFFFF"));
            AngleHighLimitTextView.Alpha = 100f;
            AngleHighLimitImage.Visibility = ViewStates.Gone;
            AngleHighLimitImage.SetImageResource(Resource.Drawable.torquehighlimitred);
            AngleHighLimitImage.Alpha = 100f;
            AngleHighLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Restores the normal look of the torque low limit: black text at half opacity and the
        /// plain low-limit drawable.
        /// </summary>
        private void SetBackgroundColorForSuccessCycle_TorqueLowLimit()
        {
            TorqueLowLimitTextView.SetTextColor(Color.ParseColor("#000000"));
            TorqueLowLimitTextView.Alpha = 0.5f;
            TorqueLowLimitImage.Visibility = ViewStates.Gone;
            TorqueLowLimitImage.SetImageResource(Resource.Drawable.torquelowlimit);
            TorqueLowLimitImage.Alpha = 100f;
            TorqueLowLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Restores the normal look of the torque high limit: black text at half opacity and the
        /// plain high-limit drawable.
        /// </summary>
        private void SetBackgroundColorForSuccessCycle_TorqueHighLimit()
        {
            this.TorqueHighLimitTextView.SetTextColor(Color.ParseColor("#000000"));
            this.TorqueHighLimitTextView.Alpha = 0.5f;
            this.TorqueHighLimitImage.Visibility = ViewStates.Gone;
            this.TorqueHighLimitImage.SetImageResource(Resource.Drawable.torquehighlimit);
            this.TorqueHighLimitImage.Alpha = 100f;
            this.TorqueHighLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Restores the normal look of the angle low limit, using the torque low-limit drawable.
        /// </summary>
        private void SetBackgroundColorForSuccessCycle_AngleLowLimit()
        {
            AngleLowLimitTextview.SetTextColor(Color.ParseColor("#000000"));
            AngleLowLimitTextview.Alpha = 0.5f;
            AngleLowLimitImage.Visibility = ViewStates.Gone;
            AngleLowLimitImage.SetImageResource(Resource.Drawable.torquelowlimit);
            AngleLowLimitImage.Alpha = 100f;
            AngleLowLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Sets the cycle header and both tiles to passed at once. The tiles get the
        /// eorstatusborder background here, while SuccessTorque and SuccessAngle use
        /// eorstatustorque.
        /// </summary>
        private void SuccessCycle()
        {
            CycleStatusMainFrame.SetBackgroundResource(Resource.Drawable.eorstatusborder);
            this.CycleStatusImage.SetImageResource(Resource.Drawable.statuspassed);
            this.CycleStatusTextView.Text = Resources.GetString(Resource.String.passed);

            TorqueMainFrame.SetBackgroundResource(Resource.Drawable.eorstatusborder);
            AngleMainFrame.SetBackgroundResource(Resource.Drawable.eorstatusborder);
            TorqueStatusTextView.Text = Resources.GetString(Resource.String.passed);
            AngleStatusTextView.Text = Resources.GetString(Resource.String.passed);
        }

        /// <summary>
        /// Restores the normal look of the angle high limit, using the torque high-limit drawable.
        /// </summary>
        private void SetBackgroundColorForSuccessCycle_AngleHighLimit()
        {
            AngleHighLimitTextView.SetTextColor(Color.ParseColor("#000000"));
            AngleHighLimitTextView.Alpha = 0.5f;
            AngleHighLimitImage.Visibility = ViewStates.Gone;
            AngleHighLimitImage.SetImageResource(Resource.Drawable.torquehighlimit);
            AngleHighLimitImage.Alpha = 100f;
            AngleHighLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Resets all four limit indicators to their normal look in one call.
        /// </summary>
        private void SetBackgroundColorForSuccessCycle()
        {
            SetBackgroundColorForSuccessCycle_AngleHighLimit();
            SetBackgroundColorForSuccessCycle_AngleLowLimit();
            SetBackgroundColorForSuccessCycle_TorqueHighLimit();
            SetBackgroundColorForSuccessCycle_TorqueLowLimit();
        }

        /// <summary>
        /// The following listener callbacks are not used by this screen and are left empty so that
        /// the implemented interfaces are satisfied.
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
        /// Returns an already completed task, so a caller that awaits the backup callback goes on
        /// at once.
        /// </summary>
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
        /// The message is posted to the UI thread because the bottom bar is a view and views may
        /// only be changed from that thread.
        /// </summary>
        public void OnToolConnected(string message)
        {
            RunOnUiThread(() => { SetBottomBarNotifications(message); });
        }
        /// <summary>
        /// Deletes the stored EOR record so that InitComp does not show it when the screen is
        /// opened again, then closes this screen.
        /// </summary>
        public void OnToolDisconnected()
        {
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
        }
        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }
        public void ValidateWritePermissionsInBackup()
        {
        }
        public void PassDataToFragment(string responseCode)
        {
        }

        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }

        /// <summary>
        /// Fills the status lines with gang progress and step id, used on the fault path. Only a
        /// positive step id is shown. Example: gang 2 of total 4 with step 3 gives "2/4" on the
        /// first line and the step label plus " 3" on the second. With step only, the label and
        /// number go on the first line; with gang only, the first line shows "count/total"; with
        /// neither, both lines stay as UpdateEORUI cleared them.
        /// </summary>
        private void SetStepIdAndGangCountText(EORModel eorData)
        {
            if (eorData.CL_Total_GangCount != 0 && eorData.EOR_Step_ID != 0 && eorData.EOR_Step_ID > 0)
            {
                this.StatusTextView.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount.ToString();
                this.Status1TextView.Text = GetString(Resource.String.stepId) + " " + eorData.EOR_Step_ID.ToString();
            }
            else if (eorData.EOR_Step_ID != 0 && eorData.EOR_Step_ID > 0)
            {
                this.StatusTextView.Visibility = ViewStates.Visible;
                this.StatusTextView.Text = GetString(Resource.String.stepId) + eorData.EOR_Step_ID.ToString();
            }
            else if (eorData.CL_Total_GangCount != 0)
            {
                this.StatusTextView.Visibility = ViewStates.Visible;
                this.StatusTextView.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount.ToString();
            }
        }

        /// <summary>
        /// Applies pass or fail styling for one record. Utility.ValidateEORFaultCodes decides
        /// whether the record counts as an error. If it does, the fault panel lists the active
        /// faults, the header shows failed, and each tile is checked: the tile matching the
        /// strategy is judged by the tool's fault flags, the other by comparing its peak against
        /// its limits. If not, the fault panel is hidden and all indicators and tiles are set to
        /// passed.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            // Both status lines are cleared first, so text left from an earlier record does not
            // stay when the new one has no gang count or step id.
            this.StatusTextView.Text = string.Empty;
            this.Status1TextView.Text = string.Empty;

            bool isError = Utility.ValidateEORFaultCodes(eorData);
            if (isError)
            {
                FaultCodeMainFrame.Visibility = ViewStates.Visible;
                // The three fault slots are emptied before filling, so unused slots show nothing
                // when fewer than three faults are set.
                FaultCodeText1.Text = string.Empty;
                FaultCodeText2.Text = string.Empty;
                FaultCodeText3.Text = string.Empty;
                SetFaultCodeText(eorData);
                this.FailedCycle();
                this.SetStepIdAndGangCountText(eorData);
                // The strategy flag picks which Validate call looks at fault flags. Any strategy
                // other than TORQUE, not only ANGLE, takes the else branch.
                if (eorData.EOR_Strategy == (int)StrategyType.TORQUE)
                {
                    this.ValidateEORTorqueUI(eorData, true);
                    this.ValidateEORAngleUI(eorData, false);
                }
                else
                {
                    this.ValidateEORTorqueUI(eorData, false);
                    this.ValidateEORAngleUI(eorData, true);
                }
            }
            else
            {
                FaultCodeMainFrame.Visibility = ViewStates.Gone;
                // Same gang and step text rules as SetStepIdAndGangCountText, but here the
                // visibility of both status lines is also set explicitly.
                if (eorData.CL_Total_GangCount != 0 && eorData.EOR_Step_ID != 0 && eorData.EOR_Step_ID > 0)
                {
                    this.StatusTextView.Visibility = ViewStates.Visible;
                    this.StatusTextView.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount.ToString();
                    this.Status1TextView.Visibility = ViewStates.Visible;
                    this.Status1TextView.Text = GetString(Resource.String.stepId) + " " + eorData.EOR_Step_ID.ToString();
                }
                else if (eorData.EOR_Step_ID != 0 && eorData.EOR_Step_ID > 0)
                {
                    this.StatusTextView.Visibility = ViewStates.Visible;
                    this.StatusTextView.Text = GetString(Resource.String.stepId) + eorData.EOR_Step_ID.ToString();
                }
                else if (eorData.CL_Total_GangCount != 0)
                {
                    this.StatusTextView.Visibility = ViewStates.Visible;
                    this.StatusTextView.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount.ToString();
                }
                // In the passed path all four limit indicators are reset, because a view may still
                // carry red styling from an earlier failed record.
                this.SetBackgroundColorForSuccessCycle_TorqueLowLimit();
                this.SetBackgroundColorForSuccessCycle_TorqueHighLimit();
                this.SetBackgroundColorForSuccessCycle_AngleHighLimit();
                this.SetBackgroundColorForSuccessCycle_AngleLowLimit();
                this.SuccessCycle();
            }
        }
        /// <summary>
        /// Shows up to three active faults, in the fixed order in which their flags are added. Both
        /// lists hold 32 entries, and index i of the flag list is labelled by faultCodes[i], so the
        /// two add sequences must stay in the same order. Example: if only the flags at index 2 and
        /// 13 are non-zero, slot 1 gets the I2T label and slot 2 the HighAngle label, and slot 3
        /// stays empty. Faults found after the third one are skipped.
        /// </summary>
        private void SetFaultCodeText(EORModel eordata)
        {
            // Next free display slot, from 1 to 3; it moves on only when a non-zero flag is
            // written.
            int spaceCount = 1;

            lstFaultCodeBit = new List<int>();
            faultCodes = new List<string>();
            // The label list is rebuilt from resources on each call, so it always follows the
            // current locale.
            FaultCodes(faultCodes);

            lstFaultCodeBit.Add(eordata.Battery);
            lstFaultCodeBit.Add(eordata.InvalidHallState);
            lstFaultCodeBit.Add(eordata.I2T);
            lstFaultCodeBit.Add(eordata.MotorStall);
            lstFaultCodeBit.Add(eordata.HighCurrentFailure);
            lstFaultCodeBit.Add(eordata.HigTemperatureFailure);
            lstFaultCodeBit.Add(eordata.CurrentOffsetFailure);
            lstFaultCodeBit.Add(eordata.ShuntCalibrationFailure);
            lstFaultCodeBit.Add(eordata.TorqueOffsetFailure);
            lstFaultCodeBit.Add(eordata.TransducerFailure);
            lstFaultCodeBit.Add(eordata.StepTimeout);
            lstFaultCodeBit.Add(eordata.ConfigurationDownloadTimeout);
            lstFaultCodeBit.Add(eordata.HighTorque);
            lstFaultCodeBit.Add(eordata.HighAngle);
            lstFaultCodeBit.Add(eordata.LowTorque);
            lstFaultCodeBit.Add(eordata.CurrentPlausibilityHigh);
            lstFaultCodeBit.Add(eordata.LowAngle);
            lstFaultCodeBit.Add(eordata.CurrentPlausibilityLowFailure);
            lstFaultCodeBit.Add(eordata.EarlyTriggerRelease);
            lstFaultCodeBit.Add(eordata.watchdog);
            lstFaultCodeBit.Add(eordata.BrakeTimeout);
            lstFaultCodeBit.Add(eordata.FailuretoSendEOR);
            lstFaultCodeBit.Add(eordata.StateMachineReset);
            lstFaultCodeBit.Add(eordata.InvalidConfiguration);
            lstFaultCodeBit.Add(eordata.StepIncomplete);
            lstFaultCodeBit.Add(eordata.TareCompensationFault);
            lstFaultCodeBit.Add(eordata.Spare);
            lstFaultCodeBit.Add(eordata.BatteryFault);
            lstFaultCodeBit.Add(eordata.LowBusVoltage);
            lstFaultCodeBit.Add(eordata.CriticalLowBatteryFault);
            lstFaultCodeBit.Add(eordata.ToolShuttingDown);
            lstFaultCodeBit.Add(eordata.Wakeup);

            // The loop scans all entries even after the three slots are full; the spaceCount check
            // stops any further writes.
            for (int i = 0; i <= lstFaultCodeBit.Count - 1; i++)
            {
                if (spaceCount <= 3 && lstFaultCodeBit[i] != 0)
                {
                    if (spaceCount == 1)
                    {
                        FaultCodeText1.Text = faultCodes[i];
                    }
                    else if (spaceCount == 2)
                    {
                        FaultCodeText2.Text = faultCodes[i];
                    }
                    else
                    {
                        FaultCodeText3.Text = faultCodes[i];
                    }
                    spaceCount++;
                }
            }
        }
        /// <summary>
        /// Appends the localized fault names to the given list, in the same order used for the
        /// flags in SetFaultCodeText.
        /// </summary>
        private void FaultCodes(List<string> faultCodes)
        {
            faultCodes.Add(GetString(Resource.String.Battery));
            faultCodes.Add(GetString(Resource.String.InvalidHallState));
            faultCodes.Add(GetString(Resource.String.I2T));
            faultCodes.Add(GetString(Resource.String.MotorStall));
            faultCodes.Add(GetString(Resource.String.HighCurrentFailure));
            faultCodes.Add(GetString(Resource.String.HigTemperatureFailure));
            faultCodes.Add(GetString(Resource.String.CurrentOffsetFailure));
            faultCodes.Add(GetString(Resource.String.ShuntCalibrationFailure));
            faultCodes.Add(GetString(Resource.String.TorqueOffsetFailure));
            faultCodes.Add(GetString(Resource.String.PrintTransducerFailure));
            faultCodes.Add(GetString(Resource.String.StepTimeout));
            faultCodes.Add(GetString(Resource.String.ConfigurationDownloadTimeout));
            faultCodes.Add(GetString(Resource.String.HighTorque));
            faultCodes.Add(GetString(Resource.String.HighAngle));
            faultCodes.Add(GetString(Resource.String.LowTorque));
            faultCodes.Add(GetString(Resource.String.CurrentPlausibilityHigh));
            faultCodes.Add(GetString(Resource.String.LowAngle));
            faultCodes.Add(GetString(Resource.String.CurrentPlausibilityLowFailure));
            faultCodes.Add(GetString(Resource.String.EarlyTriggerRelease));
            faultCodes.Add(GetString(Resource.String.watchdog));
            faultCodes.Add(GetString(Resource.String.BrakeTimeout));
            faultCodes.Add(GetString(Resource.String.FailuretoSendEOR));
            faultCodes.Add(GetString(Resource.String.StateMachineReset));
            faultCodes.Add(GetString(Resource.String.InvalidConfiguration));
            faultCodes.Add(GetString(Resource.String.StepIncomplete));
            faultCodes.Add(GetString(Resource.String.TareCompensationFault));
            faultCodes.Add(GetString(Resource.String.Spare));
            faultCodes.Add(GetString(Resource.String.BatteryFault));
            faultCodes.Add(GetString(Resource.String.LowBusVoltage));
            faultCodes.Add(GetString(Resource.String.CriticalLowBatteryFault));
            faultCodes.Add(GetString(Resource.String.ToolShuttingDown));
            faultCodes.Add(GetString(Resource.String.Wakeup));
        }
        /// <summary>
        /// Styles one tile for an angle result. With IsAngleStrategy true, the main tile, whose
        /// views are named for torque but hold angle values in the ANGLE strategy, is failed from
        /// the tool's LowAngle or HighAngle flags, with low checked first. Otherwise the angle tile
        /// is judged by value: a peak below the low limit fails low, and a peak equal to or above
        /// the high limit fails high. For example, low 10, high 30 and peak 30 fails high, while
        /// peak 29 passes.
        /// </summary>
        private void ValidateEORAngleUI(EORModel eorData, bool IsAngleStrategy)
        {
            if (IsAngleStrategy)
            {
                if (eorData.LowAngle != 0)
                {
                    this.FailedLowTorque();
                    this.SetBackgroundColorForFailedCycle_TorqueLowLimit();
                    // The limit that was not breached is set back to its normal look, so only the
                    // failing side is shown in red.
                    this.SetBackgroundColorForSuccessCycle_TorqueHighLimit();
                }
                else if (eorData.HighAngle != 0)
                {
                    this.FailedHighTorque();
                    this.SetBackgroundColorForFailedCycle_TorqueHighLimit();
                    this.SetBackgroundColorForSuccessCycle_TorqueLowLimit();
                }
                else
                {
                    this.SetBackgroundColorForSuccessCycle_TorqueHighLimit();
                    this.SetBackgroundColorForSuccessCycle_TorqueLowLimit();
                    this.SuccessTorque();
                }
            }
            else
            {
                // Value-based check, used when the angle tile holds real angle values, which is
                // the TORQUE strategy case.
                if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
                {
                    this.FailedLowAngle();
                    this.SetBackgroundColorForFailedCycle_AngleLowLimit();
                    this.SetBackgroundColorForSuccessCycle_AngleHighLimit();
                }
                else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim)
                {
                    this.FailedHighAngle();
                    this.SetBackgroundColorForFailedCycle_AngleHighLimit();
                    this.SetBackgroundColorForSuccessCycle_AngleLowLimit();
                }
                else
                {
                    this.SetBackgroundColorForSuccessCycle_AngleHighLimit();
                    this.SetBackgroundColorForSuccessCycle_AngleLowLimit();
                    this.SuccessAngle();
                }
            }
        }
        /// <summary>
        /// Styles one tile for a torque result. With IsTorqueStrategy true, the main torque tile is
        /// failed from the tool's LowTorque or HighTorque flags, with low checked first. Otherwise
        /// the second tile, whose views are named for angle but hold torque in the ANGLE strategy,
        /// is judged by value. A peak below the low limit fails low; a peak strictly above the high
        /// limit fails high, so a peak equal to the high limit passes.
        /// </summary>
        private void ValidateEORTorqueUI(EORModel eorData, bool IsTorqueStrategy)
        {
            if (IsTorqueStrategy)
            {
                if (eorData.LowTorque != 0)
                {
                    this.FailedLowTorque();
                    this.SetBackgroundColorForFailedCycle_TorqueLowLimit();
                    this.SetBackgroundColorForSuccessCycle_TorqueHighLimit();
                }
                else if (eorData.HighTorque != 0)
                {
                    this.FailedHighTorque();
                    this.SetBackgroundColorForFailedCycle_TorqueHighLimit();
                    this.SetBackgroundColorForSuccessCycle_TorqueLowLimit();
                }
                else
                {
                    this.SetBackgroundColorForSuccessCycle_TorqueHighLimit();
                    this.SetBackgroundColorForSuccessCycle_TorqueLowLimit();
                    this.SuccessTorque();
                }
            }
            else
            {
                // The comparison uses the stored Nm values, not the rounded display values, so the
                // unit the user picked does not change the result.
                if (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
                {
                    this.FailedLowAngle();
                    this.SetBackgroundColorForFailedCycle_AngleLowLimit();
                    this.SetBackgroundColorForSuccessCycle_AngleHighLimit();
                }
                else if (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
                {
                    this.FailedHighAngle();
                    this.SetBackgroundColorForFailedCycle_AngleHighLimit();
                    this.SetBackgroundColorForSuccessCycle_AngleLowLimit();
                }
                else
                {
                    this.SetBackgroundColorForSuccessCycle_AngleHighLimit();
                    this.SetBackgroundColorForSuccessCycle_AngleLowLimit();
                    this.SuccessAngle();
                }
            }
        }

        /// <summary>
        /// Sets the main tile to the failed low style. Low and high failures use different
        /// drawables, while the status text is the same failed string for both.
        /// </summary>
        private void FailedLowTorque()
        {
            TorqueMainFrame.SetBackgroundResource(Resource.Drawable.eorstatusfailedtorque);
            this.TorqueStatusTextView.Text = Resources.GetString(Resource.String.failed);
        }
        private void FailedLowAngle()
        {
            AngleMainFrame.SetBackgroundResource(Resource.Drawable.eorstatusfailedtorque);
            this.AngleStatusTextView.Text = Resources.GetString(Resource.String.failed);
        }
        /// <summary>
        /// Sets the angle tile to passed with the tile-level eorstatustorque background.
        /// </summary>
        public void SuccessAngle()
        {
            this.AngleMainFrame.SetBackgroundResource(Resource.Drawable.eorstatustorque);
            this.AngleStatusTextView.Text = Resources.GetString(Resource.String.passed);
        }
        public void SuccessTorque()
        {
            this.TorqueMainFrame.SetBackgroundResource(Resource.Drawable.eorstatustorque);
            this.TorqueStatusTextView.Text = Resources.GetString(Resource.String.passed);
        }
        /// <summary>
        /// Sets the main tile to the failed high style.
        /// </summary>
        private void FailedHighTorque()
        {
            TorqueMainFrame.SetBackgroundResource(Resource.Drawable.eorstatusfailedhightorque);
            this.TorqueStatusTextView.Text = Resources.GetString(Resource.String.failed);
        }
        private void FailedHighAngle()
        {
            AngleMainFrame.SetBackgroundResource(Resource.Drawable.eorstatusfailedhightorque);
            this.AngleStatusTextView.Text = Resources.GetString(Resource.String.failed);
        }

        /// <summary>
        /// EOR listener callback from the controller. All view work is posted to the UI thread. A
        /// null record is ignored and the current display stays as it is. Values are written before
        /// styling, since SetEORText also makes the frames visible again after InitComp may have
        /// hidden them. The new record is only displayed here; this method does not store it.
        /// </summary>
        public void NotifyEOR(EORModel eorData)
        {
            RunOnUiThread(() =>
            {
                if (eorData != null)
                {
                    this.SetEORText(eorData);
                    this.UpdateEORUI(eorData);
                }
            });
        }
    }
}
