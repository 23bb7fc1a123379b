/*
 * Holds one step's settings, filled in parts by SetStepByStepDetail and SetGeneralCycleDetail;
 * both methods write ConfigId, so whichever runs last decides it.
 */
namespace MileLia.Droid.Communication
{
    /// <summary>
    /// One step's settings, loaded by SetLastPage before ToolConfigurationPayload_SetTool packs
    /// them.
    /// </summary>
    public class ToolHelper
    {
        public int ConfigId { get; set; }
        public int ProgrammedSteps { get; set; }
        public int Strategy { get; set; }
        public float Target { get; set; }
        public uint LowerLimit { get; set; }
        public byte Trigger { get; set; }
        /// <summary>
        /// Neither method sets Direction, so it stays 0 unless assigned directly.
        /// </summary>
        public int Direction { get; set; }

        public void SetStepByStepDetail(int configId, int programmedSteps, int strategy, float target, uint lowerLimit)
        {
            ConfigId = configId;
            ProgrammedSteps = programmedSteps;
            Strategy = strategy;
            Target = target;
            LowerLimit = lowerLimit;
        }

        public void SetGeneralCycleDetail(int configId, int trigger)
        {
            ConfigId = configId;
            // The cast keeps only the low 8 bits, so 300 is stored as 44.
            Trigger = (byte)trigger;
        }
    }
}
