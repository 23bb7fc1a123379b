/*
 * Hosts a two-tab firmware update screen for the tool's motor controller. Tab 0 is a
 * FirmwareDownloadFragment and tab 1 a CloudMCEFragment, both held in a ViewPager whose tabs are
 * bound to a TabLayout. When a serial port is open, the activity obtains the static QxController
 * and registers itself as its listener, and it registers again on each resume. Selecting the cloud
 * tab refreshes the shown version and fetches cloud files only when the first stored user record
 * is logged in. With no user records it shows a login prompt instead, and a tool disconnect closes
 * any MCE dialog and ends the activity.
 */
using Android.App;
using Android.OS;
using Android.Views;
using MileLia.Droid.Controller;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using System.Collections.Generic;
using System;
using Android.Content;
using MileLia.Model;
using MileLia.Droid.ViewController.Fragments;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using MileLia.Droid.Adapters;
using Android.Support.V4.View;
using Fragment = Android.Support.V4.App.Fragment;
using Android.Content.Res;
using Android.Content.PM;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "FirmwareMCEActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class FirmwareMCEActivity : BaseActivity, ViewPager.IOnPageChangeListener, IAlertDialogListener, IResponseListener
    {
        ViewPager viewpager;
        FirmwareDownloadFragment MCEDownloadFragment;
        CloudMCEFragment cloudMCEFragment;
        private List<UserDataModel> userdata;
        /// <summary>
        /// Public and static, so it outlives this instance. It becomes false once a cloud file
        /// fetch in OnPageSelected has completed.
        /// </summary>
        public static bool isFirsttime = true;
        /// <summary>
        /// Static and shared across instances of this activity. It stays null when no serial port
        /// was open, so OnResume checks it before use.
        /// </summary>
        private static QxController controller;
        UsbSerialPort port;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            ShowBackButton();
            SetToolbarTitle(GetString(Resource.String.txt_mce_firmware_firmware_update));
            port = Utilities.Constants.SerialPort;
            // The controller is created only when a tool port is open.
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
            }
            // InitComp must run first because it finds the ViewPager that setupViewPager fills and
            // that the TabLayout is then bound to.
            InitComp();
            setupViewPager(viewpager);
            TabLayout tabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
            tabLayout.SetupWithViewPager(viewpager);
        }
        /// <summary>
        /// Sets the controller listener on resume of the activity.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Registering on every resume makes this activity the listener again even if another
            // screen set its own while this one was in the background.
            if (controller != null)
                controller.SetListener(this);
        }
        private void InitComp()
        {
            viewpager = FindViewById<ViewPager>(Resource.Id.viewpager);
            userdata = MileLiaApplication.Instance.DbManager.ListUserData();
        }

        /// <summary>
        /// The order of the AddFragment calls fixes the tab positions that OnPageSelected switches
        /// on, so reordering them changes which tab triggers the cloud logic.
        /// </summary>
        private void setupViewPager(ViewPager viewPager)
        {
            ToolCalibrationAdapter adapter = new ToolCalibrationAdapter(SupportFragmentManager);

            adapter.AddFragment(new FirmwareDownloadFragment(), GetString(Resource.String.txt_firmware_update));
            adapter.AddFragment(new CloudMCEFragment(), GetString(Resource.String.txt_firmware_download_cloud));

            // GetItem returns the fragments just added. They are kept as typed fields so the page
            // callback can call the cloud fragment directly.
            Fragment deviceFileFragment = adapter.GetItem(0);
            Fragment cloudFileFragment = adapter.GetItem(1);

            MCEDownloadFragment = (FirmwareDownloadFragment)deviceFileFragment;
            cloudMCEFragment = (CloudMCEFragment)cloudFileFragment;
            viewPager.Adapter = adapter;
            viewpager.Adapter.NotifyDataSetChanged();
            viewpager.AddOnPageChangeListener(this);
            userdata = MileLiaApplication.Instance.DbManager.ListUserData();
        }

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.mce_update_layout;
            }
        }

        public void FinishActivity()
        {
            Finish();
        }

        public void OnPageScrollStateChanged(int state)
        {

        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        /// <summary>
        /// async void lets the cloud fetch be awaited from the listener callback. Any exception,
        /// including one from the fetch, is caught and discarded by the empty catch below.
        /// </summary>
        public async void OnPageSelected(int position)
        {
            try
            {
                switch (position)
                {
                    case 0:
                        break;
                    case 1:
                        cloudMCEFragment.DisableUpdateButton();
                        if (QxToolManager.GetInstance().ToolInfo != null && QxToolManager.GetInstance().ToolInfo.ToolMotorSWVersion != null)
                        {
                            cloudMCEFragment.UpdateFirmwareVersion();
                        }
                        userdata = MileLiaApplication.Instance.DbManager.ListUserData();
                        // There are three outcomes. No user records shows the login prompt, a
                        // logged-in first record triggers the fetch, and a logged-out first record
                        // does nothing.
                        if (userdata != null && userdata.Count > 0)
                        {
                            if (userdata != null && userdata[0].isLoggedIn)
                            {
                                await cloudMCEFragment.FetchFilesFromCloud();
                                isFirsttime = false;
                            }
                        }
                        else
                        {
                            // The dialog's OK reaches OnOk, which opens LoginActivity, while
                            // cancel only dismisses it through OnCancel.
                            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.txt_important), GetString(Resource.String.txt_login_cloud_download_files), false, true, true, this, AlertDialogIdentifiers.BOOTLOADER_FILE);
                        }
                        break;
                }
            }
            catch (Exception) { }
        }
        public void OnCancel()
        {
            CustomAlertDialog.DismissDialog();
        }
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            // Login Screen
            StartActivity(typeof(LoginActivity));
        }
        public void OnToolConnected(string message)
        {
        }

        public void OnToolDisconnected()
        {
            // The MCE dialog is dismissed before Finish so that it does not stay open over an
            // activity that is ending.
            CustomMceDialog.DismissDialog();
            Finish();
        }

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

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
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

        public void ToolInfo(List<ToolInformation> toolInfo)
        {
        }
        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }
    }
}
