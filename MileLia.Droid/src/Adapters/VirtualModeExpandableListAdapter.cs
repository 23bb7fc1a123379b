/*
 * Binds an expandable list of tightening steps for a virtual tool: each header string is one
 * group, and each group has a single child view showing that step's configuration. GetChildView
 * inflates or reuses a child view and fills it from the step's CustomConfigurationData. It
 * converts torque values stored in Nm into the user's display unit, and relabels the view for
 * angle or torque strategy and for three named step headers. Taps on each editable row go to the
 * fragment, which either builds an intent and starts it or handles the choice itself. One holder
 * field is shared by all rows, so each tap handler rebinds it from its own view before reading
 * texts. Binding writes the current step, strategy and direction into app-wide state, and tapping
 * writes the step and strategy.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;

namespace MileLia.Droid.Adapters
{
	/// <summary>
	/// Adapter over the header list and the step dictionary. Group positions double as dictionary
	/// keys, so every index below GroupCount needs an entry in _listDataChild, or the dictionary
	/// indexer throws KeyNotFoundException while binding.
	/// </summary>
	class VirtualModeExpandableListAdapter : BaseExpandableListAdapter
	{
		Activity _context;
		List<string> _listDataHeader;
		/// <summary>
		/// Step configuration keyed by group position, so key 0 belongs to the first header.
		/// </summary>
		Dictionary<int, CustomConfigurationData> _listDataChild;
		/// <summary>
		/// Points at the controls of whichever view was bound or tapped last. GetChildView, Init
		/// and GetGroupView all overwrite it, so helpers such as UpdateAssemblyAdvanced act on
		/// whatever view it points to at the moment of the call.
		/// </summary>
		private ToolConfigurationHolder holder;
		VirtualModeFragment _virtualModeFragment;
		public Dictionary<int, ConfigurationDataUpdate> _listConfigData;
		/// <summary>
		/// Used only to map a tapped view back to its group in SelectStepForView.
		/// </summary>
		ExpandableListView _listView;

		public VirtualModeExpandableListAdapter(Activity context, VirtualModeFragment virtualModeFragment, List<string> listDataHeader, Dictionary<int, CustomConfigurationData> listChildData, ExpandableListView listView)
		{
			_context = context;
			_listDataHeader = listDataHeader;
			_listDataChild = listChildData;
			_virtualModeFragment = virtualModeFragment;

			_listView = listView;

			// Removes only the last header when more than eight are given: nine headers become
			// eight, and ten become nine. The field holds the caller's own list object, so the
			// caller sees the removal too.
			if (_listDataHeader.Count > 8)
			{
				_listDataHeader.RemoveAt((_listDataHeader.Count - 1));
			}
		}


		/// <summary>
		/// One group per remaining header, so a header dropped in the constructor is never shown,
		/// even if its step is still in the child dictionary.
		/// </summary>
		public override int GroupCount
		{
			get { return _listDataHeader.Count; }
		}

		/// <summary>
		/// Group and child ids here are plain positions, and this tells the list not to treat them
		/// as identities across data changes.
		/// </summary>
		public override bool HasStableIds
		{
			get { return false; }
		}

		/// <summary>
		/// Returns the whole step configuration as text; childPosition is ignored because each
		/// group has one child.
		/// </summary>
		public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
		{
			return _listDataChild[groupPosition].ToString();
		}

		/// <summary>
		/// With one child per group, this is 0 for every group.
		/// </summary>
		public override long GetChildId(int groupPosition, int childPosition)
		{
			return childPosition;
		}

		/// <summary>
		/// Each step is edited in a single child view that holds all of its fields.
		/// </summary>
		public override int GetChildrenCount(int groupPosition)
		{
			return 1;
		}

		/// <summary>
		/// Fills the one child of a step. Values and labels are set in an order where later steps
		/// override earlier ones: the strategy branch comes first, then the header-specific labels.
		/// Each tap handler is attached once per view object.
		/// </summary>
		public override View GetChildView(int groupPosition, int childPosition, bool isLastChild,
					View convertView, ViewGroup parent)
		{
			// Torque values are stored in Nm and converted to this display unit for every torque
			// text below, through UpdateTorqueParams(value, Nm, pickDispUnits).
			Util.TorqueUnits pickDispUnits = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
			if (convertView == null)
			{
				convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.set_virtual_mode_confiuration, null);
				// A new view gets its holder from Init, which also stores it in the view's Tag; a
				// recycled view takes the holder back from its Tag.
				Init(convertView);
			}
			else
			{
				holder = (ToolConfigurationHolder)convertView.Tag;
			}

			if (AppSettingsFragment.VirtualModeUpdateConfig != null)
			{
				// The app-wide config is told which step is on screen, one-based: group 0 becomes
				// step 1. It is overwritten every time a row is bound, and again with the tapped
				// row's step when one of its editors is tapped.
				AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step = (groupPosition + 1);
			}

			// Industrial mode starts every bind with the advanced rows and the direction row
			// hidden and the arrow in its show state. A recycled view may still have them open
			// from another step.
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
				holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.ArrowShow);

			}
			// Reset on every bind because the Prevailing and Final headers below hide the strategy
			// row, and a recycled view may carry that state into a different step.
			holder.RlStrategy.Visibility = ViewStates.Visible;

			// Degree suffix appended to the angle values below.
			string cAngle = _virtualModeFragment.Resources.GetString(Resource.String.KEY_DEGREE);

			// The Cut In Zone header later replaces this label and the stored strategy.
			holder.TxtStrategySelected.Text = Util.CurrentToolStrategy(_listDataChild[groupPosition].Strategy);
			holder.TxtAcclerationVal.Text = (_listDataChild[groupPosition].Acceleration).ToString();

			// Binding a row also records this step's strategy and direction as the current global
			// selection. A tap on a row's editor records that row's strategy again before the
			// editor opens.
			Utility.UpdateSelectedStrategy(_listDataChild[groupPosition].Strategy);
			Utility.GetSelectedStrategyPostion();

			// When VirtualToolMaxTorque is 200 or more, the float speed fields are shown;
			// otherwise the RPM fields are. For example, 250 takes the first branch. Both print
			// with an " RPM" suffix.
			if (VirtualModeFragment.VirtualToolMaxTorque >= 200f)
			{
				holder.TxtFreeSpeedVal.Text = _listDataChild[groupPosition].FreeSpeedInFloat + " RPM";
				holder.TxtShiftDownSpeedVal.Text = (_listDataChild[groupPosition].ShiftDownSpeedInFloat) + " RPM";
			}
			else
			{
				holder.TxtFreeSpeedVal.Text = _listDataChild[groupPosition].FreeSpeedInRPM + " RPM";
				holder.TxtShiftDownSpeedVal.Text = (_listDataChild[groupPosition].ShiftDownSpeedInRPM) + " RPM";
			}

			holder.TxtShiftDownPointVal.Text = (_listDataChild[groupPosition].ShiftdownPoint).ToString();
			holder.TxtTorqueThresholdVal.Text = (_listDataChild[groupPosition].Threshold).ToString();
			holder.TxtStepTimeOutVal.Text = (Util.GetSeconds(_listDataChild[groupPosition].Step_Timeout)) + " sec";

			holder.TxtTaTargetAngleVal.Text = (_listDataChild[groupPosition].Target).ToString();

			// The shown label and the stored global selection are inverse. Direction 0 shows the B
			// label and records selection 1; any other value shows the A label and records 0. Each
			// bind overwrites the global direction with this step's value.
			if (_listDataChild[groupPosition].Direction == 0)
			{
				holder.TxtDirectionVal.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_DIRECTION_B);
				Utility.UpdateSelectedDirection(1);
			}
			else
			{
				holder.TxtDirectionVal.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_DIRECTION_A);
				Utility.UpdateSelectedDirection(0);
			}
			Utility.GetSelectedDirectionPosition();

			// Reset each bind because the Cut In Zone header below replaces it with the
			// end-threshold label.
			holder.TxtThreshold.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_THRESHOLD);

			// This unit text is also appended to the torque limit texts in both branches, even
			// when the unit view itself is hidden.
			holder.TxtTargetTorqueValUnit.Text = _virtualModeFragment.GetCurrentTorqueUnit();

			// mode where target is in angle- need to set visibility in / un selected mode
			if (_listDataChild[groupPosition].Strategy == 1)
			{
				// With Strategy 1 the rows swap roles: the torque-limit texts show angle limits
				// with the degree suffix, and the angle-limit texts show torque limits converted
				// from Nm. UpdateAngleAssemblyValues relabels the rows to match.
				holder.TxtTargetTorqueValUnit.Visibility = ViewStates.Gone;
				UpdateAngleAssemblyValues();
				holder.TxtTorqueLowLimitSelected.Text = (_listDataChild[groupPosition].AngleLowLimit) + cAngle;
				holder.TxtTorqueHighLimitSelected.Text = (_listDataChild[groupPosition].Angle_High_Limit) + cAngle;

				holder.TxtAngleHighLimitSelected.Text = Util.UpdateTorqueParams(_listDataChild[groupPosition].Torque_High_Limit,
								 Util.TorqueUnits.Nm, pickDispUnits) + " " + holder.TxtTargetTorqueValUnit.Text;
				holder.TxtAngleLowLimitSelected.Text = (Util.UpdateTorqueParams(_listDataChild[groupPosition].Torque_Low_Limit,
							Util.TorqueUnits.Nm, pickDispUnits)) + " " + holder.TxtTargetTorqueValUnit.Text;


				// In angle strategy, Target is shown as stored with the degree suffix, not
				// converted.
				holder.TxtTargetTorqueVal.Text = (_listDataChild[groupPosition].Target) + cAngle;
			}
			else
			{
				// Any other strategy treats Target as a torque in Nm and shows it converted,
				// without unit text; the separate unit view carries the unit and is made visible
				// below.
				holder.TxtTargetTorqueVal.Text = Util.UpdateTorqueParams(_listDataChild[groupPosition].Target,
								 Util.TorqueUnits.Nm, pickDispUnits).ToString();
				UpdateTorqueAssemblyValues();
				holder.TxtAngleHighLimitSelected.Text = (_listDataChild[groupPosition].Angle_High_Limit) + cAngle;
				holder.TxtAngleLowLimitSelected.Text = (_listDataChild[groupPosition].AngleLowLimit) + cAngle;
				holder.TxtTorqueLowLimitSelected.Text = (Util.UpdateTorqueParams(_listDataChild[groupPosition].Torque_Low_Limit,
							Util.TorqueUnits.Nm, pickDispUnits)) + " " + holder.TxtTargetTorqueValUnit.Text;
				holder.TxtTorqueHighLimitSelected.Text = (Util.UpdateTorqueParams(_listDataChild[groupPosition].Torque_High_Limit,
								 Util.TorqueUnits.Nm, pickDispUnits)) + " " + holder.TxtTargetTorqueValUnit.Text;
				holder.TxtTargetTorqueValUnit.Visibility = ViewStates.Visible;
			}

			// Header texts are compared case-sensitively with these literals, and a header
			// matching none keeps the labels set above. Cut In Zone forces the angle label and
			// stores strategy 2 globally, overriding what the Strategy field set earlier in this
			// bind.
			if (_listDataHeader[groupPosition].Equals("Cut In Zone Settings"))
			{
				holder.TxtStrategySelected.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_ANGLE);
				Utility.UpdateSelectedStrategy(2);
				holder.TxtTarget.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_TAREGT_ASSEMBLY);
				holder.TxtThreshold.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_END_THRESHOLD);
			}

			else if (_listDataHeader[groupPosition].Equals("Prevailing zone Settings"))
			{
				// Prevailing and Final steps hide the strategy row, so their strategy cannot be
				// changed from the list.
				holder.RlStrategy.Visibility = ViewStates.Gone;
				holder.TxtTarget.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_STARTING_ASSEMBLY);
			}

			else if (_listDataHeader[groupPosition].Equals("Final Torque Settings"))
			{
				holder.RlStrategy.Visibility = ViewStates.Gone;
				holder.TxtTarget.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_FINAL_ASSEMBLY);
			}

			// Handlers are added only when the row has none, so a recycled view keeps the handlers
			// from its first bind. Each handler captures the view it was added for and first calls
			// Init on it. That repoints the shared holder at that view's controls and makes that
			// row's step current before its texts are read.
			if (!holder.RLTargetValue.HasOnClickListeners)
			{
				holder.RLTargetValue.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					// The text passed is the displayed value, already converted and, in angle
					// strategy, carrying the degree suffix, not the stored Nm value.
					intent = _virtualModeFragment.GetIntentForTargetTorque(holder.TxtTargetTorqueVal.Text);
					_virtualModeFragment.StartActivity(intent);
				};
			}

			if (!holder.RlDirection.HasOnClickListeners)
			{
				holder.RlDirection.Click += delegate
				{
					Init(convertView);
					// Sends the current direction label text, not the numeric Direction field.
					_virtualModeFragment.SendDirectionData(holder.TxtDirectionVal.Text);
				};
			}

			if (!holder.RlTaTargetAngleVal.HasOnClickListeners)
			{
				holder.RlTaTargetAngleVal.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					intent = _virtualModeFragment.GetIntentForTargetAngleInTa(holder.TxtTaTargetAngleVal.Text);
					_virtualModeFragment.StartActivity(intent);
				};
			}

			if (!holder.RLShiftDownSpeed.HasOnClickListeners)
			{
				holder.RLShiftDownSpeed.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					intent = _virtualModeFragment.GetIntentForShiftDownSpeed(holder.TxtShiftDownSpeedVal.Text);
					_virtualModeFragment.StartActivity(intent);
				};
			}

			// for selecting strategy option
			if (!holder.RlStrategy.HasOnClickListeners)
			{
				holder.RlStrategy.Click += delegate
				{
					Init(convertView);
					// The fragment handles the strategy choice itself; no intent is built here.
					_virtualModeFragment.TargetStrategySelection();
				};
			}

			if (!holder.rlAngleHighLimit.HasOnClickListeners)
			{
				holder.rlAngleHighLimit.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					// get limit in degree for passing to angle settings activity
					string angleString = holder.TxtAngleHighLimitSelected.Text;
					intent = _virtualModeFragment.GetIntentForAngleHighLimit(angleString);
					_virtualModeFragment.StartActivity(intent);

				};
			}

			if (!holder.RLAngleLowLimit.HasOnClickListeners)
			{
				holder.RLAngleLowLimit.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					// get limit in degree for passing to angle settings activity
					string angleString = holder.TxtAngleLowLimitSelected.Text;
					intent = _virtualModeFragment.GetIntentForALowLimit(angleString);
					_virtualModeFragment.StartActivity(intent);
				};
			}

			if (!holder.RLHighLimit.HasOnClickListeners)
			{
				holder.RLHighLimit.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					// The high and low limit editors receive both the target text and the current
					// limit text.
					intent = _virtualModeFragment.GetIntentForHighLimit(holder.TxtTargetTorqueVal.Text, holder.TxtTorqueHighLimitSelected.Text);
					_virtualModeFragment.StartActivity(intent);
				};
			}

			if (!holder.RLLowLimit.HasOnClickListeners)
			{
				holder.RLLowLimit.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					intent = _virtualModeFragment.GetIntentForLowLimit(holder.TxtTargetTorqueVal.Text, holder.TxtTorqueLowLimitSelected.Text);
					_virtualModeFragment.StartActivity(intent);
				};
			}

			if (!holder.RLShiftDownPoint.HasOnClickListeners)
			{
				holder.RLShiftDownPoint.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					intent = _virtualModeFragment.GetIntentForShiftDownPoint(holder.TxtShiftDownPointVal.Text);
					_virtualModeFragment.StartActivity(intent);
				};
			}

			if (!holder.RLFreeSpeed.HasOnClickListeners)
			{
				holder.RLFreeSpeed.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					intent = _virtualModeFragment.GetIntentForFreeSpeed(holder.TxtFreeSpeedVal.Text);
					_virtualModeFragment.StartActivity(intent);
				};
			}


			if (!holder.RLAccleration.HasOnClickListeners)
			{
				holder.RLAccleration.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					intent = _virtualModeFragment.GetIntentForAcceleration(holder.TxtAcclerationVal.Text);
					_virtualModeFragment.StartActivity(intent);
				};
			}

			if (!holder.RLStepTimeOut.HasOnClickListeners)
			{
				holder.RLStepTimeOut.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					intent = _virtualModeFragment.GetIntentForStepTimeOut(holder.TxtStepTimeOutVal.Text);
					_virtualModeFragment.StartActivity(intent);
				};
			}

			if (!holder.RLTorqueThreshold.HasOnClickListeners)
			{
				holder.RLTorqueThreshold.Click += delegate
				{
					Init(convertView);
					Intent intent = null;
					intent = _virtualModeFragment.GetIntentForTorqueThreshold(holder.TxtTorqueThresholdVal.Text);
					_virtualModeFragment.StartActivity(intent);
				};
			}

			if (!holder.RLTorqueAdvanced.HasOnClickListeners)
			{
				holder.RLTorqueAdvanced.Click += delegate
				{

					Init(convertView);

					// In assembly mode the tap toggles every advanced row and the direction row
					// through UpdateAssemblyAdvanced; industrial mode toggles only some rows.
					if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
					{
						UpdateAssemblyAdvanced();
					}
					else if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
					{
						// In industrial torque strategy both conditions must hold: the global
						// strategy and this row's label. A mismatch makes the tap do nothing.
						if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase)
						   && holder.TxtStrategySelected.Text == "Torque")
						{
							// Only free speed and angle high limit toggle here; the other advanced
							// rows are forced hidden on every tap.
							holder.RLFreeSpeed.Visibility = holder.RLFreeSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
							holder.RLShiftDownSpeed.Visibility = ViewStates.Gone;
							holder.RLShiftDownPoint.Visibility = ViewStates.Gone;
							holder.RLTorqueThreshold.Visibility = ViewStates.Gone;
							holder.RLStepTimeOut.Visibility = ViewStates.Gone;
							holder.RLAccleration.Visibility = ViewStates.Gone;

							holder.RLAngleLowLimit.Visibility = ViewStates.Gone;
							holder.rlAngleHighLimit.Visibility = holder.rlAngleHighLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;

							// IsShown is read after the visibility change, so the arrow follows
							// the new state: the hide arrow appears when free speed is now
							// showing.
							if (holder.RLFreeSpeed.IsShown)
							{
								holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.ArrowHide);
							}
							else
							{
								holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.ArrowShow);
							}
						}
						else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
						{

							// Angle strategy toggles the same two rows but leaves torque threshold
							// and step timeout as they are.
							holder.RLFreeSpeed.Visibility = holder.RLFreeSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
							holder.RLShiftDownSpeed.Visibility = ViewStates.Gone;
							holder.RLShiftDownPoint.Visibility = ViewStates.Gone;
							holder.RLAccleration.Visibility = ViewStates.Gone;

							holder.RLAngleLowLimit.Visibility = ViewStates.Gone;
							holder.rlAngleHighLimit.Visibility = holder.rlAngleHighLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;

							if (holder.RLFreeSpeed.IsShown)
							{
								holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.ArrowHide);
							}
							else
							{
								holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.ArrowShow);
							}
						}

					}
				};
			}
			return convertView;
		}

		/// <summary>
		/// Toggles each of nine rows separately from its own IsShown, so rows that were out of step
		/// stay out of step. For example, if free speed is shown and direction is hidden, one tap
		/// hides free speed and shows direction. The arrow follows the free speed row. It acts on
		/// the current holder, which the tap handler has just rebuilt.
		/// </summary>
		private void UpdateAssemblyAdvanced()
		{
			holder.RLFreeSpeed.Visibility = holder.RLFreeSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
			holder.RLShiftDownSpeed.Visibility = holder.RLShiftDownSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
			holder.RLShiftDownPoint.Visibility = holder.RLShiftDownPoint.IsShown ? ViewStates.Gone : ViewStates.Visible;
			holder.RLAccleration.Visibility = holder.RLAccleration.IsShown ? ViewStates.Gone : ViewStates.Visible;
			holder.RLTorqueThreshold.Visibility = holder.RLTorqueThreshold.IsShown ? ViewStates.Gone : ViewStates.Visible;
			holder.RLStepTimeOut.Visibility = holder.RLStepTimeOut.IsShown ? ViewStates.Gone : ViewStates.Visible;
			holder.RLAngleLowLimit.Visibility = holder.RLAngleLowLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;
			holder.rlAngleHighLimit.Visibility = holder.rlAngleHighLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;
			holder.RlDirection.Visibility = holder.RlDirection.IsShown ? ViewStates.Gone : ViewStates.Visible;

			if (holder.RLFreeSpeed.IsShown)
			{
				holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.ArrowHide);
			}
			else
			{
				holder.ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.ArrowShow);
			}
		}


		/// <summary>
		/// Labels for a non-angle strategy: the main rows read as torque target and torque limits,
		/// the advanced rows as angle limits, and the target value is right-aligned next to its
		/// visible unit.
		/// </summary>
		public void UpdateTorqueAssemblyValues()
		{
			holder.TxtTarget.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_TORQUE);
			holder.TxtHighLimit.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_HIGH_LIMIT);
			holder.TxtLowLimit.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_LOW_LIMIT);
			holder.TxtTorqueAdvanced.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_TORQUE_SETTINGS);
			holder.TxtAHighLimit.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_ANGLE_HIGH_LIMIT);
			holder.TxtALowLimit.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_ANGLE_LOW_LIMIT);
			holder.TxtTargetTorqueValUnit.Visibility = ViewStates.Visible;
			holder.TxtTargetTorqueVal.Gravity = GravityFlags.Right;
			holder.ImgTarget.SetBackgroundResource(Resource.Drawable.Torque);

			holder.TxtShiftDownSpeed.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_FINAL_SHIFTDOWN_SPEED);

		}


		/// <summary>
		/// Labels for angle strategy, swapped against UpdateTorqueAssemblyValues: the main limits
		/// read as angle limits and the advanced limit rows as torque limits. Unlike the torque
		/// variant, it sets neither the unit view's visibility nor the value's gravity.
		/// </summary>
		public void UpdateAngleAssemblyValues()
		{
			holder.ImgTarget.SetBackgroundResource(Resource.Drawable.Angle);
			holder.TxtTarget.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_ANGLE_IN_ANGLE);
			holder.TxtHighLimit.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_ANGLE_HIGH_LIMIT);
			holder.TxtLowLimit.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_ANGLE_LOW_LIMIT);

			holder.TxtAHighLimit.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_HIGH_LIMIT);
			holder.TxtALowLimit.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_LOW_LIMIT);
			holder.TxtTorqueAdvanced.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_ANGLE_SETTINGS);

			holder.TxtShiftDownSpeed.Text = _virtualModeFragment.Resources.GetString(Resource.String.KEY_FINAL_SHIFTDOWN_SPEED);

		}


		/// <summary>
		/// This method is used to initialize the controls on the view item
		/// </summary>
		/// <param name="convertView"></param>
		private void Init(View convertView)
		{
			// A fresh holder on each call, so afterwards the shared field points at this view's
			// controls.
			holder = new ToolConfigurationHolder();

			holder.TxtStrategySelected = convertView.FindViewById<TextView>(Resource.Id.txtStrategySelected);
			holder.ImgTorqueAdvancedHide = convertView.FindViewById<ImageView>(Resource.Id.imgTorqueAdvancedHide);
			holder.TxtTargetTorqueVal = convertView.FindViewById<TextView>(Resource.Id.txtTargetTorqueVal);
			holder.TxtTargetTorqueValUnit = convertView.FindViewById<TextView>(Resource.Id.txtTargetTorqueValUnit);
			holder.TxtTorqueHighLimitSelected = convertView.FindViewById<TextView>(Resource.Id.txtTorqueHighLimitSelected);
			holder.TxtTorqueLowLimitSelected = convertView.FindViewById<TextView>(Resource.Id.txtTorqueLowLimitSelected);
			holder.TxtAngleHighLimitSelected = convertView.FindViewById<TextView>(Resource.Id.txtAngleHighLimitSelected);
			holder.TxtAngleLowLimitSelected = convertView.FindViewById<TextView>(Resource.Id.txtAngleLowLimitSelected);
			holder.TxtFreeSpeedVal = convertView.FindViewById<TextView>(Resource.Id.txtFreeSpeedVal);
			holder.TxtShiftDownSpeed = convertView.FindViewById<TextView>(Resource.Id.txtShiftDownSpeed);
			holder.TxtShiftDownSpeedVal = convertView.FindViewById<TextView>(Resource.Id.txtShiftDownSpeedVal);
			holder.TxtShiftDownPointVal = convertView.FindViewById<TextView>(Resource.Id.txtShiftDownPointVal);
			holder.TxtTorqueThresholdVal = convertView.FindViewById<TextView>(Resource.Id.txtTorqueThresholdVal);
			holder.TxtStepTimeOutVal = convertView.FindViewById<TextView>(Resource.Id.txtStepTimeOutVal);
			holder.TxtAcclerationVal = convertView.FindViewById<TextView>(Resource.Id.txtAcclerationVal);
			holder.TxtAHighLimit = convertView.FindViewById<TextView>(Resource.Id.txtAHighLimit);

			holder.RLTargetValue = convertView.FindViewById<RelativeLayout>(Resource.Id.rlTargetValue);
			holder.RLTorqueAdvanced = convertView.FindViewById<RelativeLayout>(Resource.Id.rlTorqueAdvanced);
			holder.RLFreeSpeed = convertView.FindViewById<RelativeLayout>(Resource.Id.rlFreeSpeed);
			holder.RLShiftDownSpeed = convertView.FindViewById<RelativeLayout>(Resource.Id.rlShiftDownSpeed);
			holder.RLShiftDownPoint = convertView.FindViewById<RelativeLayout>(Resource.Id.rlShiftDownPoint);
			holder.RLTorqueThreshold = convertView.FindViewById<RelativeLayout>(Resource.Id.rlTorqueThreshold);
			holder.RLAccleration = convertView.FindViewById<RelativeLayout>(Resource.Id.rlAccleration);
			holder.RLStepTimeOut = convertView.FindViewById<RelativeLayout>(Resource.Id.rlStepTimeOut);
			holder.RlTaTorqueAdvanced = convertView.FindViewById<RelativeLayout>(Resource.Id.rlTaTorqueAdvanced);
			holder.RlTaTorqueHighLimt = convertView.FindViewById<RelativeLayout>(Resource.Id.rlTaTorqueHighLimt);
			holder.RlTaAngleAdvanced = convertView.FindViewById<RelativeLayout>(Resource.Id.rlTaAngleAdvanced);
			holder.RlTaAnglehighLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.rlTaAnglehighLimit);
			holder.RlTaAngleLowLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.rlTaAngleLowLimit);
			holder.RlTaFreeSpeed = convertView.FindViewById<RelativeLayout>(Resource.Id.rlTaFreeSpeed);
			holder.rlAngleHighLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.rlAngleHighLimit);
			holder.RLAngleLowLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.rlAngleLowLimit);
			holder.RlStrategy = convertView.FindViewById<RelativeLayout>(Resource.Id.rlStrategy);
			holder.TxtTaTargetAngleVal = convertView.FindViewById<TextView>(Resource.Id.txtTaTargetAngleVal);
			holder.RlTaTargetAngleVal = convertView.FindViewById<RelativeLayout>(Resource.Id.rlTaTargetAngleVal);
			holder.RLHighLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.rlHighLimit);
			holder.TxtTarget = convertView.FindViewById<TextView>(Resource.Id.txtTarget);
			holder.TxtHighLimit = convertView.FindViewById<TextView>(Resource.Id.txtHighLimit);
			holder.TxtLowLimit = convertView.FindViewById<TextView>(Resource.Id.txtLowLimit);

			holder.TxtALowLimit = convertView.FindViewById<TextView>(Resource.Id.txtALowLimit);
			holder.TxtTorqueAdvanced = convertView.FindViewById<TextView>(Resource.Id.txtTorqueAdvanced);
			holder.RLLowLimit = convertView.FindViewById<RelativeLayout>(Resource.Id.rlLowLimit);
			holder.ImgTarget = convertView.FindViewById<ImageView>(Resource.Id.imgTarget);
			holder.RlDirection = convertView.FindViewById<RelativeLayout>(Resource.Id.rlDirection);
			holder.TxtDirectionVal = convertView.FindViewById<TextView>(Resource.Id.txtDirectionVal);
			holder.TxtThreshold = convertView.FindViewById<TextView>(Resource.Id.txtThreshold);

			// Stored in Tag so that GetChildView can skip these lookups for a recycled view.
			convertView.Tag = holder;

			// When the view is already in the list (a tap), its step becomes the current one.
			SelectStepForView(convertView);
		}

		/// <summary>
		/// Maps a view to its group through its flat list position, then sets the one-based
		/// Cur_Step and the global strategy for that group, using 2 for the Cut In Zone header. For
		/// example, a view in group 2 sets Cur_Step to 3.
		/// </summary>
		private void SelectStepForView(View view)
		{
			int group = ExpandableListView.GetPackedPositionGroup(_listView.GetExpandableListPosition(_listView.GetPositionForView(view)));
			// A group outside the header range, as when the view has no list position, leaves all
			// state unchanged.
			if (group < 0 || group >= _listDataHeader.Count)
			{
				return;
			}
			if (AppSettingsFragment.VirtualModeUpdateConfig != null)
			{
				AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step = (group + 1);
			}
			Utility.UpdateSelectedStrategy(_listDataHeader[group].Equals("Cut In Zone Settings") ? 2 : _listDataChild[group].Strategy);
		}

		/// <summary>
		/// A position equal to the header count falls back to the first header instead of reading
		/// past the end; other out-of-range positions still throw from the list indexer.
		/// </summary>
		public override Java.Lang.Object GetGroup(int groupPosition)
		{
			if (_listDataHeader.Count == groupPosition)
			{
				groupPosition = 0;
			}
			return _listDataHeader[groupPosition];
		}

		public override long GetGroupId(int groupPosition)
		{
			return groupPosition;
		}

		/// <summary>
		/// Builds a header row with a fresh holder that holds only the arrow image, and this also
		/// replaces the shared holder field. A position equal to the header count is not bound, and
		/// convertView is returned as passed.
		/// </summary>
		public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
		{
			if (_listDataHeader.Count != groupPosition)
			{
				string groupTitle = (string)GetGroup(groupPosition);
				if (convertView == null)
				{
					convertView = _context.LayoutInflater.Inflate(Resource.Layout.reconfigure_header, null);
				}

				holder = new ToolConfigurationHolder();
				holder.ImgStep1Hide = convertView.FindViewById<ImageView>(Resource.Id.ImgStep1Hide);

				if (isExpanded)
				{
					holder.ImgStep1Hide.SetImageResource(Resource.Drawable.arrow_ampli);
				}
				else
				{
					holder.ImgStep1Hide.SetImageResource(Resource.Drawable.ArrowShow);
				}

				TextView lblHeader = (TextView)convertView.FindViewById(Resource.Id.txtStep1Label);
				lblHeader.Text = groupTitle;
			}

			return convertView;
		}

		/// <summary>
		/// Every child reports itself as selectable.
		/// </summary>
		public override bool IsChildSelectable(int groupPosition, int childPosition)
		{
			return true;
		}
	}
}
