/*
 * Shows a modal two-button dialog for saving or confirming. Both buttons report back to the
 * listener with the caller's identifier: No through OnCancel and Yes through OnOk. ShowDialog
 * labels Yes as "Save", and ShowDialog_CustomText labels it "OK". Both share one static field, so
 * while a dialog from either exists, any call just shows it again. An exception during building
 * clears the field and is not passed on.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace MileLia.Droid.CustomDialogs
{
    public class ModifyStepsDialog
    {
        /// <summary>
        /// Shared by both show methods. It is non-null from a successful build until DismissDialog
        /// runs.
        /// </summary>
        static Dialog dialog;

        /// <summary>
        /// radioGroupVisible swaps the message for fixed radio buttons. alertNo and alertYes pick
        /// the visible buttons. enums comes back unchanged in both callbacks.
        /// </summary>
        public static void ShowDialog(Context context, string title, string message, bool radioGroupVisible, bool alertNo, bool alertYes, IAlertModifyDialogListener listener, AlertDialogIdentifiers enums)
        {
            try
            {
                if (dialog == null)
                {
                    dialog = new Dialog(context);

                    dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                    dialog.Window.SetBackgroundDrawable(new ColorDrawable(global::Android.Graphics.Color.Transparent));
                    dialog.SetContentView(Resource.Layout.AlertMceTwoButtons);
                    dialog.SetCancelable(false); // This will prevent the dialog box to be cancelled on pressing Back key 
                    dialog.SetCanceledOnTouchOutside(false); // This will prevent the dialog box to be cancelled on touching outside it

                    var textView_Title = dialog.FindViewById<TextView>(Resource.Id.AlertMceTextViewBase_Title);
                    var textView_Message = dialog.FindViewById<TextView>(Resource.Id.AlertMceTextViewBase_Message);
                    var radioGroup = dialog.FindViewById<RadioGroup>(Resource.Id.alertMceTextViewBase_radioGroup);
                    Button btnNo = dialog.FindViewById<Button>(Resource.Id.btnNo);
                    Button btnYes = dialog.FindViewById<Button>(Resource.Id.btnYes);

                    textView_Title.Text = title;
                    // Setting the label here means "Save" shows on the first build only. A re-show
                    // while a dialog exists keeps whatever label that dialog was built with.
                    btnYes.Text = "Save";

                    // The radio buttons get the fixed labels "RadioButton 1" to "RadioButton 5"
                    // with no handler, and the message is not shown in this case.
                    if (radioGroupVisible)
                    {
                        List<string> ll = new List<string>();
                        for (int i = 0; i < 5; i++)
                        {
                            ll.Add("RadioButton " + (i + 1).ToString());
                        }

                        for (int i = 0; i < ll.Count; i++)
                        {
                            var radio_button = new RadioButton(context);
                            radio_button.Text = ll[i];
                            radioGroup.AddView(radio_button);
                        }
                    }
                    else
                    {
                        textView_Message.Visibility = ViewStates.Visible;
                        textView_Message.Text = message;
                    }

                    // When alertNo is true and alertYes is false, no branch runs, and both buttons
                    // keep the layout's visibility.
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

                    // Unlike the No buttons in the other dialogs, this one tells the listener. It
                    // does so through OnCancel, after the field is cleared.
                    btnNo.Click += (sender, e) =>
                    {
                        DismissDialog();
                        listener.OnCancel(enums);
                    };

                    btnYes.Click += (sender, e) =>
                    {
                        // The dialog is dismissed before OnOk, so the listener can open a new
                        // dialog of this class, and that dialog will be built fresh.
                        DismissDialog();
                        listener.OnOk(enums);
                    };

                    dialog.Show();
                }
                else
                    dialog.Show();
            }
            catch (Exception)
            {
                // Any exception while building or showing is swallowed. Resetting the field makes
                // the next call build again instead of re-showing a partial dialog.
                dialog = null;
            }
        }

        /// <summary>
        /// Works the same as ShowDialog, except that the Yes button reads "OK". A dialog already
        /// open from ShowDialog is re-shown as it is, still reading "Save".
        /// </summary>
        public static void ShowDialog_CustomText(Context context, string title, string message, bool radioGroupVisible, bool alertNo, bool alertYes, IAlertModifyDialogListener listener, AlertDialogIdentifiers enums)
        {
            try
            {
                if (dialog == null)
                {
                    dialog = new Dialog(context);

                    dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                    dialog.Window.SetBackgroundDrawable(new ColorDrawable(global::Android.Graphics.Color.Transparent));
                    dialog.SetContentView(Resource.Layout.AlertMceTwoButtons);
                    dialog.SetCancelable(false); // This will prevent the dialog box to be cancelled on pressing Back key 
                    dialog.SetCanceledOnTouchOutside(false); // This will prevent the dialog box to be cancelled on touching outside it

                    var textView_Title = dialog.FindViewById<TextView>(Resource.Id.AlertMceTextViewBase_Title);
                    var textView_Message = dialog.FindViewById<TextView>(Resource.Id.AlertMceTextViewBase_Message);
                    var radioGroup = dialog.FindViewById<RadioGroup>(Resource.Id.alertMceTextViewBase_radioGroup);
                    Button btnNo = dialog.FindViewById<Button>(Resource.Id.btnNo);
                    Button btnYes = dialog.FindViewById<Button>(Resource.Id.btnYes);

                    // The label is replaced before visibility is decided, so it holds whether Yes
                    // ends up visible or not.
                    btnYes.Text = "OK";

                    textView_Title.Text = title;

                    if (radioGroupVisible)
                    {
                        List<string> ll = new List<string>();
                        for (int i = 0; i < 5; i++)
                        {
                            ll.Add("RadioButton " + (i + 1).ToString());
                        }

                        for (int i = 0; i < ll.Count; i++)
                        {
                            var radio_button = new RadioButton(context);
                            radio_button.Text = ll[i];
                            radioGroup.AddView(radio_button);
                        }
                    }
                    else
                    {
                        textView_Message.Visibility = ViewStates.Visible;
                        textView_Message.Text = message;
                    }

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

                    btnNo.Click += (sender, e) =>
                    {
                        DismissDialog();
                        listener.OnCancel(enums);
                    };

                    btnYes.Click += (sender, e) =>
                    {
                        DismissDialog();
                        listener.OnOk(enums);
                    };

                    dialog.Show();
                }
                else
                    dialog.Show();
            }
            catch (Exception)
            {
                dialog = null;
            }
        }

        /// <summary>
        /// Exceptions from Dismiss are caught and dropped. If one occurs, the field stays set, and
        /// the next show call re-shows that instance.
        /// </summary>
        public static void DismissDialog()
        {
            try
            {
                if (dialog != null)
                {
                    dialog.Dismiss();
                    dialog = null;
                }
            }
            catch (Exception ex)
            {
                String exx = ex.Message;
            }
        }
    }
}
