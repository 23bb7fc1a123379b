/*
 * Shows one app-wide modal alert at a time, held in a static Dialog field shared by both Show
 * methods and DismissDialog. A Show call builds the dialog from the AlertDialog layout only when
 * none is held; otherwise it just shows the held one again. The OK button dismisses the dialog and
 * then reports the identifier to the listener, while Cancel only dismisses. DismissDialog clears
 * the field, which is what lets the next Show call build a new dialog with new text.
 */
using MileLia.Droid.ViewController.Fragments;
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace MileLia.Droid.CustomDialogs
{
    public class CustomAlertDialog
    {
        /// <summary>
        /// Shared by both Show methods. Whichever method builds the dialog first owns it until
        /// DismissDialog runs, so a call to the other method in the meantime reshows the first
        /// one's content.
        /// </summary>
        private static Dialog dialog;

        /// <summary>
        /// The flags choose the body and the buttons: radioGroupVisible puts radio buttons in place
        /// of the message, and alertNo and alertYes pick which buttons show. Any exception while
        /// building or showing drops the held dialog, so the next call starts over.
        /// </summary>
        public static void ShowDialog(Context context, string title, string message, bool radioGroupVisible, bool alertNo, bool alertYes, IAlertDialogListener listener, AlertDialogIdentifiers enums)
        {
            try
            {
                if (dialog == null)
                {
                    dialog = new Dialog(context);
                    // RequestFeature has to run before SetContentView, which is why the title is
                    // removed first.
                    dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                    dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    dialog.SetContentView(Resource.Layout.AlertDialog);
                    // Together these stop back presses and outside taps from closing the dialog;
                    // only the buttons or DismissDialog close it.
                    dialog.SetCancelable(false);
                    dialog.SetCanceledOnTouchOutside(false);

                    TextView dialogDarkTextTitle = dialog.FindViewById<TextView>(Resource.Id.dialog_darek_text_title);
                    TextView dialogDarkTextMessage = dialog.FindViewById<TextView> (Resource.Id.dialog_dark_text_message);
                    RadioGroup dialogRadioGroup = dialog.FindViewById<RadioGroup>(Resource.Id.dialog_radio_group);
                    Button dialogCancel = dialog.FindViewById<Button>(Resource.Id.dialog_gray_btn_cancel);
                    Button dialogOk = dialog.FindViewById<Button>(Resource.Id.dialog_blue_btn_ok);

                    dialogDarkTextTitle.Text = title;
                    // When the group is shown, the message text is not set and the message view
                    // keeps the visibility the layout gives it.
                    if (radioGroupVisible)
                    {
                        List<string> _stringList = new List<string>();
                        // Builds five fixed labels, "RadioButton 1" through "RadioButton 5". The
                        // selection is never read back or passed to the listener.
                        for (int i = 0; i < 5; i++)
                        {
                            _stringList.Add("RadioButton "+(i+1).ToString());
                        }
                        for (int j = 0; j < _stringList.Count; j++)
                        {
                            RadioButton rdbtn = new RadioButton(context);
                            rdbtn.Text = _stringList[j];
                            dialogRadioGroup.AddView(rdbtn);
                        }
                    }
                    else
                    {
                        dialogDarkTextMessage.Visibility = ViewStates.Visible;
                        dialogDarkTextMessage.Text = message;
                    }

                    // When both flags are true, both buttons show; when only alertYes is true,
                    // only OK shows; when both are false, both are set Invisible, which keeps
                    // their space. When only alertNo is true, no branch matches and the buttons
                    // keep the layout's visibility.
                    if (alertNo && alertYes)
                    {
                        dialogCancel.Visibility = ViewStates.Visible;
                        dialogOk.Visibility = ViewStates.Visible;
                    }
                    else if (alertYes)
                    {
                        dialogOk.Visibility = ViewStates.Visible;
                    }
                    else if (!alertNo && !alertYes)
                    {
                        dialogCancel.Visibility = ViewStates.Invisible;
                        dialogOk.Visibility = ViewStates.Invisible;
                    }

                    dialogCancel.Click += (c, d) =>
                    {
                        DismissDialog();
                    };
                    // Dismissing before OnOk clears the static field, so a listener that calls
                    // ShowDialog again gets a newly built dialog rather than this one.
                    dialogOk.Click += (c, d) =>
                    {
                        DismissDialog();
                        listener.OnOk(enums);
                    };
                    dialog.Show();
                }
                else
                {
                    // None of this call's arguments are used here; the held dialog keeps the
                    // title, message, buttons and listener it was first built with.
                    dialog.Show();
                }
            }
            catch (Exception)
            {
                dialog = null;
            }
        }

        /// <summary>
        /// Works like ShowDialog, except the OK role goes to the dialog_blue_btn_app_settings
        /// button, which is relabelled "APP SETTINGS". The dialog_blue_btn_ok button is left as the
        /// layout sets it.
        /// </summary>
        public static void ShowDialog_CustomText(Context context, string title, string message, bool radioGroupVisible, bool alertNo, bool alertYes, IAlertDialogListener listener, AlertDialogIdentifiers enums)
        {
            try
            {
                if (dialog == null)
                {
                    dialog = new Dialog(context);
                    dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                    dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    dialog.SetContentView(Resource.Layout.AlertDialog);
                    dialog.SetCancelable(false);
                    dialog.SetCanceledOnTouchOutside(false);

                    TextView dialogDarkTextTitle = dialog.FindViewById<TextView>(Resource.Id.dialog_darek_text_title);
                    TextView dialogDarkTextMessage = dialog.FindViewById<TextView>(Resource.Id.dialog_dark_text_message);
                    RadioGroup dialogRadioGroup = dialog.FindViewById<RadioGroup>(Resource.Id.dialog_radio_group);
                    Button dialogCancel = dialog.FindViewById<Button>(Resource.Id.dialog_gray_btn_cancel);
                    Button dialogOk = dialog.FindViewById<Button>(Resource.Id.dialog_blue_btn_app_settings);

                    dialogOk.Text = "APP SETTINGS";

                    dialogDarkTextTitle.Text = title;
                    if (radioGroupVisible)
                    {
                        List<string> _stringList = new List<string>();
                        for (int i = 0; i < 5; i++)
                        {
                            _stringList.Add("RadioButton " + (i + 1).ToString());
                        }
                        for (int j = 0; j < _stringList.Count; j++)
                        {
                            RadioButton rdbtn = new RadioButton(context);
                            rdbtn.Text = _stringList[j];
                            dialogRadioGroup.AddView(rdbtn);
                        }
                    }
                    else
                    {
                        dialogDarkTextMessage.Visibility = ViewStates.Visible;
                        dialogDarkTextMessage.Text = message;
                    }

                    if (alertNo && alertYes)
                    {
                        dialogCancel.Visibility = ViewStates.Visible;
                        dialogOk.Visibility = ViewStates.Visible;
                    }
                    else if (alertYes)
                    {
                        dialogOk.Visibility = ViewStates.Visible;
                    }
                    else if (!alertNo && !alertYes)
                    {
                        dialogCancel.Visibility = ViewStates.Invisible;
                        dialogOk.Visibility = ViewStates.Invisible;
                    }

                    dialogCancel.Click += (c, d) =>
                    {
                        DismissDialog();
                    };
                    dialogOk.Click += (c, d) =>
                    {
                        DismissDialog();
                        listener.OnOk(enums);
                    };
                    dialog.Show();
                }
                else
                {
                    dialog.Show();
                }
            }
            catch (Exception)
            {
                dialog = null;
            }
        }

        /// <summary>
        /// Does nothing when no dialog is held. If Dismiss throws, the exception is swallowed and
        /// the field stays set, so the next Show call reshows that dialog.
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
            catch (Exception)
            {
            }
        }
    }
}
