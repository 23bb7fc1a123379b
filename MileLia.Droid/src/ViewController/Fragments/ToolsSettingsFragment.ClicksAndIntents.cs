/*
 * Turns taps on the tool settings screen into navigation. The fragment's click handler reads the
 * tapped view's id and either launches an editor activity, runs a screen action, or opens the
 * clone, reset or ETS flows. Most private builders create an Intent for EditToolSettingsActivity
 * and pick the data source the same way: the shared QxToolManager's TempUpdateConfig when it,
 * ToolInfo and the strategy check all pass, otherwise UpdateConfig. Values come either from those
 * configs or by parsing the text shown in this fragment's TextViews, so the screen must be
 * populated before a tap. The ETS builder targets ETSModeActivity and takes its data from
 * toolDetails and GenConfigParams.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Runtime;
using static Android.Support.V7.Widget.RecyclerView;
using Android.Support.V4.App;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Controller;
using MileLia.Droid.Utilities;
using MileLia.Utilities;
using static MileLia.Model.ToolInformation;
using MileLia.Model;
using MileLia.Droid.Interface;

namespace MileLia.Droid.ViewController.Fragments
{
    public partial class ToolsSettingsFragment : Android.Support.V4.App.Fragment, View.IOnClickListener, MainActivity.IFragmentCommunicator, IRadioGroupAlertDialogListener, IPasscodeAlertDialogListener, IAlertDialogListener, ISwipeGestureListener, View.IOnTouchListener
    {

        /// <summary>
        /// Handles clicks for every view registered with this fragment as its listener. A tap on an
        /// id not listed in the switch does nothing.
        /// </summary>
        public void OnClick(View v)
        {
            var id = v.Id;
            // Shared across the branches that build an Intent; each branch assigns it before use,
            // so a stale intent from an earlier case is never started.
            Intent intent = null;
            switch (id)
            {

                // Most settings come as a pair of ids, a value view and its surrounding layout, so
                // a tap on either opens the same editor.
                case Resource.Id.viewTargetTorque:
                case Resource.Id.lyTargetTorque:
                    intent = GetIntentForTargetTorque();
                    StartActivity(intent);
                    break;
                case Resource.Id.viewHighLimit:
                case Resource.Id.lyHighLimit:
                    intent = GetIntentForHighLimit();
                    StartActivity(intent);
                    break;

                case Resource.Id.viewLowLimit:
                case Resource.Id.lyLowLimit:
                    intent = GetIntentForLowLimit();
                    StartActivity(intent);
                    break;

                case Resource.Id.viewALowLimit:
                case Resource.Id.lyALowLimit:
                    intent = GetIntentForALowLimit();
                    StartActivity(intent);
                    break;

                case Resource.Id.viewFreeSpeed:
                case Resource.Id.lyFreeSpeed:
                    intent = GetIntentForFreeSpeed();
                    StartActivity(intent);
                    break;

                case Resource.Id.viewShiftDownSpeed:
                case Resource.Id.lyShiftDownSpeed:
                    intent = GetIntentForShiftDownSpeed();
                    StartActivity(intent);
                    break;

                case Resource.Id.viewStepTimeOut:
                case Resource.Id.lyStepTimeOut:
                    intent = GetIntentForStepTimeOut();
                    StartActivity(intent);
                    break;

                case Resource.Id.viewShiftDownPoint:
                case Resource.Id.lyShiftDownPoint:
                    intent = GetIntentForShiftDownPoint();
                    StartActivity(intent);
                    break;

                // Same flow as the other editors, but the intent goes straight into StartActivity
                // without using the shared local.
                case Resource.Id.viewAcceleration:
                case Resource.Id.lyAcceleration:
                   StartActivity(GetIntentForAcceleration());
                    break;

                // The selected-strategy text, its icon and the separate strategy icon below all
                // open the same strategy selection.
                case Resource.Id.TxtStrategySelected:
                case Resource.Id.icTaToolStrategy:
                    TargetStrategySelection();
                    break;

                case Resource.Id.icStrategy:
                    TargetStrategySelection();
                    break;

                // The toggle itself switches the advanced section without setting either of the
                // flags set by the two icon cases below.
                case Resource.Id.tgToolTaAdvSettings:
                    ToggleAdvancedSettings();
                    break;

                // The flag is set before the toggle runs, so anything that reads it during the
                // toggle sees which icon started it.
                case Resource.Id.icTaToolTorqueAdvSettings:
                    IsTaTorqueAdvClicked = true;
                    ToggleAdvancedSettings();
                    break;

                // Same pattern as the torque icon: the angle flag is raised first, then the shared
                // toggle runs.
                case Resource.Id.icTaToolAngleAdvSettings:
                    IsTaAngleAdvClicked = true;
                    ToggleAdvancedSettings();
                    break;

                case Resource.Id.viewAngleHighLimit:
                case Resource.Id.lyTaToolAngleHighLimit:
                    intent = GetIntentForAngleHighLimit();
                    StartActivity(intent);
                    break;

                case Resource.Id.viewTorqueThreshold:
                case Resource.Id.lyTorqueThreshold:
                    intent = GetIntentForTorqueThreshold();
                    StartActivity(intent);
                    break;

                case Resource.Id.viewTorqueHighLimit:
                case Resource.Id.lyTaToolTorqueHighLimit:
                    intent = GetIntentForTorqueHighLimitInTa();
                    StartActivity(intent);
                    break;

                case Resource.Id.viewTargetValue:
                case Resource.Id.lyTaToolTargetTorque:
                    intent = GetIntentForTargetTorqueValInTa();
                    StartActivity(intent);
                    break;

                // Opens the clone screen through the host activity; the cast requires mActivity to
                // be a MainActivity, otherwise it throws InvalidCastException.
                case Resource.Id.viewCloneSettings:
                case Resource.Id.lyTaToolCloneSettings:
                    ((MainActivity)mActivity).PushCloneFragment();
                    break;

                // Reset has no editor screen; the action runs directly from the click.
                case Resource.Id.viewResetConfig1:
                case Resource.Id.lyTaToolResetConfig1:
                    ResetConfig1InTool();
                    break;

                case Resource.Id.viewTaToolFreeSpeed:
                case Resource.Id.lyTaToolFreeSpeed:
                    intent = GetIntentForFreeSpeedInTa();
                    StartActivity(intent);
                    break;

                // The intent is built before the ETS check, but it is only started in two of the
                // three outcomes below.
                case Resource.Id.viewETSMode:
                case Resource.Id.lyETSMode:
                    intent = GetIntentETSMode();
                    // With tool details present, the ETS screen opens only when the first tool's
                    // ETSQXEnabled is true. With no tool details it opens anyway, and
                    // GetIntentETSMode then adds no extras. Any other case shows a dialog instead.
                    if(toolDetails != null && toolDetails[0].ETSQXEnabled)
                    {
                        StartActivity(intent);
                    }
                    else if(toolDetails == null)
                    {
                        StartActivity(intent);
                    }
                    else
                    {
                        // Reached when tool details exist but ETS is not enabled on the first
                        // tool.
                        ShowETSDialog();
                    }
                    break;

                case Resource.Id.viewTargetAngle:
                case Resource.Id.lyTaToolTargetAngle:
                    intent = GetIntentForTargetAngleInTa();
                    StartActivity(intent);
                    break;
                // The id naming differs from the earlier pairs, but the behavior is the same:
                // either view opens the editor for the angle high limit.
                case Resource.Id.lyAngleHighLimit:
                case Resource.Id.viewAngleHighLimit_In_Ta:
                    intent = GetIntentForAngleHighLimitInTa();
                    StartActivity(intent);
                    break;
                case Resource.Id.lyAngleLowLimit:
                case Resource.Id.viewAngleLowLimit_In_Ta:
                    intent = GetIntentForAngleLowLimitInTa();
                    StartActivity(intent);
                    break;
               
                // Opens the free speed editor for the torque step.
                case Resource.Id.lyTaToolFreeSpeedStep:
                case Resource.Id.viewTaToolTorqueFreeSpeedStep:
                    intent = GetIntentTorqueStepFreeSpeedInTa();
                    StartActivity(intent);
                    break;
            }


        }

        /// <summary>
        /// Builds the editor intent for step timeout. It reads the config value directly rather
        /// than parsing on-screen text.
        /// </summary>
        private Intent GetIntentForStepTimeOut()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            // Temp config is used only when it exists, tool info is loaded and the user's selected
            // strategy validates. Otherwise the committed UpdateConfig is the fallback.
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Step TimeOut");
                // Step_Timeout is cast to double and converted by Util.GetSeconds before it is
                // passed as the timeout extra.
                var stepTimeOut = Util.GetSeconds((double)QxToolManager.GetInstance().TempUpdateConfig.Step_Timeout);
                intent.PutExtra(Constants.KEY_STEP_TIMEOUT_VALUE, stepTimeOut);
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                // Fallback path: same label and key, but the value comes from the committed
                // config.
                intent.PutExtra("SelectedParameter", "Step TimeOut");
                var stepTimeOut = Util.GetSeconds((double)QxToolManager.GetInstance().UpdateConfig.Step_Timeout);
                intent.PutExtra(Constants.KEY_STEP_TIMEOUT_VALUE, stepTimeOut);
            }
            // If neither config is available, the intent carries no extras and the editor still
            // opens.
            return intent;

        }

        /// <summary>
        /// Builds the ETS mode intent. It passes the current rattler mode only when the tool
        /// supports the QX app feature, ETS is enabled and general config parameters are loaded.
        /// </summary>
        private Intent GetIntentETSMode()
        {
            Intent intent = new Intent(mActivity, typeof(ETSModeActivity));
            // When toolDetails is null or empty, every branch is skipped and the intent leaves
            // with no ETSMode or IsInteractable extras.
            if (toolDetails != null && toolDetails.Count > 0)
            {
                // Only the first tool entry is checked, and its feature value must equal
                // IS_QXAPP_FT cast to int.
                if (toolDetails[0].ETSQXFeatures == (int)QXFeaturesType.IS_QXAPP_FT)
                {
                    // Both conditions are needed: GenConfigParams supplies the mode, and
                    // ETSQXEnabled decides whether the mode may be shown as editable.
                    if (GenConfigParams != null && toolDetails[0].ETSQXEnabled)
                    {
                        // When the mode's text is non-empty, it is passed as is and the screen is
                        // marked interactable.
                        if (!string.IsNullOrEmpty(GenConfigParams.Cur_RattlerMode.ToString()))
                        {
                            intent.PutExtra("ETSMode", GenConfigParams.Cur_RattlerMode.ToString());
                            intent.PutExtra("IsInteractable", true);
                        }
                        else
                        {
                            // Fallback: DisableAll, as its integer value in string form, with
                            // interaction turned off.
                            intent.PutExtra("ETSMode", ((int)RattlerModeType.DisableAll).ToString());
                            intent.PutExtra("IsInteractable", false);
                        }
                    }
                    else
                    {
                        // General parameters are missing or ETS is disabled: the same DisableAll,
                        // non-interactable pair is sent.
                        intent.PutExtra("ETSMode", ((int)RattlerModeType.DisableAll).ToString());
                        intent.PutExtra("IsInteractable", false);
                    }
                }
                else
                {
                    // The tool lacks the QX app feature, so the screen again gets DisableAll and
                    // is not interactable.
                    intent.PutExtra("ETSMode", ((int)RattlerModeType.DisableAll).ToString());
                    intent.PutExtra("IsInteractable", false);
                }

            }
            // ETSMode is always a string here, either the current mode or the numeric DisableAll
            // value.
            return intent;
        }

        /// <summary>
        /// Builds the editor intent for the "A low limit" field. The same TextView holds an angle
        /// or a torque value, depending on the selected strategy.
        /// </summary>
        private Intent GetIntentForALowLimit()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            // Both branches produce the same extras from the same TextView. The config check only
            // decides whether the editor is opened with data at all.
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // With the torque strategy, this field shows an angle limit; with any other
                // strategy, it shows a torque limit.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");
                    // The value is parsed only when the text contains the deg string resource.
                    // Otherwise the label is sent without a low limit value.
                    if (TxtAngleLowLimitSelected.Text.Contains(Resources.GetString(Resource.String.deg)))
                    {
                        char[] charsToTrim = { '°' };
                        string finalOutput = TxtAngleLowLimitSelected.Text.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(finalOutput));
                    }
                }
                else
                {
                    // Torque values are shown as a number followed by a space and a unit.
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    // Splitting on a space and taking the first token turns "12.5 Nm" into 12.5.
                    // Text with no number in front throws a FormatException.
                    string[] torqueUnits = TxtAngleLowLimitSelected.Text.Split(' ');
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(torqueUnits[0]));

                }
                // The unit extra is added in both strategy cases, even when the value is an angle.
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                // Fallback when the temp config is unusable: it repeats the parsing above, so the
                // result depends only on the on-screen text.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");
                    if (TxtAngleLowLimitSelected.Text.Contains(Resources.GetString(Resource.String.deg)))
                    {
                        char[] charsToTrim = { '°' };
                        string finalOutput = TxtAngleLowLimitSelected.Text.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(finalOutput));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    string[] torqueUnits = TxtAngleLowLimitSelected.Text.Split(' ');
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(torqueUnits[0]));

                }
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            return intent;
        }

        /// <summary>
        /// Mirrors GetIntentForALowLimit for the high limit field, using TxtAngleHighLimitSelected
        /// and the high-limit key.
        /// </summary>
        private Intent GetIntentForAngleHighLimit()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // As with the low limit, the torque strategy means this field holds an angle;
                // other strategies mean it holds a torque.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle High Limit");
                    if (TxtAngleHighLimitSelected.Text.Contains(Resources.GetString(Resource.String.deg)))
                    {
                        char[] charsToTrim = { '°' };
                        string finalOutput = TxtAngleHighLimitSelected.Text.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(finalOutput));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    // The number is taken from before the first space, so "30 Nm" gives 30.0.
                    string[] torqueUnits = TxtAngleHighLimitSelected.Text.Split(' ');
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueUnits[0]));

                }
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle High Limit");
                    if (TxtAngleHighLimitSelected.Text.Contains(Resources.GetString(Resource.String.deg)))
                    {
                        char[] charsToTrim = { '°' };
                        string finalOutput = TxtAngleHighLimitSelected.Text.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(finalOutput));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    string[] torqueUnits = TxtAngleHighLimitSelected.Text.Split(' ');
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueUnits[0]));

                }
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            return intent;
        }

        /// <summary>
        /// Always treats TxtAngleHighLimitSelected as a torque high limit, whatever the selected
        /// strategy, and passes its first space-separated token.
        /// </summary>
        private Intent GetIntentForLimit()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Torque High Limit");
                // Unlike GetIntentForAngleHighLimit, nothing checks for a degree suffix. Text like
                // "45°" has no space and no number-only first token, so parsing throws.
                string[] torqueUnits = TxtAngleHighLimitSelected.Text.Split(' ');
                intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueUnits[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                intent.PutExtra("SelectedParameter", "Torque High Limit");
                string[] torqueUnits = TxtAngleHighLimitSelected.Text.Split(' ');
                intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueUnits[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            return intent;
        }

        /// <summary>
        /// Torque high limit editor for the TA section, parsed from TxtTaTorqueHighLmtVal.
        /// </summary>
        private Intent GetIntentForTorqueHighLimitInTa()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Torque High Limit");
                // "20 Nm" splits to "20" and is sent as 20.0 under the high-limit key.
                string[] torqueUnits = TxtTaTorqueHighLmtVal.Text.Split(' ');
                intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueUnits[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0)
            {
                // Unlike the plain editors, this fallback also requires UpdateConfig.ConfigsArray
                // to be non-empty, although only the on-screen text is read.
                intent.PutExtra("SelectedParameter", "Torque High Limit");
                string[] torqueUnits = TxtTaTorqueHighLmtVal.Text.Split(' ');
                intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueUnits[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            return intent;
        }
        /// <summary>
        /// Torque threshold used for counting angle, parsed from TxtTorqueThresholdVal.
        /// </summary>
        private Intent GetIntentForTorqueThreshold()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // The text is split before the label is added. A non-numeric first token throws
                // before any extra is set.
                string[] torqueUnits = TxtTorqueThresholdVal.Text.Split(' ');
                intent.PutExtra("SelectedParameter", "Torque Threshold for Counting Angle");
                intent.PutExtra(Constants.KEY_THRESHOLD_COUNTING_ANGLE_VALUE, Convert.ToDouble(torqueUnits[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                string[] torqueUnits = TxtTorqueThresholdVal.Text.Split(' ');
                intent.PutExtra("SelectedParameter", "Torque Threshold for Counting Angle");
                intent.PutExtra(Constants.KEY_THRESHOLD_COUNTING_ANGLE_VALUE, Convert.ToDouble(torqueUnits[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            return intent;
        }

        /// <summary>
        /// Target torque editor for the TA section.
        /// </summary>
        private Intent GetIntentForTargetTorqueValInTa()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Torque Target");
                // The whole text is parsed, not just its first token. This only works while
                // TxtTaTargetTorqueVal shows a bare number, such as "15", with no unit.
                intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(TxtTaTargetTorqueVal.Text));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());

            }
            else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0)
            {
                intent.PutExtra("SelectedParameter", "Torque Target");
                // Fallback requires a non-empty ConfigsArray, like the other TA builders, but it
                // still reads the TextView.
                intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(TxtTaTargetTorqueVal.Text));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());

            }
            return intent;
        }

        /// <summary>
        /// Acceleration is taken straight from the chosen config object, with no text parsing.
        /// </summary>
        private Intent GetIntentForAcceleration()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Acceleration");
                // The value is passed with the type of the config's Acceleration property, and no
                // conversion is applied.
                intent.PutExtra(Constants.KEY_ACCELERATION_VALUE, QxToolManager.GetInstance().TempUpdateConfig.Acceleration);
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                intent.PutExtra("SelectedParameter", "Acceleration");
                intent.PutExtra(Constants.KEY_ACCELERATION_VALUE, QxToolManager.GetInstance().UpdateConfig.Acceleration);
            }
            return intent;
        }
        /// <summary>
        /// Shift down point editor. Its value is parsed from TxtShiftDownPointVal, which shows a
        /// torque with a unit.
        /// </summary>
        private Intent GetIntentForShiftDownPoint()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // "8.2 Nm" becomes 8.2. The unit extra comes from the user's selected torque
                // units, not from the parsed text.
                string[] torqueUnits = TxtShiftDownPointVal.Text.Split(' ');
                intent.PutExtra("SelectedParameter", "Shift Down Point");
                intent.PutExtra(Constants.KEY_SHIFT_DOWN_POINT_VALUE, Convert.ToDouble(torqueUnits[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                string[] torqueUnits = TxtShiftDownPointVal.Text.Split(' ');
                intent.PutExtra("SelectedParameter", "Shift Down Point");
                intent.PutExtra(Constants.KEY_SHIFT_DOWN_POINT_VALUE, Convert.ToDouble(torqueUnits[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());

            }
            return intent;
        }

        /// <summary>
        /// Free speed editor for the TA section. It reads the first configuration entry's
        /// FreeSpeedInRPM instead of the top-level value.
        /// </summary>
        private Intent GetIntentForFreeSpeedInTa()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            // The temp path here also needs a non-empty ConfigsArray, because index 0 is read
            // directly below.
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray != null && QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray.Count > 0 && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Free Speed");
                // Tells the editor that this free speed belongs to the angle configuration
                // strategy, which the plain free speed intent does not pass.
                intent.PutExtra(Constants.KEY_CURRENT_CONFIGURATION_STRATEGY, Constants.KEY_ANGLE);
                // Only element 0 is used; any further entries in ConfigsArray are ignored.
                var freeSpeedVal = QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray[0].FreeSpeedInRPM;
                intent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, freeSpeedVal);
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0)
            {
                intent.PutExtra("SelectedParameter", "Free Speed");
                intent.PutExtra(Constants.KEY_CURRENT_CONFIGURATION_STRATEGY, Constants.KEY_ANGLE);
                // Fallback reads the committed config's first entry under the same non-empty
                // guard.
                var freeSpeedVal = QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].FreeSpeedInRPM;
                intent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, freeSpeedVal);
            }
            return intent;
        }

        /// <summary>
        /// Plain free speed editor. It passes the top-level FreeSpeedInRPM of whichever config is
        /// chosen.
        /// </summary>
        private Intent GetIntentForFreeSpeed()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Free Speed");
                // The value is passed without conversion from the temp config.
                var freeSpeedVal = QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM;
                intent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, freeSpeedVal);
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                intent.PutExtra("SelectedParameter", "Free Speed");
                var freeSpeedVal = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInRPM;
                intent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, freeSpeedVal);
            }
            return intent;
        }

        /// <summary>
        /// Angle high limit editor for the TA section. It has no strategy branch, so the text is
        /// always treated as an angle.
        /// </summary>
        private Intent GetIntentForAngleHighLimitInTa()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Angle High Limit");
                // Without the deg string resource in the text, only the label is sent; "60°" is
                // trimmed to "60" and sent as 60.0.
                if (TxtTaAngleHighLimtVal.Text.Contains(Resources.GetString(Resource.String.deg)))
                {
                    char[] charsToTrim = { '°' };
                    string finalOutput = TxtTaAngleHighLimtVal.Text.TrimEnd(charsToTrim);
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(finalOutput));
                }
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0)
            {
                // Fallback needs a non-empty ConfigsArray, even though the value comes from the
                // TextView.
                intent.PutExtra("SelectedParameter", "Angle High Limit");
                if (TxtTaAngleHighLimtVal.Text.Contains(Resources.GetString(Resource.String.deg)))
                {
                    char[] charsToTrim = { '°' };
                    string finalOutput = TxtTaAngleHighLimtVal.Text.TrimEnd(charsToTrim);
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(finalOutput));
                }

            }
            return intent;
        }
        /// <summary>
        /// Angle low limit editor for the TA section, the counterpart of
        /// GetIntentForAngleHighLimitInTa using the low-limit key.
        /// </summary>
        private Intent GetIntentForAngleLowLimitInTa()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Angle Low Limit");
                // Parsing runs only when the deg string resource appears; a trailing '°' is
                // trimmed, so "5°" becomes 5.0.
                if (TxtTaAngleLowLimtVal.Text.Contains(Resources.GetString(Resource.String.deg)))
                {
                    char[] charsToTrim = { '°' };
                    string finalOutput = TxtTaAngleLowLimtVal.Text.TrimEnd(charsToTrim);
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(finalOutput));
                }
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0)
            {

                // Fallback to the committed config, guarded by a non-empty ConfigsArray; the same
                // text parsing follows.
                intent.PutExtra("SelectedParameter", "Angle Low Limit");
                if (TxtTaAngleLowLimtVal.Text.Contains(Resources.GetString(Resource.String.deg)))
                {
                    char[] charsToTrim = { '°' };
                    string finalOutput = TxtTaAngleLowLimtVal.Text.TrimEnd(charsToTrim);
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(finalOutput));
                }
            }

            // With neither config usable, the editor opens with no extras.
            return intent;
        }
    }
}
