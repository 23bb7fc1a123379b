/*
 * Fills the industrial tool settings screen for the angle-step and torque-step tightening
 * strategies, and ties the fragment's lifecycle to the tool connection. Each update method first
 * sets which rows and labels are visible. It then either shows the values of the shared
 * UpdateConfig held by the QxToolManager singleton, when that config uses the matching strategy
 * and has at least one step, or shows computed defaults and writes them into TempUpdateConfig.
 * Torque values stay in Nm in both configs and are converted to the user's selected unit only for
 * display. OnStart may hand off a pending read-configuration request, attaches the activity to the
 * serial controller and refreshes the UI, while OnPause sets or clears that request depending on
 * the previous fragment.
 */
using System;
using Android.Bluetooth;
using Android.Content;
using MileLia.Droid.ViewController.Fragments;
using Android.OS;
using Android.Views;
using Android.Widget;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Controller;
using MileLia.Model;
using MileLia.Droid.ViewController;
using Hoho.Android.UsbSerial.Driver;
using Hoho.Android.UsbSerial.Extensions;
using MileLia.Droid.Utilities;
using Android.Support.V4.App;
using MileLia.Droid.Interface;
using static MileLia.Droid.ViewController.MainActivity;
using MileLia.Utilities;
using static MileLia.Droid.ViewController.Fragments.ToolSetupFragment;
using MileLia.BusinessLogic;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.ViewController.Fragments
{
    public partial class ToolsSettingsFragment : Android.Support.V4.App.Fragment, View.IOnClickListener, IFragmentCommunicator, IRadioGroupAlertDialogListener, ISwipeGestureListener,
          IPasscodeAlertDialogListener, IAlertDialogListener, View.IOnTouchListener
    {
        /// <summary>
        /// Sets up the screen for the angle-step strategy: target and limits are angles in degrees,
        /// and the torque values appear in the rows that show limits and the shift-down point. The
        /// speed and torque rows that do not apply are hidden first, so both branches below only
        /// fill in text.
        /// </summary>
        void UpdateIndustrialAngleChanges()
        {
            LLDefaultToolSettings.Visibility = ViewStates.Visible;
            LLToolTorqueAnlge.Visibility = ViewStates.Gone;
            LLToolAdvanceSettings.Visibility = ViewStates.Gone;
            ImgTarget.SetBackgroundResource(Resource.Mipmap.icon_step);
            TxtTarget.Text = Resources.GetString(Resource.String.TorqueAngleTargetAngle);
            TxtHighLimit.Text = Resources.GetString(Resource.String.TorqueAngleHighLimit);
            TxtLowLimit.Text = Resources.GetString(Resource.String.TorqueAngleLowLimit);
            rlAngleHighLimit.Visibility = ViewStates.Gone;
            TxtTorqueAdvanced.Text   = Resources.GetString(Resource.String.TorqueAngleAdvanced);
                                     
            TxtShiftDownSpeed.Text = Resources.GetString(Resource.String.TorqueAngleFreeSpeedInShiftdown);
            RLShiftDownPoint.Visibility = ViewStates.Gone;
            RLAccleration.Visibility = ViewStates.Gone;
            RLStepTimeOut.Visibility = ViewStates.Gone;
            RLTorqueThreshold.Visibility = ViewStates.Gone;

            // Saved values are shown only when UpdateConfig exists, is an angle-step config and
            // has at least one step. A null config, another strategy or zero steps all fall
            // through to the defaults branch.
            if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.Strategy == (int)TighteningType.AngleStep && QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps > 0)
            {
                float target = 0, highLimit = 0, preLimit = 0, lowlimit = 0;
                string unit = Utility.GetSelectedTorqueUnits();
                Util.TorqueUnits unitReference = Util.TorqueDispUnits(unit);
                // Each torque field is stored in Nm and converted to the selected unit. Here
                // target holds ShiftdownPoint and preLimit holds Threshold, not the angle target.
                highLimit = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Torque_High_Limit, Util.TorqueUnits.Nm, unitReference);
                target = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.ShiftdownPoint, Util.TorqueUnits.Nm, unitReference);
                preLimit = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Threshold, Util.TorqueUnits.Nm, unitReference);
                lowlimit = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Torque_Low_Limit, Util.TorqueUnits.Nm, unitReference);

                // Angles are shown as stored, with the degree suffix and no unit conversion. The
                // separate unit label is hidden and the value is centred because the suffix is
                // already part of the text.
                TxtTargetTorqueVal.Text = QxToolManager.GetInstance().UpdateConfig.Target +
                 Resources.GetString(Resource.String.deg);
                TxtTargetTorqueValUnit.Visibility = ViewStates.Gone;
                TxtTargetTorqueVal.Gravity = GravityFlags.Center;
                TxtTorqueHighLimitSelected.Text = QxToolManager.GetInstance().UpdateConfig.Angle_High_Limit + Resources.GetString(Resource.String.deg);
                TxtTorqueLowLimitSelected.Text = QxToolManager.GetInstance().UpdateConfig.AngleLowLimit + Resources.GetString(Resource.String.deg);
                // Converted torques are rounded to two decimals for display, so 12.3456 becomes
                // 12.35, followed by the unit string for the selected unit.
                TxtAngleHighLimitSelected.Text = Math.Round(highLimit, 2) + " " +
                              Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                // The shift-down point is shown as a bare number with no unit suffix.
                TxtShiftDownPointVal.Text = Math.Round(target, 2) + "";
                TxtTorqueThresholdVal.Text = Math.Round(preLimit, 2) + " " +
                              Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                TxtAngleLowLimitSelected.Text = Math.Round(lowlimit, 2) + " " +
                              Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                // Tools whose ToolMaxTorque is at least 200 keep free speed in the float field,
                // and others use the integer RPM field. A null ToolInfo makes the lifted
                // comparison false, so the RPM field is read.
                TxtFreeSpeedVal.Text = (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200 ? QxToolManager.GetInstance().UpdateConfig.FreeSpeedInFloat : QxToolManager.GetInstance().UpdateConfig.FreeSpeedInRPM) + " " + Resources.GetString(Resource.String.rpm);
                TxtShiftDownSpeedVal.Text = Math.Round(highLimit, 2) + " " +
                               Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                TxtAcclerationVal.Text = QxToolManager.GetInstance().UpdateConfig.Acceleration + "";
            }
            else
            {
                // In the defaults branch, lowLimit holds a free speed in RPM, not a torque. Every
                // other value stays zero unless ToolInfo is present.
                float ToolMaxTorque = 0, torqueHighLimit = 0, target = 0, highLimit = 0, lowLimit = ToolTighteningStrategyDefaults.ANGLE_STEP_FREE_SPEED;
                if (QxToolManager.GetInstance().ToolInfo != null)
                {
                    ToolMaxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    torqueHighLimit = Util.GetPercentVal(ToolMaxTorque, 100);
                    target = Util.GetPercentVal(ToolMaxTorque, 50);
                    // The free speed comes from the tool's motor speed, its angle scale constant
                    // rounded to two decimals, and its pole count, then rounded up to a whole
                    // number. For example, 812.3 becomes 813.
                    lowLimit =(float) Math.Ceiling(Util.ToolOutputSpeedInRPM(QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 2), QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                    highLimit = 0;
                }
                string unit = Utility.GetSelectedTorqueUnits();
                Util.TorqueUnits unitReference = Util.TorqueDispUnits(unit);
                // The computed Nm values are converted and rounded once here, so the text below
                // can reuse them. The stored copies written later stay in Nm.
                float torque = (float)Math.Round(Util.UpdateTorqueParams(torqueHighLimit, Util.TorqueUnits.Nm, unitReference), 2);
                float torq = (float)Math.Round(Util.UpdateTorqueParams(highLimit, Util.TorqueUnits.Nm, unitReference), 2);
                float shiftDownPoint = (float)Math.Round(Util.UpdateTorqueParams(target, Util.TorqueUnits.Nm, unitReference), 2);
                TxtTargetTorqueVal.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE + Resources.GetString(Resource.String.deg);
                TxtTargetTorqueValUnit.Visibility = ViewStates.Gone;
                TxtTargetTorqueVal.Gravity = GravityFlags.Center;
                TxtTorqueHighLimitSelected.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_HIGH_LIMIT + Resources.GetString(Resource.String.deg);
                TxtTorqueLowLimitSelected.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_LOW_LIMIT + Resources.GetString(Resource.String.deg);

                // ToolMaxTorque being non-zero picks the value computed from the tool. A missing
                // ToolInfo, or a tool reporting zero, shows the fixed angle-step default instead.
                TxtAngleHighLimitSelected.Text = ToolMaxTorque != 0 ? torque + " " +
                                     Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit) :
                                     ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_HIGH_LIMIT + " " +
                                      Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                TxtAngleHighLimitSelected.Text = ToolMaxTorque != 0 ? torque + " " +
                                    Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit) :
                                    ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_HIGH_LIMIT + " " +
                                      Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                TxtShiftDownPointVal.Text = ToolMaxTorque != 0 ? shiftDownPoint + " " +
                                      Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit) :
                                      ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD__SHIFTDOWN + " " +
                                      Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                // The counting-angle threshold is always the fixed default, whatever the tool
                // reports.
                TxtTorqueThresholdVal.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE + " " +
                                      Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                TxtFreeSpeedVal.Text = Math.Round(Util.GetPercentVal(lowLimit, 100), 2)   +" "+ Resources.GetString(Resource.String.rpm);
                TxtShiftDownSpeedVal.Text = ToolMaxTorque != 0 ? torque + " " +
                       Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit) :
                       ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_HIGH_LIMIT + " " +
                                      Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                TxtAcclerationVal.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION + "";

                // Writes the defaults just shown into TempUpdateConfig, so it holds the same
                // settings as the screen. Torque fields are kept in Nm, and DisplayUnit records
                // the unit the user selected. Nothing is written when TempUpdateConfig is null.
                if (QxToolManager.GetInstance().TempUpdateConfig != null)
                {
                    QxToolManager.GetInstance().TempUpdateConfig.Target = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE;
                    QxToolManager.GetInstance().TempUpdateConfig.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_HIGH_LIMIT;
                    QxToolManager.GetInstance().TempUpdateConfig.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_LOW_LIMIT;
                    QxToolManager.GetInstance().TempUpdateConfig.DisplayUnit = (int)Util.TorqueDispUnits(unit);
                    QxToolManager.GetInstance().TempUpdateConfig.Torque_High_Limit = torqueHighLimit;
                    QxToolManager.GetInstance().TempUpdateConfig.ShiftdownPoint = target;
                    QxToolManager.GetInstance().TempUpdateConfig.Threshold = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
                    
                    // Uses the same 200 threshold as the display code, so the speed lands in the
                    // field that is read back for this tool.
                    if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                    {
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInFloat = Util.GetPercentVal(lowLimit, 100);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInFloat = Util.GetPercentVal(lowLimit, 100);
                    }
                    else
                    {
                        // The cast to int truncates toward zero, so a speed of 1234.7 is stored as
                        // 1234.
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM = (int)Util.GetPercentVal(lowLimit, 100);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInRPM = (int)Util.GetPercentVal(lowLimit, 100);
                    }
                    // Acceleration uses the angle-step default constant, matching the display.
                    QxToolManager.GetInstance().TempUpdateConfig.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
                }
            }
           
        }

       
       
        /// <summary>
        /// Attaches to the serial controller only when Constants.SerialPort is set. If it is null,
        /// the controller field is left as it was and no listeners are registered.
        /// </summary>
        void ConnectToTool()
        {
            port = Constants.SerialPort;
            if (port != null)
            {
                // The activity is registered as the listener for controller events, user warnings
                // and EOR notifications.
                controller = QxController.GetInstance(mActivity, port);
                controller.SetListener(mActivity);
                controller.NotifyUserWarning(mActivity);
                controller.NotifyEOR(mActivity);
            }
        }
        /// <summary>
        /// Runs on every start of the fragment and creates a fresh Handler each time.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            handler = new Handler();
            // The pending read request is handled only while the tool settings fragment is current
            // in MainActivity.
            if (((MainActivity)mActivity).mCurrentFragment.Equals(Constants.KEY_TOOLSETTINGS_FRAGMENT))
            {
                
                // ReadConfigurationRequest lives in the QxToolManager singleton and is shared
                // across fragments. OnPause below sets it, and this code consumes it.
                if (QxToolManager.GetInstance().ReadConfigurationRequest)
                {
                    if (mOnGeneralSettingsUpdateListener != null)
                    {
                        mOnGeneralSettingsUpdateListener.UpdateGeneralSettings("UpdateUI");
                    }
                    // The flag is cleared after the listener is notified, so a later start does
                    // not repeat the update. It is also cleared when no listener is set.
                    QxToolManager.GetInstance().ReadConfigurationRequest = false;
                }
            }
            // The tool connection is set up before the bottom bar and views are refreshed, so the
            // refresh runs with the controller already attached.
            ConnectToTool();
            mActivity.SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
            UpdateUi();
            UpdateToolSettingsView();
        }

        /// <summary>
        /// Decides whether the next start should ask for a UI update. Equals is called on
        /// PreviousFragment, so it must be non-null here.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            // Coming from the app settings fragment clears the request, and coming from the clone
            // fragment sets it. Any other previous fragment leaves the flag unchanged.
            if (QxToolManager.GetInstance().PreviousFragment.Equals(Constants.KEY_APPSETTINS_FRAGMENT))
            {
                QxToolManager.GetInstance().ReadConfigurationRequest = false;
            }else if (QxToolManager.GetInstance().PreviousFragment.Equals(Constants.KEY_CLONE_FRAGMENT))
            {
                QxToolManager.GetInstance().ReadConfigurationRequest =true;
            }
        }
        /// <summary>
        /// Sets up the screen for the torque-step strategy. The target is a torque with its own
        /// unit label, aligned right, and the shift-down, threshold, step-timeout and acceleration
        /// rows are hidden.
        /// </summary>
        void UpdateIndustrialTorqueChange()
        {
            LLDefaultToolSettings.Visibility = ViewStates.Visible;
            LLToolTorqueAnlge.Visibility = ViewStates.Gone;
            LLToolAdvanceSettings.Visibility = ViewStates.Gone;
            ImgTarget.SetBackgroundResource(Resource.Mipmap.icon_torque);
            TxtTarget.Text = Resources.GetString(Resource.String.TorqueAngleTargetTorque);
            TxtHighLimit.Text = Resources.GetString(Resource.String.TorqueAngleTorqueHighLimit);
            TxtLowLimit.Text = Resources.GetString(Resource.String.TorqueAngleTorqueLowLimit);
            TxtTorqueAdvanced.Text    = Resources.GetString(Resource.String.TorqueAngleTorqueAdvanced);
            rlAngleHighLimit.Visibility = ViewStates.Gone;
            TxtShiftDownSpeed.Text = Resources.GetString(Resource.String.TorqueAngleFreeSpeed);
            TxtTargetTorqueValUnit.Visibility = ViewStates.Visible;
            TxtTargetTorqueVal.Gravity = GravityFlags.Right;
            RLShiftDownSpeed.Visibility = ViewStates.Gone;
            RLShiftDownPoint.Visibility = ViewStates.Gone;
            RLTorqueThreshold.Visibility = ViewStates.Gone;
            RLStepTimeOut.Visibility = ViewStates.Gone;
            RLAccleration.Visibility = ViewStates.Gone;

            // Saved values are shown only for an existing torque-step UpdateConfig with at least
            // one step. Otherwise the defaults branch runs.
            if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.Strategy == (int)TighteningType.TorqueStep && QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps > 0)
            {
                TxtTargetTorqueValUnit.Visibility = ViewStates.Visible;
                float target = 0, highLimit = 0, preLimit = 0, lowLimit = 0;
                string unit = Utility.GetSelectedTorqueUnits();
                Util.TorqueUnits unitReference = Util.TorqueDispUnits(unit);
                // All four torque fields are converted from Nm to the selected unit. Here preLimit
                // holds ShiftdownPoint.
                target = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Target, Util.TorqueUnits.Nm, unitReference);
                highLimit = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Torque_High_Limit, Util.TorqueUnits.Nm, unitReference);
                lowLimit = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Torque_Low_Limit, Util.TorqueUnits.Nm, unitReference);
                preLimit = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.ShiftdownPoint, Util.TorqueUnits.Nm, unitReference);
                TxtTargetTorqueValUnit.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                TxtTargetTorqueVal.Text = Math.Round(target, 2) + "";
                TxtTorqueHighLimitSelected.Text = Math.Round(highLimit, 2) + " " +
                              Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit); 
                TxtTorqueLowLimitSelected.Text = Math.Round(lowLimit, 2) + " " +
                              Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                TxtShiftDownPointVal.Text = Math.Round(preLimit, 2) + "";

                // Chooses float or integer RPM fields with the same 200 threshold used when the
                // defaults are stored. A null ToolInfo reads the RPM fields.
                if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                {
                    TxtFreeSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInFloat + " " + Resources.GetString(Resource.String.rpm);
                    TxtShiftDownSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInFloat + " " + Resources.GetString(Resource.String.rpm);
                }
                else
                {
                    TxtFreeSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInRPM + " " + Resources.GetString(Resource.String.rpm);
                    TxtShiftDownSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInRPM + " " + Resources.GetString(Resource.String.rpm);
                }
                TxtTorqueThresholdVal.Text = QxToolManager.GetInstance().UpdateConfig.Threshold + "";
                TxtAcclerationVal.Text = QxToolManager.GetInstance().UpdateConfig.Acceleration + "";

            }
            else
            {
                // In the defaults branch, FreeSpeedLimit starts at the fixed default free speed
                // and is replaced only when ToolInfo is present.
                float ToolMaxTorque = 0, torqueHighLimit = 0, torqueLowLimit = 0, target = 0, prelimit = 0, FreeSpeedLimit = ToolTighteningStrategyDefaults.FREE_SPEED;
                if (QxToolManager.GetInstance().ToolInfo != null)
                {
                    ToolMaxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    // The limits are derived from the fixed TARGET_TORQUE_NM constant with
                    // percentage arguments 120, 90, 100 and 50, not from the tool's maximum
                    // torque. ToolMaxTorque only decides below whether these derived values or
                    // fixed constants are shown.
                    torqueHighLimit = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 120);
                    torqueLowLimit = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 90);
                    target = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 100);
                    prelimit = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 50);
                    // The free speed is not rounded up here, unlike in the angle-step defaults.
                    FreeSpeedLimit = Util.ToolOutputSpeedInRPM(QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 2), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                }
                string unit = Utility.GetSelectedTorqueUnits();
                Util.TorqueUnits unitReference = Util.TorqueDispUnits(unit);
                // The target and the computed limits are converted from Nm to the selected unit
                // for display only.
                TxtTargetTorqueVal.Text = Math.Round(Util.UpdateTorqueParams(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, Util.TorqueUnits.Nm, unitReference), 2) + "";
                TxtTargetTorqueValUnit.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                // A non-zero ToolMaxTorque shows the derived limit, converted and rounded. Zero
                // shows the fixed torque-limit default.
                TxtTorqueHighLimitSelected.Text = ToolMaxTorque != 0 ? Math.Round(Util.UpdateTorqueParams(torqueHighLimit, Util.TorqueUnits.Nm, unitReference), 2) + " " +
                                           Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit) :
                                           ToolTighteningStrategyDefaults.TORQUE_HIGH_LIMIT + " " +
                                           Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                TxtTorqueLowLimitSelected.Text = ToolMaxTorque != 0 ? Math.Round(Util.UpdateTorqueParams(torqueLowLimit, Util.TorqueUnits.Nm, unitReference), 2) + " " +
                                          Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit) :
                                          ToolTighteningStrategyDefaults.TORQUE_LOW_LIMIT + " " +
                                          Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
                // The shift-down point and threshold are shown as their Nm numbers, with no unit
                // conversion, rounding or suffix.
                TxtShiftDownPointVal.Text = ToolMaxTorque != 0 ? target + "" :
                                            ToolTighteningStrategyDefaults.TORQUE_THRESHOLD__SHIFTDOWN + "";
                TxtTorqueThresholdVal.Text = ToolMaxTorque != 0 ? prelimit + "" :
                                              ToolTighteningStrategyDefaults.TORQUE_THRESHOLD_COUNTING_ANGLE + "";
                TxtFreeSpeedVal.Text = Math.Round(Util.GetPercentVal(FreeSpeedLimit, 100), 2) + " " + Resources.GetString(Resource.String.rpm);
                TxtShiftDownSpeedVal.Text = Util.GetPercentVal(FreeSpeedLimit, 100) + " " + Resources.GetString(Resource.String.rpm);
                TxtAcclerationVal.Text = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION + "";

                // Stores the Nm defaults into TempUpdateConfig, together with the selected display
                // unit. The angle limits are not touched for this strategy.
                if (QxToolManager.GetInstance().TempUpdateConfig != null)
                {
                    QxToolManager.GetInstance().TempUpdateConfig.Target = ToolTighteningStrategyDefaults.TARGET_TORQUE_NM;
                    QxToolManager.GetInstance().TempUpdateConfig.DisplayUnit = (int)Util.TorqueDispUnits(unit);
                    QxToolManager.GetInstance().TempUpdateConfig.Torque_High_Limit = torqueHighLimit;
                    QxToolManager.GetInstance().TempUpdateConfig.Torque_Low_Limit = torqueLowLimit;
                    QxToolManager.GetInstance().TempUpdateConfig.ShiftdownPoint = target;
                    QxToolManager.GetInstance().TempUpdateConfig.Threshold = prelimit;

                    // When ToolInfo is null the comparison is false, so the speeds go into the
                    // integer RPM fields and are truncated by the cast.
                    if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                    {
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInFloat = Util.GetPercentVal(FreeSpeedLimit, 100);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInFloat = Util.GetPercentVal(FreeSpeedLimit, 100);
                    }
                    else
                    {
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM = (int)Util.GetPercentVal(FreeSpeedLimit, 100);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInRPM = (int)Util.GetPercentVal(FreeSpeedLimit, 100);
                    }
                    QxToolManager.GetInstance().TempUpdateConfig.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                }
            }
        }
    }
}
