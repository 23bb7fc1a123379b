/*
 * Holds the settings of one step: id, control flags, strategy, timeout, threshold, shift-down
 * point and type, target, torque and angle limits, speeds and acceleration.
 */
namespace MileLia.Model
{
    using System;
	
	public class ConfigurationData
	{
		public ConfigurationData ()
		{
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
		/// <summary>
		/// Step_Timeout is a 16-bit unsigned value, so it can only hold 0 to 65535, unlike the int
		/// fields around it.
		/// </summary>
		public UInt16 Step_Timeout {
			get;
			set;
		}
		public float Threshold {
			get;
			set;
		}

        public float Shiftdown_pt
        {
            get;
            set;
        }

		public int Shiftdown_type {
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
		/// <summary>
		/// The angle limits are unsigned 32-bit and cannot hold negative values.
		/// </summary>
		public UInt32 Angle_High_Limit {
			get;
			set;
		}
		public UInt32 Angle_Low_Limit {
			get;
			set;
		}
		public int Motor_Speed {
			get;
			set;
		}
        public int Shiftdown_Speed
        {
            get;
            set;
        }
        public int Free_Speed
        {
            get;
            set;
        }
        public float Acceleration
        {
            get;
            set;
        }
    }
}
