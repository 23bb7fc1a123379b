using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Widget;
using Android.Support.V4.App;
using Android.Views;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using MileLia.BusinessLogic;
using MileLia.Model;
using MileLia.Utilities;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.ViewController.Fragments
{
    /// <summary>
    /// Fragment listing the steps of the virtual tool's configuration. Its shared static state
    /// (steps, selected group, max torque) is read by the adapter and the edit screens.
    /// </summary>
    public class VirtualModeFragment : Android.Support.V4.App.Fragment, MainActivity.IFragmentCommunicator, View.IOnTouchListener, IRadioGroupAlertDialogListener, IAlertDialogListener
    {
        /// <summary>
        /// Holds the extra trailing item that UpdateToolSettingsView removes from the step list.
        /// </summary>
        public static CustomConfigurationData LastPagedata;

        /// <summary>
        /// Zero-based index taken from Config_ID during a rebuild; for example Config_ID 1 gives 0.
        /// </summary>
        private int activeConfiguration;

        /// <summary>
        /// Index of the expanded step. It is static, so it is kept across fragment instances.
        /// </summary>
        public static int groupPosition;

        /// <summary>
        /// Rows behind the list. Item 0 is always a field-by-field copy of the top-level config,
        /// and items 1 onward are ConfigsArray entries held by reference, so group g maps to
        /// ConfigsArray[g - 1]. UpdateToolSettingsView replaces this list with a new one on each
        /// rebuild, and UpdateView swaps only the item at groupPosition.
        /// </summary>
        public static List<CustomConfigurationData> VirtualModeStepsData;

        /// <summary>
        /// Last group expanded by this instance. It starts at 0 for each new fragment, while
        /// groupPosition is static and keeps its value.
        /// </summary>
        int previousGroup;

        /// <summary>
        /// Host activity, set in OnCreateView. InitComp, OnStart and OnResume use it for
        /// RunOnUiThread and all handlers use it to start activities, so it must be assigned before
        /// InitComp runs.
        /// </summary>
        private BaseActivity mActivity;
        private ExpandableListView expListView;

        private LinearLayout mainLayout;

        private RelativeLayout rlModelNumber;
        private RelativeLayout RlCommonSettings;

        private TextView ModelNumberText;

        private LinearLayout FooterLayout;

        /// <summary>
        /// Rebuilt by UpdateToolSettingsView with one title per step; UpdateView adds a title only
        /// when this list is empty.
        /// </summary>
        private List<string> listDataHeader; //header titles

        /// <summary>
        /// Maps group index to its step data, with keys 0 to count - 1 after a rebuild. It is
        /// filled in the same loop as listDataHeader, so entry i pairs with title i.
        /// </summary>
        private Dictionary<int, CustomConfigurationData> listDataChild;

        /// <summary>
        /// Adapter last bound to expListView. Every rebuild and every strategy reset creates a new
        /// one instead of updating this one.
        /// </summary>
        private VirtualModeExpandableListAdapter customAdapter;

        public static List<ToolModelNumber> lstModelNumbers;

        /// <summary>
        /// Max torque of the selected model, stored here when the list is built.
        /// </summary>
        public static float VirtualToolMaxTorque;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this flag the options menu callbacks below are not called for this fragment.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState); //// creates the view
            View view = inflater.Inflate(Resource.Layout.VirtualModeFragment, null);
            // The cast throws InvalidCastException if the host is any activity other than
            // MainActivity; OnAttach makes the same assumption.
            mActivity = (MainActivity) Activity;

            // OnTouch returns false, so touches on the root view are not consumed and the view's
            // normal touch handling still runs.
            view.SetOnTouchListener(this);

            // InitComp calls RunOnUiThread on mActivity, so the activity has to be assigned on the
            // line above first.
            InitComp(view);
            return view;
        }

        public override void OnStart()
        {
            base.OnStart();

            // The refresh is posted through RunOnUiThread because it changes views; when the
            // caller is already on the UI thread Android runs it at once.
            mActivity.RunOnUiThread(() =>
            {
                // All tasks that require changes to the User Interface...
                if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    // The model chosen in ModelNumberActivity is shown once the user returns from
                    // that screen.
                    if (!string.IsNullOrEmpty(ModelNumberActivity.SelectedModelNumber)) ModelNumberText.Text = ModelNumberActivity.SelectedModelNumber;

                    // OnResume follows OnStart and rebuilds again, so the list is built twice each
                    // time the screen comes back to the front.
                    UpdateToolSettingsView();
                }

                // The bottom bar shows the selected model number whether or not a virtual
                // configuration exists, even when no model has been chosen yet.
                mActivity.SetBottomBarNotifications(ModelNumberActivity.SelectedModelNumber);
            });
        }

        private void OpenModelNumberActivity(object sender, EventArgs e)
        {
            // Started without a result callback; the chosen model is read back from
            // ModelNumberActivity.SelectedModelNumber in OnStart.
            Intent intent = new Intent(mActivity, typeof(ModelNumberActivity));
            StartActivity(intent);
        }

        /// <summary>
        ///     All components initialization takes here.
        /// </summary>
        public void InitComp(View view)
        {
            view.FindViewById<TextView>(Resource.Id.model_number_title).Visibility = ViewStates.Visible;
            rlModelNumber = view.FindViewById<RelativeLayout>(Resource.Id.rl_model_number);
            rlModelNumber.Visibility = ViewStates.Visible;
            mainLayout = view.FindViewById<LinearLayout>(Resource.Id.lytMain);
            expListView = view.FindViewById<ExpandableListView>(Resource.Id.expandableListView);
            RlCommonSettings = view.FindViewById<RelativeLayout>(Resource.Id.rl_CommonDetails);
            FooterLayout = view.FindViewById<LinearLayout>(Resource.Id.EditToolTippingLayout);
            ModelNumberText = view.FindViewById<TextView>(Resource.Id.Modelnumber);
            // Click handlers are attached once per created view: the model row opens
            // ModelNumberActivity and the common settings row opens
            // VirtualModeCommonSettingActivity.
            rlModelNumber.Click += OpenModelNumberActivity;
            RlCommonSettings.Click += OpenCommonSettingActivity;
            // The list is built only once a virtual configuration exists. Without one the step
            // list stays unbound.
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                // FnGetListData leaves listDataHeader as a new empty list; the rebuild on the next
                // line then creates new header and child collections when there are steps.
                FnGetListData();
                // OnCreateView runs on the UI thread, so this rebuild runs at once, before
                // InitComp returns.
                mActivity.RunOnUiThread(() => { UpdateToolSettingsView(); });
                // Subscriptions made with += add up. UpdateToolSettingsView also calls
                // FnClickEvents, so every rebuild adds another set of handlers to the same list
                // view; the expand handler reaches the same state however many copies of it run.
                FnClickEvents();
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        private void OpenCommonSettingActivity(object sender, EventArgs e)
        {
            // Opened without a result, like the model screen; any change it makes to
            // VirtualModeUpdateConfig shows after the rebuild in OnResume.
            Intent intent = new Intent(mActivity, typeof(VirtualModeCommonSettingActivity));
            StartActivity(intent);
        }

        private void FnGetListData()
        {
            try
            {
                // A fresh empty list. With no steps it stays empty, and UpdateView then adds a
                // single title for the expanded group.
                listDataHeader = new List<string>();
                foreach (var configValue in QxToolManager.GetInstance().configsData)
                {
                    if (configValue.Value != null)
                    {
                        var stepCount = configValue.Value.Cur_Num_Steps;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception closes an open alert dialog and is otherwise dropped; its message
                // is not shown to the user.
                CustomAlertDialog.DismissDialog();
                string message = ex.Message;
            }
        }

        private void FnClickEvents()
        {
            expListView.ChildClick += delegate(object sender, ExpandableListView.ChildClickEventArgs e)
            {
            };

            expListView.GroupExpand += delegate(object sender, ExpandableListView.GroupExpandEventArgs e)
            {
                // Remember the expanded group for the edit screens and for restoring it after a
                // rebuild. Any other open group is collapsed so only one step is expanded at a
                // time.
                groupPosition = e.GroupPosition;
                // Expanding the group that is already recorded does not collapse it. CollapseGroup
                // on a group that is already closed has no effect, which covers the first expand
                // when previousGroup is still 0.
                if (e.GroupPosition != previousGroup)
                {
                    expListView.CollapseGroup(previousGroup);
                }

                // Recorded after the collapse, so the next expand of a different group closes this
                // one.
                previousGroup = e.GroupPosition;
            };

            expListView.GroupCollapse += delegate(object sender, ExpandableListView.GroupCollapseEventArgs e)
            {
            };
        }

        /// <summary>
        /// Rebuilds the step list from AppSettingsFragment.VirtualModeUpdateConfig. It reads
        /// ModelNumberActivity.ToolMaxTorque, sets the static VirtualToolMaxTorque,
        /// VirtualModeStepsData and LastPagedata, changes the selected strategy as a side effect,
        /// binds a new adapter and expands groupPosition again. It touches views directly after the
        /// first block, so it has to run on the UI thread. Any exception is swallowed, leaving the
        /// list in whatever state it had reached.
        /// </summary>
        private void UpdateToolSettingsView()
        {
            try
            {
                // Both views are made visible on every call, even when the step count is zero and
                // nothing below is rebuilt.
                mActivity.RunOnUiThread(() =>
                {
                    RlCommonSettings.Visibility = ViewStates.Visible;
                    expListView.Visibility = ViewStates.Visible;
                });

                // With zero steps, or without a config, the previous adapter, headers and step
                // list stay as they were; only visibility and click handlers are touched.
                if (AppSettingsFragment.VirtualModeUpdateConfig != null &&
                    AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps > 0)
                {
                    var count = 0;
                    // count is the number of step rows to build. With no ConfigsArray it is 1, the
                    // header step only; otherwise it is the array size. Example: an array of 3
                    // entries gives rows Step1..Step3.
                    if (AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray == null)
                        count = 1;
                    else
                        count = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Count;

                    // New collections each time, so an adapter bound earlier keeps the old ones.
                    // The static VirtualModeStepsData reference is replaced as well, so code
                    // holding the previous list sees old data.
                    listDataHeader = new List<string>();
                    listDataChild = new Dictionary<int, CustomConfigurationData>();
                    VirtualModeStepsData = new List<CustomConfigurationData>();
                    activeConfiguration = AppSettingsFragment.VirtualModeUpdateConfig.Config_ID - 1;

                    // Item 0 is a new object filled field by field, so editing it does not change
                    // VirtualModeUpdateConfig. Fields not copied below, such as DisplayUnit, keep
                    // their default values in this copy.
                    var customConfigurationData = new CustomConfigurationData();
                    customConfigurationData.Acceleration = AppSettingsFragment.VirtualModeUpdateConfig.Acceleration;
                    customConfigurationData.AngleLowLimit = AppSettingsFragment.VirtualModeUpdateConfig.AngleLowLimit;
                    customConfigurationData.Angle_High_Limit = AppSettingsFragment.VirtualModeUpdateConfig.Angle_High_Limit;
                    customConfigurationData.Control_Flags = AppSettingsFragment.VirtualModeUpdateConfig.Control_Flags;

                    // Tools with a max torque of 200 or more keep their speeds as float values;
                    // smaller tools keep them as whole RPM. The same threshold decides which speed
                    // fields are copied and which are edited elsewhere in this class.
                    if (ModelNumberActivity.ToolMaxTorque >= 200)
                    {
                        // Set in both branches, so after a rebuild with steps it always equals
                        // ModelNumberActivity.ToolMaxTorque.
                        VirtualToolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                        // Only one speed pair is copied and the other stays at its default in item
                        // 0. Example: a max torque of 250 copies the float fields, while 150
                        // copies FreeSpeedInRPM and ShiftDownSpeedInRPM.
                        customConfigurationData.FreeSpeedInFloat = AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInFloat;
                        customConfigurationData.ShiftDownSpeedInFloat = AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInFloat;
                    }
                    else
                    {
                        VirtualToolMaxTorque = ModelNumberActivity.ToolMaxTorque;
                        customConfigurationData.FreeSpeedInRPM = AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInRPM;
                        customConfigurationData.ShiftDownSpeedInRPM = AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInRPM;
                    }

                    customConfigurationData.MotorSpeed = AppSettingsFragment.VirtualModeUpdateConfig.MotorSpeed;
                    customConfigurationData.ShiftdownPoint = AppSettingsFragment.VirtualModeUpdateConfig.ShiftdownPoint;
                    customConfigurationData.ShiftdownType = AppSettingsFragment.VirtualModeUpdateConfig.ShiftdownType;
                    customConfigurationData.Step_Id = AppSettingsFragment.VirtualModeUpdateConfig.Step_Id;
                    // Step_Timeout is stored converted through Util.GetSeconds, so the edit
                    // screens receive seconds rather than the raw stored value.
                    customConfigurationData.Step_Timeout = Util.GetSeconds(AppSettingsFragment.VirtualModeUpdateConfig.Step_Timeout);
                    customConfigurationData.Strategy = AppSettingsFragment.VirtualModeUpdateConfig.Strategy;
                    customConfigurationData.Target = AppSettingsFragment.VirtualModeUpdateConfig.Target;
                    customConfigurationData.Threshold = AppSettingsFragment.VirtualModeUpdateConfig.Threshold;
                    customConfigurationData.Torque_High_Limit = AppSettingsFragment.VirtualModeUpdateConfig.Torque_High_Limit;
                    customConfigurationData.Torque_Low_Limit = AppSettingsFragment.VirtualModeUpdateConfig.Torque_Low_Limit;
                    customConfigurationData.Config_ID = AppSettingsFragment.VirtualModeUpdateConfig.Config_ID;
                    customConfigurationData.Cur_Step = AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step;
                    customConfigurationData.Cur_Num_Steps = AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps;
                    customConfigurationData.Direction = AppSettingsFragment.VirtualModeUpdateConfig.Direction;

                    // Added first, so group 0 always shows the top-level settings.
                    VirtualModeStepsData.Add(customConfigurationData);

                    if (AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray != null)
                        foreach (var customconfigdata in AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray)
                            if (AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Count > 1)
                            {
                                // Runs for every entry, so after the loop the selected strategy is
                                // that of the last ConfigsArray entry, which the trim below moves
                                // into LastPagedata. An array of exactly one entry adds nothing in
                                // this loop.
                                Utility.UpdateSelectedStrategy(customconfigdata.Strategy);
                                // Entries are added by reference, so edits made through these rows
                                // change ConfigsArray itself. Example with three entries a, b and
                                // c: the list becomes top, a, b, c with count 3, then c is moved
                                // out and the rows are top, a, b.
                                VirtualModeStepsData.Add(customconfigdata);
                            }

                    // When ConfigsArray holds more than one entry, the list ends up with one item
                    // more than count. The last item is moved into LastPagedata, so only count
                    // steps are bound to the list.
                    if (VirtualModeStepsData.Count > count)
                    {
                        // Set only when a trim happens; otherwise, for example with a single-entry
                        // or null ConfigsArray, LastPagedata keeps whatever value it held before.
                        LastPagedata = VirtualModeStepsData[VirtualModeStepsData.Count - 1];
                        VirtualModeStepsData.RemoveAt(VirtualModeStepsData.Count - 1);
                    }

                    for (var i = 0; i < count; i++)
                    {
                        // The step number is appended directly to the resource text with no
                        // separator added here; for i = 1 the title is the resource text followed
                        // by 2.
                        listDataHeader.Add(Resources.GetString(Resource.String.Step) + (i + 1));
                        // This indexes VirtualModeStepsData up to count - 1. If ConfigsArray has
                        // exactly one entry, count is 1 and only the header item is present, so
                        // index 0 is read.
                        listDataChild.Add(i, VirtualModeStepsData[i]);
                        // The adapter is rebuilt on each pass, and only the last one, which holds
                        // every header and child, is set on the list.
                        customAdapter = new VirtualModeExpandableListAdapter(mActivity, this, listDataHeader, listDataChild, expListView);
                    }

                    // Setting a new adapter drops the list's expansion state, which is why
                    // groupPosition is expanded again below.
                    expListView.SetAdapter(customAdapter);

                    // groupPosition is static and outlives this fragment instance. It must be
                    // below the new group count, or ExpandGroup/SetSelection fall outside the
                    // list.
                    if (groupPosition >= count) groupPosition = count - 1;
                    // An empty but non-null ConfigsArray gives count 0, so the clamp above sets
                    // groupPosition to -1 before these calls.
                    expListView.ExpandGroup(groupPosition);
                    expListView.SetSelection(groupPosition);
                }

                // Called even when there are no steps, adding another set of list handlers on each
                // call.
                FnClickEvents();
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Clearing first removes items already placed in the menu by the activity or other
            // fragments, so only the virtual_mode_menu items remain.
            menu.Clear();

            inflater.Inflate(Resource.Menu.virtual_mode_menu, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            // Both items must be found; if either is missing, neither is changed.
            var item = menu.FindItem(Resource.Id.action_virtual_share_config);

            var item1 = menu.FindItem(Resource.Id.action_offline_EOR);
            // In virtual mode the share item is retitled and the end-of-run item is hidden.
            if (item != null && item1 != null)
                if (AppSettingsFragment.IsVirtualMode)
                {
                    // The title is a fixed English string, not a string resource. Outside virtual
                    // mode both items keep the title and visibility from the menu resource.
                    var contentList = new SpannableString("Share Configuration");
                    item.SetTitle(contentList);
                    item1.SetVisible(false);
                }

            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent intent = null;
            // Each known item starts its activity and returns true to mark the selection handled;
            // unknown items return false so other handlers may take them.
            switch (item.ItemId)
            {
                case Resource.Id.action_virtual_tool:
                    intent = new Intent(mActivity, typeof(ToolInfoActivity));
                    StartActivity(intent);
                    return true;
                case Resource.Id.action_save_offline_config:
                    intent = new Intent(mActivity, typeof(SaveOfflineConfiguration));
                    StartActivity(intent);
                    return true;
                case Resource.Id.action_load_offline_config:
                    intent = new Intent(mActivity, typeof(LoadOfflineConfigurationActivity));
                    StartActivity(intent);
                    return true;
                case Resource.Id.action_offline_EOR:
                    intent = new Intent(mActivity, typeof(EndOfRunActivity));
                    StartActivity(intent);
                    return true;
                case Resource.Id.action_optimize_tool_Settings:
                    // Editing the step count is allowed only offline in virtual mode and with at
                    // least one step. Otherwise the user gets a notice.
                    if (!QxController.IsConnected && AppSettingsFragment.IsVirtualMode)
                        if (AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps > 0)
                        {
                            intent = new Intent(mActivity, typeof(VirtualModeModifyStepsActivity));
                            StartActivity(intent);
                        }
                        else
                        {
                            mActivity.SetBottomBarNotifications(Resources.GetString(Resource.String.valid_input_num_of_steps));
                        }

                    // True is returned even when neither branch above acts, for example while a
                    // tool is connected, so the selection is consumed with no visible effect.
                    return true;
                case Resource.Id.action_virtual_share_config:
                    intent = new Intent(mActivity, typeof(VirtualModeShareConfigurationActivity));
                    StartActivity(intent);
                    return true;
                default:
                    return false;
            }
        }

        public Intent GetIntentForTargetTorque(string targetTorqueValue)
        {
            Intent intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            // The first branch applies while QxToolManager holds a temporary config that passes
            // its strategy check; the second branch is identical and serves the saved virtual
            // config. The same two-branch test opens the other GetIntentFor methods.
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Torque Target");
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle Target");
                }

                // Angle values arrive with a trailing degree sign, which is trimmed before
                // parsing. Example: "45°" becomes 45. Torque text is parsed as it is.
                if (targetTorqueValue.Contains(Resources.GetString(Resource.String.degree)))
                {
                    // TrimEnd removes only trailing degree characters. The test above uses the
                    // degree string resource, while this trims the literal character.
                    char[] charsToTrim = {'°'};
                    string tempVal = targetTorqueValue.TrimEnd(charsToTrim);
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(tempVal));
                }
                else
                {
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetTorqueValue));
                }

                // The torque unit extra is sent for both strategies, angle included.
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Torque Target");
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle Target");
                }

                if (targetTorqueValue.Contains(Resources.GetString(Resource.String.degree)))
                {
                    char[] charsToTrim = {'°'};
                    string tempVal = targetTorqueValue.TrimEnd(charsToTrim);
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(tempVal));
                }
                else
                {
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetTorqueValue));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }

            return intent;
        }

        /// <summary>
        /// Returns the display text for the selected torque unit, built by
        /// UpdateSelectedTorqueUnitResourceString from the stored unit.
        /// </summary>
        public string GetCurrentTorqueUnit()
        {
            var unit = Utility.GetSelectedTorqueUnits();
            Util.TorqueDispUnits(unit);
            return Utility.UpdateSelectedTorqueUnitResourceString(mActivity, unit);
        }

        public Intent GetIntentForShiftDownPoint(string txtShiftDownPoint)
        {
            var intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // The text is "value unit", so only the part before the first space is parsed.
                // Example: "12.5 Nm" gives 12.5.
                var shiftDowntorquePointString = txtShiftDownPoint.Split(' ');
                intent.PutExtra(Constants.KEY_SHIFT_DOWN_POINT_VALUE, Convert.ToDouble(shiftDowntorquePointString[0]));
                intent.PutExtra("SelectedParameter", "Shift Down Point");
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                var shiftDowntorquePointString = txtShiftDownPoint.Split(' ');
                intent.PutExtra(Constants.KEY_SHIFT_DOWN_POINT_VALUE, Convert.ToDouble(shiftDowntorquePointString[0]));
                intent.PutExtra("SelectedParameter", "Shift Down Point");
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }

            return intent;
        }

        /// <summary>
        /// Sends the number before the first space as the counting-angle threshold, for example
        /// "3.5 Nm" gives 3.5, together with the selected torque unit. Neither branch reads a
        /// config value; the branches only decide whether any extras are added.
        /// </summary>
        public Intent GetIntentForTorqueThreshold(string torqueThresholdVal)
        {
            var intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                var torqueThreshold = torqueThresholdVal.Split(' ');
                intent.PutExtra("SelectedParameter", "Torque Threshold for Counting Angle");
                intent.PutExtra(Constants.KEY_THRESHOLD_COUNTING_ANGLE_VALUE, Convert.ToDouble(torqueThreshold[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                var torqueThreshold = torqueThresholdVal.Split(' ');
                intent.PutExtra("SelectedParameter", "Torque Threshold for Counting Angle");
                intent.PutExtra(Constants.KEY_THRESHOLD_COUNTING_ANGLE_VALUE, Convert.ToDouble(torqueThreshold[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }

            return intent;
        }

        /// <summary>
        /// Sends SelectedParameter and a whole-number timeout. The fallback parses the text before
        /// the first space with Convert.ToInt32, so "15 s" gives 15 while "1.5 s" throws
        /// FormatException.
        /// </summary>
        public Intent GetIntentForStepTimeOut(string StepTimeout)
        {
            var intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Step TimeOut");
                // When a temporary config is being edited, its stored timeout is sent in seconds
                // instead of the displayed text.
                var stepTimeOut = Util.GetSeconds(QxToolManager.GetInstance().TempUpdateConfig.Step_Timeout);
                intent.PutExtra(Constants.KEY_STEP_TIMEOUT_VALUE, stepTimeOut);
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                intent.PutExtra("SelectedParameter", "Step TimeOut");
                var stepTimeOut = StepTimeout.Split(' ');
                intent.PutExtra(Constants.KEY_STEP_TIMEOUT_VALUE, Convert.ToInt32(stepTimeOut[0]));
            }

            return intent;
        }

        /// <summary>
        /// With a temporary config, the stored Acceleration of
        /// AppSettingsFragment.VirtualModetempUpdateConfig is sent and the text is not used.
        /// Otherwise the integer before the first space is parsed, so text starting with "250 "
        /// gives 250 and a decimal value throws FormatException.
        /// </summary>
        public Intent GetIntentForAcceleration(string Acceleration)
        {
            var intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                var AccTorque = Acceleration.Split(' ');
                intent.PutExtra("SelectedParameter", "Acceleration");
                intent.PutExtra(Constants.KEY_ACCELERATION_VALUE, AppSettingsFragment.VirtualModetempUpdateConfig.Acceleration);
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                var AccTorque = Acceleration.Split(' ');
                intent.PutExtra("SelectedParameter", "Acceleration");
                intent.PutExtra(Constants.KEY_ACCELERATION_VALUE, Convert.ToInt32(AccTorque[0]));
            }

            return intent;
        }

        /// <summary>
        /// Both branches send the free speed parsed from the text as a double, for example "812
        /// rpm" gives 812.0, whatever the tool's torque class; no unit extra is added.
        /// </summary>
        public Intent GetIntentForFreeSpeed(string FreedSpeedValue)
        {
            var intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Free Speed");
                var freeSpeed = FreedSpeedValue.Split(' ');

                var FreeSpeedRPM = AppSettingsFragment.VirtualModetempUpdateConfig.FreeSpeedInRPM;
                intent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, Convert.ToDouble(freeSpeed[0]));
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                intent.PutExtra("SelectedParameter", "Free Speed");
                var freeSpeed = FreedSpeedValue.Split(' ');

                var FreeSpeedRPM = AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInRPM;
                intent.PutExtra(Constants.KEY_FREE_SPEED_VALUE, Convert.ToDouble(freeSpeed[0]));
            }

            return intent;
        }

        /// <summary>
        /// Two texts are passed: the target text only decides whether an angle value is sent, and
        /// the limit text is the one parsed. Under the torque strategy the number before the first
        /// space of the limit text is sent, for example "8 Nm" gives 8. The unit extra is added
        /// under both strategies.
        /// </summary>
        public Intent GetIntentForLowLimit(string txttargetTorque, string torqueLowLimitSelected)
        {
            var intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    var torqueLowLimit = torqueLowLimitSelected.Split(' ');
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(torqueLowLimit[0]));
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");

                    // The degree check is made on the target text, but the low-limit text is the
                    // one trimmed and parsed. If the target has no degree sign, no value is put.
                    if (txttargetTorque.Contains(Resources.GetString(Resource.String.degree)))
                    {
                        char[] charsToTrim = {'°'};
                        var tempVal = torqueLowLimitSelected.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(tempVal));
                    }
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    var torqueLowLimit = torqueLowLimitSelected.Split(' ');
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(torqueLowLimit[0]));
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");

                    if (txttargetTorque.Contains(Resources.GetString(Resource.String.degree)))
                    {
                        char[] charsToTrim = {'°'};
                        var tempVal = torqueLowLimitSelected.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(tempVal));
                    }
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }

            return intent;
        }

        /// <summary>
        /// Follows GetIntentForLowLimit for the high limit: the same strategy choice, the same
        /// degree test on the target text, and KEY_HIGH_LIMIT_VALUE in place of
        /// KEY_LOW_LIMIT_VALUE.
        /// </summary>
        public Intent GetIntentForHighLimit(string targetTorqueVal, string torqueHighLimitSelected)
        {
            var intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    var torqueHighLimit = torqueHighLimitSelected.Split(' ');
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueHighLimit[0]));
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle High Limit");
                    if (targetTorqueVal.Contains(Resources.GetString(Resource.String.degree)))
                    {
                        char[] charsToTrim = {'°'};
                        var tempVal = torqueHighLimitSelected.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(tempVal));
                    }
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    var torqueHighLimit = torqueHighLimitSelected.Split(' ');
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueHighLimit[0]));
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Angle High Limit");
                    if (targetTorqueVal.Contains(Resources.GetString(Resource.String.degree)))
                    {
                        char[] charsToTrim = {'°'};
                        var tempVal = torqueHighLimitSelected.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(tempVal));
                    }
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }

            return intent;
        }

        /// <summary>
        /// Takes only the limit text, so the degree test is made on that text itself. Under the
        /// torque strategy, angle text without a degree sign sends the parameter name but no value.
        /// </summary>
        public Intent GetIntentForALowLimit(string TxtAngleLowLimitSelected)
        {
            var intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // Under the torque strategy this row is the angle limit. Under the angle strategy
                // it is the torque limit, the opposite of GetIntentForLowLimit.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");

                    if (TxtAngleLowLimitSelected.Contains(Resources.GetString(Resource.String.degree)))
                    {
                        char[] charsToTrim = {'°'};
                        var tempVal = TxtAngleLowLimitSelected.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(tempVal));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    var torqueLowLimit = TxtAngleLowLimitSelected.Split(' ');
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(torqueLowLimit[0]));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle Low Limit");

                    if (TxtAngleLowLimitSelected.Contains(Resources.GetString(Resource.String.degree)))
                    {
                        char[] charsToTrim = {'°'};
                        var tempVal = TxtAngleLowLimitSelected.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(tempVal));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque Low Limit");
                    var torqueLowLimit = TxtAngleLowLimitSelected.Split(' ');
                    intent.PutExtra(Constants.KEY_LOW_LIMIT_VALUE, Convert.ToDouble(torqueLowLimit[0]));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }

            return intent;
        }

        /// <summary>
        /// Counterpart of GetIntentForALowLimit for the high limit, writing KEY_HIGH_LIMIT_VALUE;
        /// the angle value is sent only when the text itself carries a degree sign, for example
        /// "90°" gives 90.
        /// </summary>
        public Intent GetIntentForAngleHighLimit(string TxtAngleHighLimitSelected)
        {
            var intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle High Limit");

                    if (TxtAngleHighLimitSelected.Contains(Resources.GetString(Resource.String.degree)))
                    {
                        char[] charsToTrim = {'°'};
                        string tempVal = TxtAngleHighLimitSelected.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(tempVal));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    var torqueHighLimit = TxtAngleHighLimitSelected.Split(' ');
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueHighLimit[0]));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE))
                {
                    intent.PutExtra("SelectedParameter", "Angle High Limit");

                    if (TxtAngleHighLimitSelected.Contains(Resources.GetString(Resource.String.degree)))
                    {
                        char[] charsToTrim = {'°'};
                        var tempVal = TxtAngleHighLimitSelected.TrimEnd(charsToTrim);
                        intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(tempVal));
                    }
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    var torqueHighLimit = TxtAngleHighLimitSelected.Split(' ');
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueHighLimit[0]));
                }

                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }

            return intent;
        }

        /// <summary>
        /// Index 0 is torque and index 1 is angle, the same values DefaultTorqueValues and
        /// DefaultAngleValues pass to Utility.UpdateSelectedStrategy. The choice returns through
        /// OnOk with STRATEGY_SELECTED.
        /// </summary>
        public void TargetStrategySelection()
        {
            // Both user modes offer the same two strategies. The dialog opens at the stored
            // strategy position.
            if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
            {
                var strategyList = new List<string>();
                strategyList.Add(Resources.GetString(Resource.String.Strategy_Torque));
                strategyList.Add(Resources.GetString(Resource.String.Strategy_Angle));
                CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.Strategy),
                    Utility.GetSelectedStrategyPostion(), strategyList, true, true, this,
                    AlertDialogIdentifiers.STRATEGY_SELECTED);
            }
            else
            {
                var strategyList = new List<string>();
                strategyList.Add(Resources.GetString(Resource.String.Strategy_Torque));
                strategyList.Add(Resources.GetString(Resource.String.Strategy_Angle));

                CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.Strategy),
                    Utility.GetSelectedStrategyPostion(), strategyList, true, true, this,
                    AlertDialogIdentifiers.STRATEGY_SELECTED);
            }
        }

        /// <summary>
        /// Three cases, tested in order: a temporary config, then industrial mode with the angle
        /// strategy, then the saved config. The second test needs no config at all, and unlike
        /// TargetStrategySelection its string comparisons are case-sensitive. The speed sent is
        /// read from a config, not parsed; the text is parsed only when the row holds the torque
        /// high limit.
        /// </summary>
        public Intent GetIntentForShiftDownSpeed(string shiftdownSpeed)
        {
            var intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                // In industrial mode with the angle strategy, this row holds the torque high
                // limit, so that editor is opened instead.
                if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL) && Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE))
                {
                    intent.PutExtra("SelectedParameter", "Torque High Limit");
                    var torqueHighLimit = shiftdownSpeed.Split(' ');
                    intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueHighLimit[0]));
                    intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
                }
                else
                {
                    intent.PutExtra("SelectedParameter", "Shift Down Speed");
                    // The speed field that is sent follows the tool's torque class, the same rule
                    // used when the list is built.
                    if (ModelNumberActivity.ToolMaxTorque >= 200)
                        intent.PutExtra(Constants.KEY_SHIFT_DOWN_SPEED_VALUE,
                            AppSettingsFragment.VirtualModetempUpdateConfig.ShiftDownSpeedInFloat);
                    else
                        intent.PutExtra(Constants.KEY_SHIFT_DOWN_SPEED_VALUE,
                            AppSettingsFragment.VirtualModetempUpdateConfig.ShiftDownSpeedInRPM);
                }
            }
            else if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL) &&
                     Utility.GetSelectedStrategy().Equals(Constants.KEY_ANGLE))
            {
                intent.PutExtra("SelectedParameter", "Torque High Limit");
                var torqueHighLimit = shiftdownSpeed.Split(' ');
                intent.PutExtra(Constants.KEY_HIGH_LIMIT_VALUE, Convert.ToDouble(torqueHighLimit[0]));
                intent.PutExtra(Constants.KEY_TARGET_VALUE_UNIT, Utility.GetSelectedTorqueUnits());
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                intent.PutExtra("SelectedParameter", "Shift Down Speed");
                if (ModelNumberActivity.ToolMaxTorque >= 200)
                    intent.PutExtra(Constants.KEY_SHIFT_DOWN_SPEED_VALUE,
                        AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInFloat);
                else
                    intent.PutExtra(Constants.KEY_SHIFT_DOWN_SPEED_VALUE,
                        AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInRPM);
            }

            return intent;
        }

        /// <summary>
        /// Always labelled Angle Target, whatever the selected strategy. The fallback needs a
        /// non-empty ConfigsArray, so with a null or empty array no extras are added, and unlike
        /// GetIntentForTargetTorque no unit extra is sent. Text without a degree sign must be a
        /// bare number, for example "30".
        /// </summary>
        public Intent GetIntentForTargetAngleInTa(string targetAngle)
        {
            var intent = new Intent(mActivity, typeof(VirtualModeEditToolSettingActivity));
            if (QxToolManager.GetInstance().TempUpdateConfig != null && QxToolManager.GetInstance().ValidateUserSelectedStrategy())
            {
                intent.PutExtra("SelectedParameter", "Angle Target");
                if (targetAngle.Contains(Resources.GetString(Resource.String.degree)))
                {
                    char[] charsToTrim = {'°'};
                    var tempVal = targetAngle.TrimEnd(charsToTrim);
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(tempVal));
                }
                else
                {
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetAngle));
                }
            }
            else if (AppSettingsFragment.VirtualModeUpdateConfig != null && AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray != null && AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Count > 0)
            {
                intent.PutExtra("SelectedParameter", "Angle Target");
                if (targetAngle.Contains(Resources.GetString(Resource.String.degree)))
                {
                    char[] charsToTrim = {'°'};
                    var tempVal = targetAngle.TrimEnd(charsToTrim);
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(tempVal));
                }
                else
                {
                    intent.PutExtra(Constants.KEY_TARGET_VALUE, Convert.ToDouble(targetAngle));
                }
            }

            return intent;
        }

        /// <summary>
        /// The list order fixes the mapping used in OnOk: index 0 is Clockwise and index 1 is
        /// Counter_Clockwise.
        /// </summary>
        public void SendDirectionData(string value)
        {
            var list = new List<string>();
            list.Add(Resources.GetString(Resource.String.Clockwise));
            list.Add(Resources.GetString(Resource.String.Counter_Clockwise));

            CustomAlertDialogWithRadioGroup.ShowDialog(mActivity, Resources.GetString(Resource.String.Direction),
                Utility.GetSelectedDirectionPosition(), list, true, true, this,
                AlertDialogIdentifiers.DIRECTION_SELECTED);
        }

        public override void OnAttach(Context context)
        {
            // Registers this instance as MainActivity.fragmentCommunicator, so calls made through
            // that field reach it; the host must be a MainActivity or the cast throws.
            base.OnAttach(context);
            ((MainActivity) context).fragmentCommunicator = this;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Rebuilds the steps on each resume so edits made in child activities show up.
            mActivity.RunOnUiThread(() => { UpdateToolSettingsView(); });
        }

        /// <summary>
        ///     Pass the data fragment from main activity
        /// </summary>
        /// <param name="responseCode"></param>
        public void PassDataToFragment(string responseCode)
        {
            // responseCode is not consulted; the switch depends only on the connection state and
            // the virtual mode flag.
            try
            {
                // When a real tool is connected while virtual mode is on, this screen is replaced
                // by the online tool settings fragment.
                if (QxController.IsConnected && AppSettingsFragment.IsVirtualMode)
                {
                    var count = ((MainActivity) mActivity).mStacks;
                    var tag = Constants.KEY_TOOLSETTINGS_FRAGMENT;
                    // Pushed with the KEY_TOOLSETTINGS_FRAGMENT tag; any exception from the push
                    // is caught and dropped.
                    FragmentHelper.PushFragments(mActivity, tag, new HomeToolSettingsFragment(), false);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        /// <summary>
        ///     Pass the tool version to the fragment (Online - Tool information)
        /// </summary>
        /// <param name="ToolInfo"></param>
        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
        }

        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }

        /// <summary>
        /// Fills customConfigurationData with angle-strategy defaults for the list and, when
        /// VirtualModetempUpdateConfig exists, writes matching defaults into the step it is
        /// editing. Angle becomes the selected strategy as a side effect. Speeds come from the
        /// model data in ModelNumberActivity and use the float or RPM fields by the same 200
        /// threshold. Without VirtualModeUpdateConfig the free speed keeps the library default
        /// ANGLE_STEP_FREE_SPEED.
        /// </summary>
        private void DefaultAngleValues(CustomConfigurationData customConfigurationData)
        {
            float torque = 0;
            float angleTarget = 0;
            float angleStepFreeSpeed = ToolTighteningStrategyDefaults.ANGLE_STEP_FREE_SPEED;
            float angleThreshold = 0;
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                // Default angle target is 25% of the current target. Example: a target of 40 gives
                // 10.
                angleTarget = Util.GetPercentVal(AppSettingsFragment.VirtualModeUpdateConfig.Target, 25);
                // Convert.ToUInt32 throws OverflowException for a negative motor speed.
                var maxMotorSpeed = Convert.ToUInt32(ModelNumberActivity.MotorSpeed);
                // Output speed comes from the model's motor speed, ASC rounded to 4 places and
                // pole count. Tools below 200 round it up to whole RPM.
                if (ModelNumberActivity.ToolMaxTorque >= 200)
                    angleStepFreeSpeed = Util.ToolOutputSpeedInRPM(maxMotorSpeed,
                        Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);
                else
                    angleStepFreeSpeed = (float) Math.Ceiling(Util.ToolOutputSpeedInRPM(
                        maxMotorSpeed, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles));
            }

            var unit = Utility.GetSelectedTorqueUnits();
            var selectedTorqueUnit = Util.TorqueDispUnits(unit);

            Math.Round(Util.UpdateTorqueParams(torque, 0, selectedTorqueUnit), 2);
            Math.Round(Util.UpdateTorqueParams(angleTarget, 0, selectedTorqueUnit), 2);
            Math.Round(Util.UpdateTorqueParams(angleThreshold, 0, selectedTorqueUnit), 2);

            customConfigurationData.Target = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE;
            customConfigurationData.Angle_High_Limit = (uint) ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
            customConfigurationData.AngleLowLimit = (uint) ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
            customConfigurationData.Torque_High_Limit = ModelNumberActivity.ToolMaxTorque;
            customConfigurationData.Torque_Low_Limit = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_LOW_LIMIT;

            customConfigurationData.ShiftdownPoint = 0;
            customConfigurationData.Threshold = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
            // Strategy 1 is angle and 0 is torque. The shared selection is updated so dialogs and
            // later comparisons see the same value.
            customConfigurationData.Strategy = 1;
            Utility.UpdateSelectedStrategy(1);
            Utility.UpdateSelectedStrategyResourceString(mActivity, Utility.GetSelectedStrategy());

            if (ModelNumberActivity.ToolMaxTorque >= 200)
            {
                // Free speed is 100% of the computed output speed and shift-down speed is 20%,
                // rounded up. Example: 600 RPM gives 600 and 120.
                customConfigurationData.FreeSpeedInFloat =
                    (float) Math.Round(Util.GetPercentVal(angleStepFreeSpeed, 100), 2);
                customConfigurationData.ShiftDownSpeedInFloat =
                    (float) Math.Round(Math.Ceiling(Util.GetPercentVal(angleStepFreeSpeed, 20)), 2);
            }
            else
            {
                // Rounding to two places and then the int cast drops the fraction; since
                // angleStepFreeSpeed is already whole in this branch, 813 gives a free speed of
                // 813 and a shift-down speed of ceiling(162.6), which is 163.
                customConfigurationData.FreeSpeedInRPM = (int) Math.Round(Util.GetPercentVal(angleStepFreeSpeed, 100), 2);
                customConfigurationData.ShiftDownSpeedInRPM =
                    (int) Math.Round(Math.Ceiling(Util.GetPercentVal(angleStepFreeSpeed, 20)), 2);
            }

            customConfigurationData.Acceleration = ToolTighteningStrategyDefaults.ANGLE_STEP_ACCELERATION;
            // 15000 is written to Step_Timeout directly here, while UpdateToolSettingsView passes
            // stored values through Util.GetSeconds.
            customConfigurationData.Step_Timeout = 15000.0;
            customConfigurationData.Direction = 1; //clockwise

            if (AppSettingsFragment.VirtualModetempUpdateConfig != null)
            {
                var tempConfig = AppSettingsFragment.VirtualModetempUpdateConfig;
                // With Cur_Step above 1, a null ConfigsArray or a Cur_Step larger than
                // ConfigsArray.Count + 1 throws, and UpdateView catches the exception.
                if (tempConfig.Cur_Step > 1)
                {
                    // Step numbering matches DefaultTorqueValues: step n > 1 is at index n - 2,
                    // and step 1 is the top-level config.
                    var stepConfig = tempConfig.ConfigsArray[tempConfig.Cur_Step - 2];
                    stepConfig.Strategy = 1;
                    // Cur_Step is copied from VirtualModeUpdateConfig, so the stored step keeps
                    // the saved config's step number.
                    stepConfig.Cur_Step = AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step;
                    stepConfig.Target = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE;
                    stepConfig.Angle_High_Limit = (uint) ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                    stepConfig.AngleLowLimit = (uint) ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                    // DisplayUnit stores the selected torque display unit as an int.
                    stepConfig.DisplayUnit = (int) Util.TorqueDispUnits(unit);
                    stepConfig.Step_Timeout = 15000.0;
                    stepConfig.Torque_High_Limit = ModelNumberActivity.ToolMaxTorque;
                    stepConfig.Torque_Low_Limit = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_LOW_LIMIT;
                    stepConfig.ShiftdownPoint = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD__SHIFTDOWN;
                    stepConfig.Threshold = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
                    if (ModelNumberActivity.ToolMaxTorque >= 200)
                    {
                        stepConfig.FreeSpeedInFloat =
                            (float) Math.Round(Util.GetPercentVal(angleStepFreeSpeed, 100), 2);
                        stepConfig.ShiftDownSpeedInFloat =
                            (float) Math.Round(Math.Ceiling(Util.GetPercentVal(angleStepFreeSpeed, 20)), 2);
                    }
                    else
                    {
                        stepConfig.FreeSpeedInRPM = (int) Util.GetPercentVal(angleStepFreeSpeed, 100);
                        stepConfig.ShiftDownSpeedInRPM =
                            (int) Math.Round(Math.Ceiling(Util.GetPercentVal(angleStepFreeSpeed, 20)), 2);
                    }

                    stepConfig.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                    stepConfig.Direction = 1; //clockwise
                }
                else
                {
                    // Step 1 case: the defaults overwrite the temporary config's own top-level
                    // fields.
                    tempConfig.Strategy = 1;
                    tempConfig.Cur_Step = AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step;
                    tempConfig.Target = ToolTighteningStrategyDefaults.ANGLE_STEP_TARGET_ANGLE;
                    tempConfig.Angle_High_Limit = (uint) ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                    tempConfig.AngleLowLimit = (uint) ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                    tempConfig.DisplayUnit = (int) Util.TorqueDispUnits(unit);
                    tempConfig.Step_Timeout = 15000;
                    tempConfig.Torque_High_Limit = ModelNumberActivity.ToolMaxTorque;
                    tempConfig.Torque_Low_Limit = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_LOW_LIMIT;
                    tempConfig.ShiftdownPoint = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD__SHIFTDOWN;
                    tempConfig.Threshold = ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;
                    if (ModelNumberActivity.ToolMaxTorque >= 200)
                    {
                        tempConfig.FreeSpeedInFloat = Util.GetPercentVal(angleStepFreeSpeed, 100);
                        tempConfig.ShiftDownSpeedInFloat =
                            (float) Math.Round(Util.GetPercentVal(angleStepFreeSpeed, 20), 2);
                    }
                    else
                    {
                        // Free speed is truncated by the int cast here while shift-down speed is
                        // rounded up; with a whole-number angleStepFreeSpeed both come out whole.
                        tempConfig.FreeSpeedInRPM = (int) Util.GetPercentVal(angleStepFreeSpeed, 100);
                        tempConfig.ShiftDownSpeedInRPM =
                            (int) Math.Round(Math.Ceiling(Util.GetPercentVal(angleStepFreeSpeed, 20)), 2);
                    }

                    tempConfig.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                    tempConfig.Direction = 1; //clockwise
                }
            }
        }

        /// <summary>
        /// Torque-strategy counterpart of DefaultAngleValues. It needs a non-null
        /// VirtualModeUpdateConfig, whose Target and MotorSpeed are read without a check. A zero
        /// Target switches the list item's limits, threshold and shift-down point to
        /// ToolTighteningStrategyDefaults values, and any other Target uses the fractions of 1
        /// computed below. Torque becomes the selected strategy as a side effect.
        /// </summary>
        private void DefaultTorqueValues(CustomConfigurationData customConfigurationData)
        {
            float targetTorque = 0;
            float torqueHighLimit = 0;
            float torqueLowLimit = 0;
            float torqueShiftdown = 0;
            float torqueThreshold = 0;

            float freeSpeed = 0;

            targetTorque = AppSettingsFragment.VirtualModeUpdateConfig.Target;
            // The percentages are taken of 1, so they give fixed fractions: 1.2, 0.8, 0.25 and 0.5
            // of a unit. This is why Target is also set to 1 below.
            torqueHighLimit = Util.GetPercentVal(1, QxConstants.MAXIMUM_TORQUE_LIMIT);
            torqueLowLimit = Util.GetPercentVal(1, QxConstants.MINIMUM_TORQUE_LIMIT);
            torqueShiftdown = Util.GetPercentVal(1, QxConstants.SHIFTDOWN_POINT_DEFAULT_VALUE);
            torqueThreshold = Util.GetPercentVal(1, QxConstants.THRESHOLD_VALUE);

            // Free speed here starts from the config's own MotorSpeed; Convert.ToUInt32 throws
            // OverflowException if it is negative.
            var maxMotorSpeed = Convert.ToUInt32(AppSettingsFragment.VirtualModeUpdateConfig.MotorSpeed);

            if (ModelNumberActivity.ToolMaxTorque >= 200)
                freeSpeed = Util.ToolOutputSpeedInRPM(maxMotorSpeed,
                    Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);
            else
                freeSpeed = (float) Math.Ceiling(Util.ToolOutputSpeedInRPM(maxMotorSpeed,
                    Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles));

            var unit = Utility.GetSelectedTorqueUnits();

            // Acceleration and the angle limits take fixed library defaults whatever the Target.
            customConfigurationData.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
            customConfigurationData.AngleLowLimit = (uint) ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
            customConfigurationData.Angle_High_Limit = (uint) ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
            // Here the float/RPM choice depends on ToolMaxTorque, as elsewhere.
            if (ModelNumberActivity.ToolMaxTorque >= 200)
            {
                // Float mode keeps two decimals; for example a computed free speed of 812.347
                // gives 812.35.
                var freeSpeedTemp = Math.Round(Util.GetPercentVal(freeSpeed, 100), 2);
                customConfigurationData.FreeSpeedInFloat = (float) freeSpeedTemp;
                // A zero target falls back to the library defaults instead of the scaled
                // fractions.
                customConfigurationData.ShiftdownPoint = targetTorque != 0
                    ? torqueShiftdown
                    : ToolTighteningStrategyDefaults.TORQUE_THRESHOLD__SHIFTDOWN;
                // Shift-down speed is 20% of the unrounded free speed kept to two decimals; for
                // example 812.347 gives 162.47.
                customConfigurationData.ShiftDownSpeedInFloat = (float) Math.Round(Util.GetPercentVal(freeSpeed, 20), 2);
            }
            else
            {
                // In RPM mode speeds are rounded up to whole numbers. Example: a computed free
                // speed of 812.3 gives 813, and 20% of it (162.46) gives 163.
                var freeSpeedRPM = Math.Ceiling(Util.GetPercentVal(freeSpeed, 100));
                customConfigurationData.FreeSpeedInRPM = (int) freeSpeedRPM;
                customConfigurationData.ShiftdownPoint = targetTorque != 0
                    ? torqueShiftdown
                    : ToolTighteningStrategyDefaults.TORQUE_THRESHOLD__SHIFTDOWN;
                customConfigurationData.ShiftDownSpeedInRPM = (int) Math.Round(Math.Ceiling(Util.GetPercentVal(freeSpeed, 20)), 2);
            }

            customConfigurationData.Step_Timeout = 15000.0;
            // Without a target, the counting-angle threshold falls back to the angle-step default
            // constant.
            customConfigurationData.Threshold = targetTorque != 0
                ? torqueThreshold
                : ToolTighteningStrategyDefaults.ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE;

            customConfigurationData.Strategy = 0;
            // Updating the shared selection keeps later GetSelectedStrategy calls, such as those
            // in the GetIntentFor methods, on torque.
            Utility.UpdateSelectedStrategy(0);
            Utility.UpdateSelectedStrategyResourceString(mActivity, Utility.GetSelectedStrategy());

            customConfigurationData.Target = 1;
            customConfigurationData.Torque_High_Limit =
                targetTorque != 0 ? torqueHighLimit : ToolTighteningStrategyDefaults.TORQUE_HIGH_LIMIT;
            customConfigurationData.Torque_Low_Limit =
                targetTorque != 0 ? torqueLowLimit : ToolTighteningStrategyDefaults.TORQUE_LOW_LIMIT;
            customConfigurationData.Direction = 1; //clockwise

            if (AppSettingsFragment.VirtualModetempUpdateConfig != null)
            {
                var tempConfig = AppSettingsFragment.VirtualModetempUpdateConfig;
                // The branch is chosen from VirtualModeUpdateConfig.Cur_Step and the index from
                // tempConfig.Cur_Step; both are the same object in virtual mode.
                if (AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step > 1)
                {
                    // Step 1 lives in the top-level config fields. Step n (n > 1) lives at
                    // ConfigsArray[n - 2], for example Cur_Step 3 maps to index 1.
                    var stepConfig = tempConfig.ConfigsArray[tempConfig.Cur_Step - 2];
                    stepConfig.Strategy = 0;
                    // Cur_Num_Steps and Cur_Step are copied from the saved config, so the stored
                    // step keeps the same step number and total.
                    stepConfig.Cur_Num_Steps = AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps;
                    stepConfig.Cur_Step = AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step;
                    stepConfig.Target = ToolTighteningStrategyDefaults.TARGET_TORQUE_NM;
                    stepConfig.DisplayUnit = (int) Util.TorqueDispUnits(unit);
                    stepConfig.Torque_High_Limit =
                        targetTorque != 0 ? torqueHighLimit : ToolTighteningStrategyDefaults.TORQUE_HIGH_LIMIT;
                    stepConfig.Torque_Low_Limit =
                        targetTorque != 0 ? torqueLowLimit : ToolTighteningStrategyDefaults.TORQUE_LOW_LIMIT;
                    // The stored step always takes the scaled shift-down point and threshold, with
                    // no zero-target fallback.
                    stepConfig.ShiftdownPoint = torqueShiftdown;
                    stepConfig.Threshold = torqueThreshold;
                    stepConfig.Direction = 1;

                    if (ModelNumberActivity.ToolMaxTorque >= 200)
                    {
                        var freeSpeedInFloat = Math.Round(Util.GetPercentVal(freeSpeed, 100), 2);
                        stepConfig.FreeSpeedInFloat = (float) freeSpeedInFloat;
                        var shiftDownSpeedInFloat = Math.Round(Util.GetPercentVal(freeSpeed, 20), 2);
                        stepConfig.ShiftDownSpeedInFloat = (float) shiftDownSpeedInFloat;
                    }
                    else
                    {
                        // Rounded up with Math.Ceiling before the int cast, the same way as the
                        // list item above.
                        var freeSpeedInRPM = Math.Ceiling(Util.GetPercentVal(freeSpeed, 100));
                        stepConfig.FreeSpeedInRPM = (int) freeSpeedInRPM;
                        var shiftDownSpeedInRPM = Math.Ceiling(Util.GetPercentVal(freeSpeed, 20));
                        stepConfig.ShiftDownSpeedInRPM = (int) shiftDownSpeedInRPM;
                    }

                    stepConfig.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                    stepConfig.Step_Timeout = 15000.0;
                    // Convert.ToUInt16 throws OverflowException for a default outside 0 to 65535;
                    // the result is then widened to uint.
                    stepConfig.AngleLowLimit = (uint) Convert.ToUInt16(ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT);
                    stepConfig.Angle_High_Limit = (uint) Convert.ToUInt16(ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT);
                }
                else
                {
                    // Step 1 case: the defaults go into the temporary config's own top-level
                    // fields, including Cur_Num_Steps and Cur_Step.
                    tempConfig.Strategy = 0;
                    tempConfig.Cur_Num_Steps = AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps;
                    tempConfig.Cur_Step = AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step;
                    tempConfig.Target = ToolTighteningStrategyDefaults.TARGET_TORQUE_NM;
                    tempConfig.DisplayUnit = (int) Util.TorqueDispUnits(unit);
                    tempConfig.Torque_High_Limit =
                        targetTorque != 0 ? torqueHighLimit : ToolTighteningStrategyDefaults.TORQUE_HIGH_LIMIT;
                    tempConfig.Torque_Low_Limit =
                        targetTorque != 0 ? torqueLowLimit : ToolTighteningStrategyDefaults.TORQUE_LOW_LIMIT;
                    tempConfig.ShiftdownPoint = torqueShiftdown;
                    tempConfig.Threshold = torqueThreshold;
                    tempConfig.Direction = 1;

                    if (ModelNumberActivity.ToolMaxTorque >= 200)
                    {
                        var freeSpeedInFloat = Math.Round(Util.GetPercentVal(freeSpeed, 100), 2);
                        tempConfig.FreeSpeedInFloat = (float) freeSpeedInFloat;
                        var shiftDownSpeedInFloat = Math.Round(Util.GetPercentVal(freeSpeed, 20), 2);
                        tempConfig.ShiftDownSpeedInFloat = (float) shiftDownSpeedInFloat;
                    }
                    else
                    {
                        var freeSpeedInRPM = Math.Ceiling(Util.GetPercentVal(freeSpeed, 100));
                        tempConfig.FreeSpeedInRPM = (int) freeSpeedInRPM;
                        var shiftDownSpeedInRPM = Math.Ceiling(Util.GetPercentVal(freeSpeed, 20));
                        tempConfig.ShiftDownSpeedInRPM = (int) shiftDownSpeedInRPM;
                    }

                    tempConfig.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                    tempConfig.Step_Timeout = 15000;
                    tempConfig.AngleLowLimit = (uint) Convert.ToUInt16(ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT);
                    tempConfig.Angle_High_Limit = (uint) Convert.ToUInt16(ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT);
                }
            }
        }

        /// <summary>
        /// Resets the expanded step to defaults for the newly selected strategy: the item at
        /// groupPosition is replaced in VirtualModeStepsData and in listDataChild, a new adapter is
        /// bound and that group is expanded again. groupPosition must be inside
        /// VirtualModeStepsData; otherwise RemoveAt throws, the catch closes any open dialog, the
        /// list view stays as it was, and the defaults already written to the temporary config
        /// remain.
        /// </summary>
        private void UpdateView()
        {
            try
            {
                var customDetails = new CustomConfigurationData();
                // Case-insensitive test; any strategy other than torque, including angle, takes
                // the angle branch.
                if (Utility.GetSelectedStrategy().Equals(Constants.KEY_TORQUE, StringComparison.OrdinalIgnoreCase))
                {
                    // The defaults are built before the swap, so their effects on the selected
                    // strategy and the temporary config happen even if the swap below fails.
                    DefaultTorqueValues(customDetails);
                    // The step at groupPosition is swapped for a freshly defaulted one in place,
                    // so the positions of the other steps stay the same.
                    VirtualModeStepsData.RemoveAt(groupPosition);
                    VirtualModeStepsData.Insert(groupPosition, customDetails);
                    // Only an empty header list gets a title here. Otherwise the existing titles
                    // are kept, since the step count does not change.
                    if (listDataHeader.Count == 0) listDataHeader.Add(Resources.GetString(Resource.String.Step) + (groupPosition + 1));

                    if (listDataChild.ContainsKey(groupPosition))
                    {
                        // Dictionary.Add throws on a duplicate key, so any old entry for this
                        // group is removed first.
                        listDataChild.Remove(groupPosition);
                    }
                    // The child entry refers to the same object just inserted, so
                    // VirtualModeStepsData and the adapter share it.
                    listDataChild.Add(groupPosition, VirtualModeStepsData[groupPosition]);

                    listDataChild.OrderBy(e => e.Key);

                    // A new adapter is bound instead of refreshing the old one; this resets the
                    // expansion state, hence the ExpandGroup call.
                    customAdapter = new VirtualModeExpandableListAdapter(mActivity, this, listDataHeader, listDataChild, expListView);
                    expListView.SetAdapter(customAdapter);
                    expListView.ExpandGroup(groupPosition);
                }
                else
                {
                    // Same in-place swap as the torque branch, using angle defaults.
                    DefaultAngleValues(customDetails);
                    VirtualModeStepsData.RemoveAt(groupPosition);
                    VirtualModeStepsData.Insert(groupPosition, customDetails);
                    if (listDataHeader.Count == 0)
                        listDataHeader.Add(Resources.GetString(Resource.String.Step) + (groupPosition + 1));

                    if (listDataChild.ContainsKey(groupPosition))
                    {
                        listDataChild.Remove(groupPosition);
                    }
                    listDataChild.Add(groupPosition, VirtualModeStepsData[groupPosition]);

                    listDataChild.OrderBy(e => e.Key);

                    customAdapter = new VirtualModeExpandableListAdapter(mActivity, this, listDataHeader, listDataChild, expListView);
                    expListView.SetAdapter(customAdapter);

                    long position = expListView.GetExpandableListPosition(groupPosition);
                    expListView.ExpandGroup(groupPosition);
                }
            }
            catch (Exception ex)
            {
                // Any failure closes an open alert dialog; the exception is otherwise dropped.
                CustomAlertDialog.DismissDialog();
                string message = ex.Message;
            }
        }

        /// <summary>
        ///     update group data
        /// </summary>
        public void UpdateGroupData()
        {
            // When the chosen strategy is the one the expanded step already has, a plain rebuild
            // from VirtualModeUpdateConfig is enough; a different strategy resets the step to
            // defaults through UpdateView. Exceptions, such as a groupPosition past the end of
            // ConfigsArray, are swallowed.
            try
            {
                // Group 0 is the top-level config and group g > 0 is ConfigsArray[g - 1]. The
                // strategy of that step is compared with the newly chosen one.
                if (groupPosition > 0)
                {
                    var selectedStrategy = Utility.GetSelectedStrategy();
                    if (Utility.GetSelectedStrategy() ==
                        Util.CurrentToolStrategy(
                            AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[groupPosition - 1].Strategy))
                        UpdateToolSettingsView();
                    else
                        UpdateView();
                }
                else
                {
                    if (Utility.GetSelectedStrategy() ==
                        Util.CurrentToolStrategy(AppSettingsFragment.VirtualModeUpdateConfig.Strategy))
                        UpdateToolSettingsView();
                    else
                        UpdateView();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        ///     OnOk
        /// </summary>
        /// <param name="dialogEnum"></param>
        /// <param name="SelectedIndex"></param>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {
            try
            {
                switch (dialogEnum)
                {
                    case AlertDialogIdentifiers.STRATEGY_SELECTED:
                        // The choice is stored before UpdateGroupData, so its comparison and the
                        // default methods it may call see the new strategy.
                        Utility.UpdateSelectedStrategy(SelectedIndex);
                        UpdateGroupData();


                        break;
                    case AlertDialogIdentifiers.DIRECTION_SELECTED:
                        // The shared direction selection is updated even when no virtual config
                        // exists.
                        Utility.UpdateSelectedDirection(SelectedIndex);
                        if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                        {
                            var activeconfig = AppSettingsFragment.VirtualModeUpdateConfig;
                            // The step written is chosen by Cur_Step, not by the expanded
                            // groupPosition: Cur_Step above 1 writes ConfigsArray[Cur_Step - 2],
                            // for example Cur_Step 3 writes index 1, and any other case writes the
                            // top-level Direction.
                            if (activeconfig != null)
                                if (activeconfig.ConfigsArray != null && activeconfig.Cur_Step > 1)
                                {
                                    // The dialog index maps inversely to the stored value.
                                    // Position 0 (Clockwise) stores Direction 1, and position 1
                                    // stores 0.
                                    if (SelectedIndex == 0)
                                        activeconfig.ConfigsArray[activeconfig.Cur_Step - 2].Direction = 1; //clockwise
                                    else
                                        activeconfig.ConfigsArray[activeconfig.Cur_Step - 2].Direction = 0;
                                }
                                else
                                {
                                    if (SelectedIndex == 0)
                                        activeconfig.Direction = 1; //clockwise
                                    else
                                        activeconfig.Direction = 0;
                                }

                            // Assigns back the same object; the change is already made in place.
                            AppSettingsFragment.VirtualModeUpdateConfig = activeconfig;
                            // Rebuilds the list so the new direction shows in its row.
                            UpdateToolSettingsView();
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        /// <summary>
        /// Cancelling leaves the stored strategy and direction as they were, since they are only
        /// updated in OnOk.
        /// </summary>
        public void OnCancel()
        {
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            // Confirming the virtual-mode dialog returns to app settings and restores its toolbar
            // title.
            if (dialogEnum == AlertDialogIdentifiers.VIRTUALMODE)
            {
                var tag = Constants.KEY_APPSETTINS_FRAGMENT;
                FragmentHelper.PushFragmentsOnTop(mActivity, tag, new AppSettingsFragment(), true);
                mActivity.SetToolbarTitle(Resources.GetString(Resource.String.main_tools_menu_configuration));
            }
        }

        public void EORData(EORModel eorInfo)
        {
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            return false;
        }
    }
}
