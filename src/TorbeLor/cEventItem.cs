using System;

namespace TorbeLor
{
    /// <summary>
    /// rewards[sid - 1] belongs to the reward row with that id: buyCnt = trades bought, cnt =
    /// prizes drawn, cond > 0 = milestone claimed.
    /// </summary>
    [Serializable]
    public class cEventItem
    {
        public int item;
        public int itemUsed;
        public nIdBuyCnt[] rewards;

        /// <summary>
        /// No items, one empty counter per reward row of dEventInfo.LocalDatas (DataHandler
        /// replaces the roulette state with a new object when the trade state loads).
        /// </summary>
        public cEventItem()
        {
            rewards = new nIdBuyCnt[dEventInfo.LocalDatas().rewards.Length];
            for (int i = 0; i < rewards.Length; i++)
            {
                rewards[i] = new nIdBuyCnt(i + 1, 0);
            }
        }

        public static cEventItem LocalDatas()
        {
            return new cEventItem();
        }
    }
}
