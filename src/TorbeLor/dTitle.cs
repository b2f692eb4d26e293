using System;

namespace TorbeLor
{
    /// <summary>
    /// A title is unlocked by reaching condValue on condType and grants its ability while owned.
    /// category sorts it into a profile tab; grade picks its colour (0 to 5). Ids run 1..Count.
    /// </summary>
    [Serializable]
    public class dTitle
    {
        public const string PrefsKey = "PlayTitle";
        public int id;
        public eContent category;
        public int grade;
        public eCondition condType;
        public int condValue;
        public eEffectType abilityType;
        public int abilityValue;

        // 플레이 정보
        public bool have;

        /// <summary>
        /// Sixty titles, ids 1 to 60, twelve per category (battle, equipment, summon, dungeon,
        /// etc.). Each needs a growing count of its category's condition and grants attack.
        /// </summary>
        public static dTitle[] localDatas()
        {
            eCondition[] conds = { eCondition.MonsterCnt, eCondition.EquipLvAll, eCondition.GachaAll, eCondition.DgClearAll, eCondition.PlayerLv };
            dTitle[] ret = new dTitle[60];
            for (int i = 0; i < ret.Length; i++)
            {
                int icategory = i % 5;
                int istep = i / 5;
                ret[i] = new dTitle();
                ret[i].id = i + 1;
                ret[i].category = (eContent)(icategory + 1);
                ret[i].grade = istep / 2;
                ret[i].condType = conds[icategory];
                ret[i].condValue = 10 * (istep + 1);
                ret[i].abilityType = eEffectType.AtkBase;
                ret[i].abilityValue = 10000 * (istep + 1);
            }
            return ret;
        }

        /// <summary>
        /// Writes the ids of the owned titles to pt.es3.
        /// </summary>
        public static void Save(dTitle[] datas)
        {
            var owned = new System.Collections.Generic.List<int>();
            for (int i = 0; i < datas.Length; i++)
            {
                if (datas[i] != null && datas[i].have) owned.Add(datas[i].id);
            }
            ES3.Save<int[]>(PrefsKey, owned.ToArray(), Global.ES3_PlayTitle);
        }
    }
}
