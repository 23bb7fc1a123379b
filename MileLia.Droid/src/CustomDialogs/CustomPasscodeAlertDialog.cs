/*
 * Asks for a four-character passcode in a modal dialog where all typing goes into one hidden
 * EditText, while four visible boxes mirror its characters. State lives in static fields (the five
 * EditTexts, the context, a shown flag and the passcode), so one dialog is expected at a time and
 * every helper depends on ShowPasscodeDialog having run. The TextWatcher rewrites the boxes and
 * their highlight backgrounds on each change and stores the passcode only at exactly four
 * characters. OK passes the stored passcode to the listener and Cancel calls OnCancel; both then
 * dismiss, which clears the passcode.
 */
using MileLia.Droid.ViewController.Fragments;
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace MileLia.Droid.CustomDialogs
{
    public class CustomPasscodeAlertDialog
    {
        private static Dialog dialog;
        /// <summary>
        /// Assigned in ShowPasscodeDialog and read through the class by TextWatcher and
        /// DialogLayout.
        /// </summary>
        public static EditText mPinFirstDigitEditText, mPinSecondDigitEditText, mPinThirdDigitEditText, mPinForthDigitEditText, mPinHiddenEditText;
        public static Context _context;
        private static bool isDialogShow = false;
        /// <summary>
        /// Stays empty until the hidden field holds exactly four characters, and any later edit
        /// resets it to empty.
        /// </summary>
        public static string passcode = "";


        /// <summary>
        /// Builds a new dialog on every call and overwrites the static references. Its content is a
        /// DialogLayout that inflates InputPinDialog.
        /// </summary>
        public static void ShowPasscodeDialog(Context context, IPasscodeAlertDialogListener listener, AlertDialogIdentifiers enums)
        {
            dialog = new Dialog(context);
            _context = context;
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            dialog.SetContentView(new DialogLayout(context, null));
            dialog.SetCancelable(false);
            dialog.SetCanceledOnTouchOutside(false);

            mPinFirstDigitEditText = dialog.FindViewById<EditText>(Resource.Id.pin_first_edittext);
            mPinSecondDigitEditText = dialog.FindViewById<EditText>(Resource.Id.pin_second_edittext);
            mPinThirdDigitEditText = dialog.FindViewById<EditText>(Resource.Id.pin_third_edittext);
            mPinForthDigitEditText = dialog.FindViewById<EditText>(Resource.Id.pin_forth_edittext);
            mPinHiddenEditText = dialog.FindViewById<EditText>(Resource.Id.pin_hidden_edittext);
            Button cancel = dialog.FindViewById<Button>(Resource.Id.dialog_gray_btn_cancel);
            Button ok = dialog.FindViewById<Button>(Resource.Id.dialog_blue_btn_ok);

            // The watcher is attached only to the hidden field; it is the watcher that writes the
            // visible boxes.
            mPinHiddenEditText.AddTextChangedListener(new TextWatcher());
            // Focusing any visible box moves focus to the hidden field and opens the keyboard, so
            // tapping a box still types into the hidden field.
            mPinFirstDigitEditText.FocusChange += (sender, e) =>
            {
                if (e.HasFocus)
                {
                    SetFocus(mPinHiddenEditText);
                    ShowSoftKeyboard(mPinHiddenEditText);
                }
            };
            mPinFirstDigitEditText.FocusChange += (sender, e) =>
            {
                if (e.HasFocus)
                {
                    SetFocus(mPinHiddenEditText);
                    ShowSoftKeyboard(mPinHiddenEditText);
                }
            };
            mPinSecondDigitEditText.FocusChange += (sender, e) =>
            {
                if (e.HasFocus)
                {
                    SetFocus(mPinHiddenEditText);
                    ShowSoftKeyboard(mPinHiddenEditText);
                }
            };
            mPinThirdDigitEditText.FocusChange += (sender, e) =>
            {
                if (e.HasFocus)
                {
                    SetFocus(mPinHiddenEditText);
                    ShowSoftKeyboard(mPinHiddenEditText);
                }
            };
            mPinForthDigitEditText.FocusChange += (sender, e) =>
            {
                if (e.HasFocus)
                {
                    SetFocus(mPinHiddenEditText);
                    ShowSoftKeyboard(mPinHiddenEditText);
                }
            };

            cancel.Click += (c, d) =>
            {
                listener.OnCancel();
                DismissDialog();
            };
            // OnOk receives the passcode before DismissDialog clears it. With fewer than four
            // characters typed, the listener gets an empty string.
            ok.Click += (c, d) =>
            {
                listener.OnOk(enums, passcode);
                DismissDialog();
            };
            // This flag gates DismissDialog, so a second dismiss does nothing instead of calling
            // Dismiss on a null field.
            isDialogShow = true;
            dialog.Show();
        }

        public static void DismissDialog()
        {
            if (isDialogShow)
            {
                dialog.Dismiss();
                dialog = null;
                isDialogShow = false;
                passcode = "";
            }
        }

        /// <summary>
        /// Uses the static _context, so ShowPasscodeDialog must have run first. A null field is
        /// ignored.
        /// </summary>
        public static void ShowSoftKeyboard(EditText editText)
        {
            if (editText == null)
            {
                return;
            }
            InputMethodManager inputMethodManager = (InputMethodManager)_context.GetSystemService(Context.InputMethodService);
            inputMethodManager.ShowSoftInput(editText, 0);
        }

        /// <summary>
        /// Hides the keyboard tied to the field's window token; the watcher calls it once the
        /// fourth character arrives.
        /// </summary>
        public static void HideSoftKeyboard(EditText editText)
        {
            if (editText == null)
            {
                return;
            }
            InputMethodManager inputMethodManager = (InputMethodManager)_context.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(editText.WindowToken, HideSoftInputFlags.None);
        }

        private static void SetFocus(EditText editText)
        {
            if (editText == null)
            {
                return;
            }
            // The field is made focusable first because RequestFocus has no effect on a view that
            // cannot take focus.
            editText.Focusable = true;
            editText.FocusableInTouchMode = true;
            editText.RequestFocus();
        }

        public static void SetFocusedPinBackground(EditText editText)
        {
            // Passing a null theme loads the drawable from the stored context's resources with no
            // theme applied.
            SetViewBackground(editText, _context.Resources.GetDrawable(Resource.Drawable.pin_focus_background, null));
        }

        public static void SetDefaultPinBackground(EditText editText)
        {
            SetViewBackground(editText, _context.Resources.GetDrawable(Resource.Drawable.pin_background, null));
        }

        public static void SetViewBackground(View view, Drawable background)
        {
            if (view == null || background == null)
            {
                return;
            }
            // API level 16 and above use the Background property; lower levels fall back to
            // SetBackgroundDrawable.
            if ((int)Build.VERSION.SdkInt >= 16)
            {
                view.Background = background;
            }
            else
            {
                view.SetBackgroundDrawable(background);
            }
        }
    }

    /// <summary>
    /// The dialog's root view. Only the constructor that takes attributes inflates the pin layout,
    /// and ShowPasscodeDialog uses that one with null attributes.
    /// </summary>
    public class DialogLayout : LinearLayout
    {
        public DialogLayout(Context context) : base(context)
        {
        }

        public DialogLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            LayoutInflater layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            layoutInflater.Inflate(Resource.Layout.InputPinDialog, this);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int newHeight = MeasureSpec.GetSize(heightMeasureSpec);
            // For AT_MOST and EXACTLY specs, GetDefaultSize returns the spec size itself, so this
            // check passes and the first box's highlight is refreshed on those measure passes.
            if (GetDefaultSize(SuggestedMinimumHeight, heightMeasureSpec) >= newHeight)
            {
                // An empty hidden field highlights the first box as the next one to fill. This
                // relies on the static fields being assigned before the first measure.
                if (CustomPasscodeAlertDialog.mPinHiddenEditText.Length() == 0)
                {
                    CustomPasscodeAlertDialog.SetFocusedPinBackground(CustomPasscodeAlertDialog.mPinFirstDigitEditText);
                }
                else
                {
                    CustomPasscodeAlertDialog.SetDefaultPinBackground(CustomPasscodeAlertDialog.mPinFirstDigitEditText);
                }
            }
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }

    public class TextWatcher : Java.Lang.Object, ITextWatcher
    {
        public void AfterTextChanged(IEditable s)
        {

        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {

        }

        /// <summary>
        /// Every change resets the passcode and all four backgrounds, then sets them by the new
        /// length. For example, typing "7" then "3" gives length 2: box two shows '3', boxes three
        /// and four are cleared, and box three gets the focused background. Only the box at the new
        /// last position is written and the boxes after it are cleared. Lengths above four match no
        /// branch, which leaves every box unhighlighted and the passcode empty.
        /// </summary>
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            CustomPasscodeAlertDialog.passcode = "";
            CustomPasscodeAlertDialog.SetDefaultPinBackground(CustomPasscodeAlertDialog.mPinFirstDigitEditText);
            CustomPasscodeAlertDialog.SetDefaultPinBackground(CustomPasscodeAlertDialog.mPinSecondDigitEditText);
            CustomPasscodeAlertDialog.SetDefaultPinBackground(CustomPasscodeAlertDialog.mPinThirdDigitEditText);
            CustomPasscodeAlertDialog.SetDefaultPinBackground(CustomPasscodeAlertDialog.mPinForthDigitEditText);

            if (s.Length() == 0)
            {
                CustomPasscodeAlertDialog.SetFocusedPinBackground(CustomPasscodeAlertDialog.mPinFirstDigitEditText);
                CustomPasscodeAlertDialog.mPinFirstDigitEditText.Text = "";
            }
            else if (s.Length() == 1)
            {
                CustomPasscodeAlertDialog.SetFocusedPinBackground(CustomPasscodeAlertDialog.mPinSecondDigitEditText);
                CustomPasscodeAlertDialog.mPinFirstDigitEditText.Text = s.CharAt(0) + "";
                CustomPasscodeAlertDialog.mPinSecondDigitEditText.Text = "";
                CustomPasscodeAlertDialog.mPinThirdDigitEditText.Text = "";
                CustomPasscodeAlertDialog.mPinForthDigitEditText.Text = "";
            }
            else if (s.Length() == 2)
            {
                CustomPasscodeAlertDialog.SetFocusedPinBackground(CustomPasscodeAlertDialog.mPinThirdDigitEditText);
                CustomPasscodeAlertDialog.mPinSecondDigitEditText.Text = s.CharAt(1) + "";
                CustomPasscodeAlertDialog.mPinThirdDigitEditText.Text = "";
                CustomPasscodeAlertDialog.mPinForthDigitEditText.Text = "";
            }
            else if (s.Length() == 3)
            {
                CustomPasscodeAlertDialog.SetFocusedPinBackground(CustomPasscodeAlertDialog.mPinForthDigitEditText);
                CustomPasscodeAlertDialog.mPinThirdDigitEditText.Text = s.CharAt(2) + "";
                CustomPasscodeAlertDialog.mPinForthDigitEditText.Text = "";
            }
            else if (s.Length() == 4)
            {
                CustomPasscodeAlertDialog.mPinForthDigitEditText.Text = s.CharAt(3) + "";
                CustomPasscodeAlertDialog.SetDefaultPinBackground(CustomPasscodeAlertDialog.mPinForthDigitEditText);
                CustomPasscodeAlertDialog.HideSoftKeyboard(CustomPasscodeAlertDialog.mPinForthDigitEditText);
                // Only here, at exactly four characters, does the whole hidden text become the
                // passcode.
                CustomPasscodeAlertDialog.passcode = s.ToString();
            }
        }
    }
}
