/*
 * Shows the PAN ID, RF channel and transmit power of the connected tool and sends changes to them.
 * The PAN ID row hands the shown value to EditToolSettingsActivity. Channel and power are picked
 * in a radio-list dialog; OnOk keeps the pick in fields, then sends it at once when write
 * permission is granted, or after a valid passcode. Every send opens a wait dialog, which is
 * dismissed 1.5 s later or 0.5 s after the tool information callback, whichever comes first. That
 * callback also redraws the rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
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
    public class WirelessSetupActivity : ToolScreenActivity, IPasscodeAlertDialogListener, IAlertDialogListener, IRadioGroupAlertDialogListener
    {
        /// <summary>The tool stores channels 11 to 26 as 0 to 15.</summary>
        const int RF_CHANNEL_OFFSET = 11;
        /// <summary>Transmit power levels; the restore code keeps the level within 4.</summary>
        const int TRANSMIT_POWER_LEVELS = 5;
        /// <summary>
        /// These rows are enabled and clickable only while connected with tool information cached,
        /// so the click handlers below read ToolInfo without a null check.
        /// </summary>
        RelativeLayout RlPanId, RlRFChannel, RlTransmitPower;
        TextView TxtPanId, TxtRFChannel, TxtTransmitPower;
        /// <summary>
        /// The pending choice, kept between the list dialog and the passcode dialog so SendToTool
        /// can use it after either path.
        /// </summary>
        AlertDialogIdentifiers selectedDialog;
        int selectedIndex;

        protected override int LayoutResource => Resource.Layout.WirelessSetup;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            InitToolScreen(Resource.String.txtWirelessSetup);
            RlPanId = FindViewById<RelativeLayout>(Resource.Id.rlPanId);
            RlRFChannel = FindViewById<RelativeLayout>(Resource.Id.rlRFChannel);
            RlTransmitPower = FindViewById<RelativeLayout>(Resource.Id.rlTransmitPower);
            TxtPanId = FindViewById<TextView>(Resource.Id.txtPANIdValue);
            TxtRFChannel = FindViewById<TextView>(Resource.Id.txtRFChannelValue);
            TxtTransmitPower = FindViewById<TextView>(Resource.Id.txtTransmitPowerValue);
            RlPanId.Click += OpenPanIdPage;
            // The list shows 11 to 26 and opens on the tool's channel: a cached RFChannel of 15
            // preselects index 4. The dialog returns the index, not the label, so picking 14 sends
            // 3.
            RlRFChannel.Click += (s, e) => ShowList(Resource.String.txtRFChannel, QxToolManager.GetInstance().ToolInfo.RFChannel - RF_CHANNEL_OFFSET, 16, RF_CHANNEL_OFFSET, AlertDialogIdentifiers.RFCHANNEL_SELECTED);
            // The power options are 0 to 4, and the stored level is itself the index, so level 2
            // preselects the third entry.
            RlTransmitPower.Click += (s, e) => ShowList(Resource.String.txtTransmitPower, QxToolManager.GetInstance().ToolInfo.TXPower, TRANSMIT_POWER_LEVELS, 0, AlertDialogIdentifiers.TRANSMITPOWER_SELECTED);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Set by EditToolSettingsActivity when it has sent a PAN ID and closed: wait for the
            // page it reads back.
            if (EditToolSettingsActivity.SetWirelessValue)
            {
                EditToolSettingsActivity.SetWirelessValue = false;
                // Shown before UpdateView, so the rows first show the cached values and change
                // once the read-back arrives.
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
                // The PAN ID bytes become hex text, which is parsed as one hexadecimal number and
                // shown in decimal; hex text 1234 shows 4660. This decimal text is also what the
                // edit page receives.
                TxtPanId.Text = int.Parse(ByteArrayToHexString(info.PanId), NumberStyles.HexNumber).ToString();
                // The channel is shown as cached, while the list subtracts the offset to find its
                // index.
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
            // Range(first, count) labels the options; an index from the dialog maps back to its
            // label by adding first.
            List<string> options = Enumerable.Range(first, count).Select(i => i.ToString()).ToList();
            CustomAlertDialogWithRadioGroup.ShowDialog(this, GetString(title), selected, options, true, true, this, dialog);
        }

        /// <summary>
        /// A chosen channel or power is kept, then sent at once or after the passcode.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {
            // Stored before the permission check, because the passcode path returns through the
            // other OnOk, which carries no index.
            selectedDialog = dialogEnum;
            selectedIndex = SelectedIndex;
            if (QxToolManager.GetInstance().ValidateWritePermissions())
            {
                SendToTool();
            }
            else
            {
                // Nothing is sent until the passcode dialog returns to OnOk(dialogEnum, passcode).
                CustomPasscodeAlertDialog.ShowPasscodeDialog(this, this, AlertDialogIdentifiers.PASS_CODE);
            }
        }

        void SendToTool()
        {
            ShowProgressDialog();
            // Any identifier other than the RF channel one is sent as transmit power.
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
            // A valid passcode sends the pick already stored by the list's OnOk.
            if (QxToolManager.GetInstance().ValidateToolPasscode(passcode))
            {
                SendToTool();
            }
            else
            {
                // Both dialogs are closed before the info dialog is shown, and the stored pick is
                // not sent; choosing again from the list starts over.
                CustomPasscodeAlertDialog.DismissDialog();
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, GetString(Resource.String.Info), GetString(Resource.String.strInvalidPasscode), false, false, true, this, AlertDialogIdentifiers.PASS_CODE);
            }
        }

        private void ShowProgressDialog()
        {
            // Closing any open dialog first keeps only one on screen.
            CustomAlertDialog.DismissDialog();
            CustomPasscodeAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.strLoadingText), GetString(Resource.String.strWriteSuccessMsg), false, false, false, this, AlertDialogIdentifiers.RESTORE_IN_PROGRESS);
            // The wait dialog is dismissed after 1.5 s even if no tool information comes back.
            handler.PostDelayed(() => CustomAlertDialog.DismissDialog(), 1500);
        }

        /// <summary>
        /// The read-back of page 50 refreshes the rows and closes the wait dialog.
        /// </summary>
        public override void ToolInfo(List<ToolInformation> toolInfo)
        {
            // The redraw goes through RunOnUiThread, and the dismissal goes through the Handler
            // created on the UI thread.
            RunOnUiThread(UpdateView);
            handler.PostDelayed(() => CustomAlertDialog.DismissDialog(), 500);
        }

        /// <summary>
        /// Dismisses the open alert dialog whatever its identifier, including the wrong-passcode
        /// notice.
        /// </summary>
        public new void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            CustomAlertDialog.DismissDialog();
        }

        /// <summary>
        /// Cancelling the passcode dialog drops the send; the pick stays in the fields until the
        /// next list choice.
        /// </summary>
        public new void OnCancel()
        {
            CustomPasscodeAlertDialog.DismissDialog();
        }
    }
}
