using Xunit;

public class StartTests
{
    [Fact]
    public void TitleScreenAfterCutSceneThenStartOpensOpeningStory()
    {
        GameRun game = new GameRun();
        string shown = game.Play("wait 5", "show", "tap startGame", "wait 2", "show");
        int afterTap = shown.IndexOf("[UIStory]");
        Assert.True(shown.IndexOf("[Login]") >= 0 && shown.IndexOf("[Login]") < afterTap, shown);
        Assert.DoesNotContain("Exception", game.Errors);
    }
}
