/*
 * Holds a whole configuration: display unit, step counts and current step, the current step's
 * strategy, limits and speeds, gang, cycle and reverse settings, alerts, and the per-step
 * CustomConfigurationData entries in ConfigsArray. Speeds appear twice, as floats and as RPM
 * integers. Step_Timeout is an int here, but ConfigurationData keeps it as UInt16 and
 * CustomConfigurationData as double, so values moved between these types need conversion.
 */
namespace MileLia.Model
{
	using System.Collections.Generic;
	using SQLite;
	public class ConfigurationDataUpdate
	{
		public ConfigurationDataUpdate ()
		{
		}

		public int Config_ID {
			get;
			set;
		}

		public int DisplayUnit {
			get;
			set;
		}
		public int Cur_Num_Steps {
			get;
			set;
		}
		public int Cur_Step {
			get;
			set;
		}
		public int ProgrammedSteps {
			get;
			set;
		}
		public int Cur_Tightening_Mode {
			get;
			set;
		}
		public int Step_Id {
			get;
			set;
		}
		public int Control_Flags {
			get;
			set;
		}
		public int Strategy {
            get; set;
		}
        public bool IsPrevailingStrategy { get; set; }
        public int Step_Timeout
        {
            get; set;
        }

        /// <summary>
        /// isPrevailing is static, so every instance shares one value. Unlike the per-instance
        /// IsPrevailingStrategy above, setting it on one configuration changes what all others
        /// read.
        /// </summary>
        public static bool isPrevailing { get; set; }

        public float Threshold {
			get;
			set;
		}

        public float ShiftdownPoint
        {
            get;
            set;
        }

        public int ShiftdownType {
			get;
			set;
		}
		public float Target {
			get;
			set;
		}
		public float Torque_High_Limit {
			get;
			set;
		}
		public float Torque_Low_Limit {
			get;
			set;
		}
		public uint Angle_High_Limit {
			get;
			set;
		}
		public uint AngleLowLimit {
			get;
			set;
		}
        public int MotorSpeed { get; set; }
        public float ShiftDownSpeedInFloat{ get; set; }
        public float FreeSpeedInFloat { get; set; }
        public int ShiftDownSpeedInRPM { get; set; }
        public int FreeSpeedInRPM  { get; set; }
        public int Acceleration { get; set; }
		public int Cur_RattlerMode {
			get;
			set;
		}
		public int Cur_Gang_Count {
			get;
			set;
		}
		public int Total_Gang_Count {
			get;
			set;
		}
		public int ResetTo {
			get;
			set;
		}
		public int CycleDelay {
			get;
			set;
		}
		public int AutoIncrement {
			get;
			set;
		}
		public int DisableReverse {
			get;
			set;
		}
		/// <summary>
		/// ConfigsArray is null until assigned, so it must be set before items are added or
		/// enumerated.
		/// </summary>
		public List<CustomConfigurationData> ConfigsArray {
			get;
			set;
		}
		public int Direction{ get; set; }
		public int AssemblyCompleteFlag{ get; set; }
		public int SocketSelection {
			get;
			set;
		}
		public int GangDecrement {
			get;
			set;
		}
		public int AudibleAlert {
			get;
			set;
		}
		public bool isActive {
			get;
			set;
		}
		public int AssemblyComplete{ get; set; }

    }
}
