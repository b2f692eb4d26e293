/*
 * Carries game configuration as serializable objects. dGame holds per-platform min and max values,
 * coupon limits, an update window, a log level and a server clock. dConst holds tuning constants
 * with built-in defaults. dBox builds a fixed box table locally. nSystemData groups these with the
 * other system tables into one object. Unity's serializer does not store DateTime, so dGame uses
 * the serialization callbacks to carry its dates as strings. Rates throughout are integers scaled
 * so that RateMax (1,000,000) stands for 100%.
 */
using System;
using UnityEngine;
using System.Numerics;
using System.Globalization;

namespace TorbeLor
{
    /// <summary>
    /// constant value
    /// 서버 메모리에 배정된 상수 데이터
    /// </summary>
    [Serializable]
    public class dGame : ISerializationCallbackReceiver
    {
        public int aosMin;
        public int aosMax;
        public int iosMin;
        public int iosMax;
        public int oneMin;
        public int oneMax;

        public bool iosCouponEnable;

        public int aosCouponMax;
        public int iosCouponMax;
        public int oneCouponMax;

        public bool isUpdate;
        /// <summary>
        /// Each DateTime has a protected string twin marked SerializeField. Only the string goes
        /// into the serialized form, and the two callbacks copy values between the pair.
        /// </summary>
        public DateTime updateStartAt;
        [SerializeField] protected string _updateStartAt;
        public DateTime updateEndAt;
        [SerializeField] protected string _updateEndAt;
        public string updateMsg;
        public int logLevel;
        public DateTime serverTime;
        [SerializeField] protected string _serverTime;
        public bool isNotice;

        /// <summary>
        /// Runs before Unity writes the object. It formats each DateTime into its twin string with
        /// the invariant culture and the fixed pattern yyyy-MM-dd HH:mm:ss, so the text does not
        /// depend on the device locale. DateTime.Kind and fractional seconds are dropped, and a
        /// default DateTime becomes 0001-01-01 00:00:00.
        /// </summary>
        public void OnBeforeSerialize()
        {
            _updateStartAt = updateStartAt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            _updateEndAt = updateEndAt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            _serverTime = serverTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public void OnAfterDeserialize()
        {
            // Parses each twin string back with the same pattern. The text must match it exactly,
            // or ParseExact throws FormatException. A null or empty string leaves the DateTime
            // field as it was, which is DateTime.MinValue on a freshly created object.
            if(!string.IsNullOrEmpty( _updateStartAt)) updateStartAt = DateTime.ParseExact(_updateStartAt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // Clearing the string after the parse keeps a stale value from lingering;
            // OnBeforeSerialize refills it from the DateTime on the next write.
            _updateStartAt = null;
            if(!string.IsNullOrEmpty( _updateEndAt)) updateEndAt = DateTime.ParseExact(_updateEndAt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            _updateEndAt = null;
            if(!string.IsNullOrEmpty( _serverTime)) serverTime = DateTime.ParseExact(_serverTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            _serverTime = null;
        }
    }

    /// <summary>
    /// constant value
    /// 서버 메모리에 배정된 상수 데이터
    /// </summary>
    [Serializable]
    public class dConst : ISerializationCallbackReceiver
    {
        /// <summary>
        /// RateMax is the integer scale for rates, where 1,000,000 means 100%. For example,
        /// normalBoxRate = RateMax / 100 = 10,000 is the 1% noted beside it. RateMaxBi is the same
        /// scale as a BigInteger, for arithmetic on values too large for int or long.
        /// </summary>
        public const int RateMax = 1000000;
        public static readonly BigInteger RateMaxBi = new BigInteger(RateMax);

        public const int RateRound0 = 5000;
        public const int RateRound1 = 50000;
        
        /// <summary>
        /// These divisors live on the same scale. With RateDivideInt = 10,000, 5 * RateDivideInt =
        /// 50,000 is 5% of RateMax. With RateDivideLong = 100,000, 12 * RateDivideLong = 1,200,000
        /// is 1.2 times RateMax.
        /// </summary>
        public const float RateMaxFloat = RateMax;
        public const int RateDivideInt = 10000;
        public const int RateDivideInt1 = 1000;
        public const int RateDivideInt2 = 100;
        public const int RateDivideInt3 = 10;
        public const int RateDivideLong = 100000;
        public const int RangeDivide = 10000;

        /// <summary>
        /// The instance fields below take their defaults from field initializers. Deserialized data
        /// overwrites whichever fields it contains, and LocalData returns them untouched.
        /// </summary>
        public int stageMax = 50;
        public int stageTimeout = 50;
        public int gradeMax = 4;
        public int rarityMax = 7;

        /// <summary>
        /// 24 * 60 * 60 = 86,400 seconds, one day; offlineTimeStage just below is also in seconds.
        /// </summary>
        public int offlineTimeMax = 24 * 60 * 60;
        public int offlineTimeStage = 30;//초
        /// <summary>
        /// 50 * RateDivideInt = 500,000, which is 50% on the RateMax scale.
        /// </summary>
        public int offlineReward = 50 * RateDivideInt; //스테이지보상 퍼센트

        public int playerMaxLv = 500;
        public int playerLvExp = 25;
        /// <summary>
        /// 1,005,000 is 1.005 times RateMax.
        /// </summary>
        public int playerLvExpInc = 1005000;

        /// <summary>
        /// These multipliers are 12 or 14 times RateDivideLong, that is 1,200,000 or 1,400,000 on
        /// the RateMax scale.
        /// </summary>
        public int monEliteAtk = 12 * RateDivideLong;
        public int monEliteHp = 12 * RateDivideLong;
        public int monBossAtk = 14 * RateDivideLong;
        public int monBossHp = 14 * RateDivideLong;

        //아이템 뽑기
        public int normalBoxRate = RateMax / 100;//1% => 기어 상자
        public int gearBoxRate = 5 * RateDivideInt; //소환수 상자
        public int petBoxRate = 5 * RateDivideInt;
        public int irisRte = 5 * RateDivideInt;
        public int eventItemRate = 5 * RateDivideInt;

        //망치 사용량
        public int awakenChangeStonePrice = 10;
        public int awakenChangeStoneInc = 10;

        //포인트 초기화비용
        public int lvPointResetPrice = 1000;
        

        #region phase 2 & 3
        //장비 조각 해금 스테이지
        public int gearAccOpenStage = 1525;
        public int gearTreasureOpenStage = 1025;
        public int gearConsumeOpenStage = 0;

        //소환수 조각 해금 스테이지
        public int petOpenStage = 9950;

        public int gearComposePrice = 5;
        public int gearExtraChangeStonePrice = 500;

        public int gearTreasureSellPrice = 1;
        public int irisUsePrice = 5;

        public int petSpiritComposePrice = 5;
        public int petExtraChangeStonePrice = 2;

        /////////////////////// 버튼
        //장비 sell 버튼
        public int firstButtonEquip = 1;
        public int secondButtonEquip = 30;
        public int thirdButtonEquip = 100;
        public int fourthButtonEquip = 300;
        
        //유물 sell 버튼
        public int firstButtonTreasure = 1;
        public int secondButtonTreasure = 10;
        public int thirdButtonTreasure = 30;

        ///////////////////////
        /////////////////////// 가챠 가격 
        public int gachaWeaponPrice = 10;
        public int gachaArmorPrice = 10;
        public int gachaAccPrice = 10;
        public int gachaTreasurePrice = 30;
        ///////////////////////

        #endregion

        #region phase 4
        public int dungeonGoldOpenStage = 125;
        public int dungeonEnhanceStoneOpenStage = 225;
        public int dungeonPetOpenStage = 325;
        public int dungeonAwakenStoneOpenStage = 525;
        public int dungeonAwakenOpenStage = 250;

        public int dungeonPetStageMax = 10;

        public int colorComposeCount = 10;

        public int colorSlotMax = 6;

        public int colorSlotPrice = 100;

        public int pvpOpenStage = 2050;

        public int chatOpenStage = 110;

        public int nameChangePrice = 5000;
        public int nameChangeFree = 1;

        public int nameMin = 2;
        public int nameMax = 10;

        public int guardianExtraChangeStonePrice = 1;
        #endregion
        
        public int firstGradeEquipExp = 1;
        public int secondGradeEquipExp = 5;
        public int thirdGradeEquipExp = 25;
        public int fourthGradeEquipExp = 125;

        public int firstGradeAccExp = 1;
        public int secondGradeAccExp = 5;
        public int thirdGradeAccExp = 25;
        public int fourthGradeAccExp = 125;
        

        public int tripPeiceCnt = 5; // 여행 조각 갯수
        public int TripChapterMaxsize = 3; // 여행 챕터 갯수
        public int TripMaxsize = 6; // 여행 스테이지 갯수
        public int TripPieceMaxsize = 5; // 여행 퍼즐조각 갯수
        public int LifeChapterMaxsize = 2; // 라이프 챕터 갯수
        public int LifeMaxsize = 9; // 라이프 스테이지 갯수
        public int LifePieceMaxsize = 12; // 라이프 퍼즐조각 갯수

        //////////////////////////////////////////////////////////////
        public static dConst LocalData() // 보통은 여기서 그 안의 리스트 데이터들을 다 만드어준다. 
        {
            dConst ret = new dConst();
            return ret;
        }

        /// <summary>
        /// Both callbacks are empty, so every field serializes as it stands, with no conversion
        /// step.
        /// </summary>
        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
        }
    }

    [Serializable]
    public class dBox
    {
        public int id;
        public int rarity;
        public int grade;
        public string path;

        /// <summary>
        /// Builds a fixed table of 59 boxes: 28 with ids 1 to 28, 28 with ids 100 to 127, and three
        /// with ids 200, 300 and 301. In both ranges, every four consecutive ids share one rarity
        /// while grade cycles 1 to 4, so rarity runs from 1 to 7.
        /// </summary>
        public static dBox[] LocalDatas()
        {
            dBox[] list = new dBox[59];
            for(int i=0; i<28; ++i)
            {
                list[i] = new dBox();
                list[i].id = i + 1;
                // tmp is the zero-based offset in the range. For example, id 10 gives tmp 9,
                // rarity 9 / 4 + 1 = 3 and grade 9 % 4 + 1 = 2, and the path is built from "box"
                // and "3".
                int tmp = list[i].id - 1;
                list[i].rarity = tmp / 4 + 1;
                if(list[i].rarity > 7)
                    list[i].rarity = 7;
                list[i].grade = tmp % 4 + 1;
                list[i].path = FormatString.CombineAllString("box", list[i].rarity.ToString());
            }

            for(int i=28; i<56; ++i)
            {
                list[i] = new dBox();
                // Index i maps to id 72 + i, so i = 28 gives id 100, and subtracting 100 restarts
                // tmp at 0. For example, i = 33 gives id 105, tmp 5, rarity 2 and grade 2, with
                // the path built from "boxpet" and "2".
                list[i].id = 72 + i;
                int tmp = list[i].id - 100;
                list[i].rarity = tmp / 4 + 1;
                if(list[i].rarity > 7)
                    list[i].rarity = 7;
                list[i].grade = tmp % 4 + 1;
                list[i].path = FormatString.CombineAllString("boxpet", list[i].rarity.ToString());
            }

            // The last three entries set rarity 0 and leave grade at its default of 0. Each gets a
            // fixed path instead of one built from rarity.
            list[56] = new dBox();
            list[56].id = 200;
            list[56].path = "boxday";
            list[56].rarity = 0;

            list[57] = new dBox();
            list[57].id = 300;
            list[57].path = "iris";
            list[57].rarity = 0;

            list[58] = new dBox();
            list[58].id = 301;
            list[58].path = "boxcolor";
            list[58].rarity = 0;

            return list;
        }

    }

    /// <summary>
    /// 서버 게임 데이터 메모리
    /// </summary>
    [Serializable]
    public class nSystemData
    {
        ///////////////////////////////////////////////////////////
        /// Const
        ///////////////////////////////////////////////////////////
        public dConst constData;

        ///////////////////////////////////////////////////////////
        /// Upgrade Box
        ///////////////////////////////////////////////////////////
        public dBox[] sysBox;

        ///////////////////////////////////////////////////////////
        /// Sys Content Structure
        ///////////////////////////////////////////////////////////

        public dArea[] sysArea;
        public dMonster[] sysMonster;

        //////////////////////////////////////////
        /// Upgrade Background
        //////////////////////////////////////////
        public dBg[] sysBackground;

        //////////////////////////////////////////
        /// Upgrade Extra
        //////////////////////////////////////////
        public dExtraRarity[] sysExtraRarity;
        public dExtraAbility[] sysExtra;

        //////////////////////////////////////////
        /// Upgrade Char Stat
        //////////////////////////////////////////
        public dCharStat[] sysCharEnhanceGold;
        public dCharStat[] sysCharEnhancePoint;

        //////////////////////////////////////////
        /// Upgrade Gear
        //////////////////////////////////////////
        public dGear[] sysGearWeapon;
        public dGear[] sysGearHat;
        public dGear[] sysGearCape;
        public dGear[] sysGearShoes;
        public dGear[] sysGearNecklace;
        public dGear[] sysGearRing;
        public dGear[] sysGearEarring;
        public dAwaken[] sysGearAwaken;
        public dTotalLvValue[] sysGearEnhance;

        public dTreasure[] sysGearTreasure;
        public nProps sysGearTreasureEnhance;

        //////////////////////////////////////////
        /// Dungeon Skill
        //////////////////////////////////////////
        public dSkillPassive[] sysCharSkillPassive;
        public dSkillActive[] sysCharSkillActive;
        public dAwaken[] sysCharSkillAwaken;
        public dTotalLvValue[] sysCharSkillEnhance;

        //////////////////////////////////////////
        /// Upgrade Awaken Reward
        //////////////////////////////////////////
        public dDungeonInfo sysDgGold;
        public dDungeonInfo sysDgReinStone;
        public dDungeonInfo sysDgPet;
        public dDungeonInfo sysDgAwakenStone;
        public dDungeonInfo sysDgAwaken;
        public dDungeonInfo sysDgRelic;

        public dAwakenReward[] sysAwaken;
        public dDungeonInfo[] sysDgGuardian;
        public dSysGuardian[] sysGuardian;

        //////////////////////////////////////////
        /// Upgrade Relic
        //////////////////////////////////////////
        public dSysRelic[] sysRelic;
        public dSysRelicEnhanceProp sysRelicEnhance;

        //////////////////////////////////////////
        /// Upgrade Pet
        //////////////////////////////////////////
        public dPet[] sysPet;
        public dAwaken[] sysPetAwaken;
        public dTotalLvValue[] sysPetEnhance;

        //////////////////////////////////////////
        /// Upgrade Color
        //////////////////////////////////////////
        public dColor[] sysColor;

        //////////////////////////////////////////
        /// Upgrade Outfit
        //////////////////////////////////////////
        public dCostume[] sysCostumeOutfit;
        public dCostume[] sysCostumeWeapon;         //무기는 무기마다 달라
        public dCostumeSet[] sysCostumeOutfitSet;
        public dCostumeSet[] sysCostumeWeaponSet;

        //////////////////////////////////////////
        /// Upgrade Gear Gacha
        //////////////////////////////////////////
        public dGachaLevel[] sysGachaWeaponCount;
        /// <summary>
        /// Each gacha family pairs a dGachaLevel[] count table with an int[] grade table; the Armor
        /// and Acc pairs below follow the same layout.
        /// </summary>
        public int[] sysGachaWeaponGrade;

        public dGachaLevel[] sysGachaArmorCount;
        public int[] sysGachaArmorGrade;

        public dGachaLevel[] sysGachaAccCount;
        public int[] sysGachaAccGrade;

        //////////////////////////////////////////
        /// dShop
        //////////////////////////////////////////
        public dShop[] sysShop;

        //////////////////////////////////////////
        /// dPass
        //////////////////////////////////////////
        public dPass[] sysPass;

        //////////////////////////////////////////
        /// Upgrade Ad Buff
        //////////////////////////////////////////
        public dAdBuff[] sysBuff;

        //////////////////////////////////////////
        /// Upgrade Attend
        //////////////////////////////////////////
        public dAttend[] sysAttend;

        //////////////////////////////////////////
        /// Upgrade PVP 
        //////////////////////////////////////////
        public dPvp sysPvp;

        //////////////////////////////////////////
        /// Upgrade Profile 
        //////////////////////////////////////////
        public dTitle[] sysProfileTitle;
        public dIcon[] sysProfileIcon;

        //////////////////////////////////////////
        /// Quest
        //////////////////////////////////////////
        public dQuest[] sysQuestDaily;
        public dQuest[] sysQuestRepeat;
        public dQuest[] sysQuestEvent;
        public dMission[] sysQuestMission;

        public dNotice[] sysNotice;

        //apk chat notice
        public dChatNotice[] sysNoticeChat;

        //////////////////////////////////////////
        /// Raise
        //////////////////////////////////////////
        public dEvent[] sysEvent;
        public dEventInfo sysEventTrade;
        public dEventInfo sysEventRaise;
        public dEventInfo sysEventRoulette;
        public dRewardEvent sysEventReward;
    }
}
