namespace MileLia.Droid.Utilities
{
	/// <summary>
	/// Defaults of an added step, as percentages for Util.GetPercentVal, and the delay before the
	/// maximum-steps dialog.
	/// </summary>
	public static class QxConstants
	{
		public const float MAXIMUM_TORQUE_LIMIT = 120;
		public const float MINIMUM_TORQUE_LIMIT = 80;
		public const float SHIFTDOWN_POINT_DEFAULT_VALUE = 25;
		public const float THRESHOLD_VALUE = 50;
		public const float FREE_RUNNING_PERCENTAGE = 100;
		public const float SHIFTDOWN_SPEED_PERCENTOGE = 20;
		public const int DIALOG_DELAY = 3000;
	}
}
