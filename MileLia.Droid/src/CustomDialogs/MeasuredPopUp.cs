/*
 * Shows a modal popup that displays a tool value to two decimals next to an input field, and
 * reports Yes or No to a listener. Each call builds a new Dialog and overwrites the static fields.
 * The isDialogShow flag, not a null check, guards dismissal. The context stored by
 * ShowMeasuredPopUp is what the keyboard helpers use, so they need that call to have run first.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;

namespace MileLia.Droid.CustomDialogs
{
    public class MeasuredPopUp
    {
        /// <summary>
        /// The field and text view are public and static, so other code, the listener included, can
        /// reach the views of the popup shown last.
        /// </summary>
        public static EditText mPinFirstDigitEditText;
        public static TextView txtFirst;
        static Dialog dialog;
        static bool isDialogShow;
        public static Context _context;

        public static void ShowMeasuredPopUp(Context context, IAlertDialogListener listener, double ToolValue, AlertDialogIdentifiers enums)
        {
            dialog = new Dialog(context);
            _context = context;

            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(global::Android.Graphics.Color.Transparent));

            dialog.SetContentView(Resource.Layout.AlertMeasuredPopUp);
            dialog.SetCancelable(false); // This will prevent the dialog box to be cancelled on pressing Back key 
            dialog.SetCanceledOnTouchOutside(false); // This will prevent the dialog box to be cancelled on touching outside it

            mPinFirstDigitEditText = dialog.FindViewById<EditText>(Resource.Id.txtNumber);
            txtFirst = dialog.FindViewById<TextView>(Resource.Id.txtFirst);

            // The "0.00" format rounds to two decimals, so 3.14159 shows as 3.14 and 2 shows as
            // 2.00.
            txtFirst.Text = ToolValue.ToString("0.00");

            Button btnNo = dialog.FindViewById<Button>(Resource.Id.btnNo);
            Button btnYes = dialog.FindViewById<Button>(Resource.Id.btnYes);

            // This runs after _context is set above, which ShowSoftKeyboard needs in order to get
            // the input method service.
            ShowSoftKeyboard(mPinFirstDigitEditText);

            btnNo.Click += (sender, e) =>
            {
                // The listener runs before dismissal, while the popup and its field are still
                // showing.
                listener.OnCancel();
                DismissDialog();
            };

            btnYes.Click += (sender, e) =>
            {
                listener.OnOk(enums);
                DismissDialog();
            };


            isDialogShow = true;
            dialog.Show();
        }

        public static void DismissDialog()
        {
            // The flag makes a second call do nothing, so Dismiss is never called on the field
            // after it has been nulled.
            if(isDialogShow)
            {
                dialog.Dismiss();
                dialog = null;
                isDialogShow = false;
            }
           
        }

        public static void SetViewBackground(global::Android.Views.View view, Drawable background)
        {
            if (view != null && background != null)
            {
                // The Background property setter needs Jelly Bean or later, so older versions use
                // SetBackgroundDrawable.
                if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBean)
                {
                    view.SetBackgroundDrawable(background);
                }
                else
                {
                    view.Background = background;
                }
            }
        }


        public static void ShowSoftKeyboard(EditText editText)
        {
            if (editText == null)
            {
                return;
            }
            // _context must already be set by ShowMeasuredPopUp. A flag value of 0 asks for no
            // special show mode.
            InputMethodManager inputMethodManager = (InputMethodManager)_context.GetSystemService(Context.InputMethodService);
            
            inputMethodManager.ShowSoftInput(editText, 0);
        }

        public static void HideSoftKeyboard(EditText editText)
        {
            if (editText == null)
            {
                return;
            }
            InputMethodManager inputMethodManager = (InputMethodManager)_context.GetSystemService(Context.InputMethodService);
            // The field's window token is used, so the field must be attached to a window for the
            // keyboard to be hidden.
            inputMethodManager.HideSoftInputFromWindow(editText.WindowToken, 0);
        }

        static void SetFocus(EditText editText)
        {
            if (editText == null)
            {
                return;
            }
            // Both focusable flags are set before RequestFocus, because a view that cannot take
            // focus ignores the request.
            editText.Focusable = true;
            editText.FocusableInTouchMode = true;
            editText.RequestFocus();
        }
    }
}
