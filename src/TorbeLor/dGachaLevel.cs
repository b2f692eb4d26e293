using System;

namespace TorbeLor
{
    /// <summary>
    /// Row N-1 is gacha level N. exp is the summon count to reach the next level; rates gives the
    /// chance of rarity 1..7 in millionths.
    /// </summary>
    [Serializable]
    public class dGachaLevel
    {
        public int lv;
        public int exp;
        public int[] rates;

        /// <summary>
        /// Five levels; higher levels move chance from rarity 1 to rarity 2 (the rarities of the
        /// local gear table).
        /// </summary>
        public static dGachaLevel[] LocalDatas()
        {
            dGachaLevel[] ret = new dGachaLevel[5];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dGachaLevel();
                ret[i].lv = i + 1;
                ret[i].exp = 100 * (i + 1);
                int rare = 100000 * (i + 1);
                ret[i].rates = new int[] { 1000000 - rare, rare, 0, 0, 0, 0, 0 };
            }
            return ret;
        }
    }
}
