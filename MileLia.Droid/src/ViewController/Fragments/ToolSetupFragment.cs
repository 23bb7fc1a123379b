/*
 * Drives the tool setup screen: an ETS on/off row, interlock and smart-socket toggles, a
 * configuration-mode picker, a location id, rows that open other setup activities, and a footer
 * that briefly shows end-of-run results. State is seeded from the shared QxToolManager ToolInfo
 * when the view is built and refreshed on resume, and writes go through the static QxController
 * once ValidateWritePermissions passes or a passcode is accepted. SelectedView records which row
 * started a write, so the passcode callback can resume that same write. After each write a
 * progress dialog is shown, and two seconds later ToolInfo is re-read and passed through
 * ToolInfo(), which redraws the rows through UpdateUI and UpdateView.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.Res;
using MileLia.Utilities;
using Android.Graphics;
using Android.Icu.Text;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;

namespace MileLia.Droid.ViewController.Fragments
    {
    /// <summary>
    /// Implements the activity communicator, the passcode, alert and radio-group dialog listeners,
    /// swipe and touch listeners, so the host activity and the custom dialogs call back into the
    /// public methods below.
    /// </summary>
    public class ToolSetupFragment : Android.Support.V4.App.Fragment, MainActivity.IFragmentCommunicator, IPasscodeAlertDialogListener,
        IAlertDialogListener, IRadioGroupAlertDialogListener, ISwipeGestureListener, View.IOnTouchListener
        {
        #region Data members

        /// <summary>
        /// Built in OnCreateView around a SwipeGestureListener. OnTouch passes touches to it only
        /// while the end-of-run footer is visible.
        /// </summary>
        private GestureDetector _detector;
        private TextView etsToggeleViewText;
        private ImageView etsToggleImage;
        private RelativeLayout rlETSToggle;
        /// <summary>
        /// Created in OnCreate with the default constructor, so it is bound to the looper of the
        /// thread running OnCreate, and its delayed callbacks run there.
        /// </summary>
        private Handler handler;
        private TextView TvBottomNotifications;
        /// <summary>
        /// Static, so it is shared by every instance of this fragment. ConnectToTool sets it only
        /// when a serial port exists; otherwise it keeps its previous value, which may be null, and
        /// each write path checks for null before use.
        /// </summary>
        private static QxController controller;
        /// <summary>
        /// Assigned in OnActivityCreated by casting the host activity. OnStart sends it the
        /// "UpdateUI" code.
        /// </summary>
        IOnGeneralSettingsUpdateListener mOnGeneralSettingsUpdateListener;
        Hoho.Android.UsbSerial.Driver.UsbSerialPort port;
        /// <summary>
        /// Cached copy of the tool's ETS state. It is reset to false, with etsQXFeatures reset to
        /// 0, when there is no tool info or the tool is detached.
        /// </summary>
        bool isETSEnabled = false;
        /// <summary>
        /// UpdateUI makes the ETS row usable only when this equals 1; any other value shows the row
        /// as off and disabled.
        /// </summary>
        int etsQXFeatures = 0;
        BaseActivity mActivity;
        /// <summary>
        /// Translated enable and disable texts are built in RlETSToggle_Click before the permission
        /// check. ValidateETS reuses them after a passcode is accepted.
        /// </summary>
        string transEnableValue;
        string transDisableValue;
        Button TestButton;
        long previousClickTime;
        View DisabledView;
        /// <summary>
        /// One-shot flag. PassDataToFragment sets it, and the next UpdateView run disables the rows
        /// and clears it, so later runs depend only on the connection state.
        /// </summary>
        bool IsToolDetached;
        /// <summary>
        /// Row that started the most recent write. ValidateToolPasscode switches on its Id to
        /// choose which write to resume once the passcode is accepted.
        /// </summary>
        View SelectedView;


        #endregion Data members


        #region UI Elements

        public TextView TxtInterlock;
        public TextView TxtSmartSocket;
        public TextView TxtLocationId;
        public TextView TxtConfigurationMode;

        // Create new rows for the new features
        RelativeLayout RlSmartSocket;
        RelativeLayout RlInterlock;
        RelativeLayout RlInterfaceSetup;
        RelativeLayout RlEORSetup;
        RelativeLayout RlWirelessSetup;
        RelativeLayout RlPasswordSetup;
        RelativeLayout RlConfigurationMode;
        RelativeLayout RlLocationId;

        //Interface setup data fields
        bool interlockStatus;
        bool smartSocketStatus;
        ImageView InterlockToggleImage;
        ImageView SmartSocketToggleImage;
        View DisableSmartSocketView;
        View DisableInterlockView;
        View DisableConfigurationModeView;
        View DisableLocationIdView;
        /// <summary>
        /// Index picked in the configuration-mode dialog, in the order Clutch = 0, Programmer2 = 1,
        /// Programmer5 = 2. It is stored before the permission check so the passcode path can apply
        /// the same choice.
        /// </summary>
        int ConfigurationModeSelected;

        // QX Parameter Views
        public interface IOnGeneralSettingsUpdateListener
        {
            /// <summary>
            /// Implemented by the host activity, as the cast in OnActivityCreated requires. OnStart
            /// calls it with "UpdateUI".
            /// </summary>
            void UpdateGeneralSettings(string responseCode);
        }
        MileLia.Model.EORModel eorData;
        TextView TxtEORTorqueLimit;
        TextView TxtGangCount;
        TextView TxtEORAngleLimit;
        LinearLayout EORCycleStatusLayout;
        LinearLayout FooterLayout;
        RelativeLayout EORFooterLayout;
        private ImageView CycleStatusImage;
        private ImageView EORTorqueLimitImage;
        private ImageView EORAngleLimitImage;
        private ProgressBar EORGangCountProgressbarImage;
        private ImageView EORCloseImage;

        #endregion UI Elements

        /// <summary>
        /// The handler is created here, before OnCreateView runs InitComp, because UpdateUI and the
        /// dialog helpers post delayed work to it.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
            {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            }

        public override void OnResume()
            {
            base.OnResume();
            // Only the ETS fields are re-read on resume. Interlock, smart socket, location id and
            // configuration mode keep what InitComp or ToolInfo last stored.
            if (QxToolManager.GetInstance().ToolInfo != null)
                {
                isETSEnabled = QxToolManager.GetInstance().ToolInfo.ETSQXEnabled;
                etsQXFeatures = QxToolManager.GetInstance().ToolInfo.ETSQXFeatures;
                }
            else
                {
                isETSEnabled = false;
                etsQXFeatures = 0;
                }
            UpdateUI();
            UpdateView();
            }

        /// <summary>
        /// Uses the serial port kept in Constants. With no port, the static controller is left
        /// untouched, so any value set earlier stays in use.
        /// </summary>
        private void ConnectToTool()
            {
            port = Constants.SerialPort;

            if (port != null)
                {
                controller = QxController.GetInstance(mActivity, port);
                // The activity is registered as the controller's listener, so tool responses are
                // delivered to the activity rather than to this fragment.
                controller.SetListener(mActivity);
                }
            }

        public override void OnAttach(Context context)
            {
            base.OnAttach(context);
            MainActivity activity;
            // The host must be a MainActivity, or the cast throws InvalidCastException.
            // Registering this fragment as fragmentCommunicator lets the activity call
            // PassDataToFragment, ToolInfo and EORData.
            activity = (MainActivity)context;
            activity.fragmentCommunicator = this;
            }

        public override void OnStart()
            {
                base.OnStart();
                // Restores the last bottom bar message each time the fragment becomes visible.
                mActivity.SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
                if (mOnGeneralSettingsUpdateListener != null)
                {
                    mOnGeneralSettingsUpdateListener.UpdateGeneralSettings("UpdateUI");
                }
            }

        public override void OnActivityCreated(Bundle savedInstanceState)
            {
            base.OnActivityCreated(savedInstanceState);
            // mActivity was set in OnCreateView, which runs before this callback. The cast throws
            // InvalidCastException if the activity does not implement
            // IOnGeneralSettingsUpdateListener.
            mOnGeneralSettingsUpdateListener = (IOnGeneralSettingsUpdateListener)this.mActivity;
            }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                base.OnCreateView(inflater, container, savedInstanceState);
                // Inflated with a null root, so the view is not attached to the container here.
                View view = inflater.Inflate(Resource.Layout.FragmentToolSetup, null);

                // mActivity must be set before InitComp, because InitComp calls UpdateUI and
                // UpdateView, which post to it.
                mActivity = (MainActivity)this.Activity;
                SwipeGestureListener myGestureListener = new SwipeGestureListener(mActivity, this);
                _detector = new GestureDetector(mActivity, myGestureListener);
                // The touch listener is set on the root view; OnTouch decides whether each touch
                // is consumed.
                view.SetOnTouchListener(this);

                if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                    // Builds the connected-tool bottom bar text from the tool's model number.
                    string transText = MileLia.Droid.Utilities.Utility.UpdateBottomBarConnectedQxToolText(mActivity, QxToolManager.GetInstance().ToolInfo.ToolModelNumber, Constants.CONNECTED_TOOL_BOTTOM_BAR_MESSAGE);
                    mActivity.SetBottomBarNotifications(transText);
                    }
                // Fills the row fields. It must run before the Click subscriptions below, because
                // subscribing on a still-null field would throw NullReferenceException.
                InitComp(view);

                rlETSToggle.Click += RlETSToggle_Click;
                RlInterlock.Click += SendInterlockCommand;
                RlSmartSocket.Click += SendSmartSocketCommand;
                RlInterfaceSetup.Click += OpenInterfaceSetupPage;
                RlEORSetup.Click += OpenEORSetupPage;
                RlWirelessSetup.Click += OpenWirelessSetupPage;
                RlPasswordSetup.Click += OpenPasswordSetupPage;
                RlConfigurationMode.Click += ConfigurationModeSelection;
                return view;
            }

        #region Send and Receive data for new feature rows
        private void SendSmartSocketCommand(object sender, EventArgs e)
            {
            // Recorded before the permission check, so that if the passcode dialog opens,
            // ValidateToolPasscode knows to resume the smart-socket write.
            SelectedView = RlSmartSocket;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
                {
                // The progress dialog's two-second callback re-reads ToolInfo, which is how the
                // real socket state returns to the screen.
                ShowProgressDialog();
                SendSocketToTool();
                }
            else
                {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                }
            }

        /// <summary>
        /// Sends the inverse of the cached smartSocketStatus, then draws the new state at once
        /// without changing the field; ToolInfo later stores the state reported by the tool. For
        /// example, a cached true sends SetSmartSocket(false), and the label shows SocketOff.
        /// </summary>
        private void SendSocketToTool()
            {
            if (controller != null)
                {
                if (smartSocketStatus)
                    {
                    controller.SetSmartSocket(false);
                    }
                else
                    {
                    controller.SetSmartSocket(true);
                    }
                ((Activity)mActivity).RunOnUiThread(() =>
                {
                    // Reads the cached value before any refresh, so true here means the switch is
                    // being turned off.
                    if (smartSocketStatus)
                        {
                        TxtSmartSocket.Text = Resources.GetString(Resource.String.SocketOff);
                        SmartSocketToggleImage.SetImageResource(Resource.Drawable.SwitchOff);
                        }
                    else
                        {
                        TxtSmartSocket.Text = Resources.GetString(Resource.String.SocketOn);
                        SmartSocketToggleImage.SetImageResource(Resource.Drawable.SwitchOn);
                        }
                });
                }
            else
                {
                // With no controller, nothing is sent and the passcode dialog is opened instead.
                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                }
            }

        /// <summary>
        /// Same flow as SendSmartSocketCommand, but for the interlock row.
        /// </summary>
        private void SendInterlockCommand(object sender, EventArgs e)
            {
            SelectedView = RlInterlock;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
                {
                ShowProgressDialog();
                SendInterlockToTool();
                }
            else
                {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                }
            }

        /// <summary>
        /// Sends the inverse of the cached interlockStatus and draws the new state at once; the
        /// field itself changes only when ToolInfo is called. For example, a cached false sends
        /// SetInterlock(true) and shows InterlockOn.
        /// </summary>
        private void SendInterlockToTool()
            {
            if (controller != null)
                {

                if (interlockStatus)
                    {
                    controller.SetInterlock(false);
                    }
                else
                    {
                    controller.SetInterlock(true);
                    }

                ((Activity)mActivity).RunOnUiThread(() =>
                {
                    if (interlockStatus)
                        {
                        InterlockToggleImage.SetImageResource(Resource.Drawable.SwitchOff);
                        TxtInterlock.Text = Resources.GetString(Resource.String.InterlockOff);
                        }
                    else
                        {
                        TxtInterlock.Text = Resources.GetString(Resource.String.InterlockOn);
                        InterlockToggleImage.SetImageResource(Resource.Drawable.SwitchOn);
                        }
                });
                }
            else
                {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                }
            }

        /// <summary>
        /// The four navigation rows open their setup activities directly, with no permission or
        /// passcode check.
        /// </summary>
        private void OpenInterfaceSetupPage(object o, EventArgs e)
            {
            Intent intent = new Intent(mActivity, typeof(InterfaceSetupActivity));
            StartActivity(intent);
            }

        private void OpenEORSetupPage(object o, EventArgs e)
            {
            Intent intent = new Intent(mActivity, typeof(EORSetupActivity));
            StartActivity(intent);
            }

        private void OpenWirelessSetupPage(object o, EventArgs e)
            {
            Intent intent = new Intent(mActivity, typeof(WirelessSetupActivity));
            StartActivity(intent);
            }

        private void OpenPasswordSetupPage(object o, EventArgs e)
            {
            Intent intent = new Intent(mActivity, typeof(PasswordSetupActivity));
            StartActivity(intent);
            }
        #endregion

        /// <summary>
        /// Toggles ETS. Unlike the interlock and socket rows, the permission-granted path here
        /// sends directly and does not go through a helper.
        /// </summary>
        private void RlETSToggle_Click(object o, EventArgs e)
            {
            SelectedView = rlETSToggle;
            previousClickTime = SystemClock.ElapsedRealtime();

            // The key is replaced as a whole by its translated text, so the result is just the
            // translation: Replace(K, T) on the string K gives T.
            transEnableValue = Constants.KEY_ETS_MODE_ENABLE.Replace(Constants.KEY_ETS_MODE_ENABLE, Utility.UpdateBottomBarResourceString(mActivity, Constants.KEY_ETS_MODE_ENABLE));
            transDisableValue = Constants.KEY_ETS_MODE_DISABLE.Replace(Constants.KEY_ETS_MODE_DISABLE, Utility.UpdateBottomBarResourceString(mActivity, Constants.KEY_ETS_MODE_DISABLE));
            if (QxToolManager.GetInstance().ValidateWritePermissions())
                {
                ShowProgressDialog();
                // With permission but no controller, the progress dialog still appears and nothing
                // is sent; its later refresh redraws the cached state.
                if (controller != null)
                    {
                    // The target is the opposite of the cached state, with the matching translated
                    // status text.
                    if (!isETSEnabled)
                        {
                        controller.SetETSOnOff(true, transEnableValue);
                        }
                    else
                        {
                        controller.SetETSOnOff(false, transDisableValue);
                        }
                    }
                }
            else
                {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                }

            }

        /// <summary>
        /// Looks up every view, seeds the cached state from ToolInfo when it exists, then redraws
        /// the ETS row and the connection-dependent rows and connects to the tool. All of these run
        /// while the view is being created.
        /// </summary>
        private void InitComp(View view)
            {
            etsToggeleViewText = view.FindViewById<TextView>(Resource.Id.txtETSToggle);
            etsToggleImage = view.FindViewById<ImageView>(Resource.Id.ETSToggleImg);
            TvBottomNotifications = view.FindViewById<TextView>(Resource.Id.TvBottomNotifications);
            DisabledView = view.FindViewById<View>(Resource.Id.ETSToggleDisableView);
            rlETSToggle = view.FindViewById<RelativeLayout>(Resource.Id.RlETSToggle);

            RlLocationId = view.FindViewById<RelativeLayout>(Resource.Id.RLlocationCode);
            RlConfigurationMode = view.FindViewById<RelativeLayout>(Resource.Id.RlConfigurationMode);
            RlPasswordSetup = view.FindViewById<RelativeLayout>(Resource.Id.RlPasswordSetup);
            RlWirelessSetup = view.FindViewById<RelativeLayout>(Resource.Id.RlWirelessSetup);
            RlEORSetup = view.FindViewById<RelativeLayout>(Resource.Id.RlEORSetup);
            RlInterfaceSetup = view.FindViewById<RelativeLayout>(Resource.Id.RlInterfaceSetup);

            // interlock controls
            RlInterlock = view.FindViewById<RelativeLayout>(Resource.Id.RlInterlock);
            TxtInterlock = view.FindViewById<TextView>(Resource.Id.TxtInterlock);
            RlSmartSocket = view.FindViewById<RelativeLayout>(Resource.Id.RlSmartSocket);
            TxtSmartSocket = view.FindViewById<TextView>(Resource.Id.TxtSmartSocket);
            InterlockToggleImage = view.FindViewById<ImageView>(Resource.Id.InterlockSwitchImage);
            SmartSocketToggleImage = view.FindViewById<ImageView>(Resource.Id.SmartSocketSwitchImage);
            DisableSmartSocketView = view.FindViewById<View>(Resource.Id.DisableSmartSocketView);
            DisableInterlockView = view.FindViewById<View>(Resource.Id.DisableInterlockView);
            //locationID
            TxtLocationId = view.FindViewById<TextView>(Resource.Id.tvLocationID);
            TxtConfigurationMode = view.FindViewById<TextView>(Resource.Id.txtConfigValue);
            DisableConfigurationModeView = view.FindViewById<View>(Resource.Id.DisableConfigurationModeView);
            DisableLocationIdView = view.FindViewById<View>(Resource.Id.DisableLocationIdView);

            CycleStatusImage = view.FindViewById<ImageView>(Resource.Id.cycleStatusImage);
            TxtEORTorqueLimit = view.FindViewById<TextView>(Resource.Id.EORTorqueLimit);
            EORTorqueLimitImage = view.FindViewById<ImageView>(Resource.Id.EORTorqueLimitIconImage);
            EORGangCountProgressbarImage = view.FindViewById<ProgressBar>(Resource.Id.EORGangCountProgressbarImage);
            TxtGangCount = view.FindViewById<TextView>(Resource.Id.GangCount);
            EORCloseImage = view.FindViewById<ImageView>(Resource.Id.EORCloseImage);
            TxtEORAngleLimit = view.FindViewById<TextView>(Resource.Id.EORAngleLimit);
            EORCycleStatusLayout = view.FindViewById<LinearLayout>(Resource.Id.EORcycleStatusLayout);
            FooterLayout = view.FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = view.FindViewById<RelativeLayout>(Resource.Id.EORFooterLayout);
            EORAngleLimitImage = view.FindViewById<ImageView>(Resource.Id.EORAngleLimitIconImage);
            // The close icon swaps the end-of-run footer back to the normal footer.
            EORCloseImage.Click += OnEORCloseIconClick;

            if (QxToolManager.GetInstance().ToolInfo != null)
                {
                isETSEnabled = QxToolManager.GetInstance().ToolInfo.ETSQXEnabled;
                etsQXFeatures = QxToolManager.GetInstance().ToolInfo.ETSQXFeatures;
                interlockStatus = QxToolManager.GetInstance().ToolInfo.InterlockStatus;
                // Each status field is stored before its Set method is called, because those
                // methods draw from the field and not from ToolInfo.
                SetInterlockStatus();
                smartSocketStatus = QxToolManager.GetInstance().ToolInfo.SmartSocketStatus;
                SetSmartSocketStatus();
                // A fixed prefix is put before the tool's value; for example, a LocationId of 12
                // shows as "000.12".
                TxtLocationId.Text = "000." + QxToolManager.GetInstance().ToolInfo.LocationId;
                // SetConfigurationMode reads ToolInfo directly, so it is only called inside this
                // null check.
                SetConfigurationMode();
                }
            UpdateUI();
            UpdateView();
            ConnectToTool();
            }

        /// <summary>
        /// Maps the tool's mode to its label and stores the index used to preselect the dialog: 0
        /// is Clutch, 1 is Programmer2, and every other value, including negatives, is Programmer5
        /// with index 2.
        /// </summary>
        private void SetConfigurationMode()
            {
                if (QxToolManager.GetInstance().ToolInfo.ConfigurationMode == 0)
                {
                    TxtConfigurationMode.Text = Resources.GetString(Resource.String.Clutch);
                    Utility.UpdateSelectedConfiguration(0);
                }
                else if (QxToolManager.GetInstance().ToolInfo.ConfigurationMode == 1)
                {
                    TxtConfigurationMode.Text = Resources.GetString(Resource.String.Programmer2);
                    Utility.UpdateSelectedConfiguration(1);
                }
                else
                {
                    TxtConfigurationMode.Text = Resources.GetString(Resource.String.Programmer5);
                    Utility.UpdateSelectedConfiguration(2);
                }
            }

        /// <summary>
        /// The option order must match the indices used by SetConfigurationMode and
        /// ConfigurationModeSelected. The chosen index comes back through OnOk(dialogEnum,
        /// SelectedIndex).
        /// </summary>
        private void ConfigurationModeSelection(object sender, EventArgs e)
            {
            SelectedView = RlConfigurationMode;
            List<string> radioOptions = new List<string>();
            radioOptions.Add(Resources.GetString(Resource.String.Clutch));
            radioOptions.Add(Resources.GetString(Resource.String.Programmer2));
            radioOptions.Add(Resources.GetString(Resource.String.Programmer5));

            // Preselects the stored position and registers this fragment as the listener, tagged
            // CONFIGURATION_MODE_SELECTED.
            CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.ConfigModeMessage), Utility.GetSelectedConfigurationPosition(), radioOptions, true, true, this, AlertDialogIdentifiers.CONFIGURATION_MODE_SELECTED);
            }

        /// <summary>
        /// Draws the interlock label and switch from the cached field. It is called from InitComp
        /// after the field is seeded.
        /// </summary>
        private void SetInterlockStatus()
            {
                if (interlockStatus)
                    {
                    TxtInterlock.Text = Resources.GetString(Resource.String.InterlockOn);
                    InterlockToggleImage.SetImageResource(Resource.Drawable.SwitchOn);
                    }
                else 
                    { 
                    InterlockToggleImage.SetImageResource(Resource.Drawable.SwitchOff);
                    TxtInterlock.Text = Resources.GetString(Resource.String.InterlockOff);
                    }
            }

        /// <summary>
        /// Same rendering as SetInterlockStatus, for the smart-socket row.
        /// </summary>
        private void SetSmartSocketStatus()
            {
            if (smartSocketStatus)
                {
                TxtSmartSocket.Text = Resources.GetString(Resource.String.SocketOn);
                SmartSocketToggleImage.SetImageResource(Resource.Drawable.SwitchOn);
                }
            else
                {
                TxtSmartSocket.Text = Resources.GetString(Resource.String.SocketOff);
                SmartSocketToggleImage.SetImageResource(Resource.Drawable.SwitchOff);
                }

            }

        /// <summary>
        /// Writes only to this fragment's own TextView. The other code in this class updates the
        /// activity's bottom bar instead.
        /// </summary>
        private void SetBottomBarNotifications(string text)
            {
            TvBottomNotifications.Text = text;
            }

        /// <summary>
        /// Only the localized detached message is acted on; any other code is ignored. It clears
        /// the ETS cache and sets IsToolDetached, which the following UpdateView consumes to
        /// disable the rows.
        /// </summary>
        public void PassDataToFragment(string responseCode)
            {
            if (responseCode.Equals(Resources.GetString(Resource.String.DroidToolDetached)))
                {
                isETSEnabled = false;
                etsQXFeatures = 0;
                IsToolDetached = true;
                UpdateUI();
                UpdateView();
                }
            }

        public void ToolConfigurationParams(MileLia.Model.GeneralConfiguration generalConfigParams, ConfigurationData configParams)
            {

            }

        /// <summary>
        /// Called with fresh tool information, including by ShowProgressDialog's delayed callback.
        /// Only the first element is used. A null or empty list changes nothing and does not
        /// schedule the dialog dismissal.
        /// </summary>
        public void ToolInfo(List<MileLia.Model.ToolInformation> ToolInfo)
            {
            if (ToolInfo != null && ToolInfo.Count > 0)
                {
                // The new interlock and socket values are stored, but the labels are not redrawn
                // from them here. UpdateView only rewrites those labels in its disconnected
                // branch.
                interlockStatus = (ToolInfo[0].InterlockStatus.Equals(true)) ? true : false;
                smartSocketStatus = (ToolInfo[0].SmartSocketStatus.Equals(true)) ? true : false;

                // A features value of 1 re-enables the ETS row at once. Other values leave
                // etsQXFeatures unchanged unless the enabled flag below differs.
                if (ToolInfo[0].ETSQXFeatures == 1)
                    {
                    etsQXFeatures = ToolInfo[0].ETSQXFeatures;
                     rlETSToggle.Enabled = true;
                     rlETSToggle.Clickable = true;
                    }

                // Both fields are replaced only when the enabled flag differs. For example, cached
                // false with incoming true and features 0 stores both, and UpdateUI then disables
                // the row.
                if (isETSEnabled != ToolInfo[0].ETSQXEnabled)
                    {
                    isETSEnabled = ToolInfo[0].ETSQXEnabled;
                    etsQXFeatures = ToolInfo[0].ETSQXFeatures;
                    }
                UpdateUI();
                UpdateView();
                // Dismisses the progress dialog half a second after the redraw is posted.
                handler.PostDelayed(new Action(() =>
                {
                    CustomAlertDialog.DismissDialog();
                }), 500);
                }
            }

        /// <summary>
        /// Redraws the ETS row from etsQXFeatures and isETSEnabled. The usable branch sets
        /// Clickable but not Enabled; Enabled is set back to true only in ToolInfo when features is
        /// 1.
        /// </summary>
        private void UpdateUI()
            {
            // RunOnUiThread runs the lambda at once when called on the UI thread, so only then can
            // exceptions from inside it reach this catch. When called from another thread, the
            // lambda runs later, outside this try.
            try
                {
                ((Activity)mActivity).RunOnUiThread(() =>
                {
                    if (etsQXFeatures == 1)
                        {
                        rlETSToggle.Clickable = true;
                        DisabledView.Visibility = ViewStates.Gone;
                        if (isETSEnabled)
                            {
                            // toggle on
                            etsToggleImage.SetImageResource(Resource.Drawable.SwitchOn);
                            }
                        else
                            {
                            // toggle off
                            etsToggleImage.SetImageResource(Resource.Drawable.SwitchOff);
                            }
                        // The label follows the same flag as the switch image.
                        etsToggeleViewText.Text = isETSEnabled ? GetString(Resource.String.On) : GetString(Resource.String.Off);
                        }
                    else
                        {
                        etsToggleImage.SetImageResource(Resource.Drawable.SwitchOff);
                        rlETSToggle.Enabled = false;
                        rlETSToggle.Clickable = false;
                        etsToggeleViewText.Text = GetString(Resource.String.Off);
                        DisabledView.Visibility = ViewStates.Visible;
                        }
                });
                }
            catch (Exception ex)
                {
                string message = ex.Message;
                }
            }

        /// <summary>
        /// Enables or disables the interlock, smart-socket, configuration-mode and location-id rows
        /// from the controller's connection flag and the one-shot detached flag. It always posts to
        /// the UI thread.
        /// </summary>
        private void UpdateView()
            {
            ((Activity)mActivity).RunOnUiThread(() =>
            {
                // Disabled when the controller is not connected or a detach was just reported. The
                // labels are forced to off, but the switch images are left as they were.
                if (!QxController.IsConnected || IsToolDetached)
                    {
                    TxtSmartSocket.Text = GetString(Resource.String.SocketOff);
                    TxtInterlock.Text = GetString(Resource.String.InterlockOff);
                    DisableSmartSocketView.Visibility = ViewStates.Visible;
                    DisableConfigurationModeView.Visibility = ViewStates.Visible;
                    DisableLocationIdView.Visibility = ViewStates.Visible;
                    DisableInterlockView.Visibility = ViewStates.Visible;
                    RlInterlock.Enabled = false;
                    RlInterlock.Clickable = false;
                    RlSmartSocket.Enabled = false;
                    RlSmartSocket.Clickable = false;
                    RlConfigurationMode.Enabled = false;
                    RlConfigurationMode.Clickable = false;
                    RlLocationId.Clickable = false;
                    RlLocationId.Enabled = false;
                    // Cleared here, so a detach affects only the UpdateView run that follows it.
                    IsToolDetached = false;
                    }
                else
                    {
                    // When connected, the rows are re-enabled and the overlay views hidden. The
                    // labels keep whatever was last drawn.
                    RlInterlock.Enabled = true;
                    RlInterlock.Clickable = true;
                    RlSmartSocket.Enabled = true;
                    RlSmartSocket.Clickable = true;
                    RlConfigurationMode.Enabled = true;
                    RlConfigurationMode.Clickable = true;
                    RlLocationId.Clickable = true;
                    RlLocationId.Enabled = true;
                    DisableInterlockView.Visibility = ViewStates.Gone;
                    DisableSmartSocketView.Visibility = ViewStates.Gone;
                    DisableConfigurationModeView.Visibility = ViewStates.Gone;
                    DisableLocationIdView.Visibility = ViewStates.Gone;
                    }
            });
            }

        // Fragment/ dialog methods
        public void OnCancel()
            {
            // Runs when the passcode dialog is cancelled. No write is sent, and the ETS label is
            // redrawn from the cached state.
            CustomPasscodeAlertDialog.DismissDialog();
            ((Activity)mActivity).RunOnUiThread(() =>
            {
                etsToggeleViewText.Text = isETSEnabled ? GetString(Resource.String.On) : GetString(Resource.String.Off);
            });
            }

        /// <summary>
        /// Only the passcode dialog's OK is routed on to passcode validation.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
            {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
                {
                ValidateToolPasscode(passcode);
                }
            }

        /// <summary>
        /// Resumes the ETS write after a passcode is accepted. The target is the opposite of the
        /// cached flag; for example, cached true sends SetETSOnOff(false, transDisableValue).
        /// </summary>
        private void ValidateETS(string passcode)
            {
            if (controller != null)
                {
                ShowProgressDialog();
                string toSetStatus = isETSEnabled ? transDisableValue : transEnableValue;
                controller.SetETSOnOff(!isETSEnabled, toSetStatus);
                ((Activity)mActivity).RunOnUiThread(() =>
                {
                    etsToggeleViewText.Text = isETSEnabled ? GetString(Resource.String.Off) : GetString(Resource.String.Off);
                });
                }
            else
                {
                ((Activity)mActivity).RunOnUiThread(() =>
                {
                    // With no controller, the bottom bar asks the user to connect to a tool
                    // instead.
                    mActivity.SetBottomBarNotifications(this.Resources.GetString(Resource.String.PleaseConnectToTool));
                });
                }
            }

        /// <summary>
        /// Resumes the write that SelectedView recorded once the tool accepts the passcode. A
        /// rejected passcode closes the passcode dialog and shows an info dialog instead.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
            {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
                {
                // Each case must match the Id of a row that sets SelectedView. A row Id not listed
                // here does nothing after validation.
                switch (SelectedView.Id)
                    {
                    case Resource.Id.RlInterlock:
                        ShowProgressDialog();
                        SendInterlockToTool();
                        break;

                    case Resource.Id.RlSmartSocket:
                        ShowProgressDialog();
                        SendSocketToTool();
                        break;

                    case Resource.Id.RlETSToggle:
                        ValidateETS(passcode);
                        break;

                    // Applies the index stored in OnOk(dialogEnum, SelectedIndex): it saves the
                    // index, updates the label from the saved mode and sends the mode. No progress
                    // dialog is shown on this path.
                    case Resource.Id.RlConfigurationMode:
                        Utility.UpdateSelectedConfiguration(ConfigurationModeSelected);
                        TxtConfigurationMode.Text = Utility.UpdateConfigurationModeResourceString(mActivity, Utility.GetSelectedConfigurationMode());
                        controller.SetConfigurationMode(ConfigurationModeSelected);
                        break;
                    }
                }
            else
                {
                CustomPasscodeAlertDialog.DismissDialog();
                ShowValidationDialog(Resources.GetString(Resource.String.IncorrectPasscode));
                }
            }

        /// <summary>
        /// Closes any open alert or passcode dialog so only the progress dialog remains. Two
        /// seconds later it feeds the current ToolInfo through ToolInfo(), which redraws and
        /// schedules its own dismissal, and then dismisses the dialog directly.
        /// </summary>
        private void ShowProgressDialog()
            {
            CustomAlertDialog.DismissDialog();
            CustomPasscodeAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.Info), Resources.GetString(Resource.String.RestoreSettingsProgress), false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
            handler.PostDelayed(new Action(() =>
            {
                if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                    // Wraps the single shared ToolInfo in a list, because ToolInfo() reads only
                    // element 0.
                    List<MileLia.Model.ToolInformation> infoList = new List<MileLia.Model.ToolInformation>();
                    infoList.Add(QxToolManager.GetInstance().ToolInfo);
                    ToolInfo(infoList);
                    }
                CustomAlertDialog.DismissDialog();
            }), 2000);
            }

        /// <summary>
        /// Closes any open alert first, then shows the message in an info dialog tagged PASS_CODE.
        /// </summary>
        private void ShowValidationDialog(string message)
            {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.Info),
                message, false,
                false, true, this, AlertDialogIdentifiers.PASS_CODE);
            }
        /// <summary>
        /// Closes both dialog kinds, whichever one is open.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
            {
            CustomAlertDialog.DismissDialog();
            CustomPasscodeAlertDialog.DismissDialog();
            }
        /// <summary>
        /// The index is stored before the permission check, so the passcode path can apply it
        /// later. The dialog tag is checked only when permission is already granted.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
            {
                ConfigurationModeSelected = SelectedIndex;
                if (QxToolManager.GetInstance().ValidateWritePermissions())
                {
                    if(dialogEnum == AlertDialogIdentifiers.CONFIGURATION_MODE_SELECTED)
                    {
                        ShowProgressDialog();
                        Utility.UpdateSelectedConfiguration(SelectedIndex);
                        TxtConfigurationMode.Text = Utility.UpdateConfigurationModeResourceString(mActivity, Utility.GetSelectedConfigurationMode());
                        controller.SetConfigurationMode(SelectedIndex);
                    }
                }
                else
                {
                    CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                }
            }

        /// <summary>
        /// Low-limit marks use one tint with the ErrorStatus drawable; the high-limit methods below
        /// use another tint with the Error drawable. Each hides the icon, sets it up, then shows it
        /// again.
        /// </summary>
        private void SetEORFailedCycle_TorqueLowLimit()
            {
                TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
                EORTorqueLimitImage.Visibility = ViewStates.Gone;
                EORTorqueLimitImage.SetImageResource(Resource.Drawable.ErrorStatus);
                EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
                EORTorqueLimitImage.Alpha = 100;
                EORTorqueLimitImage.Visibility = ViewStates.Visible;

            }

        private void SetEORFailedCycle_TorqueHighLimit()
            {
                TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
                EORTorqueLimitImage.Visibility = ViewStates.Gone;
                EORTorqueLimitImage.SetImageResource(Resource.Drawable.Error);
                EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
                EORTorqueLimitImage.Alpha = 100;
                EORTorqueLimitImage.Visibility = ViewStates.Visible;

            }

        private void SetEORFailedCycle_AngleLowLimit()
            {
                TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
                EORAngleLimitImage.Visibility = ViewStates.Gone;
                EORAngleLimitImage.SetImageResource(Resource.Drawable.ErrorStatus);
                EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
                EORAngleLimitImage.Alpha = 100;
                EORAngleLimitImage.Visibility = ViewStates.Visible;
            }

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
        /// Marks the whole cycle as failed with the failed background and the ErrorEOR icon.
        /// </summary>
        private void FailedCycle()
            {
                EORCycleStatusLayout.SetBackgroundResource(Resource.Color.FailedCycle);
                CycleStatusImage.Visibility = ViewStates.Gone;
                CycleStatusImage.SetImageResource(Resource.Drawable.ErrorEOR);
                CycleStatusImage.Visibility = ViewStates.Visible;
            }

        /// <summary>
        /// Passing torque shows white text and hides the torque icon.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
            {
                TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.White);
                EORTorqueLimitImage.Visibility = ViewStates.Gone;
            }

        /// <summary>
        /// Marks the cycle as successful with the end-of-run status icon and the success
        /// background.
        /// </summary>
        private void SuccessCycle()
            {
                CycleStatusImage.Visibility = ViewStates.Gone;
                CycleStatusImage.SetImageResource(Resource.Drawable.End_Of_Run_Cycle_Status);
                CycleStatusImage.Visibility = ViewStates.Visible;
                EORCycleStatusLayout.SetBackgroundResource(Resource.Color.SuccessfulCycle);
            }

        /// <summary>
        /// Also sets the success background. UpdateEORUI runs the fault-code check afterwards, so
        /// FailedCycle or SuccessCycle decides the final background.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
            {
                TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.White);
                EORCycleStatusLayout.SetBackgroundResource(Resource.Color.SuccessfulCycle);
                EORAngleLimitImage.Visibility = ViewStates.Gone;
            }

        private void OnEORCloseIconClick(object sender, EventArgs e)
            {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
            }

        /// <summary>
        /// Public so it can run from any thread, which is why it posts to the UI thread. Max is set
        /// before Progress because ProgressBar clamps progress to the current maximum: with an old
        /// max of 5, setting progress 8 first would store 5.
        /// </summary>
        public void UpdateProgress(int currentGangCount, int totalGangCount)
            {
            ((Activity)mActivity).RunOnUiThread(() => {
                    EORGangCountProgressbarImage.Max = totalGangCount;
                    EORGangCountProgressbarImage.Progress = currentGangCount;
                });
            }

        /// <summary>
        /// Fills the footer from one end-of-run record. The angle is shown as received; the torque
        /// is converted from Nm to the selected unit and rounded to two places, so 12.3456 becomes
        /// "12.35" followed by the unit text. The progress bar starts hidden and is shown again
        /// only when a gang total exists.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
            {
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            var unit = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            var torque = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, unit);
            TxtEORTorqueLimit.Text = MathF.Round(torque, 2).ToString() + " " + MileLia.Utilities.Util.UpdateUnit(unit.ToString());

            // Angle fails low with < and high with >=, while torque fails high only with >. For
            // example, an angle of 90 with a high limit of 90 fails, but a torque of 10 with a
            // high limit of 10 passes.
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
                // When no pair matches, angle and torque are judged separately, and a value inside
                // its limits gets the success look.
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
                }

            // The overall pass or fail look depends only on the fault codes, whatever the limit
            // marks above show.
            if (Utility.ValidateEORFaultCodes(eorData))
                {
                FailedCycle();
                }
            else
                {
                SuccessCycle();
                }
            // A total of 0 clears the gang text and leaves the progress bar hidden. Otherwise the
            // text reads, for example, "3/5".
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
        /// <summary>
        /// Same comparisons as in UpdateEORUI: below the low limit fails low, at or above the high
        /// limit fails high, anything else passes.
        /// </summary>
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
        /// <summary>
        /// Torque passes at exactly its high limit, because only &gt; fails it.
        /// </summary>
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
        /// Shows an end-of-run record in the footer on the UI thread. A null record skips the
        /// update, but the hide is still scheduled.
        /// </summary>
        public void EORData(EORModel eorInfo)
            {
            ((Activity)mActivity).RunOnUiThread(() =>
            {
                if (eorInfo != null)
                    {
                    // Swaps footers only when the end-of-run footer is not already on screen, so
                    // repeated records refresh it in place.
                    if (!EORFooterLayout.IsShown)
                        {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;
                        }
                    UpdateEORUI(eorInfo);
                    }
                // Each call posts its own four-second hide. With records arriving less than four
                // seconds apart, the earlier callback can hide the footer before the newer record
                // has been shown for four seconds.
                handler.PostDelayed(new Action(() =>
                {
                    if (EORFooterLayout.Visibility == ViewStates.Visible)
                        {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                        }
                }), 4000);
            });
            }

        /// <summary>
        /// Touches are consumed and passed to the swipe detector only while the end-of-run footer
        /// is visible; otherwise false is returned so the touch is not consumed.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
            {
            bool Handled = false;
            if (EORFooterLayout.Visibility == ViewStates.Visible)
                {
                _detector.OnTouchEvent(e);
                Handled = true;
                }
            return Handled;
            }

        public void OpenActivity() 
            {
            // Opens EndOfRunActivity.
            Intent intent = new Intent(mActivity, typeof(EndOfRunActivity));
            StartActivity(intent);
            }
        }
    }
