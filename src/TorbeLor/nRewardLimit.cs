using System;

namespace TorbeLor
{
    /// <summary>
    /// A reward row of an event table. price is paid in event items, limitCnt caps the buys (0 =
    /// no cap), cnt is the raise/roulette count or weight.
    /// </summary>
    [Serializable]
    public class nRewardLimit : nReward
    {
        public int id;
        public int price;
        public int limitCnt;
        public int cnt;
    }
}
