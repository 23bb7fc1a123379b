/*
 * Fills the assembly settings page with the parameters of either an angle-step or a torque-step
 * tightening strategy. Each of the two update methods first relabels the shared views for its
 * strategy. If the shared QxToolManager.UpdateConfig already holds a config of that strategy with
 * at least one step, the method shows that config's values, converting torques from Nm into the
 * user's selected unit. Otherwise it builds defaults from ToolInfo and
 * ToolTighteningStrategyDefaults, shows them and writes them into the shared TempUpdateConfig.
 * Speeds go to float fields for tools rated at 200 or more max torque and to integer RPM fields
 * for all others.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Util;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Utilities;
using Debug = System.Diagnostics.Debug;
using Exception = System.Exception;
using Math = System.Math;
using MileLia.BusinessLogic;
using AlertDial = Android.App.AlertDialog;

namespace MileLia.Droid.ViewController.Fragments
{
    public partial class ToolsSettingsFragment : Android.Support.V4.App.Fragment, View.IOnClickListener,
        MainActivity.IFragmentCommunicator, IRadioGroupAlertDialogListener, IPasscodeAlertDialogListener,
        IAlertDialogListener, ISwipeGestureListener, View.IOnTouchListener
    {
        /// <summary>
        /// Angle-step variant. In this strategy the Target and TxtTorque*LimitSelected views carry
        /// angles, while the TxtAngle*LimitSelected views carry torque limits. The same views have
        /// the opposite meaning in UpdateAssemblyTorqueChanges, so the label texts set below must
        /// stay in step with the values written into them.
        /// </summary>
        private void UpdatedAssemblyAngleChanges()
        {
            ImgTarget.SetBackgroundResource(Resource.Drawable.torque_target_graph);
            TxtTarget.Text = Resources.GetString(Resource.String.static_home_angle_target_label);
            TxtHighLimit.Text = Resources.GetString(Resource.String.static_home_angle_target_high_limit_label);
            TxtLowLimit.Text = Resources.GetString(Resource.String.static_home_angle_target_low_limit_label);
            TxtAHighLimit.Text = Resources.GetString(Resource.String.static_home_angle_high_Limit_label);
            TxtALowLimit.Text = Resources.GetString(Resource.String.static_home_angle_low_limit_label);
            TxtTorqueAdvanced.Text = Resources.GetString(Resource.String.static_home_angle_torque_advanced_label);
            TxtShiftDownSpeed.Text = Resources.GetString(Resource.String.static_home_shiftdown_speed_label);
            // The null check comes first so the && short-circuits before Strategy is read. A
            // config saved under another strategy, or one with zero steps, falls through to the
            // default branch instead of being shown.
            if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.Strategy == (int)Util.ConfigPageStrategy.Angle &&
                QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps > 0)
            {
                float targetTorqueVal = 0, angleHighTorqueVal = 0, angleLowTorqueVal = 0, shiftDownTorqueVal = 0;
                var selectedUnit = Utility.GetSelectedTorqueUnits();
                var displayUnits = Util.TorqueDispUnits(selectedUnit);
                // UpdateConfig stores torques in Nm, and each one is converted to the display unit
                // from the user's selection. Rounding is left to the display lines below.
                angleHighTorqueVal = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Torque_High_Limit, Util.TorqueUnits.Nm, displayUnits);
                angleLowTorqueVal = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Torque_Low_Limit, Util.TorqueUnits.Nm, displayUnits);
                shiftDownTorqueVal = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.ShiftdownPoint, Util.TorqueUnits.Nm, displayUnits);
                var torqueThresholdVal = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Threshold, Util.TorqueUnits.Nm, displayUnits);

                // Target is an angle here and already carries the angle suffix, so the separate
                // unit view is hidden and the value centred. The torque variant restores Visible
                // and Right, which lets the page switch strategies in either order.
                TxtTargetTorqueVal.Text = QxToolManager.GetInstance().UpdateConfig.Target + Resources.GetString(Resource.String.use_tool_angle);
                TxtTargetTorqueValUnit.Visibility = ViewStates.Gone;
                TxtTargetTorqueVal.Gravity = GravityFlags.Center;
                // These views are labelled as torque limits, but in this strategy they show the
                // config's angle limits.
                TxtTorqueHighLimitSelected.Text = QxToolManager.GetInstance().UpdateConfig.Angle_High_Limit + Resources.GetString(Resource.String.use_tool_angle);
                TxtTorqueLowLimitSelected.Text = QxToolManager.GetInstance().UpdateConfig.AngleLowLimit + Resources.GetString(Resource.String.use_tool_angle);

                // The torque limits land in the views named for angles. They are rounded to two
                // decimals and followed by a space and the unit string for the selected unit.
                TxtAngleHighLimitSelected.Text = Math.Round(angleHighTorqueVal, 2) + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                TxtAngleLowLimitSelected.Text = Math.Round(angleLowTorqueVal, 2) + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                TxtShiftDownPointVal.Text = Math.Round(shiftDownTorqueVal, 2) + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                TxtTorqueThresholdVal.Text = Math.Round(torqueThresholdVal, 2) + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                // The null-conditional makes a missing ToolInfo compare as null, and null >= 200
                // is false, so a tool without info reads the integer RPM fields.
                if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                {
                    TxtFreeSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInFloat + " " + Resources.GetString(Resource.String.rpm_label);
                    TxtShiftDownSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInFloat + " " + Resources.GetString(Resource.String.rpm_label);
                }
                else
                {
                    TxtFreeSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInRPM + " " + Resources.GetString(Resource.String.rpm_label);
                    TxtShiftDownSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInRPM + " " + Resources.GetString(Resource.String.rpm_label);
                }

                // Step_Timeout is turned into seconds by Util.GetSeconds and shown with two
                // decimals. The default branch prints the constant directly with "sec" and no
                // space.
                TxtStepTimeOutVal.Text = Math.Round(Util.GetSeconds(QxToolManager.GetInstance().UpdateConfig.Step_Timeout), 2) + " sec";
                TxtAcclerationVal.Text = QxToolManager.GetInstance().UpdateConfig.Acceleration + "";


            }
            else
            {

                // These starting values remain when ToolInfo is null: torqueHigh stays 0, which
                // sends the torque views below to their constant defaults, and freeSpeed keeps the
                // angle-step default.
                float torqueHigh = 0f, torqueLow = 0f, shiftDown = 0f, freeSpeed = ToolTighteningStrategyDefaults.ANGLE_STEP_FREE_SPEED;
                float threshold = 0f;
                if (QxToolManager.GetInstance().ToolInfo != null)
                {
                    torqueHigh = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    // The low torque limit is the angle-step default, and the shift-down point is
                    // 25% of the high value. For example, a 40 Nm tool gives 10 Nm.
                    torqueLow = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_LOW_LIMIT;
                    threshold = 0;
                    shiftDown = Util.GetPercentVal(torqueHigh, 25);
                    // Output speed is derived from the motor's max speed, the angle scale constant
                    // rounded to two places, and the pole count. Math.Ceiling rounds it up to a
                    // whole RPM, so 1234.2 becomes 1235.
                    freeSpeed = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 2), QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                }

                var selectedUnit = Utility.GetSelectedTorqueUnits();
                var displayUnits = Util.TorqueDispUnits(selectedUnit);
                // Only the displayed copies are converted and rounded. TempUpdateConfig below
                // receives the raw Nm values.
                var highTorqueVal = (float)Math.Round(Util.UpdateTorqueParams(torqueHigh, Util.TorqueUnits.Nm, displayUnits), 2);
                var lowTorqueVal = (float)Math.Round(Util.UpdateTorqueParams(torqueLow, Util.TorqueUnits.Nm, displayUnits), 2);
                var shiftDownTorqueVal = (float)Math.Round(Util.UpdateTorqueParams(shiftDown, Util.TorqueUnits.Nm, displayUnits), 2);

                TxtTargetTorqueVal.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE + Resources.GetString(Resource.String.use_tool_angle);
                TxtTargetTorqueValUnit.Visibility = ViewStates.Gone;
                TxtTargetTorqueVal.Gravity = GravityFlags.Center;
                TxtTorqueHighLimitSelected.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_HIGH_LIMIT + Resources.GetString(Resource.String.use_tool_angle);
                TxtTorqueLowLimitSelected.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_LOW_LIMIT + Resources.GetString(Resource.String.use_tool_angle);
                // A torqueHigh of 0 means no tool information (or a tool reporting zero max
                // torque). In that case the constant default is printed next to the unit string
                // instead of a computed 0.
                TxtAngleHighLimitSelected.Text = torqueHigh != 0f
                    ? highTorqueVal + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit)
                    : ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_HIGH_LIMIT + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                TxtAngleLowLimitSelected.Text = torqueHigh != 0f
                    ? lowTorqueVal + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit)
                    : ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_LOW_LIMIT + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                // As with the limits, a zero torqueHigh shows the shift-down default constant
                // instead of the 25% value.
                TxtShiftDownPointVal.Text = torqueHigh != 0f
                    ? shiftDownTorqueVal + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit) : ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD__SHIFTDOWN + " " +
                      Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                TxtTorqueThresholdVal.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                // Free speed is shown at 100%, and shift-down speed at 20% rounded up: a free
                // speed of 1234 gives 246.8, shown as 247.
                TxtFreeSpeedVal.Text = Math.Round(Util.GetPercentVal(freeSpeed, 100), 2) + " " + Resources.GetString(Resource.String.rpm_label);
                TxtShiftDownSpeedVal.Text = Math.Round(Math.Ceiling(Util.GetPercentVal(freeSpeed, 20)), 2) + " " + Resources.GetString(Resource.String.rpm_label);

                TxtAcclerationVal.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION + "";
                TxtStepTimeOutVal.Text = ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE + "sec";
                // When a staging config exists, the defaults just displayed are copied into it, so
                // it matches the page. If TempUpdateConfig is null, only the views change.
                if (QxToolManager.GetInstance().TempUpdateConfig != null)
                {
                    QxToolManager.GetInstance().TempUpdateConfig.Target = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE;
                    QxToolManager.GetInstance().TempUpdateConfig.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_HIGH_LIMIT;
                    QxToolManager.GetInstance().TempUpdateConfig.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_LOW_LIMIT;
                    // DisplayUnit records the unit the user picked, while the torque fields below
                    // stay in Nm.
                    QxToolManager.GetInstance().TempUpdateConfig.DisplayUnit = (int)Util.TorqueDispUnits(selectedUnit);
                    QxToolManager.GetInstance().TempUpdateConfig.Torque_High_Limit = torqueHigh;
                    QxToolManager.GetInstance().TempUpdateConfig.Torque_Low_Limit = torqueLow;
                    QxToolManager.GetInstance().TempUpdateConfig.ShiftdownPoint = shiftDown;
                    QxToolManager.GetInstance().TempUpdateConfig.Threshold = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
                    // This uses the same 200 split as the display code, so the speeds go to the
                    // fields that code reads back. In the integer branch the (int) cast truncates,
                    // so 246.8 is stored as 246 although 247 is displayed.
                    if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                    {
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInFloat = Util.GetPercentVal(freeSpeed, 100);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInFloat = Util.GetPercentVal(freeSpeed, 20);
                    }
                    else
                    {
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM = (int)Util.GetPercentVal(freeSpeed, 100);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInRPM = (int)Util.GetPercentVal(freeSpeed, 20);
                    }
                    QxToolManager.GetInstance().TempUpdateConfig.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
                }
            }

        }
        /// <summary>
        /// Torque-step variant. The unit view's visibility and the target's gravity are reset here
        /// before branching, undoing what the angle variant set. Both branches then fill the target
        /// value and its unit separately.
        /// </summary>
        private void UpdateAssemblyTorqueChanges()
        {
            ImgTarget.SetBackgroundResource(Resource.Drawable.angle_graph);
            TxtTarget.Text = Resources.GetString(Resource.String.target_torque_label);
            TxtHighLimit.Text = Resources.GetString(Resource.String.static_home_angle_Limit_label);
            TxtLowLimit.Text = Resources.GetString(Resource.String.static_home_angle_low_limit_label);
            TxtTorqueAdvanced.Text = Resources.GetString(Resource.String.static_home_torque_advanced_label);
            TxtAHighLimit.Text = Resources.GetString(Resource.String.static_home_angle_target_high_limit_label);
            TxtALowLimit.Text = Resources.GetString(Resource.String.static_home_angle_target_low_limit_label);
            TxtTargetTorqueValUnit.Visibility = ViewStates.Visible;
            TxtTargetTorqueVal.Gravity = GravityFlags.Right;
            TxtShiftDownSpeed.Text = Resources.GetString(Resource.String.static_home_shiftdown_speed_label);
            // Same gate as the angle variant, but keyed to the Torque strategy. Any other
            // strategy, or zero steps, shows defaults.
            if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.Strategy == (int)Util.ConfigPageStrategy.Torque &&
                QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps > 0)
            {
                float targetVal = 0, highTorqueVal = 0, lowTorqueVal = 0, shiftDownPointer = 0;
                var selectedUnit = Utility.GetSelectedTorqueUnits();
                var displayUnits = Util.TorqueDispUnits(selectedUnit);
                // Target, the torque limits and the shift-down point are stored in Nm and
                // converted to the selected display unit.
                targetVal = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Target, Util.TorqueUnits.Nm, displayUnits);
                highTorqueVal = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Torque_High_Limit, Util.TorqueUnits.Nm, displayUnits);
                lowTorqueVal = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Torque_Low_Limit, Util.TorqueUnits.Nm, displayUnits);
                shiftDownPointer = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.ShiftdownPoint, Util.TorqueUnits.Nm, displayUnits);
                // Here the angle views carry the config's angle limits, each with the angle
                // suffix.
                TxtAngleHighLimitSelected.Text = QxToolManager.GetInstance().UpdateConfig.Angle_High_Limit + Resources.GetString(Resource.String.use_tool_angle);
                TxtAngleLowLimitSelected.Text = QxToolManager.GetInstance().UpdateConfig.AngleLowLimit + Resources.GetString(Resource.String.use_tool_angle);
                TxtTargetTorqueValUnit.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                // The target shows only the rounded number, because its unit goes in
                // TxtTargetTorqueValUnit on the line above.
                TxtTargetTorqueVal.Text = Math.Round(targetVal, 2) + "";
                TxtTorqueHighLimitSelected.Text = Math.Round(highTorqueVal, 2) + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                TxtTorqueLowLimitSelected.Text = Math.Round(lowTorqueVal, 2) + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                {
                    TxtFreeSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInFloat + " " + Resources.GetString(Resource.String.rpm_label);
                    TxtShiftDownSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInFloat + " " + Resources.GetString(Resource.String.rpm_label);
                }
                else
                {
                    TxtFreeSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInRPM + " " + Resources.GetString(Resource.String.rpm_label);
                    TxtShiftDownSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInRPM + " " + Resources.GetString(Resource.String.rpm_label);
                }

                TxtShiftDownPointVal.Text = Math.Round(shiftDownPointer, 2) + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                // The threshold is printed as stored, with no conversion, rounding or unit.
                TxtTorqueThresholdVal.Text = QxToolManager.GetInstance().UpdateConfig.Threshold + "";
                TxtAcclerationVal.Text = QxToolManager.GetInstance().UpdateConfig.Acceleration + "";
                TxtStepTimeOutVal.Text = Math.Round(Util.GetSeconds(QxToolManager.GetInstance().UpdateConfig.Step_Timeout), 2) + " sec";

            }
            else
            {
                // shiftDown starts at the constant default and is replaced by a computed value
                // only when ToolInfo is available. threshold and speed stay 0 without it.
                float maxTorque = 0, torqueHigh = 0, torqueLow = 0, shiftDown = ToolTighteningStrategyDefaults.TORQUE_THRESHOLD__SHIFTDOWN;
                float threshold = 0, freeSpeed = 0, speed = 0;
                if (QxToolManager.GetInstance().ToolInfo != null)
                {
                    maxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    // The limits are percentages of the default target torque, not of the tool's
                    // maximum. A 10 Nm default target gives a 12 Nm high limit, 8 Nm low limit,
                    // 2.5 Nm shift-down point and 5 Nm threshold. maxTorque only decides below
                    // whether these values or the constants are shown.
                    torqueHigh = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 120);
                    torqueLow = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 80);
                    shiftDown = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 25);
                    threshold = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 50);
                    // Output speed uses the same formula as the angle variant but is not rounded
                    // up here. It stays 0 without ToolInfo, so both speed views then show 0.
                    speed = Util.ToolOutputSpeedInRPM(QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 2), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                }
                var selectedUnit = Utility.GetSelectedTorqueUnits();
                var displayUnits = Util.TorqueDispUnits(selectedUnit);

                // The default target is given in Nm and converted to the display unit like a
                // loaded one.
                TxtTargetTorqueVal.Text = Math.Round(Util.UpdateTorqueParams(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, Util.TorqueUnits.Nm, displayUnits), 2) + "";
                TxtTargetTorqueValUnit.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                // A zero maxTorque (no ToolInfo, or a tool reporting 0) shows the constant limits.
                // Otherwise the percentage-based limits are shown, converted and rounded.
                TxtTorqueHighLimitSelected.Text = maxTorque != 0f
                    ? Math.Round(Util.UpdateTorqueParams(torqueHigh, Util.TorqueUnits.Nm, displayUnits), 2) + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit)
                    : ToolTighteningStrategyDefaults.TORQUE_HIGH_LIMIT + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                TxtTorqueLowLimitSelected.Text = maxTorque != 0f
                    ? Math.Round(Util.UpdateTorqueParams(torqueLow, Util.TorqueUnits.Nm, displayUnits), 2) + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit)
                    : ToolTighteningStrategyDefaults.TORQUE_LOW_LIMIT + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                TxtShiftDownPointVal.Text = maxTorque != 0f
                    ? Math.Round(Util.UpdateTorqueParams(shiftDown, Util.TorqueUnits.Nm, displayUnits), 2) + " " + Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit) : ToolTighteningStrategyDefaults.TORQUE_THRESHOLD__SHIFTDOWN + " " +
                      Utility.UpdateSelectedTorqueUnitResourceString(mActivity, selectedUnit);
                // The computed threshold is shown in raw Nm with no unit. The constant is used
                // only when maxTorque is exactly 0.
                TxtTorqueThresholdVal.Text = maxTorque == 0 ? ToolTighteningStrategyDefaults.TORQUE_THRESHOLD_COUNTING_ANGLE + "" : threshold + "";
                // Free speed is printed as computed, without rounding. Shift-down speed is 20% of
                // it, rounded up to a whole RPM.
                TxtFreeSpeedVal.Text = Util.GetPercentVal(speed, 100) + " " + Resources.GetString(Resource.String.rpm_label);
                TxtShiftDownSpeedVal.Text = Math.Round(Math.Ceiling(Util.GetPercentVal(speed, 20)), 2) + " " + Resources.GetString(Resource.String.rpm_label);

                TxtAcclerationVal.Text = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION + "";
                TxtStepTimeOutVal.Text = ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE + "sec";

                TxtAngleHighLimitSelected.Text = Convert.ToString(ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT) + Resources.GetString(Resource.String.use_tool_angle);
                TxtAngleLowLimitSelected.Text = Convert.ToString(ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT) + Resources.GetString(Resource.String.use_tool_angle);
                // The torque defaults are staged the same way as the angle ones, with raw Nm
                // values. This branch also sets Step_Timeout and both angle limits.
                if (QxToolManager.GetInstance().TempUpdateConfig != null)
                {
                    QxToolManager.GetInstance().TempUpdateConfig.Target = ToolTighteningStrategyDefaults.TARGET_TORQUE_NM;
                    QxToolManager.GetInstance().TempUpdateConfig.DisplayUnit = (int)Util.TorqueDispUnits(selectedUnit);
                    QxToolManager.GetInstance().TempUpdateConfig.Torque_High_Limit = torqueHigh;
                    QxToolManager.GetInstance().TempUpdateConfig.Torque_Low_Limit = torqueLow;
                    QxToolManager.GetInstance().TempUpdateConfig.ShiftdownPoint = shiftDown;
                    QxToolManager.GetInstance().TempUpdateConfig.Threshold = threshold;
                    // Speeds are stored in the float or integer fields, following the same 200
                    // max-torque split used when a loaded config is displayed. The (int) casts
                    // truncate.
                    if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                    {
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInFloat = Util.GetPercentVal(speed, 100);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInFloat = Util.GetPercentVal(speed, 20);
                    }
                    else
                    {
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM = (int)Util.GetPercentVal(speed, 100);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInRPM = (int)Util.GetPercentVal(speed, 20);
                    }
                    QxToolManager.GetInstance().TempUpdateConfig.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                    QxToolManager.GetInstance().TempUpdateConfig.Step_Timeout = (int)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
                    // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535 and
                    // rounds a fractional value, so the angle-limit constants must stay in that
                    // range.
                    QxToolManager.GetInstance().TempUpdateConfig.AngleLowLimit = (uint)Convert.ToUInt16(ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT);
                    QxToolManager.GetInstance().TempUpdateConfig.Angle_High_Limit = (uint)Convert.ToUInt16(ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT);
                }
            }
        }

        /// <summary>
        /// Replaces the bottom bar's text with the given string; it does not append to it.
        /// </summary>
        private void SetBottomBarNotifications(String text)
        {
            TvBottomNotifications.Text = text;
        }

    }
}
