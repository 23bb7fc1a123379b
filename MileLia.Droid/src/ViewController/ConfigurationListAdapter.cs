/*
 * Fills a RecyclerView list of tool configurations. Each row shows a numbered title with the
 * strategy and target, a step count, an edit icon and a radio image marking the active
 * configuration. Row data is looked up in a dictionary keyed by position*10 plus KEY_ConfigIndex1,
 * with an extra 2000 added for rows past the tenth when the tool's display software version starts
 * with "100." or "12"; the list shrinks to one row when the third character of the tool model
 * number is "N". Binding reads shared state from the QxToolManager singleton, the selected user
 * mode and static strategy lists on HomeToolSettingsFragment, and writes each row's isActive flag
 * back into the dictionary. Tapping the radio asks the owning MoreConfigurationsFragment to
 * activate that row, while tapping the edit icon stores the chosen configuration in QxToolManager
 * and static fields before handing a row label to the fragment.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;
using static MileLia.Utilities.Util;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Holds the four views of one configuration row, found once when the row is inflated so that
    /// each bind only sets text, images and visibility.
    /// </summary>
    public class ConfigurationHolder : RecyclerView.ViewHolder
    {
        public TextView TitleText;
        public TextView StepCountText;
        public ImageView EditConfigImg;
        public ImageView Radiobutton;
        public int position;

        public ConfigurationHolder(View itemView, Action<int> listener)
            : base(itemView)
        {
            TitleText = itemView.FindViewById<TextView>(Resource.Id.textViewTitle);
            StepCountText = itemView.FindViewById<TextView>(Resource.Id.textViewStepCount);
            Radiobutton = itemView.FindViewById<ImageView>(Resource.Id.imgRadioButton);
            EditConfigImg = itemView.FindViewById<ImageView>(Resource.Id.imgEditConfig);
        }
    }
    /// <summary>
    /// Row positions count from zero, as does ActiveToolConfiguration, while the titles number rows
    /// from one, so position 0 is shown as "1 . ".
    /// </summary>
    public class ConfigurationListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Unit into which strategy-0 targets are converted for display; each bind refreshes it
        /// from UpdateConfig.DisplayUnit when UpdateConfig exists, otherwise it keeps the value
        /// from the previous bind.
        /// </summary>
        TorqueUnits CurrentUnit;
        /// <summary>
        /// The caller's dictionary, held by reference: binding sets isActive on its entries, so the
        /// owner sees those flags, and its keys must follow the position*10 + KEY_ConfigIndex1
        /// scheme, plus 2000 for the offset rows.
        /// </summary>
        Dictionary<int, MileLia.Model.ConfigurationDataUpdate> configurationList;
        public static bool isPrivalingTorque;
        View convertView;
        /// <summary>
        /// targetStrategy and degreesymbol are shared by every row and set during each bind; they
        /// become the label before the target value and the suffix after it.
        /// </summary>
        string targetStrategy;
        string degreesymbol;
        public event EventHandler<int> ItemClick;

        INotifyFragmentChangeListner notifyListner;
        MoreConfigurationsFragment fragment;
		string modelNumber;
        /// <summary>
        /// Static, so the Config_ID picked by the last edit tap is visible to any other code
        /// reading ConfigurationListAdapter.ConfigId.
        /// </summary>
        public static int ConfigId;
        /// <summary>
        /// The fragment is used both for string resources and as the receiver of activate and edit
        /// requests, so it must be non-null before any row is bound or tapped.
        /// </summary>
        public ConfigurationListAdapter(Context context, Dictionary<int, MileLia.Model.ConfigurationDataUpdate> configurationList,
                                        INotifyFragmentChangeListner _listener,
                                        MoreConfigurationsFragment morefragment)
        {
            notifyListner = _listener;
            this.fragment = morefragment;
            this.configurationList = configurationList;
            if (QxToolManager.GetInstance().ToolInfo!= null)
            {
				// Keeps only the third character, upper-cased, so a model number whose third
				// character is "n" yields "N"; the model number needs at least three characters or
				// Substring throws.
				modelNumber = QxToolManager.GetInstance().ToolInfo.ToolModelNumber.Substring(2, 1).ToUpper();
            }
        }
        /// <summary>
        /// Sets only convertView, leaving configurationList, fragment and modelNumber unset.
        /// </summary>
        public ConfigurationListAdapter(View convertView)
        {
            this.convertView = convertView;
        }
        /// <summary>
        /// Giving each position its own view type means RecyclerView pools holders per position, so
        /// a holder is only rebound at the position it was first bound to, which the click handlers
        /// below depend on.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return position;
        }
        /// <summary>
        /// Item ids are just the row positions.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        /// <summary>
        /// Maps the tool's stored display-unit index to a torque unit: 0 is Nm, 1 is Inlbs, 2 is
        /// Ftlbs and 3 is dNm. Any other value falls back to Nm.
        /// </summary>
        public static TorqueUnits TorqueDispUnits(int userSelectedTorqueUnit)
        {
            switch (userSelectedTorqueUnit)
            {

                case 0:
                    return TorqueUnits.Nm;
                case 1:
                    return TorqueUnits.Inlbs;
                case 2:
                    return TorqueUnits.Ftlbs;
                case 3:
                    return TorqueUnits.dNm;
                default:
                    return TorqueUnits.Nm;

            }
        }
        /// <summary>
        /// Chooses one of three layouts of the same row by tool model, display software version and
        /// position, then attaches the click handlers once per holder.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Any exception raised while binding is caught and dropped at the end, leaving the row
            // with whatever it showed before; the click handlers run later on a tap and are
            // outside this try.
            try
            {
                var viewHolder = holder as ConfigurationHolder;
                var torquevalue = Utility.GetSelectedTorqueUnits();
                // Must run before the labels are built, because the strategy-0 suffix and
                // conversion below read CurrentUnit.
                if(QxToolManager.GetInstance().UpdateConfig!=null)
                {
                    CurrentUnit = TorqueDispUnits(QxToolManager.GetInstance().UpdateConfig.DisplayUnit);
                }
 
				// Single-row case for "N" models: the entry is read directly at KEY_ConfigIndex1,
				// which equals position*10 + KEY_ConfigIndex1 for position 0.
				if (QxToolManager.GetInstance().ToolInfo !=null && modelNumber != null && modelNumber.Equals("N") && position ==0)
                {
					// Labels are chosen in this order: assembly mode with a prevailing-strategy
					// value of 2, then industrial mode with a torque-angle value of 2, then the
					// entry's own Strategy; PrevailingStrategyList must hold an entry for this
					// position once it is non-empty.
					if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.InvariantCultureIgnoreCase) && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0 && HomeToolSettingsFragment.PrevailingStrategyList[position] == 2)
                    {
                        targetStrategy = fragment.GetString(Resource.String.PrevailingTorque);
                        degreesymbol = "";
                    }
                    else if(HomeToolSettingsFragment.TorqueAngleStrategyList != null && 
                             HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0 && 
                            Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.InvariantCultureIgnoreCase)
                            && HomeToolSettingsFragment.TorqueAngleStrategyList[position] == 2)
                    {
                        targetStrategy = fragment.GetString(Resource.String.Target) + "+" + fragment.GetString(Resource.String.Angle);
                        degreesymbol = "";
                    }
                    else if (configurationList[Constants.KEY_ConfigIndex1].Strategy == 1)
                    {
                        targetStrategy = fragment.GetString(Resource.String.Angle) + " - ";
                        degreesymbol = "°";
                    }
                    else if (configurationList[Constants.KEY_ConfigIndex1].Strategy == 0)
                    {
                        targetStrategy = fragment.GetString(Resource.String.Target) + " - ";
                        degreesymbol = " " + CurrentUnit.ToString();

                    }

                    viewHolder.EditConfigImg.SetImageResource(Resource.Drawable.edit);
                    if (configurationList[Constants.KEY_ConfigIndex1].Strategy == 0)
                    {
                        // The stored target is passed to UpdateTorqueParams with Nm as the source
                        // unit and CurrentUnit as the display unit, then rounded to two decimals,
                        // so a converted 12.3456 becomes 12.35.
                        float Target = Util.UpdateTorqueParams(configurationList[Constants.KEY_ConfigIndex1].Target, TorqueUnits.Nm, CurrentUnit);
						// Builds e.g. "1 . " + the Target string + " - " + "12.35" + " Nm".
						viewHolder.TitleText.Text = (1).ToString() + " . " + (targetStrategy + MathF.Round(Target, 2) + degreesymbol);
                    }
                    else
                    {
						// Non-zero strategies show the raw stored target with no conversion, e.g.
						// an angle target of 90 with strategy 1 gives the Angle string, " - ",
						// "90" and "°".
						viewHolder.TitleText.Text = (1).ToString() + " . " + (targetStrategy + configurationList[Constants.KEY_ConfigIndex1].Target + degreesymbol);
                    }


                    // Step counts above 8 are shown lowered by one; the stored configuration keeps
                    // its count.
                    int stepCount = configurationList[Constants.KEY_ConfigIndex1].Cur_Num_Steps;
                    // For example, a stored 9 shows as "8 Steps", while 8 or fewer stay as stored.
                    if (stepCount > 8)
                    {
                        stepCount = stepCount - 1;
                    }
                    viewHolder.StepCountText.Text = stepCount + " Steps";
                    // Runs after the title and step text were set so that, for prevailing-torque
                    // or torque-plus-angle rows, it replaces them: the title keeps only the number
                    // and label, and the step text is cleared.
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.InvariantCultureIgnoreCase) && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0 && HomeToolSettingsFragment.PrevailingStrategyList[position] == 2)
                    {
						viewHolder.TitleText.Text = (1).ToString() + " . " + targetStrategy;
						viewHolder.StepCountText.Text = string.Empty;
                    }
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.InvariantCultureIgnoreCase) && HomeToolSettingsFragment.TorqueAngleStrategyList != null 
                        && HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0 && HomeToolSettingsFragment.TorqueAngleStrategyList[position] == 2)
                    {
						viewHolder.TitleText.Text = (1).ToString() + " . " + targetStrategy;
						viewHolder.StepCountText.Text = string.Empty;
                    }
                    // A configuration with zero programmed steps gets no radio image at all, so it
                    // cannot be activated from this row.
                    if (configurationList[Constants.KEY_ConfigIndex1].Cur_Num_Steps == 0)
                    {
						viewHolder.Radiobutton.Visibility = ViewStates.Gone;
                    }
                    else
                    {
						viewHolder.Radiobutton.Visibility = ViewStates.Visible;
                        // The row is marked selected only when its position equals the tool's
                        // ActiveToolConfiguration; ToolInfo must be set here.
                        if (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration == position)
                        {
							viewHolder.Radiobutton.SetImageResource(Resource.Drawable.radio_button_selected);
                            // Mirrors the drawn state into the shared dictionary entry so the
                            // radio click handler can read isActive.
                            configurationList[Constants.KEY_ConfigIndex1].isActive = true;
                        }
                        else
                        {
							viewHolder.Radiobutton.SetImageResource(Resource.Drawable.radio_button);
                            configurationList[Constants.KEY_ConfigIndex1].isActive = false;
                        }
                    }
                }
                else if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null
                         && (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("100.") || QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("12"))
                         && position > 9)
                {
                    // Same label order as the single-row case, indexed by the row position in both
                    // static strategy lists.
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.InvariantCultureIgnoreCase) && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0 && HomeToolSettingsFragment.PrevailingStrategyList[position] == 2)
                    {
                        targetStrategy = fragment.GetString(Resource.String.PrevailingTorque);
                        degreesymbol = "";
                    }
                    else if (HomeToolSettingsFragment.TorqueAngleStrategyList != null &&
                                  HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0 &&
                                  Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL)
                                  && HomeToolSettingsFragment.TorqueAngleStrategyList[position] == 2)
                    {
                        targetStrategy = fragment.GetString(Resource.String.Target) + "+" + fragment.GetString(Resource.String.Angle);
                        degreesymbol = "";
                    }
                    else if (configurationList[(position * 10+ Constants.KEY_ConfigIndex1+2000)].Strategy == 1)
                    {
                        targetStrategy = fragment.GetString(Resource.String.Angle) + " - ";
                        degreesymbol = "°";
                    }
                    else if (configurationList[(position * 10 + Constants.KEY_ConfigIndex1+ 2000)].Strategy == 0)
                    {
                        targetStrategy = fragment.GetString(Resource.String.Target) + " - ";
                        degreesymbol = " " + CurrentUnit.ToString();

                    }                              
                    // Same display rule as above: a stored 10 shows as "9 Steps".
                    int stepCount = configurationList[(position * 10+ Constants.KEY_ConfigIndex1+ 2000)].Cur_Num_Steps;
                    if (stepCount > 8)
                    {
                        stepCount = stepCount - 1;
                    }

                    viewHolder.StepCountText.Text = stepCount + " Steps";
                    if (configurationList[(position * 10 + Constants.KEY_ConfigIndex1+ 2000)].Strategy == 0)
                    {
                        // Converted from Nm into CurrentUnit and rounded to two decimals, as in
                        // the single-row case.
                        float Target = Util.UpdateTorqueParams(configurationList[(position * 10 + Constants.KEY_ConfigIndex1+ 2000)].Target, TorqueUnits.Nm, CurrentUnit);
                        // Title number is position + 1, so position 10 is shown as "11 . ".
                        viewHolder.TitleText.Text = (position + 1).ToString() + " . " + (targetStrategy + MathF.Round(Target, 2) + degreesymbol);
                    }
                    else
                    {
                        viewHolder.TitleText.Text = (position + 1).ToString() + " . " + (targetStrategy + configurationList[(position * 10 + Constants.KEY_ConfigIndex1+ 2000)].Target + degreesymbol);
                    }
                    // Must follow both the title and step text assignments above, since it
                    // overwrites them for prevailing or torque-plus-angle rows.
                    if(Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.InvariantCultureIgnoreCase) && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0 && HomeToolSettingsFragment.PrevailingStrategyList[position] == 2)
                    {
                        viewHolder.TitleText.Text = (position + 1).ToString() + " . " + targetStrategy;
                        viewHolder.StepCountText.Text = string.Empty;
                    }
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.InvariantCultureIgnoreCase) && HomeToolSettingsFragment.TorqueAngleStrategyList != null 
                        && HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0
                        && HomeToolSettingsFragment.TorqueAngleStrategyList[position] == 2)
                    {
                        viewHolder.TitleText.Text = (position + 1).ToString() + " . " + targetStrategy;
                        viewHolder.StepCountText.Text = string.Empty;
                    }
                    viewHolder.EditConfigImg.SetImageResource(Resource.Drawable.edit);
                    // Radio visibility and the isActive write-back work as in the single-row case,
                    // using the 2000-offset key.
                    if (configurationList[(position * 10 + Constants.KEY_ConfigIndex1+2000)].Cur_Num_Steps == 0)
                    {
						viewHolder.Radiobutton.Visibility = ViewStates.Gone;
                    }
                    else
                    {
						viewHolder.Radiobutton.Visibility = ViewStates.Visible;
                        if (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration == position)
                        {
							viewHolder.Radiobutton.SetImageResource(Resource.Drawable.radio_button_selected);
                            configurationList[(position * 10 + Constants.KEY_ConfigIndex1+2000)].isActive = true;
                        }
                        else
                        {
							viewHolder.Radiobutton.SetImageResource(Resource.Drawable.radio_button);
                            configurationList[(position * 10 + Constants.KEY_ConfigIndex1+2000)].isActive = false;
                        }
                    }
                }
                else
                {
                    // Default case for every other row: the entry key is position*10 +
                    // KEY_ConfigIndex1, so position 3 reads 30 + KEY_ConfigIndex1, and the labels
                    // are chosen in the same order as above.
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.InvariantCultureIgnoreCase) && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0 && HomeToolSettingsFragment.PrevailingStrategyList[position] == 2)
                    {
                        targetStrategy = fragment.GetString(Resource.String.PrevailingTorque);
                        degreesymbol = "";
                    }
                    else if (HomeToolSettingsFragment.TorqueAngleStrategyList != null && 
                             HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0 && 
                             Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL) 
                             && HomeToolSettingsFragment.TorqueAngleStrategyList[position] == 2)
                    {
                        targetStrategy = fragment.GetString(Resource.String.Target) + "+" + fragment.GetString(Resource.String.Angle);
                        degreesymbol = "";
                    }
                    else if (configurationList[(position * 10 + Constants.KEY_ConfigIndex1)].Strategy == 1)
                    {
                        targetStrategy = fragment.GetString(Resource.String.Angle) + " - ";
                        degreesymbol = "°";
                    }
                    else if (configurationList[(position*10 + Constants.KEY_ConfigIndex1)].Strategy == 0)
                    {
                        targetStrategy = fragment.GetString(Resource.String.Target) + " - ";
                        degreesymbol = " " + CurrentUnit.ToString();

                    }

                    // Strategy 0 targets are converted from Nm into CurrentUnit and rounded; all
                    // other strategies print the raw stored target.
                    if (configurationList[(position * 10 + Constants.KEY_ConfigIndex1)].Strategy == 0)
                    {
                        float Target = Util.UpdateTorqueParams(configurationList[(position * 10 + Constants.KEY_ConfigIndex1)].Target, TorqueUnits.Nm, CurrentUnit);
                        viewHolder.TitleText.Text = (position + 1).ToString() + " . " + (targetStrategy + MathF.Round(Target, 2) + degreesymbol);
                    }
                    else
                    {
                        viewHolder.TitleText.Text = (position + 1).ToString() + " . " + (targetStrategy + configurationList[(position * 10 + Constants.KEY_ConfigIndex1)].Target + degreesymbol);
                    }


                    // A stored 12 is shown as "11 Steps"; 8 or fewer are shown unchanged.
                    int stepCount = configurationList[(position * 10 + Constants.KEY_ConfigIndex1)].Cur_Num_Steps;
                    if (stepCount > 8)
                    {
                        stepCount = stepCount - 1;
                    }
                    viewHolder.StepCountText.Text = stepCount + " Steps";
                    // The prevailing and torque-plus-angle overrides run last so they win over the
                    // title and step text set above.
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.InvariantCultureIgnoreCase) && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0 && HomeToolSettingsFragment.PrevailingStrategyList[position] == 2)
                    {
						viewHolder.TitleText.Text = (position + 1).ToString() + " . " + targetStrategy;
						viewHolder.StepCountText.Text = string.Empty;
                    }

                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.InvariantCultureIgnoreCase) && HomeToolSettingsFragment.TorqueAngleStrategyList != null 
                        && HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0 && HomeToolSettingsFragment.TorqueAngleStrategyList[position] == 2)
                    {
						viewHolder.TitleText.Text = (position + 1).ToString() + " . " + targetStrategy;
						viewHolder.StepCountText.Text = string.Empty;
                    }
                    viewHolder.EditConfigImg.SetImageResource(Resource.Drawable.edit);
                    // Zero steps hides the radio; otherwise its image reflects whether this
                    // position is the tool's active configuration.
                    if (configurationList[(position * 10 + Constants.KEY_ConfigIndex1)].Cur_Num_Steps == 0)
                    {
						viewHolder.Radiobutton.Visibility = ViewStates.Gone;
                    }
                    else
                    {
						viewHolder.Radiobutton.Visibility = ViewStates.Visible;
                        if (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration == position)
                        {
							viewHolder.Radiobutton.SetImageResource(Resource.Drawable.radio_button_selected);
                            // Stored on the dictionary entry so the click handler below can read
                            // the row's state.
                            configurationList[(position * 10 + Constants.KEY_ConfigIndex1)].isActive = true;
                        }
                        else
                        {
							viewHolder.Radiobutton.SetImageResource(Resource.Drawable.radio_button);
                            configurationList[(position * 10 + Constants.KEY_ConfigIndex1)].isActive = false;
                        }
                    }

                }
                // Attaching only when no listener exists keeps rebinds from stacking handlers; the
                // lambda captures the position of the first bind, which stays valid because
                // holders are pooled per position.
                if(!viewHolder.Radiobutton.HasOnClickListeners)
                    viewHolder.Radiobutton.Click += (sender, e) =>
                    {
                        // Decides at tap time, with the version read then, whether to use the
                        // 2000-offset key.
                        if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null)
                        {
                            if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("100.") ||
                                QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("12"))
                            {
                                if (position > 9)
                                {
                                    // Whatever isActive holds, the fragment's SetActiveConfig
                                    // receives the row position; the entry is still read first, so
                                    // it must exist at this key.
                                    if (configurationList[position * 10 + Constants.KEY_ConfigIndex1 + 2000].isActive)
                                    {
                                        fragment.SetActiveConfig(position);
                                    }
                                    else
                                    {
                                        fragment.SetActiveConfig(position);
                                    }

                                    // Returning keeps the non-offset lookup below from running for
                                    // offset rows.
                                    return;
                                }
                            }
                        }

                        // Non-offset rows, including the single "N" row, read their entry at
                        // position*10 + KEY_ConfigIndex1 before SetActiveConfig is called with the
                        // position.
                        if(configurationList[position * 10 + Constants.KEY_ConfigIndex1].isActive)
                        {
                            fragment.SetActiveConfig(position);
                        }
                        else
                        {
                            fragment.SetActiveConfig(position);                            
                        }
                    };
                // Attached once per holder for the same reason as the radio handler, capturing the
                // position of the first bind.
                if (!viewHolder.EditConfigImg.HasOnClickListeners)
                    viewHolder.EditConfigImg.Click += (sender, e) =>
                    {
                        if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null)
                        {
                            if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("100.") || QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("12"))
                            {
                                if (position > 9)
                                {
                                    // Offset rows take their configuration from QxToolManager's
                                    // configsData at the 2000-offset key, not from this adapter's
                                    // dictionary.
                                    var configInfo = QxToolManager.GetInstance().configsData[(position * 10 + Constants.KEY_ConfigIndex1+ 2000)];
                                    QxToolManager.GetInstance().UpdateConfig = configInfo;
                                    // Only this offset path sets
                                    // MoreConfigurationsFragment.isDataSent; the non-offset path
                                    // below leaves it unchanged.
                                    MoreConfigurationsFragment.isDataSent = true;
                                    ConfigId = configInfo.Config_ID;
                                    // The step count passed on is the stored Cur_Num_Steps, not
                                    // the reduced number shown in the row.
                                    Constants.StepsProgrammedInConfig1 = configurationList[(position * 10+ Constants.KEY_ConfigIndex1+ 2000)].Cur_Num_Steps;
                                    // The label sent depends on whether this row is active: the
                                    // Config_Ind string for the active one and the Config string
                                    // otherwise, each followed by a space and position + 1.
                                    if (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration == position)
                                    {
                                        HomeToolSettingsFragment.IsActiveConfig = true;
                                        fragment.PassdataToToolSettings(fragment.GetString(Resource.String.Config_Ind) + " " + (position + 1).ToString(),  position);
                                    }
                                    else
                                    {
                                        HomeToolSettingsFragment.IsActiveConfig = false;
                                        fragment.PassdataToToolSettings(fragment.GetString(Resource.String.Config) + " " + (position + 1).ToString(), position);
                                    }
                                    return;
                                }
                            }
                        }
 
                        // When configsData already holds the entry it becomes UpdateConfig and
                        // supplies ConfigId; otherwise the fragment is asked to load that key, and
                        // UpdateConfig and ConfigId keep their previous values.
                        if(QxToolManager.GetInstance().configsData.ContainsKey((position * 10 + Constants.KEY_ConfigIndex1)))
                        {
                            var configInfo = QxToolManager.GetInstance().configsData[(position * 10 + Constants.KEY_ConfigIndex1)];
                            QxToolManager.GetInstance().UpdateConfig = configInfo;
                            ConfigId = configInfo.Config_ID;
                        }
                        else
                        {
                            fragment.UpdatePageData((position * 10 + Constants.KEY_ConfigIndex1));
                        }
                        // Read from this adapter's dictionary even when the configuration itself
                        // came from configsData.
                        Constants.StepsProgrammedInConfig1 = configurationList[(position * 10 + Constants.KEY_ConfigIndex1)].Cur_Num_Steps;
                        // IsActiveConfig is set before PassdataToToolSettings is called, so the
                        // tool settings screen can read it when the label arrives.
                        if (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration == position)
                        {
                            HomeToolSettingsFragment.IsActiveConfig = true;
                            fragment.PassdataToToolSettings(fragment.GetString(Resource.String.Config_Ind) + " " + (position + 1).ToString(),position);
                        }
                        else
                        {
                            HomeToolSettingsFragment.IsActiveConfig = false;
                            fragment.PassdataToToolSettings(fragment.GetString(Resource.String.Config) + " " + (position + 1).ToString(), position);
                        }
                    };
            }
            catch (Exception)
            {

            }

        }

        //Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflated with no parent, so the row's root layout attributes are not resolved
            // against the RecyclerView.
            var itemView = LayoutInflater.From(parent.Context).
                   Inflate(Resource.Layout.RowMoreConfigs, null);
            
            // The holder receives OnClick as its listener; ItemClick subscribers are reached only
            // through that method.
            var vh = new ConfigurationHolder(itemView, OnClick);
            
            return vh;
        }

        // Raise an event when the item-click takes place:
        void OnClick(int position)
        {
            // Raises ItemClick with the row position, and does nothing when no handler is
            // subscribed.
            if (ItemClick != null)
                ItemClick(this, position);

        }
        /// <summary>
        /// Must agree with the key scheme used in binding: each position from 0 to Count - 1 needs
        /// an entry at its derived key.
        /// </summary>
        public override int ItemCount
        {
            get
            {
				// "N" models show one row whatever the dictionary holds, matching the single-row
				// branch of the bind.
				if (modelNumber != null && modelNumber.Equals("N"))
                {
                    return 1;
                }
                return configurationList.Count;
            }
        }
    }

    /// <summary>
    /// Simple holder for a row's title text, step-count text and edit image resource id.
    /// </summary>
    public class ConfigurationListClass
    {

        string title;
        string stepsCount;
        int imageEdit;
        int radioButton;
        /// <summary>
        /// ImageEdit is set through its property, which stores the value in imageEdit.
        /// </summary>
        public ConfigurationListClass(String title, String stepsCount, int imageEdit)
        {
            this.title = title;
            this.stepsCount = stepsCount;
            this.ImageEdit = imageEdit;
        }
        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                title = value;
            }
        }

        public string StepsCount
        {
            get
            {
                return stepsCount;
            }

            set
            {
                stepsCount = value;
            }
        }

        public int ImageEdit
        {
            get
            {
                return imageEdit;
            }

            set
            {
                imageEdit = value;
            }
        }
    }
}
