using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views.InputMethods;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Placeholder screen with a toolbar and back button until the screen itself is written.
    /// </summary>
    [Activity(Label = "ToolCalibrationActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ToolCalibrationActivity : BaseActivity
    {
        /// <summary>
        /// Set by ManualCalibrationFragment when a value field is touched.
        /// </summary>
        public static bool isTextPreexists;

        protected override int LayoutResource => Resource.Layout.activity_placeholder;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            ShowBackButton();
        }

        public void OpenKeyboard()
        {
            var imm = (InputMethodManager)GetSystemService(InputMethodService);
            imm.ShowSoftInput(Window.DecorView.RootView, ShowFlags.Implicit);
        }

        public void HideKeyBoard()
        {
            var imm = (InputMethodManager)GetSystemService(InputMethodService);
            imm.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
        }
    }
}
