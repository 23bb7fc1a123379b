/*
 * Holds the factory model number and the tool and transducer serial numbers as strings.
 */
namespace MileLia.Model
{
	public class FactorySettingsA
	{
		public FactorySettingsA ()
		{
		}
		public string FactorySetModelNumber {
			get;
			set;
		}
		public string ToolSerialNumber {
			get;
			set;
		}
		public string TransducerSerialNumber {
			get;
			set;
		}
	}
}
