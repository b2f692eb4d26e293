using System;

namespace TorbeLor
{
    /// <summary>
    /// Parts 1 to 4 are the assist parts, part 5 the ancient part (enhanced by chance).
    /// abilityType is an eEffectType number; the ability is abilityValue + abilityValueInc *
    /// (level - 1). A level costs buyingCnt + buyingCntInc * level.
    /// </summary>
    [Serializable]
    public class dSysRelic
    {
        public int relicType;
        public int abilityType;
        public int abilityValue;
        public int abilityValueInc;
        public int maxLv;
        public int buyingCnt;
        public int buyingCntInc;

        /// <summary>
        /// One relic (type 1) of five parts: attack, health, crit damage, gold drop, and the
        /// ancient part for attack; each up to level 50.
        /// </summary>
        public static dSysRelic[] LocalDatas()
        {
            eEffectType[] types = { eEffectType.AtkBase, eEffectType.HpBase, eEffectType.CrtDam, eEffectType.GoldDropRate, eEffectType.AtkBase };
            dSysRelic[] ret = new dSysRelic[types.Length * 3];     // relic types 1..3, one per tab, five parts each
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dSysRelic();
                ret[i].relicType = i / types.Length + 1;
                ret[i].abilityType = (int)types[i % types.Length];
                ret[i].abilityValue = 10000;
                ret[i].abilityValueInc = 2000;
                ret[i].maxLv = 50;
                ret[i].buyingCnt = 10;
                ret[i].buyingCntInc = 5;
            }
            return ret;
        }
    }
}
