/*
 * Packs tool configuration pages with ToolConfigurationManager and reads them back with QxUtility,
 * covering the general header, the first step, a second step and the reverse step. Each test
 * passes in a 64-byte page, so a byte that should stay untouched is seeded first. Config builds
 * the shared step settings, and the constants describe the tool, so speeds given in rpm come back
 * multiplied by 60 and are clamped to MaxSpeed.
 */
using MileLia.BusinessLogic;
using MileLia.Model;
using MileLia.Utilities;
using static MileLia.BusinessLogic.Constants;
using TCM = MileLia.BusinessLogic.ToolConfigurationManager;

namespace MileLia.Tests
{
    // Pages packed by ToolConfigurationManager and read back by QxUtility.
    // Tool: 4 poles, ASC 0.5, max motor speed 30000, max torque 20 Nm -> output 500 rpm, so motor speed = rpm * 60.
    public class ConfigurationPackingTests
    {
        const int Poles = 4; const float Asc = 0.5f; const uint MaxSpeed = 30000; const float MaxTorque = 20f;

        /// <summary>
        /// Each call builds new step settings, and Direction is the only input it takes. Callers
        /// then change fields such as AudibleAlert or Step_Timeout before packing.
        /// </summary>
        static ConfigurationDataUpdate Config(int direction = 1) => new()
        {
            Target = 10.5f, Torque_High_Limit = 12f, Torque_Low_Limit = 8f, Threshold = 5f, ShiftdownPoint = 2.5f,
            Angle_High_Limit = 720, AngleLowLimit = 30, Step_Timeout = 15, FreeSpeedInRPM = 400, ShiftDownSpeedInRPM = 100,
            Acceleration = 80, Direction = direction,
        };

        [Theory]
        [InlineData("Torque", 0, 1, 1, 1)]
        [InlineData("Angle", 0, 1, 0, 1)]
        [InlineData("Torque + Angle", 0, 2, 1, 1)]
        [InlineData("Angle", 3, 3, 0, 7)] // existing config keeps its step count and leaves the defaults alone
        public void HeaderCarriesStepCountAndMode(string strategy, int steps, int numSteps, int mode, int curStep)
        {
            // The page is filled with 7 so the last row can show a field the packer leaves alone:
            // with 3 steps, Cur_Step reads back 7. With 0 steps, each strategy gets its default
            // count (Torque 1, Angle 1, Torque + Angle 2) and Cur_Step becomes 1.
            byte[] page = Enumerable.Repeat((byte)7, 64).ToArray();
            var header = QxUtility.GetGeneralConfigDetails(TCM.PackToolConfigurationGeneralSettings(page, strategy, steps));
            Assert.Equal(numSteps, header.Cur_Num_Steps);
            Assert.Equal(mode, header.Cur_Tightening_Mode);
            Assert.Equal(curStep, header.Cur_Step);
        }

        // An edited step timeout ("Step TimeOut") is given in seconds and packed in ms, as the whole step is.
        [Theory]
        [InlineData("Torque", 1, 4, 32, 0, 0x27, "Step TimeOut")]
        [InlineData("Angle", 0, 16, 0, 1, 0x12, "")]
        public void StepOneRoundTrips(string strategy, int direction, int alert, int gang, int strategyByte, int flags, string parameter)
        {
            var cfg = Config(direction); cfg.AudibleAlert = alert; cfg.GangDecrement = gang;
            // Both rows put in Step_Timeout 15 and read back 15000, so the conversion to ms
            // happens with or without the "Step TimeOut" parameter. The strategy byte reads back 0
            // for Torque and 1 for Angle.
            var step = QxUtility.GetConfigData(TCM.PackToolConfigurationStepOne(new byte[64], KEY_ASSEMBLY, strategy, parameter, 0, cfg, Poles, Asc, MaxSpeed, MaxTorque));
            Assert.Equal(1, step.Step_Id);
            Assert.Equal(strategyByte, step.Strategy);
            Assert.Equal(flags, step.Control_Flags);
            Assert.Equal(15000, step.Step_Timeout);
            Assert.Equal((10.5f, 12f, 8f), (step.Target, step.Torque_High_Limit, step.Torque_Low_Limit));
            Assert.Equal((720u, 30u), (step.Angle_High_Limit, step.Angle_Low_Limit));
            Assert.Equal((5f, 2.5f), (step.Threshold, step.Shiftdown_pt));
            // Speeds are rpm times 60: 400 gives 24000 and 100 gives 6000. Acceleration 80 reads
            // back as 0.8.
            Assert.Equal((24000, 6000), (step.Free_Speed, step.Shiftdown_Speed));
            Assert.Equal(0.8f, step.Acceleration);
        }

        [Fact]
        public void IndustrialTorqueShiftsDownAtTargetWithClampedFreeSpeed()
        {
            var cfg = Config(); cfg.FreeSpeedInRPM = 600; cfg.Step_Timeout = 1500; // 600 rpm -> 36000 > max speed
            // With KEY_INDUSTRIAL and KEY_TORQUE, the shift-down point is the target 10.5 rather
            // than ShiftdownPoint 2.5. The shift-down speed is the clamped 30000, and acceleration
            // reads 0.9 even though 80 is configured.
            var step = QxUtility.GetConfigData(TCM.PackToolConfigurationStepOne(new byte[64], KEY_INDUSTRIAL, KEY_TORQUE, "", 0, cfg, Poles, Asc, MaxSpeed, MaxTorque));
            Assert.Equal(10.5f, step.Shiftdown_pt);
            Assert.Equal(0.9f, step.Acceleration);
            Assert.Equal(30000, step.Shiftdown_Speed);
            Assert.Equal(1500, step.Step_Timeout); // >= 1000 is already ms
        }

        [Fact]
        public void SecondStepOnlyForTorqueAngle()
        {
            var cfg = Config();
            cfg.ConfigsArray = new List<CustomConfigurationData> { new() { Target = 90, Angle_High_Limit = 120, AngleLowLimit = 60, FreeSpeedInRPM = 200, Acceleration = 50 } };
            // The second step comes from the first ConfigsArray entry: 200 rpm gives 12000, and
            // Acceleration 50 still reads 0.9. For KEY_TORQUE the page comes back all zeros, so no
            // second step is written.
            var step = QxUtility.GetConfigData(TCM.PackToolConfigurationOtherSteps(new byte[64], KEY_TORQUEANGLE, "", cfg, Poles, Asc, MaxSpeed, 20));
            Assert.Equal((1, 90f, 120u, 60u, 12000), (step.Strategy, step.Target, step.Angle_High_Limit, step.Angle_Low_Limit, step.Free_Speed));
            Assert.Equal(0.9f, step.Acceleration);
            Assert.Equal(new byte[64], TCM.PackToolConfigurationOtherSteps(new byte[64], KEY_TORQUE, "", cfg, Poles, Asc, MaxSpeed, 20));
        }

        [Theory]
        [InlineData(0, 32000f, 35200u, 12f, 60000)]
        [InlineData(1, 0f, 0u, 0f, 0)]
        public void ReverseStepWindow(int disableReverse, float target, uint angleHigh, float torqueHigh, int timeout)
        {
            var cfg = Config(); cfg.DisableReverse = disableReverse;
            cfg.ConfigsArray = new List<CustomConfigurationData> { new() { Direction = 1 } };
            byte[] page = new byte[64]; page[1] = 0xFF;
            // The reverse step is step 9 with strategy 1, and its torque high limit is Config's
            // 12. With DisableReverse 1, its target, angle and torque limits and timeout are all
            // zero, yet both speeds still come from FreeSpeedInRPM: 400 gives 24000.
            var step = QxUtility.GetConfigData(TCM.PackToolConfigurationReverseStep(page, KEY_TORQUE, "", 1, MaxSpeed, cfg, Poles, Asc, MaxTorque));
            Assert.Equal((9, 1), (step.Step_Id, step.Strategy));
            Assert.Equal((target, angleHigh, torqueHigh, timeout), (step.Target, step.Angle_High_Limit, step.Torque_High_Limit, (int)step.Step_Timeout));
            Assert.Equal((24000, 24000), (step.Free_Speed, step.Shiftdown_Speed));
            if (disableReverse == 0) Assert.Equal(1, step.Control_Flags); // 0xFF cleared, then direction of the last step
        }
    }
}
