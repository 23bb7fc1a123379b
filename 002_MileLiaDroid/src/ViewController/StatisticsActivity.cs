using Android.App;
using Android.Content.PM;
using Android.OS;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Placeholder screen with a toolbar and back button until the screen itself is written.
    /// </summary>
    [Activity(Label = "StatisticsActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class StatisticsActivity : BaseActivity
    {
        /// <summary>
        /// Capability indexes computed by MeasuredCalibrationFragment for this screen.
        /// </summary>
        public static double cpToolReading;
        public static double cpMeasuredReading;
        public static double cpkToolReading;
        public static double cpkMeasuredReading;

        protected override int LayoutResource => Resource.Layout.activity_placeholder;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            ShowBackButton();
        }
    }
}
