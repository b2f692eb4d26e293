using System;

namespace TorbeLor
{
    /// <summary>
    /// Each costume grants two abilities while owned. The resource name is "c"/"w" plus the id.
    /// </summary>
    [Serializable]
    public class dCostume
    {
        public int id;
        public eEffectType abilityType1;
        public int abilityValue1;
        public eEffectType abilityType2;
        public int abilityValue2;

        // 플레이 정보
        public bool have;

        /// <summary>
        /// Four outfits, ids 1 to 4; outfit 1 is the starting one.
        /// </summary>
        public static dCostume[] LocalClothes()
        {
            return LocalRows(eEffectType.HpBase);
        }

        /// <summary>
        /// Four weapon skins, ids 1 to 4; skin 1 is the starting one.
        /// </summary>
        public static dCostume[] LocalWeapons()
        {
            return LocalRows(eEffectType.AtkBase);
        }

        private static dCostume[] LocalRows(eEffectType type)
        {
            dCostume[] ret = new dCostume[4];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dCostume();
                ret[i].id = i + 1;
                ret[i].abilityType1 = type;
                ret[i].abilityValue1 = 10000 * (i + 1);
                ret[i].abilityType2 = eEffectType.GoldDropRate;
                ret[i].abilityValue2 = 10000 * (i + 1);
            }
            return ret;
        }
    }
}
