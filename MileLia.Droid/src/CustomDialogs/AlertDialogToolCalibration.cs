/*
 * Builds one modal radio-button dialog, held in a static field, with one button per list entry,
 * and reports the chosen index to the listener when Yes is tapped. ShowDialog builds the dialog
 * only when the field is null. While a dialog exists, later calls just show it again, keeping its
 * first title, items and listener. OnCheckedChange keeps SelectedPos in step with the user's taps.
 * DismissDialog clears the field so that the next ShowDialog builds from new arguments.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace MileLia.Droid.CustomDialogs
{
    public class AlertDialogToolCalibration
    {
        static Dialog dialog;
        public static string selectedText;
        public static int SelectedPos;
        static int id;
        /// <summary>
        /// selected is a zero-based index into lstRadioButtonTitles. A value outside 0 to Count-1
        /// leaves every button unchecked, while SelectedPos still holds that value until the user
        /// taps a button.
        /// </summary>
        public static void ShowDialog(Context context, string title, int selected, List<string> lstRadioButtonTitles, bool alertNo, bool alertYes, IRadioGroupAlertDialogListener listener, AlertDialogIdentifiers enums)
        {
            if (dialog == null)
            {
                dialog = new Dialog(context);

                dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                dialog.Window.SetBackgroundDrawable(new ColorDrawable(global::Android.Graphics.Color.Transparent));
                dialog.SetContentView(Resource.Layout.AlertRadioGroup);
                dialog.SetCancelable(false); // This will prevent the dialog box to be cancelled on pressing Back key 
                dialog.SetCanceledOnTouchOutside(false); // This will prevent the dialog box to be cancelled on touching outside it

                var textView_Title = dialog.FindViewById<TextView>(Resource.Id.AlertMceTextViewBase_Title);
                var radioGroup = dialog.FindViewById<RadioGroup>(Resource.Id.alertMceTextViewBase_radioGroup);
                Button btnYes = dialog.FindViewById<Button>(Resource.Id.btnYes);

                textView_Title.Text = title;
                for (int i = 0; i < lstRadioButtonTitles.Count; i++)
                {
                    var radio_button = new RadioButton(context);
                    // The view id equals the list index, so OnCheckedChange can use the checked id
                    // directly as the position. For titles A, B and C, tapping B gives id 1.
                    radio_button.Id = i;
                    radio_button.Text = lstRadioButtonTitles[i];
                    radio_button.SetTextColor(global::Android.Graphics.Color.White);
                    radio_button.Checked = (selected == i);
                    SelectedPos = selected;

                    if (radio_button.Checked)
                    {
                        id = radio_button.Id;
                    }
                    radio_button.TextSize = 16;
                    radio_button.SetButtonDrawable(Resource.Drawable.radio_states);
                    radio_button.SetPadding(30, 20, 20, 20);
                    radioGroup.AddView(radio_button);
                }

                radioGroup.CheckedChange += OnCheckedChange;

                // Only the Yes button is looked up here. When alertNo is true and alertYes is
                // false, no branch runs and the button keeps the visibility set in the layout.
                if (alertNo && alertYes)
                {
                    btnYes.Visibility = ViewStates.Visible;
                }
                else if (alertYes)
                {
                    btnYes.Visibility = ViewStates.Visible;
                }
                else if (!alertNo && !alertYes)
                {
                    btnYes.Visibility = ViewStates.Invisible;
                }

                btnYes.Click += (sender, e) =>
                {
                    // Dismissing first nulls the static field, so a listener that calls ShowDialog
                    // again gets a newly built dialog rather than a re-show of this one.
                    DismissDialog();
                    listener.OnOk(enums, SelectedPos);
                };

                dialog.Show();
            }
            else
                dialog.Show();
        }

        private static void OnCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            // Every child is unchecked and only the one whose id matches CheckedId is checked
            // again. This leaves at most one selection, and SelectedPos equals its list index.
            RadioGroup rg = (RadioGroup)sender;
            var childCount = rg.ChildCount;
            for (int i = 0; i < childCount; i++)
            {
                RadioButton btn = (RadioButton)rg.GetChildAt(i);
                btn.Checked = false;
                if (btn.Id == e.CheckedId)
                {
                    SelectedPos = btn.Id;
                    btn.Checked = true;
                }
            }
        }

        /// <summary>
        /// Does nothing when no dialog exists. After it runs, the next ShowDialog builds the dialog
        /// again from its arguments.
        /// </summary>
        public static void DismissDialog()
        {
            if (dialog != null)
            {
                dialog.Dismiss();
                dialog = null;
            }
        }
    }
}
