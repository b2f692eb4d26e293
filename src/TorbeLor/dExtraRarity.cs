using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's extra ability rarity rate table: the chance (millionths) of rolling each rarity 1..7.
    /// </summary>
    [Serializable]
    public class dExtraRarity
    {
        public int prop;

        /// <summary>
        /// Seven rows, rarity 1 to 7, summing to 1000000.
        /// </summary>
        public static dExtraRarity[] LocalDatas()
        {
            int[] props = { 500000, 250000, 130000, 70000, 35000, 12000, 3000 };
            dExtraRarity[] ret = new dExtraRarity[props.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dExtraRarity();
                ret[i].prop = props[i];
            }
            return ret;
        }
    }
}
