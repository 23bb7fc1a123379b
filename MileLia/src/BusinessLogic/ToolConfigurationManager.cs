/*
 * Writes tool configuration values into fixed byte offsets of payload arrays that the caller
 * supplies. It handles four blocks: general settings, step one, the torque-angle step after it,
 * and a reverse step. Every public method changes the array in place and returns that same array,
 * so the caller can ignore the return value or chain on it. Speeds go through
 * Util.ActualToolSpeed, which takes the float form of a speed when the tool's maximum torque is at
 * least 200 and the RPM form otherwise. Step one is built in layers: base values, then the one
 * selected parameter, then strategy overrides, so the last write to an offset wins.
 */
using MileLia.Model;
using MileLia.Utilities;
using System;

namespace MileLia.BusinessLogic
{
    /// <summary>
    /// Holds no fields or shared state; each method depends only on its arguments and on what is
    /// already in the payload.
    /// </summary>
    public static class ToolConfigurationManager
    {
        /// <summary>
        /// Fills the general-settings block. The payload must reach at least byte 63, or Array.Copy
        /// throws ArgumentException. The defaults are written only when no steps are programmed
        /// yet; with a positive count those bytes keep what the payload already held.
        /// UserSelectedStrategy must be non-null, because Equals is called on it.
        /// </summary>
        public static byte[] PackToolConfigurationGeneralSettings(byte[] payload, string UserSelectedStrategy, int StepsProgrammedInConfig)
        {
            // Starts as the programmed count and is replaced only on the zero-steps path, where
            // the strategy decides it.
            int stepCount = StepsProgrammedInConfig;

            // This is the fresh-configuration path: every feature byte and value is reset to a
            // known default before the step count is chosen.
            if (StepsProgrammedInConfig == 0)
            {
                int TwoStepsOfftTone = 0x01;
                Array.Copy(new byte[] { Convert.ToByte(TwoStepsOfftTone) }, 0, payload, 3, 1);

                int QualityConfirmation = 0x00;
                Array.Copy(new byte[] { Convert.ToByte(QualityConfirmation) }, 0, payload, 4, 1);

                int RotationAlert = 0x00;
                Array.Copy(new byte[] { Convert.ToByte(RotationAlert) }, 0, payload, 5, 1);

                int Step1Off = 0x00;
                Array.Copy(new byte[] { Convert.ToByte(Step1Off) }, 0, payload, 6, 1);

                int ShutOffWithoutSeat = 0x00;
                Array.Copy(new byte[] { Convert.ToByte(ShutOffWithoutSeat) }, 0, payload, 8, 1);

                // Bytes 9–12 and 13–16 each take a 4-byte float zero, and bytes 17–20 take a
                // 4-byte int zero; all three come out as four zero bytes.
                Array.Copy(BitConverter.GetBytes(0.0f), 0, payload, 9, 4);

                Array.Copy(BitConverter.GetBytes(0.0f), 0, payload, 13, 4);

                Array.Copy(BitConverter.GetBytes(0), 0, payload, 17, 4);

                int LEDWorkLightEnable = 0x00;
                Array.Copy(new byte[] { Convert.ToByte(LEDWorkLightEnable) }, 0, payload, 21, 1);

                int LEDWorkLightColor = 0x00;
                Array.Copy(new byte[] { Convert.ToByte(LEDWorkLightColor) }, 0, payload, 22, 1);

                int LEDWorkLightMode = 0x00;
                Array.Copy(new byte[] { Convert.ToByte(LEDWorkLightMode) }, 0, payload, 23, 1);

                int ReducedWorkLightMode = 0x00;
                // Offset 63 is the highest byte this method touches, so it sets the minimum
                // payload length here.
                Array.Copy(new byte[] { Convert.ToByte(ReducedWorkLightMode) }, 0, payload, 63, 1);

                int RequestAngle100ms = 0x00;
                Array.Copy(new byte[] { Convert.ToByte(RequestAngle100ms) }, 0, payload, 32, 1);

                // Torque or angle alone means one step, and torque-angle means two. Example: zero
                // steps with KEY_TORQUEANGLE writes 0x02 to byte 2. Any other strategy leaves
                // stepCount at 0.
                if (UserSelectedStrategy.Equals(Constants.KEY_TORQUE) || UserSelectedStrategy.Equals(Constants.KEY_ANGLE))
                {
                    stepCount = 1;
                }
                else if (UserSelectedStrategy.Equals(Constants.KEY_TORQUEANGLE))
                {
                    stepCount = 2;
                }
            }
            else if (StepsProgrammedInConfig > 0)
            {
                // This branch assigns the value stepCount already holds, so for any count
                // above 0 byte 2 is always the count passed in. A negative count is also passed
                // through, and Convert.ToByte then throws OverflowException.
                if (UserSelectedStrategy.Equals(Constants.KEY_TORQUE) || UserSelectedStrategy.Equals(Constants.KEY_ANGLE))
                {
                    stepCount = StepsProgrammedInConfig;
                }
            }

            // Runs on every path, so byte 2 is always rewritten. A count above 255 makes
            // Convert.ToByte throw OverflowException.
            Array.Copy(new byte[] { Convert.ToByte(stepCount) }, 0, payload, 2, 1);

            // Byte 7 holds the tightening mode from Util.TighteningMode, cast to int.
            // Convert.ToByte throws if that value is outside 0–255.
            int tighteningMode = (int)Util.TighteningMode(UserSelectedStrategy);
            Array.Copy(new byte[] { Convert.ToByte(tighteningMode) }, 0, payload, 7, 1);
            return payload;
        }

        /// <summary>
        /// Builds step one in layers. CreateStepOnePack first writes all base fields from
        /// ConfigData. Then byte 3 is set from the strategy, then only the field named by
        /// SelectedParameter is rewritten. Last, the strategy sub-pack may replace the shift-down
        /// point, acceleration, limits and shift-down speed, so its values win over the earlier
        /// writes. The payload needs at least 45 bytes, ending with acceleration at bytes 41–44.
        /// </summary>
        public static byte[] PackToolConfigurationStepOne(byte[] payload, string SelectedUserMode, string UserSelectedStrategy, string SelectedParameter, int StepsProgrammedInConfig, ConfigurationDataUpdate ConfigData, int NumberOfPoles, float AngleScaleConstant, uint ToolMaxMotorSpeed, float ToolMaxTorque)
        {
            // All base fields are skipped when ConfigData is null, and the payload keeps its
            // earlier contents.
            if (ConfigData != null)
            {
                payload = CreateStepOnePack(payload, StepsProgrammedInConfig, ConfigData, NumberOfPoles, AngleScaleConstant, ToolMaxMotorSpeed, ToolMaxTorque);
            }

            // This replaces any byte 3 that CreateStepOnePack wrote. Angle gives 1; torque and
            // every other strategy give 0.
            if (ConfigData != null)
            {
                if (UserSelectedStrategy.Equals(Constants.KEY_TORQUE))
                {
                    Array.Copy(new byte[] { Convert.ToByte(0) }, 0, payload, 3, 1);
                }
                else if (UserSelectedStrategy.Equals(Constants.KEY_ANGLE))
                {
                    Array.Copy(new byte[] { Convert.ToByte(1) }, 0, payload, 3, 1);
                }
                else
                {
                    Array.Copy(new byte[] { Convert.ToByte(0) }, 0, payload, 3, 1);
                }
            }

            #region Selected Parameters
            // SelectedParameter is compared as exact, case-sensitive text, and only the first
            // match runs. A name that matches nothing changes no bytes here.
            if (SelectedParameter.Equals("Torque Target"))
            {
                if (ConfigData != null)
                {
                    Array.Copy(BitConverter.GetBytes(ConfigData.Target), 0, payload, 15, 4); //step 1 target

                    Array.Copy(BitConverter.GetBytes(ConfigData.Torque_High_Limit), 0, payload, 19, 4);

                    Array.Copy(BitConverter.GetBytes(ConfigData.Torque_Low_Limit), 0, payload, 23, 4);

                    Array.Copy(BitConverter.GetBytes(ConfigData.ShiftdownPoint), 0, payload, 10, 4);
                }
            }
            else if (SelectedParameter.Equals("Torque High Limit"))
            {
                if (ConfigData != null)
                {
                    Array.Copy(BitConverter.GetBytes(ConfigData.Torque_High_Limit), 0, payload, 19, 4);
                }
            }
            else if (SelectedParameter.Equals("Torque Low Limit"))
            {
                if (ConfigData != null)
                {
                    Array.Copy(BitConverter.GetBytes(ConfigData.Torque_Low_Limit), 0, payload, 23, 4);
                }
            }
            else if (SelectedParameter.Equals("Acceleration"))
            {
                if (ConfigData != null)
                {
                    Array.Copy(BitConverter.GetBytes(Util.ActualValue(ConfigData.Acceleration)), 0, payload, 41, 4);
                }
            }
            else if (SelectedParameter.Equals("Free Speed"))
            {
                if (ConfigData != null)
                {
                    // At 200 or more the float speed is passed in; otherwise the RPM value is cast
                    // to UInt32 and then to float first. The result is truncated to int and packed
                    // into bytes 39–40.
                    if (ToolMaxTorque >= 200)
                    {
                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 39, 2); // free speed
                    }
                    else
                    {
                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 39, 2);
                    }
                    // In industrial mode, choosing free speed also rewrites the shift-down speed
                    // at bytes 37–38 from the config's shift-down value. The strategy sub-pack
                    // below may then replace it again.
                    if (SelectedUserMode.Equals(Constants.KEY_INDUSTRIAL))
                    {
                        if (ToolMaxTorque >= 200)
                        {
                            Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.ShiftDownSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 37, 2);
                        }
                        else
                        {
                            Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.ShiftDownSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 37, 2);
                        }
                    }
                }
            }
            else if (SelectedParameter.Equals("Shift Down Speed"))
            {
                if (ConfigData != null)
                {
                    if (ToolMaxTorque >= 200)
                    {
                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.ShiftDownSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 37, 2);
                    }
                    else
                    {
                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.ShiftDownSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 37, 2);
                    }
                }
            }
            else if (SelectedParameter.Equals("Shift Down Point"))
            {
                if (ConfigData != null)
                {
                    Array.Copy(BitConverter.GetBytes(ConfigData.ShiftdownPoint), 0, payload, 10, 4);
                }
            }
            else if (SelectedParameter.Equals("Angle Target"))
            {
                if (ConfigData != null)
                {
                    Array.Copy(BitConverter.GetBytes(ConfigData.Target), 0, payload, 15, 4); //step 1 target

                    Array.Copy(BitConverter.GetBytes(ConfigData.Angle_High_Limit), 0, payload, 27, 4);

                    Array.Copy(BitConverter.GetBytes(ConfigData.AngleLowLimit), 0, payload, 31, 4);

                }
            }
            else if (SelectedParameter.Equals("Angle High Limit"))
            {
                if (ConfigData != null)
                {
                    Array.Copy(BitConverter.GetBytes(ConfigData.Angle_High_Limit), 0, payload, 27, 4);
                }
            }
            else if (SelectedParameter.Equals("Angle Low Limit"))
            {
                if (ConfigData != null)
                {
                    Array.Copy(BitConverter.GetBytes(ConfigData.AngleLowLimit), 0, payload, 31, 4);
                }
            }
            else if (SelectedParameter.Equals("Torque Threshold for Counting Angle"))
            {
                if (ConfigData != null)
                {
                    Array.Copy(BitConverter.GetBytes(ConfigData.Threshold), 0, payload, 6, 4);
                }
            }
            else if (SelectedParameter.Equals("Step TimeOut"))
            {
                if (ConfigData != null)
                {
                    // The timeout is scaled and packed the same way as in CreateStepOnePack, so
                    // values under 1000 are taken as seconds and scaled to ms.
                    Array.Copy(Util.ConvertIntToBytes(ConfigData.Step_Timeout < 1000 ? ConfigData.Step_Timeout * 1000 : ConfigData.Step_Timeout), 0, payload, 4, 2);
                }
            }
            #endregion

            #region SubPacksForStrategies

            // This runs after the parameter writes, so for the matching strategy and mode these
            // overrides are the final values. Unlike the blocks above, the sub-packs read
            // ConfigData with no null check.
            if (UserSelectedStrategy.Equals(Constants.KEY_TORQUE))
            {
                payload = CreateStepOneSubPackForTorqueStrategy(payload, SelectedUserMode, ConfigData, NumberOfPoles, AngleScaleConstant, ToolMaxMotorSpeed, ToolMaxTorque);
            }
            else if (UserSelectedStrategy.Equals(Constants.KEY_ANGLE))
            {
                payload = CreateStepOneSubPackForAngleStrategy(payload, SelectedUserMode, ConfigData, NumberOfPoles, AngleScaleConstant, ToolMaxMotorSpeed, ToolMaxTorque);
            }
            else if (UserSelectedStrategy.Equals(Constants.KEY_TORQUEANGLE))
            {
                payload = CreateStepOneSubPackForTorqueAngleStrategy(payload, SelectedUserMode, ConfigData, NumberOfPoles, AngleScaleConstant, ToolMaxMotorSpeed, ToolMaxTorque);
            }
            #endregion

            return payload;
        }

        /// <summary>
        /// Changes bytes only in industrial mode, because the outer check leaves out assembly and
        /// the inner check then asks for industrial. It sets torque low limit to 0, shift-down
        /// point from the torque high limit, acceleration to 0.9f, and the shift-down speed from
        /// the free speed.
        /// </summary>
        private static byte[] CreateStepOneSubPackForAngleStrategy(byte[] payload, string SelectedUserMode, ConfigurationDataUpdate ConfigData, int NumberOfPoles, float AngleScaleConstant, uint ToolMaxMotorSpeed, float ToolMaxTorque)
        {
            if (!SelectedUserMode.Equals(Constants.KEY_ASSEMBLY))
            {
                if (SelectedUserMode.Equals(Constants.KEY_INDUSTRIAL))
                {
                    Array.Copy(new byte[4], 0, payload, 23, 4); //set torque low limit to 0

                    // GetPercentVal's result is rounded to 2 decimals and then stored as a 4-byte
                    // float at offset 10.
                    Array.Copy(BitConverter.GetBytes((float)Math.Round(Util.GetPercentVal(ConfigData.Torque_High_Limit, 50), 2)), 0, payload, 10, 4); //shift dn point = 50% torque high limit

                    Array.Copy(BitConverter.GetBytes(0.9f), 0, payload, 41, 4); // set acceleration = 90%

                    if (ToolMaxTorque >= 200)
                    {
                        float percentage = Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles);

                        // Limits the computed speed to the tool's maximum before truncating.
                        // Example: if ActualToolSpeed returns 5000.7 and ToolMaxMotorSpeed is
                        // 4000, then 4000 is packed; a result of 3500.7 is packed as 3500.
                        if (percentage > ToolMaxMotorSpeed)
                        {
                            percentage = ToolMaxMotorSpeed;
                        }

                        Array.Copy(Util.ConvertIntToBytes((int)(percentage)), 0, payload, 37, 2); //shf dn = free speed
                    }
                    else
                    {
                        float percentage = Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles);

                        if (percentage > ToolMaxMotorSpeed)
                        {
                            percentage = ToolMaxMotorSpeed;
                        }

                        Array.Copy(Util.ConvertIntToBytes((int)(percentage)), 0, payload, 37, 2); //shf dn = free speed
                    }
                }
            }

            return payload;
        }

        /// <summary>
        /// In industrial mode, opens the angle window by writing an int 32000 as the high limit and
        /// zero as the low limit. It also zeroes the torque low limit, derives both the shift-down
        /// point and the torque threshold from the target, sets acceleration to 0.9f, and writes
        /// the clamped free speed into the shift-down speed bytes.
        /// </summary>
        private static byte[] CreateStepOneSubPackForTorqueAngleStrategy(byte[] payload, string SelectedUserMode, ConfigurationDataUpdate ConfigData, int NumberOfPoles, float AngleScaleConstant, uint ToolMaxMotorSpeed, float ToolMaxTorque)
        {
            if (SelectedUserMode.Equals(Constants.KEY_INDUSTRIAL))
            {
                // BitConverter.GetBytes(32000) is given an int literal, so these four bytes hold
                // an int, not a float.
                byte[] angleHighLimit = BitConverter.GetBytes(32000);
                byte[] angleLowLimit = new byte[4];

                Array.Copy(angleHighLimit, 0, payload, 27, 4);

                Array.Copy(angleLowLimit, 0, payload, 31, 4);

                Array.Copy(new byte[4], 0, payload, 23, 4); //set torque low limit to 0

                // The same rounded value derived from the target is written both here and at the
                // threshold offset 6–9.
                Array.Copy(BitConverter.GetBytes((float)Math.Round(Util.GetPercentVal(ConfigData.Target, 100), 2)), 0, payload, 10, 4); //shift dn point = target

                Array.Copy(BitConverter.GetBytes((float)Math.Round(Util.GetPercentVal(ConfigData.Target, 100), 2)), 0, payload, 6, 4); //torque thrshld

                Array.Copy(BitConverter.GetBytes(0.9f), 0, payload, 41, 4); // set acceleration = 90%

                if (ToolMaxTorque >= 200)
                {
                    float percentage = Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles);

                    if (percentage > ToolMaxMotorSpeed)
                    {
                        percentage = ToolMaxMotorSpeed;
                    }

                    Array.Copy(Util.ConvertIntToBytes((int)(percentage)), 0, payload, 37, 2); //shf dn = free speed
                }
                else
                {
                    float percentage = Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles);

                    if (percentage > ToolMaxMotorSpeed)
                    {
                        percentage = ToolMaxMotorSpeed;
                    }

                    Array.Copy(Util.ConvertIntToBytes((int)(percentage)), 0, payload, 37, 2); //shf dn = free speed
                }
            }

            return payload;
        }

        /// <summary>
        /// In industrial mode, replaces the shift-down point with a value derived from the target
        /// and sets acceleration to 0.9f. It also puts the free speed, clamped to
        /// ToolMaxMotorSpeed, into the shift-down speed bytes 37–38. Other modes return the payload
        /// unchanged.
        /// </summary>
        private static byte[] CreateStepOneSubPackForTorqueStrategy(byte[] payload, string SelectedUserMode, ConfigurationDataUpdate ConfigData, int NumberOfPoles, float AngleScaleConstant, uint ToolMaxMotorSpeed, float ToolMaxTorque)
        {
            if (SelectedUserMode.Equals(Constants.KEY_INDUSTRIAL))
            {
                Array.Copy(BitConverter.GetBytes((float)Math.Round(Util.GetPercentVal(ConfigData.Target, 100), 2)), 0, payload, 10, 4); //shift dn point = target

                Array.Copy(BitConverter.GetBytes(0.9f), 0, payload, 41, 4); // set acceleration = 90%

                if (ToolMaxTorque >= 200)
                {
                    float percentage = Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles);

                    if (percentage > ToolMaxMotorSpeed)
                    {
                        percentage = ToolMaxMotorSpeed;
                    }

                    Array.Copy(Util.ConvertIntToBytes((int)(percentage)), 0, payload, 37, 2); //shf dn = free speed
                }
                else
                {
                    float percentage = Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles);

                    if (percentage > ToolMaxMotorSpeed)
                    {
                        percentage = ToolMaxMotorSpeed;
                    }

                    Array.Copy(Util.ConvertIntToBytes((int)(percentage)), 0, payload, 37, 2); //shf dn = free speed
                }
            }

            return payload;
        }

        /// <summary>
        /// Writes every base step-one field from ConfigData. When no steps are programmed yet, it
        /// first writes the header defaults: step id 1 at byte 0, flags 0x03 at byte 1, 0 at byte
        /// 3, and a 15000 timeout. The flag bits in byte 1 are then changed one at a time, so they
        /// depend on what byte 1 held when this method started.
        /// </summary>
        private static byte[] CreateStepOnePack(byte[] payload, int StepsProgrammedInConfig, ConfigurationDataUpdate ConfigData, int NumberOfPoles, float AngleScaleConstant, uint ToolMaxMotorSpeed, float ToolMaxTorque)
        {
            int Step1Timeout;
            // With steps already programmed, bytes 0, 1 and 3 keep their earlier values, and the
            // bit operations below act on that existing byte 1.
            if (StepsProgrammedInConfig == 0)
            {
                //step 0 & 1 packing
                int Step = 0x01;
                Array.Copy(new byte[] { Convert.ToByte(Step) }, 0, payload, 0, 1);

                int MotorDirection = 0x03;
                Array.Copy(new byte[] { Convert.ToByte(MotorDirection) }, 0, payload, 1, 1);

                int AudibleAlert = 0x00;
                Array.Copy(new byte[] { Convert.ToByte(AudibleAlert) }, 0, payload, 3, 1);

                // This default is always overwritten by the configured timeout a few lines below.
                // It matters only if those later writes are changed.
                Array.Copy(Util.ConvertIntToBytes(15000), 0, payload, 4, 2); // step 1 = 15s

                Array.Copy(BitConverter.GetBytes((float)0.0), 0, payload, 6, 4); //set step 1 Torque Threshold =0

                Array.Copy(BitConverter.GetBytes(0), 0, payload, 10, 4); //set step 1 Shift Dn point =0

                int gangDecrement = 0x00;
                Array.Copy(new byte[] { Convert.ToByte(gangDecrement) }, 0, payload, 13, 1);
            }

            // Values under 1000 are taken as seconds and values of 1000 or more as milliseconds.
            // Example: 15 becomes 15000, while 2000 stays 2000. The packed field holds 2 bytes, so
            // it is not checked against the 2-byte range.
            if (ConfigData.Step_Timeout < 1000)
            {
                Step1Timeout = ConfigData.Step_Timeout * 1000;
            }
            else
            {
                Step1Timeout = ConfigData.Step_Timeout;
            }

            // Only 2 bytes of ConvertIntToBytes' output are copied, into bytes 4–5.
            Array.Copy(Util.ConvertIntToBytes(Step1Timeout), 0, payload, 4, 2); //set step1timeout

            Array.Copy(BitConverter.GetBytes(ConfigData.Target), 0, payload, 15, 4); //step 1 target

            Array.Copy(BitConverter.GetBytes(ConfigData.Torque_High_Limit), 0, payload, 19, 4);

            Array.Copy(BitConverter.GetBytes(ConfigData.Torque_Low_Limit), 0, payload, 23, 4);

            Array.Copy(BitConverter.GetBytes(ConfigData.Angle_High_Limit), 0, payload, 27, 4);

            Array.Copy(BitConverter.GetBytes(ConfigData.AngleLowLimit), 0, payload, 31, 4);

            Array.Copy(BitConverter.GetBytes(ConfigData.ShiftdownPoint), 0, payload, 10, 4); //step 1 Shift dn point

            Array.Copy(BitConverter.GetBytes(ConfigData.Threshold), 0, payload, 6, 4);

            // The free speed goes to 39–40 and the shift-down speed to 37–38, both truncated to
            // int after conversion. Neither is clamped to ToolMaxMotorSpeed here, unlike in the
            // strategy sub-packs.
            if (ToolMaxTorque >= 200)
            {
                float shutOffSpeed = Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles);

                float shiftDnSpeed = Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.ShiftDownSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles);

                Array.Copy(Util.ConvertIntToBytes((int)(shutOffSpeed)), 0, payload, 39, 2); // free speed

                Array.Copy(Util.ConvertIntToBytes((int)(shiftDnSpeed)), 0, payload, 37, 2); //shf dn
            }
            else
            {
                float shutOffSpeed = Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles);

                float shiftDnSpeed = Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.ShiftDownSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles);

                Array.Copy(Util.ConvertIntToBytes((int)(shutOffSpeed)), 0, payload, 39, 2);

                Array.Copy(Util.ConvertIntToBytes((int)(shiftDnSpeed)), 0, payload, 37, 2); //shf dn
            }

            // Acceleration is taken from Util.ActualValue and always written here. In industrial
            // mode a strategy sub-pack may later replace it with 0.9f.
            Array.Copy(BitConverter.GetBytes(Util.ActualValue(ConfigData.Acceleration)), 0, payload, 41, 4); // acceleration



            // Bit 0 of byte 1 holds the direction: it is cleared for 0 and set for 1. Any other
            // value leaves the bit as it was. Example: 0x03 with direction 0 becomes 0x02.
            if (ConfigData.Direction == 0)
            {
                Array.Copy(BitConverter.GetBytes(payload[1] & ~(1)), 0, payload, 1, 2);
            }
            else if (ConfigData.Direction == 1)
            {
                Array.Copy(BitConverter.GetBytes(payload[1] | 1), 0, payload, 1, 2);
            }

            // Bits 0x04 and 0x10 of byte 1 are treated as exclusive: alert 4 sets 0x04 and clears
            // 0x10, alert 16 does the reverse, and any other value clears both. Example: 0x03 with
            // alert 16 gives 0x13.
            if (ConfigData.AudibleAlert == 4)
            {
                Array.Copy(BitConverter.GetBytes(payload[1] | 0x04), 0, payload, 1, 2);

                Array.Copy(BitConverter.GetBytes(payload[1] & ~(0x010)), 0, payload, 1, 2);
            }
            else if (ConfigData.AudibleAlert == 16)
            {
                Array.Copy(BitConverter.GetBytes(payload[1] | 0x010), 0, payload, 1, 2);

                Array.Copy(BitConverter.GetBytes(payload[1] & ~(0x04)), 0, payload, 1, 2);
            }
            else
            {
                Array.Copy(BitConverter.GetBytes(payload[1] & ~(0x010)), 0, payload, 1, 2);

                Array.Copy(BitConverter.GetBytes(payload[1] & ~(0x04)), 0, payload, 1, 2);
            }

            // Bit 0x20 is set only when GangDecrement is exactly 32 and is cleared for any other
            // value. Example: 0x13 becomes 0x33.
            if (ConfigData.GangDecrement == 32)
            {
                Array.Copy(BitConverter.GetBytes(payload[1] | 0x20), 0, payload, 1, 2);
            }
            else
            {
                Array.Copy(BitConverter.GetBytes(payload[1] & ~(0x20)), 0, payload, 1, 2);
            }
            return payload;
        }

        /// <summary>
        /// Changes bytes only for the torque-angle strategy, filling the step after step one from
        /// the first entry of ConfigsArray. It writes byte 3 as 1 and all limits, speeds and
        /// acceleration. Then it rewrites the selected parameter, and last it forces acceleration
        /// to 0.9f. Any other strategy returns the payload unchanged.
        /// </summary>
        public static byte[] PackToolConfigurationOtherSteps(byte[] payload, string UserSelectedStrategy, string SelectedParameter, ConfigurationDataUpdate ConfigData, int NumberOfPoles, float AngleScaleConstant, uint ToolMaxMotorSpeed, uint ToolMaxtTorque)
        {
            if (UserSelectedStrategy.Equals(Constants.KEY_TORQUEANGLE))
            {
                if (ConfigData != null)
                {
                    Array.Copy(new byte[] { Convert.ToByte(0x01) }, 0, payload, 3, 1); //motor direction
                }

                // If ConfigsArray is null or empty, none of the step values are written. Only byte
                // 3 and the final acceleration change.
                if (ConfigData != null && ConfigData.ConfigsArray != null && ConfigData.ConfigsArray.Count > 0)
                {
                    Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].Target), 0, payload, 15, 4); //step 2 target

                    Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].Torque_High_Limit), 0, payload, 19, 4);

                    Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].Torque_Low_Limit), 0, payload, 23, 4);

                    Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].Angle_High_Limit), 0, payload, 27, 4);

                    Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].AngleLowLimit), 0, payload, 31, 4);

                    Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].ShiftdownPoint), 0, payload, 10, 4); //step 2 Shift dn point

                    Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].Threshold), 0, payload, 6, 4);

                    // The parameter is declared uint here but compared with the same 200 threshold
                    // as the float torque in the other methods. The shift-down speed passes
                    // AngleScaleConstant rounded to 2 decimals, and the free speed rounds it to 4.
                    if (ToolMaxtTorque >= 200)
                    {
                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.ConfigsArray[0].FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 39, 2); // free speed

                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.ConfigsArray[0].ShiftDownSpeedInFloat, Math.Round(AngleScaleConstant, 2), NumberOfPoles)), 0, payload, 37, 2); //shf dn
                    }
                    else
                    {
                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.ConfigsArray[0].FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 39, 2); // free speed

                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.ConfigsArray[0].ShiftDownSpeedInRPM, Math.Round(AngleScaleConstant, 2), NumberOfPoles)), 0, payload, 37, 2); //shf dn
                    }
                    Array.Copy(BitConverter.GetBytes(Util.ActualValue(ConfigData.ConfigsArray[0].Acceleration)), 0, payload, 41, 4); //set acceleration
                }

                #region Selected Parameters
                // The "Free Speed" case writes both the free speed and the shift-down speed.
                // Parameter names that are not listed change nothing beyond the block above.
                if (SelectedParameter.Equals("Angle Target"))
                {
                    if (ConfigData.ConfigsArray != null && ConfigData.ConfigsArray.Count > 0)
                    {
                        Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].Target), 0, payload, 15, 4); //step 2 target

                        Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].Angle_High_Limit), 0, payload, 27, 4);

                        Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].AngleLowLimit), 0, payload, 31, 4);
                    }
                }
                else if (SelectedParameter.Equals("Angle High Limit"))
                {
                    if (ConfigData.ConfigsArray != null && ConfigData.ConfigsArray.Count > 0)
                    {
                        Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].Angle_High_Limit), 0, payload, 27, 4);
                    }
                }
                else if (SelectedParameter.Equals("Angle Low Limit"))
                {
                    if (ConfigData.ConfigsArray != null && ConfigData.ConfigsArray.Count > 0)
                    {
                        Array.Copy(BitConverter.GetBytes(ConfigData.ConfigsArray[0].AngleLowLimit), 0, payload, 31, 4);
                    }
                }
                else if (SelectedParameter.Equals("Free Speed"))
                {
                    if (ConfigData.ConfigsArray != null && ConfigData.ConfigsArray.Count > 0)
                    {
                        if (ToolMaxtTorque >= 200)
                        {
                            Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.ConfigsArray[0].FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 39, 2); // free speed

                            Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.ConfigsArray[0].ShiftDownSpeedInFloat, Math.Round(AngleScaleConstant, 2), NumberOfPoles)), 0, payload, 37, 2); //shf dn
                        }
                        else
                        {
                            Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.ConfigsArray[0].FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 39, 2); // free speed

                            Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.ConfigsArray[0].ShiftDownSpeedInRPM, Math.Round(AngleScaleConstant, 2), NumberOfPoles)), 0, payload, 37, 2); //shf dn
                        }
                    }
                }
                #endregion

                // This runs last in the branch, so byte 41–44 always ends as 0.9f for this
                // strategy, whatever acceleration was written above.
                Array.Copy(BitConverter.GetBytes(0.9f), 0, payload, 41, 4); //set acceleration = 90%
            }

            return payload;
        }

        /// <summary>
        /// Writes the reverse step with step id 0x09 and 0x01 at byte 3. When reverse is enabled,
        /// it sets a wide target and angle window, the configured torque high limit, zero low
        /// limits, a 60000 timeout and a direction bit. When reverse is disabled, the target and
        /// limits are zeroed. In both cases the free speed fills both speed fields.
        /// </summary>
        public static byte[] PackToolConfigurationReverseStep(byte[] payload, string UserSelectedStrategy, string SelectedParameter, int StepsProgrammedInConfig, uint ToolMaxMotorSpeed, ConfigurationDataUpdate ConfigData, int NumberOfPoles, float AngleScaleConstant, float ToolMaxTorque)
        {
            // DisableReverse is read from ConfigData before any null check, so ConfigData must be
            // non-null when calling this method.
            if (ConfigData.DisableReverse == 0)
            {
                int StepReverse = 0x09;
                Array.Copy(new byte[] { Convert.ToByte(StepReverse) }, 0, payload, 0, 1);

                int MotorDirectionReverse = 0x01;
                Array.Copy(new byte[] { Convert.ToByte(MotorDirectionReverse) }, 0, payload, 3, 1);

                #region Target
                // The target is a float 32000.0, while the angle high limit below is written as an
                // int 35200.
                Array.Copy(BitConverter.GetBytes(32000.0f), 0, payload, 15, 4); // set target = 32000
                #endregion

                if (ConfigData != null)
                {
                    if (ToolMaxTorque >= 200)
                    {
                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 39, 2); // set freespeed

                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 37, 2); // set shift dn speed = freespeed
                    }
                    else
                    {
                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 39, 2); // set freespeed

                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 37, 2); // set shift dn speed = freespeed
                    }
                }

                #region Angle
                // An int 35200 goes into bytes 27–30, and bytes 31–34 are zeroed as the low angle.
                Array.Copy(BitConverter.GetBytes(35200), 0, payload, 27, 4);

                Array.Copy(new byte[4], 0, payload, 31, 4); // set min angle = 0 degree
                #endregion

                #region Torque  
                Array.Copy(BitConverter.GetBytes(ConfigData.Torque_High_Limit), 0, payload, 19, 4);

                Array.Copy(new byte[4], 0, payload, 23, 4); // set min target = 0Nm
                #endregion

                // The reverse step always uses 60000 as its 2-byte timeout and does not read the
                // configured step timeout.
                Array.Copy(Util.ConvertIntToBytes(60000), 0, payload, 4, 2); // set step1timeout

                // Byte 1 is reset to 0 when it holds 0xFF or 0xFE, so the direction bit is then
                // applied to a clean byte. Any other value keeps its other flag bits.
                if (payload[1] == 0xFF || payload[1] == 0xFE)
                {
                    payload[1] = 0x00;
                }

                // When ConfigsArray is non-null, the direction comes from its last entry. If the
                // list is empty, the direction bit is not changed and ConfigData.Direction is not
                // consulted. Only a null list falls back to ConfigData.Direction.
                if (ConfigData.ConfigsArray != null)
                {
                    if (ConfigData.ConfigsArray.Count > 0)
                    {
                        // Direction 0 clears bit 0 and direction 1 sets it. Any other value leaves
                        // byte 1 as it was.
                        if (ConfigData.ConfigsArray[ConfigData.ConfigsArray.Count - 1].Direction == 0)
                        {
                            Array.Copy(BitConverter.GetBytes(payload[1] & ~(1)), 0, payload, 1, 2);
                        }
                        else if (ConfigData.ConfigsArray[ConfigData.ConfigsArray.Count - 1].Direction == 1)
                        {
                            Array.Copy(BitConverter.GetBytes(payload[1] | 1), 0, payload, 1, 2);
                        }
                    }
                }
                else if (ConfigData.Direction == 0)
                {
                    Array.Copy(BitConverter.GetBytes(payload[1] & ~(1)), 0, payload, 1, 2);
                }
                else if (ConfigData.Direction == 1)
                {
                    Array.Copy(BitConverter.GetBytes(payload[1] | 1), 0, payload, 1, 2);
                }
            }
            else
            {
                int StepReverse = 0x09;
                Array.Copy(new byte[] { Convert.ToByte(StepReverse) }, 0, payload, 0, 1);

                int MotorDirectionReverse = 0x01;
                Array.Copy(new byte[] { Convert.ToByte(MotorDirectionReverse) }, 0, payload, 3, 1);

                // Writes an int zero, which is the same four zero bytes as a float 0.
                Array.Copy(BitConverter.GetBytes(0), 0, payload, 15, 4);

                if (ConfigData != null)
                {
                    if (ToolMaxTorque >= 200)
                    {
                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 39, 2); // set freespeed

                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, ConfigData.FreeSpeedInFloat, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 37, 2); // set shift dn speed = freespeed
                    }
                    else
                    {
                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 39, 2); // set freespeed

                        Array.Copy(Util.ConvertIntToBytes((int)Util.ActualToolSpeed(ToolMaxMotorSpeed, (float)(UInt32)ConfigData.FreeSpeedInRPM, Math.Round(AngleScaleConstant, 4), NumberOfPoles)), 0, payload, 37, 2); // set shift dn speed = freespeed
                    }
                }

                #region Angle
                // With reverse disabled, the angle high limit and torque high limit are zeroed
                // along with the low limits. Bytes 1 and 4–5 are not touched on this path.
                Array.Copy(BitConverter.GetBytes(0), 0, payload, 27, 4);

                Array.Copy(new byte[4], 0, payload, 31, 4); // set min angle = 0 degree
                #endregion

                #region Torque  
                Array.Copy(BitConverter.GetBytes(0), 0, payload, 19, 4);

                Array.Copy(new byte[4], 0, payload, 23, 4); // set min target = 0Nm
                #endregion
            }

            return payload;
        }
    }
}
