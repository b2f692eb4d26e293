using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's relic ancient part enhance rate table: success rate (millionths) from each level threshold on.
    /// </summary>
    [Serializable]
    public class dSysRelicEnhanceProp
    {
        public int[] lv;
        public int[] props;

        /// <summary>
        /// 100% below level 10, then 70%, 40% and 20% from level 30.
        /// </summary>
        public static dSysRelicEnhanceProp LocalData()
        {
            dSysRelicEnhanceProp ret = new dSysRelicEnhanceProp();
            ret.lv = new int[] { 0, 10, 20, 30 };
            ret.props = new int[] { 1000000, 700000, 400000, 200000 };
            return ret;
        }
    }
}
