using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

public class ModeTests
{
    // BigMap's mode buttons open at 10-40 stars: the device save holds 40.
    static GameRun WithStars()
    {
        GameRun game = new GameRun();
        game.Saved = "s\tStarNum\t40,0,0,0,0\n";
        return game;
    }

    // Through the opening story to BigMap, then a mode button and FightBefore's start.
    static string[] Mode(string button, params string[] more)
    {
        return Concat(new[] { "wait 5", "tap startGame", "wait 28", "tap forward", "wait 1", "press " + button, "release " + button, "wait 1",
            "tap startFight", "wait 2" }, more);
    }

    // Plays a mode for some seconds, shows its end and leaves it.
    static string PlayMode(GameRun game, string button, int seconds)
    {
        return game.Play(Mode(button, "wait " + seconds, "show", "tap forward", "wait 1"));
    }

    [Fact]
    public void CoinModeEndsOnTimeAndFightBeforeShowsTheBestCoins()
    {
        GameRun game = WithStars();
        // A jump clears the pit at the end of the second stretch.
        string shown = game.Play(Mode("coinMode", "wait 18", "key Space", "wait 17", "show", "tap forward", "wait 1"));
        Assert.Contains("recordName [Icon_tiaozhanchenggong]", shown);
        Assert.Contains("awardIcon0 [Coin], awardNum0 \"600\"", shown);
        int coins = int.Parse(Regex.Match(shown, "levelInfo1 \"(\\d+)\"").Groups[1].Value);
        Assert.True(coins > 0, shown);
        // Next time, FightBefore shows the record kept on leaving.
        shown = game.Play("wait 5", "tap startGame", "wait 28", "tap forward", "wait 1", "press coinMode", "release coinMode", "wait 1", "show");
        int record = int.Parse(Regex.Match(shown, "infoValue1 \"(\\d+)\"").Groups[1].Value);
        Assert.True(record >= coins, shown);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void EscapeModeEndsWhenTheGiantCatchesThePlayerAfterTwoHitsAndAWorseRunKeepsTheBestRecord()
    {
        GameRun game = WithStars();
        string shown = PlayMode(game, "escapeMode", 20);
        Assert.Contains("recordName [Icon_tiaozhanshibai]", shown);
        Assert.Matches("levelInfo0 \"[1-9]\\d*米\"", shown);
        // The record is coins, distance, red and blue souls.
        string best = Regex.Match(game.Saved, "gameRecordVO\\w+\t[^\n]*").Value;
        Assert.Matches("gameRecordVO\\w+\t0,[1-9][\\d.]*,0,0", best);
        // Quit from the pause box three seconds in: a shorter run.
        shown = game.Play(Mode("escapeMode", "wait 3", "tap pauseGame", "wait 1", "tap cancel", "wait 1", "show"));
        Assert.Contains("[BigMap]", shown);
        Assert.Contains(best + "\n", game.Saved);
    }

    [Fact]
    public void RuneModeReachesItsDistanceForARuneStoneAndKeepsTheSouls()
    {
        GameRun game = WithStars();
        string shown = PlayMode(game, "runeMode", 30);
        Assert.Contains("recordName [Icon_tiaozhanchenggong]", shown);
        Assert.Matches("awardIcon0 \\[Stone_\\w+\\], awardNum0 \"1\"", shown);
        // Five blue souls lie on the first stretch of road.
        Assert.Matches("gameRecordVO\\w+\t0,0,0,5\n", game.Saved);
    }

    [Fact]
    public void KillModeIsLostWhenTheSixtySecondsRunOut()
    {
        GameRun game = WithStars();
        string shown = game.Play(Mode("killMode", "wait 30", "show", "wait 50", "show"));
        int over = shown.IndexOf("[PassLevel]");
        Assert.True(over > 0, shown);
        Assert.Contains("[Fight]", shown.Substring(0, over));
        Assert.Contains("recordName [Icon_tiaozhanshibai]", shown.Substring(over));
        Assert.Contains("levelInfo4 \"1\"", shown.Substring(over));
    }

    [Fact]
    public void KillModeIsWonByKillingTheGiantWithinTheMinute()
    {
        // Every skill at level 8: the giant's 2400 HP go within the 60 seconds.
        GameRun game = new GameRun();
        game.Saved = "s\tStarNum\t40,0,0,0,0\ns\tSkills\t7,15,23,31,39,47,55,63,71,79,87,95,96,97\n";
        string shown = game.Play(Mode("killMode", BossTests.Fight(70).Concat(new[] { "wait 3", "show" }).ToArray()));
        string over = shown.Substring(shown.LastIndexOf("[PassLevel]"));
        Assert.Contains("recordName [Icon_tiaozhanchenggong]", over);
        // The kill-mode level goes up, and is kept.
        Assert.Contains("levelInfo4 \"2\"", over);
        Assert.Contains("i\tMassacreModelLevel\t2", game.Saved);
    }
}
