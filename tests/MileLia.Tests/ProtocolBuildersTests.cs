using MileLia.BusinessLogic;
using MileLia.Model;
using MileLia.Utilities;
using Xunit;
using static MileLia.BusinessLogic.CommandParser;

namespace MileLia.Tests
{
    // The builders the MCE flash and the step writes use (tool ID 78 56 34 12), and the unit conversions.
    public class ProtocolBuildersTests
    {
        static readonly byte[] Id = { 0x78, 0x56, 0x34, 0x12 };
        static byte[] Hex(string s) => Convert.FromHexString(s.Replace(" ", ""));
        static string Zeros(int n) => string.Concat(Enumerable.Repeat("00", n));

        // Step 2 of 3, angle strategy, target 10.0f (00 00 20 41) at 15, lower limit 35200 (80 89 00 00) at 31.
        static readonly string StepPage = "02 00 03 01" + Zeros(11) + "00002041" + Zeros(8) + Zeros(4) + "80890000" + Zeros(29);

        public static TheoryData<byte[], string> Frames => new()
        {
            { CommandGenerator.MCEModeWrite(Id), "78563412 87 8A 0000 76" },
            { CommandGenerator.MCEFirmwareCompleteSet(Id), "78563412 87 8A 0100 75" },
            { CommandGenerator.BootLoader(Id), "78563412 87 25 0000 DB" },
            { CommandGenerator.WriteConfigPayload(2, 3, 1, 10f, 35200), StepPage },
        };

        [Theory, MemberData(nameof(Frames))]
        public void BuiltBytesMatch(byte[] built, string expected) => Assert.Equal(Hex(expected), built);

        [Fact]
        public void CommandSetPackIsFramedAsAPageWrite()
        {
            byte[] payload = CommandGenerator.WriteConfigPayload(2, 3, 1, 10f, 35200);
            Command cmd = CommandGenerator.SetPack(Id, (uint)Constants.MSGTYPE_REQUEST_SET_PAGE, payload);
            cmd.PageNumber = 101;

            Assert.Equal(Commands.SET_PAGE, cmd.CommandId);
            Assert.Equal(Hex("78563412 86 6500" + StepPage + "2B"), CommandGenerator.SetPack(cmd.ToolId, cmd.PageNumber, cmd.Payload));
        }

        [Theory]
        [InlineData(0, 2f, 2f)]
        [InlineData(1, 11.3f, 100f)]
        [InlineData(2, 13.56f, 10f)]
        [InlineData(3, 1.5f, 15f)]
        public void TorqueConvertsBothWaysPerUnit(int unit, float nm, float display)
        {
            Assert.Equal(display, Util.ConvertNm_To_DisplayUnit(nm, unit), 3);
            Assert.Equal(nm, Util.ConvertDisplayUnit_To_Nm(display, unit), 3);
            Assert.Equal(12.5f, Util.ConvertDisplayUnit_To_Nm(Util.ConvertNm_To_DisplayUnit(12.5f, unit), unit), 2);
        }
    }
}
