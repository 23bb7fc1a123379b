/*
 * Builds the intents that open EditToolSettingsActivity for a single tool parameter, toggles the
 * advanced-settings rows, sets up the options menu and colours the EOR torque-limit result. Each
 * intent builder first tries the pending TempUpdateConfig, which it uses only when ToolInfo is
 * present and ValidateUserSelectedStrategy passes. Otherwise it falls back to the saved
 * UpdateConfig. If neither applies, the intent is returned with no extras. Values come either
 * straight from the config or from parsing the text now shown in the fragment's labels, so those
 * labels must already be filled in before a builder runs. ToggleAdvancedSettings picks one of five
 * visibility updaters from the user mode and strategy, and each updater flips rows by reading
 * their current IsShown state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using static Android.Views.View;

namespace MileLia.Droid.ViewController.Fragments
{
    public partial class ToolsSettingsFragment : Android.Support.V4.App.Fragment, IOnClickListener, MainActivity.IFragmentCommunicator, IRadioGroupAlertDialogListener, IPasscodeAlertDialogListener, IAlertDialogListener, ISwipeGestureListener, IOnTouchListener
    {
        #region Intent functions to call EditToolSettings Activity
        //Intent function for shift down speed
        private Intent GetIntentForShiftDownSpeed()
        {
            // The intent always targets EditToolSettingsActivity. The "SelectedParameter" extra
            // tells it which field is being edited, and the value extras carry the value to start
            // from.
            Intent EditShiftDownSpeedIntent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            // The pending configuration is used only when all three checks pass. If the strategy
            // check fails, control falls to the else-if chain below, even when TempUpdateConfig is
            // set.
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // In industrial mode with the angle strategy, this row edits the torque high
                // limit, not the shift-down speed, so the extras are keyed as a high limit.
                if(Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL) && Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE))
                {
                    EditShiftDownSpeedIntent.PutExtra("SelectedParameter","Torque High Limit");
                    // The value comes from the displayed label, not from the config. The label is
                    // expected to start with a number and a space. For example, "12.5 <unit>"
                    // splits into "12.5" first, and 12.5 is sent.
                    var targetValueInSelectedUnit = TxtShiftDownSpeedVal.Text.Split(' ');
                    EditShiftDownSpeedIntent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(targetValueInSelectedUnit[0]));
                    EditShiftDownSpeedIntent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
                }
                else
                {
                    EditShiftDownSpeedIntent.PutExtra("SelectedParameter","Shift Down Speed");
                    // The field is picked by tool size. ToolMaxTorque 250 sends
                    // ShiftDownSpeedInFloat, and 150 sends ShiftDownSpeedInRPM. With ToolInfo
                    // null, the lifted comparison null >= 200 is false, so the RPM field is used.
                    EditShiftDownSpeedIntent.PutExtra(Constants.KEY_SHIFT_DOWN_SPEED_VALUE, QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200 ?
                    QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInFloat : QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInRPM);
                }
            }
            else if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL) && Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE))
            {
                // This is the same industrial-angle high-limit case, reached when the pending
                // configuration could not be used. It still reads from the label, so it does not
                // depend on either config.
                EditShiftDownSpeedIntent.PutExtra("SelectedParameter", "Torque High Limit");
                var targetValueInSelectedUnit = TxtShiftDownSpeedVal.Text.Split(' ');
                EditShiftDownSpeedIntent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(targetValueInSelectedUnit[0]));
                EditShiftDownSpeedIntent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                EditShiftDownSpeedIntent.PutExtra("SelectedParameter", "Shift Down Speed");
                // This fallback runs even when ToolInfo is null. In that case ?. yields null, the
                // comparison is false, and the RPM value from UpdateConfig is sent.
                EditShiftDownSpeedIntent.PutExtra(Constants.KEY_SHIFT_DOWN_SPEED_VALUE, QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200 ?
                    QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInFloat : QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInRPM);
            }

            // If no branch matched, for example when both configs are null and the mode is not
            // industrial angle, the intent carries no extras.
            return EditShiftDownSpeedIntent;
        }
        private void GetIntentForAngleLowLimit()
        {

        }
        //Intent fucntion in torque mode for EOR with torque as low limit
        private Intent GetIntentForLowLimit()
        {
            // Builds the low-limit edit intent. The torque strategy edits a torque low limit. Any
            // other strategy, including the TA strategy, edits an angle low limit.
            Intent EditLowLimitIntent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    EditLowLimitIntent.PutExtra("SelectedParameter", "Torque Low Limit");
                    var targetValueInSelectedUnit = TxtTorqueLowLimitSelected.Text.Split(' ');
                    // For torque, the label is split on its first space. "3 <unit>" sends 3.
                    EditLowLimitIntent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(targetValueInSelectedUnit[0]));
                }
                else
                {
                    EditLowLimitIntent.PutExtra("SelectedParameter", "Angle Low Limit");

                    // The angle value is added only when the target label, not the low-limit
                    // label, contains the degree text. Without it, the intent has a parameter name
                    // but no KEY_LOW_LIMIT_VALUE.
                    if (TxtTargetTorqueVal.Text.Contains(Resources.GetString(Resource.String.degree_source_code)))
                    {
                        // TrimEnd removes trailing degree signs, so "15°" becomes "15" before
                        // parsing. Any other trailing text, such as a space and a unit, would make
                        // the parse throw.
                        string result = TxtTorqueLowLimitSelected.Text.TrimEnd('°');
                        EditLowLimitIntent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(result));
                    }
                }
                // The torque unit is attached in both the torque and angle branches.
                EditLowLimitIntent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                // This mirrors the pending-config branch above but is reached through the saved
                // UpdateConfig. The config is used only as a gate, and every value still comes
                // from the labels.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    EditLowLimitIntent.PutExtra("SelectedParameter", "Torque Low Limit"); 
                    var targetValueInSelectedUnit = TxtTorqueLowLimitSelected.Text.Split(' ');
                    EditLowLimitIntent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(targetValueInSelectedUnit[0]));
                }
                else
                {
                    EditLowLimitIntent.PutExtra("SelectedParameter", "Angle Low Limit");

                    if (TxtTargetTorqueVal.Text.Contains(Resources.GetString(Resource.String.degree_source_code)))
                    {
                        string result = TxtTorqueLowLimitSelected.Text.TrimEnd('°');
                        EditLowLimitIntent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(result));
                    }
                }
                EditLowLimitIntent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }

            return EditLowLimitIntent;
        }
        //Intent function for high limit
        private Intent GetIntentForHighLimit()
        {
            // Builds the high-limit edit intent, with the same structure as the low-limit builder
            // but reading the high-limit label and using the high-limit key.
            Intent EditHighLimitIntent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    EditHighLimitIntent.PutExtra("SelectedParameter", "Torque High Limit");
                    var targetValueInSelectedUnit = TxtTorqueHighLimitSelected.Text.Split(' ');
                    // "40 <unit>" splits to "40" and sends 40.
                    EditHighLimitIntent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(targetValueInSelectedUnit[0]));
                }
                else
                {
                    EditHighLimitIntent.PutExtra("SelectedParameter", "Angle High Limit");

                    // As with the low limit, the degree check looks at the target label. The angle
                    // high-limit value is sent only when that label shows degrees.
                    if (TxtTargetTorqueVal.Text.Contains(Resources.GetString(Resource.String.degree_source_code)))
                    {
                        // "60°" trims to "60" and is sent as 60.
                        string result = TxtTorqueHighLimitSelected.Text.TrimEnd('°');
                        EditHighLimitIntent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(result));
                    }
                }
                // The torque unit is attached whatever the strategy.
                EditHighLimitIntent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                // The fallback branch needs only a non-null UpdateConfig, and it parses the same
                // labels.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    EditHighLimitIntent.PutExtra("SelectedParameter", "Torque High Limit");
                    var targetValueInSelectedUnit = TxtTorqueHighLimitSelected.Text.Split(' ');
                    EditHighLimitIntent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(targetValueInSelectedUnit[0]));
                }
                else
                {
                    EditHighLimitIntent.PutExtra("SelectedParameter", "Angle High Limit");

                    if (TxtTargetTorqueVal.Text.Contains(Resources.GetString(Resource.String.degree_source_code)))
                    {
                        string result = TxtTorqueHighLimitSelected.Text.TrimEnd('°');
                        EditHighLimitIntent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(result));
                    }
                }
                EditHighLimitIntent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }

            return EditHighLimitIntent;
        }
        //Intent function for target torque
        private Intent GetIntentForTargetTorque()
        {
            // Builds the target edit intent. The parameter name depends on the strategy, while the
            // value always comes from TxtTargetTorqueVal.
            Intent EditTargetTorqueIntent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // Any strategy other than torque is labelled "Angle Target".
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    EditTargetTorqueIntent.PutExtra("SelectedParameter", "Torque Target");
                }
                else
                {
                    EditTargetTorqueIntent.PutExtra("SelectedParameter", "Angle Target");
                }

                if (TxtTargetTorqueVal.Text.Contains(Resources.GetString(Resource.String.degree_source_code)))
                {
                    string result = TxtTargetTorqueVal.Text.TrimEnd('°');
                    EditTargetTorqueIntent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(result));
                }
                else
                {
                    EditTargetTorqueIntent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(TxtTargetTorqueVal.Text));
                }

                // The unit extra is added even for angle targets.
                EditTargetTorqueIntent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                // The fallback repeats the same parsing, gated on UpdateConfig.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    EditTargetTorqueIntent.PutExtra("SelectedParameter", "Torque Target");
                }
                else
                {
                    EditTargetTorqueIntent.PutExtra("SelectedParameter", "Angle Target");
                }

                if (TxtTargetTorqueVal.Text.Contains(Resources.GetString(Resource.String.degree_source_code)))
                {
                    string result = TxtTargetTorqueVal.Text.TrimEnd('°');
                    EditTargetTorqueIntent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(result));
                }
                else
                {
                    EditTargetTorqueIntent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(TxtTargetTorqueVal.Text));
                }

                EditTargetTorqueIntent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }

            return EditTargetTorqueIntent;
        }
        //Intent function for TA mode target angle
        private Intent GetIntentForTargetAngleInTa()
        {
            // Builds the angle-target intent for the TA strategy from its own label,
            // TxtTaTargetAngleVal. No unit extra is added, unlike the other target builder.
            Intent EditTargetTorqueIntent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                EditTargetTorqueIntent.PutExtra("SelectedParameter", "Angle Target");

                // "90°" has its degree sign trimmed and is sent as 90. Text without the degree
                // resource text is parsed whole.
                if (TxtTaTargetAngleVal.Text.Contains(Resources.GetString(Resource.String.degree_source_code)))
                {
                    string result = TxtTaTargetAngleVal.Text.TrimEnd('°');
                    EditTargetTorqueIntent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(result));
                }
                else
                {
                    EditTargetTorqueIntent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(TxtTaTargetAngleVal.Text));
                }
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null
                                                                      && QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0)
            {
                EditTargetTorqueIntent.PutExtra("SelectedParameter", "Angle Target");

                if (TxtTaTargetAngleVal.Text.Contains(Resources.GetString(Resource.String.degree_source_code)))
                {
                    string result = TxtTaTargetAngleVal.Text.TrimEnd('°');
                    EditTargetTorqueIntent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(result));
                }
                else
                {
                    EditTargetTorqueIntent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(TxtTaTargetAngleVal.Text));
                }
            }

            return EditTargetTorqueIntent;
        }
        //Intent Fucntion for TA mode torque step free speed
        private Intent GetIntentTorqueStepFreeSpeedInTa()
        {
            // Builds the free-speed intent for the torque step of the TA strategy. Its value comes
            // from config, not from a label.
            Intent EditFreeSpeedIntent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                EditFreeSpeedIntent.PutExtra("SelectedParameter", "Free Speed");
                // The strategy extra is fixed to torque, so the editor treats this as the torque
                // step's free speed whatever the selected strategy is.
                EditFreeSpeedIntent.PutExtra(Constants.KEY_CURRENT_CONFIGURATION_STRATEGY, Constants.KEY_TORQUE);
                // FreeSpeedInRPM is read from the pending configuration. This branch is reached
                // only after the null and strategy checks above.
                var freeSpeedVal = QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM;
                EditFreeSpeedIntent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, freeSpeedVal);

            }
            else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null
                                                                      && QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0)
            {
                EditFreeSpeedIntent.PutExtra("SelectedParameter", "Free Speed");
                EditFreeSpeedIntent.PutExtra(Constants.KEY_CURRENT_CONFIGURATION_STRATEGY, Constants.KEY_TORQUE);
                var freeSpeedVal = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInRPM;
                EditFreeSpeedIntent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, freeSpeedVal);
            }

            // With neither config usable, the activity opens with no parameter or value extras.
            return EditFreeSpeedIntent;
        }
        #endregion
        #region CustomMethods
        //Toggle target strategy selection
        private void TargetStrategySelection()
        {
            // The mode comparison ignores case. Assembly mode offers two strategies, and every
            // other mode adds the TA strategy as a third option.
            if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.CurrentCultureIgnoreCase))
            {
                List<String> selectionList = new List<String>();
                selectionList.Add(Resources.GetString(Resource.String.torque_strategy));
                selectionList.Add(Resources.GetString(Resource.String.angle_strategy));

                // The current strategy position is passed as the preselected index. This fragment
                // is the listener, and STRATEGY_SELECTED lets its dialog callback tell this choice
                // apart from other dialogs.
                CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.select_target_mode),
                    Utility.GetSelectedStrategyPostion(), selectionList, true, true, this, AlertDialogIdentifiers.STRATEGY_SELECTED);
            }
            else
            {
                // The non-assembly list has the same first two entries in the same order, so
                // positions 0 and 1 match between the two lists and only position 2 adds TA.
                List<String> selectionList = new List<String>();
                selectionList.Add(Resources.GetString(Resource.String.torque_strategy));
                selectionList.Add(Resources.GetString(Resource.String.angle_strategy));
                selectionList.Add(Resources.GetString(Resource.String.ta_strategy));

                CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.select_target_mode),
                    Utility.GetSelectedStrategyPostion(), selectionList, true, true, this, AlertDialogIdentifiers.STRATEGY_SELECTED);
            }
        }
        //Toggle advanced setting selection based on mode and strategy
        private void ToggleAdvancedSettings()
        {
            // Dispatches on mode, then strategy, using case-insensitive comparisons. In industrial
            // mode, any strategy that is neither torque nor angle goes to the TA updater.
            if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.CurrentCultureIgnoreCase))
            {
                //toggle controler for assembly
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Assembly torque and assembly angle both toggle the same eight rows.
                    UpdateAssemblyTorqueAdvanceSettings();
                }
                else
                {
                    UpdateAssemblyAngleAdvanceSettings();
                }
            }
            else
            {
                //toggle controler for industrial
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.CurrentCultureIgnoreCase))
                {
                    UpdateIndustrialTorqueAdvanceSettings();
                }
                else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.CurrentCultureIgnoreCase))
                {
                    UpdateIndustrialAngleAdvanceSettings();
                }
                else
                {
                    // The TA updater acts only when a TA section click flag was set before this
                    // call.
                    UpdateIndustrialTorqueAngleAdvanceSettings();
                }
            }
        }
        //Update Industrial Torque + Angle mode visibility of elements
        private void UpdateIndustrialTorqueAngleAdvanceSettings()
        {
            // The click flags are set outside this code and are consumed here. Torque is checked
            // first, so if both flags are set, only the torque section toggles and the angle flag
            // stays set for the next call.
            if (IsTaTorqueAdvClicked)
            {
                // The flag is cleared before toggling, so each click toggles the section once.
                IsTaTorqueAdvClicked = false;

                // Each row flips between Gone and Visible based on IsShown. IsShown is also false
                // when an ancestor is hidden, so in that case the row is set to Visible.
                RlTaTorqueHighLimt.Visibility = RlTaTorqueHighLimt.IsShown ? ViewStates.Gone : ViewStates.Visible;
                RlTaTorqueFreeSpeed.Visibility = RlTaTorqueFreeSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
                // This is read after the visibility change, so the arrow reflects the new state:
                // arrow_down when the high-limit row now shows, right_arrow otherwise.
                if (RlTaTorqueHighLimt.IsShown)
                {
                    ImgTaTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.arrow_down);
                }
                else
                {
                    ImgTaTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.right_arrow);
                }
            }
            else if (IsTaAngleAdvClicked)
            {
                IsTaAngleAdvClicked = false;
                // The angle section toggles three rows together and uses its own arrow image.
                RlTaAnglehighLimit.Visibility = RlTaAnglehighLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;
                RlTaFreeSpeed.Visibility = RlTaFreeSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
                RlTaAngleLowLimit.Visibility = RlTaAngleLowLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;

                // Only the high-limit row decides the arrow, on the assumption that all three rows
                // flip together.
                if (RlTaAnglehighLimit.IsShown)
                {
                    ImgTaAngleAdvancedHide.SetBackgroundResource(Resource.Drawable.arrow_down);
                }
                else
                {
                    ImgTaAngleAdvancedHide.SetBackgroundResource(Resource.Drawable.right_arrow);
                }
            }
        }
        //Update Industrial angle mode visibility of elements
        private void UpdateIndustrialAngleAdvanceSettings()
        {
            // In industrial angle mode, three rows toggle: free speed, shift-down speed and torque
            // threshold.
            RLFreeSpeed.Visibility = RLFreeSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLShiftDownSpeed.Visibility = RLShiftDownSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
            // Shift-down point, acceleration and both angle limits are forced Gone so they never
            // show in this mode. RLStepTimeOut is left unchanged.
            RLShiftDownPoint.Visibility = ViewStates.Gone;
            RLTorqueThreshold.Visibility = RLTorqueThreshold.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLAccleration.Visibility = ViewStates.Gone;
            RLAngleLowLimit.Visibility = ViewStates.Gone;
            rlAngleHighLimit.Visibility = ViewStates.Gone;

            // The free-speed row decides the arrow for the whole section.
            if (RLFreeSpeed.IsShown)
            {
                ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.arrow_down);
            }
            else
            {
                ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.right_arrow);
            }
        }
        //Update Industrial Torque mode visibility of elements
        private void UpdateIndustrialTorqueAdvanceSettings()
        {
            // In industrial torque mode, only the free-speed row toggles.
            RLFreeSpeed.Visibility = RLFreeSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;

            // All other advanced rows, including step timeout, are forced Gone on every toggle.
            RLShiftDownSpeed.Visibility = ViewStates.Gone;
            RLShiftDownPoint.Visibility = ViewStates.Gone;
            RLTorqueThreshold.Visibility = ViewStates.Gone;
            RLStepTimeOut.Visibility = ViewStates.Gone;
            RLAccleration.Visibility = ViewStates.Gone;
            RLAngleLowLimit.Visibility = ViewStates.Gone;
            rlAngleHighLimit.Visibility = ViewStates.Gone;

            // The arrow follows the free-speed row's new state.
            if (RLFreeSpeed.IsShown)
            {
                ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.arrow_down);
            }
            else
            {
                ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.right_arrow);
            }
        }
        //Update Assembly Angle mode visibility of elements
        private void UpdateAssemblyAngleAdvanceSettings()
        {
            // In assembly angle mode, all eight advanced rows flip. The section stays consistent
            // only while they all start in the same visibility state.
            RLFreeSpeed.Visibility = RLFreeSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLShiftDownSpeed.Visibility = RLShiftDownSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLShiftDownPoint.Visibility = RLShiftDownPoint.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLAccleration.Visibility = RLAccleration.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLTorqueThreshold.Visibility = RLTorqueThreshold.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLStepTimeOut.Visibility = RLStepTimeOut.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLAngleLowLimit.Visibility = RLAngleLowLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;
            rlAngleHighLimit.Visibility = rlAngleHighLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;

            // The free-speed row decides the arrow here too.
            if (RLFreeSpeed.IsShown)
            {
                ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.arrow_down);
            }
            else
            {
                ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.right_arrow);
            }
        }
        //Update Assembly torque mode visibility of elements
        private void UpdateAssemblyTorqueAdvanceSettings()
        {
            // This is the same set of eight toggles as assembly angle mode, so the two assembly
            // strategies show identical advanced rows.
            RLFreeSpeed.Visibility = RLFreeSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLShiftDownSpeed.Visibility = RLShiftDownSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLShiftDownPoint.Visibility = RLShiftDownPoint.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLAccleration.Visibility = RLAccleration.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLTorqueThreshold.Visibility = RLTorqueThreshold.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLStepTimeOut.Visibility = RLStepTimeOut.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RLAngleLowLimit.Visibility = RLAngleLowLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;
            rlAngleHighLimit.Visibility = rlAngleHighLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;

            // The arrow follows free speed, as in the other updaters.
            if (RLFreeSpeed.IsShown)
            {
                ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.arrow_down);
            }
            else
            {
                ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.right_arrow);
            }
        }
        #endregion

        #region MenuItemImplementation
        /// <summary>
        /// Called when creating the options menu for the layout
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="inflater"></param>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Clearing first removes any items already added, so inflating home_top_menu does not
            // add duplicates.
            menu.Clear();
            inflater.Inflate(Resource.Menu.home_top_menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Called prepare to exit the options menu
        /// </summary>
        /// <param name="menu"></param>
        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            // The base call runs first, so the enable states set below are the ones that take
            // effect.
            base.OnPrepareOptionsMenu(menu);

            // FindItem returns null for ids missing from the inflated menu, so both ids must exist
            // in home_top_menu for the SetEnabled calls below.
            IMenuItem itemSave = menu.FindItem(Resource.Id.action_save);
            IMenuItem itemRestore = menu.FindItem(Resource.Id.action_restore);

            // When EnableConfigMenu is true, both Save and Restore are disabled.
            if (EnableConfigMenu)
            {
                itemSave.SetEnabled(false);
                itemRestore.SetEnabled(false);
            }
            else
            {
                // Save needs both connection flags to be true. Restore is not touched in this
                // branch and keeps whatever enabled state it already had.
                if(QxController.IsConnected && Constants.isToolConnected)
                {
                    itemSave.SetEnabled(true);
                }
                else
                {
                    itemSave.SetEnabled(false);
                }
            }
        }
        #endregion

        #region 
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            // Low-limit failure styling: the text colour and the icon tint use the same value, so
            // the label and the warning icon match.
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));

            // The image is hidden while its resource, tint and alpha change, and then shown again.
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_warning);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            // High-limit failure styling uses a different colour and the dissatisfied icon, so the
            // two limit failures look different.
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));

            // The same hide, update, show sequence as the low-limit case, with the high-limit icon
            // and colour.
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_dissatisfied);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        #endregion
    }
}
