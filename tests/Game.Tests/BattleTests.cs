using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

public class BattleTests
{
    // From the map to the first level's Start, through its plot, into the run.
    static readonly string[] toFirstRun =
    {
        "wait 5", "tap startGame", "wait 28",
        "press Level1/levelPrefab(Clone)/button", "release Level1/levelPrefab(Clone)/button", "wait 1",
        "tap startFight", "wait 1", "tap skip",
    };

    [Fact]
    public void StoryRunCollectsCoinsAndReachesTheBoss()
    {
        GameRun game = new GameRun();
        string shown = game.Play(Concat(toFirstRun, new[] { "wait 12", "show", "wait 70", "show" }));
        int boss = shown.IndexOf("guideRemark");
        Assert.True(boss > 0, shown);
        string run = shown.Substring(0, boss);
        // The player ran on its own: distance left shrank and coins were picked up.
        Assert.Matches("coinNum \"[1-9]", run);
        int left = int.Parse(Regex.Match(run, "distanceValue \"(\\d+)\"").Groups[1].Value);
        Assert.InRange(left, 1, 330);
        // The end of the run loads the boss part, whose HUD points at the giant's body spots.
        Assert.Contains("distanceValue \"0\"", shown.Substring(boss));
        Assert.DoesNotContain("Exception", game.Errors);
    }
}
