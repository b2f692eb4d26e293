using System;

namespace TorbeLor
{
    /// <summary>
    /// Quest, mission, title and pass condition. Localisation key "cond" + number; Etc stays the
    /// highest so that "cond" + (Etc + value) keys stay free.
    /// </summary>
    public enum eCondition
    {
        None = 0,

        // play
        MonsterCnt, EliteCnt, BossCnt, StageClear, PlayerLv, PlayAtttend, PlayTimeM, PlayTimeH, PlayerAwaken,
        AutoBattle, RenameCnt, UseDia, DailyQuestClear, DailyQuestClearTotal, MissionClearLv, EventQuestDayClear,

        // character enhance
        EnhanceGoldAll, EnhanceGoldAtk, EnhanceGoldHp, EnhanceGoldAtkCount, EnhanceGoldHpCount,
        EnhancePointAll, EnhancePointAtk, EnhancePointHp, ChangeAbility,

        // gacha
        GachaAll, GachaWeapon, GachaArmor, GachaAcc, GachaTreasure, GachaWeaponLv, GachaArmorLv, GachaAccLv,

        // gear compose, level, equip, enhance
        EquipComposeAll, EquipComposeWeapon, EquipComposeArmor, EquipComposeAcc,
        EquipLvAll, EquipLvWeapon, EquipLvArmor, EquipLvAcc, EquipLvTreasure,
        EquipWeapon, EquipArmorCape, EquipArmorHat, EquipArmorShoes, EquipAccEar, EquipAccNeck, EquipAccRing,
        EnhanceGear, EnhanceWeapon, EnhanceArmor, EnhanceArmorCape, EnhanceArmorHat, EnhanceArmorShoes,
        EnhanceAcc, EnhanceAccEar, EnhanceAccNeck, EnhanceAccRing, EnhanceTreasure,

        // gear owned
        EquipHaveAll, EquipHaveWeaponAll, EquipHaveArmorAll, EquipHaveAccAll,
        EquipHaveD, EquipHaveWeaponD, EquipHaveArmorD, EquipHaveAccD,
        EquipHaveC, EquipHaveWeaponC, EquipHaveArmorC, EquipHaveAccC,
        EquipHaveB, EquipHaveWeaponB, EquipHaveArmorB, EquipHaveAccB,
        EquipHaveA, EquipHaveWeaponA, EquipHaveArmorA, EquipHaveAccA,
        EquipHaveS, EquipHaveWeaponS, EquipHaveArmorS, EquipHaveAccS,
        EquipHaveSS, EquipHaveWeaponSS, EquipHaveArmorSS, EquipHaveAccSS,
        EquipHaveSR, EquipHaveWeaponSR, EquipHaveArmorSR, EquipHaveAccSR,
        EquipHaveWeaponNOne, EquipHaveWeaponROne, EquipHaveWeaponEOne, EquipHaveWeaponUOne,
        EquipHaveWeaponHOne, EquipHaveWeaponLOne, EquipHaveWeaponMOne,
        EquipHaveEarNOne, EquipHaveEarROne, EquipHaveEarEOne, EquipHaveEarUOne,
        EquipHaveEarHOne, EquipHaveEarLOne, EquipHaveEarMOne,

        // skill, pet, costume, profile
        SkillEquip, SkillLvAll, SkillLvActive, SkillLvPassive,
        PetEnhance, PetHave, PetspiritCompose,
        CosHave, CosCnt, CosSetHave, CosSetCnt,
        EquipIcon, EquipTitle,

        // dungeon
        DgTryAll, DgTryGold, DgTryEnhance, DgTryAwaken, DgTryPet,
        DgClearAll, DgClearGold, DgClearEnhance, DgClearAwaken, DgClearPet,
        DgStageGold, DgStageEnhance, DgStageAwaken, DgStagePet,

        // ad buff
        ActivateADbuff, ActivateADbuffAtk, ActivateADbuffExp, ActivateADbuffGold,
        ADbuffAtkLv, ADbuffExpLv, ADbuffGoldLv,

        Etc = 1000,
    }

    /// <summary>
    /// Stat/effect id of gear, pets, costumes, titles and buffs. Localisation key "efc" + number;
    /// the four dungeon bonuses are 51-54 (shown with one percent decimal).
    /// </summary>
    public enum eEffectType
    {
        None = 0,
        AtkBase, HpBase, AtkBuff, HpBuff, AtkAble, HpAble, AtkWill, HpWill,
        Damage, CrtRate, CrtDam, Pierce, Spd, Mov,
        SkillDamage, SkillCool, HealPerSec, PetBuff, GearBuff,
        GoldDropRate, ExpDropRate, ChestDropRate, PetBoxDropRate,
        EnemyAtk, EnemyHp,

        DgGoldBonus = 51,
        DgReinStoneBonus = 52,
        DgPetBonus = 53,
        DgAwakneStoneBonus = 54,
    }

    /// <summary>
    /// Which list an nAchivement belongs to.
    /// </summary>
    public enum eContentType
    {
        DailyQuest,
        RepeatQuest,
        QuestMission,
        EventQuest,
        Icon,
        Title,
    }

    /// <summary>
    /// "Go to" target of events and missions (SingleMgr.MoveContent). The number names the
    /// event's texts ("event" + number, EventTab.cs:130); the HUD's hot time reads "event5"
    /// (EventMgr.cs:681), so Hottime is 5.
    /// </summary>
    public enum eEventMoveType
    {
        None = 0,
        Attend, Attend7, Attend10, Mission, Hottime, Shop, AdBuff,
        Exchange, Pass, Roulette, Raise,
        DgGold, DgStone, DgPet, DgAwaken,
        EnhnaceGold, EnhancePoint, EnhanceAwakne,
        SummonWeapon, SummonArmor, SummonAcc, SummonTreasure,
        BagWeapon, BagArmorCape, BagArmorHat, BagArmorShoes, BagAccEar, BagAccNeck, BagAccRing,
        BagConsume, BagTreasure, BagTreasureR,
        skillActive, skillPassive, pet, petSprit,
        ProfileIcon, ProfileTitleBattle, ProfileTitleEquip, ProfileTitleSummon, ProfileTitleDungeon, ProfileTitleEtc,
        SettingSys, SettingId,
    }

    /// <summary>
    /// Gear slots; the numbers are the gear reward types.
    /// </summary>
    public enum eGearType
    {
        Weapon = eRewardType.PRO_TYPE_WEAPON,
        Cape = eRewardType.PRO_TYPE_CAPE,
        Hat = eRewardType.PRO_TYPE_HAT,
        Shoes = eRewardType.PRO_TYPE_SHOES,
        Ear = eRewardType.PRO_TYPE_EARRING,
        Neck = eRewardType.PRO_TYPE_NECKLACE,
        Ring = eRewardType.PRO_TYPE_RING,
    }

    public enum eItemType
    {
        WEAPON = eRewardType.PRO_TYPE_WEAPON,
        CAPE = eRewardType.PRO_TYPE_CAPE,
        HAT = eRewardType.PRO_TYPE_HAT,
        SHOES = eRewardType.PRO_TYPE_SHOES,
        EARRING = eRewardType.PRO_TYPE_EARRING,
        NECKLACE = eRewardType.PRO_TYPE_NECKLACE,
        RING = eRewardType.PRO_TYPE_RING,
        petParts = eRewardType.PRO_TYPE_PET,
        petSoul = eRewardType.PRO_TYPE_PET_PIECE,
    }

    /// <summary>
    /// Shop type; 0-7 are the shop tabs in button order (ShopMgr casts the tab index).
    /// </summary>
    public enum eShopType
    {
        None = -1,
        Event = 0,
        SpecialPack = 1,
        CostumePack = 2,
        Dia = 3,
        General = 4,
        Mileage = 5,
        CostumeCloth = 6,
        CostumeWeapon = 7,
        Pass = 8,
    }

    public enum eSkillDebuff
    {
        None = 0,
        DamageSec,
        DecMove,
        Push,
        Pull,
        Stun,
    }

    public enum eSkillType
    {
        NONE = 0,
        RangeValueAtUse,
        RangeValueAtTarget,
        RangeValueTraceUse,
        RangeValueTraceTarget,
        OneValueAtUse,
        OneValueAtTarget,
        OneValueTraceUse,
        OneValueTraceTarget,
    }

    /// <summary>
    /// Goods kinds of GoodsItemSimple; the numbers are the reward types.
    /// </summary>
    public enum eGoods
    {
        HEARTBEAT = eRewardType.PRO_TYPE_ADREMOVE,
        GEM = eRewardType.PRO_TYPE_POINT,
        GEM_SPECIAL = 101,
        EQUIP_WEAPON = eRewardType.PRO_TYPE_WEAPON,
        EQUIP_BACK = eRewardType.PRO_TYPE_CAPE,
        EQUIP_HEAD = eRewardType.PRO_TYPE_HAT,
        EQUIP_SHOES = eRewardType.PRO_TYPE_SHOES,
        EQUIP_BODY = eRewardType.PRO_TYPE_EARRING,
        EQUIP_NECK = eRewardType.PRO_TYPE_NECKLACE,
        EQUIP_GLOVES = eRewardType.PRO_TYPE_RING,
        PET_EGG = eRewardType.PRO_TYPE_PET,
        PET = eRewardType.PRO_TYPE_PET_PIECE,
        ACTIVESKILL = eRewardType.PRO_TYPE_SKILL_ACTIVE,
        PASSIVESKILL = eRewardType.PRO_TYPE_SKILL_PASSIVE,
        COSTUME_SKIN = eRewardType.PRO_TYPE_COLOR_HAIR,
        COSTUME_PET = eRewardType.PRO_TYPE_COLOR_EYE,
        COSTUME_AURA = eRewardType.PRO_TYPE_COLOR_SKIN,
        COSTUME_FRAME_HUD = eRewardType.PRO_TYPE_COSTUME,
        COSTUME_FRAME_TRANS = eRewardType.PRO_TYPE_WEAPON_SKIN,
        BOX = eRewardType.PRO_TYPE_EQUIP_BOX,
    }

    /// <summary>
    /// Title category; badge index is number - 1.
    /// </summary>
    public enum eContent
    {
        Battle = 1,
        Equipment = 2,
        Summon = 3,
        Dungeon = 4,
        Etc = 5,
    }

    public enum eGachaTarget
    {
        Weapon,
        Armor,
        Accessory,
    }

    /// <summary>
    /// dMonster.group (default 1).
    /// </summary>
    public enum eMonsterType
    {
        SmalllMonster = 1,
        MediumMonster = 2,
        BigMonster = 3,
        SmallObject = 4,
        MediumObject = 5,
        BigObject = 6,
    }

    /// <summary>
    /// Why gold changed (AddGold).
    /// </summary>
    public enum eGoodsGetUse
    {
        None,
        Stage,
        Test,
    }

    /// <summary>
    /// Shop limit refresh; "shoplimit" + number is a text key.
    /// </summary>
    public enum eRefreshType
    {
        None = 0,
        Daily = 1,
        Account = 2,
        Default = 3,
    }

    public enum ePlayerProperty
    {
        gold = eRewardType.POINT_ID_GOLD,
    }

    public enum eGoodsReal
    {
        player = eRewardType.PRO_TYPE_POINT,
    }

    /// <summary>
    /// Background effect; the name is used as the effect object's name.
    /// </summary>
    public enum eBgEffect
    {
        None,
        BubbleWhite,
        BubbleBlue,
    }

    /// <summary>
    /// Rarity 1-7 (Global.STR_Rarity); Max is one past the highest.
    /// </summary>
    public enum eRarity
    {
        Legend = 6,
        Mystic = 7,
        Max = 8,
    }

    public enum eBuffType
    {
    }

    /// <summary>
    /// Set of rarities 1-7.
    /// </summary>
    [Flags]
    public enum fRangeRarity
    {
        None = 0,
        Normal = 1,
        Rare = 2,
        Epic = 4,
        Unique = 8,
        Hero = 16,
        Legend = 32,
        Myth = 64,
    }

    [Flags]
    public enum fDays
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
    }
}

/// <summary>
/// Buy-type argument of GameUIMgr.SOpenPopupItemBuyCount: the item type of the price, whose icon
/// the popup shows (Interval = the trade event item, 700).
/// </summary>
public enum eMenuSetPopup
{
    Interval = 700,
}
