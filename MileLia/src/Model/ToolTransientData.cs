/*
 * Holds a tool's local MAC address and wireless settings: enabled flag, pan id, channel and power.
 */
namespace MileLia.Model
{
    public class ToolTransientData
    {
        public ToolTransientData() {}

        public string ToolLocalMacAddress { get; set; }
        public bool WirelessEnabledFlag { get; set; }
        public byte[] PanId { get; set; }
        public int RFChannel { get; set; }
        public int TXPower { get; set; }
    }
}
