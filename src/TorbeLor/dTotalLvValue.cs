using System;

namespace TorbeLor
{
    /// <summary>
    /// Rows are in ascending totalLv order; value is the bonus of that tier.
    /// </summary>
    [Serializable]
    public class dTotalLvValue
    {
        public int totalLv;
        public int value;

        /// <summary>
        /// Five tiers at total levels 0 (no bonus), 10, 30, 60 and 100.
        /// </summary>
        public static dTotalLvValue[] LocalDatas()
        {
            int[] lvs = { 0, 10, 30, 60, 100 };
            dTotalLvValue[] ret = new dTotalLvValue[lvs.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dTotalLvValue();
                ret[i].totalLv = lvs[i];
                ret[i].value = 10000 * i;
            }
            return ret;
        }
    }
}
