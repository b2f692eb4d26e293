using System;

namespace TorbeLor
{
    /// <summary>
    /// An icon is unlocked by reaching condValue on condType. Ids run 1..Count.
    /// </summary>
    [Serializable]
    public class dIcon
    {
        public int id;
        public eCondition condType;
        public int condValue;

        // 플레이 정보
        public bool have;

        /// <summary>
        /// Eight icons, ids 1 to 8: icon 1 is open from the start (player level 1), the others
        /// need player levels 5, 10, 15 and so on.
        /// </summary>
        public static dIcon[] localDatas()
        {
            dIcon[] ret = new dIcon[8];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dIcon();
                ret[i].id = i + 1;
                ret[i].condType = eCondition.PlayerLv;
                ret[i].condValue = i == 0 ? 1 : 5 * i;
            }
            return ret;
        }
    }
}
