using Xunit;

public class CheapGameTests
{
    /// <summary>The screen without its first line, the game time.</summary>
    internal static string Body(string screen) => screen.Substring(screen.IndexOf('\n'));

    [Fact]
    public void ClickingTheWaysReachesTheTargetAndTheWinPanelShowsTheWholeRoute()
    {
        Scene scene = Scene.Cheap();
        string start = scene.Command("click start");
        Assert.EndsWith("\nWEATHER\nFIND LINGERIE\n[west]\nRAIN\n[north]\nFASHION\n[east]\nTRAVEL\n\n", start);
        // South has no word from the start: its button is disabled and a click on it changes nothing.
        Assert.Equal(Body(start), Body(scene.Command("click south")));

        Assert.Contains("\nTRAVEL\nFIND LINGERIE\n[west]\nWEATHER\n[north]\nTRAINS\n", scene.Command("click east"));
        Assert.Equal(Body(start), Body(scene.Command("click west")));
        Assert.Contains("[north]\nLINGERIE\n", scene.Command("click north"));

        string won = scene.Command("click north");
        Assert.EndsWith("\nweather\ntravel\nweather\nfashion\nlingerie\n\n[again]\n\n", won);
        Assert.DoesNotContain("[west]", won);
        Assert.Equal(Body(start), Body(scene.Command("click again")));
    }
}
