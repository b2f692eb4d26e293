using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's event quest progress of one quest (same shape as cQuestDaily); cond 2 = reward claimed.
    /// </summary>
    [Serializable]
    public class cQuestEvent
    {
        public int sid;
        public int cond;
        public int limitCnt;
        public int totalCnt;

        /// <summary>
        /// Seven rows, sids 1 to 7 (one event quest a day for seven days), with nothing done.
        /// </summary>
        public static cQuestEvent[] LocalDatas()
        {
            cQuestEvent[] ret = new cQuestEvent[7];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new cQuestEvent();
                ret[i].sid = i + 1;
                ret[i].limitCnt = 1;
            }
            return ret;
        }
    }
}
