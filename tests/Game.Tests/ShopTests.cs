using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Upgrades and shops (runes, skills, weapons, heroes, the item shop and the mall), played from
/// the start: title, opening story, then the hub.
/// </summary>
public class ShopTests
{
    // From the title through the opening story to Main, then the given commands.
    static string Play(GameRun game, params string[] commands)
    {
        string shown = game.Play(new[] { "wait 5", "tap startGame", "wait 28" }.Concat(commands).ToArray());
        Assert.DoesNotContain("Exception", game.Errors);
        return shown;
    }

    // What the last `show` printed (Main, the hub, stays open under every screen here).
    static string Last(string shown)
    {
        return shown.Substring(shown.LastIndexOf("[Main]"));
    }

    [Fact]
    public void RuneStrengthenedWithCoinsAndShortOfGemsLeadsToMall()
    {
        GameRun game = new GameRun();
        string shown = Play(game, "tap rune", "tap runeEvent3", "tap strengThen", "tap BuyTip/coin", "show",
            "tap strengThen", "tap BuyTip/gem", "show", "tap goMall", "show", "tap Mall/rightMove", "show");
        int gemTip = shown.IndexOf("tipText \"宝石不足,去商城吧\"");
        Assert.True(gemTip > 0, shown);
        string upgraded = shown.Substring(0, gemTip);
        Assert.Contains("runeName \"Reach Rune\"", upgraded);
        Assert.Contains("showLevel \"Lv2\"", upgraded);
        Assert.Contains("coinNum \"3000\"", upgraded);
        Assert.Contains("iconTag0 [Icon_0_active]", Last(shown));
        // Five cards: the move button scrolls the list one card to the left.
        Assert.Contains("uiDragablePanel x=-196", Last(shown));
        Assert.Contains("Runes\t1,1,1,2,1,1", game.Saved);
        Assert.Contains("Coin\t3000", game.Saved);
    }

    [Fact]
    public void SkillUpgradedWithCoinsShowsNextLevel()
    {
        GameRun game = new GameRun();
        string shown = Play(game, "tap Main/skill", "tap upgrade0", "tap BuyTip/coin", "show", "tap attackArea2", "show");
        string upgraded = shown.Substring(0, shown.LastIndexOf("[Main]"));
        Assert.Contains("skillLevel0 \"Lv2\"", upgraded);
        Assert.Contains("skillRemark0 \"A rising cut at the giant's neck (Lv2: x3 damage)\"", upgraded);
        Assert.Contains("skillName0 \"Waist Spin\"", Last(shown));
        Assert.Contains("Skills\t0,8,16,25,32,40,", game.Saved);
        Assert.Contains("Coin\t3000", game.Saved);
    }

    [Fact]
    public void GunSkillLearntThenUpgraded()
    {
        GameRun game = new GameRun();
        string shown = Play(game, "tap Main/weapon", "tap upgrade0", "tap BuyTip/coin", "tap upgrade0", "tap BuyTip/coin", "show");
        Assert.Contains("skillLevel0 \"Lv2\"", Last(shown));
        Assert.Contains("skillRemark0 \"Coins fly to you from 3 units\"", Last(shown));
        Assert.Contains("PassiveSkillLevel\t2", game.Saved);
        Assert.Contains("Coin\t2500", game.Saved);
    }

    // Six fragments from the shop (with no item on sale), forged in the Forge, equipped, and still
    // so after a restart.
    [Fact]
    public void WeaponForgedFromShopFragmentsAndEquipped()
    {
        GameRun game = new GameRun();
        // No item is on sale in the shop's top row; the fragments below still are.
        MapTests.Table(game, "Stuff", ",1,100", ",0,100");
        string[] buy = Enumerable.Range(0, 6)
            .SelectMany(i => new[] { "tap Item01/fragment" + i + "/execute" + i, "tap BuyRune/coin" }).ToArray();
        string shown = Play(game, new[] { "tap btnShop" }.Concat(buy).Concat(new[] {
            "tap UIShop/closeUI", "tap Main/weapon", "show", "tap forge1", "tap WeaponIofo/forge", "show", "tap forgebut",
            "tap weaponItem1", "tap GameMessage/confirm2", "tap forge1", "show" }).ToArray());
        Assert.Contains("weaponState1 [Icon_kehecheng]", shown);
        Assert.Contains("forgebut (enabled)", shown);
        Assert.Contains("weaponState1 [Icon_yizhuangbei]", Last(shown));
        Assert.Contains("weaponState0 [Icon_weizhuangbei]", Last(shown));
        // The weapon that was short of fragments is no longer gray once forged; the next still is.
        Assert.Contains("weaponIcon1 [Weapon_1]", Last(shown));
        Assert.DoesNotContain("weaponIcon1 [Weapon_1] (gray)", Last(shown));
        Assert.Contains("weaponIcon2 [Weapon_2] (gray)", Last(shown));
        Assert.Contains("textBuff \"武器伤害提升10%\"", Last(shown));
        Assert.Contains("WeaponsID\t0,1", game.Saved);
        Assert.Contains("Coin\t400", game.Saved);

        shown = Play(game, "tap Main/weapon", "show");
        Assert.Contains("weaponState1 [Icon_yizhuangbei]", Last(shown));
    }

    [Fact]
    public void WeaponUpgradedInItsDetail()
    {
        GameRun game = new GameRun();
        string shown = Play(game, "tap Main/weapon", "tap forge0", "tap WeaponIofo/upgrade", "tap BuyTip/coin", "tap forge0", "show");
        Assert.Contains("textBuff \"武器伤害提升20%\"", Last(shown));
        Assert.Contains("WeaponsLevel\t2", game.Saved);
        Assert.Contains("Coin\t3000", game.Saved);
    }

    [Fact]
    public void PetBoughtWithCoinsThenEquippedAndShortOfGemsLeadsToMall()
    {
        GameRun game = new GameRun();
        string shown = Play(game, "tap btnPet", "tap itemPlayer0", "show", "tap notexistPanel/coin", "tap itemPlayer0", "show",
            "tap existPanel/equip", "tap itemPlayer1", "tap notexistPanel/gem", "show", "tap GameMessage/confirm", "show");
        int owned = shown.IndexOf("coinNum \"1000\"");
        Assert.True(owned > 0, shown);
        Assert.Contains("heroCoinWorth \"3000\"", shown.Substring(0, owned));
        Assert.DoesNotContain("heroCoinWorth", shown.Substring(owned, shown.IndexOf("目前没有足够的货币") - owned));
        Assert.Contains("iconTag0 [Icon_0_active]", Last(shown));
        Assert.Contains("pets\t5", game.Saved);
        Assert.Contains("defaultPet\t5", game.Saved);
    }

    [Fact]
    public void ShopItemsBoughtInNumbers()
    {
        GameRun game = new GameRun();
        string shown = Play(game, "tap btnShop", "show", "tap Item06/execute", "tap addBuynum", "tap addBuynum", "show", "tap BuyRune/coin", "show");
        Assert.Contains("Item11: imgRune [Stone_Fortune], labName \"Fortune Stone\"", shown);
        Assert.Contains("labName0 \"Iron Sword Fragment 1\"", shown);
        Assert.Contains("buyNum \"3\"", shown);
        Assert.Contains("coinValue \"600\"", shown);
        Assert.Contains("coinNum \"3400\"", Last(shown));
        Assert.Contains("BagsID\t6", game.Saved);
        Assert.Contains("BagsCount\t3", game.Saved);
    }

    // A saved purse of 20000 coins: four strengthenings take a rune to its top level (1000 + 2000 + 3500 + 5000 coins), where the
    // button is disabled.
    [Fact]
    public void RuneStopsAtTopLevel()
    {
        GameRun game = new GameRun();
        game.Saved = "i\tCoin\t20000\n";
        string[] strengthen = { "tap strengThen", "tap BuyTip/coin" };
        string shown = Play(game, new[] { "tap rune" }.Concat(Enumerable.Repeat(strengthen, 4).SelectMany(s => s)).Concat(new[] { "show" }).ToArray());
        Assert.Contains("showLevel \"Lv5\"", Last(shown));
        Assert.Contains("strengThen (disabled)", Last(shown));
        Assert.Contains("Runes\t5,1,1,1,1,1", game.Saved);
        Assert.Contains("Coin\t8500", game.Saved);
    }
}
