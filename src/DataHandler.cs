/*
 * Holds the game's client-side data store as static state: shared constants, the player's saved
 * progress, currencies, gear, skills, pets, costumes, dungeons, quests, events, mail and pvp.
 * ResetAll empties that state and DeleteAll removes the local save files; both are needed for a
 * full wipe. InitLocalData then refills each store from local defaults, but only where the store
 * is still null or empty, so data already loaded from the server is kept. The Load methods that
 * take server objects merge in the locally saved copy by comparing lastTime stamps. The currency
 * helpers change Goods, refresh the UI through GameUIMgr, then save under PlayData.server, so
 * PlayData must be loaded before Goods.
 */
using TorbeLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using UnityEngine;
using UnityEngine.Rendering;

public static partial class DataHandler
{
    #region [static variables]
    /// <summary>
    /// Shared constant table. LoadConst replaces it and ResetAll nulls it; InitLocalData only
    /// reloads it while it is null.
    /// </summary>
    public static TorbeLor.dConst Const;

    /// <summary>
    /// InitLocalData tests only this field to decide whether LoadExtraAbility runs, so it also
    /// gates extraAbilities and extraAbilityIds.
    /// </summary>
    private static int[] extraRarityRates;
    private static Dictionary<int, dExtraAbility> extraAbilities;
    /// <summary>
    /// One dictionary per array slot, each mapping an effect type to an int id.
    /// </summary>
    private static Dictionary<eEffectType, int>[] extraAbilityIds;
    /// <summary>
    /// Gacha level and grade tables come in weapon, armor and accessory pairs. InitLocalData checks
    /// only gachaWeaponLvs before reloading all six.
    /// </summary>
    private static dGachaLevel[] gachaWeaponLvs;
    private static int[] gachaWeaponGrades;
    private static dGachaLevel[] gachaArmorLvs;
    private static int[] gachaArmorGrades;
    private static dGachaLevel[] gachaAcceLvs;
    private static int[] gachaAcceGrades;
    private static dAdBuff[] sysBuff;
    private static dNotice[] noticeDatas;
    private static dChatNotice[] chatNoticeDatas;
    private static dAttend[] sysAttend;
    private static cAttend[] playAttend;
    private static cQuestAttend playQuestEventAttend;
    private static dEventInfo sysEventTrade;
    private static cEventItem playEventTrade;
    private static dEventInfo sysEventRoulette;
    private static cEventItem playEventRoulette;
    private static dEventInfo sysEventRaise;
    private static cEventItem playEventRaise;
    private static dRewardEvent sysRewardEvent;
    private static cRewardEvent playEventReward;
    private static cQuestDaily[] playQuestDaily;
    private static cQuestRepeat[] playQuestRepeat;
    private static DateTime startSvCheck;
    private static string updateMsg;

    // 유저 정보 클래스 Play~~
    // 알집 정보 클래스 Sys~~

    public static int Dia { get { return Goods.diaPaid + Goods.diaFree; } }
    /// <summary>
    /// Reset to the current time by ResetAll; like the other timestamps below, it can only be set
    /// from inside this class.
    /// </summary>
    public static DateTime MailRefreshTime { get; private set; }
    public static int MailCount { get; private set; }
    public static DateTime MailReadRefreshTime { get; private set; }
    /// <summary>
    /// Set to the current time in ResetAll, in the same statement that clears the pvp data.
    /// </summary>
    public static DateTime PvpRankRefreshTime { get; private set; }

    /// <summary>
    /// Returns every in-memory store to the empty state that InitLocalData tests for. Dictionaries
    /// and lists are cleared with Clear and keep their instances, because InitLocalData checks
    /// their Count. Other fields are set to null because InitLocalData checks them against null. A
    /// new store must be reset in the same way its InitLocalData guard checks it, or it will not
    /// reload.
    /// </summary>
    public static void ResetAll()
    {
        // 1. 데이터 초기화
        Const = null;           // 공통적인 상수값

        // 플레이에 종속된 유저 정보 ex) 유저 Level, 보유 재화, 소유 스킬
        PlayData = null;    // 유저 개인에 종속된 정보 Level, exp 퀘스트 진행상황
        PlayCostume = null;
        PlayBuff = null;
        Goods = null;
        // Box is cleared along with its lookup and "new" sets. InitLocalData reloads all three
        // only through the PlayData == null branch, so PlayData must also be nulled here.
        dicBox.Clear(); boxNew.Clear(); Box = null;

        // 코스튬
        dicCosClothSet.Clear(); dicCosCloth.Clear(); cosClothNew.Clear();
        dicCosWeaponSet.Clear(); dicCosWeapon.Clear(); cosWeaponNew.Clear();

        // 염색
        dicColor.Clear();
        // dicColorHave and colorNew each hold three collections; all three slots are cleared here.
        dicColorHave[0].Clear(); dicColorHave[1].Clear(); dicColorHave[2].Clear();
        colorNew[0].Clear(); colorNew[1].Clear(); colorNew[2].Clear();

        // 2. 몬스터, 배경, BGM
        Areas = null;           // 지역 정보
        dicMonster.Clear(); dicBg.Clear(); dicBgm.Clear();
        // 3. 캐릭 정보
        PlayerLevels = null;    // 캐릭터 레벨 정보
        dicCharStat.Clear(); dicCharLvPoint.Clear();

        // 4. 스킬들에 쓰이는 변수들 초기화
        AwakenSlot = null;
        skillAwakens = null;
        skillLvEffects = null; dicSkillPassive.Clear(); dicSkillActive.Clear(); skillLv = 0;
        petAwakens = null;
        petLvEffects = null; dicPet.Clear(); petNew.Clear(); petLv = 0;
        extraRarityRates = null; extraAbilities = null; extraAbilityIds = null;

        // 5. 장비들 초기화
        gearAwakens = null;
        gearLvEffects = null;
        dicGearEquip[(int)eItemType.WEAPON].Clear(); dicGearEquip[(int)eItemType.CAPE].Clear(); dicGearEquip[(int)eItemType.HAT].Clear(); dicGearEquip[(int)eItemType.SHOES].Clear();
        dicGearEquip[(int)eItemType.EARRING].Clear(); dicGearEquip[(int)eItemType.NECKLACE].Clear(); dicGearEquip[(int)eItemType.RING].Clear();
        // Per-gear-type defaults for seven slots: dicGearLast goes back to 1, dicGearLastHave to
        // -1 and dicGearLv to 0. The "new" sets are cleared below.
        dicGearLast[(int)eItemType.WEAPON] = 1; dicGearLast[(int)eItemType.CAPE] = 1; dicGearLast[(int)eItemType.HAT] = 1; dicGearLast[(int)eItemType.SHOES] = 1;
        dicGearLast[(int)eItemType.EARRING] = 1; dicGearLast[(int)eItemType.NECKLACE] = 1; dicGearLast[(int)eItemType.RING] = 1;
        dicGearLastHave[(int)eItemType.WEAPON] = -1; dicGearLastHave[(int)eItemType.CAPE] = -1; dicGearLastHave[(int)eItemType.HAT] = -1; dicGearLastHave[(int)eItemType.SHOES] = -1;
        dicGearLastHave[(int)eItemType.EARRING] = -1; dicGearLastHave[(int)eItemType.NECKLACE] = -1; dicGearLastHave[(int)eItemType.RING] = -1;
        dicGearLv[(int)eItemType.WEAPON] = 0; dicGearLv[(int)eItemType.CAPE] = 0; dicGearLv[(int)eItemType.HAT] = 0; dicGearLv[(int)eItemType.SHOES] = 0;
        dicGearLv[(int)eItemType.EARRING] = 0; dicGearLv[(int)eItemType.NECKLACE] = 0; dicGearLv[(int)eItemType.RING] = 0;
        dicGearNew[(int)eItemType.WEAPON].Clear(); dicGearNew[(int)eItemType.CAPE].Clear(); dicGearNew[(int)eItemType.HAT].Clear(); dicGearNew[(int)eItemType.SHOES].Clear();
        dicGearNew[(int)eItemType.EARRING].Clear(); dicGearNew[(int)eItemType.NECKLACE].Clear(); dicGearNew[(int)eItemType.RING].Clear();
        gearTreasurePropLvs = null; gearTreasureProps = null;
        arrHaveWeapon = null; arrHaveArmor = null; arrHaveAcc = null;
        dicGearTreasure.Clear();

        // 6. 프로필
        sysProfileTitle.Clear(); sysProfileIcon.Clear();

        // 7. 퀘스트
        sysQuestDaily.Clear(); sysQuestRepeat.Clear();
        playQuestDaily = null;
        playQuestRepeat = null;
        sysQuestMission.Clear();

        // 보유 던전
        sysDgGold = null; sysDgReinStone = null; sysDgPet = null; sysDgAwakenStone = null; sysDgAwaken = null;
        // Reads sysDgGuardian.Length before nulling the array, so sysDgGuardian must be non-null
        // when ResetAll runs, as it is after InitLocalData.
        for (int i = 0; i < sysDgGuardian.Length; i++) sysDgGuardian[i] = null; sysDgGuardian = null; sysGuardian = null;
        PlayGuardian = null; PlayDgGold = null; PlayDgReinStone = null; PlayDgPet = null; PlayDgAwakenStone = null; PlayDgAwaken = null; PlayDgPreset = null;

        gachaWeaponLvs = null; gachaWeaponGrades = null; gachaArmorLvs = null; gachaArmorGrades = null; gachaAcceLvs = null; gachaAcceGrades = null;

        sysBuff = null;

        sysAttend = null; playAttend = null;

        // dicShop is cleared, and then each list in shopIdList is cleared in place; shopIdList
        // itself is kept.
        dicShop.Clear(); for (int i = 0; i < shopIdList.Length; i++) shopIdList[i].Clear();

        dicPass.Clear();

        // The pvp tables and play records are nulled so that InitLocalData's pvpSys and pvpPlay
        // checks reload them.
        pvpSys = null; pvpRewards = null; pvpTiers = null; pvpPlay = null; pvpMyRank = null; pvpRanks = null; PvpRankRefreshTime = TimeUtils.Now();

        passEvent = null; passEventNext = null;
        sysRewardEvent = null; playEventReward = null; dicEvent.Clear();
        sysEventTrade = null;

        // mail과 공지사항
        MailRefreshTime = TimeUtils.Now();
        // The mail counter goes back to 0 and both mail refresh stamps restart from now.
        MailReadRefreshTime = TimeUtils.Now(); MailCount = 0;
        Mails = null; MailReads = null;
        noticeDatas = null; chatNoticeDatas = null;

        // 버프, 스킬, 장비
        BuffMgr.Instance = null;
    }

    /// <summary>
    /// Deletes the Easy Save (ES3) files on disk. It does not touch in-memory state, so ResetAll is
    /// also needed for a full wipe.
    /// </summary>
    public static void DeleteAll()
    {
        // The two files are built from one pattern with "1" and "2", giving "sv1.es3" and
        // "sv2.es3".
        ES3.DeleteFile(FormatString.StringFormat("sv{0}.es3", "1"));
        ES3.DeleteFile(FormatString.StringFormat("sv{0}.es3", "2"));
        ES3.DeleteFile("pd.es3");
        ES3.DeleteFile("pg.es3");
        ES3.DeleteFile("pb.es3");
        ES3.DeleteFile("cps.es3");
        ES3.DeleteFile("nc.es3");
        ES3.DeleteFile("cawa.es3");
        ES3.DeleteFile("ab.es3");
        ES3.DeleteFile("dps.es3");
        ES3.DeleteFile("sm.es3");
    }

    /// <summary>
    /// Fills every store that is still null or empty with local default data. Guarded stores that
    /// the server has already loaded keep their values. The order matters: PlayData loads before
    /// Goods and the ad buff because those read PlayData.server. Definition tables load before the
    /// play lists that are sized from their counts. Stats are recalculated last.
    /// </summary>
    public static void InitLocalData()
    {
        #region --- 로컬 정보 불러오기
        // 1. 초기값 (이미 값이 셋팅되어 있으면 값을 다시 바뀌지 않도록 처리)

        // 플레이에 종속된 유저 정보
        if (Const == null) LoadConst(dConst.LocalData());
        // PlayData, costume, goods and box share one guard, so they are only reloaded together.
        if (PlayData == null)
        {
            // The argument 1 is the server number that cPlayData.Load is called with.
            LoadPlayData(cPlayData.Load(1));
            LoadPlayCostume(new cPlayCostume());

            // Goods loads after PlayData because LoadGoods reads PlayData.server and
            // PlayData.lastTime.
            LoadGoods(cGoodsData.Load(1));

            LoadBox(dBox.LocalDatas());
            LoadPlayBox(null);
        }

        if (dicColor.Count == 0)
        {
            LoadColors(dColor.LocalDatas());

            // Starts with no owned colors, passing one empty array for each of the three color
            // collections.
            LoadColorPlay(new nIdCnt[0], new nIdCnt[0], new nIdCnt[0]);

            LoadCostumes(dCostume.LocalClothes(), dCostume.LocalWeapons());
            LoadCostumeSets(dCostumeSet.LocalClothes(), dCostumeSet.LocalWeapons());
            // The play lists are sized from dicCosCloth.Count and dicCosWeapon.Count, so the two
            // costume loads above must run first.
            LoadCostumePlay(tLocalDatas.LocalDatas(dicCosCloth.Count), tLocalDatas.LocalDatas(dicCosWeapon.Count));
        }

        // 3. 지역별 정보
        if (Areas == null) LoadAreas(dArea.LocalDatas());

        if (AwakenReward == null) LoadAwakenReward(dAwakenReward.LocalDatas());

        // Each dungeon type has its own null guard and its own call to dDungeonInfo.LocalData, so
        // one type can reload without the others.
        if (sysDgGold == null) LoadDungeonInfoGold(dDungeonInfo.LocalData());
        if (sysDgReinStone == null) LoadDungeonInfoReinStone(dDungeonInfo.LocalData());
        if (sysDgPet == null) LoadDungeonInfoPet(dDungeonInfo.LocalData());
        if (sysDgAwakenStone == null) LoadDungeonInfoAwakenStone(dDungeonInfo.LocalData());
        if (sysDgAwaken == null) LoadDungeonInfoAwaken(dDungeonInfo.LocalData());
        if (sysDgGuardian == null) LoadDungeonInfoGuardian(dDungeonInfo.LocalDatas());
        if (sysGuardian == null) LoadSysGuardian(dSysGuardian.LocalDatas());

        if (PlayDgGold == null) LoadPlayerDungeonInfoGold(cPlayerDungeonInfo.LocalData());
        if (PlayDgReinStone == null) LoadPlayerDungeonInfoReinStone(cPlayerDungeonInfo.LocalData());
        if (PlayDgPet == null) LoadPlayerDungeonInfoPet(cPlayerDungeonInfo.LocalData());
        if (PlayDgAwakenStone == null) LoadPlayerDungeonInfoAwakenStone(cPlayerDungeonInfo.LocalData());
        if (PlayDgAwaken == null) LoadPlayerDungeonInfoAwaken(cPlayerDungeonInfo.LocalData());

        if (dicMonster.Count == 0) LoadMonsters(dMonster.LocalDatas());
        if (dicBg.Count == 0) LoadBgs(dBg.LocalBg());
        if (dicBgm.Count == 0) LoadBgms(dBgm.LocalBgm());

        // 4. 우저정보 => 레벨 테이블, 스킬 들
        if (PlayerLevels == null) LoadPlayerLevels(dPlayerLv.LocalDatas());

        if (extraRarityRates == null) LoadExtraAbility(dExtraRarity.LocalDatas(), dExtraAbility.LocalDatas());

        // Stat definitions and the player's stat levels load as a pair. The play levels load only
        // when the definition dictionary is empty.
        if (dicCharStat.Count == 0)
        {
            LoadLocalCharStats(dCharStat.LocalStats(), true);
            LoadCharStatsPlay(nIdLv.LocalCharStats());
        }
        if (dicCharLvPoint.Count == 0)
        {
            LoadCharLvPoints(dCharStat.LocalLvPoints());
            LoadCharLvPointsPlay(nIdLv.LocalCharLvPoints());
        }

        if (AwakenSlot == null) LoadServerAwakenSlots(cAwakenData.LocalData());

        // The whole gear block is gated only on the weapon dictionary being empty.
        if (dicGearEquip[(int)eItemType.WEAPON].Count == 0)
        {
            LoadGearGeneral(dAwaken.LocalDatas(), dTotalLvValue.LocalDatas());
            LoadGearEquips(dGear.LocalDatas(), dGear.LocalDatas(), dGear.LocalDatas(), dGear.LocalDatas(), dGear.LocalDatas(),
                dGear.LocalDatas(), dGear.LocalDatas());
            LoadGearTreasureProps(nProps.LocalData()); LoadGearTreasures(dTreasure.LocalDatas());

            // Each of the seven gear play lists is sized from the weapon dictionary's Count.
            LoadGearEquipsPlay(nIdLvInfo.LocalDatas(dicGearEquip[(int)eItemType.WEAPON].Count), nIdLvInfo.LocalDatas(dicGearEquip[(int)eItemType.WEAPON].Count),
                nIdLvInfo.LocalDatas(dicGearEquip[(int)eItemType.WEAPON].Count), nIdLvInfo.LocalDatas(dicGearEquip[(int)eItemType.WEAPON].Count),
                nIdLvInfo.LocalDatas(dicGearEquip[(int)eItemType.WEAPON].Count), nIdLvInfo.LocalDatas(dicGearEquip[(int)eItemType.WEAPON].Count),
                nIdLvInfo.LocalDatas(dicGearEquip[(int)eItemType.WEAPON].Count));
            LoadGearTreasuresPlay(nIdLvInfo.LocalDatas(dicGearTreasure.Count));
        }
        // Runs after the gear block so that the owned-gear arrays are built from loaded gear.
        if (arrHaveWeapon == null) LoadCurGearHave();

        if (dicSkillActive.Count == 0)
        {
            // Skills, gear and pets each receive their own dAwaken and dTotalLvValue local tables.
            LoadSkillGeneral(dAwaken.LocalDatas(), dTotalLvValue.LocalDatas());
            LoadSkills(dSkillPassive.LocalDatas(), dSkillActive.LocalDatas());
            LoadSkillsPlay(nIdLvInfo.LocalSkills(dicSkillPassive.Count), nIdLvInfo.LocalSkills(dicSkillActive.Count));
        }

        if (dicPet.Count == 0)
        {
            LoadPetGeneral(dAwaken.LocalDatas(), dTotalLvValue.LocalDatas());
            LoadPets(dPet.LocalDatas());
            LoadPetsPlay(nIdLvInfo.LocalDatas(dicPet.Count));
        }

        // Loads the level and grade tables for all three gacha categories in one call.
        if (gachaWeaponLvs == null) LoadGacha(dGachaLevel.LocalDatas(), tLocalDatas.LocalGachaGrades(),
            dGachaLevel.LocalDatas(), tLocalDatas.LocalGachaGrades(), dGachaLevel.LocalDatas(), tLocalDatas.LocalGachaGrades());

        if (sysBuff == null) LoadAdBuff(dAdBuff.LocalData());

        if (sysAttend == null) LoadSysAttend(dAttend.LocalDatas());

        if (dicEvent.Count == 0) LoadSysEvent(dEvent.LocalDatas());
        if (sysEventTrade == null) LoadSysEventTrade(dEventInfo.LocalDatas());
        if (sysEventRaise == null) LoadSysEventRaise(dEventInfo.LocalDatas());
        if (sysEventRoulette == null) LoadSysEventRoulette(dEventInfo.LocalDatas());

        if (playEventTrade == null) LoadPlayEventTrade(cEventItem.LocalDatas());
        if (playEventRaise == null) LoadPlayEventRaise(cEventItem.LocalDatas());
        if (playEventRoulette == null) LoadPlayEventRoulette(cEventItem.LocalDatas());

        if (playQuestEvent == null) LoadPlayEventQuestPlay(cQuestEvent.LocalDatas());
        if (playQuestEventAttend == null) LoadPlayEventQuestAttendPlay(cQuestAttend.Localdatas());

        if (PlayBuff == null) LoadAdBuffData(cAdBuffLevel.LocalData());

        if (playAttend == null) LoadPlayAttend(cAttend.Localdatas());

        // 프로필
        if (sysProfileTitle.Count == 0) LoadPlayerTitle(dTitle.localDatas());
        if (sysProfileIcon.Count == 0) LoadPlayerIcon(dIcon.localDatas());

        // 퀘스트
        if (sysQuestDaily.Count == 0) LoadDailyQuest(dQuest.localDatasDaily());
        if (sysQuestRepeat.Count == 0) LoadRepeatQuest(dQuest.localDatasRepeat());

        // The quest progress lists load after the daily and repeat quest definitions above.
        if (playQuestDaily == null) LoadDailyQuestPlay(cQuestDaily.LocalDatas());
        if (playQuestRepeat == null) LoadRepeatQuestPlay(cQuestRepeat.LocalDatas());
        if (sysQuestMission.Count == 0) LoadQuestMission(dMission.LocalDatas());

        if (PlayerTotalRecord == null) LoadPlayerTotalRecord(cTotalRecord.LocalData());
        if (PlayerDailyRecord == null) LoadPlayerDailyRecord(cDailyRecord.LocalData());

        if (dicPass.Count == 0)
        {
            LoadPass(dPass.LocalDatas());
            LoadPassPlay(sPassPlay.LocalDatas());
        }

        if (dicShop.Count == 0)
        {
            LoadShop(dShop.LocalDatas());
            LoadShopPlay(sShopPlay.LocalDatas());
        }

        // The false flags are passed with null data to set up an empty mail state.
        if (Mails == null)
        {
            LoadMail(null, false, false); LoadMailRead(null, false);
        }

        if (pvpSys == null) LoadPvp(dPvp.LocalData());
        // Pvp progress starts from a new empty play record and rank record.
        if (pvpPlay == null) LoadPvpPlay(new cPvpPlay(), new dPvpRank());

        if (noticeDatas == null)
        {
            LoadNotice(dNotice.LocalDatas()); LoadChatNotice(dChatNotice.LocalDatas());
        }

        if (PlayDgPreset == null) LoadDungeonPreset(cDungeonPreset.LocalData());

        // Recalculates all stats once every store that feeds them has been filled.
        BuffMgr.Instance.CalcAllStat();
        #endregion
    }

    /// <summary>
    /// PlayData saves itself; Goods and Box are saved under PlayData.server. PlayData, Goods and
    /// Box must all be loaded first.
    /// </summary>
    public static void SaveData()
    {
        PlayData.Save();
        Goods.Save(PlayData.server);
        Box.Save(PlayData.server);
        SavePass();
    }

    /// <summary>
    /// Clears the flag that AddLvPoint sets.
    /// </summary>
    public static void OnSaveDataServer()
    {
        IsNeedDataSave = false;
    }

    /// <summary>
    /// A null argument keeps an existing Const. If Const is also null, it stays null.
    /// </summary>
    public static void LoadConst(dConst data)
    {
        if (data == null && Const != null) return;

        Const = data;
    }

    /// <summary>
    /// Merges server player data with the locally saved copy for the same server. Local progress
    /// wins when the server copy is older and forceOverwrite is false. Example: server lastTime
    /// 10:00 and local lastTime 10:05 give bLoadLocalData = true, so the local level, exp, icon,
    /// stage and presets are copied in. A null argument keeps an existing PlayData, or loads server
    /// 1's local copy when there is none.
    /// </summary>
    public static void LoadPlayData(cPlayData playdata)
    {
        if (playdata == null && PlayData != null) return;

        if (playdata != null)
        {
            cPlayData ldata = cPlayData.Load(playdata.server);

            // bLoadLocalData is a shared static. LoadGoods overwrites it, so read it right after
            // this call if needed.
            bLoadLocalData = !playdata.forceOverwrite && playdata.lastTime < ldata.lastTime;

            // A local copy whose lastTime is still DateTime.MinValue has never been saved, so it
            // never overrides server data.
            if (bLoadLocalData && ldata.lastTime > DateTime.MinValue)
            {
                playdata.playerLv = ldata.playerLv;
                playdata.playerExp = ldata.playerExp;
                playdata.playerIcon = ldata.playerIcon;
                playdata.curStage = ldata.curStage;
                playdata.usePreset = ldata.usePreset;
                playdata.skillPresets = ldata.skillPresets;
                playdata.usePetPreset = ldata.usePetPreset;
                playdata.petPresets = ldata.petPresets;
                playdata.lastTime = ldata.lastTime;
            }

            PlayData = playdata;

            // stageRepeat always comes from the local copy, whichever side won the lastTime
            // comparison.
            PlayData.stageRepeat = ldata.stageRepeat;
        }
        else
        {
            PlayData = cPlayData.Load(1);
        }
    }

    /// <summary>
    /// A null argument keeps an existing costume record, or creates an empty one when there is
    /// none.
    /// </summary>
    public static void LoadPlayCostume(cPlayCostume costumedata)
    {
        if (costumedata == null && PlayCostume != null) return;

        if (costumedata != null)
        {
            PlayCostume = costumedata;
        }
        else { PlayCostume = new cPlayCostume(); }
    }

    /// <summary>
    /// No early return: a null argument always replaces PlayBuff with a new empty record. With
    /// data, the server object is kept but takes the three ad timers and three exp values from the
    /// local copy. This needs PlayData loaded and adTimer to have at least three entries.
    /// </summary>
    public static void LoadAdBuffData(cAdBuffLevel adbuffdata)
    {
        if (adbuffdata != null)
        {
            cAdBuffLevel ldata = cAdBuffLevel.Load(adbuffdata, PlayData.server);

            PlayBuff = adbuffdata;

            PlayBuff.adTimer[0] = ldata.adTimer[0];
            PlayBuff.adTimer[1] = ldata.adTimer[1];
            PlayBuff.adTimer[2] = ldata.adTimer[2];
            PlayBuff.atkExp = ldata.atkExp;
            PlayBuff.expExp = ldata.expExp;
            PlayBuff.goldExp = ldata.goldExp;
        }
        else { PlayBuff = new cAdBuffLevel(); }
    }

    public static void LoadGoods(cGoodsData goodsdata)
    {
        if (goodsdata == null && Goods != null) return;

        if (goodsdata != null)
        {
            cGoodsData ldata = cGoodsData.Load(PlayData.server);

            // The PlayData.lastTime versus ldata.lastTime comparison sets bLoadLocalData; there is
            // no forceOverwrite check here.
            bLoadLocalData = PlayData.lastTime < ldata.lastTime;

            if (bLoadLocalData && ldata.lastTime > DateTime.MinValue)
            {
                goodsdata.gold = ldata.gold;
                goodsdata.goldUsed = ldata.goldUsed;
            }

            Goods = goodsdata;
        }
        else
        {
            Goods = cGoodsData.Load(PlayData.server);
        }
    }

    /// <summary>
    /// Returns the equipped key for the given type, or 0 for any type outside the seven gear slots.
    /// </summary>
    public static int GetEquipedGear(int itype)
    {
        switch ((eItemType)itype)
        {
            case eItemType.WEAPON: return PlayData.weapon;
            case eItemType.CAPE: return PlayData.cape;
            case eItemType.HAT: return PlayData.hat;
            case eItemType.SHOES: return PlayData.shoes;
            case eItemType.EARRING: return PlayData.earring;
            case eItemType.NECKLACE: return PlayData.necklace;
            case eItemType.RING: return PlayData.ring;
        }
        return 0;
    }

    /// <summary>장비 장착. return : 장착 성공여부</summary>
    public static bool EquipGear(int itype, int key)
    {
        // Refuses keys that are missing from the type's dictionary or not yet owned, before
        // anything changes. itype must be a valid index into dicGearEquip.
        if (dicGearEquip[itype].ContainsKey(key) == false || dicGearEquip[itype][key].have == false) return false;

        switch ((eItemType)itype)
        {
            case eItemType.WEAPON: PlayData.weapon = key; break;

            case eItemType.CAPE: PlayData.cape = key; break;
            case eItemType.HAT: PlayData.hat = key; break;
            case eItemType.SHOES: PlayData.shoes = key; break;

            case eItemType.EARRING: PlayData.earring = key; break;
            case eItemType.NECKLACE: PlayData.necklace = key; break;
            case eItemType.RING: PlayData.ring = key; break;
        }

        // The new selection is saved before the equip effects are recalculated.
        PlayData.Save();

        // Only the changed type's effects and extra abilities are recalculated, not the full stat
        // set.
        CalcGearEquipEffect(itype);
        CalcGearEquipExtra(itype);
        return true;
    }
    #endregion

    #region [static functions]

    /// <summary>
    /// Marks each listed icon id that exists as owned; unknown ids are ignored. Then every id from
    /// 1 to Count is fetched, and unowned icons are appended to listEtcType. This assumes icon ids
    /// run from 1 with no gaps. The list is appended to, not cleared, here.
    /// </summary>
    public static void LoadPlayerIconPlay(int[] icons)
    {
        for (int i = 0; i < icons.Length; i++)
        {
            int id = icons[i];
            if (sysProfileIcon.ContainsKey(id))
            {
                sysProfileIcon[id].have = true;
            }
        }
        dIcon data = new dIcon();
        for(int i=0;i<sysProfileIcon.Count;i++)
        {
            data = GetPlayerIcon(i + 1);
            if (!data.have) listEtcType.Add(new nAchivement(data));
        }
    }

    /// <summary>
    /// Owned titles are marked and their ability is applied through BuffMgr with the false flag.
    /// Unowned titles go into the list for their category; other categories are not listed. Ids are
    /// assumed to run from 1 to Count, and the lists are appended to, not cleared.
    /// </summary>
    public static void LoadPlayerTitlesPlay(int[] titles)
    {
        for (int i = 0; i < titles.Length; i++)
        {
            int id = titles[i];
            if (sysProfileTitle.ContainsKey(id))
            {
                sysProfileTitle[id].have = true;
                BuffMgr.Instance.AddTitleEfc(sysProfileTitle[id].abilityType, sysProfileTitle[id].abilityValue, false);
            }
        }
        dTitle data = new dTitle();
        for (int i = 0; i < sysProfileTitle.Count; i++)
        {
            data = GetPlayerTitle(i + 1);
            if (!data.have)
            {
                switch (data.category)
                {
                    case eContent.Battle:
                        listBattleType.Add(new nAchivement(data));
                        break;
                    case eContent.Equipment:
                        listEquipmentType.Add(new nAchivement(data));
                        break;
                    case eContent.Summon:
                        listSummonType.Add(new nAchivement(data));
                        break;
                    case eContent.Dungeon:
                        listDungeonType.Add(new nAchivement(data));
                        break;
                    case eContent.Etc:
                        listEtcType.Add(new nAchivement(data));
                        break;
                }
            }
        }
    }

    public static void LoadPlayerTotalRecordPlay(cTotalRecord record)
    {
        PlayerTotalRecord = record;
    }

    public static void LoadPlayerDailyRecordPlay(cDailyRecord record)
    {
        PlayerDailyRecord = record;
    }

    public static void LoadRewardEvnetPlay(cRewardEvent rewardEvent)
    {
        playEventReward = rewardEvent;
    }

    /// <summary>
    /// Copies only sid into the existing playEventReward, which must already be loaded.
    /// </summary>
    public static void SetPlayRewardEvent(cRewardEvent rewardEvent)
    {
        playEventReward.sid = rewardEvent.sid;
    }
    public static cRewardEvent GetPlayRewardEvent()
    {
        return playEventReward;
    }

    /// <summary>
    /// With localexclude true, the incoming object keeps the client's gold and goldUsed, and all
    /// other currencies come from playcurrency. The whole Goods object is then replaced, the UI
    /// refreshed and the result saved.
    /// </summary>
    public static void SetGoods(cGoodsData playcurrency, bool localexclude = true)
    {
        if (localexclude)
        {
            playcurrency.gold = Goods.gold;
            playcurrency.goldUsed = Goods.goldUsed;
        }

        Goods = playcurrency;
        GameUIMgr.SSetGoods();

        Goods.Save(PlayData.server);
    }

    /// <summary>
    /// Applies each reward to its store. propertyCount is a BigInteger cast to int for everything
    /// except gold. The playcurrency object is applied at the end.
    /// </summary>
    public static void AddGoods(nGoods[] result, cGoodsData playcurrency, bool blocalexclude = true)
    {
        if (result != null && result.Length > 0)
        {
            bool bret = false;
            for (int i = 0; i < result.Length; i++)
            {
                int ptype = result[i].propertyType;
                int pid = result[i].propertyId;
                BigInteger pcount = result[i].propertyCount;

                switch (ptype)
                {
                    case eRewardType.PRO_TYPE_ADREMOVE:
                        PlayData.adRemove = true;
                        break;
                    case eRewardType.PRO_TYPE_POINT:
                        switch (pid)
                        {
                            case eRewardType.POINT_ID_GOLD:
                                // Gold is added locally only when blocalexclude is true, because
                                // SetGoods then keeps the client gold. Example: a 500 gold reward
                                // with gold 1000 makes local gold 1500, and SetGoods copies 1500
                                // into playcurrency. With false, the server's gold value replaces
                                // it.
                                if (blocalexclude) AddGold(eGoodsGetUse.None, pcount); break;                            // 클라에서 gold는 서버에서 온거 제외하고 보정
                            // Diamond rewards change nothing here; the diamond totals come from
                            // playcurrency through SetGoods.
                            case eRewardType.POINT_ID_DIA: break;
                        }
                        break;
                    // gear
                    case eRewardType.PRO_TYPE_WEAPON: bret |= AddGearEquip(ptype, pid, (int)pcount); break;
                    case eRewardType.PRO_TYPE_CAPE: bret |= AddGearEquip(ptype, pid, (int)pcount); break;
                    case eRewardType.PRO_TYPE_HAT: bret |= AddGearEquip(ptype, pid, (int)pcount); break;
                    case eRewardType.PRO_TYPE_SHOES: bret |= AddGearEquip(ptype, pid, (int)pcount); break;
                    case eRewardType.PRO_TYPE_EARRING: bret |= AddGearEquip(ptype, pid, (int)pcount); break;
                    case eRewardType.PRO_TYPE_NECKLACE: bret |= AddGearEquip(ptype, pid, (int)pcount); break;
                    case eRewardType.PRO_TYPE_RING: bret |= AddGearEquip(ptype, pid, (int)pcount); break;
                    case eRewardType.PRO_TYPE_TREASURE: bret |= AddGearTreasure(pid, (int)pcount); break;
                    // pet
                    case eRewardType.PRO_TYPE_PET: bret |= AddPet(pid); break;
                    case eRewardType.PRO_TYPE_PET_PIECE: AddPetSpirit(pid, (int)pcount); break;

                    // dungeon
                    case eRewardType.PRO_TYPE_DUNGEON_TICKET_GOLD: PlayDgGold.ticket += (int)pcount; break;
                    case eRewardType.PRO_TYPE_DUNGEON_TICKET_PET: PlayDgPet.ticket += (int)pcount; break;
                    case eRewardType.PRO_TYPE_DUNGEON_TICKET_REIN: PlayDgReinStone.ticket += (int)pcount; break;
                    case eRewardType.PRO_TYPE_DUNGEON_TICKET_AWAK: PlayDgAwakenStone.ticket += (int)pcount; break;
                    case eRewardType.PRO_TYPE_DUNGEON_TICKET_GUARD: PlayDgRelic.ticket += (int)pcount; break;

                    // pvp
                    case eRewardType.PRO_TYPE_PVP_TICKET: if (pvpPlay != null) pvpPlay.ticket += (int)pcount; break;

                    // cosutume
                    case eRewardType.PRO_TYPE_COSTUME: bret |= AddCosCloth(pid); break;
                    case eRewardType.PRO_TYPE_WEAPON_SKIN: bret |= AddCosWeapon(pid); break;

                    // color
                    case eRewardType.PRO_TYPE_COLOR_HAIR: AddColor(2, pid, (int)pcount); break;
                    case eRewardType.PRO_TYPE_COLOR_EYE: AddColor(0, pid, (int)pcount); break;
                    case eRewardType.PRO_TYPE_COLOR_SKIN: AddColor(1, pid, (int)pcount); break;

                    // gear box
                    case eRewardType.PRO_TYPE_EQUIP_BOX: AddBox(pid, (int)pcount); break;

                    // icon, title
                    case eRewardType.PRO_TYPE_ICON: ProfileMgr.SGetIcon(pid); break;
                    case eRewardType.PRO_TYPE_TITLE: ProfileMgr.SGetTitle(pid); break;
                }
            }
        }

        // A null playcurrency leaves Goods as it is after the rewards are applied.
        if (playcurrency != null) SetGoods(playcurrency, blocalexclude);
    }

    /// <summary>
    /// Overwrites both gold values, as the server reports them, and saves.
    /// </summary>
    public static void SetGold(BigInteger curvalue, BigInteger usedvalue)
    {
        Goods.gold = curvalue; Goods.goldUsed = usedvalue;
        GameUIMgr.SSetGold(Goods.gold);

        Goods.Save(PlayData.server);
    }

    /// <summary>
    /// Raises gold only; goldUsed is not changed.
    /// </summary>
    public static void AddGold(eGoodsGetUse type, BigInteger addvalue)
    {
        Goods.gold += addvalue;
        GameUIMgr.SSetGold(Goods.gold);

        Goods.Save(PlayData.server);
    }
    /// <summary>
    /// Moves the amount from gold to goldUsed, with no floor. Example: gold 1000 minus 300 gives
    /// gold 700 and goldUsed +300.
    /// </summary>
    public static void SubGold(BigInteger subvalue)
    {
        Goods.gold -= subvalue;
        Goods.goldUsed += subvalue;
        GameUIMgr.SSetGold(Goods.gold);

        Goods.Save(PlayData.server);
    }

    public static void SetDia(int curvaluep, int curvaluef)
    {
        Goods.diaPaid = curvaluep; Goods.diaFree = curvaluef;
        GameUIMgr.SSetDia(Dia);

        Goods.Save(PlayData.server);
    }

    /// <summary>
    /// The totals are set from curvaluep and curvaluef, not computed from addvalue.
    /// </summary>
    public static void AddDia(int addvalue, int curvaluep, int curvaluef)
    {
        Goods.diaPaid = curvaluep; Goods.diaFree = curvaluef;
        GameUIMgr.SSetDia(Dia);

        Goods.Save(PlayData.server);
    }

    /// <summary>
    /// Spends free diamonds first, then paid ones. Example: free 30, paid 100, spend 50 gives free
    /// 0, paid 80. Nothing stops paid from going negative.
    /// </summary>
    public static void SubDia(int subvalue)
    {
        if (subvalue <= Goods.diaFree)
        {
            Goods.diaFree -= subvalue;
        }
        else
        {
            int subfree = subvalue - Goods.diaFree;
            Goods.diaFree = 0; Goods.diaPaid -= subfree;
        }
        GameUIMgr.SSetDia(Dia);

        Goods.Save(PlayData.server);
    }

    /// <summary>
    /// Server-side totals replace the local ones; subvalue is not subtracted here.
    /// </summary>
    public static void SubDia(int subvalue, int curvaluep, int curvaluef)
    {
        Goods.diaPaid = curvaluep; Goods.diaFree = curvaluef;
        GameUIMgr.SSetDia(Dia);

        Goods.Save(PlayData.server);
    }

    public static void SetLvPoint(int curvalue)
    {
        Goods.point = curvalue;
        GameUIMgr.SSetLvPoint(Goods.point);
        Goods.Save(PlayData.server);
    }

    /// <summary>
    /// Marks that data needs saving; OnSaveDataServer clears the flag.
    /// </summary>
    public static void AddLvPoint(int addvalue)
    {
        IsNeedDataSave = true;
        Goods.point += addvalue;
        GameUIMgr.SSetLvPoint(Goods.point);
        Goods.Save(PlayData.server);
    }

    /// <summary>
    /// Subtracts with no floor; callers must check the balance first.
    /// </summary>
    public static void SubLvPoint(int subvalue)
    {
        Goods.point -= subvalue;
        GameUIMgr.SSetLvPoint(Goods.point);
        Goods.Save(PlayData.server);
    }

    // SET STONE
    public static void SetEnhanceStone(int curvalue)
    {
        // Each stone type follows the same pattern: set, add or subtract the count, push it to the
        // UI, then save under PlayData.server.
        Goods.gearReinStone = curvalue;
        GameUIMgr.SSetEnhanceStone(Goods.gearReinStone);
        Goods.Save(PlayData.server);
    }

    public static void AddEnhanceStone(int addvalue)
    {
        Goods.gearReinStone += addvalue;
        GameUIMgr.SSetEnhanceStone(Goods.gearReinStone);
        Goods.Save(PlayData.server);
    }

    /// <summary>
    /// No floor check is made here, so the count can go below zero.
    /// </summary>
    public static void SubEnhanceStone(int subvalue)
    {
        Goods.gearReinStone -= subvalue;
        GameUIMgr.SSetEnhanceStone(Goods.gearReinStone);
        Goods.Save(PlayData.server);
    }

    public static void SetSkillStone(int curvalue)
    {
        Goods.skillReinStone = curvalue;
        GameUIMgr.SSetSkillStone(Goods.skillReinStone);
        Goods.Save(PlayData.server);
    }

    public static void AddSkillStone(int addvalue)
    {
        Goods.skillReinStone += addvalue;
        GameUIMgr.SSetSkillStone(Goods.skillReinStone);
        Goods.Save(PlayData.server);
    }

    public static void SubSkillStone(int subvalue)
    {
        Goods.skillReinStone -= subvalue;
        GameUIMgr.SSetSkillStone(Goods.skillReinStone);
        Goods.Save(PlayData.server);
    }

    /// <summary>
    /// Overwrites the awaken stone count with the given total and saves.
    /// </summary>
    public static void SetAwakenStone(int curvalue)
    {
        Goods.gearAwakenStone = curvalue;
        GameUIMgr.SSetAwakenStone(Goods.gearAwakenStone);
        Goods.Save(PlayData.server);
    }
    #endregion
}
