using System.IO;
using System.Linq;
using Xunit;

// What follows a won story level: the level's after-plot, the results and the chapter story.
public class PostLevelTests
{
    // Level 30 ends the first region: it has an after-plot, and winning it first (progress 29)
    // plays chapter story 2. The device has cleared levels 1-29 (progress 28), since winning them
    // all in the test would take minutes; from the map the run lasts ~80 s, then the giant falls.
    static GameRun WinLevel30(out string shown, params string[] then)
    {
        GameRun game = new GameRun();
        game.Saved = "i\tCurrentProgressMap2\t28\n";
        string[] start =
        {
            "wait 5", "tap startGame", "wait 2", "tap BigMap/backGround", "wait 1",
            "press Level30/levelPrefab(Clone)/button", "release Level30/levelPrefab(Clone)/button", "wait 1",
            "tap startFight", "wait 85",
        };
        shown = game.Play(start.Concat(BossTests.Fight(130)).Concat(new[] { "wait 2" }).Concat(then).ToArray());
        return game;
    }

    [Fact]
    public void AfterPlotPlaysItsLinesOnTheWinThenOpensTheResults()
    {
        WinLevel30(out string shown, "show", "tap Plot/background", "show", "tap Plot/nextBack", "show",
            "tap Plot/beginBack", "wait 1", "show");
        int plot = shown.IndexOf("[Plot]");
        Assert.True(plot >= 0, shown);
        Assert.DoesNotContain("[PassLevel]", shown.Substring(0, plot));
        Assert.Contains("beginName [Name_StoneGiant]", shown);
        Assert.Contains("nextTalk \"The forest is free again.\"", shown);
        Assert.Contains("beginTalk \"The desert is next.", shown);
        string last = shown.Substring(shown.LastIndexOf("beginTalk"));
        Assert.DoesNotContain("[Plot]", last);
        Assert.Contains("recordName [Icon_tongguanchenggong]", last);
    }

    [Fact]
    public void FirstWinOfLevel30PlaysChapterStory2OnceThenOpensTheDesertMap()
    {
        GameRun game = WinLevel30(out string shown, "tap Plot/skip", "wait 1", "tap PassLevel/forward", "wait 1", "show",
            "tap Story(Clone)/background", "wait 1", "show");
        int story = shown.IndexOf("[UIStory]");
        Assert.True(story > 0, shown);
        Assert.Contains("background <tempTexture3>", shown.Substring(story));
        string map = shown.Substring(shown.LastIndexOf("[Main]"));
        Assert.DoesNotContain("[UIStory]", map);
        Assert.Contains("mapPanel1/Level31/levelPrefab(Clone): button [Level_Desert_normal] (enabled)", map);
        string saved = game.Saved;
        Assert.Contains("i\tCurrentProgressMap2\t29", saved);
        // Guide flag 12 keeps the story from playing again.
        Assert.Matches("IsGuide\t([01],){12}1,", saved);
        Assert.DoesNotContain("Exception", game.Errors);
    }
}
