/*
 * Lists audit records from the app database and exports them to a CSV file from the options menu.
 * It also shows an end-of-run (EOR) footer for a short time when the host activity pushes EOR
 * data. OnCreateView finds the views, builds the swipe gesture detector and binds the list
 * adapter. OnStart creates the Handler that later hides the footer. EORData runs on the UI thread:
 * it swaps the normal footer for the EOR footer, fills it through UpdateEORUI, and posts a 4000 ms
 * task that swaps them back. While the EOR footer is visible, touches on the list go to the
 * gesture detector instead of the list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MileLia.Droid.Adapters;
using MileLia.Droid.CustomDialogs;
using Java.Lang;
using Android.Media;
using MileLia.Droid.Utilities;
using MileLia.Model;
using Android.Text.Style;
using static Android.Widget.AdapterView;
using Plugin.FilePicker.Abstractions;
using Android.Graphics;
using Java.IO;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;

namespace MileLia.Droid.ViewController.Fragments
{
    /// <summary>
    /// The host must be a MainActivity, as OnAttach and OnCreateView cast to it. The fragment
    /// listens to alert dialogs, to activity callbacks as the fragment communicator, to swipe
    /// gestures and to raw touches on the list.
    /// </summary>
    public class AuditLogsFragment : Android.Support.V4.App.Fragment, IAlertDialogListener, MainActivity.IFragmentCommunicator, ISwipeGestureListener, View.IOnTouchListener
    {
        /// <summary>
        /// Created in OnStart. EORData uses it to schedule hiding the EOR footer, so EORData relies
        /// on OnStart having run first.
        /// </summary>
        private Handler handler;
        private ListView lstAuditLogs;

        TextView TvBottomNotifications;
        private ListAuditLogsAdapter auditLogsAdapter;
        /// <summary>
        /// Loaded once, in SetListViewAdapter. The CSV export writes this same list, so records
        /// added to the database afterwards appear only once the view is created again.
        /// </summary>
        private List<AuditLog> lstAuditRecords;
        private BaseActivity mActivity;        
        /// <summary>
        /// Fed only from OnTouch, and only while the EOR footer is visible.
        /// </summary>
        private GestureDetector _detector;
        EORModel eorData;

        TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout;
        LinearLayout FooterLayout;
        RelativeLayout EORFooterLayout;
        ImageView ImgTarget, ImgTorqueAdvancedHide, ImgTaAngleAdvancedHide, ImgTaTorqueAdvancedHide, CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage;
        ProgressBar EORGangCountProgressbarImage;
        ImageView EORCloseImage;

        FileManager fileMgr;
        public AuditLogsFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag Android never calls OnCreateOptionsMenu, and the export menu item
            // would not appear.
            HasOptionsMenu = true;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            var activity = (MainActivity)context;
            // Replaces any communicator the activity held before, so activity data callbacks go to
            // this fragment while it is attached.
            activity.fragmentCommunicator = this;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.fragment_auditlogs_layout, null);

            mActivity = (MainActivity)Activity;
            var gestureListener = new SwipeGestureListener(mActivity, this);
            // The SwipeGestureListener is handed this fragment as its ISwipeGestureListener, and
            // the detector passes gestures on to it.
            _detector = new GestureDetector(mActivity, gestureListener);
            lstAuditLogs = view.FindViewById<ListView>(Resource.Id.lstAuditLogs);
            TvBottomNotifications = view.FindViewById<TextView>(Resource.Id.TxtBottomNotifications);
            CycleStatusImage = view.FindViewById<ImageView>(Resource.Id.CycleStatusImage);
            TxtEORTorqueLimit = view.FindViewById<TextView>(Resource.Id.TxtEORTorqueLimit);
            EORTorqueLimitImage = view.FindViewById<ImageView>(Resource.Id.EORTorqueLimitImage);
            EORGangCountProgressbarImage = view.FindViewById<ProgressBar>(Resource.Id.EORGangCountProgressbarImage);
            TxtGangCount = view.FindViewById<TextView>(Resource.Id.TxtGangCount);
            EORCloseImage = view.FindViewById<ImageView>(Resource.Id.EORCloseImg);
            TxtEORAngleLimit = view.FindViewById<TextView>(Resource.Id.TxtEORAngleLimit);
            EORCycleStatusLayout = view.FindViewById<LinearLayout>(Resource.Id.EORCycleStatusLayout);
            FooterLayout = view.FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = view.FindViewById<RelativeLayout>(Resource.Id.EORFooterLayout);
            EORAngleLimitImage = view.FindViewById<ImageView>(Resource.Id.EORAngleLimitImage);
            EORCloseImage.Click += OnEORCloseIconClick;

            // All touches on the list first pass through OnTouch, which decides whether the list
            // still gets them.
            lstAuditLogs.SetOnTouchListener(this);
            fileMgr = new FileManager();
            // mActivity is also assigned above, before the gesture listener and detector are
            // built, so those two lines receive the host activity.
            mActivity = (MainActivity)Activity;
            ///This sets the empty  TextView to be displayed when the list is empty
            lstAuditLogs.EmptyView = view.FindViewById<TextView>(Resource.Id.EmptyListTxt);
            // Must run after the list, its empty view and mActivity are set, because the adapter
            // is built from them.
            SetListViewAdapter();
            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_main_hamburger, menu);
            // Only the first menu item's title is re-created as a SpannableString so an
            // AbsoluteSizeSpan can size all of it at 17 device-independent pixels.
            IMenuItem item = menu.GetItem(0);
            var s = new Android.Text.SpannableString(menu.GetItem(0).ToString());
            s.SetSpan(new AbsoluteSizeSpan(17, true), 0, s.Length(), 0);
            item.SetTitle(s);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Method is responsible for the hamburger menu at the top right corner to get the menus.
        /// </summary>
        /// <param name="item">Item.</param>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_export)
            {
                // If read/write permission is not granted, nothing is exported, yet true is still
                // returned so the menu event counts as handled.
                if (mActivity.CheckReadWritePermissions())
                {
                    ExportAuditLogs();
                }
                return true;
            }
            else
            {
                // Returning false lets the activity or other fragments handle menu items this
                // fragment does not know.
                return false;
            }

        }
        #region Methods and Events

        private void SetListViewAdapter()
        {
            lstAuditRecords = MileLiaApplication.Instance.DbManager.ListAuditRecords();
            // With no records, a message goes to the bottom bar. The adapter is still bound, so
            // the list's empty view is what the user sees.
            if (lstAuditRecords.Count <= 0)
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.txt_no_records_found));
            }
            auditLogsAdapter = new ListAuditLogsAdapter(mActivity, lstAuditRecords);
            lstAuditLogs.Adapter = auditLogsAdapter;
            auditLogsAdapter.NotifyDataSetChanged();
        }

        private void SetBottomBarNotifications(string text)
        {
            TvBottomNotifications.Text = text;
        }

        private void ExportAuditLogs()
        {
            // Exporting an empty list would create a header-only file, so it stops here and shows
            // the no-records message instead.
            if (lstAuditRecords.Count <= 0)
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.txt_no_records_found));
                return;
            }

            // The timestamp has minute resolution, so two exports in the same minute get the same
            // file name.
            var auditRecordFileName = "AuditLogs_" + System.DateTime.Now.ToString("yyyyMMddHHmm") + ".csv";

            var savePath = fileMgr.CreatePathToFile(FileManager.AUDIT_LOGS, auditRecordFileName);

            // Only Java exceptions are caught and logged. The media scan and the success dialog
            // below are skipped after one of them is caught.
            try
            {
                // The using block disposes the writer, closing the file before the media scan and
                // the dialog that follow.
                using (var writer = new CsvFileWriter(savePath))
                {
                    // Seven header columns. Each data row below adds exactly seven values in the
                    // same order, so the columns line up.
                    var headerRow = new CsvRow();
                    headerRow.Add(Resources.GetString(Resource.String.header_auditrecordid));
                    headerRow.Add(Resources.GetString(Resource.String.header_auditrecord_toolid));
                    headerRow.Add(Resources.GetString(Resource.String.header_auditrecord_toolserial));
                    headerRow.Add(Resources.GetString(Resource.String.header_auditrecord_event));
                    headerRow.Add(Resources.GetString(Resource.String.header_auditrecord_user));
                    headerRow.Add(Resources.GetString(Resource.String.header_EOF_LogDateTime));
                    headerRow.Add(Resources.GetString(Resource.String.header_auditrecord_deviceid));
                    writer.WriteRow(headerRow);
                    for (int i = 0; i < lstAuditRecords.Count; i++)
                    {
                        var row = new CsvRow();
                        row.Add(Java.Lang.String.ValueOf(lstAuditRecords[i].RecordId));
                        // Missing tool id, serial and user name are written as a single space, so
                        // the row still has seven values.
                        if (!string.IsNullOrEmpty(lstAuditRecords[i].QxToolId))
                        {
                            row.Add(Java.Lang.String.ValueOf(lstAuditRecords[i].QxToolId));
                        }
                        else
                        {
                            row.Add(" ");
                        }
                        if (!string.IsNullOrEmpty(lstAuditRecords[i].QxToolSerial))
                        {
                            row.Add(lstAuditRecords[i].QxToolSerial);
                        }
                        else
                        {
                            row.Add(" ");
                        }
                        // Event name, log time and device id are written as they are, with no
                        // blank check.
                        row.Add(lstAuditRecords[i].EventName);
                        if (!string.IsNullOrEmpty(lstAuditRecords[i].UserName))
                        {
                            row.Add(lstAuditRecords[i].UserName);
                        }
                        else
                        {
                            row.Add(" ");
                        }
                        row.Add(lstAuditRecords[i].LogDateTime);
                        row.Add(lstAuditRecords[i].DeviceId);
                        writer.WriteRow(row);
                    }
                }
            }
            catch (Java.Lang.Exception ex)
            {
                Android.Util.Log.Debug("Exception", ex.ToString());
                return;
            }
            // Asks the media scanner to index the new file, so it shows up for other apps without
            // a rescan.
            MediaScannerConnection.ScanFile(Application.Context, new string[] { savePath }, null, null);
            // The shown path is built by hand, not from savePath. Slashes become '>' so it reads
            // as a folder trail, for example sdcard>MileLia>AuditLogs>name.csv.
            string displayPath = ("sdcard/MileLia/AuditLogs/" + auditRecordFileName).Replace('/', '>');
            // This fragment is passed as the dialog listener together with EXPORT_SUCCESS. Its
            // OnOk and OnCancel do nothing, so closing the dialog has no further effect.
            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.dialog_success_title), Resources.GetString(Resource.String.dialog_export_auditlogs_success) + displayPath, false, false, true, this, AlertDialogIdentifiers.EXPORT_SUCCESS);

        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
        }

        public void OnCancel()
        {
        }

        #endregion

        public void PassDataToFragment(string responseCode)
        {
            // The caller may be on a background thread, so the update is moved to the UI thread.
            // The text goes to the activity's bottom bar, not to this fragment's
            // TvBottomNotifications.
            mActivity.RunOnUiThread(() => {
                mActivity.SetBottomBarNotifications(responseCode);
            });
        }

        public override void OnStart()
        {
            base.OnStart();
            // Created on the UI thread in OnStart, so the delayed runnables it posts run on the UI
            // thread and may touch views.
            handler = new Handler();
            QxToolManager.GetInstance().PreviousFragment = Constants.KEY_AUDITLOGS_FRAGMENT;
        }

        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }

        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
           
        }
        /// <summary>
        /// Each failed-limit helper hides the arrow, sets the under or over arrow drawable, tints
        /// it and shows it again. The low-limit and high-limit helpers differ only in the tint
        /// colour and the drawable.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_under_arrow);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.ic_over_arrow);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_under_arrow);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.ic_over_arrow);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Marks the whole cycle as missed, with its background and status icon. This is separate
        /// from the torque and angle limit markers.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.background_missed_torque);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_missed);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// A torque value within limits gets white text and no arrow. The angle version below also
        /// resets the status layout background to on-target.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }
        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.ic_on_target);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.background_on_target);
        }
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.background_on_target);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Restores the normal footer at once, without waiting for the delayed hide posted by
        /// EORData.
        /// </summary>
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Max is set before Progress because ProgressBar clamps progress to the current maximum.
        /// Setting them the other way round could cut a new count down to the old total.
        /// </summary>
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            mActivity.RunOnUiThread(() => {
                EORGangCountProgressbarImage.Max = totalGangCount;
                EORGangCountProgressbarImage.Progress = currentGangCount;
            });
        }
        /// <summary>
        /// Peak torque is converted from Nm to the user's selected unit and rounded to 2 decimals.
        /// For example, 12.3456 Nm with Nm selected shows as "12.35" followed by the unit text from
        /// UpdateUnit.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            MileLia.Utilities.Util.TorqueUnits torqueUnit = MileLia.Utilities.Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            float TORQUE = MileLia.Utilities.Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, MileLia.Utilities.Util.TorqueUnits.Nm, torqueUnit);
            TxtEORTorqueLimit.Text = MathF.Round(TORQUE, 2).ToString() + " " + MileLia.Utilities.Util.UpdateUnit(torqueUnit.ToString());


            // The first four branches handle both values out of range at once. The angle low test
            // is strict (<), while the angle high test uses >=, so an angle exactly at the high
            // limit counts as over. The torque tests are strict on both sides. Example: an angle
            // equal to its high limit with torque above the high limit takes the second branch.
            if ((eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim) && (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim))
            {
                SetEORFailedCycle_TorqueLowLimit();
                SetEORFailedCycle_AngleLowLimit();
            }
            else if ((eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim) && (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim))
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if ((eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim) && (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim))
            {
                SetEORFailedCycle_AngleLowLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if ((eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim) && (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim))
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueLowLimit();
            }
            else
            {
                // Reached when at most one value is out of range. Each value is then checked on
                // its own, so an in-range value gets its success styling.
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }

            // The overall missed or on-target status comes only from the fault codes, whatever the
            // limit checks above showed.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }

            // A total of zero leaves the bar hidden, as set at the start of this method, and
            // clears the text. Otherwise, for example, 3 of 5 shows "3/5" with the bar at 3 out of
            // 5.
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount.ToString();
            }
            else
            {
                TxtGangCount.Text = string.Empty;
            }

        }
        private void ValidateEORAngleUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
            }
            else
            {
                SetEORSuccessCycle_AngleLimit();
            }
        }
        private void ValidateEORTorqueUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
            }
            else if (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_TorqueHighLimit();
            }
            else
            {
                SetEORSuccessCycle_TorqueLimit();
            }
        }
        /// <summary>
        /// Returns true only while the EOR footer is visible, which consumes the touch so the list
        /// neither scrolls nor clicks. At other times false leaves the list to handle the touch
        /// normally.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            bool response = false;
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
                response = true;
            }
            return response;
        }

        public void OpenActivity()
        {
            
            // Opens EndOfRunActivity from the host activity.
            Intent EORIntent = new Intent(mActivity, typeof(EndOfRunActivity));
            StartActivity(EORIntent);
        }

        public void EORData(EORModel eorInfo)
        {
            // This body touches views, so it runs on the UI thread whatever thread delivers the
            // data.
            mActivity.RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    // IsShown is false if this view or any of its parents is not visible. The
                    // footers are only swapped when the EOR footer is not already on screen.
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }
                // Posted even when eorInfo is null. Each call posts another 4000 ms task and
                // earlier ones are not cancelled, so the footer can hide sooner than 4 seconds
                // after the latest data.
                handler.PostDelayed(new Java.Lang.Runnable(() => {
                    if(EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }
                }),4000);
            });
        }
    }
}
