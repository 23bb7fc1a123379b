/*
 * Shows files and folders in a RecyclerView with a checkbox per row for choosing entries. Check
 * changes go to the EventListener, which returns the full list of checked positions. The adapter
 * keeps that list and checks the rows found in it when they are bound. AddDirectoryContents swaps
 * in a new set of entries. Holders are marked not recyclable, so RecyclerView keeps them out of
 * its reuse pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Utilities;

namespace MileLia.Droid.Adapters
{
	public class OfflineConfigSharingAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        Context sContext;
        EventListener listener;
        /// <summary>
        /// Checked positions as last returned by the listener; starts empty.
        /// </summary>
        List<int> checkBoxes;
        bool[] selectedCheckBoxes;
        /// <summary>
        /// The entries shown, in display order; an entry's index in this list is its row position.
        /// </summary>
        IList<System.IO.FileSystemInfo> fileSystemInfos;

        /// <summary>
        /// The fsi argument is never used; only visibleFiles is shown.
        /// </summary>
        public OfflineConfigSharingAdapter(Context context, EventListener listener, IList<System.IO.FileSystemInfo> visibleFiles, IList<System.IO.FileSystemInfo> fsi)
        {
            this.fileSystemInfos = visibleFiles;
            this.sContext = context;
            this.listener = listener;
            checkBoxes = new List<int> { };

        }


        public override int ItemCount
        {
            get
            {
                // Each read allocates a new all-false array sized to the entry count, so the Click
                // handlers can index any bound position.
                selectedCheckBoxes = new bool[fileSystemInfos.Count()];
                return fileSystemInfos.Count();
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = holder as OfflineConfigSharingViewHolder;
            System.IO.FileSystemInfo file = fileSystemInfos.ElementAt(position);
            // Clears any checked-change listener so the checks set during binding fire no
            // checked-change callback.
            item.SelectedCheckBox.SetOnCheckedChangeListener(null);
            // Toggling swaps the drawable between delete_white (checked) and
            // Offline_config_checkbox_unselected (unchecked). It also reports the new state to the
            // listener, whose returned list replaces checkBoxes.
            item.SelectedCheckBox.Click += (c, d) =>
            {
                if (item.SelectedCheckBox.Checked)
                {
                    item.SelectedCheckBox.SetButtonDrawable(Resource.Drawable.delete_white);
                    checkBoxes = listener.Checkedchange(position, true);
                    selectedCheckBoxes[position] = true;
                }
                else
                {
                    item.SelectedCheckBox.SetButtonDrawable(Resource.Drawable.Offline_config_checkbox_unselected);
                    checkBoxes = listener.Checkedchange(position, false);
                    selectedCheckBoxes[position] = false;
                }
            };
            // Checks the row if its position appears in the listener's list; a list holding 0 and
            // 3 checks rows 0 and 3.
            if (checkBoxes.Count > 0)
            {
                for (int i = 0; i < checkBoxes.Count; i++)
                {
                    if (checkBoxes[i] == position)
                        item.SelectedCheckBox.Checked = true;
                }
            }
            string str;
            // Only files report a size, formatted by FileSizeSuffix; folders and null entries show
            // "0.0 KB".
            if (file != null && !Utility.IsDirectory(file))
            {
                var fileInfo = new System.IO.FileInfo(file.FullName);
                var length = fileInfo.Length;
                str = Utility.FileSizeSuffix(length);
            }
            else
            {
                str = "0.0 KB";
            }
            item.position = position;
            if (file != null)
            {
                item.ImgFileView.SetImageResource((Utility.IsDirectory(file))
                       ? Resource.Drawable.folder_icon : Resource.Drawable.file_icon);
                item.TxtFileName.Text = file.Name;
                // Shows the creation date as day, full month name and four-digit year.
                item.TxtFileCreatedDate.Text = file.CreationTime.ToString("dd MMMM yyyy");
            }

            item.TxtFileSize.Text = str;
        }

        public void AddDirectoryContents(IEnumerable<System.IO.FileSystemInfo> directoryContents)
        {
            ArrayAdapter arrayAdapter = new ArrayAdapter(sContext, 1);
            arrayAdapter.Clear();
            // Reuses the passed sequence when it is already an IList; otherwise it copies it into
            // a List, so the sequence is enumerated only once.
            fileSystemInfos = directoryContents as IList<System.IO.FileSystemInfo> ?? directoryContents.ToList();
            if (fileSystemInfos.Any())
            {
                arrayAdapter.AddAll(fileSystemInfos.ToArray());
                arrayAdapter.NotifyDataSetChanged();

            }
            else
            {
                arrayAdapter.NotifyDataSetInvalidated();
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.listview_offline_config_item, null);
            return new OfflineConfigSharingViewHolder(itemView, OnClick);
        }

        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        /// <summary>
        /// Removes the checked-change listener before handing the holder back to the base class.
        /// </summary>
        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            var item = holder as OfflineConfigSharingViewHolder;
            item.SelectedCheckBox.SetOnCheckedChangeListener(null);
            base.OnViewRecycled(holder);
        }

        public class OfflineConfigSharingViewHolder : RecyclerView.ViewHolder
        {
            public ImageView ImgFileView;
            public TextView TxtFileName;
            public TextView TxtFileSize;
            public TextView TxtFileCreatedDate;
            public CheckBox SelectedCheckBox;
            public int position;

            public OfflineConfigSharingViewHolder(View itemView, Action<int> listener) : base(itemView)
            {
                ImgFileView = itemView.FindViewById<ImageView>(Resource.Id.imgFileView);
                TxtFileName = itemView.FindViewById<TextView>(Resource.Id.txtFileName);
                TxtFileSize = itemView.FindViewById<TextView>(Resource.Id.txtFileSize);
                TxtFileCreatedDate = itemView.FindViewById<TextView>(Resource.Id.txtCreatedDate);
                SelectedCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.selectedCheckBox);
                // Marks the holder not recyclable, so RecyclerView keeps it out of the pool it
                // uses for other positions.
                IsRecyclable = false;
            }


        }
        public interface EventListener
        {
            /// <summary>
            /// Takes the row position and its new checked state, and returns every position now
            /// checked. The adapter stores that list as checkBoxes.
            /// </summary>
            List<int> Checkedchange(int position, bool value);
        }
    }
}
