/*
 * Supplies default values for tightening strategy steps: the torque-step target, thresholds,
 * limits and speeds; the angle-step target angle with its bounds, limits and acceleration range;
 * and the step timeout bounds. All fields are public, static and writable, so any code may change
 * a default for the whole process.
 */
using MileLia.Utilities;

namespace MileLia.BusinessLogic
{
    public class ToolTighteningStrategyDefaults
    {
        public ToolTighteningStrategyDefaults()
        {
        }
        public static float TARGET_TORQUE_NM = 1;

        public static float TORQUE_THRESHOLD_COUNTING_ANGLE = 0;

        public static float TORQUE_THRESHOLD__SHIFTDOWN = 0;

        public static float ANGLE_HIGH_LIMIT = 32000 ;

        public static float ANGLE_LOW_LIMIT = 0;

        public static float TORQUE_HIGH_LIMIT =  0;

        public static float TORQUE_LOW_LIMIT = 0;

        public static int FREE_SPEED = 0;

        public static int SHIFT_DOWN_SPEED = 0;

        /// <summary>
        /// Shift-down speed of a new step, in percent of its free speed (passed to GetPercentVal).
        /// </summary>
        public static int STEP_SHIFTDOWN_SPEED = 20;

        public static int TORQUE_STEP_ACCELERATION = 90;
        
        public static float ANGLE_STEP_TARGET_ANGLE = 1;

        public static float ANGLE_STEP_MIN_TARGET_ANGLE = 1;

        public static float ANGLE_STEP_MAX_TARGET_ANGLE = 32000;

        public static float ANGLE_STEPMAX_TARGET_ANGLE_HIGH_LIMIT = 35200;

        public static float ANGLE_STEP_TORQUE_THRESHOLD_COUNTING_ANGLE = 0;

        public static float ANGLE_STEP_TORQUE_THRESHOLD__SHIFTDOWN = 0;

        /// <summary>
        /// Static initializers run in textual order, so this reads the target angle already set
        /// above, and only once; later changes to ANGLE_STEP_TARGET_ANGLE do not update this limit
        /// or the low limit below.
        /// </summary>
        public static float ANGLE_STEP_ANGLE_HIGH_LIMIT = Util.GetPercentVal(ANGLE_STEP_TARGET_ANGLE,110);

        public static float ANGLE_STEP_ANGLE_LOW_LIMIT = Util.GetPercentVal(ANGLE_STEP_TARGET_ANGLE,90);

        public static float ANGLE_STEP_TORQUE_HIGH_LIMIT = 0;

        public static float ANGLE_STEP_TORQUE_LOW_LIMIT = 0;

        public static int ANGLE_STEP_FREE_SPEED = 0;

        public static int ANGLE_STEP_SHIFT_DOWN_SPEED = 0;

        public static int ANGLE_STEP_ACCELERATION = 90;

        public static int ANGLE_STEP_MAX_ACCELERATION = 100;

        public static int ANGLE_STEP_MIN_ACCELERATION = 5;

        public static int STEP_TIME_OUT_MINVALUE = 1;

        /// <summary>
        /// The timeout bounds of 1 and 65 enclose the default of 15.
        /// </summary>
        public static int STEP_TIME_OUT_MAXVALUE = 65;

        public static ushort STEP_TIME_OUT_VALUE = 15;
    }
}
