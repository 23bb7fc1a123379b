/*
 * Feeds a ListView with the steps of a custom tool configuration: one row per
 * CustomConfigurationData, showing the step number, strategy label and target. Rows are reused
 * through a holder stored in the view's Tag. The edit, delete, copy and add icons call the
 * matching ModifyStepsActivity method with the 1-based step number, so the context must be that
 * activity.
 */
using System;
using Android.Content;
using Android.Widget;
using System.Collections.Generic;
using Android.Views;
using MileLia.Utilities;
using MileLia.Droid.ViewController;
using Android.App;
using MileLia.Model;
using MileLia.Droid.Utilities;

namespace MileLia.Droid.Adapters
{
    class ModifyStepsAdapter : BaseAdapter
    {
        List<CustomConfigurationData> customConfigurationData;
        Activity _context;
        ModifyStepsViewHolder holder;

        public ModifyStepsAdapter(Activity context, List<CustomConfigurationData> stepsDataList)
        {
            _context = context;
            customConfigurationData = stepsDataList;
            // The passed list itself is trimmed, not a copy. With more than 8 entries the last one
            // is removed, so 9 steps become 8 and the caller's list loses that step as well.
            if (customConfigurationData.Count > 8)
            {
                customConfigurationData.RemoveAt(customConfigurationData.Count-1);
            }
        }

        public override int Count
        {
            get
            {
                return customConfigurationData.Count;
            }
        }

        /// <summary>
        /// Returns the position itself, converted to a Java object, rather than the step data.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }


        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The first use of a row view inflates it and caches its child views in a holder kept
            // in Tag. A recycled view just reads that holder back.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.modifystepsconfigitem, null);
                holder = new ModifyStepsViewHolder();
                holder.TargetStrategy = convertView.FindViewById<TextView>(Resource.Id.textViewTarget);
                holder.TargetValue = convertView.FindViewById<TextView>(Resource.Id.textViewTargetValue);
                holder.EditStepConfigImg = convertView.FindViewById<ImageView>(Resource.Id.imageViewEditStepConfig);
                holder.DeleteStepConfig = convertView.FindViewById<ImageView>(Resource.Id.imageViewDeleteStepConfig);
                holder.CopyStepConfig = convertView.FindViewById<ImageView>(Resource.Id.imageViewCopyStepConfig);
                holder.AddStepConfig = convertView.FindViewById<ImageView>(Resource.Id.buttonAddStepConfig);
                convertView.Tag = holder;
            }
            else
            {
                holder = (ModifyStepsViewHolder)convertView.Tag;
            }

            holder.TargetStrategy.Text = (position + 1).ToString() + ". " + Util.CurrentToolStrategy(customConfigurationData[position].Strategy);
            string selectedUnit = Utility.GetSelectedTorqueUnits();
            // Strategy 0 is a torque target. It is stored in Nm and shown in the torque unit the
            // user picked; other strategies show the target in degrees.
            if (customConfigurationData[position].Strategy == 0)
            {
                Util.TorqueUnits toolDispUnit = Util.TorqueDispUnits(selectedUnit);
                // The stored target is passed as Nm and converted to the display unit derived from
                // the user's selected torque units.
                holder.TargetValue.Text = Util.UpdateTorqueParams(customConfigurationData[position].Target, Util.TorqueUnits.Nm,
                                          toolDispUnit).ToString();

            }
            else

            {
                // Non-torque steps show the raw target followed by the degree-symbol string, with
                // no unit conversion.
                holder.TargetValue.Text = customConfigurationData[position].Target.ToString() + _context.Resources.GetString(Resource.String.common_DegreeThetha);
            }

            // The label is the 1-based step number, a dot, then the torque or torque-angle string.
            // Position 0 with strategy 0 reads "1." followed by torque_string.
            if (customConfigurationData[position].Strategy == 0)
            {
                holder.TargetStrategy.Text = (position + 1).ToString() + "." + _context.Resources.GetString(Resource.String.torque_string);
            }
            else
            {
                holder.TargetStrategy.Text = (position + 1).ToString() + "." + _context.Resources.GetString(Resource.String.torqueAngle_string);
            }

            // The handlers are attached once per view; they read the position last bound to the
            // view from its holder, so a recycled view calls the activity with its current step.
            holder.position = position;
            // Copied to a local because the holder field is reassigned on every GetView call.
            // Lambdas reading the field would see whichever row was bound last.
            ModifyStepsViewHolder rowHolder = holder;
            // Each icon gets its handler only once per view. Each handler passes position + 1
            // because the activity counts steps from 1.
            if (!holder.DeleteStepConfig.HasOnClickListeners)
                holder.DeleteStepConfig.Click += (sender, e) =>
                {
                    ((ModifyStepsActivity)_context).DeleteStep(rowHolder.position + 1);
                };
            if (!holder.CopyStepConfig.HasOnClickListeners)
                holder.CopyStepConfig.Click += (sender, e) =>
                {
                    ((ModifyStepsActivity)_context).CopyStep(rowHolder.position + 1);
                };
            if (!holder.EditStepConfigImg.HasOnClickListeners)
                holder.EditStepConfigImg.Click += (sender, e) =>
                {
                    ((ModifyStepsActivity)_context).EditToolSteps(rowHolder.position + 1);
                };
            if (!holder.AddStepConfig.HasOnClickListeners)
                holder.AddStepConfig.Click += (sender, e) =>
                {
                    ((ModifyStepsActivity)_context).AddStep(rowHolder.position + 1);
                };

            return convertView;
        }
    }

    //view holder container to reference Ui elements
    public class ModifyStepsViewHolder : Java.Lang.Object
    {
        public TextView TargetStrategy;
        public TextView TargetValue;
        public ImageView EditStepConfigImg;
        public ImageView DeleteStepConfig;
        public ImageView CopyStepConfig;
        public ImageView AddStepConfig;
        /// <summary>
        /// The last position bound to this row; the click handlers read it at tap time.
        /// </summary>
        public int position;
    }
}
