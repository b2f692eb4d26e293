using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's treasure enhance rate table: success rate (millionths) from each level threshold on.
    /// </summary>
    [Serializable]
    public class nProps
    {
        public int[] lv;
        public int[] props;

        /// <summary>
        /// Rates fall as the level rises: 100% below 10, then 80%, 60%, 40%, 20% from level 40.
        /// </summary>
        public static nProps LocalData()
        {
            nProps ret = new nProps();
            ret.lv = new int[] { 0, 10, 20, 30, 40 };
            ret.props = new int[] { 1000000, 800000, 600000, 400000, 200000 };
            return ret;
        }
    }
}
