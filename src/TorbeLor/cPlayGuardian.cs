using System;

namespace TorbeLor
{
    /// <summary>
    /// extras holds extra ability ids; -1 is an empty slot.
    /// </summary>
    [Serializable]
    public class cPlayGuardian
    {
        public int guardianType;
        public int lv;
        public int exp;
        public int[] extras;

        /// <summary>
        /// Guardian 1 at level 1 with no exp and empty extras (for the server stand-in's
        /// game/play).
        /// </summary>
        public static cPlayGuardian[] LocalDatas()
        {
            cPlayGuardian ret = new cPlayGuardian();
            ret.guardianType = 1;
            ret.lv = 1;
            ret.exp = 0;
            ret.extras = new int[] { -1, -1, -1 };
            return new cPlayGuardian[] { ret };
        }
    }
}
