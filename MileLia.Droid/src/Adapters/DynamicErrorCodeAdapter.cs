/*
 * Supplies rows of error codes to a list view, showing each Datum's code and description in two
 * text views of the ErrorCodeListItem layout. The list is public and read on every call, so
 * replacing or changing it shows up on the next redraw. Row views are recycled through a nested
 * holder kept in the view's Tag.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using MileLia.Model;
using static MileLia.Model.DynamicErrorCodesModel;

namespace MileLia.Droid.Adapters
{
    public class DynamicErrorCodeAdapter : BaseAdapter<Datum>
    {
        private Context sContext;
        public List<Datum> sList;

        public DynamicErrorCodeAdapter(Context context, List<Datum> list)
        {
            sList = list;
            sContext = context;
        }

        public override Datum this[int position]
        {
            get
            {
                return sList[position];
            }
        }
        /// <summary>
        /// A null list gives zero rows here, but the indexer still indexes sList directly.
        /// </summary>
        public override int Count
        {
            get
            {
                if (sList != null)
                {
                    return sList.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Any other failure is swallowed and the row keeps
            // whatever text it had.
            try
            {
                DynamicErrorCodesListViewHolder vh;
                if (convertView == null)
                {
                    convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ErrorCodeListItem, null);
                    vh = new DynamicErrorCodesListViewHolder()
                    {
                        TxtErrorCode = convertView.FindViewById<TextView>(Resource.Id.error_code),
                        TxtErrorDesc = convertView.FindViewById<TextView>(Resource.Id.error_code_msg)
                    };
                    convertView.Tag = vh;
                }
                else
                {
                    vh = (DynamicErrorCodesListViewHolder)convertView.Tag;
                }

                vh.position = position;
                // An item with no attributes, or with null fields, shows empty text instead of
                // failing, because both lookups use ?. and ??.
                vh.TxtErrorCode.Text = sList[position].attributes?.error_code ?? string.Empty;
                vh.TxtErrorDesc.Text = sList[position].attributes?.code_description ?? string.Empty;
            }
            catch (Exception)
            {
            }
            // If inflation itself throws, convertView is returned as it was passed in, which can
            // be null.
            return convertView;
        }

        /// <summary>
        /// Its Java.Lang.Object base lets the holder be stored in View.Tag.
        /// </summary>
        public class DynamicErrorCodesListViewHolder : Java.Lang.Object
        {
            public TextView TxtErrorCode;
            public TextView TxtErrorDesc;
            public int position;
        }
    }
}
