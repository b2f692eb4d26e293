using System;

namespace TorbeLor
{
    /// <summary>
    /// Response of pvp/rank: the ranking by points (the player among the others), the player's
    /// place in it (1-based) and the player's own row.
    /// </summary>
    [Serializable]
    public class nPvpRankReturn
    {
        public dPvpRank[] ranks;
        public int rank;
        public dPvpRank rankPvp;
    }

    /// <summary>
    /// Response of pvp/spec: the opponent the server picked, its ranking row, battle spec (with
    /// its skill preset) and costume.
    /// </summary>
    [Serializable]
    public class nPvpSpecReturn
    {
        public dPvpRank rank;
        public dPvpSpec spec;
        public cPlayCostume costume;
    }

    /// <summary>
    /// Response of pvp/result: the tries and tickets, and the player's points and tier after the
    /// fight.
    /// </summary>
    [Serializable]
    public class nPvpResultReturn
    {
        public cPvpPlay playPvp;
        public dPvpRank rankPvp;
    }
}
