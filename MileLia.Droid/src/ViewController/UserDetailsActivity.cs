/*
 * Hosts a two-tab account screen: a ViewPager holds a profile tab and a tools tab, and a TabLayout
 * is linked to it. On creation it takes the shared serial port from Constants. If a port exists,
 * it gets the QxController instance for that port and registers itself as the controller's
 * listener. Of the listener callbacks, only a tool disconnect does anything here, and it is passed
 * on to the tools tab. The profile tab can call back into the activity to close it or to open the
 * change-password screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Hoho.Android.UsbSerial.Extensions;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Utilities;
using MileLia.Droid.Interface;
using MileLia.Droid.Controller;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using System.Collections.Generic;
using MileLia.Droid.Adapters;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "UserDetailsActivity", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class UserDetailsActivity : BaseActivity, UserFragment.CloseActivity, IResponseListener
    {
        private ViewPager viewpager;
        UsbSerialPort port;
        /// <summary>
        /// Static, so every instance of this activity shares it. It is only assigned when a serial
        /// port exists, so without a port this activity never registers as a listener.
        /// </summary>
        private static QxController controller;

        UserFragment userFragment;
        MyToolsFragment myToolsFragment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            ShowBackButton();
            SetToolbarTitle(GetString(Resource.String.account_profile));
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
            }
            // InitComp must run before setupViewPager, because setupViewPager reads the viewpager
            // field that InitComp fills.
            InitComp();

            setupViewPager(viewpager);
            FindViewById<TabLayout>(Resource.Id.tabs).SetupWithViewPager(viewpager);

        }

        void InitComp()
        {
            viewpager = FindViewById<ViewPager>(Resource.Id.viewpager);
        }

        private void setupViewPager(ViewPager viewPager)
        {
            var adapter = new ToolCalibrationAdapter(SupportFragmentManager);

            adapter.AddFragment(new UserFragment(), GetString(Resource.String.profile));
            adapter.AddFragment(new MyToolsFragment(), GetString(Resource.String.my_tools));
            viewPager.Adapter = adapter;
            // These casts depend on the AddFragment order above: index 0 must be the UserFragment
            // and index 1 the MyToolsFragment, or the casts throw InvalidCastException.
            var userfragment = adapter.GetItem(0);
            var mtoolsfragment = adapter.GetItem(1);

            userFragment = (UserFragment)userfragment;
            myToolsFragment = (MyToolsFragment)mtoolsfragment;
            viewpager.Adapter.NotifyDataSetChanged();
        }

        protected override int LayoutResource
        {
            get { return Resource.Layout.account_profile; }
        }

        public void FinishActivity()
        {
            Finish();
        }

        /// <summary>
        /// Starts ChangePasswordActivity on top without finishing this activity, so going back
        /// returns to the profile tabs.
        /// </summary>
        public void StartChangepassword()
        {
            var intent = new Intent(this, typeof(ChangePasswordActivity));
            this.StartActivity(intent);
        }

        public void OnToolConnected(string message)
        {
            
        }

        /// <summary>
        /// Depends on myToolsFragment, which setupViewPager stores during OnCreate.
        /// </summary>
        public void OnToolDisconnected()
        {
            myToolsFragment.toolInvisible();
        }

        /// <summary>
        /// The remaining IResponseListener callbacks are empty, so those controller events cause no
        /// change on this screen.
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
