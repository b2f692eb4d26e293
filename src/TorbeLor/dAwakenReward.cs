using System;

namespace TorbeLor
{
    /// <summary>
    /// Row N-1 is the boost after clearing awaken dungeon level N, in millionths.
    /// </summary>
    [Serializable]
    public class dAwakenReward
    {
        public int awakenInc;

        /// <summary>
        /// Ten levels, +5% attack per level.
        /// </summary>
        public static dAwakenReward[] LocalDatas()
        {
            dAwakenReward[] ret = new dAwakenReward[10];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dAwakenReward();
                ret[i].awakenInc = 50000 * (i + 1);
            }
            return ret;
        }
    }
}
