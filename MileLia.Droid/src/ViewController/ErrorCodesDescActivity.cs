/*
 * Shows a list of error codes in a ListView. The codes come first from records in the local
 * database and, after the user taps refresh, from a paged web feed fetched with the stored user's
 * email and password. The static dynamicErrorCodes field decides which source is in use. While it
 * is null, the local ErrorCodes list and ListErrorCodesAdapter are shown and searched; once a
 * refresh succeeds, the merged feed and DynamicErrorCodeAdapter take over, also for later
 * instances of the activity in the same process. The search button swaps the toolbar title for a
 * text field, and each text change rebuilds the adapter from whichever source is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using Newtonsoft.Json;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Model;
using static MileLia.Model.DynamicErrorCodesModel;
using MileLia.Services;
using static Android.Views.View;
using Object = System.Object;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "ErrorCodesDescActivity",
        Theme = "@style/AppTheme",
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Locale)]
    public class ErrorCodesDescActivity : BaseActivity, INotifyListener, IResponseListener, IPasscodeAlertDialogListener, IAlertDialogListener, ICloneable
    {

        private ListView mainList;
        /// <summary>
        /// Error codes read from the local database in SetListViewAdapter; shown and searched
        /// whenever no downloaded feed is held.
        /// </summary>
        private List<ErrorCodes> lstErrorCodesRecords;
        private ListErrorCodesAdapter errorCodesAdapter;
        /// <summary>
        /// Merged downloaded feed, or null when none is held. Being static it outlives this
        /// activity instance, so a new instance shows the last download instead of the local
        /// records. During a refresh it holds each page in turn before being replaced by the merged
        /// result.
        /// </summary>
        public static RootObjectDynamicErrorCode dynamicErrorCodes;
        /// <summary>
        /// Every page received in the current refresh, in the order fetched, kept until their data
        /// lists are merged.
        /// </summary>
        public List<RootObjectDynamicErrorCode> dynamicErrorCodesList;
        private TextView inputSearch;
        private ImageButton searchButton, clearSearchbutton, refreshButton;
        private TextView toolbarTitle;
        /// <summary>
        /// Stored user rows; only the first row is read, for its login flag and credentials.
        /// </summary>
        private List<UserDataModel> userdata;
        private View view;

        protected override int LayoutResource => Resource.Layout.ErrorCodesDescActivity;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.ErrorCode));
            ShowBackButton();
            // Init must find the views before SetListViewAdapter assigns mainList.Adapter.
            Init();

            SetListViewAdapter();
        }

        private void Init()
        {
            mainList = FindViewById<ListView>(Resource.Id.listviewAdapter);
            inputSearch = FindViewById<TextView>(Resource.Id.inputTxtSearch);
            searchButton = FindViewById<ImageButton>(Resource.Id.btnSearch);
            clearSearchbutton = FindViewById<ImageButton>(Resource.Id.btnClearTxt);
            refreshButton = FindViewById<ImageButton>(Resource.Id.btnRefresh_v3);
            toolbarTitle = FindViewById<TextView>(Resource.Id.toolbar_title);
            view = FindViewById<View>(Resource.Id.view);

            // Starts in browse mode with the search icon shown and the clear icon hidden;
            // FilterErrorCodeData and ClearSearchResult switch between the two modes.
            searchButton.Visibility = ViewStates.Visible;
            clearSearchbutton.Visibility = ViewStates.Gone;
            searchButton.Click += FilterErrorCodeData;
            refreshButton.Click += FetchErrorCodesAsync;
            inputSearch.TextChanged += InputSearch_TextChanged;
            clearSearchbutton.Click += ClearSearchResult;
            userdata = MileLiaApplication.Instance.DbManager.ListUserData();
            refreshButton.Visibility = ViewStates.Visible;
            refreshButton.SetImageResource(Resource.Mipmap.refresh);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Re-read on every resume so a login completed in LoginActivity, which OnOk opens, is
            // seen when the user returns and taps refresh again.
            userdata = MileLiaApplication.Instance.DbManager.ListUserData();
        }

        /// <summary>
        /// Refresh handler. Requires internet and a stored user with isLoggedIn set. It follows
        /// "links.next" until the feed reports no further page, then flattens all pages into one
        /// list. Any exception closes the wait dialog and is shown in a toast; the list on screen
        /// stays in place.
        /// </summary>
        private async void FetchErrorCodesAsync(object sender, EventArgs e)
        {
            try
            {
                var serviceRequest = new ServiceRequest();
                var httpService = new HttpServices();
                if (serviceRequest.IsInternetAvailable())
                {
                    // With no stored user the M5003 message is shown; a stored user who is not
                    // logged in gets no dialog and no request is sent.
                    if (userdata.Count > 0)
                    {
                        if (userdata != null && userdata[0].isLoggedIn)
                        {
                            // Both are reset before the request so pages from an earlier refresh
                            // are not mixed into this one.
                            dynamicErrorCodesList = new List<RootObjectDynamicErrorCode>();
                            dynamicErrorCodes = null;
                            // Credentials are taken from a fresh database query rather than the
                            // cached list.
                            userdata = MileLiaApplication.Instance.DbManager.ListUserData();
                            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.WAIT), Resources.GetString(Resource.String.YEARENDUPDATE_M5002), false, false, false, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                            dynamicErrorCodes = await serviceRequest.Dynamicerrorcodes(userdata[0].email, userdata[0].password);

                            // The first page must have both data and links. Otherwise the static
                            // feed is cleared, so searches fall back to the local records, and the
                            // no-record dialog is shown.
                            if (dynamicErrorCodes.data != null && dynamicErrorCodes.links != null && dynamicErrorCodes.data.Count > 0)
                            {
                                dynamicErrorCodesList.Add(dynamicErrorCodes);

                                // Follows links.next page by page until a page has no links or no
                                // next link; each page is awaited before the next request, so
                                // requests run one at a time.
                                while (dynamicErrorCodes.links != null && dynamicErrorCodes.links.next != null)
                                {
                                    string link_Next = dynamicErrorCodes.links.next.ToString();
                                    dynamicErrorCodes = await serviceRequest.getnextDynamicerrorcodes(link_Next, userdata[0].email, userdata[0].password);
                                    dynamicErrorCodesList.Add(dynamicErrorCodes);
                                }

                                // Pages are merged into a new object holding only data, so the
                                // merged feed has no links. Example: pages of 20, 20 and 5 items
                                // give one data list of 45 items in page order; a page whose data
                                // is null adds nothing.
                                dynamicErrorCodes = new RootObjectDynamicErrorCode();
                                dynamicErrorCodes.data = new List<Datum>();

                                for (int i = 0; i < dynamicErrorCodesList.Count; i++)
                                {
                                    for (int j = 0; dynamicErrorCodesList[i].data != null && j < dynamicErrorCodesList[i].data.Count; j++)
                                    {
                                        dynamicErrorCodes.data.Add(dynamicErrorCodesList[i].data[j]);
                                    }
                                }

                                CustomAlertDialog.DismissDialog();
                                if (dynamicErrorCodes != null)
                                {
                                    var adapter = new DynamicErrorCodeAdapter(this, dynamicErrorCodes.data);
                                    mainList.Adapter = adapter;
                                    Toast toast = Toast.MakeText(this, Resources.GetString(Resource.String.rec_updated_data), ToastLength.Long);
                                    toast.Show();
                                    // The Long toast is cancelled after 3000 ms, so the message
                                    // stays at most three seconds.
                                    new Handler().PostDelayed(new Runnable(() => { toast.Cancel(); }), 3000);
                                }
                            }
                            else
                            {
                                dynamicErrorCodes = null;
                                CustomAlertDialog.DismissDialog();
                                CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.INFORMATION), Resources.GetString(Resource.String.NORECORD), false, true, true, this, AlertDialogIdentifiers.BOOTLOADER_FILE);
                            }
                        }
                    }
                    else
                    {
                        // Pressing OK on this or any other dialog opened here calls OnOk, which
                        // opens LoginActivity whatever identifier is passed.
                        CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.INFORMATION), Resources.GetString(Resource.String.YEARENDUPDATE_M5003), false, true, true, this, AlertDialogIdentifiers.BOOTLOADER_FILE);
                    }
                }
                else
                {
                    CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.NowifiConnecation), Resources.GetString(Resource.String.Nowificonn), false, false, true, this, AlertDialogIdentifiers.BACKUP_IN_PROGRESS);
                }
            }
            catch (System.Exception ex)
            {
                // Drops a feed object that carries no data so later searches use the local records
                // instead of reading its null list.
                if (dynamicErrorCodes != null && dynamicErrorCodes.data == null)
                    dynamicErrorCodes = null;
                CustomAlertDialog.DismissDialog();
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Setting the text to empty fires InputSearch_TextChanged with "", and since every string
        /// contains the empty string, the full current list is rebuilt before the field is hidden.
        /// </summary>
        private void ClearSearchResult(object sender, EventArgs e)
        {
            searchButton.Visibility = ViewStates.Visible;
            clearSearchbutton.Visibility = ViewStates.Gone;
            inputSearch.Text = "";
            inputSearch.Visibility = ViewStates.Gone;
            toolbarTitle.Visibility = ViewStates.Visible;
            refreshButton.Visibility = ViewStates.Visible;
        }

        private void FilterErrorCodeData(object sender, EventArgs e)
        {
            // Hides the title, search and refresh buttons so the search field takes the toolbar's
            // place; refresh stays hidden until ClearSearchResult restores it.
            toolbarTitle.Visibility = ViewStates.Gone;
            searchButton.Visibility = ViewStates.Gone;
            clearSearchbutton.Visibility = ViewStates.Visible;
            refreshButton.Visibility = ViewStates.Gone;

            inputSearch.Visibility = ViewStates.Visible;
            clearSearchbutton.Visibility = ViewStates.Visible;
            inputSearch.RequestFocus();

            // The soft keyboard is requested only if RequestFocus actually gave the field focus.
            if (inputSearch.IsFocused)
                ((InputMethodManager)GetSystemService(Context.InputMethodService)).ShowSoftInput(inputSearch, ShowFlags.Implicit);
        }

        private void InputSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Input is upper-cased and matched with a case-sensitive Contains. Example: typing
            // "e1" searches for "E1" and keeps codes such as "E12" and "XE1" but not "e12".
            string searchText = inputSearch.Text.ToUpper();
            if (dynamicErrorCodes == null)
            {
                // Each keystroke builds a new adapter over a new filtered list.
                List<ErrorCodes> filterredErrorCode = lstErrorCodesRecords.Where(item => item.ErrorId.Contains(searchText)).ToList();
                mainList.Adapter = new ListErrorCodesAdapter(this, filterredErrorCode);
            }
            else
            {
                // Entries with null attributes are dropped before their error_code is read.
                var filterredErrorCode = dynamicErrorCodes.data.Where(item => item.attributes != null && item.attributes.error_code.Contains(searchText)).ToList();
                mainList.Adapter = new DynamicErrorCodeAdapter(this, filterredErrorCode);
            }
        }

        private void SetListViewAdapter()
        {
            lstErrorCodesRecords = MileLiaApplication.Instance.DbManager.ListErrorCodesRecords();
            // An empty local table only posts a bottom-bar message; an adapter is still set over
            // the empty list.
            if (lstErrorCodesRecords.Count <= 0)
            {
                SetBottomBarNotifications(Resources.GetString(Resource.String.NoErrorCodeDesc));
            }

            // A downloaded feed held from an earlier refresh takes priority over the local
            // records.
            if (dynamicErrorCodes == null)
            {
                errorCodesAdapter = new ListErrorCodesAdapter(this, lstErrorCodesRecords);
                mainList.Adapter = errorCodesAdapter;
                errorCodesAdapter.NotifyDataSetChanged();
            }
            else
            {
                var adapter = new DynamicErrorCodeAdapter(this, dynamicErrorCodes.data);
                mainList.Adapter = adapter;
                adapter.NotifyDataSetChanged();
            }
        }


        #region Implemented Interface Members

        /// <summary>
        /// Listener callbacks this screen does not use are left empty; only OnCancel and OnOk act.
        /// </summary>
        public void ConnectedToolInformation(ToolInformation ToolInfo)
        {
        }

        public void ConnectedToolStatus(ToolInformation toolInformation)
        {
        }

        public void IsFileExists(bool FileExists)
        {
        }

        public void LoadConfiguration(string str)
        {
        }


        public Task OnBackup(ToolMetaData metadata, Dictionary<string, string> backup)
        {
            // Returns an already completed task so a caller awaiting it continues at once.
            return Task.CompletedTask;
        }

        public void OnBackupCompleted(string message, string filename)
        {
        }

        public void OnCancel()
        {
            // Closes whichever CustomAlertDialog is showing, such as the wait dialog.
            CustomAlertDialog.DismissDialog();
        }

        public void OnConnect(string toolId, string toolModelNumber, string toolSerialNumber)
        {
        }

        public void OnError(string errorMsg)
        {
        }

        public void OnLoadConfiguration(string message)
        {
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum)
        {
            StartActivity(typeof(LoginActivity));
        }

        public void OnOk(AlertDialogIdentifiers dialogEnum, string passcode)
        {

        }

        public void OnResponse(string str)
        {

        }

        public void OnRestore(string str)
        {
        }

        public void OnRestoreCompleted(string message)
        {
        }

        public void OnSaveConfigurationCompleted(string message, string filename)
        {
        }

        public void OnSaveToolCycleLogs(string message)
        {

        }

        public void OnToolConnected(string message)
        {

        }

        public void OnToolDisconnected()
        {

        }

        public void RestoreValidationListenerHandler(string msg, bool success)
        {
        }

        public void RestoreValidationsHandler(string message)
        {
        }

        public void SaveConfiguration(ToolMetaData metadata, Dictionary<string, string> ToolConfiguration)
        {
        }

        public void SaveToolCycleLogs(System.Collections.Concurrent.ConcurrentDictionary<string, string> ToolCycleLogs)
        {
        }

        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
        }

        public void ToolConfiguration(Dictionary<string, string> ToolConfig)
        {
        }

        public void ToolInfo(List<ToolInformation> toolInfo)
        {
        }

        public void ToolPasscode(string Passcode)
        {
        }

        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }

        public void ValidateWritePermissionsInBackup()
        {
        }

        object ICloneable.Clone()
        {
            // Cloning is refused for this activity.
            throw new NotSupportedException();
        }

        #endregion
    }
}
