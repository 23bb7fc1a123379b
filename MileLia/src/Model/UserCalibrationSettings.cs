/*
 * Holds user calibration results: a TR value and angle scale constant, each with its own
 * timestamp, plus a sensitivity factor.
 */
using System;

namespace MileLia.Model
{
    public class UserCalibrationSettings
    {
        public UserCalibrationSettings()
        {
        }
        
        public DateTime TRCalibTimeStamp { get; set; }

        public float TRValue { get; set; }

        public DateTime ASCCalibTimeStamp { get; set; }

        public float AngleScaleConstant { get; set; }
        public float KtSensitivityFactor { get; set; }
    }
}
