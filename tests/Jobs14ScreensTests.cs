using System;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityStandIn;
using Xunit;

// J39-J48, the screens whose manager was missing, played the way the host plays them: its scene builders and loop, the server stand-in in-process, a fresh save folder.
public class Jobs14ScreensTests : GameTest
{
    static void Tap(string line)
    {
        Commands.Run(line);
        Boot.Run(0.2f);
    }

    // The active list cell of class T showing row `row` (the scroller names its cells by row).
    static T Cell<T>(int row) where T : Component
    {
        return EngineLoop.FindAll<T>().First(c => c.gameObject.activeInHierarchy && c.name == "Cell" + row.ToString("D4"));
    }

    static readonly int[] GearTypes = { 201, 211, 212, 213, 221, 222, 223 };

    [Fact]
    public void J39_BagOpensAGearBoxAndEquipsTheGear()
    {
        LogIn();
        Tap("MailMgr.OpenMail");
        Tap("MailMgr.BtnGetAll");                       // the welcome mails hold 5 gear boxes (account.json)
        Assert.True(RunUntil(() => DataHandler.GetBoxCount(1) == 5, 10), "no gear boxes");
        Tap("MailMgr.CloseMail");

        Tap("SingleMgr.MoveContent BagConsume");
        Cell<EScrConsume>(0).OnBtnSelect(0);             // select, then a second tap opens the use popup
        Cell<EScrConsume>(0).OnBtnSelect(0);
        Tap("IVPpItemUse.BtnMaxPressed");
        Assert.Contains("BagMgr/goPanel/ppItemUse/txtUse: -5", Screen());
        Tap("IVPpItemUse.BtnYesPressed");
        Assert.True(RunUntil(() => DataHandler.GetBoxCount(1) == 0, 10), "box/open not answered");
        Assert.True(Count("box/open") > 0);
        Assert.Contains("GameUIMgr/ppGoods/", Screen());

        // The boxes gave gear: its tab lists it, two taps equip it.
        int tab = Array.FindIndex(GearTypes, t => DataHandler.GetGearEquips(t).Values.Any(g => g.have));
        int type = GearTypes[tab];
        int id = DataHandler.GetGearEquips(type).Values.First(g => g.have).id;
        Tap("BagMgr.TabPress " + tab);
        Cell<EScrGear>((id - 1) / 4).OnBtnSelect((id - 1) % 4);
        Cell<EScrGear>((id - 1) / 4).OnBtnSelect((id - 1) % 4);
        Boot.Run(0.5f);
        Assert.Equal(id, DataHandler.GetEquipedGear(type));
        Assert.Contains("/set/Child0/txt: Equipped", Screen());
        Assert.Empty(EngineLoop.LoggedExceptions);
    }
    [Fact]
    public void J40_PetsGoIntoThePresetInUseAndFight()
    {
        LogIn();
        Tap("SettingMgr.GetPetT");                       // the test panel's grant: pets 1-3
        Assert.True(RunUntil(() => Count("test/property") > 0, 5), "test/property not sent");
        Tap("SingleMgr.MoveContent pet");
        Cell<EScrPet>(0).OnBtnSelect(1);                 // pet 2: select, then equip
        Cell<EScrPet>(0).OnBtnSelect(1);
        Boot.Run(1);
        Assert.Equal(0, DataHandler.GetEquipedPetIndex(2));
        Assert.Contains("PetMgr/goPanel/escrPet/scroller/Container/Cell0000/sets/Image1/Child0: Equipped", Screen());
        IVPet pet = ((IVPet[])Get(Get(typeof(BattleMgr), "curMgr"), "ivPets"))[0];
        Assert.True(pet.IsPetOn());

        Tap("PetMgr.OnBtnPreset 1");                     // an empty preset: the pet leaves the field
        Assert.Contains("PetMgr/goPanel/txtPreset: Preset 2", Screen());
        Assert.False(pet.IsPetOn());
        Tap("PetMgr.OnBtnPreset 0");
        Assert.True(pet.IsPetOn());

        Tap("SettingMgr.TestPet");                       // pet 4: the three slots the game counts are full
        Assert.True(RunUntil(() => DataHandler.GetPet(4).have, 5), "pet 4 not granted");
        foreach (int col in new[] { 0, 2, 3 })
        {
            Cell<EScrPet>(0).OnBtnSelect(col);
            Cell<EScrPet>(0).OnBtnSelect(col);
        }
        Boot.Run(0.5f);
        Assert.Contains("Pet slots are full.", Screen());
        Assert.Equal(-1, DataHandler.GetEquipedPetIndex(4));

        int saves = Count("user/save");                  // the preset reaches the server with the next save, then a start puts it on the field
        Assert.True(RunUntil(() => Count("user/save") > saves, 320), "no save");
        Relaunch();
        LogIn();
        IVPet[] pets = (IVPet[])Get(Get(typeof(BattleMgr), "curMgr"), "ivPets");
        Assert.Equal(new[] { 2, 1, 3, -1 }, pets.Select(p => Get<int>(p, "Key")));
    }

    [Fact]
    public void J41_ALearnedSkillGoesIntoThePresetAnUnlearnedOneIsRefused()
    {
        LogIn();
        Tap("SingleMgr.MoveContent skillActive");
        Assert.Contains("SkillMgr/goPanel/txtTitle: Active skills", Screen());
        int preset = DataHandler.PlayData.usePreset;
        Cell<EScrSkill>(0).OnBtnSelect(0);               // skill 1 (Lv.1): select, then equip
        Cell<EScrSkill>(0).OnBtnSelect(0);
        Boot.Run(0.5f);
        Assert.Contains(1, DataHandler.PlayData.skillPresets[preset]);
        Assert.Contains("SkillMgr/goPanel/escrSkill/scroller/Container/Cell0000/sets/Image0/Child0: Equipped", Screen());

        Cell<EScrSkill>(0).OnBtnSelect(1);               // skill 2 is not learned
        Cell<EScrSkill>(0).OnBtnSelect(1);
        Boot.Run(0.5f);
        Assert.DoesNotContain(2, DataHandler.PlayData.skillPresets[preset]);
        Assert.Contains("You do not have it.", Screen());
    }

    [Fact]
    public void J42_AnOwnedOutfitAndAColourAreWorn()
    {
        LogIn();
        Tap("CustomizeMgr.OpenCustomize 0");
        Cell<EScrCostume>(0).OnBtnSelect(1);             // outfit 2, not owned yet: refused
        Cell<EScrCostume>(0).OnBtnSelect(1);
        Assert.Equal(1, DataHandler.PlayCostume.outfitId);
        Tap("SettingMgr.TestCosCloth");                  // the test panel's grant: outfit 2
        Assert.True(RunUntil(() => DataHandler.IsCosClothHave(2), 5), "outfit 2 not granted");
        Cell<EScrCostume>(0).OnBtnSelect(1);
        Boot.Run(0.5f);
        Assert.Equal(2, DataHandler.PlayCostume.outfitId);
        Assert.Contains("CustomizeMgr/goPanel/txtSelName: Outfit 2", Screen());

        Tap("CustomizeMgr.TabPress 2");                  // hair colours: the one in the slot is listed
        int colour = CustomizeMgr.SGetColorId(0, 0, 0);
        Cell<EScrColor>(0).OnBtnSelect(0);
        Cell<EScrColor>(0).OnBtnSelect(0);
        Assert.Equal(colour, DataHandler.PlayCostume.hairColor);
        Assert.Contains("CustomizeMgr/goPanel/txtSelName: Color " + colour, Screen());
    }
    [Fact]
    public void J43_ATitleEarnedInBattleIsUnlockedAndWorn()
    {
        LogIn();
        Tap("SingleMgr.MoveContent ProfileIcon");
        Cell<EScrIcon>(0).btnSelectIcon(1);             // icon 2 needs Lv.5: selected, not unlocked
        Cell<EScrIcon>(0).btnSelectIcon(1);
        Assert.Contains("ProfileMgr/goPanel/txtSelInfo: Not owned", Screen());
        Assert.False(DataHandler.GetPlayerIcon(2).have);

        // Title 1 (battle) asks for 10 monsters: the idle battle earns it.
        Assert.True(RunUntil(() => DataHandler.GetTotalRecord().monsterKill >= 10, 300), "10 monsters not killed");
        Tap("SingleMgr.MoveContent ProfileTitleBattle");
        Cell<EScrTitle>(0).btnSelectTitle(0);
        Cell<EScrTitle>(0).btnSelectTitle(0);           // unlocks it (profile/title)
        Assert.True(RunUntil(() => DataHandler.GetPlayerTitle(1).have, 5), "title 1 not unlocked");
        Cell<EScrTitle>(0).btnSelectTitle(0);           // wears it
        Boot.Run(0.5f);
        Assert.Equal(1, DataHandler.PlayData.playerTitle);
        Assert.Contains("GameUIMgr/txtTitle: Title 1\n", Screen() + "\n");
    }
    [Fact]
    public void J44_GuardianGrowsOnSpareGearUpToTheLevelCap()
    {
        TorbeLor.nIdLvInfo gear = Boot.Server.State.GetSlot(1).Play.playGearWeapon.First(x => x.sid == 28);
        gear.have = true; gear.cnt = 3;                 // the account holds 3 spare weapons 28 (a growth material)
        LogIn();
        Tap("GuardianMgr.OpenGuardian 1");
        Assert.Contains("GuardianMgr/goPanel/txtExp: 0/10", Screen());
        for (int i = 0; i < 4; i++) Cell<EScrGuardienAwakenGear>(0).OnBtnSelect(3);   // the 4th tap finds none left
        Boot.Run(0.2f);
        Assert.Equal(0, DataHandler.GetGearEquip(201, 28).count);
        Assert.Contains("GuardianMgr/goPanel/txtAddExp: +" + 3 * DataHandler.Const.fourthGradeEquipExp, Screen());

        Tap("GoodsGuardianSlotItem.BtnPress");          // a material taken back returns to the bag
        Assert.Equal(1, DataHandler.GetGearEquip(201, 28).count);
        Tap("GuardianMgr.OnBtnGrowth");
        Assert.Equal(10, DataHandler.GetPlayGuardian(1).exp);   // capped at the level's max exp
        Assert.Contains("GuardianMgr/goPanel/txtExp: 10/10", Screen());
        Assert.Contains("GuardianMgr/goPanel/txtAddExp: +0", Screen());
    }
    [Fact]
    public void J47_ABlockedPlayersChatHidesUntilUnblocked()
    {
        LogIn();
        Tap("ChatMgr.OpenChat");
        Tap("ChatMgr.AddChat u2 Bob hello 1 1 0");      // another player's line arrives, below the chat notice
        Assert.Contains("escrChat/scroller/Container/Cell0001/txtMsg: <color=#B0A0FFFF>[Title 1] Bob</color>\\nhello", Screen());
        Cell<EScrChat>(1).BtnSelf();
        Boot.Run(0.2f);
        Assert.Contains("ChatMgr/goPanel/goUserMenu/txtUserName: Bob", Screen());
        Tap("ChatMgr.OnBtnBlock");
        Assert.DoesNotContain("Bob</color>", Screen());
        Assert.Contains("Bob was blocked.", Screen());

        Tap("ChatMgr.OpenBlockList");
        Assert.Contains("goBlockPanel/escrBlock/scroller/Container/Cell0000/txtName: Bob", Screen());
        Cell<EScrChatBlock>(0).BtnSelf();
        Boot.Run(0.2f);
        Assert.DoesNotContain("escrBlock/scroller/Container/Cell0000/txtName: Bob", Screen());
        Assert.Contains("Bob</color>", Screen());
    }
    [Fact]
    public void J48_GoToContentOpensEachTargetScreen()
    {
        LogIn();
        foreach (var (target, line) in new[]
        {
            ("SummonWeapon", "GachaMgr/goPanel/txtTitle: Weapon"), ("SummonTreasure", "GachaMgr/goPanel/txtTitle: Treasure"),
            ("BagAccNeck", "BagMgr/goPanel/txtTitle: Bag"), ("skillPassive", "SkillMgr/goPanel/txtTitle: Passive skills"),
            ("petSprit", "PetMgr/goPanel/txtTitle: Pet spirit"), ("DgStone", "Clear stage 1-3 to unlock."),
            ("ProfileTitleEquip", "ProfileMgr/goPanel/txtTitle: Titles"), ("EnhanceAwakne", "EnhanceMgr/goPanel/txtTitle: Awaken"),
            ("BagTreasure", "Clear stage 10-25 to unlock."),     // the treasure screen stays locked until its stage
        })
        {
            Tap("SingleMgr.MoveContent " + target);
            Assert.Contains(line, Screen());
        }
        Tap("GachaMgr.OnBtnSummon 0");                 // the last summon tab opened (treasure): one for dia
        Assert.True(RunUntil(() => Screen().Contains("GameUIMgr/ppGoods/titlebg/txtTitle: Summon results"), 10), "no summon results");
        Assert.True(Count("gacha/treasure/1") > 0);
    }
    // Opens the gold dungeon's screen once the idle battle plays stage `stage` (and no stage sequence is running, which refuses it).
    static void OpenGoldDungeon(int stage)
    {
        Assert.True(RunUntil(() => DataHandler.PlayData.curStage >= stage && !BattleMgr.doNotInterupt, 600), "stage not reached");
        Tap("SingleMgr.MoveContent DgGold");
        Assert.Contains("DungeonMgr/goPanel/txtTitle: Gold dungeon", Screen());
    }

    [Fact]
    public void J45_TheGoldDungeonIsFoughtWonAndPaid()
    {
        foreach (TorbeLor.nIdLv stat in Boot.Server.State.GetSlot(1).Play.playCharEnhanceGold.Where(x => x.sid <= 2))
            stat.lv = 20;                               // attack and health enhanced with gold: a fresh hero may lose the fight
        Boot.Server.State.GetSlot(1).Play.playUser.clearStage = Boot.Server.State.System.sysDgGold.openStage;
        LogIn();                                        // entered during the stage intro, 1 s after play starts
        Tap("SingleMgr.MoveContent DgGold");
        int tickets = DataHandler.GetDungeonTicketCount(DungeonMgr.DungeonKind.GoldDG);
        Cell<EscrDungeonItem>(0).OnBtnSelect();         // level 1: its rewards
        Assert.Contains("DungeonMgr/goPanel/txtReward: Gold x2000", Screen());
        Cell<EscrDungeonItem>(0).OnBtnGoDungeon();      // the preset popup, then enter
        Boot.Run(0.2f);
        Assert.Contains("DungeonMgr/ppPreset/btnYes/Child0: Enter", Screen());
        Tap("IVPpPreset.BtnYesPressed");
        Boot.Run(1);
        Assert.Equal(BattleMgr.BattleType.GoldDungeon, BattleMgr.GetBattleType());
        Assert.Contains("BattleMgr/trfStageInfo/txtStage: Gold dungeon 1", Screen());
        Assert.Equal(tickets - 1, DataHandler.GetDungeonTicketCount(DungeonMgr.DungeonKind.GoldDG));

        var gold = DataHandler.Goods.gold;
        Assert.True(RunUntil(() => BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage, 120), "the dungeon did not end");
        Boot.Run(0.5f);                                 // the clear's answer pays it
        Assert.True(DataHandler.Goods.gold >= gold + 2000, "no dungeon reward");
        Assert.Equal(1, DataHandler.GetDungeonClearLevel(DungeonMgr.DungeonKind.GoldDG));
        Boot.Run(3);
        Assert.Matches(@"BattleMgr/trfStageInfo/txtStage: \d+-\d+", Screen());
        Assert.Empty(EngineLoop.LoggedExceptions);
    }

    [Fact]
    public void J45_ADungeonIsRefusedInsideOneOrWithoutTicketsAndALossPaysNothing()
    {
        Boot.Server.State.GetSlot(1).Play.playUser.clearStage = Boot.Server.State.System.sysDgGold.openStage;
        LogIn();
        OpenGoldDungeon(101);
        var gold = DataHandler.Goods.gold;
        Cell<EscrDungeonItem>(0).OnBtnGoDungeon();
        Tap("IVPpPreset.BtnYesPressed");
        Tap("SingleMgr.MoveContent DgGold");            // inside a dungeon another one is refused
        Cell<EscrDungeonItem>(0).OnBtnGoDungeon();
        Boot.Run(0.2f);
        Assert.Contains("You cannot change dungeons now.", Screen());
        bool lost = false;                              // a fresh hero mostly dies in it: no reward, not cleared
        Assert.True(RunUntil(() => (lost |= Screen().Contains("Dungeon failed")) && BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage
            || DataHandler.GetDungeonClearLevel(DungeonMgr.DungeonKind.GoldDG) == 1, 120), "the dungeon did not end");
        if (lost) Assert.Equal(gold, DataHandler.Goods.gold);
        Assert.Equal(lost ? 0 : 1, DataHandler.GetDungeonClearLevel(DungeonMgr.DungeonKind.GoldDG));

        DataHandler.GetPlayerDungeonInfoKind(DungeonMgr.DungeonKind.GoldDG).ticket = 0;
        Assert.True(RunUntil(() => BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage && !BattleMgr.doNotInterupt, 30), "the stage did not start");
        Tap("SingleMgr.MoveContent DgGold");
        Cell<EscrDungeonItem>(0).OnBtnGoDungeon();
        Boot.Run(0.2f);
        Assert.Contains("Not enough tickets.", Screen());
        Assert.False(((Component)Get(Get(typeof(DungeonMgr), "curMgr"), "ppPreset")).gameObject.activeSelf);
    }
    // Whether the opponent cast a skill in the last fight: a cast starts its cooldown again (BattleMgr.SkillsAndBackground.cs:567).
    static bool EnemyCast;

    // One PvP fight from the PvP screen to its result, then back to the stage; true when won.
    static bool FightPvp()
    {
        Assert.True(RunUntil(() => !BattleMgr.doNotInterupt, 30), "a stage sequence is running");
        Tap("PvpMgr.OnBtnJoin");
        Assert.Equal(BattleMgr.BattleType.Pvp, BattleMgr.GetBattleType());
        float[] cools = Get<float[]>(Get(typeof(BattleMgr), "curMgr"), "fSkillEnemyTicks");
        float last = cools[0];
        EnemyCast = false;
        Assert.True(RunUntil(() => { EnemyCast |= cools[0] > last; last = cools[0]; return Screen().Contains("PvpMgr/goResult/txtResult: "); }, 120), "no pvp result");
        bool win = Screen().Contains("PvpMgr/goResult/txtResult: Victory");
        Tap("PvpMgr.OnBtnResultOk");                    // SExitPvp, back to the stage; the screen opens again
        Assert.Equal(BattleMgr.BattleType.Stage, BattleMgr.GetBattleType());
        return win;
    }

    [Fact]
    public void J46_APvpFightScoresAndItsTierRewardIsPaid()
    {
        Boot.Server.State.Seed.pvpPlayers[0].spec.skillPreset = new[] { 1, -1, -1, -1 };     // the first opponent casts skill 1
        LogIn();
        Tap("PvpMgr.OpenPvp");
        Assert.Contains("PvpMgr/goPanel/txtTicket: 5", Screen());     // account.json pvpTickets
        bool win = FightPvp();
        Assert.True(EnemyCast, "the opponent cast no skill");
        Assert.Contains("PvpMgr/goPanel/txtTicket: 4", Screen());
        Assert.Contains("PvpMgr/goPanel/txtPoint: " + (win ? 50 : 0), Screen());     // account.json pvpWinPoint
        Assert.Contains("PvpMgr/goPanel/txtTier: Tier 1", Screen());
        Assert.Equal(1, DataHandler.pvpPlay.weeklyTry);

        int dia = DataHandler.Dia;
        Cell<EScrPvpTierRew>(0).BtnGetReward();         // tier 1's reward: 100 dia
        Assert.True(RunUntil(() => DataHandler.Dia == dia + 100, 10), "tier reward not paid");
        Assert.True(Count("pvp/reward/tier") > 0);
        Assert.Equal(1, DataHandler.pvpPlay.rewardTier);
        Assert.Contains("GameUIMgr/txtDia: " + (dia + 100).ToString("#,0"), Screen());
    }

    [Fact]
    public void J46_TheWeeklyRewardNeedsFiveTriesAndTicketsRunOut()
    {
        LogIn();
        Tap("PvpMgr.OpenPvp");
        PvpRewItem weekly = EngineLoop.FindAll<PvpRewItem>().First(r => r.name == "rewItems0");
        for (int i = 0; i < 4; i++) FightPvp();
        weekly.BtnGetReward();                          // 4 tries: not yet
        Boot.Run(0.5f);
        Assert.False(Count("pvp/reward/mission") > 0);
        FightPvp();
        int dia = DataHandler.Dia;
        weekly.BtnGetReward();                          // 5 tries: 50 dia, once
        Assert.True(RunUntil(() => DataHandler.Dia == dia + 50, 10), "weekly reward not paid");
        weekly.BtnGetReward();
        Boot.Run(0.5f);
        Assert.Equal(1, Count("pvp/reward/mission"));

        Tap("PvpMgr.OnBtnJoin");                        // no ticket left
        Assert.Contains("Not enough PvP tickets.", Screen());
        Assert.Equal(BattleMgr.BattleType.Stage, BattleMgr.GetBattleType());
    }
}
