// Stand-in for the game server's storage: the one account it serves, in memory, seeded from account.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;
using TorbeLor;

namespace GameServer
{
    /// <summary>
    /// A reward as written in the data file.
    /// </summary>
    public class SeedReward
    {
        public int type;
        public int id;
        public string count = "0";
    }

    public class SeedMail
    {
        public string id;
        public string header = "";
        public string title = "";
        public int days = 30;
        public List<SeedReward> rewards = new List<SeedReward>();
    }

    public class SeedCoupon
    {
        public string code;
        public List<SeedReward> rewards = new List<SeedReward>();
    }

    public class SeedNotice
    {
        public string title = "";
        public string msg = "";
        public int days = 30;
    }

    /// <summary>
    /// The account's starting currencies (cGoodsData's field names; gold as a decimal string).
    /// </summary>
    public class SeedCurrency
    {
        public int diaPaid;
        public int diaFree;
        public string gold = "0";
        public int point;
        public int gearReinStone;
        public int skillReinStone;
        public int gearAwakenStone;
        public int skillAwakenStone;
        public int changeStone;
        public int pudding;
        public int condMight;
        public int gachaWeapon;
        public int gachaArmor;
        public int gachaAcc;
        public int gachaTreasure;
        public int mileage;
    }

    /// <summary>
    /// The version gate and maintenance fields of game/info (dGame; dates as yyyy-MM-dd HH:mm:ss).
    /// </summary>
    public class SeedGameInfo
    {
        public int aosMin = 1;
        public int aosMax = 1;
        public int iosMin = 1;
        public int iosMax = 1;
        public int oneMin = 1;
        public int oneMax = 1;
        public bool iosCouponEnable = true;
        public int aosCouponMax = 1;
        public int iosCouponMax = 1;
        public int oneCouponMax = 1;
        public bool isUpdate;
        public bool isNotice;
        public string updateStartAt = "2020-01-01 00:00:00";
        public string updateEndAt = "2020-01-01 00:00:00";
        public string updateMsg = "";
        public int logLevel;
    }

    /// <summary>
    /// The data file (account.json).
    /// </summary>
    public class AccountSeed
    {
        public string masterCode = "M0001";
        public int[] servers = new int[0];
        public SeedCurrency currency = new SeedCurrency();
        public List<SeedMail> mails = new List<SeedMail>();
        public List<SeedCoupon> coupons = new List<SeedCoupon>();
        public List<SeedNotice> notices = new List<SeedNotice>();
        public SeedGameInfo gameInfo = new SeedGameInfo();
        /// <summary>
        /// Event items held at the start: trade, roulette, raise.
        /// </summary>
        public int[] eventItems = new int[3];
        /// <summary>
        /// Progress of the passes by id (1, 2, …) at the start, for those the client reads from the
        /// server (monster-count passes; level and stage passes follow the play data).
        /// </summary>
        public int[] passProgress = new int[0];
        /// <summary>
        /// The last stage cleared at the start (0: none), e.g. 1025 opens the treasures
        /// (gearTreasureOpenStage).
        /// </summary>
        public int clearStage;
        /// <summary>
        /// The stage played at the start (area * 100 + stage), and the seconds a stage lasts.
        /// </summary>
        public int curStage = 101;
        public int stageTimeout = 200;
        /// <summary>
        /// The active skills in the first skill preset at the start (-1: an empty slot; none: all empty).
        /// </summary>
        public int[] skillPreset = new int[0];
        /// <summary>
        /// Treasures owned at the start, each [id, level, spare copies].
        /// </summary>
        public int[][] treasures = new int[0][];
        /// <summary>
        /// PvP tickets held at the start.
        /// </summary>
        public int pvpTickets;
        /// <summary>
        /// The awaken dungeon level to clear next at the start (1: none cleared), e.g. 3: levels 1
        /// and 2 cleared, so two awaken slots may open.
        /// </summary>
        public int awakenDungeon = 1;
        /// <summary>
        /// The other players of the PvP ranking, and the points a fight wins or loses.
        /// </summary>
        public List<SeedPvpPlayer> pvpPlayers = new List<SeedPvpPlayer>();
        public int pvpWinPoint = 50;
        public int pvpLosePoint = 20;
        /// <summary>
        /// The chat notices (sysNoticeChat, game/noticechat).
        /// </summary>
        public List<string> chatNotices = new List<string>();
    }

    /// <summary>
    /// The character on one server: its play rows as game/play sends them, and what only the server
    /// keeps (mailbox, used coupons, attendance boards, mission step).
    /// </summary>
    public class Slot
    {
        public nPlayData Play;
        public List<dMail> Mails = new List<dMail>();
        public List<dMail> PastMails = new List<dMail>();
        public HashSet<string> UsedCoupons = new HashSet<string>();
        /// <summary>
        /// Attendance boards by attendType - 1 (ten days, repeat, seven days).
        /// </summary>
        public cAttend[] Attends;
        /// <summary>
        /// The next mission (1-based key of sysQuestMission).
        /// </summary>
        public int Mission = 1;
        public int Renames;
        /// <summary>
        /// The day (UTC) the daily quests were last started over.
        /// </summary>
        public DateTime Day;
        /// <summary>
        /// The PvP opponent pvp/spec picked (an index of pvpPlayers, -1: none), and whether
        /// pvp/join entered the fight against it.
        /// </summary>
        public int PvpOpponent = -1;
        public bool PvpJoined;
        /// <summary>
        /// The dungeon level entered and not yet ended, by request path and guardian (Api.Dungeon).
        /// </summary>
        public Dictionary<string, int> DungeonRuns = new Dictionary<string, int>();
    }

    public class AccountState
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        public AccountSeed Seed;
        public nSystemData System;
        public readonly Dictionary<int, Slot> Slots = new Dictionary<int, Slot>();
        /// <summary>
        /// The server of the last game/login.
        /// </summary>
        public int CurrentServer = 1;
        public Random Rng = new Random();

        /// <summary>
        /// GAME_SERVER_DATA, else stubs/GameServer/account.json found upwards from the current
        /// directory or the program's folder, else account.json beside the program.
        /// </summary>
        public static string FindDataFile()
        {
            string file = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
            if (!string.IsNullOrEmpty(file)) return file;
            string rel = Path.Combine("stubs", "GameServer", "account.json");
            return GameServerHost.FindUp(rel, Directory.GetCurrentDirectory())
                ?? GameServerHost.FindUp(rel, AppContext.BaseDirectory)
                ?? Path.Combine(AppContext.BaseDirectory, "account.json");
        }

        public static AccountState Load(string file)
        {
            AccountSeed seed = file != null && File.Exists(file)
                ? JsonConvert.DeserializeObject<AccountSeed>(File.ReadAllText(file))
                : new AccountSeed();
            return new AccountState(seed ?? new AccountSeed());
        }

        public AccountState(AccountSeed seed)
        {
            Seed = seed;
            System = BuildSystem();
            foreach (int s in seed.servers) NewSlot(s);
        }

        public Slot Current { get { return GetSlot(CurrentServer); } }

        /// <summary>
        /// The character on that server, made new on first use.
        /// </summary>
        public Slot GetSlot(int server)
        {
            if (server <= 0) server = CurrentServer;
            Slot slot;
            if (!Slots.TryGetValue(server, out slot)) slot = NewSlot(server);
            return slot;
        }

        public static DateTime Now()
        {
            DateTime now = DateTime.UtcNow;
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }

        public static DateTime ParseDate(string s)
        {
            return DateTime.ParseExact(s, DateFormat, global::System.Globalization.CultureInfo.InvariantCulture);
        }

        public dGame GameInfo()
        {
            SeedGameInfo g = Seed.gameInfo;
            dGame ret = new dGame();
            ret.aosMin = g.aosMin; ret.aosMax = g.aosMax;
            ret.iosMin = g.iosMin; ret.iosMax = g.iosMax;
            ret.oneMin = g.oneMin; ret.oneMax = g.oneMax;
            ret.iosCouponEnable = g.iosCouponEnable;
            ret.aosCouponMax = g.aosCouponMax; ret.iosCouponMax = g.iosCouponMax; ret.oneCouponMax = g.oneCouponMax;
            ret.isUpdate = g.isUpdate;
            ret.isNotice = g.isNotice;
            ret.updateStartAt = ParseDate(g.updateStartAt);
            ret.updateEndAt = ParseDate(g.updateEndAt);
            ret.updateMsg = g.updateMsg ?? "";
            ret.logLevel = g.logLevel;
            ret.serverTime = Now();
            return ret;
        }

        public dNotice[] Notices()
        {
            dNotice[] ret = new dNotice[Seed.notices.Count];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dNotice();
                ret[i].title = Seed.notices[i].title ?? "";
                ret[i].msg = Seed.notices[i].msg ?? "";
                ret[i].endAt = Now().AddDays(Seed.notices[i].days);
            }
            return ret;
        }

        public static nReward Reward(SeedReward r)
        {
            nReward ret = new nReward();
            ret.rewardType = r.type;
            ret.rewardId = r.id;
            ret.rewardCount = BigInteger.Parse(string.IsNullOrEmpty(r.count) ? "0" : r.count);
            return ret;
        }

        public static nReward Reward(int itype, int iid, BigInteger icount)
        {
            nReward ret = new nReward();
            ret.rewardType = itype;
            ret.rewardId = iid;
            ret.rewardCount = icount;
            return ret;
        }

        private static nReward[] Rewards(List<SeedReward> list)
        {
            nReward[] ret = new nReward[list == null ? 0 : list.Count];
            for (int i = 0; i < ret.Length; i++) ret[i] = Reward(list[i]);
            return ret;
        }

        public static nReward[] CouponRewards(SeedCoupon c)
        {
            return Rewards(c.rewards);
        }

        ////////////////////////////////////////////////////////////////////////////////////////////
        // game/system: the game's own local tables (DataHandler.InitLocalData's factories)

        // GetArea reads row (area-1)*50 + stage-1, and the last row for a stage past the table (DataHandler.CostumeStage.cs:758-768):
        // 10 areas of 50 rows, each like the local row it repeats, with gentle stats (atk >= 1: a monster with atk 0 walks onto the hero, IVCharacter.cs:96-101)
        // and fixed waves, 3 to 5 in turn (the local rows draw theirs at random).
        private static dArea[] PlayableAreas(dArea[] local)
        {
            dArea[] rows = new dArea[500];
            for (int k = 0; k < rows.Length; k++)
            {
                dArea a = JsonConvert.DeserializeObject<dArea>(JsonConvert.SerializeObject(local[k % local.Length]));
                a.id = k + 1;
                a.atk = 1 + k / 5;
                a.hp = 1 + k;
                a.gold = 5 * (k + 1);
                a.exp = 10 * (k + 1);
                a.wave = 3 + k % 3;
                rows[k] = a;
            }
            return rows;
        }

        private nSystemData BuildSystem()
        {
            nSystemData s = new nSystemData();
            s.constData = dConst.LocalData();
            // Playable by a new hero (atk 10, hp 102): the exp curve has one block per 1000 levels (DataHandler.Fields.cs:418-424;
            // the local 500 leaves it empty and GetPlayerExpRate divides by zero), and 3-5 waves of 50 monsters take about 2 minutes.
            s.constData.playerMaxLv = 9999;
            s.constData.stageTimeout = Seed.stageTimeout;
            s.sysBox = dBox.LocalDatas();
            s.sysArea = PlayableAreas(dArea.LocalDatas());
            s.sysMonster = dMonster.LocalDatas();
            s.sysBackground = dBg.LocalBg();
            s.sysExtraRarity = dExtraRarity.LocalDatas();
            s.sysExtra = dExtraAbility.LocalDatas();
            s.sysCharEnhanceGold = dCharStat.LocalStats();
            s.sysCharEnhancePoint = dCharStat.LocalLvPoints();

            s.sysGearWeapon = dGear.LocalDatas();
            s.sysGearHat = dGear.LocalDatas();
            s.sysGearCape = dGear.LocalDatas();
            s.sysGearShoes = dGear.LocalDatas();
            s.sysGearNecklace = dGear.LocalDatas();
            s.sysGearRing = dGear.LocalDatas();
            s.sysGearEarring = dGear.LocalDatas();
            s.sysGearAwaken = dAwaken.LocalDatas();
            s.sysGearEnhance = dTotalLvValue.LocalDatas();
            s.sysGearTreasure = dTreasure.LocalDatas();
            s.sysGearTreasureEnhance = nProps.LocalData();

            s.sysCharSkillPassive = dSkillPassive.LocalDatas();
            s.sysCharSkillActive = dSkillActive.LocalDatas();
            s.sysCharSkillAwaken = dAwaken.LocalDatas();
            s.sysCharSkillEnhance = dTotalLvValue.LocalDatas();

            s.sysAwaken = dAwakenReward.LocalDatas();
            s.sysGuardian = dSysGuardian.LocalDatas();
            s.sysRelic = dSysRelic.LocalDatas();
            s.sysRelicEnhance = dSysRelicEnhanceProp.LocalData();

            s.sysPet = dPet.LocalDatas();
            s.sysPetAwaken = dAwaken.LocalDatas();
            s.sysPetEnhance = dTotalLvValue.LocalDatas();
            s.sysColor = dColor.LocalDatas();
            s.sysCostumeOutfit = dCostume.LocalClothes();
            s.sysCostumeWeapon = dCostume.LocalWeapons();
            s.sysCostumeOutfitSet = dCostumeSet.LocalClothes();
            s.sysCostumeWeaponSet = dCostumeSet.LocalWeapons();

            s.sysGachaWeaponCount = dGachaLevel.LocalDatas();
            s.sysGachaWeaponGrade = tLocalDatas.LocalGachaGrades();
            s.sysGachaArmorCount = dGachaLevel.LocalDatas();
            s.sysGachaArmorGrade = tLocalDatas.LocalGachaGrades();
            s.sysGachaAccCount = dGachaLevel.LocalDatas();
            s.sysGachaAccGrade = tLocalDatas.LocalGachaGrades();

            s.sysShop = dShop.LocalDatas();
            s.sysPass = dPass.LocalDatas();
            s.sysBuff = dAdBuff.LocalData();
            s.sysAttend = Attends();
            s.sysPvp = dPvp.LocalData();
            s.sysProfileTitle = dTitle.localDatas();
            s.sysProfileIcon = dIcon.localDatas();

            s.sysQuestDaily = dQuest.localDatasDaily();
            s.sysQuestRepeat = dQuest.localDatasRepeat();
            s.sysQuestEvent = EventQuests();
            s.sysQuestMission = dMission.LocalDatas();
            s.sysNotice = Notices();
            s.sysNoticeChat = Seed.chatNotices.ConvertAll(m => new dChatNotice { msg = m }).ToArray();

            s.sysEvent = dEvent.LocalDatas();
            s.sysEventTrade = dEventInfo.LocalDatas();
            s.sysEventRaise = dEventInfo.LocalDatas();
            s.sysEventRoulette = dEventInfo.LocalDatas();
            s.sysEventReward = dRewardEvent.LocalData();
            Api.SetDungeons(s);
            return s;
        }

        /// <summary>
        /// The client reads one board per AttendType (ten days, repeat, seven days), by index; the
        /// local factory has two boards of one day, so each board here gets its days (the repeat
        /// board's 14, AttendMgr.cs:143) and only the repeat board starts over.
        /// </summary>
        private static dAttend[] Attends()
        {
            int[] days = { 10, 14, 7 };
            dAttend[] ret = new dAttend[days.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = dAttend.LocalData(i + 1);
                ret[i].isRepeat = i == 1;
                ret[i].rewards = new AttendReward[days[i]];
                for (int d = 0; d < days[i]; d++)
                {
                    ret[i].rewards[d] = new AttendReward();
                    ret[i].rewards[d].day = d + 1;
                    ret[i].rewards[d].rewards = new nReward[] { d % 2 == 0 ? Reward(100, 3, 50 * (d + 1)) : Reward(100, 11, 10000 * (d + 1)) };
                }
            }
            return ret;
        }

        /// <summary>
        /// The event quests of day 1 (no local factory exists): one row per cQuestEvent, the first
        /// the day's all-clear quest (the client reads a day's first quest as its all-clear panel),
        /// cleared by clearing the six others.
        /// </summary>
        private static dQuest[] EventQuests()
        {
            eCondition[] conds = { eCondition.EventQuestDayClear, eCondition.MonsterCnt, eCondition.PlayTimeM, eCondition.StageClear, eCondition.EnhanceGoldAll, eCondition.GachaAll, eCondition.PlayAtttend };
            int[] values = { 6, 10, 1, 102, 10, 10, 1 };
            dQuest[] ret = new dQuest[conds.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dQuest();
                ret[i].id = i + 1;
                ret[i].day = 1;
                ret[i].condType = conds[i];
                ret[i].condValue = values[i];
                ret[i].rewards = new nReward[] { Reward(100, 3, 50) };
            }
            return ret;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////
        // game/play: a new player's state on a server

        private Slot NewSlot(int server)
        {
            Slot slot = new Slot();
            slot.Play = NewPlay(server);
            DateTime now = Now();
            slot.Day = now.Date;
            foreach (SeedMail m in Seed.mails)
            {
                dMail mail = new dMail();
                mail.id = m.id;
                mail.header = m.header ?? "";
                mail.title = m.title ?? "";
                mail.rewards = Rewards(m.rewards);
                mail.endAt = now.AddDays(m.days);
                mail.readAt = DateTime.MinValue;
                slot.Mails.Add(mail);
            }
            slot.Attends = new cAttend[System.sysAttend.Length];
            for (int i = 0; i < slot.Attends.Length; i++)
            {
                slot.Attends[i] = new cAttend();
                slot.Attends[i].attendType = i + 1;
                slot.Attends[i].attendAt = DateTime.MinValue;
            }
            slot.Play.mailCount = slot.Mails.Count;
            Slots[server] = slot;
            return slot;
        }

        private nPlayData NewPlay(int server)
        {
            nSystemData s = System;
            nPlayData p = new nPlayData();
            p.playUser = new cPlayData();
            p.playUser.server = server;
            p.playUser.curStage = Seed.curStage;
            if (Seed.skillPreset.Length > 0) p.playUser.skillPresets[0] = Seed.skillPreset;
            // Level 1 is where summons start: no level reward waits for it.
            p.playUser.gachaWeaponReward = p.playUser.gachaArmorReward = p.playUser.gachaAccReward = 1;
            p.playUser.lastTime = Now();
            p.playCurrency = Currency(Seed.currency);
            p.playCostumeInfo = new cPlayCostume();
            p.playAwaken = cAwakenData.LocalData();
            p.playBox = new nIdCnt[0];
            p.playProfileIcon = new int[] { 1 };
            p.playProfileTitle = new int[0];

            int gears = s.sysGearWeapon.Length;
            p.playGearWeapon = nIdLvInfo.LocalDatas(gears);
            p.playGearCape = nIdLvInfo.LocalDatas(gears);
            p.playGearHat = nIdLvInfo.LocalDatas(gears);
            p.playGearShoes = nIdLvInfo.LocalDatas(gears);
            p.playGearNecklace = nIdLvInfo.LocalDatas(gears);
            p.playGearRing = nIdLvInfo.LocalDatas(gears);
            p.playGearEarring = nIdLvInfo.LocalDatas(gears);
            p.playGearTreasure = nIdLvInfo.LocalDatas(s.sysGearTreasure.Length);
            p.playCharSkillPassive = nIdLvInfo.LocalSkills(s.sysCharSkillPassive.Length);
            p.playCharSkillActive = nIdLvInfo.LocalSkills(s.sysCharSkillActive.Length);
            p.playPet = nIdLvInfo.LocalDatas(s.sysPet.Length);

            p.playCostumeOutfit = tLocalDatas.LocalDatas(s.sysCostumeOutfit.Length);
            p.playCostumeWeapon = tLocalDatas.LocalDatas(s.sysCostumeWeapon.Length);
            p.playColorHair = new nIdCnt[0];
            p.playColorTop = new nIdCnt[0];
            p.playColorEye = new nIdCnt[0];
            p.playCharEnhanceGold = nIdLv.LocalCharStats();
            p.playCharEnhancePoint = nIdLv.LocalCharLvPoints();

            p.playDgGold = cPlayerDungeonInfo.LocalData();
            p.playDgReinStone = cPlayerDungeonInfo.LocalData();
            p.playDgPet = cPlayerDungeonInfo.LocalData();
            p.playDgAwakenStone = cPlayerDungeonInfo.LocalData();
            p.playDgAwaken = cPlayerDungeonInfo.LocalData();
            p.playDgAwaken.lv = Seed.awakenDungeon;
            p.playDgGuardian = cPlayerDungeonInfo.LocalDatas();
            p.playDgRelic = cPlayerDungeonInfo.LocalData();
            p.playGuardian = cPlayGuardian.LocalDatas();
            p.playRelic = cPlayRelic.LocalDatas();
            p.playShop = sShopPlay.LocalDatas();
            p.playPass = sPassPlay.LocalDatas();
            for (int i = 0; i < p.playPass.Length && i < Seed.passProgress.Length; i++) p.playPass[i].progress = Seed.passProgress[i];
            p.playBuff = cAdBuffLevel.LocalData();
            p.playAttend = cAttend.Localdatas();
            p.playPvp = new cPvpPlay { ticket = Seed.pvpTickets };
            p.rankPvp = new dPvpRank();
            p.playRecordTotal = cTotalRecord.LocalData();
            p.playRecordTotal.missionLv = 1;    // the first guide mission (sysQuestMission keys start at 1, as Slot.Mission)
            p.playRecordDaily = cDailyRecord.LocalData();

            p.playQuestDaily = cQuestDaily.LocalDatas();
            p.playQuestRepeat = cQuestRepeat.LocalDatas();
            p.playQuestEvent = cQuestEvent.LocalDatas();
            p.playQuestEventAttend = cQuestAttend.Localdatas();
            p.dgPreset = cDungeonPreset.LocalData();

            p.playEventTrade = cEventItem.LocalDatas();
            p.playEventRaise = cEventItem.LocalDatas();
            p.playEventRoulette = cEventItem.LocalDatas();
            p.playEventReward = cRewardEvent.LocalData();
            p.playEventTrade.item = Seed.eventItems[0];
            p.playEventRoulette.item = Seed.eventItems[1];
            p.playEventRaise.item = Seed.eventItems[2];
            p.playUser.clearStage = Seed.clearStage;
            foreach (int[] t in Seed.treasures)
            {
                nIdLvInfo row = Array.Find(p.playGearTreasure, x => x.sid == t[0]);
                if (row != null) { row.have = true; row.lv = t[1]; row.cnt = t[2]; }
            }
            return p;
        }

        private static cGoodsData Currency(SeedCurrency c)
        {
            cGoodsData g = new cGoodsData();
            g.diaPaid = c.diaPaid;
            g.diaFree = c.diaFree;
            g.gold = BigInteger.Parse(string.IsNullOrEmpty(c.gold) ? "0" : c.gold);
            g.point = c.point;
            g.gearReinStone = c.gearReinStone;
            g.skillReinStone = c.skillReinStone;
            g.gearAwakenStone = c.gearAwakenStone;
            g.skillAwakenStone = c.skillAwakenStone;
            g.changeStone = c.changeStone;
            g.pudding = c.pudding;
            g.condMight = c.condMight;
            g.gachaWeapon = c.gachaWeapon;
            g.gachaArmor = c.gachaArmor;
            g.gachaAcc = c.gachaAcc;
            g.gachaTreasure = c.gachaTreasure;
            g.mileage = c.mileage;
            g.lastTime = Now();
            return g;
        }
    }
}
