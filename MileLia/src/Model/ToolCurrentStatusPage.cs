/*
 * Holds a tool's status page: location and cycle-log references, software versions, limits,
 * counters, configuration and fault data. Some members are typed numbers or chars. Others are kept
 * as raw byte arrays, whose length and layout come from whoever fills them.
 */
using System;

namespace MileLia.Model
{
    public class ToolCurrentStatusPage
    {
        public ToolCurrentStatusPage()
        { }

        public UInt32 ToolLocation { get; set; }
        public UInt32 CycleLogRef { get; set; }
        public int CycleLogRollOver { get; set; }
        public string DisplaySoftwareVersion { get; set; }
        public string MotorSoftwareVersion { get; set; }
        public string RfSoftwareVersion { get; set; }
        public float ToolMaxTorque { get; set; }
        public UInt32 MaxMotorSpeed { get; set; }
        public UInt32 LifeTimeCycleCount { get; set; }
        /// <summary>
        /// A char, not a bool, so the flag keeps whatever character value it is given rather than
        /// true or false.
        /// </summary>
        public char Wireless_Present_Flag { get; set; }
        public int ToolType { get; set; }
        public UInt32 CycleLogTXRef { get; set; }
        /// <summary>
        /// The byte-array members start as null. Anything reading them has to expect null until
        /// they are filled.
        /// </summary>
        public byte[] CurrentFaultPage { get; set; }
        public byte[] CurrentFaultRef { get; set; }
        public byte[] ToolLockedFlag { get; set; }
        public byte[] RamPageOffset { get; set; }
        public byte[] RamPageWriteCount { get; set; }
        public UInt32 CycleCount { get; set; }
        public int ActiveConfig { get; set; }
        public byte[] ToolEnabledFlag { get; set; }
        public byte[] ValidConfigMap { get; set; }
        public char LastCycleState { get; set; }
        public byte[] DebugCounter1 { get; set; }
        public byte[] DebugCounter2 { get; set; }
        public byte[] DebugCounter3 { get; set; }
        public byte[] DebugCounter4 { get; set; }
        public int QXFeatures { get; set; }
    }
}
