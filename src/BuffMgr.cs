/*
 * Keeps the player character's stat contributions in one object, split by source: enhancement,
 * level points, awakening, gear, treasure, pets, passives, costumes, titles, PvP tier, ads, hot
 * time, guardians and relics. From these it derives cached totals. Each public setter writes or
 * adds to its own source fields and, when its brecalc flag is true, calls CalcCharStat for the
 * affected stat, which rebuilds that one total from all of its sources; most getters only return
 * those caches. Attack and HP start from enhancement plus level points and are then multiplied by
 * a chain of percentage factors in BigInteger, while the other stats are plain sums, some offset
 * by TorbeLor.dConst.RateMax so that no bonus reads as RateMax. Init provides the shared instance,
 * InitExtra must run before gear or pet extra effects are set, and CopyBuffMgr builds a detached
 * copy whose totals and battle power are already computed.
 */
using DefineData;
using InGame.DefineData;
using System;
using System.Collections.Generic;
using UnityEngine;
using InGame.Data;

/// <summary>
/// Source fields hold raw contributions, and the total fields from battlePower down to totalEnemyHp
/// are caches. A setter called with brecalc false leaves those caches stale until CalcCharStat,
/// CalcAllStat or CalcBattlePower recomputes them, so batch setters with false and recalculate once
/// at the end.
/// </summary>
public class BuffMgr
{
    /// <summary>
    /// Created by Init. SetGuardianAwakenStat writes its additions through this reference, while
    /// objects made by CopyBuffMgr are separate from it.
    /// </summary>
    public static BuffMgr Instance;


    /// <summary>
    /// Equals totalAtk times five plus totalHp. Only CalcBattlePower writes it, so it lags behind
    /// attack or HP changes until that method runs.
    /// </summary>
    System.Numerics.BigInteger battlePower;
    /// <summary>
    /// Attack without the ad buff. totalAtkAd holds the same value after the adBuffAttack factor is
    /// applied, and GetCharAtk returns that one.
    /// </summary>
    System.Numerics.BigInteger totalAtk;
    System.Numerics.BigInteger totalHp;
    System.Numerics.BigInteger totalAtkAd;

    /// <summary>
    /// Cached drop-rate totals. Gold and exp are RateMax-based values multiplied by the hot-time
    /// factor, while chest and pet box are plain sums with no RateMax offset.
    /// </summary>
    float CharStageGold;
    float CharStageExp;
    float CharStageChest;
    float CharStagePetBox;

    /// <summary>
    /// Dungeon reward totals. Each is RateMax plus the costume and title values, and gold also adds
    /// RelicDgGoldBase.
    /// </summary>
    float CharDgGoldBonus;
    float CharDgReinStoneBonus;
    float CharDgPetBonus;
    float CharDgAwakenStoneBonus;

    /// <summary>
    /// totalMov and totalSpd start at RateMax, totalCrtDam is a bare sum, and totalCrtRate copies
    /// enhanceCrtRate, which already carries the RateMax offset.
    /// </summary>
    float totalMov;
    float totalSpd;
    float totalCrtDam;
    int totalCrtRate;

    /// <summary>
    /// totalSkillDmg starts at RateMax and is then scaled by activeLvDamage. totalSkillCool and
    /// totalHpHealSec are bare sums.
    /// </summary>
    float totalSkillDmg;
    float totalSkillCool;
    float totalHpHealSec;

    /// <summary>
    /// Sums of the passive, costume and title values for the matching enemy effect type.
    /// </summary>
    float totalEnemyAtk;
    float totalEnemyHp;


    // 강화 스탯
    long enhanceAtkBase;
    /// <summary>
    /// ChangeCharStat replaces these enhancement values instead of adding to them, so each call
    /// carries the full current value.
    /// </summary>
    long enhanceHpBase;
    long enhanceMov;
    long enhanceSpd;
    long enhancePierce;

    long enhanceCrtDam;
    /// <summary>
    /// Holds RateMax plus the highest crit-rate value ChangeCharStat has accepted. A lower value is
    /// ignored, so this field never decreases through that method.
    /// </summary>
    long enhanceCrtRate;


    // 레벨 스텟
    long lvPointAtkBase;
    /// <summary>
    /// ChangeCharLvPoint assigns these level-point fields outright.
    /// </summary>
    long lvPointHpBase;
    long lvPointCrtDam;
    long lvPointMov;
    long lvPointSpd;
    long lvPointPierce;

    long lvPointStageGold;
    long lvPointStageExp;
    long lvPointStageChest;
    long lvPointStagePetBox;


    // 서임 스탯
    long awakenAtkBase;
    /// <summary>
    /// ChangeAwakenStat adds into these awakening fields and AwakenReset zeroes them. Rebuilding
    /// from a full list therefore needs the reset first, or values are counted twice.
    /// </summary>
    long awakenHpBase;
    long awakenAtkBuff;
    /// <summary>
    /// Set only from awakening data by ChangeAwakenDungeonStat. AwakenReset does not clear it, and
    /// it scales both totalAtk and GetCharAtkDg.
    /// </summary>
    long awakenAtkBuffDg; // DB Effect 0
    long awakenHpBuff;

    long awakenStageGold;
    long awakenStageExp;
    long awakenStageChest;
    long awakenStagePetBox;

    long awakenMov;
    long awakenSpd;
    long awakenPierce;

    long awakenCrtDam;

    long awakenSkillDmg;
    long awakenSkillCool;
    long awakenHealSec;


    // 장비 강화 스탯
    Dictionary<int, int> dicGearLv = new Dictionary<int, int>(7) { { TorbeLor.eItemID.Weapon, 0 }, { TorbeLor.eItemID.Cape, 0 }, { TorbeLor.eItemID.Hat, 0 }, { TorbeLor.eItemID.Shoes, 0 }, { TorbeLor.eItemID.Ear, 0 }, { TorbeLor.eItemID.Neck, 0 }, { TorbeLor.eItemID.Ring, 0 } };

    // 장비 기본 스탯
    long gearWeaponAtkBase;
    /// <summary>
    /// Each field ending in Last holds its base value scaled by the slot's level from dicGearLv.
    /// CalcCharStat and getHpPer read only the Last values, never the raw bases.
    /// </summary>
    long gearWeaponAtkBaseLast;
    long gearCapeHpBase;
    long gearCapeHpBaseLast;
    long gearHatHpBase;
    long gearHatHpBaseLast;
    long gearShoesAtkBase;
    long gearShoesAtkBaseLast;
    long gearEarAtkBase;
    long gearEarAtkBaseLast;
    long geaEarHpBase;
    long gearEarHpBaseLast;
    long gearNeckAtkBase;
    long gearNeckAtkBaseLast;
    long gearNeckHpBase;
    long gearNeckHpBaseLast;
    long gearRingAtkBase;
    long gearRingAtkBaseLast;
    long geaRingHpBase;
    long gearRingHpBaseLast;

    /// <summary>
    /// Seven gear items with three extra slots each. SetGearExtra maps item and slot to a flat
    /// index from 0 to 20.
    /// </summary>
    TorbeLor.eEffectType[] gearExtraTypes = new TorbeLor.eEffectType[21];
    /// <summary>
    /// The value stored at each index of gearExtraTypes. The pair lets a later write subtract
    /// exactly what an earlier write added.
    /// </summary>
    long[] gearExtraValues = new long[21];
    /// <summary>
    /// Running sum per effect type across all 21 gear extra slots. It stays null until InitExtra
    /// builds it, and GetGearExtra treats null as all zeros.
    /// </summary>
    Dictionary<TorbeLor.eEffectType, long> gearExtraEfcs;

    // 보물 스탯
    long TreasureAtkBase;
    /// <summary>
    /// SetGearTreasure and SetGearTreasureRare assign these treasure fields, so each call replaces
    /// the earlier value.
    /// </summary>
    long TreasureHpBase;
    long TreasureStageGold;
    long TreasureStageExp;
    long TreasureStageChest;
    long TreasureStagePetBox;
    long TreasureMov;
    long TreasureSpd;
    long TreasurePierce;
    long TreasureCrtDam;
    long TreasureSkillDmg;
    long TreasureSkillCool;
    long TreasureHealSec;
    // 희귀
    long TreasureRareAtkBase;
    long TreasureRareHpBase;
    long TreasureRareAtkBuff;
    long TreasureRareHpBuff;
    long TreasureRareStageGold;
    long TreasureRareStageExp;
    long TreasureRareStageChest;
    long TreasureRareStagePetBox;
    long TreasureRareMov;
    long TreasureRareSpd;
    long TreasureRarePierce;
    long TreasureRareCrtDam;
    long TreasureRareSkillDmg;
    long TreasureRareSkillCool;
    long TreasureRareHealSec;

    //스킬 레벨 카운트
    int activeLvDamage;

    // 펫 장착 스탯
    int petLv;
    /// <summary>
    /// Sum of the three pet slots for each stat, scaled by petLv. CalcPetEquip rebuilds these
    /// fields, and CalcCharStat reads them.
    /// </summary>
    long petAtkBaseLast;
    long petHpBaseLast;
    long petPierceLast;
    /// <summary>
    /// One entry per equipped pet slot, indexes 0 to 2. SetPetEquip clears and refills a single
    /// slot at a time.
    /// </summary>
    long[] petAtkBases = new long[3];
    long[] petHpBases = new long[3];
    long[] petPierces = new long[3];
    /// <summary>
    /// Three pets with four extra slots each, indexed slotindex * 4 + islot.
    /// </summary>
    TorbeLor.eEffectType[] petExtraTypes = new TorbeLor.eEffectType[12];
    long[] petExtraValues = new long[12];
    /// <summary>
    /// Built by InitExtra from the same base keys as gearExtraEfcs, plus the drop-rate, buff and
    /// enemy keys that only pets carry.
    /// </summary>
    Dictionary<TorbeLor.eEffectType, long> petExtraEfcs;

    //전승 스텟
    Dictionary<TorbeLor.eEffectType, long> dicPassiveValues = new Dictionary<TorbeLor.eEffectType, long>(15) { {TorbeLor.eEffectType.AtkBase, 0L }, { TorbeLor.eEffectType.HpBase, 0L },
        {TorbeLor.eEffectType.Mov, 0L }, { TorbeLor.eEffectType.Spd, 0L }, { TorbeLor.eEffectType.Pierce, 0L }, { TorbeLor.eEffectType.CrtDam, 0L },
        {TorbeLor.eEffectType.GoldDropRate, 0L }, { TorbeLor.eEffectType.ExpDropRate, 0L }, { TorbeLor.eEffectType.ChestDropRate, 0L }, { TorbeLor.eEffectType.PetBoxDropRate, 0L },
        {TorbeLor.eEffectType.SkillDamage, 0L }, { TorbeLor.eEffectType.SkillCool, 0L }, { TorbeLor.eEffectType.HealPerSec, 0L },
        {TorbeLor.eEffectType.EnemyAtk, 0L }, { TorbeLor.eEffectType.EnemyHp, 0L }
    };

    //코스튬 스텟
    Dictionary<TorbeLor.eEffectType, long> dicCosValues = new Dictionary<TorbeLor.eEffectType, long>(18) { {TorbeLor.eEffectType.AtkBase, 0L }, { TorbeLor.eEffectType.HpBase, 0L },
        {TorbeLor.eEffectType.Mov, 0L }, { TorbeLor.eEffectType.Spd, 0L }, { TorbeLor.eEffectType.CrtDam, 0L },
        {TorbeLor.eEffectType.GoldDropRate, 0L }, { TorbeLor.eEffectType.ExpDropRate, 0L }, { TorbeLor.eEffectType.ChestDropRate, 0L }, { TorbeLor.eEffectType.PetBoxDropRate, 0L },
        {TorbeLor.eEffectType.DgGoldBonus, 0L }, { TorbeLor.eEffectType.DgReinStoneBonus, 0L }, { TorbeLor.eEffectType.DgPetBonus, 0L }, { TorbeLor.eEffectType.DgAwakneStoneBonus, 0L },
        {TorbeLor.eEffectType.SkillDamage, 0L }, { TorbeLor.eEffectType.SkillCool, 0L }, { TorbeLor.eEffectType.HealPerSec, 0L },
        {TorbeLor.eEffectType.EnemyAtk, 0L }, { TorbeLor.eEffectType.EnemyHp, 0L }
    };

    //칭호 스텟
    Dictionary<TorbeLor.eEffectType, long> dicTitleValues = new Dictionary<TorbeLor.eEffectType, long>(18) { {TorbeLor.eEffectType.AtkBase, 0L }, { TorbeLor.eEffectType.HpBase, 0L },
        {TorbeLor.eEffectType.Mov, 0L }, { TorbeLor.eEffectType.Spd, 0L }, { TorbeLor.eEffectType.Pierce, 0L }, { TorbeLor.eEffectType.CrtDam, 0L },
        {TorbeLor.eEffectType.GoldDropRate, 0L }, { TorbeLor.eEffectType.ExpDropRate, 0L }, { TorbeLor.eEffectType.ChestDropRate, 0L }, { TorbeLor.eEffectType.PetBoxDropRate, 0L },
        {TorbeLor.eEffectType.DgGoldBonus, 0L }, { TorbeLor.eEffectType.DgReinStoneBonus, 0L }, { TorbeLor.eEffectType.DgPetBonus, 0L }, { TorbeLor.eEffectType.DgAwakneStoneBonus, 0L },
        {TorbeLor.eEffectType.SkillDamage, 0L }, { TorbeLor.eEffectType.SkillCool, 0L }, { TorbeLor.eEffectType.HealPerSec, 0L },
        {TorbeLor.eEffectType.EnemyAtk, 0L }, { TorbeLor.eEffectType.EnemyHp, 0L }
    };
    /// <summary>
    /// Set together by SetPvpTier. The Able and Will values enter attack or HP as two separate
    /// compounding factors at the end of the chain.
    /// </summary>
    long PvpAtkAble;
    long PvpHpAble;
    long PvpAtkWill;
    long PvpHpWill;

    // AD 버프
    long adBuffAttack;
    /// <summary>
    /// Each ad value stays until OffAdBuff zeroes it. The gold and exp values are added inside the
    /// stage-rate sums, while adBuffAttack affects only totalAtkAd.
    /// </summary>
    long adBuffStageGold;
    long adBuffStageExp;

    // 핫타임 버프
    long hotTimeGold;
    /// <summary>
    /// Copied from the event table by OnHotTime and zeroed by OffHotTime. Gold and exp multiply
    /// their stage rates, while chest is added to its sum.
    /// </summary>
    long hotTimeExp;
    long hotTimeChest;

    // 가디언
    long guardianAtkBase;
    /// <summary>
    /// ChangeGuardianGrowStat adds into these guardian fields and GuardianGrowReset zeroes them.
    /// </summary>
    long guardianHpBase;
    long guardianAtkBuff;
    long guardianAtkBuffDg; // DB Effect 0
    long guardianHpBuff;

    long guardianStageGold;
    long guardianStageExp;
    long guardianStageChest;
    long guardianStagePetBox;

    long guardianMov;
    long guardianSpd;
    long guardianPierce;

    long guardianCrtDam;

    long guardianSkillDmg;
    long guardianSkillCool;
    long guardianHealSec;


    //가디언 서임 스텟
    long guardianAwakenAtkBase;
    /// <summary>
    /// SetGuardianAwakenStat rebuilds these fields: it resets them, then adds each guardian's extra
    /// abilities.
    /// </summary>
    long guardianAwakenHpBase;
    long guardianAwakenAtkBuff;
    long guardianAwakenAtkBuffDg; // DB Effect 0
    long guardianAwakenHpBuff;

    long guardianAwakenStageGold;
    long guardianAwakenStageExp;
    long guardianAwakenStageChest;
    long guardianAwakenStagePetBox;

    long guardianAwakenMov;
    long guardianAwakenSpd;
    long guardianAwakenPierce;

    long guardianAwakenCrtDam;

    long guardianAwakenSkillDmg;
    long guardianAwakenSkillCool;
    long guardianAwakenHealSec;

    // 유물
    long RelicAtkBase;
    /// <summary>
    /// ChangeRelicStat adds into these relic fields and RelicStatReset zeroes them.
    /// </summary>
    long RelicHpBase;
    long RelicAtkBuff;
    long RelicAtkBuffDg;
    long RelicHpBuff;
    long RelicStageGold;
    long RelicStageExp;
    long RelicStageChest;
    long RelicStagePetBox;
    long RelicMov;
    long RelicSpd;
    long RelicPierce;
    long RelicCrtDam;
    long RelicSkillDmg;
    long RelicSkillCool;
    long RelicHealSec;
    /// <summary>
    /// Read only by the DgGoldBonus case of CalcCharStat. RelicStatReset does not include it.
    /// </summary>
    long RelicDgGoldBase;

    // 유물 서임
    long RelicAwakenAtkBase;
    long RelicAwakenHpBase;
    long RelicAwakenAtkBuff;
    long RelicAwakenAtkBuffDg;
    long RelicAwakenHpBuff;
    long RelicAwakenStageGold;
    long RelicAwakenStageExp;
    long RelicAwakenStageChest;
    long RelicAwakenStagePetBox;
    long RelicAwakenMov;
    long RelicAwakenSpd;
    long RelicAwakenPierce;
    long RelicAwakenCrtDam;
    long RelicAwakenSkillDmg;
    long RelicAwakenSkillCool;
    long RelicAwakenHealSec;

    /// <summary>
    /// Creates the shared instance on the first call.
    /// </summary>
    public static void Init()
    {
        // Later calls keep the existing object, so the stored stats survive repeated Init calls.
        if (Instance == null) Instance = new BuffMgr();
    }

    /// <summary>
    /// Builds the gear and pet extra-effect sum tables with every key at zero. SetGearExtra and
    /// SetPetExtra index these tables directly, so this must run before either is used.
    /// </summary>
    public void InitExtra()
    {
        // Both tables are built together, so checking one of them makes later calls do nothing and
        // keeps sums that are already accumulated.
        if (gearExtraEfcs == null)
        {
            // Only the keys of lstBase[0] are used. Its int values are ignored, and every sum
            // starts at 0.
            var lstBase = DataHandler.GetExtraAbilityIds();

            gearExtraEfcs = new Dictionary<TorbeLor.eEffectType, long>(lstBase[0].Count);
            petExtraEfcs = new Dictionary<TorbeLor.eEffectType, long>(lstBase[0].Count);
            foreach (KeyValuePair<TorbeLor.eEffectType, int> entry in lstBase[0])
            {
                gearExtraEfcs.Add(entry.Key, 0L);
                petExtraEfcs.Add(entry.Key, 0L);
            }

            // 펫 부가효과에는 드롭률 있음. 
            if (petExtraEfcs.ContainsKey(TorbeLor.eEffectType.GoldDropRate) == false) petExtraEfcs.Add(TorbeLor.eEffectType.GoldDropRate, 0L);
            // The ContainsKey checks keep Add from throwing when the base list already has one of
            // these keys.
            if (petExtraEfcs.ContainsKey(TorbeLor.eEffectType.ExpDropRate) == false) petExtraEfcs.Add(TorbeLor.eEffectType.ExpDropRate, 0L);
            if (petExtraEfcs.ContainsKey(TorbeLor.eEffectType.ChestDropRate) == false) petExtraEfcs.Add(TorbeLor.eEffectType.ChestDropRate, 0L);
            if (petExtraEfcs.ContainsKey(TorbeLor.eEffectType.PetBoxDropRate) == false) petExtraEfcs.Add(TorbeLor.eEffectType.PetBoxDropRate, 0L);

            // 펫 부가효과에는 공격력/체력 버프가 있음. 
            if (petExtraEfcs.ContainsKey(TorbeLor.eEffectType.AtkBuff) == false) petExtraEfcs.Add(TorbeLor.eEffectType.AtkBuff, 0L);
            if (petExtraEfcs.ContainsKey(TorbeLor.eEffectType.HpBuff) == false) petExtraEfcs.Add(TorbeLor.eEffectType.HpBuff, 0L);
            // 적 부스팅 효과
            if (petExtraEfcs.ContainsKey(TorbeLor.eEffectType.EnemyAtk) == false) petExtraEfcs.Add(TorbeLor.eEffectType.EnemyAtk, 0L);
            if (petExtraEfcs.ContainsKey(TorbeLor.eEffectType.EnemyHp) == false) petExtraEfcs.Add(TorbeLor.eEffectType.EnemyHp, 0L);
        }
    }

    /// <summary>
    /// Returns a new BuffMgr with the same stored contributions as befmgr. Dictionaries and arrays
    /// get fresh storage, so later setter calls on either object do not affect the other.
    /// </summary>
    public static BuffMgr CopyBuffMgr(BuffMgr befmgr)
    {
        // Built with new rather than Init, so Instance is neither replaced nor returned.
        BuffMgr newObj = new BuffMgr();

        // The dictionaries this call builds are replaced further down by copies of befmgr's, so
        // the copy ends up with the source's keys.
        newObj.InitExtra();

        newObj.enhanceAtkBase = befmgr.enhanceAtkBase;
        newObj.enhanceHpBase = befmgr.enhanceHpBase;
        newObj.enhanceMov = befmgr.enhanceMov;
        newObj.enhanceSpd = befmgr.enhanceSpd;
        newObj.enhancePierce = befmgr.enhancePierce;
        newObj.enhanceCrtDam = befmgr.enhanceCrtDam;
        // Copied raw because it already includes the RateMax offset. Passing it through
        // ChangeCharStat would add RateMax a second time.
        newObj.enhanceCrtRate = befmgr.enhanceCrtRate;

        newObj.lvPointAtkBase = befmgr.lvPointAtkBase;
        newObj.lvPointHpBase = befmgr.lvPointHpBase;
        newObj.lvPointCrtDam = befmgr.lvPointCrtDam;
        newObj.lvPointMov = befmgr.lvPointMov;
        newObj.lvPointSpd = befmgr.lvPointSpd;
        newObj.lvPointPierce = befmgr.lvPointPierce;
        newObj.lvPointStageGold = befmgr.lvPointStageGold;
        newObj.lvPointStageExp = befmgr.lvPointStageExp;
        newObj.lvPointStageChest = befmgr.lvPointStageChest;
        newObj.lvPointStagePetBox = befmgr.lvPointStagePetBox;

        // These awakening copies include awakenAtkBuffDg, so the copy's dungeon attack matches the
        // source.
        newObj.awakenAtkBase = befmgr.awakenAtkBase;
        newObj.awakenHpBase = befmgr.awakenHpBase;
        newObj.awakenAtkBuff = befmgr.awakenAtkBuff;
        newObj.awakenAtkBuffDg = befmgr.awakenAtkBuffDg;
        newObj.awakenHpBuff = befmgr.awakenHpBuff;
        newObj.awakenStageGold = befmgr.awakenStageGold;
        newObj.awakenStageExp = befmgr.awakenStageExp;
        newObj.awakenStageChest = befmgr.awakenStageChest;
        newObj.awakenStagePetBox = befmgr.awakenStagePetBox;
        newObj.awakenMov = befmgr.awakenMov;
        newObj.awakenSpd = befmgr.awakenSpd;
        newObj.awakenPierce = befmgr.awakenPierce;
        newObj.awakenCrtDam = befmgr.awakenCrtDam;
        newObj.awakenSkillDmg = befmgr.awakenSkillDmg;
        newObj.awakenSkillCool = befmgr.awakenSkillCool;
        newObj.awakenHealSec = befmgr.awakenHealSec;

        { // 장비(전부 쓰는데 copy 조건에 없어서 개발헤 추가)
            // A fresh dictionary, so a later SetGearLv on either object changes only that object.
            newObj.dicGearLv = new Dictionary<int, int>(befmgr.dicGearLv.Count);
            foreach (KeyValuePair<int, int> entry in befmgr.dicGearLv)
            {
                newObj.dicGearLv.Add(entry.Key, entry.Value);
            }

            newObj.gearWeaponAtkBase = befmgr.gearWeaponAtkBase;
            newObj.gearWeaponAtkBaseLast = befmgr.gearWeaponAtkBaseLast;
            newObj.gearCapeHpBase = befmgr.gearCapeHpBase;
            newObj.gearCapeHpBaseLast = befmgr.gearCapeHpBaseLast;
            newObj.gearHatHpBase = befmgr.gearHatHpBase;
            newObj.gearHatHpBaseLast = befmgr.gearHatHpBaseLast;
            newObj.gearShoesAtkBase = befmgr.gearShoesAtkBase;
            newObj.gearShoesAtkBaseLast = befmgr.gearShoesAtkBaseLast;
            newObj.gearEarAtkBase = befmgr.gearEarAtkBase;
            newObj.gearEarAtkBaseLast = befmgr.gearEarAtkBaseLast;
            newObj.geaEarHpBase = befmgr.geaEarHpBase;
            newObj.gearEarHpBaseLast = befmgr.gearEarHpBaseLast;
            newObj.gearNeckAtkBase = befmgr.gearNeckAtkBase;
            newObj.gearNeckAtkBaseLast = befmgr.gearNeckAtkBaseLast;
            newObj.gearNeckHpBase = befmgr.gearNeckHpBase;
            newObj.gearNeckHpBaseLast = befmgr.gearNeckHpBaseLast;
            newObj.gearRingAtkBase = befmgr.gearRingAtkBase;
            newObj.gearRingAtkBaseLast = befmgr.gearRingAtkBaseLast;
            newObj.geaRingHpBase = befmgr.geaRingHpBase;
            newObj.gearRingHpBaseLast = befmgr.gearRingHpBaseLast;

            // The lengths come from the source arrays, and elements are copied one by one so the
            // two objects do not share storage.
            int ilen = befmgr.gearExtraTypes.Length;
            newObj.gearExtraTypes = new TorbeLor.eEffectType[ilen];
            newObj.gearExtraValues = new long[ilen];
            for (int k = 0; k < ilen; k++)
            {
                newObj.gearExtraTypes[k] = befmgr.gearExtraTypes[k];
                newObj.gearExtraValues[k] = befmgr.gearExtraValues[k];
            }
            // befmgr.gearExtraEfcs must already exist: a source that never ran InitExtra makes
            // .Count throw a NullReferenceException.
            newObj.gearExtraEfcs = new Dictionary<TorbeLor.eEffectType, long>(befmgr.gearExtraEfcs.Count);
            foreach (KeyValuePair<TorbeLor.eEffectType, long> entry in befmgr.gearExtraEfcs)
            {
                newObj.gearExtraEfcs.Add(entry.Key, entry.Value);
            }
        }
        { // 보물(전부 쓰는데 copy 조건에 없어서 개발헤 추가)
            newObj.TreasureAtkBase = befmgr.TreasureAtkBase;
            newObj.TreasureHpBase = befmgr.TreasureHpBase;
            newObj.TreasureStageGold = befmgr.TreasureStageGold;
            newObj.TreasureStageExp = befmgr.TreasureStageExp;
            newObj.TreasureStageChest = befmgr.TreasureStageChest;
            newObj.TreasureStagePetBox = befmgr.TreasureStagePetBox;
            newObj.TreasureMov = befmgr.TreasureMov;
            newObj.TreasureSpd = befmgr.TreasureSpd;
            newObj.TreasurePierce = befmgr.TreasurePierce;
            newObj.TreasureCrtDam = befmgr.TreasureCrtDam;
            newObj.TreasureSkillDmg = befmgr.TreasureSkillDmg;
            newObj.TreasureSkillCool = befmgr.TreasureSkillCool;
            newObj.TreasureHealSec = befmgr.TreasureHealSec;

            newObj.TreasureRareAtkBase = befmgr.TreasureRareAtkBase;
            newObj.TreasureRareHpBase = befmgr.TreasureRareHpBase;
            newObj.TreasureRareAtkBuff = befmgr.TreasureRareAtkBuff;
            newObj.TreasureRareHpBuff = befmgr.TreasureRareHpBuff;
            newObj.TreasureRareStageGold = befmgr.TreasureRareStageGold;
            newObj.TreasureRareStageExp = befmgr.TreasureRareStageExp;
            newObj.TreasureRareStageChest = befmgr.TreasureRareStageChest;
            newObj.TreasureRareStagePetBox = befmgr.TreasureRareStagePetBox;
            newObj.TreasureRareMov = befmgr.TreasureRareMov;
            newObj.TreasureRareSpd = befmgr.TreasureRareSpd;
            newObj.TreasureRarePierce = befmgr.TreasureRarePierce;
            newObj.TreasureRareCrtDam = befmgr.TreasureRareCrtDam;
            newObj.TreasureRareSkillDmg = befmgr.TreasureRareSkillDmg;
            newObj.TreasureRareSkillCool = befmgr.TreasureRareSkillCool;
            newObj.TreasureRareHealSec = befmgr.TreasureRareHealSec;
        }

        { // 스킬
            newObj.activeLvDamage = befmgr.activeLvDamage;
        }
        { // 전승
            // The passive dictionary is copied entry by entry, so the copy keeps the same fixed
            // key set as the source.
            newObj.dicPassiveValues = new Dictionary<TorbeLor.eEffectType, long>(befmgr.dicPassiveValues.Count);
            foreach (KeyValuePair<TorbeLor.eEffectType, long> entry in befmgr.dicPassiveValues)
            {
                newObj.dicPassiveValues.Add(entry.Key, entry.Value);
            }
        }
        { // 펫(전부 쓰는데 copy 조건에 없어서 개발헤 추가)
            newObj.petLv = befmgr.petLv;
            newObj.petAtkBaseLast = befmgr.petAtkBaseLast;
            newObj.petHpBaseLast = befmgr.petHpBaseLast;
            newObj.petPierceLast = befmgr.petPierceLast;

            // One length is used for all three pet base arrays, since all three are created with
            // three elements.
            int ilen = befmgr.petAtkBases.Length;
            newObj.petAtkBases = new long[ilen];
            newObj.petHpBases = new long[ilen];
            newObj.petPierces = new long[ilen];
            for (int k = 0; k < ilen; k++)
            {
                newObj.petAtkBases[k] = befmgr.petAtkBases[k];
                newObj.petHpBases[k] = befmgr.petHpBases[k];
                newObj.petPierces[k] = befmgr.petPierces[k];
            }

            ilen = befmgr.petExtraTypes.Length;
            newObj.petExtraTypes = new TorbeLor.eEffectType[ilen];
            newObj.petExtraValues = new long[ilen];
            for (int k = 0; k < ilen; k++)
            {
                newObj.petExtraTypes[k] = befmgr.petExtraTypes[k];
                newObj.petExtraValues[k] = befmgr.petExtraValues[k];
            }
            // As with the gear table, the source's petExtraEfcs must be non-null here.
            newObj.petExtraEfcs = new Dictionary<TorbeLor.eEffectType, long>(befmgr.petExtraEfcs.Count);
            foreach (KeyValuePair<TorbeLor.eEffectType, long> entry in befmgr.petExtraEfcs)
            {
                newObj.petExtraEfcs.Add(entry.Key, entry.Value);
            }
        }
        { // 코스튬 / 칭호(전부 쓰는데 copy 조건에 없어서 개발헤 추가)
            // The costume and title dictionaries are copied with their running totals, not rebuilt
            // from individual items.
            newObj.dicCosValues = new Dictionary<TorbeLor.eEffectType, long>(befmgr.dicCosValues.Count);
            foreach (KeyValuePair<TorbeLor.eEffectType, long> entry in befmgr.dicCosValues)
            {
                newObj.dicCosValues.Add(entry.Key, entry.Value);
            }

            newObj.dicTitleValues = new Dictionary<TorbeLor.eEffectType, long>(befmgr.dicTitleValues.Count);
            foreach (KeyValuePair<TorbeLor.eEffectType, long> entry in befmgr.dicTitleValues)
            {
                newObj.dicTitleValues.Add(entry.Key, entry.Value);
            }
        }
        { // pvp(전부 쓰는데 copy 조건에 없어서 개발헤 추가)
            newObj.PvpAtkAble = befmgr.PvpAtkAble;
            newObj.PvpHpAble = befmgr.PvpHpAble;
            newObj.PvpAtkWill = befmgr.PvpAtkWill;
            newObj.PvpHpWill = befmgr.PvpHpWill;
        }
        { //광고(전부 쓰는데 copy 조건에 없어서 개발헤 추가)
            newObj.adBuffAttack = befmgr.adBuffAttack;
            newObj.adBuffStageGold = befmgr.adBuffStageGold;
            newObj.adBuffStageExp = befmgr.adBuffStageExp;
        }
        { //핫 타임 (전부 쓰는데 copy 조건에 없어서 개발헤 추가))
            newObj.hotTimeGold = befmgr.hotTimeGold;
            newObj.hotTimeExp = befmgr.hotTimeExp;
            newObj.hotTimeChest = befmgr.hotTimeChest;
        }
        // Guardian, guardian awakening and relic fields are not among those copied, so in the copy
        // they keep their default of zero while the totals are rebuilt.
        newObj.CalcAllStat();
        // Battle power runs after CalcAllStat because it reads the freshly computed totalAtk and
        // totalHp.
        newObj.CalcBattlePower();

        return newObj;
    }

    #region Char

    /// <summary>
    /// Replaces the enhancement value for one stat. Types outside the switch return without any
    /// recalculation.
    /// </summary>
    public void ChangeCharStat(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        switch (type)
        {
            case TorbeLor.eEffectType.AtkBase: enhanceAtkBase = ivalue; break;
            case TorbeLor.eEffectType.HpBase: enhanceHpBase = ivalue; break;

            case TorbeLor.eEffectType.CrtDam: enhanceCrtDam = ivalue; break;
            case TorbeLor.eEffectType.CrtRate:
                // Crit rate is stored with a RateMax offset. For example, if it already holds
                // RateMax + 500, a call with 300 gives RateMax + 300, which is not greater, so the
                // method returns before recalculating.
                ivalue = TorbeLor.dConst.RateMax + ivalue;
                if (ivalue <= enhanceCrtRate) return;
                enhanceCrtRate = ivalue;
                break;

            // These types store nothing here but still fall through to the recalculation when
            // brecalc is true.
            case TorbeLor.eEffectType.Mov: break;
            case TorbeLor.eEffectType.Spd: break;
            case TorbeLor.eEffectType.Pierce: enhancePierce = ivalue; break;
            case TorbeLor.eEffectType.SkillDamage: break;
            case TorbeLor.eEffectType.SkillCool: break;
            case TorbeLor.eEffectType.HealPerSec: break;
            default: return;
        }
        // With brecalc false the new value waits for a later CalcCharStat or CalcAllStat.
        if (brecalc == false) return;

        CalcCharStat(type);
    }

    /// <summary>
    /// Replaces the level-point value for one stat. Unknown types return early.
    /// </summary>
    public void ChangeCharLvPoint(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        switch (type)
        {
            case TorbeLor.eEffectType.AtkBase: lvPointAtkBase = ivalue; break;
            case TorbeLor.eEffectType.HpBase: lvPointHpBase = ivalue; break;

            case TorbeLor.eEffectType.CrtDam: lvPointCrtDam = ivalue; break;

            case TorbeLor.eEffectType.Mov: lvPointMov = ivalue; break;
            case TorbeLor.eEffectType.Spd: lvPointSpd = ivalue; break;
            // Pierce is accepted but stored nowhere, then falls through to the recalculation step.
            case TorbeLor.eEffectType.Pierce: break;//밝혀진바 없음

            case TorbeLor.eEffectType.GoldDropRate: lvPointStageGold = ivalue; break;
            case TorbeLor.eEffectType.ExpDropRate: lvPointStageExp = ivalue; break;
            case TorbeLor.eEffectType.ChestDropRate: lvPointStageChest = ivalue; break;
            case TorbeLor.eEffectType.PetBoxDropRate: lvPointStagePetBox = ivalue; break;
            default: return;
        }
        if (brecalc == false) return;

        CalcCharStat(type);
    }

    /// <summary>
    /// Zeroes the awakening contributions without recalculating, so callers follow it with
    /// ChangeAwakenStat calls and then a recalculation. awakenAtkBuffDg is left untouched.
    /// </summary>
    public void AwakenReset()
    {
        awakenAtkBase = 0;
        awakenHpBase = 0;
        awakenAtkBuff = 0;
        awakenHpBuff = 0;
        awakenCrtDam = 0;
        awakenMov = 0;
        awakenSpd = 0;
        awakenPierce = 0;
        awakenSkillDmg = 0;
        awakenSkillCool = 0;
        awakenHealSec = 0;

        awakenStageGold = 0L;
        awakenStageExp = 0L;
        awakenStageChest = 0L;
        awakenStagePetBox = 0L;
    }

    /// <summary>
    /// Adds to the awakening value rather than replacing it. Repeating a call with the same value
    /// doubles its effect unless AwakenReset ran first.
    /// </summary>
    public void ChangeAwakenStat(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        switch (type)
        {
            case TorbeLor.eEffectType.AtkBase: awakenAtkBase += ivalue; break;
            case TorbeLor.eEffectType.HpBase: awakenHpBase += ivalue; break;
            case TorbeLor.eEffectType.AtkBuff: awakenAtkBuff += ivalue; break;
            case TorbeLor.eEffectType.HpBuff: awakenHpBuff += ivalue; break;

            case TorbeLor.eEffectType.CrtDam: awakenCrtDam += ivalue; break;

            case TorbeLor.eEffectType.Mov: awakenMov += ivalue; break;
            case TorbeLor.eEffectType.Spd: awakenSpd += ivalue; break;
            case TorbeLor.eEffectType.Pierce: awakenPierce += ivalue; break;

            case TorbeLor.eEffectType.SkillDamage: awakenSkillDmg += ivalue; break;
            case TorbeLor.eEffectType.SkillCool: awakenSkillCool += ivalue; break;
            case TorbeLor.eEffectType.HealPerSec: awakenHealSec += ivalue; break;

            case TorbeLor.eEffectType.GoldDropRate: awakenStageGold += ivalue; break;
            case TorbeLor.eEffectType.ExpDropRate: awakenStageExp += ivalue; break;
            case TorbeLor.eEffectType.ChestDropRate: awakenStageChest += ivalue; break;
            case TorbeLor.eEffectType.PetBoxDropRate: awakenStagePetBox += ivalue; break;
            default: return;
        }
        if (brecalc == false) return;

        CalcCharStat(type);
    }

    /// <summary>
    /// Looks up the awakening effect for id and stores its awakenInc. Attack is always
    /// recalculated, so totalAtk and GetCharAtkDg pick the value up at once.
    /// </summary>
    public void ChangeAwakenDungeonStat(int id)
    {
        awakenAtkBuffDg = DataHandler.GetAwakenEffect(id).awakenInc;
        CalcCharStat(TorbeLor.eEffectType.AtkBuff);
    }

    /// <summary>
    /// Stores a gear level for an item id. The dictionary indexer adds the key if it is missing.
    /// </summary>
    public void SetGearLv(int itype, int ivalue, bool brecalc)
    {
        dicGearLv[itype] = ivalue;

        if (brecalc == false) return;

        // CalcGearEquip rescales the item's stored base values by the new level, so a level change
        // does not require the base stats to be sent again.
        CalcGearEquip(itype);
    }

    /// <summary>
    /// Stores an item's base stat together with its level-scaled value. Weapon and shoes feed
    /// attack, cape and hat feed HP, and ear, neck and ring can carry either, chosen by type.
    /// </summary>
    public void SetGearEquip(int itype, TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        switch (itype)
        {
            case TorbeLor.eItemID.Weapon:
                gearWeaponAtkBase = ivalue;
                // The value is multiplied before dividing in long arithmetic, so the result
                // truncates. Level 0 leaves it unchanged, and a level equal to RateMax doubles it.
                gearWeaponAtkBaseLast = ivalue * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                break;
            case TorbeLor.eItemID.Cape:
                gearCapeHpBase = ivalue;
                gearCapeHpBaseLast = ivalue * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                break;
            case TorbeLor.eItemID.Hat:
                gearHatHpBase = ivalue;
                gearHatHpBaseLast = ivalue * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                break;
            case TorbeLor.eItemID.Shoes:
                gearShoesAtkBase = ivalue;
                gearShoesAtkBaseLast = ivalue * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                break;
            case TorbeLor.eItemID.Ear:
                // For ear, neck and ring, a type other than AtkBase or HpBase returns without
                // storing anything or recalculating.
                switch (type)
                {
                    case TorbeLor.eEffectType.AtkBase:
                        gearEarAtkBase = ivalue;
                        gearEarAtkBaseLast = ivalue * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                        break;
                    case TorbeLor.eEffectType.HpBase:
                        geaEarHpBase = ivalue;
                        gearEarHpBaseLast = ivalue * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                        break;
                    default: return;
                }
                break;
            case TorbeLor.eItemID.Neck:
                switch (type)
                {
                    case TorbeLor.eEffectType.AtkBase:
                        gearNeckAtkBase = ivalue;
                        gearNeckAtkBaseLast = ivalue * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                        break;
                    case TorbeLor.eEffectType.HpBase:
                        gearNeckHpBase = ivalue;
                        gearNeckHpBaseLast = ivalue * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                        break;
                    default: return;
                }
                break;
            case TorbeLor.eItemID.Ring:
                switch (type)
                {
                    case TorbeLor.eEffectType.AtkBase:
                        gearRingAtkBase = ivalue;
                        gearRingAtkBaseLast = ivalue * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                        break;
                    case TorbeLor.eEffectType.HpBase:
                        geaRingHpBase = ivalue;
                        gearRingHpBaseLast = ivalue * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                        break;
                    default: return;
                }
                break;
            default: return;
        }

        if (brecalc == false) return;

        // The recalculation follows type, not the slot, so the total that gets refreshed is the
        // one named by type.
        CalcCharStat(type);
    }

    /// <summary>
    /// Rebuilds the Last values for one item from its stored base and current level, then
    /// recalculates every total the item feeds. An unknown item id does nothing.
    /// </summary>
    void CalcGearEquip(int itype)
    {
        switch (itype)
        {
            case TorbeLor.eItemID.Weapon:
                gearWeaponAtkBaseLast = gearWeaponAtkBase * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                CalcCharStat(TorbeLor.eEffectType.AtkBase);
                break;
            case TorbeLor.eItemID.Cape:
                gearCapeHpBaseLast = gearCapeHpBase * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                CalcCharStat(TorbeLor.eEffectType.HpBase);
                break;
            case TorbeLor.eItemID.Hat:
                gearHatHpBaseLast = gearHatHpBase * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                CalcCharStat(TorbeLor.eEffectType.HpBase);
                break;
            case TorbeLor.eItemID.Shoes:
                gearShoesAtkBaseLast = gearShoesAtkBase * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                CalcCharStat(TorbeLor.eEffectType.AtkBase);
                break;
            // Ear, neck and ring each carry both stats, so both Last values are rebuilt and both
            // attack and HP are recalculated.
            case TorbeLor.eItemID.Ear:
                gearEarAtkBaseLast = gearEarAtkBase * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                gearEarHpBaseLast = geaEarHpBase * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                CalcCharStat(TorbeLor.eEffectType.AtkBase);
                CalcCharStat(TorbeLor.eEffectType.HpBase);
                break;
            case TorbeLor.eItemID.Neck:
                gearNeckAtkBaseLast = gearNeckAtkBase * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                gearNeckHpBaseLast = gearNeckHpBase * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                CalcCharStat(TorbeLor.eEffectType.AtkBase);
                CalcCharStat(TorbeLor.eEffectType.HpBase);
                break;
            case TorbeLor.eItemID.Ring:
                gearRingAtkBaseLast = gearRingAtkBase * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                gearRingHpBaseLast = geaRingHpBase * (TorbeLor.dConst.RateMax + dicGearLv[itype]) / TorbeLor.dConst.RateMax;
                CalcCharStat(TorbeLor.eEffectType.AtkBase);
                CalcCharStat(TorbeLor.eEffectType.HpBase);
                break;
        }
    }

    /// <summary>
    /// Puts one extra effect into an item's extra slot and keeps gearExtraEfcs equal to the sum of
    /// all slots, by removing the slot's old contribution before adding the new one.
    /// </summary>
    public void SetGearExtra(int itype, int islot, TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        // -1 marks no mapping. The default branch returns first, so the range check below only
        // sees mapped values.
        int iarrind = -1;
        switch (itype)
        {
            case TorbeLor.eItemID.Weapon:
                // Each item owns three consecutive indexes: weapon 0 to 2, cape 3 to 5, and so on,
                // up to ring 18 to 20. For example, neck slot 2 maps to 15 + 2 = 17.
                iarrind = islot;
                break;
            case TorbeLor.eItemID.Cape:
                iarrind = 3 + islot;
                break;
            case TorbeLor.eItemID.Hat:
                iarrind = 6 + islot;
                break;
            case TorbeLor.eItemID.Shoes:
                iarrind = 9 + islot;
                break;
            case TorbeLor.eItemID.Ear:
                iarrind = 12 + islot;
                break;
            case TorbeLor.eItemID.Neck:
                iarrind = 15 + islot;
                break;
            case TorbeLor.eItemID.Ring:
                iarrind = 18 + islot;
                break;
            default: return;
        }
        // This check covers only the whole array, so islot is expected to stay within 0 to 2 to
        // remain inside its own item's range.
        if (iarrind < 0 || iarrind >= gearExtraValues.Length) return;

        // Takes back what this slot added before. The dictionary indexer throws
        // KeyNotFoundException for a type that InitExtra did not seed.
        if (gearExtraTypes[iarrind] != TorbeLor.eEffectType.None) gearExtraEfcs[gearExtraTypes[iarrind]] -= gearExtraValues[iarrind];
        gearExtraTypes[iarrind] = type;
        gearExtraValues[iarrind] = ivalue;
        // A None type clears the slot, since nothing is added back after the old value was
        // removed.
        if (gearExtraTypes[iarrind] != TorbeLor.eEffectType.None) gearExtraEfcs[gearExtraTypes[iarrind]] += gearExtraValues[iarrind];

        if (brecalc == false) return;

        // An extra effect can be of any stat type, so every total covered by CalcAllStat is
        // rebuilt.
        CalcAllStat();
    }

    /// <summary>
    /// Returns the summed gear extra value for type, or 0 when the table is not built yet or has no
    /// such key.
    /// </summary>
    long GetGearExtra(TorbeLor.eEffectType type)
    {
        if (gearExtraEfcs == null) return 0L;

        if (gearExtraEfcs.ContainsKey(type)) return gearExtraEfcs[type];
        else return 0L;
    }

    /// <summary>
    /// Assigns one treasure value. Unknown types return without recalculating.
    /// </summary>
    public void SetGearTreasure(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        switch (type)
        {
            case TorbeLor.eEffectType.AtkBase: TreasureAtkBase = ivalue; break;
            case TorbeLor.eEffectType.HpBase: TreasureHpBase = ivalue; break;
            case TorbeLor.eEffectType.CrtDam: TreasureCrtDam = ivalue; break;
            case TorbeLor.eEffectType.Mov: TreasureMov = ivalue; break;
            case TorbeLor.eEffectType.Spd: TreasureSpd = ivalue; break;
            case TorbeLor.eEffectType.Pierce: TreasurePierce = ivalue; break;

            case TorbeLor.eEffectType.SkillDamage: TreasureSkillDmg = ivalue; break;
            case TorbeLor.eEffectType.SkillCool: TreasureSkillCool = ivalue; break;
            case TorbeLor.eEffectType.HealPerSec: TreasureHealSec = ivalue; break;

            case TorbeLor.eEffectType.GoldDropRate: TreasureStageGold = ivalue; break;
            case TorbeLor.eEffectType.ExpDropRate: TreasureStageExp = ivalue; break;
            case TorbeLor.eEffectType.ChestDropRate: TreasureStageChest = ivalue; break;
            case TorbeLor.eEffectType.PetBoxDropRate: TreasureStagePetBox = ivalue; break;
            default: return;
        }
        if (brecalc == false) return;

        CalcCharStat(type);
    }

    /// <summary>
    /// Same pattern as SetGearTreasure, but for the rare-treasure fields, which also take AtkBuff
    /// and HpBuff.
    /// </summary>
    public void SetGearTreasureRare(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        switch (type)
        {
            case TorbeLor.eEffectType.AtkBase: TreasureRareAtkBase = ivalue; break;
            case TorbeLor.eEffectType.HpBase: TreasureRareHpBase = ivalue; break;
            case TorbeLor.eEffectType.AtkBuff: TreasureRareAtkBuff = ivalue; break;
            case TorbeLor.eEffectType.HpBuff: TreasureRareHpBuff = ivalue; break;
            case TorbeLor.eEffectType.CrtDam: TreasureRareCrtDam = ivalue; break;
            case TorbeLor.eEffectType.Mov: TreasureRareMov = ivalue; break;
            case TorbeLor.eEffectType.Spd: TreasureRareSpd = ivalue; break;
            case TorbeLor.eEffectType.Pierce: TreasureRarePierce = ivalue; break;

            case TorbeLor.eEffectType.SkillDamage: TreasureRareSkillDmg = ivalue; break;
            case TorbeLor.eEffectType.SkillCool: TreasureRareSkillCool = ivalue; break;
            case TorbeLor.eEffectType.HealPerSec: TreasureRareHealSec = ivalue; break;

            case TorbeLor.eEffectType.GoldDropRate: TreasureRareStageGold = ivalue; break;
            case TorbeLor.eEffectType.ExpDropRate: TreasureRareStageExp = ivalue; break;
            case TorbeLor.eEffectType.ChestDropRate: TreasureRareStageChest = ivalue; break;
            case TorbeLor.eEffectType.PetBoxDropRate: TreasureRareStagePetBox = ivalue; break;
            default: return;
        }
        if (brecalc == false) return;

        CalcCharStat(type);
    }

    /// <summary>
    /// Stores the skill-level damage value and always recalculates skill damage. For example, a
    /// value of half of RateMax makes totalSkillDmg 1.5 times larger.
    /// </summary>
    public void SetSkillLv(int ivalue)
    {
        activeLvDamage = ivalue;

        CalcCharStat(TorbeLor.eEffectType.SkillDamage);
    }

    /// <summary>
    /// Assigns one passive value. Types outside the fifteen seeded keys are ignored, so the
    /// dictionary never gains keys that CalcCharStat does not expect.
    /// </summary>
    public void ChangePassiveStat(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        if (dicPassiveValues.ContainsKey(type))
        {
            dicPassiveValues[type] = ivalue;
            if (brecalc) CalcCharStat(type);
        }
    }

    /// <summary>
    /// petLv scales all three pet stat sums together in CalcPetEquip.
    /// </summary>
    public void SetPetLv(int ivalue, bool brecalc)
    {
        petLv = ivalue;

        if (brecalc == false) return;

        CalcPetEquip(); // 펫 스탯 계산
    }

    /// <summary>
    /// Replaces the stats of one pet slot from three type/value pairs. slotindex must be 0 to 2, or
    /// the array access throws IndexOutOfRangeException.
    /// </summary>
    public void SetPetEquip(int slotindex, TorbeLor.eEffectType type1, long ivalue1, TorbeLor.eEffectType type2, long ivalue2, TorbeLor.eEffectType type3, long ivalue3, bool brecalc)
    {
        // The slot is cleared first so that a stat the new pet lacks reads 0. If two pairs name
        // the same type, the later pair wins.
        petAtkBases[slotindex] = 0L;
        petHpBases[slotindex] = 0L;
        petPierces[slotindex] = 0L;

        // Types other than AtkBase, HpBase and Pierce are ignored in all three pairs.
        switch (type1)
        {
            case TorbeLor.eEffectType.AtkBase: petAtkBases[slotindex] = ivalue1; break;
            case TorbeLor.eEffectType.HpBase: petHpBases[slotindex] = ivalue1; break;
            case TorbeLor.eEffectType.Pierce: petPierces[slotindex] = ivalue1; break;
        }
        switch (type2)
        {
            case TorbeLor.eEffectType.AtkBase: petAtkBases[slotindex] = ivalue2; break;
            case TorbeLor.eEffectType.HpBase: petHpBases[slotindex] = ivalue2; break;
            case TorbeLor.eEffectType.Pierce: petPierces[slotindex] = ivalue2; break;
        }
        switch (type3)
        {
            case TorbeLor.eEffectType.AtkBase: petAtkBases[slotindex] = ivalue3; break;
            case TorbeLor.eEffectType.HpBase: petHpBases[slotindex] = ivalue3; break;
            case TorbeLor.eEffectType.Pierce: petPierces[slotindex] = ivalue3; break;
        }

        if (brecalc == false) return;

        CalcPetEquip(); // 펫 스탯 계산
    }

    /// <summary>
    /// Sums the three pet slots for each stat, scales the sums by petLv, and refreshes the totals
    /// they feed.
    /// </summary>
    void CalcPetEquip()
    {
        // For example, slots holding 100, 200 and 300 at petLv 0 give 600. A petLv equal to
        // RateMax would give 1200, with integer truncation.
        petAtkBaseLast = (petAtkBases[0] + petAtkBases[1] + petAtkBases[2]) * (TorbeLor.dConst.RateMax + petLv) / TorbeLor.dConst.RateMax;
        petHpBaseLast = (petHpBases[0] + petHpBases[1] + petHpBases[2]) * (TorbeLor.dConst.RateMax + petLv) / TorbeLor.dConst.RateMax;
        petPierceLast = (petPierces[0] + petPierces[1] + petPierces[2]) * (TorbeLor.dConst.RateMax + petLv) / TorbeLor.dConst.RateMax;

        CalcCharStat(TorbeLor.eEffectType.AtkBase);
        CalcCharStat(TorbeLor.eEffectType.HpBase);
        CalcCharStat(TorbeLor.eEffectType.Pierce);
    }

    /// <summary>
    /// Same bookkeeping as SetGearExtra, for the pet extra slots.
    /// </summary>
    public void SetPetExtra(int slotindex, int islot, TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        // For example, pet slot 1 with extra slot 2 maps to 1 * 4 + 2 = 6. Indexes run from 0 to
        // 11.
        int iarrind = slotindex * 4 + islot;
        // An out-of-range index stores nothing but still recalculates everything when brecalc is
        // true.
        if (iarrind < 0 || iarrind >= petExtraValues.Length)
        {
            if (brecalc == false)
                return;

            CalcAllStat();
            return;
        }

        // Removes the old contribution. The indexer throws KeyNotFoundException for a type that
        // InitExtra did not add to petExtraEfcs.
        if (petExtraTypes[iarrind] != TorbeLor.eEffectType.None) petExtraEfcs[petExtraTypes[iarrind]] -= petExtraValues[iarrind];
        petExtraTypes[iarrind] = type;
        petExtraValues[iarrind] = ivalue;
        if (type != TorbeLor.eEffectType.None) petExtraEfcs[type] += ivalue;

        if (brecalc == false)
            return;

        CalcAllStat();
    }

    long GetPetExtra(TorbeLor.eEffectType type)
    {
        if (petExtraEfcs == null) return 0L;

        if (petExtraEfcs.ContainsKey(type)) return petExtraEfcs[type];
        else return 0L;
    }

    /// <summary>
    /// Adds to a costume value rather than replacing it, so a negative value removes an earlier
    /// contribution. Unseeded types are ignored.
    /// </summary>
    public void AddCostumeEfc(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        if (dicCosValues.ContainsKey(type))
        {
            dicCosValues[type] += ivalue;
            if (brecalc) CalcCharStat(type);
        }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy. Changes made through it reach the totals at the
    /// next recalculation of that type.
    /// </summary>
    public Dictionary<TorbeLor.eEffectType, long> GetCostumeEfcs()
    {
        return dicCosValues;
    }

    /// <summary>
    /// Same accumulating rule as AddCostumeEfc, applied to dicTitleValues.
    /// </summary>
    public void AddTitleEfc(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        if (dicTitleValues.ContainsKey(type))
        {
            dicTitleValues[type] += ivalue;
            if (brecalc) CalcCharStat(type);
        }
    }

    /// <summary>
    /// Also returns the live dictionary.
    /// </summary>
    public Dictionary<TorbeLor.eEffectType, long> GetTitleEfcs()
    {
        return dicTitleValues;
    }

    /// <summary>
    /// Sets all four PvP tier factors together and always recalculates both attack and HP.
    /// </summary>
    public void SetPvpTier(long iatkable, long ihpable, long iatkwill, long ihpwill)
    {
        PvpAtkAble = iatkable;
        PvpHpAble = ihpable;
        PvpAtkWill = iatkwill;
        PvpHpWill = ihpwill;

        // AtkAble and HpAble reach the same branches as AtkBase and HpBase, so these two calls
        // rebuild the full attack and HP totals.
        CalcCharStat(TorbeLor.eEffectType.AtkAble);
        CalcCharStat(TorbeLor.eEffectType.HpAble);
    }

    /// <summary>
    /// Switches an ad buff on. The AtkBuff value changes only totalAtkAd, so GetCharAtkExcAd and
    /// battle power do not see it.
    /// </summary>
    public void OnAdBuff(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        switch (type)
        {
            case TorbeLor.eEffectType.AtkBuff: adBuffAttack = ivalue; break;
            case TorbeLor.eEffectType.GoldDropRate: adBuffStageGold = ivalue; break;
            case TorbeLor.eEffectType.ExpDropRate: adBuffStageExp = ivalue; break;
            default: return;
        }
        if (brecalc == false) return;

        CalcCharStat(type);
    }

    /// <summary>
    /// Zeroes the matching ad buff. Unknown types return without recalculating.
    /// </summary>
    public void OffAdBuff(TorbeLor.eEffectType type, bool brecalc)
    {
        switch (type)
        {
            case TorbeLor.eEffectType.AtkBuff: adBuffAttack = 0L; break;
            case TorbeLor.eEffectType.GoldDropRate: adBuffStageGold = 0L; break;
            case TorbeLor.eEffectType.ExpDropRate: adBuffStageExp = 0L; break;
            default: return;
        }
        if (brecalc == false) return;

        CalcCharStat(type);
    }

    /// <summary>
    /// Loads the three hot-time scales from the event at index 5 of the event list and recalculates
    /// the three affected rates.
    /// </summary>
    public void OnHotTime()
    {
        hotTimeGold = DataHandler.GetEvents()[5].scale1;
        hotTimeExp = DataHandler.GetEvents()[5].scale2;
        hotTimeChest = DataHandler.GetEvents()[5].scale3;

        CalcCharStat(TorbeLor.eEffectType.GoldDropRate);
        CalcCharStat(TorbeLor.eEffectType.ExpDropRate);
        CalcCharStat(TorbeLor.eEffectType.ChestDropRate);
    }

    /// <summary>
    /// Zeroes the hot-time scales. Gold and exp then multiply by exactly RateMax / RateMax, and
    /// chest adds 0.
    /// </summary>
    public void OffHotTime()
    {
        hotTimeGold = 0L;
        hotTimeExp = 0L;
        hotTimeChest = 0L;

        CalcCharStat(TorbeLor.eEffectType.GoldDropRate);
        CalcCharStat(TorbeLor.eEffectType.ExpDropRate);
        CalcCharStat(TorbeLor.eEffectType.ChestDropRate);
    }
#endregion

    // Guardian ========================================================================================================
    public void GuardianGrowReset()
    {
        // Zeroes the guardian grow values without recalculating, ready for SetGuardianStat to add
        // them back.
        guardianAtkBase = 0;
        guardianHpBase = 0;
        guardianAtkBuff = 0;
        guardianHpBuff = 0;
        guardianCrtDam = 0;
        guardianMov = 0;
        guardianSpd = 0;
        guardianPierce = 0;
        guardianSkillDmg = 0;
        guardianSkillCool = 0;
        guardianHealSec = 0;
        guardianStageGold = 0L;
        guardianStageExp = 0L;
        guardianStageChest = 0L;
        guardianStagePetBox = 0L;
    }

    public void GuardianAwakenReset()
    {
        // Zeroes the guardian awakening values without recalculating. SetGuardianAwakenStat calls
        // this before it adds the values back.
        guardianAwakenAtkBase = 0;
        guardianAwakenHpBase = 0;
        guardianAwakenAtkBuff = 0;
        guardianAwakenHpBuff = 0;
        guardianAwakenCrtDam = 0;
        guardianAwakenMov = 0;
        guardianAwakenSpd = 0;
        guardianAwakenPierce = 0;
        guardianAwakenSkillDmg = 0;
        guardianAwakenSkillCool = 0;
        guardianAwakenHealSec = 0;
        guardianAwakenStageGold = 0L;
        guardianAwakenStageExp = 0L;
        guardianAwakenStageChest = 0L;
        guardianAwakenStagePetBox = 0L;
    }

    /// <summary>
    /// Adds to one guardian grow value. Unknown types return early.
    /// </summary>
    public void ChangeGuardianGrowStat(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        switch (type)
        {
            case TorbeLor.eEffectType.AtkBase: guardianAtkBase += ivalue; break;
            case TorbeLor.eEffectType.HpBase: guardianHpBase += ivalue; break;
            case TorbeLor.eEffectType.AtkBuff: guardianAtkBuff += ivalue; break;
            case TorbeLor.eEffectType.HpBuff: guardianHpBuff += ivalue; break;

            case TorbeLor.eEffectType.CrtDam: guardianCrtDam += ivalue; break;

            case TorbeLor.eEffectType.Mov: guardianMov += ivalue; break;
            case TorbeLor.eEffectType.Spd: guardianSpd += ivalue; break;
            case TorbeLor.eEffectType.Pierce: guardianPierce += ivalue; break;

            case TorbeLor.eEffectType.SkillDamage: guardianSkillDmg += ivalue; break;
            case TorbeLor.eEffectType.SkillCool: guardianSkillCool += ivalue; break;
            case TorbeLor.eEffectType.HealPerSec: guardianHealSec += ivalue; break;

            case TorbeLor.eEffectType.GoldDropRate: guardianStageGold += ivalue; break;
            case TorbeLor.eEffectType.ExpDropRate: guardianStageExp += ivalue; break;
            case TorbeLor.eEffectType.ChestDropRate: guardianStageChest += ivalue; break;
            case TorbeLor.eEffectType.PetBoxDropRate: guardianStagePetBox += ivalue; break;
            default: return;
        }
        if (brecalc == false) return;

        CalcCharStat(type);
    }

    /// <summary>
    /// Adds to one guardian awakening value. Unknown types return early.
    /// </summary>
    public void ChangeGuardianAwakenStat(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        switch (type)
        {
            case TorbeLor.eEffectType.AtkBase: guardianAwakenAtkBase += ivalue; break;
            case TorbeLor.eEffectType.HpBase: guardianAwakenHpBase += ivalue; break;
            case TorbeLor.eEffectType.AtkBuff: guardianAwakenAtkBuff += ivalue; break;
            case TorbeLor.eEffectType.HpBuff: guardianAwakenHpBuff += ivalue; break;

            case TorbeLor.eEffectType.CrtDam: guardianAwakenCrtDam += ivalue; break;

            case TorbeLor.eEffectType.Mov: guardianAwakenMov += ivalue; break;
            case TorbeLor.eEffectType.Spd: guardianAwakenSpd += ivalue; break;
            case TorbeLor.eEffectType.Pierce: guardianAwakenPierce += ivalue; break;

            case TorbeLor.eEffectType.SkillDamage: guardianAwakenSkillDmg += ivalue; break;
            case TorbeLor.eEffectType.SkillCool: guardianAwakenSkillCool += ivalue; break;
            case TorbeLor.eEffectType.HealPerSec: guardianAwakenHealSec += ivalue; break;

            case TorbeLor.eEffectType.GoldDropRate: guardianAwakenStageGold += ivalue; break;
            case TorbeLor.eEffectType.ExpDropRate: guardianAwakenStageExp += ivalue; break;
            case TorbeLor.eEffectType.ChestDropRate: guardianAwakenStageChest += ivalue; break;
            case TorbeLor.eEffectType.PetBoxDropRate: guardianAwakenStagePetBox += ivalue; break;
            default: return;
        }
        if (brecalc == false) return;

        CalcCharStat(type);
    }

    /// <summary>
    /// Adds, not sets, through ChangeGuardianGrowStat with brecalc false, so no total changes until
    /// a later recalculation.
    /// </summary>
    public void SetGuardianStat(TorbeLor.eEffectType ability, long count)
    {
        ChangeGuardianGrowStat(ability, count, false);
    }

    /// <summary>
    /// Rebuilds the guardian awakening values from the extra abilities of every guardian. It does
    /// not recalculate, so a CalcAllStat or other recalculation must follow.
    /// </summary>
    public void SetGuardianAwakenStat()
    {
        GuardianAwakenReset();

        // Guardians are fetched by ids 1 through Count, not from index 0.
        for (int i = 1; i <= DataHandler.GetPlayGuardians().Count; i++)
        {
            //각 가디언의 추가옵션 
            for (int j = 0; j < DataHandler.GetPlayGuardian(i).extras.Length; j++)
            {
                // A negative extra id means an empty option slot and is skipped.
                if (DataHandler.GetPlayGuardian(i).extras[j] < 0)
                {
                    continue;
                }

                // Each extra ability's type and value are added through Instance with brecalc
                // false.
                Instance.ChangeGuardianAwakenStat(
                    DataHandler.GetExtraAbility(DataHandler.GetPlayGuardian(i).extras[j]).abilityType,
                    DataHandler.GetExtraAbility(DataHandler.GetPlayGuardian(i).extras[j]).abilityValue, false);
            }
        }
    }

    /// <summary>
    /// Zeroes the fifteen relic stat fields that ChangeRelicStat adds into, without recalculating.
    /// </summary>
    public void RelicStatReset()
    {
        RelicAtkBase = 0L;
        RelicHpBase = 0L;
        RelicAtkBuff = 0L;
        RelicHpBuff = 0L;
        RelicCrtDam = 0L;
        RelicMov = 0L;
        RelicSpd = 0L;
        RelicPierce = 0L;
        RelicSkillDmg = 0L;
        RelicSkillCool = 0L;
        RelicHealSec = 0L;
        RelicStageGold = 0L;
        RelicStageExp = 0L;
        RelicStageChest = 0L;
        RelicStagePetBox = 0L;
    }

    /// <summary>
    /// Adds to one relic value. DgGoldBonus is accepted here, unlike in the other source setters.
    /// </summary>
    public void ChangeRelicStat(TorbeLor.eEffectType type, long ivalue, bool brecalc)
    {
        switch (type)
        {
            case TorbeLor.eEffectType.AtkBase: RelicAtkBase += ivalue; break;
            case TorbeLor.eEffectType.HpBase: RelicHpBase += ivalue; break;
            case TorbeLor.eEffectType.AtkBuff: RelicAtkBuff += ivalue; break;
            case TorbeLor.eEffectType.HpBuff: RelicHpBuff += ivalue; break;

            case TorbeLor.eEffectType.CrtDam: RelicCrtDam += ivalue; break;

            case TorbeLor.eEffectType.Mov: RelicMov += ivalue; break;
            case TorbeLor.eEffectType.Spd: RelicSpd += ivalue; break;
            case TorbeLor.eEffectType.Pierce: RelicPierce += ivalue; break;

            case TorbeLor.eEffectType.SkillDamage: RelicSkillDmg += ivalue; break;
            case TorbeLor.eEffectType.SkillCool: RelicSkillCool += ivalue; break;
            case TorbeLor.eEffectType.HealPerSec: RelicHealSec += ivalue; break;

            case TorbeLor.eEffectType.GoldDropRate: RelicStageGold += ivalue; break;
            case TorbeLor.eEffectType.ExpDropRate: RelicStageExp += ivalue; break;
            case TorbeLor.eEffectType.ChestDropRate: RelicStageChest += ivalue; break;
            case TorbeLor.eEffectType.PetBoxDropRate: RelicStagePetBox += ivalue; break;

            case TorbeLor.eEffectType.DgGoldBonus: RelicDgGoldBase += ivalue; break;
            default: return;
        }
        if (brecalc == false) return;

        CalcCharStat(type);
    }

    /// <summary>
    /// Recalculates the listed types in turn. Types it does not list, such as SkillCool,
    /// HealPerSec, EnemyAtk and EnemyHp, change only through a CalcCharStat call that names them.
    /// </summary>
    public void CalcAllStat()
    {
        CalcCharStat(TorbeLor.eEffectType.AtkBase);
        CalcCharStat(TorbeLor.eEffectType.HpBase);
        CalcCharStat(TorbeLor.eEffectType.CrtDam);
        CalcCharStat(TorbeLor.eEffectType.CrtRate);
        CalcCharStat(TorbeLor.eEffectType.Mov);
        CalcCharStat(TorbeLor.eEffectType.Spd);
        CalcCharStat(TorbeLor.eEffectType.Pierce);
        CalcCharStat(TorbeLor.eEffectType.GoldDropRate);
        CalcCharStat(TorbeLor.eEffectType.ExpDropRate);
        CalcCharStat(TorbeLor.eEffectType.ChestDropRate);
        CalcCharStat(TorbeLor.eEffectType.PetBoxDropRate);
        CalcCharStat(TorbeLor.eEffectType.DgGoldBonus);
        CalcCharStat(TorbeLor.eEffectType.DgReinStoneBonus);
        CalcCharStat(TorbeLor.eEffectType.DgPetBonus);
        CalcCharStat(TorbeLor.eEffectType.DgAwakneStoneBonus);
        CalcCharStat(TorbeLor.eEffectType.SkillDamage);
    }

    /// <summary>
    /// Rebuilds the single total for type from every source. Each dictionary lookup indexes
    /// directly, so the types read here must be keys seeded in the passive, costume and title
    /// dictionaries.
    /// </summary>
    void CalcCharStat(TorbeLor.eEffectType type)
    {
        switch (type)
        {
            // 공격력.
            case TorbeLor.eEffectType.AtkBase:
            // Attack starts from enhancement plus level points. Inside each CalcBaseLong or
            // CalcBaseInt call the grouped sources are added, while separate groups and separate
            // arguments compound. For example, a base of 1200 with weapon plus shoes at 10000
            // gives 1200 * 110000 / 100000 = 1320. Zero groups leave the value unchanged. The
            // RateMax-scaled stages come after the 100000-scaled ones.
            case TorbeLor.eEffectType.AtkAble:
            case TorbeLor.eEffectType.AtkWill:
            case TorbeLor.eEffectType.AtkBuff:
                {
                    // 강화스탯 + 레벨포인트
                    System.Numerics.BigInteger realbase = new System.Numerics.BigInteger(enhanceAtkBase + lvPointAtkBase);

                    // 무장
                    realbase = CalcBaseLong(realbase, SumContentStatLong(gearWeaponAtkBaseLast, gearShoesAtkBaseLast));
                    // 치장
                    realbase = CalcBaseLong(realbase, SumContentStatLong(gearRingAtkBaseLast, gearEarAtkBaseLast, gearNeckAtkBaseLast));
                    //보물 계승
                    realbase = CalcBaseLong(realbase, TreasureAtkBase, TreasureRareAtkBase, petAtkBaseLast);

                    // 타 계산은 int로, 밸런싱으로 판단함.
                    // 부가 능력치
                    realbase = CalcBaseInt(realbase, SumContentStatLong(GetGearExtra(TorbeLor.eEffectType.AtkBase), GetPetExtra(TorbeLor.eEffectType.AtkBase), awakenAtkBase,guardianAwakenAtkBase,guardianAtkBase));
                    // 유물
                    realbase = CalcBaseInt(realbase, RelicAtkBase);
                    // 코스튬 / 칭호 / 패시브
                    realbase = CalcBaseInt(realbase, dicCosValues[TorbeLor.eEffectType.AtkBase], dicTitleValues[TorbeLor.eEffectType.AtkBase], dicPassiveValues[TorbeLor.eEffectType.AtkBase]);
                    // 보물 서임 던전 스탯
                    realbase = CalcBaseInt(realbase, awakenAtkBuffDg, PvpAtkAble, PvpAtkWill);

                    // 각종 버프
                    System.Numerics.BigInteger adbuf = new System.Numerics.BigInteger(adBuffAttack) + TorbeLor.dConst.RateMaxBi;
                    // Stored without the ad factor, so battle power and dungeon attack ignore ad
                    // buffs.
                    totalAtk = realbase;

                    // totalAtkAd is totalAtk scaled by the ad factor.
                    totalAtkAd = realbase * adbuf / TorbeLor.dConst.RateMaxBi;
                }
                break;
            // 체력
            case TorbeLor.eEffectType.HpBase:
            // HP follows the same staged chain as attack, with the HP fields of each source. It
            // has no dungeon factor and no ad factor.
            case TorbeLor.eEffectType.HpAble:
            case TorbeLor.eEffectType.HpWill:
            case TorbeLor.eEffectType.HpBuff:
                {
                    // 강화스탯 + 레벨포인트  
                    System.Numerics.BigInteger realbase = new System.Numerics.BigInteger(enhanceHpBase + lvPointHpBase);

                    // 무장
                    realbase = CalcBaseLong(realbase, SumContentStatLong(gearCapeHpBaseLast, gearHatHpBaseLast));
                    // 치장
                    realbase = CalcBaseLong(realbase, SumContentStatLong(gearEarHpBaseLast, gearNeckHpBaseLast, gearRingHpBaseLast));
                    //보물 계승
                    realbase = CalcBaseLong(realbase, TreasureHpBase, TreasureRareHpBase, petHpBaseLast);

                    // 타 계산은 int로, 밸런싱으로 판단함.
                    // 부가 능력치
                    realbase = CalcBaseInt(realbase, SumContentStatLong(GetPetExtra(TorbeLor.eEffectType.HpBase), GetGearExtra(TorbeLor.eEffectType.HpBase), awakenHpBase, guardianAwakenHpBase, guardianHpBase));
                    // 유물
                    realbase = CalcBaseInt(realbase, RelicHpBase);
                    // 코스튬 / 칭호 / 패시브
                    realbase = CalcBaseInt(realbase, dicCosValues[TorbeLor.eEffectType.HpBase], dicTitleValues[TorbeLor.eEffectType.HpBase], dicPassiveValues[TorbeLor.eEffectType.HpBase]);
                    // The PvP tier values are the last two HP factors.
                    realbase = CalcBaseInt(realbase, PvpHpAble, PvpHpWill);

                    // totalHp has no ad-adjusted variant, so GetCharHp and battle power use this
                    // value directly.
                    totalHp = realbase;
                }
                break;
            case TorbeLor.eEffectType.Mov:
                {
                    // Starts at RateMax, so with no bonuses totalMov equals RateMax. A total bonus
                    // of RateMax doubles it.
                    totalMov = TorbeLor.dConst.RateMax + enhanceMov + lvPointMov + awakenMov + dicPassiveValues[type]
                        + GetGearExtra(type) + TreasureMov + TreasureRareMov + GetPetExtra(type) + dicCosValues[type] + dicTitleValues[type]
                        + guardianAwakenMov + guardianMov + RelicMov;
                }
                break;
            case TorbeLor.eEffectType.Spd:
                {
                    totalSpd = TorbeLor.dConst.RateMax + enhanceSpd + lvPointSpd + awakenSpd + dicPassiveValues[type]
                        + GetGearExtra(type) + TreasureSpd + TreasureRareSpd + GetPetExtra(type) + dicCosValues[type] + dicTitleValues[type]
                        +guardianAwakenSpd+guardianSpd + RelicSpd;
                }
                break;
            case TorbeLor.eEffectType.CrtDam:
                {
                    // Crit damage has no RateMax base: with no bonuses it is 0.
                    totalCrtDam = enhanceCrtDam + lvPointCrtDam + awakenCrtDam + dicPassiveValues[type]
                        + GetGearExtra(type) + TreasureCrtDam + TreasureRareCrtDam + GetPetExtra(type) + dicCosValues[type] + dicTitleValues[type]
                        +guardianAwakenCrtDam+guardianCrtDam + RelicCrtDam;
                }
                break;
            case TorbeLor.eEffectType.CrtRate:
                {
                    // Copies the value that ChangeCharStat stored with its RateMax offset. Before
                    // any crit-rate call it is 0.
                    totalCrtRate = (int)enhanceCrtRate;
                }
                break;

            case TorbeLor.eEffectType.SkillDamage:
                {
                    // Skill damage adds no gear or pet extras. The sum starts at RateMax.
                    totalSkillDmg = TorbeLor.dConst.RateMax + awakenSkillDmg + dicPassiveValues[type]
                        + TreasureSkillDmg + TreasureRareSkillDmg + dicCosValues[type] + dicTitleValues[type]
                        +guardianAwakenSkillDmg+guardianSkillDmg + RelicSkillDmg;

                    // totalSkillDmg is a float, so this scaling does not truncate. For example, an
                    // activeLvDamage equal to RateMax doubles it.
                    totalSkillDmg = totalSkillDmg * (TorbeLor.dConst.RateMax + activeLvDamage) / TorbeLor.dConst.RateMax;
                }
                break;
            case TorbeLor.eEffectType.SkillCool:
                {
                    totalSkillCool = awakenSkillCool + dicPassiveValues[type]
                        + TreasureSkillCool + TreasureRareSkillCool + dicCosValues[type] + dicTitleValues[type]
                        +guardianAwakenSkillCool+guardianSkillCool + RelicSkillCool;
                }
                break;
            case TorbeLor.eEffectType.HealPerSec:
                {
                    totalHpHealSec = awakenHealSec + dicPassiveValues[type]
                        + TreasureHealSec + TreasureRareHealSec + dicCosValues[type] + dicTitleValues[type]
                        +guardianAwakenHealSec+guardianHealSec + RelicHealSec;
                }
                break;

            case TorbeLor.eEffectType.GoldDropRate:
                {
                    // The sum is RateMax plus all bonuses, including the ad buff. For example,
                    // bonuses totalling half of RateMax give 1.5 times RateMax before hot time.
                    var iCharStageGold = DefineData.TorbeLor.dConst.RateMax + lvPointStageGold + awakenStageGold + dicPassiveValues[type]
                            + GetGearExtra(type) + TreasureStageGold + TreasureRareStageGold + GetPetExtra(type) + dicCosValues[type] + dicTitleValues[type] + adBuffStageGold
                            +guardianAwakenStageGold+guardianStageGold+RelicStageGold;
                    var ihotPerGold = DefineData.TorbeLor.dConst.RateMax + hotTimeGold;
                    // Multiplies by the hot-time factor in float. A hotTimeGold equal to RateMax
                    // doubles the rate, and 0 leaves it as it was.
                    CharStageGold = iCharStageGold * (ihotPerGold / (float)DefineData.TorbeLor.dConst.RateMax);
                }
                break;

            //  스테이지 경험치 보너스
            case TorbeLor.eEffectType.ExpDropRate:
                {
                    // Same shape as gold, using the exp fields and hotTimeExp.
                    var iCharStageExp = DefineData.TorbeLor.dConst.RateMax + lvPointStageExp + awakenStageExp + dicPassiveValues[type]
                            + GetGearExtra(type) + TreasureStageExp + TreasureRareStageExp + GetPetExtra(type) + dicCosValues[type] + dicTitleValues[type] + adBuffStageExp
                            +guardianAwakenStageExp+guardianStageExp+RelicStageExp;
                    var ihotPerExp = DefineData.TorbeLor.dConst.RateMax + hotTimeExp;
                    CharStageExp = iCharStageExp * (ihotPerExp / (float)DefineData.TorbeLor.dConst.RateMax);
                }
                break;

            // 스테이지 상자 확률 보보너스
            case TorbeLor.eEffectType.ChestDropRate:
                {
                    // No RateMax base and no ad buff: the chest rate is a bare sum.
                    float iCharStageChest = lvPointStageChest + awakenStageChest + dicPassiveValues[type]
                            + GetGearExtra(type) + TreasureStageChest + TreasureRareStageChest + GetPetExtra(type) + dicCosValues[type] + dicTitleValues[type]
                            + guardianAwakenStageChest+guardianStageChest+RelicStageChest;
                    float ihotPerGold = hotTimeChest;
                    // Hot-time chest is added, not multiplied, unlike gold and exp.
                    CharStageChest = iCharStageChest + ihotPerGold;
                }
                break;

            // 스테이지 펫상자 확률 보보너스
            case TorbeLor.eEffectType.PetBoxDropRate:
                {
                    // The pet-box rate is a bare sum with no hot-time or ad part.
                    CharStagePetBox = lvPointStagePetBox + awakenStagePetBox + dicPassiveValues[type]
                            + GetGearExtra(type) + TreasureStagePetBox + TreasureRareStagePetBox + GetPetExtra(type) + dicCosValues[type] + dicTitleValues[type]
                            +guardianAwakenStagePetBox+guardianStagePetBox+RelicStagePetBox;
                }
                break;

            // 던전 골드 보너스
            case TorbeLor.eEffectType.DgGoldBonus:
                {
                    // Only costume, title and relic dungeon-gold values feed this bonus. With
                    // none, it equals RateMax.
                    CharDgGoldBonus = DefineData.TorbeLor.dConst.RateMax + dicCosValues[type] + dicTitleValues[type] + RelicDgGoldBase;
                }
                break;

            case TorbeLor.eEffectType.DgReinStoneBonus:
                {
                    CharDgReinStoneBonus = DefineData.TorbeLor.dConst.RateMax + dicCosValues[type] + dicTitleValues[type];
                }
                break;

            case TorbeLor.eEffectType.DgPetBonus:
                {
                    CharDgPetBonus = DefineData.TorbeLor.dConst.RateMax + dicCosValues[type] + dicTitleValues[type];
                }
                break;

            case TorbeLor.eEffectType.DgAwakneStoneBonus:
                {
                    CharDgAwakenStoneBonus = DefineData.TorbeLor.dConst.RateMax + dicCosValues[type] + dicTitleValues[type];
                }
                break;
            case TorbeLor.eEffectType.EnemyAtk:
                {
                    // Enemy effects come only from passives, costumes and titles.
                    totalEnemyAtk = dicPassiveValues[type] + dicCosValues[type] + dicTitleValues[type];
                }
                break;
            case TorbeLor.eEffectType.EnemyHp:
                {
                    totalEnemyHp = dicPassiveValues[type] + dicCosValues[type] + dicTitleValues[type];
                }
                break;
        }
    }

    /// <summary>
    /// Attack weighs five times as much as HP. For example, totalAtk 1000 and totalHp 2000 give
    /// 7000. The setters do not call this method, so it must run after the stats it reads are
    /// recalculated.
    /// </summary>
    public void CalcBattlePower()
    {
        battlePower = totalAtk * 5 + totalHp * 1;
    }


    #region sums

    /// <summary>
    /// Adds up to five values in long so that one compounding step can treat them as a single
    /// bonus.
    /// </summary>
    long SumContentStatLong(long lvalue1, long lvalue2 = 0L, long lvalue3 = 0L, long lvalue4 = 0L, long lvalue5 = 0L)
    {
        long rvalue = 0L;
        rvalue = lvalue1 + lvalue2 + lvalue3 + lvalue4 + lvalue5;

        return rvalue;
    }
    #endregion

    #region calcs
    /// <summary>
    /// Applies each non-zero value as a factor of (100000 + value) / 100000, truncating after every
    /// step. For example, a Base of 2000 with 5000 gives 2000 * 105000 / 100000 = 2100, and a
    /// second 5000 then gives 2205.
    /// </summary>
    System.Numerics.BigInteger CalcBaseLong(System.Numerics.BigInteger Base, long lvalue1, long lvalue2 = 0L, long lvalue3 = 0L, long lvalue4 = 0L, long lvalue5 = 0L)
    {
        // Skipping zero only saves work, since a zero value would multiply by exactly 1.
        if (lvalue1 != 0)
        {
            Base = Base * (100000L + lvalue1) / 100000L;
        }

        if (lvalue2 != 0)
        {
            Base = Base * (100000L + lvalue2) / 100000L;
        }

        if (lvalue3 != 0)
        {
            Base = Base * (100000L + lvalue3) / 100000L;
        }

        if (lvalue4 != 0)
        {
            Base = Base * (100000L + lvalue4) / 100000L;
        }

        if (lvalue5 != 0)
        {
            Base = Base * (100000L + lvalue5) / 100000L;
        }

        return Base;
    }

    /// <summary>
    /// Same compounding as CalcBaseLong, but the scale is TorbeLor.dConst.RateMax rather than
    /// 100000. A value equal to RateMax doubles Base, and a negative value shrinks it. Each factor
    /// is applied and truncated in turn, so argument order matters for the low digits.
    /// </summary>
    System.Numerics.BigInteger CalcBaseInt(System.Numerics.BigInteger Base, long ivalue1, long ivalue2 = 0L, long ivalue3 = 0L, long ivalue4 = 0L, long ivalue5 = 0L)
    {
        // As in CalcBaseLong, skipping zero does not change the result.
        if (ivalue1 != 0)
        {
            Base = Base * (TorbeLor.dConst.RateMax + ivalue1) / TorbeLor.dConst.RateMax;
        }

        if (ivalue2 != 0)
        {
            Base = Base * (TorbeLor.dConst.RateMax + ivalue2) / TorbeLor.dConst.RateMax;
        }

        if (ivalue3 != 0)
        {
            Base = Base * (TorbeLor.dConst.RateMax + ivalue3) / TorbeLor.dConst.RateMax;
        }

        if (ivalue4 != 0)
        {
            Base = Base * (TorbeLor.dConst.RateMax + ivalue4) / TorbeLor.dConst.RateMax;
        }

        if (ivalue5 != 0)
        {
            Base = Base * (TorbeLor.dConst.RateMax + ivalue5) / TorbeLor.dConst.RateMax;
        }

        return Base;
    }
    #endregion

    #region Get Battle
    public System.Numerics.BigInteger GetBattlePower()
    {
        return battlePower;
    }

    /// <summary>
    /// Attack including the ad buff, as last computed by CalcCharStat.
    /// </summary>
    public System.Numerics.BigInteger GetCharAtk()
    {
        return totalAtkAd;
    }

    /// <summary>
    /// Attack without the ad buff, the value that battle power uses.
    /// </summary>
    public System.Numerics.BigInteger GetCharAtkExcAd()
    {
        return totalAtk;
    }

    /// <summary>
    /// Returns totalAtk scaled by awakenAtkBuffDg / RateMax. A zero dungeon value gives 0, and a
    /// value equal to RateMax returns totalAtk unchanged.
    /// </summary>
    public System.Numerics.BigInteger GetCharAtkDg()
    {
        return totalAtk * awakenAtkBuffDg / TorbeLor.dConst.RateMaxBi;
    }

    /// <summary>
    /// Computes a fresh product instead of returning a cache. Starting from 1, it compounds the HP
    /// gear, rare treasure, pet and extra values on the 100000 scale, then converts to float. Each
    /// step truncates: from 1, a value of 100000 gives 2, and another 100000 gives 4.
    /// </summary>
    public float getHpPer()
    {
        System.Numerics.BigInteger gearHp = CalcBaseLong(1, gearCapeHpBaseLast, gearHatHpBaseLast, gearEarHpBaseLast, gearNeckHpBaseLast, gearRingHpBaseLast);
        gearHp = CalcBaseLong(gearHp, TreasureRareHpBase, petHpBaseLast, GetPetExtra(TorbeLor.eEffectType.HpBase), GetGearExtra(TorbeLor.eEffectType.HpBase));

        return (float)gearHp;
    }

    public System.Numerics.BigInteger GetCharHp()
    {
        return totalHp;
    }


    public float GetCharCrtDam()
    {
        return totalCrtDam;
    }

    /// <summary>
    /// Includes the RateMax offset that ChangeCharStat adds.
    /// </summary>
    public int GetCharCrtRate()
    {
        return totalCrtRate;
    }

    public float GetCharMov()
    {
        return totalMov;
    }

    public float GetCharSpd()
    {
        return totalSpd;
    }

    /// <summary>
    /// RateMax-based, already multiplied by the hot-time factor.
    /// </summary>
    public float GetGoldDropRate()
    {
        return CharStageGold;
    }

    public float GetExpDropRate()
    {
        return CharStageExp;
    }

    /// <summary>
    /// A bare sum plus the hot-time chest value, with no RateMax base.
    /// </summary>
    public float GetChestDropRate()
    {
        return CharStageChest;
    }

    public float GetPetBoxDropRate()
    {
        return CharStagePetBox;
    }

    public float GetSkillDamage()
    {
        return totalSkillDmg;
    }

    /// <summary>
    /// Changes only when CalcCharStat runs for SkillCool, which CalcAllStat does not list.
    /// </summary>
    public float GetSkillCooldownReduce()
    {
        return totalSkillCool;
    }

    /// <summary>
    /// Changes only when CalcCharStat runs for HealPerSec.
    /// </summary>
    public float GetHpHealPerSec()
    {
        return totalHpHealSec;
    }
    /// <summary>
    /// RateMax when no costume, title or relic bonus is present.
    /// </summary>
    public float GetDgGoldBonus()
    {
        return CharDgGoldBonus;
    }
    public float GetDgReinStoneBonus()
    {
        return CharDgReinStoneBonus;
    }

    public float GetDgPetBonus()
    {
        return CharDgPetBonus;
    }

    public float GetDgAwakenStoneBonus()
    {
        return CharDgAwakenStoneBonus;
    }

    /// <summary>
    /// Updated only by a recalculation for EnemyAtk, for example when a passive, costume or title
    /// value for that type is set with brecalc true.
    /// </summary>
    public float GetEnemyAtkDec()
    {
        return totalEnemyAtk;
    }

    /// <summary>
    /// Updated only by a recalculation for EnemyHp.
    /// </summary>
    public float GetEnemyHpDec()
    {
        return totalEnemyHp;
    }

    #endregion
}
