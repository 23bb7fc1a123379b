/*
 * Lists the connected tool's configurations in a RecyclerView, turns a tapped row into either an
 * edit of that configuration or a choice of tightening strategy for it, and shows end-of-run
 * results in a footer that hides itself. Android lifecycle calls set things up: OnAttach wires the
 * host activity, OnCreateView binds views and connects the serial controller, and OnStart creates
 * the Handler that later delayed work needs and asks for configuration data. Tool responses arrive
 * through ToolConfigurationParams, ToolInfo and EORData and are posted to the UI thread. Strategy
 * changes go through a dialog, an optional passcode check and UpdateStrategy, which writes default
 * steps to the tool on timed delays before pushing HomeToolSettingsFragment. State is shared
 * through static fields here, on HomeToolSettingsFragment, Constants and the QxToolManager
 * singleton.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Hoho.Android.UsbSerial.Driver;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MileLia.BusinessLogic;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Utilities;
using Android.Graphics;
using Java.Lang;
using Object = Java.Lang.Object;
using Exception = System.Exception;
using Math = System.Math;
using Task = System.Threading.Tasks.Task;
using Android.Support.V4.App;
using Android.Views.Animations;
using AndroidHUD;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.ViewController.Fragments
{
	/// <summary>
	/// Fragment that implements many dialog and tool-response listener interfaces; only some
	/// callbacks have bodies, and the others are empty so those events leave this screen unchanged.
	/// </summary>
	public class MoreConfigurationsFragment : Android.Support.V4.App.Fragment, IAlertDialogListener, IPasscodeAlertDialogListener, IRadioGroupAlertDialogListener, IResponseListener, INotifyListener, MainActivity.IFragmentCommunicator, INotifyFragmentChangeListner, ISwipeGestureListener, View.IOnTouchListener

    {

        /// <summary>
        /// Title saved by PassdataToToolSettings and reused as the toolbar title when
        /// UpdateStrategy pushes the settings fragment seven seconds later.
        /// </summary>
        private string navigationbarTitle = "";

        /// <summary>
        /// Static and set true each time a configuration edit or activation is sent from here;
        /// nothing in this class sets it back to false.
        /// </summary>
        public static bool isDataSent = false;
        /// <summary>
        /// Static cache of configsData that outlives the fragment, so OnStart can rebuild the list
        /// at once from the last received data instead of waiting for the tool.
        /// </summary>
        public static Dictionary<int, ConfigurationDataUpdate> updatedList = new Dictionary<int, ConfigurationDataUpdate>();
        /// <summary>
        /// Steps built for the prevailing-torque strategy, in the order final angle step, angle
        /// step, torque step, and handed to the controller in that order.
        /// </summary>
        public List<CustomConfigurationData> PrevailingStepsData;
        /// <summary>
        /// Steps built for the torque-angle strategy: the torque step first, then the angle step.
        /// </summary>
        public List<CustomConfigurationData> customConfigurationDatas;
        /// <summary>
        /// Created in OnStart on the UI thread; EORData, OnOk and UpdateStrategy post delayed work
        /// on it, so they depend on OnStart having run.
        /// </summary>
        private Handler handler;
        /// <summary>
        /// Index picked in the strategy radio dialog. It is compared with Utility.TorqueIndex and
        /// Utility.AngleIndex, and any other value is read as the third option for the current user
        /// mode.
        /// </summary>
        private int selectedStrategy;
        /// <summary>
        /// Zero-based configuration index. It is shown to the user as activeConfig + 1 and sent to
        /// the tool as activeConfig + 1.
        /// </summary>
        public static int activeConfig = 0;


        BaseActivity mActivity;
        private RelativeLayout rlEORRetry;
        private RelativeLayout rlEORBuffering;
        private RelativeLayout rlEORBufferCount;
        private TextView txtNoConfigLogs;
        /// <summary>
        /// Static, so it keeps the last controller created even when a later ConnectToTool finds no
        /// serial port.
        /// </summary>
        private static QxController controller;
        private ConfigurationDataUpdate updateddata;
        UsbSerialPort port;
        INotifyFragmentChangeListner listener;
        RecyclerView.LayoutManager mLayoutManager;
        RecyclerView listView;
        private ConfigurationListAdapter customAdapter;
        Android.Runtime.JavaList<ConfigurationListClass> configurationLists;
        private INotifyListener listner;
        public string mCurrentFragment;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        private EORModel eorData;
        /// <summary>
        /// The host activity cast to the tool-configuration update interface. The cast throws if
        /// the activity does not implement it.
        /// </summary>
        private ToolsSettingsFragment.IOnToolConfigurationUpdateListener mOnToolConfigurationUpdateListener;
        private Com.Wang.Avi.AVLoadingIndicatorView avi;
        private TextView TxtEORTorqueLimit;
        private TextView TxtGangCount;

        private TextView TxtEORAngleLimit;

        private LinearLayout EORCycleStatusLayout;
        private LinearLayout FooterLayout;
        private RelativeLayout EORFooterLayout;
        /// <summary>
        /// Row position saved when the strategy dialog opens; UpdateStrategy uses it as the
        /// strategy-list index and as the configuration ID.
        /// </summary>
        private int stepId;
        private ImageView ImgTarget;
        private ImageView CycleStatusImage;
        private ImageView EORTorqueLimitImage;
        private ImageView EORAngleLimitImage;
        private ProgressBar EORGangCountProgressbarImage;

        private ImageView EORCloseImage;
        /// <summary>
        /// Receives touch events only while the end-of-run footer is visible; see OnTouch.
        /// </summary>
        private GestureDetector _detector;
        /// <summary>
        /// Holds the third character of the tool model number, upper-cased.
        /// </summary>
        private string modelNumber;
        /// <summary>
        /// Static flags that UpdateStrategy sets to true; nothing in this class clears them.
        /// </summary>
        public static bool UpdatePrevailingStrategy = false;
        public static bool UpdateTorqueAngle = false;

        public override void OnResume()
        {
            // Reconnects on every resume, so the controller listener is registered again after the
            // fragment comes back into view.
            base.OnResume(); ConnectToTool();
        }
        /// <summary>
        /// Takes the shared serial port from Constants. When the port is null it does nothing and
        /// the static controller stays as it was. It is called from InitComp, OnStart and OnResume,
        /// so one visible cycle can register the listener several times.
        /// </summary>
        private void ConnectToTool()
        {
            port = Constants.SerialPort;
            if (port != null)
            {
                // The activity, not this fragment, is set as the controller listener, and
                // NotifyFragmentFlip is then told about the same activity.
                controller = QxController.GetInstance(mActivity, port); controller.SetListener(mActivity);
                controller.NotifyFragmentFlip(mActivity);
            }
        }
        /// <summary>
        /// Registers this fragment as MainActivity's fragmentCommunicator. The direct cast throws
        /// if the fragment is attached to any other activity type.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            ((MainActivity)context).fragmentCommunicator = this;
            mOnToolConfigurationUpdateListener = (ToolsSettingsFragment.IOnToolConfigurationUpdateListener)context;
        }


        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // mActivity is set in OnCreateView, which runs before OnActivityCreated, so this
            // repeats the cast from OnAttach on the same host activity.
            mOnToolConfigurationUpdateListener = (ToolsSettingsFragment.IOnToolConfigurationUpdateListener)mActivity;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            base.OnCreateView(inflater, container, savedInstanceState);
            // Inflating with a null root means no layout parameters are resolved against the
            // container.
            View view = inflater.Inflate(Resource.Layout.MoreConfigurationsFragment, null);
            // Must be assigned before InitComp, because ConnectToTool inside it passes mActivity
            // to the controller.
            mActivity = (MainActivity)Activity;


            // Swipes recognised by the detector are reported back to this fragment as the
            // ISwipeGestureListener.
            SwipeGestureListener sensitiveTouchListener = new SwipeGestureListener(mActivity, this);
            _detector = new GestureDetector(mActivity, sensitiveTouchListener);


            InitComp(view);
            if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolModelNumber != null)
            {
                // Substring(2, 1) throws ArgumentOutOfRangeException for model numbers shorter
                // than three characters; for example, "ABCD" yields "C".
                modelNumber = QxToolManager.GetInstance().ToolInfo.ToolModelNumber.Substring(2, 1).ToUpper();
            }

            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                string notifyMsg = Utility.UpdateBottomBarConnectedQxToolText(mActivity, QxToolManager.GetInstance().ToolInfo.ToolModelNumber, Constants.CONNECTED_TOOL_BOTTOM_BAR_MESSAGE);
                mActivity.SetBottomBarNotifications(notifyMsg);
            }
            // The layout manager is attached only when connected and configuration data is already
            // cached; otherwise the RecyclerView has no layout manager at this point.
            if (QxController.IsConnected && QxToolManager.GetInstance().configsData != null && QxToolManager.GetInstance().configsData.Count > 0)
            {
                mLayoutManager = new LinearLayoutManager(mActivity);
                listView.SetLayoutManager(mLayoutManager);
            }


            // Touches on the list go to OnTouch, which consumes them only while the end-of-run
            // footer is shown.
            listView.SetOnTouchListener(this);
            return view;
        }

        /// <summary>
        /// Stores the selected configuration in the QxToolManager singleton; OnStart,
        /// UpdatePageData and UpdateStrategy later read it back as UpdateConfig.
        /// </summary>
        public static void GetDataForFragment(ConfigurationDataUpdate data)
        {
            QxToolManager.GetInstance().UpdateConfig = data;
        }

        public void PushToolSettingsFragment()
        {
        }
        private void SetClicks()
        {

        }
        /// <summary>
        /// Binds every view the other methods use, so it has to run before any visibility change,
        /// EOR update or adapter change.
        /// </summary>
        private void InitComp(View view)
        {
            rlEORRetry = view.FindViewById<RelativeLayout>(Resource.Id.rlEORRetry);
            rlEORBuffering = view.FindViewById<RelativeLayout>(Resource.Id.rlEORBuffering);
            rlEORBufferCount = view.FindViewById<RelativeLayout>(Resource.Id.rlEORBufferCount);
            txtNoConfigLogs = view.FindViewById<TextView>(Resource.Id.txtNoConfigLogs);
            listView = view.FindViewById<RecyclerView>(Resource.Id.customListView);

            CycleStatusImage = view.FindViewById<ImageView>(Resource.Id.imgCycleStatus);

            TxtEORTorqueLimit = view.FindViewById<TextView>(Resource.Id.txtTorqueLimit);
            EORTorqueLimitImage = view.FindViewById<ImageView>(Resource.Id.imgTorqueLimit);
            EORGangCountProgressbarImage = view.FindViewById<ProgressBar>(Resource.Id.RundownProgressbar);
            TxtGangCount = view.FindViewById<TextView>(Resource.Id.txtGangCounter);
            EORCloseImage = view.FindViewById<ImageView>(Resource.Id.imgEORLogClose);
            TxtEORAngleLimit = view.FindViewById<TextView>(Resource.Id.txtAngleLimit);
            EORCycleStatusLayout = view.FindViewById<LinearLayout>(Resource.Id.EORCycleStatusLayout);
            FooterLayout = view.FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = view.FindViewById<RelativeLayout>(Resource.Id.eORFooterLayout);
            EORAngleLimitImage = view.FindViewById<ImageView>(Resource.Id.imgAngleLimit);

            // The close icon swaps the end-of-run footer back to the normal footer.
            EORCloseImage.Click += OnEORCloseIconClick;
            if (QxController.IsConnected)
            {
                listView.Visibility = ViewStates.Visible;
                txtNoConfigLogs.Visibility = ViewStates.Gone;
            }
            else
            {
                listView.Visibility = ViewStates.Gone;
                txtNoConfigLogs.Visibility = ViewStates.Visible;
                // With no tool connected, this flag makes OnStart show the backup dialog and
                // request full configuration data once a connection exists.
                QxToolManager.GetInstance().ReadMoreConfiguration = true;
            }
            ConnectToTool();
            SetClicks();
        }

        /// <summary>
        /// Stores the index before asking for confirmation, so ValidateActiveConfig shows the same
        /// number after a passcode round trip. With write permission the confirmation dialog opens
        /// directly; otherwise the passcode dialog returns through OnOk with WARNING_MESSAGE.
        /// </summary>
        public void SetActiveConfig(int activeConfigNum)
        {

            activeConfig = activeConfigNum;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                mActivity.RunOnUiThread(() =>
    {

        CustomAlertDialog.DismissDialog();
        // The dialog number is one-based; for example, activeConfigNum 2 shows as 3. Confirming it
        // leads to OnOk with ACTIVECONFIGURATIONDIALOG.
        CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.warning), Resources.GetString(Resource.String.warning_msg_for_active_config) + (activeConfigNum + 1) + " " + Resources.GetString(Resource.String.active), false, true, true, this, AlertDialogIdentifiers.ACTIVECONFIGURATIONDIALOG);

    });
            }
            else
            {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.WARNING_MESSAGE);
            }
        }



        public void ChangedData()
        {
            // After five seconds it rebuilds the adapter from configsData itself rather than from
            // updatedList. The continuation runs on the synchronization context captured at call
            // time, and that capture throws if the calling thread has none.
            Task delay = Task.Delay(5000);
            delay.ContinueWith(t => {

                customAdapter.NotifyDataSetChanged();

                customAdapter = new ConfigurationListAdapter(mActivity, QxToolManager.GetInstance().configsData, listener, this);
                listView.SetAdapter(customAdapter);
            }, TaskScheduler.FromCurrentSynchronizationContext());

        }

        /// <summary>
        /// Acts only on the localized "please connect tool" text by hiding the list. Other codes
        /// are ignored, and any exception, such as a null code, is swallowed.
        /// </summary>
        public void PassDataToFragment(string responseCode)
        {
            try
            {
                if (responseCode.Equals(Resources.GetString(Resource.String.please_connect_tool)))
                {
                    listView.Visibility = ViewStates.Gone;
                    txtNoConfigLogs.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ignores both parameters and merges QxToolManager's configsData into updatedList instead.
        /// Existing keys get the new value, new keys are added, and keys missing from configsData
        /// keep their old entries. For example, cache {1:a, 2:b} merged with {2:c, 3:d} gives {1:a,
        /// 2:c, 3:d}.
        /// </summary>
        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
            try
            {
                mActivity.RunOnUiThread(() =>
                {
                    foreach (KeyValuePair<int, ConfigurationDataUpdate> items in QxToolManager.GetInstance().configsData)
                    {
                        if (!updatedList.ContainsKey(items.Key))
                        {
                            updatedList.Add(items.Key, items.Value);
                        }
                        else
                        {
                            // Removing and adding again replaces the value for a key that is
                            // already present.
                            updatedList.Remove(items.Key);
                            updatedList.Add(items.Key, items.Value);
                        }
                    }

                    customAdapter = new ConfigurationListAdapter(mActivity, updatedList, listener, this);
                    listView.SetAdapter(customAdapter);
                });
                // Runs on the calling thread right after the UI work is posted, so the dialog can
                // close before the new adapter is set.
                CustomAlertDialog.DismissDialog();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Checks only the first ToolInformation entry. When its active configuration matches the
        /// one requested here, the cached tool info and the one-based UpdateConfig ID are updated;
        /// for example, activeConfig 4 sets Config_ID to 5.
        /// </summary>
        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
            if (ToolInfo != null)
            {
                if (ToolInfo[0].ActiveToolConfiguration == activeConfig)
                {
                    if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration = activeConfig;
                    }
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        QxToolManager.GetInstance().UpdateConfig.Config_ID = activeConfig + 1;
                    }
                    mActivity.RunOnUiThread(() =>
                    {
                        RefreshListView(activeConfig);
                    });
                }
            }
        }

        /// <summary>
        /// Scrolls so the row at position is visible and redraws every row; exceptions are
        /// swallowed.
        /// </summary>
        public void RefreshListView(int position)
        {
            try
            {
                listView.ScrollToPosition(position);
                customAdapter.NotifyDataSetChanged();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Marks peak torque as below its limit: the text and a left arrow share one colour. The
        /// icon is hidden, changed and shown again.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.eoR_leftArrow);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100f;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Same as the low-limit marker but with a right arrow and a second colour, which is shared
        /// by both high-limit methods.
        /// </summary>
        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.eoR_rightArrow);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100f;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }


        /// <summary>
        /// Angle counterpart of SetEORFailedCycle_TorqueLowLimit, with the same colour and the same
        /// left arrow.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.eoR_leftArrow);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100f;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Angle counterpart of SetEORFailedCycle_TorqueHighLimit, with the same colour and the
        /// same right arrow.
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.eoR_rightArrow);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100f;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Gives the cycle status the failure background and close icon. UpdateEORUI calls it when
        /// Utility.ValidateEORFaultCodes returns true.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_failure_cycle_bg);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.eoR_close);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Resets the torque text to white and hides its arrow; the status background is left
        /// alone.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.eoR_ok);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_success_cycle_bg);
        }

        /// <summary>
        /// Unlike the torque version, this also sets the success background. UpdateEORUI then
        /// overrides that background through FailedCycle or SuccessCycle.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_success_cycle_bg);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Posts to the UI thread. Max is set before Progress because ProgressBar clamps progress
        /// to the current maximum; for example, 7 of 10 with an old max of 5 would otherwise show
        /// as 5.
        /// </summary>
        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            mActivity.RunOnUiThread(() =>
            {
                EORGangCountProgressbarImage.Max = totalGangCount;
                EORGangCountProgressbarImage.Progress = currentGangCount;
            });
        }

        /// <summary>
        /// Fills the footer for one end-of-run record. Peak torque comes in Nm, is converted to the
        /// user's unit and rounded to two decimals, so a converted 12.3456 shows as 12.35 with the
        /// unit suffix. Limit colours are chosen next, then the overall cycle status, then the gang
        /// counter.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            
            // The progress bar is hidden first and shown again further down only when a total gang
            // count exists.
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;

            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();

            Util.TorqueUnits selUnit = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            float torque = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, selUnit);
            TxtEORTorqueLimit.Text = MathF.Round(torque, 2) + " " + Util.UpdateUnit(selUnit.ToString());

            // The first four branches handle both values outside their limits at the same time.
            // Otherwise each value is checked on its own. The angle high test uses >= but the
            // torque high test uses >, so a peak equal to the high limit fails for angle and
            // passes for torque.
            if (eorData.EOR_Peak_Angle < (long)eorData.EOR_Angle_Low_Lim && (float)eorData.EOR_Peak_Torque < (float)eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                SetEORFailedCycle_AngleLowLimit();
            }
            else if (eorData.EOR_Peak_Angle >= (long)eorData.EOR_Angle_High_Lim && (float)eorData.EOR_Peak_Torque > (float)eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle < (long)eorData.EOR_Angle_Low_Lim && (float)eorData.EOR_Peak_Torque > (float)eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle >= (long)eorData.EOR_Angle_High_Lim && (float)eorData.EOR_Peak_Torque < (float)eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueLowLimit();
            }
            else
            {
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }
            // The overall status depends only on the fault-code check, so it can show failure even
            // when both limits were met, and the other way round.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }
            // A total of zero hides the counter text. For example, gang count 3 of 5 shows "3/5"
            // and fills the bar to 3 out of 5.
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count + "/" + eorData.CL_Total_GangCount;
            }
            else { TxtGangCount.Text = string.Empty; }
        }

        /// <summary>
        /// Low limit is checked first and a value equal to it passes. A value equal to the high
        /// limit fails; for example, low 10, high 90 and peak 90 is marked high.
        /// </summary>
        private void ValidateEORAngleUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Angle < (long)eorData.EOR_Angle_Low_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
                return;
            }
            if (eorData.EOR_Peak_Angle >= (long)eorData.EOR_Angle_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                return;
            }
            SetEORSuccessCycle_AngleLimit();
        }

        /// <summary>
        /// Both torque limits are inclusive; for example, low 5, high 20 and peak 20 still passes
        /// and gets white text.
        /// </summary>
        private void ValidateEORTorqueUI(EORModel eorData)
        {
            if ((float)eorData.EOR_Peak_Torque < (float)eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                return;
            }
            if ((float)eorData.EOR_Peak_Torque > (float)eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_TorqueHighLimit();
                return;
            }
            SetEORSuccessCycle_TorqueLimit();
        }

        /// <summary>
        /// Shows the end-of-run footer when it is hidden and fills it, then schedules a hide after
        /// four seconds, even when eorInfo is null. Earlier scheduled hides are not removed, so
        /// with several records in a row the footer closes four seconds after the first one. It
        /// needs the handler from OnStart.
        /// </summary>
        public void EORData(EORModel eorInfo)
        {
            mActivity.RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                    }
                    UpdateEORUI(eorInfo);
                }
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    if (EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }
                }), 4000);
            });
        }

        public override void OnStart()
        {
            base.OnStart();
            // Handler() binds to the Looper of the current thread, which is the UI thread in
            // OnStart, so the delayed runnables can change views.
            handler = new Handler();
            ConnectToTool();

            if (QxController.IsConnected)
            {
                if (updatedList.Count > 0)
                {


                    // Shows the cached list right away, before any new data arrives from the tool.
                    customAdapter = new ConfigurationListAdapter(mActivity, updatedList, listener, this);
                    listView.SetAdapter(customAdapter);

                }

                // A pending "read more" request shows the blocking backup dialog and asks for full
                // "ConfigData" for the page of the current configuration. The flag is cleared only
                // when both the listener and UpdateConfig exist, so otherwise the request is
                // retried on the next start.
                if (QxToolManager.GetInstance().ReadMoreConfiguration)
                {
                    CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.backup_in_progress_title), Resources.GetString(Resource.String.backup_in_progress_body), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    if (mOnToolConfigurationUpdateListener != null)
                    {
                        // Resets the shared configuration counter before each page request.
                        Constants.configId = 0;
                        if (QxToolManager.GetInstance().UpdateConfig != null)
                        {
                            // Config_ID is one-based and the page lookup takes a zero-based index,
                            // hence the - 1.
                            mOnToolConfigurationUpdateListener.UpdateToolConfiguration("ConfigData",
                        QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1));
                            QxToolManager.GetInstance().ReadMoreConfiguration = false;
                        }

                    }

                }
                else
                {
                    // Without a pending full read, only the latest data for the current
                    // configuration page is requested.
                    if (mOnToolConfigurationUpdateListener != null)
                    {
                        Constants.configId = 0;
                        if (QxToolManager.GetInstance().UpdateConfig != null)
                        {
                            mOnToolConfigurationUpdateListener.UpdateToolConfiguration("UpdateLatestConfigData",
                            QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1));
                        }

                    }
                }
            }
            else
            {
                mActivity.SetBottomBarNotifications(Resources.GetString(Resource.String.please_connect_tool));
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Returning true only while the footer is visible lets swipes close it without the
            // list also scrolling; otherwise the list handles the touch as usual.
            bool handled = false;
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
                handled = true;
            }
            return handled;
        }

        public void OpenActivity()
        {
            Intent intent = new Intent(mActivity, typeof(EndOfRunActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// The pagenumber argument is ignored; the page always comes from the current UpdateConfig.
        /// </summary>
        public void UpdatePageData(int pagenumber)
        {
            if (mOnToolConfigurationUpdateListener != null)
            {
                mOnToolConfigurationUpdateListener.UpdateToolConfiguration("UpdateLatestConfigData",
                                   QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1));
            }
        }

        /// <summary>
        /// Handles a tapped row. When the current configuration already has steps, the strategy
        /// flags are set from the shared lists and the settings screen opens. When it has none and
        /// a tool is connected, the strategy picker opens. Otherwise the user is told to connect.
        /// An out-of-range position in the lists throws and is swallowed.
        /// </summary>
        public void PassdataToToolSettings(string title, int position)
        {
            try
            {
                activeConfig = position;
                navigationbarTitle = title;
                if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps > 0)
                {
                    string userMode = Utility.GetSelectedUserMode();
                    // A stored value of 2 at this position marks the prevailing-torque strategy;
                    // UpdateStrategy writes 0 for torque, 1 for angle and 2 for the third option.
                    if (HomeToolSettingsFragment.PrevailingStrategyList != null && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0 && HomeToolSettingsFragment.PrevailingStrategyList[position] == 2)
                    {
                        HomeToolSettingsFragment.IsPrevailingStrategy = true;
                        ConfigurationListAdapter.isPrivalingTorque = true;
                    }
                    else
                    {
                        HomeToolSettingsFragment.IsPrevailingStrategy = false;
                        ConfigurationListAdapter.isPrivalingTorque = false;
                    }

                    // The torque-angle strategy is recognised only in industrial user mode, using
                    // the same code 2 in its own list.
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.InvariantCultureIgnoreCase)
                        && HomeToolSettingsFragment.TorqueAngleStrategyList != null && HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0 && HomeToolSettingsFragment.TorqueAngleStrategyList[position] == 2)
                    {
                        HomeToolSettingsFragment.IsTorqueAngleStrategy = true;
                    }
                    else
                    {
                        HomeToolSettingsFragment.IsTorqueAngleStrategy = false;
                    }

                    isDataSent = true;
                    // The page start index for the configuration is computed before the controller
                    // is asked for that page.
                    int configPageStartIdx = QxToolManager.GetInstance().UpdateActiveConfigurationPage(position);
                    Constants.ToolConfigurationID = position;
                    HomeToolSettingsFragment.groupPosition = 0;
                    controller.EditConfigurationsData(configPageStartIdx);
                    string KEY_TOOLSETTINGS_FRAGMENT = Constants.KEY_TOOLSETTINGS_FRAGMENT;
                    FragmentHelper.PushFragments(mActivity, KEY_TOOLSETTINGS_FRAGMENT, new HomeToolSettingsFragment(), true);
                    mActivity.SetToolbarTitle(title);

                    MainActivity mainActivity = Activity as MainActivity;
                    if (mainActivity != null)
                    {
                        // Marks the settings item in the navigation drawer so it matches the
                        // pushed fragment.
                        mainActivity.navigationView.SetCheckedItem(Resource.Id.nav_settings);
                    }
                }
                else if (QxController.IsConnected)
                {
                    // Saved so UpdateStrategy, reached from the dialog or after a passcode, knows
                    // which configuration to write.
                    stepId = position;
                    List<string> value = new List<string>();
                    // In both modes the third radio option, index 2, falls through to the last two
                    // branches of UpdateStrategy. In industrial mode it means torque-angle,
                    // otherwise prevailing torque.
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.InvariantCultureIgnoreCase))
                    {
                        value.Add(Resources.GetString(Resource.String.torque_control));
                        value.Add(Resources.GetString(Resource.String.angle_control));
                        value.Add(Resources.GetString(Resource.String.torque_angle_control));
                        // Resets the stored strategy to 0 just before the dialog reads its
                        // preselected position.
                        Utility.UpdateSelectedStrategy(0);
                        CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.select_strategy), Utility.GetSelectedStrategyPostion(), value, true, true, this, AlertDialogIdentifiers.STRATEGY_SELECTED);
                    }
                    else
                    {
                        value.Add(Resources.GetString(Resource.String.torque_control));
                        value.Add(Resources.GetString(Resource.String.angle_control));
                        value.Add(Resources.GetString(Resource.String.prevailing_torque_control));
                        Utility.UpdateSelectedStrategy(0);
                        CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.select_strategy_simple_statergy), Utility.GetSelectedStrategyPostion(), value, true, true, this, AlertDialogIdentifiers.STRATEGY_SELECTED);
                    }
                }
                else
                {
                    mActivity.SetBottomBarNotifications(Resources.GetString(Resource.String.please_connect_tool));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passcode callback. PASS_CODE comes from the strategy flow and WARNING_MESSAGE from the
        /// active-configuration flow; other identifiers are ignored.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {

            switch (dialogEnum)
            {

                case AlertDialogIdentifiers.PASS_CODE:
                    ValidateToolPasscode(passcode);
                    break;
                case AlertDialogIdentifiers.WARNING_MESSAGE:
                    ValidateActiveConfig(passcode);
                    break;
            }
        }
        private void ShowValidationDialog(string message)
        {
            // Closes any open alert first so the incorrect-passcode message is the only one shown.
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.incorrect_passcode), message, false, false, true, this, AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG);
        }

        /// <summary>
        /// A correct passcode goes on to UpdateStrategy with the strategy already stored in
        /// selectedStrategy.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                UpdateStrategy();
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.warning_msg_admin_passcode));
            }
        }

        /// <summary>
        /// Uses the activeConfig stored by SetActiveConfig, so the confirmation shows the
        /// configuration the user picked.
        /// </summary>
        private void ValidateActiveConfig(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                mActivity.RunOnUiThread(() =>
                {

                    CustomAlertDialog.DismissDialog();
                    CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.warning), Resources.GetString(Resource.String.warning_msg_for_active_config) + (activeConfig + 1) + " " + Resources.GetString(Resource.String.active), false, true, true, this, AlertDialogIdentifiers.ACTIVECONFIGURATIONDIALOG);

            });
                
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.warning_msg_admin_passcode));
            }
        }

        /// <summary>
        /// It is async void, so callers cannot await it. The try block covers the code after the
        /// await, and exceptions there still reach the catch below.
        /// </summary>
        public async void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            try
            {
                switch (dialogEnum)
                {

                    case AlertDialogIdentifiers.STEPSNOTCONFIGUREDDIALOG:
                        // Only a four-second loading overlay is shown; nothing is sent to the
                        // tool.
                        AndHUD.Shared.Show(mActivity, "Loading...Please wait", 100,
                           MaskType.Clear, TimeSpan.FromSeconds(4));

                        break;

                    case AlertDialogIdentifiers.ACTIVECONFIGURATIONDIALOG:

                        if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null)
                        {
                            // The configsData key is activeConfig * 10 + 100. For display versions
                            // starting with "100." or "12", indexes above 9 add 2000 more. For
                            // example, index 3 gives 130, and index 12 gives 2220 with such a
                            // version or 220 without one. A missing key throws and leads to the
                            // catch path.
                            if ((QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("100.")
                                || QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("12")))
                            {
                                if (activeConfig > 9)
                                {
                                    Constants.StepsProgrammedInConfig1 = QxToolManager.GetInstance().configsData[activeConfig * 10 + 100 + 2000].Cur_Num_Steps;
                                }
                                else
                                {
                                    Constants.StepsProgrammedInConfig1 = QxToolManager.GetInstance().configsData[activeConfig * 10 + 100].Cur_Num_Steps;
                                }
                            }
                            else
                            {
                                Constants.StepsProgrammedInConfig1 = QxToolManager.GetInstance().configsData[activeConfig * 10 + 100].Cur_Num_Steps;
                            }
                        }
                        else
                        {
                            Constants.StepsProgrammedInConfig1 = QxToolManager.GetInstance().configsData[activeConfig * 10 + 100].Cur_Num_Steps;
                        }

                        // These flags and IDs are set before the controller call, so any response
                        // handling already sees the new active configuration.
                        QxToolManager.GetInstance().ReadConfigurationRequest = true;
                        Constants.ToolConfigurationID = activeConfig;
                        EditToolSettingsActivity.isDataSent = false;
                        isDataSent = true;
                        HomeToolSettingsFragment.groupPosition = 0;
                            // The tool takes a one-based configuration number.
                            controller.SetActiveToolConfiguration(activeConfig + 1);
                        AndHUD.Shared.Show(mActivity, "Loading...Please wait", 100, 
                           MaskType.Clear, TimeSpan.FromSeconds(5));
                        

                        // After a 200 ms pause the usage-data request is scheduled for three
                        // seconds later, and then the write result flag is checked.
                        await Task.Delay(200);

                        handler.PostDelayed(new Java.Lang.Runnable(() =>
                            {
                            controller.ToolUsageData();
                            }), 3000);

                      // If the parser reports that the write did not reach the tool, an alert is
                      // shown and the method returns; the usage-data request already scheduled
                      // still runs.
                      if (!CommandParser.isdatasenttotool)
                        {
                            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.alert), "Could not write to tool", false, true, true, this, AlertDialogIdentifiers.BOOTLOADER_FILE);
                            return;
                        }

                            break;

                }

            }
            catch (Exception)
            {
                // Any failure, such as a missing configsData key or missing tool info, is handled
                // like a pending full read: the backup dialog is shown and full "ConfigData" is
                // requested for the current page.
                CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.backup_in_progress_title), Resources.GetString(Resource.String.backup_in_progress_body), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                if (mOnToolConfigurationUpdateListener != null)
                {
                    Constants.configId = 0;
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        mOnToolConfigurationUpdateListener.UpdateToolConfiguration("ConfigData",
                      QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1));
                        QxToolManager.GetInstance().ReadMoreConfiguration = false;
                    }

                }
            }
        }

        public void OnCancel()
        {

        }

        public void OnConnect(string toolId, string toolModelNumber, string toolSerialNumber)
        {

        }
        public void OnResponse(string str)
        {

        }

        /// <summary>
        /// Returns an already completed task, so an awaiting caller continues at once.
        /// </summary>
        public Task OnBackup(ToolMetaData metadata, Dictionary<string, string> backup)
        {
            return Task.CompletedTask;
        }
        public void OnRestore(string str)
        {
        }
        public void OnError(string errorMsg)
        {

        }

        #region IResponseListener Implementation

        /// <summary>
        /// These response callbacks have empty bodies, so connection, backup, restore and save
        /// events do not change this fragment.
        /// </summary>
        public void ConnectedToolInformation(ToolInformation ToolInfo)
        {
        }

        public void ToolPasscode(string Passcode)
        {
        }

        public void RestoreValidationListenerHandler(string msg, bool success)
        {
        }

        public void ValidateWritePermissionsInBackup()
        {
        }

        public void ToolConfiguration(Dictionary<string, string> ToolConfig)
        {
        }

        public void SaveConfiguration(ToolMetaData metadata, Dictionary<string, string> ToolConfiguration)
        {
        }
        public void LoadConfiguration(string str)
        {
        }
        public void SaveToolCycleLogs(ConcurrentDictionary<string, string> ToolCycleLogs)
        {
        }
        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }

        public void ConnectedToolStatus(ToolInformation toolInformation)
        {
        }

        public void OnToolConnected(string message)
        {
        }

        public void OnToolDisconnected()
        {
        }


        public void IsFileExists(bool FileExists)
        {
        }

        public void OnBackupCompleted(string message, string filename)
        {
        }

        public void OnRestoreCompleted(string message)
        {
        }

        public void RestoreValidationsHandler(string message)
        {
        }

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }

        public void OnSaveConfigurationCompleted(string message, string filename)
        {
        }

        public void OnLoadConfiguration(string message)
        {
        }

        public void OnSaveToolCycleLogs(string message)
        {
        }
        #endregion
        /// <summary>
        /// Fills one step with angle-strategy defaults. Without tool info the torque default stays
        /// at 100 and the free speed at the library default; with tool info both come from the
        /// tool's max torque and motor data. It also changes shared state: the stored strategy and
        /// UpdateConfig.DisplayUnit.
        /// </summary>
        private void DefaultAngleValues(CustomConfigurationData customConfigurationData)
        {
            float AnglePrevTorque = 0.0f;
            // In case HTOP the Torque value will be 0 so keep the default value.
            float Torque = 100.0f;
            float DefAngleFreeSpeed = ToolTighteningStrategyDefaults.ANGLE_STEP_FREE_SPEED;
            float DefAngleThreshold = 0.0f;
            if (QxToolManager.GetInstance().ToolInfo != null)
            {

                Torque = Util.GetPercentVal(QxToolManager.GetInstance().ToolInfo.ToolMaxTorque, 25.0f);
                uint maxMotorSpeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;
                // Tools with max torque of 200 or more keep a fractional output speed; smaller
                // tools round up to whole RPM, so 412.3 becomes 413. The speed is then stored in
                // the Float or the RPM fields to match.
                if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                {
                    DefAngleFreeSpeed = Util.ToolOutputSpeedInRPM(maxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                }
                else
                {
                    DefAngleFreeSpeed = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(maxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                }
            }

            Util.TorqueUnits torqueUnit = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());

            Util.UpdateTorqueParams(ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_LOW_LIMIT, Util.TorqueUnits.Nm, torqueUnit);
            Util.UpdateTorqueParams(Torque, Util.TorqueUnits.Nm, torqueUnit);
            Util.UpdateTorqueParams(AnglePrevTorque, Util.TorqueUnits.Nm, torqueUnit);

            customConfigurationData.Target = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE;
            customConfigurationData.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
            customConfigurationData.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
            customConfigurationData.Torque_High_Limit = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
            customConfigurationData.Torque_Low_Limit = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_LOW_LIMIT;
            customConfigurationData.ShiftdownPoint = 0;
            customConfigurationData.Threshold = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
            customConfigurationData.Strategy = (int)Utility.AngleIndex;
            // IsPrevailingStrategy has to be set before this runs; UpdateStrategy does so first.
            // In that case both speeds use the 80 percent constant, otherwise the 100 percent
            // constant. The shift-down speed of smaller tools is the exception and uses 20.
            if (HomeToolSettingsFragment.IsPrevailingStrategy)
            {
                if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                {
                    customConfigurationData.FreeSpeedInFloat = (float)Math.Round(Util.GetPercentVal(DefAngleFreeSpeed, Constants.TIGHTENINGSPEED_80_PERCENT), 2);
                    customConfigurationData.ShiftDownSpeedInFloat = (float)Math.Round(Util.GetPercentVal(DefAngleFreeSpeed, Constants.TIGHTENINGSPEED_80_PERCENT), 2);
                }
                else
                {
                    customConfigurationData.FreeSpeedInRPM = (int)Math.Round(Util.GetPercentVal(DefAngleFreeSpeed, Constants.TIGHTENINGSPEED_80_PERCENT), 2);
                    customConfigurationData.ShiftDownSpeedInRPM = (int)Math.Round(Util.GetPercentVal(DefAngleFreeSpeed, Constants.TIGHTENINGSPEED_80_PERCENT), 2);
                }
            }
            else
            {
                if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                {
                    customConfigurationData.FreeSpeedInFloat = (float)Math.Round(Util.GetPercentVal(DefAngleFreeSpeed, Constants.TIGHTENINGSPEED_100_PERCENT), 2);
                    customConfigurationData.ShiftDownSpeedInFloat = (float)Math.Round(Util.GetPercentVal(DefAngleFreeSpeed, Constants.TIGHTENINGSPEED_100_PERCENT), 2);
                }
                else
                {
                    // Ceiling already gives a whole number, so rounding to two decimals does not
                    // change it before the int cast.
                    customConfigurationData.FreeSpeedInRPM = (int)Math.Round(Math.Ceiling(Util.GetPercentVal(DefAngleFreeSpeed, Constants.TIGHTENINGSPEED_100_PERCENT)), 2);
                    customConfigurationData.ShiftDownSpeedInRPM = (int)Math.Round(Math.Ceiling(Util.GetPercentVal(DefAngleFreeSpeed, 20)), 2);
                }
            }

            // UpdateStrategy overwrites this stored strategy later with the user's actual choice.
            Utility.UpdateSelectedStrategy((int)Utility.AngleIndex);
            customConfigurationData.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
            customConfigurationData.Step_Timeout = ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
            customConfigurationData.Direction = Constants.DirectionCW;
            // The app's torque-unit setting is written into UpdateConfig first and then copied
            // into the step, so both carry the same display unit.
            string selectedDisplay = AppSettingsFragment.selectedTorqueUnits;
            TorqueUnitSelected(selectedDisplay);
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                customConfigurationData.DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit;
            }

        }

        /// <summary>
        /// Fills one step with torque-strategy defaults. When tool info is missing, ToolMaxTorque
        /// stays 0, so shift-down, threshold and both limits fall back to library constants. Free
        /// speed then stays 0 and goes through the whole-RPM branch as 0.
        /// </summary>
        private void DefaultTorqueValues(CustomConfigurationData customConfigurationData)
        {
            float ToolMaxTorque = 0.0f;
            float HighLimit = 0.0f;
            float LowLimit = 0.0f;
            float ShiftDown = 0.0f;
            float thresholdTorque = 0.0f;
            float FreeSpeed = 0f;

            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                ToolMaxTorque = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                // The high and low limits are computed around a base of 1 with the 120 and 80
                // percent constants, matching the fixed target of 1 set below.
                HighLimit = Util.GetPercentVal(1f, Constants.TIGHTENINGSPEED_120_PERCENT);
                LowLimit = Util.GetPercentVal(1f, Constants.TIGHTENINGSPEED_80_PERCENT);
                ShiftDown = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 25f);
                thresholdTorque = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, Constants.TIGHTENINGSPEED_50_PERCENT);
                uint maxMotorSpeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;
                if(ToolMaxTorque >= 200f)
                {
                    FreeSpeed = Util.ToolOutputSpeedInRPM(maxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                }
                else
                {
                    FreeSpeed = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(maxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                }
            }
            string selectedDisplay = AppSettingsFragment.selectedTorqueUnits;

            customConfigurationData.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
            customConfigurationData.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
            customConfigurationData.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
            // The 200 cut-off matches the one in DefaultAngleValues: fractional speeds for large
            // tools, rounded-up whole RPM for smaller ones.
            if (ToolMaxTorque >= 200f)
            {
                var FreeShiftDownSpeed = Math.Round(Util.GetPercentVal(FreeSpeed, Constants.TIGHTENINGSPEED_100_PERCENT), 2);
                customConfigurationData.FreeSpeedInFloat = (float)FreeShiftDownSpeed;
                customConfigurationData.ShiftDownSpeedInFloat = (float)Math.Round(Util.GetPercentVal(FreeSpeed, Constants.TIGHTENINGSPEED_20_PERCENT), 2);
            }
            else
            {
                var FreeShiftDownSpeed = Math.Ceiling(Util.GetPercentVal(FreeSpeed, Constants.TIGHTENINGSPEED_100_PERCENT));
                customConfigurationData.FreeSpeedInRPM = (int)FreeShiftDownSpeed;
                customConfigurationData.ShiftDownSpeedInRPM = (int)Math.Round(Math.Ceiling(Util.GetPercentVal(FreeSpeed, Constants.TIGHTENINGSPEED_20_PERCENT)), 2);
            }
            customConfigurationData.ShiftdownPoint = ToolMaxTorque != 0f ? ShiftDown : ToolTighteningStrategyDefaults.TORQUE_THRESHOLD__SHIFTDOWN;
            
            customConfigurationData.Step_Timeout = ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
            customConfigurationData.Threshold = ToolMaxTorque != 0f ? thresholdTorque : ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
            customConfigurationData.Strategy = (int)Utility.TorqueIndex;
            Utility.UpdateSelectedStrategy((int)Utility.TorqueIndex);
            customConfigurationData.Target = 1f;


            customConfigurationData.Torque_High_Limit = ToolMaxTorque != 0f ? HighLimit : ToolTighteningStrategyDefaults.TORQUE_HIGH_LIMIT;
            customConfigurationData.Torque_Low_Limit = ToolMaxTorque != 0f ? LowLimit : ToolTighteningStrategyDefaults.TORQUE_LOW_LIMIT;
            customConfigurationData.Direction = 1;


            TorqueUnitSelected(selectedDisplay);

            customConfigurationData.DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit;

        }
        /// <summary>
        /// Maps the display names "Nm", "In-lbs", "Ft-lbs" and "d-Nm" to unit constants. Any other
        /// string leaves UpdateConfig.DisplayUnit unchanged.
        /// </summary>
        public void TorqueUnitSelected(string TorqueUnit)
        {
            switch (TorqueUnit)
            {
                case "Nm":
                    QxToolManager.GetInstance().UpdateConfig.DisplayUnit = Constants.Nm;
                    break;
                case "In-lbs":
                    QxToolManager.GetInstance().UpdateConfig.DisplayUnit = Constants.Inlb;
                    break;
                case "Ft-lbs":
                    QxToolManager.GetInstance().UpdateConfig.DisplayUnit = Constants.Ftlb;
                    break;
                case "d-Nm":
                    QxToolManager.GetInstance().UpdateConfig.DisplayUnit = Constants.dNm;
                    break;
            }
        }
        #region IRadioGroupAlertDialogListener
        /// <summary>
        /// The choice is stored before any passcode prompt, because ValidateToolPasscode later
        /// calls UpdateStrategy without an index. Other dialog identifiers are ignored.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {
            try
            {
                if (dialogEnum == AlertDialogIdentifiers.STRATEGY_SELECTED)
                {
                    selectedStrategy = SelectedIndex;
                    if (QxToolManager.GetInstance().ValidateWritePermissions())
                    {
                        UpdateStrategy();
                    }
                    else
                    {
                        CustomPasscodeAlertDialog.ShowPasscodeDialog(
                            mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                    }
                }
            }
            catch (Exception e)
            {
                string error = e.Message; ;
            }
        }
        #endregion IRadioGroupAlertDialogListener
        /// <summary>
        /// Applies the chosen strategy to configuration stepId on a timed schedule. Torque or angle
        /// writes one step after two seconds. Torque-angle or prevailing writes its steps after
        /// four seconds. After seven seconds the settings screen is pushed. All of it needs the
        /// handler from OnStart, and any exception stops the remaining steps.
        /// </summary>
        public  void UpdateStrategy()
        {            
            try
            {
                mActivity.RunOnUiThread(() =>
                {                     AndHUD.Shared.Show(mActivity, "Loading...Please wait", 170, MaskType.Clear, TimeSpan.FromSeconds(5)); });
                
                if (selectedStrategy == (int)Utility.TorqueIndex)
                {
                    // The "LastPageConfigData" request uses the page start of the current
                    // configuration plus 9; for example, a start of 100 requests 109.
                    var configPageStartIdx1 = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                    mOnToolConfigurationUpdateListener.UpdateToolConfiguration("LastPageConfigData", configPageStartIdx1 + 9);
                    if (HomeToolSettingsFragment.PrevailingStrategyList != null && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0)
                    {
                        // Removing and inserting at stepId replaces that entry with 0, the torque
                        // code; an index outside the list throws.
                        HomeToolSettingsFragment.PrevailingStrategyList.RemoveAt(stepId);
                        HomeToolSettingsFragment.PrevailingStrategyList.Insert(stepId, 0);
                    }

                    if (HomeToolSettingsFragment.TorqueAngleStrategyList != null && HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0)
                    {
                        HomeToolSettingsFragment.TorqueAngleStrategyList.RemoveAt(stepId);
                        HomeToolSettingsFragment.TorqueAngleStrategyList.Insert(stepId, 0);
                    }
                    ConfigurationListAdapter.isPrivalingTorque = false;
                    Constants.StepsProgrammedInConfig1 = 1;
                    HomeToolSettingsFragment.IsPrevailingStrategy = false;
                    HomeToolSettingsFragment.IsTorqueAngleStrategy = false;
                    HomeToolSettingsFragment.PreviousStrategy = Constants.KEY_TORQUE;
                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                    // The last argument, 0 here and 1 in the angle branch, is the same strategy
                    // code written into the lists.
                    controller.SetToolConfigurationToAddOneStep(QxToolManager.GetInstance().ToolConfiguration, " ",stepId, 0);
                    }), 2000);
                    isDataSent = true;
                    UpdatePrevailingStrategy = true;
                    UpdateTorqueAngle = true;
                }

                else if (selectedStrategy == (int)Utility.AngleIndex)
                {
                    var configPageStartIdx2 = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                    mOnToolConfigurationUpdateListener.UpdateToolConfiguration("LastPageConfigData", configPageStartIdx2 + 9);
                    if (HomeToolSettingsFragment.PrevailingStrategyList != null && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0)
                    {
                        // Replaces the entry at stepId with 1, the angle code.
                        HomeToolSettingsFragment.PrevailingStrategyList.RemoveAt(stepId);
                        HomeToolSettingsFragment.PrevailingStrategyList.Insert(stepId, 1);
                    }

                    if (HomeToolSettingsFragment.TorqueAngleStrategyList != null && HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0)
                    {
                        HomeToolSettingsFragment.TorqueAngleStrategyList.RemoveAt(stepId);
                        HomeToolSettingsFragment.TorqueAngleStrategyList.Insert(stepId, 1);
                    }
                    ConfigurationListAdapter.isPrivalingTorque = false;
                    Constants.StepsProgrammedInConfig1 = 1;
                    HomeToolSettingsFragment.IsPrevailingStrategy = false;
                    HomeToolSettingsFragment.IsTorqueAngleStrategy = false;
                    HomeToolSettingsFragment.PreviousStrategy = Constants.KEY_ANGLE;
                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                    controller.SetToolConfigurationToAddOneStep(QxToolManager.GetInstance().ToolConfiguration, " ",stepId, 1);
                    }), 2000);
                    isDataSent = true;
                    UpdatePrevailingStrategy = true;
                    UpdateTorqueAngle = true;
                }

                else if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.InvariantCultureIgnoreCase))
                {
                    customConfigurationDatas = new List<CustomConfigurationData>();
                    CustomConfigurationData customConfigurationData1 = new CustomConfigurationData();
                    DefaultTorqueValues(customConfigurationData1);
                    customConfigurationDatas.Add(customConfigurationData1);
                    CustomConfigurationData customConfigurationData2 = new CustomConfigurationData();
                    DefaultAngleValues(customConfigurationData2);
                    customConfigurationDatas.Add(customConfigurationData2);
                    // Here stepId, the tapped row, is used directly as the configuration index.
                    int configPageStartIdx = QxToolManager.GetInstance().UpdateActiveConfigurationPage(stepId);
                    Constants.ToolConfigurationID = stepId;                    
                    HomeToolSettingsFragment.groupPosition = 0;
                    controller.EditConfigurationsData(configPageStartIdx);
                    HomeToolSettingsFragment.IsTorqueAngleStrategy = true;
                    Constants.StepsProgrammedInConfig1 = 2;
                    if (HomeToolSettingsFragment.TorqueAngleStrategyList != null && HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0)
                    {
                        HomeToolSettingsFragment.TorqueAngleStrategyList.RemoveAt(stepId);
                        HomeToolSettingsFragment.TorqueAngleStrategyList.Insert(stepId, 2);
                    }
                    UpdateTorqueAngle = true;
                    HomeToolSettingsFragment.IsTorqueAngleStrategy = true;
                    HomeToolSettingsFragment.PreviousStrategy = Constants.KEY_TORQUEANGLE;

                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                    if (QxToolManager.GetInstance().ToolConfiguration != null)
                    {
                        controller.ToolConfiguration_TorqueAngle(QxToolManager.GetInstance().ToolConfiguration, stepId, customConfigurationDatas);
                        }
                    }), 4000);
                }
                
                else
                {
                    // Set before the defaults are built so that DefaultAngleValues picks the 80
                    // percent speeds for both angle steps.
                    HomeToolSettingsFragment.IsPrevailingStrategy = true;
                    
                    var finalAngleStep = new CustomConfigurationData();
                    PrevailingStepsData = new List<CustomConfigurationData>();     
                    Constants.StepsProgrammedInConfig1 = 3;
                    DefaultAngleValues(finalAngleStep);
                    ConfigurationListAdapter.isPrivalingTorque = true;

                    var angle2 = new CustomConfigurationData();
                    DefaultAngleValues(angle2);

                    var torque = new CustomConfigurationData();
                    DefaultTorqueValues(torque);

                    var configPageStartIdx = QxToolManager.GetInstance().UpdateActiveConfigurationPage(stepId);
                    Constants.ToolConfigurationID = stepId;
                    
                    HomeToolSettingsFragment.groupPosition = 0;
                    controller.EditConfigurationsData(configPageStartIdx);
                    PrevailingStepsData.Add(finalAngleStep);
                    PrevailingStepsData.Add(angle2);
                    PrevailingStepsData.Add(torque);

                    // Replaces the entry at stepId with 2, the prevailing code read back by
                    // PassdataToToolSettings.
                    if (HomeToolSettingsFragment.PrevailingStrategyList != null && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0)
                    {
                        HomeToolSettingsFragment.PrevailingStrategyList.RemoveAt(stepId);
                        HomeToolSettingsFragment.PrevailingStrategyList.Insert(stepId, 2);
                    }
                    HomeToolSettingsFragment.PreviousStrategy = Constants.KEY_PREVAILINGTORQUE;
                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                        if (QxToolManager.GetInstance().ToolConfiguration != null)
                        {
                     // Sends the three steps in list order: final angle, angle, torque.
                     controller.ToolConfiguration_PrevailingTorque(QxToolManager.GetInstance().ToolConfiguration, stepId, PrevailingStepsData);
                            }
                    }), 4000);
                    UpdatePrevailingStrategy = true;
                }
                // Overwrites the strategy that the default builders stored, so the user's choice
                // is what remains.
                Utility.UpdateSelectedStrategy(selectedStrategy);
                // Seven seconds lets the two- and four-second writes run first; then the
                // configuration page is requested and the settings fragment is pushed with the
                // title saved earlier.
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    isDataSent = true;
                    var configPageStartIdx = QxToolManager.GetInstance().UpdateActiveConfigurationPage(stepId);
                    Constants.ToolConfigurationID = stepId;
                    
                    HomeToolSettingsFragment.groupPosition = 0;
                    controller.EditConfigurationsData(configPageStartIdx);
                    string KEY_TOOLSETTINGS_FRAGMENT = Constants.KEY_TOOLSETTINGS_FRAGMENT;
                    FragmentHelper.PushFragments(mActivity, KEY_TOOLSETTINGS_FRAGMENT, new HomeToolSettingsFragment(), true);
                    mActivity.SetToolbarTitle(navigationbarTitle);

                    MainActivity mainActivity = Activity as MainActivity;
                    if (mainActivity != null)
                    {
                        mainActivity.navigationView.SetCheckedItem(Resource.Id.nav_settings);
                    }                    
                }), 7000);
                // Runs straight away, before any of the delayed work, so the strategy or passcode
                // dialog closes while the loading overlay stays up.
                CustomAlertDialog.DismissDialog();
            }
            catch (Exception)
            {

            }
        }


        public  void TorqueAngleStrategy()
        {
            // Appends 32 zeros (the torque code) instead of resetting the list, so a second call
            // leaves 64 entries. The list must already exist.
            for (int i = 1; i <= 32; i++)
            {
                HomeToolSettingsFragment.TorqueAngleStrategyList.Add(0);
            }
        }

        public void PrevailingStrategy()
        {
            // Same as TorqueAngleStrategy but for the prevailing-strategy list: 32 zeros are
            // appended to whatever is already there.
            for (int i = 1; i <= 32; i++)
            {
                HomeToolSettingsFragment.PrevailingStrategyList.Add(0);
            }
        }

    }
}
