/*
 * Hosts two tabs in a ViewPager, a display download page and a cloud page, and links the activity
 * to the tool over the serial port held in Constants. When a port is present, the shared
 * QxController for it is fetched and this activity is registered as its listener, again on each
 * resume; a tool disconnect closes the activity. Moving to the cloud tab checks the stored user
 * and either asks the cloud fragment to fetch files or shows a login prompt whose OK opens
 * LoginActivity. FetchDisplayFilesfromCloud downloads each display article's attachments into a
 * per-article folder, skipping files whose path would leave that folder.
 */
using System;
using System.Timers;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Support.V4.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.Design.Internal;
using MileLia.Droid.Adapters;
using Hoho.Android.UsbSerial.Extensions;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using System.Collections.Generic;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Services;
using System.IO;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using Android.Text.Method;
using static MileLia.Model.ArticleModel;
using Java.IO;
using System.Collections.Concurrent;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "FirmwareDisplayActivity", Theme = "@style/AppTheme",
         ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Locale)]
    public class FirmwareDisplayActivity : BaseActivity, Android.Support.V4.View.ViewPager.IOnPageChangeListener, IAlertDialogListener, IResponseListener
    {
        private ViewPager viewpager;
        /// <summary>
        /// Public static flag cleared after the first cloud fetch from the tab; being static it
        /// keeps its value across instances of this activity.
        /// </summary>
        public static bool isDisplayClickFirstTime = true;

        private FirmwareDisplayDownloadFragment displayDownloadFragment;
        private CloudDisplayFragment cloudDisplayFragment;
        private List<UserDataModel> userdata;
        /// <summary>
        /// Static, so the controller reference outlives a single activity instance.
        /// </summary>
        private static QxController controller;
        private Handler handler;
        private UsbSerialPort port;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetToolbar();
            ShowBackButton();
            handler = new Handler();
            port = Constants.SerialPort;

            // With no port the bar shows disconnected; with a port but no active tool connection,
            // no status is posted.
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);

                if (QxController.IsConnected && Constants.isToolConnected)
                {
                    SetBottomBarNotifications(Resources.GetString(Resource.String.connected));
                }
            }
            else
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.disconnected));
            }


            SetToolbarTitle(GetString(Resource.String.TotalCareFirmware));

            InitComp();
            setupViewPager(viewpager);

            var tabLayout = FindViewById<TabLayout>(Resource.Id.tabs_v2);
            tabLayout.SetupWithViewPager(viewpager);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (controller != null)
            {
                // Another screen may have taken over as the controller's listener meanwhile, so
                // this activity registers again on resume.
                controller.SetListener(this);
            }
        }

        private void InitComp()
        {
            viewpager = FindViewById<ViewPager>(Resource.Id.fwDispViewpager);
        }
        

        private void setupViewPager(ViewPager viewPager)
        {
            var adapter = new ToolCalibrationAdapter(SupportFragmentManager);
            adapter.AddFragment(new FirmwareDisplayDownloadFragment(), GetString(Resource.String.DisplayDownload_title));
            adapter.AddFragment(new CloudDisplayFragment(), GetString(Resource.String.CloudDisplay_title));
            viewPager.Adapter = adapter;

            // Index 0 is the download tab and index 1 the cloud tab, matching the AddFragment
            // order; the references let the activity call into the fragments.
            var fragmentitem = adapter.GetItem(0);
            var fragmentitem2 = adapter.GetItem(1);

            displayDownloadFragment = (FirmwareDisplayDownloadFragment)fragmentitem;
            cloudDisplayFragment = (CloudDisplayFragment)fragmentitem2;

            viewpager.Adapter.NotifyDataSetChanged();
            // Page changes arrive in OnPageSelected.
            viewpager.AddOnPageChangeListener(this);

            userdata = MileLiaApplication.Instance.DbManager.ListUserData();
        }

        

        protected override int LayoutResource => Resource.Layout.FirmwareDisplayActivity;

        public void FinishActivity()
        {
            this.Finish();
        }


        public async void OnPageSelected(int position)
        {
            // Any position other than 0 is the cloud tab. Its update button is disabled first,
            // then the user rows are read fresh from the database.
            if (position != 0)
            {
                cloudDisplayFragment.DisableUpdateButton();
                userdata = MileLiaApplication.Instance.DbManager.ListUserData();

                if (userdata != null && userdata.Count > 0)
                {
                    // A stored user who is not logged in triggers neither a fetch nor a prompt.
                    if (userdata != null && userdata[0].isLoggedIn)
                    {
                        await cloudDisplayFragment.FetchFilesFromCloud();
                        isDisplayClickFirstTime = false;
                    }
                }
                else
                {
                    // Shown only when no user row exists; OnOk then opens LoginActivity.
                    CustomAlertDialog.ShowDialog(this, GetString(Resource.String.INFORMATION), GetString(Resource.String.DISPLAYDOWNLOADLOGIN_M13001), false, true, true, this, AlertDialogIdentifiers.BACKPRESSED);
                }
            }
        }

        /// <summary>
        /// Shows the wait dialog before the internet check. Downloads run one after another,
        /// article by article; any failure skips the remaining files and propagates to the caller
        /// once the finally block has closed the dialog.
        /// </summary>
        public async Task FetchDisplayFilesfromCloud()
        {
            CustomAlertDialog.ShowDialog(this, GetString(Resource.String.PLEASEWAIT), GetString(Resource.String.YEARENDUPDATE_M5002), false, false, false, this, AlertDialogIdentifiers.BACKPRESSED);

            List<MileLia.Model.FirmwareModel.Article> firmware = new List<MileLia.Model.FirmwareModel.Article>();
            List<ArticleAttachment> DisplayFirmwareDetails = new List<ArticleAttachment>();
            var serviceRequest = new ServiceRequest();

            if (serviceRequest.IsInternetAvailable())
            {
                try
                {
                firmware = await serviceRequest.FirmwareDisplayData();
                var f = new Java.IO.File(Constants.FirmwareDirectory);
                // Files land in FirmwareDirectory/Display/<article name>/<display_file_name>.
                var DisplayPath = System.IO.Path.Combine(@f.AbsolutePath, "Display");

                foreach (var item in firmware)
                {
                    DisplayFirmwareDetails = await serviceRequest.ArticleData(item.id);

                    foreach (var item2 in DisplayFirmwareDetails)
                    {
                        var url = item2.content_url;
                        string pathString = System.IO.Path.Combine(DisplayPath, item.name);
                        string filePath = pathString + "/" + item2.display_file_name;

                        // Both the article folder and the file must resolve inside their parents,
                        // or the attachment is skipped. Example: an article named "../x" resolves
                        // beside Display rather than in it, so all its attachments are skipped.
                        if (!IsWithinDirectory(DisplayPath, pathString) || !IsWithinDirectory(pathString, filePath))
                        {
                            continue;
                        }

                        // CreateDirectory does nothing if the folder exists, and WriteAllBytes
                        // replaces any earlier file of the same name.
                        System.IO.Directory.CreateDirectory(pathString);
                        var file = await serviceRequest.Downloadfile(url);
                        System.IO.File.WriteAllBytes(filePath, file);
                    }
                }

                }
                finally
                {
                    CustomAlertDialog.DismissDialog();
                }
            }
            else
            {
                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.NowifiConnecation), Resources.GetString(Resource.String.Nowificonn), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
            }
        }

        private static bool IsWithinDirectory(string baseDir, string path)
        {
            // Both paths are resolved to full form and a trailing separator is stripped, so
            // "/a/Display/" and "/a/Display" compare equal.
            var basePath = System.IO.Path.GetFullPath(baseDir).TrimEnd(System.IO.Path.DirectorySeparatorChar);
            var fullPath = System.IO.Path.GetFullPath(path).TrimEnd(System.IO.Path.DirectorySeparatorChar);
            // The separator appended before StartsWith keeps a sibling such as "/a/DisplayOld"
            // from counting as inside "/a/Display"; the comparison is ordinal, so case matters.
            return fullPath == basePath
                || fullPath.StartsWith(basePath + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }

        public void OnCancel()
        {
            CustomAlertDialog.DismissDialog();
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            // Opens login whatever identifier the dialog carries.
            StartActivity(typeof(LoginActivity));
        }

        public void OnPageScrollStateChanged(int state)
        {

        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        /// <summary>
        /// The remaining listener callbacks are left empty, except OnToolDisconnected.
        /// </summary>
        public void OnToolConnected(string message)
        {
        }

        public void OnToolDisconnected()
        {
            // Losing the tool connection ends this screen.
            this.Finish();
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
