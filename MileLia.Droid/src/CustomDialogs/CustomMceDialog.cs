/*
 * Shows a modal two-button message dialog and tells the listener when Yes is tapped, passing back
 * the caller's identifier. ShowDialog and ShowDialog_CustomText share one static field. While a
 * dialog from either one exists, a call to either only shows it again and ignores the new
 * arguments. If anything throws while the dialog is built or shown, the field is cleared and the
 * error goes no further, so the next call starts over. DismissDialog is the only place the field
 * is cleared after a normal close.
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
    public class CustomMceDialog
    {      
        /// <summary>
        /// Shared by both show methods. A non-null value means a dialog was built and has not been
        /// dismissed since.
        /// </summary>
        static Dialog dialog;        

        /// <summary>
        /// radioGroupVisible swaps the message for a fixed set of radio buttons. alertNo and
        /// alertYes choose which of the two buttons are shown.
        /// </summary>
        public static void ShowDialog(Context context, string title, string message, bool radioGroupVisible, bool alertNo, bool alertYes, IAlertDialogListener listener, AlertDialogIdentifiers enums)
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

                    // The five labels are fixed, from "RadioButton 1" to "RadioButton 5". No
                    // selection handler is attached and the message text is not shown. The message
                    // view is made visible only in the else branch.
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
                    // keep the visibility from the layout.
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

                    // No only closes the dialog. The listener is not told.
                    btnNo.Click += (sender, e) =>
                    {
                        DismissDialog();
                    };

                    btnYes.Click += (sender, e) =>
                    {
                        // Clearing the field before OnOk means a listener that shows another
                        // dialog of this class gets a fresh one.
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
                // The exception is swallowed. Resetting the field keeps a half-built dialog from
                // being re-shown by the next call.
                dialog = null;
            }
        }        

        /// <summary>
        /// Works the same as ShowDialog, except that the Yes button's label is replaced with "APP
        /// SETTINGS". It uses the same static field, so a dialog already open from ShowDialog is
        /// re-shown unchanged.
        /// </summary>
        public static void ShowDialog_CustomText(Context context, string title, string message, bool radioGroupVisible, bool alertNo, bool alertYes, IAlertDialogListener listener, AlertDialogIdentifiers enums)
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

                    // The label is set whatever the visibility flags are, so it shows whenever the
                    // Yes button ends up visible.
                    btnYes.Text = "APP SETTINGS";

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
                    };

                    btnYes.Click += (sender, e) =>
                    {
                        DismissDialog();
                        // The listener receives the same identifier it passed in, so one listener
                        // can tell apart several dialogs that use this method.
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
        /// Any exception from Dismiss is caught and dropped. In that case the field is not cleared,
        /// and a later show call re-shows that same instance.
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
