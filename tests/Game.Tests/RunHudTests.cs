using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

// The run's HUD against the data (HP in pips, rune buff icons), moving blocks and ledges, played
// from a level's Start button on a device past level 10.
public class RunHudTests
{
    static string[] Play(GameRun game, int level, params string[] more)
    {
        game.Saved = "i\tCurrentProgressMap2\t10\n";
        string[] shows = Shows(game.Play(SceneItemsTests.Level(level, more)));
        Assert.DoesNotContain("Exception", game.Errors);
        return shows;
    }

    // How many HP pips are lit.
    static int Pips(string show)
    {
        return Regex.Matches(show, @"hpValue\d+ \[Icon_xue01\]").Count;
    }

    [Fact]
    public void PickupsCountCoinsSoulsRaiseHpInPipsASymbolShowsItsBuffIconAndAHinderTakesAPip()
    {
        // Level 5: ten coins and two souls, then a rune symbol (coins count double), then a hinder.
        GameRun game = new GameRun();
        string[] shows = Play(game, 5, "wait 1", "show", "wait 2", "show", "wait 6", "show", "wait 1", "show", "wait 3.2", "show",
            "wait 0.2", "show", "wait 0.2", "show", "wait 0.2", "show", "wait 1", "show", "wait 1.2", "show");
        // The hero's 9 HP; the first red soul raises two HP levels of one HP each: 11 pips, "+2".
        Assert.Equal(9, Pips(shows[0]));
        Assert.Equal(11, Pips(shows[1]));
        Assert.Contains("addRedText \"+2\"", shows[1]);
        // The first screen's ten coins; its red and blue souls raised the HP and MP levels.
        Assert.Contains("coinNum \"10\"", shows[2]);
        Assert.Contains("gasValue \"120/120\"", shows[2]);
        // The symbol's buff shows its icon in its rune's slot for the buff's 5 seconds, and
        // counts the next five coins double.
        Assert.DoesNotContain("buffItem", shows[1]);
        Assert.Contains("buffItem5 [Buff_Fortune]", shows[3]);
        Assert.Contains("coinNum \"20\"", shows[4]);
        // The hinder takes one HP: one pip.
        Assert.Contains(shows.Skip(4).Take(4), show => show.Contains("hpInfo \"-1\""));
        Assert.DoesNotContain("hpInfo", shows[8]);
        Assert.Equal(10, Pips(shows[8]));
        Assert.DoesNotContain("buffItem", shows[9]);
        // The raised levels are saved.
        Assert.Contains("i\tHpLevel\t", game.Saved);
        Assert.Contains("i\tMpLevel\t", game.Saved);
    }

    [Fact]
    public void MovingBlockRollsAtThePlayerAndHurts()
    {
        // Level 6's Scene row has a rolling stone sure to come with each screen's second list.
        string[] shows = Play(new GameRun(), 6, "wait 32", "show", "wait 1", "show", "wait 0.5", "show");
        Assert.DoesNotContain("[Block]", shows[0]);
        Match block = Regex.Match(shows[1], @"\[Block\] RollingStone\(Clone\) ([\d.]+)");
        Assert.True(block.Success, shows[1]);
        Assert.Contains("npcWarning [npcWarning]", shows[1]);
        // It rolled into the player: gone, one HP less.
        Assert.DoesNotContain("[Block]", shows[2]);
        Assert.Contains("hpInfo \"-1\"", shows[2]);
        Assert.Equal(Pips(shows[1]) - 1, Pips(shows[2]));
    }

    [Fact]
    public void LedgeHoldsThePlayerWhoJumpsOntoIt()
    {
        // Level 5's ledge (x 87.4-91.4, one unit above the floor) on the second screen.
        string[] shows = Play(new GameRun(), 5, "wait 15.3", "key Space", "wait 1.4", "show", "wait 0.4", "show", "wait 1.5", "show");
        Assert.Matches(@"\[Player\] 8\d\.\d -3\.9 Run", shows[0]);
        Assert.Matches(@"\[Player\] 9\d\.\d -3\.9 Run", shows[1]);
        // Past its end the player drops back to the floor.
        Assert.Contains(" -4.9 Run", shows[2]);
    }
}
