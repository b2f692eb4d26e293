namespace TorbeLor
{
    /// <summary>
    /// The game's offline default arrays that belong to no single table (costume ownership, gacha grade rates).
    /// </summary>
    public static class tLocalDatas
    {
        /// <summary>
        /// Owned costume ids for a costume table of count rows: the starting costume, id 1.
        /// </summary>
        public static int[] LocalDatas(int count)
        {
            if (count <= 0) return new int[0];
            return new int[] { 1 };
        }

        /// <summary>
        /// Chance of gear grade 1..4 within a rarity, in millionths.
        /// </summary>
        public static int[] LocalGachaGrades()
        {
            return new int[] { 400000, 300000, 200000, 100000 };
        }

        /// <summary>
        /// One reward row, for building the local tables.
        /// </summary>
        internal static nReward Reward(int itype, int iid, long icount)
        {
            nReward ret = new nReward();
            ret.rewardType = itype;
            ret.rewardId = iid;
            ret.rewardCount = icount;
            return ret;
        }
    }
}
