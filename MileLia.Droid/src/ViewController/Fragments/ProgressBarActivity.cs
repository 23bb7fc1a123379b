/*
 * Shows the progress of a firmware restore sent to a USB-connected tool and closes itself when the
 * restore ends or the tool is lost. OnCreate takes the shared serial port from Constants and
 * registers this activity as both response and progress listener on the shared QxController. The
 * controller then calls UpdateProgress, UpdateToolResponseMsg, UpdateUserMsg and
 * OnToolDisconnected. Each of them moves its UI work onto the UI thread and mostly ends in a
 * CustomAlertDialog. The choice the user makes in that dialog comes back through OnOk, keyed by
 * the dialog's AlertDialogIdentifiers value.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Support.V7.App;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using System.Collections.Generic;
using MileLia.Droid.Controller;
using Hoho.Android.UsbSerial.Util;
using MileLia.Droid.Utilities;
using Hoho.Android.UsbSerial.Driver;
using Android.Graphics;
using MileLia.Model;
using MileLia.Droid.Communication;

namespace MileLia.Droid.ViewController.Fragments
{
    [Activity(Label = "ProgressBarActivity", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation, Theme = "@style/AppTheme")]
    public class ProgressBarActivity : BaseActivity, IResponseListener, IProgressBarStatus, IAlertDialogListener
    {
        Handler handler;
        System.Timers.Timer timer;
        TextView progressText;
        UsbSerialPort port;
        /// <summary>
        /// Static, so the instance from QxController.GetInstance stays reachable from OnOk and from
        /// any other code that reads ProgressBarActivity.controller.
        /// </summary>
        public static QxController controller;
        ProgressBar circularbar;
        TextView tvDisplayMessage;

        protected override int LayoutResource => Resource.Layout.activity_progress_bar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);          
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.restore_hex));
            handler = new Handler();
            InitComp();
            port = Constants.SerialPort;
            // With no port, the controller is neither fetched nor given listeners here, and the
            // bottom bar reports not connected.
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.SetProgressListener(this);
                // Reports connected only when the controller and the global tool flag both agree.
                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.connected));
                    
                }
            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.not_connected));
            }
            timer = new System.Timers.Timer();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }
        /// <summary>
        /// Fires on a timer thread, stops the timer and warns with a toast if no progress has
        /// arrived yet. It then replaces the timer with a 15000 ms one wired to
        /// Timer_FirmwareElapsed.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            timer.Stop();
            if (progressText.Text.Equals("0%"))
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.device_reponse_toast), ToastLength.Long).Show();
            }
            timer = new System.Timers.Timer();
            timer.Interval = 15000;
            timer.Elapsed += Timer_FirmwareElapsed;
        }

        /// <summary>
        /// Second-stage timeout. If progress still reads "0%", it shows the device error dialog and
        /// closes the activity 10000 ms later.
        /// </summary>
        private void Timer_FirmwareElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            timer.Stop();
            if (progressText.Text.Equals("0%"))
            {
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.device_err_short), Resources.GetString(Resource.String.pwr_link_IS_on_toast), false, false, false, this, AlertDialogIdentifiers.AUDIBLEALERT_SELECTED);

                handler.PostDelayed(() =>
                {
                    CustomAlertDialog.DismissDialog();  
                    Finish();
                }, 10000);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();  
        }

        /// <summary>
        /// The views must be found before the controller can call UpdateProgress, so OnCreate runs
        /// this before wiring the listeners.
        /// </summary>
        private void InitComp()
        {
            circularbar = FindViewById<ProgressBar>(Resource.Id.circular_seek_bar);
            progressText = FindViewById<TextView>(Resource.Id.textView1);
            tvDisplayMessage = FindViewById<TextView>(Resource.Id.displayMessage);
        }

        /// <summary>
        /// Updates the progress.
        /// </summary>
        /// <param name="value">Value.</param>
        public void UpdateProgress(float value)
        {
            // The controller may report from a background thread, so all view changes go through
            // RunOnUiThread.
            RunOnUiThread(() =>
            {
                // The bar takes an int, so the value is truncated there but rounded to two places
                // for the label. For example, 45.678 gives a bar at 45 and the text "45.68%".
                circularbar.Progress = (int)value;
                float c = System.MathF.Round(value, 2);
                progressText.Text = c.ToString() + "%";
                // Only an exact 100 ends the restore. Any other value, such as 99.999, keeps the
                // bar and label visible.
                if (value == 100)
                {
                    RunOnUiThread(() => {
                        circularbar.Visibility = ViewStates.Gone;
                        progressText.Visibility = ViewStates.Gone;
                        tvDisplayMessage.Visibility = ViewStates.Gone;
                        // Picks the success message and the time before closing from
                        // CommunicationManager.Firmware. A value of 0 gives
                        // restore_success_message and a 70000 ms wait, and any other value gives
                        // the mce message and 15000 ms.
                        if (CommunicationManager.Firmware == 0)
                        {
                            RunOnUiThread(() => {
                                CustomAlertDialog.DismissDialog();
                                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.restore_success), Resources.GetString(Resource.String.restore_success_message), false, false, false, this, AlertDialogIdentifiers.RESTORE_SUCCESS);
                            });                           
                            handler.PostDelayed(() => {
                                CustomAlertDialog.DismissDialog();
                                Finish();
                            }, 70000);
                        }
                        else
                        {
                            RunOnUiThread(() => {
                                CustomAlertDialog.DismissDialog();
                                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.restore_success), Resources.GetString(Resource.String.restore_success_message_mce), false, false, false, this, AlertDialogIdentifiers.RESTORE_SUCCESS);
                            });
                           
                            handler.PostDelayed(() => {
                                CustomAlertDialog.DismissDialog();
                                Finish();
                            }, 15000);
                        }
                       
                    });
                }
                else
                {
                    circularbar.Visibility = ViewStates.Visible;
                    progressText.Visibility = ViewStates.Visible;
                }
            });
        }

        /// <summary>
        /// Left empty so the back button cannot leave the screen while a restore is running.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        /// <summary>
        /// Replaces any open dialog with the tool's message. Its CLOSE_ACTIVITY identifier makes
        /// OnOk finish the activity.
        /// </summary>
        public void UpdateToolResponseMsg(string msg)
        {        
            RunOnUiThread(() => {
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.ok), msg, false, false, true, this, AlertDialogIdentifiers.CLOSE_ACTIVITY);
            });
        }

        /// <summary>
        /// Shows the user message in a dialog.
        /// </summary>
        /// <param name="msg">Message.</param>
        public void UpdateUserMsg(string msg)
        {       
            // Tagged MCEUPDATED, so pressing OK in OnOk starts the MCE firmware step on the
            // controller.
            RunOnUiThread(() => {
                CustomAlertDialog.DismissDialog();
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.ok), msg, false, false, true, this, AlertDialogIdentifiers.MCEUPDATED);
            });
            // Dismisses the dialog after 90000 ms without going through OnOk, so the MCE step is
            // not started in that case.
            handler.PostDelayed(() => {
                CustomAlertDialog.DismissDialog();

            }, 90000);        
        }

        /// <summary>
        /// On Ok
        /// </summary>
        /// <param name="dialogEnum">Dialog enum.</param>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
           
            // Identifiers other than the two handled here do nothing on OK.
            switch (dialogEnum)
            {
                case AlertDialogIdentifiers.MCEUPDATED:
                    CustomAlertDialog.DismissDialog();
                    controller.ExcuteMCEFirmware();
                    break;

                case AlertDialogIdentifiers.CLOSE_ACTIVITY:
                    Finish();
                    break;
            }
        }

		public void OnToolConnected(string message)
		{
			
		}

		public void OnToolDisconnected()
		{
            // Uses CLOSE_ACTIVITY, so acknowledging the disconnection finishes the activity.
            RunOnUiThread(() =>
            {                
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.ok), Resources.GetString(Resource.String.tool_disconnected), false, false, true, this, AlertDialogIdentifiers.CLOSE_ACTIVITY);
            });
		}

		/// <summary>
		/// The empty members from here on satisfy the listener interfaces the class implements.
		/// This screen acts only on progress, messages and disconnection.
		/// </summary>
		public void OnResponse(string message)
		{
			
		}

		public void IsFileExists(bool FileExists)
		{
			
		}

		public void OnBackupCompleted(string message, string filename)
		{

		}

		public void OnRestoreCompleted(string message)
		{

		}

        public void RestoreValidationsHandler(string message)
        {
           

        }

        public void ValidateWritePermissionsInBackup()
        {
           
        }

        public void ToolConfig(GeneralConfiguration generalConfigParams, Model.ConfigurationData configParams)
        {
			
		}

		public void OnSaveConfigurationCompleted(string message, string filename)
		{
			
		}

		public void OnLoadConfiguration(string message)
		{
			
		}

		public void OnSaveToolCycleLogs(string message)
		{
			
		}

        public void ToolInfo(List<Model.ToolInformation> toolInfo)
        {
		}

		public void ToolStatusPage(Model.ToolInformation toolInformation)
		{
		}

    }
}
