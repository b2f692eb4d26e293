using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's {sid, lv} row: a request body and the play level of a character stat.
    /// </summary>
    [Serializable]
    public class nIdLv
    {
        public int sid;
        public int lv;

        public nIdLv()
        {
        }

        public nIdLv(int isid)
        {
            sid = isid;
        }

        /// <summary>
        /// Gold-enhance levels for the stats of dCharStat.LocalStats, all at level 0.
        /// </summary>
        public static nIdLv[] LocalCharStats()
        {
            return LocalLevels(dCharStat.LocalStats().Length);
        }

        /// <summary>
        /// Level-point levels for the stats of dCharStat.LocalLvPoints, all at their first level, 1.
        /// </summary>
        public static nIdLv[] LocalCharLvPoints()
        {
            return LocalLevels(dCharStat.LocalLvPoints().Length, 1);
        }

        private static nIdLv[] LocalLevels(int count, int ilv = 0)
        {
            nIdLv[] ret = new nIdLv[count];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new nIdLv(i + 1);
                ret[i].lv = ilv;
            }
            return ret;
        }
    }
}
