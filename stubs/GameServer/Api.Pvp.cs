// Stand-in for the game server's PvP endpoints: the ranking (the other players are data in account.json), the opponent, tickets, points, tier and reward claims (the fights themselves are played on the client).
using System;
using System.Collections.Generic;
using TorbeLor;

namespace GameServer
{
    /// <summary>
    /// Another player of the PvP ranking, as written in the data file: its row, its battle spec
    /// (dPvpSpec's fields; skillLv and skillCool may be left out) and its costume.
    /// </summary>
    public class SeedPvpPlayer
    {
        public string name = "";
        public int point;
        public int lv = 1;
        public int icon = 1;
        public dPvpSpec spec = new dPvpSpec();
        public cPlayCostume costume = new cPlayCostume();
    }

    public static partial class Api
    {
        /// <summary>
        /// The highest tier whose points the given points reach (tier ids start at 1).
        /// </summary>
        private static int PvpTier(AccountState state, int ipoint)
        {
            int itier = 1;
            foreach (dPvpTier t in state.System.sysPvp.tier)
                if (ipoint >= t.condValue) itier = Math.Max(itier, t.id);
            return itier;
        }

        private static dPvpRank PvpRow(AccountState state, SeedPvpPlayer p)
        {
            return new dPvpRank { playerName = p.name, playerIcon = p.icon, playerLv = p.lv, point = p.point, tier = PvpTier(state, p.point) };
        }

        /// <summary>
        /// The player's own row: name, icon and level from the play data; points and tier are the
        /// server's (tier 0 until the first fight).
        /// </summary>
        private static dPvpRank PvpMyRow(Slot slot)
        {
            dPvpRank my = slot.Play.rankPvp;
            cPlayData u = slot.Play.playUser;
            my.playerName = u.playerName ?? "";
            my.playerIcon = u.playerIcon;
            my.playerLv = u.playerLv;
            return my;
        }

        /// <summary>
        /// The ranking: the other players and the player, by points (the player first among equal
        /// points).
        /// </summary>
        private static nPvpRankReturn PvpRank(AccountState state, Slot slot)
        {
            dPvpRank my = PvpMyRow(slot);
            List<dPvpRank> rows = new List<dPvpRank> { my };
            foreach (SeedPvpPlayer p in state.Seed.pvpPlayers) rows.Add(PvpRow(state, p));
            List<dPvpRank> sorted = new List<dPvpRank>(rows);
            sorted.Sort((a, b) => a.point != b.point ? b.point.CompareTo(a.point) : rows.IndexOf(a).CompareTo(rows.IndexOf(b)));

            nPvpRankReturn ret = new nPvpRankReturn();
            ret.ranks = sorted.ToArray();
            ret.rank = sorted.IndexOf(my) + 1;
            ret.rankPvp = my;
            return ret;
        }

        /// <summary>
        /// Picks the other player nearest the player's points (the lower one of two as near) as the
        /// next opponent, and sends its row, spec and costume.
        /// </summary>
        private static nPvpSpecReturn PvpSpec(AccountState state, Slot slot)
        {
            List<SeedPvpPlayer> players = state.Seed.pvpPlayers;
            if (players.Count == 0) throw Refuse("no pvp opponent");
            int ipoint = slot.Play.rankPvp.point;
            int best = 0;
            for (int i = 1; i < players.Count; i++)
            {
                int d = Math.Abs(players[i].point - ipoint), dbest = Math.Abs(players[best].point - ipoint);
                if (d < dbest || d == dbest && players[i].point < players[best].point) best = i;
            }
            slot.PvpOpponent = best;
            slot.PvpJoined = false;

            SeedPvpPlayer p = players[best];
            dPvpSpec spec = p.spec;
            if (spec.skillPreset == null) spec.skillPreset = new[] { -1, -1, -1, -1 };
            if (spec.skillLv == null || spec.skillLv.Length != spec.skillPreset.Length) spec.skillLv = Array.ConvertAll(spec.skillPreset, k => 1);
            if (spec.skillCool == null || spec.skillCool.Length != spec.skillPreset.Length)
                spec.skillCool = Array.ConvertAll(spec.skillPreset, k => Array.Find(state.System.sysCharSkillActive, s => s.id == k)?.coolTime ?? 0f);
            if (spec.skillDamage == 0) spec.skillDamage = dConst.RateMax;

            nPvpSpecReturn ret = new nPvpSpecReturn();
            ret.rank = PvpRow(state, p);
            ret.spec = spec;
            ret.costume = p.costume;
            return ret;
        }

        /// <summary>
        /// Enters the fight against the opponent picked: takes a ticket and keeps the presets used.
        /// </summary>
        private static cPvpPlay PvpJoin(Slot slot, cPvpPlay req)
        {
            cPvpPlay play = slot.Play.playPvp;
            if (slot.PvpOpponent < 0) throw Refuse("no pvp opponent picked");
            if (play.ticket <= 0) throw Refuse("no pvp ticket");
            play.ticket -= 1;
            play.usePreset = req.usePreset;
            play.usePetPreset = req.usePetPreset;
            play.useExtraPreset = req.useExtraPreset;
            slot.PvpJoined = true;
            return play;
        }

        /// <summary>
        /// The end of the fight entered (req.sid 1 a win, 2 a loss): one more weekly try, points
        /// won or lost (never below 0) and the tier they reach.
        /// </summary>
        private static nPvpResultReturn PvpResult(AccountState state, Slot slot, nIdCnt req)
        {
            if (!slot.PvpJoined) throw Refuse("no pvp fight entered");
            if (req.sid != 1 && req.sid != 2) throw Refuse("bad pvp result " + req.sid);
            slot.PvpJoined = false;
            slot.PvpOpponent = -1;

            cPvpPlay play = slot.Play.playPvp;
            play.weeklyTry += 1;
            dPvpRank my = PvpMyRow(slot);
            my.point = Math.Max(0, my.point + (req.sid == 1 ? state.Seed.pvpWinPoint : -state.Seed.pvpLosePoint));
            my.tier = PvpTier(state, my.point);

            nPvpResultReturn ret = new nPvpResultReturn();
            ret.playPvp = play;
            ret.rankPvp = my;
            return ret;
        }

        /// <summary>
        /// Grants the weekly try rewards (or the tier rewards) after the last one claimed, up to id
        /// req.sid, and records it as claimed; refused past the weekly tries or the tier reached.
        /// </summary>
        private static nGoodsGet PvpReward(AccountState state, Slot slot, nIdCnt req, bool btier)
        {
            cPvpPlay play = slot.Play.playPvp;
            dPvp pvp = state.System.sysPvp;
            List<nReward> rewards = new List<nReward>();
            if (btier)
            {
                if (req.sid > slot.Play.rankPvp.tier) throw Refuse("pvp tier " + req.sid + " not reached");
                foreach (dPvpTier t in pvp.tier)
                    if (t.id > play.rewardTier && t.id <= req.sid) rewards.Add(AccountState.Reward(t.rewardType, t.rewardId, t.rewardCount));
            }
            else
            {
                dPvpRew upto = Array.Find(pvp.missions, r => r.id == req.sid);
                if (upto == null || upto.condValue > play.weeklyTry) throw Refuse("pvp weekly reward " + req.sid + " not reached");
                foreach (dPvpRew r in pvp.missions)
                    if (r.id > play.rewardWeekly && r.id <= req.sid) rewards.Add(AccountState.Reward(r.rewardType, r.rewardId, r.rewardCount));
            }
            if (rewards.Count == 0) throw Refuse("no pvp reward to claim up to " + req.sid);
            if (btier) play.rewardTier = req.sid;
            else play.rewardWeekly = req.sid;

            nGoodsGet ret = new nGoodsGet();
            ret.result = Grant(slot, rewards);
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }
    }
}
