namespace MileLia.Droid.Utilities
{
	/// <summary>
	/// Stored strategy selection (Utility.UpdateSelectedStrategy): index 2 is the third strategy
	/// option, Torque + Angle in industrial mode and Prevailing Torque in assembly mode.
	/// </summary>
	public enum Strategy
	{
		Torque = 0,
		Angle = 1,
		TorqueAngle = 2,
		PrevailingTorque = 2
	}

	/// <summary>
	/// Step strategy as the tool stores it (step page byte 3).
	/// </summary>
	public enum Strategies
	{
		Torque = 0,
		Angle = 1
	}

	/// <summary>
	/// EORModel.EOR_Strategy (bit 0 of the end-of-run byte 55).
	/// </summary>
	public enum StrategyType
	{
		TORQUE = 0,
		ANGLE = 1
	}

	public enum TighteningType
	{
		TorqueStep = 0,
		AngleStep = 1
	}

	/// <summary>
	/// Entries of HomeToolSettingsFragment's strategy lists (the Strategy values put there).
	/// </summary>
	public enum ConfigType
	{
		Torque_Angle = Strategy.TorqueAngle,
		PrevailingTorque = Strategy.PrevailingTorque
	}

	/// <summary>
	/// Radio index of the direction selection (Utility.UpdateSelectedDirection): 0 clockwise.
	/// </summary>
	public enum DirectionOfRotation
	{
		CLOCK_WISE = 0
	}

	/// <summary>
	/// Step direction as the tool stores it (CustomConfigurationData.Direction): 1 clockwise.
	/// </summary>
	public enum ToolRotationDirection
	{
		Clockwise = 1
	}

	/// <summary>
	/// Step direction as the tool stores it: 1 clockwise.
	/// </summary>
	public enum Direction
	{
		STEP_DIRECTION_CW = 1
	}

	/// <summary>
	/// Number of programmed steps (ConfigurationDataUpdate.Cur_Num_Steps).
	/// </summary>
	public enum ConfigSteps
	{
		OneStepConfigured = 1,
		TwoStepConfigured = 2
	}

	/// <summary>
	/// Rattler (ETS) mode of the general settings page, byte 32.
	/// </summary>
	public enum RattlerModeType
	{
		DisableAll = 0
	}

	/// <summary>
	/// ToolInformation.ETSQXFeatures: 1 when the tool has the ETS feature.
	/// </summary>
	public enum QXFeaturesType
	{
		IS_QXAPP_FT = 1
	}

	/// <summary>
	/// Request code of the storage permission request (BaseActivity.CheckReadWritePermissions).
	/// </summary>
	public enum AppPermissionsEnum
	{
		ReadWrite_Access = 0
	}

	/// <summary>
	/// Result messages compared with the text a screen receives, so they are strings.
	/// </summary>
	public static class CommandResultCode
	{
		public const string CALCEOVOLT = "CALCEOVOLT";
		public const string VOLTAGE_OUT_OF_RANGE = "VOLTAGE_OUT_OF_RANGE";
	}
}
