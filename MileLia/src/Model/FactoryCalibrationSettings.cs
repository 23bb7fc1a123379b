/*
 * Holds factory calibration values. The TR value and the angle scale constant each come with the
 * time they were set, and KtSensitivityFactor has no timestamp of its own.
 */
namespace MileLia.Model
{
    using System;
	
	
	public class FactoryCalibrationSettings
	{
		public FactoryCalibrationSettings ()
		{
		}

		public DateTime TRCalibTimeStamp {
			get;
			set;
		}
		public float TRValue {
			get;
			set;
		}
		public DateTime ASCCalibTimeStamp {
			get;
			set;
		}
		public float AngleScaleConstant {
			get;
			set;
		}
		public float KtSensitivityFactor {
			get;
			set;
		}
	}
}
