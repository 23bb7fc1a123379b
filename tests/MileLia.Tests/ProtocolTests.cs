/*
 * Tests that the request builders emit exact byte frames, that the reply parser decodes each frame
 * type into a command, and that the unit and date conversions round-trip. Each test builds or
 * parses frames for one fixed tool ID and compares them with hex strings laid out field by field.
 * Frames read: tool ID, message type, fields, then one trailing byte. The reply types in these
 * tests (05, 06, 07, 11) are the request types (85, 86, 87, 91) without the top bit.
 */
using MileLia.BusinessLogic;
using MileLia.Model;
using MileLia.Utilities;
using static MileLia.BusinessLogic.CommandParser;

namespace MileLia.Tests
{
    // Request builders and reply parser (tool ID 78 56 34 12), and the unit conversions.
    public class ProtocolTests
    {
        static readonly byte[] Id = { 0x78, 0x56, 0x34, 0x12 };
        /// <summary>
        /// Spaces are stripped so that expected frames can be written with a gap between fields.
        /// </summary>
        static byte[] Hex(string s) => Convert.FromHexString(s.Replace(" ", ""));
        static string Rep(string b, int n) => string.Concat(Enumerable.Repeat(b, n));
        /// <summary>
        /// Bytes 1 to 64 rather than zeros, so a payload copied from the wrong offset or cut short
        /// changes the result.
        /// </summary>
        static readonly byte[] Counting = Enumerable.Range(1, 64).Select(i => (byte)i).ToArray();

        /// <summary>
        /// In every expected frame, the trailing byte makes the bytes after the message type sum to
        /// zero modulo 256. For example, page 60 gives 3C + C4 = 0x100, and page 3001 gives B9 + 0B
        /// + 3C = 0x100. The date frame encodes 2024-03-07 14:05:09 as year LE, hour, minute,
        /// second, day, month, then FF.
        /// </summary>
        public static TheoryData<byte[], string> Requests => new()
        {
            { CommandGenerator.GetSinglePagePack(new byte[4], 0), "00000000 85 0000 00" },
            { CommandGenerator.GetSinglePagePack(Id, 60), "78563412 85 3C00 C4" },
            { CommandGenerator.GetSinglePagePack(Id, 3001), "78563412 85 B90B 3C" },
            { CommandGenerator.Pack(Id, 1000, 5), "78563412 8A E803 0500 10" },
            { CommandGenerator.ExecuteDisplaySoftwareUpdate(Id), "78563412 87 8B 0000 75" },
            { CommandGenerator.ExecuteBootLoaderSoftwareUpdate(Id), "78563412 87 25 0000 DB" },
            { CommandGenerator.ExecuteMCESoftwareUpdate(Id), "78563412 87 8A 0000 76" },
            { CommandGenerator.ToolFAC1Reset(Id), "78563412 87 A6 0000 5A" },
            { CommandGenerator.WirelessSetup(Id), "78563412 87 82 0000 7E" },
            { CommandGenerator.ReverseCommand(Id), "78563412 87 28 0000 D8" },
            { CommandGenerator.CommitWirelessParams(Id), "78563412 87 02 0100 FD" },
            { CommandGenerator.SetActiveConfigToTool(Id, 3), "78563412 87 9A 0300 63" },
            { CommandGenerator.SetDateTimeToTool(Id, Util.DateTimeToByteArray(new DateTime(2024, 3, 7, 14, 5, 9))), "78563412 91 E807 0E 05 09 07 03 FF EC" },
            { CommandGenerator.SetPack(Id, 40, new byte[64]), "78563412 86 2800" + Rep("00", 64) + "D8" },
            { CommandGenerator.SetPack(Id, 40, Counting), "78563412 86 2800" + Convert.ToHexString(Counting) + "B8" },
            // Reversed image id, 16 zeros, page count LE, firmware checksum, 0xFF fill, as a write of page 3000.
            { CommandGenerator.UploadSoftware(Id, new byte[] { 0x34, 0x12 }, 1504, new byte[] { 0x35, 0x32, 0x33, 0x04 }),
              "78563412 86 B80B 04333235" + Rep("00", 16) + "E005 3412" + Rep("FF", 40) + "9C" },
            { CommandGenerator.MCEFirmwareCompleteSet(Id), "78563412 87 8A 0100 75" },
            { CommandGenerator.WriteConfigPayload(2, 3, 1, 10f, 35200), StepPage },
        };

        // Step 2 of 3, angle strategy, target 10.0f (00 00 20 41) at 15, lower limit 35200 (80 89 00 00) at 31.
        static readonly string StepPage = "02 00 03 01" + Rep("00", 11) + "00002041" + Rep("00", 12) + "80890000" + Rep("00", 29);

        /// <summary>
        /// The whole array is compared, so a wrong length fails as surely as a wrong byte.
        /// </summary>
        [Theory, MemberData(nameof(Requests))]
        public void RequestBytesMatchProtocol(byte[] built, string expected) => Assert.Equal(Hex(expected), built);

        [Fact]
        public void CommandSetPackIsFramedAsAPageWrite()
        {
            // This overload takes the message type in place of a page and returns a Command, not
            // bytes. The page is therefore assigned afterwards.
            Command cmd = CommandGenerator.SetPack(Id, (uint)Constants.MSGTYPE_REQUEST_SET_PAGE, CommandGenerator.WriteConfigPayload(2, 3, 1, 10f, 35200));
            cmd.PageNumber = 101;

            Assert.Equal(Commands.SET_PAGE, cmd.CommandId);
            // Feeding the Command's fields back into the byte overload must give the same frame as
            // building it directly: page 101 is 65 00, and the checksum 2B balances the page and
            // payload sum of 0x1D5.
            Assert.Equal(Hex("78563412 86 6500" + StepPage + "2B"), CommandGenerator.SetPack(cmd.ToolId, cmd.PageNumber, cmd.Payload));
        }

        [Theory]
        [InlineData(0, 2f, 2f)]
        [InlineData(1, 11.3f, 100f)]
        [InlineData(2, 13.56f, 10f)]
        [InlineData(3, 1.5f, 15f)]
        public void TorqueConvertsBothWaysPerUnit(int unit, float nm, float display)
        {
            // The last argument is the number of decimal places compared. Unit 0 leaves newtons
            // unchanged, while units 1 to 3 scale by the ratios in the rows.
            Assert.Equal(display, Util.ConvertNm_To_DisplayUnit(nm, unit), 3);
            Assert.Equal(nm, Util.ConvertDisplayUnit_To_Nm(display, unit), 3);
            // A round trip from 12.5 must come back within two decimal places for each unit.
            Assert.Equal(12.5f, Util.ConvertDisplayUnit_To_Nm(Util.ConvertNm_To_DisplayUnit(12.5f, unit), unit), 2);
        }

        [Fact]
        public void PageReplyNeedsAWhole72ByteFrame()
        {
            // 4 + 1 + 2 + 64 + 1 = 72 bytes, with page 3001 as B9 0B.
            byte[] frame = Hex("78563412 05 B90B" + Convert.ToHexString(Counting) + "9C");
            var cmd = ParseResponse(frame);
            Assert.Equal(Commands.GET_PAGES, cmd.CommandId);
            Assert.Equal(3001, cmd.PageNumber);
            Assert.Equal(Id, cmd.ToolId);
            Assert.Equal(Counting, cmd.Payload);

            // Dropping the trailing byte still yields the page number, but the payload is left as
            // 64 zero bytes instead of being copied.
            var shortCmd = ParseResponse(frame.Take(71).ToArray());
            Assert.Equal(3001, shortCmd.PageNumber);
            Assert.Equal(new byte[64], shortCmd.Payload);
        }

        [Fact]
        public void WriteAckCarriesPageAndNoPayload()
        {
            // A write acknowledgement has no payload bytes, so Payload stays null rather than
            // zeroed.
            var cmd = ParseResponse(Hex("78563412 06 3C00 C4"));
            Assert.Equal(Commands.SET_PAGE, cmd.CommandId);
            Assert.Equal(60, cmd.PageNumber);
            Assert.Null(cmd.Payload);
        }

        [Theory]
        [InlineData("78563412 07 00 00", 0, true)]
        [InlineData("78563412 07 01 FF", 1, false)]
        public void ExecuteResultSetsAcceptedFlag(string frame, int code, bool accepted)
        {
            var cmd = ParseResponse(Hex(frame));
            Assert.Equal(Commands.WIRELESS_PAGE, cmd.CommandId);
            Assert.Equal(-1, cmd.PageNumber);
            Assert.Equal(code, cmd.CommandResponseCode);
            // isdatasenttotool is static state in CommandParser set by the parse, so it must be
            // read right after ParseResponse.
            Assert.Equal(accepted, isdatasenttotool);
        }

        [Fact]
        public void TimeSyncEchoDecodesDateAndShortFrameHasNone()
        {
            byte[] frame = Hex("78563412 11 E807 0E 05 09 07 03 FF EC");
            var cmd = ParseResponse(frame);
            Assert.Equal(Commands.DATE_TIME_SYNC, cmd.CommandId);
            Assert.Equal(-1, cmd.PageNumber);
            Assert.Equal(new DateTime(2024, 3, 7, 14, 5, 9), Util.ByteArrayToDateTime(cmd.Payload));

            // Thirteen bytes drop the checksum, so the parsed payload is too short to decode.
            var shortCmd = ParseResponse(frame.Take(13).ToArray());
            Assert.Throws<ArgumentOutOfRangeException>(() => Util.ByteArrayToDateTime(shortCmd.Payload));
        }

        [Fact]
        public void EorReportIsDecodedAndAcknowledgedWithItsLifetimeCount()
        {
            byte[] payload = new byte[64];
            // Field offsets in the 64-byte report: lifetime count uint32 at 4, config ID at 17,
            // status bytes 19 to 22, peak torque float at 23.
            BitConverter.GetBytes(1234).CopyTo(payload, 4);
            BitConverter.GetBytes(12.5f).CopyTo(payload, 23);
            payload[17] = 3;
            // Bit 0x40 of status bytes 19..22: shunt calibration, current plausibility high, invalid configuration, wake-up.
            for (int i = 19; i <= 22; i++) payload[i] = 0x40;
            // 4 + 1 + 64 + 1 = 70 bytes; the zero trailing byte is accepted by the parse.
            byte[] frame = Hex("78563412 04" + Convert.ToHexString(payload) + "00");
            var cmd = ParseResponse(frame);
            Assert.Equal(Commands.EOR, cmd.CommandId);
            Assert.Equal(payload, cmd.Payload);
            var eor = QxUtility.EndofRunData(cmd.Payload);
            Assert.Equal(1234u, eor.LifeTimeCycleCount);
            Assert.Equal(12.5f, eor.EOR_Peak_Torque);
            Assert.Equal(3, eor.EOR_Config_ID);
            Assert.All(new[] { eor.ShuntCalibrationFailure, eor.CurrentPlausibilityHigh, eor.InvalidConfiguration, eor.Wakeup }, f => Assert.NotEqual(0, f));
            // The acknowledgement echoes payload bytes 4 to 7, so 1234 becomes D2 04 00 00, and 2A
            // balances their sum of D6.
            Assert.Equal(Hex("78563412 08 D2040000 2A"), CommandGenerator.AcknowledgeEOR(cmd.ToolId, cmd.Payload.Skip(4).Take(4).ToArray()));

            // One byte short of 70 leaves the payload as 64 zeros.
            Assert.Equal(new byte[64], ParseResponse(frame.Take(69).ToArray()).Payload);
        }

        [Fact]
        public void AnEarlyTriggerReleaseFailsTheLoggedCycle()
        {
            // Bit 18 of the status word alone is enough to mark the whole cycle as failed.
            Assert.Equal("Fail", QxUtility.GetCycleLogResults(1 << 18).CycleResult);
        }

        [Fact]
        public void BothTorqueLimitsBrokenFailTheTorqueResult()
        {
            Assert.Equal("Fail", QxUtility.GetCycleLogResults((1 << 12) | (1 << 15)).TorqueResult);
        }

        [Fact]
        public void ARepeatedUploadRequestKeepsTheImageIdOrder()
        {
            byte[] imageId = { 0x35, 0x32, 0x33, 0x04 };
            byte[] first = CommandGenerator.UploadSoftware(Id, new byte[] { 0x34, 0x12 }, 1504, imageId);
            // If the builder reversed the caller's image ID array in place, the second call would
            // write it in the opposite order and the frames would differ.
            Assert.Equal(first, CommandGenerator.UploadSoftware(Id, new byte[] { 0x34, 0x12 }, 1504, imageId));
        }

        /// <summary>
        /// Type 99 matches no reply type, and a frame of only the tool ID has no type byte to read.
        /// </summary>
        [Theory]
        [InlineData("78563412 99 0000")]
        [InlineData("78563412")]
        public void UnknownOrTruncatedTypeGivesNull(string frame) => Assert.Null(ParseResponse(Hex(frame)));
    }
}
