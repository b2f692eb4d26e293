using System;

namespace TorbeLor
{
    /// <summary>
    /// set holds the member costume ids; -1 is an unused slot.
    /// </summary>
    [Serializable]
    public class dCostumeSet
    {
        public int id;
        public int[] set;
        public eEffectType abilityType;
        public int abilityValue;

        /// <summary>
        /// Outfit sets: 1 = outfits 1 and 2, 2 = outfits 3 and 4.
        /// </summary>
        public static dCostumeSet[] LocalClothes()
        {
            return LocalRows(eEffectType.HpBase);
        }

        /// <summary>
        /// Weapon skin sets: 1 = skins 1 and 2, 2 = skins 3 and 4.
        /// </summary>
        public static dCostumeSet[] LocalWeapons()
        {
            return LocalRows(eEffectType.AtkBase);
        }

        private static dCostumeSet[] LocalRows(eEffectType type)
        {
            dCostumeSet[] ret = new dCostumeSet[2];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dCostumeSet();
                ret[i].id = i + 1;
                ret[i].set = new int[] { i * 2 + 1, i * 2 + 2 };
                ret[i].abilityType = type;
                ret[i].abilityValue = 50000 * (i + 1);
            }
            return ret;
        }
    }
}
