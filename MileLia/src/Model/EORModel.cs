/*
 * A SQLite table row holds one end-of-run record. It stores the fault code, gang counts, target,
 * torque and angle limits, cycle status, peak torque and angle, strategy, timestamp, step and
 * configuration ids, and cycle counters. It also has one int column per fault condition, such as
 * stall, high current, temperature, transducer and timeout failures.
 */
namespace MileLia.Model
{
    using System;
	using SQLite;
	public class EORModel
	{

		/// <summary>
		/// SQLite fills RecordId on insert through AutoIncrement, giving each stored row its own
		/// key.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int RecordId {
			get;
			set;
		}

		public int CL_Fault_Code {
			get;
			set;
		}

		public int CL_Gang_Count {
			get;
			set;
		}

		public int CL_Total_GangCount {
			get;
			set;
		}

		public float EOR_Target {
			get;
			set;
		}

		public float EOR_Torque_High_Lim {
			get;
			set;
		}

		public int EOR_cycle_status {
			get;
			set;
		}

		/// <summary>
		/// EOR_Peak_Angle is a signed int while the angle limits are UInt32, so comparing them
		/// promotes both to long.
		/// </summary>
		public int EOR_Peak_Angle {
			get;
			set;
		}

		public int EOR_Strategy {
			get;
			set;
		}

		public float EOR_Peak_Torque {
			get;
			set;
		}

		public float EOR_Torque_Low_Lim {
			get;
			set;
		}

		public UInt32 EOR_Angle_High_Lim {
			get;
			set;
		}

		public UInt32 EOR_Angle_Low_Lim {
			get;
			set;
		}

		/// <summary>
		/// EOR_Time_Stamp is an int, while CycleLogData.EORTimeStamp is a DateTime, so converting
		/// between the two needs a known time base.
		/// </summary>
		public int EOR_Time_Stamp {
			get;
			set;
		}

		public int EOR_Step_ID {
			get;
			set;
		}

		public int EOR_Config_ID {
			get;
			set;
		}

		public UInt32 CycleCount {
			get;
			set;
		}

		public UInt32 LifeTimeCycleCount {
			get;
			set;
		}

		public int Battery {
			get;
			set;
		}

		public int InvalidHallState {
			get;
			set;
		}

		public int I2T {
			get;
			set;
		}

		public int MotorStall {
			get;
			set;
		}

		public int HighCurrentFailure {
			get;
			set;
		}

		public int HigTemperatureFailure {
			get;
			set;
		}

		public int CurrentOffsetFailure {
			get;
			set;
		}

		public int ShuntCalibrationFailure {
			get;
			set;
		}

		public int TorqueOffsetFailure {
			get;
			set;
		}

		public int TransducerFailure {
			get;
			set;
		}

		public int StepTimeout {
			get;
			set;
		}

		public int ConfigurationDownloadTimeout {
			get;
			set;
		}

		public int HighTorque {
			get;
			set;
		}

		public int HighAngle {
			get;
			set;
		}

		public int CurrentPlausibilityHigh {
			get;
			set;
		}

		public int LowTorque {
			get;
			set;
		}

		public int LowAngle {
			get;
			set;
		}

		public int CurrentPlausibilityLowFailure {
			get;
			set;
		}

		public int EarlyTriggerRelease {
			get;
			set;
		}

		public int watchdog {
			get;
			set;
		}

		public int BrakeTimeout {
			get;
			set;
		}

		public int FailuretoSendEOR {
			get;
			set;
		}

		public int StateMachineReset {
			get;
			set;
		}

		public int InvalidConfiguration {
			get;
			set;
		}

		public int StepIncomplete {
			get;
			set;
		}

		public int TareCompensationFault {
			get;
			set;
		}

		public int Spare {
			get;
			set;
		}

		public int BatteryFault {
			get;
			set;
		}

        public int LowBusVoltage
        {
            get;
            set;
        }

        public int CriticalLowBatteryFault
        {
            get;
            set;
        }

		public int ToolShuttingDown {
			get;
			set;
		}

		public int Wakeup {
			get;
			set;
		}
	}
}
