using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

// The rules of a story run (level 5, whose Fight HUD has the boost and Attack buttons), played
// from the level's Start button. The run's lists are built in example/BattleScenes.cs: coins,
// souls and a roadside monster on the first screen; a symbol, coins, a hinder and a ledge on the
// second; long coin rows after them.
public class RunTests
{
    // A device past level 10 with two of each rune stone in the bag.
    static GameRun Game()
    {
        GameRun game = new GameRun();
        game.Saved = "i\tCurrentProgressMap2\t10\ns\tBagsID\t6,7,8,9,10,11\ns\tBagsCount\t2,2,2,2,2,2\n";
        return game;
    }

    static string[] Level5(params string[] more)
    {
        return SceneItemsTests.Level(5, more);
    }

    [Fact]
    public void PlayerJumpsTwiceAndBoostsOnMp()
    {
        GameRun game = Game();
        string[] shows = Shows(game.Play(Level5("wait 2", "show", "key Space", "wait 0.2", "show",
            "key Space", "wait 0.3", "show", "press whiff", "wait 0.5", "show", "release whiff", "wait 3", "show")));
        Assert.Contains("-4.9 Run", shows[0]);
        Assert.Contains(" JumpUp", shows[1]);
        Assert.Contains(" JumpAgain", shows[2]);
        // The boost (only in the air) spends MP, shown on the gas label; it refills on the ground.
        Assert.Contains(" SpeedUp", shows[3]);
        Match gas = Regex.Match(shows[3], "gasValue \"(\\d+)/(\\d+)\"");
        Assert.True(int.Parse(gas.Groups[1].Value) < int.Parse(gas.Groups[2].Value), shows[3]);
        gas = Regex.Match(shows[4], "gasValue \"(\\d+)/(\\d+)\"");
        Assert.Equal(gas.Groups[2].Value, gas.Groups[1].Value);
        Assert.Contains("-4.9 Run", shows[4]);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void EnoughCoinsOpenTheTimedHiddenArea()
    {
        GameRun game = Game();
        string[] shows = Shows(game.Play(Level5("wait 37", "show", "wait 6", "show", "wait 4", "show")));
        // Level 5 needs 68 coins: the hidden area stops the clock while the player runs on, then
        // puts the player back where it was entered.
        Assert.InRange(Label(shows[0], "coinNum"), 68, 75);
        Assert.Equal(Label(shows[0], "secondNum"), Label(shows[1], "secondNum"));
        // Its coin rows lie on the road, so the running player collects them.
        Assert.True(Label(shows[1], "coinNum") >= Label(shows[0], "coinNum") + 10, shows[1]);
        Assert.True(Label(shows[2], "distanceValue") > Label(shows[1], "distanceValue"), shows[2]);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void RoadsideMonsterWarnsAndDiesToTheAttackButton()
    {
        GameRun game = Game();
        string[] shows = Shows(game.Play(Level5("wait 6.3", "show", "tap Attack", "wait 0.5", "show")));
        Assert.Contains("npcWarning [npcWarning]", shows[0]);
        Assert.Contains("[Monster]", shows[0]);
        Assert.DoesNotContain("[Monster]", shows[1]);
        Assert.Contains("soulRemark [soulRemark]", shows[1]);
        // The coin pick-up's sprite sheet steps on while it plays; the kill's skill effect (Effect
        // table) has stepped past its first frame.
        Assert.Matches(@"^\d+$", Frame(shows[0], "Effect_Buff_XiJinXing"));
        Assert.NotEqual(Frame(shows[0], "Effect_Buff_XiJinXing"), Frame(shows[1], "Effect_Buff_XiJinXing"));
        Assert.Matches(@"^[1-7]$", Frame(shows[1], "Effect_Run(?:Kick|Slash)"));
    }

    [Fact]
    public void RuneUsesUpItsStoneAndDoublesCoins()
    {
        GameRun game = Game();
        string[] shows = Shows(game.Play(Level5("tap addCoin", "wait 2", "show")));
        // Rune 5 (coins count double) from the bag: the first row's coins after the tap count
        // twice (ten coins, a few of them passed before the tap).
        Assert.InRange(Label(shows[0], "coinNum"), 15, 20);
        Assert.Contains("BagsCount\t2,2,2,2,2,1", game.Saved);
    }

    [Fact]
    public void PauseResumesRetriesAndQuitsToTheMaps()
    {
        string[] pause = { "wait 2", "tap pauseGame", "wait 1", "show" };
        GameRun game = Game();
        string shown = game.Play(Level5(pause.Concat(new[] { "tap GameMessage/closeUI", "wait 2", "show" }).ToArray()));
        Assert.Contains("textTip \"是否退出\"", shown);
        string[] shows = Shows(shown);
        Assert.True(X(shows[1]) > X(shows[0]) + 9, shown);
        shows = Shows(Game().Play(Level5(pause.Concat(new[] { "tap GameMessage/confirm", "wait 2", "show" }).ToArray())));
        // Retry starts the run again from its beginning.
        Assert.True(X(shows[1]) < X(shows[0]), shows[1]);
        shown = Game().Play(Level5(pause.Concat(new[] { "tap GameMessage/cancel", "wait 2", "show" }).ToArray()));
        string after = shown.Substring(shown.LastIndexOf("[GameMessage]"));
        Assert.Contains("[SmallMap]", after);
        Assert.DoesNotContain("[Fight]", after);
    }

    [Fact]
    public void TapOnAJetPointJetsThePlayerToItsSpeedSymbolWhoseCountdownShowsAndATapElsewhereJumps()
    {
        // The first list's jet point floats at (11.25, 4), screen pixel (627, 576) just after
        // the start.
        GameRun game = Game();
        string[] shows = Shows(game.Play(Level5("show", "click 627 576", "show", "wait 0.6", "show", "wait 0.4", "show",
            "wait 4", "show", "click 627 576", "show", "wait 6", "show")));
        Assert.DoesNotContain("buffCountDown", shows[0]);
        Assert.Contains(" Jet", shows[1]);
        Assert.DoesNotContain("ChuFaDian", shows[1]);
        Assert.Matches(@"\[Player\] 11\.\d 3\.\d Jet", shows[2]);
        // Rune 6's buff 301 (10 s): one stack, a draining bar.
        Assert.Contains("buffValue \"1\"", shows[3]);
        Assert.InRange(Slider(shows[3], "buffCountDown"), 0.85f, 0.99f);
        Assert.InRange(Slider(shows[4], "buffCountDown"), 0.4f, 0.6f);
        // The point is used up: the same tap now only jumps.
        Assert.Contains(" JumpUp", shows[5]);
        Assert.DoesNotContain("buffCountDown", shows[6]);
        // The jet's trail steps through its sprite sheet during the jet and holds its frame once
        // ParticlePlay stops it on arrival; the speed buff's effect (Effect table) steps on.
        string trail = Frame(shows[2], "Effect_LianJi_JiaoHuai_02_TuoWei");
        Assert.Matches(@"^[1-7]$", trail);
        Assert.Equal(trail + " (stopped)", Frame(shows[5], "Effect_LianJi_JiaoHuai_02_TuoWei"));
        Assert.Matches(@"^\d+$", Frame(shows[5], "Effect_Speed"));
        Assert.NotEqual(Frame(shows[2], "Effect_Speed"), Frame(shows[5], "Effect_Speed"));
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void FallingIntoAPitEndsTheEndlessRun()
    {
        // The coin mode from BigMap (40 stars saved); its second stretch ends in a pit.
        GameRun game = new GameRun();
        game.Saved = "s\tStarNum\t40,0,0,0,0\n";
        string shown = game.Play("wait 5", "tap startGame", "wait 28", "tap forward", "wait 1", "press coinMode", "release coinMode",
            "wait 1", "tap startFight", "wait 21", "show", "wait 2", "show");
        // Below the road (y -4.6) the player falls through the floor line until the run ends.
        int cut = shown.IndexOf("[Player]");
        Assert.Matches(@"^\[Player\] 10\d\.\d -[5-6]\.\d JumpDown", shown.Substring(cut));
        Assert.DoesNotContain("[PassLevel]", shown.Substring(0, cut));
        Assert.Contains("recordName [Icon_tiaozhanshibai]", shown.Substring(cut));
        Assert.DoesNotContain("Exception", game.Errors);
    }

    // The frame an effect's sprite sheet shows, with " (stopped)" while it is stopped; null
    // without the effect.
    static string Frame(string show, string effect)
    {
        Match frame = Regex.Match(show, @"\[Effect\] " + effect + @"\(Clone\) frame (\d+(?: \(stopped\))?)");
        return frame.Success ? frame.Groups[1].Value : null;
    }

    static float Slider(string show, string name)
    {
        return float.Parse(Regex.Match(show, name + @" =([\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    static int Label(string show, string name)
    {
        return int.Parse(Regex.Match(show, name + " \"(\\d+)\"").Groups[1].Value);
    }
}
