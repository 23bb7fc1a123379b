/*
 * Holds the views of one file-listing row. It derives from Java.Lang.Object so FilesListAdapter
 * can store it in the row's Tag and refill the row without looking the views up again.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using MileLia.Droid.Utilities;
using MileLia.Model;
using Android.Graphics;
using Android.Support.V4.Content;

namespace MileLia.Droid.Adapters
{
    public class FileViewHolder : Java.Lang.Object
    {
        public ImageView ImgFileView;
        public TextView TxtFileName;
        public TextView TxtFileSize;
        public TextView TxtFileCreatedDate;
        public ImageView ImgSelectedFileView;
        /// <summary>
        /// Index of the item last bound to this row. It is overwritten on every bind.
        /// </summary>
        public int position;
    }
}
