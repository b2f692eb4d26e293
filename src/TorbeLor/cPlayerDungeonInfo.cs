using System;

namespace TorbeLor
{
    /// <summary>
    /// lv is the highest open level (1-based); sid is the guardian type for guardian dungeons.
    /// </summary>
    [Serializable]
    public class cPlayerDungeonInfo
    {
        public int sid;
        public int lv;
        public int ticket;
        public int totalTry;
        public int totalClear;

        /// <summary>
        /// Level 1 with 3 tickets and nothing tried yet.
        /// </summary>
        public static cPlayerDungeonInfo LocalData()
        {
            cPlayerDungeonInfo ret = new cPlayerDungeonInfo();
            ret.lv = 1;
            ret.ticket = 3;
            return ret;
        }

        /// <summary>
        /// The guardian dungeons: one row for guardian 1 (for the server stand-in's game/play).
        /// </summary>
        public static cPlayerDungeonInfo[] LocalDatas()
        {
            cPlayerDungeonInfo ret = LocalData();
            ret.sid = 1;
            return new cPlayerDungeonInfo[] { ret };
        }
    }
}
