/*
 * Holds the start page of each stored data region: firmware, factory settings, calibration,
 * configuration, cycle log, general and wireless settings. Nothing here orders, checks or bounds
 * these pages.
 */
namespace MileLia.Model
{
    public class MemoryMap
    {
        public MemoryMap()
        { }

        public int FirmwareDataStartPage { get; set; }

        public int FactorySettingsStartPage { get; set; }

        public int FactoryCalibrationDataStartPage { get; set; }

        public int UserCalibrationDataStartPage { get; set; }

        public int ConfigurationDataStartPage { get; set; }
            
        public int CycleLogDataStartPage { get; set; }

        public int GeneralSettingsDataStartPage { get; set; }

        public int WirlessSettingsStartPage { get; set; }
    }
}
