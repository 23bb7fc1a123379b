/*
 * Shows the readings of a calibration cycle in a RecyclerView, one row per ToolCalibrationModel in
 * the list handed over by MeasuredCalibrationFragment. What a row shows depends on the item's
 * ToolReading and on two static flags of the fragment, IsdeleteEnabled and isToolOnly, which are
 * read again on every bind. Delete taps go back to the fragment's DeleteRecord with the row
 * position, so the fragment owns the list and its refresh. The list is held by reference, so
 * changes the fragment makes to it appear on the next bind.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using MileLia.Model;
using MileLia.Droid.ViewController.Fragments;
using Android.Widget;

namespace MileLia.Droid.Adapters
{
    class MeasuredCalibrationAdapter : RecyclerView.Adapter
    {
        View convertView;
        Android.Content.Context _context;
        public event EventHandler<int> ItemClick;

        MeasuredCalibrationFragment fragment;
        MeasuredCalibrationAdapterViewHolder holder;
        /// <summary>
        /// Held by reference, not copied. ItemCount and every bind read it directly, so whoever
        /// changes it must notify the adapter afterwards.
        /// </summary>
        List<ToolCalibrationModel> ToolCalibrationList;


        public MeasuredCalibrationAdapter(MeasuredCalibrationFragment fragmentcontext, List<ToolCalibrationModel> toolCalibrationList)
        {
            fragment = fragmentcontext;
            ToolCalibrationList = toolCalibrationList;
        }

        public MeasuredCalibrationAdapter(View convertView)
        {
            this.convertView = convertView;
        }

        /// <summary>
        /// Returning the position as the view type gives each row its own type. RecyclerView then
        /// reuses a holder only for the position it was created for, which keeps it matching the
        /// position captured by its delete handler.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = holder as MeasuredCalibrationAdapterViewHolder;
            // The two branches differ only for real readings. In delete mode the delete icon
            // shows, and in tool-only mode the value stays in the ToolReading view.
            if (MeasuredCalibrationFragment.IsdeleteEnabled)
            {
                // A reading of 0 marks a cycle still waiting for a trigger pull: the prompt and
                // cycle number show, while the reading and delete icon hide. For example, position
                // 2 shows cycle number 3.
                if (ToolCalibrationList[position].ToolReading == 0)
                {
                    item.TvPullTrigger.Visibility = ViewStates.Visible;
                    item.TvPullTrigger.Text = fragment.GetString(Resource.String.PleasePullTrigger);
                    item.ToolReading.Visibility = ViewStates.Gone;
                    item.CycleCount.Visibility = ViewStates.Visible;
                    item.CycleCount.Text = (position + 1).ToString();
                    item.ImgDelete.Visibility = ViewStates.Gone;
                }
                else if (ToolCalibrationList[position].ToolReading == -1)
                {
                    // A reading of -1 marks the cycle-complete row. Its cycle number is Invisible
                    // rather than Gone, so it keeps its space in the layout.
                    item.TvPullTrigger.Visibility = ViewStates.Visible;
                    item.TvPullTrigger.Text = "Cycle Completed";
                    item.ToolReading.Visibility = ViewStates.Gone;
                    item.CycleCount.Visibility = ViewStates.Invisible;
                    item.ImgDelete.Visibility = ViewStates.Gone;
                }
                else
                {
                    item.TvPullTrigger.Visibility = ViewStates.Gone;
                    item.ToolReading.Visibility = ViewStates.Visible;
                    item.CycleCount.Visibility = ViewStates.Visible;
                    item.ImgDelete.Visibility = ViewStates.Visible;
                    if (!MeasuredCalibrationFragment.isToolOnly)
                    {
                        item.MeasuredReading.Visibility = ViewStates.Visible;
                        item.CycleCount.Text = (position + 1).ToString();
                        // Readings use two decimals, so 7.5 shows as 7.50. ETA fills the measured
                        // column.
                        item.ToolReading.Text = ToolCalibrationList[position].ToolReading.ToString("0.00");
                        item.MeasuredReading.Text = ToolCalibrationList[position].ETA.ToString("0.00");

                    }
                    else
                    {
                        item.ToolReading.Visibility = ViewStates.Visible;
                        item.CycleCount.Text = (position + 1).ToString();
                        item.ToolReading.Visibility = ViewStates.Visible;
                        item.ToolReading.Text = ToolCalibrationList[position].ToolReading.ToString("0.00");
                    }
                }
                // The handler is attached on the first bind only, so rebinding the same view
                // doesn't add a second DeleteRecord call per tap.
                if (!item.ImgDelete.HasOnClickListeners)
                {
                    item.ImgDelete.Click += delegate
                    {
                        fragment.DeleteRecord(position);
                    };
                
                }
            }
            else
            {
                if (ToolCalibrationList[position].ToolReading == 0)
                {
                    item.TvPullTrigger.Visibility = ViewStates.Visible;
                    item.TvPullTrigger.Text = fragment.GetString(Resource.String.PleasePullTrigger);
                    item.ToolReading.Visibility = ViewStates.Gone;
                    item.CycleCount.Visibility = ViewStates.Visible;
                    item.CycleCount.Text = (position + 1).ToString();
                    item.ImgDelete.Visibility = ViewStates.Gone;

                }
                else if (ToolCalibrationList[position].ToolReading == -1)
                {
                    item.TvPullTrigger.Visibility = ViewStates.Visible;
                    item.TvPullTrigger.Text = "Cycle Completed";
                    item.ToolReading.Visibility = ViewStates.Gone;
                    item.CycleCount.Visibility = ViewStates.Invisible;
                    item.ImgDelete.Visibility = ViewStates.Gone;
                }
                else
                {
                    item.TvPullTrigger.Visibility = ViewStates.Gone;
                    item.ToolReading.Visibility = ViewStates.Visible;
                    item.CycleCount.Visibility = ViewStates.Visible;
                    item.ImgDelete.Visibility = ViewStates.Gone;
                    if (!MeasuredCalibrationFragment.isToolOnly)
                    {
                        item.MeasuredReading.Visibility = ViewStates.Visible;
                        item.CycleCount.Text = (position + 1).ToString();
                        item.ToolReading.Text = ToolCalibrationList[position].ToolReading.ToString("0.00");
                        item.MeasuredReading.Text = ToolCalibrationList[position].ETA.ToString("0.00");

                    }
                    else
                    {
                        // Outside delete mode in tool-only mode, the tool reading is drawn in the
                        // MeasuredReading view. ToolReading is made Invisible so it keeps its
                        // space.
                        item.ToolReading.Visibility = ViewStates.Invisible;
                        item.CycleCount.Text = (position + 1).ToString();
                        item.MeasuredReading.Visibility = ViewStates.Visible;
                        item.MeasuredReading.Text = ToolCalibrationList[position].ToolReading.ToString("0.00");
                    }
                }
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.calibrationNonOnlineItem, null);

            return new MeasuredCalibrationAdapterViewHolder(itemView, OnClick);
        }

        public override int ItemCount
        {
            get { return ToolCalibrationList.Count; }
        }

        /// <summary>
        /// Raises ItemClick with the position only when something has subscribed; with no
        /// subscribers it does nothing.
        /// </summary>
        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }
    }

    /// <summary>
    /// Holds the row's views, looked up once in the inflated calibrationNonOnlineItem layout, so
    /// binding doesn't search the view tree again.
    /// </summary>
    class MeasuredCalibrationAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView ToolReading;
        public TextView MeasuredReading;
        public TextView TvPullTrigger;
        public ImageView ImgDelete;
        public TextView CycleCount;
        public MeasuredCalibrationAdapterViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            ToolReading = itemView.FindViewById<TextView>(Resource.Id.toolReadingValue);
            MeasuredReading = itemView.FindViewById<TextView>(Resource.Id.measuredReadingValue);
            TvPullTrigger = itemView.FindViewById<TextView>(Resource.Id.TextViewPleasePullTrigger);
            ImgDelete = itemView.FindViewById<ImageView>(Resource.Id.imageViewDeleteCalibration);
            CycleCount = itemView.FindViewById<TextView>(Resource.Id.cycleCount);
        }
    }
}
