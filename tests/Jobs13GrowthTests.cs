using System;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using GameHost;
using GameServer;
using UnityStandIn;
using UnityEngine.UI;
using Xunit;

// Growth jobs (J34-J38) played the way the host plays them: enhance a stat with gold and with level points, awakening, treasure, relic.
[Collection("Game")]
public class Jobs13GrowthTests : IDisposable
{
    public Jobs13GrowthTests()
    {
        string saves = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Boot.Start(new Settings { SaveDir = saves, Quiet = true });
    }

    public void Dispose()
    {
        Boot.Stop();
    }

    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    static FieldInfo Field(object o, string name)
    {
        for (Type t = o as Type ?? o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(name);
    }

    static object Get(object o, string name) { return Field(o, name).GetValue(o is Type ? null : o); }

    static void Set(object o, string name, object v) { Field(o, name).SetValue(o, v); }

    static bool RunUntil(Func<bool> done, float limit)
    {
        for (float t = 0; t < limit && !done(); t += 0.5f) Boot.Run(0.5f);
        return done();
    }

    static string Screen() { return string.Join("\n", Commands.Screen()); }

    static Slot Account { get { return Boot.Server.State.Current; } }

    static int Sent(string path) { return Boot.Server.Received.Count(r => r.Path.EndsWith(path)); }

    // Terms, guest login, server 1, then wait for play in GameScene (as JobTests.LogIn).
    static void LogIn()
    {
        Boot.Run(3);
        Commands.Run("MainMgr.CheckAllTermsInteractive");
        Commands.Run("MainMgr.TermsCheck");
        Boot.Run(2);
        Commands.Run("MainMgr.BtnLoginPress");
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/groupServer_2/txtSvNames_20: "), 10), "no server list");
        Commands.Run("MainMgr.SelectServerToggle 1");
        Commands.Run("MainMgr.ConfirmServer");
        Assert.True(RunUntil(() => EngineLoop.ActiveScene == "GameScene" && (bool)Get(typeof(SingleMgr), "B_PLAY"), 60), "play did not start");
    }

    static T Cell<T>(string list, int index) where T : class
    {
        EScrController c = (EScrController)Get(UnityEngine.Object.FindObjectOfType<EnhanceMgr>(), list);
        return c.scroller.GetCellViewsAtCellIndex(index) as T;
    }

    // ---- J34: enhance a stat with gold ----

    // Holds the first gold stat's button for `seconds`, then releases it.
    static EScrGoldEnchance HoldGold(float seconds)
    {
        Commands.Run("EnhanceMgr.OpenEnhance 0");
        Boot.Run(0.5f);
        EScrGoldEnchance cell = Cell<EScrGoldEnchance>("escrGold", 0);
        cell.OnBtnLvEnhanceDown();
        Boot.Run(seconds);
        cell.OnBtnLvEnhanceUp();
        return cell;
    }

    [Fact]
    public void J34_HoldToEnhanceAStatWithGold()
    {
        LogIn();
        BigInteger gold = DataHandler.Goods.gold;
        BigInteger price = EnhanceMgr.SSingleRecalcGoldPrice(1);
        HoldGold(1f);
        Assert.True(RunUntil(() => Sent("char/enhance/gold") == 1, 5), "char/enhance/gold not sent");
        Boot.Run(1);
        int lv = DataHandler.GetCharStat(1).level;
        Assert.True(lv >= 5, "level " + lv);
        Assert.Equal(lv, Account.Play.playCharEnhanceGold.First(x => x.sid == 1).lv);
        Assert.True(gold - DataHandler.Goods.gold >= price * lv / 2, "gold not paid");     // battle drops may come in between
        Assert.Contains("Cell0000/Unlock/txtLevel: Lv." + lv, Screen());
    }

    [Fact]
    public void J34_ARefusedGoldEnhanceRollsBackGoldAndLevels()
    {
        LogIn();
        BigInteger gold = DataHandler.Goods.gold;
        Account.Play.playCharEnhanceGold = Account.Play.playCharEnhanceGold.Where(x => x.sid != 1).ToArray();   // the server refuses stat 1
        HoldGold(1f);
        Assert.True(RunUntil(() => Sent("char/enhance/gold") == 1, 5), "char/enhance/gold not sent");
        Boot.Run(1);
        Assert.Equal(0, DataHandler.GetCharStat(1).level);
        Assert.InRange(DataHandler.Goods.gold - gold, 0, 300);     // refunded once (battle drops may add a little)
        Assert.Contains("Cell0000/Unlock/txtLevel: Lv.0", Screen());
    }

    // ---- J35: enhance a stat with level points ----

    // Gives the account points, logs in and holds the first point stat's button for a second.
    static void HoldPoint(int points)
    {
        Boot.Server.State.GetSlot(1).Play.playCurrency.point = points;
        LogIn();
        Commands.Run("EnhanceMgr.OpenEnhance 1");
        Boot.Run(0.5f);
        EScrLvPointEnchance cell = Cell<EScrLvPointEnchance>("escrPoint", 0);
        cell.OnBtnLvPointDown();
        Boot.Run(1f);
        cell.OnBtnLvPointUp();
        Assert.True(RunUntil(() => Sent("char/enhance/point") == 1, 5), "char/enhance/point not sent");
        Boot.Run(1);
    }

    [Fact]
    public void J35_HoldToEnhanceAStatWithLevelPoints()
    {
        HoldPoint(50);
        int lv = DataHandler.GetCharLvPoint(1).level;
        Assert.True(lv >= 5, "level " + lv);
        Assert.Equal(50 - lv, DataHandler.Goods.point);
        Assert.Equal(50 - lv, Account.Play.playCurrency.point);
        Assert.Equal(lv, Account.Play.playCharEnhancePoint.First(x => x.sid == 1).lv);
        int save = Boot.Server.Received.FindLastIndex(r => r.Path.EndsWith("user/save"));
        Assert.True(save >= 0 && save < Boot.Server.Received.FindIndex(r => r.Path.EndsWith("char/enhance/point")), "not saved first");
        Assert.Contains("escrPoint/scroller/Container/Cell0000/Unlock/txtLevel: Lv." + lv, Screen());
        Assert.Contains("GameUIMgr/txtLvPoint: " + (50 - lv), Screen());
    }

    [Fact]
    public void J35_ARefusedPointEnhanceGivesThePointsBackAndAFreshHoldWorks()
    {
        Slot slot = Boot.Server.State.GetSlot(1);
        TorbeLor.nIdLv[] rows = slot.Play.playCharEnhancePoint;
        slot.Play.playCharEnhancePoint = rows.Where(x => x.sid != 1).ToArray();    // the server refuses stat 1
        HoldPoint(50);
        Assert.Equal(0, DataHandler.GetCharLvPoint(1).level);
        Assert.Equal(50, DataHandler.Goods.point);
        Assert.Contains("escrPoint/scroller/Container/Cell0000/Unlock/txtLevel: Lv.0", Screen());

        slot.Play.playCharEnhancePoint = rows;       // the loading count was released: the next hold goes through
        EScrLvPointEnchance cell = Cell<EScrLvPointEnchance>("escrPoint", 0);
        cell.OnBtnLvPointDown();
        Boot.Run(0.2f);
        cell.OnBtnLvPointUp();
        Assert.True(RunUntil(() => Sent("char/enhance/point") == 2, 5), "second hold not sent");
        Boot.Run(1);
        Assert.Equal(DataHandler.GetCharLvPoint(1).level, rows.First(x => x.sid == 1).lv);
        Assert.True(DataHandler.GetCharLvPoint(1).level > 0);
    }

    // ---- J36: awakening ----

    static Toggle LockToggle(AwakenItem item) { return item.transform.Find("AwakenUnlock").Find("btnLock").GetComponent<Toggle>(); }

    // Three open awaken slots holding options (ids 1, 8, 15: Atk Base of rarity 1, 2, 3) and change stones, then the awaken tab.
    static AwakenItem[] OpenAwaken(int stones)
    {
        Slot slot = Boot.Server.State.GetSlot(1);
        slot.Play.playAwaken.awaken = 3;
        slot.Play.playAwaken.extras[0] = new[] { 1, 8, 15, -1, -1, -1 };
        slot.Play.playCurrency.changeStone = stones;
        LogIn();
        Commands.Run("EnhanceMgr.OpenEnhance 2");
        Boot.Run(0.5f);
        return (AwakenItem[])Get(UnityEngine.Object.FindObjectOfType<EnhanceMgr>(), "awakenItems");
    }

    [Fact]
    public void J36_AwakenSelectLockALineRerollAndAutoReroll()
    {
        AwakenItem[] items = OpenAwaken(1000);
        Assert.Contains("awakenItems0/AwakenUnlock/txtEffect: Atk Base", Screen());
        Cell<EscrAwakenItem>("escrAwaken", 1).OnBtnSelect();
        Assert.Equal(2, EnhanceMgr.GetSelected());
        Assert.True(Cell<EscrAwakenItem>("escrAwaken", 1).transform.Find("Unlock").Find("imgCurrent").gameObject.activeSelf);

        LockToggle(items[0]).isOn = true;      // tap the first line's lock: saved, and the reroll costs one more
        Assert.False(TorbeLor.cAwakenData.Load(null).awakenUnlock[0][0]);
        Assert.Contains("EnhanceMgr/txtRerollCost: 2", Screen());
        UnityEngine.Object.FindObjectOfType<EnhanceMgr>().OnBtnAwakenReroll();
        Assert.Equal(998, DataHandler.Goods.changeStone);
        Assert.Equal(1, DataHandler.AwakenSlot.extras[0][0]);

        // Auto reroll: want Atk Base at Hero or higher; it stops on a hit or when the stones run out, the locked line kept.
        Cell<EScrAbilityAutoReroll>("escrAutoOption", 0).ToggleSelect(true);
        RareityAutoReroll hero = ((RareityAutoReroll[])Get(UnityEngine.Object.FindObjectOfType<EnhanceMgr>(), "rareityRerolls"))[0];
        hero.transform.Find("CheckBox").GetComponent<Toggle>().isOn = true;
        Assert.Equal(6, ((ExtraOptionReroll)Get(UnityEngine.Object.FindObjectOfType<EnhanceMgr>(), "reroll")).iStopRarity);
        UnityEngine.Object.FindObjectOfType<EnhanceMgr>().OnBtnAutoReroll();
        Assert.True(EnhanceMgr.GetAutoReroll());
        Assert.True(RunUntil(() => !EnhanceMgr.GetAutoReroll(), 200), "auto reroll did not stop");
        int[] extras = DataHandler.AwakenSlot.extras[0];
        bool hit = extras.Skip(1).Take(2).Any(id => DataHandler.GetExtraAbility(id).rarity >= 6 && DataHandler.GetExtraAbility(id).abilityType == TorbeLor.eEffectType.AtkBase);
        Assert.True(hit || DataHandler.Goods.changeStone < 2, "stopped without a hit");
        Assert.Equal(1, extras[0]);
        Assert.False(extras[1] == 8 && extras[2] == 15, "the open lines never changed");
        Assert.Equal(extras, TorbeLor.cAwakenData.Load(null).extras[0]);       // saved as shown
    }

    [Fact]
    public void J36_DuringAutoRerollALockTapIsUndoneAndNotSaved()
    {
        AwakenItem[] items = OpenAwaken(1000);
        Cell<EScrAbilityAutoReroll>("escrAutoOption", 0).ToggleSelect(true);
        EnhanceMgr mgr = UnityEngine.Object.FindObjectOfType<EnhanceMgr>();
        Set(Get(mgr, "reroll"), "iStopRarity", 99);     // never hits: runs until stopped
        mgr.OnBtnAutoReroll();
        Boot.Run(0.3f);
        Toggle lockLine = LockToggle(items[1]);
        lockLine.isOn = true;
        Assert.False(lockLine.isOn);
        Assert.True(DataHandler.AwakenSlot.awakenUnlock[0][1]);
        mgr.OnBtnAutoReroll();          // a second tap stops it
        Assert.False(EnhanceMgr.GetAutoReroll());
        int stones = DataHandler.Goods.changeStone;
        Boot.Run(1);
        Assert.Equal(stones, DataHandler.Goods.changeStone);
    }
}
