/*
 * Holds the shared static state of DataHandler and gives read and update access to part of it. It
 * covers the update-notice toast, loaded player data, and lookup tables keyed by id. The gear
 * tables are pre-seeded for seven part codes. It also holds dungeon and PvP tables and notice
 * arrays. Lists of values precomputed once per 1000 levels feed the level-interval getters. Call
 * order matters: SetUpdateNoticeInfo must run before isUpdateNotice. The PvP arrays must be
 * assigned before their getters are used. PutGoldInterval1000 must run before the interval
 * getters, or they return 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Numerics;
using System.Linq;
using DarkTonic.MasterAudio;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Sirenix.Utilities;
using GoogleMobileAds.Api;
using Firebase.Auth;
using GoogleMobileAds.Common;
using TorbeLor;

// 2019-10-07 1. DataManager 변수 전달 시스템으로 정리
// 2021-08-18 1. DataManager의 쓰임을 정리함, DataHandler라는 정적클래스로 빼고 필요처에서만 사용, 자주 사용되는 커스텀 함수는 이곳에 정리
public static partial class DataHandler
{
    #region For Update Check Noitce
    /// <summary>
    /// Starts false, so isUpdateNotice closes the toast until SetUpdateNoticeInfo stores true.
    /// </summary>
    private static bool isNotice = false;  // 공지체크1 _ 공지 필요 true

    /// <summary>
    /// 공지체크1 __ 공지 필요여부 셋팅
    /// </summary>
    /// <param name="infoNotice">공지 필요여부</param>
    /// <param name="infoSvCheck">실제 점검예정 시간</param>
    /// <param name="msg">공지 텍스트</param>
    public static void SetUpdateNoticeInfo(bool infoNotice, DateTime infoSvCheck, string msg)
    {
        // The flag, check time and message are stored together because isUpdateNotice reads all
        // three later; a call that sets the flag must also supply the time and text it will show.
        isNotice = infoNotice;
        startSvCheck = infoSvCheck;
        updateMsg = msg;
    }
    
    /// <summary>
    /// 공지체크2 __ 토스트 노티스 UI열기 (false면 UI 닫기)
    /// </summary>
    public static void isUpdateNotice()
    {
        // Both branches also switch the SingleMgr alert state, so the alert indicator stays in
        // step with whether the toast is open.
        if (isNotice)
        {//공지 필요YES
            SingleMgr.ChangeAlartTrue();
            // The stored message is used as a localization key, and the check time, formatted by
            // FormatString, is inserted into the localized text as its format argument.
            GameUIMgr.SOpenToastNotice(FormatString.StringFormat(LocalizationText.GetText(updateMsg), FormatString.TextDateTimeUtc9Clock1(startSvCheck)));
        }
        else
        {
            SingleMgr.ChangeAlartFalse();
            GameUIMgr.CloseToastNotine();
        }
    }
    #endregion

    public static bool bLoadLocalData = false;

	#region PlayData
	/// <summary>
	/// These data objects start null and have private setters, so only DataHandler code can assign
	/// them; readers must not use them before loading.
	/// </summary>
	public static cPlayData PlayData { get; private set; } = null;
    //여명패스
    public static Dictionary<int, dAwakenReward> AwakenReward = new Dictionary<int, dAwakenReward>();
    public static cPlayCostume PlayCostume { get; private set; } = null;
    //광고 버프
    public static cAdBuffLevel PlayBuff { get; set; } = null;
    //재화
    public static cGoodsData Goods { get; private set; } = null;

    // 도감
    private static Dictionary<int, dBox> dicBox = new Dictionary<int, dBox>();
    private static cBoxData Box { get; set; } = null;
    private static HashSet<int> boxNew = new HashSet<int>();

    // 저장 체크
    public static bool IsNeedDataSave { get; private set; } = false;

    // 의상
    private static Dictionary<int, dCostumeSet> dicCosClothSet = new Dictionary<int, dCostumeSet>();
    private static Dictionary<int, dCostume> dicCosCloth = new Dictionary<int, dCostume>();
    private static HashSet<int> cosClothNew = new HashSet<int>();
    private static Dictionary<int, dCostumeSet> dicCosWeaponSet = new Dictionary<int, dCostumeSet>();
    private static Dictionary<int, dCostume> dicCosWeapon = new Dictionary<int, dCostume>();
    private static HashSet<int> cosWeaponNew = new HashSet<int>();
    //의상 배경색 획득
    private static Dictionary<int, dColor> dicColor = new Dictionary<int, dColor>();
    private static Dictionary<int, int>[] dicColorHave = new Dictionary<int, int>[3] { new Dictionary<int, int>(), new Dictionary<int, int>(), new Dictionary<int, int>() }; // 0:Character, 1:Cloth, 2:Weapon
    private static HashSet<int>[] colorNew = new HashSet<int>[3] { new HashSet<int>(), new HashSet<int>(), new HashSet<int>() }; // 0:Character, 1:Cloth, 2:Weapon

    // 스테이지
    public static dArea[] Areas = null;
    private static Dictionary<int, dMonster> dicMonster = new Dictionary<int, dMonster>();
    private static Dictionary<int, dBg> dicBg = new Dictionary<int, dBg>();
    private static Dictionary<int, dBgm> dicBgm = new Dictionary<int, dBgm>();

    // 장비
    public static dAwaken[] gearAwakens = null;
    public static dTotalLvValue[] gearLvEffects = null;

    /// <summary>
    /// All seven part codes are pre-seeded, so an inner dictionary already exists for each listed
    /// code before any gear is loaded; each inner dictionary is preallocated for 28 entries.
    /// </summary>
    private static Dictionary<int, Dictionary<int, dGear>> dicGearEquip = new Dictionary<int, Dictionary<int, dGear>>(7) //201:Weapon, 211:Glove, 212:Ring, 213:Ring_Necklace, 221:Shoes, 222:Coin, 223:Necklace
    {
        { 201, new Dictionary<int, dGear>(28) },
        { 211, new Dictionary<int, dGear>(28) },
        { 212, new Dictionary<int, dGear>(28) },
        { 213, new Dictionary<int, dGear>(28) },
        { 221, new Dictionary<int, dGear>(28) },
        { 222, new Dictionary<int, dGear>(28) },
        { 223, new Dictionary<int, dGear>(28) },
    };
    private static Dictionary<int, int> dicGearLast = new Dictionary<int, int>(7) //201:Weapon, 211:Glove, 212:Ring, 213:Ring_Necklace, 221:Shoes, 222:Coin, 223:Necklace
    {
        { 201, 1 },
        { 211, 1 },
        { 212, 1 },
        { 213, 1 },
        { 221, 1 },
        { 222, 1 },
        { 223, 1 },
    };
    /// <summary>
    /// Unlike dicGearLast (seeded with 1) and dicGearLv (seeded with 0), every part here starts at
    /// -1, and readers see -1 until a value is stored for that part.
    /// </summary>
    private static Dictionary<int, int> dicGearLastHave = new Dictionary<int, int>(7) //201:Weapon, 211:Glove, 212:Ring, 213:Ring_Necklace, 221:Shoes, 222:Coin, 223:Necklace
    {
        { 201, -1 },
        { 211, -1 },
        { 212, -1 },
        { 213, -1 },
        { 221, -1 },
        { 222, -1 },
        { 223, -1 },
    };
    private static Dictionary<int, int> dicGearLv = new Dictionary<int, int>(7) //201:Weapon, 211:Glove, 212:Ring, 213:Ring_Necklace, 221:Shoes, 222:Coin, 223:Necklace
    {
        { 201, 0},
        { 211, 0},
        { 212, 0},
        { 213, 0},
        { 221, 0},
        { 222, 0},
        { 223, 0},
    };

    /// <summary>
    /// One empty id set per part code, ready before anything is added.
    /// </summary>
    private static Dictionary<int, HashSet<int>> dicGearNew = new Dictionary<int, HashSet<int>>(7) //201:Weapon, 211:Glove, 212:Ring, 213:Ring_Necklace, 221:Shoes, 222:Coin, 223:Necklace
    {
        { 201, new HashSet<int>() },
        { 211, new HashSet<int>() },
        { 212, new HashSet<int>() },
        { 213, new HashSet<int>() },
        { 221, new HashSet<int>() },
        { 222, new HashSet<int>() },
        { 223, new HashSet<int>() },
    };

    private static int[] gearTreasurePropLvs = null;
    private static int[] gearTreasureProps = null;
    private static Dictionary<int, dTreasure> dicGearTreasure = new Dictionary<int, dTreasure>();

    private static int[] arrHaveWeapon = null;
    private static int[,] arrHaveArmor = null;
    private static int[,] arrHaveAcc = null;

    // 던전
    private static dDungeonInfo sysDgGold = null;
    private static dDungeonInfo sysDgReinStone = null;
    private static dDungeonInfo sysDgPet = null;
    private static dDungeonInfo sysDgAwakenStone = null;
    private static dDungeonInfo sysDgAwaken = null;
    private static dDungeonInfo[] sysDgGuardian = null;
    private static dDungeonInfo sysDgRelic = null;
    private static Dictionary<int, dSysGuardian> sysGuardian = null;
    private static Dictionary<int, dSysRelic[]> sysRelic = null;
    private static int[] sysRelicEnhancePropLvs = null;
    private static int[] sysRelicEnhanceProp = null;

    public static cPlayerDungeonInfo PlayDgGold = null;
    public static cPlayerDungeonInfo PlayDgReinStone = null;
    public static cPlayerDungeonInfo PlayDgPet = null;
    public static cPlayerDungeonInfo PlayDgAwakenStone = null;
    public static cPlayerDungeonInfo PlayDgAwaken = null;
    public static cPlayerDungeonInfo PlayDgRelic = null;
    public static Dictionary<int, cPlayerDungeonInfo> PlayDgGuardian = null;
    public static Dictionary<int, cPlayGuardian> PlayGuardian = null;
    public static Dictionary<int, cPlayRelic> PlayRelic = null;
    public static cDungeonPreset PlayDgPreset = null;

    // 캐릭터
    private static dPlayerLv[] PlayerLevels = null;
    private static Dictionary<int, dCharStat> dicCharStat = new Dictionary<int, dCharStat>();
    private static Dictionary<int, dCharStat> dicCharLvPoint = new Dictionary<int, dCharStat>();

    // 여명, 수호자 소모 계산
    public static cAwakenData AwakenSlot = null;
    public static cPlayGuardian GuardianSlot = null;

    // 스킬
    public static dAwaken[] skillAwakens = null;
    public static dTotalLvValue[] skillLvEffects = null;

    private static Dictionary<int, dSkillPassive> dicSkillPassive = new Dictionary<int, dSkillPassive>();
    private static Dictionary<int, dSkillActive> dicSkillActive = new Dictionary<int, dSkillActive>();
    private static int skillLv = 0;

    // 위버
    public static dAwaken[] petAwakens = null;
    public static dTotalLvValue[] petLvEffects = null;

    private static Dictionary<int, dPet> dicPet = new Dictionary<int, dPet>();
    private static HashSet<int> petNew = new HashSet<int>();
    private static int petLv = 0;

    // 프로필
    private static Dictionary<int, dTitle> sysProfileTitle = new Dictionary<int, dTitle>();
    private static Dictionary<int, dIcon> sysProfileIcon = new Dictionary<int, dIcon>();

    // 상점
    private static Dictionary<int, dShop> dicShop = new Dictionary<int, dShop>();
    /// <summary>
    /// Eight lists are created up front, so valid indexes are 0 to 7; any other index throws.
    /// </summary>
    private static List<int>[] shopIdList = new List<int>[8] { new List<int>(), new List<int>(), new List<int>(), new List<int>(), new List<int>(), new List<int>(), new List<int>(), new List<int>() };

    // 패스 : 이벤트 시간 및 이벤트 보상 달성
    private static Dictionary<eCondition, dPass> dicPass = new Dictionary<eCondition, dPass>();
    private static dPass passEvent = null;
    private static dPass passEventNext = null;
    private static dMail[] Mails = null;        //사용안함
    private static dMail[] MailReads = null;    //사용안함

    // 이벤트 : 무인본 제약 데이터
    private static Dictionary<int, dEvent> dicEvent = new Dictionary<int,dEvent>();

    // 퀘스트 : 업적, 일일임무 (업적은 클라에서 페이지별 고유&반복 판단 필요), 반복임무 (2021.11.18), 레이드(업데이트 이후)
    private static Dictionary<int, dQuest> sysQuestEvent = new Dictionary<int, dQuest>();
    private static Dictionary<int, cQuestEvent> playQuestEvent = new Dictionary<int, cQuestEvent>();

    // 퀘스트 : 기록
    private static cTotalRecord PlayerTotalRecord = null;
    private static cDailyRecord PlayerDailyRecord = null;
    private static List<nAchivement> listBattleType = new List<nAchivement>();      // 업적 : 전투, status = 업적 조건 달성 여부, value = 진행 중인 accumulate
    private static List<nAchivement> listEquipmentType = new List<nAchivement>();   // 업적 : 장비, status = 업적 조건 달성 여부, value = 진행 중인 accumulate
    private static List<nAchivement> listSummonType = new List<nAchivement>();      // 업적 : 소환, status = 업적 조건 달성 여부, value = 진행 중인 accumulate
    private static List<nAchivement> listDungeonType = new List<nAchivement>();     // 업적 : 던전, status = 업적 조건 달성 여부, value = 진행 중인 accumulate
    private static List<nAchivement> listEtcType = new List<nAchivement>();         // 업적 : 기타, status = 업적 조건 달성 여부, value = 진행 중인 accumulate

    private static Dictionary<int, dQuest> sysQuestDaily = new Dictionary<int, dQuest>();
    private static Dictionary<int, dQuest> sysQuestRepeat = new Dictionary<int, dQuest>();      //사용안함(2021.11.18)
    private static Dictionary<int, dMission> sysQuestMission = new Dictionary<int, dMission>();

    // 투기장 : 시스템, 보상, 랭킹
    public static dPvp pvpSys = null;
    private static dPvpRew[] pvpRewards = null;
    private static dPvpTier[] pvpTiers = null;
    public static cPvpPlay pvpPlay = null;
    public static dPvpRank pvpMyRank = null;
    private static dPvpRank[] pvpRanks = null;

    public static void UpdatePvpMyRank(dPvpRank pvpmyrank)
    {
        // The old tier is read before the replacement because it is the basis for the change test;
        // pvpMyRank must already hold a value when this runs.
        int oldTier = pvpMyRank.tier;
        pvpMyRank = pvpmyrank;
        // The tier buff is pushed to BuffMgr only when the tier actually changes; a new rank with
        // the same tier leaves the buff as it was.
        if (oldTier != pvpMyRank.tier)
        {
            // Tiers are one-based while the array is zero-based, so tier 3 reads pvpTiers[2]; a
            // tier outside the array falls back to pvpTiers[0] through GetPvpTier.
            dPvpTier tier = GetPvpTier(pvpMyRank.tier - 1);
            BuffMgr.Instance.SetPvpTier(tier.abilityValue1, tier.abilityValue2, tier.abilityValue3, tier.abilityValue4);
        }
    }

    public static void UpdatePvpRank(dPvpRank[] pvpranks)
    {
        pvpRanks = pvpranks;
        // Stamps the next allowed refresh five minutes after the current time from TimeUtils.
        PvpRankRefreshTime = TimeUtils.Now().AddMinutes(5.0);
    }

    public static dPvpRew[] GetPvpRewards()
    {
        return pvpRewards;
    }

    public static dPvpRew GetPvpReward(int index)
    {
        // An out-of-range index returns the first reward instead of throwing, e.g. -1 or Length
        // both give pvpRewards[0]; this still needs a non-empty array.
        if (index < 0 || index >= pvpRewards.Length)
        {
            return pvpRewards[0];
        }
        return pvpRewards[index];
    }

    public static dPvpTier[] GetPvpTiers()
    {
        return pvpTiers;
    }
    public static dPvpTier GetPvpTier(int index)
    {
        // Same fallback as GetPvpReward: any index outside the array yields pvpTiers[0].
        if (index < 0 || index >= pvpTiers.Length)
        {
            return pvpTiers[0];
        }
        return pvpTiers[index];
    }

    public static dPvpRank[] GetPvpRanks()
    {
        return pvpRanks;
    }

    public static dPvpRank GetPvpRank(int irank)
    {
        // Ranks are one-based: rank 1 reads pvpRanks[0]; rank 0 or a rank beyond the array returns
        // null rather than a fallback entry.
        int idx = irank - 1;
        if (idx < 0 || idx >= pvpRanks.Length)
        {
            return null;
        }
        return pvpRanks[idx];
    }

    // 공지사항
    public static void LoadNotice(dNotice[] datas)
    {
        // A null input is replaced with an empty array, so GetNotices returns an empty array and
        // GetNotice's Length check works after any load.
        if (datas == null)
            datas = new dNotice[0];
        noticeDatas = datas;
    }

    public static dNotice[] GetNotices()
    {
        return noticeDatas;
    }

    public static dNotice GetNotice(int index)
    {
        // Out-of-range indexes give null instead of throwing.
        if (index < 0 || index >= noticeDatas.Length)
            return null;
        return noticeDatas[index];
    }

    // 채팅 공지
    public static void LoadChatNotice(dChatNotice[] datas)
    {
        // As with LoadNotice, null becomes an empty array so GetChatNotices returns an empty array
        // rather than null after a load.
        if (datas == null)
            datas = new dChatNotice[0];
        chatNoticeDatas = datas;
    }

    public static dChatNotice[] GetChatNotices()
    {
        return chatNoticeDatas;
    }
    #endregion

    #region Calc
    // 랭크업전 체험 할 수 있도록 골드 레벨스텟 전부 올려주기(천단위 근사값)
    public static void AllLevelRising()
    {
        // Overwrites the currency values in place, so Goods must already be loaded or this throws.
        Goods.gold = 99999999999L;
        Goods.point = 99999;
    }

    // 천레벨마다 골드레벨업 최대값 저장
    public static void PutGoldInterval1000()
    {
        dCharStat stat = GetCharStat(1);
        dCharStat stat2 = GetCharStat(2);
        // Entry count is maxLv / 1000 with integer division: maxLv 25000 gives 25 entries, and
        // maxLv below 1000 gives none. Entry i is the value at level 1000 * i, and entry 0 is
        // buyingCount itself because Pow(x, 0) is 1.
        for (int i = 0; i < stat.maxLv / 1000; i++)
        {
            // buyingCntInc is a growth rate scaled by 1,000,000 and reduces to buyingCntInc / 1e6.
            // For example, 1001000 gives 1.001, and for i = 1 Pow gives 1.001^1000, about 2.7169.
            double newIncreaseStat = ((1000000 + (stat.buyingCntInc - 1000000)) / (double)1000000);
            newIncreaseStat = Math.Pow(newIncreaseStat, 1000 * i);
            // The factor is multiplied by 1e6 before the BigInteger cast to keep six decimal
            // places, then divided back. With a factor of about 2.7169 this is about 2716923; with
            // buyingCount 100 that gives 100 * 2716923 / 1000000, about 271 after integer
            // division.
            BigInteger newStat = ((stat.buyingCount * (BigInteger)((double)newIncreaseStat * 1000000)) / 1000000);
            goldAtkLevel1000Interval.Add(newStat);
        }
        for (int i = 0; i < stat2.maxLv / 1000; i++)
        {
            double newIncreaseStat = ((1000000 + (stat2.buyingCntInc - 1000000)) / (double)1000000);
            newIncreaseStat = Math.Pow(newIncreaseStat, 1000 * i);
            BigInteger newStat = ((stat2.buyingCount * (BigInteger)((double)newIncreaseStat * 1000000)) / 1000000);
            goldHPLevel1000Interval.Add(newStat);
        }
        // Same formula, using the Const player-level base and growth rate, feeds exp1000Interval
        // with playerMaxLv / 1000 entries.
        for (int i = 0; i < Const.playerMaxLv / 1000; i++)
        {
            double newIncreaseStat = ((1000000 + (Const.playerLvExpInc - 1000000)) / (double)1000000);
            newIncreaseStat = Math.Pow(newIncreaseStat, 1000 * i);
            BigInteger newStat = (((BigInteger)Const.playerLvExp * (BigInteger)((double)newIncreaseStat * 1000000)) / 1000000);
            exp1000Interval.Add(newStat);
        }
    }
    // 골드레벨 획득
    public static BigInteger GetGoldLevelInterval(int Level)
    {
        // Level is bucketed by thousands, so Level 2500 reads entry 2. A bucket past the end of
        // the list returns 0, which is also the result for every level if PutGoldInterval1000 has
        // not run.
        if (Level / 1000 < goldAtkLevel1000Interval.Count)
        {
            return goldAtkLevel1000Interval[Level / 1000];
        }
        else
            return 0;
    }
    // HP레벨 획득
    public static BigInteger GetHpLevelInterval(int Level)
    {
        // Same bucketing as GetGoldLevelInterval, over the list built from GetCharStat(2).
        if (Level / 1000 < goldHPLevel1000Interval.Count)
        {
            return goldHPLevel1000Interval[Level / 1000];
        }
        else
            return 0;
    }
    // 플레이어레벨 획득
    public static BigInteger PlayerLevelInterval(int Level)
    {
        // Same bucketing over exp1000Interval; it returns 0 once Level / 1000 reaches playerMaxLv
        // / 1000.
        if (Level / 1000 < exp1000Interval.Count)
        {
            return exp1000Interval[Level / 1000];
        }
        else
            return 0;
    }

    // 전투력
    private static List<BigInteger> goldAtkLevel1000Interval = new List<BigInteger>();
    /// <summary>
    /// Filled only by PutGoldInterval1000; each list holds one value per full 1000 levels, starting
    /// at level 0.
    /// </summary>
    private static List<BigInteger> goldHPLevel1000Interval = new List<BigInteger>();
    private static List<BigInteger> exp1000Interval = new List<BigInteger>();

    public static BigInteger CalcBattlePower(BigInteger atk, BigInteger hp)
    {
        // Attack is weighted five times as much as HP, e.g. atk 100 and hp 2000 give 500 + 2000 =
        // 2500.
        return atk * 5 + hp;
    }
    #endregion
}
