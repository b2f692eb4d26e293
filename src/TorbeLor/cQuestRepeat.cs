using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's repeat quest progress of one quest (same shape as cQuestDaily).
    /// </summary>
    [Serializable]
    public class cQuestRepeat
    {
        public int sid;
        public int cond;
        public int limitCnt;
        public int totalCnt;

        /// <summary>
        /// Ten rows, sids 1 to 10 as in dQuest.localDatasRepeat, with nothing done.
        /// </summary>
        public static cQuestRepeat[] LocalDatas()
        {
            cQuestRepeat[] ret = new cQuestRepeat[10];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new cQuestRepeat();
                ret[i].sid = i + 1;
            }
            return ret;
        }
    }
}
