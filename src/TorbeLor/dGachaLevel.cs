using System;

namespace TorbeLor
{
    /// <summary>
    /// Row N-1 is gacha level N. exp is the summon count to reach the next level; rates gives the
    /// chance of rarity 1..7 in millionths; rewards are claimed once the level is reached.
    /// </summary>
    [Serializable]
    public class dGachaLevel
    {
        public int lv;
        public int exp;
        public int[] rates;
        public nReward[] rewards;

        /// <summary>
        /// Five levels of 10, 20, 30, 40 summons; higher levels move chance from rarity 1 to rarity 2
        /// (the rarities of the local gear table); level N rewards 100 x N diamonds.
        /// </summary>
        public static dGachaLevel[] LocalDatas()
        {
            dGachaLevel[] ret = new dGachaLevel[5];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dGachaLevel();
                ret[i].lv = i + 1;
                ret[i].exp = 10 * (i + 1);
                int rare = 100000 * (i + 1);
                ret[i].rates = new int[] { 1000000 - rare, rare, 0, 0, 0, 0, 0 };
                ret[i].rewards = new nReward[] { tLocalDatas.Reward(100, 3, 100 * (i + 1)) };
            }
            return ret;
        }
    }
}
