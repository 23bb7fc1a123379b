namespace MileLia.Utilities.Qx
{
	public class CustomConfigEnums
	{
		/// <summary>
		/// Step strategies of a torque + angle configuration: the first step tightens to torque
		/// (0), the next one to angle (1), as in CustomConfigurationData.Strategy.
		/// </summary>
		public enum ToolSettingsStrategy
		{
			AngleTorque = 0,
			TorqueAngle = 1
		}
	}
}
