/*
 * Calls the app's Utility class by name through the App host, checking stored selections and
 * end-of-run fault detection. The values are written before app.Restart and read after it, which
 * shows that they persist.
 */
using MileLia.Tests.Jobs;

namespace MileLia.Tests
{
    /// <summary>The app's Utility, called inside the running app as its screens call it.</summary>
    public class UtilityTests
    {
        const string Utility = "MileLia.Droid.Utilities.Utility";

        [Fact]
        public void SelectionsAreStoredAndReadBackAfterARestart()
        {
            using var app = new App();
            Assert.True((bool)app.Call(Utility, "IsFirstTimeLaunch"));
            // Torque-unit index 2 reads back as "Ft-lbs" after the restart.
            app.Call(Utility, "UpdateSelectedTorqueUnits", 2);
            app.Call(Utility, "UpdateSelectedStrategy", 2);
            Assert.Equal("Torque + Angle", app.Call(Utility, "GetSelectedStrategy"));
            // User mode 0, read back as "Assembly", makes the same stored strategy index 2 report
            // as "Prevailing Torque".
            app.Call(Utility, "UpdateSelectedUserMode", 0);
            Assert.Equal("Prevailing Torque", app.Call(Utility, "GetSelectedStrategy"));
            app.Call(Utility, "UpdateFirstTimeLaunch", false);
            app.Restart();
            Assert.Equal("Ft-lbs", app.Call(Utility, "GetSelectedTorqueUnits"));
            Assert.Equal("Assembly", app.Call(Utility, "GetSelectedUserMode"));
            Assert.False((bool)app.Call(Utility, "IsFirstTimeLaunch"));
        }

        [Fact]
        public void AnEndOfRunCarriesFaultCodesOnlyWhenAFaultFlagIsSet()
        {
            using var app = new App();
            // A freshly created EORModel has no fault flag set, so validation returns false.
            dynamic eor = Activator.CreateInstance(app.AppType("MileLia.Model.EORModel"));
            // Casting to object keeps the call statically bound despite the dynamic argument, so
            // its result can be cast to bool.
            Assert.False((bool)app.Call(Utility, "ValidateEORFaultCodes", (object)eor));
            eor.MotorStall = 1;
            Assert.True((bool)app.Call(Utility, "ValidateEORFaultCodes", (object)eor));
        }
    }
}
