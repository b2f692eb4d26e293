using System;

namespace TorbeLor
{
    /// <summary>
    /// tier is 1-based (0 = unranked, read as the first tier).
    /// </summary>
    [Serializable]
    public class dPvpRank
    {
        public string playerName;
        public int playerIcon;
        public int playerLv;
        public int tier;
        public int point;
    }
}
