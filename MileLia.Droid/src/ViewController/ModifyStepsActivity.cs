/*
 * Shows the steps of one tool configuration in a list and lets the user delete, copy, add or open
 * a step, keeping between one and eight steps. The working list comes from
 * HomeToolSettingsFragment.stepsData, and isSentToTool turns false after any change so that
 * leaving prompts a warning. Saving or deleting all goes through a confirmation dialog, then OnOk,
 * then either the write-permission check or a passcode dialog whose result comes back through OnOk
 * with a passcode. After that, SaveStepsData or DeleteAllSteps hands the data to the shared
 * QxController, updates static screen state, and closes the activity once a timed progress dialog
 * ends. Controller events arrive through the listener interfaces, and most of them are ignored
 * here.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using MileLia.Droid.CustomDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using Android.Views;
using MileLia.Droid.Controller;
using MileLia.Droid.Utilities;
using MileLia.Model;
using MileLia.Droid.Interface;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Droid.Adapters;
using System.Threading.Tasks;
using Hoho.Android.UsbSerial.Driver;
using System.Linq;
using static SQLite.SQLite3;
using MileLia.Utilities;
using MileLia.BusinessLogic;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// The screen is locked to portrait, and declaring Locale under ConfigurationChanges means a
    /// locale change does not recreate the activity, so the edited list in memory survives it.
    /// </summary>
    [Activity(Label = "ModifyStepsActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Locale)]
    public class ModifyStepsActivity : BaseActivity, INotifyListener, IResponseListener, CustomDialogs.IPasscodeAlertDialogListener,CustomDialogs.IAlertModifyDialogListener,CustomDialogs.IAlertDialogListener, IEORListener,ISwipeGestureListener
    {

        /// <summary>
        /// The serial port is read from Constants.SerialPort in OnCreate and OnStart. A null port
        /// means there is no tool link, and the controller is left unbound.
        /// </summary>
        private UsbSerialPort port = null;
        /// <summary>
        /// Static, so every instance of this screen shares the controller that was last bound
        /// through QxController.GetInstance.
        /// </summary>
        private static QxController controller;
        /// <summary>
        /// Runs the delayed dialogs, the delayed send, and the timed closing of the screen.
        /// </summary>
        private Handler handler;
        protected override int LayoutResource => Resource.Layout.modifystepslayout;

        private GestureDetector _detector;
        private ListView StepsDataListView;
        private TextView TxtNoDataFound;
        private ModifyStepsAdapter modifyStepsAdapter;
        /// <summary>
        /// The working list of steps shown by the adapter. Its position plus one is the step
        /// number, and the step handlers use that number.
        /// </summary>
        private List<CustomConfigurationData> tempList;
        /// <summary>
        /// Holds SAVE_MODIFY_STEPS or DELETE_ALL_STEPS so that ValidateToolPasscode knows which
        /// action to resume once a passcode is accepted.
        /// </summary>
        private string param = "";
        public const string SAVE_MODIFY_STEPS = "SaveSteps";
        public const string DELETE_ALL_STEPS = "DeleteAllSteps";
        public const string BACK_BUTTON_PRESSED = "BackButtonCancel";
        /// <summary>
        /// True while nothing has been edited since the last save. Delete, copy and add set it
        /// false, and SaveStepsData sets it back to true.
        /// </summary>
        private bool isSentToTool = true;
        private int i = 1;

        List<string> countList = new List<string>();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            SetToolbar();
            #region
            // Clears the strategy flags kept on HomeToolSettingsFragment before this screen shows.
            HomeToolSettingsFragment.IsPrevailingStrategy = false;
            HomeToolSettingsFragment.IsTorqueAngleStrategy = false;
            HomeToolSettingsFragment.PreviousStrategy = string.Empty;
            #endregion
            string ToolName = "";
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                if (QxToolManager.GetInstance().UpdateConfig != null)
                {
                    // Converts the one-based Config_ID into a zero-based index. For example,
                    // Config_ID 3 gives activeConfig 2.
                    MoreConfigurationsFragment.activeConfig = QxToolManager.GetInstance().UpdateConfig.Config_ID - 1;
                }
                 // The title reads as the configuration label, the configuration number and the
                 // steps label. For example, with Config_ID 3 it reads "<configuration>  3 -
                 // <steps>".
                 ToolName = Resources.GetString(Resource.String.hintConfiguration) + "  " + QxToolManager.GetInstance().UpdateConfig.Config_ID.ToString() +" - "+ Resources.GetString(Resource.String.menuConfigurationSteps);
            }
            else
            {
                ToolName = Resources.GetString(Resource.String.hintConfiguration) + " - " +Resources.GetString(Resource.String.menuConfigurationSteps);
            }
            SetToolbarTitle(ToolName);
            ShowBackButton();
            #region SwipeGestureListener
            SwipeGestureListener sgListener = new SwipeGestureListener(this, this);

            // Swipe events go through this detector to the ISwipeGestureListener members that this
            // activity implements.
            _detector = new GestureDetector(this, sgListener);
            #endregion
            // Starts with an empty list so the adapter always has a list, even when the fragment
            // holds no step data.
            tempList = new List<CustomConfigurationData>();
            if (HomeToolSettingsFragment.stepsData != null)
            {
                   tempList = HomeToolSettingsFragment.stepsData;
            }
            #region ToolConnectCheckAndSetController
            port = Constants.SerialPort;
           
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                // Registers this activity for end-of-run notifications. OnStart rebinds only the
                // response listener.
                controller.NotifyEOR(this);

                // The querying message appears only when both connection flags agree. Otherwise
                // the bottom bar keeps whatever it showed before.
                if (QxController.IsConnected == true && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(this.Resources.GetString(Resource.String.queryingTool));
                }
            }
            else
            {
                SetBottomBarNotifications(this.Resources.GetString(Resource.String.communicationNotAvailable));
            }
            
            #endregion

            this.InvalidateOptionsMenu();
            ShowBackButton();
            // Init must run before SetListViewData because the list view is looked up there, and
            // the adapter assignment needs it.
            Init();
            SetListViewData();
        }

        public override void OnBackPressed()
        {
            // When there are unsaved edits, the back key shows the BACK_BUTTON_PRESSED dialog
            // instead of leaving. Its OK saves through OnOk, and its cancel discards the edits
            // through OnCancel(identifier).
            if(isSentToTool == false)
            {
                CustomAlertDialog.DismissDialog();
                ModifyStepsDialog.ShowDialog(this, GetString(Resource.String.warning), GetString(Resource.String.modifyToolMsg), false, true, true, this, AlertDialogIdentifiers.BACK_BUTTON_PRESSED);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Save shows a confirmation first. Only its OK button, handled by OnOk with
                // WARNING_MESSAGE, starts the save.
                case Resource.Id.menuSave:
                    CustomAlertDialog.DismissDialog();
                    CustomAlertDialog.ShowDialog(this, GetString(Resource.String.warning), GetString(Resource.String.modifyToolMsg), false, true, true, this, AlertDialogIdentifiers.WARNING_MESSAGE);
                    return true;
                // The toolbar home button behaves like the back key. When no edits are pending, it
                // clears ReadConfigurationRequest and resets groupPosition to the first step
                // before closing.
                case Android.Resource.Id.Home:
                    if (isSentToTool == false)
                    {
                        CustomAlertDialog.DismissDialog();
                        ModifyStepsDialog.ShowDialog(this, GetString(Resource.String.warning), GetString(Resource.String.modifyToolMsg), false, true, true, this, AlertDialogIdentifiers.BACK_BUTTON_PRESSED);

                    }
                    else
                    {
                        QxToolManager.GetInstance().ReadConfigurationRequest = false;
                            HomeToolSettingsFragment.groupPosition = 0;
                        Finish();
                    }
                    return true;
                // Delete-all is offered only when a configuration is loaded for update. Otherwise
                // the menu item does nothing but still reports the event as handled.
                case Resource.Id.deleteAllSteps:
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                        CustomAlertDialog.DismissDialog();
                        CustomAlertDialog.ShowDialog(this, GetString(Resource.String.warning), GetString(Resource.String.menuConfigurationSelectionDeleteMessage), false, true, true, this, AlertDialogIdentifiers.DELETEALLSTEPS);
                    }
                    
                    return true;
            }
            return false;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            menu.Clear();
            MenuInflater.Inflate(Resource.Menu.toolsettings, menu);
            var item = menu.GetItem(0);
            // Redraws the first menu item's title at 17 density-independent pixels. The true flag
            // makes AbsoluteSizeSpan treat 17 as dip rather than raw pixels.
            var s = new SpannableString(menu.GetItem(0).ToString());
            s.SetSpan(new AbsoluteSizeSpan(17, true), 0, s.Length(), 0);
            item.SetTitle(s);
            return base.OnCreateOptionsMenu(menu);
        }

        private void SetListViewData()
        {
            if (tempList != null)
            {
                    // A new adapter is built over the whole list. The step handlers below rebuild
                    // it the same way after each change rather than only notifying the existing
                    // one.
                    modifyStepsAdapter = new ModifyStepsAdapter(this, tempList);
                    StepsDataListView.Adapter = modifyStepsAdapter;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Reads the port again in case the connection changed while the screen was hidden, and
            // points the controller's responses back at this instance.
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Without a connection, the steps are hidden and the "no data" text is shown. The
            // adapter set in OnCreate is refreshed only when connected.
            if (!QxController.IsConnected)
            {
                StepsDataListView.Visibility = ViewStates.Gone;
                TxtNoDataFound.Visibility = ViewStates.Visible;
            }
            else
            {
                RunOnUiThread(() =>
                {
                    StepsDataListView.Visibility = ViewStates.Visible;
                    TxtNoDataFound.Visibility = ViewStates.Gone;
                    modifyStepsAdapter.NotifyDataSetChanged();
                    StepsDataListView.Invalidate();
                });
            }

        }



        private void Init()
        {
            StepsDataListView = FindViewById<ListView>(Resource.Id.modifyStepsListView);
            TxtNoDataFound = FindViewById<TextView>(Resource.Id.txtDataNoFound);
        }

        /// <summary>
        /// stepId is the one-based step number, so step 3 removes index 2. The last remaining step
        /// cannot be deleted, and a dialog says at least one step is required.
        /// </summary>
        public void DeleteStep(int stepId)
        {
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                i = 1;
                if (tempList.Count > 1)
                {
                    isSentToTool = false;
                    // Works only on the working list. Nothing reaches the tool until SaveStepsData
                    // runs.
                    tempList.RemoveAt(stepId - 1);
                    modifyStepsAdapter = new ModifyStepsAdapter(this, tempList);
                    StepsDataListView.Adapter = modifyStepsAdapter;
                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        CustomAlertDialog.DismissDialog();
                        CustomAlertDialog.ShowDialog(this, GetString(Resource.String.modifySteps), GetString(Resource.String.atleastOneStepAllowed), false, false, true,
                                                               this, AlertDialogIdentifiers.STEPS_DATA);
                    });
                }
            }
        }
        /// <summary>
        /// Puts the element at index stepId - 1 into index stepId, right after it. For example,
        /// copying step 2 of three steps places that element at index 2 and makes four steps. The
        /// limit is eight steps.
        /// </summary>
        public void CopyStep(int stepId)
        {
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                i = 1;
                if (tempList.Count < 8)
                {
                    isSentToTool = false;
                    tempList.Insert(stepId, tempList[stepId - 1]);
                    modifyStepsAdapter = new ModifyStepsAdapter(this, tempList);
                    StepsDataListView.Adapter = modifyStepsAdapter;
                }
                else if (tempList.Count == 8)
                {
                    RunOnUiThread(() =>
                    {
                        CustomAlertDialog.DismissDialog();
                        CustomAlertDialog.ShowDialog(this, GetString(Resource.String.modifySteps), GetString(Resource.String.maximumStepsReach), false, false, true,
                                                                this, AlertDialogIdentifiers.AUDIBLEALERT_SELECTED);
                    });
                }
            }
        }

        /// <summary>
        /// Opening a step is refused while edits are unsaved, so the user must save first.
        /// Otherwise the zero-based index of the step goes into
        /// HomeToolSettingsFragment.groupPosition, a configuration read is requested, and this
        /// screen closes.
        /// </summary>
        public void EditToolSteps(int stepId)
        {
            try
            {
                if (isSentToTool == false)
                {
                    RunOnUiThread(() =>
                    {
                        CustomAlertDialog.DismissDialog();
                        CustomAlertDialog.ShowDialog(this, GetString(Resource.String.warning), GetString(Resource.String.saveModifyBeforeEdit), false, false, true,
                                                                this, AlertDialogIdentifiers.WARNING_MESSAGE);
                    });
                }else
                {
                    // For example, stepId 4 sets groupPosition to 3.
                    HomeToolSettingsFragment.groupPosition = stepId - 1;
                    QxToolManager.GetInstance().ReadConfigurationRequest = true;
                    Finish();
                    
                }
                
            }     
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds a new step from defaults and inserts it at index stepId, which is right after
        /// step stepId. It follows the same eight-step limit as CopyStep.
        /// </summary>
        public void AddStep(int stepId)
        {
            if (QxToolManager.GetInstance().UpdateConfig != null)
            {
                // These stay 0 when no tool information is available, so the new step then gets
                // speeds computed from 0.
                float _shiftdownPoint = 0;
                float _threshold = 0;
                float _freeRunningSpeed = 0;
                if (QxToolManager.GetInstance().ToolInfo != null)
                {
                    var ToolMaxToquePnd = QxToolManager.GetInstance().ToolInfo.ToolMaxTorque;
                    // Both torque-limit values here are computed from a base of 1, but neither is
                    // used later in this method.
                    var _maximumTorqueLimit = Util.GetPercentVal(1, QxConstants.MAXIMUM_TORQUE_LIMIT);
                    var _minimumTorqueLimit = Util.GetPercentVal(1, QxConstants.MINIMUM_TORQUE_LIMIT);
                    _shiftdownPoint = Util.GetPercentVal(1, QxConstants.SHIFTDOWN_POINT_DEFAULT_VALUE);
                    _threshold = Util.GetPercentVal(1, QxConstants.THRESHOLD_VALUE);
                    var ToolMaxspeed = QxToolManager.GetInstance().ToolInfo.ToolMaxMotorSpeed;
                    // Tools rated at 200 or more keep the output speed as a float. Smaller tools
                    // have it rounded up to a whole RPM.
                    if (ToolMaxToquePnd >= 200)
                    {
                        _freeRunningSpeed = Util.ToolOutputSpeedInRPM(ToolMaxspeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4),
                                                        QxToolManager.GetInstance().ToolInfo.NumberOfPoles);
                    }
                    else
                    {
                        _freeRunningSpeed = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(ToolMaxspeed, Math.Round(QxToolManager.GetInstance().ToolInfo.AngleScaleConstant, 4),
                                                       QxToolManager.GetInstance().ToolInfo.NumberOfPoles));
                    }
                }
                var _displayUnit = Utility.GetSelectedTorqueUnits();
                i = 1;
                if (tempList.Count == 8)
                {
                    // The limit dialog appears after QxConstants.DIALOG_DELAY through the handler,
                    // then moves to the UI thread to replace any dialog already open.
                    handler.PostDelayed(() =>
                    {
                        RunOnUiThread(() =>
                        {
                            CustomAlertDialog.DismissDialog();
                            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.modifySteps), GetString(Resource.String.maximumStepsReach), false, false, true,
                                                                  this, AlertDialogIdentifiers.STEPS_DATA);
                        });
                    }, QxConstants.DIALOG_DELAY);
                }
                else
                {
                    isSentToTool = false;
                    CustomConfigurationData addStepData = new CustomConfigurationData();
                    // The new step's target is 1, and its torque limits are percentages of that
                    // target, like the base-1 values computed above.
                    addStepData.Target = 1;
                    addStepData.Strategy = 0;
                    addStepData.Acceleration = ToolTighteningStrategyDefaults.TORQUE_STEP_ACCELERATION;
                    addStepData.Torque_High_Limit = Util.GetPercentVal(addStepData.Target, QxConstants.MAXIMUM_TORQUE_LIMIT);
                    addStepData.Torque_Low_Limit = Util.GetPercentVal(addStepData.Target, QxConstants.MINIMUM_TORQUE_LIMIT);
                    addStepData.Angle_High_Limit = (uint)ToolTighteningStrategyDefaults.ANGLE_HIGH_LIMIT;
                    addStepData.AngleLowLimit = (uint)ToolTighteningStrategyDefaults.ANGLE_LOW_LIMIT;
                    // When ToolInfo is null, the lifted comparison is false, so the whole-RPM
                    // branch runs.
                    if (QxToolManager.GetInstance().ToolInfo?.ToolMaxTorque >= 200)
                    {
                        // Larger tools store the free-running and shift-down speeds as floats,
                        // while smaller tools fill the RPM fields with rounded-up integers. Only
                        // one pair of fields is set for each step.
                        var _freeRunningSpeedGreaterThan200 = Util.GetPercentVal(_freeRunningSpeed, QxConstants.FREE_RUNNING_PERCENTAGE);
                        addStepData.FreeSpeedInFloat = _freeRunningSpeedGreaterThan200;
                        var _shiftDownSpeedGreaterThan200 = Util.GetPercentVal(_freeRunningSpeed, QxConstants.SHIFTDOWN_SPEED_PERCENTOGE);
                        addStepData.ShiftDownSpeedInFloat = _shiftDownSpeedGreaterThan200;
                    }
                    else
                    {
                        var _freeRunningSpeedLessThan200 = (int)Math.Ceiling(Util.GetPercentVal(_freeRunningSpeed, QxConstants.FREE_RUNNING_PERCENTAGE));
                        addStepData.FreeSpeedInRPM = _freeRunningSpeedLessThan200;
                        var _shiftDownSpeedLessThan200 = (int)Math.Ceiling(Util.GetPercentVal(_freeRunningSpeed, QxConstants.SHIFTDOWN_SPEED_PERCENTOGE));
                        addStepData.ShiftDownSpeedInRPM = _shiftDownSpeedLessThan200;
                    }
                    addStepData.ShiftdownPoint = _shiftdownPoint;
                    addStepData.Threshold = _threshold;
                    addStepData.Step_Timeout = ToolTighteningStrategyDefaults.STEP_TIME_OUT_VALUE;
                    addStepData.Direction = (int)Direction.STEP_DIRECTION_CW;
                    // Records the torque unit the user has chosen so the new step displays in the
                    // same unit as the rest of the screen.
                    addStepData.DisplayUnit = (int)Util.TorqueDispUnits(_displayUnit);
                    tempList.Insert(stepId, addStepData);
                    modifyStepsAdapter = new ModifyStepsAdapter(this, tempList);
                    StepsDataListView.Adapter = modifyStepsAdapter;
                }

            }
            
            
        }
        /// <summary>
        /// Returns the display string for the selected torque unit, built from the current
        /// context's resources.
        /// </summary>
        public string GetCurrentTorqueUnit()
        {
            var u = Utility.GetSelectedTorqueUnits();
            var temp = Util.TorqueDispUnits(u);
            return Utility.UpdateSelectedTorqueUnitResourceString(this, u);
        }

        #region INotifyListener

        /// <summary>
        /// Most callbacks below are empty because this screen reacts only to responses, dialog
        /// buttons and configuration reloads.
        /// </summary>
        public void ConnectedToolInformation(ToolInformation ToolInfo)
        {

        }

        public void ConnectedToolStatus(ToolInformation toolInformation)
        {

        }

        public void IsFileExists(bool FileExists)
        {
        }

        public void LoadConfiguration(string str)
        {
        }
        public void NotifyEOR(EORModel eorData)
        {
        }
        public Task OnBackup(ToolMetaData metadata, Dictionary<string, string> backup)
        {
            // Returns an already completed task, so any caller awaiting it continues at once.
            return Task.CompletedTask;
        }

        public void OnBackupCompleted(string message, string filename)
        {
        }

        public void OnCancel()
        {
            CustomAlertDialog.DismissDialog();
        }

        /// <summary>
        /// Only the BACK_BUTTON_PRESSED dialog is handled: cancelling it leaves without saving,
        /// requests a configuration read and closes the screen. Other identifiers are ignored.
        /// </summary>
        public void OnCancel(AlertDialogIdentifiers alertDialogIdentifiers)
        {
            if (alertDialogIdentifiers.Equals(AlertDialogIdentifiers.BACK_BUTTON_PRESSED))
            {
                QxToolManager.GetInstance().ReadConfigurationRequest = true;
                ModifyStepsDialog.DismissDialog();
                Finish();
            }
        }
        public void OnConnect(string toolId, string toolModelNumber, string toolSerialNumber)
        {
        }

        public void OnError(string errorMsg)
        {
        }

        public void OnLoadConfiguration(string message)
        {
        }

        /// <summary>
        /// Reached from the passcode dialog. Any other identifier arriving with a passcode is
        /// ignored.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(passcode);

            }
        }

        /// <summary>
        /// A passcode the tool manager accepts resumes whichever action param recorded. A rejected
        /// passcode shows an error, and nothing is sent.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                if (param.Equals(SAVE_MODIFY_STEPS))
                {
                    SaveStepsData();
                }
                else if (param.Equals(DELETE_ALL_STEPS))
                {
                    DeleteAllSteps();
                }
            }
            else
            {
                ShowValidationDialog(this.Resources.GetString(Resource.String.errorInvalidToolPasscode));
            }
        }

        private void ShowValidationDialog(string message)
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, this.Resources.GetString(Resource.String.validationFileName),
                           message, false, false, true,
                           this, AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG);
        }

        /// <summary>
        /// Every OK sets ReadConfigurationRequest first, including the OK that only dismisses the
        /// STEPS_DATA dialog.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            QxToolManager.GetInstance().ReadConfigurationRequest = true;
            if (dialogEnum == AlertDialogIdentifiers.WARNING_MESSAGE)
            {
                // The save path records its action in param before asking for a passcode, so
                // ValidateToolPasscode can resume the save afterwards.
                param = SAVE_MODIFY_STEPS;
                if (QxToolManager.GetInstance().ValidateWritePermissions())
                {
                    SaveStepsData();
                }
                else
                {
                    CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this,
                                                                                                     AlertDialogIdentifiers.PASS_CODE);
                }
            }
            else if (dialogEnum == AlertDialogIdentifiers.STEPS_DATA)
            {
                CustomAlertDialog.DismissDialog();
            }
            else if(dialogEnum == AlertDialogIdentifiers.DELETEALLSTEPS)
            {
                param = DELETE_ALL_STEPS;
                // Delete-all runs only while connected. Without a connection, OK does nothing
                // further.
                if(QxController.IsConnected)
                {
                    if (QxToolManager.GetInstance().ValidateWritePermissions())
                    {
                        DeleteAllSteps();
                    }
                    else
                    {
                        CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this,
                                                                                                      AlertDialogIdentifiers.PASS_CODE);
                    }
                }
                
            }
            else if(dialogEnum == AlertDialogIdentifiers.BACK_BUTTON_PRESSED)
            {
                // Confirming the back-button warning saves the edits exactly like the Save menu
                // item does.
                param = SAVE_MODIFY_STEPS;
                if (QxToolManager.GetInstance().ValidateWritePermissions())
                {
                    SaveStepsData();
                }
                else
                {
                    CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this,
                                                                                                     AlertDialogIdentifiers.PASS_CODE);
                }
            }
        }

        /// <summary>
        /// Sends the delete-all request through the controller, resets the selected strategy to 0
        /// and records a single programmed step. The progress dialog then closes the screen after
        /// 6000 ms.
        /// </summary>
        private void DeleteAllSteps()
        {
            RunOnUiThread(() =>
            {
                ShowProgressDialog();
            });
            // The controller receives the tool configuration held by the tool manager together
            // with a single-space argument. The save path passes the same argument.
            controller.SetToolConfigurationforDeleteAll(QxToolManager.GetInstance().ToolConfiguration, " ");
            Utility.UpdateSelectedStrategy(0);
            #region SaveinDevice
            // After delete-all, the configuration counts as having one step, which matches the
            // one-step minimum that DeleteStep enforces.
            Constants.StepsProgrammedInConfig1 = 1;
            #endregion
            QxToolManager.GetInstance().ReadConfigurationRequest = true;
                HomeToolSettingsFragment.groupPosition = 0;
            EditToolSettingsActivity.isDataSent = true;
        }

        /// <summary>
        /// Marks the edits as sent, then chooses between two ways of sending depending on how much
        /// configuration the tool manager holds. The static state at the end is updated at once,
        /// without waiting for the delayed send.
        /// </summary>
        private void SaveStepsData()
        {
            isSentToTool = true;
            countList = new List<string>();

            // With fewer than 10 configuration entries, including an empty one, the active
            // configuration page is requested first, and the steps are sent 5000 ms later.
            if(QxToolManager.GetInstance().ToolConfiguration != null && QxToolManager.GetInstance().ToolConfiguration.Count < 10)
            {
                // Set before the request so that ToolConfig does not rebuild the list while the
                // page data arrives. ShowProgressDialog_FacReset clears it when it closes the
                // screen.
                isFacReset = true;
                RunOnUiThread(() =>
                {
                    ShowProgressDialog_FacReset();
                });

                    // UpdateActiveConfigurationPage takes the zero-based configuration index and
                    // returns the page number to request. For example, Config_ID 2 passes 1.
                    int pageNum = QxToolManager.GetInstance().UpdateActiveConfigurationPage(QxToolManager.GetInstance().UpdateConfig.Config_ID - 1);
                    controller.EditConfigurationsData(pageNum);
                handler.PostDelayed(() =>
                {
                    // Checked again because the configuration may have been cleared during the
                    // 5000 ms wait.
                    if (QxToolManager.GetInstance().ToolConfiguration != null)
                    {
                        controller.SetToolConfigurationForModifySteps(QxToolManager.GetInstance().ToolConfiguration, " ", tempList);
                    }

                }, 5000);

            }

            else
            {
                RunOnUiThread(() =>
                {
                    ShowProgressDialog();
                });

                controller.SetToolConfigurationForModifySteps(QxToolManager.GetInstance().ToolConfiguration, " ", tempList);
            }
            // Stores the step count and publishes the edited list to the fragment, so the previous
            // screen sees the new steps right away.
            Constants.StepsProgrammedInConfig1 = tempList.Count;
            HomeToolSettingsFragment.stepsData = tempList;
            QxToolManager.GetInstance().ReadConfigurationRequest = true;
            EditToolSettingsActivity.isDataSent = true;
            HomeToolSettingsFragment.groupPosition = 0;
        }

        bool isFacReset;
        /// <summary>
        /// Progress dialog for the slower path. After 10000 ms it clears isFacReset and closes the
        /// screen, which leaves time for the send posted 5000 ms after the request.
        /// </summary>
        void ShowProgressDialog_FacReset()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.milelia),
                     GetString(Resource.String.restoreInProgress), false, false, false,
                     this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
            handler.PostDelayed(() =>
            {
                CustomAlertDialog.DismissDialog();
                isFacReset = false;
                Finish();
            }, 10000);
        }

        /// <summary>
        /// Shows each controller response in the bottom bar, moved to the UI thread because
        /// responses may arrive from the serial link on another thread.
        /// </summary>
        public void OnResponse(string message)
        {
            RunOnUiThread(() =>
            {
                SetBottomBarNotifications(message);
            });
            var pageNumber = message.Replace(Constants.KEY_WRITE_PAGE_NUMBER, "");
        }

        /// <summary>
        /// Progress dialog for the direct save and for delete-all. It closes itself and the screen
        /// after 6000 ms.
        /// </summary>
        void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.milelia),
                                     GetString(Resource.String.restoreInProgress), false, false, false,
                                     this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);

            handler.PostDelayed(() =>
            {
                CustomAlertDialog.DismissDialog();
                Finish();
            }, 6000);
        }
        /// <summary>
        /// Shows the same eight-step limit dialog that AddStep shows, but without the delay.
        /// </summary>
        private void ShowMaximumStepsDialog()
        {
            RunOnUiThread(() =>
            {

                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, GetString(Resource.String.modifySteps), GetString(Resource.String.maximumStepsReach), false, false, true,
                                                      this, AlertDialogIdentifiers.STEPS_DATA);
            });
        }


        public void OnRestore(string str)
        {
        }
        public void OnRestoreCompleted(string message)
        {
        }
        public void OnSaveConfigurationCompleted(string message, string filename)
        {
        }

        public void OnSaveToolCycleLogs(string message)
        {
        }
        public void OnToolConnected(string message)
        {
        }
        public void OnToolDisconnected()
        {
        }
        public void OpenActivity()
        {
        }
        public void RestoreValidationListenerHandler(string msg, bool success)
        {
        }
        public void RestoreValidationsHandler(string message)
        {
        }
        public void SaveConfiguration(ToolMetaData metadata, Dictionary<string, string> ToolConfiguration)
        {
        }
        public void SaveToolCycleLogs(ConcurrentDictionary<string, string> ToolCycleLogs)
        {

        }
        /// <summary>
        /// When a configuration arrives, the list is rebuilt from the working steps, not from the
        /// received data. While isFacReset is set, nothing is rebuilt.
        /// </summary>
        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
            if (!isFacReset)
            {
                modifyStepsAdapter = new ModifyStepsAdapter(this, tempList);
                StepsDataListView.Adapter = modifyStepsAdapter;
            }
        }
        public void ToolConfiguration(Dictionary<string, string> ToolConfig)
        {
        }
        public void ToolInfo(List<ToolInformation> toolInfo)
        {
        }

        public void ToolPasscode(string Passcode)
        {
        }
        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }
        public void ValidateWritePermissionsInBackup()
        {

        }
        #endregion
    }
}
