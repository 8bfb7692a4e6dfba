/*
 * Two start-up checks driven through GameRun. A fresh save shows Login and then the opening story
 * after start. A save with level 1 won goes straight to Main and the big map.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void TitleScreenAfterCutSceneThenStartOpensOpeningStory()
    {
        GameRun game = new GameRun();
        string shown = game.Play("wait 5", "show", "tap startGame", "wait 2", "show");
        int afterTap = shown.IndexOf("[UIStory]");
        // If [UIStory] never appears, afterTap is -1 and the comparison fails, so this also
        // requires the story to open.
        Assert.True(shown.IndexOf("[Login]") >= 0 && shown.IndexOf("[Login]") < afterTap, shown);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void AfterLevel1IsWonStartOpensTheWorldMap()
    {
        GameRun game = new GameRun();
        // The first session wins level 1 and quits; the second starts on the same saved data.
        game.Play(GameRun.Concat(BossTests.ToLevel1Boss, BossTests.Fight(120)));
        Assert.Contains("i\tCurrentProgressMap2\t0", game.Saved);
        string shown = game.Play("wait 5", "tap startGame", "wait 2", "show");
        Assert.Contains("[Main]", shown);
        Assert.Contains("[BigMap]", shown);
        Assert.DoesNotContain("[UIStory]", shown);
        Assert.DoesNotContain("Exception", game.Errors);
    }
}
