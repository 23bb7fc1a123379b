/*
 * Binds a list of files and folders to rows of the FileSystemView layout and tracks one selected
 * row. GetView reuses a recycled row through the FileViewHolder kept in its Tag, then sets the
 * row's icon, name, size, creation date and radio image. UpdateSelectedFileView stores the chosen
 * index in flag and asks the list to redraw, so every visible row checks again whether it matches
 * flag. AddDirectoryContents replaces every item in one step.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Android.Widget;
using Android.Runtime;
using MileLia.Droid.Utilities;
using Android.Views;

namespace MileLia.Droid.Adapters
{
    public class FilesListAdapter : ArrayAdapter<FileSystemInfo>
    {
        /// <summary>
        /// Index of the selected row. -1 matches no position, so at first every row shows the
        /// unselected radio image.
        /// </summary>
        public int flag = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:MileLia.Droid.Adapters.FilesListAdapter"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="fsi">File system info.</param>
        public FilesListAdapter(Android.Content.Context context, IList<FileSystemInfo> fsi) :
            base(context, Resource.Layout.FileSystemView, Android.Resource.Id.Text1, fsi)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            FileViewHolder vh;
            var item = GetItem(position);
            // A new row is inflated with attachToRoot false because the list attaches it itself.
            // Its sub-views are looked up once here and the holder is kept in Tag for later binds.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FileSystemView, parent, false);
                vh = new FileViewHolder();

                vh.ImgFileView = convertView.FindViewById<ImageView>(Resource.Id.imgFileView);
                vh.TxtFileName = convertView.FindViewById<TextView>(Resource.Id.txtFileListingItem);
                vh.TxtFileSize = convertView.FindViewById<TextView>(Resource.Id.txtFileSize);
                vh.TxtFileCreatedDate = convertView.FindViewById<TextView>(Resource.Id.txtFileCreatedTime);
                vh.ImgSelectedFileView = convertView.FindViewById<ImageView>(Resource.Id.imgSelectedFileView);

                convertView.Tag = vh;
            }
            else
            {
                vh = (FileViewHolder)convertView.Tag;
            }

            string fileSize;
            // Folders skip the FileInfo lookup and show fixed size text. Files read their byte
            // length and format it through Utility.FileSizeSuffix.
            if (!Utility.IsDirectory(item))
            {
                var fi = new FileInfo(item.FullName);
                fileSize = Utility.FileSizeSuffix(fi.Length);
            }
            else
            {
                fileSize = "0.0 KB";
            }
            vh.position = position;
            vh.ImgFileView.SetImageResource(Utility.IsDirectory(item) ?  Resource.Drawable.ic_folder2 : Resource.Drawable.doc);
            vh.TxtFileName.Text = item.Name;
            vh.TxtFileSize.Text = fileSize;
            // Shown as day number, full month name and four-digit year, using the current
            // culture's month names.
            vh.TxtFileCreatedDate.Text = item.CreationTime.ToString("dd MMMM yyyy");

            // Both branches set the image, so a recycled row never keeps the selection state of
            // the item it showed before.
            if (position == flag)
                vh.ImgSelectedFileView.SetImageResource(Resource.Drawable.radio_btn);
            else
                vh.ImgSelectedFileView.SetImageResource(Resource.Drawable.radio_btn_unselected);


            return convertView;
        }

        /// <summary>
        /// Updates the selected file view.
        /// </summary>
        public void UpdateSelectedFileView(int position)
        {
            // The whole list is redrawn, not just the new row, because the previously selected row
            // must also switch back to the unselected image.
            flag = position;

            NotifyDataSetChanged();

        }

        /// <summary>
        /// Adds the directory contents.
        /// </summary>
        /// <param name="directoryContents">Directory contents.</param>
        public void AddDirectoryContents(IEnumerable<FileSystemInfo> directoryContents)
        {
            Clear();
            // Reuses the sequence when it is already a list, so Any and ToArray don't enumerate a
            // lazy sequence twice.
            var directoryList = directoryContents as IList<FileSystemInfo> ?? directoryContents.ToList();
            if (directoryList.Any())
            {
                AddAll(directoryList.ToArray());
                NotifyDataSetChanged();
            }
            else
            {
                // With no entries the adapter stays empty after Clear, and observers are told the
                // data is invalid rather than changed.
                NotifyDataSetInvalidated();
            }
        }
    }
}
