using System.Linq;
using GameHost;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J67-J68 played the way the host plays them: awaken slots and rerolls and the level-point reset kept (EnhanceMgr),
// the guardian grown, kept and beside the hero (GuardianMgr); each still there after a relaunch on a new save folder.
public class Jobs20AwakenGuardianTests : GameTest
{
    static Slot Account { get { return Boot.Server.State.GetSlot(1); } }

    static void Tap(string line)
    {
        Commands.Run(line);
        Boot.Run(0.5f);
    }

    static T Cell<T>(Component mgr, string list, int index) where T : class
    {
        return ((EScrController)Get(mgr, list)).scroller.GetCellViewsAtCellIndex(index) as T;
    }

    static EnhanceMgr Enhance { get { return Object.FindObjectOfType<EnhanceMgr>(); } }

    static float HeroCrtDam { get { return Get<float>(Get(Object.FindObjectOfType<BattleMgr>(), "ivChar"), "fCrtDam"); } }

    static void Lock(AwakenItem item, bool bon)
    {
        item.transform.Find("AwakenUnlock").Find("btnLock").GetComponent<Toggle>().isOn = bon;
    }

    // An auto reroll that stops when an unlocked line rolls one of the wanted options (0 Atk Base, 1 Hp Base, 2 Crt Dam, 3 Gold Drop Rate).
    static void RerollUntil(params int[] wanted)
    {
        for (int i = 0; i < 4; i++) EnhanceMgr.SToggleSelect(i, wanted.Contains(i));
        Enhance.OnBtnAutoReroll();
        Assert.True(RunUntil(() => !EnhanceMgr.GetAutoReroll(), 60), "auto reroll did not stop");
        Boot.Run(0.5f);
    }

    [Fact]
    public void J67_AwakenSlotsRerollsAndALevelPointResetAreKept()
    {
        Account.Play.playDgAwaken.lv = 3;               // awaken dungeon levels 1 and 2 cleared
        Account.Play.playCurrency.changeStone = 1000;
        Account.Play.playCharEnhancePoint[0].lv = 6;    // 5 points in attack
        LogIn();

        // Two slots open through "awaken" (as the awaken dungeon's clear asks); the third is refused, its level not cleared.
        Tap("EnhanceMgr.OpenEnhance 2");
        Tap("DataHandler.AwakenSlotUnlock 2");
        Tap("DataHandler.AwakenSlotUnlock 3");
        Assert.Equal(2, DataHandler.AwakenSlot.awaken);
        Assert.Equal(2, Account.Play.playAwaken.awaken);
        Assert.Contains("awakenItems2/AwakenLock/txtUnlockCondition: Unlocks at 3", Screen());

        // A reroll fills both lines; with the first locked, the next keeps it for 20 stones; the auto reroll goes on until they run out.
        Tap("EnhanceMgr.OnBtnAwakenReroll");
        int first = DataHandler.AwakenSlot.extras[0][0];
        Assert.True(first >= 0 && DataHandler.AwakenSlot.extras[0][1] >= 0, "lines not filled");
        AwakenItem[] items = (AwakenItem[])Get(Enhance, "awakenItems");

        // Line 1 rerolled (line 2 locked) until it holds no Crt Dam; then line 2 (line 1 locked) onto Crt Dam and off it: its bonus
        // leaves the hero with it (30,000 without). With both lines locked a reroll is refused and the stones stay.
        Lock(items[1], true);
        RerollUntil(0, 1, 3);
        Lock(items[1], false);
        Lock(items[0], true);
        first = DataHandler.AwakenSlot.extras[0][0];
        RerollUntil(2);
        Assert.Contains("EnhanceMgr/goPanel/txtCrtDam: " + HeroCrtDam, Screen());     // the screen's readout follows the hero
        RerollUntil(0, 1, 3);
        Assert.Equal(30000f, HeroCrtDam);
        Lock(items[1], true);
        int stones = DataHandler.Goods.changeStone;
        Tap("EnhanceMgr.OnBtnAwakenReroll");
        Assert.True(RunUntil(() => DataHandler.Goods.changeStone == stones, 5), "the stones not given back");
        Assert.Equal(stones, Account.Play.playCurrency.changeStone);
        Lock(items[1], false);
        Tap("EnhanceMgr.OnBtnAwakenReroll");
        EnhanceMgr.SToggleSelect(0, true);
        Set(Get(Enhance, "reroll"), "iStopRarity", 99);     // no roll is wanted enough to stop it
        Enhance.OnBtnAutoReroll();
        Assert.True(RunUntil(() => !EnhanceMgr.GetAutoReroll(), 60), "auto reroll did not stop");
        Boot.Run(0.5f);
        Assert.Equal(10, DataHandler.Goods.changeStone);    // 1000 - 10 - 20 * 49
        Assert.Equal(51, Count("awaken/change"));           // and the refused one
        Tap("EnhanceMgr.OnBtnAwakenReroll");                // 10 stones: refused here
        Assert.Equal(51, Count("awaken/change"));
        Assert.Contains("GameUIMgr/ppToast/txtMsg: Not enough goods.", Screen());
        int[] lines = DataHandler.AwakenSlot.extras[0];
        Assert.Equal(first, lines[0]);
        Assert.Equal(lines, Account.Play.playAwaken.extras[0]);
        Assert.Equal(10, Account.Play.playCurrency.changeStone);

        // The reset gives the 5 points back for 1000 dia (the play data saved first) and the stat falls back; 2 are spent again.
        Tap("EnhanceMgr.OpenEnhance 1");
        Assert.Equal(25L, Get<long>(BuffMgr.Instance, "lvPointAtkBase"));
        int points = DataHandler.Goods.point, lv = DataHandler.PlayData.playerLv;
        Tap("EnhanceMgr.OnBtnPointReset");
        Assert.Contains("GameUIMgr/pp2Button/txtMsg: Reset every level point stat for 1000 dia?", Screen());
        Tap("IVPp2Button.BtnYesPressed");
        Assert.Equal(1, DataHandler.GetCharLvPoint(1).level);
        Assert.Equal(0L, Get<long>(BuffMgr.Instance, "lvPointAtkBase"));
        Assert.Equal(points + 5 + DataHandler.PlayData.playerLv - lv, DataHandler.Goods.point);
        Assert.Equal(0, DataHandler.Dia);
        Tap("EnhanceMgr.OnBtnPointReset");                  // no dia left: refused here
        Assert.Contains("GameUIMgr/ppToast/txtMsg: Not enough diamonds.", Screen());
        EScrLvPointEnchance cell = Cell<EScrLvPointEnchance>(Enhance, "escrPoint", 1);
        cell.OnBtnLvPointDown();
        cell.OnBtnLvPointUp();
        Assert.True(RunUntil(() => Count("char/enhance/point") == 1, 5), "char/enhance/point not sent");
        Boot.Run(1);
        Assert.Equal(1, Count("char/enhance/point/reset"));
        int hp = DataHandler.GetCharLvPoint(2).level;
        Assert.Equal(2, hp);
        Assert.Equal(DataHandler.Goods.point, Account.Play.playCurrency.point);

        Relaunch();
        LogIn();
        Assert.Equal(2, DataHandler.AwakenSlot.awaken);
        Assert.Equal(lines, DataHandler.AwakenSlot.extras[0]);
        Assert.False(DataHandler.AwakenSlot.awakenUnlock[0][0]);       // the first line still locked
        Assert.Equal(10, DataHandler.Goods.changeStone);
        Assert.Equal(1, DataHandler.GetCharLvPoint(1).level);
        Assert.Equal(2, DataHandler.GetCharLvPoint(2).level);
        Assert.Equal(Account.Play.playCurrency.point, DataHandler.Goods.point);
        Tap("EnhanceMgr.OpenEnhance 2");
        Assert.Contains("EnhanceMgr/goPanel/txtRerollCost: 20", Screen());
    }

    [Fact]
    public void J68_TheGuardianGrowsOnSpareGearIsKeptAndLevelsUpBesideTheHero()
    {
        TorbeLor.nIdLvInfo gear = Account.Play.playGearWeapon.First(x => x.sid == 28);
        gear.have = true;
        gear.cnt = 2;                                   // 2 spare weapons 28: growth material of 125 exp
        Account.Play.playCurrency.changeStone = 100;
        LogIn();
        IVGuardian field = (IVGuardian)Get(Object.FindObjectOfType<BattleMgr>(), "ivGuardian");
        Assert.True(RunUntil(() => field.gameObject.activeSelf, 10), "no guardian beside the hero");
        Assert.Equal(1, Get<int>(field, "Key"));                         // the model of its level
        Assert.Equal(50000L, Get<long>(BuffMgr.Instance, "guardianAtkBase"));    // its level's stats on the hero

        Tap("GuardianMgr.OpenGuardian 1");
        Assert.Contains("GuardianMgr/goPanel/escrDungeon/scroller/Container/Cell0002/Lock/UnlockCondition: Unlocks at Lv.2", Screen());
        Tap("GuardianMgr.OnBtnGrowth");                 // nothing chosen: refused here
        Assert.Contains("GameUIMgr/ppToast/txtMsg: Choose gear to feed the guardian.", Screen());
        GuardianMgr mgr = Object.FindObjectOfType<GuardianMgr>();

        // Its extra line auto-rerolled onto Crt Dam: the bonus is on the hero at once.
        Tap("GuardianMgr.OpenAwaken");
        GuardianMgr.SToggleSelect(2, true);
        mgr.OnBtnEfcAddAuto();
        Assert.True(RunUntil(() => !((ExtraOptionReroll)Get(mgr, "reroll")).bAuto, 60), "auto reroll did not stop");
        Boot.Run(0.5f);
        Assert.Equal(30000f + DataHandler.GetExtraAbility(DataHandler.GetPlayGuardian(1).extras[0]).abilityValue, HeroCrtDam);
        Tap("GuardianMgr.CloseAwaken");
        for (int i = 0; i < 2; i++) Cell<EScrGuardienAwakenGear>(mgr, "escrGear", 0).OnBtnSelect(3);
        Tap("GuardianMgr.OnBtnGrowth");
        Assert.Equal(1, Count("guardian/growth"));
        Assert.Equal(10, DataHandler.GetPlayGuardian(1).exp);           // capped at the level's max
        Assert.Equal(10, Account.Play.playGuardian[0].exp);
        Assert.Equal(0, gear.cnt);
        Assert.Contains("GuardianMgr/goPanel/escrDungeon/scroller/Container/Cell0000/Unlock/btnChallenge/txtEnter: Enter", Screen());

        Relaunch();
        LogIn();
        Assert.Equal(10, DataHandler.GetPlayGuardian(1).exp);
        Assert.Equal(0, DataHandler.GetGearEquip(201, 28).count);
        field = (IVGuardian)Get(Object.FindObjectOfType<BattleMgr>(), "ivGuardian");
        Assert.True(RunUntil(() => field.gameObject.activeSelf, 10), "no guardian beside the hero after the relaunch");

        // Its full exp opens guardian dungeon 1, entered through DungeonMgr; its win (as the last wave reports it,
        // BattleMgr.Damage.cs:195) levels the guardian up, and its model and stats beside the hero with it.
        Tap("GuardianMgr.OpenGuardian 1");
        mgr = Object.FindObjectOfType<GuardianMgr>();
        Cell<EscrAwakenItem>(mgr, "escrDungeon", 0).OnBtnGoDungeon();
        Tap("IVPpPreset.BtnYesPressed");
        Assert.Equal(BattleMgr.BattleType.GuardianDungeon, BattleMgr.GetBattleType());
        DungeonMgr.GetSuccessOrFail(true);
        Assert.True(RunUntil(() => DataHandler.GetPlayGuardian(1).lv == 2, 5), "no level-up");
        Assert.Equal(2, Get<int>(field, "Key"));
        Assert.Equal(100000L, Get<long>(BuffMgr.Instance, "guardianAtkBase"));
        Assert.True(Get<GameObject>(Cell<EscrAwakenItem>(mgr, "escrDungeon", 0), "clearStamp").activeSelf, "level 1 not shown cleared");
    }
}
