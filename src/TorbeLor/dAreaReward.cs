using System;

namespace TorbeLor
{
    /// <summary>
    /// 던전에 관련된 정보
    /// </summary>
    [Serializable]
    public class dAreaReward
    {
        /// <summary>
        /// One possible reward of a dungeon, with its type, id, count and probability.
        /// </summary>
        public int id; // 던전 인덱스
        public int rewardType; // 보상 타입
        public int rewardId; // 보상 아이디
        public int rewardCnt; // 보상 개수
        public int rewardProp; // 보상 확률

        public dAreaReward(int iid, int rewtype, int rewid, int rewcnt, int rewprop)
        {
            id = iid;
            rewardType = rewtype;
            rewardId = rewid;
            rewardCnt = rewcnt;
            rewardProp = rewprop;
        }
    }
}
