using Android.App;
using Android.Content.PM;
using Android.OS;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Placeholder screen with a toolbar and back button until the screen itself is written.
    /// </summary>
    [Activity(Label = "InterfaceSetupActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class InterfaceSetupActivity : BaseActivity
    {
        protected override int LayoutResource => Resource.Layout.activity_placeholder;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            ShowBackButton();
        }
    }
}
