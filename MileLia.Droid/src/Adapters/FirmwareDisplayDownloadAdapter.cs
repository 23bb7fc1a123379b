/*
 * Shows firmware files in a RecyclerView, each row with a name, a size, a radio button and, in
 * cloud mode, a download image. The constructor used decides the mode. The
 * FirmwareDisplayDownloadFragment constructor sets checkStoragePlace to 0 and the
 * CloudDisplayFragment constructor sets it to 1, and the click handlers call back into whichever
 * fragment was passed. OnBindViewHolder fills a row and attaches its click handlers once per
 * holder. Those handlers read the holder's position field, which each later bind updates.
 * Selection is single-choice and is kept in mCurrentlyCheckedRB and mCheckedPosition.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using MileLia.Droid.Utilities;
using MileLia.Model;
using static MileLia.Model.ToolsDashboard;
using System;
using System.Collections.Generic;
using System.IO;
using static Android.App.DownloadManager;

namespace MileLia.Droid.Adapters
{
    public class FirmwareDisplayDownloadAdapter : RecyclerView.Adapter
    {
        public List<Datum> sList;
        Context sContext;
        /// <summary>
        /// Scratch FileInfo, reassigned on each cloud-mode bind to the hex file whose size is
        /// shown.
        /// </summary>
        FileInfo filetag;

        EventListener listener;
        List<int> checkBoxes;
        public static bool isFileExists = false;
        RadioButton mCurrentlyCheckedRB;
        /// <summary>
        /// Position of the selected row, or -1 when none is selected. Each bind compares it with
        /// the row's position.
        /// </summary>
        int mCheckedPosition = -1;
        public event EventHandler<int> ItemClick;
        /// <summary>
        /// 0 for the local firmware fragment and 1 for the cloud fragment. Only the constructors
        /// set it.
        /// </summary>
        int checkStoragePlace;
        List<FirmwareUpdateModel> Filenames;
        MileLia.Droid.ViewController.Fragments.FirmwareDisplayDownloadFragment _fragment;
        MileLia.Droid.ViewController.Fragments.CloudDisplayFragment _cloudFragment;


        public FirmwareDisplayDownloadAdapter(MileLia.Droid.ViewController.Fragments.FirmwareDisplayDownloadFragment fragment, Context context, List<FirmwareUpdateModel> filenames)
        {
            this._fragment = fragment;
            sContext = context;
            Filenames = filenames;
            checkStoragePlace = 0;
        }

        public FirmwareDisplayDownloadAdapter(MileLia.Droid.ViewController.Fragments.CloudDisplayFragment fragment, Context context, List<FirmwareUpdateModel> filenames)
        {
            this._cloudFragment = fragment;
            sContext = context;
            Filenames = filenames;
            checkStoragePlace = 1;
        }

        public override int ItemCount { get { return Filenames.Count; } }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            FirmwareDisplayDownloadViewHolder firmwareDownloadViewHolder = null;
            try
            {
                firmwareDownloadViewHolder = holder as FirmwareDisplayDownloadViewHolder;
                firmwareDownloadViewHolder.position = position;
                // Checked state and background both come from mCheckedPosition, so a recycled
                // holder shows the selection of its new position, not its old one.
                firmwareDownloadViewHolder.btnradio.Checked = position == mCheckedPosition;
                firmwareDownloadViewHolder.btnradio.SetBackgroundResource(position == mCheckedPosition ? Resource.Drawable.radio_btn : Resource.Drawable.radio_btn_unselected);
                firmwareDownloadViewHolder.FileName.Text = Filenames[position].Filename;
                // The size text comes from the model. In cloud mode it may be replaced below by
                // the size of the file on disk.
                firmwareDownloadViewHolder.FileSize.Text = Filenames[position].Size;

                firmwareDownloadViewHolder.btnradio.Visibility = ViewStates.Visible;

                if (checkStoragePlace == 1)
                {
                    // Each cloud entry is a folder named after its Filename, under the cloud
                    // firmware path.
                    string path = System.IO.Path.Combine(new Java.IO.File(Constants.DisplayFirmwareCloudPath).AbsolutePath, Filenames[position].Filename);
                    // A row counts as available if the model marks it downloaded or any of the
                    // four known hex files exists in its folder.
                    if (Filenames[position].isDownloaded || (System.IO.File.Exists(System.IO.Path.Combine(path, "qx_irdisplay.hex"))) ||
                         System.IO.File.Exists(System.IO.Path.Combine(path, "qx_display.hex")) ||
                         System.IO.File.Exists(System.IO.Path.Combine(path, "bootloader.hex")) || System.IO.File.Exists(System.IO.Path.Combine(path, "temp.hex")))
                    {
                        firmwareDownloadViewHolder.btnradio.Visibility = ViewStates.Visible;
                        // The entry name picks which hex file's size to show, compared ignoring
                        // case. Any name other than the three checked here falls back to
                        // qx_irdisplay.hex.
                        if (Filenames[position].Filename.Equals("bootloader", StringComparison.CurrentCultureIgnoreCase))
                        {
                            filetag = new FileInfo(System.IO.Path.Combine(path, "bootloader.hex"));
                        }
                        else if (Filenames[position].Filename.Equals("temp", StringComparison.CurrentCultureIgnoreCase))
                        {
                            filetag = new FileInfo(System.IO.Path.Combine(path, "temp.hex"));
                        }
                        else if (Filenames[position].Filename.Equals("Display 2.1.1.0", StringComparison.CurrentCultureIgnoreCase))
                        {
                            filetag = new FileInfo(System.IO.Path.Combine(path, "qx_display.hex"));
                        }
                        else
                        {
                            filetag = new FileInfo(System.IO.Path.Combine(path, "qx_irdisplay.hex"));
                        }
                        // Size in whole kilobytes by integer division. For example, a 5000-byte
                        // file gives 5000 / 1024 = 4 and shows "4Kbs". If the file is missing, the
                        // model's size text stays.
                        if (filetag.Exists)
                            firmwareDownloadViewHolder.FileSize.Text = (filetag.Length / 1024).ToString() + "Kbs";
                        firmwareDownloadViewHolder.FileSize.Visibility = ViewStates.Visible;

                    }
                    else
                    {

                        // Not on disk yet: the radio is hidden but still takes up its space, and
                        // the download image is shown in its place.
                        firmwareDownloadViewHolder.btnradio.Visibility = ViewStates.Invisible;
                        firmwareDownloadViewHolder.imgDownloadImage.Visibility = ViewStates.Visible;
                        firmwareDownloadViewHolder.FileSize.Visibility = ViewStates.Visible;

                    }

                }
                else
                {
                    // Local mode: the radio is always usable and the download image stays hidden.
                    firmwareDownloadViewHolder.btnradio.Visibility = ViewStates.Visible;
                    firmwareDownloadViewHolder.imgDownloadImage.Visibility = ViewStates.Invisible;

                }
               // Handlers are added only the first time a holder is bound. Without this flag, each
               // rebind of a recycled holder would add another handler, and one click would fire
               // several times.
               if (!firmwareDownloadViewHolder.handlersAttached)
               {
               firmwareDownloadViewHolder.handlersAttached = true;
               // Shows the radio, marks the model entry downloaded so later binds keep it
               // available, then awaits the cloud fragment's download for the holder's current
               // position.
               firmwareDownloadViewHolder.imgDownloadImage.Click += async (c, d) =>
                {
                    firmwareDownloadViewHolder.btnradio.Visibility = ViewStates.Visible;
                    Filenames[firmwareDownloadViewHolder.position].isDownloaded = true;
                    await _cloudFragment.DownloadFile(firmwareDownloadViewHolder.position);
                }; 
                

                firmwareDownloadViewHolder.btnradio.Click += (c, d) =>
                {
                    // Acts only when the click has left the button checked.
                    if (firmwareDownloadViewHolder.btnradio.Checked == true)
                    {
                        // First selection ever: the matching fragment is told the chosen position,
                        // and this button and position are recorded as selected.
                        if (mCurrentlyCheckedRB == null)
                        {
                            if (checkStoragePlace == 1)
                            {
                                firmwareDownloadViewHolder.btnradio.Visibility = ViewStates.Visible;

                                _cloudFragment.UploadSelectedFile(firmwareDownloadViewHolder.position);
                            }
                            else
                            {
                                firmwareDownloadViewHolder.btnradio.Visibility = ViewStates.Visible;
                                firmwareDownloadViewHolder.imgDownloadImage.Visibility = ViewStates.Invisible;
                                _fragment.UploadSelectedFile(firmwareDownloadViewHolder.position);
                            }
                            mCurrentlyCheckedRB = firmwareDownloadViewHolder.btnradio;
                            mCheckedPosition = firmwareDownloadViewHolder.position;
                            mCurrentlyCheckedRB.Checked = true;
                            
                            firmwareDownloadViewHolder.btnradio.SetBackgroundResource(Resource.Drawable.radio_btn);
                        }


                        // Runs only when the selection changes. Right after a first selection
                        // mCheckedPosition already equals this position, so this block is skipped
                        // then. Otherwise the previous button is unchecked and reset, the fragment
                        // is notified and this row becomes the selection.
                        if (mCheckedPosition != firmwareDownloadViewHolder.position)
                        {
                            mCurrentlyCheckedRB.Checked = false;
                            mCurrentlyCheckedRB.SetBackgroundResource(Resource.Drawable.radio_btn_unselected);
                            firmwareDownloadViewHolder.btnradio.Checked = true;
                            if (checkStoragePlace == 1)
                                _cloudFragment.UploadSelectedFile(firmwareDownloadViewHolder.position);
                            else
                                _fragment.UploadSelectedFile(firmwareDownloadViewHolder.position);
                            firmwareDownloadViewHolder.btnradio.SetBackgroundResource(Resource.Drawable.radio_btn);
                            mCurrentlyCheckedRB = firmwareDownloadViewHolder.btnradio;
                            mCheckedPosition = firmwareDownloadViewHolder.position;
                        }

                    }
                };


                }
            }
            catch (Exception e)
            {

            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflated without a parent view. The holder's constructor looks up and caches the
            // row's sub-views once.
            return new FirmwareDisplayDownloadViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FirmwareDownloadLayout, null), OnClick);
        }
        void OnClick(int position)
        {
            // ItemClick is raised with the position only when a subscriber exists.
            if (ItemClick != null)
                ItemClick(this, position);
        }

        /// <summary>
        /// Caches the row's views, the position from the most recent bind and whether click
        /// handlers have been attached.
        /// </summary>
        public class FirmwareDisplayDownloadViewHolder : RecyclerView.ViewHolder
        {
            public ImageView imgFileType;
            public TextView FileName;
            public TextView DateTime;
            public TextView FileSize;
            public RadioButton btnradio;
            public int position;
            /// <summary>
            /// Set to true once OnBindViewHolder has added click handlers to this holder's views.
            /// This keeps those handlers from being added again.
            /// </summary>
            public bool handlersAttached;
            public ImageView imgDownloadImage;

            public FirmwareDisplayDownloadViewHolder(View itemView, Action<int> listener) : base(itemView)
            {
                // Locate and cache view references:
                imgFileType = itemView.FindViewById<ImageView>(Resource.Id.imageView_file_format_type);
                FileName = itemView.FindViewById<TextView>(Resource.Id.txtFileName);
                imgDownloadImage = itemView.FindViewById<ImageView>(Resource.Id.imgDownload);
                FileSize = itemView.FindViewById<TextView>(Resource.Id.txtFileSize);
                btnradio = itemView.FindViewById<RadioButton>(Resource.Id.radio_button);

            }
        }
        public interface EventListener
        {
            void deletetool(int position);
            void Checkedchange(int position, bool value);
        }
    }
}
