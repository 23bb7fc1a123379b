/*
 * Holds the settings of one step as kept in ConfigurationDataUpdate.ConfigsArray. It repeats the
 * configuration-level and step fields and adds direction, audible alert bits, a lower limit and
 * trigger settings. Step_Timeout is a double here, unlike the int and UInt16 forms in the related
 * types.
 */
namespace MileLia.Model
{
    using System;
	
	public class CustomConfigurationData
	{
		public CustomConfigurationData ()
		{
		}
		 /// <summary>
		 /// isPrevailingTorque is static, so all entries share one value rather than each step
		 /// storing its own.
		 /// </summary>
		 public static bool isPrevailingTorque { get; set; }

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
			get;
			set;
		}
		public double Step_Timeout {
			get;
			set;
		}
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

		public int Direction {
			get;
			set;
		}
		/// <summary>
		/// The angle limits and LowerLimit are unsigned 32-bit, so they cannot go negative.
		/// </summary>
		public UInt32 Angle_High_Limit {
			get;
			set;
		}
		public UInt32 AngleLowLimit {
			get;
			set;
		}
        public int MotorSpeed { get; set; }
        public float ShiftDownSpeedInFloat { get; set; }
        public float FreeSpeedInFloat { get; set; }
        public int ShiftDownSpeedInRPM { get; set; }
        public int FreeSpeedInRPM { get; set; }
        public int Acceleration { get; set; }
        /// <summary>
        /// Alert bits as in ConfigurationDataUpdate.AudibleAlert: 16 gang complete, 4 failed cycle.
        /// </summary>
        public int AudibleAlert { get; set; }
        public UInt32 LowerLimit { get; set; }
        public int Trigger { get; set; }
        public int TriggerMode { get; set; }
    }
}
