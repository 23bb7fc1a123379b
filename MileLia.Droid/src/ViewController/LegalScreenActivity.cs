/*
 * Shows the licence text with a language picker for the first launch. Tapping continue clears the
 * first-launch flag and closes the screen. Tapping the language row opens a radio-group dialog,
 * and this activity is its listener. When OnOk gets a new choice, it saves the choice, applies it
 * through the application instance and restarts the activity, so every string is reloaded in that
 * language.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using MileLia.Droid.CustomDialogs;
using MileLia.Droid.Utilities;
using MileLia.Droid.ViewController.Fragments;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Portrait only; orientation changes are declared as handled, so rotating does not recreate
    /// the activity or reset its views.
    /// </summary>
    [Activity(Label = "LegalScreenActivity", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LegalScreenActivity : Activity, IRadioGroupAlertDialogListener, AppSettingsFragment.IOnLanguageChangeListener
    {
        LinearLayout continue_button;
        LinearLayout dropdown_language;
        TextView language_selected;
        TextView licence_Text;

        AppSettingsFragment.IOnLanguageChangeListener mOnLangChangeListner;

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.licenseactivity);
            InitComp();
        }

        private void InitComp()
        {
            continue_button = FindViewById<LinearLayout>(Resource.Id.btn_license_continue);
            dropdown_language = FindViewById<LinearLayout>(Resource.Id.layout_language_dropdown);
            language_selected = FindViewById<TextView>(Resource.Id.FrgAppSettings_textview_current_choice);
            licence_Text = FindViewById<TextView>(Resource.Id.Lcncearticlebody);

            continue_button.Click += OpenAppSettings;
            dropdown_language.Click += OpenLanguageSelection;

            // Shows the display name of the stored language as soon as the screen opens.
            language_selected.Text = Utility.UpdateSelectedLanguageResourceString(this, Utility.GetSelectedLanguage());
            // Lets links inside the licence text be tapped.
            licence_Text.MovementMethod = LinkMovementMethod.Instance;

        }

        private void OpenLanguageSelection(object? sender, EventArgs e)
        {
            // The order of this list matters: the dialog returns the tapped position, and OnOk
            // compares and saves it as the language position Utility uses. For example, tapping
            // the fourth entry gives index 3.
            List<string> languageList = new List<string>();
            languageList.Add(Resources.GetString(Resource.String.language_settings_eng));
            languageList.Add(Resources.GetString(Resource.String.language_settings_sp));
            languageList.Add(Resources.GetString(Resource.String.language_settings_it));
            languageList.Add(Resources.GetString(Resource.String.language_settings_fr));
            languageList.Add(Resources.GetString(Resource.String.language_settings_po));
            languageList.Add(Resources.GetString(Resource.String.language_settings_de));
            languageList.Add(Resources.GetString(Resource.String.language_settings_ru));

            // The current language position is preselected, and the LANGUAGE_SELECTED identifier
            // comes back in OnOk so the answer can be matched to this dialog.
            CustomAlertDialogWithRadioGroup.ShowDialog(this,
                Resources.GetString(Resource.String.app_settings),
                Utility.GetSelectedLanguagePostion(true),
                languageList,
                true, 
                true,
                this,
                AlertDialogIdentifiers.LANGUAGE_SELECTED);
        }

        private void OpenAppSettings(object? sender, EventArgs e)
        {
            // Clears the first-launch flag so this screen is skipped on later starts.
            Utility.UpdateFirstTimeLaunch(false);
            Finish();
        }

        /// <summary>
        /// Answers from any other dialog identifier are ignored.
        /// </summary>
        public void OnOk(AlertDialogIdentifiers dialogEnum, int SelectedIndex)
        {
            if (dialogEnum == AlertDialogIdentifiers.LANGUAGE_SELECTED)
            {
                // Choosing the language that is already selected does nothing, which avoids a
                // pointless restart.
                if(SelectedIndex == Utility.GetSelectedLanguagePostion(true))
                {
                    return;
                }

                Utility.UpdateSelectedLanguage(SelectedIndex, true);
                // Re-reads the stored language after saving it, so the app applies what was
                // actually persisted.
                UpdateSelectedLanguage(Utility.GetSelectedLanguage());

                // Restarts the activity so its layout and strings load again in the new language.
                restartActivity();
            }
        }

        private void UpdateView()
        {
            licence_Text.Text = Resources.GetString(Resource.String.license_text);
            language_selected.Text = Utility.UpdateSelectedLanguageResourceString(this, Utility.GetSelectedLanguage());
            licence_Text.SetLinkTextColor(Color.Red);
        }

        /// <summary>
        /// Cancelling leaves the stored language and the screen unchanged.
        /// </summary>
        public void OnCancel()
        {
        }

        /// <summary>
        /// Does nothing here; it exists only to satisfy the language-change listener interface.
        /// </summary>
        public void ChangeLang(bool flag)
        {
        }

        /// <summary>
        /// A null or empty stored language skips applying it, but OnOk still restarts the activity
        /// afterwards.
        /// </summary>
        private void UpdateSelectedLanguage(string SelectedLang)
        {
            if (!string.IsNullOrEmpty(SelectedLang))
            {
                MileLiaApplication.Instance.ChangeLanguage(this, SelectedLang);
            }
        }

        /// <summary>
        /// Restarting runs OnCreate again, so the layout, the licence text and the language label
        /// are read back from resources in the newly applied language.
        /// </summary>
        private void restartActivity()
        {
            // The original intent is kept and reused, so the restarted screen gets the same
            // extras.
            Intent intent = this.Intent;
            this.Finish();
            this.StartActivity(intent);
        }

    }
}
