using System;

namespace TorbeLor
{
    /// <summary>
    /// Missions are done in table order (the row position + 1 is the mission level).
    /// </summary>
    [Serializable]
    public class dMission
    {
        public eCondition condType;
        public int condValue;
        public eEventMoveType moveType;
        public nReward[] rewards;

        /// <summary>
        /// Six missions: kill 10 monsters, reach player level 5, enhance gold attack 10 times,
        /// summon 10 times, clear stage 105, kill 100 monsters; each gives 100 diamonds.
        /// </summary>
        public static dMission[] LocalDatas()
        {
            eCondition[] conds = { eCondition.MonsterCnt, eCondition.PlayerLv, eCondition.EnhanceGoldAtk, eCondition.GachaAll, eCondition.StageClear, eCondition.MonsterCnt };
            int[] values = { 10, 5, 10, 10, 105, 100 };
            eEventMoveType[] moves = { eEventMoveType.None, eEventMoveType.None, eEventMoveType.EnhnaceGold, eEventMoveType.SummonWeapon, eEventMoveType.None, eEventMoveType.None };
            dMission[] ret = new dMission[conds.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dMission();
                ret[i].condType = conds[i];
                ret[i].condValue = values[i];
                ret[i].moveType = moves[i];
                ret[i].rewards = new nReward[] { tLocalDatas.Reward(100, 3, 100) };
            }
            return ret;
        }
    }
}
