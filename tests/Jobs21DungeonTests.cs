using System;
using System.Linq;
using GameHost;
using GameServer;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Kind = DungeonMgr.DungeonKind;

// J69: each dungeon kind played from its screen with its own data (the server stand-in's game/system), its entry, clear and skip
// kept by the server ("dg/{kind}", "guardian/dg"), the way the host plays them.
public class Jobs21DungeonTests : GameTest
{
    static Slot Account { get { return Boot.Server.State.GetSlot(1); } }

    // The last stage at which a dungeon opens (its data); clearing it opens them all.
    public static int LastOpenStage
    {
        get
        {
            TorbeLor.nSystemData s = Boot.Server.State.System;
            return new[] { s.sysDgGold, s.sysDgReinStone, s.sysDgPet, s.sysDgAwakenStone, s.sysDgAwaken, s.sysDgRelic }.Max(d => d.openStage);
        }
    }

    static void Tap(string line)
    {
        Commands.Run(line);
        Boot.Run(0.2f);
    }

    static T Cell<T>(int row) where T : Component
    {
        return EngineLoop.FindAll<T>().First(c => c.gameObject.activeInHierarchy && c.name == "Cell" + row.ToString("D4"));
    }

    // Every dungeon open; the hero's attack and health enhanced with gold to `statLv`; the guardian's exp full (its first dungeon open).
    static void OpenEveryDungeon(int statLv)
    {
        Account.Play.playUser.clearStage = LastOpenStage;
        foreach (TorbeLor.nIdLv stat in Account.Play.playCharEnhanceGold.Where(x => x.sid <= 2)) stat.lv = statLv;
        Account.Play.playGuardian[0].exp = Boot.Server.State.System.sysGuardian[0].levels[0].maxExp;
        LogIn();
    }

    // Waits until the stage plays again (a dungeon is entered from there, not during its start).
    static void Ready()
    {
        Assert.True(RunUntil(() => BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage && !BattleMgr.doNotInterupt, 60), "the stage did not start");
        Boot.Run(3);
    }

    // Enters level 1 from the screen `open` taps, checks the battle's title, and plays the run to its end; true when it was lost.
    static bool Play(string open, string title)
    {
        Ready();
        Tap(open);
        if (open.StartsWith("EnhanceMgr") || open.StartsWith("GuardianMgr")) Cell<EscrAwakenItem>(0).OnBtnGoDungeon();
        else Cell<EscrDungeonItem>(0).OnBtnGoDungeon();
        Tap("IVPpPreset.BtnYesPressed");
        Boot.Run(1);
        Assert.Contains("BattleMgr/trfStageInfo/txtStage: " + title, Screen());
        bool lost = false;
        Assert.True(RunUntil(() => (lost |= Screen().Contains("Dungeon failed")) | BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage, 150), "the dungeon did not end");
        Boot.Run(1);
        return lost;
    }

    [Fact]
    public void J69_EachKindPlaysItsOwnDataAndItsLevelsTicketsAndRewardsAreKept()
    {
        OpenEveryDungeon(20);
        TorbeLor.cGoodsData start = Account.Play.playCurrency;
        int rein = start.gearReinStone, pudding = start.pudding, awaken = start.gearAwakenStone, might = start.condMight;
        System.Numerics.BigInteger gold = DataHandler.Goods.gold;

        Assert.False(Play("SingleMgr.MoveContent DgGold", "Gold dungeon 1"));
        Assert.True(DataHandler.Goods.gold >= gold + 2000, "no gold");
        Assert.False(Play("SingleMgr.MoveContent DgStone", "Enhance stone dungeon 1"));
        Assert.Equal(rein + 50, DataHandler.Goods.gearReinStone);
        Assert.Contains("BattleMgr/stageSuccessWindow/bg/GetGoodsScroll/Child0/GoodsItem0/txtCount: 50", Screen());
        Assert.False(Play("SingleMgr.MoveContent DgPet", "Pet dungeon 1-1"));
        Assert.Equal(pudding + 10, DataHandler.Goods.pudding);
        Assert.Equal(1, DataHandler.GetPet(1).count);
        Assert.False(Play("SingleMgr.MoveContent DgAwaken", "Awaken stone dungeon 1"));
        Assert.Equal(awaken + 5, DataHandler.Goods.gearAwakenStone);
        Assert.False(Play("DungeonMgr.OpenDungeon 6", "Relic dungeon 1"));
        Assert.Equal(might + 10, DataHandler.Goods.condMight);
        Assert.False(Play("EnhanceMgr.OpenEnhance 2", "Awaken dungeon 1"));
        Assert.Equal(1, DataHandler.AwakenSlot.awaken);                 // its first awaken slot opens
        Assert.False(Play("GuardianMgr.OpenGuardian 1", "Guardian dungeon 1"));
        Assert.Equal(2, DataHandler.GetPlayGuardian(1).lv);               // the guardian levels up
        Assert.Empty(EngineLoop.LoggedExceptions);

        // The server holds each kind's level and tickets; the next launch on a new save folder has them, and the goods.
        Kind[] kinds = { Kind.GoldDG, Kind.EnhanceStoneDG, Kind.PetDG, Kind.AwakenStoneDG, Kind.AwakenDG, Kind.relicDG };
        Assert.All(new[] { "dg/gold", "dg/reinstone", "dg/pet", "dg/awakenstone", "dg/awaken", "dg/relic", "guardian/dg" }, p => Assert.Equal(2, Count(p)));
        Relaunch();
        LogIn();
        foreach (Kind k in kinds)
        {
            Assert.Equal(1, DataHandler.GetDungeonClearLevel(k));
            Assert.Equal(k == Kind.AwakenDG ? 3 : 2, DataHandler.GetDungeonTicketCount(k));
        }
        Assert.Equal(2, DataHandler.GetPlayDungeonGuardians()[1].lv);
        Assert.Equal(2, DataHandler.GetPlayGuardian(1).lv);
        Assert.Equal(1, DataHandler.AwakenSlot.awaken);
        Assert.Equal(new[] { rein + 50, pudding + 10, awaken + 5, might + 10 },
            new[] { DataHandler.Goods.gearReinStone, DataHandler.Goods.pudding, DataHandler.Goods.gearAwakenStone, DataHandler.Goods.condMight });
        Boot.Run(3);
        Tap("SingleMgr.MoveContent DgStone");
        Assert.Contains("DungeonMgr/goPanel/txtTicket: Tickets 2", Screen());
        Assert.Contains("Cell0001/Unlock/btnChallenge/txt: Enter", Screen());     // level 2 is the next to play
    }

    // The rules the dungeons rest on: a skip pays a cleared level at the dungeon bonus for a ticket (an uncleared one is refused
    // before any request); a lost run spends its ticket and pays nothing; an entry the server refuses leaves the player on the stage.
    [Fact]
    public void J69_ASkipPaysAtTheBonusALossPaysNothingARefusedEntryStaysOnTheStage()
    {
        Account.Play.playDgGold.lv = 2;                 // gold level 1 cleared before
        OpenEveryDungeon(0);
        BuffMgr.Instance.AddCostumeEfc(TorbeLor.eEffectType.DgGoldBonus, 500000, true);      // a costume's +50% dungeon gold
        Ready();
        Tap("SingleMgr.MoveContent DgGold");
        Cell<EscrDungeonItem>(1).OnBtnSelect();         // level 2: not cleared yet
        Tap("DungeonMgr.OnBtnSkip");
        Assert.Contains("Clear this level before skipping it.", Screen());
        Assert.Equal(0, Count("dg/gold"));
        Cell<EscrDungeonItem>(0).OnBtnSelect();
        System.Numerics.BigInteger gold = DataHandler.Goods.gold, svgold = Account.Play.playCurrency.gold;
        Tap("DungeonMgr.OnBtnSkip");
        Assert.Equal(svgold + 3000, Account.Play.playCurrency.gold);
        Assert.InRange((int)(DataHandler.Goods.gold - gold), 3000, 3100);   // battle drops may come in between
        Assert.Contains("GameUIMgr/ppGoods/titlebg/txtTitle: Gold dungeon", Screen());
        Assert.Equal(2, DataHandler.GetDungeonTicketCount(Kind.GoldDG));
        Assert.Equal(2, Account.Play.playDgGold.ticket);
        Assert.Contains("DungeonMgr/goPanel/txtTicket: Tickets 2", Screen());

        int stones = DataHandler.Goods.gearReinStone;   // a fresh hero loses the enhance stone dungeon
        Assert.True(Play("SingleMgr.MoveContent DgStone", "Enhance stone dungeon 1"), "the run was not lost");
        Assert.Equal(stones, DataHandler.Goods.gearReinStone);
        Assert.Equal(0, DataHandler.GetDungeonClearLevel(Kind.EnhanceStoneDG));
        Assert.Equal(1, Account.Play.playDgReinStone.lv);
        Assert.Equal(2, Account.Play.playDgReinStone.ticket);

        Account.Play.playDgPet.ticket = 0;              // its tickets were spent on another device
        Ready();
        Tap("SingleMgr.MoveContent DgPet");
        Cell<EscrDungeonItem>(0).OnBtnGoDungeon();
        Tap("IVPpPreset.BtnYesPressed");
        Assert.Contains("Failed.", Screen());
        Boot.Run(2);
        Assert.Equal(BattleMgr.BattleType.Stage, BattleMgr.GetBattleType());
        Assert.DoesNotContain("Pet dungeon", Screen());
        Assert.Empty(EngineLoop.LoggedExceptions);
    }
}
