/*
 * Runs the tool settings screen. It binds the setting rows and value labels of one inflated
 * layout, routes their clicks and swipes back to this fragment, and shows the ETS mode and the
 * sections that match the current strategy, using shared tool state. OnAttach makes the fragment
 * the host MainActivity's communicator and listener. OnCreateView then inflates the layout and
 * runs InitComp. OnResume rereads tool info and general configuration from QxToolManager and
 * redraws the ETS rows. InitComp has to run before OnResume or any click, because the handlers
 * shown here read the fields it fills. UpdateViews chooses which section group is visible from the
 * selected user mode and strategy.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Android.Content;

using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using static Android.Views.View;

namespace MileLia.Droid.ViewController.Fragments
{
    public partial class ToolsSettingsFragment : Android.Support.V4.App.Fragment, IOnClickListener,
         MainActivity.IFragmentCommunicator, IRadioGroupAlertDialogListener,
         IPasscodeAlertDialogListener, IAlertDialogListener, ISwipeGestureListener, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// Built in OnCreateView around a SwipeGestureListener that reports back to this fragment
        /// through ISwipeGestureListener.
        /// </summary>
        GestureDetector _detector;
        Handler handler;

        LinearLayout LLDefaultToolSettings;
        LinearLayout LLToolTorqueAnlge;
        LinearLayout LLToolAdvanceSettings;

        ImageView BGImageView;

        RelativeLayout RLTaETSMode;
        RelativeLayout RLTaETSModeTA;

        LinearLayout StepsLinearLayout;
        LinearLayout llAdvanceSettings;
        ImageView CollapseStep1;

        ScrollView scrollView;

        RelativeLayout RlStrategy;
        RelativeLayout RlTaStrategy;

        RelativeLayout RLTorqueTarget;
        RelativeLayout RLHighLimit;
        RelativeLayout RLLowLimit;
        RelativeLayout rlAngleHighLimit;
        RelativeLayout RLTargetValue;
        RelativeLayout RLAngleLowLimit;
        RelativeLayout RLTorqueAdvanced;

        RelativeLayout RLFreeSpeed;
        RelativeLayout RLShiftDownSpeed;
        RelativeLayout RLShiftDownPoint;
        RelativeLayout RLTorqueThreshold;


        RelativeLayout RLAccleration;
        RelativeLayout RLStepTimeOut;

        RelativeLayout RlTaTorqueAdvanced;
        RelativeLayout RlTaTorqueHighLimt;

        RelativeLayout RlTaAngleAdvanced;

        RelativeLayout RlTaAnglehighLimit;
        RelativeLayout RlTaAngleLowLimit;
        RelativeLayout RlTaFreeSpeed;
        RelativeLayout RlTaTorqueFreeSpeed;
        RelativeLayout RlTaTargetTorqueVal;
        RelativeLayout RlTaAngleLowLimt;
        RelativeLayout RlTaAngleHighLimt;
        RelativeLayout RlTaTargetAngleVal;
        RelativeLayout RlTaTorqueHighLimit;

        TextView TxtStrategySelected;
        TextView TxtTarget;
        TextView TxtHighLimit;
        TextView TxtLowLimit;
        TextView TxtAHighLimit;
        TextView TxtALowLimit;
        TextView TxtTorqueAdvanced;
        TextView TxtTargetTorqueVal;
        TextView TxtTargetTorqueValUnit;
        TextView TxtTorqueHighLimitSelected;
        TextView TxtTorqueLowLimitSelected;
        TextView TxtAngleHighLimitSelected;
        TextView TxtAngleLowLimitSelected;
        TextView TxtFreeSpeedVal;
        TextView TxtShiftDownSpeed;
        TextView TxtShiftDownSpeedVal;
        TextView TxtShiftDownPointVal;
        TextView TxtTorqueThresholdVal;
        TextView TxtAcclerationVal;
        TextView TxtStepTimeOutVal;
        TextView TxtETSModeSelected;
        TextView TxtETSModeSelectedTA;


        ImageView ImgTarget;
        ImageView ImgTorqueAdvancedHide;
        ImageView ImgTaAngleAdvancedHide;
        ImageView ImgTaTorqueAdvancedHide;

        TextView TxtTaStrategySelected;
        TextView TxtTaTargetTorqueVal;
        TextView TxtTaTargetTorqueValUnit;
        TextView TxtTaTorqueHighLmtVal;
        TextView TxtTaTargetAngleVal;
        TextView TxtTaAngleHighLimtVal;
        TextView TxtTaAngleLowLimtVal;
        TextView TxtTaFreeSpeedVal;
        TextView TxtTaTorqueFreeSpeedVal;

        TextView TxtEORTorqueLimit,TxtGangCount,TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout,FooterLayout;
        RelativeLayout EORFooterLayout;
        TextView TvBottomNotifications;
        ImageView CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage, EORCloseImage;
        ProgressBar EORGangCountProgressbarImage;
        /// <summary>
        /// Static, so every instance of this fragment shares the same end-of-run data.
        /// </summary>
        public static EORModel eorData;

        GestureDetector gestureScanner;
        Button BtnAdvSettingsCancel;
        Button BtnAdvSettingsClone;
        Button BtnAdvSettingsReset;

        /// <summary>
        /// Rebuilt in OnResume as a one-element list that holds the connected tool's info. If no
        /// tool info is present at resume, it keeps whatever it held before, possibly null.
        /// UpdateETSView reads only element 0.
        /// </summary>
        private List<ToolInformation> toolDetails;

        private BaseActivity mActivity;
        /// <summary>
        /// Taken from QxToolManager in OnResume. Its rattler mode may be overridden there by a
        /// pending UpdateConfig before UpdateETSView reads it.
        /// </summary>
        private GeneralConfiguration GenConfigParams;
        private ConfigurationData ConfigurationParams;

        private Boolean IsTaTorqueAdvClicked;
        private Boolean IsTaAngleAdvClicked;
        private Boolean EnableConfigMenu;
        private IOnToolConfigurationUpdateListener mOnToolConfigurationUpdateListener;
        private ToolSetupFragment.IOnGeneralSettingsUpdateListener mOnGeneralSettingsUpdateListener;

        /// <summary>
        /// Static, so it is shared across fragment instances.
        /// </summary>
        private static QxController controller;

        public override void OnAttach(Android.Content.Context context)
        {

            // The casts below need the host to be a MainActivity that implements both listener
            // interfaces. Any other host throws InvalidCastException during attach.
            base.OnAttach(context);
            ((MainActivity)context).fragmentCommunicator = this;
            // The same object is stored under two listener types, so settings updates reach the
            // host activity.
            mOnToolConfigurationUpdateListener = (IOnToolConfigurationUpdateListener)context;
            mOnGeneralSettingsUpdateListener = (ToolSetupFragment.IOnGeneralSettingsUpdateListener)context;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The listeners are reassigned from mActivity, which OnCreateView has already set,
            // because OnCreateView runs before OnActivityCreated in the fragment lifecycle.
            mOnToolConfigurationUpdateListener = (IOnToolConfigurationUpdateListener)mActivity;
            mOnGeneralSettingsUpdateListener = (ToolSetupFragment.IOnGeneralSettingsUpdateListener)mActivity;
        }

        Hoho.Android.UsbSerial.Driver.UsbSerialPort port;
        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Lets this fragment take part in the options menu.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);


            // Inflated with no parent, so the view is attached later by the fragment manager and
            // not here.
            var view = inflater.Inflate(Resource.Layout.FragmentToolSettingsView, null);
            mActivity = (MainActivity)Activity;
            // The listener gets this fragment as its callback target, so swipes detected by
            // _detector come back to this class.
            var customGestureDetector = new SwipeGestureListener(mActivity, this);
            _detector = new GestureDetector(mActivity, customGestureDetector);
            // The root view and, below, the scroll view both send touches to this fragment's
            // OnTouch. The scroll view needs its own listener because it handles touches on its
            // content itself.
            view.SetOnTouchListener(this);

            // Every view field used by the handlers is looked up here, so this call must come
            // before any listener can fire.
            InitComp(view);

            // scrollView is only non-null after InitComp, so this line must come after it.
            scrollView.SetOnTouchListener(this);

            // The bottom bar shows the connected tool's model only when tool info already exists.
            // Otherwise the bar is left as it was.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                String message = Utility.UpdateBottomBarConnectedQxToolText(mActivity, QxToolManager.GetInstance().ToolInfo.ToolModelNumber, Constants.CONNECTED_TOOL_BOTTOM_BAR_MESSAGE);
                mActivity.SetBottomBarNotifications(message);
            }

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The disconnected state is redrawn on every resume while the controller reports no
            // connection.
            if (!QxController.IsConnected)
            {
                updateDisconnectUI();
            }

            // The tool list is replaced on each resume so that UpdateETSView sees the latest tool
            // info from the manager.
            if(QxToolManager.GetInstance().ToolInfo!=null)
            {
                toolDetails = new List<ToolInformation>();
                toolDetails.Add(QxToolManager.GetInstance().ToolInfo);
            }
            // Without general configuration data the ETS rows are not redrawn on this resume and
            // keep their earlier text.
            if (QxToolManager.GetInstance().GenralConfigData != null)
            {
                GenConfigParams = QxToolManager.GetInstance().GenralConfigData;
                // OnResume already runs on the UI thread, so Activity.RunOnUiThread runs this
                // block at once. The progress dialog is shown and dismissed within the same pass.
                mActivity.RunOnUiThread(() =>
                {
                    ShowProgressDialog();
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        // A pending UpdateConfig wins when its rattler mode differs. For example,
                        // if the stored mode is 1 and the pending one is 3, GenConfigParams gets 3
                        // and the ETS label shows the cord rating text.
                        if (QxToolManager.GetInstance().GenralConfigData.Cur_RattlerMode != QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode)
                        {
                            GenConfigParams.Cur_RattlerMode = QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode;
                        }
                    }
                    UpdateETSView();
                    CustomAlertDialog.DismissDialog();
                });
            }
        }

        /// <summary>
        /// Sets the visibility of both ETS mode rows and writes the same label to each. There are
        /// three cases: no known tool, a tool without ETS features, and a tool with them.
        /// </summary>
        private void UpdateETSView()
        {
            // Stays empty when nothing below assigns it, for example when a tool has no ETS
            // features or the mode is outside 0 to 3.
            String etsModeSelected = "";
            if (toolDetails != null && toolDetails.Count > 0)
            {
                // A feature value of 0 hides both ETS rows. The label is then written as the empty
                // string.
                if (toolDetails[0].ETSQXFeatures == 0)
                {
                    RLTaETSMode.Visibility = ViewStates.Gone;
                    RLTaETSModeTA.Visibility = ViewStates.Gone;
                }
                else
                {
                    // The mode text is chosen only when ETS is enabled and configuration is
                    // loaded. When ETS is off, the rows keep their current visibility and show the
                    // disabled text.
                    if (toolDetails[0].ETSQXEnabled && GenConfigParams != null)
                    {
                        RLTaETSMode.Visibility = ViewStates.Visible;
                        RLTaETSModeTA.Visibility = ViewStates.Visible;
                        // Modes 0 to 3 map to disabled, conventional, ETS act and cord rating. Any
                        // other value leaves the label empty.
                        switch (GenConfigParams.Cur_RattlerMode)
                        {
                            case 0:
                                etsModeSelected = Resources.GetString(Resource.String.text_ets_mode_disabled); 
                                break;
                            case 1:
                                etsModeSelected = Resources.GetString(Resource.String.text_ets_mode_conventional_view); 
                                break;
                            case 2:
                                etsModeSelected = Resources.GetString(Resource.String.text_ets_mode_ets_act_view); 
                                break;
                            case 3:
                                etsModeSelected = Resources.GetString(Resource.String.text_ets_mode_cord_rating_view); 
                                break;
                            default: break;
                        }

                    }
                    else
                    {
                        etsModeSelected = Resources.GetString(Resource.String.text_ets_mode_disabled);
                    }
                }
            }
            else
            {
                // With no tool info, both rows are shown and report ETS as disabled.
                RLTaETSMode.Visibility = ViewStates.Visible;
                RLTaETSModeTA.Visibility = ViewStates.Visible;
                etsModeSelected = Resources.GetString(Resource.String.text_ets_mode_disabled);
            }
            // Both the torque view row and the torque-angle view row always get the same text.
            TxtETSModeSelected.Text = etsModeSelected;
            TxtETSModeSelectedTA.Text = etsModeSelected;

        }

        /// <summary>
        /// Looks up every view from the inflated layout, then runs the setup helpers, then looks up
        /// the end-of-run footer views. The footer fields are still null while HideAdvanceViews,
        /// UpdateUi, UpdateToolSettingsView and SetClickListeners run, so those calls can only rely
        /// on views found above them.
        /// </summary>
        private void InitComp(View view)
        {

            LLDefaultToolSettings = view.FindViewById<LinearLayout>(Resource.Id.LinearLayoutTool);
            LLToolTorqueAnlge = view.FindViewById<LinearLayout>(Resource.Id.LinearLayStepOne);
            LLToolAdvanceSettings = view.FindViewById<LinearLayout>(Resource.Id.LLToolAdvanceSettings);
            BGImageView = view.FindViewById<ImageView>(Resource.Id.BgImageView);
            scrollView = view.FindViewById<ScrollView>(Resource.Id.SVMyToolTorqueAdvanceSettings);

            RLTaETSMode = view.FindViewById<RelativeLayout>(Resource.Id.RlETSMode);
            RLTaETSModeTA = view.FindViewById<RelativeLayout>(Resource.Id.RlETSMode_TA);

            RlStrategy = view.FindViewById<RelativeLayout>(Resource.Id.RlStrategy);
            RLTorqueTarget = view.FindViewById<RelativeLayout>(Resource.Id.RlTorqueTarget);
            RLHighLimit = view.FindViewById<RelativeLayout>(Resource.Id.RlTorqueHighLimit);
            RLLowLimit = view.FindViewById<RelativeLayout>(Resource.Id.RlTorqueLowLimit);
            rlAngleHighLimit = view.FindViewById<RelativeLayout>(Resource.Id.RlAngleHighLimit);
            RLTargetValue = view.FindViewById<RelativeLayout>(Resource.Id.RlTargetValue);
            RLTorqueAdvanced = view.FindViewById<RelativeLayout>(Resource.Id.RlTorqueAdvancedSetting);

            RLFreeSpeed = view.FindViewById<RelativeLayout>(Resource.Id.RlFreeSpeed);
            RLShiftDownSpeed = view.FindViewById<RelativeLayout>(Resource.Id.RlShiftDownSpeed);
            RLShiftDownPoint = view.FindViewById<RelativeLayout>(Resource.Id.RlShiftDownPoint);
            RLTorqueThreshold = view.FindViewById<RelativeLayout>(Resource.Id.RlTorqueThreshold);

            RLAccleration = view.FindViewById<RelativeLayout>(Resource.Id.RlAcceleration);
            RLStepTimeOut = view.FindViewById<RelativeLayout>(Resource.Id.RlStepTimeOut);

            RlTaTorqueAdvanced = view.FindViewById<RelativeLayout>(Resource.Id.RlTaTorqueAdvancedSetting);
            RlTaTorqueHighLimt = view.FindViewById<RelativeLayout>(Resource.Id.RlTaTorqueHighLimit);

            RlTaAngleAdvanced = view.FindViewById<RelativeLayout>(Resource.Id.RlTaAnlgeAdvancedSetting);
            RlTaAnglehighLimit = view.FindViewById<RelativeLayout>(Resource.Id.RlTaAngleHighLimit);
            RlTaAngleLowLimit = view.FindViewById<RelativeLayout>(Resource.Id.RlTaAngleLowLimit);
            RlTaFreeSpeed = view.FindViewById<RelativeLayout>(Resource.Id.RlTaFreeSpeed);

            RLAngleLowLimit = view.FindViewById<RelativeLayout>(Resource.Id.RlAngleLowLimit);


            TxtTargetTorqueVal = view.FindViewById<TextView>(Resource.Id.TxtTargetTorqueVal);
            TxtTargetTorqueValUnit = view.FindViewById<TextView>(Resource.Id.TxtTargetTorqueValUnit);
            TxtTorqueHighLimitSelected = view.FindViewById<TextView>(Resource.Id.TxtTorqueHighLimitSelected);
            TxtTorqueLowLimitSelected = view.FindViewById<TextView>(Resource.Id.TxtTorqueLowLimitSelected);
            TxtAngleHighLimitSelected = view.FindViewById<TextView>(Resource.Id.TxtAngleHighLimitSelected);
            TxtAngleLowLimitSelected = view.FindViewById<TextView>(Resource.Id.TxtAngleLowLimitSelected);

            TxtFreeSpeedVal = view.FindViewById<TextView>(Resource.Id.TxtFreeSpeedVal);
            TxtShiftDownSpeed = view.FindViewById<TextView>(Resource.Id.TxtShiftDownSpeed);
            TxtShiftDownSpeedVal = view.FindViewById<TextView>(Resource.Id.TxtShiftDownSpeedVal);
            TxtShiftDownPointVal = view.FindViewById<TextView>(Resource.Id.TxtShiftDownPointVal);
            TxtTorqueThresholdVal = view.FindViewById<TextView>(Resource.Id.TxtTorqueThresholdVal);
            TxtStepTimeOutVal = view.FindViewById<TextView>(Resource.Id.TxtStepTimeOutVal);
            TxtAcclerationVal = view.FindViewById<TextView>(Resource.Id.TxtAcclerationVal);
            TxtETSModeSelected = view.FindViewById<TextView>(Resource.Id.TxtETSModeSelected);
            TxtETSModeSelectedTA = view.FindViewById<TextView>(Resource.Id.TxtETSModeSelectedTA);

            TxtTarget = view.FindViewById<TextView>(Resource.Id.TxtTarget);
            TxtHighLimit = view.FindViewById<TextView>(Resource.Id.TxtTorqueHighLimit);
            TxtLowLimit = view.FindViewById<TextView>(Resource.Id.TxtLowLimit);
            TxtAHighLimit = view.FindViewById<TextView>(Resource.Id.TxtAHighLimit);
            TxtALowLimit = view.FindViewById<TextView>(Resource.Id.TxtALowLimit);


            TxtTorqueAdvanced = view.FindViewById<TextView>(Resource.Id.TxtTorqueAdvanced);
            ImgTorqueAdvancedHide = view.FindViewById<ImageView>(Resource.Id.ImgArrowTorqueAdvancedHide);

            ImgTarget = view.FindViewById<ImageView>(Resource.Id.ImgArrowTarget);
            ImgTaTorqueAdvancedHide = view.FindViewById<ImageView>(Resource.Id.ImgArrowTaTorqueAdvancedHide);
            ImgTaAngleAdvancedHide = view.FindViewById<ImageView>(Resource.Id.ImgArrowTaAngleAdvancedHide);

            TxtStrategySelected = view.FindViewById<TextView>(Resource.Id.TxtStrategySelected);

            TvBottomNotifications = view.FindViewById<TextView>(Resource.Id.bottom_bar_sms_text_view);

            RlTaStrategy = view.FindViewById<RelativeLayout>(Resource.Id.RlTaStrategy);
            TxtTaStrategySelected = view.FindViewById<TextView>(Resource.Id.TxtTaStrategySelected);

            RlTaTargetTorqueVal = view.FindViewById<RelativeLayout>(Resource.Id.RlTargetTorqueVal);
            TxtTaTargetTorqueVal = view.FindViewById<TextView>(Resource.Id.TxtTaTargetTorqueVal);
            TxtTaTargetTorqueValUnit = view.FindViewById<TextView>(Resource.Id.TxtTaTargetTorqueValUnit);

            RlTaTorqueHighLimit = view.FindViewById<RelativeLayout>(Resource.Id.RlTaTorqueHighLimit);
            TxtTaTorqueHighLmtVal = view.FindViewById<TextView>(Resource.Id.TxtTaTorqueHighLmtVal);

            RlTaTargetAngleVal = view.FindViewById<RelativeLayout>(Resource.Id.RlTaTargetAngleVal);
            TxtTaTargetAngleVal = view.FindViewById<TextView>(Resource.Id.TxtTaTargetAngleVal);

            RlTaAngleHighLimt = view.FindViewById<RelativeLayout>(Resource.Id.RlTaAngleHighLimit);
            TxtTaAngleHighLimtVal = view.FindViewById<TextView>(Resource.Id.TxtTaAngleHighLimtVal);

            RlTaAngleLowLimt = view.FindViewById<RelativeLayout>(Resource.Id.RlTaAngleLowLimit);
            TxtTaAngleLowLimtVal = view.FindViewById<TextView>(Resource.Id.TxtTaAngleLowLimtVal);

            RlTaFreeSpeed = view.FindViewById<RelativeLayout>(Resource.Id.RlTaFreeSpeed);
            TxtTaFreeSpeedVal = view.FindViewById<TextView>(Resource.Id.TxtTaFreeSpeedVal);

            RlTaTorqueFreeSpeed = view.FindViewById<RelativeLayout>(Resource.Id.RlTaTorqueFreeSpeed);
            TxtTaTorqueFreeSpeedVal = view.FindViewById<TextView>(Resource.Id.TxtTaTorqueFreeSpeedVal);

            BtnAdvSettingsCancel = view.FindViewById<Button>(Resource.Id.BtnAdvSettingsCancel);
            BtnAdvSettingsClone = view.FindViewById<Button>(Resource.Id.BtnAdvSettingsClone);
            BtnAdvSettingsReset = view.FindViewById<Button>(Resource.Id.BtnAdvSettingsReset);
            CollapseStep1 = view.FindViewById<ImageView>(Resource.Id.imgStep1Hide);
            // HideStep1 toggles the step section between collapsed and expanded when this arrow is
            // tapped.
            CollapseStep1.Click += HideStep1;

            // The helper calls need the row and label fields above to be assigned first.
            // SetClickListeners would throw on any row it finds still null.
            HideAdvanceViews();
            UpdateUi();
            UpdateToolSettingsView();
            SetClickListeners();

            CycleStatusImage = view.FindViewById<ImageView>(Resource.Id.cycle_status_screen_image_view);
            TxtEORTorqueLimit = view.FindViewById<TextView>(Resource.Id.eor_cycle_torque_limit_text_view);
            EORTorqueLimitImage = view.FindViewById<ImageView>(Resource.Id.eor_cycle_torque_limit_image_view);
            EORGangCountProgressbarImage = view.FindViewById<ProgressBar>(Resource.Id.eor_programge_bar);
            TxtGangCount = view.FindViewById<TextView>(Resource.Id.gang_count_text_view);
            EORCloseImage = view.FindViewById<ImageView>(Resource.Id.eor_cycle_close_image_view);
            TxtEORAngleLimit = view.FindViewById<TextView>(Resource.Id.eor_cycle_angle_limit_text_view);
            EORCycleStatusLayout = view.FindViewById<LinearLayout>(Resource.Id.side_panel_linear_bottom);
            FooterLayout = view.FindViewById<LinearLayout>(Resource.Id.footer_linear_layout);
            EORFooterLayout = view.FindViewById<RelativeLayout>(Resource.Id.footer_relative_layout);
            EORAngleLimitImage = view.FindViewById<ImageView>(Resource.Id.eor_cycle_angle_limit_image_view);

            // The step section starts expanded, so the arrow starts pointing up. HideStep1 flips
            // it later.
            CollapseStep1.SetImageResource(Resource.Mipmap.ic_up);
            EORCloseImage.Click += OnEORCloseIconClick;
            // ConnectToTool runs last, after every view, including the footer, has been bound.
            ConnectToTool();
        }

        /// <summary>
        /// Collapses the step section when both the torque advanced row and the steps layout are
        /// visible. Otherwise it expands them again.
        /// </summary>
        private void HideStep1(Object sender, EventArgs e)
        {
            if (RLTorqueAdvanced.Visibility == ViewStates.Visible && StepsLinearLayout.Visibility == ViewStates.Visible)
            {
                RLTorqueAdvanced.Visibility = ViewStates.Gone;
                StepsLinearLayout.Visibility = ViewStates.Gone;
                // Each advanced row is flipped from its own IsShown state, which also counts
                // whether its ancestors are visible. A row that is showing is hidden, and a row
                // that is not showing is made visible.
                RLFreeSpeed.Visibility = RLFreeSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
                RLShiftDownSpeed.Visibility = RLShiftDownSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;
                RLShiftDownPoint.Visibility = RLShiftDownPoint.IsShown ? ViewStates.Gone : ViewStates.Visible;
                RLAccleration.Visibility = RLAccleration.IsShown ? ViewStates.Gone : ViewStates.Visible;
                RLTorqueThreshold.Visibility = RLTorqueThreshold.IsShown ? ViewStates.Gone : ViewStates.Visible;
                RLStepTimeOut.Visibility = RLStepTimeOut.IsShown ? ViewStates.Gone : ViewStates.Visible;
                RLAngleLowLimit.Visibility = RLAngleLowLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;
                rlAngleHighLimit.Visibility = rlAngleHighLimit.IsShown ? ViewStates.Gone : ViewStates.Visible;
                // The advanced arrow follows the free speed row after the flip: an up arrow if
                // that row is showing, and an expand arrow if not.
                if (RLFreeSpeed.IsShown)
                {
                    ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Mipmap.ic_up);
                }
                else
                {
                    ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Mipmap.ic_expand);
                }
                CollapseStep1.SetImageResource(Resource.Mipmap.ic_expand);

            }
            else
            {
                // Expanding restores only the torque advanced row and the steps layout. The
                // advanced rows keep whatever state the last collapse left them in.
                RLTorqueAdvanced.Visibility = ViewStates.Visible;
                StepsLinearLayout.Visibility = ViewStates.Visible;
                if (RLFreeSpeed.IsShown)
                {
                    ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Mipmap.ic_up);
                }
                else
                {
                    ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Mipmap.ic_expand);
                }
                CollapseStep1.SetImageResource(Resource.Mipmap.ic_up);
            }
        }

        /// <summary>
        /// Opens the end-of-run screen as a new activity started from this fragment.
        /// </summary>
        private void OpenEORActivity(Object sender, EventArgs e)
        {
            Intent eorIntent = new Intent(mActivity, typeof(EndOfRunActivity));
            StartActivity(eorIntent);
        }
        /// <summary>
        /// Every settings row and footer button reports to this fragment's OnClick, so that one
        /// method has to tell the clicks apart by view. Each field has to be non-null by now, or
        /// the call throws.
        /// </summary>
        private void SetClickListeners()
        {

            RlStrategy.SetOnClickListener(this);
            RlTaStrategy.SetOnClickListener(this);
            RLTargetValue.SetOnClickListener(this);
            RLHighLimit.SetOnClickListener(this);
            RLLowLimit.SetOnClickListener(this);
            rlAngleHighLimit.SetOnClickListener(this);
            RLTorqueAdvanced.SetOnClickListener(this);
            RLFreeSpeed.SetOnClickListener(this);
            RLShiftDownSpeed.SetOnClickListener(this);
            RLShiftDownPoint.SetOnClickListener(this);
            RLAccleration.SetOnClickListener(this);
            RLAngleLowLimit.SetOnClickListener(this);
            RLTorqueThreshold.SetOnClickListener(this);
            RLStepTimeOut.SetOnClickListener(this);

            RlTaAngleAdvanced.SetOnClickListener(this);
            RlTaTorqueAdvanced.SetOnClickListener(this);
            RlTaFreeSpeed.SetOnClickListener(this);
            RlTaAngleLowLimt.SetOnClickListener(this);

            RlTaAngleHighLimt.SetOnClickListener(this);
            RlTaTargetAngleVal.SetOnClickListener(this);

            RlTaTorqueHighLimit.SetOnClickListener(this);
            RlTaTargetTorqueVal.SetOnClickListener(this);
            RlTaTorqueFreeSpeed.SetOnClickListener(this);

            BtnAdvSettingsCancel.SetOnClickListener(this);
            BtnAdvSettingsClone.SetOnClickListener(this);
            BtnAdvSettingsReset.SetOnClickListener(this);

            // Both ETS rows share this listener, so the mode can be changed from the torque view
            // and from the torque-angle view.
            RLTaETSMode.SetOnClickListener(this);
            RLTaETSModeTA.SetOnClickListener(this);
        }

        /// <summary>
        /// Chooses which settings section is visible from the selected user mode and strategy, then
        /// fills it through one of the update helpers.
        /// </summary>
        private void UpdateViews()
        {
            // The configuration menu is turned off whenever the views are refreshed.
            EnableConfigMenu = false;
            TxtStrategySelected.Text = Utility.UpdateSelectedStrategyResourceString(mActivity, Utility.GetSelectedStrategy());
            // User mode is compared without regard to case, so any casing of the assembly key
            // picks the assembly layout.
            if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
            {
                LLDefaultToolSettings.Visibility = ViewStates.Visible;
                LLToolTorqueAnlge.Visibility = ViewStates.Gone;
                LLToolAdvanceSettings.Visibility = ViewStates.Gone;

                // In assembly mode, any strategy other than torque, torque-angle included, goes to
                // the assembly angle update.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateAssemblyTorqueChanges();
                }
                else
                {
                    UpdatedAssemblyAngleChanges();
                }
            }
            else
            {
                // Outside assembly mode there are three branches: torque, angle, and any other
                // strategy, which falls through to the torque-angle settings. This branch does not
                // change the section visibility itself.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateIndustrialTorqueChange();
                }
                else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                {
                    UpdateIndustrialAngleChanges();
                }
                else
                {
                    UpdateTorqueAngleSettings();
                }
            }
        }
    }
}
