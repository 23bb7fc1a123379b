/*
 * Shows the tool diagnostics menu and a temporary End Of Run result footer. Each menu tile starts
 * its own activity. MainActivity can reach this fragment because OnAttach registers it as the
 * activity's fragmentCommunicator. When the tool reports a cycle result through EORData, the EOR
 * footer replaces the normal footer and shows peak angle, converted peak torque, limit warnings,
 * pass or fail status and gang progress; a handler hides it again 4000 ms later. EORData uses
 * mActivity, set in OnCreateView, the views found in InitComp, and handler, created in OnStart, so
 * it depends on those lifecycle calls having run first.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using Newtonsoft.Json;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Utilities;
using static MileLia.Utilities.Util;

namespace MileLia.Droid.ViewController.Fragments
{
    public class ToolDiagnosticsFragment : Android.Support.V4.App.Fragment, MainActivity.IFragmentCommunicator, IPasscodeAlertDialogListener, IAlertDialogListener
    {
        /// <summary>
        /// Created anew in every OnStart and used only by EORData to schedule hiding the EOR
        /// footer; it is null until the first OnStart.
        /// </summary>
        Handler handler;
        private BaseActivity mActivity;
        private UsbSerialPort port;
        private static QxController controller;
        FrameLayout FrameToolUsage, FrameToolCalibration, FrameConversion, ToolResetFrame, FirmwareManagement, FrameErrorCodes, FrameEOR;
        EORModel eorData;
        TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout, FooterLayout;
        RelativeLayout EORFooterLayout;
        TextView TvBottomNotifications;
        ImageView ImgTarget, ImgTorqueAdvancedHide, ImgTaAngleAdvancedHide, ImgTaTorqueAdvancedHide;
        ImageView CycleStatusImage;
        ImageView EORTorqueLimitImage, EORAngleLimitImage;
        ProgressBar EORGangCountProgressbarImage;
        ImageView EORCloseImage;
        ScrollView scrollview;
        RelativeLayout relativeLayout;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        private void ConnectToTool()
        {
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(mActivity, port);
                controller.SetListener(mActivity);
            }
        }

        /// <summary>
        /// Throws InvalidCastException if the host is not a MainActivity. Assigning
        /// fragmentCommunicator replaces any fragment registered earlier, so only the most recently
        /// attached fragment receives the activity's callbacks.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            ((MainActivity)context).fragmentCommunicator = this;
        }

        public override void OnStart()
        {
            base.OnStart();
            // OnStart runs after OnCreateView, so this bottom bar message replaces the
            // connected-tool text set in OnCreateView.
            handler = new Handler();
            mActivity.SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflating with a null parent means the root's XML layout parameters are not resolved
            // against a container.
            View view = inflater.Inflate(Resource.Layout.fragment_tool_diagnostics, null);
            // Every handler and UI update below goes through this reference, so nothing that uses
            // mActivity can run before the view is created.
            mActivity = (MainActivity)Activity;

            // The connected-tool text is built only when QxToolManager already holds tool
            // information; otherwise the bottom bar keeps its current text.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                string BottomBarText = Utility.UpdateBottomBarConnectedQxToolText(mActivity, QxToolManager.GetInstance().ToolInfo.ToolModelNumber, Constants.CONNECTED_TOOL_BOTTOM_BAR_MESSAGE);
                mActivity.SetBottomBarNotifications(BottomBarText);
            }

            InitComp(view);
            return view;
        }

        /// <summary>
        /// Looks up every view used later and wires the click handlers. If a view id is missing
        /// from the layout, the lookup returns null and the following += throws
        /// NullReferenceException.
        /// </summary>
        private void InitComp(View view)
        {
            FrameToolUsage = view.FindViewById<FrameLayout>(Resource.Id.framelayout_tool_usage);
            FrameConversion = view.FindViewById<FrameLayout>(Resource.Id.framelayout_conversion);
            ToolResetFrame = view.FindViewById<FrameLayout>(Resource.Id.tool_reset_frame);
            FirmwareManagement = view.FindViewById<FrameLayout>(Resource.Id.firmware_management);
            FrameErrorCodes = view.FindViewById<FrameLayout>(Resource.Id.frame_error_codes);
            FrameEOR = view.FindViewById<FrameLayout>(Resource.Id.frame_eor);
            FrameToolCalibration =  view.FindViewById<FrameLayout>(Resource.Id.framelayout_tool_calibration);

            // Each tile opens a separate activity through an explicit Intent; this fragment keeps
            // no result from those screens.
            FirmwareManagement.Click += OpenFirmwareManagement;
            ToolResetFrame.Click += OpenToolResetPage;
            FrameToolUsage.Click += OpenDiagnostics;
            FrameErrorCodes.Click += OpenErrorCodesActivity;
            FrameEOR.Click += OpenEORActivity;
            FrameToolCalibration.Click += OpenToolCalibrationActivity;

            #region EORInit

            this.CycleStatusImage = view.FindViewById<ImageView>(Resource.Id.cycle_status_image);
            this.TxtEORTorqueLimit = (TextView)view.FindViewById<TextView>(Resource.Id.txt_eor_torque_limit);
            this.EORTorqueLimitImage = view.FindViewById<ImageView>(Resource.Id.image_eor_torquelimit);
            this.EORGangCountProgressbarImage = view.FindViewById<ProgressBar>(Resource.Id.eor_angle_limit_progressBar);
            this.TxtGangCount = (TextView)view.FindViewById<TextView>(Resource.Id.textview_gang_count);
            this.EORCloseImage = view.FindViewById<ImageView>(Resource.Id.close_icon);
            this.TxtEORAngleLimit = (TextView)view.FindViewById<TextView>(Resource.Id.txt_eor_anglelimit);
            this.EORCycleStatusLayout = (LinearLayout)view.FindViewById<LinearLayout>(Resource.Id.linear_layout_cyclestatus);
            this.FooterLayout = (LinearLayout)view.FindViewById<LinearLayout>(Resource.Id.footer);
            this.EORFooterLayout = (RelativeLayout)view.FindViewById<RelativeLayout>(Resource.Id.linear_layout_eor);
            this.EORAngleLimitImage = view.FindViewById<ImageView>(Resource.Id.image_eor_anglelimit);
            // Closing by hand swaps the footers back straight away; the delayed hide in EORData
            // then sees the EOR footer already gone and does nothing.
            EORCloseImage.Click += OnEORCloseIconClick;

            #endregion
        }

        private void OpenToolCalibrationActivity(object sender,EventArgs e)
        {
            Intent intent = new Intent(mActivity, typeof(ToolCalibrationActivity));
            StartActivity(intent);
        }

        private void OpenErrorCodesActivity(object sender, EventArgs e)
        {
            Intent intent = new Intent(mActivity, typeof(ErrorCodesDescActivity));
            StartActivity(intent);
        }

        private void OpenEORActivity(object sender, EventArgs e)
        {
            Intent intent = new Intent(mActivity, typeof(EndOfRunActivity));
            StartActivity(intent);
        }

        private void OpenToolResetPage(object sender, EventArgs e)
        {
            Intent intent = new Intent(mActivity, typeof(ToolResetActivity));
            StartActivity(intent);
        }

        private void OpenFirmwareManagement(object sender, EventArgs e)
        {
            Intent intent = new Intent(mActivity, typeof(FirmwareManagementActivity));
            // Both static flags are set to true before StartActivity, so they already hold true
            // when the firmware screens open.
            FirmwareMCEActivity.isFirsttime = true;
            FirmwareDisplayActivity.isDisplayClickFirstTime = true;
            StartActivity(intent);
        }

        private void OpenDiagnostics(object sender, EventArgs e)
        {
            Intent intent = new Intent(mActivity, typeof(ToolUsageActivity));
            StartActivity(intent);
        }

        public void PassDataToFragment(string responseCode)
        {
        }

        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
        }

        //Tool settings configuration
        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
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
        /// Low-limit styling for torque: the warning_low drawable with the low-limit color on both
        /// the text and the icon. The icon is hidden while its image and filter change, then shown
        /// again.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.warning_low);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// High-limit torque styling: the warning drawable and a different color from the low-limit
        /// case, applied in the same hide, change and show order.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.warning);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.warning_low);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.warning);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Paints the whole cycle status row with eor_failed and sets the delete icon. UpdateEORUI
        /// calls this or SuccessCycle last, so the row's final background comes from here.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Color.eor_failed);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.delete);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Passing torque resets the text to white and hides the icon, undoing any warning styling
        /// left by an earlier result.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }
        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.success);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Color.eor_success);
        }
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.White);
            // UpdateEORUI later calls FailedCycle or SuccessCycle, so this background can be
            // replaced by the fault-code outcome.
            EORCycleStatusLayout.SetBackgroundResource(Resource.Color.eor_success);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Marshals the update to the UI thread so it can be called from any thread. Max is set
        /// before Progress because a ProgressBar clamps progress to its current max. For example, 3
        /// of 5 gives Max 5 and Progress 3.
        /// </summary>
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            mActivity.RunOnUiThread(() => {
                EORGangCountProgressbarImage.Max = totalGangCount;
                EORGangCountProgressbarImage.Progress = currentGangCount;
            });
        }
        /// <summary>
        /// Runs on the UI thread from EORData and fills the EOR footer with one result. The
        /// progress bar starts hidden and becomes visible again only when a total gang count is
        /// present.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {            
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;

            // Peak angle is shown as the raw number, without rounding or a unit.
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();

            TorqueUnits torqueDispUnits = TorqueDispUnits(Utility.GetSelectedTorqueUnits());

            // The tool reports peak torque in Nm. It is converted to the user's selected
            // display unit before rounding to two decimals, so 12.3456 shows as "12.35" followed
            // by the unit label.
            float torqueValueConv2Disp = UpdateTorqueParams(eorData.EOR_Peak_Torque, TorqueUnits.Nm, torqueDispUnits);

            TxtEORTorqueLimit.Text = System.MathF.Round(torqueValueConv2Disp, 2).ToString() + " " + UpdateUnit(torqueDispUnits.ToString());

            // Angle counts as high when it is at or above its high limit (>=), but torque only
            // when strictly above (>). With both high limits at 30 and both peaks at 30, the angle
            // gets the high warning and the torque passes.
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

            // Pass or fail for the cycle comes only from the fault codes checked by
            // Utility.ValidateEORFaultCodes, not from the limit checks above; true means failed.
            if (Utility.ValidateEORFaultCodes(eorData))
                FailedCycle();
            else
                SuccessCycle();

            // A total of 0 means there is no gang count, so the bar stays hidden and the text is
            // cleared. Otherwise, 3 of 5 shows "3/5" and fills the bar to 3 out of 5.
            if (eorData.CL_Total_GangCount!=0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count,eorData.CL_Total_GangCount);
                TxtGangCount.Text = (eorData.CL_Gang_Count).ToString() + "/" + (eorData.CL_Total_GangCount).ToString();
            }
            else
            TxtGangCount.Text = string.Empty;
        }
        private void ValidateEORAngleUI(EORModel eorData)
        {
            // Checked in this order, a value below the low limit wins even if the high limit is
            // misconfigured below the low one.
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
                SetEORFailedCycle_AngleLowLimit();
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim)
                SetEORFailedCycle_AngleHighLimit();
            else
                SetEORSuccessCycle_AngleLimit();
        }
        /// <summary>
        /// Same three-way choice as the angle, except that a torque equal to its high limit passes.
        /// </summary>
        private void ValidateEORTorqueUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
                SetEORFailedCycle_TorqueLowLimit();
            else if (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
                SetEORFailedCycle_TorqueHighLimit();
            else
                SetEORSuccessCycle_TorqueLimit();

        }
        /// <summary>
        /// Can be called from any thread, because all view work is posted to the UI thread. A null
        /// eorInfo leaves the footer unchanged but still schedules the delayed hide.
        /// </summary>
        public void EORData(EORModel eorInfo)
        {
            EORModel eorModelData = new EORModel();
            eorModelData = eorInfo;
            mActivity.RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    // The footers are swapped only when the EOR footer is not already on screen,
                    // so back-to-back results just refresh its contents.
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }
                // Each call posts its own hide after 4000 ms. A hide posted by an earlier result
                // can therefore close the footer before a later result has been shown for the full
                // 4000 ms.
                handler.PostDelayed(new Java.Lang.Runnable(() => {
                if (EORFooterLayout.Visibility == ViewStates.Visible)
                {
                    FooterLayout.Visibility = ViewStates.Visible;
                    EORFooterLayout.Visibility = ViewStates.Gone;
                }
                }), 4000);
            });
        }
    }
}
