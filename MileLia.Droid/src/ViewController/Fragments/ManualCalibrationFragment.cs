/*
 * Shows the tool's factory and user values for TR and ASC side by side, lets the user edit the
 * user values with the activity's own keyboard, and writes them to the connected tool over the
 * serial controller. InitComp fills the fields from QxToolManager's ToolInfo, or with "0" when
 * there is none, and wires touch and click handlers that focus a field and open the keyboard.
 * SendUserValueToTool picks which value to send from whichever field holds focus. It checks that
 * value against ±20% of the factory value, then sends it directly if write permission is granted,
 * or after a passcode dialog if not. Dialog results come back through the OnOk overloads and are
 * routed by their AlertDialogIdentifiers value. Every write is followed by a delayed
 * GetUserCalibrationData(40) request.
 */
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using System;
using System.Collections.Generic;

namespace MileLia.Droid.ViewController.Fragments
{
    public class ManualCalibrationFragment : Fragment, View.IOnFocusChangeListener, MainActivity.IFragmentCommunicator, IPasscodeAlertDialogListener, IAlertDialogListener, IRadioGroupAlertDialogListener, ISwipeGestureListener
    {
        EditText currentValue, AscCurrentValue;
        TextView txtTRValue, AscFactoryValue;
        UsbSerialPort port;
        Button TrReset, AscReset;
        /// <summary>
        /// Static, so one controller is shared by every instance of this fragment; it stays null
        /// until ConnectToTool runs while Constants.SerialPort is set, which is why the send paths
        /// retry ConnectToTool first.
        /// </summary>
        static QxController controller;
        public static bool TextWatcherIsEnabled;
        Handler handler;
        Android.InputMethodServices.Keyboard customKeyboard;
        Android.InputMethodServices.KeyboardView mKeyboardView;
        private ToolCalibrationActivity _context;
        LinearLayout MainlinearLayout;
        public static bool IsTrReset;

        public ManualCalibrationFragment(ToolCalibrationActivity context)
        {
            _context = context;
        }

        /// <summary>
        /// The parameterless constructor leaves _context null; OnCreate then recovers it from the
        /// hosting activity, so both construction paths end with the same context.
        /// </summary>
        public ManualCalibrationFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Only fills _context when the other constructor did not; if the host is not a
            // ToolCalibrationActivity, the cast yields null and later keyboard calls on _context
            // would fail.
            if (_context == null) _context = Activity as ToolCalibrationActivity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Use this to return your custom view for this Fragment
            View view = inflater.Inflate(Resource.Layout.layout_calibration_manual, container, false);
            // Created on the thread running OnCreateView, so the PostDelayed callbacks in the send
            // and reset paths run on the UI thread and may touch views and dialogs.
            handler = new Handler();

            InitComp(view);
            return view;
        }
        /// <summary>
        /// Takes the port shared through Constants. With no port, both port and the static
        /// controller are left as they were.
        /// </summary>
        void ConnectToTool()
        {
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this.Context, port);
            }
        }
        public override void OnStart()
        {
            base.OnStart();
            try
            {
                if (QxController.IsConnected)
                {
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Binds the views, attaches handlers and the per-field text watchers, connects to the
        /// tool, then fills all four fields.
        /// </summary>
        void InitComp(View view)
        {
            MainlinearLayout = view.FindViewById<LinearLayout>(Resource.Id.MainlinearLayout);

            currentValue = view.FindViewById<EditText>(Resource.Id.CurrentEditText);
            txtTRValue = view.FindViewById<TextView>(Resource.Id.FactoryTRTextView);
            AscFactoryValue = view.FindViewById<TextView>(Resource.Id.FactoryAscTextView);
            AscCurrentValue = view.FindViewById<EditText>(Resource.Id.CurrentAscTextView);
            TrReset = view.FindViewById<Button>(Resource.Id.TrReset);
            AscReset = view.FindViewById<Button>(Resource.Id.AscReset);
            AscReset.Click += ResetASCToFactory;
            TrReset.Click += ResetTRToFactory;
            this.currentValue.AddTextChangedListener(new TrCalibrationEditText(currentValue));
            this.currentValue.OnFocusChangeListener = this;
            this.AscCurrentValue.AddTextChangedListener(new ASCCalibrationEditText(AscCurrentValue));
            this.AscCurrentValue.OnFocusChangeListener = this;
            // The system soft keyboard is suppressed on both fields; input comes from the keyboard
            // that the activity opens through OpenKeyboard.
            this.AscCurrentValue.ShowSoftInputOnFocus = false;
            this.currentValue.ShowSoftInputOnFocus = false;
            currentValue.SetSelection(currentValue.Text.Length);
            AscCurrentValue.SetSelection(AscCurrentValue.Text.Length);
            ConnectToTool();
            MainlinearLayout.Click += DismissKeyBoard;
            currentValue.Click += AddFocus;
            currentValue.Touch += TouchTextField;
            AscCurrentValue.Touch += TouchASCField;
            AscCurrentValue.Click += AddFocus;
            // TR values are rounded to two decimals for display (12.3456 shows as 12.35), while
            // ASC values are shown exactly as ToolInfo holds them. With no ToolInfo every field
            // reads "0", so the ±20% checks later accept only 0.
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                currentValue.Text = MathF.Round(QxToolManager.GetInstance().ToolInfo.TrValue, 2).ToString();
                txtTRValue.Text = MathF.Round(QxToolManager.GetInstance().ToolInfo.FactoryTrValue, 2).ToString();
                AscCurrentValue.Text = QxToolManager.GetInstance().ToolInfo.UserAngleScaleConstant.ToString();
                AscFactoryValue.Text = QxToolManager.GetInstance().ToolInfo.AngleScaleConstant.ToString();
            }
            else
            {
                currentValue.Text = "0";
                txtTRValue.Text = "0";
                AscCurrentValue.Text = "0";
                AscFactoryValue.Text = "0";
            }
        }
        /// <summary>
        /// Focusing the field matters beyond looks: SendUserValueToTool and ClearTextView decide
        /// which value they act on by checking IsFocused.
        /// </summary>
        void TouchTextField(object sender, View.TouchEventArgs e)
        {
            currentValue.RequestFocus();
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                AscCurrentValue.FocusedByDefault = false;
            ToolCalibrationActivity.isTextPreexists = true;
            this._context.OpenKeyboard();

        }
        void TouchASCField(object sender, View.TouchEventArgs e)
        {
            AscCurrentValue.RequestFocus();
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                currentValue.FocusedByDefault = false;
            ToolCalibrationActivity.isTextPreexists = true;
            this._context.OpenKeyboard();
        }

        void DismissKeyBoard(object sender, EventArgs e)
        {
            _context.HideKeyBoard();
        }
        void AddFocus(object sender, EventArgs e)
        {
            _context.OpenKeyboard();
        }


        /// <summary>
        /// Copies the TR value published as a static by MeasuredCalibrationFragment into the
        /// editable field; it is not validated or sent here.
        /// </summary>
        public void SetTRCurrentValue()
        {
            currentValue.Text = MeasuredCalibrationFragment.ResultantTR;

        }
        /// <summary>
        /// With neither field focused, nothing happens. Otherwise the order is: connection, range
        /// check, then write permission. An out-of-range value is reset to "0" and reported before
        /// any permission check.
        /// </summary>
        public void SendUserValueToTool()
        {
            if (controller == null) ConnectToTool();
            if (currentValue.IsFocused)
            {
                if (QxController.IsConnected)
                {

                    if (ValidateTRData())
                    {
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            SendTRValues();
                        }
                        else
                        {
                            // The identifier here is only a routing key: OnOk maps
                            // STEPSNOTCONFIGUREDDIALOG to ValidateToolPasscodeTR, which sends the
                            // TR value once the passcode is accepted.
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(this.Context, this, AlertDialogIdentifiers.STEPSNOTCONFIGUREDDIALOG);
                        }

                    }
                    else
                    {
                        currentValue.Text = "0";
                        ToolCalibrationActivity.isTextPreexists = true;
                        CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_Failed), GetString(Resource.String.String_IncorrectInput), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    }
                }
                else
                {
                    CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_Failed), GetString(Resource.String.String_ReplugTool), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                }
            }
            else if (AscCurrentValue.IsFocused)
            {
                if (QxController.IsConnected)
                {
                    if (ValidateData())
                    {
                        if (QxToolManager.GetInstance().ValidateWritePermissions())
                        {
                            SendASCValues();
                        }
                        else
                        {
                            // PASS_CODE routes to ValidateToolPasscode in OnOk, which sends the
                            // ASC value on a correct passcode.
                            CustomPasscodeAlertDialog.ShowPasscodeDialog(this.Context, this, AlertDialogIdentifiers.PASS_CODE);
                        }


                    }
                    else
                    {
                        AscCurrentValue.Text = "0";
                        ToolCalibrationActivity.isTextPreexists = true;
                        CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_Failed), GetString(Resource.String.String_IncorrectInput), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    }
                }
                else
                {
                    CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_Failed), GetString(Resource.String.String_ReplugTool), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                }

            }
        }

        /// <summary>
        /// The field text is sent as typed; the range check happens earlier, in SendUserValueToTool
        /// or its passcode path. Both timers start together, so the read-back request fires at 80
        /// ms, well before the verifying dialog is dismissed at 2000 ms.
        /// </summary>
        void SendTRValues()
        {
            controller.SendTRVlaueToTool(currentValue.Text);

            CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_Calibration), GetString(Resource.String.String_VerifyingTrValue), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
            handler.PostDelayed(() =>
            {
                CustomAlertDialog.DismissDialog();
            }, 2000);

            handler.PostDelayed(() =>
            {
                controller.GetUserCalibrationData(40); //Portal id has been changed now 40
            }, 80);
        }
        /// <summary>
        /// Same sequence as SendTRValues, for the ASC field: send, show the verifying dialog,
        /// request user calibration data after 80 ms, dismiss the dialog after 2000 ms.
        /// </summary>
        void SendASCValues()
        {
            controller.SendAscVlaueToTool(AscCurrentValue.Text);
            CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_Calibration), GetString(Resource.String.String_VerifyingTrValue), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
            handler.PostDelayed(() =>
            {
                CustomAlertDialog.DismissDialog();
            }, 2000);
            handler.PostDelayed(() =>
            {
                controller.GetUserCalibrationData(40); //Portal id has been changed now 40
            }, 80);
        }

        /// <summary>
        /// With permission, asks for confirmation (RESET_TR, handled in OnOk). Without it, asks for
        /// a passcode under INVALIDPASSCODE_TR; a correct passcode leads to the same confirmation.
        /// </summary>
        private void ResetTRToFactory(object sender, EventArgs e)
        {
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_ToolResetting), GetString(Resource.String.String_AreYouWantTrReset), false, true, true, this, AlertDialogIdentifiers.RESET_TR);
            }
            else
            {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this.Context, this, AlertDialogIdentifiers.INVALIDPASSCODE_TR);
            }

        }

        /// <summary>
        /// Same gate as ResetTRToFactory: confirmation is RESET_ASC, and the passcode dialog uses
        /// WARNING_MESSAGE, which OnOk routes to ValidateToolResetPasscodeASC.
        /// </summary>
        private void ResetASCToFactory(object sender, EventArgs e)
        {
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_ToolSetting), GetString(Resource.String.String_ToolResetAsc), false, true, true, this, AlertDialogIdentifiers.RESET_ASC);
            }
            else
            {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this.Context, this, AlertDialogIdentifiers.WARNING_MESSAGE);
            }

        }
        /// <summary>
        /// Accepts the user TR only within ±20% of the factory TR, bounds included. Example:
        /// factory 10 gives maxtr 12 and mintr 8, so 12 passes and 12.01 fails. A negative factory
        /// value makes mintr greater than maxtr, so nothing passes.
        /// </summary>
        public bool ValidateTRData()
        {
            bool isCorrectValue;
            try
            {
                if (string.IsNullOrEmpty(currentValue.Text))
                {
                    // An empty field shows this dialog and returns false at once.
                    CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_Failed), GetString(Resource.String.String_IncorrectInput), false, true, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    return false;
                }

                // float.Parse uses the current culture and throws on text it cannot read; the
                // catch turns that into false.
                float maxTR = float.Parse(currentValue.Text);
                float factoryTR = float.Parse(txtTRValue.Text);
                float maxtr = factoryTR * 0.20f + factoryTR;
                float mintr = factoryTR - factoryTR * 0.20f;
                if (maxTR <= maxtr && maxTR >= mintr)
                {
                    isCorrectValue = true;
                }
                else
                {
                    isCorrectValue = false;
                }
            }
            catch (Exception ex)
            {
                isCorrectValue = false;
            }
            return isCorrectValue;
        }

        /// <summary>
        /// Same ±20% rule as ValidateTRData, applied to the ASC pair. There is no separate empty
        /// check: an empty field makes float.Parse throw, and the catch returns false.
        /// </summary>
        public bool ValidateData()
        {
            try
            {
                float userAsc = float.Parse(AscCurrentValue.Text);
                float factoryASC = float.Parse(AscFactoryValue.Text);
                float maxtr = factoryASC * 0.20f + factoryASC;
                float mintr = factoryASC - factoryASC * 0.20f;
                if (userAsc <= maxtr && userAsc >= mintr)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Empties only the focused field and restores the other from ToolInfo. The TR value is
        /// restored unrounded here, unlike the two-decimal display set in InitComp.
        /// </summary>
        public void ClearTextView()
        {
            if (currentValue.IsFocused)
            {
                currentValue.SetText("", TextView.BufferType.Editable);
                AscCurrentValue.Text = QxToolManager.GetInstance().ToolInfo.UserAngleScaleConstant.ToString();

            }
            else if (AscCurrentValue.IsFocused)
            {
                currentValue.Text = QxToolManager.GetInstance().ToolInfo.TrValue.ToString();
                AscCurrentValue.SetText("", TextView.BufferType.Editable);
            }

        }

        public void PassDataToFragment(string responseCode)
        {
        }

        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
        }

        /// <summary>
        /// Both parameters are ignored; only the factory ASC display is refreshed from
        /// QxToolManager's current ToolInfo.
        /// </summary>
        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {


            AscFactoryValue.Text = QxToolManager.GetInstance().ToolInfo.AngleScaleConstant.ToString();

        }

        public void EORData(EORModel eorInfo)
        {

        }

        /// <summary>
        /// Routes passcode results by the identifier they were opened with. PASS_CODE and
        /// STEPSNOTCONFIGUREDDIALOG send the ASC or TR value. WARNING_MESSAGE and
        /// INVALIDPASSCODE_TR open the ASC or TR reset confirmation.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            switch (dialogEnum)
            {
                case AlertDialogIdentifiers.PASS_CODE:
                    ValidateToolPasscode(passcode);
                    break;
                case AlertDialogIdentifiers.STEPSNOTCONFIGUREDDIALOG:
                    ValidateToolPasscodeTR(passcode);
                    break;
                case AlertDialogIdentifiers.WARNING_MESSAGE:
                    ValidateToolResetPasscodeASC(passcode);
                    break;
                case AlertDialogIdentifiers.INVALIDPASSCODE_TR:
                    ValidateToolResetPasscodeTR(passcode);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// On a correct passcode, sends the TR value that was already range-checked before the
        /// passcode dialog opened.
        /// </summary>
        private void ValidateToolPasscodeTR(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                SendTRValues();
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.String_InCorrectPasscode));
            }
        }
        /// <summary>
        /// On a correct passcode, shows the ASC reset confirmation, whose OK arrives in the
        /// single-argument OnOk as RESET_ASC.
        /// </summary>
        private void ValidateToolResetPasscodeASC(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_ToolSetting), GetString(Resource.String.String_ToolResetAsc), false, true, true, this, AlertDialogIdentifiers.RESET_ASC);
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.String_InCorrectPasscode));
            }

        }
        /// <summary>
        /// On a correct passcode, shows the TR reset confirmation, whose OK arrives in the
        /// single-argument OnOk as RESET_TR.
        /// </summary>
        private void ValidateToolResetPasscodeTR(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_ToolResetting), GetString(Resource.String.String_AreYouWantTrReset), false, true, true, this, AlertDialogIdentifiers.RESET_TR);
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.String_InCorrectPasscode));
            }

        }
        /// <summary>
        /// On a correct passcode, sends the ASC value that was already range-checked before the
        /// passcode dialog opened.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                SendASCValues();
            }
            else
            {
                ShowValidationDialog(Resources.GetString(Resource.String.String_InCorrectPasscode));
            }
        }

        /// <summary>
        /// Dismisses whatever dialog is showing first, so the error message replaces it instead of
        /// stacking on top.
        /// </summary>
        private void ShowValidationDialog(string message)
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(Context, Resources.GetString(Resource.String.String_InvalidInputHeader), message, false, false, true, this, AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG);

        }
        public void OnCancel()
        {
            CustomAlertDialog.DismissDialog();
        }

        /// <summary>
        /// Handles the reset confirmations. The factory text is copied into the user field and sent
        /// without the ±20% check; by that rule's own bounds, a non-negative factory value is
        /// always within range of itself.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            if (controller == null) ConnectToTool();
            switch (dialogEnum)
            {
                case AlertDialogIdentifiers.RESET_TR:
                    if (QxController.IsConnected)
                    {
                        // The field is overwritten before sending, so the send and the displayed
                        // value use the same text.
                        currentValue.Text = txtTRValue.Text;
                        controller.SendTRVlaueToTool(currentValue.Text);
                        handler.PostDelayed(() =>
                        {
                            controller.GetUserCalibrationData(40); //Portal id has been changed now 40
                        }, 80);
                        // Publishes the new TR to MeasuredCalibrationFragment so the other
                        // calibration screen sees the reset value.
                        MeasuredCalibrationFragment.CurrentTr = currentValue.Text;
                    }
                    else
                    {
                        CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_Failed), GetString(Resource.String.String_ReplugTool), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    }

                    break;
                case AlertDialogIdentifiers.RESET_ASC:
                    if (QxController.IsConnected)
                    {
                        AscCurrentValue.Text = AscFactoryValue.Text;
                        controller.SendAscVlaueToTool(AscCurrentValue.Text);
                        // The ASC reset requests read-back after 20 ms, not 80 ms, and shows no
                        // verifying dialog.
                        handler.PostDelayed(() =>
                        {
                            controller.GetUserCalibrationData(40); //Portal id has been changed now 40
                        }, 20);
                    }
                    else
                    {
                        CustomAlertDialog.ShowDialog(this.Context, GetString(Resource.String.String_Failed), GetString(Resource.String.String_ReplugTool), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    }
                    break;
            }
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {

        }
        public void OpenActivity()
        {

        }
        /// <summary>
        /// Intentionally empty: the fragment never tracks focus changes and instead checks
        /// IsFocused when a value is sent or cleared.
        /// </summary>
        public void OnFocusChange(View v, bool hasFocus)
        {

        }

    }
}
