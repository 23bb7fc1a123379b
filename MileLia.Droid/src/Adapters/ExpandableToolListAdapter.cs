/*
 * Shows each tool step's settings as an expandable list, with one group per header title and
 * exactly one child row per group, filled from the configuration stored under that group's index.
 * Binding a child reads the selected torque unit and user mode, converts stored Nm torque values
 * to the display unit, and relabels the row for an angle or torque target. While it binds, it also
 * records the current step, strategy and direction in Utility and QxToolManager. Every setting row
 * gets a click handler that asks HomeToolSettingsFragment for an editor intent and starts it,
 * passing the value text the row shows. A single holder field is shared by all rows, so each
 * handler calls Init first to point it at the tapped row's views.
 */
#region Using directives

using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Controller;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;
using static MileLia.Utilities.Util;
using System;
using System.Collections.Generic;

#endregion Using directives

namespace MileLia.Droid.Adapters
{
    public class ExpandableToolListAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Activity whose LayoutInflater inflates the group header views.
        /// </summary>
        private Activity _context;
        private List<string> _listDataHeader; // header titles
        /// <summary>
        /// One configuration per step, keyed by the zero-based group position. Every index below
        /// GroupCount needs an entry, or the lookups in GetChild and GetChildView throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<int, CustomConfigurationData> _listDataChild;
        /// <summary>
        /// Shared by every row and reassigned by Init, GetChildView and GetGroupView, so it points
        /// at the views of whichever row was bound, tapped or drawn last.
        /// </summary>
        private ToolConfigurationHolder holder;
        /// <summary>
        /// Supplies resources, the unit label and the intents for the editor screens, and starts
        /// those screens.
        /// </summary>
        private HomeToolSettingsFragment _homeToolSettingsFragment;
        /// <summary>
        /// Only stored here; nothing in this adapter reads it.
        /// </summary>
        public Dictionary<int, ConfigurationDataUpdate> _listConfigData;
        /// <summary>
        /// Lets the direction handler turn a tapped view back into its group position.
        /// </summary>
        private ExpandableListView _listView;
        /// <summary>
        /// One-based step number of the child bound most recently, set only when the tool manager
        /// has an UpdateConfig.
        /// </summary>
        public int StepId;
        TorqueUnits CurrentUnit;
        /// <summary>
        /// Keeps references to the caller's header list and dictionaries rather than copies, so
        /// later changes on either side are seen by both.
        /// </summary>
        public ExpandableToolListAdapter(Activity context, HomeToolSettingsFragment homeToolSettingsFragment, List<string> listDataHeader, Dictionary<int, CustomConfigurationData> listChildData,
                Dictionary<int, ConfigurationDataUpdate> configData, ExpandableListView listView)
        {
            this._context = context;
            this._listDataHeader = listDataHeader;
            this._listDataChild = listChildData;
            this._listConfigData = configData;
            _homeToolSettingsFragment = homeToolSettingsFragment;
            this._listView = listView;
            // More than 8 headers drops only the last one, so 9 headers become 8 but 10 become 9.
            // The list is the caller's own, so the caller sees the removal too.
            if (_listDataHeader.Count > 8)
            {
                _listDataHeader.RemoveAt(_listDataHeader.Count - 1);
            }
        }

        /// <summary>
        /// Counts the headers after the constructor has trimmed them.
        /// </summary>
        public override int GroupCount
        {
            get
            {
                return _listDataHeader.Count;
            }
        }

        /// <summary>
        /// Ids are plain positions, so they are not stable across data changes.
        /// </summary>
        public override bool HasStableIds
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// childPosition is ignored because each group has one child. The configuration's string
        /// form is returned through the implicit string conversion to Java.Lang.Object.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return _listDataChild[groupPosition].ToString();
        }

        /// <summary>
        /// Unique only within a group, because every group has exactly one child.
        /// </summary>
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        /// <summary>
        /// Each step shows all of its settings in a single child row.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            return 1;
        }

        /// <summary>
        /// Order matters in the steps that follow: resolve the holder, record the step, set values
        /// and labels, then change the labels again for the user mode, and add click handlers last.
        /// Any exception stops binding at that point, and convertView is returned as far as it was
        /// filled.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            try
            {
                // The torque unit is read again on every bind, so a unit change shows up the next
                // time a row is drawn. Stored torque values are in Nm and get converted from that
                // unit to this one below.
                var updatedTorqueUnit = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
                if (convertView == null)
                {
                    // A fresh view has no holder yet. Init looks up its views and keeps the holder
                    // in the view's Tag, so recycled views below can skip the lookups.
                    convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.LayTorqueAngleAssemblyTask, null);
                    Init(convertView);
                }
                else
                {
                    holder = (ToolConfigurationHolder)convertView.Tag;
                }
                // Binding a child makes its step the current step, both on the tool manager's
                // config and in StepId. The current step follows whichever row was drawn last, not
                // the row that was tapped. The strategy click handler below reads Cur_Step, so it
                // sees the step of the most recent bind.
                if (QxToolManager.GetInstance().UpdateConfig != null)
                {
                    QxToolManager.GetInstance().UpdateConfig.Cur_Step = (groupPosition + 1);
                    StepId = (groupPosition + 1);
                }
                // In industrial mode the advanced rows start hidden on every bind, with the
                // collapsed icon. Only the advanced toggle handler shows them again.
                if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                {
                    holder.RLFreeSpeed.Visibility = ViewStates.Gone;
                    holder.RLShiftDownSpeed.Visibility = ViewStates.Gone;
                    holder.RLShiftDownPoint.Visibility = ViewStates.Gone;
                    holder.RLTorqueThreshold.Visibility = ViewStates.Gone;
                    holder.RLStepTimeOut.Visibility = ViewStates.Gone;
                    holder.RLAccleration.Visibility = ViewStates.Gone;
                    holder.RLAngleLowLimit.Visibility = ViewStates.Gone;
                    holder.rlAngleHighLimit.Visibility = ViewStates.Gone;
                    holder.RlDirection.Visibility = ViewStates.Gone;
                    holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.RemoveIcon);
                }
                // Made visible on every bind because a recycled view may have had it hidden. The
                // assembly and industrial branches further down hide it again for some groups.
                holder.RlStrategy.Visibility = ViewStates.Visible;
                String degStr = _homeToolSettingsFragment.Resources.GetString(Resource.String.degree_symbol);
                // The stored strategy is cast to int for the display-name lookup.
                holder.TxtStrategySelected.Text = Util.CurrentToolStrategy((int)_listDataChild[groupPosition].Strategy);
                holder.TxtAcclerationVal.Text = _listDataChild[groupPosition].Acceleration.ToString();
                // Records this row's strategy globally. The mode branches below may overwrite it,
                // and the advanced toggle reads it back later.
                Utility.UpdateSelectedStrategy(_listDataChild[groupPosition].Strategy);
                int selectedStrategy = Utility.GetSelectedStrategyPostion();
                // Tools rated at 200 or more show the float speed fields, and smaller tools show
                // the RPM fields. If ToolInfo is null, the lifted comparison null >= 200 is false,
                // so the RPM fields are used.
                if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                {
                    holder.TxtFreeSpeedVal.Text = _listDataChild[groupPosition].FreeSpeedInFloat.ToString() + " RPM";
                    holder.TxtShiftDownSpeedVal.Text = _listDataChild[groupPosition].ShiftDownSpeedInFloat.ToString() + " RPM";
                }
                else
                {
                    holder.TxtFreeSpeedVal.Text = _listDataChild[groupPosition].FreeSpeedInRPM.ToString() + " RPM";
                    holder.TxtShiftDownSpeedVal.Text = _listDataChild[groupPosition].ShiftDownSpeedInRPM.ToString() + " RPM";
                }
                // Timeout is shown in seconds without conversion.
                holder.TxtStepTimeOutVal.Text = (_listDataChild[groupPosition].Step_Timeout.ToString() + (" sec"));
                holder.TxtTaTargetAngleVal.Text = _listDataChild[groupPosition].Target.ToString();
               
                // Direction 0 shows forward and sends 1 to Utility; any other value shows reverse
                // and sends 0. The selection kept in Utility therefore does not equal the stored
                // Direction value.
                if (_listDataChild[groupPosition].Direction == 0)
                {
                    holder.TxtDirectionVal.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_direction_forward);
                    Utility.UpdateSelectedDirection(1);
                }
                else
                {
                    holder.TxtDirectionVal.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_direction_reverse);
                    Utility.UpdateSelectedDirection(0);
                }
                Utility.GetSelectedDirectionPosition();

                // Reset on every bind because the assembly Task1 branch gives this label other
                // text, which would otherwise stay on a recycled view.
                holder.TxtThreshold.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_threshold);
                // The unit label has to be set before the conversions below, because they append
                // its text. For example, a threshold of 10 Nm converted to the current unit is
                // rounded to 2 places and followed by that label.
                holder.TxtTargetTorqueValUnit.Text = _homeToolSettingsFragment.GetCurrentTorqueUnit();
                // The threshold and shift-down point are torque values, so both convert from Nm
                // whatever the strategy.
                float thresholdval = Util.UpdateTorqueParams(_listDataChild[groupPosition].Threshold, TorqueUnits.Nm, updatedTorqueUnit);
                holder.TxtTorqueThresholdVal.Text = Math.Round((thresholdval), 2) + " " + holder.TxtTargetTorqueValUnit.Text;
                float shiftDownPointVal = Util.UpdateTorqueParams(_listDataChild[groupPosition].ShiftdownPoint, TorqueUnits.Nm, updatedTorqueUnit);
                holder.TxtShiftDownPointVal.Text = Math.Round((shiftDownPointVal), 2) + " " + holder.TxtTargetTorqueValUnit.Text;
                // Strategy 1 puts an angle in the target. Here the torque limit fields show angle
                // limits in degrees, and the angle limit fields show torque limits with the unit,
                // matching the swapped labels set by UpdateAngleAssemblyValues.
                if (_listDataChild[groupPosition].Strategy == 1)
                {
                    // Only hidden, not cleared: the limit strings below still append its text as
                    // their unit.
                    holder.TxtTargetTorqueValUnit.Visibility = ViewStates.Gone;
                    UpdateAngleAssemblyValues();
                    holder.TxtTorqueLowLimitSelected.Text = _listDataChild[groupPosition].AngleLowLimit + degStr;
                    holder.TxtTorqueHighLimitSelected.Text = _listDataChild[groupPosition].Angle_High_Limit + degStr;
                    float highLimitval = Util.UpdateTorqueParams(_listDataChild[groupPosition].Torque_High_Limit, TorqueUnits.Nm, updatedTorqueUnit);
                    holder.TxtAngleHighLimitSelected.Text = Math.Round((highLimitval), 2) + " " + holder.TxtTargetTorqueValUnit.Text;
                    float lowLimitval = Util.UpdateTorqueParams(_listDataChild[groupPosition].Torque_Low_Limit, TorqueUnits.Nm, updatedTorqueUnit);
                    holder.TxtAngleLowLimitSelected.Text = Math.Round((lowLimitval), 2) + " " + holder.TxtTargetTorqueValUnit.Text;
                  
                    // The angle target is not converted, because only torque values are stored in
                    // Nm.
                    holder.TxtTargetTorqueVal.Text = _listDataChild[groupPosition].Target + degStr;
                   
                }
                else
                {
                    // Rounded to 2 places. For example, 12.3456 becomes 12.35, and the second
                    // Math.Round leaves that unchanged. The text carries no unit because the
                    // separate unit label shows it.
                    float conversionVal = Util.UpdateTorqueParams(_listDataChild[groupPosition].Target, TorqueUnits.Nm, updatedTorqueUnit);
                    var convertFloattoInt = Math.Round(conversionVal, 2);
                    holder.TxtTargetTorqueVal.Text = Math.Round((convertFloattoInt), 2).ToString();
                    // Relabels the row for a torque target before the limit values are written.
                    UpdateTorqueAssemblyValues();
                    holder.TxtAngleHighLimitSelected.Text = _listDataChild[groupPosition].Angle_High_Limit + degStr;
                    holder.TxtAngleLowLimitSelected.Text = _listDataChild[groupPosition].AngleLowLimit + degStr;
                    float lowlimit = Util.UpdateTorqueParams(_listDataChild[groupPosition].Torque_Low_Limit, TorqueUnits.Nm, updatedTorqueUnit);
                    holder.TxtTorqueLowLimitSelected.Text =  Math.Round((lowlimit), 2) + " " + holder.TxtTargetTorqueValUnit.Text;
                    float highlimit = Util.UpdateTorqueParams(_listDataChild[groupPosition].Torque_High_Limit, TorqueUnits.Nm, updatedTorqueUnit);
                    holder.TxtTorqueHighLimitSelected.Text = Math.Round((highlimit), 2) + " " + holder.TxtTargetTorqueValUnit.Text;
                    // Shown again here because an earlier strategy 1 bind of this recycled view
                    // may have hidden it.
                    holder.TxtTargetTorqueValUnit.Visibility = ViewStates.Visible;
                }
                // Assembly rows are told apart by matching the header text against resource
                // strings, so these branches depend on the header titles equal to those strings. A
                // header that matches none keeps the values set above.
                if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
                {
                    if (_listDataHeader[groupPosition].Equals(_homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_Task1)))
                    {
                        holder.TxtStrategySelected.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_assembly_torque);
                        // Overwrites the strategy recorded from the configuration, so the Task1
                        // row is always reported as strategy 2.
                        Utility.UpdateSelectedStrategy(2);
                        holder.TxtTarget.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_task_target);
                        holder.TxtThreshold.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_task_threshold);
                    }
                    else if (_listDataHeader[groupPosition].Equals(_homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_verfication)))
                    {
                        // The verification step has no strategy choice, so its strategy row is
                        // hidden and its target is relabelled.
                        holder.RlStrategy.Visibility = ViewStates.Gone;
                        holder.TxtTarget.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_verification_torque);
                    }
                    else if (_listDataHeader[groupPosition].Equals(_homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_reject)))
                    {
                        holder.RlStrategy.Visibility = ViewStates.Gone;
                        holder.TxtTarget.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_reject);
                    }
                }
                else if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                {
                    // In industrial torque-angle mode, group 0 is the torque step and carries the
                    // combined strategy label, while group 1 is the angle step with no strategy
                    // row. Groups from 2 up keep the labels set above.
                    if (HomeToolSettingsFragment.IsTorqueAngleStrategy)
                    {
                        // Looks up the same views again into a new holder and tags the view with
                        // it.
                        Init(convertView);
                        if (groupPosition == 1)
                        {
                            holder.RlStrategy.Visibility = ViewStates.Gone;
                            holder.TxtTarget.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_step_angle);
                        }
                        else if (groupPosition == 0)
                        {
                            holder.TxtStrategySelected.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_step_torque) + " + " + _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_step_angle);
                            Utility.UpdateSelectedStrategy(2);
                            holder.RlStrategy.Visibility = ViewStates.Visible;
                            holder.TxtTarget.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_step_torque);
                        }
                    }
                }
                // Handlers are added only to a view that has none. A view therefore keeps the
                // handlers from its first bind, and values they capture, such as groupPosition,
                // come from that bind. The direction handler reads the tapped row's position
                // instead.
                if (!holder.RLTargetValue.HasOnClickListeners)
                {
                    holder.RLTargetValue.Click += (sender, e) =>
                    {
                        // Points the shared holder at this row's views, so the text read below
                        // belongs to the tapped row and not to the row bound last.
                        Init(convertView);
                        Intent viewIntent = null;
                        if (groupPosition == 1)
                        {
                            // The editor gets the displayed target text, already converted to the
                            // current unit and rounded, or, for strategy 1, the angle with its
                            // degree symbol.
                            viewIntent = _homeToolSettingsFragment.GetIntentForTargetTorque(holder.TxtTargetTorqueVal.Text);
                            _homeToolSettingsFragment.StartActivity(viewIntent);
                        }
                        else
                        {
                            viewIntent = _homeToolSettingsFragment.GetIntentForTargetTorque(holder.TxtTargetTorqueVal.Text);
                            _homeToolSettingsFragment.StartActivity(viewIntent);
                        }
                    };
                }
                if (!holder.RlDirection.HasOnClickListeners)
                {
                    holder.RlDirection.Click += (sender, e) =>
                    {
                        Init(convertView);
                            // The step is taken from the tapped row's position in the list.
                            int flatPos = _listView.GetPositionForView(convertView);
                            // The flat list index is mapped to a packed position and then to a
                            // group. For example, group 2 becomes step 3.
                            int tappedStep = ExpandableListView.GetPackedPositionGroup(_listView.GetExpandableListPosition(flatPos)) + 1;
                            _homeToolSettingsFragment.SendDirectionData(holder.TxtDirectionVal.Text, tappedStep);
                    };
                }
                if (!holder.RlTaTargetAngleVal.HasOnClickListeners)
                {
                    holder.RlTaTargetAngleVal.Click += (sender, e) =>
                    {
                        Init(convertView);
                        Intent viewIntent = null;
                       
                                // Passes the target angle text, which is not converted for units.
                                viewIntent = _homeToolSettingsFragment.GetIntentForTargetAngleInTa(holder.TxtTaTargetAngleVal.Text);
                                _homeToolSettingsFragment.StartActivity(viewIntent);
                    };
                }
                if (!holder.RLShiftDownSpeed.HasOnClickListeners)
                {
                    holder.RLShiftDownSpeed.Click += (sender, e) =>
                    {
                        Init(convertView);
                        Intent shiftDownSpeedIntent = null;
                        
                                // Passes the speed text with its " RPM" suffix.
                                shiftDownSpeedIntent = _homeToolSettingsFragment.GetIntentForShiftDownSpeed(holder.TxtShiftDownSpeedVal.Text);
                                _homeToolSettingsFragment.StartActivity(shiftDownSpeedIntent);
                    };
                }
                if (!holder.RlStrategy.HasOnClickListeners)
                {
                    holder.RlStrategy.Click += (sender, e) =>
                    {
                        Init(convertView);
                        // The first flag is true when the current step is 1 or only one step
                        // exists. Cur_Step is the value left by the most recent bind, not
                        // necessarily this row's step.
                        if (QxToolManager.GetInstance().UpdateConfig?.Cur_Step == 1 || _listDataChild.Count == 1)
                        {
                            _homeToolSettingsFragment.TargetStrategySelection(true);
                        }
                        else
                            _homeToolSettingsFragment.TargetStrategySelection(false);
                    };
                }
                if (!holder.rlAngleHighLimit.HasOnClickListeners)
                {
                    holder.rlAngleHighLimit.Click += (sender, e) =>
                    {
                        Init(convertView);
                        Intent viewIntent = null;
                        if (groupPosition == 1)
                        {

                            // With strategy 1 this field holds a torque limit with its unit, not
                            // an angle, so the editor receives whatever text the row shows.
                            viewIntent = _homeToolSettingsFragment.GetIntentForAngleHighLimit(holder.TxtAngleHighLimitSelected.Text);
                            _homeToolSettingsFragment.StartActivity(viewIntent);
                        }
                        else
                        {
                            viewIntent = _homeToolSettingsFragment.GetIntentForAngleHighLimit(holder.TxtAngleHighLimitSelected.Text);
                            _homeToolSettingsFragment.StartActivity(viewIntent);

                        }
                    };
                }
                if (!holder.RLAngleLowLimit.HasOnClickListeners)
                {
                    holder.RLAngleLowLimit.Click += (sender, e) =>
                    {
                        Init(convertView);
                        Intent viewIntent = null;
                        if (groupPosition == 1)
                        {

                            viewIntent = _homeToolSettingsFragment.GetIntentForALowLimit(holder.TxtAngleLowLimitSelected.Text);
                            _homeToolSettingsFragment.StartActivity(viewIntent);
                        }
                        else
                        {
                            viewIntent = _homeToolSettingsFragment.GetIntentForALowLimit(holder.TxtAngleLowLimitSelected.Text);
                            _homeToolSettingsFragment.StartActivity(viewIntent);

                        }
                    };
                }
                if (!holder.RLHighLimit.HasOnClickListeners)
                {
                    holder.RLHighLimit.Click += (sender, e) =>
                    {
                        Init(convertView);
                        Intent viewIntent = null;
                        if (groupPosition == 1)
                        {

                            // The high limit editor gets the target text as well as the current
                            // limit text.
                            viewIntent = _homeToolSettingsFragment.GetIntentForHighLimit(holder.TxtTargetTorqueVal.Text,holder.TxtTorqueHighLimitSelected.Text);
                            _homeToolSettingsFragment.StartActivity(viewIntent);
                        }
                        else
                        {
                            viewIntent = _homeToolSettingsFragment.GetIntentForHighLimit(holder.TxtTargetTorqueVal.Text,holder.TxtTorqueHighLimitSelected.Text);
                            _homeToolSettingsFragment.StartActivity(viewIntent);

                        }
                    };
                }
                if (!holder.RLLowLimit.HasOnClickListeners)
                {
                    holder.RLLowLimit.Click += (sender, e) =>
                    {
                        Init(convertView);
                        Intent viewIntent = null;

                            // Like the high limit handler, it passes the target text along with
                            // the limit text.
                            viewIntent = _homeToolSettingsFragment.GetIntentForLowLimit(holder.TxtTargetTorqueVal.Text, holder.TxtTorqueLowLimitSelected.Text);
                            _homeToolSettingsFragment.StartActivity(viewIntent);
                    };
                }
                if (!holder.RLShiftDownPoint.HasOnClickListeners)
                {
                    holder.RLShiftDownPoint.Click += (sender, e) =>
                    {
                        Init(convertView);
                        Intent viewIntent = null;
                                // Passes the converted shift-down point with its unit suffix.
                                viewIntent = _homeToolSettingsFragment.GetIntentForShiftDownPoint(holder.TxtShiftDownPointVal.Text);
                                _homeToolSettingsFragment.StartActivity(viewIntent);

                    };
                }
                if (!holder.RLFreeSpeed.HasOnClickListeners)
                {
                    holder.RLFreeSpeed.Click += (sender, e) =>
                    {
                        Init(convertView);
                        Intent viewIntent = null;
                            viewIntent = _homeToolSettingsFragment.GetIntentForFreeSpeed(holder.TxtFreeSpeedVal.Text);
                            _homeToolSettingsFragment.StartActivity(viewIntent);

                    };
                }
                if (!holder.RLAccleration.HasOnClickListeners)
                {
                    holder.RLAccleration.Click += (sender, e) =>
                    {
                        Init(convertView);
                        Intent viewIntent = null;

                            // The acceleration editor is started without the value shown in the
                            // row.
                            viewIntent = _homeToolSettingsFragment.GetIntentForAcceleration();
                            _homeToolSettingsFragment.StartActivity(viewIntent);

                    };
                }
                if (!holder.RLStepTimeOut.HasOnClickListeners)
                {
                    holder.RLStepTimeOut.Click += (sender, e) =>
                    {
                        Init(convertView);
                        Intent viewIntent = null;
                        // The timeout editor is started without the value shown in the row.
                        viewIntent = _homeToolSettingsFragment.GetIntentForStepTimeOut();
                        _homeToolSettingsFragment.StartActivity(viewIntent);
                    };
                }
                if (!holder.RLTorqueThreshold.HasOnClickListeners)
                {
                    holder.RLTorqueThreshold.Click += (sender, e) =>
                    {
                        Init(convertView);
                        Intent shiftDownSpeedIntent = null;
                            // Passes the converted threshold with its unit suffix.
                            shiftDownSpeedIntent = _homeToolSettingsFragment.GetIntentForTorqueThreshold(holder.TxtTorqueThresholdVal.Text);
                            _homeToolSettingsFragment.StartActivity(shiftDownSpeedIntent);

                    };
                }
                // Assembly mode flips every advanced row. Industrial mode flips only free speed
                // and angle high limit and forces the other rows hidden. The icon follows the free
                // speed row's new state.
                if (!holder.RLTorqueAdvanced.HasOnClickListeners)
                {
                    holder.RLTorqueAdvanced.Click += (sender, e) =>
                    {
                        Init(convertView);
                        if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
                        {
                            UpdateAssemblyAdvanced();
                        }
                        else if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                        {
                            // The strategy read here is the one last written to Utility by a bind
                            // or mode branch, not one looked up for the tapped row.
                            if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase) || Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE, StringComparison.OrdinalIgnoreCase))
                            {
                                // IsShown is true only when the view and all its ancestors are
                                // visible, so each flip turns a shown row off and an unshown row
                                // on.
                                holder.RLFreeSpeed.Visibility = (holder.RLFreeSpeed.IsShown) ? ViewStates.Gone : ViewStates.Visible; ;
                                holder.RLShiftDownSpeed.Visibility = ViewStates.Gone;
                                holder.RLShiftDownPoint.Visibility = ViewStates.Gone;
                                holder.RLTorqueThreshold.Visibility = ViewStates.Gone;
                                holder.RLStepTimeOut.Visibility = ViewStates.Gone;
                                holder.rlAngleHighLimit.Visibility = (holder.rlAngleHighLimit.IsShown) ? ViewStates.Gone : ViewStates.Visible; ;
                                holder.RLAccleration.Visibility = ViewStates.Gone;
                                holder.RLAngleLowLimit.Visibility = ViewStates.Gone;
                                holder.RlDirection.Visibility = ViewStates.Gone;
                                if (holder.RLFreeSpeed.IsShown)
                                {
                                    holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.LessThanSymbol);
                                }
                                else
                                {
                                    holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.RemoveIcon);
                                }
                            }
                            else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                            {
                                holder.RLFreeSpeed.Visibility = (holder.RLFreeSpeed.IsShown) ? ViewStates.Gone : ViewStates.Visible; ;
                                holder.RLShiftDownSpeed.Visibility = ViewStates.Gone;
                                holder.RLShiftDownPoint.Visibility = ViewStates.Gone;
                                holder.RLTorqueThreshold.Visibility = ViewStates.Gone;
                                // The angle branch also hides the torque high limit row, which the
                                // torque branch leaves alone.
                                holder.RlTaTorqueHighLimt.Visibility = ViewStates.Gone;
                                holder.RLTorqueThreshold.Visibility = ViewStates.Gone;
                                holder.RLAccleration.Visibility = ViewStates.Gone;
                                holder.RLAngleLowLimit.Visibility = ViewStates.Gone;
                                holder.RlDirection.Visibility = ViewStates.Gone;
                                holder.rlAngleHighLimit.Visibility = (holder.rlAngleHighLimit.IsShown) ? ViewStates.Gone : ViewStates.Visible;
                                if (holder.RLFreeSpeed.IsShown )
                                {
                                    holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.LessThanSymbol);
                                }
                                else
                                {
                                    holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.RemoveIcon);
                                }
                            }

                        }

                    };
                }
            }
            catch (Exception ex)
            {
            }
            return convertView;
        }

        /// <summary>
        /// Each row flips on its own, so mixed states stay mixed. For example, free speed shown
        /// with direction hidden becomes free speed hidden with direction shown. Only the free
        /// speed row decides which icon is shown.
        /// </summary>
        private void UpdateAssemblyAdvanced()
        {
            holder.RLFreeSpeed.Visibility = (holder.RLFreeSpeed.IsShown) ? ViewStates.Gone : ViewStates.Visible;
            holder.RLShiftDownSpeed.Visibility = (holder.RLShiftDownSpeed.IsShown) ? ViewStates.Gone : ViewStates.Visible;
            holder.RLShiftDownPoint.Visibility = (holder.RLShiftDownPoint.IsShown) ? ViewStates.Gone : ViewStates.Visible;
            holder.RLAccleration.Visibility = (holder.RLAccleration.IsShown) ? ViewStates.Gone : ViewStates.Visible;
            holder.RLTorqueThreshold.Visibility = (holder.RLTorqueThreshold.IsShown) ? ViewStates.Gone : ViewStates.Visible;
            holder.RLStepTimeOut.Visibility = (holder.RLStepTimeOut.IsShown) ? ViewStates.Gone : ViewStates.Visible;
            holder.RLAngleLowLimit.Visibility = (holder.RLAngleLowLimit.IsShown) ? ViewStates.Gone : ViewStates.Visible;
            holder.rlAngleHighLimit.Visibility = (holder.rlAngleHighLimit.IsShown) ? ViewStates.Gone : ViewStates.Visible;
            holder.RlDirection.Visibility = (holder.RlDirection.IsShown) ? ViewStates.Gone : ViewStates.Visible;
            if (holder.RLFreeSpeed.IsShown)
            {
                holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.LessThanSymbol);
            }
            else
            {
                holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.RemoveIcon);
            }
        }

        /// <summary>
        /// Labels the row for a torque target: the target has torque labels and its unit is shown,
        /// and the angle rows are labelled as angle limits.
        /// </summary>
        public void UpdateTorqueAssemblyValues()
        {
            holder.TxtTarget.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_torque);
            holder.TxtHighLimit.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_torque_high_limit);
            holder.TxtLowLimit.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_torque_low_limit);
            holder.TxtTorqueAdvanced.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_task_adv);
            holder.TxtAHighLimit.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_ta_angle_high_limit);
            holder.TxtALowLimit.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_ta_angle_low_limit);
            holder.TxtTargetTorqueValUnit.Visibility = ViewStates.Visible;
            // Right-aligned so the number sits next to the unit label beside it.
            holder.TxtTargetTorqueVal.Gravity = GravityFlags.Right;
            holder.ImgTarget.SetBackgroundResource(Resource.Drawable.TorqueIcon);
            holder.TxtShiftDownSpeed.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_task_shiftdown_pnt);
        }

        /// <summary>
        /// The reverse of UpdateTorqueAssemblyValues: the target and main limits are labelled as
        /// angles and the secondary limits as torque. Unit visibility is left to the caller.
        /// </summary>
        public void UpdateAngleAssemblyValues()
        {
            holder.ImgTarget.SetBackgroundResource(Resource.Drawable.IcAngle);
            holder.TxtTarget.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_angle);
            holder.TxtHighLimit.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_ta_angle_high_limit);
            holder.TxtLowLimit.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_ta_angle_low_limit);
            holder.TxtAHighLimit.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_torque_high_limit);
            holder.TxtALowLimit.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_torque_low_limit);
            holder.TxtTorqueAdvanced.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_ta_adv_angle);
            holder.TxtShiftDownSpeed.Text = _homeToolSettingsFragment.Resources.GetString(Resource.String.lbl_task_shiftdown_pnt);
        }

        /// <summary>
        /// Creates a new holder on every call, fills it from this view, and stores it in the view's
        /// Tag, so the shared holder field points at this view afterwards. Several holder members
        /// look up the same id and so refer to one view, such as RLFreeSpeed with RlTaFreeSpeed and
        /// rlAngleHighLimit with RlTaAnglehighLimit.
        /// </summary>
        void Init(View convertView)
        {
            holder = new ToolConfigurationHolder();
            holder.TxtStrategySelected = convertView.FindViewById<TextView>(Resource.Id.txStrategySelected);
            holder.ImgTorqueAdvancedHide = convertView.FindViewById<ImageView>(Resource.Id.imgTaTorqueAdvancedHide);
            holder.TxtTargetTorqueVal = convertView.FindViewById<TextView>(Resource.Id.txTargetTorqueVal);
            holder.TxtTargetTorqueValUnit = convertView.FindViewById<TextView>(Resource.Id.txTargetTorqueValUnit);
            holder.TxtTorqueHighLimitSelected = convertView.FindViewById<TextView>(Resource.Id.txTaTorqueHighLimitSelected);
            holder.TxtTorqueLowLimitSelected = convertView.FindViewById<TextView>(Resource.Id.txTaTorqueLowLimitSelected);
            holder.TxtAngleHighLimitSelected = convertView.FindViewById<TextView>(Resource.Id.txTaAngleHighLimitSelected);
            holder.TxtAngleLowLimitSelected = convertView.FindViewById<TextView>(Resource.Id.txTaAngleLowLimitSelected);
            holder.TxtFreeSpeedVal = convertView.FindViewById<TextView>(Resource.Id.txTaFreeSpeedVal);
            holder.TxtShiftDownSpeed = convertView.FindViewById<TextView>(Resource.Id.txSbTaShiftDownSpeed);
            holder.TxtShiftDownSpeedVal = convertView.FindViewById<TextView>(Resource.Id.txTaShiftDownSpeedVal);
            holder.TxtShiftDownPointVal = convertView.FindViewById<TextView>(Resource.Id.txTaShiftDownPointVal);
            holder.TxtTorqueThresholdVal = convertView.FindViewById<TextView>(Resource.Id.txTaTorqueThreholdVal);
            holder.TxtStepTimeOutVal = convertView.FindViewById<TextView>(Resource.Id.txStepTimeOutVal);
            holder.TxtAcclerationVal = convertView.FindViewById<TextView>(Resource.Id.txTaAcclerationVal);
            holder.TxtAHighLimit = convertView.FindViewById<TextView>(Resource.Id.txTaAngleHighLimit);
            holder.RLTargetValue = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTargetValue);
            holder.RLTorqueAdvanced = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaTorqueAdvanced);
            holder.RLFreeSpeed =  convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaFreeSpeed);
            holder.RLShiftDownSpeed = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaShiftDownSpeed);
            holder.RLShiftDownPoint = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaShiftDownPoint);
            holder.RLTorqueThreshold = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaTorqueThreshold);
            holder.RLAccleration = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaAcceleration);
            holder.RLStepTimeOut = convertView.FindViewById<RelativeLayout>(Resource.Id.RlStepTimeOutVal);
            holder.RlTaTorqueAdvanced = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaTorqueAdvanced);
            holder.RlTaTorqueHighLimt = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaTorqueHighLimt);
            holder.RlTaAngleAdvanced = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaAngleAdvanced);
            holder.RlTaAnglehighLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaAnglehighLimit);
            holder.RlTaAngleLowLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaAngleLowLimit);
            holder.RlTaFreeSpeed = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaFreeSpeed);
            holder.rlAngleHighLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaAnglehighLimit);
            holder.RLAngleLowLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaAngleLowLimit);
            holder.RlStrategy = convertView.FindViewById<RelativeLayout>(Resource.Id.RlStrategy);
            holder.TxtTaTargetAngleVal = convertView.FindViewById<TextView>(Resource.Id.txTaTargetAngleVal);
            holder.RlTaTargetAngleVal = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaTargetAngleVal);
            holder.RLHighLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTorqueHighLimit);
            holder.TxtTarget = convertView.FindViewById<TextView>(Resource.Id.txTaTargetVal);
            holder.TxtHighLimit = convertView.FindViewById<TextView>(Resource.Id.txTorqueHighLimit);
            holder.TxtLowLimit = convertView.FindViewById<TextView>(Resource.Id.txTaLowLimitVal);
            holder.TxtALowLimit = convertView.FindViewById<TextView>(Resource.Id.txTaAngleLowLimit);
            holder.TxtTorqueAdvanced = convertView.FindViewById<TextView>(Resource.Id.txTorqueAdvanced);
            holder.RLLowLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTorqueLowLimit);
            holder.ImgTarget = convertView.FindViewById<ImageView>(Resource.Id.imgTargetVal);
            holder.RlDirection = convertView.FindViewById<RelativeLayout>(Resource.Id.RlTaDirection);
            holder.TxtDirectionVal = convertView.FindViewById<TextView>(Resource.Id.txTaDirection);
            holder.TxtThreshold = convertView.FindViewById<TextView>(Resource.Id.txTorqueThreshold);
            convertView.Tag = holder;
        }
        /// <summary>
        /// A position equal to the header count is read as group 0. For example, with 8 headers
        /// position 8 returns the first header, and any larger position throws.
        /// </summary>
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            if (_listDataHeader.Count == groupPosition)
                groupPosition = 0;
            return _listDataHeader[groupPosition];
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        /// <summary>
        /// For a position equal to the header count, the view comes back untouched, which is null
        /// when none was passed in. Otherwise the header title and expand arrow are set.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            if (_listDataHeader.Count != groupPosition)
            {
                string headerTitle = (string)GetGroup(groupPosition);
                if (convertView == null)
                    convertView = _context.LayoutInflater.Inflate(Resource.Layout.LayToolSettingGroup, null);
               // Replaces the shared holder with one holding only the arrow image, and the header
               // view's Tag is never set. Child handlers call Init before using the holder, which
               // restores the row fields.
               holder = new ToolConfigurationHolder();
                holder.ImgStep1Hide = convertView.FindViewById<ImageView>(Resource.Id.imgStep1Hide);
                // The up arrow marks an expanded group, and the other icon marks a collapsed one.
                if (isExpanded)
                    holder.ImgStep1Hide.SetImageResource(Resource.Drawable.IcArrowUp);
                else
                    holder.ImgStep1Hide.SetImageResource(Resource.Drawable.RemoveIcon);
                TextView lblListHeader = (TextView)convertView.FindViewById(Resource.Id.txtListHeader1);
                lblListHeader.Text = headerTitle;
            }
            return convertView;
        }

        /// <summary>
        /// Lets a tap on the single child row reach the list's child click handling.
        /// </summary>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

    }
}
