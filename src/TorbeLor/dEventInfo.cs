using System;

namespace TorbeLor
{
    /// <summary>
    /// id 0 = the event is not running. price is event items per trade, draw or spin. rewards:
    /// trade goods (price, limitCnt), raise prizes (cnt = stock) or roulette milestones (cnt =
    /// spins needed, ascending). props: the eight roulette wheel slots (cnt = weight).
    /// </summary>
    [Serializable]
    public class dEventInfo
    {
        public int id;
        public int price;
        public nRewardLimit[] rewards;
        public nRewardLimit[] props;

        /// <summary>
        /// A running event (id 1) at 10 items a draw with eight reward rows (ids 1 to 8) and
        /// eight wheel slots; the same shape serves trade, raise and roulette.
        /// </summary>
        public static dEventInfo LocalDatas()
        {
            int[] types = { 100, 100, 600, 100, 241, 100, 421, 100 };
            int[] ids = { 11, 3, 1, 13, 1, 14, 4, 3 };
            int[] counts = { 10000, 50, 1, 100, 1, 100, 1, 500 };
            dEventInfo ret = new dEventInfo();
            ret.id = 1;
            ret.price = 10;
            ret.rewards = new nRewardLimit[types.Length];
            ret.props = new nRewardLimit[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                ret.rewards[i] = Row(i + 1, types[i], ids[i], counts[i], 10 * (i + 1), 5, 5 * (i + 1));
                ret.props[i] = Row(i + 1, types[i], ids[i], counts[i], 0, 0, types.Length - i);
            }
            return ret;
        }

        private static nRewardLimit Row(int iid, int itype, int irewardid, int icount, int iprice, int ilimit, int icnt)
        {
            nRewardLimit ret = new nRewardLimit();
            ret.id = iid;
            ret.rewardType = itype;
            ret.rewardId = irewardid;
            ret.rewardCount = icount;
            ret.price = iprice;
            ret.limitCnt = ilimit;
            ret.cnt = icnt;
            return ret;
        }
    }
}
