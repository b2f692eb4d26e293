using System;

namespace TorbeLor
{
    /// <summary>
    /// Row N-1 is buff level N. exp is the total ad-watch exp needed to reach the level; the
    /// values are boosts in millionths.
    /// </summary>
    [Serializable]
    public class dAdBuff
    {
        public int exp;
        public int atkValue;
        public int goldValue;
        public int expValue;

        /// <summary>
        /// Five levels at 0, 10, 30, 60 and 100 exp, boosting attack 100% to 140% and gold and exp 50% to 90%
        /// (level 1 as AdBuffMgr starts).
        /// </summary>
        public static dAdBuff[] LocalData()
        {
            int[] exps = { 0, 10, 30, 60, 100 };
            dAdBuff[] ret = new dAdBuff[exps.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dAdBuff();
                ret[i].exp = exps[i];
                ret[i].atkValue = 1000000 + 100000 * i;
                ret[i].goldValue = 500000 + 100000 * i;
                ret[i].expValue = 500000 + 100000 * i;
            }
            return ret;
        }
    }
}
