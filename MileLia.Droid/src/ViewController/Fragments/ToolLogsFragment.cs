/*
 * A fragment that lists cycle log files from the tool log directory, lets the user select, save or
 * share them through the options menu, and shows a temporary end-of-run footer. The list is
 * rebuilt by UpdateView, which creates a fresh adapter and fills it through ListFiles; this
 * happens when the view is created and again on every start. The host activity pushes tool data in
 * through the communicator interface that OnAttach registers. EORData shows the end-of-run footer,
 * colors the torque and angle values against their limits through UpdateEORUI, and schedules the
 * footer to hide again. While that footer is visible, touches on the fragment's root view go to a
 * gesture detector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.NetworkInformation;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Utilities;
using Android.Support.V4.Content;
using Java.Interop;

namespace MileLia.Droid.ViewController.Fragments
{
    /// <summary>
    /// The host activity must be a MainActivity, because OnAttach and OnCreateView both cast to it.
    /// </summary>
    public class ToolLogsFragment : Android.Support.V4.App.Fragment, MainActivity.IFragmentCommunicator, ISwipeGestureListener, View.IOnTouchListener
    {
        /// <summary>
        /// Created in OnStart. The delayed footer hide in EORData posts through it, so EORData
        /// needs OnStart to have run first.
        /// </summary>
        Handler handler;
        private TextView TvBottomNotifications;
        private ListView LstFiles;
        private GestureDetector _detector;
        private static readonly string TAG = typeof(ToolLogsFragment).FullName;
        /// <summary>
        /// Replaced with a new, empty adapter on every UpdateView call. The list therefore starts
        /// from scratch each time and does not pick up duplicate entries.
        /// </summary>
        private ToolLogsListAdapter CycleLogsListAdapter = null;
        private View view;
        BaseActivity mActivity = null;
        /// <summary>
        /// The directory that was listed last. The error log in ListFiles prefers its full name
        /// over the raw path.
        /// </summary>
        DirectoryInfo Dir;
        EORModel eorData;
        TextView TxtEORTorqueLimit;
        TextView TxtGangCount;
        TextView TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout;
        LinearLayout FooterLayout;
        RelativeLayout EORFooterLayout;
        ImageView CycleStatusImage;
        ImageView EORTorqueLimitImage;
        ImageView EORAngleLimitImage;
        ProgressBar EORGangCountProgressbarImage;
        ImageView EORCloseImage;

        public ToolLogsFragment()
        {
            // With a retained instance, the fragment's fields survive configuration changes, but
            // OnCreateView still runs again and rebinds every view field.
            RetainInstance = true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag, OnCreateOptionsMenu is never called and the save, select-all and
            // share actions do not appear.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            view = inflater.Inflate(Resource.Layout.ToolLogsFragment, null);
            mActivity = (MainActivity)Activity;
            // The swipe listener gets this fragment as its callback target. Touches reach the
            // detector only through OnTouch, which is registered just below.
            var customGestureListener = new SwipeGestureListener(mActivity, this);
            _detector = new GestureDetector(mActivity, customGestureListener);
            view.SetOnTouchListener(this);
            InitComp(view);

            // Without read/write permission the list keeps whatever adapter it had, or none on
            // first creation.
            if (mActivity.CheckReadWritePermissions())
                UpdateView();
            return view;
        }



        void InitComp(View view)
        {
            TvBottomNotifications = view.FindViewById<TextView>(Resource.Id.TvBottomNotifications);
            LstFiles = view.FindViewById<ListView>(Resource.Id.LstFiles);

            //EOR View
            CycleStatusImage = view.FindViewById<ImageView>(Resource.Id.EORByRPMCycleStatusImage);
            TxtEORTorqueLimit = view.FindViewById<TextView>(Resource.Id.TxtEORTorqueLimit);
            EORTorqueLimitImage = view.FindViewById<ImageView>(Resource.Id.EORTorqueLimitImage);
            EORGangCountProgressbarImage = view.FindViewById<ProgressBar>(Resource.Id.EORGangCountProgressBarImage);
            TxtGangCount = view.FindViewById<TextView>(Resource.Id.TxtGangCount);
            EORCloseImage = view.FindViewById<ImageView>(Resource.Id.EORCloseImage);
            TxtEORAngleLimit = view.FindViewById<TextView>(Resource.Id.TxtEORAngleLimit);
            EORCycleStatusLayout = view.FindViewById<LinearLayout>(Resource.Id.EORCycleStatusLayout);
            FooterLayout = view.FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = view.FindViewById<RelativeLayout>(Resource.Id.EORFooterLayout);
            EORAngleLimitImage = view.FindViewById<ImageView>(Resource.Id.EORAngleLimitImage);
            // The close icon is the only control here that dismisses the end-of-run footer by
            // hand. The timer in EORData dismisses it too.
            EORCloseImage.Click += OnEORCloseIconClick;

        }


        void UpdateView()
        {
            // A new empty adapter is created before listing. AddDirectoryContents adds to the
            // existing content, so reusing the old adapter would duplicate entries when this runs
            // from both OnCreateView and OnStart.
            CycleLogsListAdapter = new ToolLogsListAdapter(mActivity, new FileSystemInfo[] { });
            LstFiles.Adapter = CycleLogsListAdapter;
            ListFiles(Constants.ToolCycleLogFilesDirectory);
        }

        void ListFiles(string path)
        {
            // The Java file wrapper is used only to read the path and is disposed right after
            // listing.
            var directory = new Java.IO.File(path);
            ListFiles(directory);
            directory.Dispose();
        }

        void ListFiles(Java.IO.File directory)
        {
            try
            {
                // A missing log directory is created, so a first run shows the empty state instead
                // of failing.
                if (!System.IO.Directory.Exists(directory.AbsolutePath))
                {
                    System.IO.Directory.CreateDirectory(directory.AbsolutePath);
                }
                var files = new List<FileSystemInfo>();
                DirectoryInfo dir = new DirectoryInfo(directory.Path);
                // Hidden items are dropped first. The loop below keeps only directories and files
                // with the cycle log extension, compared without regard to case.
                IEnumerable<FileSystemInfo> contents = dir.GetFileSystemInfos().Where(item => Utility.IsFileVisible(item));

                foreach (var file in contents)
                {
                    if ((Utility.IsDirectory(file) || file.Extension.Equals(Constants.CYCLE_LOGS_FILE_FORMAT, StringComparison.OrdinalIgnoreCase)))
                    {
                        files.Add(file);
                    }

                }
                Dir = dir;

                // With no matching entries the adapter stays empty, and the EmptyState text view
                // is attached as the list's empty view.
                if (files != null && files.ToList().Count > 0)
                {
                    CycleLogsListAdapter.AddDirectoryContents(files);
                    LstFiles.RefreshDrawableState();
                }
                else
                    LstFiles.EmptyView = view.FindViewById<TextView>(Resource.Id.EmptyState);
            }

            catch (System.Exception ex)
            {
                // Any exception during creation, listing or adapter update ends up here and is
                // only logged. The list then keeps whatever state it had reached.
                Log.Error(TAG, "Can't access the directory " + (Dir != null ? Dir.FullName : directory.Path) + ":" + ex);

            }
        }

        private void SetBottomBarNotifications(string text)
        {
            TvBottomNotifications.Text = text;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.ToolLogsMenu, menu);

            // The menu resource must define at least three items, or GetItem throws. Each of the
            // first three titles is rewrapped at 17 density-independent pixels, because the second
            // argument of AbsoluteSizeSpan marks the size as dip.
            var item1 = menu.GetItem(0);
            var s1 = new SpannableString(menu.GetItem(0).ToString());
            s1.SetSpan(new AbsoluteSizeSpan(17, true), 0, s1.Length(), 0);
            item1.SetTitle(s1);



            var item2 = menu.GetItem(1);
            var s2 = new SpannableString(menu.GetItem(1).ToString());
            s2.SetSpan(new AbsoluteSizeSpan(17, true), 0, s2.Length(), 0);
            item2.SetTitle(s2);

            var item3 = menu.GetItem(2);
            var s3 = new SpannableString(menu.GetItem(2).ToString());
            s3.SetSpan(new AbsoluteSizeSpan(17, true), 0, s3.Length(), 0);
            item3.SetTitle(s3);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent intentActivateOverlay = null;
            switch (item.ItemId)
            {
                // Save opens a separate activity without checking permissions. Select-all and
                // share check permissions first.
                case Resource.Id.action_save:
                    intentActivateOverlay = new Intent(mActivity, typeof(SaveToolLogsActivity));
                    StartActivity(intentActivateOverlay);
                    return true;
                case Resource.Id.action_select_all:
                    // The action still counts as handled, and true is returned, even when the
                    // permission check fails and nothing happens.
                    if (mActivity.CheckReadWritePermissions())
                        CycleLogsListAdapter.CheckAll();
                    return true;
                case Resource.Id.action_share:
                    if (mActivity.CheckReadWritePermissions())
                        ShareSelectedFiles();
                    return true;
                default:
                    // Returning false lets the activity or other fragments handle items that are
                    // not in this menu.
                    return false;
            }
        }

        void ShareSelectedFiles()
        {
            try
            {
                // The selection array can contain keys whose value is false, for items that were
                // deselected. Only entries with a true value are shared; with none ticked,
                // SendToMail shows the nothing-selected notice.
                SparseBooleanArray arr = CycleLogsListAdapter.GetSelectedIds();
                if (arr.Size() > 0)
                {
                    var fileNames = new Java.Lang.StringBuilder();
                    var fileNameList = new List<string>();
                    for (int i = 0; i < arr.Size(); i++)
                    {
                        if (arr.ValueAt(i))
                        {
                            FileSystemInfo item = CycleLogsListAdapter.GetItem(arr.KeyAt(i));
                            // Selected directories are skipped. If only directories are ticked,
                            // the name list stays empty and SendToMail shows the nothing-selected
                            // notice.
                            if (Utility.IsFile(item))
                            {
                                var file = new Java.IO.File(item.FullName);
                                var path = file.Name;
                                fileNames.Append(path + "\n");
                                // Only the bare file name is passed on. SendToMail resolves each
                                // name against the tool log directory again.
                                fileNameList.Add(file.Name);
                            }
                        }
                    }
                    SendToMail(fileNameList);
                }
                else
                    SendToMail(null);
            }
            catch (Java.Lang.IllegalArgumentException e)
            {
                // Only IllegalArgumentException is caught here, which FileProvider.GetUriForFile
                // throws for a file outside its configured paths.
                Log.Error(TAG, "The selected file can't be shared" + e.Message);
            }
        }

        /// <summary>
        /// Builds one multi-attachment send intent from file names in the tool log directory. A
        /// null or empty list shows a notice in this fragment's bottom bar instead.
        /// </summary>
        private void SendToMail(List<string> Attachments)
        {
            if (Attachments != null && Attachments.Count > 0)
            {

                List<IParcelable> uris = new List<IParcelable>();
                for (int i = 0; i < Attachments.Count; i++)
                {
                    Java.IO.File fileIn = new Java.IO.File(Constants.ToolCycleLogFilesDirectory, Attachments[i]);
                    // The file is marked readable for all users, with ownerOnly false, before a
                    // content URI is created for it.
                    fileIn.SetReadable(true, false);
                    if (fileIn.Exists() || fileIn.CanRead())
                    {
                        // The authority is the package name followed by ".provider". It has to
                        // match the FileProvider declared for the app, or GetUriForFile throws.
                        Android.Net.Uri u = FileProvider.GetUriForFile(MileLiaApplication.Instance, MileLiaApplication.Instance.PackageName + ".provider", fileIn);
                        uris.Add(u);
                    }

                }
                Intent intent = null;
                intent = new Intent(Intent.ActionSendMultiple);
                intent.SetData(Android.Net.Uri.Parse("mailto:"));
                intent.SetType("text/plain");
                intent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
                // Without this flag, the receiving app cannot open the content URIs in
                // ExtraStream.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);



                // If no installed app can handle the intent, nothing is started and the user gets
                // no message.
                if (intent.ResolveActivity(mActivity.PackageManager) != null)
                {
                    StartActivity(intent);
                }
            }
            else
                SetBottomBarNotifications(Resources.GetString(Resource.String.noFileCreationOptionSelected));
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            ((MainActivity)context).fragmentCommunicator = this;
        }

        public override void OnStart()
        {
            base.OnStart();
            handler = new Handler();
            // Records this fragment's name as the previous fragment in the shared tool manager, on
            // every start.
            QxToolManager.GetInstance().PreviousFragment = Resources.GetString(Resource.String.TLFragment);
            // Lists the files again on each start, so files saved while the fragment was in the
            // background show up.
            if (mActivity.CheckReadWritePermissions())
                UpdateView();
        }

        /// <summary>
        /// Marshals the response text onto the UI thread and shows it in the activity's bottom bar,
        /// not in this fragment's TvBottomNotifications.
        /// </summary>
        public void PassDataToFragment(string responseCode)
        {
            mActivity.RunOnUiThread(() =>
            {
                mActivity.SetBottomBarNotifications(responseCode);
            });
        }

        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
        }

        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }

        //EOR-RPM methods

        #region UI Updates

        private void SetEORFailedCycle_TorqueLowLimit()
        {
            // Each failed-limit helper hides the arrow, swaps its drawable and tint, and shows it
            // again. Low limits use one color and the minimum arrow; high limits use another color
            // and the maximum arrow.
            this.TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.MinimumArrow);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_TorqueHighLimit()
        {
            this.TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.MaximumArrow);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_AngleLowLimit()
        {
            this.TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.MinimumArrow);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_AngleHighLimit()
        {
            this.TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            this.EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.MaximumArrow);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        private void FailedCycle()
        {
            // Sets the layout's fail background and fail icon. UpdateEORUI calls this or
            // SuccessCycle last, so the fault-code result sets the final background regardless of
            // the limit coloring.
            this.EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_outerlayout_fail_default);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.Fail_image);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        private void SetEORSuccessCycle_TorqueLimit()
        {
            this.TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        private void SuccessCycle()
        {
            this.CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.Eor_done);
            CycleStatusImage.Visibility = ViewStates.Visible;
            this.EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_outerlayout_success_default);
        }

        private void SetEORSuccessCycle_AngleLimit()
        {
            this.TxtEORAngleLimit.SetTextColor(Color.White);
            // This resets the background to success too, but the later FailedCycle or SuccessCycle
            // call in UpdateEORUI overrides it.
            this.EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_outerlayout_success_default);
            this.EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            // Swaps back to the normal footer. A pending timer from EORData then finds the
            // end-of-run footer already gone and does nothing.
            EORFooterLayout.Visibility = ViewStates.Gone;
            this.FooterLayout.Visibility = ViewStates.Visible;
        }
        #endregion

        // Progress bar update
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            // Posted to the UI thread so that callers on other threads can update the bar. When
            // the caller is already on the UI thread, the update runs at once.
            mActivity.RunOnUiThread(() =>
            {
                EORGangCountProgressbarImage.Max = totalGangCount;
                EORGangCountProgressbarImage.Progress = currentGangCount;
            });
        }

        private void UpdateEORUI(EORModel eorData)
        {
            // The gang count bar starts hidden and is shown again below only when a total gang
            // count is present.
            this.EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();

            Util.TorqueUnits selectedUnits = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            // The peak torque is stored in Nm and is converted to the user's selected unit for
            // display only. The limit comparisons below use the raw Nm values.
            float torqueValue = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, selectedUnits);
            // The torque is rounded to two decimals before the unit label is added. For example,
            // 12.3456 in the selected unit is shown as 12.35 followed by that unit's label.
            TxtEORTorqueLimit.Text = MathF.Round(torqueValue, 2) + " " + Util.UpdateUnit(selectedUnits.ToString());

            // The first four branches handle the cases where both values are out of range at once
            // and set both arrows. For example, an angle of 30 against a low limit of 40, together
            // with a torque of 5 against a low limit of 10, sets both low arrows. Every other
            // combination falls through to the separate angle and torque checks.
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                SetEORFailedCycle_AngleLowLimit();
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueLowLimit();
            }
            else
            {
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }

            // Whether the cycle counts as failed depends only on the fault codes, not on the limit
            // checks above.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }
            // A total of zero means there is no gang count. For example, a count of 3 with a total
            // of 10 shows "3/10" and sets the bar's Max to 10 and Progress to 3.
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                this.TxtGangCount.Text = eorData.CL_Gang_Count + "/" + eorData.CL_Total_GangCount;
            }
            else
                this.TxtGangCount.Text = string.Empty;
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

        public bool OnTouch(View v, MotionEvent e)
        {
            bool isOpenActivity = false;
            // Touches are consumed and passed to the swipe detector only while the end-of-run
            // footer is visible. Otherwise false lets the event go on as normal.
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
                isOpenActivity = true;
            }
            return isOpenActivity;
        }

        public void OpenActivity()
        {
            // Opens the end-of-run detail screen. It is public so that the swipe listener, which
            // gets this fragment, can reach it.
            Intent intent = new Intent(mActivity, typeof(EndOfRunActivity));
            StartActivity(intent);
        }

        public void EORData(EORModel eorInfo)
        {
            EORModel eORModel = new EORModel();
            mActivity.RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    // Swaps footers only if the end-of-run footer is not already on screen. A
                    // later result then just updates the values shown.
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }

                // A hide is scheduled 4000 ms after every call, including calls with null data.
                // Earlier scheduled hides are not removed by later calls.
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    // Checks visibility at run time, so a footer the user already closed is left
                    // as it is.
                    if (EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }
                }), 4000);


            });
        }
    }
}
