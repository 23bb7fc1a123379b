/*
 * Holds a cycle's outcome as four strings: overall result, torque result, angle result and motor
 * status.
 */
namespace MileLia.Model
{
    public class CycleLogResult
    {
        public CycleLogResult()
        {
        }
		public string CycleResult
		{
			get;
			set;
		}
		public string TorqueResult
		{
			get;
			set;
		}
		public string AngleResult
		{
			get;
			set;
		}
		public string MotorStatus
		{
			get;
			set;
		}
    }
}
