namespace MileLia.Droid.Communication
{
    /// <summary>
    /// Boolean parameter values as XML writes them.
    /// </summary>
    public static class XmlConstants
    {
        public const string FALSE = "false";
    }
}

namespace MileLia.Droid.BusinessLogic
{
    /// <summary>
    /// Strategy byte of a step page.
    /// </summary>
    public enum StepStrategy { TORQUE, ANGLE }
}

namespace Com.Ir.Tool.Comm.Message.Payload.Enumeration
{
    /// <summary>
    /// Strategy byte of a step page.
    /// </summary>
    public enum ToolTighteningStrategy { Torque, Angle }

    /// <summary>
    /// Step direction as the step writers set it: 1 tightens.
    /// </summary>
    public enum ToolTightenDirection { Tighten = 1 }
}
