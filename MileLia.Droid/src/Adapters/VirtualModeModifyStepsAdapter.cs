/*
 * Binds a list of custom configuration steps to list-view rows, one row per step. Each row shows a
 * 1-based step number, a mode label and the step's target value. GetView reuses recycled rows
 * through a view holder stored in the row's Tag. Each row's four image buttons pass a 1-based step
 * number to the owning VirtualModeModifyStepsActivity, which must be the context given to the
 * constructor.
 */
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Android.App;
using MileLia.Utilities;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController;
using MileLia.Model;

namespace MileLia.Droid.Adapters
{
    /// <summary>
    /// Class is used to show the list of steps which we want to modify in virtual mode
    /// </summary>
    [Activity(Label = "VirtualModeModifyStepsAdapter")]
    public class VirtualModeModifyStepsAdapter : BaseAdapter
    {
        /// <summary>
        /// Reference for the gneral configuration data sent to tool
        /// </summary>
        List<CustomConfigurationData> customConfigurationData;

        /// <summary>
        /// Referece for the class which will show the gneral configuration data sent to tool info
        /// </summary>
        Activity _context;
        /// <summary>
        /// Holder of the row most recently bound; it is overwritten on every GetView call and is
        /// only used within that call.
        /// </summary>
        ModifyStepsViewHolder holder;
       
        /// <summary>
        /// Class is used to show the list of steps which we want to modify in virtual mode
        /// </summary>
        public VirtualModeModifyStepsAdapter(Activity context, List<CustomConfigurationData> stepsDataList)
        {
            _context = context;
            // Keeps the caller's List instance rather than a copy, so the trim below also removes
            // the entry from the caller's list.
            customConfigurationData = stepsDataList;            
            // When more than eight steps arrive, one entry is dropped from the end: 9 steps become
            // 8, while 10 would still leave 9.
            if (customConfigurationData.Count > 8)
            {
                customConfigurationData.RemoveAt(customConfigurationData.Count - 1);
            }
           
        }
        /// <summary>
        /// The row count is read from the list on every call, so it follows the list's current
        /// size.
        /// </summary>
        public override int Count
        {
            get
            {
                return customConfigurationData.Count;
            }
        }

        /// <summary>
        /// Returns the position itself, converted to a Java object, not the step data; the step has
        /// to be read from the list by index.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }


        /// <summary>
        /// Item ids are the row positions, so an id changes when steps are inserted or deleted
        /// before it.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A null convertView means there is no recycled row, so a new row is inflated and its
            // child views are looked up once and cached in a holder.
            if (convertView == null)
            {              
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.modify_step_list_item, null);
                holder = new ModifyStepsViewHolder();
                holder.TargetStrategy = convertView.FindViewById<TextView>(Resource.Id.tv_target_startegy);
                holder.TargetValue = convertView.FindViewById<TextView>(Resource.Id.tv_target_value);
                holder.EditStepConfigImg = convertView.FindViewById<ImageView>(Resource.Id.edit);
                holder.DeleteStepConfig = convertView.FindViewById<ImageView>(Resource.Id.deleteConfigStep);
                holder.CopyStepConfig = convertView.FindViewById<ImageView>(Resource.Id.copyConfigStep);
                holder.AddStepConfig = convertView.FindViewById<ImageView>(Resource.Id.addConfigStep);
              
                // Storing the holder in Tag lets later passes over this recycled row skip the
                // FindViewById lookups.
                convertView.Tag = holder;


            }

            else
            {
                
                // Recycled row: its child views come back from the cached holder.
                holder = (ModifyStepsViewHolder)convertView.Tag;
                

            }

            
           
            holder.TargetStrategy.Text = (position+1).ToString()+". "+Util.CurrentToolStrategy(customConfigurationData[position].Strategy);
            string TorqueUnits = Utility.GetSelectedTorqueUnits();
            // Strategy 0 targets are stored in Nm and converted to the user's chosen torque units
            // for display. Other strategies show the stored target with a degree sign.
            if (customConfigurationData[position].Strategy == 0)
            {
                // Maps the saved unit setting to the enum used for the conversion.
                Util.TorqueUnits TorqueDispUnits =  Util.TorqueDispUnits(TorqueUnits);
          
                // Converts the target stored in Nm to the display unit and shows only the number,
                // with no unit suffix.
                holder.TargetValue.Text = Util.UpdateTorqueParams(customConfigurationData[position].Target, Util.TorqueUnits.Nm, TorqueDispUnits).ToString();
               
            }
            else
            {
                holder.TargetValue.Text = customConfigurationData[position].Target.ToString() +_context.Resources.GetString(Resource.String.degree);
            }

         
            // Replaces the label set earlier in this method with the 1-based position and a mode
            // string chosen by strategy, e.g. position 2 with strategy 0 gives "3." followed by
            // the Ets mode text.
            if(customConfigurationData[position].Strategy == 0)
            {
                holder.TargetStrategy.Text = (position+1).ToString()+"."+_context.Resources.GetString(Resource.String.Ets_Mode_msg);
            }
            else
            {
                holder.TargetStrategy.Text = (position + 1).ToString() + "." + _context.Resources.GetString(Resource.String.Angle_Mode_msg);
            }
            // Tags are rewritten on every bind because a recycled row may now show a different
            // position; the click handlers read Tag at click time, so they act on the row's
            // current step.
            holder.DeleteStepConfig.Tag = position;
            holder.CopyStepConfig.Tag = position;
            holder.EditStepConfigImg.Tag = position;
            holder.AddStepConfig.Tag = position;
            // The guard adds each handler only once per row view; without it, every rebind of a
            // recycled row would add another handler and run the action several times per click.
            if (!holder.DeleteStepConfig.HasOnClickListeners)
            {
                // Sends the 1-based step number (Tag + 1, so position 0 is step 1); the cast
                // requires the adapter's context to be a VirtualModeModifyStepsActivity.
                holder.DeleteStepConfig.Click += delegate (object sender, System.EventArgs e)
                {
                    ((VirtualModeModifyStepsActivity)_context).DeleteStep((int)((View)sender).Tag + 1);
                };
            }
            // Same pattern: the copy request gets the 1-based step number of the row's current
            // position.
            if (!holder.CopyStepConfig.HasOnClickListeners)
            {
                holder.CopyStepConfig.Click += delegate (object sender, System.EventArgs e)
                {
                    ((VirtualModeModifyStepsActivity)_context).CopyStep((int)((View)sender).Tag + 1);
                };
            }
            // The edit request likewise gets Tag + 1 read at click time.
            if (!holder.EditStepConfigImg.HasOnClickListeners)
            {
                holder.EditStepConfigImg.Click += delegate (object sender, System.EventArgs e)
                {
                    ((VirtualModeModifyStepsActivity)_context).EditToolSteps((int)((View)sender).Tag + 1);
                };
            }
            // The add request also passes the current row's 1-based step number.
            if (!holder.AddStepConfig.HasOnClickListeners)
            {
                holder.AddStepConfig.Click += delegate (object sender, System.EventArgs e)
                {
                    ((VirtualModeModifyStepsActivity)_context).AddStep((int)((View)sender).Tag + 1);
                };
            }
            return convertView;
        }
    }
}
