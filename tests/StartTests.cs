/*
 * Checks the startup route: a run with no prefs passes through the Logo and Splash scenes to the
 * Tutorial, and a run with firstPlay = 1 goes straight to Home.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstLaunchGoesToTheTutorialAndALaterOneToHome()
    {
        using (GameRun first = new GameRun())
        {
            first.WaitForScene("Tutorial");
            // Output records each scene as it loads, in order.
            Assert.Equal(new[] { "scene: Logo", "scene: Splash", "scene: Tutorial" }, first.Output.ToArray());
        }

        using (GameRun later = new GameRun(new { firstPlay = 1 }))
        {
            later.WaitForScene("Home");
        }
    }
}
