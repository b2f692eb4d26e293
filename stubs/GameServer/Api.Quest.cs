// Stand-in for the game server's attendance, mission, quest and event endpoints.
using System;
using System.Collections.Generic;
using TorbeLor;

namespace GameServer
{
    public static partial class Api
    {
        /// <summary>
        /// attend/info tells whether today's attendance is still open; attend/get takes it: the
        /// next day of the board (attendType 1 ten days, 2 repeat, 3 seven days) and its rewards.
        /// A finished repeat board starts over.
        /// </summary>
        private static AttendInfoReturn AttendInfo(AccountState state, Slot slot, AttendTypeRequest req, bool bget)
        {
            int idx = req.attendType - 1;
            if (idx < 0 || idx >= slot.Attends.Length) throw Refuse("no such attendance: " + req.attendType);
            cAttend a = slot.Attends[idx];
            dAttend board = state.System.sysAttend[idx];
            DateTime now = AccountState.Now();
            bool bdone = a.attendAt.Date == now.Date;
            nGoods[] result = new nGoods[0];

            if (bget)
            {
                if (bdone) throw Refuse("already attended today");
                int day = a.day + 1;
                if (day > board.rewards.Length)
                {
                    if (!board.isRepeat) throw Refuse("attendance finished");
                    day = 1;
                    a.clearCnt++;
                }
                result = Grant(slot, board.rewards[day - 1].rewards);
                a.day = day;
                a.attendAt = now;
                bdone = true;
            }
            a.attend = !bdone;

            AttendInfoReturn ret = new AttendInfoReturn();
            ret.attend = a.attend;
            ret.playAttend = a;
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        /// <summary>
        /// Clears the current mission (they go in order) and grants its rewards.
        /// </summary>
        private static cQuestMissionReturn Mission(AccountState state, Slot slot)
        {
            dMission[] missions = state.System.sysQuestMission;
            if (slot.Mission > missions.Length) throw Refuse("no mission left");
            cQuestMissionReturn ret = new cQuestMissionReturn();
            ret.result = Grant(slot, missions[slot.Mission - 1].rewards);
            slot.Mission++;
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        private static dQuest FindQuest(dQuest[] table, int id)
        {
            dQuest q = Array.Find(table, x => x.id == id);
            if (q == null) throw Refuse("no such quest: " + id);
            return q;
        }

        /// <summary>
        /// A claimed daily quest has cond 2; claiming it again is refused.
        /// </summary>
        private static nGoods[] ClaimDaily(AccountState state, Slot slot, int id)
        {
            dQuest q = FindQuest(state.System.sysQuestDaily, id);
            cQuestDaily row = Array.Find(slot.Play.playQuestDaily, x => x.sid == id);
            if (row == null) throw Refuse("no such quest: " + id);
            if (row.cond == 2) throw Refuse("quest reward already taken: " + id);
            row.cond = 2;
            row.totalCnt++;
            return Grant(slot, q.rewards);
        }

        private static QuestDailyReturn QuestDaily(AccountState state, Slot slot, nIdLv req)
        {
            QuestDailyReturn ret = new QuestDailyReturn();
            ret.result = ClaimDaily(state, slot, req.sid);
            ret.playQuestDaily = Array.Find(slot.Play.playQuestDaily, x => x.sid == req.sid);
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        private static QuestDailyAllReturn QuestDailyAll(AccountState state, Slot slot, nIdCnts req)
        {
            List<nGoods> result = new List<nGoods>();
            int[] ids = req.sid ?? new int[0];
            // Checked first, so a refused claim leaves the others untaken.
            foreach (int id in ids)
            {
                cQuestDaily row = Array.Find(slot.Play.playQuestDaily, x => x.sid == id);
                if (row == null || row.cond == 2) throw Refuse("quest reward not claimable: " + id);
            }
            foreach (int id in ids) result.AddRange(ClaimDaily(state, slot, id));
            QuestDailyAllReturn ret = new QuestDailyAllReturn();
            ret.result = result.ToArray();
            ret.playQuestDaily = slot.Play.playQuestDaily;
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        /// <summary>
        /// A repeat quest is claimed cnt times at once; totalCnt counts the claims.
        /// </summary>
        private static nGoods[] ClaimRepeat(AccountState state, Slot slot, int id, int cnt)
        {
            dQuest q = FindQuest(state.System.sysQuestRepeat, id);
            cQuestRepeat row = Array.Find(slot.Play.playQuestRepeat, x => x.sid == id);
            if (row == null) throw Refuse("no such quest: " + id);
            cnt = Math.Max(1, cnt);
            row.totalCnt += cnt;
            return Grant(slot, q.rewards, cnt);
        }

        private static QuestRepeatReturn QuestRepeat(AccountState state, Slot slot, nIdCnt req)
        {
            QuestRepeatReturn ret = new QuestRepeatReturn();
            ret.result = ClaimRepeat(state, slot, req.sid, req.cnt);
            ret.playQuestRepeat = Array.Find(slot.Play.playQuestRepeat, x => x.sid == req.sid);
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        private static QuestRepeatAllReturn QuestRepeatAll(AccountState state, Slot slot, nIdCnts req)
        {
            List<nGoods> result = new List<nGoods>();
            int[] ids = req.sid ?? new int[0];
            for (int i = 0; i < ids.Length; i++)
                result.AddRange(ClaimRepeat(state, slot, ids[i], req.cnt != null && i < req.cnt.Length ? req.cnt[i] : 1));
            QuestRepeatAllReturn ret = new QuestRepeatAllReturn();
            ret.result = result.ToArray();
            ret.playQuestRepeat = slot.Play.playQuestRepeat;
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        private static nGoods[] ClaimEventQuest(AccountState state, Slot slot, int id)
        {
            dQuest q = FindQuest(state.System.sysQuestEvent, id);
            cQuestEvent row = Array.Find(slot.Play.playQuestEvent, x => x.sid == id);
            if (row == null) throw Refuse("no such quest: " + id);
            if (row.cond == 2) throw Refuse("quest reward already taken: " + id);
            row.cond = 2;
            row.totalCnt++;
            return Grant(slot, q.rewards);
        }

        private static QuestEventReturn EventMission(AccountState state, Slot slot, nIdLv req)
        {
            QuestEventReturn ret = new QuestEventReturn();
            ret.result = ClaimEventQuest(state, slot, req.sid);
            ret.playQuestEvent = Array.Find(slot.Play.playQuestEvent, x => x.sid == req.sid);
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        private static QuestEventAllReturn EventMissionAll(AccountState state, Slot slot, nIdCnts req)
        {
            List<nGoods> result = new List<nGoods>();
            int[] ids = req.sid ?? new int[0];
            foreach (int id in ids)
            {
                cQuestEvent row = Array.Find(slot.Play.playQuestEvent, x => x.sid == id);
                if (row == null || row.cond == 2) throw Refuse("quest reward not claimable: " + id);
            }
            foreach (int id in ids) result.AddRange(ClaimEventQuest(state, slot, id));
            QuestEventAllReturn ret = new QuestEventAllReturn();
            ret.result = result.ToArray();
            ret.playQuestEvents = slot.Play.playQuestEvent;
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////
        // trade, roulette and raise events: the event items (item) are spent at the event's price
        // and counted in itemUsed.

        private static EventServerReturn EventReturn(Slot slot, nGoods[] result)
        {
            EventServerReturn ret = new EventServerReturn();
            ret.result = result;
            ret.playEventTrade = slot.Play.playEventTrade;
            ret.playEventRoulette = slot.Play.playEventRoulette;
            ret.playEventRaise = slot.Play.playEventRaise;
            ret.playCurrency = slot.Play.playCurrency;
            return ret;
        }

        private static void SpendItems(cEventItem play, int cost)
        {
            if (cost < 0 || play.item < cost) throw Refuse("not enough event items");
            play.item -= cost;
            play.itemUsed += cost;
        }

        private static nIdBuyCnt PlayRow(cEventItem play, int sid)
        {
            nIdBuyCnt row = Array.Find(play.rewards, x => x.sid == sid);
            if (row == null) throw Refuse("no such event reward: " + sid);
            return row;
        }

        private static nRewardLimit InfoRow(nRewardLimit[] rows, int sid)
        {
            nRewardLimit row = Array.Find(rows, x => x.id == sid);
            if (row == null) throw Refuse("no such event reward: " + sid);
            return row;
        }

        /// <summary>
        /// Buys buyCnt of trade reward sid at its price, within its limit.
        /// </summary>
        private static EventServerReturn EventTrade(AccountState state, Slot slot, nIdBuyCnt req)
        {
            cEventItem play = slot.Play.playEventTrade;
            nRewardLimit info = InfoRow(state.System.sysEventTrade.rewards, req.sid);
            nIdBuyCnt row = PlayRow(play, req.sid);
            int count = Math.Max(1, req.buyCnt);
            if (info.limitCnt > 0 && row.buyCnt + count > info.limitCnt) throw Refuse("trade limit reached");
            SpendItems(play, info.price * count);
            row.buyCnt += count;
            return EventReturn(slot, Grant(slot, new nReward[] { info }, count));
        }

        /// <summary>
        /// n spins at the roulette's price; each lands on a slot of props weighted by its cnt.
        /// </summary>
        private static EventServerReturn RouletteSpin(AccountState state, Slot slot, int n)
        {
            dEventInfo info = state.System.sysEventRoulette;
            SpendItems(slot.Play.playEventRoulette, info.price * n);
            int[] weights = Array.ConvertAll(info.props, x => x.cnt);
            List<nReward> rolls = new List<nReward>();
            for (int i = 0; i < n; i++) rolls.Add(info.props[Weighted(state.Rng, weights)]);
            return EventReturn(slot, Grant(slot, Merge(rolls)));
        }

        /// <summary>
        /// The roulette's milestone reward sid, once the spins reach its cnt; cond marks it taken.
        /// </summary>
        private static EventServerReturn RouletteReward(AccountState state, Slot slot, nIdBuyCnt req)
        {
            dEventInfo info = state.System.sysEventRoulette;
            cEventItem play = slot.Play.playEventRoulette;
            nRewardLimit reward = InfoRow(info.rewards, req.sid);
            nIdBuyCnt row = PlayRow(play, req.sid);
            if (row.cond > 0) throw Refuse("roulette reward already taken: " + req.sid);
            if (play.itemUsed / Math.Max(1, info.price) < reward.cnt) throw Refuse("not enough spins");
            row.cond = 1;
            return EventReturn(slot, Grant(slot, new nReward[] { reward }));
        }

        /// <summary>
        /// n draws from the raise event's rewards: each reward has cnt copies, the play row counts
        /// the copies drawn.
        /// </summary>
        private static EventServerReturn RaiseDraw(AccountState state, Slot slot, int n)
        {
            dEventInfo info = state.System.sysEventRaise;
            cEventItem play = slot.Play.playEventRaise;
            int[] left = new int[info.rewards.Length];
            int total = 0;
            for (int i = 0; i < left.Length; i++)
            {
                left[i] = Math.Max(0, info.rewards[i].cnt - PlayRow(play, info.rewards[i].id).cnt);
                total += left[i];
            }
            if (total < n) throw Refuse("not enough raise rewards left");
            SpendItems(play, info.price * n);

            List<nReward> rolls = new List<nReward>();
            for (int k = 0; k < n; k++)
            {
                int i = Weighted(state.Rng, left);
                left[i]--;
                PlayRow(play, info.rewards[i].id).cnt++;
                rolls.Add(info.rewards[i]);
            }
            return EventReturn(slot, Grant(slot, Merge(rolls)));
        }

        /// <summary>
        /// The reward event: sid 1 once taken. Its rewards arrive by mail.
        /// </summary>
        private static EventRewardReturn EventReward(AccountState state, Slot slot)
        {
            cRewardEvent play = slot.Play.playEventReward;
            if (play.sid != 0) throw Refuse("event reward already taken");
            play.sid = 1;
            dRewardEvent info = state.System.sysEventReward;
            List<nReward> rewards = new List<nReward>(Array.FindAll(info.rewards, r => r != null && r.rewardType != 0));
            dMail mail = new dMail();
            mail.id = "event-reward";
            mail.header = "Event";
            mail.title = "Event reward";
            mail.rewards = rewards.ToArray();
            mail.endAt = AccountState.Now().AddDays(30);
            mail.readAt = DateTime.MinValue;
            slot.Mails.Add(mail);

            EventRewardReturn ret = new EventRewardReturn();
            ret.playEventReward = play;
            return ret;
        }
    }
}
