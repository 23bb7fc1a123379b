/*
 * Provides a shared base for the app's activities. On creation it sets up the layout, the language
 * and the USB manager, and while started it listens for USB attach and detach broadcasts. On
 * attach, RefreshUsbDevicesAsync picks the first port of the first driver found and asks for
 * permission. GetUsbSerialPort then finds the driver again by vendor and device id and hands the
 * port to a shared QxController. On detach, DeviceDetached clears the connection state held in
 * Constants and QxToolManager and closes that controller. Toolbar, bottom-bar message,
 * storage-permission and dialog callbacks round out the helpers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware.Usb;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using Hoho.Android.UsbSerial.Extensions;
using Hoho.Android.UsbSerial.Util;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Receivers;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using Exception = System.Exception;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace MileLia.Droid.ViewController
{

    /// <summary>
    /// NoHistory keeps the activity out of the back stack once the user leaves it, and the screen
    /// stays in portrait.
    /// </summary>
    [Activity(Label = "BaseActivity", ConfigurationChanges = ConfigChanges.Locale, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true, Theme = "@style/AppTheme")]
    public abstract class BaseActivity : AppCompatActivity, IUSBBroadcast, IAlertDialogListener
    {        
        /// <summary>
        /// Each subclass returns the layout id that OnCreate passes to SetContentView.
        /// </summary>
        protected abstract int LayoutResource { get; }
        public Toolbar toolbar;
        public TextView toolbarTitle;
        public const string PORT_INFO_TAG = "PortInfo";
        private UsbManager usbManager;
        private UsbSerialPort selectedPort;
        private USBBroadcastReceiver usbBr;
        /// <summary>
        /// Because it is static, the controller set up by one activity is shared by every
        /// BaseActivity instance, and any of them may close it on detach.
        /// </summary>
        private static QxController controller;
        /// <summary>
        /// Set to true by OnOk just before OnBackPressed runs, so subclasses can tell a confirmed
        /// back press apart.
        /// </summary>
        public bool backPressed = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            // The layout must be set first, because SetToolbar and SetBottomBarNotifications look
            // their views up by id in this content.
            SetContentView(LayoutResource);            
            SaveAesKeyDetails();
            
            MileLiaApplication.Instance.ChangeLanguage(this, Utility.GetSelectedLanguage());

            // Must be assigned before any USB refresh, since both refresh methods pass it to
            // FindAllDriversAsync.
            usbManager = GetSystemService(UsbService) as UsbManager;
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // A fresh receiver is created on each start and paired with the unregister in OnStop,
            // so USB events are handled only while the activity is visible.
            usbBr = new USBBroadcastReceiver(this);
            RegisterReceiver(usbBr, UsbIntentFilter());
        }

        protected override void OnStop()
        {
            base.OnStop();

            UnregisterReceiver(usbBr);
        }

        /** 
         * @return Intent filter for listening USB connect/disconnect events.
        */
        private IntentFilter UsbIntentFilter()
        {
            IntentFilter filter = new IntentFilter();
            filter.AddAction(UsbManager.ActionUsbDeviceAttached);
            filter.AddAction(UsbManager.ActionUsbDeviceDetached);
            return filter;
        }

        /**
         * Activity lifecycle method. This is called when the activity is no longer in top. 
         */
        protected override void OnPause()
        {
            base.OnPause();
        }

        /**
         * Derive both halves of the aes key; keep the right half in memory and save the left half in shared preferences. 
         */
        private void SaveAesKeyDetails()
        {
            // The right half comes from rotating the bytes of the stored constant left by one, and
            // it is kept only in a static field.
            Constants.AES_RIGHTKEY = Utility.GetString(Utility.RotateLeft(Utility.GetBytes(Constants.RightKey), 1));            
            // The left half comes from rotating the other constant's bytes right by one, and it is
            // persisted in preferences.
            string leftKey = Utility.GetString(Utility.RotateRight(Utility.GetBytes(Constants.LeftKey), 1));
            var editor = MileLiaApplication.GetPreferences(this).Edit();
            editor.PutString(Constants.PREFERENCEKEY_AES_LEFTKEY, leftKey);
            editor.Commit();
        }

        public async Task RefreshUsbDevicesAsync()
        {
            try
            {            
                // Only the first port of the first driver is used. When no driver is found, the
                // indexing throws and the catch below just writes the exception to the console, so
                // nothing gets connected.
                selectedPort = (await Utility.FindAllDriversAsync(usbManager))[0].Ports[0];
                // The port info is published before permission is asked, so it is set even if the
                // user refuses.
                Constants.USBSerialPort = new UsbSerialPortInfo(selectedPort);

                // Request user permission to connect the device
                var permissionGranted = await usbManager.RequestPermissionAsync(selectedPort.Driver.Device, this);
                // A refusal ends the refresh with no message shown.
                if (permissionGranted)
                {
                    var info = new UsbSerialPortInfo(selectedPort);
                    await GetUsbSerialPort(info);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private async Task GetUsbSerialPort(UsbSerialPortInfo portInfo)
        {
            var vendorId = 0;
            var deviceId = 0;
            if (portInfo != null)
            {
                vendorId = portInfo.VendorId;
                deviceId = portInfo.DeviceId;
                var index = portInfo.PortNumber;
                // The drivers are searched again and matched by vendor and device id, and
                // FirstOrDefault returns null when nothing matches.
                var sDriver = (await Utility.FindAllDriversAsync(usbManager))
                    .Where(d => d.Device.VendorId == vendorId && d.Device.DeviceId == deviceId).FirstOrDefault();
                if(sDriver == null)
                {
                    // These failure messages appear only when LOG_DEBUG is on; otherwise the
                    // method returns silently.
                    if (Constants.LOG_DEBUG)
                    {
                        SetBottomBarNotifications(Constants.NO_DRIVER);
                    }
                    return;
                }
                
                var sPort = sDriver.Ports[index];

                if (sPort == null)
                {
                    if (Constants.LOG_DEBUG)
                    {
                        SetBottomBarNotifications(Constants.NO_SERIAL_DEVICE);
                    }
                    return;
                }
                else
                {
                    // The port and a connected message are published before the controller is
                    // configured.
                    Constants.SerialPort = sPort;
                    SetBottomBarNotifications(Resources.GetString(Resource.String.device_connected));
                }

                if (sPort != null)
                {
                    // The listener, the port and the warning, progress and EOR callbacks are all
                    // registered before Init starts the controller.
                    controller = QxController.GetInstance(MileLiaApplication.Instance, sPort);
                    controller.SetListener(this);
                    controller.InitPort(sPort);
                    controller.NotifyUserWarning(this);
                    controller.DismissProgressBar(this);
                    controller.NotifyEOR(this);

                    if (controller != null)
                        controller.Init();
                }
            }
        }

        /// <summary>
        /// This is async void because it is an interface callback, and any exceptions from the
        /// refresh are already caught inside it.
        /// </summary>
        public async void DeviceAttached()
        {
            await RefreshUsbDevicesAsync();
        }

        public void DeviceDetached()
        {
            // The last message and the connected-tool message both become the not-connected text,
            // so screens opened later show the same status.
            Constants.LAST_BOTTOM_BAR_MESSAGE = this.Resources.GetString(Resource.String.device_not_connected);
            Constants.CONNECTED_TOOL_BOTTOM_BAR_MESSAGE = this.Resources.GetString(Resource.String.device_not_connected);
            SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
            Constants.isToolConnected = false;
            Constants.SerialPort = null;
            if (QxToolManager.GetInstance().ToolInfo != null)
            {
                // The active configuration is saved here because ClearToolInfo, a few lines below,
                // wipes the tool info.
                MoreConfigurationsFragment.activeConfig = QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration;
            }
            QxToolManager.GetInstance().ClearToolInfo();
            //Disable Write Permission when device disconnected
            QxToolManager.GetInstance().EnableWritePermissions(false);
            if(controller != null)
                controller.Close();
        }

        public bool CheckReadWritePermissions()
        {
            // Runtime permissions exist from API 23 on; on older versions they are granted at
            // install, so true is returned.
            if ((int)Build.VERSION.SdkInt >= 23)
            {

                if (CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted && CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
                {
                    return true;
                }
                else
                {
                    // The request is made asynchronously, so false is returned at once and the
                    // user's answer arrives later through the permission callback with request
                    // code 0.
                    Android.Support.V4.App.ActivityCompat.RequestPermissions(this, new String[] { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage }, 0);
                    return false;
                }
            }
            return true;
        }

        public void SetToolbar()
        {
            toolbar = (Toolbar)FindViewById(Resource.Id.toolbar);
            toolbarTitle = (TextView)FindViewById(Resource.Id.toolbar_title);

            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                // The action bar title is blanked so that only the custom toolbarTitle view shows
                // text.
                SupportActionBar.Title = "";
            }
        }

        public void SetToolbarTitle(String text)
        {
            if (toolbar != null)
            {
                // If the toolbar exists, toolbarTitle is assumed to have been found in the same
                // layout.
                toolbarTitle.Text = text;
                if (Utility.IsFirstTimeLaunch())
                {
                    // A 60-pixel left inset is used on first launch; otherwise the padding is
                    // reset to zero.
                    toolbarTitle.SetPadding(60, 0, 0, 0);
                }
                else
                {
                    toolbarTitle.SetPadding(0, 0, 0, 0);
                }
            }
        }

        public void SetBottomBarNotifications(String text)
        {
            // The message is stored even when this layout has no message view, so later screens
            // can show it.
            Constants.LAST_BOTTOM_BAR_MESSAGE = text;
            TextView txt = FindViewById<TextView>(Resource.Id.toolbar_message);
            if (txt != null)
            {
                txt.Text = text;
                txt.Visibility = ViewStates.Visible;
            }
        }

        /**
         * This method will enable Toolbar's back button
         */
        public void ShowBackButton()
        {
            if (toolbar != null)
            {
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetDisplayShowHomeEnabled(true);
            }
        }

        // Toolbar Back button click implementation
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // This is the Home id raised by the back arrow that ShowBackButton enables.
            if (item.ItemId == Android.Resource.Id.Home)
			{
                // Leaving a screen asks for the configuration to be read again and marks data as
                // sent.
                QxToolManager.GetInstance().ReadConfigurationRequest = true;
                EditToolSettingsActivity.isDataSent = true;
                // When leaving ETS mode, isDataSent is set back to false and the ETS flag is
                // cleared.
                if (ETSModeActivity.IsETSActivity)
                {
                    EditToolSettingsActivity.isDataSent = false;
                    ETSModeActivity.IsETSActivity = false;
                }
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            // Only the BACKPRESSED dialog is acted on; any other identifier is ignored and its
            // dialog stays open.
            if (dialogEnum == AlertDialogIdentifiers.BACKPRESSED)
            {
                backPressed = true;
                OnBackPressed();
                CustomAlertDialog.DismissDialog();
            }
        }

        public void OnCancel()
        {
            // Cancel just closes the dialog and leaves the activity state unchanged.
            CustomAlertDialog.DismissDialog();
        }
    }
}
