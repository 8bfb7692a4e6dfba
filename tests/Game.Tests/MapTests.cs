using System.IO;
using Xunit;
using static GameRun;

/// <summary>
/// The world map, the level map, the pre-battle panel with its item shop, the plot and the
/// loading screen, played from the title screen on a device with saved progress.
/// </summary>
public class MapTests
{
    const string Level1 = "Level1/levelPrefab(Clone)/button";
    const string Level2 = "Level2/levelPrefab(Clone)/button";

    // A device that has played: the saved progress lines ("kind key value") in its PlayerPrefs.
    static GameRun Saved(params string[] prefs)
    {
        GameRun game = new GameRun();
        game.Saved = string.Join("\n", prefs).Replace(' ', '\t');
        return game;
    }

    // From the title screen through the world map's first region to the level map, then on.
    static string FromSmallMap(GameRun game, params string[] commands)
    {
        return game.Play(Concat(new[] { "wait 5", "tap startGame", "wait 1", "tap BigMap/backGround", "wait 3" }, commands));
    }

    // The device's copy of the config tables (in the run's folder, where the start looks first),
    // with one cell of a table changed (every place it is found).
    internal static void Table(GameRun game, string table, string from, string to)
    {
        string config = Path.Combine(game.Folder, "Resources", "Config");
        if (!Directory.Exists(config))
        {
            Directory.CreateDirectory(config);
            foreach (string file in Directory.GetFiles(Path.Combine(Program.FindResources(), "Config")))
            {
                File.Copy(file, Path.Combine(config, Path.GetFileName(file)));
            }
        }
        string path = Path.Combine(config, table + ".txt");
        string text = File.ReadAllText(path);
        Assert.Contains(from, text);
        File.WriteAllText(path, text.Replace(from, to));
    }

    static void AssertAll(string text, params string[] parts)
    {
        foreach (string part in parts)
        {
            Assert.Contains(part, text);
        }
    }

    [Fact]
    public void BigMapOpensTheRegionUnderTheTapRefusesLockedOnesAndGoesBack()
    {
        GameRun game = Saved("i CurrentProgressMap 1", "i CurrentProgressMap2 35");
        // Red (right third) is region 2, still locked; green (left third) is region 1.
        string shown = game.Play("wait 5", "tap startGame", "wait 1", "tap BigMap/backGround 800 300",
            "tap BigMap/backGround 100 300", "wait 3", "show");
        AssertAll(shown, "[SmallMap]", "markTag \"31\"");
        Assert.DoesNotContain("markTag \"61\"", shown);

        shown = game.Play("wait 5", "tap startGame", "wait 1", "tap BigMap/forward", "show");
        Assert.Contains("[Login]", shown);
        Assert.DoesNotContain("[BigMap]", shown);
    }

    [Fact]
    public void BigMapModeShowsItsStarNeedAndOpensFightBeforeOnlyWithEnoughStars()
    {
        GameRun game = Saved("i CurrentProgressMap2 11", "s StarNum 12,0,0,0,0");
        string shown = game.Play("wait 5", "tap startGame", "wait 1", "press escapeMode", "show",
            "release escapeMode", "show", "press coinMode", "release coinMode", "wait 1", "show");
        AssertAll(shown, "needStar \"12/20\"", "levelName \"Coin Mode\"", "remarkValue0 \"酷跑距离:\"");
        Assert.DoesNotContain("Escape Mode", shown);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void SmallMapShowsLevelsAndItsStarRewardGivesCrystalsThatAreKept()
    {
        GameRun game = Saved("i CurrentProgressMap2 11", "s StarNum 12,0,0,0,0", "i starsL 1", "s StarC 0,True,False,True/");
        // The next milestone gives coins: the claim still names the crystals it gave.
        Table(game, "BigPass", "0,10,20,30,40,3;3;", "0,10,20,30,40,3;0;");
        string shown = FromSmallMap(game, "show", "tap SmallMap/reward", "show");
        AssertAll(shown,
            "Level1/levelPrefab(Clone): stars0 [Icon_star1], stars1 [Icon_star2], stars2 [Icon_star1], button [Level_Forest_normal] (enabled)",
            "imgLock [Icon_lock], markTag \"12\"", "button [Level_Forest_disable] (disabled), markTag \"14\"",
            "Level13: firstLevelPath120 [Icon_point_normal]", "toTopText \"Crystal*10\"");
        // The next milestone needs 25 stars.
        Assert.Contains("haveStar \"25\"\n  reward (disabled)", shown.Replace("\r", ""));
        Assert.Contains("RewardRecord\t1,0,0,0,0", game.Saved);

        // Next session, at the region's last milestone: its claim names the 50 crystals it gives,
        // on top of the 10 kept, and the chest goes off.
        game.Saved = game.Saved.Replace("RewardRecord\t1,", "RewardRecord\t4,").Replace("StarNum\t12,", "StarNum\t90,");
        shown = FromSmallMap(game, "show", "tap SmallMap/reward", "show");
        AssertAll(shown, "gemNum \"10\"", "toTopText \"Crystal*50\"", "gemNum \"60\"");
        Assert.Contains("haveStar \"90\"\n  reward (disabled)", shown.Substring(shown.LastIndexOf("[SmallMap]")).Replace("\r", ""));
    }

    [Fact]
    public void SmallMapLevelOpensFightBeforeLockedLevelsRefuseAndThePaidLevelAsksToBeBought()
    {
        GameRun game = Saved("i CurrentProgressMap2 11");
        const string level14 = "Level14/levelPrefab(Clone)/button", level12 = "Level12/levelPrefab(Clone)/button";
        string shown = FromSmallMap(game, "press " + level14, "release " + level14, "show", "press " + level12, "release " + level12, "show",
            "tap GameMessage/cancel", "press " + Level2, "release " + Level2, "wait 1", "show");
        Assert.DoesNotContain("[FightBefore]", shown.Split("[Main]")[1]);
        Assert.DoesNotContain("Forest 14", shown);
        AssertAll(shown, "充值6人民币可解锁全部关卡", "levelName \"Forest 2\"", "info1: infoValue1 \"64秒\"",
            "giantType \"Stone Giant\"", "passTime \"92秒\"");
    }

    [Fact]
    public void FightBeforeBuysItemsWithCoinsThroughBuyRuneButNotGemsItCannotPay()
    {
        GameRun game = Saved("i CurrentProgressMap2 11");
        string shown = FromSmallMap(game, "press " + Level2, "release " + Level2, "wait 1", "tap itemPrefab(Clone)", "show",
            "tap BuyRune/addBuynum", "tap BuyRune/gem", "tap BuyRune/coin", "show");
        AssertAll(shown, "itemName \"Speed Stone\"", "gem (disabled)", "coinNum \"3600\"", "runNum0 \"2\"");
        AssertAll(game.Saved, "Coin\t3600", "Crystal\t0", "BagsID\t6\n", "BagsCount\t2\n");
    }

    [Fact]
    public void StartWithABeforePlotPlaysItsLinesThenLoadsTheLevel()
    {
        GameRun game = Saved("i CurrentProgressMap2 11");
        string shown = FromSmallMap(game, "press " + Level1, "release " + Level1, "wait 1", "tap startFight",
            "tap Plot/background", "show", "tap Plot/nextBack", "show", "tap Plot/beginBack", "show");
        AssertAll(shown, "beginHead <Head_Blade>", "nextHead <Head_Ranger>", "nextName [Name_Ranger]",
            "nextTalk \"Then we run. Fast.\"", "beginTalk \"And strike where they are weak");
        string last = shown.Substring(shown.LastIndexOf("beginTalk"));
        Assert.Contains("[Loading]", last);
        Assert.DoesNotContain("[Plot]", last);

        shown = FromSmallMap(game, "press " + Level1, "release " + Level1, "wait 1", "tap startFight", "tap Plot/skip", "show");
        Assert.Contains("[Loading]", shown);
        Assert.DoesNotContain("[Plot]", shown);

        // A plot of a single line, speaker and head ends on the first tap.
        Table(game, "Plot", "Then we run. Fast.;And strike where they are weak: the ankle and the neck and the waist and the chest.", ";");
        Table(game, "Plot", ",Blade;Ranger;Blade;", ",Blade;;;");
        Table(game, "Plot", ",0;1;0;", ",0;-1;-1;");
        shown = FromSmallMap(game, "press " + Level1, "release " + Level1, "wait 1", "tap startFight", "show", "tap Plot/background", "show");
        Assert.Contains("beginTalk \"The giants have come down from the mountains.\"", shown);
        last = shown.Substring(shown.LastIndexOf("beginTalk"));
        Assert.Contains("[Loading]", last);
        Assert.DoesNotContain("[Plot]", last);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void LoadingFollowsTheSceneLoadAndClosesWhenItIsDone()
    {
        GameRun game = Saved("i CurrentProgressMap2 11");
        string shown = FromSmallMap(game, "press " + Level2, "release " + Level2, "wait 1", "tap startFight", "show", "wait 1", "show");
        int loading = shown.IndexOf("[Loading]");
        Assert.True(loading >= 0, shown);
        Assert.Contains("rate \"50%\"", shown);
        Assert.DoesNotContain("[FightBefore]", shown.Substring(loading));
        Assert.Equal(loading, shown.LastIndexOf("[Loading]"));
    }
}
