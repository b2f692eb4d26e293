using System;

namespace TorbeLor
{
    /// <summary>
    /// Static pet data plus play state (have, count of spirits, level, awaken, extraEffects). The
    /// option ability is granted when every extra slot holds rarity 6 or higher.
    /// </summary>
    [Serializable]
    public class dPet
    {
        public int id;
        public int rarity;
        public int maxAwaken;
        public eEffectType abilityType1;
        public int abilityValue1;
        public int abilityValueInc1;
        public eEffectType abilityType2;
        public int abilityValue2;
        public int abilityValueInc2;
        public eEffectType abilityType3;
        public int abilityValue3;
        public int abilityValueInc3;
        public eEffectType abilityTypeOption;
        public int abilityValueOption;

        // 플레이 정보
        public bool have;
        public int count;
        public int level;
        public int awaken;
        public int[] extraEffects;

        /// <summary>
        /// Four pets, ids 1 to 4, rarity 1 to 4. Each raises attack and health; pets from rarity 2
        /// on can awaken three times.
        /// </summary>
        public static dPet[] LocalDatas()
        {
            dPet[] ret = new dPet[4];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dPet();
                ret[i].id = i + 1;
                ret[i].rarity = i + 1;
                ret[i].maxAwaken = ret[i].rarity > 1 ? 3 : 1;
                ret[i].abilityType1 = eEffectType.AtkBase;
                ret[i].abilityValue1 = 5000 * (i + 1);
                ret[i].abilityValueInc1 = 5000;
                ret[i].abilityType2 = eEffectType.HpBase;
                ret[i].abilityValue2 = 5000 * (i + 1);
                ret[i].abilityValueInc2 = 5000;
                ret[i].abilityType3 = eEffectType.None;
                ret[i].abilityTypeOption = eEffectType.GoldDropRate;
                ret[i].abilityValueOption = 100000;
                ret[i].level = 0;
                ret[i].awaken = 1;
                ret[i].extraEffects = new int[] { -1, -1, -1 };
            }
            return ret;
        }
    }
}
