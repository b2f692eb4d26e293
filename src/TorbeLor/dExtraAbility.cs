using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's extra (random option) ability table row rolled into awaken slots of gear, pets and guardians.
    /// </summary>
    [Serializable]
    public class dExtraAbility
    {
        public int id;
        public int rarity;
        public eEffectType abilityType;
        public int abilityValue;

        /// <summary>
        /// Four effect types (attack, health, crit damage, gold drop) at each rarity 1 to 7: ids 1
        /// to 28, id = type index * 7 + rarity, value 10000 per rarity step.
        /// </summary>
        public static dExtraAbility[] LocalDatas()
        {
            eEffectType[] types = { eEffectType.AtkBase, eEffectType.HpBase, eEffectType.CrtDam, eEffectType.GoldDropRate };
            dExtraAbility[] ret = new dExtraAbility[types.Length * 7];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dExtraAbility();
                ret[i].id = i + 1;
                ret[i].rarity = i % 7 + 1;
                ret[i].abilityType = types[i / 7];
                ret[i].abilityValue = 10000 * ret[i].rarity;
            }
            return ret;
        }
    }
}
