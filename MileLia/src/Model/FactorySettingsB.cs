/*
 * Holds the factory-set number of poles as an int.
 */
namespace MileLia.Model
{
	public class FactorySettingsB
	{
		public FactorySettingsB ()
		{
		}
		public int NumberOfPoles {
			get;
			set;
		}
	}
}
