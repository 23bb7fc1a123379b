/*
 * Lets the user pick a tool model number from a searchable list and turns that choice into the
 * virtual-mode configuration held in AppSettingsFragment. OnCreate looks up the views in Init,
 * then fills the RecyclerView from MainActivity.lstModelNumbers; the search button, text box and
 * clear button filter that list by substring. When GetModelNumber is called with a model number,
 * it trims the step list to one entry and parses torque, pole count, motor speed, ASC and a
 * feature flag into static fields via GetTargetTorque_ModelNumber. It then writes step and
 * top-level values from those statics and closes the screen. The statics must be filled before the
 * update methods or CreatePayload read them.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Java.Interop;
using MileLia.Droid.Adapters;
using MileLia.Droid.Controller;
using MileLia.Droid.Interface;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using MileLia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Portrait is fixed, and listing Orientation in ConfigurationChanges means Android does not
    /// recreate the activity on rotation. AdjustPan pans the window instead of resizing it when the
    /// keyboard opens for the search box.
    /// </summary>
    [Activity(Label = "ModelNumberActivity", Theme = "@style/AppTheme", WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ModelNumberActivity : BaseActivity, IResponseListener
    {
        #region control declaration
        /// <summary>
        /// Looked up in Init; the adapter is attached in SetListViewAdapter and replaced on every
        /// search keystroke.
        /// </summary>
        Android.Support.V7.Widget.RecyclerView listView;
        Android.Support.V7.Widget.RecyclerView.LayoutManager mLayoutManager;
        /// <summary>
        /// Search field that the search button shows and the clear button hides again; its text
        /// drives the list filter.
        /// </summary>
        Android.Widget.TextView inputSearch;
        Android.Widget.ImageButton searchButton;
        Android.Widget.ImageButton clearSearchbutton;
        Android.Widget.TextView toolbarTitle;

        #endregion

        #region variable declaration
        /// <summary>
        /// Adapter over the full list; searches attach new adapters instead, so this one always
        /// reflects the unfiltered list.
        /// </summary>
        ModelNumberListAdapter modelNumberListAdapter;
        /// <summary>
        /// Holds the same List instance as MainActivity.lstModelNumbers, not a copy, because List
        /// is a reference type, so changes on either side show in both.
        /// </summary>
        public List<ToolModelNumber> lstModelNumbers;
        /// <summary>
        /// Static, so it keeps a controller from an earlier instance when no serial port is present
        /// at creation.
        /// </summary>
        static QxController controller;
        Hoho.Android.UsbSerial.Driver.UsbSerialPort port;

        /// <summary>
        /// Filled by the model-number parse. Static, so the values outlive this activity and are
        /// overwritten by each later parse.
        /// </summary>
        public static float ToolMaxTorque = 0;
        public static uint MotorSpeed = 0;
        public static float ASC = 0;
        /// <summary>
        /// The last number passed to GetTargetTorque_ModelNumber.
        /// </summary>
        public static string SelectedModelNumber = string.Empty;
        public static int NumberOfPoles = 0;
        /// <summary>
        /// "1" when the character right after the torque digits is H or E, otherwise "0".
        /// </summary>
        public static string ETSQXFeatureEnabled = string.Empty;
        #endregion

        #region override methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.model_number));
            // The serial connection is optional here: with no port, no controller is fetched and
            // this activity is not registered for tool callbacks.
            port = Constants.SerialPort;
            if (port != null)
            {
                controller = QxController.GetInstance(this, port);
                controller.SetListener(this);
            }
            ShowBackButton();
            // Init must run before SetListViewAdapter, because the adapter is attached to
            // listView, which Init looks up.
            Init();
            SetListViewAdapter();
            // A RecyclerView lays out no rows until it has a layout manager, so the list only
            // appears once this is set.
            mLayoutManager = new Android.Support.V7.Widget.LinearLayoutManager(this);
            listView.SetLayoutManager(mLayoutManager);
        }


        protected override void OnResume()
        {
            base.OnResume();
        }
        #endregion

        #region private/public method
        private void SetListViewAdapter()
        {
            lstModelNumbers = new List<ToolModelNumber>();
            // Shares MainActivity's list by reference; the search filter reads this same list.
            lstModelNumbers = MainActivity.lstModelNumbers;
            modelNumberListAdapter = new ModelNumberListAdapter(this, lstModelNumbers);
            listView.SetAdapter(modelNumberListAdapter);
            modelNumberListAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Getting Model Number
        /// </summary>
        /// <param name="modelNumber">Model Number</param>
        public void GetModelNumber(string modelNumber)
        {
            // Any exception is swallowed, such as an index error when ConfigsArray is empty (d - 1
            // is then -1) or a model number too short to parse. Finish is then skipped, so the
            // activity stays open.
            try
            {
                CustomConfigurationData c = new CustomConfigurationData();
                int d = Fragments.AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Count;
                // Keeps the last step only if its Step_Id is 9. For example, steps with ids 1, 2,
                // 9 keep the step 9 entry, while ids 1, 2, 3 leave c as a new default object.
                if (Fragments.AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[d - 1].Step_Id == 9)
                {
                    c = Fragments.AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[d - 1];
                }

                // With more than one step, the list is rebuilt to hold just c, so the later writes
                // to ConfigsArray[0] hit that entry. A single-step list is left as it is, whatever
                // its Step_Id.
                if (Fragments.AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Count > 1)
                {
                    Fragments.AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray = new List<CustomConfigurationData>();
                    Fragments.AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray.Add(c);
                }

                // The order matters: the parse fills the static torque, speed, ASC and pole values
                // that both update methods read.
                GetTargetTorque_ModelNumber(modelNumber);
                Update109DynamicValues_Models();
                Update101DynamicValues_Models();
                VirtualModeFragment.groupPosition = 0;
                // The temp config takes the just-updated VirtualModeUpdateConfig before the screen
                // closes.
                Fragments.AppSettingsFragment.VirtualModetempUpdateConfig = new ConfigurationDataUpdate();
                Fragments.AppSettingsFragment.VirtualModetempUpdateConfig = Fragments.AppSettingsFragment.VirtualModeUpdateConfig;
                this.Finish();
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
            }
        }

        /// <summary>
        /// Get Target Torque from Model Number
        /// </summary>
        /// <param name="modelNumber"></param>
        public static void GetTargetTorque_ModelNumber(string modelNumber)
        {
            SelectedModelNumber = modelNumber;
            string targetValue = string.Empty;
            string _moelNumber = string.Empty;
            int ETSQX_index = 0; int substring_length = 0;
            // Needs at least 11 characters, since Substring(8, 3) reads indices 8 to 10; shorter
            // input throws ArgumentOutOfRangeException.
            string checkETSQX = SelectedModelNumber.Substring(8, 1);
            string ETSQX_not = SelectedModelNumber.Substring(8, 2);
            // Torque digits start at index 6 and run up to the first letter at or after index 8,
            // at most 5 digits; ETSQX_index is the position just after them. The regex matches any
            // text that contains an ASCII letter. Example: in xxx5AT1350Hy, 50H at index 8 holds a
            // letter, so the 3-character test fails; 50 has none, giving length 4, torque 1350 and
            // index 10 (H).
            if (Regex.IsMatch(SelectedModelNumber.Substring(8, 3), ".*?[a-zA-Z].*?") == false)
            {
                substring_length = 5;
                ETSQX_index = 8 + substring_length - 2;
            }
            else if (Regex.IsMatch(ETSQX_not, ".*?[a-zA-Z].*?") == false)
            {
                substring_length = 4;
                ETSQX_index = 8 + substring_length - 2;
            }
            else if (Regex.IsMatch(checkETSQX, ".*?[a-zA-Z].*?") == false)
            {
                substring_length = 3;
                ETSQX_index = 8 + substring_length - 2;
            }
            else
            {
                // Index 8 is already a letter, so only indices 6 and 7 are read. For example,
                // xxx2PT18Hyy gives torque 18 and flag index 8 (H).
                substring_length = 2;
                ETSQX_index = 8 + substring_length - 2;
            }
            targetValue = SelectedModelNumber.Substring(6, substring_length);
            // A digits-only string parses the same in any culture, and a leading zero such as 04
            // parses to 4.
            ToolMaxTorque = float.Parse(targetValue);
            var etsqxString = SelectedModelNumber.Substring(ETSQX_index, 1);

            if (etsqxString == "H" || etsqxString == "E")
            {
                ETSQXFeatureEnabled = "1";
            }
            else
            {
                ETSQXFeatureEnabled = "0";
            }

            // && binds tighter than ||, so 6 poles go to torque up to 27 except 20, or 200 and
            // above; 20 and values above 27 and below 200 get 4. Examples: 18 gives 6, 20 gives 4,
            // 60 gives 4, 1350 gives 6. The two branches together cover every parsed value.
            if (ToolMaxTorque <= 27 && ToolMaxTorque != 20 || ToolMaxTorque >= 200)
            {
                NumberOfPoles = 6;
            }
            else if (ToolMaxTorque > 27 || ToolMaxTorque == 20)
            {
                NumberOfPoles = 4;
            }
            // Characters 3 to 5 pick the motor speed: 5AT gives 27000, anything else 20000.
            _moelNumber = modelNumber.Substring(3, 3);
            if (_moelNumber == "5AT")
            {
                MotorSpeed = 27000;
            }
            else
            {
                MotorSpeed = 20000;
            }
            // GetASC matches the exact torque text, so leading zeros matter; 04 has its own case.
            GetASC(targetValue);
            // The exact float comparison holds because the table assigns this same 0.501f literal.
            // For example, xxx2PT18Hyy gets 0.501 for 18 from the table, then 0.504.
            if (ASC == 0.501f && _moelNumber == "2PT")
            {
                ASC = 0.504f;
            }

        }

        /// <summary>
        /// Getting QXM Torque from Model Number
        /// </summary>
        /// <param name="selectedModelNumber"></param>
        private static void GetQXMData(string selectedModelNumber)
        {
            // Repeats the torque, pole, speed and ASC derivation of GetTargetTorque_ModelNumber on
            // the given number, without setting SelectedModelNumber.
            string targetValue = string.Empty;
            string _moelNumber = string.Empty;
            int substring_length = 0;
            string checkETSQX = selectedModelNumber;
            string teststring = checkETSQX.Substring(8, 1);
            string ETSQX_not = checkETSQX.Substring(8, 2);
            // Same length rule as the public parser: 5, 4 or 3 torque digits starting at index 6,
            // depending on where the first letter at or after index 8 falls.
            if (Regex.IsMatch(checkETSQX.Substring(8, 3), ".*?[a-zA-Z].*?") == false)
            {
                substring_length = 5;
            }
            else if (Regex.IsMatch(ETSQX_not, ".*?[a-zA-Z].*?") == false)
            {
                substring_length = 4;
            }
            else if (Regex.IsMatch(teststring, ".*?[a-zA-Z].*?") == false)
            {
                substring_length = 3;
            }

            targetValue = checkETSQX.Substring(6, substring_length);
            var etsqxString = checkETSQX.Substring(substring_length + 1, 1);

            if (etsqxString == "H" || etsqxString == "E")
            {
                ETSQXFeatureEnabled = "1";
            }
            else
            {
                ETSQXFeatureEnabled = "0";
            }
            ToolMaxTorque = float.Parse(targetValue);

            // Same pole rule as in GetTargetTorque_ModelNumber.
            if (ToolMaxTorque <= 27 && ToolMaxTorque != 20 || ToolMaxTorque >= 200)
            {
                NumberOfPoles = 6;
            }
            else if (ToolMaxTorque > 27 || ToolMaxTorque == 20)
            {
                NumberOfPoles = 4;
            }
            _moelNumber = selectedModelNumber.Substring(3, 3);
            if (_moelNumber == "5AT")
            {
                MotorSpeed = 27000;
            }
            else
            {
                MotorSpeed = 20000;
            }
            // ASC and the 2PT correction follow the same rule as in GetTargetTorque_ModelNumber.
            GetASC(targetValue);
            if (ASC == 0.501f && _moelNumber == "2PT")
            {
                ASC = 0.504f;
            }

        }

        /// <summary>
        /// Get ASC value.
        /// </summary>
        /// <param name="TargetData">Target Data</param>
        public static void GetASC(string TargetData)
        {
            #region ASC Value from QXM file
            // An exact string match on the torque text, so 04 and 4 are different keys. Text that
            // is not listed leaves ASC at whatever the previous parse set. Different keys can
            // share a result, for example 60 and 80 both give 0.422.
            switch (TargetData)
            {
                case "04":
                    ASC = 1.517f;
                    break;
                case "08":
                    ASC = 1.169f;
                    break;
                case "12": ASC = 0.751f;
                    break;
                case "18": ASC = 0.501f;
                    break;
                case "5": ASC = 1.328f;
                    break;
                case "24": ASC = 0.504f;
                    break;
                case "10": ASC = 0.936f;
                    break;
                case "15": ASC = 0.602f;
                    break;
                case "27": ASC = 0.336f;
                    break;
                case "20": ASC = 1.18f;
                    break;
                case "30": ASC = 0.874f;
                    break;
                case "35": ASC = 0.721f;
                    break;
                case "40": ASC = 0.618f;
                    break;
                case "60": ASC = 0.422f;
                    break;
                case "80": ASC = 0.422f;
                    break;
                case "1350": ASC = 0.007f;
                    break;
                case "2000": ASC = 0.003f;
                    break;
                case "200": ASC = 0.045f;
                    break;
                case "500": ASC = 0.018f;
                    break;
                case "1000": ASC = 0.009f;
                    break;
            }
            #endregion
        }

        /// <summary>
        /// 109 Command Payload Values calculation for Model Number
        /// </summary>
        private void Update109DynamicValues_Models()
        {
            // Writes the single remaining step at ConfigsArray[0], so GetModelNumber must have
            // left at least one entry. At 200 and above the speed goes to the float fields; below
            // that it is rounded up first and goes to the RPM fields. Free and shift-down speed
            // both take the full free speed here.
            if (ToolMaxTorque >= 200)
            {
                // The high limit is GetPercentVal(120) of the parsed maximum; going by the
                // percentages noted in Update101DynamicValues_Models, a maximum of 18 gives 21.6.
                AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[0].Torque_High_Limit = ToolMaxTorque.GetPercentVal(120);

                // Math.Round(ASC, 4) removes the noise from widening the float to double. For
                // example, 0.501f widens to about 0.500999987 and rounds back to 0.501.
                var FreeSpeedInFloat = Util.ToolOutputSpeedInRPM(MotorSpeed, Math.Round(ASC, 4), NumberOfPoles);

                AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[0].FreeSpeedInFloat = (int)Math.Round(FreeSpeedInFloat.GetPercentVal(100), 2);
                AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[0].ShiftDownSpeedInFloat = (int)Math.Round(FreeSpeedInFloat.GetPercentVal(100), 2);
            }
            else
            {
                AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[0].Torque_High_Limit = ToolMaxTorque.GetPercentVal(120);

                // Ceiling rounds the computed speed up to a whole RPM before storing it; for
                // example, 1234.2 becomes 1235.
                var freeSpeepInInt = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(MotorSpeed, Math.Round(ASC, 4), NumberOfPoles));
                AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[0].FreeSpeedInRPM = (int)Math.Round(freeSpeepInInt.GetPercentVal(100), 2);
                AppSettingsFragment.VirtualModeUpdateConfig.ConfigsArray[0].ShiftDownSpeedInRPM = (int)Math.Round(freeSpeepInInt.GetPercentVal(100), 2);
            }
        }

        /// <summary>
        /// 101 Command Payload Values calculation for Model Number
        /// </summary>
        private void Update101DynamicValues_Models()
        {
            // Resets the top-level config to a one-step, single-configuration setup with fixed
            // defaults. Only Target, the torque limits and the speeds depend on the parsed model.
            AppSettingsFragment.VirtualModeUpdateConfig.Cur_Num_Steps = 1;
            AppSettingsFragment.VirtualModeUpdateConfig.Config_ID = 1;
            AppSettingsFragment.VirtualModeUpdateConfig.Cur_Step = 1;
            AppSettingsFragment.VirtualModeUpdateConfig.Total_Gang_Count = 0;
            AppSettingsFragment.VirtualModeUpdateConfig.AssemblyCompleteFlag = 0;
            AppSettingsFragment.VirtualModeUpdateConfig.ResetTo = 0;
            AppSettingsFragment.VirtualModeUpdateConfig.CycleDelay = 100;
            AppSettingsFragment.VirtualModeUpdateConfig.AutoIncrement = 0;
            AppSettingsFragment.VirtualModeUpdateConfig.DisableReverse = 0;
            AppSettingsFragment.VirtualModeUpdateConfig.SocketSelection = 1;
            AppSettingsFragment.VirtualModeUpdateConfig.AudibleAlert = 0;
            AppSettingsFragment.VirtualModeUpdateConfig.GangDecrement = 0;
            AppSettingsFragment.VirtualModeUpdateConfig.Cur_RattlerMode = 0;
            AppSettingsFragment.VirtualModeUpdateConfig.Target = ToolMaxTorque.GetPercentVal(80);//80% of max torque
            AppSettingsFragment.VirtualModeUpdateConfig.Strategy = 0;
            AppSettingsFragment.VirtualModeUpdateConfig.Threshold = 0;
            AppSettingsFragment.VirtualModeUpdateConfig.ShiftdownPoint = 0;
            // The limits derive from Target, not from the maximum, so Target must be set first.
            // For example, a maximum of 18 gives Target 14.4, a high limit of 17.28 and a low
            // limit of 11.52.
            AppSettingsFragment.VirtualModeUpdateConfig.Torque_High_Limit = AppSettingsFragment.VirtualModeUpdateConfig.Target.GetPercentVal(120);//120 % of Target
            AppSettingsFragment.VirtualModeUpdateConfig.Torque_Low_Limit = AppSettingsFragment.VirtualModeUpdateConfig.Target.GetPercentVal(80);//80 % of Target
            AppSettingsFragment.VirtualModeUpdateConfig.AngleLowLimit = 0;
            AppSettingsFragment.VirtualModeUpdateConfig.Angle_High_Limit = 9999;
            AppSettingsFragment.VirtualModeUpdateConfig.Step_Timeout = 15000;
            AppSettingsFragment.VirtualModeUpdateConfig.Acceleration = 100;
            AppSettingsFragment.VirtualModeUpdateConfig.Direction = 1;
            // Unlike the step values, shift-down speed here is 20 percent of free speed, rounded
            // up; for example, a free speed of 1235 gives 247. At 200 and above the free speed is
            // kept as a float to 2 decimals instead of an int.
            if (ToolMaxTorque >= 200)
            {
                var FreeSpeedInFloat = Util.ToolOutputSpeedInRPM(MotorSpeed, Math.Round(ASC, 4), NumberOfPoles);
                AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInFloat = (float)Math.Round(FreeSpeedInFloat.GetPercentVal(100), 2);
                AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInFloat = (float)Math.Round(Math.Ceiling(FreeSpeedInFloat.GetPercentVal(20)), 2);
            }
            else
            {
                var freeSpeepInInt = (float)Math.Ceiling(Util.ToolOutputSpeedInRPM(MotorSpeed, Math.Round(ASC, 4), NumberOfPoles));
                AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInRPM = (int)Math.Round(freeSpeepInInt.GetPercentVal(100), 2);
                AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInRPM = (int)Math.Round(Math.Ceiling(freeSpeepInInt.GetPercentVal(20)), 2);
            }
        }

        public void GetModelNumberActivity()
        {
            // Not Required
        }

        /// <summary>
        /// Calculation of speed values for ToolConfig
        /// </summary>
        public void CreatePayload(string pagenumber, uint ToolMaxMotorSpeed, float ToolMaxTorque)
        {
            // Acts only when the offline dictionary holds an entry under KEY_PAGE plus the page
            // number; otherwise nothing happens. Values go in at fixed offsets: Threshold 6,
            // ShiftdownPoint 10, Target 15, torque high 19, torque low 23, angle high 27 and angle
            // low 31, 4 bytes each. Shift-down speed goes at 37 and free speed at 39, 2 bytes
            // each.
            if (AppSettingsFragment.TempToolConfigOfflineDictionary.ContainsKey(Constants.KEY_PAGE + pagenumber))
            {
                var _payload = Util.StringToByteArray(AppSettingsFragment.TempToolConfigOfflineDictionary[Constants.KEY_PAGE + pagenumber]);
                // Array.Copy throws if the converted payload is shorter than 41 bytes, the end of
                // the last write at offset 39.
                if (AppSettingsFragment.VirtualModeUpdateConfig != null)
                {
                    // BitConverter.GetBytes follows the device's byte order, and Array.Copy takes
                    // exactly 4 bytes from each result.
                    Array.Copy(BitConverter.GetBytes(AppSettingsFragment.VirtualModeUpdateConfig.Target), 0, _payload, 15, 4);
                    Array.Copy(BitConverter.GetBytes(AppSettingsFragment.VirtualModeUpdateConfig.Torque_High_Limit), 0, _payload, 19, 4);
                    Array.Copy(BitConverter.GetBytes(AppSettingsFragment.VirtualModeUpdateConfig.Torque_Low_Limit), 0, _payload, 23, 4);
                    Array.Copy(BitConverter.GetBytes(AppSettingsFragment.VirtualModeUpdateConfig.Angle_High_Limit), 0, _payload, 27, 4);
                    Array.Copy(BitConverter.GetBytes(AppSettingsFragment.VirtualModeUpdateConfig.AngleLowLimit), 0, _payload, 31, 4);
                    Array.Copy(BitConverter.GetBytes(AppSettingsFragment.VirtualModeUpdateConfig.ShiftdownPoint), 0, _payload, 10, 4);
                    Array.Copy(BitConverter.GetBytes(AppSettingsFragment.VirtualModeUpdateConfig.Threshold), 0, _payload, 6, 4);
                    // This ToolMaxTorque is the parameter, which hides the static field of the
                    // same name, so the caller's value chooses between float and RPM speeds. ASC
                    // and NumberOfPoles still come from the static parse results.
                    if (ToolMaxTorque >= 200)
                    {
                        var FreeSpeedInFloat = Util.ActualToolSpeed(ToolMaxMotorSpeed, AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInFloat, Math.Round(ASC, 4), NumberOfPoles);
                        var ShiftSpeedInFloat = Util.ActualToolSpeed(ToolMaxMotorSpeed, AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInFloat, Math.Round(ASC, 4), NumberOfPoles);
                        // The speed from Util.ActualToolSpeed is truncated to int before it is
                        // converted to two bytes.
                        Array.Copy(Util.ConvertIntToBytes((int)FreeSpeedInFloat), 0, _payload, 39, 2);
                        Array.Copy(Util.ConvertIntToBytes((int)ShiftSpeedInFloat), 0, _payload, 37, 2);
                    }
                    else
                    {
                        var FreeSpeedInFloat = Util.ActualToolSpeed(ToolMaxMotorSpeed, AppSettingsFragment.VirtualModeUpdateConfig.FreeSpeedInRPM, Math.Round(ASC, 4), NumberOfPoles);
                        var ShiftSpeedInFloat = Util.ActualToolSpeed(ToolMaxMotorSpeed, AppSettingsFragment.VirtualModeUpdateConfig.ShiftDownSpeedInRPM, Math.Round(ASC, 4), NumberOfPoles);
                        Array.Copy(Util.ConvertIntToBytes((int)FreeSpeedInFloat), 0, _payload, 39, 2);
                        Array.Copy(Util.ConvertIntToBytes((int)ShiftSpeedInFloat), 0, _payload, 37, 2);
                    }
                }
            }
        }
        /// <summary>
        ///  Initializing instance
        /// </summary>
        public void Init()
        {
            // FindViewById returns null for an id that is missing from the layout, and the next
            // property access then throws. The catch swallows this and leaves the remaining
            // handlers unwired.
            try
            {
                listView = FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recyclerView);
                inputSearch = FindViewById<Android.Widget.TextView>(Resource.Id.inputSearch);
                toolbarTitle = FindViewById<Android.Widget.TextView>(Resource.Id.toolbarTitle);
                searchButton = FindViewById<Android.Widget.ImageButton>(Resource.Id.searchButton);
                clearSearchbutton = FindViewById<Android.Widget.ImageButton>(Resource.Id.clearSearchbutton);
                // The toolbar starts in title mode: search button shown, clear button hidden.
                searchButton.Visibility = Android.Views.ViewStates.Visible;
                searchButton.Click += FilterErrorCodeData;
                inputSearch.TextChanged += InputSearch_TextChanged;
                clearSearchbutton.Click += ClearSearchResult;
                clearSearchbutton.Visibility = Android.Views.ViewStates.Gone;
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
            }
        }

        /// <summary>
        /// Clear search result from editext box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearSearchResult(object sender, EventArgs e)
        {
            searchButton.Visibility = Android.Views.ViewStates.Visible;
            clearSearchbutton.Visibility = Android.Views.ViewStates.Gone;
            // Setting the text to empty fires InputSearch_TextChanged. Its empty query matches
            // every entry, so the full list comes back.
            inputSearch.Text = "";
            inputSearch.Visibility = Android.Views.ViewStates.Gone;
            toolbarTitle.Visibility = Android.Views.ViewStates.Visible;
        }

        /// <summary>
        /// Getting text changed value in searchbox and applying to adapter 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // The query is upper-cased, but Contains is an ordinal, case-sensitive test, so
            // matching ignores case only for model numbers stored in upper case. An empty query
            // keeps all entries.
            string searchText = inputSearch.Text.ToUpper();
            var filteredCodes = lstModelNumbers.Where(codes => codes.ModelNumber.Contains(searchText)).ToList();
            // A new adapter is attached on every change; modelNumberListAdapter keeps pointing at
            // the unfiltered one.
            listView.SetAdapter(new ModelNumberListAdapter(this, filteredCodes));
        }

        /// <summary>
        /// Button toggle to get search code data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterErrorCodeData(object sender, EventArgs e)
        {
            // Switches the toolbar into search mode, the reverse of ClearSearchResult.
            toolbarTitle.Visibility = Android.Views.ViewStates.Gone;
            searchButton.Visibility = Android.Views.ViewStates.Gone;
            clearSearchbutton.Visibility = Android.Views.ViewStates.Visible;
            inputSearch.Visibility = Android.Views.ViewStates.Visible;
            clearSearchbutton.Visibility = Android.Views.ViewStates.Visible;
            inputSearch.RequestFocus();
            // The keyboard is requested only if the box actually took focus.
            if (inputSearch.IsFocused)
            {
                var imm = (Android.Views.InputMethods.InputMethodManager)(GetSystemService(Android.Content.Context.InputMethodService));
                imm.ShowSoftInput(inputSearch, Android.Views.InputMethods.ShowFlags.Implicit);
            }
        }
        #endregion


        #region Interface methods

        /// <summary>
        /// A callback fire when the tool initilized to connected state.
        /// </summary>
        /// <param name="message">A string message</param>
        public void OnToolConnected(string message)
        {
            // Runs only if OnCreate registered this activity on the controller. A connection
            // closes this screen without calling GetModelNumber.
            Finish();
        }

        /// <summary>
        /// A callback fire when the tool gets disconnected.
        /// </summary>
        public void OnToolDisconnected()
        {
            //Not Required
        }

        /// <summary>
        /// A callback fire when the tool command response has been received.
        /// </summary>
        /// <param name="message">A string message</param>
        public void OnResponse(string message)
        {
            //Not Required
        }

        /// <summary>
        /// A callback fire when the file has been exist or not.
        /// </summary>
        /// <param name="FileExists">A boolean value</param>
        public void IsFileExists(bool FileExists)
        {
            //Not Required
        }

        /// <summary>
        /// A callback fire when the tool data backed up successfully.
        /// </summary>
        /// <param name="message">A success message</param>
        /// <param name="filename">A string filename</param>
        public void OnBackupCompleted(string message, string filename)
        {
            //Not Required
        }

        /// <summary>
        /// A callback fire when the tool data restored successfully.
        /// </summary>
        /// <param name="message">A success message</param>
        public void OnRestoreCompleted(string message)
        {
            //Not Required
        }

        /// <summary>
        /// A callback fire when the tool validation failure during restore process
        /// </summary>
        /// <param name="message">A string message</param>
        public void RestoreValidationsHandler(string message)
        {
            //Not Required
        }

        /// <summary>
        /// A call back fire when while backup process initiated 
        /// </summary>

        public void ValidateWritePermissionsInBackup()
        {
            // Not Required
        }

        /// <summary>
        /// Return the General and Dynamic Configurations
        /// </summary>
        /// <param name="generalConfigParams"></param>
        /// <param name="configParams"></param>
        public void ToolConfig(GeneralConfiguration generalConfigParams, ConfigurationData configParams)
        {
            //Not Required
        }

        /// <summary>
        /// A callback fire when the tool configuration save successfully.
        /// </summary>
        /// <param name="message">A success message</param>
        /// <param name="filename">A string filename</param>
        public void OnSaveConfigurationCompleted(string message, string filename)
        {
            //Not Required
        }

        /// <summary>
        /// A callback fire when the tool configuration loading failed.
        /// </summary>
        /// <param name="message">A failure message</param>
        public void OnLoadConfiguration(string message)
        {
            //Not Required
        }

        /// <summary>
        /// A callback fire when the tool cycle log saved successfully.
        /// </summary>
        /// <param name="message">A string message</param>
        public void OnSaveToolCycleLogs(string message)
        {
            //Not Required
        }

        /// <summary>
        /// tool information command response
        /// </summary>
        /// <param name="toolInfo"> A list of tool informations</param>
        public void ToolInfo(List<ToolInformation> toolInfo)
        {
            //Not Required
        }

        /// <summary>
        /// tool status command response
        /// </summary>
        /// <param name="toolInformation"></param>
        public void ToolStatusPage(ToolInformation toolInformation)
        {
        }

        #endregion
        /// <summary>
        /// Layout whose views Init looks up by id.
        /// </summary>
        protected override int LayoutResource
        {
            get { return Resource.Layout.activity_model_numbers; }
        }

    }
}
