// Stand-in for the game server's PvP reward endpoints (the fights themselves are played on the client).
using System.Collections.Generic;
using TorbeLor;

namespace GameServer
{
    public static partial class Api
    {
        /// <summary>
        /// Grants the weekly try rewards (or the tier rewards) after the last one claimed, up to id
        /// req.sid, and records it as claimed. The tries and the tier come from the client's fights.
        /// </summary>
        private static nGoodsGet PvpReward(AccountState state, Slot slot, nIdCnt req, bool btier)
        {
            cPvpPlay play = slot.Play.playPvp;
            dPvp pvp = state.System.sysPvp;
            List<nReward> rewards = new List<nReward>();
            if (btier)
            {
                foreach (dPvpTier t in pvp.tier)
                    if (t.id > play.rewardTier && t.id <= req.sid) rewards.Add(AccountState.Reward(t.rewardType, t.rewardId, t.rewardCount));
            }
            else
            {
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
