using System.IO;
using System.Linq;
using Xunit;

// What follows a won story level: the level's after-plot, the results and the chapter story.
public class PostLevelTests
{
    // Level 30 ends the first region: it has an after-plot, and winning it first (progress 29)
    // plays chapter story 2. The device has cleared levels 1-29 (progress 28), since winning them
    // all in the test would take minutes; from the map the run lasts ~80 s, then the giant falls.
    [Fact]
    public void FirstWinOfLevel30PlaysItsAfterPlotThenTheResultsThenChapterStory2OnceThenOpensTheDesertMap()
    {
        GameRun game = new GameRun();
        game.Saved = "i\tCurrentProgressMap2\t28\n";
        string[] start =
        {
            "wait 5", "tap startGame", "wait 2", "tap BigMap/backGround", "wait 1",
            "press Level30/levelPrefab(Clone)/button", "release Level30/levelPrefab(Clone)/button", "wait 1",
            "tap startFight", "wait 85",
        };
        string shown = game.Play(start.Concat(BossTests.Fight(130)).Concat(new[] { "wait 2", "show", "tap Plot/background", "show",
            "tap Plot/nextBack", "show", "tap Plot/beginBack", "wait 1", "show", "tap PassLevel/forward", "wait 1", "show",
            "tap Story(Clone)/background", "wait 1", "show" }).ToArray());
        int plot = shown.IndexOf("[Plot]");
        Assert.True(plot >= 0, shown);
        Assert.DoesNotContain("[PassLevel]", shown.Substring(0, plot));
        Assert.Contains("beginName [Name_StoneGiant]", shown);
        Assert.Contains("nextTalk \"The forest is free again.\"", shown);
        Assert.Contains("beginTalk \"The desert is next.", shown);
        int story = shown.IndexOf("[UIStory]");
        Assert.True(story > 0, shown);
        string results = shown.Substring(shown.LastIndexOf("beginTalk"), story - shown.LastIndexOf("beginTalk"));
        Assert.DoesNotContain("[Plot]", results);
        Assert.Contains("recordName [Icon_tongguanchenggong]", results);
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
