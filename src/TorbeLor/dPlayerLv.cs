using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's player level table; the experience curve comes from dConst, so the table carries no columns.
    /// </summary>
    [Serializable]
    public class dPlayerLv
    {
        /// <summary>
        /// Empty: levels are computed from dConst.playerLvExp and playerLvExpInc.
        /// </summary>
        public static dPlayerLv[] LocalDatas()
        {
            return new dPlayerLv[0];
        }
    }
}
