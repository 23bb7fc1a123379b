/*
 * Holds tool details as plain strings. Values that are numbers or flags elsewhere, such as max
 * torque and the enabled state, are kept here as text.
 */
namespace MileLia.Model
{
    public class ToolMetaData
    {
        public ToolMetaData()
        { }

        public string RfSoftwareVersion { get; set; }
        public string ToolMaxTorque { get; set; }
        public string ToolMacID { get; set; }
        public string ToolModelNumber { get; set; }
        public string CompleteToolModelNumber { get; set; }
        public string ETSQxFeatures { get; set; }
        public string IsETSEnabled { get; set; }
        public string DisplaySoftwareVersion { get; set; }
        public string ActiveConfiguration { get; set; }
    }
}
