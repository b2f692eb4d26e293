using System;

namespace TorbeLor
{
    /// <summary>
    /// Static gear data plus the play state copied from nIdLvInfo (have, count, level, awaken,
    /// extraEffects). Rarity runs 1..7 and grade 1..4 within a rarity. abilityValueInc is the
    /// per-level growth in 1/100000 of abilityValue.
    /// </summary>
    [Serializable]
    public class dGear
    {
        public int id;
        public int rarity;
        public int grade;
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

        // 플레이 정보
        public bool have;
        public int count;
        public int level;
        public int awaken;
        public int[] extraEffects;

        /// <summary>
        /// Twenty-eight pieces, ids 1 to 28: rarity 1 to 7, grades 1 to 4 each (the guardian's growth
        /// materials are ids 25 to 28, EScrGuardienAwakenGear.cs:129). Every
        /// slot uses the same table; ability 1 is attack, ability 2 health. Pieces from rarity 2 on
        /// can awaken three times. Values are in 1/100000 (10000 = +10%).
        /// </summary>
        public static dGear[] LocalDatas()
        {
            dGear[] ret = new dGear[28];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dGear();
                ret[i].id = i + 1;
                ret[i].rarity = i / 4 + 1;
                ret[i].grade = i % 4 + 1;
                ret[i].maxAwaken = ret[i].rarity > 1 ? 3 : 1;
                ret[i].abilityType1 = eEffectType.AtkBase;
                ret[i].abilityValue1 = 10000 * (i + 1);
                ret[i].abilityValueInc1 = 5000;
                ret[i].abilityType2 = eEffectType.HpBase;
                ret[i].abilityValue2 = 10000 * (i + 1);
                ret[i].abilityValueInc2 = 5000;
                ret[i].abilityType3 = eEffectType.None;
                ret[i].level = 0;
                ret[i].awaken = 1;
                ret[i].extraEffects = new int[] { -1, -1, -1 };
            }
            return ret;
        }
    }
}
