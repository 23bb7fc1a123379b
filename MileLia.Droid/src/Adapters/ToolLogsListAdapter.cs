/*
 * Lists files and folders in a ListView backed by ArrayAdapter and tracks the checked rows in a
 * SparseBooleanArray keyed by position. Rows reuse a holder kept in the view's Tag. Each checkbox
 * tap goes through CheckCheckBox, which updates the selection and redraws the list. CheckAll,
 * RemoveCheckBoxSelection and GetSelectedIds let the owner select everything, clear the selection
 * or read it, and AddDirectoryContents replaces the listed entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Utilities;

namespace MileLia.Droid.Adapters
{
    public class ToolLogsListAdapter : ArrayAdapter<FileSystemInfo>
    {
        Context _context;
        /// <summary>
        /// Holds only checked positions; a missing key reads as false.
        /// </summary>
        SparseBooleanArray SelectedIds;
       public int flag = -1;

        public ToolLogsListAdapter(Context context, IList<FileSystemInfo> fsi) :
            base(context, Resource.Layout.listview_offline_config_item, Android.Resource.Id.Text1, fsi)
        {
            _context = context;
            SelectedIds = new SparseBooleanArray();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ToolLogsViewHolder holder;

            FileSystemInfo file = GetItem(position);

            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate (Resource.Layout.listview_offline_config_item, parent, false);
                holder = new ToolLogsViewHolder();

                holder.ImgFileView = convertView.FindViewById<ImageView>(Resource.Id.imgFileView);
                holder.TxtFileName = convertView.FindViewById<TextView>(Resource.Id.txtFileName);
                holder.TxtFileSize = convertView.FindViewById<TextView>(Resource.Id.txtFileSize);
                holder.TxtFileCreatedDate = convertView.FindViewById<TextView>(Resource.Id.txtCreatedDate);
                holder.SelectedCheckBox = convertView.FindViewById<CheckBox>(Resource.Id.selectedCheckBox);

                // Attached once, when the row is inflated. It reads holder.position at tap time,
                // so a recycled row reports the position it currently shows.
                holder.SelectedCheckBox.Click += (c, d) =>
                {
                    if (holder.SelectedCheckBox.Checked) { CheckCheckBox(holder.position, true); }
                    else
                    {
                        CheckCheckBox(holder.position, false);
                    }
                };

                convertView.Tag = holder;
            }
            else
            {
                holder = (ToolLogsViewHolder)convertView.Tag;
            }

            string str;
            // Folders show "0.0 KB"; files show their length formatted by FileSizeSuffix.
            if (!Utility.IsDirectory(file))
            {
                var fileInfo = new FileInfo(file.FullName);
                var length = fileInfo.Length;
                str = Utility.FileSizeSuffix(length);
            }
            else
            {
                str = "0.0 KB";
            }
            holder.position = position;
                holder.ImgFileView.SetImageResource((Utility.IsDirectory(file))
                       ? Resource.Drawable.folder_icon : Resource.Drawable.file_icon);
                holder.TxtFileName.Text = file.Name;
                holder.TxtFileSize.Text = str;
                holder.TxtFileCreatedDate.Text = file.CreationTime.ToString("dd MMMM yyyy");

            // The check state is always set from SelectedIds, so a recycled row never keeps the
            // previous row's check.
            holder.SelectedCheckBox.Checked = SelectedIds.Get(position);

            return convertView;
        }


        /// <summary>
        /// Returns the adapter's own array rather than a copy. After RemoveCheckBoxSelection swaps
        /// in a new array, a reference taken earlier still holds the old selection.
        /// </summary>
        public SparseBooleanArray GetSelectedIds()
        {
            return SelectedIds;
        }

        public void CheckAll()
        {

            // Marks every position from 0 to Count - 1, so 4 entries set keys 0 through 3.
            for (int i = 0; i < Count; i++)
            {
                SelectedIds.Put(i, true);
            }
            NotifyDataSetChanged();
        }

        public void CheckCheckBox(int Position, bool Value)
        {

            // Unchecking deletes the key instead of storing false, so the array only holds checked
            // rows.
            if (Value)
                SelectedIds.Put(Position, Value);
            else
                SelectedIds.Delete(Position);
            NotifyDataSetChanged();
        }

        public void RemoveCheckBoxSelection()
        {
            SelectedIds = new SparseBooleanArray();
            NotifyDataSetChanged();
        }

        public void AddDirectoryContents(IEnumerable<FileSystemInfo> directoryContents)
        {
            // Clears the current entries first. If the new set is empty, it calls
            // NotifyDataSetInvalidated instead of NotifyDataSetChanged.
            Clear();
            IList<FileSystemInfo> fileSystemInfos = directoryContents as IList<FileSystemInfo> ?? directoryContents.ToList();
            if (fileSystemInfos.Any())
            {

                AddAll(fileSystemInfos.ToArray());
                NotifyDataSetChanged();

            }
            else
            {
                NotifyDataSetInvalidated();
            }
        }

    }
    public class ToolLogsViewHolder : Java.Lang.Object
    {
        public ImageView ImgFileView;
        public TextView TxtFileName;
        public TextView TxtFileSize;
        public TextView TxtFileCreatedDate;
        public CheckBox SelectedCheckBox;
        public int position;
    }
}
