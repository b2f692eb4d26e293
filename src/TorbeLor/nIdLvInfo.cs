using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's owned-item row (gear, treasure, skill, pet): ownership, spare count, level, awaken and extra options.
    /// </summary>
    [Serializable]
    public class nIdLvInfo
    {
        public int sid;
        public bool have;
        public int cnt;
        public int lv;
        public int awaken;
        /// <summary>
        /// Extra option ids of the three awaken slots; -1 is an empty slot.
        /// </summary>
        public int[] extras;

        /// <summary>
        /// count rows with sids 1 to count, none owned yet (level 0, awaken 1, empty extras).
        /// </summary>
        public static nIdLvInfo[] LocalDatas(int count)
        {
            nIdLvInfo[] ret = new nIdLvInfo[count];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new nIdLvInfo();
                ret[i].sid = i + 1;
                ret[i].have = false;
                ret[i].cnt = 0;
                ret[i].lv = 0;
                ret[i].awaken = 1;
                ret[i].extras = new int[] { -1, -1, -1 };
            }
            return ret;
        }

        /// <summary>
        /// count skill rows with sids 1 to count at level 1 and awaken 1. A skill is only applied
        /// once the player level reaches its openLv.
        /// </summary>
        public static nIdLvInfo[] LocalSkills(int count)
        {
            nIdLvInfo[] ret = LocalDatas(count);
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i].have = true;
                ret[i].lv = 1;
            }
            return ret;
        }
    }
}
