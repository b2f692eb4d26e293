using System;

namespace TorbeLor
{
    /// <summary>
    /// nextRelic is the 1-based part enhanced next (5 = the ancient part).
    /// </summary>
    [Serializable]
    public class cPlayRelic
    {
        public int relicType;
        public int assistLv1;
        public int assistLv2;
        public int assistLv3;
        public int assistLv4;
        public int ancientLv;
        public int nextRelic;

        /// <summary>
        /// Relic 1 with every part at level 1 and part 1 next (for the server stand-in's
        /// game/play).
        /// </summary>
        public static cPlayRelic[] LocalDatas()
        {
            cPlayRelic[] ret = new cPlayRelic[3];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new cPlayRelic();
                ret[i].relicType = i + 1;
                ret[i].assistLv1 = 1;
                ret[i].assistLv2 = 1;
                ret[i].assistLv3 = 1;
                ret[i].assistLv4 = 1;
                ret[i].ancientLv = 1;
                ret[i].nextRelic = 1;
            }
            return ret;
        }
    }
}
