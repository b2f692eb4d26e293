// Stand-in for the game server's dungeon endpoints (dg/{kind}, guardian/dg) and the dungeons of its game/system.
using System;
using System.Collections.Generic;
using System.Numerics;
using TorbeLor;

namespace GameServer
{
    public static partial class Api
    {
        /// <summary>
        /// The dungeons of game/system, each as its kind is played (InitMonDungeon, BattleMgr.Monsters.cs:205-298,
        /// loads one normal monster and the boss for gold and relic, five normals for the enhance stone kind,
        /// two normals, an elite and the boss for pets, one for the awaken stone boss, three for awaken):
        /// its open stage, waves, time, monsters at level n, and rewards of its own goods.
        /// </summary>
        public static void SetDungeons(nSystemData s)
        {
            int[] none = new int[0];
            s.sysDgGold = DungeonRow(1, 1, 3, 60, 102, new[] { 1 }, new[] { 5 }, new[] { 9 }, 10, 3, 15, 0,
                n => new[] { AccountState.Reward(100, eRewardType.POINT_ID_GOLD, 2000 * n) });
            // One monster a wave, each tougher (monHp + hpInc * wave, no attack: BattleMgr.SkillsAndBackground.cs:35): the enhance stones.
            s.sysDgReinStone = DungeonRow(2, 2, 5, 120, 103, new[] { 1, 3, 5, 6, 9 }, none, none, 10, 0, 10, 3,
                n => new[] { AccountState.Reward(100, 13, 50 * n) });
            s.sysDgAwaken = DungeonRow(5, 2, 2, 60, 104, new[] { 6, 7, 8 }, none, none, 6, 4, 30, 0, n => new nReward[0]);
            // Every fifth level ends with the boss, the others with the elite (BattleMgr.Summon.cs:388); two areas of 10.
            s.sysDgPet = DungeonRow(3, 1, 3, 60, 105, new[] { 3, 4 }, new[] { 5 }, new[] { 9 }, 2 * s.constData.dungeonPetStageMax, 3, 15, 0,
                n => new[] { AccountState.Reward(100, 16, 10 * n), AccountState.Reward(eRewardType.PRO_TYPE_PET_PIECE, 1, n) });
            // One boss (the first normal monster in the awaken boss slot): the awaken stones.
            s.sysDgAwakenStone = DungeonRow(4, 2, 1, 60, 106, new[] { 9 }, none, none, 10, 5, 100, 0,
                n => new[] { AccountState.Reward(100, 14, 5 * n) });
            s.sysDgRelic = DungeonRow(7, 1, 3, 60, 107, new[] { 2 }, none, new[] { 7 }, 10, 3, 15, 0,
                n => new[] { AccountState.Reward(100, 19, 10 * n) });
            // A guardian dungeon for each guardian, a level for each of its levels: one boss (the first normal monster).
            s.sysDgGuardian = new dDungeonInfo[s.sysGuardian.Length];
            for (int i = 0; i < s.sysGuardian.Length; i++)
                s.sysDgGuardian[i] = DungeonRow(s.sysGuardian[i].guardianType, 2, 1, 60, 0, new[] { 8 }, none, none, s.sysGuardian[i].levels.Length, 5, 100, 0, n => new nReward[0]);
        }

        /// <summary>
        /// Levels 1..levels: level n's monsters at atk * n and hp * n (and hpInc * n more each wave, for
        /// the kind that adds it), its rewards from rewards(n).
        /// </summary>
        private static dDungeonInfo DungeonRow(int id, int bg, int wave, int timeOut, int openStage, int[] normal, int[] epic, int[] boss, int levels, int atk, int hp, int hpInc, Func<int, nReward[]> rewards)
        {
            dDungeonInfo d = new dDungeonInfo();
            d.id = id;
            d.bgId = bg;
            d.wave = wave;
            d.openStage = openStage;
            d.timeOut = timeOut;
            d.monsterNormal = normal;
            d.monsterEpic = epic;
            d.monsterBoss = boss;
            d.diffs = new nDiffs[levels];
            for (int n = 1; n <= levels; n++)
            {
                d.diffs[n - 1] = new nDiffs();
                d.diffs[n - 1].id = n;
                d.diffs[n - 1].monAtk = atk * n;
                d.diffs[n - 1].monHp = hp * n;
                d.diffs[n - 1].hpInc = hpInc * n;
                d.diffs[n - 1].rewards = rewards(n);
            }
            return d;
        }

        /// <summary>
        /// Entry into level lv (at most the next one to clear) takes a ticket (the awaken and guardian
        /// dungeons take none); the clear of the level entered raises the dungeon's level and pays the
        /// level's rewards at the player's dungeon bonus (a cleared awaken dungeon level lets "awaken" open that slot, the
        /// guardian dungeon levels up a guardian whose exp is full, GuardianMgr.SClearDungeon); a skip
        /// of a cleared level pays it skipCnt times for as many tickets.
        /// </summary>
        private static nDungeonReturn Dungeon(AccountState state, Slot slot, string path, nDungeonRequest req)
        {
            nSystemData s = state.System;
            nPlayData p = slot.Play;
            dDungeonInfo info = null;
            cPlayerDungeonInfo play = null;
            bool bticket = true;
            switch (path)
            {
                case "dg/gold": info = s.sysDgGold; play = p.playDgGold; break;
                case "dg/reinstone": info = s.sysDgReinStone; play = p.playDgReinStone; break;
                case "dg/pet": info = s.sysDgPet; play = p.playDgPet; break;
                case "dg/awakenstone": info = s.sysDgAwakenStone; play = p.playDgAwakenStone; break;
                case "dg/awaken": info = s.sysDgAwaken; play = p.playDgAwaken; bticket = false; break;
                case "dg/relic": info = s.sysDgRelic; play = p.playDgRelic; break;
                case "guardian/dg":
                    info = Array.Find(s.sysDgGuardian, x => x.id == req.sid);
                    play = Array.Find(p.playDgGuardian, x => x.sid == req.sid);
                    bticket = false;
                    break;
            }
            if (info == null || play == null) throw Refuse("no such dungeon: " + path + " " + req.sid);
            if (info.openStage > p.playUser.clearStage) throw Refuse("dungeon not open before stage " + info.openStage);
            if (req.lv < 1 || req.lv > info.diffs.Length) throw Refuse("no such dungeon level: " + req.lv);
            string run = path + "/" + req.sid;
            int ientered;
            slot.DungeonRuns.TryGetValue(run, out ientered);

            nReward[] rewards = new nReward[0];
            int itimes = 1;
            if (req.skipCnt > 0)
            {
                if (!bticket || req.lv >= play.lv) throw Refuse("only a cleared level is skipped");
                if (play.ticket < req.skipCnt) throw Refuse("not enough tickets");
                play.ticket -= req.skipCnt;
                play.totalTry += req.skipCnt;
                play.totalClear += req.skipCnt;
                rewards = info.diffs[req.lv - 1].rewards;
                itimes = req.skipCnt;
            }
            else if (req.isClear)
            {
                if (ientered != req.lv) throw Refuse("level " + req.lv + " was not entered");
                slot.DungeonRuns.Remove(run);
                play.totalClear += 1;
                play.lv = Math.Max(play.lv, req.lv + 1);
                rewards = info.diffs[req.lv - 1].rewards;
                cPlayGuardian guardian = path == "guardian/dg" ? Array.Find(p.playGuardian, x => x.guardianType == req.sid) : null;
                dSysGuardian sysguardian = Array.Find(s.sysGuardian, x => x.guardianType == req.sid);
                if (guardian != null && sysguardian != null && req.lv >= guardian.lv)
                {
                    int imax = sysguardian.levels[Math.Min(guardian.lv, sysguardian.levels.Length) - 1].maxExp;
                    if (guardian.exp >= imax) { guardian.exp -= imax; guardian.lv += 1; }
                }
            }
            else
            {
                if (req.lv > play.lv) throw Refuse("dungeon level " + req.lv + " not open");
                if (bticket && play.ticket <= 0) throw Refuse("not enough tickets");
                if (bticket) play.ticket -= 1;
                play.totalTry += 1;
                slot.DungeonRuns[run] = req.lv;
            }

            // The bonus never pays less than the reward; counts as BattleMgr.GetClearDungeonSkipReward computes them.
            BigInteger rate = Math.Max(req.bonus, dConst.RateMax);
            List<nReward> paid = new List<nReward>();
            foreach (nReward r in rewards)
                paid.Add(AccountState.Reward(r.rewardType, r.rewardId, r.rewardCount * rate / dConst.RateMaxBi * itimes));

            nDungeonReturn ret = new nDungeonReturn();
            ret.result = Grant(slot, paid);
            ret.playCurrency = p.playCurrency;
            ret.playDg = play;
            return ret;
        }
    }
}
