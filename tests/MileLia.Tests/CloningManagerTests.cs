/*
 * Tests the restore-gating checks of CloningManager, each a static validator brought in by the
 * using static directive. Every validator takes the backup's value first and the connected tool's
 * value second, and returns a RestoreValidations verdict. Most tests are theories that compare
 * that verdict for each data row; one fact expects an exception instead.
 */
using static MileLia.BusinessLogic.CloningManager;

namespace MileLia.Tests
{
    // Restore gating rules: backup (first argument) against the connected tool.
    public class CloningManagerTests
    {
        /// <summary>
        /// The second row changes index 4, inside the compared span, so it fails.
        /// </summary>
        [Theory]
        [InlineData("QXXAP1020E01", "QXNAP1020E77", RestoreValidations.WRITE_ALL)] // only chars 3..7 count
        [InlineData("QXXAP1020E01", "QXXAA1020E01", RestoreValidations.FAIL)]     // pistol vs angle: model mix
        public void ModelNumber(string backup, string connected, RestoreValidations expected) =>
            Assert.Equal(expected, ValidateToolModelNumber(backup, connected));

        /// <summary>
        /// Matching MACs fail even when their letter case differs. A lower-case "qxx" prefix is
        /// still recognised. QXC and QXN pass with identical MACs, and an unrecognised prefix gives
        /// NONE.
        /// </summary>
        [Theory]
        [InlineData("QXX", "0093F56ABFF971F6", "0046759c5000cb42", RestoreValidations.FAIL)] // same tool
        [InlineData("qxx", "0093F56ABFF971F6", "00ACCCD11BA5CDB2", RestoreValidations.WRITE_ALL)]
        [InlineData("QXC", "0093F56ABFF971F6", "0093F56ABFF971F6", RestoreValidations.WRITE_ALL)]
        [InlineData("QXN", "0093F56ABFF971F6", "0093F56ABFF971F6", RestoreValidations.WRITE_ALL)]
        [InlineData("ABC", "0093F56ABFF971F6", "00", RestoreValidations.NONE)]
        public void MacAddress(string model, string backupMac, string connectedMac, RestoreValidations expected) =>
            Assert.Equal(expected, ValidateMacAddress(model, backupMac, connectedMac));

        /// <summary>
        /// Only a third-part difference moves transmit power: a higher backup (5 against 3, with
        /// the letter after the 5 ignored) increments it, a lower one decrements it. A fourth-part
        /// difference still writes all, and a two-part backup gives NONE.
        /// </summary>
        [Theory]
        [InlineData("1.0.3.0", "1.0.3.7", RestoreValidations.WRITE_ALL)]
        [InlineData("1.2.5a", "1.2.3", RestoreValidations.TX_POWER_INCREMNT)]
        [InlineData("1.0.2.0", "1.0.3.0", RestoreValidations.TX_POWER_DECREMNT)]
        [InlineData("1.0", "1.0.3.0", RestoreValidations.NONE)]
        public void RadioVersionStepsTransmitPower(string backup, string connected, RestoreValidations expected) =>
            Assert.Equal(expected, ValidateRfsw(backup, connected));

        /// <summary>
        /// A part with no digit at all throws rather than returning a verdict.
        /// </summary>
        [Fact]
        public void RadioVersionWithoutDigitThrows() =>
            Assert.Throws<FormatException>(() => ValidateRfsw("1.0.x.0", "1.0.3.0"));

        /// <summary>
        /// QXC on either side skips the Wi-Fi page, and a prefix other than QX on either side gives
        /// NONE.
        /// </summary>
        [Theory]
        [InlineData("QXX", "QXN", RestoreValidations.WRITE_ALL)]
        [InlineData("qxn", "QXC", RestoreValidations.SKIP_WIFI_PAGE)]
        [InlineData("QXC", "QXX", RestoreValidations.SKIP_WIFI_PAGE)]
        [InlineData("QXX", "ABC", RestoreValidations.NONE)]
        [InlineData("ABC", "QXX", RestoreValidations.NONE)]
        public void WifiPage(string backup, string connected, RestoreValidations expected) =>
            Assert.Equal(expected, ValidateWifiSettings(backup, connected));

        /// <summary>
        /// A backup maximum above the tool's maximum fails; equal values pass.
        /// </summary>
        [Theory]
        [InlineData(20f, 20f, RestoreValidations.WRITE_ALL)]
        [InlineData(20.5f, 20f, RestoreValidations.FAIL)]
        public void MaxTorque(float backup, float connected, RestoreValidations expected) =>
            Assert.Equal(expected, ValidateToolMaxTorque(backup, connected));

        /// <summary>
        /// Units 1 to 3 convert the target to Nm before comparing it with the maximum.
        /// </summary>
        [Theory]
        [InlineData(1, 100f, 11.3f, RestoreValidations.WRITE_ALL)] // 100 in-lb = 11.3 Nm
        [InlineData(2, 10f, 13.5f, RestoreValidations.FAIL)]       // 10 ft-lb = 13.56 Nm
        [InlineData(3, 200f, 19.9f, RestoreValidations.FAIL)]      // 200 dNm = 20 Nm
        [InlineData(9, 1000f, 1f, RestoreValidations.WRITE_ALL)]   // unknown unit passes
        public void TargetAgainstMaxTorqueInUnits(int unit, float target, float max, RestoreValidations expected) =>
            Assert.Equal(expected, ValidateTorqueByUnits(unit, target, max));

        [Theory]
        [InlineData("1", "1", RestoreValidations.WRITE_ALL)]
        [InlineData("1", "0", RestoreValidations.FAIL)]
        public void EtsFeature(string backup, string connected, RestoreValidations expected) =>
            Assert.Equal(expected, ValidateQXFEature(backup, connected));

        /// <summary>
        /// Only a 100.x backup onto a 3.x display fails, even when the connected version "100.x"
        /// does not parse.
        /// </summary>
        [Theory]
        [InlineData("100.1.0.0", "100.2.0.0", RestoreValidations.WRITE_ALL)]
        [InlineData("3.1.0.0", "100.x", RestoreValidations.WRITE_ALL)]
        [InlineData("3.1.0.0", "3.0.0.0", RestoreValidations.WRITE_ALL)]
        [InlineData("100.1.0.0", "3.1.0.0", RestoreValidations.FAIL)]
        public void DisplayVersion(string backup, string connected, RestoreValidations expected) =>
            Assert.Equal(expected, ValidateDisplayofTool(backup, connected));
    }
}
