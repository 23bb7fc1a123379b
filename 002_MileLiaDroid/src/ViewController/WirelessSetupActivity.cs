using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using static MileLia.Utilities.Util;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Wireless setup (Tool setup row): the PAN ID is edited in EditToolSettingsActivity, the RF
    /// channel and transmit power are chosen from lists. Each is written to page 50 and shown
    /// again from the page the tool reads back.
    /// </summary>
    [Activity(Label = "WirelessSetupActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class WirelessSetupActivity : BaseActivity, IResponseListener, IPasscodeAlertDialogListener, IAlertDialogListener, IRadioGroupAlertDialogListener, IEORListener
    {
        /// <summary>The tool stores channels 11 to 26 as 0 to 15.</summary>
        const int RF_CHANNEL_OFFSET = 11;
        /// <summary>Transmit power levels; the restore code keeps the level within 4.</summary>
        const int TRANSMIT_POWER_LEVELS = 5;
        static QxController controller;
        Handler handler;
        RelativeLayout RlPanId, RlRFChannel, RlTransmitPower;
        TextView TxtPanId, TxtRFChannel, TxtTransmitPower;
        AlertDialogIdentifiers selectedDialog;
        int selectedIndex;
        LinearLayout FooterLayout;
        RelativeLayout EORFooterLayout;
        TextView TxtEORTorqueLimit, TxtEORAngleLimit, TxtGangCount;
        ImageView CycleStatusImage;

        protected override int LayoutResource => Resource.Layout.WirelessSetup;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            handler = new Handler();
            SetToolbar();
            SetToolbarTitle(GetString(Resource.String.txtWirelessSetup));
            ShowBackButton();
            if (Constants.SerialPort != null)
            {
                controller = QxController.GetInstance(this, Constants.SerialPort);
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(GetString(Resource.String.strConnectedToTool));
                }
            }
            else
            {
                SetBottomBarNotifications(GetString(Resource.String.PleaseConnectTool));
            }
            RlPanId = FindViewById<RelativeLayout>(Resource.Id.rlPanId);
            RlRFChannel = FindViewById<RelativeLayout>(Resource.Id.rlRFChannel);
            RlTransmitPower = FindViewById<RelativeLayout>(Resource.Id.rlTransmitPower);
            TxtPanId = FindViewById<TextView>(Resource.Id.txtPANIdValue);
            TxtRFChannel = FindViewById<TextView>(Resource.Id.txtRFChannelValue);
            TxtTransmitPower = FindViewById<TextView>(Resource.Id.txtTransmitPowerValue);
            RlPanId.Click += OpenPanIdPage;
            RlRFChannel.Click += (s, e) => ShowList(Resource.String.txtRFChannel, QxToolManager.GetInstance().ToolInfo.RFChannel - RF_CHANNEL_OFFSET, 16, RF_CHANNEL_OFFSET, AlertDialogIdentifiers.RFCHANNEL_SELECTED);
            RlTransmitPower.Click += (s, e) => ShowList(Resource.String.txtTransmitPower, QxToolManager.GetInstance().ToolInfo.TXPower, TRANSMIT_POWER_LEVELS, 0, AlertDialogIdentifiers.TRANSMITPOWER_SELECTED);

            FooterLayout = FindViewById<LinearLayout>(Resource.Id.FooterLayout);
            EORFooterLayout = FindViewById<RelativeLayout>(Resource.Id.EORFooterLayout);
            TxtEORTorqueLimit = FindViewById<TextView>(Resource.Id.TxtEORTorqueLimit);
            TxtEORAngleLimit = FindViewById<TextView>(Resource.Id.TxtEORAngleLimit);
            TxtGangCount = FindViewById<TextView>(Resource.Id.TxtGangCount);
            CycleStatusImage = FindViewById<ImageView>(Resource.Id.EORCycleStatusImage);
            FindViewById<ImageView>(Resource.Id.EORCloseImage).Click += (s, e) => HideEORFooter();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (controller != null)
            {
                controller.SetListener(this);
                controller.NotifyEOR(this);
            }
            // Set by EditToolSettingsActivity when it has sent a PAN ID and closed: wait for the
            // page it reads back.
            if (EditToolSettingsActivity.SetWirelessValue)
            {
                EditToolSettingsActivity.SetWirelessValue = false;
                ShowProgressDialog();
            }
            UpdateView();
        }

        /// <summary>
        /// The rows show the cached tool information and take taps only while a tool is connected.
        /// </summary>
        void UpdateView()
        {
            bool connected = QxController.IsConnected && QxToolManager.GetInstance().ToolInfo != null;
            foreach (var row in new[] { RlPanId, RlRFChannel, RlTransmitPower })
            {
                row.Enabled = row.Clickable = connected;
            }
            if (connected)
            {
                ToolInformation info = QxToolManager.GetInstance().ToolInfo;
                TxtPanId.Text = int.Parse(ByteArrayToHexString(info.PanId), NumberStyles.HexNumber).ToString();
                TxtRFChannel.Text = info.RFChannel.ToString();
                TxtTransmitPower.Text = info.TXPower.ToString();
            }
        }

        private void OpenPanIdPage(object sender, EventArgs e)
        {
            Intent editToolSettings = new Intent(this, typeof(EditToolSettingsActivity));
            editToolSettings.PutExtra(EditToolSettingsActivity.PARAM_SELECTED_PARAM, EditToolSettingsActivity.PARAM_PAN_ID);
            editToolSettings.PutExtra(Constants.KEY_PANID_VALUE, TxtPanId.Text);
            StartActivity(editToolSettings);
        }

        void ShowList(int title, int selected, int count, int first, AlertDialogIdentifiers dialog)
        {
            List<string> options = Enumerable.Range(first, count).Select(i => i.ToString()).ToList();
            CustomAlertDialogWithRadioGroup.ShowDialog(this, GetString(title), selected, options, true, true, this, dialog);
        }

        /// <summary>
        /// A chosen channel or power is kept, then sent at once or after the passcode.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {
            selectedDialog = dialogEnum;
            selectedIndex = SelectedIndex;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                SendToTool();
            }
            else
            {
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
            }
        }

        void SendToTool()
        {
            ShowProgressDialog();
            if (selectedDialog == AlertDialogIdentifiers.RFCHANNEL_SELECTED)
            {
                controller.SetRFChannel(selectedIndex);
            }
            else
            {
                controller.SetTransmitPower(selectedIndex);
            }
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                SendToTool();
            }
            else
            {
                CustomPasscodeAlertDialog.DismissDialog();
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, GetString(Resource.String.Info), GetString(Resource.String.strInvalidPasscode), false, false, true, this, AlertDialogIdentifiers.PASS_CODE);
            }
        }

        private void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomPasscodeAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.strLoadingText), GetString(Resource.String.strWriteSuccessMsg), false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
            handler.PostDelayed(() => CustomAlertDialog.DismissDialog(), 1500);
        }

        /// <summary>
        /// The read-back of page 50 refreshes the rows and closes the wait dialog.
        /// </summary>
        public void ToolInfo(List<ToolInformation> toolInfo)
        {
            RunOnUiThread(UpdateView);
            handler.PostDelayed(() => CustomAlertDialog.DismissDialog(), 500);
        }

        public void NotifyEOR(EORModel eorData)
        {
            RunOnUiThread(() =>
            {
                FooterLayout.Visibility = ViewStates.Gone;
                EORFooterLayout.Visibility = ViewStates.Visible;
                TorqueUnits unit = TorqueDispUnits(Utility.GetSelectedTorqueUnits());
                TxtEORTorqueLimit.Text = MathF.Round(UpdateTorqueParams(eorData.EOR_Peak_Torque, TorqueUnits.Nm, unit), 2) + " " + UpdateUnit(unit.ToString());
                TxtEORAngleLimit.Text = eorData.EOR_Peak_Angle.ToString();
                TxtGangCount.Text = eorData.CL_Total_GangCount != 0 ? eorData.CL_Gang_Count + "/" + eorData.CL_Total_GangCount : string.Empty;
                CycleStatusImage.SetImageResource(Utility.ValidateEORFaultCodes(eorData) ? Resource.Drawable.Failed : Resource.Drawable.tick);
                handler.PostDelayed(HideEORFooter, 4000);
            });
        }

        void HideEORFooter()
        {
            EORFooterLayout.Visibility = ViewStates.Gone;
            FooterLayout.Visibility = ViewStates.Visible;
        }

        public new void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            CustomAlertDialog.DismissDialog();
        }

        public new void OnCancel()
        {
            CustomPasscodeAlertDialog.DismissDialog();
        }

        public void OnToolConnected(string message)
        {
            RunOnUiThread(() => SetBottomBarNotifications(message));
        }

        /// <summary>
        /// Every value here needs the tool, so the screen closes when it is unplugged.
        /// </summary>
        public void OnToolDisconnected()
        {
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
            Finish();
        }

        public void OnResponse(string message) { }
        public void IsFileExists(bool FileExists) { }
        public void OnBackupCompleted(string message, string filename) { }
        public void OnRestoreCompleted(string message) { }
        public void RestoreValidationsHandler(string message) { }
        public void ValidateWritePermissionsInBackup() { }
        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams) { }
        public void OnSaveConfigurationCompleted(string message, string filename) { }
        public void OnLoadConfiguration(string message) { }
        public void OnSaveToolCycleLogs(string message) { }
        public void ToolStatusPage(ToolInformation toolInformation) { }
    }
}
