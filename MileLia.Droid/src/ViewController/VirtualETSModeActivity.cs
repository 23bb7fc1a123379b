/*
 * Shows the four virtual ETS modes (Direct, Ergonomics, Performance and Productivity) as framed
 * options with radio images, and lets the user pick one when the launching Intent allows it. The
 * Intent supplies the current mode as the string extra "ETSMode" and a boolean "IsInteractable"
 * flag. From these, InitComp marks the matching radio and then either shows all radios or hides
 * them and disables the frames. Each frame sends its click to this activity's OnClick, which
 * updates the radio images and stores the chosen mode as an integer in
 * AppSettingsFragment.VirtualModeUpdateConfig. A Handler created in OnCreate runs the delayed
 * dismiss-and-finish after the success dialog.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MileLia.BusinessLogic;
using static MileLia.BusinessLogic.Constants;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Interface;
using MileLia.Droid.ViewController.Fragments;
using MileLia.Model;
using System;
using System.Collections.Generic;
using System.Text;

namespace MileLia.Droid.ViewController
{
    [Activity(Label = "VirtualETSModeActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class VirtualETSModeActivity : BaseActivity, IResponseListener, IAlertDialogListener, global::Android.Views.View.IOnClickListener
    {
        FrameLayout FrameDirect, FrameErgonomics, FramePerformance, FrameProductivity;
        global::Android.Widget.ImageView ImgRadioDirect;
        global::Android.Widget.ImageView ImgRadioErgonomics;
        global::Android.Widget.ImageView ImgRadioPerformance;
        global::Android.Widget.ImageView ImgRadioProductivity;
        /// <summary>
        /// InitComp reassigns this from the Intent. GetStringExtra returns null when the extra is
        /// absent, and the null check there handles that case.
        /// </summary>
        string CURRENT_ETS_MODE_VALUE = "0";
        /// <summary>
        /// Holds the localized audit text of the most recently tapped mode, which SetSelectionView
        /// chooses.
        /// </summary>
        string curr_rattler_audit = "";
        private global::Android.Views.View SelectedView;
        private global::Android.OS.Handler handler;
        /// <summary>
        /// Read from the Intent's "IsInteractable" extra with a default of false, so the screen is
        /// read-only unless the caller turns the flag on.
        /// </summary>
        bool IsInteractable;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            SetToolbarTitle(Resources.GetString(Resource.String.virtual_ets));
            ShowBackButton();
            handler = new Handler();
            InitComp();
            SetClicks();
            // Runs after InitComp, so IsInteractable is already set; the Direct frame only gets
            // the selected border in interactive mode.
            SetSelection(FrameDirect);
        }

        private void InitComp()
        {
            FrameDirect = FindViewById<FrameLayout>(Resource.Id.FrameDirect);
            FrameErgonomics = FindViewById<FrameLayout>(Resource.Id.FrameErgonomics);
            FramePerformance = FindViewById<FrameLayout>(Resource.Id.FramePerformance);
            FrameProductivity = FindViewById<FrameLayout>(Resource.Id.FrameProductivity);
            FrameDirect = FindViewById<FrameLayout>(Resource.Id.FrameDirect);
            ImgRadioDirect = FindViewById<global::Android.Widget.ImageView>(Resource.Id.ImgRadioDirect);
            ImgRadioErgonomics = FindViewById<global::Android.Widget.ImageView>(Resource.Id.ImgRadioErgonomics);
            ImgRadioPerformance = FindViewById<global::Android.Widget.ImageView>(Resource.Id.ImgRadioPerformance);
            ImgRadioProductivity = FindViewById<global::Android.Widget.ImageView>(Resource.Id.ImgRadioProductivity);
            CURRENT_ETS_MODE_VALUE = Intent.GetStringExtra("ETSMode");
            IsInteractable = Intent.GetBooleanExtra("IsInteractable", false);
            // The values "0" to "3" mark the Direct, Ergonomics, Performance or Productivity radio
            // in that order. Null or any other value leaves the radio images as the layout sets
            // them.
            if (CURRENT_ETS_MODE_VALUE != null)
            {
                switch (CURRENT_ETS_MODE_VALUE)
                {
                    case "0":
                        ImgRadioDirect.SetImageResource(Resource.Drawable.select_circle);
                        break;
                    case "1":
                        ImgRadioErgonomics.SetImageResource(Resource.Drawable.select_circle);
                        break;
                    case "2":
                        ImgRadioPerformance.SetImageResource(Resource.Drawable.select_circle);
                        break;
                    case "3":
                        ImgRadioProductivity.SetImageResource(Resource.Drawable.select_circle);
                        break;
                }
            }
            SetClicks();
            // When the flag is false or missing, DisableAllOptions hides the radios and disables
            // the frames; otherwise all four radios are made visible.
            if (!IsInteractable)
                DisableAllOptions();
            else
            {
                ImgRadioDirect.Visibility = ViewStates.Visible;
                ImgRadioErgonomics.Visibility = ViewStates.Visible;
                ImgRadioPerformance.Visibility = ViewStates.Visible;
                ImgRadioProductivity.Visibility = ViewStates.Visible;
            }
        }

        private void SetClicks()
        {
            FrameDirect.SetOnClickListener(this);
            FrameErgonomics.SetOnClickListener(this);
            FramePerformance.SetOnClickListener(this);
            FrameProductivity.SetOnClickListener(this);
        }

        /// <summary>
        /// Applies the selected border only in interactive mode; otherwise the frame keeps its
        /// current background.
        /// </summary>
        private void SetSelection(FrameLayout layout)
        {
            if (IsInteractable)
                layout.SetBackgroundResource(Resource.Drawable.selected_border);
        }
        protected override void OnResume()
        {
            base.OnResume();
        }
        /// <summary>
        /// Every frame registers this activity as its listener, so this one handler serves all
        /// four. The tapped view is kept in SelectedView before its id picks the mode.
        /// </summary>
        public void OnClick(global::Android.Views.View v)
        {
            SelectedView = v;
            SetSelectionView(SelectedView);
        }
        /// <summary>
        /// Each case marks the tapped radio, blanks the other three so that only one shows as
        /// selected, records that mode's audit text, and stores the matching ETSModeTypes value. An
        /// id outside the four frames matches no case and changes nothing. For example, tapping
        /// FramePerformance fills ImgRadioPerformance, blanks the Direct, Ergonomics and
        /// Productivity radios, and passes ETSModeTypes.Performance on.
        /// </summary>
        private void SetSelectionView(global::Android.Views.View v)
        {
            switch (v.Id)
            {
                case Resource.Id.FrameDirect:
                    ImgRadioDirect.SetImageResource(Resource.Drawable.select_circle);
                    ImgRadioErgonomics.SetImageResource(Resource.Drawable.select_circle_blank);
                    ImgRadioPerformance.SetImageResource(Resource.Drawable.select_circle_blank);
                    ImgRadioProductivity.SetImageResource(Resource.Drawable.select_circle_blank);
                    curr_rattler_audit = Resources.GetString(Resource.String.rattler_audit_direct);
                    SetETSModeonTool(ETSModeTypes.Direct);
                    break;
                case Resource.Id.FrameErgonomics:
                    ImgRadioErgonomics.SetImageResource(Resource.Drawable.select_circle);
                    ImgRadioDirect.SetImageResource(Resource.Drawable.select_circle_blank);
                    ImgRadioPerformance.SetImageResource(Resource.Drawable.select_circle_blank);
                    ImgRadioProductivity.SetImageResource(Resource.Drawable.select_circle_blank);
                    curr_rattler_audit = Resources.GetString(Resource.String.rattler_audit_ergonomic);
                    SetETSModeonTool(ETSModeTypes.Ergonomics);
                    break;
                case Resource.Id.FramePerformance:
                    ImgRadioPerformance.SetImageResource(Resource.Drawable.select_circle);
                    ImgRadioDirect.SetImageResource(Resource.Drawable.select_circle_blank);
                    ImgRadioErgonomics.SetImageResource(Resource.Drawable.select_circle_blank);
                    ImgRadioProductivity.SetImageResource(Resource.Drawable.select_circle_blank);
                    curr_rattler_audit = Resources.GetString(Resource.String.rattler_audit_performance);
                    SetETSModeonTool(ETSModeTypes.Performance);
                    break;
                case Resource.Id.FrameProductivity:
                    ImgRadioProductivity.SetImageResource(Resource.Drawable.select_circle);
                    ImgRadioDirect.SetImageResource(Resource.Drawable.select_circle_blank);
                    ImgRadioErgonomics.SetImageResource(Resource.Drawable.select_circle_blank);
                    ImgRadioPerformance.SetImageResource(Resource.Drawable.select_circle_blank);
                    curr_rattler_audit = Resources.GetString(Resource.String.rattler_audit_productivity);
                    SetETSModeonTool(ETSModeTypes.Productivity);
                    break;
            }
        }

        /// <summary>
        /// Writes the enum's integer value into the static VirtualModeUpdateConfig held by
        /// AppSettingsFragment; this method sends nothing over a serial connection. Any exception,
        /// such as a NullReferenceException if that config object is null, is caught and only
        /// printed to the console. The radio change on screen therefore still shows even when
        /// storing the mode fails.
        /// </summary>
        private void SetETSModeonTool(ETSModeTypes eTSModeTypes)
        {
            try
            {
                ViewController.Fragments.AppSettingsFragment.VirtualModeUpdateConfig.Cur_RattlerMode = (int)eTSModeTypes;
            }
            catch (Exception e)
            {
                Console.WriteLine("**************I am wrong********");
            }
        }
        protected override int LayoutResource => Resource.Layout.virtual_ets_mode_activty;

        static readonly string TAG = typeof(ETSModeActivity).FullName;
        /// <summary>
        /// First dismisses any CustomAlertDialog already showing, then shows the success dialog. It
        /// then posts a runnable that runs 500 ms later to dismiss the dialog and finish the
        /// activity, which needs the handler created in OnCreate.
        /// </summary>
        void ShowProgressDialog()
        {
            CustomAlertDialog.DismissDialog();
            CustomAlertDialog.ShowDialog(this, Resources.GetString(Resource.String.saved_success), Resources.GetString(Resource.String.apply_settings_success), false, false, false, this, AlertDialogIdentifiers.VALIDATE_TOOL_CONFIG);
            handler.PostDelayed(new global::Java.Lang.Runnable(() => {
                CustomAlertDialog.DismissDialog();
                Finish();
            }), 500);
        }

        /// <summary>
        /// Resets the Ergonomics, Performance and Productivity borders to normal, hides all four
        /// radio images and disables all four frames, so taps on the frames no longer reach
        /// OnClick.
        /// </summary>
        void DisableAllOptions()
        {
            FrameErgonomics.SetBackgroundResource(Resource.Drawable.normal_border);
            FramePerformance.SetBackgroundResource(Resource.Drawable.normal_border);
            FrameProductivity.SetBackgroundResource(Resource.Drawable.normal_border);
            ImgRadioDirect.Visibility = ViewStates.Gone;
            ImgRadioErgonomics.Visibility = ViewStates.Gone;
            ImgRadioPerformance.Visibility = ViewStates.Gone;
            ImgRadioProductivity.Visibility = ViewStates.Gone;
            FrameDirect.Enabled = false;
            FrameErgonomics.Enabled = false;
            FramePerformance.Enabled = false;
            FrameProductivity.Enabled = false;
        }
        #region Implementation

        /// <summary>
        /// All IResponseListener callbacks are empty here: this screen reacts to no tool events and
        /// only updates the stored configuration.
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

        #endregion
    }
}
