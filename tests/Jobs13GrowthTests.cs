using System;
using System.Linq;
using System.Numerics;
using GameHost;
using GameServer;
using UnityStandIn;
using UnityEngine.UI;
using Xunit;

// Growth jobs (J34-J38) played the way the host plays them: enhance a stat with gold and with level points, awakening, treasure, relic.
public class Jobs13GrowthTests : GameTest
{
    static Slot Account { get { return Boot.Server.State.Current; } }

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
        Assert.True(RunUntil(() => Count("char/enhance/gold") == 1, 5), "char/enhance/gold not sent");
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
        Assert.True(RunUntil(() => Count("char/enhance/gold") == 1, 5), "char/enhance/gold not sent");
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
        Assert.True(RunUntil(() => Count("char/enhance/point") == 1, 5), "char/enhance/point not sent");
        Boot.Run(1);
    }

    [Fact]
    public void J35_HoldToEnhanceAStatWithLevelPoints()
    {
        HoldPoint(50);
        int lv = DataHandler.GetCharLvPoint(1).level;      // from level 1, a point a level
        Assert.True(lv >= 5, "level " + lv);
        Assert.Equal(51 - lv, DataHandler.Goods.point);
        Assert.Equal(51 - lv, Account.Play.playCurrency.point);
        Assert.Equal(lv, Account.Play.playCharEnhancePoint.First(x => x.sid == 1).lv);
        int save = Boot.Server.Received.FindLastIndex(r => r.Path.EndsWith("user/save"));
        Assert.True(save >= 0 && save < Boot.Server.Received.FindIndex(r => r.Path.EndsWith("char/enhance/point")), "not saved first");
        Assert.Contains("escrPoint/scroller/Container/Cell0000/Unlock/txtLevel: Lv." + lv, Screen());
        Assert.Contains("GameUIMgr/txtLvPoint: " + (51 - lv), Screen());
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
        Assert.True(RunUntil(() => Count("char/enhance/point") == 2, 5), "second hold not sent");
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

        LockToggle(items[0]).isOn = true;      // tap the first line's lock: saved, and the reroll costs 10 more
        Assert.False(TorbeLor.cAwakenData.Load(null).awakenUnlock[0][0]);
        Assert.Contains("EnhanceMgr/goPanel/txtRerollCost: 20", Screen());
        UnityEngine.Object.FindObjectOfType<EnhanceMgr>().OnBtnAwakenReroll();
        Assert.Equal(980, DataHandler.Goods.changeStone);
        Assert.Equal(1, DataHandler.AwakenSlot.extras[0][0]);

        // Auto reroll: want Atk Base at Hero or higher; it stops on a hit or when the stones run out, the locked line kept.
        Cell<EScrAbilityAutoReroll>("escrAutoOption", 0).ToggleSelect(true);
        RareityAutoReroll hero = ((RareityAutoReroll[])Get(UnityEngine.Object.FindObjectOfType<EnhanceMgr>(), "rareityRerolls"))[0];
        hero.transform.Find("CheckBox").GetComponent<Toggle>().isOn = true;
        Assert.Equal(Global.CLR_TextYellow, hero.transform.Find("txtAbility").GetComponent<TMPro.TextMeshProUGUI>().color);    // its label lights up
        UnityEngine.Object.FindObjectOfType<EnhanceMgr>().OnBtnAutoReroll();
        Assert.True(RunUntil(() => !EnhanceMgr.GetAutoReroll(), 200), "auto reroll did not stop");
        Boot.Run(0.5f);                         // the last reroll's answer keeps and saves it
        int[] extras = DataHandler.AwakenSlot.extras[0];
        bool hit = extras.Skip(1).Take(2).Any(id => DataHandler.GetExtraAbility(id).rarity >= 6 && DataHandler.GetExtraAbility(id).abilityType == TorbeLor.eEffectType.AtkBase);
        Assert.True(hit || DataHandler.Goods.changeStone < 20, "stopped without a hit");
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

    // ---- J37: treasure ----

    // Stage 10-25 cleared (the treasures open there) and treasure 1 at Lv.1 with 20 copies, treasure 2 at its max Lv.50 with 3 spare.
    static TreasureMgr OpenTreasure(int clearStage)
    {
        Slot slot = Boot.Server.State.GetSlot(1);
        slot.Play.playUser.clearStage = clearStage;
        foreach (var (sid, lv, cnt) in new[] { (1, 1, 20), (2, 50, 3) })
        {
            TorbeLor.nIdLvInfo row = slot.Play.playGearTreasure.First(x => x.sid == sid);
            row.have = true; row.lv = lv; row.cnt = cnt;
        }
        LogIn();
        Commands.Run("TreasureMgr.OpenTreasure");
        Boot.Run(0.5f);
        return UnityEngine.Object.FindObjectOfType<TreasureMgr>();
    }

    static EScrTreasure TreasureCell(TreasureMgr mgr, int index)
    {
        return ((EScrController)Get(mgr, "escrTreasure")).scroller.GetCellViewsAtCellIndex(index) as EScrTreasure;
    }

    [Fact]
    public void J37_TreasureOpenTabsEnhanceAndSell()
    {
        TreasureMgr mgr = OpenTreasure(1025);
        Assert.True(((UnityEngine.Canvas)Get(mgr, "canvasUI")).enabled);
        mgr.TabPress(1);                                // the rare tab is locked: "coming soon"
        Assert.Equal(0, (int)Get(mgr, "iSelectedTab"));
        Assert.Contains(LocalizationText.GetText("msg_prepare"), Screen());

        EScrTreasure cell = TreasureCell(mgr, 0);       // hold the bag cell's enhance button
        cell.OnBtnEnhanceDown();
        Boot.Run(0.55f);
        cell.OnBtnEnhanceUp();
        Assert.True(RunUntil(() => Count("gear/enhance/treasure") == 1, 5), "gear/enhance/treasure not sent");
        Boot.Run(1);
        TorbeLor.dTreasure trs = DataHandler.GetGearTreasure(1);
        TorbeLor.nIdLvInfo row = Account.Play.playGearTreasure.First(x => x.sid == 1);
        Assert.True(trs.level > 1 && trs.count < 20, "not enhanced");
        Assert.Equal((trs.level, trs.count), (row.lv, row.cnt));
        Assert.InRange(20 - trs.count, 5, 7);          // one copy per 0.1 s try: about 6 tries in 0.55 s
        Assert.Contains("Cell0000/txtLevel: Lv." + trs.level, Screen());

        int dia = DataHandler.Dia;
        TreasureCell(mgr, 1).OnBtnSell();               // the spare copies of the max-level treasure
        Assert.True(RunUntil(() => Count("gear/treasure/sell") == 1, 5), "gear/treasure/sell not sent");
        Boot.Run(1);
        Assert.Equal(dia + 3, DataHandler.Dia);
        Assert.Equal(0, DataHandler.GetGearTreasure(2).count);
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtCount: 3", Screen());
        Assert.DoesNotContain("Cell0001/btnSell", Screen());
    }

    [Fact]
    public void J37_TreasureLockedBeforeItsStageAndARefusedEnhanceRollsBack()
    {
        TreasureMgr mgr = OpenTreasure(0);
        Assert.False(((UnityEngine.Canvas)Get(mgr, "canvasUI")).enabled);
        Assert.Contains(FormatString.TextOpenStageClear(DataHandler.Const.gearTreasureOpenStage), Screen());

        Boot.Server.State.GetSlot(1).Play.playUser.clearStage = 1025;    // cleared later: a stage clear unlocks it
        DataHandler.PlayData.clearStage = 1025;
        TreasureMgr.IsUnlock();
        mgr.OpenTreasure();
        Assert.True(((UnityEngine.Canvas)Get(mgr, "canvasUI")).enabled);

        Account.Play.playGearTreasure.First(x => x.sid == 1).have = false;   // the server refuses
        mgr.OnBtnTreasureEnhanceDown(1);
        Boot.Run(0.35f);
        mgr.OnBtnTreasureEnhanceUp(1);
        Assert.True(RunUntil(() => Count("gear/enhance/treasure") == 1, 5), "gear/enhance/treasure not sent");
        Boot.Run(1);
        Assert.Equal((1, 20), (DataHandler.GetGearTreasure(1).level, DataHandler.GetGearTreasure(1).count));
        mgr.OnBtnTreasureEnhanceDown(1);               // the loading count was released: a new hold starts
        Assert.True((bool)Get(mgr, "bClicking"));
    }

    // ---- J38: relic (mask) ----

    static MaskMgr OpenRelic(int might)
    {
        Boot.Server.State.GetSlot(1).Play.playCurrency.condMight = might;
        LogIn();
        Commands.Run("MaskMgr.MaskWindowOn");
        Boot.Run(0.5f);
        return UnityEngine.Object.FindObjectOfType<MaskMgr>();
    }

    static void Enhance(MaskMgr mgr, int sent)
    {
        mgr.MaskEnhance();
        Assert.True(RunUntil(() => Count("relic/enhance") == sent, 5), "relic/enhance " + sent + " not sent");
        Boot.Run(0.5f);
    }

    [Fact]
    public void J38_RelicWindowEnhanceEachPartAndTheStats()
    {
        MaskMgr mgr = OpenRelic(1000);
        Assert.True(((UnityEngine.Canvas)Get(mgr, "canvasUI")).enabled);
        Assert.Contains("MaskMgr/canvasUI/btnEnhance/txtPrice: 15", Screen());
        Assert.Equal(60000L, Get(BuffMgr.Instance, "RelicAtkBase"));     // three relics, parts 1 and 5 add attack: 1% each at Lv.1
        for (int i = 1; i <= 5; i++) Enhance(mgr, i);     // four assist parts, then the ancient one (100% below Lv.10)
        TorbeLor.cPlayRelic relic = DataHandler.GetPlayRelic(1);
        Assert.Equal(new[] { 2, 2, 2, 2, 2, 1 }, new[] { relic.assistLv1, relic.assistLv2, relic.assistLv3, relic.assistLv4, relic.ancientLv, relic.nextRelic });
        Assert.Equal(1000 - 5 * 15, DataHandler.Goods.condMight);
        Assert.Equal(DataHandler.Goods.condMight, Account.Play.playCurrency.condMight);
        Assert.Equal(64000L, Get(BuffMgr.Instance, "RelicAtkBase"));     // +0.2% each at Lv.2 on the first relic
        Assert.Contains("MaskMgr/canvasUI/EffectLv/Image4/txtPartLv: Lv. 2", Screen());
        Assert.Contains("MaskMgr/canvasUI/btnEnhance/txtPrice: 20", Screen());
        mgr.OpenTabMask(2);     // the third relic's tab: its own parts and levels
        Assert.Contains("MaskMgr/canvasUI/EffectLv/Image0/txtPartName: " + LocalizationText.GetText("mask_part_10"), Screen());
        Assert.Contains("MaskMgr/canvasUI/EffectLv/Image0/txtPartLv: Lv. 1", Screen());
        mgr.MaskWindowOff();
        Assert.False(((UnityEngine.Canvas)Get(mgr, "canvasUI")).enabled);
        Assert.DoesNotContain("MaskMgr/canvasUI/", Screen());
    }

    [Fact]
    public void J38_AFailedAncientRollAndTooLittleRelicCurrency()
    {
        Boot.Server.State.System.sysRelicEnhance.props = new[] { 0, 0, 0, 0 };   // every ancient roll fails
        Boot.Server.State.GetSlot(1).Play.playRelic[0].nextRelic = 5;
        MaskMgr mgr = OpenRelic(15);
        Assert.Contains("MaskMgr/canvasUI/txtPercent: ", Screen());
        Enhance(mgr, 1);
        Assert.False(AsteriskCode.DecodeJson<TorbeLor.nMaskEnhancePost>(Boot.Server.Received.Last(r => r.Path.EndsWith("relic/enhance")).Body).isUpgrade);
        TorbeLor.cPlayRelic relic = DataHandler.GetPlayRelic(1);
        Assert.Equal((1, 5, 0), (relic.ancientLv, relic.nextRelic, DataHandler.Goods.condMight));   // paid, the part stays to try again
        Assert.False(((ButtonIV)Get(mgr, "btnEnhance")).interactable);
        Enhance(mgr, 2);                 // the server refuses: nothing changes
        Assert.Equal((1, 5, 0), (DataHandler.GetPlayRelic(1).ancientLv, DataHandler.GetPlayRelic(1).nextRelic, DataHandler.Goods.condMight));
        Assert.DoesNotContain(EngineLoop.LoggedExceptions, e => e.StackTrace.Contains("MaskMgr"));
    }
}
