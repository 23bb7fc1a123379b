 /*
  * Holds one cycle's log entry: location id, lifetime and cycle counters, status, gang counts,
  * display unit, configuration and step ids, final torque and angle with their limits, motor
  * current and raw status, strategy, timestamp, barcode index and fault code.
  */
 namespace MileLia.Model
{
    using System;
	
	public class CycleLogData
    {
		public CycleLogData()
		{
		}
		public UInt32 LocationID {
			get;
			set;
		}
		public UInt32 LifetimeCycleCount {
			get;
			set;
		}

		/// <summary>
		/// The counters are unsigned 32-bit, so unchecked arithmetic past 4294967295 wraps to zero.
		/// </summary>
		public UInt32 CycleCount {
			get;
			set;
		}
		
		public int CycleStatus {
			get;
			set;
		}
		public int CurrentGangCount {
			get;
			set;
		}
		public int TotalGang {
			get;
			set;
		}
		public int TorqueDisplayUnit {
			get;
			set;
		}
		public int JointType {
			get;
			set;
		}
		public int ConfigurationNumber {
			get;
			set;
		}
		public UInt16 LastExecutedConfigurationStep {
			get;
			set;
		}
		public UInt32 RawMotorStatus {
			get;
			set;
		}
		public float FinalTorque {
			get;
			set;
		}
		public UInt32 FinalAngle {
			get;
			set;
		}
    public float MotorCurrent {
			get;
			set;
		}
		public float Target {
			get;
			set;
		}
		public float TorqueHighLimit {
			get;
			set;
		}
		public float TorqueLowLimit {
			get;
			set;
		}
		public UInt32 AngleHighLimit {
			get;
			set;
		}
		public UInt32 AngleLowLimit {
			get;
			set;
		}
		public int TighteningMode {
			get;
			set;
		}
		/// <summary>
		/// EOR_Strategy is text here but an int in EORModel, so moving the value between them needs
		/// a mapping.
		/// </summary>
		public string EOR_Strategy {
			get;
			set;
		}
		public DateTime EORTimeStamp {
			get;
			set;
		}
		public int BarCodeIndex {
			get;
			set;
		}
		public int ConfigID {
			get;
			set;
		}
		public int StepID {
			get;
			set;
		}
		public int FaultCode {
			get;
			set;
		}

    }
}
