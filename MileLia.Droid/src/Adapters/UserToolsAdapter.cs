using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using static MileLia.Model.ToolsDashboard;
using MileLia.Droid.ViewController.Fragments;
using Android.Content;
using Android.Util;

namespace MileLia.Droid.Adapters
{
    public class UserToolsAdapter : RecyclerView.Adapter
    {
        public List<Datum> sList;
        Context sContext;
        private SparseBooleanArray SelectedIds;
        EventListener listener;
        List<int> checkBoxes;

        public event EventHandler<int> ItemClick;

        // Load our list of items and the context that we will be using
        public UserToolsAdapter(Context context, List<Datum> list, EventListener listener, List<int> checkboxes)
        {
            sList = list;
            sContext = context;
            this.listener = listener;
            SelectedIds = new SparseBooleanArray();
            checkBoxes = checkboxes;
        }

        // This property is required when inheriting from RecyclerView.Adapter 
        // it needs to return the number of items that we have to show.
        public override int ItemCount
        {
            // The count reads the shared list directly; callers changing sList must notify the
            // adapter before the next layout.
            get { return sList.Count; }
        }

        // This method gets an item position - this is useful when configuring what to do when this item is selected.
        public override long GetItemId(int position)
        {
            // Ids equal positions, so ids are not stable across deletions and moved items cannot
            // be told apart by id.
            return position;
        }

        // This method is called when a ViewHolder (row) is about to be displayed
        // In this method you should assign/bind any neccesary fields from our data to the UI widgets in our row.
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

            var item = holder as UserToolListViewHolder;

            item.ModelNumber.Text = sList[position].attributes.model_number;
            item.SerialNumber.Text = sList[position].attributes.serial_number;
            // When select-all is set, every bound row is forced checked and reported as checked;
            // rows never bound are never reported. Clearing the flag does not uncheck already
            // bound rows.
            if (MyToolsFragment.selectall)
            {
                item.SelectedCheckBox.Checked = true;
                SelectedIds.Put(position, true);
                listener.Checkedchange(position, true);
            }
            else
            {
                item.SelectedCheckBox.Checked = SelectedIds.Get(position);
                item.SelectedCheckBox.SetButtonDrawable(item.SelectedCheckBox.Checked ? Resource.Drawable.Checkedcheckbox : Resource.Drawable.Uncheckedcheckbox);
            }
            // Handlers are attached once per row and report the position of the row's latest bind.
            item.position = position;
            if (!item.HandlersAttached)
            {
            item.HandlersAttached = true;
            item.SelectedCheckBox.Click += delegate
            {
                if (item.SelectedCheckBox.Checked)
                {
                    item.SelectedCheckBox.SetButtonDrawable(Resource.Drawable.Checkedcheckbox);
                    SelectedIds.Put(item.position, true);
                    listener.Checkedchange(item.position, true);
                }
                else
                {
                    item.SelectedCheckBox.SetButtonDrawable(Resource.Drawable.Uncheckedcheckbox);
                    SelectedIds.Put(item.position, false);
                    listener.Checkedchange(item.position, false);
                }
                    


            };

            // The handler captures the position at bind time, so after rows are removed or
            // inserted without rebinding, the reported position can refer to a different item.
            item.DeleteButton.Click += async delegate
            {
                listener.deletetool(item.position);
            };
            }
            
        }

        // This event gets triggered when the Adapter is about to display a new row/View
        // From here we need to return a new View. For us this is a new instance of our ItemViewHolder.
        // This method also takes in a ViewType (imagine you have 2 completely different rows to display, like an email row and an sms row)
        // this is handy to know what type of View to create.
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Here we are inflating our View based on the XML Layout of the row.
            // To keep our code clean we created an inner class in our view to encapsulate finding the widgets.
            return new UserToolListViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.UserToolRow, null), OnClick);
        }


        /// <summary>
        /// Raises ItemClick with the given position; nothing happens when no handler is attached.
        /// </summary>
        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        // This is our inner ItemViewHolder class. Again it is used to keep our code clean by encapsulating the widgets.
        public class UserToolListViewHolder : RecyclerView.ViewHolder
        {
            public TextView ModelNumber;
            public TextView SerialNumber;
            public CheckBox SelectedCheckBox;
            public Button DeleteButton;
            public int position;
            public bool HandlersAttached;
            
            /// <summary>
            /// The click action passed in is not stored or wired to any view here, so OnClick and
            /// ItemClick are never raised from this holder.
            /// </summary>
            public UserToolListViewHolder(View itemView, Action<int> listener) : base(itemView)
            {
                ModelNumber = itemView.FindViewById<TextView>(Resource.Id.usertoolmodelnumbertextview);
                SerialNumber = itemView.FindViewById<TextView>(Resource.Id.usertoolserialnumbertextview);
                SelectedCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.userSelectedCheckBox);
                DeleteButton = itemView.FindViewById<Button>(Resource.Id.deleteusertoolbutton);
            }

            


        }

        /// <summary>
        /// Implemented by the hosting screen; both calls pass the adapter position captured when
        /// the row was last bound.
        /// </summary>
        public interface EventListener
        {
            void deletetool(int position);
            void Checkedchange(int position, bool value);
        }
    }
}
