/*
 * Main launcher screen: it hosts the navigation drawer, swaps the fragment shown for each drawer
 * section, and relays every message from the shared serial-port tool controller to whichever
 * fragment has set fragmentCommunicator. On creation it loads the model-number and error-code
 * tables from bundled JSON assets. It then shows the settings screen on first launch, the
 * virtual-mode screen when no tool is connected and virtual mode is on, or the tool-settings
 * screen otherwise. OnStart and ConnectToTool bind the static QxController to this activity as its
 * listener whenever Constants.SerialPort holds a port. Fragments request data through
 * UpdateToolConfiguration and UpdateGeneralSettings, and the answers come back through the
 * controller callbacks below.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidHUD;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using System;
using Android.Content;
using Android.Views;
using Android.Support.Design.Widget;
using System.Collections.Generic;
using Android.Support.V4.App;
using System.Linq;
using Android.Content.PM;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using AndroidUsbSerial = Hoho.Android.UsbSerial;
using MileLia.Droid.Utilities;
using MileLia.Droid.Interface;
using MileLia.Model;
using MileLia.Droid.ViewController.Fragments;
using static MileLia.Droid.ViewController.Fragments.ToolSetupFragment;
using Hoho.Android.UsbSerial.Driver;
using System.IO;
using Newtonsoft.Json;
using IntelHexFormatReader;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// SingleTop reuses the instance already on top of the task instead of creating a new one. The
    /// USB_DEVICE_ATTACHED filter, narrowed by the device_filter resource, opens this activity when
    /// a matching device is plugged in. The screen is locked to portrait, and only keyboard-hidden
    /// changes are handled in place.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.KeyboardHidden, LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(new[] { "android.hardware.usb.action.USB_DEVICE_ATTACHED" })]
    [MetaData("android.hardware.usb.action.USB_DEVICE_ATTACHED", Resource = "@xml/device_filter")]

    public class MainActivity : BaseActivity, IResponseListener, ToolsSettingsFragment.IOnToolConfigurationUpdateListener,
        View.IOnClickListener, AppSettingsFragment.IOnLanguageChangeListener, ToolSetupFragment.IOnGeneralSettingsUpdateListener, MileLia.Droid.Interface.IUpdateWarningListener, MileLia.Droid.Interface.IEORListener, MileLia.Droid.Interface.INotifyFragmentChangeListner, MileLia.Droid.Interface.IProgressDismissBarStatus
    {
        // Assigned in SetNavigationMenu; it is locked or unlocked by SetDrawerLocked and read by
        // the menu-state logic in DrawerOpened.
        DrawerLayout drawerLayout;
        // Created in SetNavigationMenu from the toolbar; it drives the hamburger icon and receives
        // configuration changes.
        ActionBarDrawerToggle drawerToggle;
        public NavigationView navigationView;
        // Static, so the list outlives this activity instance; OnCreate refills it from the asset
        // only while it is empty.
        public static List<ErrorCodes> errorCodeList = new List<ErrorCodes>();
        // Static cache of the model-number rows read back from the database; both OnCreate and the
        // Next button reload it only when it is empty.
        public static List<ToolModelNumber> lstModelNumbers = new List<ToolModelNumber>();
        Button BtnNext;
        Button btnAccount;
        // One fragment list per drawer section, keyed by the same constants assigned to
        // mCurrentFragment. This class only creates the empty lists and reads their first entry to
        // reuse an existing fragment.
        public Dictionary<string, List<Android.Support.V4.App.Fragment>> mStacks;
        public List<Android.Support.V4.App.Fragment> mStackFrag;
        // Key of the section being shown. Each Push method sets it before pushing, so
        // FragmentHelper receives the matching key.
        public string mCurrentFragment;
        LinearLayout AccountLayout;

        // Local copy of Constants.SerialPort, refreshed in OnStart and ConnectToTool; a null value
        // means no controller is bound on that call.
        UsbSerialPort port;
        // Static and shared across instances; it stays null until a serial port is present and
        // keeps its last instance when later calls find no port.
        static QxController controller;
        // Holds the first entry of the most recent ToolInfo callback.
        public static ToolInformation toolInformation;

        // Target of every controller callback forwarded below. It is never assigned in this class,
        // so a fragment must set it before the controller reports anything, or the forwarding
        // calls throw NullReferenceException.
        public IFragmentCommunicator fragmentCommunicator;


        // async void, so Android treats creation as finished at the first await. Everything below,
        // including the awaited USB refresh, is inside the try.
        protected override async void OnCreate(Bundle bundle)
        {
            // If any step throws, the remaining steps are skipped, including the fragment push and
            // the USB refresh. The catch at the end keeps the exception and does not rethrow it.
            try
            {
                // The saved language is applied before anything else, so the strings loaded later
                // in this method come from the selected locale.
                MileLiaApplication.Instance.ChangeLanguage(this, Utility.GetSelectedLanguage());
                base.OnCreate(bundle);
                // Order matters: the drawer toggle built in SetNavigationMenu uses the toolbar,
                // AccountLayout must exist before its Click handler is attached below, and the
                // stacks must exist before any Push method indexes them.
                SetToolbar();
                SetNavigationMenu();
                InitStacks();

                BtnNext = FindViewById<Button>(Resource.Id.BtnNext);
                // The activity itself is the click listener; OnClick filters by view id.
                BtnNext.SetOnClickListener(this);

                // Check Permissions Enabled for accessing app folder
                if (CheckReadWritePermissions())
                {
                    // The folders are created here only if the permissions were already granted;
                    // otherwise OnRequestPermissionsResult creates them once the user grants both.
                    Utility.MakeAppFolderStructure();
                }

                // Tapping the drawer header opens the login screen when no user row is stored, and
                // the user details screen when one is.
                this.AccountLayout.Click += delegate
                {
                    var users = MileLiaApplication.Instance.DbManager.ListUserData();
                    if (users.Count == 0)
                        this.StartActivity(typeof(LoginActivity));
                    else
                        this.StartActivity(typeof(UserDetailsActivity));
                };

                // Runs once per process in practice, because the static list is filled at the end
                // of this block. If the asset holds an empty JSON array, the list stays empty and
                // the import repeats on the next launch.
                if (MainActivity.lstModelNumbers != null && MainActivity.lstModelNumbers.Count == 0)
                {
                    using (StreamReader r = new StreamReader(Assets.Open("ToolModelNumber.txt")))
                    {
                        string jsonToolModelNumber = r.ReadToEnd();


                        // DeleteVirtualModeRecords runs before the inserts, so the rows come only
                        // from this load. Each deserialized item is then inserted one at a time.
                        MileLiaApplication.Instance.DbManager.DeleteVirtualModeRecords();
                        var lstData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ToolModelNumber>>(jsonToolModelNumber);
                        foreach (var item in lstData)
                        {
                            Utility.InsertModelNumber(item);
                        }

                        // The cache is read back from the database instead of taken from lstData,
                        // so it holds the rows exactly as stored.
                        MainActivity.lstModelNumbers = MileLiaApplication.Instance.DbManager.ListModelNumberRecords();
                    }

                }

                // Importing the error codes file to the database during app launch
                if (MainActivity.errorCodeList != null && MainActivity.errorCodeList.Count == 0)
                {
                    // Same import pattern as the model numbers: delete, insert each record, then
                    // read the rows back into the static list.
                    using (StreamReader r = new StreamReader(Android.App.Application.Context.Assets.Open("ErrorCodesFile.txt")))
                    {
                        string jsonErrorCodes = r.ReadToEnd();

                        // Clearing first means a repeated import does not add the records a second
                        // time.
                        MileLiaApplication.Instance.DbManager.DeleteErrorcodeRecords();

                        var lstData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ErrorCodes>>(jsonErrorCodes);
                        foreach (var item in lstData)
                        {
                            Utility.InsertErrorRecord(item);
                        }

                        MainActivity.errorCodeList = MileLiaApplication.Instance.DbManager.ListErrorCodesRecords();
                    }

                }

                // On first launch the legal screen opens on top of this one. Underneath, the
                // settings fragment is prepared with the drawer locked and the Next button shown,
                // so the user can only move on through OnClick, which unlocks the drawer.
                if (Utility.IsFirstTimeLaunch())
                {
                    Intent legalIntent = new Intent(this, typeof(LegalScreenActivity));
                    this.StartActivity(legalIntent);
                    // Re-inflates the drawer menu and relabels the Next button with the current
                    // language's strings.
                    this.ChangeLang(true);
                    SetDrawerLocked(true);
                    mCurrentFragment = Constants.KEY_APPSETTINS_FRAGMENT;
                    FragmentHelper.PushFragmentsOnTop(this, mCurrentFragment, new AppSettingsFragment(), true);
                    SetToolbarTitle(Resources.GetString(Resource.String.settings_option_title));
                    this.BtnNext.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Virtual mode is used only when no tool is connected and the virtual flag is
                    // set; a live connection always wins.
                    if (!QxController.IsConnected && AppSettingsFragment.IsVirtualMode)
                    {
                        mCurrentFragment = Constants.KEY_VIRTUALMODE_FRAGMENT;
                        FragmentHelper.PushFragmentsOnTop(this, mCurrentFragment, new VirtualModeFragment(), true);
                        SetToolbarTitle(GetString(Resource.String.setup_toolmodelnumber) + " 1");
                        // The bottom bar shows the model number chosen earlier in
                        // ModelNumberActivity.
                        SetBottomBarNotifications(ModelNumberActivity.SelectedModelNumber);

                    }
                    else
                    {
                        mCurrentFragment = Constants.KEY_TOOLSETTINGS_FRAGMENT;
                        FragmentHelper.PushFragmentsOnTop(this, mCurrentFragment, new HomeToolSettingsFragment(), true);
                        // Resets the fragment's static group index so it opens at the first group,
                        // not where a previous instance left it.
                        HomeToolSettingsFragment.groupPosition = 0;
                        if (QxToolManager.GetInstance().ToolInfo != null)
                        {
                            HomeToolSettingsFragment.IsActiveConfig = true;
                            // ActiveToolConfiguration is zero-based and the title is one-based, so
                            // an active index of 0 shows as configuration 1.
                            SetToolbarTitle(GetString(Resource.String.title_tool_config) + " " + (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration + 1).ToString());
                        }
                        else
                        {
                            HomeToolSettingsFragment.IsActiveConfig = false;
                            SetToolbarTitle(GetString(Resource.String.title_toolsetting_option));
                        }
                    }
                    // The Next button is used only in the first-launch flow, so it is hidden on
                    // every other start.
                    this.BtnNext.Visibility = ViewStates.Gone;
                }
                // Awaited last, after the fragment is on screen; an exception thrown after the
                // await resumes is still caught by the catch below.
                await RefreshUsbDevicesAsync();
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
        }


        // Passes the change on to the drawer toggle so its icon state follows the new
        // configuration. The null check covers a call made before SetNavigationMenu has created
        // the toggle.
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            if (drawerToggle != null)
            {
                drawerToggle.OnConfigurationChanged(newConfig);
            }
        }

        void OnDrawerOpened(object sender, DrawerLayout.DrawerOpenedEventArgs e)
        {
        }

        // Runs on every return to the foreground, for example when coming back from
        // EditToolSettingsActivity. It rebinds the shared controller to this instance as its
        // listener.
        protected override void OnStart()
        {
            base.OnStart();
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                // When the edit screen has just sent data, no new configuration read is requested
                // here. Otherwise ToolConfiguration asks the tool for its current configuration.
                if (EditToolSettingsActivity.isDataSent)
                {
                    if (QxToolManager.GetInstance().UpdateConfig != null)
                    {
                    }
                }
                else
                {
                    controller.ToolConfiguration();
                }
                // Cleared in both cases, so the next start requests the configuration again unless
                // the flag is set anew.
                EditToolSettingsActivity.isDataSent = false;
                // Registers this activity for warning, progress-dismiss, end-of-run and
                // fragment-flip notifications. ConnectToTool registers all of these except the
                // fragment-flip one.
                controller.NotifyUserWarning(this);
                controller.DismissProgressBar(this);
                controller.NotifyEOR(this);
                controller.NotifyFragmentFlip(this);
            }

        }

        // Forwards the message unchanged to the registered fragment.
        public void RestoreValidationsHandler(string message) => fragmentCommunicator.PassDataToFragment(message);

        protected override void OnPause()
        {
            base.OnPause();
        }

        // Refreshes the drawer header button on every resume, so a login or logout done in another
        // activity shows at once. It uses the email of the first stored user.
        protected override void OnResume()
        {
            base.OnResume();
            var data = MileLiaApplication.Instance.DbManager.ListUserData();
            if (data.Count == 0)
            {
                btnAccount.Text = GetString(Resource.String.loginscreen_nouse_title);
            }
            else
                btnAccount.Text = data[0].email;
        }

        #region BaseActivity

        // Layout resource for BaseActivity; it must contain the drawer, navigation view and
        // BtnNext ids looked up in this class.
        protected override int LayoutResource
        {
            get { return Resource.Layout.activity_main; }
        }

        #endregion
        // Locking keeps the drawer closed and hides the hamburger icon, so the user cannot leave
        // the first-launch settings screen until Next is pressed.
        public void SetDrawerLocked(bool Enable)
        {
            if (Enable)
            {
                drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
                drawerToggle.DrawerIndicatorEnabled = false;
            }
            else
            {
                drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
                drawerToggle.DrawerIndicatorEnabled = true;
            }
        }
        // Depends on toolbar already being set by SetToolbar, because the toggle below is bound to
        // it.
        private void SetNavigationMenu()
        {
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            // The account button and the clickable header container both live in the first header
            // view of the navigation drawer.
            var headerView = navigationView.GetHeaderView(0);
            btnAccount = headerView.FindViewById<Button>(Resource.Id.btnAccount);
            AccountLayout = headerView.FindViewById<LinearLayout>(Resource.Id.navigation_header_container);
            navigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;


            drawerToggle = new ActionBarDrawerToggle(this,  //Host Activity
               drawerLayout,//DrawerLayout
               toolbar,//Toolbar
               Resource.String.drawer_open,//Open Drawer
               Resource.String.drawer_close//Close Drawer
           );

            //Attach the Toggle event
            drawerLayout.AddDrawerListener(drawerToggle);
            // Syncs the indicator with the drawer's current open or closed state after the
            // listener is attached.
            drawerToggle.SyncState();

            // The menu enabled state is worked out again on every open, because the connection and
            // virtual-mode state can change between opens.
            drawerLayout.DrawerOpened += DrawerOpened;


        }

        // Grays out and disables six items in disconnected virtual mode, and restores white
        // enabled items otherwise. Every item's title is rebuilt as a color-spanned copy of its
        // current text.
        private void DrawerOpened(object sender, DrawerLayout.DrawerOpenedEventArgs e)
        {
            navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
            IMenuItem toolSettings = navigationView.Menu.FindItem(Resource.Id.tool_settings);
            IMenuItem moreConfigurations = navigationView.Menu.FindItem(Resource.Id.more_configurations);
            IMenuItem cloning = navigationView.Menu.FindItem(Resource.Id.cloning);
            IMenuItem toolLogs = navigationView.Menu.FindItem(Resource.Id.tool_logs);
            IMenuItem auditLogs = navigationView.Menu.FindItem(Resource.Id.audit_logs);
            IMenuItem toolDiagnostics = navigationView.Menu.FindItem(Resource.Id.qx_tool_diagnostics);
            IMenuItem etsSetup = navigationView.Menu.FindItem(Resource.Id.ets_setup);
            // Same header refresh as OnResume, so the account label is up to date whenever the
            // drawer opens.
            var data = MileLiaApplication.Instance.DbManager.ListUserData();
            if (data.Count == 0)
            {
                btnAccount.Text = GetString(Resource.String.loginscreen_nouse_title);
            }
            else
                btnAccount.Text = data[0].email;
            // Disconnected virtual mode: the tool-settings item is retitled to the model-number
            // setup text and left enabled. The other six items are grayed and disabled, and the
            // early return skips the restore block below.
            if (!QxController.IsConnected && AppSettingsFragment.IsVirtualMode)
            {
                var sSTool = new SpannableString(GetString(Resource.String.setup_toolmodelnumber));
                toolSettings.SetTitle(sSTool);

                // ToString supplies the item's current title. The whole length is colored, so a
                // title such as "Cloning" gets a gray span over 0..7.
                var sSMConfig = new SpannableString(moreConfigurations.ToString());
                sSMConfig.SetSpan(new ForegroundColorSpan(Color.Gray), 0, sSMConfig.Length(), 0);
                moreConfigurations.SetTitle(sSMConfig);

                var sSCloning = new SpannableString(cloning.ToString());
                sSCloning.SetSpan(new ForegroundColorSpan(Color.Gray), 0, sSCloning.Length(), 0);
                cloning.SetTitle(sSCloning);


                var sStoolLogs = new SpannableString(toolLogs.ToString());
                sStoolLogs.SetSpan(new ForegroundColorSpan(Color.Gray), 0, sStoolLogs.Length(), 0);
                toolLogs.SetTitle(sStoolLogs);

                var sSAuditLogs = new SpannableString(auditLogs.ToString());
                sSAuditLogs.SetSpan(new ForegroundColorSpan(Color.Gray), 0, sSAuditLogs.Length(), 0);
                auditLogs.SetTitle(sSAuditLogs);

                var sSDiag = new SpannableString(toolDiagnostics.ToString());
                sSDiag.SetSpan(new ForegroundColorSpan(Color.Gray), 0, sSDiag.Length(), 0);
                toolDiagnostics.SetTitle(sSDiag);

                var sSEts = new SpannableString(etsSetup.ToString());
                sSEts.SetSpan(new ForegroundColorSpan(Color.Gray), 0, sSEts.Length(), 0);
                etsSetup.SetTitle(sSEts);

                moreConfigurations.SetEnabled(false);
                cloning.SetEnabled(false);
                toolLogs.SetEnabled(false);
                auditLogs.SetEnabled(false);
                toolDiagnostics.SetEnabled(false);
                etsSetup.SetEnabled(false);
                return;

            }
            // Every item is repainted white and re-enabled, because a previous open in virtual
            // mode may have left them gray and disabled.
            var sStoolSettings = new SpannableString(GetString(Resource.String.title_tool_config));
            sStoolSettings.SetSpan(new ForegroundColorSpan(Color.White), 0, sStoolSettings.Length(), 0);
            toolSettings.SetTitle(sStoolSettings);

            var sSMConfigs = new SpannableString(moreConfigurations.ToString());
            sSMConfigs.SetSpan(new ForegroundColorSpan(Color.White), 0, sSMConfigs.Length(), 0);
            moreConfigurations.SetTitle(sSMConfigs);

            var sSCloningg = new SpannableString(cloning.ToString());
            sSCloningg.SetSpan(new ForegroundColorSpan(Color.White), 0, sSCloningg.Length(), 0);
            cloning.SetTitle(sSCloningg);

            var sStoolLogss = new SpannableString(toolLogs.ToString());
            sStoolLogss.SetSpan(new ForegroundColorSpan(Color.White), 0, sStoolLogss.Length(), 0);
            toolLogs.SetTitle(sStoolLogss);

            var sSAuditLogss = new SpannableString(auditLogs.ToString());
            sSAuditLogss.SetSpan(new ForegroundColorSpan(Color.White), 0, sSAuditLogss.Length(), 0);
            auditLogs.SetTitle(sSAuditLogss);

            var sSDiagn = new SpannableString(toolDiagnostics.ToString());
            sSDiagn.SetSpan(new ForegroundColorSpan(Color.White), 0, sSDiagn.Length(), 0);
            toolDiagnostics.SetTitle(sSDiagn);

            var sSEtss = new SpannableString(etsSetup.ToString());
            sSEtss.SetSpan(new ForegroundColorSpan(Color.White), 0, sSEtss.Length(), 0);
            etsSetup.SetTitle(sSEtss);

            moreConfigurations.SetEnabled(true);
            cloning.SetEnabled(true);
            toolLogs.SetEnabled(true);
            auditLogs.SetEnabled(true);
            toolDiagnostics.SetEnabled(true);
            etsSetup.SetEnabled(true);
        }

        // Each section key gets an empty list. The Push methods use the dictionary indexer, so a
        // section whose key is missing here throws KeyNotFoundException. Add throws
        // ArgumentException if two of these keys are equal.
        private void InitStacks()
        {
            mStacks = new Dictionary<string, List<Android.Support.V4.App.Fragment>>();
            // This key is the localized no-user login title, so its text follows the language
            // active when the stacks are created.
            mStacks.Add(GetString(Resource.String.loginscreen_nouse_title), new List<Android.Support.V4.App.Fragment>());
            mStacks.Add(Constants.KEY_TOOLSETTINGS_FRAGMENT, new List<Android.Support.V4.App.Fragment>());
            mStacks.Add(Constants.KEY_MORECONFIGURATIONS_FRAGMENT, new List<Android.Support.V4.App.Fragment>());
            mStacks.Add(Constants.KEY_CLONE_FRAGMENT, new List<Android.Support.V4.App.Fragment>());
            mStacks.Add(Constants.KEY_TOOLLOGS_FRAGMENT, new List<Android.Support.V4.App.Fragment>());
            mStacks.Add(Constants.KEY_AUDITLOGS_FRAGMENT, new List<Android.Support.V4.App.Fragment>());
            mStacks.Add(Constants.KEY_HOMETOOLSETTING_FRAGMENT, new List<Android.Support.V4.App.Fragment>());
            mStacks.Add(Constants.KEY_VIRTUALMODE_FRAGMENT, new List<Android.Support.V4.App.Fragment>());
            mStacks.Add(Constants.KEY_ETSSETUP_FRAGMENT, new List<Android.Support.V4.App.Fragment>());
            mStacks.Add(Constants.KEY_UTILITIES_FRAGMENT, new List<Android.Support.V4.App.Fragment>());
            mStacks.Add(Constants.KEY_APPSETTINS_FRAGMENT, new List<Android.Support.V4.App.Fragment>());
            mStacks.Add(Constants.KEY_ABOUTAPP_FRAGMENT, new List<Android.Support.V4.App.Fragment>());
            mStackFrag = new List<Android.Support.V4.App.Fragment>();
        }

        // Shared pattern of the Push methods: reuse the first fragment stored for the section if
        // there is one, otherwise create a new instance.
        private void PushVirtualModeFragment()
        {
            mCurrentFragment = Constants.KEY_VIRTUALMODE_FRAGMENT;

            if (mStacks[mCurrentFragment].Count == 0)
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, new VirtualModeFragment(), false);
            }
            else
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, mStacks[mCurrentFragment].First(), false);
            }
        }

        // Unlike the other sections, this always pushes a fresh HomeToolSettingsFragment and never
        // reuses a stored one.
        private void PushToolSettingsFragment()
        {
            mCurrentFragment = Constants.KEY_TOOLSETTINGS_FRAGMENT;

            FragmentHelper.PushFragments(this, mCurrentFragment, new HomeToolSettingsFragment(), false);
        }

        private void PushHomeToolSettingsFragment()
        {
            mCurrentFragment = Constants.KEY_HOMETOOLSETTING_FRAGMENT;

            if (mStacks[mCurrentFragment].Count == 0)
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, new HomeToolSettingsFragment(), false);
            }
            else
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, mStacks[mCurrentFragment].First(), false);
            }
        }

        private void PushMoreConfigFragment()
        {
            mCurrentFragment = Constants.KEY_MORECONFIGURATIONS_FRAGMENT;

            if (mStacks[mCurrentFragment].Count == 0)
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, new MoreConfigurationsFragment(), true);
            }
            else
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, mStacks[mCurrentFragment].First(), false);
            }
        }

        public void PushCloneFragment()
        {
            mCurrentFragment = Constants.KEY_CLONE_FRAGMENT;

            if (mStacks[mCurrentFragment].Count == 0)
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, new CloneFragment(), true);
            }
            else
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, mStacks[mCurrentFragment].First(), false);
            }
        }

        private void PushAuditLogsFragment()
        {
            mCurrentFragment = Constants.KEY_AUDITLOGS_FRAGMENT;

            if (mStacks[mCurrentFragment].Count == 0)
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, new AuditLogsFragment(), true);
            }
            else
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, mStacks[mCurrentFragment].First(), false);
            }
        }

        private void PushToolLogsFragment()
        {
            mCurrentFragment = Constants.KEY_TOOLLOGS_FRAGMENT;

            if (mStacks[mCurrentFragment].Count == 0)
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, new ToolLogsFragment(), true);
            }
            else
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, mStacks[mCurrentFragment].First(), false);
            }
        }

        private void PushEtsSetupFragment()
        {
            mCurrentFragment = Constants.KEY_ETSSETUP_FRAGMENT;

            if (mStacks[mCurrentFragment].Count == 0)
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, new ToolSetupFragment(), true);
            }
            else
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, mStacks[mCurrentFragment].First(), false);
            }
        }

        // The diagnostics screen is stored under the utilities key; the early return replaces the
        // else branch used by the other methods.
        private void PushDiagnosticFragment()
        {
            mCurrentFragment = Constants.KEY_UTILITIES_FRAGMENT;

            if ((mStacks[mCurrentFragment].Count == 0))
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, new ToolDiagnosticsFragment(), true);
                return;
            }
            FragmentHelper.PushFragments(this, mCurrentFragment, mStacks[mCurrentFragment].First(), false);
        }

        private void PushAppSettingsFragment()
        {
            mCurrentFragment = Constants.KEY_APPSETTINS_FRAGMENT;

            if (mStacks[mCurrentFragment].Count == 0)
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, new AppSettingsFragment(), true);
            }
            else
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, mStacks[mCurrentFragment].First(), false);
            }
        }

        private void PushAppAboutFragment()
        {
            mCurrentFragment = Constants.KEY_ABOUTAPP_FRAGMENT;

            if (mStacks[mCurrentFragment].Count == 0)
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, new AppAboutFragment(), true);
            }
            else
            {
                FragmentHelper.PushFragments(this, mCurrentFragment, mStacks[mCurrentFragment].First(), false);
            }
        }

        // Handles drawer item taps by pushing the section's fragment and setting the toolbar and
        // bottom bar. An exception inside the switch is swallowed, and the drawer still closes at
        // the end.
        void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            try
            {
                var id = e.MenuItem.ItemId;

                switch (id)
                {
                    case Resource.Id.tool_settings:
                        // Same virtual-mode test as OnCreate: without a connection, the
                        // tool-settings item opens the model-number setup.
                        if (!QxController.IsConnected && AppSettingsFragment.IsVirtualMode)
                        {
                            PushVirtualModeFragment();
                            SetToolbarTitle(GetString(Resource.String.setup_toolmodelnumber) + " 1");
                        }
                        else
                        {
                            // Choosing tool settings in any other case clears the virtual flag, so
                            // later checks treat the app as being in tool mode.
                            AppSettingsFragment.IsVirtualMode = false;
                            PushToolSettingsFragment();
                            SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
                            Constants.StepsProgrammedInConfig1 = 0;

                            // With tool information present, several static flags are set before
                            // the fragment reads them. These mark the configuration for a fresh
                            // read and reset the more-configurations state.
                            if (QxToolManager.GetInstance().ToolInfo != null)
                            {
                                QxToolManager.GetInstance().ReadConfigurationRequest = true;
                                EditToolSettingsActivity.isDataSent = true;
                                MoreConfigurationsFragment.isDataSent = false;
                                MoreConfigurationsFragment.UpdatePrevailingStrategy = true;
                                // The strategy lists are indexed by the zero-based active
                                // configuration, and a value of 2 sets the strategy flag. Count >
                                // 0 does not cover an index past the end; such an index throws and
                                // ends this case through the catch.
                                if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (HomeToolSettingsFragment.TorqueAngleStrategyList != null && HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0
                                        && HomeToolSettingsFragment.TorqueAngleStrategyList[QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration] == 2)
                                    {

                                        HomeToolSettingsFragment.IsTorqueAngleStrategy = true;
                                    }
                                    else
                                    {
                                        HomeToolSettingsFragment.IsTorqueAngleStrategy = false;
                                    }

                                    MoreConfigurationsFragment.UpdateTorqueAngle = true;
                                }
                                else if (Utility.GetSelectedUserMode().Equals(Constants.KEY_ASSEMBLY, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Assembly mode runs the same check against the
                                    // prevailing-strategy list.
                                    if (HomeToolSettingsFragment.PrevailingStrategyList != null && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0
                                        && HomeToolSettingsFragment.PrevailingStrategyList[QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration] == 2)
                                    {
                                        HomeToolSettingsFragment.IsPrevailingStrategy = true;
                                    }
                                    else
                                    {
                                        HomeToolSettingsFragment.IsPrevailingStrategy = false;
                                    }
                                }
                                Constants.ToolConfigurationID = QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration;
                                MoreConfigurationsFragment.activeConfig = QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration;
                                // Config_ID is one-based. For example, with active index 2 and
                                // Config_ID 1, the test compares 2 with 0, and Config_ID becomes
                                // 3.
                                if (QxToolManager.GetInstance().UpdateConfig != null &&
                                        MoreConfigurationsFragment.activeConfig != QxToolManager.GetInstance().UpdateConfig.Config_ID - 1)
                                {
                                    QxToolManager.GetInstance().UpdateConfig.Config_ID = QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration + 1;
                                }
                                HomeToolSettingsFragment.IsActiveConfig = true;
                                SetToolbarTitle(GetString(Resource.String.title_tool_config) + " " + (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration + 1).ToString());
                                // Replaces the last-message text set a few lines above with the
                                // tool-setting update notice.
                                SetBottomBarNotifications(GetString(Resource.String.tool_setting_update));

                            }
                            else
                            {
                                HomeToolSettingsFragment.IsActiveConfig = false;
                                SetToolbarTitle(GetString(Resource.String.title_toolsetting_option));
                            }
                        }


                        break;
                    case Resource.Id.more_configurations:
                        PushMoreConfigFragment();
                        SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
                        SetToolbarTitle(this.Resources.GetText(Resource.String.title_more_configurations));
                        break;
                    case Resource.Id.cloning:
                        PushCloneFragment();
                        SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
                        SetToolbarTitle(this.Resources.GetText(Resource.String.tool_cloning_title));
                        break;
                    case Resource.Id.tool_logs:
                        PushToolLogsFragment();
                        SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
                        SetToolbarTitle(this.Resources.GetString(Resource.String.tool_logs_title));
                        break;
                    case Resource.Id.audit_logs:
                        PushAuditLogsFragment();
                        SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
                        SetToolbarTitle(this.Resources.GetString(Resource.String.tool_qx_auditlog));
                        break;
                    case Resource.Id.qx_tool_diagnostics:
                        PushDiagnosticFragment();
                        SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
                        SetToolbarTitle(this.Resources.GetString(Resource.String.title_qx_tool_diagnostics));
                        break;
                    case Resource.Id.ets_setup:
                        PushEtsSetupFragment();
                        SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
                        SetToolbarTitle(this.Resources.GetString(Resource.String.title_ets_setup));
                        break;
                    case Resource.Id.teldarel_qx_settings:
                        PushAppSettingsFragment();
                        SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);
                        SetToolbarTitle(this.Resources.GetString(Resource.String.settings_option_title));
                        break;
                    // The about screen is the only section that leaves the bottom bar unchanged.
                    case Resource.Id.about_app:
                        PushAppAboutFragment();
                        SetToolbarTitle(this.Resources.GetString(Resource.String.title_about));
                        break;
                }
            }
            catch (Exception)
            {
            }

            // Outside the try, so the drawer closes even when the switch throws.
            drawerLayout.CloseDrawers();
        }

        // Pops the framework FragmentManager back stack when it has entries. Otherwise it shows
        // the exit dialog, and the activity only finishes through base.OnBackPressed when
        // backPressed is already set; the flag is then cleared.
        public override void OnBackPressed()
        {
            try
            {
                if (this.FragmentManager.BackStackEntryCount > 0)
                {
                    this.FragmentManager.PopBackStack();
                }
                else
                {
                    CustomAlertDialog.ShowDialog(this, GetString(Resource.String.dialog_title_exit_application), GetString(Resource.String.dialog_body_exit_application),
                             false, true, true, this, AlertDialogIdentifiers.BACKPRESSED);
                    if (backPressed)
                    {
                        base.OnBackPressed();
                        backPressed = false;
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
        }

        // Connection and response messages go straight to the registered fragment as strings.
        public void OnToolConnected(string message)
        {
            fragmentCommunicator.PassDataToFragment(message);
        }

        // When the tool disconnects, the strategy flags are rebuilt from the remembered active
        // configuration in MoreConfigurationsFragment. StepsProgrammedInConfig1 becomes 2 for a
        // torque-angle strategy in industrial mode, 3 for a prevailing strategy in any other mode,
        // and 0 otherwise.
        public void OnToolDisconnected()
        {
            if (Utility.GetSelectedUserMode().Equals(Constants.KEY_INDUSTRIAL, StringComparison.OrdinalIgnoreCase))
            {
                if (HomeToolSettingsFragment.TorqueAngleStrategyList != null && HomeToolSettingsFragment.TorqueAngleStrategyList.Count > 0
                    && HomeToolSettingsFragment.TorqueAngleStrategyList[MoreConfigurationsFragment.activeConfig] == 2)
                {
                    Constants.StepsProgrammedInConfig1 = 2;
                    HomeToolSettingsFragment.IsTorqueAngleStrategy = true;
                }
                else
                {
                    HomeToolSettingsFragment.IsTorqueAngleStrategy = false;
                    Constants.StepsProgrammedInConfig1 = 0;
                }
            }
            else
            {
                // This branch covers every mode that is not industrial, not only assembly as in
                // the drawer handler.
                if (HomeToolSettingsFragment.PrevailingStrategyList != null && HomeToolSettingsFragment.PrevailingStrategyList.Count > 0
                    && HomeToolSettingsFragment.PrevailingStrategyList[MoreConfigurationsFragment.activeConfig] == 2)
                {
                    Constants.StepsProgrammedInConfig1 = 3;
                    HomeToolSettingsFragment.IsPrevailingStrategy = true;
                }
                else
                {
                    HomeToolSettingsFragment.IsPrevailingStrategy = false;
                    Constants.StepsProgrammedInConfig1 = 0;
                }
            }

            // The stored end-of-run record is deleted before the fragment receives the
            // not-connected status text.
            MileLiaApplication.Instance.DbManager.DeleteEORRecord();
            fragmentCommunicator.PassDataToFragment(this.Resources.GetString(Resource.String.sync_status_notconnected));
        }

        public void OnResponse(string message)
        {
            fragmentCommunicator.PassDataToFragment(message);
        }

        // Listener members with no work to do on this screen.
        public void ValidateWritePermissionsInBackup() { }

        public void IsFileExists(bool FileExists) {}

        public void OnBackupCompleted(string message, string filename) {}

        public void OnRestoreCompleted(string message) { }

        // Forwards the general and per-configuration parameters together in one call.
        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
            fragmentCommunicator.ToolConfigurationParams(generalConfigParams, configParams);
        }

        // The list is forwarded first, then its first entry is kept. An empty list throws on the
        // index after the fragment has already received it.
        public void ToolInfo(List<ToolInformation> ToolInfo)
        {
            fragmentCommunicator.ToolInfo(ToolInfo);
            toolInformation = ToolInfo[0];
        }

        // Dispatches a fragment's request on an exact, case-sensitive response code. Any code not
        // listed falls to ToolConfigurationMoreSteps with the page number. When no port exists,
        // nothing is sent.
        public void UpdateToolConfiguration(string responseCode, int pageNumber)
        {
            // The controller is bound on demand here, for a request that arrives before OnStart
            // has found a port.
            if (controller == null)
            {
                ConnectToTool();
            }

            if (controller != null)
            {
                if (responseCode.Equals("FirstConnect"))
                {
                    controller.ToolConfiguration();
                }
                else if (responseCode.Equals("ConfigData"))
                {
                    controller.ConfigurationCommonSettingsData();
                }
                else if (responseCode.Equals("UpdateLatestConfigData"))
                {
                    controller.CurrentConfigData(pageNumber);
                }
                else if (responseCode.Equals("LastPageConfigData"))
                {
                    controller.GetPage9ConfigurationData(pageNumber);
                }
                else
                {
                    controller.ToolConfigurationMoreSteps(pageNumber);
                }
            }

        }

        // Rebinds the controller on every call, then requests the general settings if a controller
        // is available.
        public void UpdateGeneralSettings(string responseCode)
        {
            ConnectToTool();

            if (controller != null)
            {
                controller.GeneralSettings();
            }
        }

        // Binds the controller as OnStart does, but without requesting the configuration or
        // registering for fragment flips. With no port, the previous controller value is left
        // unchanged.
        private void ConnectToTool()
        {
            port = Constants.SerialPort;

            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
                controller.NotifyUserWarning(this);
                controller.DismissProgressBar(this);
                controller.NotifyEOR(this);
            }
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

        // Handles the Next button shown on the first-launch settings screen. It unlocks the
        // drawer, opens the virtual-mode or tool-settings screen with the same tests used in
        // OnCreate, and then hides itself.
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.BtnNext)
            {
                SetDrawerLocked(false);
                if (!QxController.IsConnected && AppSettingsFragment.IsVirtualMode)
                {
                    // Repeats the model-number import from OnCreate in case that import did not
                    // fill the cache.
                    if (MainActivity.lstModelNumbers != null && MainActivity.lstModelNumbers.Count == 0)
                    {
                        using (StreamReader r = new StreamReader(Assets.Open("ToolModelNumber.txt")))
                        {
                            string jsonToolModelNumber = r.ReadToEnd();


                            MileLiaApplication.Instance.DbManager.DeleteVirtualModeRecords();
                            var lstData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ToolModelNumber>>(jsonToolModelNumber);
                            foreach (var item in lstData)
                            {
                                Utility.InsertModelNumber(item);
                            }
                            MainActivity.lstModelNumbers = MileLiaApplication.Instance.DbManager.ListModelNumberRecords();
                        }

                    }
                    PushVirtualModeFragment();
                    SetToolbarTitle(GetString(Resource.String.setup_toolmodelnumber) + " 1");
                }
                else
                {

                    AppSettingsFragment.IsVirtualMode = false;
                    PushToolSettingsFragment();
                    SetBottomBarNotifications(Constants.LAST_BOTTOM_BAR_MESSAGE);

                    if (QxToolManager.GetInstance().ToolInfo != null)
                    {
                        HomeToolSettingsFragment.IsActiveConfig = true;
                        SetToolbarTitle(GetString(Resource.String.title_tool_config) + " " + (QxToolManager.GetInstance().ToolInfo.ActiveToolConfiguration + 1).ToString());
                    }
                    else
                    {
                        HomeToolSettingsFragment.IsActiveConfig = false;
                        SetToolbarTitle(GetString(Resource.String.title_toolsetting_option));
                    }
                }
                this.BtnNext.Visibility = ViewStates.Gone;
            }
        }

        // Request code 0 is checked for both read and write permissions. The folder structure is
        // created only when the first two results are both granted.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == 0)
            {
                if (grantResults.Length != 0 && grantResults[0] == Permission.Granted && grantResults[1] == Permission.Granted)
                {
                    Utility.MakeAppFolderStructure();
                }
            }
        }

        // Clears the drawer menu and inflates it again so its titles use the current language;
        // clearing first keeps the items from being added twice. A false flag does nothing.
        public void ChangeLang(bool flag)
        {
            if (flag)
            {
                if (navigationView != null)
                {
                    SetToolbarTitle(this.Resources.GetString(Resource.String.settings_option_title));
                    this.navigationView.Menu.Clear();
                    this.navigationView.InflateMenu(Resource.Menu.home_drawer);
                    this.BtnNext.Text = this.Resources.GetString(Resource.String.action_done);
                }
            }
        }


        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }

        // Warnings and progress-dismiss notices are sent to the fragment as plain strings, the
        // same way as responses.
        public void NotifyUserWarning(string msg)
        {
            fragmentCommunicator.PassDataToFragment(msg);
        }

        // End-of-run data goes through its own typed member, not through the string channel.
        public void NotifyEOR(EORModel eorData)
        {
            fragmentCommunicator.EORData(eorData);
        }

        // Ignores both arguments and forwards a fixed string to the registered fragment.
        public void PassdataToToolSettings(string data, int position)
        {
            fragmentCommunicator.PassDataToFragment("abc");
        }

        public void DismissProgress(string msg)
        {
            fragmentCommunicator.PassDataToFragment(msg);
        }

        // Channel from this activity to the fragment on screen: string responses, the tool
        // information list, configuration parameters and end-of-run data each have their own
        // member.
        public interface IFragmentCommunicator
        {
            void PassDataToFragment(string responseCode);

            void ToolInfo(List<ToolInformation> ToolInfo);

            void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams);

            void EORData(EORModel eorInfo);
        }
    }
}
