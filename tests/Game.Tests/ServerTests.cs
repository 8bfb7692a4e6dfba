using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using static GameRun;

/// <summary>
/// The game server stand-in on the game's address (Config/Server) for the tests of this class.
/// </summary>
public sealed class ServerFixture : IDisposable
{
    private readonly Process server;

    public ServerFixture()
    {
        string dll = typeof(GameServer.Program).Assembly.Location;
        server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" 29000")
        {
            RedirectStandardOutput = true,
        });
        // Ready once it listens; later lines are read off so that its output never blocks it.
        using (ManualResetEventSlim listening = new ManualResetEventSlim())
        {
            server.OutputDataReceived += (sender, e) => listening.Set();
            server.BeginOutputReadLine();
            listening.Wait(30000);
        }
    }

    public void Dispose()
    {
        server.Kill();
        server.WaitForExit();
        server.Dispose();
    }
}

public class ServerTests : IClassFixture<ServerFixture>
{
    // From the title through the opening story to Main over the small map.
    static readonly string[] ToMain = { "wait 5", "tap startGame", "wait 30" };

    // Level 1 the first time: the guide has a rune bought with coins, then the start asks for the sign-in.
    static readonly string[] FirstFight = Concat(ToMain, new[] { "tap Level1/levelPrefab(Clone)/button", "wait 1",
        "tap itemPrefab(Clone)", "tap BuyRune/coin", "tap startFight", "wait 2" });

    static string DeviceAccount(GameRun game)
    {
        return File.ReadAllText(Path.Combine(game.Folder, "DeviceId.txt")).Trim().Substring(0, 5);
    }

    // The game logs in at start and sends its scores: the fight score a skill upgrade raises, and a
    // won level's level and stars. The ranking shows each tab's ranks from the server, the panel's
    // account among them, and goes back to Main.
    [Fact]
    public void ScoresReachTheServerAndTheRankingShowsEachTabsRanksThenGoesBackToMain()
    {
        new GameRun { Arguments = "NetTest" }.Play("tap Connect", "tap Reg", "wait 2", "tap Login", "wait 2", "tap Score", "wait 2");
        GameRun game = new GameRun();
        string shown = game.Play(Concat(BossTests.ToLevel1Boss, BossTests.Fight(120), new[] { "wait 2",
            "tap PassLevel/forward", "wait 1", "tap Main/skill", "tap upgrade0", "tap BuyTip/coin", "wait 2",
            "tap Main/ranking", "wait 2", "show", "tap byLevel", "wait 2", "show", "tap byStar", "wait 2", "show",
            "tap closeUI", "show" }));
        string saved = game.Saved;
        Assert.Contains("i\tCurrentProgressMap2\t0", saved);
        string account = DeviceAccount(game);
        string[] tabs = shown.Split("[UIRanking]");
        Assert.Equal(4, tabs.Length);
        Assert.Contains("itemOwn2 \"100\"", tabs[1]);
        Assert.Contains("playerName \"" + account + "\", playerValue \"100\"", tabs[1]);
        Assert.Contains("byLevel [But_yeqian_active]", tabs[2]);
        Assert.Contains("playerName \"" + account + "\", playerValue \"1\"", tabs[2]);
        Assert.Contains("itemOwn2 \"1\"", tabs[2]);
        // The star tab shows the stars saved for the level, and the panel's account on top.
        int stars = Regex.Matches(Regex.Match(saved, "StarC\t(.*)").Groups[1].Value, "True").Count;
        Assert.True(stars > 0, saved);
        Assert.Contains("byStar [But_yeqian_active]", tabs[3]);
        Assert.Contains("itemOwn1 \"" + account + "\"", tabs[3]);
        Assert.Contains("playerName \"" + account + "\", playerValue \"" + stars + "\"", tabs[3]);
        Assert.Contains("itemOwn2 \"" + stars + "\"", tabs[3]);
        Assert.Contains("0: playerRank \"1\", playerName \"hhhhh\", playerValue \"11123\"", tabs[3]);
        string back = shown.Substring(shown.LastIndexOf("[UIGuide]"));
        Assert.True(back.Contains("[Main]") && back.Contains("[SmallMap]") && !back.Contains("[UIRanking]"), shown);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void DailyAwardGrantsTodaysGiftOnceAndTheServerRefusesASecondClaim()
    {
        GameRun game = new GameRun();
        string shown = game.Play(Concat(FirstFight, new[] { "show", "tap awardReceive0", "show", "wait 2", "show" }));
        Assert.Contains("awardReceive0 (enabled)", shown);
        Assert.Contains("awardReceive1 (disabled)", shown);
        Assert.Contains("awardNum0 \"5555\"", shown);
        Assert.Contains("toTopText \"Coin5555\"", shown);
        Assert.Single(Regex.Matches(shown, @"\[DailyAward\]"));
        // 3800 coins after the rune, plus the gift.
        Assert.Contains("coinNum \"9355\"", shown);

        // The same device reinstalled: signed in today, so no award is offered.
        GameRun again = new GameRun();
        File.Copy(Path.Combine(game.Folder, "DeviceId.txt"), Path.Combine(again.Folder, "DeviceId.txt"));
        string second = again.Play(Concat(FirstFight, new[] { "show" }));
        Assert.Contains("[Plot]", second);
        Assert.DoesNotContain("[DailyAward]", second);
    }

    [Fact]
    public void NetTestPanelButtonsSendRequestsAndLogTheAnswers()
    {
        GameRun panel = new GameRun { Arguments = "NetTest" };
        string shown = panel.Play("tap Connect", "tap Reg", "wait 2", "tap Login", "wait 2", "tap Score", "wait 2",
            "tap Rank", "wait 2", "tap Getsignin", "wait 2", "tap signin", "wait 2", "tap signin", "wait 2",
            "tap share", "wait 2", "show", "tap Main", "wait 1", "show");
        Assert.Contains("(Connect) (Reg) (Login) (Score) (Rank) (Getsignin) (signin) (share) (Main)", shown);
        // The second sign-in of the day is refused with the same count.
        Assert.Contains("Login\\nGetSigninInfo0TrueSignin1Signin1CodeShare\\n\"", shown);
        Assert.Contains("Rank1AccounthhhhhScoreNum11123", panel.Errors);
        Assert.Contains("Err_MT_Signin_Today_Already", panel.Errors);
        // Main leaves the panel's scene.
        Assert.Single(Regex.Matches(shown, @"\[OnGUI\]"));
    }
}
