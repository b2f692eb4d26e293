/*
 * Builds the PvP settings: battle background, time limit, a track of try-count rewards and a list
 * of point-based tiers, each tier granting stat bonuses and a reward.
 */
using System;

namespace TorbeLor
{
    /// <summary>
    /// timeout is the battle limit in seconds. DataHandler.LoadPvp moves missions and tier out
    /// of this object.
    /// </summary>
    [Serializable]
    public class dPvp
    {
        public int bgId;
        public int timeout;
        public dPvpRew[] missions;
        public dPvpTier[] tier;

        /// <summary>
        /// Background 1, 60 seconds, four weekly try rewards (5, 10, 20, 30 tries) and five tiers
        /// (from 0, 100, 300, 600 and 1000 points).
        /// </summary>
        public static dPvp LocalData()
        {
            dPvp ret = new dPvp();
            ret.bgId = 1;
            ret.timeout = 60;

            // Thresholds rise with the index, so mission id i+1 needs tries[i]; rewards grow as 50
            // x id, e.g. the 20-try mission (id 3) gives 150.
            int[] tries = { 5, 10, 20, 30 };
            ret.missions = new dPvpRew[tries.Length];
            for (int i = 0; i < tries.Length; i++)
            {
                ret.missions[i] = new dPvpRew();
                ret.missions[i].id = i + 1;
                ret.missions[i].condValue = tries[i];
                ret.missions[i].rewardType = 100;
                ret.missions[i].rewardId = 3;
                ret.missions[i].rewardCount = 50 * (i + 1);
            }

            // Point floors in rising order; tier id is index + 1.
            int[] points = { 0, 100, 300, 600, 1000 };
            ret.tier = new dPvpTier[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                dPvpTier t = new dPvpTier();
                t.id = i + 1;
                t.condValue = points[i];
                t.abilityType1 = eEffectType.AtkBase;
                // The first tier (0 points) gets no attack or health bonus; each later tier adds
                // 10000, so the 1000-point tier (index 4) has 40000.
                t.abilityValue1 = 10000 * i;
                t.abilityType2 = eEffectType.HpBase;
                t.abilityValue2 = 10000 * i;
                t.abilityType3 = eEffectType.None;
                t.abilityType4 = eEffectType.None;
                t.rewardType = 100;
                t.rewardId = 3;
                // Reward is 100 x id, so 100 at the first tier and 500 at the last.
                t.rewardCount = 100 * (i + 1);
                ret.tier[i] = t;
            }
            return ret;
        }
    }
}
