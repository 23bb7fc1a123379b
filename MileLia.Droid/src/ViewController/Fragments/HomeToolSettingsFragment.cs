using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Com.Wang.Avi;
using Hoho.Android.UsbSerial.Driver;
using Newtonsoft.Json;
using MileLia.BusinessLogic;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.ViewController.Fragments
{
    /// <summary>
    /// Screen for the connected tool's tightening configuration. Steps are shown as groups of an
    /// expandable list, and the class also receives dialog results, tool callbacks and swipe
    /// gestures for the end-of-run footer.
    /// </summary>
    public class HomeToolSettingsFragment : Android.Support.V4.App.Fragment, View.IOnClickListener, IProgressBarStatus, INotifyFragmentChangeListner,
        MainActivity.IFragmentCommunicator, IRadioGroupAlertDialogListener, IPasscodeAlertDialogListener, IAlertDialogListener, ISwipeGestureListener,
        View.IOnTouchListener, IProgressDismissBarStatus, Android.Animation.Animator.IAnimatorListener, Android.Animation.ValueAnimator.IAnimatorUpdateListener
    {
        /// <summary>
        /// One entry per configuration slot (32 in all, filled with zeros), indexed by Config_ID -
        /// 1. A slot is set to the Prevailing Torque strategy when that strategy is chosen in
        /// assembly mode.
        /// </summary>
        public static List<int> PrevailingStrategyList;
        /// <summary>
        /// Same layout as PrevailingStrategyList, but it tracks Torque-Angle choices in industrial
        /// mode.
        /// </summary>
        public static List<int> TorqueAngleStrategyList;
        /// <summary>
        /// Zero-based number of the configuration last drawn. UpdateToolSettingsView sets it from
        /// Config_ID - 1 each time it rebuilds the list from the tool's data, so configuration 1 is
        /// stored as 0.
        /// </summary>
        int activeConfiguration;
        /// <summary>
        /// Names the action that is waiting on the passcode dialog. The strategy dialog result sets
        /// it to STRATEGY_CHANGE and the set-active menu item sets it to ACTIVE_CONFIG, in both
        /// cases before the permission check. ValidateToolPasscode reads it after a correct
        /// passcode to know which action to resume.
        /// </summary>
        String param;
        /// <summary>
        /// Holds the whole options menu, stored by OnCreateOptionsMenu, and not just one item.
        /// UpdateToolSettingsView uses it after a redraw to restyle and enable or disable the
        /// menu's first item. It stays null until the menu has been created, and every use below
        /// checks for that first.
        /// </summary>
        IMenu ResetMenuitem;
        /// <summary>
        /// The first item of the inflated menu, which is the same item that
        /// ResetMenuitem.GetItem(0) returns. Its title is replaced with a styled copy whenever the
        /// modify-steps rules change its state.
        /// </summary>
        IMenuItem itemMenu;
        public const String ACTIVE_CONFIG = "ActivateConfig";
        /// <summary>
        /// Radio index picked in the strategy dialog. It is kept in a field because applying it can
        /// be put off until the passcode has been checked, and the resumed call to
        /// UpdateSelectedStrategy reads it from here. Index 2 is the third option that
        /// TargetStrategySelection offers.
        /// </summary>
        int selectedStrategy;
        public const String STRATEGY_CHANGE = "StrategyChanged";
        /// <summary>
        /// Static, so every instance of this screen shares one controller. ConnectToTool replaces
        /// it only when a serial port is present; until a port has been found once, the value stays
        /// null and the calls below that use it fall into their catch blocks.
        /// </summary>
        static QxController controller;
        /// <summary>
        /// A list with the single ToolInfo from the tool manager after OnResume, or the list handed
        /// to the ToolInfo callback. UpdateDisconnectUI clears it to null when the default view is
        /// drawn.
        /// </summary>
        List<ToolInformation> toolDetails;
        UsbSerialPort port;
        AVLoadingIndicatorView avi;
        /// <summary>
        /// Created in OnCreateView with a swipe listener that reports back to this class. OnTouch
        /// passes events to it only while the end-of-run footer is visible, so swipes elsewhere on
        /// the screen are not detected.
        /// </summary>
        GestureDetector _detector;
        RelativeLayout RlCommonSettings;
        TextView txtNonProgrammedConfig;
        BaseActivity mActivity;
        /// <summary>
        /// A new adapter is built on each redraw from listDataHeader and listDataChild rather than
        /// updating the old one. ChangedData and OnResume only ask whichever adapter is current to
        /// refresh its rows.
        /// </summary>
        ExpandableToolListAdapter customAdapter;
        ExpandableListView expListView;
        /// <summary>
        /// Group that was last expanded, starting at 0. The GroupExpand handler collapses it when a
        /// different group opens, which keeps at most one step open.
        /// </summary>
        int previousGroup;
        LinearLayout mainLayout;
        /// <summary>
        /// Group titles in display order, one per step. The adapter pairs the title at position n
        /// with the child stored under key n in listDataChild, so both must be built together.
        /// </summary>
        List<string> listDataHeader;
        /// <summary>
        /// Step data keyed by zero-based group index. Every place that adds a key removes it first
        /// when present, because Dictionary.Add throws ArgumentException on a key that already
        /// exists.
        /// </summary>
        Dictionary<int, CustomConfigurationData> listDataChild;
        /// <summary>
        /// Created on the thread that runs the lifecycle method, the UI thread, so runnables posted
        /// to it with PostDelayed run there too. OnCreateView, OnResume and the end of OnStart each
        /// replace it with a new one.
        /// </summary>
        Handler handler;
        public List<CustomConfigurationData> TorqueAngleStepsData;
        /// <summary>
        /// General settings copied from the tool manager in OnResume or handed in by
        /// ToolConfigurationParams. UpdateDisconnectUI clears it together with the other per-tool
        /// fields.
        /// </summary>
        GeneralConfiguration GenConfigParams;
        /// <summary>
        /// Static flag that UpdateSelectedStrategy sets when index 2 is chosen in industrial mode
        /// and clears for any other index. The menu code and the list drawing read it to decide
        /// whether modify-steps is disabled.
        /// </summary>
        public static bool IsTorqueAngleStrategy;
        /// <summary>
        /// Configuration parameters from the latest ToolConfigurationParams callback; cleared by
        /// UpdateDisconnectUI.
        /// </summary>
        ConfigurationData ConfigurationParams;
        /// <summary>
        /// This is the host activity, cast to the listener interface in OnAttach and again in
        /// OnActivityCreated. UpdateToolConfiguration asks it to read a configuration page, passing
        /// a tag such as "MoreSteps" or "FirstConnect" and the page index from
        /// UpdateActiveConfigurationPage.
        /// </summary>
        ToolsSettingsFragment.IOnToolConfigurationUpdateListener mOnToolConfigurationUpdateListener;
        /// <summary>
        /// The same host activity under the general-settings interface; OnStart asks it for an
        /// "UpdateUI" refresh whenever a configuration read is pending.
        /// </summary>
        ToolSetupFragment.IOnGeneralSettingsUpdateListener mOnGeneralSettingsUpdateListener;
        /// <summary>
        /// This is static, so every instance shares the step list currently shown. It is rebuilt,
        /// never appended to, whenever the view is redrawn.
        /// </summary>
        public static List<CustomConfigurationData> stepsData;
        /// <summary>
        /// The model-number row, hidden as soon as InitComp finds it.
        /// </summary>
        RelativeLayout rlModelNumber;
        TextView TxtEORTorqueLimit, TxtGangCount, TxtEORAngleLimit;
        /// <summary>
        /// FooterLayout and EORFooterLayout are shown in turn. EORData swaps the result footer in,
        /// and the close icon or the 4-second timer in EORData swaps the normal footer back.
        /// </summary>
        LinearLayout EORCycleStatusLayout, FooterLayout;
        RelativeLayout EORFooterLayout;
        TextView TvBottomNotifications;
        /// <summary>
        /// This is the expanded group, which is also the index of the step being edited. It is
        /// reset to 0 on disconnect and whenever another configuration is loaded.
        /// </summary>
        public static int groupPosition;
        ImageView ImgTarget, ImgTorqueAdvancedHide, ImgTaAngleAdvancedHide, ImgTaTorqueAdvancedHide, CycleStatusImage, EORTorqueLimitImage, EORAngleLimitImage,
            EORCloseImage;
        /// <summary>
        /// Bar for the gang count of the last run. UpdateEORUI hides it for each result and shows
        /// it again only when a total count is set.
        /// </summary>
        ProgressBar EORGangCountProgressbarImage;
        ProgressBar ProgressBarLoader;
        /// <summary>
        /// Holds the extra step left over when a configuration page returns more entries than
        /// Cur_Num_Steps (see UpdateToolSettingsView).
        /// </summary>
        public static CustomConfigurationData LastPagedata;
        /// <summary>
        /// True from the start of the short-configuration Prevailing Torque write until the timer
        /// in ShowProgressDialog_FacReset clears it 6 seconds later. While it is true,
        /// ToolConfigurationParams skips its redraw.
        /// </summary>
        bool isFacReset;
        /// <summary>
        /// Fixed group titles for a three-step Prevailing Torque configuration, added in step
        /// order: final torque, idle, then doubled down. Both PrevailingTorqueStrategy and
        /// UpdateToolSettingsView recreate it before filling it.
        /// </summary>
        private List<string> PrevailingTorqueHeader;
        /// <summary>
        /// The three steps that PrevailingTorqueStrategy builds and writes. Once the write has been
        /// sent, stepsData is pointed at this same list, so both names then refer to one list.
        /// </summary>
        public List<CustomConfigurationData> PrevailingStepsData;
        /// <summary>
        /// Set by UpdateView to the tool manager's UpdateConfig when Prevailing Torque is chosen.
        /// </summary>
        public ConfigurationDataUpdate PrevailingTorqueUpdateConfig;
        /// <summary>
        /// Holds the strategy key last applied by UpdateView. UpdateGroupData and UpdateView
        /// compare it with the new choice to decide whether steps have to be deleted on the tool
        /// first.
        /// </summary>
        public static string PreviousStrategy;
        /// <summary>
        /// Static. UpdateSelectedStrategy sets it for index 2 in assembly mode and
        /// PrevailingTorqueStrategy sets it once its steps are built. While it is true,
        /// DefaultAngleValues gives angle steps 80 % speeds, and the menu and list code treat the
        /// configuration as Prevailing Torque.
        /// </summary>
        public static bool IsPrevailingStrategy;
        public static bool IsStepToolConfiguration { get; set; }
        /// <summary>
        /// Step chosen for a direction change, stored by SendDirectionData. The direction handler
        /// treats it as one-based: a value of 1 or less edits the first step on UpdateConfig, and
        /// higher values edit later steps.
        /// </summary>
        public int StepId;
        /// <summary>
        /// Static flag that is true when the configuration on screen is the one active on the tool.
        /// OnPrepareOptionsMenu greys out and disables the set-active item while it is true, and
        /// ToolConfigurationParams and SetCurrentConfigActive keep it up to date.
        /// </summary>
        public static bool IsActiveConfig;

        /// <summary>
        /// Picks up the shared serial port, if there is one, and rebinds the controller singleton
        /// to this activity. With no port the previous controller is kept, which may be null.
        /// </summary>
        private void ConnectToTool()
        {

            port = Constants.SerialPort;

            if (port != null)
            {
                controller = QxController.GetInstance(mActivity, port);
                // SetListener and DismissProgressBar are both given the activity, not this
                // fragment, so tool callbacks go to the host activity. This fragment receives them
                // only through the interfaces the activity calls on it.
                controller.SetListener(mActivity);
                controller.DismissProgressBar(mActivity);
            }
        }

        /// <summary>
        /// Refreshes the adapter every 5 seconds on the UI synchronization context and reschedules
        /// itself without condition. Once started, it keeps running as long as the context does.
        /// </summary>
        public void ChangedData()
        {
            // The scheduler comes from the caller's synchronization context, so this must be
            // called where one exists, normally on the UI thread. Each continuation starts the
            // next 5-second wait, giving a refresh every 5 seconds with no way to stop it.
            System.Threading.Tasks.Task.Delay(5000).ContinueWith(delegate
            {
                {
                    // customAdapter is read when each continuation runs, so after a redraw
                    // replaces the adapter, the next tick refreshes the new one.
                    customAdapter.NotifyDataSetChanged();

                    ChangedData();
                }
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());

        }

        public override void OnStart()
        {

            base.OnStart();
            // Every failure in this method is swallowed. That includes a null controller before
            // the first connection, so the rest of the start-up sequence is skipped silently.
            try
            {
                // Registers this fragment for the controller's progress callbacks. If controller
                // is still null here, the NullReferenceException goes to the empty catch and
                // nothing else in this method runs.
                controller.SetProgressListener(this);
                ((MainActivity)mActivity).mCurrentFragment.Equals(Constants.KEY_MORECONFIGURATIONS_FRAGMENT);
                // The configuration checks below run only while a tool is connected. When no tool
                // is connected, start-up goes straight on to rebinding the controller and syncing
                // the strategy selection.
                if (QxController.IsConnected)
                {
                    if (AppSettingsFragment.IsVirtualMode)
                    {
                        // Virtual mode is switched off once a real tool is connected, and a toast
                        // tells the user once. The change runs on the UI thread because the toast
                        // needs it.
                        mActivity.RunOnUiThread(() =>
                        {
                            AppSettingsFragment.IsVirtualMode = false;
                            Toast.MakeText(mActivity, Resources.GetString(Resource.String.SimulatedModeOFF), ToastLength.Long).Show();

                        });
                    }
                    // Only runs when the tool manager has a configuration read pending. The branch
                    // taken depends on which screen last sent data.
                    if (QxToolManager.GetInstance().ReadConfigurationRequest)
                    {
                        // Every branch below reads UpdateConfig.Config_ID, hence the null check.
                        // If either the listener or UpdateConfig is missing, none of the three
                        // branches runs, but the general-settings refresh after them still does.
                        if (mOnToolConfigurationUpdateListener != null && QxToolManager.GetInstance().UpdateConfig != null)
                        {
                            // The edit activity's flag is tested first, so it wins when both it
                            // and the more-configurations flag are set.
                            if (EditToolSettingsActivity.isDataSent)
                            {
                                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.BackUpactionStatus), GetString(Resource.String.BackUpActionMsg),
                                false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                                // The backup dialog is shown only briefly (600 ms) before the
                                // configuration is re-read.
                                handler.PostDelayed(new Java.Lang.Runnable(() =>
                                {
                                    CustomAlertDialog.DismissDialog();

                                }), 600);


                                // Config_ID is one-based, and the page lookup takes a zero-based
                                // index. For example, Config_ID 3 reads page index 2.
                                mOnToolConfigurationUpdateListener.UpdateToolConfiguration("MoreSteps", QxToolManager.GetInstance().
                                    UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1));
                            }
                            else if (MoreConfigurationsFragment.isDataSent)
                            {
                                // The data came from the more-configurations screen, so that
                                // configuration is re-read directly and the list starts again at
                                // step 1.
                                int _configPage = QxToolManager.GetInstance().UpdateActiveConfigurationPage(((QxToolManager.GetInstance().UpdateConfig.Config_ID) - 1));
                                // ToolConfigurationID stays zero-based like the page index.
                                // ToolConfigurationParams later compares it with the tool's
                                // ActiveToolConfiguration to choose between the "Viewing" and
                                // active titles.
                                Constants.ToolConfigurationID = QxToolManager.GetInstance().UpdateConfig.Config_ID - 1;
                                groupPosition = 0;
                                // In this branch the controller reads the page itself, while the
                                // other two branches ask the activity listener to do it.
                                controller.EditConfigurationsData(_configPage);


                            }
                            else
                            {
                                // The first-connect path keeps the backup dialog up for 800 ms, a
                                // little longer than the 600 ms used in the MoreSteps path above.
                                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.BackUpactionStatus), GetString(Resource.String.BackUpActionMsg),
                                   false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                                handler.PostDelayed(new Java.Lang.Runnable(() =>
                                {
                                    CustomAlertDialog.DismissDialog();

                                }), 800);

                                // Same page request as the MoreSteps path, but tagged
                                // "FirstConnect". For Config_ID 1 it asks for the page of index 0.
                                mOnToolConfigurationUpdateListener.UpdateToolConfiguration("FirstConnect", QxToolManager.GetInstance().
                                    UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1));
                            }

                        }
                        // This refresh runs for every pending configuration read, whichever branch
                        // ran above and even when UpdateConfig is null.
                        if (mOnGeneralSettingsUpdateListener != null)
                        {
                            mOnGeneralSettingsUpdateListener.UpdateGeneralSettings("UpdateUI");
                        }

                    }
                }

                // The controller is rebound after the listeners above, so tool callbacks coming
                // back from this start reach the current activity.
                ConnectToTool();

                // Shows the stored last bottom-bar message again after the start-up steps, which
                // may have shown other messages.
                mActivity.SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);

                // UpdateUi invalidates the options menu and syncs the stored strategy with the
                // tool's configuration; it does not rebuild the list.
                UpdateUi();
                // Assigned last, so the delayed runnables posted above use the handler created in
                // OnCreateView or OnResume.
                handler = new Handler();
            }
            catch (Exception e)
            {
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // A new handler is created every time the fragment resumes. Runnables already posted
            // to an earlier handler still run, because every handler made on the UI thread posts
            // to the same main looper.
            handler = new Handler();

            // While disconnected, the strategy selection is forced back to index 0 before the
            // default one-step view is drawn.
            if (!QxController.IsConnected)
            {
                Utility.UpdateSelectedStrategy(0);


                // UpdateDisconnectUI builds a new adapter and touches views, so it is wrapped in
                // RunOnUiThread.
                mActivity.RunOnUiThread(new Action(() =>
                {
                    UpdateDisconnectUI();
                }));



            }
            else
            {
                // When the app is resumed while connected, the next OnStart takes the "MoreSteps"
                // re-read path.
                EditToolSettingsActivity.isDataSent = true;
                // While connected, the existing adapter is only refreshed and the list is not
                // rebuilt. Without an adapter nothing is redrawn.
                if (customAdapter != null)
                {

                    mActivity.RunOnUiThread(() =>
                    {
                        customAdapter.NotifyDataSetChanged();
                        expListView.Invalidate();
                    });
                }


            }

            // toolDetails is rebuilt on each resume as a one-item list holding the current
            // ToolInfo, replacing any list the ToolInfo callback stored.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                toolDetails = new List<ToolInformation>();
                toolDetails.Add(QxToolManager.GetInstance().ToolInfo);
            }
            // GenConfigParams is refreshed from the tool manager's cached general configuration so
            // that it matches what was last read from the tool.
            if (QxToolManager.GetInstance().GenralConfigData != null)
            {
                GenConfigParams = QxToolManager.GetInstance().GenralConfigData;

                mActivity.RunOnUiThread(() =>
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        int RattlerMode_General = QxToolManager.GetInstance().GenralConfigData.Cur_RattlerMode;
                        int RattlerMode = QxToolManager.GetInstance().UpdateConfig.Cur_RattlerMode;
                    }
                });

            }
        }



        /// <summary>
        /// The host must be a MainActivity that also implements both update-listener interfaces. If
        /// it does not, these casts throw and the fragment cannot attach.
        /// </summary>
        public override void OnAttach(Android.Content.Context context)
        {

            base.OnAttach(context);

            ((MainActivity)context).fragmentCommunicator = this;

            // The activity is stored under both listener interfaces; the two fields refer to the
            // same object.
            mOnToolConfigurationUpdateListener = (ToolsSettingsFragment.IOnToolConfigurationUpdateListener)context;
            mOnGeneralSettingsUpdateListener = (ToolSetupFragment.IOnGeneralSettingsUpdateListener)context;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The same listeners are assigned again from mActivity, which is only set in
            // OnCreateView. So this must run after the view has been created.
            mOnToolConfigurationUpdateListener = (ToolsSettingsFragment.IOnToolConfigurationUpdateListener)mActivity;
            mOnGeneralSettingsUpdateListener = (ToolSetupFragment.IOnGeneralSettingsUpdateListener)mActivity;
        }

        /// <summary>
        /// Stores the latest end-of-run result where the tool settings screen can read it. It then
        /// shows the result footer in place of the normal footer for 4 seconds.
        /// </summary>
        public void EORData(EORModel eorInfo)
        {
            // ToolsSettingsFragment.eorData is shared through a static field. The new EORModel is
            // replaced straight away, so the field ends up referring to eorInfo itself, which may
            // be null.
            ToolsSettingsFragment.eorData = new EORModel();
            ToolsSettingsFragment.eorData = eorInfo;
            mActivity.RunOnUiThread(new Action(() =>
            {
                // A null result leaves the footer contents as they were, but the 4-second restore
                // below is still scheduled.
                if (eorInfo != null)
                {
                    // When the result footer is already showing, a new result only refreshes its
                    // values and does not swap the layouts again. Each result still posts its own
                    // 4-second restore.
                    if (!EORFooterLayout.IsShown)
                    {
                        FooterLayout.Visibility = ViewStates.Gone;
                        EORFooterLayout.Visibility = ViewStates.Visible;

                    }
                    UpdateEORUI(eorInfo);
                }
                // The footer is restored only if it is still visible. If the user has already
                // closed it with the close icon, this does nothing.
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    if (EORFooterLayout.Visibility == ViewStates.Visible)
                    {
                        FooterLayout.Visibility = ViewStates.Visible;
                        EORFooterLayout.Visibility = ViewStates.Gone;
                    }
                }), 4000);
            }));
        }

        public void OnCancel()
        {

        }

        public void OnClick(View v)
        {

        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // HasOptionsMenu makes the host call OnCreateOptionsMenu and OnPrepareOptionsMenu for
            // this fragment, which is how the menu rules below take effect.
            HasOptionsMenu = true;

        }

        /// <summary>
        /// Reads state from the tool manager singleton. If configuration data is already cached,
        /// the saved steps are drawn; otherwise the default single step is drawn.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            base.OnCreateView(inflater, container, savedInstanceState);


            // Inflated with a null root, so no layout parameters from the container are applied to
            // the root view.
            View v = inflater.Inflate(Resource.Layout.HomeToolSettingsFragmentLayout, null);
            // mActivity is assigned here and nowhere else. OnActivityCreated, the dialogs and
            // every UI-thread call depend on it, so they must run after the view has been created.
            mActivity = ((MainActivity)Activity);

            // The swipe listener is given this fragment and reports gestures back through
            // ISwipeGestureListener.
            SwipeGestureListener swipeGestureListener = new SwipeGestureListener(mActivity, this);
            _detector = new GestureDetector(mActivity, swipeGestureListener);

            // The per-configuration strategy lists are recreated only when the more-configurations
            // screen has not asked to keep them. Otherwise the choices made there would be lost.
            if (!MoreConfigurationsFragment.UpdatePrevailingStrategy)
            {
                PrevailingStrategyList = new List<int>();
                PrevailingStrategy();
            }
            if (!MoreConfigurationsFragment.UpdateTorqueAngle)
            {
                TorqueAngleStrategyList = new List<int>();
                TorqueAngleStrategy();
            }


            // Touches reach the swipe detector only while the end-of-run footer is visible (see
            // OnTouch).
            v.SetOnTouchListener(this);
            InitComp(v);

            bool ConnectedTool = QxController.IsConnected;
            // The handler is created before the redraw below, which can post delayed work such as
            // the dialog timers.
            handler = new Handler();
            // With tool information already cached, the bottom bar shows the connected model in
            // the format built by the utility.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                string format = Utility.UpdateBottomBarConnectedQxToolText(mActivity, QxToolManager.GetInstance().ToolInfo.ToolModelNumber, Constants.CONNECTED_TOOL_BOTTOM_BAR_MESSAGE);
                mActivity.SetBottomBarNotifications(format);
            }
            // A non-null configsData means configuration pages have already been read, so the list
            // is drawn from that cache. Otherwise the single default step is shown.
            if (QxToolManager.GetInstance().configsData != null)
            {
                // Starts with an empty header list, which the redraw on the next line refills.
                FnGetListData();
                mActivity.RunOnUiThread(() =>
                {
                    UpdateToolSettingsView();
                });

                // Expand and collapse handlers are attached here in the cached branch.
                // UpdateToolSettingsView also attaches them at the end of each redraw, so they are
                // in place whichever path drew the list.
                FnClickEvents();
            }
            else
            {
                UpdateDisconnectUI();
            }
            return v;
        }

        /// <summary>
        /// Fills 32 zero slots, one for each configuration, so that index Config_ID - 1 is always
        /// within range for Config_ID 1 to 32.
        /// </summary>
        private void TorqueAngleStrategy()
        {
            // Appends 32 zeros, so it would grow a list that already has entries. Both callers
            // create a new empty list just before calling it.
            for (int i = 1; i <= 32; i++)
            {
                TorqueAngleStrategyList.Add(0);
            }
        }

        /// <summary>
        /// After a correct passcode, the action that asked for it is resumed, chosen by param. Any
        /// value other than the two known keys falls through to the configuration reset.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            // The tool manager decides whether the passcode is correct. A correct passcode resumes
            // the pending action directly; the menu item or dialog that asked for it is not shown
            // again.
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                if (param.Equals(STRATEGY_CHANGE))
                {
                    UpdateSelectedStrategy();
                }
                else if (param.Equals(ACTIVE_CONFIG))
                {
                    SetCurrentConfigActive();
                }
                else
                {
                    // The reset needs the controller. Without one, the user only gets the
                    // not-connected message in the bottom bar and nothing is sent.
                    if (controller != null)
                    {
                        // The reset progress dialog is shown before the command is sent, so it is
                        // already up while the tool works.
                        ShowProgressDialog();
                        controller.ResetConfiguration1(QxToolManager.GetInstance().ToolConfiguration, 0);
                    }
                    else
                    {
                        mActivity.SetBottomBarNotifications(Resources.GetString(Resource.String.devicenotconnected));
                    }
                }

            }
            else
            {
                // A wrong passcode only shows the validation message. param keeps its value, and
                // the pending action does not run.
                ShowValidationDialog(Resources.GetString(Resource.String.IncorrectPasscode));
            }
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            // This overload handles dialogs with no input. Radio-group results and passcodes
            // arrive through the other two OnOk overloads.
            switch (dialogEnum)
            {
                case AlertDialogIdentifiers.ETSMODE_SELECT:
                    // Opens the tool setup screen, sets the toolbar title and marks the matching
                    // drawer entry so navigation shows the new screen.
                    String ToolsetupFragmentID = Constants.KEY_ETSSETUP_FRAGMENT;
                    FragmentHelper.PushFragments(mActivity, ToolsetupFragmentID, new ToolSetupFragment(), true);
                    mActivity.SetToolbarTitle(Resources.GetString(Resource.String.tool_setup));
                    // The cast with as gives null instead of throwing when the host is not a
                    // MainActivity, and the drawer update is then skipped.
                    MainActivity mainActivity = Activity as MainActivity;
                    if (mainActivity != null)
                        mainActivity.navigationView.SetCheckedItem(Resource.Id.nav_tool_setup);
                    break;
                case AlertDialogIdentifiers.WARNING_MESSAGE:
                    CustomAlertDialog.DismissDialog();
                    break;

                // Opens the more-configurations screen, where steps can be set up, and sets its
                // title.
                case AlertDialogIdentifiers.STEPSNOTCONFIGUREDDIALOG:
                    String fragmentID = Constants.KEY_MORECONFIGURATIONS_FRAGMENT;
                    FragmentHelper.PushFragments(mActivity, fragmentID, new MoreConfigurationsFragment(), true);
                    mActivity.SetToolbarTitle(Resources.GetString(Resource.String.MoreconfigurationTitle));

                    break;
                // Only acknowledges the validation message; nothing is retried.
                case AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG:
                    //Do Nothing
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Radio-group result. SelectedIndex is the position of the option in the order it was
        /// added to the dialog.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {
            try
            {
                switch (dialogEnum)
                {
                    case AlertDialogIdentifiers.STRATEGY_SELECTED:
                        param = STRATEGY_CHANGE;
                        // Kept in a field because the passcode path resumes later through
                        // UpdateSelectedStrategy, which takes no arguments.
                        selectedStrategy = SelectedIndex;

                        // The strategy change is applied at once if write access is already
                        // granted. Otherwise it waits for the passcode dialog, and
                        // ValidateToolPasscode resumes it.
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            UpdateSelectedStrategy();
                        }
                        else
                        {
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                        }

                        break;
                    case AlertDialogIdentifiers.DIRECTION_SELECTED:
                        // Option 0 (clockwise) is stored as Direction 1, and option 1 as Direction
                        // 0.
                        Utility.UpdateSelectedDirection(SelectedIndex);
                        // With no configuration loaded, the choice only updates the stored
                        // direction, and nothing is written to the tool.
                        if (QxToolManager.GetInstance().UpdateConfig != null)
                        {
                            ConfigurationDataUpdate configurationData = QxToolManager.GetInstance().UpdateConfig;
                            // Step 1 lives on UpdateConfig itself, and later steps live in
                            // ConfigsArray shifted by one. So StepId 3 writes stepsData[2] and
                            // ConfigsArray[1].
                            if (StepId > 1)
                            {
                                if (SelectedIndex == 0)
                                {
                                    stepsData[StepId - 1].Direction = 1;
                                    configurationData.ConfigsArray[StepId - 2].Direction = 1;
                                }
                                else
                                {
                                    stepsData[StepId - 1].Direction = 0;
                                    configurationData.ConfigsArray[StepId - 2].Direction = 0;
                                }
                            }
                            else
                            {
                                if (SelectedIndex == 0)
                                {
                                    stepsData[0].Direction = 1;
                                    configurationData.Direction = 1;
                                }
                                else
                                {
                                    stepsData[0].Direction = 0;
                                    configurationData.Direction = 0;
                                }
                            }
                            // The list is redrawn from the tool manager before the write, so the
                            // new direction shows at once.
                            UpdateToolSettingsView();
                            // Any open dialog is closed first, so the write-progress dialog is the
                            // only one showing.
                            CustomAlertDialog.DismissDialog();
                            CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.StepConfiguration), GetString(Resource.String.BackUpActionMsg),
                                    false, false, false, this, AlertDialogIdentifiers.DIRECTION_SELECTED);

                            // The whole configuration is written first. After 5 seconds the extra
                            // steps page is re-read, so the list shows what the tool stored.
                            controller.SetToolConfiguration(QxToolManager.GetInstance().ToolConfiguration, "", QxToolManager.GetInstance().UpdateConfig);

                            handler.PostDelayed(new Java.Lang.Runnable(() =>
                            {
                                // The extra-steps read is given the zero-based configuration
                                // index, so Config_ID 1 reads index 0.
                                controller.ToolConfigurationMoreSteps(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);

                                // The bottom bar goes back to the connected-tool message once the
                                // re-read has been asked for.
                                if (QxToolManager.GetInstance().ToolInfo != null)
                                {
                                    string format1 = Utility.UpdateBottomBarConnectedQxToolText(mActivity, QxToolManager.GetInstance().ToolInfo.ToolModelNumber, Constants.CONNECTED_TOOL_BOTTOM_BAR_MESSAGE);
                                    mActivity.SetBottomBarNotifications(format1);
                                }
                            }), 5000);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // The message is kept in a local only. A failure, such as a null controller, ends
                // the handling without any message to the user.
                string strEx = ex.Message;
            }
        }


        /// <summary>
        /// Index 2 is the third strategy option: Torque-Angle in industrial mode and Prevailing
        /// Torque in assembly mode (see TargetStrategySelection). Any other index clears the
        /// corresponding flag.
        /// </summary>
        public void UpdateSelectedStrategy()
        {
            try
            {
                // The user mode picks which flag index 2 sets: Torque-Angle in industrial mode,
                // Prevailing Torque otherwise.
                if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                {
                    // The index is stored before the flags, so UpdateGroupData and UpdateView see
                    // the new choice through GetSelectedStrategy.
                    Utility.UpdateSelectedStrategy(selectedStrategy);
                    if (selectedStrategy == 2)
                    {
                        IsTorqueAngleStrategy = true;
                    }
                    else
                    {
                        IsTorqueAngleStrategy = false;
                    }
                    // With no configuration loaded from the tool there is nothing to modify, so
                    // the default one-step view is shown instead.
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        UpdateGroupData();
                    }
                    else
                    {
                        UpdateDisconnectUI();
                    }
                }
                else
                {
                    // Assembly mode, and any other mode that is not industrial, ends up in this
                    // branch.
                    Utility.UpdateSelectedStrategy(selectedStrategy);
                    if (selectedStrategy == 2)
                    {
                        IsPrevailingStrategy = true;
                    }
                    else
                    {
                        IsPrevailingStrategy = false;
                    }
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        UpdateGroupData();
                    }
                    else
                    {
                        UpdateDisconnectUI();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }



        private void ShowProgressDialog()
        {
            // Dismissed first, so only one custom dialog is open. The reset message is shown with
            // a blank title.
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(mActivity, " ", GetString(Resource.String.ResetMsg),
                                    false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);

        }

        private void ShowValidationDialog(string message)
        {
            CustomAlertDialog.DismissDialog();
            // The dialog answers through the plain OnOk with VALIDATE_TOOL_CONFIG, which does
            // nothing more.
            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.validateToolConfig), message,
                               false, false, true, this, AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG);
        }

        private void FnClickEvents()
        {
            // Subscribed with an empty body, so tapping a child row runs no code in this class.
            expListView.ChildClick += (sender, e) =>
            {
            };

            // Only one group is open at a time. Expanding a group collapses the previous one, and
            // groupPosition follows the open group.
            expListView.GroupExpand += (object sender, ExpandableListView.GroupExpandEventArgs e) =>
            {
                groupPosition = e.GroupPosition;
                if (e.GroupPosition != previousGroup)
                {
                    // CollapseGroup fires the GroupCollapse event, and its handler below is empty,
                    // so collapsing the previous group has no other effect here.
                    expListView.CollapseGroup(previousGroup);
                }
                previousGroup = e.GroupPosition;
            };

            expListView.GroupCollapse += (object sender, ExpandableListView.GroupCollapseEventArgs e) =>
            {
            };

        }

        /// <summary>
        /// Syncs the stored strategy selection with the configuration read from the tool. Only a
        /// two-step configuration with a Torque first step, an Angle second step and industrial
        /// mode is reported as Torque-Angle.
        /// </summary>
        private void UpdateUi()
        {
            try
            {
                // InvalidateOptionsMenu makes the host prepare the menu again, so the enable and
                // disable rules in OnPrepareOptionsMenu see the current flags and step count.
                mActivity.InvalidateOptionsMenu();

                if (QxToolManager.GetInstance().UpdateConfig != null)
                {
                    // Zero steps, one step and every count other than two all copy the first
                    // step's strategy into the stored selection. Only a two-step configuration
                    // gets the Torque-Angle check.
                    switch (QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps)
                    {
                        case 0:
                            {
                                Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                                Utility.UpdateSelectedStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                            }
                            break;
                        case ((int)ConfigSteps.OneStepConfigured):
                            {
                                Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                                Utility.UpdateSelectedStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                                break;
                            }
                        case ((int)ConfigSteps.TwoStepConfigured):
                            {
                                // ConfigsArray holds the steps after the first one, so it must
                                // contain at least one entry before index 0 can be read.
                                if (QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0)
                                {
                                    // Both strategy codes are mapped to key strings so that they
                                    // can be compared with the KEY_ constants.
                                    string TorqueStrat = Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                                    string AngleStrat = Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].Strategy);

                                    if (TorqueStrat.Equals(Constants.KEY_TORQUE) && AngleStrat.Equals(Constants.KEY_ANGLE) && Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Any other two-step combination, or any user mode other
                                        // than industrial, leaves the stored selection as it was.
                                        Utility.UpdateSelectedStrategy((int)Strategy.TorqueAngle);
                                        mActivity.RunOnUiThread(new Action(() =>
                                        {

                                        })
                                        );

                                    }
                                }
                                break;
                            }
                        default:
                            {
                                Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                                Utility.UpdateSelectedStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void FnGetListData()
        {


            try
            {
                // Resets the header list before a redraw.
                listDataHeader = new List<string>();
                foreach (KeyValuePair<int, ConfigurationDataUpdate> item in
                           QxToolManager.GetInstance().configsData)
                {
                    if (item.Value != null)
                    {
                        int stepCount = item.Value.Cur_Num_Steps;
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure closes whatever custom dialog is open.
                CustomAlertDialog.DismissDialog();
            }
        }


        public void InitComp(View view)
        {

            rlModelNumber = view.FindViewById<RelativeLayout>(Resource.Id.rlModelNumber);
            // The model-number row is hidden on this screen.
            rlModelNumber.Visibility = ViewStates.Gone;

            mainLayout = view.FindViewById<LinearLayout>(Resource.Id.mainLayout);
            expListView = view.FindViewById<ExpandableListView>(Resource.Id.expListView);
            RlCommonSettings = view.FindViewById<RelativeLayout>(Resource.Id.list_item_commomSettings);
            txtNonProgrammedConfig = view.FindViewById<TextView>(Resource.Id.txtNonProgrammedConfig);
            CycleStatusImage = view.FindViewById<ImageView>(Resource.Id.imgEORCycleStatus);
            TxtEORTorqueLimit = view.FindViewById<TextView>(Resource.Id.txt_EORTorqueLimit);
            EORTorqueLimitImage = view.FindViewById<ImageView>(Resource.Id.img_EORTorqueLimit);
            EORGangCountProgressbarImage = view.FindViewById<ProgressBar>(Resource.Id.progressbar_EORGangCount);
            TxtGangCount = view.FindViewById<TextView>(Resource.Id.txt_EORGangCount);
            EORCloseImage = view.FindViewById<ImageView>(Resource.Id.img_EORClose);
            TxtEORAngleLimit = view.FindViewById<TextView>(Resource.Id.txt_EORAngleLimit);
            EORCycleStatusLayout = view.FindViewById<LinearLayout>(Resource.Id.ll_EORCycleStatus);
            FooterLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_footer);
            EORFooterLayout = view.FindViewById<RelativeLayout>(Resource.Id.layout_EORFooter);
            EORAngleLimitImage = view.FindViewById<ImageView>(Resource.Id.img_EORAngleLimit);
            // The common-settings row opens a separate activity. The close icon hides the
            // end-of-run footer and shows the normal one.
            RlCommonSettings.Click += OpenCommonSettingActivity;
            EORCloseImage.Click += OnEORCloseIconClick;
            // Binding here means the controller exists before OnStart calls SetProgressListener,
            // as long as a port was open.
            ConnectToTool();
        }

        private void OpenCommonSettingActivity(object sender, EventArgs e)
        {
            Intent intent = new Intent(mActivity, typeof(CommonSettingActivity));
            StartActivity(intent);
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            bool ret = false;
            // Returning true claims the touch. While the result footer is up, the root view
            // consumes touches and feeds them to the swipe detector; at other times it returns
            // false and the touch goes on to other views.
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
                ret = true;
            }
            return ret;
        }

        public void OpenActivity()
        {
            // Opens the full end-of-run screen, the same activity that the action_EOR menu item
            // opens.
            Intent intent = new Intent(mActivity, typeof(EndOfRunActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// Resets everything to a single default step for the current strategy. It also flags the
        /// tool manager to re-read the other configurations on the next connection.
        /// </summary>
        public void UpdateDisconnectUI()
        {
            QxToolManager.GetInstance().ReadMoreConfiguration = true;
            groupPosition = 0;
            toolDetails = null;
            GenConfigParams = null;
            ConfigurationParams = null;

            #region Default Tool Configurations
            // Header, steps and children are all recreated, so the list holds exactly one group
            // after this method.
            listDataHeader = new List<string>();
            CustomConfigurationData customData = new CustomConfigurationData();

            stepsData = new List<CustomConfigurationData>();
            listDataChild = new Dictionary<int, CustomConfigurationData>();

            // The header is the empty-step text with " 1" appended, numbering the single step from
            // one.
            listDataHeader.Add(GetString(Resource.String.MoreStepsEmptyText) + String.Concat(" 1"));
            // Any strategy other than Torque, including Torque-Angle and Prevailing Torque, gets
            // the Angle defaults here.
            if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase))

            {

                // Every local starts at 0, so with no ToolInfo each ToolMaxToruqe > 0 test below
                // picks the fixed default.
                float ToolMaxToruqe = 0;
                float ToruqueHighLimit = 0;
                float TorqueLowLimit = 0;
                float ShiftDownSpeed = 0;
                float ShiftDownPoint = 0;
                float Threshold = 0;
                float freeSpeed = 0;
                if (QxToolManager.GetInstance().ToolInfo != null)
                {
                    // ToolMaxMotorSpeed is used only for the free-speed calculation at the end of
                    // this block.
                    uint ToolMaxMotorSpeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;
                    ToolMaxToruqe = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    // Limits and threshold are taken as percentages of the default target torque,
                    // not of the tool's maximum. If that default were 10 N·m, the high limit would
                    // be 12, the low limit 8 and the threshold 5.
                    ToruqueHighLimit = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 120);
                    TorqueLowLimit = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 80);
                    ShiftDownSpeed = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 25);
                    Threshold = Util.GetPercentVal(ToolTighteningStrategyDefaults.TARGET_TORQUE_NM, 50);
                    // Here the angle scale constant is rounded to 2 places, while
                    // DefaultTorqueValues and DefaultAngleValues round it to 4 places.
                    freeSpeed = Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 2), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                }

                string currentTorqueUnit = Utility.GetSelectedTorqueUnits();

                customData.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                customData.AngleLowLimit = (UInt32)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                customData.Angle_High_Limit = (UInt32)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                // Tools rated at 200 or more use the float speed fields, and smaller tools use the
                // whole-RPM fields. The same threshold is applied wherever speeds are read or
                // written.
                if (ToolMaxToruqe >= 200)
                {
                    // Tools rated at 200 or more keep the fractional free speed, at 100 % of the
                    // output speed.
                    customData.FreeSpeedInFloat = Util.GetPercentVal(freeSpeed, 100);
                    customData.ShiftDownSpeedInFloat = (float)Math.Round(Util.GetPercentVal(freeSpeed, ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED), 2);
                }
                else
                {
                    // The free speed is truncated by the int cast, while the shift-down speed is
                    // rounded up with Math.Ceiling. A computed shift-down speed of 250.2 therefore
                    // becomes 251, and Math.Round to 2 places leaves that whole number as it is.
                    customData.FreeSpeedInRPM = (int)Util.GetPercentVal(freeSpeed, 100);
                    customData.ShiftDownSpeedInRPM = (int)Math.Round(Math.Ceiling(Util.GetPercentVal(freeSpeed,
                    ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED)), 2);
                }
                // These fall back to the fixed defaults only when no tool information has been
                // read, that is, when the maximum torque is still 0.
                customData.ShiftdownPoint = ToolMaxToruqe > 0 ? ShiftDownPoint : ToolTighteningStrategyDefaults.TORQUE_THRESHOLD__SHIFTDOWN;
                // Same step timeout default for both strategies.
                customData.Step_Timeout = (double)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
                customData.Threshold = ToolMaxToruqe > 0 ? Threshold : ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
                customData.Strategy = (Int32)Strategies.Torque;
                // The stored selection is set to Torque along with the step, so
                // GetSelectedStrategy and the strategy dialog match the default step.
                Utility.UpdateSelectedStrategy((Int32)Strategies.Torque);
                // Refreshes the localized strategy label from the new selection.
                Utility.UpdateSelectedStrategyResourceString(mActivity, Utility.GetSelectedStrategy());
                customData.Target = ToolTighteningStrategyDefaults.TARGET_TORQUE_NM; //in N·m

                customData.Torque_High_Limit = ToolMaxToruqe > 0 ? ToruqueHighLimit : ToolTighteningStrategyDefaults.TORQUE_HIGH_LIMIT;
                customData.Torque_Low_Limit = ToolMaxToruqe > 0 ? TorqueLowLimit : ToolTighteningStrategyDefaults.TORQUE_LOW_LIMIT;
                // Direction 1 is the value the direction dialog stores for clockwise, which
                // matches the CLOCK_WISE selection stored next.
                customData.Direction = 1;


                Utility.UpdateSelectedDirection((Int32)DirectionOfRotation.CLOCK_WISE);
            }
            else
            {  //default for angle
                // No tool values are read in this branch, so ToolMaxToruqe stays 0. The limits and
                // shift-down point below therefore always take the fixed angle-step defaults.
                float ToolMaxToruqe = 0;
                float TorqueLowLimit = 0;
                float ShiftDownPoint = 0;
                float freeSpeed = ToolTighteningStrategyDefaults.ANGLE_STEP_FREE_SPEED;
                float Threshold = 0;
                Util.TorqueUnits currentUnitInEnum = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
                float torqueHighLimitCalcInNm = (float)Math.Round((Util.UpdateTorqueParams(ShiftDownPoint,
                Util.TorqueUnits.Nm, currentUnitInEnum)), 2);
                float torqueLowLimitCalcInNm = (float)Math.Round((Util.UpdateTorqueParams(TorqueLowLimit,
                Util.TorqueUnits.Nm, currentUnitInEnum)), 2);
                float threshold_CalcInNm = (float)Math.Round((Util.UpdateTorqueParams(Threshold,
                Util.TorqueUnits.Nm, currentUnitInEnum)), 2);
                customData.Target = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE;
                customData.Torque_High_Limit = ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_HIGH_LIMIT;
                customData.Torque_Low_Limit = ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_LOW_LIMIT;
                customData.Angle_High_Limit = (UInt32)(ToolMaxToruqe > 0 ? torqueHighLimitCalcInNm :
                    ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_HIGH_LIMIT);
                customData.AngleLowLimit = ((UInt32)(ToolMaxToruqe > 0 ? torqueLowLimitCalcInNm :
                ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_LOW_LIMIT));
                customData.ShiftdownPoint = ToolMaxToruqe > 0 ? ShiftDownPoint :
                ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD__SHIFTDOWN;
                customData.Threshold = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
                customData.Strategy = (Int32)Strategies.Angle;
                Utility.UpdateSelectedStrategy((Int32)Strategies.Angle);
                Utility.UpdateSelectedStrategyResourceString(mActivity, Utility.GetSelectedStrategy());
                // Null-conditional access: with no ToolInfo, the comparison with 200 is false, so
                // the whole-RPM fields are filled.
                if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                {
                    customData.FreeSpeedInFloat = (float)Math.Round(Util.GetPercentVal(freeSpeed, 100), 2);
                    customData.ShiftDownSpeedInFloat = (float)Math.Round(Util.GetPercentVal(freeSpeed, ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED), 2);
                }
                else
                {
                    // freeSpeed here is the fixed angle-step default, so these speeds do not
                    // depend on the connected tool.
                    customData.FreeSpeedInRPM = (int)Math.Round(Util.GetPercentVal(freeSpeed, 100), 2);
                    customData.ShiftDownSpeedInRPM = (int)Math.Round(Math.Ceiling(Util.GetPercentVal(freeSpeed,
                    ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED)), 2);
                }
                customData.Direction = 1;
                Utility.UpdateSelectedDirection((Int32)DirectionOfRotation.CLOCK_WISE);
                customData.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
                customData.Step_Timeout = (double)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
            }

            #endregion

            stepsData.Add(customData);

            // Key 0 matches the single header added above. The adapter looks up children by group
            // index.
            listDataChild.Add(0, stepsData[0]);

            customAdapter = new ExpandableToolListAdapter(mActivity, this, listDataHeader, listDataChild,
                QxToolManager.GetInstance().configsData, expListView);
            expListView.SetAdapter(customAdapter);
            // groupPosition was reset to 0 at the top, so the single group is opened.
            expListView.ExpandGroup(groupPosition);
        }

        /// <summary>
        /// Handles status strings sent from the activity. They are always shown in the bottom bar,
        /// and a few of them also trigger dialog changes.
        /// </summary>
        public void PassDataToFragment(string responseCode)
        {
            try
            {
                responseCode.Equals("Time Sync Success");

                // Compared with the localized resource text, so the caller must send exactly that
                // string for the disconnect path to run.
                if (responseCode.Equals(GetString(Resource.String.DeviceDisconnected)))
                {
                    // The stored strategy is set back to Torque before the default view is built,
                    // and UpdateDisconnectUI chooses its defaults by reading that stored strategy.
                    Utility.UpdateSelectedStrategy((Int32)Strategies.Torque);
                    UpdateDisconnectUI();
                }

                // Every message, including the disconnect message, is shown in the bottom bar on
                // the UI thread after the check above.
                mActivity.RunOnUiThread(new Action(() =>
                {

                    mActivity.SetBottomBarNotifications(responseCode);
                    try
                    {
                        // This comparison ignores case, unlike the other message checks in this
                        // method.
                        if (responseCode.Equals(GetString(Resource.String.successfullyJumpedToConfig), StringComparison.OrdinalIgnoreCase))
                        {
                            CustomAlertDialog.DismissDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        string test = ex.Message;
                    }
                }));

                // The warning is delayed by 3 seconds so that it follows whatever dialog the
                // current command put up.
                if (responseCode.Equals(GetString(Resource.String.errorUpdateAPP)))
                {

                    // The delayed runnable wraps its work in RunOnUiThread, so the warning dialog
                    // is created on the UI thread.
                    handler.PostDelayed(() =>
                    {
                        mActivity.RunOnUiThread(() =>
                        {
                            CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.Warning), responseCode,
                                        false, false, true, this, AlertDialogIdentifiers.WARNING_MESSAGE);

                        });

                    }, 3000);


                }


                // The two voltage result codes close the open dialog 3 seconds later.
                // DismissProgress reacts to the same two codes, but closes the dialog at once.
                if (responseCode.Equals(CommandResultCode.CALCEOVOLT) || responseCode.Equals(CommandResultCode.VOLTAGE_OUT_OF_RANGE))
                {
                    handler.PostDelayed(() =>
                    {
                        mActivity.RunOnUiThread(() =>
                        {
                            CustomAlertDialog.DismissDialog();
                        });

                    }, 3000);
                }
            }
            catch (Exception ex)
            {
            }

        }


        /// <summary>
        /// Callback with freshly read parameters. The list is not redrawn while the factory-reset
        /// dialog is up (isFacReset), because the prevailing-torque write is still in progress.
        /// </summary>
        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
            try
            {
                // Both values are stored even while isFacReset holds back the redraw.
                GenConfigParams = generalConfigParams;
                ConfigurationParams = configParams;
                mActivity.RunOnUiThread(() =>
                {
                    if (!isFacReset)
                    {
                        UpdateToolSettingsView();
                    }

                    // Without ToolInfo the toolbar title is left as it was.
                    if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        // Only when the data came from the more-configurations screen can the
                        // shown configuration differ from the active one. In every other case the
                        // title names the active configuration.
                        if (MoreConfigurationsFragment.isDataSent)
                        {
                            // The title says "Viewing" when the configuration shown is not the one
                            // active on the tool. ToolConfigurationID is zero-based, so 1 is added
                            // for display.
                            if (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration != Constants.ToolConfigurationID)
                            {
                                IsActiveConfig = false;
                                mActivity.SetToolbarTitle(GetString(Resource.String.ViewingConfiguration) + (" " + (Constants.ToolConfigurationID + 1).ToString()));
                            }
                            else
                            {
                                IsActiveConfig = true;
                                mActivity.SetToolbarTitle(GetString(Resource.String.ActiveConfigurations) + (" " + (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration + 1).ToString()));
                            }

                        }
                        else
                        {
                            IsActiveConfig = true;
                            mActivity.SetToolbarTitle(GetString(Resource.String.ActiveConfigurations) + (" " + (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration + 1).ToString()));

                        }
                    }

                    // Rebinding after each parameter callback keeps the controller's listener on
                    // the current activity.
                    ConnectToTool();
                    mActivity.SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
                });

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Decides whether the new strategy choice can simply redraw the existing steps, or whether
        /// the steps must be rebuilt through UpdateView. Group 0 compares against the first step on
        /// UpdateConfig; later groups compare against ConfigsArray[groupPosition - 1].
        /// </summary>
        public void UpdateGroupData()
        {

            try
            {
                // For later steps the comparison reads ConfigsArray[groupPosition - 1]. If that
                // array is shorter, the exception goes to the empty catch, and the view is left as
                // it was.
                if (groupPosition > 0)
                {
                    // In industrial mode, a later step that matches the new choice is just
                    // redrawn; no Torque-Angle test is made for later steps.
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                    {
                        if (Utility.GetSelectedStrategy() == Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.ConfigsArray[groupPosition - 1].Strategy))
                        {
                            UpdateToolSettingsView();

                        }
                        else
                        {
                            UpdateView();
                        }
                    }
                    else
                    {
                        // In assembly mode, a matching later step is redrawn only when the choice
                        // also differs from PreviousStrategy. Choosing the strategy that was
                        // applied last rebuilds the step through UpdateView instead.
                        if ((Utility.GetSelectedStrategy() == Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.ConfigsArray[groupPosition - 1].Strategy)
                            && Utility.GetSelectedStrategy() != PreviousStrategy) ||
                            (Utility.GetSelectedStrategy() == Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.ConfigsArray[groupPosition - 1].Strategy)
                            && Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase)))
                        {
                            UpdateToolSettingsView();
                        }
                        else
                        {
                            UpdateView();
                        }
                    }

                }
                else
                {

                    // For the first step in industrial mode, a match is redrawn unless the
                    // previous choice was Torque-Angle. In that case UpdateView has to remove the
                    // second step first.
                    if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                    {
                        if ((Utility.GetSelectedStrategy() == Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy)
                            && PreviousStrategy != Constants.KEY_TORQUEANGLE))
                        {
                            UpdateToolSettingsView();
                        }
                        else
                        {
                            UpdateView();
                        }
                    }
                    else if ((Utility.GetSelectedStrategy() == Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy) && PreviousStrategy != Constants.KEY_PREVAILINGTORQUE) ||
                    (Utility.GetSelectedStrategy() == Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy) && Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase)))
                    {
                        // For the first step in assembly mode, a match is redrawn unless the
                        // previous choice was Prevailing Torque. In that case UpdateView has to
                        // remove the extra prevailing steps.
                        UpdateToolSettingsView();
                    }
                    else
                    {
                        UpdateView();
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Rebuilds the edited step with defaults for the chosen strategy. When leaving a
        /// multi-step strategy (Prevailing Torque or Torque-Angle), it first deletes the extra
        /// steps on the tool, which needs write access.
        /// </summary>
        public void UpdateView()
        {

            try
            {
                // Assembly mode handles Torque, Angle and, for any other key, Prevailing Torque.
                // Industrial mode handles Torque, Angle and, for any other key, Torque-Angle.
                if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
                {
                    CustomConfigurationData customConfigurationData = new CustomConfigurationData();

                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase))
                    {

                        // Leaving Prevailing Torque for Torque: the prevailing steps are deleted
                        // on the tool, and the list shrinks to a single Torque step.
                        if (PreviousStrategy == Constants.KEY_PREVAILINGTORQUE && Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
                        {
                            // The selection is stored before the permission check. If the passcode
                            // dialog appears, the resumed call finds Torque already selected.
                            Utility.UpdateSelectedStrategy((int)Strategy.Torque);
                            if (QxToolManager.GetInstance().ValidateWritePermissions())
                            {
                                // The delete below is not awaited here, unlike the industrial
                                // path, so the list is rebuilt while the request is still in
                                // progress.
                                CustomAlertDialog.DismissDialog();
                                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.StepConfiguration), GetString(Resource.String.WriteConfig),
                                   false, false, false, this, AlertDialogIdentifiers.ACTIVECONFIGURATIONDIALOG);

                                controller.SetToolConfigurationforDelete(QxToolManager.GetInstance().ToolConfiguration, Constants.KEY_TORQUE);

                                // The multi-step list is replaced by a single step, and the step
                                // count is set to 1 to match the delete just sent to the tool.
                                stepsData = new List<CustomConfigurationData>();
                                QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps = 1;
                                // DefaultTorqueValues also resets the stored selection, and any
                                // temporary configuration, to Torque defaults.
                                DefaultTorqueValues(customConfigurationData);

                                // A header is added only when the list is empty; otherwise the
                                // existing headers are passed to the adapter unchanged.
                                if (listDataHeader.Count == 0)
                                {
                                    listDataHeader.Add(GetString(Resource.String.MoreStepsEmptyText) + Convert.ToString(groupPosition + 1));
                                }

                                // This insert into a list that was just emptied only succeeds at
                                // index 0. Leaving the multi-step strategy therefore expects
                                // groupPosition to be 0.
                                stepsData.Insert(groupPosition, customConfigurationData);

                                if (listDataChild.ContainsKey(groupPosition))
                                {
                                    listDataChild.Remove(groupPosition);
                                }

                                listDataChild.Add(groupPosition, stepsData[groupPosition]);

                                // OrderBy returns a new sequence and does not change
                                // listDataChild. Ordering comes from the adapter reading keys by
                                // group index.
                                listDataChild.OrderBy(e => e.Key);
                                if (PrevailingStrategyList.Count > 0)
                                {
                                    // Remove followed by insert at the same index replaces the
                                    // slot for this configuration, so the list keeps its 32
                                    // entries.
                                    PrevailingStrategyList.RemoveAt(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                                    PrevailingStrategyList.Insert(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1, (int)Strategy.Torque);
                                }
                                PreviousStrategy = Constants.KEY_TORQUE;
                                // A new adapter is built over the same header list and child
                                // dictionary, then set on the list.
                                customAdapter = new ExpandableToolListAdapter(mActivity, this, listDataHeader, listDataChild,
    QxToolManager.GetInstance().configsData, expListView);
                                expListView.SetAdapter(customAdapter);
                                expListView.GetExpandableListPosition(HomeToolSettingsFragment.groupPosition);
                                expListView.ExpandGroup(groupPosition);
                            }
                            else
                            {
                                // Without write access, nothing is deleted or rebuilt. After a
                                // correct passcode, ValidateToolPasscode resumes the pending
                                // action named by param.
                                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                            }
                        }
                        else
                        {
                            // No multi-step strategy is being left, so only the open step is
                            // replaced, on screen only. Nothing is sent to the tool in this
                            // branch.
                            DefaultTorqueValues(customConfigurationData);

                            // Replaces the step at the open group in place, so the other steps
                            // keep their positions.
                            stepsData.RemoveAt(groupPosition);
                            stepsData.Insert(groupPosition, customConfigurationData);

                            if (listDataHeader.Count == 0)
                            {
                                listDataHeader.Add(GetString(Resource.String.MoreStepsEmptyText) + Convert.ToString(groupPosition + 1));
                            }

                            if (listDataChild.ContainsKey(groupPosition))
                            {
                                listDataChild.Remove(groupPosition);
                            }
                            listDataChild.Add(groupPosition, stepsData[groupPosition]);

                            listDataChild.OrderBy(e => e.Key);
                            // The slot is per configuration, so it records Torque whichever step
                            // of the configuration was edited.
                            if (PrevailingStrategyList.Count > 0)
                            {
                                PrevailingStrategyList.RemoveAt(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                                PrevailingStrategyList.Insert(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1, (int)Strategy.Torque);
                            }
                            PreviousStrategy = Constants.KEY_TORQUE;
                            customAdapter = new ExpandableToolListAdapter(mActivity, this, listDataHeader, listDataChild,
                                QxToolManager.GetInstance().configsData, expListView);
                            expListView.SetAdapter(customAdapter);
                            expListView.ExpandGroup(groupPosition);
                        }
                    }
                    else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                    {

                        // Leaving Prevailing Torque for Angle follows the same steps as the Torque
                        // case above, with Angle defaults and the Angle key.
                        if (PreviousStrategy == Constants.KEY_PREVAILINGTORQUE && Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
                        {

                            Utility.UpdateSelectedStrategy((int)Strategy.Angle);
                            if (QxToolManager.GetInstance().ValidateWritePermissions())
                            {
                                CustomAlertDialog.DismissDialog();
                                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.StepConfiguration), GetString(Resource.String.WriteConfig),
                                   false, false, false, this, AlertDialogIdentifiers.ACTIVECONFIGURATIONDIALOG);
                                controller.SetToolConfigurationforDelete(QxToolManager.GetInstance().ToolConfiguration, Constants.KEY_ANGLE);

                                stepsData = new List<CustomConfigurationData>();
                                QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps = 1;
                                DefaultAngleValues(customConfigurationData);

                                if (listDataHeader.Count == 0)
                                {
                                    listDataHeader.Add(GetString(Resource.String.MoreStepsEmptyText) + Convert.ToString(groupPosition + 1));
                                }

                                stepsData.Insert(groupPosition, customConfigurationData);

                                if (listDataChild.ContainsKey(groupPosition))
                                {
                                    listDataChild.Remove(groupPosition);
                                }

                                listDataChild.Add(groupPosition, stepsData[groupPosition]);

                                listDataChild.OrderBy(e => e.Key);
                                if (PrevailingStrategyList.Count > 0)
                                {
                                    PrevailingStrategyList.RemoveAt(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                                    PrevailingStrategyList.Insert(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1, (int)Strategy.Angle);
                                }
                                PreviousStrategy = Constants.KEY_ANGLE;
                                customAdapter = new ExpandableToolListAdapter(mActivity, this, listDataHeader, listDataChild,
    QxToolManager.GetInstance().configsData, expListView);
                                expListView.SetAdapter(customAdapter);
                                expListView.GetExpandableListPosition(HomeToolSettingsFragment.groupPosition);
                                expListView.ExpandGroup(groupPosition);
                            }
                            else
                            {
                                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                            }
                        }
                        else
                        {
                            // Replaces the open step in place with Angle defaults, without any
                            // write to the tool.
                            DefaultAngleValues(customConfigurationData);

                            stepsData.RemoveAt(groupPosition);
                            stepsData.Insert(groupPosition, customConfigurationData);

                            if (listDataHeader.Count == 0)
                            {
                                listDataHeader.Add(GetString(Resource.String.MoreStepsEmptyText) + Convert.ToString(groupPosition + 1));
                            }

                            if (listDataChild.ContainsKey(groupPosition))
                            {
                                listDataChild.Remove(groupPosition);
                            }
                            listDataChild.Add(groupPosition, stepsData[groupPosition]);

                            listDataChild.OrderBy(e => e.Key);
                            if (PrevailingStrategyList.Count > 0)
                            {
                                PrevailingStrategyList.RemoveAt(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                                PrevailingStrategyList.Insert(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1, (int)Strategy.Angle);
                            }
                            PreviousStrategy = Constants.KEY_ANGLE;
                            customAdapter = new ExpandableToolListAdapter(mActivity, this, listDataHeader,
                                listDataChild, QxToolManager.GetInstance().configsData, expListView);
                            expListView.SetAdapter(customAdapter);
                            expListView.GetExpandableListPosition(HomeToolSettingsFragment.groupPosition);
                            expListView.ExpandGroup(groupPosition);
                        }
                    }
                    else
                    {
                        // Any other assembly choice is Prevailing Torque. The per-configuration
                        // slot is marked before the steps are built.
                        if (PrevailingStrategyList.Count > 0)
                        {
                            PrevailingStrategyList.RemoveAt(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                            PrevailingStrategyList.Insert(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1, (int)Strategy.PrevailingTorque);
                        }

                        PreviousStrategy = Constants.KEY_PREVAILINGTORQUE;
                        // The new object is replaced at once, so PrevailingTorqueUpdateConfig
                        // refers to the tool manager's UpdateConfig itself.
                        PrevailingTorqueUpdateConfig = new ConfigurationDataUpdate();
                        PrevailingTorqueUpdateConfig = QxToolManager.GetInstance().UpdateConfig;
                        // PrevailingTorqueStrategy builds, writes and shows the three steps
                        // itself, so no adapter is set in this branch.
                        PrevailingTorqueStrategy(customConfigurationData);

                    }
                }
                else if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                {
                    // The list can be null if the view was created while the more-configurations
                    // screen asked to keep the lists and none existed yet.
                    if (TorqueAngleStrategyList == null)
                    {
                        TorqueAngleStrategyList = new List<int>();
                        TorqueAngleStrategy();
                    }

                    CustomConfigurationData customConfigurationData = new CustomConfigurationData();
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase))
                    {

                        // Leaving Torque-Angle for Torque: UpdateIndustrialTorqueChange deletes
                        // the second step on the tool and waits for that before it resets the
                        // list.
                        if (PreviousStrategy == Constants.KEY_TORQUEANGLE && Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                        {
                            Utility.UpdateSelectedStrategy((int)Strategy.Torque);
                            if (QxToolManager.GetInstance().ValidateWritePermissions())
                            {
                                UpdateIndustrialTorqueChange();
                            }
                            else
                            {
                                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                            }
                        }
                        else
                        {
                            // A plain Torque choice replaces only the open step, locally, as in
                            // assembly mode.
                            DefaultTorqueValues(customConfigurationData);

                            stepsData.RemoveAt(groupPosition);
                            stepsData.Insert(groupPosition, customConfigurationData);

                            if (listDataHeader.Count == 0)
                            {
                                listDataHeader.Add(GetString(Resource.String.MoreStepsEmptyText) + Convert.ToString(groupPosition + 1));
                            }

                            if (listDataChild.ContainsKey(groupPosition))
                            {
                                listDataChild.Remove(groupPosition);
                            }
                            listDataChild.Add(groupPosition, stepsData[groupPosition]);


                            listDataChild.OrderBy(e => e.Key);
                            // Industrial mode records its choices in TorqueAngleStrategyList, not
                            // in PrevailingStrategyList.
                            if (TorqueAngleStrategyList.Count > 0)
                            {
                                TorqueAngleStrategyList.RemoveAt(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                                TorqueAngleStrategyList.Insert(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1, (int)Strategy.Torque);
                            }

                            PreviousStrategy = Constants.KEY_TORQUE;
                            customAdapter = new ExpandableToolListAdapter(mActivity, this, listDataHeader, listDataChild,
                                QxToolManager.GetInstance().configsData, expListView);
                            expListView.SetAdapter(customAdapter);
                            expListView.ExpandGroup(groupPosition);
                        }

                    }
                    else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE, StringComparison.OrdinalIgnoreCase))
                    {
                        // Leaving Torque-Angle for Angle goes through
                        // UpdateIndustrialAngleChanges, after the same permission check.
                        if (PreviousStrategy == Constants.KEY_TORQUEANGLE)
                        {
                            Utility.UpdateSelectedStrategy((int)Strategy.Angle);
                            if (QxToolManager.GetInstance().ValidateWritePermissions())
                            {
                                UpdateIndustrialAngleChanges();
                            }
                            else
                            {
                                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                            }
                        }
                        else
                        {
                            // A plain Angle choice replaces only the open step with Angle
                            // defaults, without writing to the tool.
                            DefaultAngleValues(customConfigurationData);

                            stepsData.RemoveAt(groupPosition);
                            stepsData.Insert(groupPosition, customConfigurationData);

                            if (listDataHeader.Count == 0)
                            {
                                listDataHeader.Add(GetString(Resource.String.MoreStepsEmptyText) + Convert.ToString(groupPosition + 1));
                            }

                            if (listDataChild.ContainsKey(groupPosition))
                            {
                                listDataChild.Remove(groupPosition);
                            }
                            listDataChild.Add(groupPosition, stepsData[groupPosition]);


                            listDataChild.OrderBy(e => e.Key);
                            if (TorqueAngleStrategyList.Count > 0)
                            {
                                TorqueAngleStrategyList.RemoveAt(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                                TorqueAngleStrategyList.Insert(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1, (int)Strategy.Angle);
                            }

                            PreviousStrategy = Constants.KEY_ANGLE;
                            customAdapter = new ExpandableToolListAdapter(mActivity, this, listDataHeader, listDataChild,
                                QxToolManager.GetInstance().configsData, expListView);
                            expListView.SetAdapter(customAdapter);
                            expListView.GetExpandableListPosition(HomeToolSettingsFragment.groupPosition);
                            expListView.ExpandGroup(groupPosition);
                        }
                    }
                    else
                    {
                        // Any other industrial choice is Torque-Angle. PreviousStrategy is set
                        // before the write is started.
                        PreviousStrategy = Constants.KEY_TORQUEANGLE;

                        if (TorqueAngleStrategyList.Count > 0)
                        {
                            TorqueAngleStrategyList.RemoveAt(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                            TorqueAngleStrategyList.Insert(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1, (int)Strategy.TorqueAngle);
                        }

                        // UpdateTorqueAngleSettings is async void, so UpdateView returns while the
                        // two steps are still being written.
                        UpdateTorqueAngleSettings();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the rebuild closes the open dialog.
                CustomAlertDialog.DismissDialog();
            }
        }

        /// <summary>
        /// async void, so callers do not wait for the delete to finish, and exceptions are handled
        /// only by the catch below. The list state is reset only after the tool call completes.
        /// </summary>
        private async void UpdateIndustrialTorqueChange()
        {
            try
            {
                // The progress dialog goes up before the await. The catch closes it if the delete
                // fails.
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.StepConfiguration), GetString(Resource.String.WriteConfig),
                   false, false, false, this, AlertDialogIdentifiers.ACTIVECONFIGURATIONDIALOG);

                CustomConfigurationData customConfigurationData = new CustomConfigurationData();

                // Code after the await resumes on the captured context, normally the UI thread,
                // and runs only once the delete call has completed.
                await controller.SetToolConfigurationforDelete(QxToolManager.GetInstance().ToolConfiguration, Constants.KEY_TORQUE);

                stepsData = new List<CustomConfigurationData>();
                // The step count is set to 1 on UpdateConfig to match the single Torque step that
                // remains.
                QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps = 1;
                DefaultTorqueValues(customConfigurationData);

                if (listDataHeader.Count == 0)
                {
                    listDataHeader.Add(GetString(Resource.String.MoreStepsEmptyText) + Convert.ToString(groupPosition + 1));
                }

                stepsData.Insert(groupPosition, customConfigurationData);

                if (listDataChild.ContainsKey(groupPosition))
                {
                    listDataChild.Remove(groupPosition);
                }

                listDataChild.Add(groupPosition, stepsData[groupPosition]);

                listDataChild.OrderBy(e => e.Key);
                // Config_ID > 0 is also tested here, so an ID of 0 never reaches RemoveAt with
                // index -1.
                if (TorqueAngleStrategyList.Count > 0 && QxToolManager.GetInstance().UpdateConfig.Config_ID > 0)
                {
                    TorqueAngleStrategyList.RemoveAt(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                    TorqueAngleStrategyList.Insert(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1, (int)Strategy.Torque);
                }

                PreviousStrategy = Constants.KEY_TORQUE;
            }
            catch (Exception ex)
            {
                CustomAlertDialog.DismissDialog();

            }
        }


        /// <summary>
        /// Unlike the torque variant, this one does not rebuild the list entries. It only resets
        /// the step count and the strategy bookkeeping after the delete.
        /// </summary>
        private async void UpdateIndustrialAngleChanges()
        {
            try
            {
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.StepConfiguration), GetString(Resource.String.WriteConfig),
                   false, false, false, this, AlertDialogIdentifiers.ACTIVECONFIGURATIONDIALOG);

                // The list reset below waits until the Angle delete call has completed.
                await controller.SetToolConfigurationforDelete(QxToolManager.GetInstance().ToolConfiguration, Constants.KEY_ANGLE);

                stepsData = new List<CustomConfigurationData>();
                if (TorqueAngleStrategyList.Count > 0 && QxToolManager.GetInstance().UpdateConfig.Config_ID > 0)
                {
                    TorqueAngleStrategyList.RemoveAt(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                    TorqueAngleStrategyList.Insert(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1, (int)Strategy.Angle);
                }
                // The step count on UpdateConfig becomes 1 after the strategy slot is updated.
                QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps = 1;

                PreviousStrategy = Constants.KEY_ANGLE;
            }
            catch (Exception ex)
            {
                CustomAlertDialog.DismissDialog();
            }
        }

        /// <summary>
        /// Writes a two-step Torque-Angle configuration (torque step, then angle step) and then
        /// re-reads the active page. This reads ToolInfo without a null check, so it needs a
        /// connected tool.
        /// </summary>
        private async void UpdateTorqueAngleSettings()
        {
            try
            {
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.StepConfiguration), GetString(Resource.String.WriteConfig),
                   false, false, false, this, AlertDialogIdentifiers.ACTIVECONFIGURATIONDIALOG);

                // Read before any step is built, so a missing ToolInfo fails into the catch before
                // anything is sent to the tool.
                uint ToolMaxMotorSpeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;
                List<CustomConfigurationData> TorqueAngleStepsData = new List<CustomConfigurationData>();

                CustomConfigurationData torqueStepData = new CustomConfigurationData();
                // Both default builders also overwrite the stored strategy selection, so the
                // selection ends on Angle after these two calls.
                DefaultTorqueValues(torqueStepData);
                TorqueAngleStepsData.Add(torqueStepData);

                CustomConfigurationData angleStepData = new CustomConfigurationData();
                DefaultAngleValues(angleStepData);
                TorqueAngleStepsData.Add(angleStepData);

                // Both steps go out in one modify-steps request, and the method continues only
                // when that call completes.
                await controller.SetToolConfigurationForModifySteps(QxToolManager.GetInstance().ToolConfiguration, "", TorqueAngleStepsData);

                // stepsData is left empty here until the list is next drawn from the tool's data.
                stepsData = new List<CustomConfigurationData>();

                // The re-read is posted 80 ms after the write completes, and it closes the
                // progress dialog when it runs.
                handler.PostDelayed(new Java.Lang.Runnable(() =>
                {
                    mOnToolConfigurationUpdateListener.UpdateToolConfiguration("MoreSteps", QxToolManager.GetInstance().
                        UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1));
                    CustomAlertDialog.DismissDialog();

                }), 80);

                CustomConfigurationData stepData = new CustomConfigurationData();
                if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null &&
                    QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0 && QxToolManager.GetInstance().UpdateConfig.Strategy == 0)
                {
                    int stratgy = QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].Strategy;
                }
            }
            catch (Exception ex)
            {
                CustomAlertDialog.DismissDialog();
            }
        }

        /// <summary>
        /// One zero slot per configuration, 32 in all, indexed by Config_ID - 1.
        /// </summary>
        public void PrevailingStrategy()
        {
            // Appends 32 zeros like TorqueAngleStrategy, so callers create a new list first.
            for (int i = 1; i <= 32; i++)
            {
                PrevailingStrategyList.Add(0);
            }
        }

        /// <summary>
        /// Fills a Torque step with defaults. If a temporary configuration is being edited, the
        /// same defaults are also copied into it, so the edit screens start from matching values.
        /// </summary>
        private void DefaultTorqueValues(CustomConfigurationData customConfigurationData)
        {

            // The zero starting values mean that with no ToolInfo, the != 0 tests below pick the
            // fixed defaults.
            float ToolMaxToruqe = 0;
            float ToruqueHighLimit = 0;
            float TorqueLowLimit = 0;
            float ShiftDownPoint = 0;
            float Threshold = 0;
            float freeSpeed = 0;
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                ToolMaxToruqe = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                // These values are percentages of 1, not of the tool's maximum torque. If
                // MAXIMUM_TORQUE_LIMIT were 120, the high limit would be 1.2, beside a step target
                // of 1.
                ToruqueHighLimit = Util.GetPercentVal(1, QxConstants.MAXIMUM_TORQUE_LIMIT);
                TorqueLowLimit = Util.GetPercentVal(1, QxConstants.MINIMUM_TORQUE_LIMIT);
                ShiftDownPoint = Util.GetPercentVal(1, QxConstants.SHIFTDOWN_POINT_DEFAULT_VALUE);
                Threshold = Util.GetPercentVal(1, QxConstants.THRESHOLD_VALUE);
                uint ToolMaxMotorSpeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;
                // Large tools keep the fractional output speed; smaller tools round it up to a
                // whole RPM. The angle scale constant is rounded to 4 places first.
                if (ToolMaxToruqe >= 200)//For FLOAT:
                    freeSpeed = Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                //For INT:
                else
                    freeSpeed = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4)
                        , QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
            }

            // currentTorqueUnit is used only for the temporary configuration's display unit.
            string currentTorqueUnit = Utility.GetSelectedTorqueUnits();

            customConfigurationData.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
            customConfigurationData.AngleLowLimit = (UInt32)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
            customConfigurationData.Angle_High_Limit = (UInt32)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
            if (ToolMaxToruqe >= 200)//For FLOAT:
            {
                customConfigurationData.FreeSpeedInFloat = Util.GetPercentVal(freeSpeed, 100);
                customConfigurationData.ShiftDownSpeedInFloat = (float)Math.Round(Util.GetPercentVal(freeSpeed, ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED), 2);
            }
            else //For INT:
            {
                // Unlike UpdateDisconnectUI, the integer free speed here is rounded up with
                // Math.Ceiling rather than truncated.
                customConfigurationData.FreeSpeedInRPM = (int)Math.Ceiling(Util.GetPercentVal(freeSpeed, 100));
                customConfigurationData.ShiftDownSpeedInRPM = (int)Math.Round(Math.Ceiling(Util.GetPercentVal(freeSpeed,
                ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED)), 2);
            }
            // Without tool information (maximum torque 0), the fixed defaults are used.
            customConfigurationData.ShiftdownPoint = ToolMaxToruqe != 0 ? ShiftDownPoint : ToolTighteningStrategyDefaults.TORQUE_THRESHOLD__SHIFTDOWN;
            customConfigurationData.Step_Timeout = ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
            customConfigurationData.Threshold = ToolMaxToruqe != 0 ? Threshold : ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
            customConfigurationData.Strategy = (int)Strategies.Torque;
            // Anyone who reads GetSelectedStrategy after this call gets Torque, whatever was
            // selected before.
            Utility.UpdateSelectedStrategy((int)Strategies.Torque);
            Utility.UpdateSelectedStrategyResourceString(mActivity, Utility.GetSelectedStrategy());
            // The step target is set to 1 here, while the temporary configuration below gets the
            // default target torque in N·m.
            customConfigurationData.Target = 1;
            customConfigurationData.Torque_High_Limit = ToolMaxToruqe != 0 ? (float)ToruqueHighLimit : ToolTighteningStrategyDefaults.TORQUE_HIGH_LIMIT;
            customConfigurationData.Torque_Low_Limit = ToolMaxToruqe != 0 ? (float)TorqueLowLimit : ToolTighteningStrategyDefaults.TORQUE_LOW_LIMIT;
            customConfigurationData.Direction = 1;


            // The temporary configuration takes the computed limits, shift-down point and
            // threshold directly. With no ToolInfo they are 0, because this part has no fallback
            // to the fixed defaults.
            if (QxToolManager.GetInstance().TempUpdateConfig != null)
            {
                QxToolManager.GetInstance().TempUpdateConfig.Strategy = (Int32)Strategies.Torque;
                // UpdateConfig is read here without a null check, so a temporary configuration
                // assumes a configuration has been loaded.
                QxToolManager.GetInstance().TempUpdateConfig.Cur_Step = QxToolManager.GetInstance().UpdateConfig.Cur_Step;
                QxToolManager.GetInstance().TempUpdateConfig.Target = ToolTighteningStrategyDefaults.TARGET_TORQUE_NM; //in N·m
                QxToolManager.GetInstance().TempUpdateConfig.DisplayUnit = (Int32)Util.TorqueDispUnits(currentTorqueUnit);
                QxToolManager.GetInstance().TempUpdateConfig.Torque_High_Limit = (float)ToruqueHighLimit;
                QxToolManager.GetInstance().TempUpdateConfig.Torque_Low_Limit = (float)TorqueLowLimit;
                QxToolManager.GetInstance().TempUpdateConfig.ShiftdownPoint = (float)ShiftDownPoint;
                QxToolManager.GetInstance().TempUpdateConfig.Threshold = (float)Threshold;
                QxToolManager.GetInstance().TempUpdateConfig.Direction = 1;
                if (ToolMaxToruqe >= 200)//For FLOAT:
                {
                    float idle1Freepeed = Util.GetPercentVal(freeSpeed, 100);
                    QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInFloat = (float)idle1Freepeed;
                    float idle1Shiftdownpeed = Util.GetPercentVal(freeSpeed, ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED);
                    QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInFloat = (float)idle1Shiftdownpeed;
                }
                else//For INT:
                {
                    // The temporary copy truncates speeds with an int cast, while the step above
                    // rounds up. For an output speed of 250.6, the step gets 251 and the copy gets
                    // 250.
                    float idle1Freepeed = (int)Util.GetPercentVal(freeSpeed, 100);
                    QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM = (int)idle1Freepeed;
                    float idle1Shiftdownpeed = (int)Util.GetPercentVal(freeSpeed, ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED);
                    QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInRPM = (int)idle1Shiftdownpeed;
                }
                QxToolManager.GetInstance().TempUpdateConfig.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                QxToolManager.GetInstance().TempUpdateConfig.Step_Timeout = (int)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
                // Convert.ToUInt16 throws OverflowException when the default is negative or above
                // 65535.
                QxToolManager.GetInstance().TempUpdateConfig.AngleLowLimit = Convert.ToUInt16(ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT);
                QxToolManager.GetInstance().TempUpdateConfig.Angle_High_Limit = Convert.ToUInt16(ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT);

            }
        }

        /// <summary>
        /// Builds the three Prevailing Torque steps in order: final torque (angle), idle (angle)
        /// and doubled-down (torque). It then writes them to the tool and shows them under their
        /// fixed headers.
        /// </summary>
        private void PrevailingTorqueStrategy(CustomConfigurationData customConfigurationData)
        {
            // New lists are created on every call, so calling it again does not pile up steps.
            PrevailingStepsData = new List<CustomConfigurationData>();
            PrevailingTorqueHeader = new List<string>();


            // The object passed in, created by UpdateView, becomes the first step.
            DefaultAngleValues(customConfigurationData);

            CustomConfigurationData idleAngle = new CustomConfigurationData();
            DefaultAngleValues(idleAngle);

            CustomConfigurationData target = new CustomConfigurationData();
            // DefaultTorqueValues runs last, so the stored selection stays Torque until the
            // explicit Prevailing Torque update after the loop.
            DefaultTorqueValues(target);

            PrevailingStepsData.Add(customConfigurationData);
            PrevailingStepsData.Add(idleAngle);
            PrevailingStepsData.Add(target);

            // Set after the two angle steps are built, so they got the normal 100 % speed defaults
            // and not the 80 % prevailing values. Only later DefaultAngleValues calls see the
            // flag.
            IsPrevailingStrategy = true;
            int i;

            // Without write access the three steps are still shown below, but nothing is written
            // until a passcode is given.
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                // When the tool reports fewer than five configuration entries, the page is read
                // first and the prevailing steps are written 4 seconds later. Otherwise they are
                // written at once.
                if (QxToolManager.GetInstance().ToolConfiguration != null && QxToolManager.GetInstance().ToolConfiguration.Count < 5)
                {
                    isFacReset = true;

                    mActivity.RunOnUiThread(() =>
                    {
                        ShowProgressDialog_FacReset();
                    });

                    int configPage = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                    controller.EditConfigurationsData(configPage);
                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                        // ToolConfiguration is checked again when the timer fires, 4 seconds after
                        // the request.
                        if (QxToolManager.GetInstance().ToolConfiguration != null)
                        {
                            // The write is not awaited; stepsData is switched to the prevailing
                            // list straight after the write starts.
                            controller.SetToolConfigurationForModifySteps(QxToolManager.GetInstance().ToolConfiguration, " ", PrevailingStepsData);
                            stepsData = PrevailingStepsData;
                        }
                    }), 4000);
                }
                else if (QxToolManager.GetInstance().ToolConfiguration != null)
                {
                    // With five or more entries, the write-progress dialog replaces any open
                    // dialog and the write starts at once.
                    CustomAlertDialog.DismissDialog();
                    CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.StepConfiguration), GetString(Resource.String.WriteConfig),
                       false, false, false, this, AlertDialogIdentifiers.ACTIVECONFIGURATIONDIALOG);
                    controller.SetToolConfigurationForModifySteps(QxToolManager.GetInstance().ToolConfiguration, " ", PrevailingStepsData);
                    stepsData = PrevailingStepsData;
                }
            }

            else
            {
                // Without write access, the passcode prompt is shown instead of writing.
                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
            }

            // The three fixed positions 0 to 2 are rebuilt, and old children at those keys are
            // dropped first so that Add does not throw on a duplicate key.
            for (i = 0; i <= 2; i++)
            {
                if (listDataChild.ContainsKey(i))
                {
                    listDataChild.Remove(i);
                }
                if (i == 0)
                {
                    PrevailingTorqueHeader.Add(GetString(Resource.String.FinalTorque));

                }
                else if (i == 1)
                {
                    PrevailingTorqueHeader.Add(GetString(Resource.String.Idle));
                }
                else
                {
                    PrevailingTorqueHeader.Add(GetString(Resource.String.Doubled_down));
                }

                // Keys 0, 1 and 2 take the prevailing steps in the order they were built.
                listDataChild.Add(i, PrevailingStepsData[i]);

            }

            // Set after the loop, so the stored selection ends on Prevailing Torque even though
            // the default builders above changed it.
            Utility.UpdateSelectedStrategy((int)Strategy.PrevailingTorque);

            customAdapter = new ExpandableToolListAdapter(mActivity, this, PrevailingTorqueHeader, listDataChild,
                  QxToolManager.GetInstance().configsData, expListView);

            expListView.SetAdapter(customAdapter);
            expListView.GetExpandableListPosition(0);
            expListView.ExpandGroup(0);
        }

        /// <summary>
        /// Shows the write dialog and clears isFacReset after 6 seconds. Until then,
        /// ToolConfigurationParams does not redraw the list.
        /// </summary>
        private void ShowProgressDialog_FacReset()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.StepConfiguration), GetString(Resource.String.WriteConfig),
                               false, false, false, this, AlertDialogIdentifiers.ACTIVECONFIGURATIONDIALOG);
            // The 6-second timer outlasts the 4-second write delay in PrevailingTorqueStrategy, so
            // the dialog stays up about 2 seconds after the write is sent.
            handler.PostDelayed(new Java.Lang.Runnable(() =>
            {
                CustomAlertDialog.DismissDialog();
                isFacReset = false;
            }), 6000);
        }

        /// <summary>
        /// Fills an Angle step with defaults. The torque high limit comes from the tool's maximum
        /// torque, so ToolInfo must be set even though it is null-checked above.
        /// </summary>
        private void DefaultAngleValues(CustomConfigurationData customConfigurationData)
        {
            float ToolMaxToruqe = 0;
            float torqueHighLimit = 0;
            float ShiftDownPoint = 0;
            // freeSpeed starts at the fixed angle-step default, and the tool's output speed
            // replaces it when ToolInfo exists.
            float freeSpeed = ToolTighteningStrategyDefaults.ANGLE_STEP_FREE_SPEED;
            float TorqueLowLimit = 0;
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                ToolMaxToruqe = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                // The shift-down point is 25 % of the tool's maximum torque; for a 40 N·m tool
                // that gives 10. Only the temporary configuration receives it, because the step's
                // own shift-down point is set to 0.
                ShiftDownPoint = Util.GetPercentVal(ToolMaxToruqe, 25f);
                uint ToolMaxMotorSpeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;

                if (ToolMaxToruqe >= 200)//For FLOAT:
                    freeSpeed = Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4), QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                //For INT:
                else
                    freeSpeed = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(ToolMaxMotorSpeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4)
                        , QxToolManager.GetInstance().ToolInfo.NumberOfPoles));

            }

            string currentTorqueUnit = Utility.GetSelectedTorqueUnits();
            Util.TorqueUnits currentUnitInEnum = Util.TorqueDispUnits(currentTorqueUnit);
            // torqueHighLimit and TorqueLowLimit stay 0, so these conversions only matter for the
            // shift-down point.
            float torqueHighLimitCalcInNm = (float)Math.Round((Util.UpdateTorqueParams(torqueHighLimit,
    Util.TorqueUnits.Nm, currentUnitInEnum)), 2);
            float shiftDownPointCalcInNm = (float)Math.Round((Util.UpdateTorqueParams(ShiftDownPoint,
            Util.TorqueUnits.Nm, currentUnitInEnum)), 2);
            float torqueLowLimitCalcInNm = (float)Math.Round((Util.UpdateTorqueParams(TorqueLowLimit,
            Util.TorqueUnits.Nm, currentUnitInEnum)), 2);
            // The step's angle limits come from the general ANGLE_ defaults, while the temporary
            // copy below uses the ANGLE_STEP_ defaults.
            customConfigurationData.Target = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE;
            customConfigurationData.Angle_High_Limit = (UInt32)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
            customConfigurationData.AngleLowLimit = (UInt32)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
            customConfigurationData.Torque_High_Limit = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
            customConfigurationData.Torque_Low_Limit =
            ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_LOW_LIMIT;
            customConfigurationData.ShiftdownPoint = 0;
            customConfigurationData.Threshold = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
            customConfigurationData.Strategy = (Int32)Strategies.Angle;
            Utility.UpdateSelectedStrategy((Int32)Strategies.Angle);
            Utility.UpdateSelectedStrategyResourceString(mActivity, Utility.GetSelectedStrategy());
            // Within a Prevailing Torque configuration, both free speed and shift-down speed are
            // 80 % of the tool's output speed.
            if (IsPrevailingStrategy)
            {
                // In the integer case, the 80 % value is rounded to 2 places and then truncated by
                // the cast. An output speed of 1001 gives 800.8, which becomes 800.
                if (ToolMaxToruqe >= 200)//For FLOAT:
                {
                    customConfigurationData.FreeSpeedInFloat = (float)Math.Round(Util.GetPercentVal(freeSpeed, 80), 2);
                    customConfigurationData.ShiftDownSpeedInFloat = (float)Math.Round(Util.GetPercentVal(freeSpeed, 80), 2);
                }
                else //For INT:
                {
                    customConfigurationData.FreeSpeedInRPM = (int)Math.Round(Util.GetPercentVal(freeSpeed, 80), 2);
                    customConfigurationData.ShiftDownSpeedInRPM = (int)Math.Round(Util.GetPercentVal(freeSpeed, 80), 2);
                }
            }
            else
            {
                if (ToolMaxToruqe >= 200)//For FLOAT:
                {
                    customConfigurationData.FreeSpeedInFloat = (float)Math.Round(Util.GetPercentVal(freeSpeed, 100), 2);
                    customConfigurationData.ShiftDownSpeedInFloat = (float)Math.Round(Util.GetPercentVal(freeSpeed, ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED), 2);
                }
                else //For INT:
                {
                    customConfigurationData.FreeSpeedInRPM = (int)Math.Round(Util.GetPercentVal(freeSpeed, 100), 2);
                    customConfigurationData.ShiftDownSpeedInRPM = (int)Math.Round(Math.Ceiling(Util.GetPercentVal(freeSpeed,
                    ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED)), 2);
                }
            }
            // Angle steps use the angle-step acceleration default.
            customConfigurationData.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
            customConfigurationData.Step_Timeout = ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
            customConfigurationData.Direction = 1;
            if (QxToolManager.GetInstance().TempUpdateConfig != null)
            {
                QxToolManager.GetInstance().TempUpdateConfig.Strategy = (Int32)Strategies.Angle;
                QxToolManager.GetInstance().TempUpdateConfig.Cur_Step = QxToolManager.GetInstance().UpdateConfig.Cur_Step;
                QxToolManager.GetInstance().TempUpdateConfig.Target = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE; //in angle
                QxToolManager.GetInstance().TempUpdateConfig.Angle_High_Limit = (UInt32)ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_HIGH_LIMIT;
                QxToolManager.GetInstance().TempUpdateConfig.AngleLowLimit = (UInt32)ToolTighteningStrategyDefaults.ANGLE_STEP_ANGLE_LOW_LIMIT;
                QxToolManager.GetInstance().TempUpdateConfig.DisplayUnit = (Int32)Util.TorqueDispUnits(currentTorqueUnit);
                QxToolManager.GetInstance().TempUpdateConfig.Step_Timeout = (int)ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
                // torqueHighLimit and TorqueLowLimit are still 0, so the temporary copy gets zero
                // torque limits.
                QxToolManager.GetInstance().TempUpdateConfig.Torque_High_Limit = torqueHighLimit;
                QxToolManager.GetInstance().TempUpdateConfig.Torque_Low_Limit = TorqueLowLimit;
                QxToolManager.GetInstance().TempUpdateConfig.ShiftdownPoint = ShiftDownPoint;
                QxToolManager.GetInstance().TempUpdateConfig.Threshold = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
                if (IsPrevailingStrategy)
                {
                    if (ToolMaxToruqe >= 200)//For FLOAT:
                    {
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInFloat = Util.GetPercentVal(freeSpeed, 80);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInFloat = Util.GetPercentVal(freeSpeed, 80);
                    }
                    else//For INT:
                    {
                        // In the temporary copy the 80 % values are truncated by the cast without
                        // rounding first.
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM = (int)Util.GetPercentVal(freeSpeed, 80);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInRPM = (int)Util.GetPercentVal(freeSpeed, 80);
                    }
                }
                else
                {
                    if (ToolMaxToruqe >= 200)//For FLOAT:
                    {
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInFloat = Util.GetPercentVal(freeSpeed, 100);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInFloat = Util.GetPercentVal(freeSpeed, ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED);
                    }
                    else//For INT:
                    {
                        QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM = (int)Util.GetPercentVal(freeSpeed, 100);
                        QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInRPM = (int)Util.GetPercentVal(freeSpeed, ToolTighteningStrategyDefaults.STEP_SHIFTDOWN_SPEED);
                    }
                }
                // The temporary copy gets the torque-step acceleration, while the step above gets
                // the angle-step acceleration.
                QxToolManager.GetInstance().TempUpdateConfig.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                QxToolManager.GetInstance().TempUpdateConfig.Direction = 1;
            }
        }

        /// <summary>
        /// Redraws the list from the configuration read from the tool. Step 1 comes from
        /// UpdateConfig, and later steps come from the cached configuration page for that
        /// Config_ID.
        /// </summary>
        private void UpdateToolSettingsView()
        {
            try
            {
                // The list is shown and the not-programmed text hidden before any data is checked,
                // so they stay that way even when the default view is drawn.
                Activity.RunOnUiThread(() =>
                {
                    txtNonProgrammedConfig.Visibility = ViewStates.Gone;
                    RlCommonSettings.Visibility = ViewStates.Visible;
                    expListView.Visibility = ViewStates.Visible;
                });
                // A missing configuration, or one with no steps, falls through to the default
                // one-step view.
                if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps > 0)
                {
                    int CurrconfigsSteps = 0;
                    // A non-zero programmed-step count for configuration 1 takes priority over the
                    // step count reported in UpdateConfig.
                    if (Constants.StepsProgrammedInConfig1 != 0)
                    {
                        CurrconfigsSteps = Constants.StepsProgrammedInConfig1;
                    }
                    else
                    {
                        CurrconfigsSteps = QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps;
                    }

                    listDataHeader = new List<string>();
                    listDataChild = new Dictionary<int, CustomConfigurationData>();
                    stepsData = new List<CustomConfigurationData>();

                    activeConfiguration = ((QxToolManager.GetInstance().UpdateConfig.Config_ID) - 1);

                    // Step 1 is copied field by field from UpdateConfig, with its timeout
                    // converted by GetSeconds.
                    CustomConfigurationData customConfigImp = new CustomConfigurationData
                    {
                        Acceleration = QxToolManager.GetInstance().UpdateConfig.Acceleration,
                        AngleLowLimit = QxToolManager.GetInstance().UpdateConfig.AngleLowLimit,
                        Angle_High_Limit = QxToolManager.GetInstance().UpdateConfig.Angle_High_Limit,
                        Control_Flags = QxToolManager.GetInstance().UpdateConfig.Control_Flags,
                        MotorSpeed = QxToolManager.GetInstance().UpdateConfig.MotorSpeed,
                        ShiftdownPoint = QxToolManager.GetInstance().UpdateConfig.ShiftdownPoint,
                        ShiftdownType = QxToolManager.GetInstance().UpdateConfig.ShiftdownType,
                        Step_Id = QxToolManager.GetInstance().UpdateConfig.Step_Id,
                        Step_Timeout = Util.GetSeconds(QxToolManager.GetInstance().UpdateConfig.Step_Timeout),
                        Strategy = QxToolManager.GetInstance().UpdateConfig.Strategy,
                        Target = QxToolManager.GetInstance().UpdateConfig.Target,
                        Threshold = QxToolManager.GetInstance().UpdateConfig.Threshold,
                        Torque_High_Limit = QxToolManager.GetInstance().UpdateConfig.Torque_High_Limit,
                        Torque_Low_Limit = QxToolManager.GetInstance().UpdateConfig.Torque_Low_Limit,
                        Config_ID = QxToolManager.GetInstance().UpdateConfig.Config_ID,
                        Cur_Step = QxToolManager.GetInstance().UpdateConfig.Cur_Step,
                        Cur_Num_Steps = QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps,
                        Direction = QxToolManager.GetInstance().UpdateConfig.Direction
                    };
                    // Only the speed pair that matches the tool size is copied; the other pair
                    // keeps the values a new object starts with.
                    if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                    {
                        customConfigImp.FreeSpeedInFloat = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInFloat;
                        customConfigImp.ShiftDownSpeedInFloat = QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInFloat;
                    }
                    else
                    {
                        customConfigImp.FreeSpeedInRPM = QxToolManager.GetInstance().UpdateConfig.FreeSpeedInRPM;
                        customConfigImp.ShiftDownSpeedInRPM = QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInRPM;
                    }

                    // TorqueUnitSelected writes the display unit into UpdateConfig, and the line
                    // after copies it onto step 1.
                    TorqueUnitSelected(AppSettingsFragment.selectedTorqueUnits);
                    customConfigImp.DisplayUnit = QxToolManager.GetInstance().UpdateConfig.DisplayUnit;
                    stepsData.Add(customConfigImp);

                    // Page keys depend on the configuration number. For example, Config_ID 3 reads
                    // key 120, and Config_ID 12 reads (11 × 10) + 100 + 2000 = 2210.
                    if (QxToolManager.GetInstance().UpdateConfig.Config_ID > 9)
                    {
                        // Each later step also updates the stored selection, so after the loop it
                        // holds the strategy of the last step read.
                        foreach (CustomConfigurationData finalStep in QxToolManager.GetInstance().configsData[(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1) * 10 + 100 + 2000].ConfigsArray)
                        {
                            // The timeout is converted to seconds in place on the cached step
                            // objects; GetSeconds leaves values under 1000 as they are, so a
                            // second run changes nothing.
                            finalStep.Step_Timeout = Util.GetSeconds(finalStep.Step_Timeout);
                            Utility.UpdateSelectedStrategy(finalStep.Strategy);
                            stepsData.Add(finalStep);
                        }
                    }
                    else
                    {
                        // Configurations 1 to 9 read keys 100 to 180 in steps of 10, for example
                        // key 100 for Config_ID 1.
                        foreach (CustomConfigurationData stepsSummary in QxToolManager.GetInstance().configsData[(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1) * 10 + 100].ConfigsArray)
                        {
                            stepsSummary.Step_Timeout = Util.GetSeconds(stepsSummary.Step_Timeout);
                            Utility.UpdateSelectedStrategy(stepsSummary.Strategy);
                            stepsData.Add(stepsSummary);
                        }
                    }

                    /*Store Data in Last Page*/
                    if (stepsData.Count > QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps)
                    {
                        // With Cur_Num_Steps 3 and four entries collected, the fourth goes to
                        // LastPagedata and the list keeps three. At most one entry is moved this
                        // way.
                        LastPagedata = stepsData[stepsData.Count - 1];
                        stepsData.RemoveAt(stepsData.Count - 1);
                    }
                    PrevailingTorqueHeader = new List<string>();
                    // CurrconfigsSteps can come from StepsProgrammedInConfig1, so the loop count
                    // may differ from the number of entries in stepsData.
                    for (int steps = 0; steps < CurrconfigsSteps; steps++)
                    {
                        // A three-step Prevailing Torque configuration in assembly mode gets the
                        // fixed headers, and the modify-steps menu item is greyed out and
                        // disabled.
                        if (IsPrevailingStrategy || (PrevailingStrategyList != null && PrevailingStrategyList.Count > 0 && PrevailingStrategyList[MoreConfigurationsFragment.activeConfig] == (int)ConfigType.PrevailingTorque))
                        {
                            if (CurrconfigsSteps == 3 && Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
                            {
                                if (ResetMenuitem != null)
                                {
                                    var ResetitemName = new Android.Text.SpannableString(ResetMenuitem.GetItem(0).ToString());
                                    ResetitemName.SetSpan(new Android.Text.Style.ForegroundColorSpan(Color.Gray), 0, ResetitemName.Length(), 0);
                                    ResetitemName.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ResetitemName.Length(), 0);
                                    if (itemMenu != null)
                                    {
                                        itemMenu.SetTitle(ResetitemName);
                                    }
                                    ResetMenuitem.GetItem(0).SetEnabled(false);
                                }
                                // The selection is stored as 2, the value the strategy dialog
                                // returns for its third option.
                                Utility.UpdateSelectedStrategy(2);

                                if (listDataChild.ContainsKey(steps))
                                {
                                    listDataChild.Remove(steps);
                                }
                                if (steps == 0)
                                {
                                    PrevailingTorqueHeader.Add(GetString(Resource.String.FinalTorque));
                                }
                                else if (steps == 1)
                                {
                                    PrevailingTorqueHeader.Add(GetString(Resource.String.Idle));
                                }
                                else
                                {
                                    PrevailingTorqueHeader.Add(GetString(Resource.String.Doubled_down));
                                }


                                // stepsData must hold at least CurrconfigsSteps entries. A missing
                                // step throws here and falls to the catch, which re-reads the
                                // page.
                                listDataChild.Add(steps, stepsData[steps]);
                                // listDataHeader is pointed at the same list object, so the two
                                // names now share one header list.
                                listDataHeader = PrevailingTorqueHeader;
                                customAdapter = new ExpandableToolListAdapter(mActivity, this, PrevailingTorqueHeader, listDataChild,
                                    QxToolManager.GetInstance().configsData, expListView);

                                // continue skips the numbered-header path below for this step.
                                continue;
                            }
                        }

                        // A two-step Torque-Angle configuration in industrial mode also disables
                        // modify-steps, but it keeps the numbered step headers.
                        if (CurrconfigsSteps == 2 && Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                        {
                            if (IsTorqueAngleStrategy || (TorqueAngleStrategyList != null && TorqueAngleStrategyList.Count > 0 && TorqueAngleStrategyList[MoreConfigurationsFragment.activeConfig] == (int)ConfigType.Torque_Angle))
                            {
                                if (ResetMenuitem != null)
                                {
                                    var ResetitemName = new Android.Text.SpannableString(ResetMenuitem.GetItem(0).ToString());
                                    ResetitemName.SetSpan(new Android.Text.Style.ForegroundColorSpan(Color.Gray), 0, ResetitemName.Length(), 0);
                                    ResetitemName.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ResetitemName.Length(), 0);
                                    if (itemMenu != null)
                                    {
                                        itemMenu.SetTitle(ResetitemName);
                                    }
                                    ResetMenuitem.GetItem(0).SetEnabled(false);
                                }
                                Utility.UpdateSelectedStrategy(2);
                                // The header is the empty-step text plus steps + 1, so loop index
                                // 0 is shown as step 1.
                                listDataHeader.Add(GetString(Resource.String.MoreStepsEmptyText) + Convert.ToString(steps + 1));
                                listDataChild.Add(steps, stepsData[steps]);
                                customAdapter = new ExpandableToolListAdapter(mActivity, this, listDataHeader, listDataChild,
                                    QxToolManager.GetInstance().configsData, expListView);

                                continue;
                            }
                        }
                        // For any other configuration, the first menu item is restyled in white
                        // and enabled again.
                        if (ResetMenuitem != null)
                        {
                            var ResetitemName = new Android.Text.SpannableString(ResetMenuitem.GetItem(0).ToString());
                            ResetitemName.SetSpan(new Android.Text.Style.ForegroundColorSpan(Color.White), 0, ResetitemName.Length(), 0);
                            ResetitemName.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ResetitemName.Length(), 0);
                            itemMenu.SetTitle(ResetitemName);
                            ResetMenuitem.GetItem(0).SetEnabled(true);
                        }

                        // Resets the stored selection to step 1's strategy on each pass, after the
                        // page loop left it on the last step's strategy.
                        Utility.UpdateSelectedStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                        listDataHeader.Add(GetString(Resource.String.MoreStepsEmptyText) + Convert.ToString(steps + 1));
                        listDataChild.Add(steps, stepsData[steps]);

                        // The adapter is rebuilt on every pass, and only the one from the last
                        // pass is set on the list below.
                        customAdapter = new ExpandableToolListAdapter(mActivity, this, listDataHeader, listDataChild,
                            QxToolManager.GetInstance().configsData, expListView);
                    }

                    expListView.SetAdapter(customAdapter);
                    // SetSelection scrolls the list so that the expanded step is on screen.
                    expListView.ExpandGroup(groupPosition);
                    expListView.SetSelection(groupPosition);

                }
                else
                {
                    UpdateDisconnectUI();
                }

                // Handlers are attached after every redraw, whichever branch ran above.
                FnClickEvents();
                CustomAlertDialog.DismissDialog();
            }
            catch (Exception ex)
            {
                // On any failure while drawing, the active page is requested from the tool again.
                if (mOnToolConfigurationUpdateListener != null && QxToolManager.GetInstance().UpdateConfig != null)
                {
                    mOnToolConfigurationUpdateListener.UpdateToolConfiguration("MoreSteps", QxToolManager.GetInstance().
                    UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1));
                }
                CustomAlertDialog.DismissDialog();
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Maps the unit labels shown in settings onto the display-unit code. Any other label
        /// leaves DisplayUnit unchanged.
        /// </summary>
        public void TorqueUnitSelected(string TorqueUnit)
        {
            switch (TorqueUnit)
            {
                // Labels are matched exactly, including case. UpdateConfig is used without a
                // check, so a configuration must already be loaded.
                case "Nm":
                    QxToolManager.GetInstance().UpdateConfig.DisplayUnit = (Int32)Util.TorqueUnits.Nm;
                    break;
                case "In-lbs":
                    QxToolManager.GetInstance().UpdateConfig.DisplayUnit = (Int32)Util.TorqueDispUnits(Constants.KEY_POUND_INCH);
                    break;
                case "Ft-lbs":
                    QxToolManager.GetInstance().UpdateConfig.DisplayUnit = (Int32)Util.TorqueDispUnits(Constants.KEY_POUND_FEET);
                    break;
                case "d-Nm":
                    QxToolManager.GetInstance().UpdateConfig.DisplayUnit = (Int32)Util.TorqueDispUnits(Constants.KEY_DECI_NMETER);
                    break;
            }
        }

        public string GetCurrentTorqueUnit()
        {
            string strCurrentTorqueUnit = Utility.GetSelectedTorqueUnits();
            Util.TorqueDispUnits(strCurrentTorqueUnit);
            // Returns the localized label for the stored unit key.
            return Utility.UpdateSelectedTorqueUnitResourceString(mActivity, strCurrentTorqueUnit);
        }


        /// <summary>
        /// Each GetIntentFor method prefers the temporary configuration being edited when it exists
        /// and matches the selected strategy. Otherwise it falls back to the configuration read
        /// from the tool. With neither, the intent carries no extras.
        /// </summary>
        public Intent GetIntentForStepTimeOut()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null &&
                QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // Both branches send the same parameter name; only the object the timeout is read
                // from differs.
                intent.PutExtra("SelectedParameter", "Step TimeOut");
                double stepTimeOutVal = Util.GetSeconds(QxToolManager.GetInstance().TempUpdateConfig.Step_Timeout);
                intent.PutExtra(Constants.KEY_STEP_TIMEOUT_VALUE, stepTimeOutVal);
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                intent.PutExtra("SelectedParameter", "Step TimeOut");
                double stepTimeOutVal = Util.GetSeconds(QxToolManager.GetInstance().UpdateConfig.Step_Timeout);
                intent.PutExtra(Constants.KEY_STEP_TIMEOUT_VALUE, stepTimeOutVal);
            }
            else { }

            return intent;
        }

        public Intent GetIntentForTorqueThreshold(string torqueThresholdVal)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null &&
                QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // The value text is "number unit", so only the first space-separated token is
                // parsed. For example, "12.5 Nm" gives 12.5, parsed with the current culture.
                string[] st = torqueThresholdVal.Split(new char[] { ' ' });
                intent.PutExtra("SelectedParameter", "Torque Threshold for Counting Angle");
                intent.PutExtra(Constants.KEY_THRESHOLD_COUNTING_ANGLE_VALUE, Convert.ToDouble(st[0]));
                // The stored unit key goes along with the value, so the edit screen receives value
                // and unit together.
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                // The fallback parses the same shown text; in both branches the value comes from
                // the string, not from a configuration object.
                string[] st = torqueThresholdVal.Split(new char[] { ' ' });
                intent.PutExtra("SelectedParameter", "Torque Threshold for Counting Angle");
                intent.PutExtra(Constants.KEY_THRESHOLD_COUNTING_ANGLE_VALUE, Convert.ToDouble(st[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());

            }
            else { }
            return intent;
        }

        /// <summary>
        /// The menu items are addressed by their position in the inflated menu (0 and 3), so
        /// reordering the menu resource changes which titles get restyled.
        /// </summary>
        public override void OnPrepareOptionsMenu(IMenu menu)
        {

            // This local shadows the field of the same name. Here it is the reset item found by
            // id, not the whole menu.
            IMenuItem ResetMenuitem = menu.FindItem(Resource.Id.action_reset);
            var SetCurrentasActive = menu.FindItem(Resource.Id.config_active);
            int CurrconfigsSteps = 0;
            if (IsActiveConfig)
            {
                Android.Text.SpannableString ResetitemName = new Android.Text.SpannableString(menu.GetItem(3).ToString());
                ResetitemName.SetSpan(new Android.Text.Style.ForegroundColorSpan(Color.Gray), 0, ResetitemName.Length(), 0);
                ResetitemName.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ResetitemName.Length(), 0);
                SetCurrentasActive.SetTitle(ResetitemName);
                SetCurrentasActive.SetEnabled(false);
            }
            else
            {
                Android.Text.SpannableString ResetitemName = new Android.Text.SpannableString(menu.GetItem(3).ToString());
                ResetitemName.SetSpan(new Android.Text.Style.ForegroundColorSpan(Color.White), 0, ResetitemName.Length(), 0);
                ResetitemName.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ResetitemName.Length(), 0);
                SetCurrentasActive.SetTitle(ResetitemName);
                SetCurrentasActive.SetEnabled(true);
            }


            // The step count is worked out as in UpdateToolSettingsView. It stays 0 without a
            // configuration, and the final else then enables modify-steps.
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (Constants.StepsProgrammedInConfig1 != 0)
                {
                    CurrconfigsSteps = Constants.StepsProgrammedInConfig1;
                }
                else
                {
                    CurrconfigsSteps = QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps;
                }
            }

            // Modify steps is greyed out for a three-step Prevailing Torque configuration in
            // assembly mode, and for a two-step Torque-Angle configuration in industrial mode.
            if ((IsPrevailingStrategy || (PrevailingStrategyList != null && PrevailingStrategyList.Count > 0 && PrevailingStrategyList[MoreConfigurationsFragment.activeConfig] == (int)ConfigType.PrevailingTorque))
                && CurrconfigsSteps == 3 && Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
            {
                Android.Text.SpannableString ResetitemName = new Android.Text.SpannableString(menu.GetItem(0).ToString());
                ResetitemName.SetSpan(new Android.Text.Style.ForegroundColorSpan(Color.Gray), 0, ResetitemName.Length(), 0);
                ResetitemName.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ResetitemName.Length(), 0);
                ResetMenuitem.SetTitle(ResetitemName);
                ResetMenuitem.SetEnabled(false);
            }
            else if (CurrconfigsSteps == 2 && Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase) &&
                (IsTorqueAngleStrategy || (TorqueAngleStrategyList != null && TorqueAngleStrategyList.Count > 0 && TorqueAngleStrategyList[MoreConfigurationsFragment.activeConfig] == (int)ConfigType.Torque_Angle)))
            {
                Android.Text.SpannableString ResetitemName = new Android.Text.SpannableString(menu.GetItem(0).ToString());
                ResetitemName.SetSpan(new Android.Text.Style.ForegroundColorSpan(Color.Gray), 0, ResetitemName.Length(), 0);
                ResetitemName.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ResetitemName.Length(), 0);
                ResetMenuitem.SetTitle(ResetitemName);
                ResetMenuitem.SetEnabled(false);
            }
            else
            {
                Android.Text.SpannableString ResetitemName1 = new Android.Text.SpannableString(menu.GetItem(0).ToString());
                ResetitemName1.SetSpan(new Android.Text.Style.ForegroundColorSpan(Color.White), 0, ResetitemName1.Length(), 0);
                ResetitemName1.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ResetitemName1.Length(), 0);
                ResetMenuitem.SetTitle(ResetitemName1);
                ResetMenuitem.SetEnabled(true);
            }

            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent intent = null;
            // Handled items return true to mark the selection as consumed. Unknown ids return
            // false, so the host can handle them.
            switch (item.ItemId)
            {
                case Resource.Id.action_Toolinfo:
                    intent = new Intent(mActivity, typeof(ToolInfoActivity));
                    StartActivity(intent);
                    return true;
                case Resource.Id.action_Save:
                    intent = new Intent(mActivity, typeof(SaveConfigurationActivity));
                    StartActivity(intent);
                    return true;
                case Resource.Id.action_load:
                    intent = new Intent(mActivity, typeof(LoadConfigurationActivity));
                    StartActivity(intent);
                    return true;
                case Resource.Id.action_EOR:
                    intent = new Intent(mActivity, typeof(EndOfRunActivity));
                    StartActivity(intent);
                    return true;
                case Resource.Id.action_reset:
                    // Modify-steps needs a connected tool with at least one programmed step.
                    if (QxController.IsConnected)
                    {
                        // When connected but no configuration is loaded, nothing happens and no
                        // message is shown.
                        if (QxToolManager.GetInstance().UpdateConfig != null)
                        {
                            if (QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps > 0)
                            {
                                intent = new Intent(mActivity, typeof(ModifyStepsActivity));
                                StartActivity(intent);
                            }
                            else
                            {
                                mActivity.SetBottomBarNotifications(GetString(Resource.String.ToolNotProgrammedMessage));
                            }

                        }
                    }
                    else
                    {
                        mActivity.SetBottomBarNotifications(GetString(Resource.String.DeviceDisconnected));
                    }
                    return true;
                case Resource.Id.config_active:
                    if (QxController.IsConnected)
                    {
                        if (QxToolManager.GetInstance().UpdateConfig != null)
                        {
                            if (QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps > 0)
                            {
                                // && binds tighter than ||, so this passes for a one-step Torque
                                // configuration with a target above 0, for any Angle first step,
                                // or for any configuration with more than one step.
                                if (QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps == (int)ConfigSteps.OneStepConfigured &&
                                QxToolManager.GetInstance().UpdateConfig.Strategy == (int)Strategies.Torque &&
                                QxToolManager.GetInstance().UpdateConfig.Target > 0 || QxToolManager.GetInstance().UpdateConfig.Strategy == (int)Strategies.Angle ||
                                QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps > (int)ConfigSteps.OneStepConfigured)
                                {
                                    // The item is enabled again here because a refusal in the else
                                    // branch disables it.
                                    item.SetEnabled(true);
                                    // param is set before the permission check, so a passcode
                                    // prompt can resume set-active afterwards.
                                    param = ACTIVE_CONFIG;
                                    if (QxToolManager.GetInstance().ValidateWritePermissions())
                                    {
                                        SetCurrentConfigActive();
                                    }
                                    else
                                    {
                                        CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
                                    }
                                }
                                else
                                {
                                    item.SetEnabled(false);
                                    // The refusal dialog answers with DELETEALLSTEPS, which the
                                    // plain OnOk sends to its default case.
                                    CustomAlertDialog.ShowDialog(mActivity, GetString(Resource.String.ToolNotProgrammedMessage), "Please set the taget to make this config active.", false, false, true, this, AlertDialogIdentifiers.DELETEALLSTEPS);
                                }

                            }
                            else
                            {
                                mActivity.SetBottomBarNotifications(GetString(Resource.String.ToolNotProgrammedMessage));
                            }

                        }
                    }
                    else
                    {
                        mActivity.SetBottomBarNotifications(GetString(Resource.String.DeviceDisconnected));
                    }
                    return true;

                default:
                    return false;
            }
        }
        /// <summary>
        /// Makes the shown configuration the tool's active one. Usage data is requested 3 seconds
        /// later, once the tool has switched.
        /// </summary>
        public void SetCurrentConfigActive()
        {
            // Needs both ToolInfo and UpdateConfig loaded. The local copies of the active index
            // change before the tool command, so the title below shows the change at once.
            QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration = QxToolManager.GetInstance().UpdateConfig.Config_ID - 1;
            Constants.ToolConfigurationID = QxToolManager.GetInstance().UpdateConfig.Config_ID - 1;
            // The tool numbers configurations from one.
            controller.SetActiveToolConfiguration(QxToolManager.GetInstance().UpdateConfig.Config_ID);
            handler.PostDelayed(new Java.Lang.Runnable(() =>
            {
                controller.ToolUsageData();
            }), 3000);
            IsActiveConfig = true;
            // ActiveToolConfiguration is zero-based. For Config_ID 4 it holds 3, and the title
            // shows 3 + 1 = 4.
            mActivity.SetToolbarTitle(GetString(Resource.String.ActiveConfigurations) + (" " + (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration + 1).ToString()));
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Clearing first removes any items already in the menu, so positions 0 to 4 below
            // refer to this resource's items.
            menu.Clear();
            inflater.Inflate(Resource.Menu.menu_hometoolsettings, menu);
            var itemName = menu.GetItem(0);
            // Both references are kept for UpdateToolSettingsView, which restyles the first item
            // after a redraw.
            itemMenu = itemName;
            ResetMenuitem = menu;
            // && binds tighter than ||, so Torque-Angle alone is enough to disable the first item.
            if (itemName != null && IsPrevailingStrategy == true && ConfigurationListAdapter.isPrivalingTorque == true || IsTorqueAngleStrategy == true)
            {
                var ResetitemName = new Android.Text.SpannableString(menu.GetItem(0).ToString());
                ResetitemName.SetSpan(new Android.Text.Style.ForegroundColorSpan(Color.Gray), 0, ResetitemName.Length(), 0);
                ResetitemName.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ResetitemName.Length(), 0);
                itemName.SetTitle(ResetitemName);
                itemName.SetEnabled(false);
            }
            else if (ConfigurationListAdapter.isPrivalingTorque == true && IsTorqueAngleStrategy == false)
            {
                var ResetitemName = new Android.Text.SpannableString(menu.GetItem(0).ToString());
                ResetitemName.SetSpan(new Android.Text.Style.ForegroundColorSpan(Color.White), 0, ResetitemName.Length(), 0);
                ResetitemName.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ResetitemName.Length(), 0);
                itemName.SetTitle(ResetitemName);
                itemName.SetEnabled(true);
            }


            // Items 1 to 4 only get their text size set here; their colour and enabled state are
            // not changed.
            var ViewLastSavedSetup = menu.GetItem(1);
            Android.Text.SpannableString itemLoad = new Android.Text.SpannableString(menu.GetItem(1).ToString());
            itemLoad.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, itemLoad.Length(), 0);
            ViewLastSavedSetup.SetTitle(itemLoad);


            var TotalFaultCodes = menu.GetItem(2);
            Android.Text.SpannableString SetActive = new Android.Text.SpannableString(menu.GetItem(2).ToString());
            SetActive.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, SetActive.Length(), 0);
            TotalFaultCodes.SetTitle(SetActive);

            var ResettoFactory = menu.GetItem(3);
            Android.Text.SpannableString ResetFactoryItemName = new Android.Text.SpannableString(menu.GetItem(3).ToString());
            ResetFactoryItemName.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ResetFactoryItemName.Length(), 0);
            ResettoFactory.SetTitle(ResetFactoryItemName);

            var ModifySteps = menu.GetItem(4);
            Android.Text.SpannableString ModifyitemName = new Android.Text.SpannableString(menu.GetItem(4).ToString());
            ModifyitemName.SetSpan(new Android.Text.Style.AbsoluteSizeSpan(17, true), 0, ModifyitemName.Length(), 0);
            ModifySteps.SetTitle(ModifyitemName);


            base.OnCreateOptionsMenu(menu, inflater);

        }



        public void RefreshUI()
        {
        }


        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
            toolDetails = ToolInfo;
            toolDetails = ToolInfo;
            // Receiving tool information turns off auto-jump.
            Constants.IsAutoJumpEnabled = false;
        }
        public void PassdataToToolSettings(string title, int position)
        {

        }

        /// <summary>
        /// The group position is remembered as StepId so that the direction result can be applied
        /// to the right step.
        /// </summary>
        public void SendDirectionData(string value, int GroupPosition)
        {
            StepId = GroupPosition;

            // Options are added clockwise first, so radio index 0 means clockwise in the direction
            // handler.
            List<string> options = new List<string>();
            options.Add(Resources.GetString(Resource.String.cw));
            options.Add(Resources.GetString(Resource.String.ccw));
            // The dialog opens on the stored direction's position and answers through the radio
            // OnOk with DIRECTION_SELECTED.
            CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.direction),
                                  Utility.GetSelectedDirectionPosition(), options, true, true, this, AlertDialogIdentifiers.DIRECTION_SELECTED);
        }

        public Intent GetIntentForTargetTorque(string targetTorqueValue)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null &&
                QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // string.Equals with one argument is ordinal and case-sensitive, unlike the
                // OrdinalIgnoreCase checks elsewhere in this class.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Torque Target");
                }
                else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE) || Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Target");
                }
                else if ((Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL) && groupPosition == 0) || Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE))
                {
                    intent.PutExtra("SelectedParameter", "Torque Target");
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle Target");
                }
                // Degree values are shown with a trailing "°", which is trimmed before parsing.
                // For example, "30°" gives 30.
                if (targetTorqueValue.Contains(Resources.GetString(Resource.String.deg)))
                {
                    char[] ch = { '°' };
                    string str = targetTorqueValue.TrimEnd(ch);
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(str));
                }
                else
                {
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetTorqueValue));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Torque Target");
                }
                else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Target");
                }
                else if (groupPosition == 0)
                {
                    intent.PutExtra("SelectedParameter", "Torque Target");
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle Target");
                }

                if (targetTorqueValue.Contains(Resources.GetString(Resource.String.deg)))
                {
                    char[] ch = { '°' };
                    string str = targetTorqueValue.TrimEnd(ch);
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(str));
                }
                else
                {
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetTorqueValue));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else { }

            return intent;
        }

        /// <summary>
        /// Same as the single-argument overload, except the fallback branch uses the given position
        /// instead of the shared groupPosition.
        /// </summary>
        public Intent GetIntentForTargetTorque(string targetTorqueValue, int position)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null &&
                QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Torque Target");
                }
                else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE) || Utility.GetSelectedStrategy().Equals(Constants.KEY_PREVAILINGTORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Target");
                }
                else if ((Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL) && groupPosition == 0) || Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE))
                {
                    intent.PutExtra("SelectedParameter", "Torque Target");
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle Target");
                }
                if (targetTorqueValue.Contains(Resources.GetString(Resource.String.deg)))
                {
                    char[] ch = { '°' };
                    string str = targetTorqueValue.TrimEnd(ch);
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(str));
                }
                else
                {
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetTorqueValue));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Torque Target");
                }
                else if (Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Target");
                }
                else if (position == 0)
                {
                    intent.PutExtra("SelectedParameter", "Torque Target");
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle Target");
                }

                if (targetTorqueValue.Contains(Resources.GetString(Resource.String.deg)))
                {
                    char[] ch = { '°' };
                    string str = targetTorqueValue.TrimEnd(ch);
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(str));
                }
                else
                {
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetTorqueValue));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else { }

            return intent;
        }
        public Intent GetIntentForTargetTorqueValInTa(string targetTorqueVal)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null &&
                QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // Always a torque target. The text is parsed whole, with no degree or unit
                // stripping, so it must be a bare number.
                intent.PutExtra("SelectedParameter", "Torque Target");
                intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetTorqueVal));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null &&
                QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0)
            {
                // The fallback needs a non-empty ConfigsArray, which means a configuration with
                // more than one step.
                intent.PutExtra("SelectedParameter", "Torque Target");
                intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetTorqueVal));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());

            }
            else { }

            return intent;
        }

        public Intent GetIntentForALowLimit(string TxtAngleLowLimitSelected)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null
                && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // A Torque step, the first step in industrial mode, or a Torque-Angle selection
                // shows an angle low limit in this row. Anything else shows a torque low limit.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE)
                 || (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL) && groupPosition == 0)
                || Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");
                    // When the text has no degree sign, no value extra is added for the angle
                    // case.
                    if (TxtAngleLowLimitSelected.Contains(Resources.GetString(Resource.String.deg)))
                    {
                        char[] ch = { '°' };
                        string str = TxtAngleLowLimitSelected.TrimEnd(ch);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(str));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    // The text is split on spaces and the first part parsed; text with no space is
                    // parsed whole.
                    string[] valueAndUnit = TxtAngleLowLimitSelected.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                // The fallback tests only for Torque, so here a first step in industrial mode
                // edits a torque low limit unless Torque is selected.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");
                    if (TxtAngleLowLimitSelected.Contains(Resources.GetString(Resource.String.deg)))
                    {
                        char[] ch = { '°' };
                        string str = TxtAngleLowLimitSelected.TrimEnd(ch);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(str));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    string[] valueAndUnit = TxtAngleLowLimitSelected.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                }


                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else { }

            return intent;
        }

        public Intent GetIntentForALowLimit(string TxtAngleLowLimitSelected, int Position)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null
                && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE)
                 || (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL) && Position == 0)
                || Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");
                    if (TxtAngleLowLimitSelected.Contains(Resources.GetString(Resource.String.deg)))
                    {
                        char[] ch = { '°' };
                        string str = TxtAngleLowLimitSelected.TrimEnd(ch);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(str));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    string[] valueAndUnit = TxtAngleLowLimitSelected.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");
                    if (TxtAngleLowLimitSelected.Contains(Resources.GetString(Resource.String.deg)))
                    {
                        char[] ch = { '°' };
                        string str = TxtAngleLowLimitSelected.TrimEnd(ch);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(str));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    string[] valueAndUnit = TxtAngleLowLimitSelected.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                }


                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else { }

            return intent;
        }



        public Intent GetIntentForAngleHighLimit(string TxtAngleHighLimitSelected)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null
                && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // A Torque step, or the first step of Torque-Angle, shows an angle high limit in
                // this row. Any other step gets a torque high limit.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE) ||
                (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE) && groupPosition == 0))
                {
                    intent.PutExtra("SelectedParameter", "Angle High Limit");
                    if (TxtAngleHighLimitSelected.Contains(Resources.GetString(Resource.String.deg)))
                    {

                        char[] ch = { '°' };
                        string str = TxtAngleHighLimitSelected.TrimEnd(ch);
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(str));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    string[] valueAndUnit = TxtAngleHighLimitSelected.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE) ||
                (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE) && groupPosition == 0))
                {
                    intent.PutExtra("SelectedParameter", "Angle High Limit");
                    if (TxtAngleHighLimitSelected.Contains(Resources.GetString(Resource.String.deg)))
                    {

                        char[] ch = { '°' };
                        string str = TxtAngleHighLimitSelected.TrimEnd(ch);
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(str));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    string[] valueAndUnit = TxtAngleHighLimitSelected.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                }


                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else { }

            return intent;
        }

        public Intent GetIntentForAngleHighLimit(string TxtAngleHighLimitSelected, int position)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null
                && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {

                // This overload uses position instead of groupPosition in both branches.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE) ||
                (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE) && position == 0))
                {
                    intent.PutExtra("SelectedParameter", "Angle High Limit");
                    if (TxtAngleHighLimitSelected.Contains(Resources.GetString(Resource.String.deg)))
                    {

                        char[] ch = { '°' };
                        string str = TxtAngleHighLimitSelected.TrimEnd(ch);
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(str));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    string[] valueAndUnit = TxtAngleHighLimitSelected.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE) ||
                (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE) && position == 0))
                {
                    intent.PutExtra("SelectedParameter", "Angle High Limit");
                    if (TxtAngleHighLimitSelected.Contains(Resources.GetString(Resource.String.deg)))
                    {

                        char[] ch = { '°' };
                        string str = TxtAngleHighLimitSelected.TrimEnd(ch);
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(str));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    string[] valueAndUnit = TxtAngleHighLimitSelected.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else { }

            return intent;
        }


        public Intent GetIntentForHighLimit(string targetTorqueVal, string torqueHighLimitSelected)
        {
            try
            {
                Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null &&
                    QxToolManager.GetInstance().ValidateUserSelectedStrategy())
                {
                    // The reverse of GetIntentForAngleHighLimit: here a Torque step, or the first
                    // Torque-Angle step, edits a torque high limit.
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE) ||
                        (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE) && groupPosition == 0))
                    {
                        intent.PutExtra("SelectedParameter", "Torque High Limit");
                        string[] valueAndUnit = torqueHighLimitSelected.Split(new char[] { ' ' });
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                    }
                    else
                    {
                        intent.PutExtra("SelectedParameter", "Angle High Limit");
                        // Whether the step is in degrees is judged from the target text; the
                        // high-limit text is then trimmed and parsed.
                        if (targetTorqueVal.Contains(Resources.GetString(Resource.String.deg)))
                        {
                            char[] ch = { '°' };
                            string str = torqueHighLimitSelected.TrimEnd(ch);
                            intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(str));
                        }
                    }

                    intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
                }
                else if (QxToolManager.GetInstance().UpdateConfig != null)
                {
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE) ||
                        (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE) && groupPosition == 0))
                    {
                        intent.PutExtra("SelectedParameter", "Torque High Limit");
                        string[] valueAndUnit = torqueHighLimitSelected.Split(new char[] { ' ' });
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                    }
                    else
                    {
                        intent.PutExtra("SelectedParameter", "Angle High Limit");
                        if (targetTorqueVal.Contains(Resources.GetString(Resource.String.deg)))
                        {
                            char[] ch = { '°' };
                            string str = torqueHighLimitSelected.TrimEnd(ch);
                            intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(str));
                        }
                    }

                    intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
                }
                else { }
                return intent;
            }
            catch (Exception ex)
            {
                // Any parse or lookup failure returns a bare intent with no extras.
                return new Intent(mActivity, typeof(EditToolSettingsActivity));
            }
        }

        public Intent GetIntentForHighLimit(string targetTorqueVal, string torqueHighLimitSelected, int position)
        {
            try
            {
                Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

                if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null &&
                    QxToolManager.GetInstance().ValidateUserSelectedStrategy())
                {
                    // The Torque-Angle first-step test uses position in both branches.
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE) ||
                        (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE) && position == 0))
                    {
                        intent.PutExtra("SelectedParameter", "Torque High Limit");
                        string[] valueAndUnit = torqueHighLimitSelected.Split(new char[] { ' ' });
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                    }
                    else
                    {
                        intent.PutExtra("SelectedParameter", "Angle High Limit");
                        if (targetTorqueVal.Contains(Resources.GetString(Resource.String.deg)))
                        {
                            char[] ch = { '°' };
                            string str = torqueHighLimitSelected.TrimEnd(ch);
                            intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(str));
                        }
                    }

                    intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
                }
                else if (QxToolManager.GetInstance().UpdateConfig != null)
                {
                    if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE) ||
                        (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE) && position == 0))
                    {
                        intent.PutExtra("SelectedParameter", "Torque High Limit");
                        string[] valueAndUnit = torqueHighLimitSelected.Split(new char[] { ' ' });
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                    }
                    else
                    {
                        intent.PutExtra("SelectedParameter", "Angle High Limit");
                        if (targetTorqueVal.Contains(Resources.GetString(Resource.String.deg)))
                        {
                            char[] ch = { '°' };
                            string str = torqueHighLimitSelected.TrimEnd(ch);
                            intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(str));
                        }
                    }

                    intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
                }
                else { }
                return intent;
            }
            catch (Exception ex)
            {
                return new Intent(mActivity, typeof(EditToolSettingsActivity));
            }
        }

        /// <summary>
        /// The third strategy option is offered only for the first step. Its index, 2, is what
        /// UpdateSelectedStrategy treats as Prevailing Torque or Torque-Angle.
        /// </summary>
        public void TargetStrategySelection(bool IsFirstStep)
        {
            if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
            {
                // Later steps are offered only Torque and Angle, so index 2 can come back only
                // from a first-step dialog.
                List<string> options = new List<string>();
                if (IsFirstStep)
                {
                    options.Add(Resources.GetString(Resource.String.strategytorque));
                    options.Add(Resources.GetString(Resource.String.strategyangle));
                    options.Add(Resources.GetString(Resource.String.strategyPrevailingTorque));
                }
                else
                {
                    options.Add(Resources.GetString(Resource.String.strategytorque));
                    options.Add(Resources.GetString(Resource.String.strategyangle));

                }
                // The dialog opens on the stored strategy's position and answers through the radio
                // OnOk with STRATEGY_SELECTED.
                CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.Strategy),
                                   Utility.GetSelectedStrategyPostion(), options, true, true, this, AlertDialogIdentifiers.STRATEGY_SELECTED);
            }
            else if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
            {
                // Industrial mode offers Torque-Angle as the third option in place of Prevailing
                // Torque. In any other user mode no dialog is shown.
                List<string> options = new List<string>();
                if (IsFirstStep)
                {
                    options.Add(Resources.GetString(Resource.String.strategytorque));
                    options.Add(Resources.GetString(Resource.String.strategyangle));
                    options.Add(Resources.GetString(Resource.String.strategyTorqueAngle));
                }
                else
                {
                    options.Add(Resources.GetString(Resource.String.strategytorque));
                    options.Add(Resources.GetString(Resource.String.strategyangle));

                }
                CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.Strategy),
                                  Utility.GetSelectedStrategyPostion(), options, true, true, this, AlertDialogIdentifiers.STRATEGY_SELECTED);
            }
        }

        public Intent GetIntentForTargetAngleInTa(string targetAngle)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null &&
                QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // Always an angle target; text without a degree sign is parsed whole.
                intent.PutExtra("SelectedParameter", "Angle Target");
                if (targetAngle.Contains(Resources.GetString(Resource.String.deg)))
                {
                    char[] ch = { '°' };
                    string str = targetAngle.TrimEnd(ch);
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(str));
                }
                else
                {
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetAngle));
                }
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null &&
                QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0)
            {
                intent.PutExtra("SelectedParameter", "Angle Target");
                if (targetAngle.Contains(Resources.GetString(Resource.String.deg)))
                {
                    char[] ch = { '°' };
                    string str = targetAngle.TrimEnd(ch);
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(str));
                }
                else
                {
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetAngle));
                }
            }

            // No unit extra is added for the angle target.
            return intent;
        }

        public Intent GetIntentForAcceleration()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null &&
                QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Acceleration");
                // Acceleration is read from the configuration object, not from shown text, so
                // nothing is parsed.
                intent.PutExtra(Constants.KEY_ACCELERATION_VALUE, QxToolManager.GetInstance().TempUpdateConfig.Acceleration);
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                intent.PutExtra("SelectedParameter", "Acceleration");
                intent.PutExtra(Constants.KEY_ACCELERATION_VALUE, QxToolManager.GetInstance().UpdateConfig.Acceleration);
            }
            else { }

            return intent;
        }

        public Intent GetIntentForShiftDownSpeed(string shiftdownSpeed)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null
                && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // For an Angle step in industrial mode, the field in the shift-down slot is edited
                // as the torque high limit.
                if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL) && Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE))
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    string[] valueAndUnit = shiftdownSpeed.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                    intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Shift Down Speed");
                    // The conditional mixes a float and an int, so the extra is always put as a
                    // float.
                    intent.PutExtra(Constants.KEY_SHIFT_DOWN_SPEED_VALUE, QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200 ?
                    QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInFloat : QxToolManager.GetInstance().TempUpdateConfig.ShiftDownSpeedInRPM);
                }

            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL) && Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE))
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    string[] valueAndUnit = shiftdownSpeed.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                    intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Shift Down Speed");
                    // With no ToolInfo the test is false, and the RPM field is sent.
                    if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                    {
                        intent.PutExtra(Constants.KEY_SHIFT_DOWN_SPEED_VALUE, QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInFloat);
                    }
                    else
                    {
                        intent.PutExtra(Constants.KEY_SHIFT_DOWN_SPEED_VALUE, QxToolManager.GetInstance().UpdateConfig.ShiftDownSpeedInRPM);
                    }
                }
            }
            else { }

            return intent;
        }


        public Intent GetIntentForLowLimit(string txttargetTorque, string torqueLowLimitSelected)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null &&
                QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // A Torque step, or the first Torque-Angle step, edits a torque low limit. Other
                // steps edit an angle low limit with the degree sign trimmed.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE) ||
                    (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE) && groupPosition == 0))
                {
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    string[] valueAndUnit = torqueLowLimitSelected.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");
                    // As in GetIntentForHighLimit, the degree test reads the target text, not the
                    // limit text.
                    if (txttargetTorque.Contains(Resources.GetString(Resource.String.deg)))
                    {
                        char[] ch = { '°' };
                        string str = torqueLowLimitSelected.TrimEnd(ch);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(str));
                    }
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE) ||
                    (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE) && groupPosition == 0))
                {
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    string[] valueAndUnit = torqueLowLimitSelected.Split(new char[] { ' ' });
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(valueAndUnit[0]));
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");
                    if (txttargetTorque.Contains(Resources.GetString(Resource.String.deg)))
                    {
                        char[] ch = { '°' };
                        string str = torqueLowLimitSelected.TrimEnd(ch);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(str));
                    }
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else { }

            return intent;
        }

        public Intent GetIntentForFreeSpeed(string FreedSpeedValue)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null
                && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Free Speed");
                string[] valueAndUnit = FreedSpeedValue.Split(new char[] { ' ' });

                float speed = QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200 ?
                QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInFloat : QxToolManager.GetInstance().TempUpdateConfig.FreeSpeedInRPM;

                // The value sent is parsed from the shown text, not read from the configuration.
                intent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, Convert.ToDouble(valueAndUnit[0]));

                // Torque-Angle in industrial mode marks the edit as a torque step; every other
                // case is marked Angle.
                if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase) &&
                    Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE, StringComparison.OrdinalIgnoreCase))
                {
                    intent.PutExtra(Constants.KEY_CURRENT_CONFIGURATION_STRATEGY, Constants.KEY_TORQUE);
                }
                else
                {
                    intent.PutExtra(Constants.KEY_CURRENT_CONFIGURATION_STRATEGY, Constants.KEY_ANGLE);
                }

            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                intent.PutExtra("SelectedParameter", "Free Speed");
                string[] valueAndUnit = FreedSpeedValue.Split(new char[] { ' ' });

                float speed = QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200 ?
                QxToolManager.GetInstance().UpdateConfig.FreeSpeedInFloat : QxToolManager.GetInstance().UpdateConfig.FreeSpeedInRPM;

                intent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, Convert.ToDouble(valueAndUnit[0]));
                if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase) &&
                    Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUEANGLE, StringComparison.OrdinalIgnoreCase))
                {
                    intent.PutExtra(Constants.KEY_CURRENT_CONFIGURATION_STRATEGY, Constants.KEY_TORQUE);
                }
                else
                {
                    intent.PutExtra(Constants.KEY_CURRENT_CONFIGURATION_STRATEGY, Constants.KEY_ANGLE);
                }
            }
            else { }

            return intent;
        }

        public Intent GetIntentForShiftDownPoint(string txtShiftDownPoint)
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ToolInfo != null &&
                QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // The shift-down point is a torque value, so the shown text is split and the unit
                // key is sent along with it.
                string[] st = txtShiftDownPoint.Split(new char[] { ' ' });
                intent.PutExtra("SelectedParameter", "Shift Down Point");
                intent.PutExtra(Constants.KEY_SHIFT_DOWN_POINT_VALUE, Convert.ToDouble(st[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                string[] st = txtShiftDownPoint.Split(new char[] { ' ' });
                intent.PutExtra("SelectedParameter", "Shift Down Point");
                intent.PutExtra(Constants.KEY_SHIFT_DOWN_POINT_VALUE, Convert.ToDouble(st[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else { }
            return intent;
        }

        /// <summary>
        /// Reads the angle step of a Torque-Angle configuration, which is ConfigsArray[0], so that
        /// array must be non-empty.
        /// </summary>
        private Intent GetIntentForFreeSpeedInTa()
        {
            Intent intent = new Intent(mActivity, typeof(EditToolSettingsActivity));

            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray != null &&
                QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray.Count > 0 && QxToolManager.GetInstance().ToolInfo != null &&
                QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Free Speed");
                // This one sends the stored speed rather than parsing shown text.
                intent.PutExtra(Constants.KEY_CURRENT_CONFIGURATION_STRATEGY, Constants.KEY_ANGLE);
                // Float for tools rated at 200 or more; otherwise the RPM value is widened to
                // float.
                float speed = QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200 ?
                QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray[0].FreeSpeedInFloat :
                QxToolManager.GetInstance().TempUpdateConfig.ConfigsArray[0].FreeSpeedInRPM;

                intent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, speed);
            }
            else if (QxToolManager.GetInstance().UpdateConfig != null && QxToolManager.GetInstance().UpdateConfig.ConfigsArray != null &&
                QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0)
            {
                intent.PutExtra("SelectedParameter", "Free Speed");
                intent.PutExtra(Constants.KEY_CURRENT_CONFIGURATION_STRATEGY, Constants.KEY_ANGLE);
                float speed = QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200 ?
                    QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].FreeSpeedInFloat :
                    QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].FreeSpeedInRPM;
                intent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, speed);
            }
            else { }

            return intent;
        }

        /// <summary>
        /// Peak torque arrives in N·m and is converted to the selected unit for display. The limit
        /// checks compare the raw values read from the tool.
        /// </summary>
        private void UpdateEORUI(EORModel eorData)
        {
            Util.TorqueUnits torqueUnit = Util.TorqueDispUnits(Utility.GetSelectedTorqueUnits());
            // The gang-count bar is hidden first and shown again below only when a total is set.
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;
            // The peak angle is shown as the raw number, with no unit.
            TxtEORAngleLimit.Text = (eorData.EOR_Peak_Angle).ToString();
            float torque = Util.UpdateTorqueParams(eorData.EOR_Peak_Torque, Util.TorqueUnits.Nm, torqueUnit);
            // Rounded to 2 places, so a converted torque of 12.3456 shows as 12.35 followed by the
            // unit label.
            TxtEORTorqueLimit.Text = Math.Round(torque, 2) + " " + Util.UpdateUnit(torqueUnit.ToString());
            // Combined cases are checked first, so both indicators are set. Angle counts as high
            // at or above its limit, and torque counts as high only above its limit.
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
                // At most one limit is out of range here, so each value is judged on its own.
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }

            // The overall pass or fail comes from the fault codes, separately from the limit
            // colouring above.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }

            // The gang count is shown only when a total is configured, so the progress bar never
            // gets a maximum of 0.
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                // For example, a count of 3 of 5 sets the bar maximum to 5 and its progress to 3,
                // and the text reads 3/5.
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count + "/" + eorData.CL_Total_GangCount;
            }
            else
            {
                TxtGangCount.Text = string.Empty;
            }
            // Usage counters are refreshed 80 ms after each result is shown.
            handler.PostDelayed(() =>
            {
                if (controller != null)
                {
                    controller.ToolUsageData();
                }
            }, 80);
        }

        private void SuccessCycle()
        {
            // Sets the success icon and background. FailedCycle sets the failure pair, so
            // whichever runs decides the status look.
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.EORSuccessIcon);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.greenradius);
        }

        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.redradius);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.EORFailureIcon);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        public void UpdateProgress(int currentGangCount, int totalGangCount)
        {
            // Max is set before Progress, so a count above the old maximum is not clamped to it.
            mActivity.RunOnUiThread(new Action(() =>
            {
                EORGangCountProgressbarImage.Max = totalGangCount;
                EORGangCountProgressbarImage.Progress = currentGangCount;
            }));
        }

        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.White);
            // This also sets the status background, but UpdateEORUI sets it again afterwards from
            // the fault codes.
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.greenradius);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }


        private void OnEORCloseIconClick(object sender, System.EventArgs e)
        {
            // Closes the result footer early and brings the normal footer back at once.
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        private void ValidateEORAngleUI(EORModel eorData)
        {
            // With limits 20 and 40, a peak of 40 counts as high and 39 counts as within range.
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

        private void SetEORFailedCycle_AngleLowLimit()
        {
            // The below-low-limit colour is the same one SetEORFailedCycle_TorqueLowLimit uses.
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            // The angle indicator reuses the torque low-limit drawable.
            EORAngleLimitImage.SetImageResource(Resource.Drawable.EORTorqueLowLimit);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            // High-limit failures use a second colour, which the torque high-limit indicator
            // shares.
            EORAngleLimitImage.SetImageResource(Resource.Drawable.EOR_Torque_HighLimit);
            EORAngleLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        private void SetEORFailedCycle_TorqueLowLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.EORTorqueLowLimit);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#F18D05"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        private void ValidateEORTorqueUI(EORModel eorData)
        {
            // Torque is high only when strictly above its limit; with a high limit of 30, a peak
            // of exactly 30 passes.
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

        private void SetEORSuccessCycle_TorqueLimit()
        {
            // Within range: the text turns white and the indicator is hidden.
            TxtEORTorqueLimit.SetTextColor(Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        private void SetEORFailedCycle_TorqueHighLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
            EORTorqueLimitImage.SetImageResource(Resource.Drawable.EOR_Torque_HighLimit);
            EORTorqueLimitImage.SetColorFilter(Color.ParseColor("#E54028"));
            EORTorqueLimitImage.Alpha = 100;
            EORTorqueLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Only the passcode dialog's result is handled here. The pending action is resumed through
        /// ValidateToolPasscode.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(passcode);
            }
        }

        /// <summary>
        /// Closes the progress dialog only for the two voltage result codes.
        /// </summary>
        public void DismissProgress(string msg)
        {
            if (msg.Equals(CommandResultCode.CALCEOVOLT) || msg.Equals(CommandResultCode.VOLTAGE_OUT_OF_RANGE))
            {
                CustomAlertDialog.DismissDialog();
            }
        }

        /// <summary>
        /// Animator callbacks required by the listener interfaces; they do nothing here.
        /// </summary>
        public void OnAnimationCancel(Android.Animation.Animator animation)
        {
        }

        public void OnAnimationEnd(Android.Animation.Animator animation)
        {
        }

        public void OnAnimationRepeat(Android.Animation.Animator animation)
        {
        }

        public void OnAnimationStart(Android.Animation.Animator animation)
        {
        }

        public void OnAnimationUpdate(Android.Animation.ValueAnimator animation)
        {
        }

        /// <summary>
        /// This overload ignores progress values; the gang count uses the int overload.
        /// </summary>
        public void UpdateProgress(float value)
        {
        }

        public void UpdateUserMsg(string msg)
        {

        }

        public void UpdateToolResponseMsg(string msg)
        {
            // Tool responses appear in a warning dialog whose OK closes it through the
            // WARNING_MESSAGE case.
            CustomAlertDialog.ShowDialog(mActivity, "Alert", msg,
                                   false, false, true, this, AlertDialogIdentifiers.WARNING_MESSAGE);
        }

        private void Gone()
        {
            // The same visibility changes as at the start of UpdateToolSettingsView, but without
            // the UI-thread wrap, so this must be called on the UI thread.
            txtNonProgrammedConfig.Visibility = ViewStates.Gone;
            RlCommonSettings.Visibility = ViewStates.Visible;
            expListView.Visibility = ViewStates.Visible;
        }
    }
}
