/*
 * Fills the torque-angle settings panel of the tool settings fragment from the QxToolManager
 * singleton's UpdateConfig, TempUpdateConfig and ToolInfo, and hides the default and advanced
 * panels. When UpdateConfig already holds an AngleTorque config whose first step is a TorqueAngle
 * step, its stored Nm values are converted to the selected display unit and shown, and nothing is
 * written. Otherwise defaults are derived from ToolInfo, the angle labels show fixed defaults, and
 * TempUpdateConfig, if present, is filled: its top-level torque fields are either copied from
 * UpdateConfig or set to defaults, and its ConfigsArray is rebuilt with one TorqueAngle step.
 * ToolInfo and TempUpdateConfig should be set before this runs, or the fields fall back to zeros
 * and default constants.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using MileLia.BusinessLogic;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Services;
using MileLia.Utilities;

using MileLia.Droid.Controller;
using IntelHexFormatReader;
using IntelHexFormatReader.Model;
using MileLia.Droid.Interface;


namespace MileLia.Droid.ViewController.Fragments
{
    public partial class ToolsSettingsFragment : Android.Support.V4.App.Fragment, View.IOnClickListener, MainActivity.IFragmentCommunicator, IRadioGroupAlertDialogListener, IPasscodeAlertDialogListener, IAlertDialogListener, ISwipeGestureListener, Android.Views.View.IOnTouchListener

    {


        //Display Torque Angle Setting
        private void UpdateTorqueAngleSettings()
        {
            // The strategy label reflects the stored strategy selection, whatever branch below
            // fills the values.
            TxtTaStrategySelected.Text = Utility.UpdateSelectedStrategyResourceString(mActivity,Utility.GetSelectedStrategy());
            // Only the torque-angle layout stays visible, so the three panels behave as one
            // switched view.
            LLDefaultToolSettings.Visibility = ViewStates.Gone;
            LLToolTorqueAnlge.Visibility = ViewStates.Visible;
            LLToolAdvanceSettings.Visibility = ViewStates.Gone;
          

            // The conditions short-circuit in order, so ConfigsArray[0] is read only after the
            // null and Count > 0 checks pass. The top-level config must be AngleTorque and its
            // first step TorqueAngle; any other saved config goes to the default branch.
            if (QxToolManager.GetInstance().UpdateConfig != null
                && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null
                && QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0
                && QxToolManager.GetInstance().UpdateConfig.Strategy == (int)MileLia.Utilities.Qx.CustomConfigEnums.ToolSettingsStrategy.AngleTorque
                && QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].Strategy == (int)MileLia.Utilities.Qx.CustomConfigEnums.ToolSettingsStrategy.TorqueAngle)
            {
               
                    float target = 0;
                    float torque_high_limit = 0;
                    // Torque values are stored in Nm and converted for display only; nothing in
                    // this branch writes back to UpdateConfig.
                    string torqueunit = Utility.GetSelectedTorqueUnits();
                    var toDisplayunit = Util.TorqueDispUnits(torqueunit);
                    target = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Target, Util.TorqueUnits.Nm,
                        toDisplayunit);
                    torque_high_limit = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Torque_High_Limit, Util.TorqueUnits.Nm,
                        toDisplayunit);

                    // Math.Round works on the value widened to double, so a target of 12.3456
                    // shows as "12.35". The target view holds only the number, with the unit in
                    // its own view, while the high-limit text carries its unit inline.
                    TxtTaTargetTorqueVal.Text = Math.Round(target, 2) + "";
                    TxtTaTargetTorqueValUnit.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, torqueunit);
                    TxtTaTorqueHighLmtVal.Text = Math.Round(torque_high_limit, 2) + " " +
                                                 Utility.UpdateSelectedTorqueUnitResourceString(mActivity, torqueunit);
                    // The top-level free speed is shown as stored, with the rpm suffix and no
                    // conversion.
                    TxtTaTorqueFreeSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInRPM + " " + Resources.GetString(Resource.String.rpm);

                    // These stay zero unless the step is read below.
                    float angleStepTargetAngle = 0;
                    uint angleHighLimit = 0;
                    uint angleLowLimit = 0;
                    float torquestep_freeSpeed = 0;

                    // The first element of ConfigsArray is the TorqueAngle step, which holds the
                    // angle target and limits and the step's own free speed.
                    if (QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count >= 0)
                    {
                        angleStepTargetAngle = QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].Target;
                        angleHighLimit = QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].Angle_High_Limit;
                        angleLowLimit = QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].AngleLowLimit;
                        torquestep_freeSpeed = QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].FreeSpeedInRPM;
                    }

                    // Angle values get the angle suffix resource. The target is a float and the
                    // limits are unsigned, so they print without rounding.
                    TxtTaTargetAngleVal.Text = angleStepTargetAngle + Resources.GetString(Resource.String.tool_tightening_settings_angle);
                    TxtTaAngleHighLimtVal.Text = angleHighLimit + Resources.GetString(Resource.String.tool_tightening_settings_angle);
                    TxtTaAngleLowLimtVal.Text = angleLowLimit + Resources.GetString(Resource.String.tool_tightening_settings_angle);
                    TxtTaFreeSpeedVal.Text = torquestep_freeSpeed + " " + Resources.GetString(Resource.String.rpm);
            }
            else
            {
                // These stay zero when ToolInfo is null, which later selects the default
                // high-limit text and gives zero speeds.
                float torqueStepTargetTorque = 0, torqueStepHighLimit = 0, torqueMaxMotorSpeed = 0;
                string torqueunit = Utility.GetSelectedTorqueUnits();
                var toDisplayunit = Util.TorqueDispUnits(torqueunit);
                    if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        // The tool's maximum torque, in Nm, later becomes the step's torque high
                        // limit and shiftdown point, and decides the high-limit label when it is
                        // zero.
                        torqueStepTargetTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                        // This is 100% of max torque converted to the display unit. It is used for
                        // the label only; Torque_High_Limit in TempUpdateConfig keeps the NM value,
                        // like Target.
                        torqueStepHighLimit = Util.UpdateTorqueParams(Util.GetPercentVal(torqueStepTargetTorque, 100f), Util.TorqueUnits.Nm,
                            toDisplayunit);

                        // The motor speed is turned into output RPM using the angle scale constant
                        // rounded to two decimals and the pole count.
                        torqueMaxMotorSpeed = Util.ToolOutputSpeedInRPM(QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed,
                            Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 2),
                            QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                    }
                    // In this branch the angle labels always show the default constants, even when
                    // the torque fields are copied from UpdateConfig below.
                    TxtTaTargetAngleVal.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE +
                                               Resources.GetString(Resource.String.tool_tightening_settings_angle);
                    TxtTaAngleHighLimtVal.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_HIGH_LIMIT +
                                                 Resources.GetString(Resource.String.tool_tightening_settings_angle);
                    TxtTaAngleLowLimtVal.Text = ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_LOW_LIMIT +
                                                Resources.GetString(Resource.String.tool_tightening_settings_angle);
                    TxtTaFreeSpeedVal.Text = Util.GetPercentVal(torqueMaxMotorSpeed, 100f) + " " + Resources.GetString(Resource.String.rpm);

                    // TempUpdateConfig is filled only when it exists; if it is null, only
                    // placeholder zeros are shown.
                    if (QxToolManager.GetInstance().TempUpdateConfig != null)
                    {
                        // This copy path needs only an AngleTorque config with at least one step,
                        // so it is taken when UpdateConfig is AngleTorque but its first step is
                        // not TorqueAngle.
                        if (QxToolManager.GetInstance().UpdateConfig != null &&
                            QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps > 0 &&
                            QxToolManager.GetInstance().UpdateConfig.Strategy == (int)MileLia.Utilities.Qx.CustomConfigEnums.ToolSettingsStrategy.AngleTorque)
                        {

                            float target = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Target, Util.TorqueUnits.Nm,
                                toDisplayunit);
                            float torque_high_limit = Util.UpdateTorqueParams(QxToolManager.GetInstance().UpdateConfig.Torque_High_Limit, Util.TorqueUnits.Nm,
                                toDisplayunit);
                            TxtTaTargetTorqueVal.Text = Math.Round(target, 2) + "";
                            TxtTaTargetTorqueValUnit.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, torqueunit);
                            TxtTaTorqueHighLmtVal.Text = Math.Round(torque_high_limit, 2) + " " +
                                                         Utility.UpdateSelectedTorqueUnitResourceString(mActivity, torqueunit);
                            TxtTaTorqueFreeSpeedVal.Text = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInRPM + " " +
                                                           Resources.GetString(Resource.String.rpm);
                            // Fields are copied as stored in Nm, not converted, so
                            // TempUpdateConfig stays in the same unit as UpdateConfig.
                            QxToolManager.GetInstance().TempUpdateConfig.Target = QxToolManager.GetInstance().UpdateConfig.Target;
                            QxToolManager.GetInstance().TempUpdateConfig.DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit;
                            QxToolManager.GetInstance().TempUpdateConfig.Torque_High_Limit = QxToolManager.GetInstance().UpdateConfig.Torque_High_Limit;
                            QxToolManager.GetInstance().TempUpdateConfig.Torque_Low_Limit = QxToolManager.GetInstance().UpdateConfig.Torque_Low_Limit;
                            QxToolManager.GetInstance().TempUpdateConfig.Threshold = QxToolManager.GetInstance().UpdateConfig.Threshold;
                            QxToolManager.GetInstance().TempUpdateConfig.ShiftdownPoint = QxToolManager.GetInstance().UpdateConfig.ShiftdownPoint;
                            QxToolManager.GetInstance().TempUpdateConfig.ShiftdownType = QxToolManager.GetInstance().UpdateConfig.ShiftdownType;
                            QxToolManager.GetInstance().TempUpdateConfig.Angle_High_Limit = QxToolManager.GetInstance().UpdateConfig.Angle_High_Limit;
                            QxToolManager.GetInstance().TempUpdateConfig.AngleLowLimit = QxToolManager.GetInstance().UpdateConfig.AngleLowLimit;

                            // Tools of 200 or more max torque use the float speed fields, smaller
                            // tools the integer RPM fields; 250 copies the floats, 150 the RPM
                            // values. With ToolInfo null the lifted comparison is false, so the
                            // RPM fields are copied.
                            if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                            {
                                QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInFloat = QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInFloat;
                                QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInFloat = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInFloat;
                            }
                            else
                            {
                                QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInRPM = QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInRPM;
                                QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInRPM;
                            }
                            QxToolManager.GetInstance().TempUpdateConfig.Acceleration = QxToolManager.GetInstance().UpdateConfig.Acceleration;
                            QxToolManager.GetInstance().TempUpdateConfig.Strategy = QxToolManager.GetInstance().UpdateConfig.Strategy;
                        }
                        else
                        {

                            // With no usable AngleTorque config, the default target constant is
                            // shown next to the selected unit label.
                            TxtTaTargetTorqueVal.Text = ToolTighteningStrategyDefaults.TARGET_TORQUE_NM + "";
                            TxtTaTargetTorqueValUnit.Text = Utility.UpdateSelectedTorqueUnitResourceString(mActivity, torqueunit);
                            // A max torque of zero, from a missing ToolInfo or a tool reporting
                            // zero, shows the default high-limit constant; otherwise the full max
                            // torque in the display unit, rounded to two decimals.
                            TxtTaTorqueHighLmtVal.Text = torqueStepTargetTorque == 0
                                ? ToolTighteningStrategyDefaults.TORQUE_HIGH_LIMIT + " " +
                                  Utility.UpdateSelectedTorqueUnitResourceString(mActivity, torqueunit)
                                : Math.Round(torqueStepHighLimit, 2) + " " +
                                  Utility.UpdateSelectedTorqueUnitResourceString(mActivity, torqueunit);
                            TxtTaTorqueFreeSpeedVal.Text = Util.GetPercentVal(torqueMaxMotorSpeed, 100f) + " " + Resources.GetString(Resource.String.rpm);

                            // DisplayUnit stores the selected unit as its enum integer. The int
                            // cast truncates the free speed, so 1234.7 rpm is stored as 1234.
                            QxToolManager.GetInstance().TempUpdateConfig.Target = ToolTighteningStrategyDefaults.TARGET_TORQUE_NM;
                            QxToolManager.GetInstance().TempUpdateConfig.DisplayUnit = (int)Util.TorqueDispUnits(torqueunit);
                            QxToolManager.GetInstance().TempUpdateConfig.Torque_High_Limit = Util.GetPercentVal(torqueStepTargetTorque, 100f);
                            QxToolManager.GetInstance().TempUpdateConfig.Torque_Low_Limit = ToolTighteningStrategyDefaults.TORQUE_LOW_LIMIT;
                            QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM = (int)Util.GetPercentVal(torqueMaxMotorSpeed, 100f);
                            QxToolManager.GetInstance().TempUpdateConfig.Strategy = (int)MileLia.Utilities.Qx.CustomConfigEnums.ToolSettingsStrategy.AngleTorque;
                        }

                        // The existing list is cleared rather than replaced, and after the Insert
                        // below it holds exactly one step.
                        if (QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray != null)
                        {
                            QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray.Clear();
                        }
                        else
                        {
                            QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray = new List<CustomConfigurationData>();
                        }

                        // The step is rebuilt in both the copy and default cases, so a copied
                        // config always ends up with default angle values and a step limit of the
                        // tool's max torque.
                        var torquestep = new CustomConfigurationData();
                        torquestep.Target = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE;
                        torquestep.Torque_High_Limit = torqueStepTargetTorque;
                        torquestep.Torque_Low_Limit = ToolTighteningStrategyDefaults.TORQUE_LOW_LIMIT;
                        torquestep.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_HIGH_LIMIT;
                        torquestep.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_LOW_LIMIT;
                        // The shiftdown point equals the max torque, and the threshold is zero.
                        torquestep.ShiftdownPoint = torqueStepTargetTorque;
                        torquestep.Threshold = 0;
                        torquestep.Strategy = (int)MileLia.Utilities.Qx.CustomConfigEnums.ToolSettingsStrategy.TorqueAngle;

                        // Same 200 max torque split as above: larger tools get float speeds,
                        // others truncated integer RPM, and both speeds are set to full output
                        // speed.
                        if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                        {
                            torquestep.FreeSpeedInFloat = Util.GetPercentVal(torqueMaxMotorSpeed, 100f);
                            torquestep.ShiftDownSpeedInFloat = Util.GetPercentVal(torqueMaxMotorSpeed, 100f);
                        }
                        else
                        {
                            torquestep.FreeSpeedInRPM = (int)Util.GetPercentVal(torqueMaxMotorSpeed, 100f);
                            torquestep.ShiftDownSpeedInRPM = (int)Util.GetPercentVal(torqueMaxMotorSpeed, 100f);
                        }

                        torquestep.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                        // Insert at index 0 into the cleared list makes this the only and first
                        // step, the position the first branch reads as the TorqueAngle step.
                        QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray.Insert(0, torquestep);
                    }
                    else
                    {
                        // Without a TempUpdateConfig the torque fields show zero. The unit label
                        // keeps its previous text, and the angle labels keep the defaults set
                        // above.
                        TxtTaTargetTorqueVal.Text = "0";
                        TxtTaTorqueHighLmtVal.Text = "0";
                        TxtTaTorqueFreeSpeedVal.Text = "0";
                    }
               

            }

        }






    }
}
