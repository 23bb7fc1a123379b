/*
 * Shows a two-row list that opens the backup or restore screen, plus an end-of-run footer that can
 * temporarily replace the normal footer. OnAttach registers the fragment as MainActivity's
 * communicator, and OnCreateView builds the list and binds the footer views. OnStart creates the
 * handler that EORData needs to post its hide timer. EORData moves to the UI thread, swaps in the
 * end-of-run footer, colours it through UpdateEORUI, and hides it again after 4000 ms. While that
 * footer is visible, touches on the list go to a swipe gesture detector instead of the list.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V4.App;
using MileLia.Droid.Interface;
using System.Linq;
using MileLia.Droid.Utilities;
using Android.Util;
using MileLia.Model;
using MileLia.Utilities;
using MileLia.Droid;

namespace MileLia.Droid.ViewController.Fragments
{
    /// <summary>
    /// Acts as MainActivity's fragment communicator, as the swipe callback target for
    /// SwipeGestureListener, and as the list's touch listener.
    /// </summary>
    public class CloneFragment : Fragment, MainActivity.IFragmentCommunicator, ISwipeGestureListener, View.IOnTouchListener
    {
        /// <summary>
        /// Main-thread handler used only to delay hiding the end-of-run footer. It is assigned in
        /// OnStart.
        /// </summary>
        Handler handler;

        /// <summary>
        /// Android re-creates fragments through a public parameterless constructor, so this one
        /// must stay and stay empty of required arguments.
        /// </summary>
        public CloneFragment()
        {
        }

        #region variables
        ListView lstCloneFeatures;
        CloneFeaturesAdapter cloneFeaturesAdapter;
        /// <summary>
        /// Row data for the list. Its order sets which activity each position opens in
        /// ListView_ItemClick.
        /// </summary>
        List<Clone> clonelist;
        /// <summary>
        /// Built in OnCreateView. OnTouch feeds it touch events only while the end-of-run footer is
        /// shown.
        /// </summary>
        GestureDetector _detector;
        /// <summary>
        /// This variable is required to be used to access the current activity instance
        /// from which this particular fragment is called
        /// </summary>
        BaseActivity mActivity;
        private EORModel eorData;
        private TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        private LinearLayout EORCycleStatusLayout, FooterLayout;
        private RelativeLayout EORFooterLayout;
        private ImageView ImgTarget, CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage;
        private ProgressBar EORGangCountProgressbarImage;
        private ImageView EORCloseImage;
        #endregion

        /// <summary>
        /// The context is cast straight to MainActivity. Attaching to any other activity type
        /// throws InvalidCastException before the communicator is set.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            var activity1 = (MainActivity)context;
            activity1.fragmentCommunicator = this as MainActivity.IFragmentCommunicator;
        }

        /// <summary>
        /// Called at the creation of this fragment by android system
        /// </summary>
        /// <param name="inflater">LayoutInflater object that can be used to inflate 
        /// any views in the fragment</param>
        /// <param name="container">If non-null, this is the parent view that the fragment's
        /// UI should be attached to</param>
        /// <param name="savedInstanceState">If non-null,this fragment is being re-constructed
        /// from a previous saved state as given here</param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            // mActivity is reused later to build intents and to reach RunOnUiThread from callbacks
            // that may arrive off the UI thread.
            mActivity = (MainActivity)Activity;
            HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);

            /// Binding of the views with their Id's, which are defined in the layout.
            /// Refer the xml files for more details
            View view = inflater.Inflate(Resource.Layout.fragment_clone, null);
            lstCloneFeatures = view.FindViewById<ListView>(Resource.Id.lstCloneFeatures);

            // The fragment passes itself as the gesture callback target, so recognised gestures
            // come back through its ISwipeGestureListener members.
            SwipeGestureListener swipeGesture = new SwipeGestureListener(mActivity, this);
            _detector = new GestureDetector(mActivity, swipeGesture);
            // Touches are routed through OnTouch, which decides whether the list or the gesture
            // detector gets them.
            lstCloneFeatures.SetOnTouchListener(this);

            // Position 0 is the backup row and position 1 the configuration row.
            // ListView_ItemClick depends on this order, so reordering these entries swaps the
            // activities they open.
            clonelist = new List<Clone>() {
            new Clone{ Title = Resources.GetString(Resource.String.ClonelblNameTitle), Description = Resources.GetString(Resource.String.ClonelblNameDescription), Image=Resource.Drawable.TighteningResults },
            new Clone{ Title = Resources.GetString(Resource.String.CloneConfigurationTitle), Description = Resources.GetString(Resource.String.ConfigurationcloneDescription), Image=Resource.Drawable.Configuration}
        };
            cloneFeaturesAdapter = new CloneFeaturesAdapter(Activity, clonelist);
            lstCloneFeatures.Adapter = cloneFeaturesAdapter;
            cloneFeaturesAdapter.NotifyDataSetChanged();

            // Subscribed once per view creation. The handler maps the clicked position to an
            // activity.
            lstCloneFeatures.ItemClick += ListView_ItemClick;

            // Views of the end-of-run footer and the regular footer. Both layouts live in
            // fragment_clone, and only one is meant to be visible at a time.
            CycleStatusImage = view.FindViewById<ImageView>(Resource.Id.ToolCycleStatusImage);
            TxtEORTorqueLimit = view.FindViewById<TextView>(Resource.Id.EORTorqueLimit);
            EORTorqueLimitImage = view.FindViewById<ImageView>(Resource.Id.EORTorqueLimitImage);
            EORGangCountProgressbarImage = view.FindViewById<ProgressBar>(Resource.Id.EORGangCountProgressbar);
            TxtGangCount = view.FindViewById<TextView>(Resource.Id.EORGangCount);
            EORCloseImage = view.FindViewById<ImageView>(Resource.Id.CloseEORFooter);
            TxtEORAngleLimit = view.FindViewById<TextView>(Resource.Id.EORAngleLimit);
            EORCycleStatusLayout = view.FindViewById<LinearLayout>(Resource.Id.EORCycleStatusLayout);
            FooterLayout = view.FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = view.FindViewById<RelativeLayout>(Resource.Id.EORFooterLayout);
            EORAngleLimitImage = view.FindViewById<ImageView>(Resource.Id.AngleLimitImage);
            // The close icon lets the user dismiss the end-of-run footer before its 4000 ms timer
            // fires.
            EORCloseImage.Click += OnEORCloseIconClick;
            return view;
        }
        /// <summary>
        /// Called when the Fragment is visible to the user.  This is generally
        /// tied to Activity.OnStart of the containing Activity's lifecycle
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            // Created in OnStart, which runs on the main thread, so delayed runnables posted to it
            // run on the main looper.
            handler = new Handler();
            // Records this screen in the shared tool manager under the isCloneToolClicked string.
            QxToolManager.GetInstance().PreviousFragment = Resources.GetString(Resource.String.isCloneToolClicked);
        }

        #region Item Click Clone Activity
        /// <summary>
        /// To handle Clone item click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Intent intent = null;
            // Only positions 0 and 1 start an activity. Any other position does nothing.
            switch (e.Position)
            {
                case 0:
                    intent = new Intent(mActivity, typeof(BackupActivity));
                    StartActivity(intent);
                    break;
                case 1:
                    intent = new Intent(mActivity, typeof(RestoreActivity));
                    StartActivity(intent);
                    break;  
            }
        }

        #endregion

        #region Communication Methods
        public void PassDataToFragment(string responseCode)
        {
            // Wrapped in RunOnUiThread because the response code can arrive from a non-UI thread,
            // and bottom-bar views may only be touched on the UI thread.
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
        #endregion

        #region EndOfRunFooter
        /// <summary>
        /// To set EOR Failed cycle torque low limit color
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            // Low-limit style: text and icon both take #F18D05 with the Pending drawable. The
            // high-limit methods use #E54028 with the Error drawable instead.
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.Pending);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// To set EOR Failed cycle torque high limit color
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.Error);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// To set EOR Failed cycle angle low limit color
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.Pending);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// To set EOR Failed cycle angle high limit color
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.Error);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// To set Failed cycle layout UI
        /// </summary>
        private void FailedCycle()
        {
            // Overall failed badge. UpdateEORUI chooses between this and SuccessCycle using fault
            // codes alone, not the angle or torque limits.
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.RoundFailedCycle);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.Failed);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// To set EOR Success cycle torque color
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            // Torque is within limits: white text and no icon.
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// To set Success cycle layout UI
        /// </summary>
        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.Passed);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.RoundPassedCycle);
        }

        /// <summary>
        /// To set Success cycle angle color
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.White);
            // This background is always overwritten afterwards, because UpdateEORUI calls
            // FailedCycle or SuccessCycle after the per-axis validation.
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.RoundPassedCycle);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// To handle close event of EOR footer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            // Restores the regular footer. Any hide timer already posted by EORData still runs
            // later, but it changes nothing while this footer is gone.
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// To update progress bar based on the Gang values
        /// </summary>
        /// <param name="currentGangCount"></param>
        /// <param name="totalGangCount"></param>
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            // Progress and Max are set together on the UI thread. When the caller is already on
            // the UI thread, as from UpdateEORUI, the action runs immediately.
            mActivity.RunOnUiThread(() =>
            {
                EORGangCountProgressbarImage.Max = totalGangCount;
                EORGangCountProgressbarImage.Progress = currentGangCount;
            });
        }

        /// <summary>
        /// To update Angle, Gang, Torque and Cycle status based on corresponding value from Tool
        /// </summary>
        /// <param name="eorData"></param>
        private void UpdateEORUI(EORModel eorData)
        {
            // The gang bar is hidden first and made visible again only when a non-zero gang total
            // is present.
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            Util.TorqueUnits currentTorque = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            // Peak torque is converted from the unit with enum value 0 into the user's selected
            // unit. The result is rounded to two decimals and followed by the unit label, for
            // example 12.3456 becomes "12.35 Nm" if that unit is selected.
            float torqueValue = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, (Util.TorqueUnits)0, currentTorque);
            TxtEORTorqueLimit.Text = MathF.Round(torqueValue, 2) + " " + Util.UpdateUnit(currentTorque.ToString());

            // The four combined branches cover cases where both angle and torque are out of range.
            // Angle counts as high at >= its limit, while torque counts as high only above its
            // limit.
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
                // Reached when at most one axis is out of range, or neither. Example: angle 50
                // with limits 40–60 and torque 12 with a high limit of 10 match no combined
                // branch, so the angle shows success and the torque shows high.
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }

            // The overall pass or fail badge comes only from the fault-code check. A cycle with
            // limits in range can still show failed, and the reverse is also possible.
            if (Utility.ValidateEORFaultCodes(eorData))
                FailedCycle();
            else
                SuccessCycle();

            // A total of zero means no gang count. The text is cleared and the bar stays hidden,
            // which also avoids setting a progress maximum of 0. Example: 3 of 5 shows "3/5" with
            // the bar at 3/5.
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count + "/" + eorData.CL_Total_GangCount;
            }
            else
            {
                TxtGangCount.Text = string.Empty;
            }
        }

        private void ValidateEORAngleUI(EORModel eorData)
        {
            // Uses the same thresholds as the combined branches: below low is low, at or above
            // high is high.
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
                SetEORFailedCycle_AngleLowLimit();
            else if (eorData.EOR_Peak_Angle >= eorData.EOR_Angle_High_Lim)
                SetEORFailedCycle_AngleHighLimit();
            else
                SetEORSuccessCycle_AngleLimit();

        }

        private void ValidateEORTorqueUI(EORModel eorData)
        {
            // Torque high is strictly greater than the limit, so a peak equal to the high limit
            // counts as success.
            if (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
                SetEORFailedCycle_TorqueLowLimit();
            else if (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
                SetEORFailedCycle_TorqueHighLimit();
            else
                SetEORSuccessCycle_TorqueLimit();
        }

        /// <summary>
        /// Shows the EOR footer with the latest cycle data and hides it again after four seconds
        /// </summary>
        /// 
        public void EORData(EORModel eorInfo)
        {
            // Everything runs on the UI thread because it changes view visibility and posts to the
            // main-thread handler.
            mActivity.RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    // The footers are swapped only when the end-of-run footer is not already on
                    // screen. Repeated data just refreshes its contents.
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }
                // The hide timer is posted even when eorInfo is null. Each call posts its own 4000
                // ms timer, and no earlier timer is removed.
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    // Checked at fire time, so the regular footer is not re-shown if the user
                    // already closed the end-of-run footer.
                    if (EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }
                }), 4000);
            });

        }
        #endregion

        /// <summary>
        /// To handle footer clicks
        /// </summary>
        /// <param name="v"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool OnTouch(View v, MotionEvent e)
        {
            bool consumed = false;
            // While the end-of-run footer is visible, the touch is consumed, so the list neither
            // scrolls nor registers item clicks. Otherwise false lets the list handle the touch
            // normally.
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
                consumed = true;
            }
            return consumed;
        }

        /// <summary>
        /// To handle gestures
        /// </summary>
        public void OpenActivity()
        {
            // Opens the detailed end-of-run screen. It can be reached through the gesture path,
            // since the fragment is the swipe listener.
            Intent intent = new Intent(mActivity, typeof(EndOfRunActivity));
            StartActivity(intent);
        }
    }


    /// <summary>
    /// Row model for CloneFeaturesAdapter. Image holds a drawable resource id, not image data.
    /// </summary>
    public class Clone
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public int Image { get; set; }
    }
}
