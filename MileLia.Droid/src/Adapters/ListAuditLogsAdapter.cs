/*
 * Shows audit log records in a ListView, one row per AuditLog, with event name, trimmed time text,
 * tool ID, user name and serial number. The records are kept in a static field, so building
 * another instance replaces the data every instance reads. GetView reuses recycled rows through
 * the AuditLogsListViewHolder kept in each row's Tag.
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
    public class ListAuditLogsAdapter : BaseAdapter<AuditLog> 
    {
        #region Variables Decalaration
        /// <summary>
        /// Static, so it is shared by every instance of this adapter, and the most recent
        /// constructor call decides the list all of them show.
        /// </summary>
        static List<AuditLog> AuditRecordsList;
        #endregion

        #region Constructor
        public ListAuditLogsAdapter(Context context, List<AuditLog> LstAuditRecords) 
        {
            AuditRecordsList = LstAuditRecords;

        }
        #endregion

        #region Base Methodss
        /// <summary>
        /// The indexer and Count read the shared list directly, so changes made to that list show
        /// up on the next redraw.
        /// </summary>
        public override AuditLog this[int position]
        {
            get { return AuditRecordsList[position]; }
        }
        public override int Count
        {
            get { return AuditRecordsList.Count; }
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            AuditLogsListViewHolder viewHolder;


            // Sub-views are looked up once per new row and cached in its Tag. Recycled rows reuse
            // the holder and only their text is reset.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListAuditLogAdapter, null);
                viewHolder = new AuditLogsListViewHolder();

                viewHolder.TxtEventName = convertView.FindViewById<TextView>(Resource.Id.txtEventName);
                viewHolder.TxtLogDateTime = convertView.FindViewById<TextView>(Resource.Id.txtLogDateTime);
                viewHolder.TxtToolId = convertView.FindViewById<TextView>(Resource.Id.txtToolId);
                viewHolder.TxtUserName = convertView.FindViewById<TextView>(Resource.Id.txtUsername);
                viewHolder.TxtToolSerial = convertView.FindViewById<TextView>(Resource.Id.txtToolSerial);

                convertView.Tag = viewHolder;
            }
            else
            {
                viewHolder = (AuditLogsListViewHolder)convertView.Tag;
            }


            viewHolder.position = position;
            viewHolder.TxtEventName.Text = AuditRecordsList[position].EventName;
            var DateTime = AuditRecordsList[position].LogDateTime;
            // Drops the last three characters of the stored time text. For example, "12:30:45"
            // becomes "12:30". Text shorter than three characters makes Substring throw.
            viewHolder.TxtLogDateTime.Text = DateTime.Substring(0, DateTime.Length - 3);
            viewHolder.TxtToolId.Text = "Tool ID: " + AuditRecordsList[position].QxToolId;
            viewHolder.TxtUserName.Text = AuditRecordsList[position].UserName;
            viewHolder.TxtToolSerial.Text = "Serial No: " + AuditRecordsList[position].QxToolSerial;

            return convertView;
        }

        #endregion
    }

    /// <summary>
    /// Holds the five text views of one audit log row and the index last bound to it. It derives
    /// from Java.Lang.Object so it can be stored in the row's Tag.
    /// </summary>
    public class AuditLogsListViewHolder : Java.Lang.Object
    {
        public TextView TxtEventName;
        public TextView TxtLogDateTime;
        public TextView TxtToolId;
        public TextView TxtUserName;
        public TextView TxtToolSerial;
        public int position;
    }
}
