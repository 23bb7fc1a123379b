/*
 * Lets the user edit virtual-mode tightening steps in a working list shown in a ListView, and
 * writes the edits back only when a save is confirmed. The public step actions (DeleteStep,
 * EditToolSteps, CopyStep, AddStep) take a one-based step number and change tempList, then rebuild
 * the adapter. The options menu and the Back button open confirmation dialogs, and their answers
 * come back through OnOk and OnCancel. A confirmed save copies tempList into
 * VirtualModeFragment.VirtualModeStepsData and
 * AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray, and a confirmed delete-all resets that
 * config to one default step. Both paths then close the screen through ShowProgressDialog.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using MileLia.BusinessLogic;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Constants = MileLia.Droid.Utilities.Constants;


namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Locked to portrait with AdjustPan for the soft keyboard. Because orientation is listed in
    /// ConfigurationChanges, the activity handles that change itself instead of being recreated, so
    /// tempList and isSentToTool are not rebuilt from the fragment on rotation.
    /// </summary>
    [Activity(Label = "VirtualModeModifyStepsActivity", Theme = "@style/AppTheme"
 , WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation,
 ScreenOrientation = ScreenOrientation.Portrait)]

    public class VirtualModeModifyStepsActivity : BaseActivity, CustomDialogs.IAlertDialogListener, CustomDialogs.IAlertModifyDialogListener
    {
        #region VariableDeclaration

        /// <summary>
        /// Taken from Constants.SerialPort in OnStart and may be null when no tool is connected. In
        /// that case no controller is set up.
        /// </summary>
        private UsbSerialPort port;
        /// <summary>
        /// Static, so one controller reference is shared by every instance of this activity.
        /// OnStart sets it again each time a port is present.
        /// </summary>
        static QxController controller;
        /// <summary>
        /// Runs delayed work on the thread that created it (the UI thread, since OnCreate creates
        /// it): the step-limit warning in AddStep and the dismiss-and-finish in ShowProgressDialog.
        /// </summary>
        private Handler handler;
        Android.Views.GestureDetector _detector;
        private ListView StepsDataListView;
        private TextView TxtNoDataFound;
        private VirtualModeModifyStepsAdapter VirtualModeModifyStepsAdapter;
        private int i = 1;
        private List<string> countList = new List<string>();
        /// <summary>
        /// True while tempList matches what was last saved. AddStep, CopyStep and DeleteStep clear
        /// it, and SaveStepsData sets it again. While it is false, Back asks before leaving and
        /// EditToolSteps refuses to open a step.
        /// </summary>
        private bool isSentToTool = true;
        /// <summary>
        /// Working list of steps in display order. Index 0 is step 1, so a one-based stepId n maps
        /// to tempList[n - 1].
        /// </summary>
        private List<CustomConfigurationData> tempList;
        /// <summary>
        /// Holds SAVE_MODIFY_STEPS or DELETE_ALL_STEPS, recording which confirmed action OnOk last
        /// started.
        /// </summary>
        private string param;
        public const string SAVE_MODIFY_STEPS = "SaveSteps";
        public const string DELETE_ALL_STEPS = "DeleteAllSteps";
        #endregion

        /// <summary>
        /// Sets up the toolbar, fills tempList, finds the views in Init and binds the adapter. Init
        /// must run before SetListViewData because the adapter is assigned to StepsDataListView.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            SetToolbar();
            // The title is built as the modify-step text, two spaces, the number 1, " - " and the
            // tool-steps text.
            var title = Resources.GetString(Resource.String.title_modify_step) + "  " + 1 + " - " + Resources.GetString(Resource.String.tool_steps_text);
            SetToolbarTitle(title);
            ShowBackButton();

            // If the fragment holds steps, tempList becomes a copy of that list, so add, copy and
            // delete leave VirtualModeFragment.VirtualModeStepsData unchanged until a save.
            tempList = new List<CustomConfigurationData>(); ;

            if (VirtualModeFragment.VirtualModeStepsData != null && VirtualModeFragment.VirtualModeStepsData.Count > 0)
                tempList = new List<CustomConfigurationData>(VirtualModeFragment.VirtualModeStepsData);

            // Asks Android to rebuild the options menu, which calls OnCreateOptionsMenu again.
            InvalidateOptionsMenu();
            ShowBackButton();
            Init();
            SetListViewData();
        }
        /// <summary>
        /// Returns true for the three handled items and false for any other id, so unhandled items
        /// fall through to the default handling.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {

                // This item does not change tempList. It opens a WARNING_MESSAGE confirmation, and
                // OK on that dialog saves tempList and closes the screen through OnOk.
                case Resource.Id.add_modifysteps:

                    CustomAlertDialog.DismissDialog();
                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.caution_dialog_title), this.Resources.GetString(Resource.String.action_add_step_modify), false, true, true, this, AlertDialogIdentifiers.WARNING_MESSAGE);
                    break;


                // Delete-all is offered only when a virtual-mode config exists, because
                // DeleteAllSteps writes into that object. When it is null, the item does nothing
                // and still reports handled.
                case Resource.Id.action_settings:
                    if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                    {
                        CustomAlertDialog.DismissDialog();
                        CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.caution_dialog_title), this.Resources.GetString(Resource.String.delete_all_modify), false, true, true, this, AlertDialogIdentifiers.DELETEALLSTEPS);
                    }
                    break;

                // With no unsaved edits the screen closes at once and the fragment's groupPosition
                // is reset to 0. Otherwise the BACK_BUTTON_PRESSED prompt lets OK save and Cancel
                // discard.
                case Android.Resource.Id.Home:

                    if (isSentToTool) // is data sent to tool
                    {
                        VirtualModeFragment.groupPosition = 0;
                        Finish();
                    }
                    else
                    {
                        CustomAlertDialog.DismissDialog();
                        ModifyStepsDialog.ShowDialog(this, Resources.GetString(Resource.String.caution_dialog_title), Resources.GetString(Resource.String.back_btn_pressed), false, true, true, this, AlertDialogIdentifiers.BACK_BUTTON_PRESSED);
                    }

                    break;

                default:
                    return false;

            }
            return true;
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Clearing first keeps repeated InvalidateOptionsMenu calls from stacking duplicate
            // items.
            menu.Clear();
            MenuInflater.Inflate(Resource.Menu.options_virtual_modules_steps, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// A fresh adapter is bound over tempList itself, so later NotifyDataSetChanged calls show
        /// changes made to that same list.
        /// </summary>
        void SetListViewData()
        {
            if (tempList != null)
            {
                VirtualModeModifyStepsAdapter = new VirtualModeModifyStepsAdapter(this, tempList);
                StepsDataListView.Adapter = VirtualModeModifyStepsAdapter;
            }
        }
        /// <summary>
        /// Each time the activity becomes visible, it picks up the current port and registers
        /// itself as the controller's listener. Nothing is registered when the port is null.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
            }
        }

        /// <summary>
        /// Assumes SetListViewData has already created the adapter, which holds because OnCreate
        /// always leaves tempList non-null. The list is always made visible here, even when
        /// tempList is empty.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            RunOnUiThread(() => {
                StepsDataListView.Visibility = ViewStates.Visible;
                TxtNoDataFound.Visibility = ViewStates.Gone;
                VirtualModeModifyStepsAdapter.NotifyDataSetChanged();
                StepsDataListView.Invalidate();
              
            });
        }


        /// <summary>
        /// The view ids must exist in the ModifySteps layout. FindViewById returns null otherwise,
        /// and later uses of these fields would fail.
        /// </summary>
        void Init()
        {
            StepsDataListView = FindViewById<ListView>(Resource.Id.lvModifyStepsData);
            TxtNoDataFound = FindViewById<TextView>(Resource.Id.txtNoDataFound);
        }

        #region Virtual Mode Discrete Steps Implementation 

        /// <summary>
        /// Does nothing when no virtual-mode config exists. Otherwise it removes one step but never
        /// the last one, so at least one step always remains.
        /// </summary>
        public void DeleteStep(int stepId)
        {
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                i = 1;
                // With a single step left, a STEPS_DATA alert is shown instead. OK on that alert
                // only dismisses it.
                if (tempList.Count > 1)
                {
                    isSentToTool = false;
                    // stepId is one-based. Deleting step 3 of 5 removes tempList[2], and the old
                    // steps 4 and 5 move to indexes 2 and 3.
                    tempList.RemoveAt(stepId - 1);
                    VirtualModeModifyStepsAdapter = new VirtualModeModifyStepsAdapter(this, tempList);
                    StepsDataListView.Adapter = VirtualModeModifyStepsAdapter;
                }
                else
                {
                    RunOnUiThread(() => {
                        CustomAlertDialog.DismissDialog();
                        CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.alert_title), Resources.GetString(Resource.String.cannotdelete_lastStep), false, false, true, this, AlertDialogIdentifiers.STEPS_DATA);
                    });
                }
            }
        }

        /// <summary>
        /// Opening a step is allowed only after edits are saved. Otherwise a not-sent alert appears
        /// and the screen stays open. Any exception is swallowed, so the screen then simply stays
        /// as it is.
        /// </summary>
        public void EditToolSteps(int stepId)
        {
            try
            {
                if (!isSentToTool)
                {
                    RunOnUiThread(() => {
                        CustomAlertDialog.DismissDialog();
                        CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.caution_dialog_title), Resources.GetString(Resource.String.not_sent_message), false, false, true, this, AlertDialogIdentifiers.STEPS_DATA);
                    });
                }
                else
                {
                    // Converts the one-based step number to a zero-based group position for
                    // VirtualModeFragment before closing. For step 4 the position is 3.
                    VirtualModeFragment.groupPosition = stepId - 1;
                    Finish();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Duplicates one step and places the copy right after it, up to eight steps in total. Does
        /// nothing when no virtual-mode config exists.
        /// </summary>
        public void CopyStep(int stepId)
        {
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                // Eight is the step limit. At exactly eight a warning is shown; a list already
                // above eight is left unchanged with no message.
                if (tempList.Count < 8)
                {
                    isSentToTool = false;
                    double maxTorque = ModelNumberActivity.ToolMaxTorque;
                    CustomConfigurationData config = new CustomConfigurationData();
                    // Each field is copied into a new CustomConfigurationData, so later edits to
                    // the copy do not reach the source step object.
                    config.Target = tempList[stepId - 1].Target;
                    config.Strategy = tempList[stepId - 1].Strategy;
                    config.Acceleration = tempList[stepId - 1].Acceleration;
                    config.Torque_High_Limit = tempList[stepId - 1].Torque_High_Limit;
                    config.Torque_Low_Limit = tempList[stepId - 1].Torque_Low_Limit;
                    config.Angle_High_Limit = tempList[stepId - 1].Angle_High_Limit;
                    config.AngleLowLimit = tempList[stepId - 1].AngleLowLimit;

                    // Tools rated at 200 or more keep their speeds in the float fields, and
                    // smaller tools keep them in the whole-number RPM fields. Only the pair that
                    // matches the tool is copied.
                    if (maxTorque >= 200)
                    {
                        config.FreeSpeedInFloat = tempList[stepId - 1].FreeSpeedInFloat;
                        config.ShiftDownSpeedInFloat = tempList[stepId - 1].ShiftDownSpeedInFloat;

                    }
                    else
                    {
                        config.FreeSpeedInRPM = tempList[stepId - 1].FreeSpeedInRPM;
                        config.ShiftDownSpeedInRPM = tempList[stepId - 1].ShiftDownSpeedInRPM;

                    }

                    config.ShiftdownPoint = tempList[stepId - 1].ShiftdownPoint;
                    config.Threshold = tempList[stepId - 1].Threshold;
                    config.Step_Timeout = tempList[stepId - 1].Step_Timeout;
                    config.Direction = tempList[stepId - 1].Direction;
                    // The copy is numbered one past its source. Copying step 2 gives Step_Id 3,
                    // and Insert at index 2 puts it third. Later steps keep their old Step_Id
                    // values until SaveStepsData renumbers them.
                    config.Step_Id = stepId + 1;
                    config.DisplayUnit = tempList[stepId - 1].DisplayUnit;
                    config.Step_Id = stepId + 1;
                    config.Cur_Step = stepId + 1;
                    tempList.Insert(stepId, config);

                    VirtualModeModifyStepsAdapter = new VirtualModeModifyStepsAdapter(this, tempList);
                    StepsDataListView.Adapter = VirtualModeModifyStepsAdapter;

                }
                else
                {
                    // The dialog is posted to the UI thread and uses the AUDIBLEALERT_SELECTED
                    // identifier, which OnOk has no case for.
                    if (tempList.Count == 8)
                    {
                        RunOnUiThread(() => {
                            CustomAlertDialog.DismissDialog();
                            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.alert_title), Resources.GetString(Resource.String.tool_steps_count), false, false, true, this, AlertDialogIdentifiers.AUDIBLEALERT_SELECTED);
                        });
                    }
                }


            }

        }

        /// <summary>
        /// Builds a step from defaults and the connected tool's data, and inserts it after the
        /// given one-based step. Does nothing when no virtual-mode config exists.
        /// </summary>
        public void AddStep(int stepId)
        {
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                float maxToque = 0;
                float shiftpoint = 0;
                float threshold = 0;
                float RPM = 0;
                // ToolMaxTorque, MotorSpeed, ASC and NumberOfPoles are static values of
                // ModelNumberActivity and must be set before this runs, because the default speeds
                // come from them.
                maxToque = ModelNumberActivity.ToolMaxTorque;

                shiftpoint = Util.GetPercentVal(1, QxConstants.SHIFTDOWN_POINT_DEFAULT_VALUE);
                threshold = Util.GetPercentVal(1, QxConstants.THRESHOLD_VALUE);

                var MotorSpeed = ModelNumberActivity.MotorSpeed;
                // For tools rated at 200 or more the output speed stays fractional. Below that it
                // is rounded up to a whole number. For example, 412.3 becomes 413.
                if (maxToque >= 200)
                {
                    RPM = Util.ToolOutputSpeedInRPM(MotorSpeed, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);

                }
                else
                {
                    RPM = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(MotorSpeed, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles));
                }

                // The current torque unit decides the new step's DisplayUnit.
                var torqueUnit = Utility.GetSelectedTorqueUnits();
                i = 1;
                // At the limit it shows the warning after DIALOG_DELAY.
                if (tempList.Count == 8)
                {
                    handler.PostDelayed(() =>
                    {
                        RunOnUiThread(() =>
                        {
                            CustomAlertDialog.DismissDialog();
                            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.alert_title), Resources.GetString(Resource.String.tool_steps_count), false, false, true, this, AlertDialogIdentifiers.STEPS_DATA);

                        });
                    }, QxConstants.DIALOG_DELAY);

                }
                else
                {
                    // Adding marks the list as unsaved, so Back will ask before leaving.
                    isSentToTool = false;
                    CustomConfigurationData config = new CustomConfigurationData();
                    config.Target = 1;// Default Value 1
                    config.Strategy = 0; // Default Torque
                    config.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;

                    // Torque is set to default 120 and 80 while adding a new step and freespeed also in rpm 
                    config.Torque_High_Limit = Util.GetPercentVal(config.Target, 120);
                    config.Torque_Low_Limit = Util.GetPercentVal(config.Target, 80);

                    config.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                    config.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                    if (maxToque >= 200)
                    {
                        double freeSpeedInNM = Math.Round(Util.GetPercentVal(RPM, 100), 2);
                        config.FreeSpeedInFloat = (float)freeSpeedInNM;
                        double shiftDownInNM = Math.Round(Util.GetPercentVal(RPM, 20), 2);
                        config.ShiftDownSpeedInFloat = (float)shiftDownInNM;
                    }
                    else
                    {

                        double freeSpeedInNM = Math.Ceiling(Util.GetPercentVal(RPM, 100));
                        config.FreeSpeedInRPM = (int)freeSpeedInNM;
                        double shiftDownInNM = Math.Ceiling(Util.GetPercentVal(RPM, 20));
                        config.ShiftDownSpeedInRPM = (int)shiftDownInNM;
                    }
                    config.ShiftdownPoint = shiftpoint;
                    config.Threshold = threshold;
                    config.Step_Timeout = 15000;
                    config.Direction = (int)ToolRotationDirection.Clockwise;
                    // After insertion at index stepId, the new step is at position stepId + 1.
                    // Adding after step 1 gives Step_Id 2 at index 1.
                    config.Step_Id = (stepId + 1);
                    config.DisplayUnit = (int)Util.TorqueDispUnits(torqueUnit);
                    // Unlike CopyStep, Cur_Step is left at its default here. Both values are set
                    // for every step after the first when SaveStepsData runs.
                    tempList.Insert(stepId, config);
                    VirtualModeModifyStepsAdapter = new VirtualModeModifyStepsAdapter(this, tempList);
                    StepsDataListView.Adapter = VirtualModeModifyStepsAdapter;
                }


            }


        }

        /// <summary>
        /// Resets the stored virtual-mode config to one default step, then closes the screen
        /// through ShowProgressDialog. tempList and VirtualModeFragment.VirtualModeStepsData are
        /// not touched. Any exception is swallowed.
        /// </summary>
        private void DeleteAllSteps()
        {
            try
            {
                // ShowProgressDialog schedules Finish 100 ms later, while the reset below runs
                // right away on the calling thread.
                RunOnUiThread(() =>
                {
                    ShowProgressDialog();
                });

                // Selects strategy 0, which this method also writes as the default Strategy,
                // commented as torque.
                Utility.UpdateSelectedStrategy(0);
                AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps = 1;
                CustomConfigurationData targetConfig = new CustomConfigurationData();
                int count = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Count;
                // A trailing entry whose Step_Id is 9 is kept apart from the steps. If no such
                // entry exists, an empty new entry takes its place.
                if (count > 0 && AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[count - 1].Step_Id == 9)
                {
                    targetConfig = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[count - 1];
                }
                // When ConfigsArray already has exactly one entry, that entry is kept as it is,
                // even when it is not a Step_Id 9 entry. Any other count, zero included, becomes a
                // one-entry list, so ConfigsArray[0] below always exists.
                if (AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Count != 1)
                {
                    AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray = new List<CustomConfigurationData>();
                    AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Add(targetConfig);
                }

                float maxToque = 0;
                float shiftpoint = 0;
                float threshold = 0;
                float RPM = 0; //for 210nm it is RPM or 350nm NM
                maxToque = ModelNumberActivity.ToolMaxTorque;

                shiftpoint = Util.GetPercentVal(1, QxConstants.SHIFTDOWN_POINT_DEFAULT_VALUE);
                threshold = Util.GetPercentVal(1, QxConstants.THRESHOLD_VALUE);

                var MotorSpeed = ModelNumberActivity.MotorSpeed;
                // Same speed rule as AddStep. For tools rated at 200 or more, RPM stays fractional
                // and fills the float fields rounded to two decimals. Otherwise it is rounded up
                // and fills the whole-number RPM fields.
                if (maxToque >= 200)
                {
                    RPM = Util.ToolOutputSpeedInRPM(MotorSpeed, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles);

                }
                else
                {
                    RPM = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(MotorSpeed, Math.Round(ModelNumberActivity.ASC, 4), ModelNumberActivity.NumberOfPoles));
                }

                var torqueUnit = Utility.GetSelectedTorqueUnits();
                i = 1;
                CustomConfigurationData config = new CustomConfigurationData();
                // The top-level config fields here act as step 1, and they also reset the
                // config-wide settings such as cycle delay, socket and gang count to fixed
                // defaults.
                AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps = 1;
                AppSettingsFragment.VirtualModeUpdateConfig.Config_ID = 1;
                AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step = 1;
                AppSettingsFragment.VirtualModeUpdateConfig.Total_Gang_Count = 0;
                AppSettingsFragment.VirtualModeUpdateConfig.AssemblyCompleteFlag = 0;
                AppSettingsFragment.VirtualModeUpdateConfig.ResetTo = 0;
                AppSettingsFragment.VirtualModeUpdateConfig.CycleDelay = 100;
                AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement = 0;
                AppSettingsFragment.VirtualModeUpdateConfig.DisableReverse = 0;
                AppSettingsFragment.VirtualModeUpdateConfig.SocketSelection = 1;
                AppSettingsFragment.VirtualModeUpdateConfig.AudibleAlert = 0;
                AppSettingsFragment.VirtualModeUpdateConfig.GangDecrement = 0;
                AppSettingsFragment.VirtualModeUpdateConfig.Cur_RattlerMode = 0;

                AppSettingsFragment.VirtualModeUpdateConfig.Target = 1;// Default Value 1
                AppSettingsFragment.VirtualModeUpdateConfig.Strategy = 0; // Default Torque
                AppSettingsFragment.VirtualModeUpdateConfig.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;

                // Torque is set to default 120 and 80 while adding a new step and freespeed also in rpm 
                AppSettingsFragment.VirtualModeUpdateConfig.Torque_High_Limit = Util.GetPercentVal(AppSettingsFragment.VirtualModeUpdateConfig.Target, 120);
                AppSettingsFragment.VirtualModeUpdateConfig.Torque_Low_Limit = Util.GetPercentVal(AppSettingsFragment.VirtualModeUpdateConfig.Target, 80);

                AppSettingsFragment.VirtualModeUpdateConfig.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                AppSettingsFragment.VirtualModeUpdateConfig.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                if (maxToque >= 200)
                {
                    double freeSpeedInNM = Math.Round(Util.GetPercentVal(RPM, 100), 2);
                    AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInFloat = (float)freeSpeedInNM;
                    double shiftDownInNM = Math.Round(Util.GetPercentVal(RPM, 20), 2);
                    AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInFloat = (float)shiftDownInNM;

                    // The free speed is also written into the single remaining ConfigsArray entry,
                    // which may be the kept Step_Id 9 entry.
                    AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[0].FreeSpeedInFloat = (float)freeSpeedInNM;
                }
                else
                {

                    double freeSpeedInNM = Math.Ceiling(Util.GetPercentVal(RPM, 100));
                    AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInRPM = (int)freeSpeedInNM;
                    double shiftDownInNM = Math.Ceiling(Util.GetPercentVal(RPM, 20));
                    AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInRPM = (int)shiftDownInNM;

                    AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[0].FreeSpeedInRPM = (int)freeSpeedInNM;
                }
                AppSettingsFragment.VirtualModeUpdateConfig.ShiftdownPoint = shiftpoint;
                AppSettingsFragment.VirtualModeUpdateConfig.Threshold = threshold;
                AppSettingsFragment.VirtualModeUpdateConfig.Step_Timeout = 15000;
                AppSettingsFragment.VirtualModeUpdateConfig.Direction = (int)ToolRotationDirection.Clockwise;
                AppSettingsFragment.VirtualModeUpdateConfig.Step_Id = 1;
                AppSettingsFragment.VirtualModeUpdateConfig.DisplayUnit = (int)Util.TorqueDispUnits(torqueUnit);
                // The new object is replaced at once. In the end, VirtualModetempUpdateConfig and
                // VirtualModeUpdateConfig refer to the same config.
                AppSettingsFragment.VirtualModetempUpdateConfig = new ConfigurationDataUpdate();
                AppSettingsFragment.VirtualModetempUpdateConfig = AppSettingsFragment.VirtualModeUpdateConfig;
                VirtualModeFragment.groupPosition = 0;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes tempList back as the saved steps. Steps 2 onward go into ConfigsArray, numbered
        /// from 2, followed by the trailing entry.
        /// </summary>
        private void SaveStepsData()
        {
            // Marks the list as saved before the write-back, so Back after this closes without
            // asking.
            isSentToTool = true;
            countList = new List<string>();
            RunOnUiThread(() =>
            {
                ShowProgressDialog();
            });

            // If the last ConfigsArray entry has Step_Id 9, it is kept and moved back to the end
            // later. Otherwise a new empty entry is appended instead.
            CustomConfigurationData targetConfig = new CustomConfigurationData();
            int count = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Count;
            if (count > 0 && AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[count - 1].Step_Id == 9)
            {
                targetConfig = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[count - 1];
                AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.RemoveAt(count - 1);
            }

            // The fragment now holds tempList itself rather than a copy, and the Step_Id changes
            // below apply to the same step objects.
            VirtualModeFragment.VirtualModeStepsData = tempList;

            AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray = new List<CustomConfigurationData>();
            // Index 0 is skipped because step 1 is not stored in ConfigsArray. With three steps,
            // ConfigsArray becomes [step 2 with Step_Id 2, step 3 with Step_Id 3, trailing entry].
            for (int i = 0; i < tempList.Count; i++)
            {
                if (i != 0)
                {
                    AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Add(tempList[i]);
                    AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[i - 1].Step_Id = i + 1;
                    AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[i - 1].Cur_Step = i + 1;
                }
            }

            // The trailing entry is always added last, so ConfigsArray ends with one more entry
            // than the number of steps after the first.
            AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Add(targetConfig);
            VirtualModeFragment.groupPosition = 0;

            AppSettingsFragment.VirtualModetempUpdateConfig = new ConfigurationDataUpdate();

            AppSettingsFragment.VirtualModetempUpdateConfig = AppSettingsFragment.VirtualModeUpdateConfig;

        }
        /// <summary>
        /// Shows a save-in-progress alert without buttons, then dismisses it and finishes the
        /// activity 100 ms later. Every save and delete-all therefore ends by closing this screen.
        /// </summary>
        private void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.caution_dialog_title), Resources.GetString(Resource.String.save_data_message), false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
            // Finish runs on the handler's thread, the UI thread, no matter which thread called
            // this method.
            handler.PostDelayed(new Java.Lang.Runnable(() =>
            {
                CustomAlertDialog.DismissDialog();
                Finish();
            }), 100);
        }

        /// <summary>
        /// The WARNING_MESSAGE and Back-prompt OK paths set Cur_Num_Steps to the step count and
        /// then save. On WARNING_MESSAGE, ShowProgressDialog is queued both here and in
        /// SaveStepsData.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            switch (dialogEnum)
            {
                case AlertDialogIdentifiers.WARNING_MESSAGE:

                    // The dialog is posted here, and SaveStepsData posts it again. Each posting
                    // schedules its own Finish.
                    RunOnUiThread(() =>
                    {
                        ShowProgressDialog();
                    });

                    countList = new List<string>();
                    AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps = tempList.Count;
                    param = SAVE_MODIFY_STEPS;
                    SaveStepsData();
                    break;
                case AlertDialogIdentifiers.STEPS_DATA:
                    CustomAlertDialog.DismissDialog();
                    break;
                // DeleteAllSteps changes only the stored config, and the screen closes right
                // after, so the list shown here is not refreshed.
                case AlertDialogIdentifiers.DELETEALLSTEPS:
                    param = DELETE_ALL_STEPS;
                    DeleteAllSteps();
                    break;
                case AlertDialogIdentifiers.BACK_BUTTON_PRESSED:
                    AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps = tempList.Count;
                    param = SAVE_MODIFY_STEPS;
                    SaveStepsData();
                    break;
            }
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Returns the display string for the selected torque unit.
        /// </summary>
        public string GetCurrentTorqueUnit()
        {
            var torqueUnit = Utility.GetSelectedTorqueUnits();
            var torqueUnitId = Util.TorqueDispUnits(torqueUnit);
            return Utility.UpdateSelectedTorqueUnitResourceString(this, torqueUnit);

        }
        #endregion
        /// <summary>
        /// Only the Back prompt handles Cancel. For any other dialog, Cancel does nothing here.
        /// </summary>
        public void OnCancel(AlertDialogIdentifiers dialogEnum)
        {
            switch (dialogEnum)
            {
                // Cancelling the Back prompt closes without saving, so the edits in tempList are
                // dropped.
                case AlertDialogIdentifiers.BACK_BUTTON_PRESSED:
                    ModifyStepsDialog.DismissDialog();
                    Finish();
                    break;

            }
        }

        /// <summary>
        /// The layout provided to BaseActivity must contain lvModifyStepsData and txtNoDataFound,
        /// which Init looks up.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.ModifySteps;
            }
        }
    }

}
