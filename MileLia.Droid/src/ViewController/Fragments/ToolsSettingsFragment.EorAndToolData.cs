/*
 * Shows tool results and configuration in the settings screen, handles its menu and dialogs, and
 * starts resets of tool configuration 1. Tool callbacks such as EORData, ToolConfigurationParams,
 * UpdateProgress and PassDataToFragment wrap their view work in RunOnUiThread, so they can be
 * called from any thread. EORData shows the end-of-run footer, and UpdateEORUI colours angle and
 * torque against their limits and then sets the overall cycle status. The configuration path
 * stores the received data, then runs UpdateUi, UpdateToolSettingsView, UpdateETSView and
 * ConnectToTool. Most decisions read the shared QxToolManager singleton, mainly its UpdateConfig.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Text;
using MileLia.Droid.Controller;
using MileLia.Droid.Utilities;
using MileLia.Droid.CustomDialogs;
using MileLia.Model;
using MileLia.Utilities;
using MileLia.Droid.Interface;
using Android.Graphics;

namespace MileLia.Droid.ViewController.Fragments
{
    public partial class ToolsSettingsFragment : Android.Support.V4.App.Fragment,
       View.IOnClickListener,
       MainActivity.IFragmentCommunicator, IRadioGroupAlertDialogListener, IPasscodeAlertDialogListener, IAlertDialogListener, ISwipeGestureListener, View.IOnTouchListener
    {
        /// <summary>
        /// Callback contract for code that must react when tool configuration is updated; it is
        /// given a response code and a page number.
        /// </summary>
        public interface IOnToolConfigurationUpdateListener
        {
            void UpdateToolConfiguration(string responseCode, int pageNumber);
        }

        #region EOR Message UI Logic

        /// <summary>
        /// Marks the peak angle as below its low limit: orange text, a "too low" icon tinted the
        /// same orange, and the icon shown. The icon is hidden while its image and tint change and
        /// made visible again at the end.
        /// </summary>
        private void SetEORFailedCycle_AngleLowLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.eor_angle_too_low_small);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#F18D05"));
            EORAngleLimitImage.Alpha = 100f;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Marks the peak angle as above its high limit, using the red colour and "too high" icon,
        /// in the same steps as the low-limit case.
        /// </summary>
        private void SetEORFailedCycle_AngleHighLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Visibility = ViewStates.Gone;
            EORAngleLimitImage.SetImageResource(Resource.Drawable.eor_angle_too_high_small);
            EORAngleLimitImage.SetColorFilter(Android.Graphics.Color.ParseColor("#E54028"));
            EORAngleLimitImage.Alpha = 100f;
            EORAngleLimitImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Sets the overall failed look: red outer border and the not-okay status icon.
        /// </summary>
        private void FailedCycle()
        {
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_outer_bound_red);
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.not_okay_small);
            CycleStatusImage.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Resets the torque readout to the in-range look: white text and no limit icon.
        /// </summary>
        private void SetEORSuccessCycle_TorqueLimit()
        {
            TxtEORTorqueLimit.SetTextColor(Android.Graphics.Color.White);
            EORTorqueLimitImage.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Sets the overall success look: okay icon and the normal outer border.
        /// </summary>
        private void SuccessCycle()
        {
            CycleStatusImage.Visibility = ViewStates.Gone;
            CycleStatusImage.SetImageResource(Resource.Drawable.okay_small);
            CycleStatusImage.Visibility = ViewStates.Visible;
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_outer_bound);
        }

        /// <summary>
        /// Resets the angle readout to the in-range look. It also puts back the normal outer
        /// border, which is why UpdateEORUI sets the overall status after the limit checks.
        /// </summary>
        private void SetEORSuccessCycle_AngleLimit()
        {
            TxtEORAngleLimit.SetTextColor(Android.Graphics.Color.White);
            EORCycleStatusLayout.SetBackgroundResource(Resource.Drawable.eor_outer_bound);
            EORAngleLimitImage.Visibility = ViewStates.Gone;
        }

        #endregion

        /// <summary>
        /// Closing the end-of-run footer brings back the normal footer in its place.
        /// </summary>
        private void OnEORCloseIconClick(object sender, EventArgs e)
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Runs on the UI thread. Max is set before Progress because a progress bar clamps progress
        /// to its current max; with an old max of 5 and a new total of 10, a progress of 8 would
        /// otherwise be stored as 5.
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
        /// Each menu item opens its own activity and returns true to mark the selection as handled;
        /// any other item returns false so other handlers can take it.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent intent = null;

            switch (item.ItemId)
            {
                case Resource.Id.menu_info:
                    intent = new Intent(mActivity, typeof(ToolInfoActivity));
                    StartActivity(intent);
                    return true;

                case Resource.Id.menu_save:
                    intent = new Intent(mActivity, typeof(SaveConfigurationActivity));
                    StartActivity(intent);
                    return true;

                case Resource.Id.menu_restore:
                    intent = new Intent(mActivity, typeof(LoadConfigurationActivity));
                    StartActivity(intent);
                    return true;

                case Resource.Id.menu_eor:
                    intent = new Intent(mActivity, typeof(EndOfRunActivity));
                    StartActivity(intent);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the fragment's cached tool info and configuration, then refreshes the settings
        /// and ETS views on the UI thread.
        /// </summary>
        public void updateDisconnectUI()
        {
            toolDetails = null;
            GenConfigParams = null;
            ConfigurationParams = null;

            mActivity.RunOnUiThread(() =>
            {
                UpdateToolSettingsView();
                UpdateETSView();
            });
        }

        /// <summary>
        /// Sends a response code from the tool layer to the UI. The update_ui code clears the tool
        /// state. Every code is shown in the bottom bar. A disconnect code, compared without case,
        /// closes any open dialog. A content-too-long code shows a warning after 3 seconds.
        /// Exceptions are swallowed, including the one a null code would cause.
        /// </summary>
        public void PassDataToFragment(string responseCode)
        {
            try
            {
                if (responseCode.Equals(Resources.GetString(Resource.String.update_ui)))
                {
                    updateDisconnectUI();
                }

                mActivity.RunOnUiThread(() =>
                {
                    mActivity.SetBottomBarNotifications(responseCode);

                    try
                    {
                        if (responseCode.Equals(
                            Resources.GetString(Resource.String.qxConnectionDisconnected),
                            System.StringComparison.OrdinalIgnoreCase))
                        {
                            CustomAlertDialog.DismissDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                });

                if (responseCode.Equals(Resources.GetString(Resource.String.ContentOverMaxLength)))
                {
                    // Waits 3000 ms on the handler before showing the warning on the UI thread.
                    handler.PostDelayed(() =>
                    {
                        mActivity.RunOnUiThread(() =>
                        {
                            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.alert), responseCode, false, false, true, this, AlertDialogIdentifiers.WARNING_MESSAGE);
                        });
                    }, 3000);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Keeps a reference to the tool information list. updateDisconnectUI sets it back to null.
        /// </summary>
        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
            this.toolDetails = ToolInfo;
        }

        /// <summary>
        /// Receives a configuration read from the tool and sets the manager's
        /// ReadConfigurationRequest flag. It then refreshes the toolbar and views on the UI thread.
        /// </summary>
        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
            this.GenConfigParams = generalConfigParams;
            this.ConfigurationParams = configParams;

            QxToolManager.GetInstance().ReadConfigurationRequest = true;

            mActivity.RunOnUiThread(() =>
            {
                if (null != QxToolManager.GetInstance().ToolInfo)
                {
                    // ActiveToolConfiguration is zero-based, so index 0 gives the settings text
                    // followed by "1". With no tool info yet, the waiting message is shown.
                    mActivity.SetToolbarTitle(Resources.GetString(Resource.String.settings) + " " + (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration + 1));
                }
                else
                {
                    mActivity.SetToolbarTitle(Resources.GetString(Resource.String.tool_waiting_msg));
                }

                
                // UpdateUi runs first, so the stored strategy and torque units change before the
                // settings and ETS views refresh. ConnectToTool follows, and the last bottom-bar
                // message is shown again.
                UpdateUi();
                UpdateToolSettingsView();
                UpdateETSView();
                ConnectToTool();
                mActivity.SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
            });
        }



        /// <summary>
        /// Invalidates the options menu so it is rebuilt. It then stores the strategy from
        /// UpdateConfig: with 0 or 1 steps that is the config's own strategy. With 2 steps it
        /// chooses index 2 only for torque followed by angle in industrial mode, then refreshes the
        /// ETS view. The display unit is stored whenever UpdateConfig exists.
        /// </summary>
        private void UpdateUi()
        {
            mActivity.InvalidateOptionsMenu();
            
            if(null != QxToolManager.GetInstance().UpdateConfig)
            { 
                switch (QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps)
                {
                    case 0:
                        Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                        Utility.UpdateSelectedStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                        break;

                    case 1:
                        Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                        Utility.UpdateSelectedStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy);
                        break;

                    case 2:
                        // The first step must resolve to torque and ConfigsArray[0], the second
                        // step, to angle. The user mode is compared without case.
                        if (QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0 &&
                          Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy).Equals(Constants.KEY_TORQUE) &&
                             Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].Strategy).Equals(Constants.KEY_ANGLE) &&
                                 Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                        {
                            Utility.UpdateSelectedStrategy(2);
                            mActivity.RunOnUiThread(() =>
                            {
                                UpdateETSView();
                            });
                        }
                        break;
                }
                Utility.UpdateSelectedTorqueUnits(QxToolManager.GetInstance().UpdateConfig.DisplayUnit);
            }
        }


        /// <summary>
        /// Rebuilds the settings views from UpdateConfig. With no config, for example after a
        /// disconnect, the views are still rebuilt. With 0 or 1 steps they are rebuilt directly.
        /// Other step counts, and a 2-step config that is not torque-then-angle, leave the views as
        /// they are.
        /// </summary>
        private void UpdateToolSettingsView()
        {
            if (null != QxToolManager.GetInstance().UpdateConfig)
            {
                switch (QxToolManager.GetInstance().UpdateConfig.Cur_Num_Steps)
                {
                    case 0:
                        UpdateViews();
                        break;

                    case 1:
                        UpdateViews();
                        break;

                    case 2:
                        if (null != QxToolManager.GetInstance().UpdateConfig.ConfigsArray
                            && QxToolManager.GetInstance().UpdateConfig.ConfigsArray.Count > 0 &&
                                Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.Strategy).Equals(Constants.KEY_TORQUE) &&
                                  Util.CurrentToolStrategy(QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].Strategy).Equals(Constants.KEY_ANGLE))
                        {
                            // In assembly mode a torque-then-angle config is shown by its second
                            // step's strategy. Other modes select strategy index 2.
                            if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
                            {
                                Utility.UpdateSelectedStrategy(QxToolManager.GetInstance().UpdateConfig.ConfigsArray[0].Strategy);
                                UpdateViews();
                            }
                            else
                            {
                                Utility.UpdateSelectedStrategy(2);
                                UpdateViews();
                            }
                        }
                        break;
                }
            }
            else
            {
                UpdateViews();
            }
        }

        /// <summary>
        /// Shows the advanced settings panel in place of the default and torque-angle panels, and
        /// sets EnableConfigMenu.
        /// </summary>
        private void  UpdateToolAdvanceSettings()
        {
            
            LLDefaultToolSettings.Visibility = ViewStates.Gone;
            LLToolTorqueAnlge.Visibility = ViewStates.Gone;
            LLToolAdvanceSettings.Visibility = ViewStates.Visible;
            EnableConfigMenu = true;
        }

        /// <summary>
        /// Collapses every advanced row in both the standard and torque-angle layouts, and turns
        /// the expand arrow back to pointing down.
        /// </summary>
        private void HideAdvanceViews()
        {
            RLFreeSpeed.Visibility = ViewStates.Gone;
            RLShiftDownSpeed.Visibility = ViewStates.Gone;
            RLShiftDownPoint.Visibility = ViewStates.Gone;
            RLTorqueThreshold.Visibility = ViewStates.Gone;
            RLStepTimeOut.Visibility = ViewStates.Gone;
            RLAccleration.Visibility = ViewStates.Gone;
            RLAngleLowLimit.Visibility = ViewStates.Gone;
            rlAngleHighLimit.Visibility = ViewStates.Gone;

            RlTaFreeSpeed.Visibility = ViewStates.Gone;
            RlTaAnglehighLimit.Visibility = ViewStates.Gone;
            RlTaAngleLowLimit.Visibility = ViewStates.Gone;
            RlTaTorqueHighLimt.Visibility = ViewStates.Gone;
            RlTaTorqueFreeSpeed.Visibility = ViewStates.Gone;

            ImgTorqueAdvancedHide.SetBackgroundResource(Resource.Drawable.down_arrow_512);
        }

        #region Dialog

        /// <summary>
        /// Text result of a dialog. Only the passcode dialog is handled: its entered text goes to
        /// passcode validation.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string text)
        {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
            {
                ValidateToolPasscode(text);
            }
        }

        public void OnCancel()
        {
            CustomAlertDialog.DismissDialog();
        }

        /// <summary>
        /// Resets configuration 1 at once when the manager already grants write permission.
        /// Otherwise it asks for a passcode, and the answer comes back through OnOk(dialogEnum,
        /// text) into ValidateToolPasscode, which makes the same controller call. Without a
        /// controller, a send failure is shown in the bottom bar instead.
        /// </summary>
        private void ResetConfig1InTool()
        {
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                if (null != controller)
                {                    
                    ShowProgressDialog();
                    controller.ResetConfiguration1(QxToolManager.GetInstance().ToolConfiguration, 0);
                }
                else
                {
                    mActivity.SetBottomBarNotifications(Resources.GetString(Resource.String.commandsend_failed));
                }
            }
            else
            {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(mActivity, this, AlertDialogIdentifiers.PASS_CODE);
            }            
        }


        /// <summary>
        /// Only a passcode the manager accepts leads to the reset; a wrong one shows a warning
        /// dialog and sends nothing.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                if (null != controller)
                {
                    ShowProgressDialog();
                    controller.ResetConfiguration1(QxToolManager.GetInstance().ToolConfiguration, 0);
                }
                else
                {
                    mActivity.SetBottomBarNotifications(Resources.GetString(Resource.String.commandsend_failed));
                }                
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.wrong_passcode));
            }
        }

        /// <summary>
        /// Closes any open dialog before showing the restore-in-progress warning, so dialogs do not
        /// pile up.
        /// </summary>
        private void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.warning),
                                                 Resources.GetString(Resource.String.restore_in_progress),
                                                 false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
        }

        /// <summary>
        /// Shows a message under the VALIDATE_TOOL_CONFIG identifier; confirming it does nothing
        /// further in OnOk.
        /// </summary>
        private void ShowValidationDialog(string message)
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.warning),
                                                 message,
                                                 false, false, true, this, AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG);
        }

        /// <summary>
        /// Asks the user about switching to ETS mode; confirming it is handled in OnOk(dialogEnum).
        /// Any exception while showing the dialog is swallowed.
        /// </summary>
        private void ShowETSDialog()
        {
            try
            {
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(mActivity, "",
                                                     Resources.GetString(Resource.String.etsmode_select),
                                                     false, true, true, this, AlertDialogIdentifiers.ETSMODE_SELECT);
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Confirmation without extra data. For ETS mode it pushes the ToolSetupFragment under its
        /// tag, sets the title, and checks the ETS navigation item when the host is a MainActivity.
        /// A warning is simply dismissed. VALIDATE_TOOL_CONFIG needs no action.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {

            switch (dialogEnum)
            {
                case AlertDialogIdentifiers.ETSMODE_SELECT:
                    String tag = Constants.KEY_ETSSETUP_FRAGMENT;
                    FragmentHelper.PushFragments(mActivity, tag, new ToolSetupFragment(), true);
                     mActivity.SetToolbarTitle(Resources.GetString(Resource.String.ets));
                     MainActivity mainActivity;
                     if((mainActivity = Activity as MainActivity) != null)
                     {
                        mainActivity.navigationView.SetCheckedItem(Resource.Id.ETS);
                     }
                    break;
                case AlertDialogIdentifiers.WARNING_MESSAGE:
                    CustomAlertDialog.DismissDialog();
                    break;

                case AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG:
                    break;
            }
        }

        /// <summary>
        /// Strategy chosen from a list. The index is stored, and if a config exists its strategy is
        /// set with Target 0.0 for index 0 and 1.0 for any other index. The labels then update, the
        /// advanced rows collapse and the views are rebuilt.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {
            if (dialogEnum == AlertDialogIdentifiers.STRATEGY_SELECTED)
            {
                Utility.UpdateSelectedStrategy(SelectedIndex);

                
                if (null != QxToolManager.GetInstance().UpdateConfig)
                {
                    QxToolManager.GetInstance().UpdateConfig.Strategy = SelectedIndex;
                    if (SelectedIndex == 0)
                      QxToolManager.GetInstance().UpdateConfig.Target = 0.0f;
                    else
                        QxToolManager.GetInstance().UpdateConfig.Target = 1.0f;
                }
                
                TxtStrategySelected.Text = Utility.UpdateSelectedStrategyResourceString(mActivity, Utility.GetSelectedStrategy());
                TxtTaStrategySelected.Text = Utility.UpdateSelectedStrategyResourceString(mActivity, Utility.GetSelectedStrategy());
                HideAdvanceViews();
                UpdateViews();
            }
        }
        #endregion

        #region EOR FAIL Status UI
        // Update EOR message UI
        private void UpdateEORUI(EORModel eorData)
        {

            // The gang progress bar starts hidden and is shown again below only when a total gang
            // count is present.
            EORGangCountProgressbarImage.Visibility = ViewStates.Gone;

            // Angle is shown as received; torque is rounded to two decimals with " NM" added, so
            // 12.3456 becomes "12.35 NM".
            TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
            TxtEORTorqueLimit.Text = System.MathF.Round(eorData.EOR_Peak_Torque, 2).ToString() + " NM";

            // The first four branches cover both values outside their limits. Any other case
            // checks each value on its own. For example, an angle of 20 with limits 30–90 and a
            // torque of 15 within 10–20 gives an orange angle and white torque.
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                SetEORFailedCycle_AngleLowLimit();
            }
            else if (eorData.EOR_Peak_Angle > eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim && eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
                SetEORFailedCycle_TorqueHighLimit();
            }
            else if (eorData.EOR_Peak_Angle > eorData.EOR_Angle_High_Lim && eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                SetEORFailedCycle_TorqueLowLimit();
            }
            else
            {
                ValidateEORAngleUI(eorData);
                ValidateEORTorqueUI(eorData);
            }

            // The overall status comes from the fault codes, not the limits. It is set after the
            // limit colouring because the angle success step resets the border, which would
            // otherwise overwrite a red failed border.
            if (Utility.ValidateEORFaultCodes(eorData))
            {
                FailedCycle();
            }
            else
            {
                SuccessCycle();
            }
            // A total of 0 leaves the bar hidden; otherwise progress and text such as "3/10" are
            // shown.
            if (eorData.CL_Total_GangCount != 0)
            {
                EORGangCountProgressbarImage.Visibility = ViewStates.Visible;
                UpdateProgress(eorData.CL_Gang_Count, eorData.CL_Total_GangCount);
                TxtGangCount.Text = eorData.CL_Gang_Count.ToString() + "/" + eorData.CL_Total_GangCount.ToString();
            }
            
        }

        /// <summary>
        /// Low limit is checked before high, and values equal to a limit pass, since both
        /// comparisons are strict: with limits 30–90, 30 and 90 are both in range.
        /// </summary>
        private void ValidateEORAngleUI(EORModel eorData)
        {
            if (eorData.EOR_Peak_Angle < eorData.EOR_Angle_Low_Lim)
            {
                SetEORFailedCycle_AngleLowLimit();
                return;
            }
            
            if (eorData.EOR_Peak_Angle > eorData.EOR_Angle_High_Lim)
            {
                SetEORFailedCycle_AngleHighLimit();
                return;
            }

            SetEORSuccessCycle_AngleLimit();
        }

        /// <summary>
        /// Same checks and order as the angle: below low, then above high, otherwise in range; a
        /// value equal to a limit passes.
        /// </summary>
        private void ValidateEORTorqueUI(EORModel eorData)
        {            
            if (eorData.EOR_Peak_Torque < eorData.EOR_Torque_Low_Lim)
            {
                SetEORFailedCycle_TorqueLowLimit();
                return;
            }
            
            if (eorData.EOR_Peak_Torque > eorData.EOR_Torque_High_Lim)
            {
                SetEORFailedCycle_TorqueHighLimit();
                return;
            }

            SetEORSuccessCycle_TorqueLimit();
        }
        #endregion
        #region Swipe Gesture Logic
        /// <summary>
        /// Touches go to the gesture detector and are consumed only while the end-of-run footer is
        /// visible; otherwise false is returned so normal touch handling continues.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            bool retVal = false;
            if (EORFooterLayout.Visibility == ViewStates.Visible)
            {
                _detector.OnTouchEvent(e);
                retVal = true;

            }
            return retVal;
        }

        /// <summary>
        /// Opens the end-of-run activity, the same screen as the menu_eor item.
        /// </summary>
        public void OpenActivity()
        {
            Intent intent = new Intent(mActivity, typeof(EndOfRunActivity));
            StartActivity(intent);
        }
        #endregion
        #region Pass Data From Tool Function

        /// <summary>
        /// Stores the latest result and, on the UI thread, swaps in the end-of-run footer and
        /// renders a non-null result. Each call schedules its own hide 4000 ms later, even for
        /// null. Results at 0 s and 3 s therefore have the footer hidden at 4 s, one second after
        /// the second result.
        /// </summary>
        public void EORData(EORModel eorInfo)
        {
            eorData = new EORModel();
            eorData = eorInfo;

            mActivity.RunOnUiThread(() =>
            {
                if (eorInfo != null)
                {
                    // IsShown also accounts for hidden parent views, so the footers are swapped
                    // only when the end-of-run footer is not already on screen.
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
        #endregion
    }
}
