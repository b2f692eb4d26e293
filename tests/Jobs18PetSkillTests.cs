/*
 * Grows a pet and a skill through console commands and direct cell taps against the server, then
 * relaunches and logs in again to check that levels, awakens and goods were kept. Each step waits
 * with RunUntil for the client's DataHandler to change, then compares it with the server's current
 * slot; refused taps show up as an unchanged request Count. Through reflection, the pet test reads
 * the hero's attack and the skill test reads the battle's cool times, to see that growth reached
 * the running battle.
 */
using System;
using System.Linq;
using System.Numerics;
using GameHost;
using GameServer;
using TorbeLor;
using UnityEngine;
using UnityStandIn;
using Xunit;

// J63-J64, pet and skill growth played the way the host plays them: pet enhance, awaken and spirit compose; skill enhance and awaken; kept on the server.
public class Jobs18PetSkillTests : GameTest
{
    static Slot Account { get { return Boot.Server.State.Current; } }

    /// <summary>
    /// Runs one command and advances 0.3 s.
    /// </summary>
    static void Tap(string line)
    {
        Commands.Run(line);
        Boot.Run(0.3f);
    }

    /// <summary>
    /// The active cell named Cell plus the row in four digits; First throws when no such cell is
    /// shown.
    /// </summary>
    static T Cell<T>(int row) where T : Component
    {
        return EngineLoop.FindAll<T>().First(c => c.gameObject.activeInHierarchy && c.name == "Cell" + row.ToString("D4"));
    }

    /// <summary>
    /// Reads, by reflection, BattleMgr's static curMgr, its ivChar, and that object's biAtk.
    /// </summary>
    static BigInteger HeroAtk() { return Get<BigInteger>(Get(Get(typeof(BattleMgr), "curMgr"), "ivChar"), "biAtk"); }

    /// <summary>
    /// Whether the rarity-check popup's Yes button is interactable.
    /// </summary>
    static bool YesOn() { return Get<ButtonIV>(UnityEngine.Object.FindObjectOfType<IVPpRarityCheck>(), "btnYes").interactable; }

    /// <summary>
    /// The console line for toggle i of the pet rarity-check popup; callers append on or off.
    /// </summary>
    static string Tgl(int i) { return "toggle PetMgr/goPanel/ppRarityCheck/tgls/Toggle" + i; }

    [Fact]
    public void J63_APetIsEnhancedAwakenedAndItsSpiritsComposedKeptOnTheServer()
    {
        LogIn();
        Tap("SettingMgr.GetPetT");                       // the test panel's grant: pets 1-3
        // Waits for three test/property requests, one per pet granted.
        Assert.True(RunUntil(() => Count("test/property") == 3, 5), "pets not granted");
        Tap("SingleMgr.MoveContent pet");
        Cell<EScrPet>(0).OnBtnSelect(1);                 // pet 2 (rarity 2): select, then into the preset
        Cell<EScrPet>(0).OnBtnSelect(1);
        Boot.Run(0.5f);
        BigInteger atk = HeroAtk();

        Tap("PetMgr.OnBtnEnhance");                      // no pudding yet: refused before any request
        Assert.Contains("Not enough goods.", Screen());
        Assert.Equal(0, Count("pet/enhance"));

        Tap("SettingMgr.TestPudding");
        Assert.True(RunUntil(() => DataHandler.Goods.pudding == 100000, 5), "no pudding");
        // From Lv.1 and then Lv.2 at rarity 2: 10 × 2 × 1 = 20 and 10 × 2 × 2 = 40.
        Tap("PetMgr.OnBtnEnhance");
        Tap("PetMgr.OnBtnEnhance");
        Assert.True(RunUntil(() => DataHandler.GetPet(2).level == 3, 5), "pet not enhanced");
        Assert.Equal(100000 - 20 - 40, DataHandler.Goods.pudding);                   // 10 x rarity x level, each step
        Assert.Equal(3, Account.Play.playPet[1].lv);
        Assert.Equal(100000 - 60, Account.Play.playCurrency.pudding);
        Assert.True(HeroAtk() > atk, "the hero's attack did not take the pet's new level");
        Assert.Contains("PetMgr/goPanel/txtSelInfo: Lv.3 / 20", Screen());

        // Spirits from the test panel (a random pet each time) until pets 1 and 2 have enough.
        Assert.True(RunUntil(() =>
        {
            // RunUntil calls this repeatedly: each false round grants one more spirit, until pet 1
            // has 5 and pet 2 has 10 or the limit of 60 runs out.
            if (DataHandler.GetPetSpiritCount(1) >= 5 && DataHandler.GetPetSpiritCount(2) >= 10) return true;
            Commands.Run("SettingMgr.TestPetSpirit");
            return false;
        }, 60), "no spirits");
        int spirits1 = DataHandler.GetPetSpiritCount(1), spirits2 = DataHandler.GetPetSpiritCount(2);
        // Awakening takes 10 of pet 2's spirits and raises its cap to 40.
        Tap("PetMgr.OnBtnAwaken");
        Assert.True(RunUntil(() => DataHandler.GetPet(2).awaken == 2, 5), "pet not awakened");
        Assert.Equal(spirits2 - 10, DataHandler.GetPetSpiritCount(2));
        Assert.Equal(40, DataHandler.GetPetMaxLv(2));
        Assert.Equal(2, Account.Play.playPet[1].awaken);

        // Compose all, by rarity: Myth alone has nothing to compose, Normal has pet 1's spirits.
        Tap("PetMgr.OnBtnComposeAll");
        // With only Myth chosen, Yes is not interactable, the choice is saved through ES3 under
        // Global.ES3_PetSpiritRarity, and pressing Yes sends no composeall request.
        Tap(Tgl(0) + " off");
        Tap(Tgl(6) + " on");
        Assert.False(YesOn());
        Assert.Equal((int)fRangeRarity.Myth, ES3.Load<int>(Global.ES3_PetSpiritRarity, 0));
        Tap("IVPpRarityCheck.BtnYesPressed");
        Assert.Equal(0, Count("pet/composeall"));
        // With only Normal chosen, Yes becomes interactable and exactly one composeall request is
        // sent.
        Tap("PetMgr.OnBtnComposeAll");
        Tap(Tgl(6) + " off");
        Tap(Tgl(0) + " on");
        Assert.True(YesOn());
        Tap("IVPpRarityCheck.BtnYesPressed");
        Assert.True(RunUntil(() => Count("pet/composeall") == 1, 5), "pet/composeall not sent");
        Boot.Run(0.5f);
        // Five of pet 1's spirits make one of pet 2's: with 12, for example, 2 are made and 2
        // stay.
        Assert.Equal(spirits1 % 5, DataHandler.GetPetSpiritCount(1));
        Assert.Equal(spirits2 - 10 + spirits1 / 5, DataHandler.GetPetSpiritCount(2));     // pet 2 is the only one of rarity 2
        // composePetSpirit counts spirits made, read by reflection from DataHandler's
        // PlayerTotalRecord.
        Assert.Equal(spirits1 / 5, Get<cTotalRecord>(typeof(DataHandler), "PlayerTotalRecord").composePetSpirit);
        Assert.Contains("GameUIMgr/ppGoods/wrapper/GoodsNameItem0/txtName: Pet spirit 2", Screen());

        Relaunch();
        LogIn();
        // After the relaunch the level, awaken, spirits and pudding must all come back from the
        // server.
        Assert.Equal(3, DataHandler.GetPet(2).level);
        Assert.Equal(2, DataHandler.GetPet(2).awaken);
        Assert.Equal(spirits2 - 10 + spirits1 / 5, DataHandler.GetPetSpiritCount(2));
        Assert.Equal(100000 - 60, DataHandler.Goods.pudding);
    }

    [Fact]
    public void J64_ASkillIsEnhancedAndAwakenedKeptOnTheServer()
    {
        LogIn();
        Tap("SingleMgr.MoveContent skillActive");
        Cell<EScrSkill>(0).OnBtnSelect(0);               // skill 1: select, then into the preset
        Cell<EScrSkill>(0).OnBtnSelect(0);
        Tap("SkillMgr.OnBtnEnhance");
        Assert.True(RunUntil(() => DataHandler.GetSkillActive(1).level == 2, 5), "active skill not enhanced");
        // One enhance leaves 99 reinforce stones; the passive enhance below leaves 98, checked on
        // the server row.
        Assert.Equal(99, DataHandler.Goods.skillReinStone);
        Assert.Equal(2, Account.Play.playCharSkillActive[0].lv);

        Tap("SkillMgr.TabPress 1");
        Cell<EScrSkill>(0).OnBtnSelect(0);               // passive 1
        Tap("SkillMgr.OnBtnEnhance");
        Assert.True(RunUntil(() => DataHandler.GetSkillPassive(1).level == 2, 5), "passive skill not enhanced");
        Assert.Equal(98, Account.Play.playCurrency.skillReinStone);

        // Awaken 2 needs the hat, cape and shoes of rarity 1, grade 2 (gear 2 of each): refused until they are owned.
        Tap("SkillMgr.TabPress 0");
        Cell<EScrSkill>(0).OnBtnSelect(0);
        Tap("SkillMgr.OnBtnAwaken");
        // Without the gear the awaken is refused with a message naming the missing hat, and no
        // request is sent.
        Assert.Contains("Hat 2: You do not have it.", Screen());
        Assert.Equal(0, Count("skill/awaken"));
        // Seeding the server's Rng with 1 makes the gacha rolls repeat from run to run, so the
        // loop below unfolds the same way each time.
        Boot.Server.State.Rng = new System.Random(1);
        Tap("GachaMgr.OpenGacha 1");
        Assert.True(RunUntil(() =>
        {
            // Each false round summons again until gear 2 of kinds 211, 212 and 213 is owned,
            // within RunUntil's limit of 10.
            if (new[] { 211, 212, 213 }.All(t => DataHandler.GetGearEquip(t, 2).have)) return true;
            Commands.Run("GachaMgr.OnBtnSummon 2");
            return false;
        }, 10), "no armor of grade 2");
        Tap("GachaMgr.CloseGacha");

        Tap("SkillMgr.OnBtnAwaken");
        Assert.True(RunUntil(() => DataHandler.GetSkillActive(1).awaken == 2, 5), "skill not awakened");
        // Awaken 2 leaves 5 awaken stones and raises skill 1's cap to 40.
        Assert.Equal(5, DataHandler.Goods.skillAwakenStone);
        Assert.Equal(40, DataHandler.GetSkillMaxLv(251, 1));
        object battle = Get(typeof(BattleMgr), "curMgr");
        // dicSkillIndex maps skill 1 to its battle slot, whose fSkillTimes entry must read 4.75.
        int slot = Get<System.Collections.Generic.Dictionary<int, int>>(battle, "dicSkillIndex")[1];
        Assert.Equal(4.75f, Get<float[]>(battle, "fSkillTimes")[slot], 3);          // the battle's cool time took the awaken
        Tap("SkillMgr.OnBtnAwaken");                     // awaken 3 costs 10 stones: 5 left
        Assert.Contains("Not enough goods.", Screen());
        Assert.Equal(1, Count("skill/awaken"));

        // Both skills' levels and awaken and the two stone counts must come back from the server.
        Relaunch();
        LogIn();
        Assert.Equal(2, DataHandler.GetSkillActive(1).level);
        Assert.Equal(2, DataHandler.GetSkillActive(1).awaken);
        Assert.Equal(2, DataHandler.GetSkillPassive(1).level);
        Assert.Equal(98, DataHandler.Goods.skillReinStone);
        Assert.Equal(5, DataHandler.Goods.skillAwakenStone);
    }
}
