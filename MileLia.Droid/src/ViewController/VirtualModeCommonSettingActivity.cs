/*
 * Shows and edits the common controller settings of a virtual-mode tool configuration held in the
 * static AppSettingsFragment.VirtualModeUpdateConfig. OnCreate binds the views, collapses the
 * three expandable sections, wires the click handlers and fills labels and toggle icons from that
 * configuration. OnResume refreshes gang count, cycle delay and reverse speed when the user comes
 * back from VirtualModeEditToolSettingActivity, which edits those numbers. Toggle rows flip flag
 * values in the configuration directly. List rows open a radio-group dialog whose OnOk callback
 * routes by dialog identifier to a Send method; that method stores the chosen index through
 * Utility, updates the label and writes the matching configuration field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Interop;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Utilities;

using static Android.Support.Design.Widget.TabLayout;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Portrait only, and because orientation changes are declared as handled here, the activity is
    /// not recreated on rotation, so the view fields bound in InitComp stay valid.
    /// </summary>
    [Activity(Label = "VirtualModeCommonSettingActivity", Theme = "@style/AppTheme", WindowSoftInputMode = Android.Views.SoftInput.StateHidden, ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class VirtualModeCommonSettingActivity : BaseActivity, IAlertDialogListener, IRadioGroupAlertDialogListener
    {
        string param;
        /// <summary>
        /// Created in OnCreate and used by AutoJumpToConfig to dismiss its confirmation dialog
        /// after a short delay.
        /// </summary>
        Handler handler;
        /// <summary>
        /// Cycle delay in seconds as text, set in OnResume and passed on as the starting value when
        /// the cycle delay edit screen opens.
        /// </summary>
        string cycleDelay;
        /// <summary>
        /// Radio-dialog position that OnOk stores before it calls a Send method, which reads it
        /// from here; a Send method called directly uses whatever index was stored last.
        /// </summary>
        int selectedIndex;

        //Image Views
        ImageView ImgGangParameters, ImgReverseParameters, ImgControllerParameters, ImgGangDecrementToggle, ImgAssemblyCompleteToggle, ImgReverseToggle, ImgAutoJumpToggle;

        //TextViews
        TextView TxtAudibleAlert, TxtSocketSelection, TxtResetConfig, TxtJumpToConfig, TxtGangCountCommonSettings, TxtCycleDelay, TxtReverseSpeed, TxtJointType, TxtConfig;

        /// <summary>
        /// Second label of the reverse speed row; it is dimmed and restored together with
        /// TxtReverseSpeed.
        /// </summary>
        TextView ReverseSpeedText;

        //RelativeLayout
        View SelectedView;
        /// <summary>
        /// ETS mode row, shown or hidden by UpdateETSView according to the tool's ETS feature flag.
        /// </summary>
        RelativeLayout RlETSMode;
        RelativeLayout RlGangParameters, RlReverseParameters, RlControllerParameters;
        RelativeLayout RlGangCount, RlGangDecrement;
        RelativeLayout RlReverse, RlReverseSpeed;
        RelativeLayout RlAssemblyComplete;
        RelativeLayout RlResetConfigTo;
        RelativeLayout RlSocketSelection;
        RelativeLayout RlJointType;
        RelativeLayout RlAudibleAert, RlAutoJumpToConfig, RlCycleDelay, RlConfig;

        /// <summary>
        /// Layout resource this screen supplies to BaseActivity.
        /// </summary>
        protected override int LayoutResource => Resource.Layout.VirtualModeCommonSettingsScreen;
        /// <summary>
        /// InitComp looks views up by id, so it runs after base.OnCreate. The handler is created
        /// first so it already exists when a toggle posts its delayed dialog dismissal.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.menu_common_settings));
            ShowBackButton();

            InitComp();
            ShowBackButton();

            SetToolbarTitle(Resources.GetString(Resource.String.menu_common_settings));
        }

        /// <summary>
        /// The row is hidden only when the flag is exactly "0"; any other value, null included,
        /// leaves it visible. Called from OnResume, and only when a configuration is loaded.
        /// </summary>
        private void UpdateETSView()
        {
            if (ModelNumberActivity.ETSQXFeatureEnabled == "0")
            {
                RlETSMode.Visibility = ViewStates.Gone;
            }
            else
            {
                RlETSMode.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Binds every row, icon and label, collapses the sections, attaches the click handlers and
        /// then copies the current configuration into the views. When no configuration is loaded,
        /// the labels keep their layout defaults.
        /// </summary>
        private void InitComp()
        {
			RlETSMode = FindViewById<RelativeLayout>(Resource.Id.etsmodeView);
			RlGangParameters = FindViewById<RelativeLayout>(Resource.Id.gangparametersRelativeLayout);
            RlReverseParameters = FindViewById<RelativeLayout>(Resource.Id.reverseparametersRelativeLayout);
            RlControllerParameters = FindViewById<RelativeLayout>(Resource.Id.controllerparametersRelativeLayout);
            RlGangCount = FindViewById<RelativeLayout>(Resource.Id.gangcountRelativeLayout);
            RlGangDecrement = FindViewById<RelativeLayout>(Resource.Id.gangdecrementRelativeLayout);
            RlReverse = FindViewById<RelativeLayout>(Resource.Id.reverseRelativeLayout);
            RlReverseSpeed = FindViewById<RelativeLayout>(Resource.Id.reversespeedRelativeLayout);
            RlAssemblyComplete = FindViewById<RelativeLayout>(Resource.Id.assemblycompleteRelativeLayout);
            RlResetConfigTo = FindViewById<RelativeLayout>(Resource.Id.resetconfigRelativeLayout);
            RlSocketSelection = FindViewById<RelativeLayout>(Resource.Id.socketselectionRelativeLayout);
            RlJointType = FindViewById<RelativeLayout>(Resource.Id.jointtypeRelativeLayout);
            RlAudibleAert = FindViewById<RelativeLayout>(Resource.Id.audiblealertRelativeLayout);
            RlAutoJumpToConfig = FindViewById<RelativeLayout>(Resource.Id.autojumptoconfigRelativeLayout);
            RlCycleDelay = FindViewById<RelativeLayout>(Resource.Id.cycadelayRelativeLayout);
            RlConfig = FindViewById<RelativeLayout>(Resource.Id.Configrelativelayout);

            ImgGangParameters = FindViewById<ImageView>(Resource.Id.gangparametersExpandImageView);
            ImgReverseParameters = FindViewById<ImageView>(Resource.Id.reverseparametersExpandImageView);
            ImgControllerParameters = FindViewById<ImageView>(Resource.Id.controllerparametersExpandImageView);
            ImgGangDecrementToggle = FindViewById<ImageView>(Resource.Id.gangdecrementToggleImageView);
            ImgReverseToggle = FindViewById<ImageView>(Resource.Id.reverseToogleImageView);
            ImgAssemblyCompleteToggle = FindViewById<ImageView>(Resource.Id.assemblycompleteToggleImageView);
            ImgAutoJumpToggle = FindViewById<ImageView>(Resource.Id.autojumptoconfigToggleImageView);

            TxtAudibleAlert = FindViewById<TextView>(Resource.Id.audiblealertText);
            TxtJumpToConfig = FindViewById<TextView>(Resource.Id.autojumptoconfigtext);
            TxtResetConfig = FindViewById<TextView>(Resource.Id.resetconfigText);
            TxtSocketSelection = FindViewById<TextView>(Resource.Id.socketselectionText);
            TxtGangCountCommonSettings = FindViewById<TextView>(Resource.Id.gangcountText);
            TxtCycleDelay = FindViewById<TextView>(Resource.Id.cycledelayText);
            TxtReverseSpeed = FindViewById<TextView>(Resource.Id.reversespeedText);
            TxtJointType = FindViewById<TextView>(Resource.Id.jointtypeText);
            TxtConfig = FindViewById<TextView>(Resource.Id.autojumptoConfigtextView);

            ReverseSpeedText = FindViewById<TextView>(Resource.Id.reverseSpeedtExtext);

            // Collapsing here, before any handler is attached, makes every section start closed so
            // that the first tap on a header expands it.
            HideParameters();

            //click methods
            RlAutoJumpToConfig.Click += SendAutoJump;
            // This row opens the configuration picker for auto jump; AutoJumpToConfig and
            // SetAutoJumpIcon make it clickable only while auto jump is on.
            RlConfig.Click += SelectedAutoJumpToConfig;
            RlGangParameters.Click += OpenGangParameters;
            RlReverseParameters.Click += OpenReverseParameters;
            RlControllerParameters.Click += OpenControllerParameters;
            RlAudibleAert.Click += SelectedAudibleAlert;
            RlResetConfigTo.Click += SelectedResetConfig;
            RlJointType.Click += SelectedJointType;
            RlSocketSelection.Click += SelectedSocketSelection;
            RlGangCount.Click += OpenGangCountEditScreen;
            RlCycleDelay.Click += OpenCycleDelayEditScreen;
            RlReverseSpeed.Click += OpenReverseSpeedEditScreen;

            RlReverse.Click += SendDisableReverse;
            RlAssemblyComplete.Click += SendAssemblyComplete;
            RlGangDecrement.Click += SendGangDecrement;
            RlETSMode.Click += OpenETSMode;

			// Population runs inside one try block; if a step throws, the labels and icons after
			// it keep their layout defaults and the earlier ones stay filled.
			if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                try
                {
                    TxtGangCountCommonSettings.Text = AppSettingsFragment.VirtualModeUpdateConfig.Total_Gang_Count.ToString();
                    // The configuration holds the delay in milliseconds; the label shows it
                    // converted to seconds.
                    TxtCycleDelay.Text = Util.MillisecondsToSeconds(AppSettingsFragment.VirtualModeUpdateConfig.CycleDelay) + "sec";

                    SetAudibleAlertText();

                    // ResetTo is one-based, while the stored selection is a zero-based list
                    // position. A value of 0 is shown as configuration 1 with position 0; ResetTo
                    // 3 is shown as "3" and stored as position 2.
                    TxtResetConfig.Text = AppSettingsFragment.VirtualModeUpdateConfig.ResetTo.ToString();
                    if (TxtResetConfig.Text == "0")
                    {
                        TxtResetConfig.Text = "1";
                        Utility.UpdateSelectedResetToConfig(0);
                    }
                    else
                    {
                        TxtResetConfig.Text = AppSettingsFragment.VirtualModeUpdateConfig.ResetTo.ToString();
                        Utility.UpdateSelectedResetToConfig(AppSettingsFragment.VirtualModeUpdateConfig.ResetTo - 1);
                    }

                    // Socket numbers start at 0 and the socket list also starts at 0, so the value
                    // is stored without an offset.
                    TxtSocketSelection.Text = AppSettingsFragment.VirtualModeUpdateConfig.SocketSelection.ToString();
                    Utility.UpdateSelectedSocket(AppSettingsFragment.VirtualModeUpdateConfig.SocketSelection);

                    SetAssemblyCompleteIcon();
                    SetGangDecrementIcon();
                    SetDisableReverseIcon();
                    SetAutoJumpIcon();

                    // Reverse speed is taken from the last entry of ConfigsArray. An empty array
                    // gives index -1, and that error ends up in the catch below.
                    int size = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Count;

                    // Tools rated at 200 or more show the float free speed, and smaller tools show
                    // RPM. OnResume uses the same threshold and must stay in step with this one.
                    if (ModelNumberActivity.ToolMaxTorque >= 200f)
                    {
                        TxtReverseSpeed.Text = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[size - 1].FreeSpeedInFloat.ToString();
                    }
                    else
                    {
                        TxtReverseSpeed.Text = AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[size - 1].FreeSpeedInRPM.ToString();
                    }
                }
                catch (Exception e)
                {
                    var eMsg = e.Message;
                }
            }
        }

        /// <summary>
        /// Closes any open custom alert first, so that only one dialog shows at a time, then asks
        /// for the ETS mode selection. Failures are ignored.
        /// </summary>
        private void ShowETSDialog()
        {
            try
            {
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, "", Resources.GetString(Resource.String.etsmode_selection), false, false, true, this, AlertDialogIdentifiers.ETSMODE_SELECT);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the ETS mode screen with the intent built below.
        /// </summary>
        void OpenETSMode(object sender, EventArgs e)
        {
            var interactable = GetIntentETSMode();
            StartActivity(interactable);
        }

        /// <summary>
        /// Mode and interactivity extras are added only when the ETS flag is exactly "1". Any other
        /// value, even one that leaves the row visible, opens the screen without extras.
        /// </summary>
        private Intent GetIntentETSMode()
        {
            var intent = new Intent(this, typeof(VirtualETSModeActivity));
            if (ModelNumberActivity.ETSQXFeatureEnabled == "1")
            {
                intent.PutExtra("ETSMode", (AppSettingsFragment.VirtualModeUpdateConfig.Cur_RattlerMode).ToString());
                intent.PutExtra("IsInteractable", true);
            }
            return intent;
        }

        private void SendAutoJump(object sender, EventArgs e)
        {
            AutoJumpToConfig();
        }

        /// <summary>
        /// AutoIncrement is 0 when auto jump is off and otherwise holds a one-based configuration
        /// number. Any non-zero value counts as on, so 5 becomes 0. Switching on always starts at
        /// configuration 1 with stored position 0. Switching off also resets the stored position
        /// and label to 1, and it dims and locks the configuration row.
        /// </summary>
        private void AutoJumpToConfig()
        {
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                if (AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement == 0)
                {
                    AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement = 1;
                    Utility.UpdateSelectedJumpToConfig(0);
                    TxtJumpToConfig.Text = "1";
                    ImgAutoJumpToggle.SetImageResource(Resource.Mipmap.toggle_button_on_icon);
                    RlConfig.Clickable = true;
                    TxtJumpToConfig.Alpha = 100;
                    TxtConfig.Alpha = 100;
                }
                else
                {
                    AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement = 0;
                    Utility.UpdateSelectedJumpToConfig(0);
                    TxtJumpToConfig.Text = "1";
                    ImgAutoJumpToggle.SetImageResource(Resource.Mipmap.toggle_button_off_icon);
                    RlConfig.Clickable = false;
                    TxtJumpToConfig.Alpha = (float)0.5;
                    TxtConfig.Alpha = (float)0.5;
                }

                // The "setting applied" dialog is closed 100 ms later by the handler, so it only
                // flashes briefly.
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.behaviour_apply_setting), Resources.GetString(Resource.String.setting_is_applied), false, false, false, this, AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED);
                handler.PostDelayed(() =>
                {
                    CustomAlertDialog.DismissDialog();
                }, 100);
            }
        }

        /// <summary>
        /// Shows the loaded auto jump state without changing it. When off, the label reads " 1" and
        /// the stored position is 0. When on, AutoIncrement 4 shows "4" and stores position 3.
        /// </summary>
        private void SetAutoJumpIcon()
        {
            if (AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement == 0)
            {
                ImgAutoJumpToggle.SetImageResource(Resource.Mipmap.toggle_button_off_icon);
                TxtJumpToConfig.Text = " 1";
                RlConfig.Clickable = false;
                TxtJumpToConfig.Alpha = (float)0.5;
                TxtConfig.Alpha = (float)0.5;
                Utility.UpdateSelectedJumpToConfig(AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement);
            }
            else
            {
                ImgAutoJumpToggle.SetImageResource(Resource.Mipmap.toggle_button_on_icon);
                RlConfig.Clickable = true;
                TxtJumpToConfig.Alpha = 100;
                TxtConfig.Alpha = 100;
                TxtJumpToConfig.Text = AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement.ToString();
                Utility.UpdateSelectedJumpToConfig(AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement - 1);
            }
        }

        private void SendGangDecrement(object sender, EventArgs e)
        {
            SendGangDecrementToTool();
        }

        /// <summary>
        /// Gang decrement is stored as 0 (off) or 32 (on). Any other value is left unchanged and
        /// the icon is not touched.
        /// </summary>
        private void SendGangDecrementToTool()
        {
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                if (AppSettingsFragment.VirtualModeUpdateConfig.GangDecrement == 0)
                {
                    AppSettingsFragment.VirtualModeUpdateConfig.GangDecrement = 32;
                    ImgGangDecrementToggle.SetImageResource(Resource.Mipmap.toggle_button_on_icon);
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig.GangDecrement == 32)
                {
                    AppSettingsFragment.VirtualModeUpdateConfig.GangDecrement = 0;
                    ImgGangDecrementToggle.SetImageResource(Resource.Mipmap.toggle_button_off_icon);
                }
            }
        }

        private void SendAssemblyComplete(object sender, EventArgs e)
        {
            SendAssemblyCompleteTool();
        }

        /// <summary>
        /// Assembly complete is stored as 0 or 1. Any other value is left unchanged by the tap.
        /// </summary>
        private void SendAssemblyCompleteTool()
        {
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                if (AppSettingsFragment.VirtualModeUpdateConfig.AssemblyCompleteFlag == 0)
                {
                    AppSettingsFragment.VirtualModeUpdateConfig.AssemblyCompleteFlag = 1;
                    ImgAssemblyCompleteToggle.SetImageResource(Resource.Mipmap.toggle_button_on_icon);
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig.AssemblyCompleteFlag == 1)
                {
                    AppSettingsFragment.VirtualModeUpdateConfig.AssemblyCompleteFlag = 0;
                    ImgAssemblyCompleteToggle.SetImageResource(Resource.Mipmap.toggle_button_off_icon);
                }
            }
        }

        private void SendDisableReverse(object sender, EventArgs e)
        {
            SendDisableReverseToTool();
        }

        /// <summary>
        /// DisableReverse is 0 when reverse is allowed and 64 when it is disabled, so the icon is
        /// inverted: 64 shows the off icon and dims the reverse speed labels. The speed row itself
        /// stays clickable in both states. Other values are ignored.
        /// </summary>
        private void SendDisableReverseToTool()
        {
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                if (AppSettingsFragment.VirtualModeUpdateConfig.DisableReverse == 0)
                {
                    AppSettingsFragment.VirtualModeUpdateConfig.DisableReverse = 64;
                    ImgReverseToggle.SetImageResource(Resource.Mipmap.toggle_button_off_icon);
                    RlReverseSpeed.Clickable = true;
                    TxtReverseSpeed.Alpha = (float)0.5;
                    ReverseSpeedText.Alpha = (float)0.5;
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig.DisableReverse == 64)
                {
                    AppSettingsFragment.VirtualModeUpdateConfig.DisableReverse = 0;
                    ImgReverseToggle.SetImageResource(Resource.Mipmap.toggle_button_on_icon);
                    RlReverseSpeed.Clickable = true;
                    TxtReverseSpeed.Alpha = 100;
                    ReverseSpeedText.Alpha = 100;
                }
            }
        }

        /// <summary>
        /// Any non-zero DisableReverse is treated as disabled here, not only 64.
        /// </summary>
        private void SetDisableReverseIcon()
        {
            SelectedView = RlReverse;
            if (AppSettingsFragment.VirtualModeUpdateConfig.DisableReverse == 0)
            {
                ImgReverseToggle.SetImageResource(Resource.Mipmap.toggle_button_on_icon);
                RlReverseSpeed.Clickable = true;
                TxtReverseSpeed.Alpha = 100;
                ReverseSpeedText.Alpha = 100;
            }
            else
            {
                ImgReverseToggle.SetImageResource(Resource.Mipmap.toggle_button_off_icon);
                RlReverseSpeed.Clickable = true;
                TxtReverseSpeed.Alpha = (float)0.5;
                ReverseSpeedText.Alpha = (float)0.5;
            }
        }

        /// <summary>
        /// Runs after OnCreate and again on every return from the edit screen, so gang count and
        /// cycle delay are always re-read from the configuration.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            //Added null check for testing purpose
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                TxtGangCountCommonSettings.Text = AppSettingsFragment.VirtualModeUpdateConfig.Total_Gang_Count.ToString();
                // Kept in the field as well, because OpenCycleDelayEditScreen sends this seconds
                // value as the starting value.
                cycleDelay = Util.MillisecondsToSeconds(AppSettingsFragment.VirtualModeUpdateConfig.CycleDelay).ToString();
                TxtCycleDelay.Text = cycleDelay + " sec";

                if (ModelNumberActivity.ToolMaxTorque >= 200f)
                {
                    // A non-zero static value on the edit activity means a new reverse speed is
                    // waiting. It is copied to the label and reset to 0 so it is taken only once.
                    // If the label already shows that value, the static value is left as it is.
                    if (VirtualModeEditToolSettingActivity.ReverseSpeedFloat != 0)
                    {
                        if (TxtReverseSpeed.Text != VirtualModeEditToolSettingActivity.ReverseSpeedFloat.ToString())
                        {
                            TxtReverseSpeed.Text = VirtualModeEditToolSettingActivity.ReverseSpeedFloat.ToString();
                            VirtualModeEditToolSettingActivity.ReverseSpeedFloat = 0;
                        }
                    }
                }
                else
                {
                    if (VirtualModeEditToolSettingActivity.ReverseSpeed != 0)
                    {
                        if (TxtReverseSpeed.Text != VirtualModeEditToolSettingActivity.ReverseSpeed.ToString())
                        {
                            TxtReverseSpeed.Text = VirtualModeEditToolSettingActivity.ReverseSpeed.ToString();
                            VirtualModeEditToolSettingActivity.ReverseSpeed = 0;
                        }
                    }
                }
                // ETS row visibility is rechecked on each resume, since the feature flag is static
                // and can change while this screen is in the background.
                UpdateETSView();
            }
        }

        /// <summary>
        /// Closes any open dialog and shows the restore progress message under the
        /// RESTORE_IN_PROGRESS identifier.
        /// </summary>
        private void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.restore_config_to_factory_settings), Resources.GetString(Resource.String.behaviour_transmit_config_to_tool), false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
        }

        /// <summary>
        /// Only the exact value 32 shows the toggle as on.
        /// </summary>
        private void SetGangDecrementIcon()
        {
            SelectedView = RlGangDecrement;
            if (AppSettingsFragment.VirtualModeUpdateConfig.GangDecrement == 32)
            {
                ImgGangDecrementToggle.SetImageResource(Resource.Mipmap.toggle_button_on_icon);
            }
            else
            {
                ImgGangDecrementToggle.SetImageResource(Resource.Mipmap.toggle_button_off_icon);
            }
        }

        /// <summary>
        /// Any non-zero flag shows the toggle as on.
        /// </summary>
        private void SetAssemblyCompleteIcon()
        {
            SelectedView = RlAssemblyComplete;
            if (AppSettingsFragment.VirtualModeUpdateConfig.AssemblyCompleteFlag == 0)
            {
                ImgAssemblyCompleteToggle.SetImageResource(Resource.Mipmap.toggle_button_off_icon);
            }
            else
            {
                ImgAssemblyCompleteToggle.SetImageResource(Resource.Mipmap.toggle_button_on_icon);
            }
        }

        /// <summary>
        /// Maps the AudibleAlert flag to its label and to the radio position used by the audible
        /// alert dialog: 4 gives Failed at position 2, 16 gives GangComplete at position 1, and
        /// anything else gives Off at position 0. Without a configuration, the label is left as it
        /// is and 0 is returned. SendAudibleAlertTotool maps in the opposite direction.
        /// </summary>
        private int SetAudibleAlertText()
        {
            //Added null check for testing purpose
            int selectedPosition = 0;
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                if (AppSettingsFragment.VirtualModeUpdateConfig.AudibleAlert == 4)
                {
                    TxtAudibleAlert.Text = Resources.GetString(Resource.String.Failed);
                    selectedPosition = 2;
                }
                else if (AppSettingsFragment.VirtualModeUpdateConfig.AudibleAlert == 16)
                {
                    TxtAudibleAlert.Text = Resources.GetString(Resource.String.GangComplete);
                    selectedPosition = 1;
                }
                else
                {
                    TxtAudibleAlert.Text = Resources.GetString(Resource.String.Off);
                    selectedPosition = 0;
                }
            }
            return selectedPosition;
        }

        /// <summary>
        /// All three edit screens share one activity. The SelectedParameter text selects the value
        /// to edit, and the current label text goes along as the starting value. On return,
        /// OnResume re-reads gang count from the configuration.
        /// </summary>
        private void OpenGangCountEditScreen(object o, EventArgs e)
        {
            var intent = new Intent(this, typeof(VirtualModeEditToolSettingActivity));
            intent.PutExtra("SelectedParameter", "Gang Count");
            intent.PutExtra(Constants.KEY_GANGCOUNT_VALUE, TxtGangCountCommonSettings.Text);
            StartActivity(intent);
        }

        private void OpenCycleDelayEditScreen(object o, EventArgs e)
        {
            var intent = new Intent(this, typeof(VirtualModeEditToolSettingActivity));
            intent.PutExtra("SelectedParameter", "Cycle Delay");
            intent.PutExtra(Constants.KEY_CYCLEDELAY_VALUE, cycleDelay);
            StartActivity(intent);
        }

        /// <summary>
        /// The edited speed comes back through the static ReverseSpeed or ReverseSpeedFloat value
        /// that OnResume consumes.
        /// </summary>
        private void OpenReverseSpeedEditScreen(object o, EventArgs e)
        {
            var intent = new Intent(this, typeof(VirtualModeEditToolSettingActivity));
            intent.PutExtra("SelectedParameter", "Reverse Speed");
            intent.PutExtra(Constants.KEY_REVERSESPEED_VALUE, TxtReverseSpeed.Text);
            StartActivity(intent);
        }

        /// <summary>
        /// The list runs from 0 up to and including count: 9 entries normally, or 33 when the tool
        /// display software version starts with "100.". The stored position equals the socket
        /// number because the list starts at 0.
        /// </summary>
        private void SelectedSocketSelection(object sender, EventArgs e)
        {
            List<string> items = new List<string>();

            var count = 8;
            if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null)
            {
                if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("100."))
                {
                    count = 32;
                }
            }
            for (int i = 0; i <= count; i++)
            {
                items.Add(i.ToString());
            }

            CustomAlertDialogWithRadioGroup.ShowDialog(this, Resources.GetString(Resource.String.label_socketselection), GetSelectedSocketSelectionPosition(), items, true, true, this, AlertDialogIdentifiers.SOCKETSELECTION_SELECTED);
        }
        /// <summary>
        /// Configurations are numbered 1 to count, so the list has 8 or 32 entries, and radio
        /// position i stands for configuration i + 1.
        /// </summary>
        private void SelectedResetConfig(object sender, EventArgs e)
        {
            List<string> items = new List<string>();
            var count = 8;
            if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null)
            {
                if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("100."))
                {
                    count = 32;
                }
            }
            for (int i = 1; i <= count; i++)
            {
                items.Add(i.ToString());
            }

            CustomAlertDialogWithRadioGroup.ShowDialog(this, Resources.GetString(Resource.String.behaviour_activate_new_configuration), GetSelectedResetConfigPosition(), items, true, true, this, AlertDialogIdentifiers.RESETCONFIG_SELECTED);
        }

        /// <summary>
        /// Same list as the reset picker. The chosen position comes back through OnOk as
        /// AUTOJUMPTOCONFIG_SELECTED and is stored one-based in AutoIncrement.
        /// </summary>
        private void SelectedAutoJumpToConfig(object sender, EventArgs e)
        {
            List<string> items = new List<string>();
            var count = 8;
            if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion != null)
            {
                if (QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion.StartsWith("100."))
                {
                    count = 32;
                }
            }
            for (int i = 1; i <= count; i++)
            {
                items.Add(i.ToString());
            }

            CustomAlertDialogWithRadioGroup.ShowDialog(this, Resources.GetString(Resource.String.behaviour_autojump_to_configuration),GetSelectedJumpConfigPosition(), items, true, true, this, AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED);
        }

        /// <summary>
        /// Position 0 is Hard and position 1 is Soft, which matches the order in
        /// GetSelectedJointType.
        /// </summary>
        private void SelectedJointType(object sender, EventArgs e)
        {
            List<string> items = new List<string>();

            items.Add("Hard");
            items.Add("Soft");

            CustomAlertDialogWithRadioGroup.ShowDialog(this, Resources.GetString(Resource.String.behaviour_set_joint_type),GetSelectedJointTypePosition(), items, true, true, this, AlertDialogIdentifiers.JOINTTYPE_SELECTED);
        }

        /// <summary>
        /// Collapses the gang, reverse and controller sections and sets their header arrows to
        /// collapsed. The ETS, audible alert, auto jump and cycle delay rows stay visible.
        /// </summary>
        private void HideParameters()
        {
            ImgReverseParameters.SetImageResource(Resource.Mipmap.arrow_collapse_icon);
            ImgGangParameters.SetImageResource(Resource.Mipmap.arrow_collapse_icon);
            ImgControllerParameters.SetImageResource(Resource.Mipmap.arrow_collapse_icon);

            RlGangCount.Visibility = ViewStates.Gone;
            RlGangDecrement.Visibility = ViewStates.Gone;

            RlReverse.Visibility = ViewStates.Gone;
            RlReverseSpeed.Visibility = ViewStates.Gone;

            RlAssemblyComplete.Visibility = ViewStates.Gone;
            RlResetConfigTo.Visibility = ViewStates.Gone;
            RlSocketSelection.Visibility = ViewStates.Gone;
            RlJointType.Visibility = ViewStates.Gone;
        }
        private void SetaudibleAlert()
        {
            if (AppSettingsFragment.VirtualModeUpdateConfig.AudibleAlert == 0)
                TxtAudibleAlert.Text = Resources.GetString(Resource.String.Off);
            else if (AppSettingsFragment.VirtualModeUpdateConfig.AudibleAlert == 1)
                TxtAudibleAlert.Text = Resources.GetString(Resource.String.GangComplete);
            else
                TxtAudibleAlert.Text = Resources.GetString(Resource.String.Failed);

        }
        /// <summary>
        /// The item order Off, GangComplete, Failed must match the positions returned by
        /// SetAudibleAlertText and the list in GetSelectedAudibleAlert. Calling SetAudibleAlertText
        /// for the initial selection also refreshes the label.
        /// </summary>
        void SelectedAudibleAlert(object sender, EventArgs e)
        {
            List<string> audibleAlertItems = new List<string>();
            audibleAlertItems.Add(Resources.GetString(Resource.String.Off));
            audibleAlertItems.Add(Resources.GetString(Resource.String.GangComplete));
            audibleAlertItems.Add(Resources.GetString(Resource.String.Failed));
            CustomAlertDialogWithRadioGroup.ShowDialog(this, Resources.GetString(Resource.String.label_AudibleAlert), SetAudibleAlertText(), audibleAlertItems, true, true, this, AlertDialogIdentifiers.AUDIBLEALERT_SELECTED);
        }

        /// <summary>
        /// Each of these readers returns the stored position for its key and returns 0 when the key
        /// is absent, so a first run preselects the first list entry.
        /// </summary>
        public static int GetSelectedAudibleAlertPosition()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_AUDIBLEALERT))
            {
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_AUDIBLEALERT, 0);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The returned position is also the socket number, because the socket list starts at 0.
        /// </summary>
        public static int GetSelectedSocketSelectionPosition()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_SOCKETSELECTION))
            {
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_SOCKETSELECTION, 0);
            }
            else
            {
                return 0;
            }
        }
  
        /// <summary>
        /// The position is one less than the configuration number shown to the user.
        /// </summary>
        public static int GetSelectedResetConfigPosition()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_RESETCONFIG))
            {
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_RESETCONFIG, 0);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The position is one less than the configuration number. SendAutoJumpToTool adds 1 to it
        /// for the label.
        /// </summary>
        public static int GetSelectedJumpConfigPosition()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_AUTOJUMPTOCONFIG))
            {
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_AUTOJUMPTOCONFIG, 0);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 0 means Hard and 1 means Soft, following the order of the joint type list.
        /// </summary>
        public static int GetSelectedJointTypePosition()
        {
            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_JOINTTYPE))
            {
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_JOINTTYPE, 0);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Each row flips according to its own current IsShown. The arrow then follows the assembly
        /// complete row after the flip: expanded shows the expand icon, collapsed shows the
        /// collapse icon.
        /// </summary>
        private void OpenControllerParameters(object sender, EventArgs e)
        {
            RlAssemblyComplete.Visibility = RlAssemblyComplete.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RlResetConfigTo.Visibility = RlResetConfigTo.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RlSocketSelection.Visibility = RlSocketSelection.IsShown ? ViewStates.Gone : ViewStates.Visible;
            if (RlAssemblyComplete.IsShown)
            {
                ImgControllerParameters.SetImageResource(Resource.Mipmap.arrow_expand_icon);
            }
            else
            {
                ImgControllerParameters.SetImageResource(Resource.Mipmap.arrow_collapse_icon);
            }
        }

        /// <summary>
        /// Same expand and collapse pattern for the reverse rows; the arrow follows RlReverse.
        /// </summary>
        private void OpenReverseParameters(object sender, EventArgs e)
        {
            RlReverse.Visibility = RlReverse.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RlReverseSpeed.Visibility = RlReverseSpeed.IsShown ? ViewStates.Gone : ViewStates.Visible;

            if (RlReverse.IsShown)
            {
                ImgReverseParameters.SetImageResource(Resource.Mipmap.arrow_expand_icon);
            }
            else
            {
                ImgReverseParameters.SetImageResource(Resource.Mipmap.arrow_collapse_icon);
            }
        }

        /// <summary>
        /// Same pattern for the gang rows; the arrow follows RlGangCount.
        /// </summary>
        private void OpenGangParameters(object sender, EventArgs e)
        {
            RlGangCount.Visibility = RlGangCount.IsShown ? ViewStates.Gone : ViewStates.Visible;
            RlGangDecrement.Visibility = RlGangDecrement.IsShown ? ViewStates.Gone : ViewStates.Visible;
            if (RlGangCount.IsShown)
            {
                ImgGangParameters.SetImageResource(Resource.Mipmap.arrow_expand_icon);

            }
            else
            {
                ImgGangParameters.SetImageResource(Resource.Mipmap.arrow_collapse_icon);
            }
        }

        /// <summary>
        /// Turns a dialog position into the key that Utility converts to display text. Positions
        /// outside 0 to 2 throw.
        /// </summary>
        private string GetSelectedAudibleAlert(int position)
        {
            List<string> AudibleAlert = new List<string>();
            AudibleAlert.Add(Constants.KEY_OFF);
            AudibleAlert.Add(Constants.KEY_GANGCOMPLETE);
            AudibleAlert.Add(Constants.KEY_FAILED);
            return AudibleAlert[position];
        }

        /// <summary>
        /// Positions outside 0 to 1 throw.
        /// </summary>
        private string GetSelectedJointType(int position)
        {
            List<string> jointType = new List<string>();
            jointType.Add(Constants.KEY_HARD);
            jointType.Add(Constants.KEY_SOFT);
            return jointType[position];
        }

        /// <summary>
        /// Handles confirmations from the radio-group dialogs. With no configuration loaded,
        /// nothing happens. Identifiers not listed here, such as ETS mode or restore progress, are
        /// ignored.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {
            if (AppSettingsFragment.VirtualModeUpdateConfig != null)
            {
                switch (dialogEnum)
                {
                    case AlertDialogIdentifiers.AUDIBLEALERT_SELECTED:
                        selectedIndex = SelectedIndex;
                        SendAudibleAlertTotool();
                        break;
                    case AlertDialogIdentifiers.SOCKETSELECTION_SELECTED:
                        selectedIndex = SelectedIndex;
                        SendSocketSelectionToTool();
                        break;
                    case AlertDialogIdentifiers.RESETCONFIG_SELECTED:
                        selectedIndex = SelectedIndex;
                        SendResetConfigToTool();
                        break;
                    case AlertDialogIdentifiers.AUTOJUMPTOCONFIG_SELECTED:
                        selectedIndex = SelectedIndex;
                        SendAutoJumpToTool();
                        break;

                    case AlertDialogIdentifiers.JOINTTYPE_SELECTED:
                        selectedIndex = SelectedIndex;
                        SendJointTypeToTool();
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the position and updates the label only; the configuration is not changed.
        /// </summary>
        public void SendJointTypeToTool()
        {
            Utility.UpdateSelectedJointType(selectedIndex);
            TxtJointType.Text = Utility.UpdateJointTypeResourceString(this, GetSelectedJointType(selectedIndex));
        }

        /// <summary>
        /// The zero-based position is stored one-based in AutoIncrement: position 2 shows "3" and
        /// sets AutoIncrement to 3. The label uses the position read back from preferences.
        /// </summary>
        public void SendAutoJumpToTool()
        {
            Utility.UpdateSelectedJumpToConfig(selectedIndex);
            TxtJumpToConfig.Text = (GetSelectedJumpConfigPosition() + 1).ToString();
            AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement = selectedIndex + 1;
        }

        /// <summary>
        /// Same offset as auto jump: position 0 becomes ResetTo 1, and the label is the stored
        /// position plus one.
        /// </summary>
        public void SendResetConfigToTool()
        {
            Utility.UpdateSelectedResetToConfig(selectedIndex);
            TxtResetConfig.Text = (GetSelectedResetConfigPosition() + 1).ToString();
            AppSettingsFragment.VirtualModeUpdateConfig.ResetTo = selectedIndex + 1;
        }

        /// <summary>
        /// No offset is applied: position 5 is socket 5, both in the label and in SocketSelection.
        /// </summary>
        public void SendSocketSelectionToTool()
        {
            Utility.UpdateSelectedSocket(selectedIndex);
            TxtSocketSelection.Text = GetSelectedSocketSelectionPosition().ToString();
            AppSettingsFragment.VirtualModeUpdateConfig.SocketSelection = selectedIndex;
        }

        /// <summary>
        /// Position 0 sets flag 0, position 1 sets 16, and any other position sets 4.
        /// SetAudibleAlertText reads these values back to the same positions.
        /// </summary>
        public void SendAudibleAlertTotool()
        {
            Utility.UpdateSelectedAudibleAlert(selectedIndex);
            TxtAudibleAlert.Text = Utility.UpdateAudibleAlertResourceString(this, GetSelectedAudibleAlert(selectedIndex));
            if (selectedIndex == 0)
            {
                AppSettingsFragment.VirtualModeUpdateConfig.AudibleAlert = 0;
            }
            else if (selectedIndex == 1)
            {
                AppSettingsFragment.VirtualModeUpdateConfig.AudibleAlert = 16;
            }
            else
            {
                AppSettingsFragment.VirtualModeUpdateConfig.AudibleAlert = 4;
            }
        }
    }
}
