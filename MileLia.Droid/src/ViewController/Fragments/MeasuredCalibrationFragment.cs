/*
 * Runs a torque tool calibration screen: it collects a series of tool readings, optionally paired
 * with externally measured readings, lists them, computes a resultant TR value and capability
 * statistics, and can write that resultant to the tool through the serial controller. Rows live in
 * a static list whose final entry is a placeholder with no reading, so averages, counts and cycle
 * totals leave that last entry out. Readings arrive through GetUpdatedData, either inserted
 * straight into the list in tool-only mode or handed to a separate entry activity whose measured
 * value OnResume writes back. SetListViewData rebinds the list and recomputes the resultant and
 * statistics after each change, and confirmation dialogs return through the OnOk overloads to
 * reset, delete, pick a strategy or send.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using Constants = MileLia.Droid.Utilities.Constants;

namespace MileLia.Droid.ViewController.Fragments
{


    /// <summary>
    /// Acts as the listener for its own alert, passcode and strategy dialogs; each dialog calls
    /// back into the matching OnOk overload with an identifier that selects the action to run.
    /// </summary>
    public class MeasuredCalibrationFragment : Android.Support.V4.App.Fragment, View.IOnFocusChangeListener, MainActivity.IFragmentCommunicator, IPasscodeAlertDialogListener, IAlertDialogListener, IRadioGroupAlertDialogListener, ISwipeGestureListener
    {
        /// <summary>
        /// Static, like the other public flags here, so the value outlives this fragment instance;
        /// set when a cycle starts and cleared by ResetTRValues.
        /// </summary>
        public static bool StartReading = false;
        public static bool isStartbtnClicked = false;
        public RecyclerView ToolCalibrationList;
        MeasuredCalibrationAdapter measuredCalibrationAdapter;
        /// <summary>
        /// Shared by every instance of the fragment, so readings survive the fragment being
        /// recreated. The placeholder row is kept as the last element, and the calculations skip it
        /// by position.
        /// </summary>
        public static List<ToolCalibrationModel> toolCalibrationModels = new List<ToolCalibrationModel>();
        EORModel eorInfo;
        UsbSerialPort port;
        /// <summary>
        /// True until a resultant has been written to the tool, and set back to true on reset.
        /// </summary>
        public static bool IsdeleteEnabled = true;
        /// <summary>
        /// Cleared when a new measured reading is applied in OnResume, and set again after a
        /// successful send or a reset.
        /// </summary>
        public static bool isResultantSentToTool = true;
        /// <summary>
        /// Last resultant text shown, kept so InitComp can restore it when the view is rebuilt.
        /// </summary>
        public static string ResultantTR;
        LinearLayoutManager mLayoutManager;
        /// <summary>
        /// When set, this overrides the tool's TrValue both as the displayed current value and as
        /// the base of the resultant; it is parsed with float.Parse, so it must hold numeric text.
        /// </summary>
        public static string CurrentTr;
        Button StartButton;
        TextView MeasuredTextView;
        LinearLayout linearLayout1, linearLayout2;
        LinearLayout ResultantLayout;
        IMenuItem ResetMenuitem;
        /// <summary>
        /// Stays 0 until the first successful send, so the placeholder row's ToolReading is set to
        /// -1 only once per fragment instance; ResetTRValues does not clear it.
        /// </summary>
        int j;
        TextView CurrentVal;
        /// <summary>
        /// Set after a successful send; OnCreateOptionsMenu uses it to show the reset icon at full
        /// alpha.
        /// </summary>
        public static bool iscycleCompleted = false;
        TextView TvToolOnly; TextView tvResultantValue;
        TextView TvTool, TvETA;
        Button btnSend;
        Button SendActive;
        public static bool isToolOnly;
        /// <summary>
        /// Read in OnResume, where only a value above zero is written into the list.
        /// </summary>
        public static float measuredReading;
        /// <summary>
        /// Both limits are copied from the latest row passed to GetUpdatedData and feed the Cp and
        /// Cpk formulas.
        /// </summary>
        float eor_TorqueHighLimit;
        float eor_TorqueLowLimit;
        ToolCalibrationModel pullTrigger;
        /// <summary>
        /// Holds the row chosen in DeleteRecord until the user confirms, when OnOk removes it.
        /// </summary>
        int itemPosition;
        /// <summary>
        /// Created in OnResume and used by SendResultantToTool to delay the follow-up data request.
        /// </summary>
        Android.OS.Handler handler;
        /// <summary>
        /// Index of the row that receives the next measured reading in OnResume; reset to 0 on
        /// strategy selection and on reset.
        /// </summary>
        int i;
        static QxController controller;
        /// <summary>
        /// Adds the placeholder only when the static list is empty, so a new instance keeps the
        /// readings already collected.
        /// </summary>
        public MeasuredCalibrationFragment()
        {
            if (toolCalibrationModels.Count == 0)
            {
                pullTrigger = new ToolCalibrationModel();
                pullTrigger.IsReadingAvailable = false;
                toolCalibrationModels.Add(pullTrigger);
            }
        }

        public void EORData(EORModel eorInfo)
        {
        }
        /// <summary>
        /// Shows the tool's TrValue rounded to two decimals, for example 10.456 becomes 10.46.
        /// </summary>
        public void UpdateCurrentTr()
        {
            CurrentVal.Text = System.MathF.Round(QxToolManager.GetInstance().ToolInfo.TrValue, 2).ToString();
        }
        public override void OnResume()
        {
            base.OnResume();
            handler = new Android.OS.Handler();
            // Runs only when the entry activity flagged a recorded reading and the value is
            // positive; the flag is cleared at the end so a later resume does not apply the same
            // reading twice.
            if (EnterMeasuredReadingsActivity.isMeasuredReadingRecorded && measuredReading > 0)
            {
                ResetMenuitem.Icon.Alpha = 250;
                isResultantSentToTool = false;
                // Writes the measured value into row i and then advances i, so successive readings
                // fill consecutive rows.
                toolCalibrationModels[i].ETA = measuredReading;
                i = i + 1;
                SetListViewData();
                btnSend.Visibility = ViewStates.Gone;
                SendActive.Visibility = ViewStates.Visible;
                EnterMeasuredReadingsActivity.isMeasuredReadingRecorded = false;

                ToolCalibrationList.ScrollToPosition(i);

            }
        }
        public void OnCancel()
        {

        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The controller and layout manager are created only when a serial port is available.
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this.Context, port);
                mLayoutManager = new LinearLayoutManager(Context);
            }
            HasOptionsMenu = true;
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            menu.Clear();
            inflater.Inflate(Resource.Menu.statistics_menu, menu);
            ResetMenuitem = menu.GetItem(0);
            // Alpha values are on the 0 to 255 scale: 150 dims the reset icon when disconnected or
            // mid-cycle, and 250 shows it fully once a cycle has completed.
            if (!QxController.IsConnected)
            {
                menu.GetItem(0).Icon.Alpha = 150;
            }
            else
            {
                if (iscycleCompleted)
                {
                    ResetMenuitem.Icon.Alpha = 250;
                }
                else
                {
                    menu.GetItem(0).Icon.Alpha = 150;
                }
            }
            base.OnCreateOptionsMenu(menu, inflater);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
           
            View view = inflater.Inflate(Resource.Layout.measuredCalibrationfragment_layout, container, false);
            InitComp(view);
            
            return view;
        }
        /// <summary>
        /// Closes any open dialog first, so only one alert is shown at a time.
        /// </summary>
        public void ShowPopUp()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.alert_dialog_title), GetString(Resource.String.direction_update_message_text), false, true, true, this, AlertDialogIdentifiers.DIRECTION_SELECTED);

        }
        /// <summary>
        /// Also records the row's torque limits for the statistics. In measured mode the row goes
        /// to the entry activity and returns through OnResume; in tool-only mode it is inserted
        /// just before the placeholder. Any exception is swallowed.
        /// </summary>
        public void GetUpdatedData(ToolCalibrationModel listData)
        {
            try
            {
                eor_TorqueHighLimit = listData.HighTorqueValue;
                eor_TorqueLowLimit = listData.LowTorqueValue;
                if (!isToolOnly)
                {
                    EnterMeasuredReadingsActivity.EnterMeasuredReadings(listData);
                    Intent intent = new Intent(Context, typeof(EnterMeasuredReadingsActivity));
                    intent.PutExtra("ToolReading", listData.ToolReading);
                    StartActivity(intent);
                }
                else
                {
                    // Inserting at Count - 1 keeps the placeholder last; with two readings and the
                    // placeholder (Count 3), the new row goes to index 2 and the placeholder moves
                    // to index 3.
                    toolCalibrationModels.Insert(toolCalibrationModels.Count - 1, listData);
                    ResultantLayout.Visibility = ViewStates.Gone;
                    SetListViewData();
                    ToolCalibrationList.ScrollToPosition(i);
                }

            }
            catch (System.Exception ex)
            {

            }

        }
        /// <summary>
        /// The message shows a one-based step number, so position 0 reads as step 1; the removal
        /// itself waits for OnOk with DELETEALLSTEPS.
        /// </summary>
        public void DeleteRecord(int position)
        {
            itemPosition = position;
            CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.delete_step_title), GetString(Resource.String.step_delete) + (position + 1) + GetString(Resource.String.step_delete_message), false, true, true, this, AlertDialogIdentifiers.DELETEALLSTEPS);

        }
        /// <summary>
        /// Builds a new adapter on every call rather than updating the old one, then recomputes the
        /// resultant and the statistics from the current list.
        /// </summary>
        public void SetListViewData()
        {
            measuredCalibrationAdapter = new MeasuredCalibrationAdapter(this, toolCalibrationModels);
            ToolCalibrationList.SetAdapter(measuredCalibrationAdapter);

            measuredCalibrationAdapter.NotifyDataSetChanged();

            ResetMenuitem.Icon.Alpha = 250;
            CalculateResultantData();
            CalculateStatistics();
        }
        /// <summary>
        /// Computes process capability indices from the readings: Cp = (high - low) / (6 sigma) and
        /// Cpk = the smaller of (high - mean) / (3 sigma) and (mean - low) / (3 sigma). Results are
        /// stored in StatisticsActivity's static fields.
        /// </summary>
        private void CalculateStatistics()
        {
            int count = toolCalibrationModels.Count;
            if (toolCalibrationModels.Count > 1)
            {

                double toolReading = 0;
                float measuredReading = 0;
                double averageToolReading = 0;
                float averageMeasuredReading = 0;
                double NumeratorForTool = 0;
                double NumeratorForMeasured = 0;
                foreach (var model in toolCalibrationModels)
                {
                    // The comparison is by reference, so only the placeholder object at the end is
                    // skipped.
                    if (model == toolCalibrationModels[toolCalibrationModels.Count - 1])
                        continue;

                    toolReading = model.ToolReading + toolReading;
                    measuredReading = model.ETA + measuredReading;
                }
                // The sums and the divisor both leave out the placeholder. For
                // example, tool readings 20, 21 and 19 with a placeholder give Count 4 and an
                // average of 60 / 3 = 20.
                averageToolReading = toolReading / (toolCalibrationModels.Count - 1);
                averageMeasuredReading = measuredReading / (toolCalibrationModels.Count - 1);
                foreach (var model in toolCalibrationModels)
                {
                    // Rows with a zero tool reading are left out of the squared deviations,
                    // although they still count in the averages above.
                    if (model.ToolReading != 0 && model != toolCalibrationModels[toolCalibrationModels.Count - 1])
                    {
                        NumeratorForTool = NumeratorForTool + ((model.ToolReading - averageToolReading) * (model.ToolReading - averageToolReading));
                        NumeratorForMeasured = NumeratorForMeasured + ((model.ETA - averageMeasuredReading) * (model.ETA - averageMeasuredReading));
                    }
                }
                if (!isToolOnly)
                {
                    // Sample deviation with divisor Count - 2, which is the number of readings
                    // minus one. Readings 20, 21 and 19 give squared deviations 0 + 1 + 1 = 2,
                    // then 2 / 2 = 1 and sigma 1; with a single reading the divisor is zero and
                    // double arithmetic yields NaN or infinity instead of throwing.
                    double BelowSquareTool = System.Math.Sqrt(NumeratorForTool / (toolCalibrationModels.Count - 2));
                    double BelowSquareMeasured = System.Math.Sqrt(NumeratorForMeasured / (toolCalibrationModels.Count - 2));
                    // With limits 23 and 18, mean 20 and sigma 1, the upper index is (23 - 20) / 3
                    // = 1 and the lower is (20 - 18) / 3 = 0.67, so Cpk is 0.67.
                    double upperCPKToolReading = (eor_TorqueHighLimit - averageToolReading) / (BelowSquareTool * 3);
                    double loweCPKToolReading = (averageToolReading - eor_TorqueLowLimit) / (BelowSquareTool * 3);
                    StatisticsActivity.cpkToolReading = loweCPKToolReading > upperCPKToolReading ? upperCPKToolReading : loweCPKToolReading;
                    double upperCPKMeasuredReading = (eor_TorqueHighLimit - averageMeasuredReading) / (BelowSquareMeasured * 3);
                    double lowerCPKMeasuredReading = (averageMeasuredReading - eor_TorqueLowLimit) / (BelowSquareMeasured * 3);
                    StatisticsActivity.cpkMeasuredReading = lowerCPKMeasuredReading > upperCPKMeasuredReading ? upperCPKMeasuredReading : lowerCPKMeasuredReading;

                    // With the same numbers, Cp is (23 - 18) / 6 = 0.83.
                    StatisticsActivity.cpToolReading = (eor_TorqueHighLimit - eor_TorqueLowLimit) / (6 * BelowSquareTool);
                    StatisticsActivity.cpMeasuredReading = (eor_TorqueHighLimit - eor_TorqueLowLimit) / (6 * BelowSquareMeasured);
                }
                else
                {
                    // Tool-only mode repeats the calculation for the tool readings alone and
                    // leaves the measured-reading indices untouched.
                    double BelowSquareTool = System.Math.Sqrt(NumeratorForTool / (toolCalibrationModels.Count - 2));
                    double upperCPKToolReading = (eor_TorqueHighLimit - averageToolReading) / (BelowSquareTool * 3);
                    double loweCPKToolReading = (averageToolReading - eor_TorqueLowLimit) / (BelowSquareTool * 3);

                    StatisticsActivity.cpkToolReading = loweCPKToolReading > upperCPKToolReading ? upperCPKToolReading : loweCPKToolReading;

                    StatisticsActivity.cpToolReading = (eor_TorqueHighLimit - eor_TorqueLowLimit) / (6 * BelowSquareTool);

                }
            }
        }
        /// <summary>
        /// Scales the current TR by the ratio of average measured reading to average tool reading,
        /// again leaving the placeholder out of sums and divisor.
        /// </summary>
        private void CalculateResultantData()
        {
            if (toolCalibrationModels.Count > 1)
            {
                tvResultantValue.Visibility = ViewStates.Visible;
                double toolReading = 0;
                float measuredReading = 0;
                double averageToolReading = 0;
                float averageMeasuredReading = 0;

                foreach (var model in toolCalibrationModels)
                {
                    if (model == toolCalibrationModels[toolCalibrationModels.Count - 1])
                        continue;

                    toolReading = model.ToolReading + toolReading;
                    measuredReading = model.ETA + measuredReading;
                }
                averageToolReading = toolReading / (toolCalibrationModels.Count - 1);
                averageMeasuredReading = measuredReading / (toolCalibrationModels.Count - 1);
                // CurrentTr takes precedence; the tool's TrValue is used only when CurrentTr is
                // null and tool information exists, and otherwise the text is left as it was.
                if (CurrentTr != null)
                {
                    // For example, CurrentTr "10" with average measured 22 and average tool 20
                    // gives 10 × 1.1 = "11.00".
                    tvResultantValue.Text = (float.Parse(CurrentTr) * (averageMeasuredReading / averageToolReading)).ToString("0.00");
                    ResultantTR = tvResultantValue.Text;
                }
                else if(QxToolManager.GetInstance().ToolInfo!=null)
                {
                    tvResultantValue.Text = (QxToolManager.GetInstance().ToolInfo.TrValue * (averageMeasuredReading / averageToolReading)).ToString("0.00");
                    ResultantTR = tvResultantValue.Text;
                }
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int itemId = item.ItemId;
            switch (itemId)
            {
                case Resource.Id.action_reset:
                    // Reset asks for confirmation only when the list shows rows and the first row
                    // has a non-zero tool reading; the item counts as handled either way.
                    if (ToolCalibrationList.ChildCount > 0 && toolCalibrationModels[0].ToolReading != 0)
                    {
                        CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.reset_steplist_title) + "?", GetString(Resource.String.reset_steplist_message), false, true, true, this, AlertDialogIdentifiers.RESET_TR);
                    }
                    return true;
                case Resource.Id.action_statistics:
                    Intent intent = new Intent(Context, typeof(StatisticsActivity));
                    // The cycle count excludes the placeholder row.
                    intent = intent.PutExtra("CycleCount", (toolCalibrationModels.Count - 1));
                    StartActivity(intent);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Looks up the views and restores the screen from the static list: with no readings it
        /// shows the start layout, otherwise the list, plus the resultant in measured mode. Any
        /// exception is swallowed.
        /// </summary>
        public void InitComp(View view)
        {
            try
            {
                ToolCalibrationList = view.FindViewById<RecyclerView>(Resource.Id.calibration_list);
                StartButton = view.FindViewById<Button>(Resource.Id.btn_start_calibration);
                linearLayout1 = view.FindViewById<LinearLayout>(Resource.Id.linearLayout1);
                linearLayout2 = view.FindViewById<LinearLayout>(Resource.Id.linearLayout2);
                ResultantLayout = view.FindViewById<LinearLayout>(Resource.Id.ResultantLayout);
                StartButton.Click += RecordReadings;
                MeasuredTextView = view.FindViewById<TextView>(Resource.Id.TvMeasuredUnitName);
                CurrentVal = view.FindViewById<TextView>(Resource.Id.tvCurrentVal);
                tvResultantValue = view.FindViewById<TextView>(Resource.Id.tvResultantValue);
                btnSend = view.FindViewById<Button>(Resource.Id.btnSend);
                TvToolOnly = view.FindViewById<TextView>(Resource.Id.TvToolOnlyUnitName);
                SendActive = view.FindViewById<Button>(Resource.Id.btnSendActive);

                ToolCalibrationList.SetLayoutManager(mLayoutManager);
                if (toolCalibrationModels.Count <= 1)
                {
                    DisconnectedUI();
                }
                else
                {
                    linearLayout1.Visibility = ViewStates.Gone;
                    linearLayout2.Visibility = ViewStates.Visible;
                    ToolCalibrationList.Visibility = ViewStates.Visible;

                    measuredCalibrationAdapter = new MeasuredCalibrationAdapter(this, toolCalibrationModels);
                    ToolCalibrationList.SetAdapter(measuredCalibrationAdapter);
                    measuredCalibrationAdapter.NotifyDataSetChanged();
                    // Strategy 0 is the measured mode, the only mode where the stored resultant
                    // and the active send button are restored.
                    if (GetSelectedCalibrationPosition() == 0)
                    {
                        SendActive.Visibility = ViewStates.Visible;
                        btnSend.Visibility = ViewStates.Gone;
                        tvResultantValue.Visibility = ViewStates.Visible;
                        tvResultantValue.Text = ResultantTR;
                    }
                    else
                    {
                        ResultantLayout.Visibility = ViewStates.Gone;

                    }
                }
                TvTool = view.FindViewById<TextView>(Resource.Id.TvUnitName);
                SendActive.Click += SendTRToTool;
                if (!QxController.IsConnected)
                {
                    StartButton.Alpha = 0.5f;
                }

                // A stored CurrentTr wins over the tool's live TrValue for the displayed current
                // value.
                if (!string.IsNullOrEmpty(CurrentTr))
                {
                    CurrentVal.Text = CurrentTr;
                }
                else
                {
                    if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        CurrentVal.Text = System.MathF.Round(QxToolManager.GetInstance().ToolInfo.TrValue, 2).ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Only asks for confirmation; the write happens in SendResultantToTool once OnOk receives
        /// SEND.
        /// </summary>
        private void SendTRToTool(object sender, EventArgs e)
        {

            CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.new_tool_tr_title), GetString(Resource.String.new_tool_tr_message) + " " + tvResultantValue.Text + " " + GetString(Resource.String.new_tool_tr_message_complete), false, true, true, this, AlertDialogIdentifiers.SEND);
        }
        /// <summary>
        /// Shows the start layout and hides the list, resultant and active send button; used when
        /// only the placeholder row exists.
        /// </summary>
        public void DisconnectedUI()
        {
            linearLayout1.Visibility = ViewStates.Visible;
            linearLayout2.Visibility = ViewStates.Gone;
            ToolCalibrationList.Visibility = ViewStates.Gone;
            SendActive.Visibility = ViewStates.Gone;
            btnSend.Visibility = ViewStates.Visible;
            tvResultantValue.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// When connected, starts a cycle and asks the user to choose a calibration strategy; the
        /// choice returns through the OnOk overload that takes an index. When disconnected, the
        /// start button is dimmed.
        /// </summary>
        private void RecordReadings(object sender, EventArgs e)
        {
            if (QxController.IsConnected)
            {

                Utility.UpdateCalibration(0);
                StartReading = true;
                isStartbtnClicked = true;
                linearLayout1.Visibility = ViewStates.Gone;
                linearLayout2.Visibility = ViewStates.Visible;
                ToolCalibrationList.Visibility = ViewStates.Visible;
                List<string> list = new List<string>();
                SpannableString s = new SpannableString(GetString(Resource.String.step));
                // The spans cover the first 11 and 13 characters, so these resource strings must
                // be at least that long, because Android rejects a span end past the text.
                s.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.White), 0, 11, SpanTypes.ExclusiveExclusive);
                SpannableString s1 = new SpannableString(GetString(Resource.String.record_readings_title));
                s1.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.LightGray), 0, 13, SpanTypes.ExclusiveExclusive);
                list.Add(s + "\n" + s1);
                list.Add(GetString(Resource.String.record_readings_message) + "\n" + GetString(Resource.String.record_flow));
                // The dialog opens with the stored strategy preselected.
                AlertDialogToolCalibration.ShowDialog(Context, GetString(Resource.String.select_calibration_strategy_title), GetSelectedCalibrationPosition(), list, true, true, this, AlertDialogIdentifiers.STRATEGY_SELECTED);

                SetListViewData();
            }
            else
            {
                StartButton.Alpha = 0.5f;
            }
        }
        /// <summary>
        /// Reads the saved strategy index from preferences and returns 0 when none has been saved.
        /// </summary>
        public static int GetSelectedCalibrationPosition()
        {

            if (MileLiaApplication.GetPreferences(MileLiaApplication.Instance).Contains(Constants.PREFERENCEKEY_CALIBRATRION))
                return MileLiaApplication.GetPreferences(MileLiaApplication.Instance).GetInt(Constants.PREFERENCEKEY_CALIBRATRION, 0);

            return 0;
        }
        /// <summary>
        /// Passcode dialogs come back here; other identifiers are ignored.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            if (dialogEnum == AlertDialogIdentifiers.PASS_CODE)
                ValidateToolPasscode(passcode);
        }
        /// <summary>
        /// A valid passcode retries the send, which runs the range and permission checks again.
        /// </summary>
        private void ValidateToolPasscode(string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                SendResultantToTool();
            }
        }
        /// <summary>
        /// Handles confirmed alerts by identifier: dismiss, reset, delete the row stored in
        /// itemPosition, or send.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            if (dialogEnum == AlertDialogIdentifiers.DIRECTION_SELECTED)
            {
                CustomAlertDialog.DismissDialog();
            }
            else if (dialogEnum == AlertDialogIdentifiers.RESET_TR)
            {
                ResetTRValues();
            }
            else if (dialogEnum == AlertDialogIdentifiers.DELETEALLSTEPS)
            {

                // Removing a row before the next-row index i moves i back by one, keeping OnResume
                // writing into the right slot.
                toolCalibrationModels.RemoveAt(itemPosition);
                if (itemPosition < i)
                    i = i - 1;
                // When only the placeholder remains, the reset icon is dimmed; SetListViewData
                // then raises it to 250 again.
                if (toolCalibrationModels.Count == 1)
                {
                    ResetMenuitem.Icon.Alpha = 150;
                }
                SetListViewData();
            }
            else if (dialogEnum == AlertDialogIdentifiers.SEND)
            {
                SendResultantToTool();
            }


        }
        /// <summary>
        /// Returns the screen and all shared state to a fresh cycle: one placeholder row, index 0,
        /// cleared flags and zeroed statistics. Any exception is swallowed.
        /// </summary>
        public void ResetTRValues()
        {
            try
            {
                ToolCalibrationList.Visibility = Android.Views.ViewStates.Gone;
                linearLayout1.Visibility = Android.Views.ViewStates.Visible;
                linearLayout2.Visibility = Android.Views.ViewStates.Gone;
                StartReading = false;
                IsdeleteEnabled = true;
                toolCalibrationModels.Clear();
                pullTrigger = new ToolCalibrationModel();
                pullTrigger.IsReadingAvailable = false;
                toolCalibrationModels.Add(pullTrigger);
                isStartbtnClicked = false;
                tvResultantValue.Visibility = Android.Views.ViewStates.Gone;
                btnSend.Visibility = Android.Views.ViewStates.Visible;
                SendActive.Visibility = ViewStates.Gone;
                i = 0;
                iscycleCompleted = false;
                isResultantSentToTool = true;
                StatisticsActivity.cpToolReading = 0;
                StatisticsActivity.cpkToolReading = 0;
                StatisticsActivity.cpMeasuredReading = 0;
                StatisticsActivity.cpkMeasuredReading = 0;
            }
            catch (System.Exception ex)
            {

            }
        }
        /// <summary>
        /// Accepts the resultant only within ±20% of the tool's factory TR; a factory value of 10
        /// allows 8 to 12. Out-of-range values show a warning, and missing write permission opens
        /// the passcode dialog instead.
        /// </summary>
        public void SendResultantToTool()
        {
            float number = float.Parse(tvResultantValue.Text);

            double TRApplyHighLimit = QxToolManager.GetInstance().ToolInfo.FactoryTrValue * 0.20 + QxToolManager.GetInstance().ToolInfo.FactoryTrValue;
            double TRApplyLowLimit = QxToolManager.GetInstance().ToolInfo.FactoryTrValue - QxToolManager.GetInstance().ToolInfo.FactoryTrValue * 0.20;
            if (number >= TRApplyLowLimit && number <= TRApplyHighLimit)
            {
                // With permission, the resultant is written, flags record the completed cycle,
                // deletes are disabled and the list is rebound.
                if (QxToolManager.GetInstance().ValidateWritePermissions())
                {
                    CurrentVal.Text = tvResultantValue.Text;
                    controller.SendTRVlaueToTool(tvResultantValue.Text);
                    isResultantSentToTool = true;
                    SendActive.Visibility = ViewStates.Visible;
                    iscycleCompleted = true;
                    if (j == 0)
                    {
                        toolCalibrationModels[toolCalibrationModels.Count - 1].ToolReading = -1;
                        j = 1;
                    }
                    IsdeleteEnabled = false;
                    measuredCalibrationAdapter = new MeasuredCalibrationAdapter(this, toolCalibrationModels);
                    ToolCalibrationList.SetAdapter(measuredCalibrationAdapter);
                    measuredCalibrationAdapter.NotifyDataSetChanged();
                    // Requests calibration data 80 ms after the write instead of at once.
                    handler.PostDelayed(new Java.Lang.Runnable(() =>
                    {
                        controller.GetUserCalibrationData(40);
                    }), 80);
                }
                else
                {
                    CustomPasscodeAlertDialog.ShowPasscodeDialog(Context, this, AlertDialogIdentifiers.PASS_CODE);
                }
            }
            else
            {
                CustomAlertDialog.ShowDialog(Context, GetString(Resource.String.alert_dialog_title), GetString(Resource.String.new_tool_tr_warning_text), false, false, true, this, AlertDialogIdentifiers.WARNING_MESSAGE);
            }

        }
        /// <summary>
        /// Returns true only when measuredReading exactly equals the row-i tool reading plus 20%,
        /// rounded to two decimals; a tool reading of 20 gives "24.00", so only 24 matches.
        /// </summary>
        private bool ValidateToolMeasuredReading()
        {
            double toolmeasuredreadingLowLimit = (toolCalibrationModels[i].ToolReading * 0.20) + toolCalibrationModels[i].ToolReading;
            string toolmeasuredreading = toolmeasuredreadingLowLimit.ToString("0.00");
            if (measuredReading == (float.Parse(toolmeasuredreading)))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Stores the chosen strategy, sets the column headers and mode for measured (0) or
        /// tool-only (1) readings, restarts the reading index and rebinds the list.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {
            if (dialogEnum == AlertDialogIdentifiers.STRATEGY_SELECTED)
            {
                Utility.UpdateCalibration(SelectedIndex);
                ToolCalibrationList.Visibility = ViewStates.Visible;
                if (SelectedIndex == 0)// set for torque tool along with measured reading
                {
                    MeasuredTextView.Visibility = ViewStates.Visible;
                    MeasuredTextView.Text = GetString(Resource.String.measured_reading_text);
                    TvTool.Text = GetString(Resource.String.tool_reading_text);
                    TvTool.Visibility = ViewStates.Visible;
                    TvToolOnly.Visibility = ViewStates.Gone;
                    isToolOnly = false;
                    ResultantLayout.Visibility = ViewStates.Visible;
                    i = 0;
                }
                else if (SelectedIndex == 1)// set for torque tool only (without measured reading)
                {
                    MeasuredTextView.Visibility = ViewStates.Gone;
                    TvToolOnly.Visibility = ViewStates.Gone;
                    TvTool.Visibility = ViewStates.Visible;
                    isToolOnly = true;
                    i = 0;
                }
                SetListViewData();
            }


        }

        public void OpenActivity()
        {

        }

        /// <summary>
        /// These interface callbacks have empty bodies, so calls to them have no effect here.
        /// </summary>
        public void PassDataToFragment(string responseCode) { }

        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams) { }
        public void ToolInfo(List<ToolInformation> ToolInfo){}
        public void Refresh(List<ToolCalibrationModel> model) { }

        /// <summary>
        /// Focus changes are received but not acted on.
        /// </summary>
        public void OnFocusChange(View v, bool hasFocus)
        {

        }
    }
}
