/*
 * Holds one tool reading together with the high and low torque values and an availability flag for
 * the reading.
 */
namespace MileLia.Model
{
    public class ToolCalibrationModel
    {
        public ToolCalibrationModel()
        {
        }

        public double ToolReading { get; set; }

        public float ETA { get; set; }

        /// <summary>
        /// Starts as false, so a fresh instance reports no reading until this is set.
        /// </summary>
        public bool IsReadingAvailable { get; set; }

        public float HighTorqueValue { get; set; }

        public float LowTorqueValue { get; set; }
    }
}
