/*
 * Lists tool model numbers in a RecyclerView with one radio button per row and keeps a single
 * choice across rows. The chosen row's position is stored under "position" in the private "MyPref"
 * shared preferences. On bind, a row is checked again when its text equals
 * ModelNumberActivity.SelectedModelNumber. Each tap hands the row's model number to
 * ModelNumberActivity.GetModelNumber, so the context passed in must be that activity.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using MileLia.Model;
using MileLia.Droid.ViewController;
using Android.Graphics;
using Android.Content;
using Android.Preferences;
using Android.App;
using Android.Runtime;
using Android.Widget;
using MileLia.Utilities;

namespace MileLia.Droid.Adapters
{
    public class ModelNumberListAdapter : RecyclerView.Adapter
    {
        View convertView;

        public event EventHandler<int> ItemClick;

        /// <summary>
        /// Static, so every instance reads the list from the most recently built adapter.
        /// </summary>
        static List<ToolModelNumber> ModelNumber;
        private Activity _context;
        /// <summary>
        /// The one radio button treated as selected; a tap on another row unchecks it and takes its
        /// place.
        /// </summary>
        private RadioButton mCurrentlyCheckedRB;
        int index;



        public ModelNumberListAdapter(Activity context, List<ToolModelNumber> modelNumber)
        {
            _context = context;
            ModelNumber = modelNumber;
        }

        public ModelNumberListAdapter(View convertView)
        {
            this.convertView = convertView;
        }


        /// <summary>
        /// Each position gets its own view type, so a holder is reused only for its own position.
        /// The position and preferences editor captured by its click handler therefore still match
        /// it.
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
            var item = holder as ModelNumberListViewHolder;
            item.TxtModelNumber.Text = ModelNumber[position].ModelNumber;
            ISharedPreferences sharedPreference = _context.GetSharedPreferences("MyPref", FileCreationMode.Private);
            ISharedPreferencesEditor edit = sharedPreference.Edit();
            // The stored position acts only as a flag here. -1 (nothing stored) skips restoring
            // the check. Any other value lets the row matching SelectedModelNumber be checked and
            // its own position written back.
            var pos = sharedPreference.GetInt("position", -1);
            var modelNumber = ModelNumberActivity.SelectedModelNumber;
            if (pos != -1 && !string.IsNullOrEmpty(modelNumber))
            {
                if (item.TxtModelNumber.Text.Equals(modelNumber))
                {
                    mCurrentlyCheckedRB = item.ImgRadioButton;
                    mCurrentlyCheckedRB.Checked = true;
                    edit.PutInt("position", position);
                    edit.Commit();
                    item.ImgRadioButton.SetBackgroundResource(Resource.Drawable.check_mark);
                }

            }

            // Attached on the first bind only, so repeated binds don't stack handlers on the same
            // button.
            if (!item.ImgRadioButton.HasOnClickListeners)
            {
                item.ImgRadioButton.Click += delegate
                {
                    if (item.ImgRadioButton.Checked)
                    {
                        if (mCurrentlyCheckedRB == null)

                        {
                            mCurrentlyCheckedRB = item.ImgRadioButton;
                            mCurrentlyCheckedRB.Checked = true;
                            edit.PutInt("position", position);
                            edit.Commit();
                            item.ImgRadioButton.SetBackgroundResource(Resource.Drawable.check_mark);
                        }
                        // Switching rows unchecks the old button and gives it the check_mark1
                        // drawable. The tapped button gets check_mark, and its position replaces
                        // the stored one.
                        if (mCurrentlyCheckedRB != item.ImgRadioButton)
                        {
                            mCurrentlyCheckedRB.Checked = false;
                            mCurrentlyCheckedRB.SetBackgroundResource(Resource.Drawable.check_mark1);
                            item.ImgRadioButton.Checked = true;
                            edit.Remove("position");
                            edit.Commit();
                            item.ImgRadioButton.SetBackgroundResource(Resource.Drawable.check_mark);
                            mCurrentlyCheckedRB = item.ImgRadioButton;
                            edit.PutInt("position", position);
                            edit.Commit();
                        }

                    }
                    ((ModelNumberActivity)_context).GetModelNumber(item.TxtModelNumber.Text);
                };
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.listview_modelnumber, null);
            return new ModelNumberListViewHolder(itemView, OnClick);
        }

        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        public override int ItemCount
        {
            get { return ModelNumber.Count; }
        }

        /// <summary>
        /// Holds the radio button and model-number text, looked up once from listview_modelnumber.
        /// </summary>
        public class ModelNumberListViewHolder : RecyclerView.ViewHolder
        {
            public RadioButton ImgRadioButton;
            public TextView TxtModelNumber;
            public int position;

            public ModelNumberListViewHolder(View itemView, Action<int> listener) : base(itemView)
            {
                ImgRadioButton = itemView.FindViewById<RadioButton>(Resource.Id.radioButtonRadioGroup);
                TxtModelNumber = itemView.FindViewById<TextView>(Resource.Id.textViewModelListItem);
            }
        }
    }
}
