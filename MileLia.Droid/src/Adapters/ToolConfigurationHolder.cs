/*
 * Holds references to the views of one tool configuration row: layouts and text views for
 * strategy, torque and angle limits and targets, free speed, shift-down speed and point,
 * threshold, acceleration, step time-out and direction, plus a parallel set of fields prefixed
 * RlTa. It has no methods, so callers fill and read the public fields directly. Deriving from
 * Java.Lang.Object lets an instance be stored in a view's Tag.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using MileLia.Droid.Utilities;
using MileLia.Model;
using Android.Graphics;

namespace MileLia.Droid.Adapters
{
    /// <summary>
    /// No access modifier, so only code in the same assembly can create or use this holder.
    /// </summary>
    class ToolConfigurationHolder : Java.Lang.Object
    {
        #region Variables Declaration

        /// <summary>
        /// Public fields are assigned from outside the class. The class itself sets none of them,
        /// so each stays null until a caller looks it up.
        /// </summary>
        public TextView TitleText;
        public TextView StepCountText;
        LinearLayout LLDefaultToolSettings;
        LinearLayout LLToolTorqueAnlge;
        LinearLayout LLToolAdvanceSettings;
        ImageView BGImageView;
        public RelativeLayout RLTaETSMode;
        public RelativeLayout RLTaETSModeTA;
        public LinearLayout StepsLinearLayout;
        public LinearLayout llAdvanceSettings;
        public ImageView CollapseStep1;
        public ScrollView scrollView;
        public RelativeLayout RlStrategy;
        public RelativeLayout RlTaStrategy;
        public RelativeLayout RLTorqueTarget;
        public RelativeLayout RLHighLimit;
        public RelativeLayout RLLowLimit;
        public RelativeLayout rlAngleHighLimit;
        public RelativeLayout RLTargetValue;
        public RelativeLayout RLAngleLowLimit;
        public RelativeLayout RLTorqueAdvanced;
        public RelativeLayout RLFreeSpeed;
        public RelativeLayout RLShiftDownSpeed;
        public RelativeLayout RLShiftDownPoint;
        public RelativeLayout RLTorqueThreshold;
        public RelativeLayout RLAccleration;
        public RelativeLayout RLStepTimeOut;
        public RelativeLayout RlTaTorqueAdvanced;
        public RelativeLayout RlTaTorqueHighLimt;
        public RelativeLayout RlTaAngleAdvanced;
        public RelativeLayout RlTaAnglehighLimit;
        public RelativeLayout RlTaAngleLowLimit;
        public RelativeLayout RlTaFreeSpeed;
        public RelativeLayout RlTaTorqueFreeSpeed;
        public RelativeLayout RlTaTargetTorqueVal;
        public RelativeLayout RlTaAngleLowLimt;
        public RelativeLayout RlTaAngleHighLimt;
        public RelativeLayout RlTaTargetAngleVal;
        public RelativeLayout RlTaTorqueHighLimit;
        public TextView TxtStrategySelected;
        public TextView TxtTarget;
        public TextView TxtHighLimit;
        public TextView TxtLowLimit;
        public TextView TxtAHighLimit;
        public TextView TxtALowLimit;
        public TextView TxtTorqueAdvanced;
        public TextView TxtThreshold;
        public TextView TxtTargetTorqueVal;
        public TextView TxtTargetTorqueValUnit;
        public TextView TxtTorqueHighLimitSelected;
        public TextView TxtTorqueLowLimitSelected;
        public TextView TxtAngleHighLimitSelected;
        public TextView TxtAngleLowLimitSelected;
        public TextView TxtFreeSpeedVal;
        public TextView TxtShiftDownSpeed;
        public TextView TxtShiftDownSpeedVal;
        public TextView TxtShiftDownPointVal;
        public TextView TxtTorqueThresholdVal;
        public TextView TxtAcclerationVal;
        public TextView TxtStepTimeOutVal;
        public TextView TxtTaTargetAngleVal;
        public ImageView ImgTarget;
        public ImageView ImgTorqueAdvancedHide;
        /// <summary>
        /// Static, so one EORModel is shared by every holder instance rather than kept per row.
        /// Setting it through any holder changes it for all of them.
        /// </summary>
        public static EORModel eorData;
        public ImageView ImgStep1Hide;
        /// <summary>
        /// Index of the row this holder was last used for.
        /// </summary>
        public int position;
        #endregion


        #region Direction
        /// <summary>
        /// Layout and value text for the direction setting, grouped apart from the step fields
        /// above.
        /// </summary>
        public RelativeLayout RlDirection;
        public TextView TxtDirectionVal;
        #endregion
    }
}
