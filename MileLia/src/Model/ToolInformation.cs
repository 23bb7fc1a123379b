/*
 * Collects one tool's identity, software versions, calibration values and timestamps, motor
 * limits, feature flags, wireless settings and timeouts in one object. Several values also appear
 * in other models: the versions and max torque in ToolCurrentStatusPage, and the pan id, channel
 * and power in ToolTransientData. This object holds its own copies of them.
 */
using System;

namespace MileLia.Model
{
    public class ToolInformation
    {

        public ToolInformation()
        { }

        public string ToolModelNumber { get; set; }
        public string ToolSerialNumber { get; set; }
        public string ToolDisplaySWVersion { get; set; }
        public string ToolMotorSWVersion { get; set; }
        /// <summary>
        /// DateTime defaults to DateTime.MinValue, so an unset timestamp reads as that value rather
        /// than null.
        /// </summary>
        public DateTime ToolTRCalibrationTimeStamp { get; set; }
        public DateTime ToolASCCalibratiomTimeStamp { get; set; }
        public UInt32 ToolMaxMotorSpeed { get; set; }
        public float ToolMaxTorque { get; set; }
        public int NumberOfPoles { get; set; }
        public float AngleScaleConstant { get; set; }
        public float UserAngleScaleConstant { get; set; }
        public int ActiveToolConfiguration { get; set; }
        public float TrValue { get; set; }
        public float FactoryTrValue { get; set; }
        public int ETSQXFeatures { get; set; }
        public bool ETSQXEnabled { get; set; }
        public UInt32 LifeTimeCycleCount { get; set; }
        /// <summary>
        /// The byte-array members here, including PanId and the timeouts, stay null until assigned.
        /// Their length is set by whoever fills them.
        /// </summary>
        public byte[] PulseCount { get; set; }
        public bool HeadLightStatus { get; set; }
        public bool KeypadEnabledStatus { get; set; }
        public bool InterlockStatus { get; set; }
        public bool WirelessRetryStatus { get; set; }
        public bool SmartSocketStatus { get; set; }
        public byte[] PanId { get; set; }
        public int RFChannel { get; set; }
        public int TXPower { get; set; }
        public bool WirelessMode { get; set; }
        public bool EORBuffering { get; set; }
        public bool EORRetry { get; set; }
        public bool InvertLED { get; set; }
        public bool SimplifiedToolDisplay { get; set; }
        public string MACAddress { get; set; }
        public int LocationId { get; set; }
        public int ConfigurationMode { get; set; }
        public byte[] HeadLightTimeout { get; set; }
        public byte[] SleepTimeout { get; set; }
        public byte[] BufferCount { get; set; }
        public int TriggerMode { get; set; }
        public int AudibleAlert { get; set; }
        public bool Direction { get; set; }
    }
}
