/*
 * Binds a list of MCE firmware entries to RecyclerView rows, each showing a name, a size and
 * either a radio button or a download icon. The constructor used fixes checkStoragePlace, and
 * later branches read it to decide which fragment receives a selected position. Click handlers are
 * attached once per view holder; because holders are recycled, the handlers read the holder's
 * position field, which each bind rewrites, instead of capturing the bind's position. Selection is
 * single-choice across rows through the shared mCurrentlyCheckedRB, and a chosen row's position is
 * passed to the fragment's UploadSelectedFile.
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
    /// <summary>
    /// Lists MCE firmware images. The constructor sets the source (0 for the local fragment, 1 for
    /// the cloud fragment) and only the fragment for that source is assigned.
    /// </summary>
    public class FirmwareDownloadAdapter : RecyclerView.Adapter
    {
        public List<Datum> sList;
        Context sContext;

        EventListener listener;
        List<int> checkBoxes;
        /// <summary>
        /// Null until the first selection; after that it holds the button view checked last, and
        /// the click handler compares against it by reference.
        /// </summary>
        RadioButton mCurrentlyCheckedRB;
        /// <summary>
        /// Raised through OnClick, which is handed to each view holder when it is created.
        /// </summary>
        public event EventHandler<int> ItemClick;
        /// <summary>
        /// Held as passed in, so the download handler's isDownloaded writes land in the caller's
        /// list entries.
        /// </summary>
        List<FirmwareUpdateModel> Filenames;
        MileLia.Droid.ViewController.Fragments.FirmwareDownloadFragment _fragment;
        MileLia.Droid.ViewController.Fragments.CloudMCEFragment _cloudFragment;
        /// <summary>
        /// Set to 0 or 1 by the constructors; each selection call checks it to choose between
        /// _fragment and _cloudFragment.
        /// </summary>
        int checkStoragePlace;


        public FirmwareDownloadAdapter(MileLia.Droid.ViewController.Fragments.FirmwareDownloadFragment fragment, Context context, List<FirmwareUpdateModel> filenames)
        {
            this._fragment = fragment;
            sContext = context;
            Filenames = filenames;
            checkStoragePlace = 0;
        }

        public FirmwareDownloadAdapter(MileLia.Droid.ViewController.Fragments.CloudMCEFragment fragment, Context context, List<FirmwareUpdateModel> filenames)
        {
            this._cloudFragment = fragment;
            sContext = context;
            Filenames = filenames;
            checkStoragePlace = 1;
        }
        /// <summary>
        /// Reading the count throws if the list passed to the constructor was null.
        /// </summary>
        public override int ItemCount { get { return Filenames.Count; } }

        /// <summary>
        /// The id is the position itself, so ids follow list order rather than identifying entries.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Text and visibility are refreshed on every bind, but handlers are added only on a
        /// holder's first bind. Any exception, such as a holder of another type making the cast
        /// yield null, is caught and the row is left as it stands.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            FirmwareDownloadViewHolder firmwareDownloadViewHolder = null;
            try
            {
                firmwareDownloadViewHolder = holder as FirmwareDownloadViewHolder;
                // Size starts as the model's string; a downloaded cloud entry overwrites it below.
                firmwareDownloadViewHolder.FileName.Text = Filenames[position].Filename;
                firmwareDownloadViewHolder.FileSize.Text = Filenames[position].Size;

                if (checkStoragePlace == 1)
                {
                    // Each cloud entry has its own folder, named after its Filename, under
                    // MCEFirmwareCloudPath.
                    string path = System.IO.Path.Combine(new Java.IO.File(Constants.MCEFirmwareCloudPath).AbsolutePath, Filenames[position].Filename);
                    // A cloud image is taken as present when the model says so or when qx_mce.out
                    // exists in its folder under MCEFirmwareCloudPath.
                    if (Filenames[position].isDownloaded || File.Exists(System.IO.Path.Combine(path, "qx_mce.out")))
                    {
                        firmwareDownloadViewHolder.btnradio.Visibility = ViewStates.Visible;
                        // Checking Exists lets an entry marked downloaded but with no file on disk
                        // keep its model size text.
                        FileInfo bootloaderHex = new FileInfo(System.IO.Path.Combine(path, "qx_mce.out"));
                        // Size in whole kilobytes by integer division, for example 2,048 bytes
                        // gives 2.
                        if (bootloaderHex.Exists)
                            firmwareDownloadViewHolder.FileSize.Text = (bootloaderHex.Length / 1024).ToString() + "Kbs";
                        firmwareDownloadViewHolder.FileSize.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        // Hides selection until the image is on the device and shows the download
                        // icon.
                        firmwareDownloadViewHolder.btnradio.Visibility = ViewStates.Invisible;
                        firmwareDownloadViewHolder.imgDownloadImage.Visibility = ViewStates.Visible;
                        firmwareDownloadViewHolder.FileSize.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    // Local entries are always selectable, so the download icon is hidden.
                    firmwareDownloadViewHolder.btnradio.Visibility = ViewStates.Visible;
                    firmwareDownloadViewHolder.imgDownloadImage.Visibility = ViewStates.Invisible;
                }
               

                // Set before the guard so a recycled holder's existing handlers act on the entry
                // it now shows.
                firmwareDownloadViewHolder.position = position;
                // Returning here leaves the try block, so the handler setup below runs once per
                // holder.
                if (firmwareDownloadViewHolder.handlersAttached)
                    return;
                firmwareDownloadViewHolder.handlersAttached = true;

                // Marks the entry downloaded before the await so rows bound meanwhile show it as
                // available.
                firmwareDownloadViewHolder.imgDownloadImage.Click += async(c, d) => 
                {
                    // Read at click time so the entry is the one last bound to this holder.
                    int pos = firmwareDownloadViewHolder.position;
                    firmwareDownloadViewHolder.btnradio.Visibility = ViewStates.Visible;
                    Filenames[pos].isDownloaded = true;
                    await _cloudFragment.DownloadFile(pos);
                };


                // Keeps one radio button checked across all rows; mCurrentlyCheckedRB is the
                // button checked last.
                firmwareDownloadViewHolder.btnradio.Click += (c, d) =>
                {
                    // A click that leaves the button unchecked changes nothing.
                    if (firmwareDownloadViewHolder.btnradio.Checked == true)
                    {
                        // On the first selection this button becomes current and its position is
                        // sent; since mCurrentlyCheckedRB now equals this button, the switch block
                        // below is skipped and the fragment is called only once.
                        if (mCurrentlyCheckedRB == null)
                        {
                            mCurrentlyCheckedRB = firmwareDownloadViewHolder.btnradio;
                            mCurrentlyCheckedRB.Checked = true;
                            if (checkStoragePlace == 0)
                                _fragment.UploadSelectedFile(firmwareDownloadViewHolder.position);
                            else
                                _cloudFragment.UploadSelectedFile(firmwareDownloadViewHolder.position);
                            firmwareDownloadViewHolder.btnradio.SetBackgroundResource(Resource.Drawable.radio_btn);
                        }

                        // Switching rows clears the previous button, then marks this one and sends
                        // its position to the fragment for the current source.
                        if (mCurrentlyCheckedRB != firmwareDownloadViewHolder.btnradio)
                        {
                            mCurrentlyCheckedRB.Checked = false;
                            mCurrentlyCheckedRB.SetBackgroundResource(Resource.Drawable.radio_btn_unselected);
                            firmwareDownloadViewHolder.btnradio.Checked = true;
                            firmwareDownloadViewHolder.btnradio.SetBackgroundResource(Resource.Drawable.radio_btn);
                            // Updated here so the next click on another row compares against this
                            // button.
                            mCurrentlyCheckedRB = firmwareDownloadViewHolder.btnradio;
                            if (checkStoragePlace == 0)
                                _fragment.UploadSelectedFile(firmwareDownloadViewHolder.position);
                            else
                                _cloudFragment.UploadSelectedFile(firmwareDownloadViewHolder.position);
                        }

                    }
                };
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// With a null parent, the root layout parameters of FirmwareDownloadLayout are not applied
        /// when inflating.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new FirmwareDownloadViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FirmwareDownloadLayout, null), OnClick);
        }
        /// <summary>
        /// Passes the position to ItemClick subscribers, or does nothing when there are none.
        /// </summary>
        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        /// <summary>
        /// Holds one row's views; DateTime is not looked up in the constructor, so it stays null.
        /// </summary>
        public class FirmwareDownloadViewHolder : RecyclerView.ViewHolder
        {
            public ImageView imgFileType;
            public TextView FileName;
            public TextView DateTime;
            public TextView FileSize;
            public RadioButton btnradio;
            public ImageView imgDownloadImage;
            /// <summary>
            /// Rewritten on every bind so handlers attached earlier still find the entry currently
            /// shown.
            /// </summary>
            public int position;
            /// <summary>
            /// Once true, OnBindViewHolder adds no further click handlers to this holder's views.
            /// </summary>
            public bool handlersAttached;

            public FirmwareDownloadViewHolder(View itemView, Action<int> listener) : base(itemView)
            {
                // Locate and cache view references:
                imgFileType = itemView.FindViewById<ImageView>(Resource.Id.imageView_file_format_type);
                FileName = itemView.FindViewById<TextView>(Resource.Id.txtFileName);
                imgDownloadImage = itemView.FindViewById<ImageView>(Resource.Id.imgDownload);
                FileSize = itemView.FindViewById<TextView>(Resource.Id.txtFileSize);
                btnradio = itemView.FindViewById<RadioButton>(Resource.Id.radio_button);

            }
        }
        /// <summary>
        /// Declares two callbacks keyed by row position, matching the type of the listener field.
        /// </summary>
        public interface EventListener
        {
            void deletetool(int position);
            void Checkedchange(int position, bool value);
        }
    }
}
