using System;

namespace TorbeLor
{
    /// <summary>
    /// The ability is abilityValue at level 1 plus abilityValueInc per level after.
    /// </summary>
    [Serializable]
    public class dSkillPassive
    {
        public int id;
        public int rarity;
        public int openLv;
        public int maxLv;
        public eEffectType abilityType;
        public int abilityValue;
        public int abilityValueInc;

        // 플레이 정보
        public int level;

        /// <summary>
        /// Four passives, ids 1 to 4, for attack, health, crit damage and gold drop, opening at
        /// player levels 1, 5, 10 and 20, each up to level 100.
        /// </summary>
        public static dSkillPassive[] LocalDatas()
        {
            int[] openlvs = { 1, 5, 10, 20 };
            eEffectType[] types = { eEffectType.AtkBase, eEffectType.HpBase, eEffectType.CrtDam, eEffectType.GoldDropRate };
            dSkillPassive[] ret = new dSkillPassive[4];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dSkillPassive();
                ret[i].id = i + 1;
                ret[i].rarity = i + 1;
                ret[i].openLv = openlvs[i];
                ret[i].maxLv = 100;
                ret[i].abilityType = types[i];
                ret[i].abilityValue = 10000;
                ret[i].abilityValueInc = 1000;
            }
            return ret;
        }
    }
}
