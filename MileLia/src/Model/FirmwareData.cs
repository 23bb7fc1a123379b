/*
 * Holds two firmware version strings, one for the display.
 */
namespace MileLia.Model
{
    public class FirmwareData
	{
		public FirmwareData()
		{
		}
		public string DisplayFirmwareVersion {
			get;
			     set;
		}
		public string MotarControlFirmwareVersion {
			get;
			set;
		}
	}
}
