using System.Collections.Generic;
using System.IO;
using Xunit;
using static GameRun;

// The boss part of a story level: body spots, skills, the giant's attacks and dodges, death,
// revives and the results screen.
public class BossTests
{
    // From the title through level 1's opening story and Start to its boss part (the run ends at ~67 s).
    public static readonly string[] ToLevel1Boss =
    {
        "wait 5", "tap startGame", "wait 28",
        "press Level1/levelPrefab(Clone)/button", "release Level1/levelPrefab(Clone)/button", "wait 1",
        "tap startFight", "wait 1", "tap skip", "wait 78",
    };

    // Level 4, on a device that has cleared levels 1-3: from there on the giant's hits hurt.
    static GameRun AtLevel4(string saved = "")
    {
        GameRun game = new GameRun();
        game.Saved = "i\tCurrentProgressMap2\t2\n" + saved;
        return game;
    }

    static readonly string[] toLevel4Boss =
    {
        "wait 5", "tap startGame", "wait 2", "tap BigMap/backGround", "wait 1",
        "press Level4/levelPrefab(Clone)/button", "release Level4/levelPrefab(Clone)/button", "wait 1",
        "tap startFight", "wait 80",
    };

    // Taps the giant's ankle spot whenever it shows and picks the first skill that is ready.
    public static string[] Fight(int rounds)
    {
        List<string> commands = new List<string>();
        for (int i = 0; i < rounds; i++)
        {
            commands.AddRange(new[] { "tap Ankle/AttackedRegion(Clone)", "wait 0.2", "tap skillButton0", "tap skillButton1", "tap skillButton2", "wait 0.3" });
        }
        return commands.ToArray();
    }

    [Fact]
    public void SkillsOnTheBodySpotsKillTheGiantAndTheResultsAreSaved()
    {
        GameRun game = new GameRun();
        string shown = game.Play(Concat(ToLevel1Boss, Fight(12), new[] { "show" }, Fight(110), new[] { "wait 3", "show" }));
        // A jet to the ankle and a skill take HP off the giant (600).
        int first = shown.IndexOf("[Fight]");
        Assert.Matches("giantHP \"[1-5][0-9]0\"", shown.Substring(first, shown.IndexOf("[PassLevel]") - first));
        // Its death opens the results: success, the level's awards; progress and stars are saved.
        string result = shown.Substring(shown.LastIndexOf("[PassLevel]"));
        Assert.Contains("recordName [Icon_tongguanchenggong]", result);
        Assert.Contains("awardNum0 \"300\"", result);
        Assert.Contains("next (enabled)", result);
        string saved = game.Saved;
        Assert.Contains("i\tCurrentProgressMap2\t0", saved);
        Assert.Contains("s\tStarC\t0,True", saved);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void UndodgedHitsKillThePlayerWhoDeclinesTheReviveAndLoses()
    {
        GameRun game = AtLevel4();
        string shown = game.Play(Concat(toLevel4Boss, new[] { "wait 130", "show", "tap GameMessage/cancel", "wait 1", "show" }));
        int dead = shown.IndexOf("[GameMessage]");
        Assert.True(dead > 0, shown);
        // Each failed dodge cost HP until none was left; then the (paid, by SMS) revive is offered.
        Assert.Contains("hpValue0 [Icon_xue02]", shown.Substring(0, dead));
        Assert.Contains("textTip \"是否使用短信复活？\"", shown);
        Assert.Contains("recordName [Icon_tongguanshibai]", shown.Substring(shown.LastIndexOf("[PassLevel]")));
        Assert.Contains("i\tCurrentProgressMap2\t2", game.Saved);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void UnpaidReviveGrantsNothingAndTheSavedHandPlacesTheControls()
    {
        // Right hand chosen in an earlier session.
        GameRun game = AtLevel4("i\tLeftHand\t0\n");
        string shown = game.Play(Concat(toLevel4Boss, new[] { "wait 130", "tap GameMessage/confirm", "wait 2", "show" }));
        string after = shown.Substring(shown.LastIndexOf("[Fight]"));
        Assert.Contains("hpValue0 [Icon_xue02]", after);
        Assert.DoesNotContain("[GameMessage]", after);
        Assert.DoesNotContain("[PassLevel]", shown);
        Assert.Contains("thumbPanel x=800", after);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void CrystalReviveRestoresHp()
    {
        GameRun game = AtLevel4("i\tCrystal\t40\n");
        string shown = game.Play(Concat(toLevel4Boss, new[] { "wait 130", "show", "tap GameMessage/confirm", "wait 1", "show" }));
        string after = shown.Substring(shown.LastIndexOf("[Fight]"));
        Assert.Contains("textTip \"", shown.Substring(shown.IndexOf("[GameMessage]")));
        // Full HP again: as many pips as at the start of the fight (level 4's run raised three HP
        // levels, the last with the hidden area's red souls).
        Assert.Contains("hpValue11 [Icon_xue01]\n  hpValue12 [Icon_xue02]", after);
        Assert.Contains("i\tCrystal\t0", game.Saved);
    }

    [Fact]
    public void SwipingTheArrowDodgesTheGiantsAttack()
    {
        GameRun game = AtLevel4();
        string shown = game.Play(Concat(toLevel4Boss, Repeat(150, "key DownArrow", "show")));
        // From the first prompt seen while swiping: every attack is dodged.
        int prompt = shown.IndexOf("arrowValue1 [Arrow_Down]");
        Assert.True(prompt > 0, shown);
        Assert.Contains("avoidPerfect [avoidPerfect]", shown.Substring(prompt));
        Assert.DoesNotContain("avoidWrong", shown.Substring(prompt));
    }
}
