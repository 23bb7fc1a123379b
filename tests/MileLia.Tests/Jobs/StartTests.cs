namespace MileLia.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public void FirstRunShowsTheLicenceThenAppSettingsAndASecondStartSkipsIt()
        {
            using var app = new App();
            app.WaitFor("LegalScreenActivity");
            app.Tap("btn_license_continue");
            var screen = app.WaitFor("MainActivity");
            Assert.Contains("BtnNext", screen);
            app.Tap("BtnNext");
            app.Restart();
            Assert.DoesNotContain("LegalScreenActivity", app.WaitFor("MainActivity"));
        }
    }
}
