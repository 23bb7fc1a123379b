using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MileLia.Droid.ViewController.Fragments;

namespace MileLia.Droid.ViewController
{
    /// <summary>
    /// Process capability of the measured calibration cycles: Cp and Cpk of the tool readings and,
    /// unless the calibration is tool-only, of the measured readings.
    /// </summary>
    [Activity(Label = "StatisticsActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class StatisticsActivity : BaseActivity
    {
        /// <summary>
        /// Capability indexes computed by MeasuredCalibrationFragment for this screen.
        /// </summary>
        public static double cpToolReading;
        public static double cpMeasuredReading;
        public static double cpkToolReading;
        public static double cpkMeasuredReading;

        protected override int LayoutResource => Resource.Layout.StatisticsLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetToolbar();
            SetToolbarTitle(GetString(Resource.String.menu_statistics));
            ShowBackButton();
            FindViewById<TextView>(Resource.Id.tvCycleCount).Text = Intent.GetIntExtra("CycleCount", 0).ToString();
            FindViewById<TextView>(Resource.Id.tvToolcpReading).Text = cpToolReading.ToString("0.00");
            FindViewById<TextView>(Resource.Id.tvToolCpkReading).Text = cpkToolReading.ToString("0.00");
            FindViewById<TextView>(Resource.Id.tvCpMeasured).Text = cpMeasuredReading.ToString("0.00");
            FindViewById<TextView>(Resource.Id.tvToolMeasuredCpk).Text = cpkMeasuredReading.ToString("0.00");
            FindViewById(Resource.Id.llReadings).Visibility = MeasuredCalibrationFragment.isToolOnly ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
