/*
 * Shows one modal dialog, kept in a static field, with a title, a radio group built from a list of
 * strings, and No and Yes buttons. Yes passes the selected index to the listener. A call made
 * while a dialog exists only shows that same dialog again, so new titles, items and listeners are
 * ignored until DismissDialog clears the field. The checked-change handler keeps SelectedPos equal
 * to the list index of the tapped button.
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
    public class CustomAlertDialogWithRadioGroup
    {
        static Dialog dialog;
        public static string selectedText;
        public static int SelectedPos;
        static int id;
        /// <summary>
        /// selected is the zero-based index to pre-check. An out-of-range value checks nothing, yet
        /// it becomes SelectedPos and is reported on Yes unless the user taps a button first.
        /// </summary>
        public static void ShowDialog(Context context, string title, int selected, List<string> lstRadioButtonTitles, bool alertNo, bool alertYes, IRadioGroupAlertDialogListener listener, AlertDialogIdentifiers enums)
        {
            if (dialog == null)
            {
                dialog = new Dialog(context);

                dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                dialog.Window.SetBackgroundDrawable(new ColorDrawable(global::Android.Graphics.Color.Transparent));
                dialog.SetContentView(Resource.Layout.AlertRadioGroupAndTextView);
                dialog.SetCancelable(false); // This will prevent the dialog box to be cancelled on pressing Back key 
                dialog.SetCanceledOnTouchOutside(false); // This will prevent the dialog box to be cancelled on touching outside it

                var textView_Title = dialog.FindViewById<TextView>(Resource.Id.AlertMceTextViewBase_Title);
                var radioGroup = dialog.FindViewById<RadioGroup>(Resource.Id.alertMceTextViewBase_radioGroup);
                Button btnNo = dialog.FindViewById<Button>(Resource.Id.btnNo);
                Button btnYes = dialog.FindViewById<Button>(Resource.Id.btnYes);

                textView_Title.Text = title;

                for (int i = 0; i < lstRadioButtonTitles.Count; i++)
                {
                    var radio_button = new RadioButton(context);
                    // Using the loop index as the view id lets the handler treat the checked id as
                    // the list position. With titles X and Y, checking Y gives position 1.
                    radio_button.Id = i;
                    radio_button.Text = lstRadioButtonTitles[i];
                    radio_button.SetTextColor(global::Android.Graphics.Color.White);
                    radio_button.SetTextSize(global::Android.Util.ComplexUnitType.Dip, 20);
                    radio_button.Checked = (selected == i);
                    SelectedPos = selected;
                    if (radio_button.Checked)
                    {
                        id = radio_button.Id;
                    }
                    // This 16 dip size replaces the 20 dip size set above, so radio labels end up
                    // at 16 dip.
                    radio_button.SetTextSize(global::Android.Util.ComplexUnitType.Dip, 16);
                    radio_button.SetButtonDrawable(Resource.Drawable.radio_states);
                    radio_button.SetPadding(30, 20, 20, 20);
                    radioGroup.AddView(radio_button);
                }

                radioGroup.CheckedChange += OnCheckedChange;

                // When only alertNo is true, none of these branches runs, and both buttons keep
                // whatever visibility the layout gives them.
                if (alertNo && alertYes)
                {
                    btnNo.Visibility = ViewStates.Visible;
                    btnYes.Visibility = ViewStates.Visible;
                }
                else if (alertYes)
                {
                    btnYes.Visibility = ViewStates.Visible;
                }
                else if (!alertNo && !alertYes)
                {
                    btnNo.Visibility = ViewStates.Invisible;
                    btnYes.Visibility = ViewStates.Invisible;
                }

                // No only closes the dialog. The listener gets no call, so the caller cannot tell
                // a cancel from a dialog that is still open.
                btnNo.Click += (sender, e) =>
                {
                    DismissDialog();
                };

                btnYes.Click += (sender, e) =>
                {
                    // Dismiss runs before OnOk, so the field is already null if the listener opens
                    // another dialog from this class.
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
            // All children are cleared, and then only the button whose id equals CheckedId is
            // checked again. SelectedPos takes that id, which is its index in the original list.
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
        /// Clearing the field after Dismiss is what lets the next ShowDialog build a new dialog
        /// instead of re-showing this one.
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
