/*
 * Binds a list of Clone items to an Android list view by inflating the spelling layout for each
 * row and filling in a title, a description and an image from the item. Row views are reused
 * through a ViewHolder stored in the view's Tag. Inflation and view lookups therefore happen only
 * when the list passes in no recycled view.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using MileLia.Droid.ViewController.Fragments;

namespace MileLia.Droid.Adapters
{
    public class CloneFeaturesAdapter : BaseAdapter<Clone>
    {
        Context context;
        /// <summary>
        /// Held by reference and read directly by Count and the indexer, so a null list makes Count
        /// throw.
        /// </summary>
        private List<Clone> clonelist;


        public CloneFeaturesAdapter(Context context, List<Clone> clonelist)
        {
            this.context = context;
            this.clonelist = clonelist;
        }

        public override Clone this[int position]
        {
            get
            {
                return clonelist[position];
            }
        }

        public override int Count
        {
            get
            {
                return clonelist.Count;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// On a recycled view the holder is read back from Tag. That works only because every row
        /// view comes from this method. The item's Image value is used as a drawable resource id.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            ViewHolder vh;
            var content = clonelist[position];
            if (convertView == null)
            {
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.spelling, null);
                vh = new ViewHolder
                {
                    TxtTitle = view.FindViewById<TextView>(Resource.Id.frag1_txt_folder_name),
                    TxtDescription = view.FindViewById<TextView>(Resource.Id.frag1_txt_folder_description),
                    Img = view.FindViewById<ImageView>(Resource.Id.img_folder_navigation)
                };
                view.Tag = vh;
            }
            else
            {
                vh = (ViewHolder)view.Tag;
            }

            vh.position = position;
            vh.TxtTitle.Text = content.Title;
            vh.TxtDescription.Text = content.Description;
            vh.Img.SetImageResource(content.Image);

            return view;
        }
    }

    /// <summary>
    /// Caches the three row views and the row position. It derives from Java.Lang.Object so that it
    /// can be stored in View.Tag.
    /// </summary>
    public class ViewHolder : Java.Lang.Object
    {
        public TextView TxtTitle;
        public TextView TxtDescription;
        public ImageView Img;
        public int position;
    }
}
