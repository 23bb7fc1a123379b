using System;

namespace MileLia.Model
{
    /// <summary>
    /// Settings of one tool configuration; the Cur_ values describe the steps, gang counting and
    /// limits that apply to it.
    /// </summary>
    public class GeneralConfiguration
    {
        public GeneralConfiguration()
        { }

        /// <summary>
        /// Identifies which configuration these values belong to.
        /// </summary>
        public int Config_ID { get; set; }

        public int DisplayUnit { get; set; }

        /// <summary>
        /// Cur_Step is meant to stay within 1..Cur_Num_Steps, but nothing here enforces that.
        /// </summary>
        public int Cur_Num_Steps { get; set; } // Current Number of Steps

        public int Cur_Step { get; set; } // Current step selection should be less than or equal to Num_Steps

        public int Cur_Total_Gang { get; set; } // Current total gang count

        public int Cur_Gang_Count { get; set; } // Gang Count of the current step = 0 (off), = 1 (on)

        public int Cur_Next_Config { get; set; } // processed automatically at the end of a cycle

        public int Cur_Tightening_Mode { get; set; } // Same settings for all step

        public int Cur_CP_Enabled { get; set; } // Same settings for all the step

        public float Cur_CP_LowLim { get; set; } // Same settings for all steps

        public float Cur_CP_HighLim { get; set; } // Same settings for all steps

        public int Cur_Cycle_Delay { get; set; } // Applies to a configuration. Also selects speed of motor during initial reverse

        public int Cur_Asbly_Complete_Flag { get; set; }

        public int Cur_Reset_Config_ID { get; set; }

        public int Cur_IO_Interlock_Value { get; set; }

        public int Cur_Assy_Complete { get; set; }

        /// <summary>
        /// Kept separate from Cur_Num_Steps, so the two counts can differ.
        /// </summary>
        public int ProgrammedSteps { get; set; }

        public int Cur_RattlerMode { get; set; }

        /// <summary>
        /// Unsigned 32-bit value, so it can hold numbers above int.MaxValue.
        /// </summary>
        public UInt32 Curve_Transfer_Settings { get; set; }

        public int Cur_Gang_Count_Error_Flag { get; set; }

        public bool Tare_Compensation { get; set; }

        public int ReverseForwardSpeed { get; set; }
    }
}
