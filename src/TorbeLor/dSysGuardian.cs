using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's guardian definition: its type and the exp needed at each guardian level.
    /// </summary>
    [Serializable]
    public class dSysGuardian
    {
        /// <summary>
        /// One guardian level: the exp that fills it, and the abilities the guardian gives the hero
        /// at it (abilityValues[i] of abilityTypes[i]).
        /// </summary>
        [Serializable]
        public class Level
        {
            public int maxExp;
            public eEffectType[] abilityTypes;
            public int[] abilityValues;
        }

        public int guardianType;
        /// <summary>
        /// levels[lv - 1] is guardian level lv.
        /// </summary>
        public Level[] levels;

        /// <summary>
        /// One guardian (type 1, matching the one guardian dungeon of dDungeonInfo.LocalDatas)
        /// with ten levels of 10, 20 ... 100 exp, giving 5% more attack and health a level.
        /// </summary>
        public static dSysGuardian[] LocalDatas()
        {
            dSysGuardian ret = new dSysGuardian();
            ret.guardianType = 1;
            ret.levels = new Level[10];
            for (int i = 0; i < ret.levels.Length; i++)
            {
                ret.levels[i] = new Level();
                ret.levels[i].maxExp = 10 * (i + 1);
                ret.levels[i].abilityTypes = new eEffectType[] { eEffectType.AtkBase, eEffectType.HpBase };
                ret.levels[i].abilityValues = new int[] { 50000 * (i + 1), 50000 * (i + 1) };
            }
            return new dSysGuardian[] { ret };
        }
    }
}
