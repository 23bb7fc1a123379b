/*
 * Shows the signed-in user's tools, fetched from the web service, together with a card for the
 * tool connected over USB serial when that tool's serial number is not among the fetched ones.
 * OnCreate reads the serial port and OnCreateView builds the views and the card. Each OnStart then
 * runs FetchTools, which fills Tools and lstSerial_Number and then calls SetListViewAdapter to
 * choose the card's visibility and rebind the list. The card's button registers the connected tool
 * with the service, and the delete paths remove user-tool relationships by row position. Tools,
 * userdata and checkboxes are shared by these callbacks, so row positions must match the Tools
 * list.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Model;
using static MileLia.Model.AddToolModel;
using static MileLia.Model.AddUserToolModel;
using static MileLia.Model.ToolsDashboard;
using MileLia.Services;

namespace MileLia.Droid.ViewController.Fragments
{
    /// <summary>
    /// Serves as the adapter's listener for per-row delete and checkbox changes, and as the
    /// activity's response and communicator target.
    /// </summary>
    public class MyToolsFragment : Android.Support.V4.App.Fragment, UserToolsAdapter.EventListener, IResponseListener, MainActivity.IFragmentCommunicator, IAlertDialogListener
    {
        /// <summary>
        /// Set in OnCreateView and used as the context and dialog listener almost everywhere, so
        /// the methods that use it depend on OnCreateView having run.
        /// </summary>
        BaseActivity mActivity;

        RecyclerView UsertoolslstView;
        LinearLayout Connectedtool;
        Button DeleteButton;
        UserToolsAdapter userToolsadapter;

        /// <summary>
        /// Rows the adapter shows; positions from the delete and checkbox callbacks index into this
        /// list. It is replaced with an empty list at the start of every FetchTools.
        /// </summary>
        public List<Datum> Tools;

        /// <summary>
        /// Filled by FetchTools from the local database; element 0's id is the user id for add and
        /// delete, so those paths assume a fetch has already run.
        /// </summary>
        List< UserDataModel> userdata;

        Android.OS.Handler handler;

        List<MileLia.Model.UserToolRelationship.Datum> lstusertoolsrelationship;

        ServiceRequest serviceRequest = new ServiceRequest();
        /// <summary>
        /// Serial numbers of the fetched tools, rebuilt on every successful fetch and used to
        /// decide whether the connected tool is already registered.
        /// </summary>
        List<string> lstSerial_Number = new List<string>();
        CheckBox checkbox;
        UsbSerialPort port;
        /// <summary>
        /// Static, so it is shared by every instance: set true by the Refresh menu item and cleared
        /// 3000 ms after the adapter is rebuilt.
        /// </summary>
        public static bool selectall;
        private static QxController controller;

        /// <summary>
        /// Positions of checked rows. The same list instance is handed to each new adapter, filled
        /// by Checkedchange and consumed by the Delete menu item.
        /// </summary>
        public  List<int> checkboxes;

        Android.Support.V7.Widget.RecyclerView.LayoutManager mLayoutManager;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Created during OnCreate on the main thread, so runnables posted later (dialog
            // dismissals, selectall reset) run on the UI thread.
            handler = new Android.OS.Handler();
            HasOptionsMenu = true;

            checkboxes = new List<int>();

            port = Constants.SerialPort;

        }

        /// <summary>
        /// async void, so callers continue without waiting. With internet it shows a loading
        /// dialog, reads users from the database, awaits the dashboard for the first user, rebuilds
        /// the serial list and rebinds the adapter. Any exception is caught and only kept in a
        /// local, which leaves Tools empty and the adapter unchanged. The dialog is dismissed 800
        /// ms later either way.
        /// </summary>
        private async void FetchTools ()
        {
            this.Tools = new List<Datum>();

            if (serviceRequest.IsInternetAvailable())
            {
                CustomAlertDialog.ShowDialog(mActivity, "", Resources.GetString(Resource.String.loading), false, false, false, mActivity, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

                try
                {

                    userdata = MileLiaApplication.Instance.DbManager.ListUserData();
                    this.Tools = await serviceRequest.ToolsDashboard(userdata[0].id);

                    // The field outlives each fetch, so without clearing it, serials from earlier
                    // fetches would accumulate and could hide the connected-tool card.
                    lstSerial_Number.Clear();
                    for (int i = 0; i < Tools.Count; i++)
                    {
                        lstSerial_Number.Add(Tools[i].attributes.serial_number);
                    }

                    SetListViewAdapter();

                }
                catch (Exception ex)
                {

                    var message = ex.Message;
                }


                handler.PostDelayed(new Java.Lang.Runnable(() => { CustomAlertDialog.DismissDialog(); }), 800);
            }
            else
            {
                CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.toolconfiguration), Resources.GetString(Resource.String.Nointerneterror), false, false, true, mActivity, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
            }
        }

        /// <summary>
        /// Hides the card through RunOnUiThread, so it can be called from a non-UI thread such as a
        /// tool callback.
        /// </summary>
        public void toolInvisible()
        {
            mActivity.RunOnUiThread(() =>
            {
                Connectedtool.Visibility = ViewStates.Gone;
            });

        }
        /// <summary>
        /// Picks the connected-tool card's visibility and then rebuilds the list adapter. Example:
        /// a tool serial "AB12\0\0" becomes "AB12 " after Replace and "AB12" after Trim. The card
        /// shows only if the list holds neither the raw string nor "AB12".
        /// </summary>
        private void SetListViewAdapter()
        {
            CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.fetchingtool), Resources.GetString(Resource.String.loading), false, false, false, mActivity, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
            string serialnumber = QxToolManager.GetInstance().ToolInfo?.ToolSerialNumber;
            if (!string.IsNullOrEmpty(serialnumber))
            {
                if (serialnumber.Contains("\0"))
                {
                    serialnumber = serialnumber.Replace("\0", " ");
                    serialnumber = serialnumber.Trim();
                }
            }

            // Covers a non-empty list. When the tool's serial is null this block is skipped, and
            // when no tool is connected neither block changes visibility.
            if (MileLia.Droid.Controller.QxController.IsConnected && (QxToolManager.GetInstance().ToolInfo != null) && serialnumber != null && lstSerial_Number.Count > 0)
            {
                if (!lstSerial_Number.Contains(QxToolManager.GetInstance().ToolInfo.ToolSerialNumber) && !lstSerial_Number.Contains(serialnumber))
                {
                    Connectedtool.Visibility = ViewStates.Visible;
                }
                else
                {
                    Connectedtool.Visibility = ViewStates.Gone;
                }
            }

            // With an empty list, any connected tool with known info counts as unregistered, so
            // the card is shown.
            if (MileLia.Droid.Controller.QxController.IsConnected && (QxToolManager.GetInstance().ToolInfo != null) && lstSerial_Number.Count == 0)
            {
                Connectedtool.Visibility = ViewStates.Visible;
            }


            if (this.Tools != null)
            {

                // A fresh adapter is built on every call but reuses the same checkboxes list, so
                // checked positions carry across refreshes.
                this.userToolsadapter = new UserToolsAdapter(mActivity, this.Tools, this,checkboxes);

                UsertoolslstView.SetAdapter(userToolsadapter);
                this.userToolsadapter.NotifyDataSetChanged();
                handler.PostDelayed(new Java.Lang.Runnable(() => {
                   
                    selectall = false;
                }), 3000);

            }

            handler.PostDelayed(new Java.Lang.Runnable(() => { CustomAlertDialog.DismissDialog(); }), 300);

        }
        /// <summary>
        /// Fetching here rather than in OnCreate reloads the list from the service every time the
        /// fragment becomes visible.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            FetchTools();

        }
        /// <summary>
        /// Inflates the screen and the connected-tool card separately. The card is filled and added
        /// to Connectedtool only if a tool is connected with known info at this moment.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {



            View view = inflater.Inflate(Resource.Layout.My_tools_screen, container, false);

            var connectedtoolcard = inflater.Inflate(Resource.Layout.Connected_tool_card, container, false);

            // The cast throws if the fragment is hosted by any activity other than
            // UserDetailsActivity.
            mActivity = (UserDetailsActivity)Activity;

            if (port != null)
            {
                // The controller is fetched only when a port was found in OnCreate, and its
                // listener is the activity, not this fragment.
                controller = QxController.GetInstance(mActivity, port); //Singleton

                controller.SetListener(mActivity);
            }

            InitComp(view);

            if (MileLia.Droid.Controller.QxController.IsConnected && (QxToolManager.GetInstance().ToolInfo != null))
            {
                var deletebutton = (View)connectedtoolcard.FindViewById<Button>(Resource.Id.Button_Delete);

                var checkbox = (CheckBox)connectedtoolcard.FindViewById<CheckBox>(Resource.Id.selecttool_checkbox);

                var serialnumbertxt = connectedtoolcard.FindViewById<TextView>(Resource.Id.Serialno);

                var modelnotxt = connectedtoolcard.FindViewById<TextView>(Resource.Id.Modelno);

                modelnotxt.Text = QxToolManager.GetInstance().ToolInfo.ToolModelNumber;

                serialnumbertxt.Text = QxToolManager.GetInstance().ToolInfo.ToolSerialNumber;

                // Invisible rather than Gone, so the card keeps the checkbox's space while the
                // row's delete button becomes the add-tool button.
                checkbox.Visibility = ViewStates.Invisible;
                deletebutton.SetBackgroundResource(Resource.Drawable.addtoolicon);

                deletebutton.Click += OnAddToolClick;

                Connectedtool.AddView(connectedtoolcard);
            }

            // Must follow InitComp, which assigns UsertoolslstView.
            mLayoutManager = new LinearLayoutManager(mActivity);
            UsertoolslstView.SetLayoutManager(mLayoutManager);


            return view;
        }

        /// <summary>
        /// Registers the connected tool. It posts an add-tool request built from the tool info and
        /// an optional site id kept in shared preferences. If the service returns data, it links
        /// the new tool to the user and, when present, to the site. Otherwise it looks the tool up
        /// by serial and links the first match. Both branches refetch the list. Any exception only
        /// dismisses the dialog.
        /// </summary>
        private async void OnAddToolClick(object sender, EventArgs e)
        {

            try
            {
                if (QxController.IsConnected)
                {

                    bool isconnect = serviceRequest.IsInternetAvailable();

                    var pref = mActivity.GetSharedPreferences("MyPref", FileCreationMode.Private);
                    ISharedPreferencesEditor editor = pref.Edit();

                    if (isconnect)
                    {

                        CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.addingtool), Resources.GetString(Resource.String.loading), false, false, false, mActivity, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

                        // When the key is missing, the default is a single space, which is neither
                        // null nor empty, so the site checks below still pass with that value.
                        string siteid = pref.GetString("SiteId", " ");

                        var Tool = new RootObjectAddTool();

                        Tool.data = new MileLia.Model.AddToolModel.Data();
                        Tool.data.attributes = new MileLia.Model.AddToolModel.Attributes();
                        Tool.data.attributes.model_number = QxToolManager.GetInstance().ToolInfo.ToolModelNumber;
                        var toolSN = QxToolManager.GetInstance().ToolInfo.ToolSerialNumber;
                        if (!string.IsNullOrEmpty(toolSN))
                        {
                            if (toolSN.Contains("\0"))
                            {
                                toolSN = toolSN.Replace("\0", " ");
                                toolSN = toolSN.Trim();
                            }
                        }

                        Tool.data.attributes.serial_number = QxToolManager.GetInstance().ToolInfo.ToolSerialNumber;
                        Tool.data.attributes.display_firmware = QxToolManager.GetInstance().ToolInfo.ToolDisplaySWVersion;
                        Tool.data.attributes.tr_calibration = QxToolManager.GetInstance().ToolInfo.TrValue.ToString();
                        Tool.data.attributes.remarks = "";
                        if (!string.IsNullOrEmpty(siteid))
                        {
                            Tool.data.attributes.site_id = siteid;
                        }
                        // Uses the user read by the last FetchTools.
                        Tool.data.attributes.created_by = userdata[0].id;

                        Tool = await serviceRequest.AddTool(Tool);

                        var tooluser = new RootObjectUserTool();

                        // No data in the reply is taken to mean the tool was not created, so the
                        // code falls back to finding an existing tool by its serial.
                        if (Tool.data != null)
                        {
                            tooluser = await serviceRequest.AddTooltoUser(userdata[0].id, Tool.data.id);

                            if (!string.IsNullOrEmpty(siteid))
                            {
                                var toolsite = await serviceRequest.AddTooltoSite(siteid, Tool.data.id);
                                // The site id is removed after linking so it applies to one
                                // registration only. Commit writes synchronously.
                                editor.Remove("SiteId");
                                editor.Commit();
                            }

                            FetchTools();
                        }
                        else
                        {
                            List<MileLia.Model.ToolwithExternalId.Datum> rootObjexternalid = new List<MileLia.Model.ToolwithExternalId.Datum>();

                            var t= QxToolManager.GetInstance().ToolInfo.ToolSerialNumber;

                            // Only element 0 of the result is used. An empty list throws when
                            // indexed, and the outer catch then dismisses the dialog.
                            rootObjexternalid = await serviceRequest.Toolwithexternalid(t.ToString());

                            var tooluser1 = new RootObjectUserTool();

                            if (rootObjexternalid != null)
                            {
                                tooluser = await serviceRequest.AddTooltoUser(userdata[0].id, rootObjexternalid[0].id);
                                if (!string.IsNullOrEmpty(siteid))
                                {
                                    var toolsite = await serviceRequest.AddTooltoSite(siteid, rootObjexternalid[0].id);
                                    editor.Remove("SiteId");
                                    editor.Commit();
                                }

                                FetchTools();

                            }


                        }
                        CustomAlertDialog.DismissDialog();
                    }
                    else
                    {
                        CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.toolconfiguration), Resources.GetString(Resource.String.Nointerneterror), false, false, true, mActivity, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                    }

                }else
                {
                    // Shown with this fragment as listener, so pressing OK reaches OnOk, which
                    // dismisses it.
                    CustomAlertDialog.ShowDialog(mActivity, Resources.GetString(Resource.String.fetchingtool), Resources.GetString(Resource.String.connecttotoollater), false, false, true, this, AlertDialogIdentifiers.BACKPRESSED);

                }
            }
            catch (Exception ex)
            {
                CustomAlertDialog.DismissDialog();
            }
        }

        private void InitComp(View view)
        {
            UsertoolslstView = view.FindViewById<RecyclerView>(Resource.Id.usertools_list_view);
            Connectedtool = view.FindViewById<LinearLayout>(Resource.Id.Connectedtool_linearlayout);


        }

        /// <summary>
        /// Called only because OnCreate sets HasOptionsMenu.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.home_screen_mytools, menu);

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            switch (item.ItemId)
            {
                // Refresh re-evaluates the card and rebinds the current Tools without calling the
                // service again.
                case Resource.Id.MenuRefresh:

                    selectall = true;

                    SetListViewAdapter();
                    return true;
                case Resource.Id.MenuDelete:


                    if (userToolsadapter != null)
                    {
                        CustomAlertDialog.ShowDialog(mActivity, "", Resources.GetString(Resource.String.loading), false, false, false, mActivity, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);

                        // Each deleteTool call is async void, so all deletions start at once, each
                        // one refetches on completion, and the dialog below closes right after
                        // they start.
                        for(int j=0; j < checkboxes.Count; j++)
                        {
                            deleteTool(checkboxes[j]);
                        }

                    }
                    CustomAlertDialog.DismissDialog();
                    return true;
 
                default:
                    return false;
            }
        }

        /// <summary>
        /// The adapter's per-row delete goes through the same path as the menu deletion.
        /// </summary>
        async void UserToolsAdapter.EventListener.deletetool(int position)
        {
            deleteTool(position);

        }

        /// <summary>
        /// Without internet, nothing happens. Otherwise it fetches the user's tool relationships
        /// and deletes every relationship whose target is the row's tool id, then refetches.
        /// Example: Tools[2].id "t7" with relationships r1→t3 and r2→t7 deletes only r2.
        /// Exceptions, such as a position beyond Tools, are swallowed.
        /// </summary>
        private async void deleteTool(int position) {
            ServiceRequest serviceRequest = new ServiceRequest();
            if (serviceRequest.IsInternetAvailable())
            {
                try
                {

                    lstusertoolsrelationship = new List<MileLia.Model.UserToolRelationship.Datum>();

                    lstusertoolsrelationship = await serviceRequest.UserToolRelationship(userdata[0].id);
                    string toolid = Tools[position].id;
                    int key = (-1);
                    for (int i = 0; i < lstusertoolsrelationship.Count; i++)
                    {
                        if (lstusertoolsrelationship[i].target == toolid)
                        {
                            key = i;
                            var res = await serviceRequest.DeleteTool(lstusertoolsrelationship[key].id);

                        }
                    }

                    FetchTools();

                }
                catch (Exception ex)
                {
                    string message = "";
                    message = ex.Message;
                }

            }
        }

        

        /// <summary>
        /// Add does not check for duplicates and Remove drops one occurrence, so checking the same
        /// position twice leaves it listed after a single uncheck.
        /// </summary>
        void UserToolsAdapter.EventListener.Checkedchange(int position, bool value)
        {
            // Without braces, this null check guards the whole if/else below.
            if(checkboxes!=null)
            if (value)
            {
                checkboxes.Add(position);
            }
            else
            {
                checkboxes.Remove(position);
            }
        }
        /// <summary>
        /// This callback and the interface members after it up to OnOk, apart from
        /// PassDataToFragment, have empty bodies; the fragment ignores tool, backup and
        /// configuration events.
        /// </summary>
        public void OnToolConnected(string message)
        {

        }
        public void OnToolDisconnected()
        {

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
        public void PassDataToFragment(string responseCode)
        {
            responseCode.Equals(Resources.GetString(2131296478));
        }
        public void ToolConfigurationParams(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {

        }
        public void EORData(MileLia.Model.EORModel eorInfo)
        {

        }

        /// <summary>
        /// Dismisses whatever dialog is current, whichever identifier is passed.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            CustomAlertDialog.DismissDialog();
        }

        public void OnCancel()
        {

        }
    }
}
