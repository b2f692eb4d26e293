using System;

namespace TorbeLor
{
    /// <summary>
    /// Static treasure data plus play state (have, count, level). Ids run 1..Count.
    /// </summary>
    [Serializable]
    public class dTreasure
    {
        public int id;
        public int maxLv;
        public eEffectType abilityType;
        public int abilityValue;
        public int abilityValueInc;

        // 플레이 정보
        public bool have;
        public int count;
        public int level;

        /// <summary>
        /// Four treasures, ids 1 to 4, for attack, health, gold drop and exp drop, each up to level
        /// 50.
        /// </summary>
        public static dTreasure[] LocalDatas()
        {
            eEffectType[] types = { eEffectType.AtkBase, eEffectType.HpBase, eEffectType.GoldDropRate, eEffectType.ExpDropRate };
            dTreasure[] ret = new dTreasure[types.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dTreasure();
                ret[i].id = i + 1;
                ret[i].maxLv = 50;
                ret[i].abilityType = types[i];
                ret[i].abilityValue = 10000;
                ret[i].abilityValueInc = 1000;
            }
            return ret;
        }
    }
}
