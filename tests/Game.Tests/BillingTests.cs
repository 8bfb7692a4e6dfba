using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Real-money purchases: the payment stand-in answers unpaid, so these runs go through GameRun.
public class BillingTests
{
    // A device whose player has cleared level 11, so level 12 (index 11, the paid one) is open.
    static GameRun AtLevel12()
    {
        GameRun game = new GameRun();
        game.Saved = "i\tCurrentProgressMap2\t10\n";
        return game;
    }

    // Main's coin button opens the mall on its coins tab; its card asks, then nothing is granted.
    [Fact]
    public void UnpaidMallCardAsksThenGrantsNothing()
    {
        GameRun game = new GameRun();
        string shown = game.Play("wait 5", "tap startGame", "wait 28", "tap addCoin", "show", "tap Buy", "show",
            "tap GameMessage/confirm", "wait 1", "show");
        Assert.Contains("iconTag1 [Icon_1_active]", shown);
        Assert.Contains("itemCount \"x5000\"", shown);
        Assert.Contains("textTip \"确定要购买吗?\"", shown);
        string after = shown.Substring(shown.LastIndexOf("[Main]"));
        Assert.DoesNotContain("[GameMessage]", after);
        Assert.Contains("coinNum \"4000\"", after);
        Assert.Contains("gemNum \"0\"", after);
        Assert.DoesNotContain("Coin\t", game.Saved);
        Assert.DoesNotContain("Crystal", game.Saved);
        Assert.DoesNotContain("Exception", game.Errors);
        Assert.DoesNotContain("Payment answer", game.Errors);
    }

    [Fact]
    public void UnpaidLevel12StaysUnboughtAndAsksAgain()
    {
        GameRun game = AtLevel12();
        string shown = game.Play("wait 5", "tap startGame", "wait 2", "tap BigMap/backGround", "wait 1",
            "press Level12/levelPrefab(Clone)/button", "release Level12/levelPrefab(Clone)/button",
            "tap GameMessage/confirm", "wait 1",
            "press Level12/levelPrefab(Clone)/button", "release Level12/levelPrefab(Clone)/button", "show");
        Assert.Contains("[GameMessage]", shown);
        Assert.Contains("充值6人民币可解锁全部关卡", shown);
        Assert.DoesNotContain("[FightBefore]", shown);
        Assert.DoesNotContain("IsBuyScene", game.Saved);
    }
}

// The paid answer can only be set in-process. The game's statics (PureMVC facade, proxies) live for
// the whole process, so every in-process game run belongs in this one class.
public class InProcessGameTests
{
    static string Play(params string[] commands)
    {
        StringWriter shown = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(shown);
        try
        {
            foreach (string command in commands)
            {
                Program.Do(command.Split(' '));
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return shown.ToString();
    }

    [Fact]
    public void PaidMallCardLevel12AndSmsReviveGrantTheirGoods()
    {
        string folder = Directory.CreateTempSubdirectory("game-paid-").FullName;
        Engine.PlayerPrefsPath = Path.Combine(folder, "PlayerPrefs.txt");
        File.WriteAllText(Engine.PlayerPrefsPath, "i\tCurrentProgressMap2\t10\n");
        Engine.ResourcesPath = Program.FindResources();
        Scenes.Register();
        Engine.LoadScene(0);
        AndroidPayment.AnswerPaid = true;

        // The skill panel opened twice keeps one click handler on its upgrade buttons.
        Play("wait 5", "tap startGame", "wait 2", "tap Main/skill", "tap Skill/closeUI", "tap Main/skill", "tap Skill/closeUI");
        Skill skill = Engine.AllObjects.Select(go => go.GetComponent<Skill>()).First(s => s != null);
        UIImageButton upgrade = skill.gameObject.GetComponentsInChildren<UIImageButton>(true).First(b => b.name == "upgrade0");
        Assert.Single(upgrade.GetComponent<UIEventListener>().onClick.GetInvocationList());

        // Card 0 of the gems tab (60 crystals), then card 0 of the coins tab (mall id 5: 5000 coins).
        string shown = Play("tap gem", "tap Buy", "tap GameMessage/confirm", "wait 1",
            "tap iconTag1", "tap Buy", "tap GameMessage/confirm", "wait 1", "show");
        Assert.Contains("gemNum \"60\"", shown);
        Assert.Contains("coinNum \"9000\"", shown);
        Assert.Contains("i\tCrystal\t60", File.ReadAllText(Engine.PlayerPrefsPath));

        // A ranking reply whose account names are shorter than five characters shows them whole.
        UIRanking ranking = Engine.AllObjects.Select(go => go.GetComponent<UIRanking>()).First(r => r != null);
        ranking.RefreshMediator("EvnetGetRank", new XMVC.RankVO
        {
            MyRank = new XSocketClient.Charts.RankInfo { Rank = 2, Account = "abc", ScoreNum = 7 },
            Ranks = new[] { new XSocketClient.Charts.RankInfo { Rank = 1, Account = "bob", ScoreNum = 9 } },
        });
        string[] texts = ranking.gameObject.GetComponentsInChildren<UILabel>(true).Select(label => label.text).ToArray();
        Assert.Contains("abc", texts);
        Assert.Contains("bob", texts);

        // Level 12 bought: saved, two of each rune, and its button now opens FightBefore.
        shown = Play("tap Mall/closeUI", "tap BigMap/backGround", "wait 1",
            "press Level12/levelPrefab(Clone)/button", "release Level12/levelPrefab(Clone)/button",
            "tap GameMessage/confirm", "wait 1",
            "press Level12/levelPrefab(Clone)/button", "release Level12/levelPrefab(Clone)/button", "show");
        Assert.Contains("[FightBefore]", shown);
        string saved = File.ReadAllText(Engine.PlayerPrefsPath);
        Assert.Contains("i\tIsBuyScene\t1", saved);
        Assert.Contains("BagsCount\t2,2,2,2,2,2", saved);

        // A typed count of zero, letters or one too large for an int leaves the count and price.
        string price = Regex.Match(Play("tap itemPrefab(Clone)", "show"), "coinValue \"[0-9]+\"").Value;
        Assert.NotEmpty(price);
        UIInput input = Engine.AllObjects.Select(go => go.GetComponent<BuyRune>()).First(b => b != null).gameObject.GetComponentsInChildren<UIInput>(true).First();
        input.onSubmit("0");
        input.onSubmit("abc");
        input.onSubmit("99999999999");
        shown = Play("show");
        Assert.Contains("buyNum \"1\"", shown);
        Assert.Contains(price, shown);
        Play("tap BuyRune/exitUI");

        // Level 12 played until the giant kills the player twice: the first revive costs 40 of
        // the 60 crystals, the second is offered by SMS and, paid, gives what the paid revive grants.
        string full = HpRow(Play("tap startFight", "wait 2", "show"));
        shown = Play("wait 300", "tap GameMessage/confirm", "wait 300", "show", "tap GameMessage/confirm", "wait 1", "show");
        Assert.Contains("textTip \"是否使用短信复活？\"", shown);
        string after = shown.Substring(shown.LastIndexOf("[Fight]"));
        // Full HP again: at least the pips of the start (souls picked up since may have raised it).
        Assert.True(Regex.Matches(HpRow(after), "xue01").Count >= Regex.Matches(full, "xue01").Count, after);
        Assert.DoesNotContain("[GameMessage]", after);
        Assert.DoesNotContain("[PassLevel]", shown);
        Assert.Contains("i\tCrystal\t20", File.ReadAllText(Engine.PlayerPrefsPath));
        // Back in the fight: the spots the player taps take the giant's HP.
        string giant = Regex.Match(after, "giantHP \"[0-9]+\"").Value;
        shown = Play(BossTests.Fight(6).Concat(new[] { "show" }).ToArray());
        Assert.NotEqual(giant, Regex.Match(shown.Substring(shown.LastIndexOf("[Fight]")), "giantHP \"[0-9]+\"").Value);

        // No screen sets the hero again after the start, so a proxy is called once the run is over:
        // a device with two HP and two MP levels, owning heroes 0 and 1, counts the levels once.
        Engine.PlayerPrefsPath = Path.Combine(folder, "Hero.txt");
        File.WriteAllText(Engine.PlayerPrefsPath, "i\tHpLevel\t2\ni\tMpLevel\t2\ns\troles\t0,1\n");
        XMVC.PlayerInfoProxy proxy = new XMVC.PlayerInfoProxy("HeroTest");
        proxy.SetPlayer();
        // Hero 0: 9 HP and 100 MP, plus 1 + 1 HP and 10 + 10 MP for the levels.
        Assert.Equal(new[] { 11f, 120f }, new[] { proxy.PlayerInfo.MaxHp, proxy.PlayerInfo.MaxMp });
        proxy.SetPlayer(0);
        Assert.Equal(new[] { 11f, 120f }, new[] { proxy.PlayerInfo.MaxHp, proxy.PlayerInfo.MaxMp });
        proxy.SetPlayer(1);
        Assert.Equal(new[] { 10f, 130f }, new[] { proxy.PlayerInfo.MaxHp, proxy.PlayerInfo.MaxMp });
    }

    // The HUD's HP pips, e.g. "hpValue0 [Icon_xue01] hpValue1 [Icon_xue01] ...".
    static string HpRow(string shown)
    {
        return string.Join(" ", Regex.Matches(shown.Substring(shown.LastIndexOf("[Fight]")), @"hpValue\d+ \[\w+\]"));
    }
}
