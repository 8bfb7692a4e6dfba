/*
 * Plays the title screen and the hub through GameRun command lists, then checks the printed screen
 * dumps, the saved data and the error log. Many tests reach the hub with PlayFromMain. The others
 * use their own commands, or set game.Saved first so that start skips the opening. InOrder and
 * Last are the two lookups the assertions rely on: one checks that texts come in sequence, the
 * other cuts the output to the final dump of one screen.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static GameRun;

/// <summary>
/// The title screen and the hub, played through the start: Login, the opening story, Main and its
/// buttons, SystemSet, Team, UIHelp, the exit dialog, the mask, the guide hand and the rising notice.
/// </summary>
public class TitleTests
{
    // The title shows at about 2 s and takes the start 2.45 s later; the opening lasts about 27 s.
    static readonly string[] ToMain = { "wait 5", "tap startGame", "wait 28" };

    /// <summary>
    /// Runs ToMain first, so every given command runs with Main already showing.
    /// </summary>
    static string PlayFromMain(GameRun game, params string[] commands)
    {
        return game.Play(Concat(ToMain, commands));
    }

    // Each part must be found after the one before it.
    static void InOrder(string shown, params string[] parts)
    {
        // at moves past each match, so a part listed twice must occur twice, and matches may not
        // overlap. Example: parts "x=0", "x=200" against "x=200 x=0" fail, because the search for
        // x=200 starts after the x=0 at index 6.
        int at = 0;
        foreach (string part in parts)
        {
            int i = shown.IndexOf(part, at);
            Assert.True(i >= 0, "missing in order: " + part + "\n" + shown);
            at = i + part.Length;
        }
    }

    // The last printed block from the given screen on.
    static string Last(string shown, string screen)
    {
        // LastIndexOf ignores earlier dumps of the screen; the returned text also holds whatever
        // was printed after it.
        int i = shown.LastIndexOf(screen);
        Assert.True(i >= 0, screen + "\n" + shown);
        return shown.Substring(i);
    }

    [Fact]
    public void OpeningEndsInMainWithPlayerDataAndLockedRoster()
    {
        GameRun game = new GameRun();
        string shown = PlayFromMain(game, "show");
        Assert.Contains("[SmallMap]", shown);
        Assert.Contains("coinNum \"4000\"", shown);
        Assert.Contains("gemNum \"0\"", shown);
        Assert.Contains("redSoul =1", shown);
        Assert.Contains("heroHead <Head_Blade>", shown);
        Assert.Contains("itemPlayerIcon4 <Head_Valkyrie>", shown);
        // Only the first hero is owned; the sixth slot is for pets only.
        Assert.DoesNotContain("lockmark0", shown);
        Assert.Contains("lockmark4 [Icon_lock]", shown);
        Assert.DoesNotContain("itemPlayerIcon5", shown);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void RosterSwitchesToPetsAndOpensHeroDetail()
    {
        string shown = PlayFromMain(new GameRun(), "tap Main/itemPlayer1", "show", "tap Main/btnPet", "show",
            "tap Main/itemPlayer0", "show");
        // The order ties each text to its show: the buy dialog of hero 1 with its gem price, then
        // the pet tab pressed with the sixth icon, then the Fox detail.
        InOrder(shown, "[BuyHero]", "heroGemWorth \"50\"", "heroName \"Ranger\"", "btnPet: Background [But_chongwu_pressed]",
            "itemPlayerIcon5 <Head_Phoenix>", "lockmark0 [Icon_lock]", "heroName \"Fox\"");
        // Fox is not sold for gems: no price is shown, not even Ranger's.
        Assert.DoesNotContain("heroGemWorth", Last(shown, "[BuyHero]"));
    }

    [Fact]
    public void MainButtonsOpenTheirScreensAndMallTabs()
    {
        string shown = PlayFromMain(new GameRun(), "tap Main/ranking", "show", "tap Main/skill", "show",
            "tap Main/weapon", "show", "tap Main/rune", "show", "tap Main/addSoul", "show", "tap Main/coin",
            "show", "tap Main/addGem", "show", "tap Main/btnShop", "show");
        // The three currency buttons open the mall on different tabs: addSoul on tab 2, coin on
        // tab 1 and addGem on tab 0, before btnShop opens the shop.
        InOrder(shown, "[UIRanking]", "[Skill]", "[Weapon]", "[Rune]", "iconTag2 [Icon_2_active]",
            "iconTag1 [Icon_1_active]", "iconTag0 [Icon_0_active]", "[UIShop]");
    }

    [Fact]
    public void ArrowsScrollTheRosterWithinItsBounds()
    {
        GameRun game = new GameRun();
        // With saved progress, start skips the opening, so a one-second wait already reaches Main.
        game.Saved = "i\tCurrentProgressMap2\t3\n";
        string shown = game.Play("wait 5", "tap startGame", "wait 1", "tap Main/leftMove", "show",
            "tap Main/rightMove", "tap Main/rightMove", "show", "tap Main/rightMove", "tap Main/rightMove",
            "tap Main/rightMove", "show", "tap Main/leftMove", "show");
        // Worked trace: a left tap at the start stays at 0, two rights give 200, three more stop
        // at 400, and one left gives 300. So each tap moves 100 and the roster is held between 0
        // and 400.
        InOrder(shown, "x=0", "x=200", "x=400", "x=300");
    }

    [Fact]
    public void PressingTheSoulBarsShowsTheTipUntilRelease()
    {
        string shown = PlayFromMain(new GameRun(), "press Main/redSoul", "show", "release Main/redSoul", "show");
        // The first show has the tip values; after the release, the last Main dump must not
        // contain the panel.
        InOrder(shown, "tipPanel: tipRed0 \"100\", tipRed1 \"20\", tipRed2 \"0/8\", tipRed3 \"9\", tipBlue0 \"100\"");
        Assert.DoesNotContain("tipPanel", Last(shown, "[Main]"));
    }

    [Fact]
    public void SettingsAreSavedAndShownNextSession()
    {
        GameRun game = new GameRun();
        PlayFromMain(game, "tap Main/set", "drag SystemSet/musicPower -100 0", "drag SystemSet/soundPower -100 0",
            "tap SystemSet/cutSound", "drag SystemSet/volume -25 0", "tap SystemSet/habit");
        // Saved is read after the first session ends; the second session below starts from these
        // values.
        string saved = game.Saved;
        Assert.Contains("Music\t0", saved);
        Assert.Contains("Sound\t0", saved);
        Assert.Contains("Volume\t0.625", saved);
        Assert.Contains("LeftHand\t0", saved);

        // A new session on the same GameRun must show every setting from the saved data:
        // right-hand icon, both switches off, volume 0.625.
        string shown = Last(PlayFromMain(game, "tap Main/set", "show"), "[SystemSet]");
        Assert.Contains("habit: Background [Icon_Righthand]", shown);
        Assert.Contains("soundBack [Icon_guan]", shown);
        Assert.Contains("musicBack [Icon_guan]", shown);
        Assert.Contains("volume =0.625", shown);
    }

    [Fact]
    public void SwitchesFlipOnlyPastTheMiddleAndVolumeStaysInRange()
    {
        GameRun game = new GameRun();
        // addSound brings the volume to 1. A -50 drag leaves music on and a further -70 drag turns
        // it off. Nine cutSound taps then bring the volume to 0, and the saved 0 shows it goes no
        // lower.
        string shown = PlayFromMain(game, "tap Main/set", "tap SystemSet/addSound", "drag SystemSet/musicPower -50 0",
            "show", "drag SystemSet/musicPower -70 0", "tap SystemSet/cutSound", "tap SystemSet/cutSound",
            "tap SystemSet/cutSound", "tap SystemSet/cutSound", "tap SystemSet/cutSound", "tap SystemSet/cutSound",
            "tap SystemSet/cutSound", "tap SystemSet/cutSound", "tap SystemSet/cutSound", "show");
        InOrder(shown, "musicBack [Icon_kai]", "volume =1", "musicBack [Icon_guan]", "volume =0");
        // (?m) with ^ and $ makes each pattern match one whole saved line, so 0.5 or 10 would not
        // pass; \r? accepts Windows line endings.
        Assert.Matches(@"(?m)^f\tVolume\t0\r?$", game.Saved);
        Assert.Matches(@"(?m)^i\tMusic\t0\r?$", game.Saved);
    }

    [Fact]
    public void TeamAndHelpReturnWhereTheyCameFromAndTheOpeningReplays()
    {
        GameRun game = new GameRun();
        string shown = game.Play("wait 5", "tap about", "show", "tap Team(Clone)/forward", "show",
            "tap playbackAnimation", "wait 1", "show", "wait 27", "tap Main/help", "show",
            "tap Help(Clone)/reward", "show", "tap Main/set", "tap SystemSet/aboutUS", "show", "key Escape", "show");
        // Team opened from Login goes back to Login, and the one opened from SystemSet goes back
        // to Main. playbackAnimation replays the story, and the 27-second wait lets it end in Main
        // before help.
        InOrder(shown, "[Team] UI Root/Team(Clone)", "[Login]", "[UIStory]", "[UIHelp] UI Root/Help(Clone)",
            "[Main]", "[SmallMap]", "[Team] UI Root/Team(Clone)", "[Main]", "[SmallMap]");
        Assert.DoesNotContain("[Team]", Last(shown, "[Main]"));
        Assert.DoesNotContain("[UIHelp]", Last(shown, "[Main]"));
        // Closing a panel made from a prefab frees the prefab the way the engine allows.
        Assert.DoesNotContain("UnloadAsset", game.Errors);
    }

    [Fact]
    public void ExitAsksFirstThenConfirmQuitsAndRatingIsSaved()
    {
        GameRun game = new GameRun();
        string shown = game.Play("wait 5", "tap ratingForGame", "key Escape", "show", "tap GameMessage/cancel", "show",
            "key Escape", "show", "tap GameMessage/cancel", "tap exitGame", "tap GameMessage/confirm", "show");
        // The first Escape raises the confirm dialog and cancel returns to Login; the second
        // Escape raises it again.
        InOrder(shown, "[GameMessage]", "textTip \"确认退出吗?\"", "[Login]", "[GameMessage]");
        // The game has quit: the last show prints nothing.
        Assert.Equal(3, Regex.Matches(shown, @"\[Login\]").Count);
        Assert.Contains("IsRating\t1", game.Saved);
    }

    [Fact]
    public void MaskTapClosesTheTopPanel()
    {
        // Splitting on [Main] leaves the text before the first Main header in piece 0, so pieces 1
        // to 5 are the five shows in order.
        string[] shows = PlayFromMain(new GameRun(), "tap Main/set", "show", "tap UIMask/background", "show",
            "tap Main/rune", "tap runeEvent3", "tap strengThen", "show", "tap UIMask/background", "show",
            "tap UIMask/background", "show").Split("[Main]");
        Assert.Contains("[SystemSet]", shows[1]);
        Assert.DoesNotContain("[SystemSet]", shows[2]);
        // Over a second-layer panel the first tap closes that panel, the next the one beneath.
        Assert.Contains("[BuyTip]", shows[3]);
        Assert.Contains("[Rune]", shows[4]);
        Assert.DoesNotContain("[BuyTip]", shows[4]);
        Assert.DoesNotContain("[Rune]", shows[5]);
    }

    [Fact]
    public void GuideHandPassesItsTapToTheFirstLevel()
    {
        // The hand covers the first level's button: tapping it opens the fight preparation of
        // Forest 1.
        string shown = PlayFromMain(new GameRun(), "show", "tap UIGuide/objHand", "show");
        InOrder(shown, "[UIGuide]", "[FightBefore]", "levelName \"Forest 1\"");
    }

    [Fact]
    public void StarRewardRaisesANoticeThatGoesAway()
    {
        GameRun game = new GameRun();
        // With 10 stars saved, the notice text ends in *10, and 1.5 s later the last UIToTop dump
        // no longer has it.
        game.Saved = "s\tStarNum\t10,0,0,0,0\n";
        string shown = PlayFromMain(game, "tap SmallMap/reward", "show", "wait 1.5", "show");
        InOrder(shown, "[UIToTop]", "toTopText \"", "*10\"");
        Assert.DoesNotContain("toTopText", Last(shown, "[UIToTop]"));
    }

    [Fact]
    public void StartWaitsForTheIntroAndSkipsTheOpeningWithProgress()
    {
        GameRun game = new GameRun();
        game.Saved = "i\tCurrentProgressMap2\t3\n";
        // The first tap comes at 3 s, before the title accepts taps, so the first show is still
        // Login. The second tap, with saved progress, goes to Main and the big map without the
        // story.
        string shown = game.Play("wait 3", "tap startGame", "show", "wait 2", "tap startGame", "show");
        InOrder(shown, "[Login]", "[Main]", "[BigMap]");
        Assert.DoesNotContain("[UIStory]", shown);
        Assert.Single(Regex.Matches(shown, @"\[Login\]"));
    }
}
