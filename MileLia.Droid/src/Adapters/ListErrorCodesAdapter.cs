/*
 * Lists error codes with their descriptions in a ListView. The constructor stores the records in a
 * static list, and the indexer and Count read from it. Each row's two text views are cached in an
 * ErrorCodesListViewHolder kept in the row's Tag, so recycled rows skip the view lookups.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content.Res;
using Android.Views;
using Android.Widget;
using Android.Bluetooth;
using MileLia.Model;
using Newtonsoft.Json;

namespace MileLia.Droid.Adapters
{
    /// <summary>
    /// No access modifier, so the class is visible only inside its own assembly.
    /// </summary>
    class ListErrorCodesAdapter : BaseAdapter<ErrorCodes>
    {
        #region Variables Decalaration
        /// <summary>
        /// Static, so it is shared across instances, and each new adapter replaces the list every
        /// existing one reads.
        /// </summary>
        static List<ErrorCodes> ErrorCodesRecordsList;
        #endregion

        #region Constructor
        public ListErrorCodesAdapter(Context context, List<ErrorCodes> LstErrorRecords)
        {
            ErrorCodesRecordsList = LstErrorRecords;
        }
        #endregion

        #region Base Methodss
        public override ErrorCodes this[int position]
        {
            get { return ErrorCodesRecordsList[position]; }
        }
        public override int Count
        {
            get { return ErrorCodesRecordsList.Count; }
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ErrorCodesListViewHolder viewHolder;


            if (convertView == null)
            {
                // Inflated without a parent view. The holder's two text views are looked up only
                // once, when the row is first created.
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListErrorCodesAdapter, null);
                viewHolder = new ErrorCodesListViewHolder();

                viewHolder.TxtErrorCode = convertView.FindViewById<TextView>(Resource.Id.txtErrorcode);
                viewHolder.TxtErrorDesc = convertView.FindViewById<TextView>(Resource.Id.txtErrorDesc);
               

                convertView.Tag = viewHolder;
            }
            else
            {
                viewHolder = (ErrorCodesListViewHolder)convertView.Tag;
            }


            // Both text views are rewritten on every bind, so a recycled row never shows a
            // previous entry's code or description.
            viewHolder.position = position;
            viewHolder.TxtErrorCode.Text = ErrorCodesRecordsList[position].ErrorId;
            viewHolder.TxtErrorDesc.Text = ErrorCodesRecordsList[position].ErrorDesc;

            return convertView;
        }

        #endregion
    }

    /// <summary>
    /// Holds one row's code and description views and its last bound index. It derives from
    /// Java.Lang.Object so it can be stored in a view's Tag.
    /// </summary>
    public class ErrorCodesListViewHolder : Java.Lang.Object
    {
        public TextView TxtErrorCode;
        public TextView TxtErrorDesc;
        
        public int position;
    }
}
