using System;

namespace TorbeLor
{
    /// <summary>
    /// atkValue is the damage rate in millionths of attack, growing by atkValueInc per level.
    /// coolTime is in seconds; debuffTime in seconds.
    /// </summary>
    [Serializable]
    public class dSkillActive
    {
        public int id;
        public int rarity;
        public int openLv;
        public float coolTime;
        public int atkValue;
        public int atkValueInc;
        public eSkillDebuff debuffType;
        public int debuffValue;
        public int debuffValueInc;
        public float debuffTime;

        // 플레이 정보
        public int level;
        public int awaken;

        /// <summary>
        /// Four skills, ids 1 to 4, opening at player levels 1, 5, 10 and 20. Skill 2 stuns, skill
        /// 4 burns for a share of attack per second.
        /// </summary>
        public static dSkillActive[] LocalDatas()
        {
            int[] openlvs = { 1, 5, 10, 20 };
            eSkillDebuff[] debuffs = { eSkillDebuff.None, eSkillDebuff.Stun, eSkillDebuff.None, eSkillDebuff.DamageSec };
            dSkillActive[] ret = new dSkillActive[4];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dSkillActive();
                ret[i].id = i + 1;
                ret[i].rarity = i + 1;
                ret[i].openLv = openlvs[i];
                ret[i].coolTime = 5f + 5f * i;
                ret[i].atkValue = 2000000 * (i + 1);
                ret[i].atkValueInc = 100000;
                ret[i].debuffType = debuffs[i];
                ret[i].debuffValue = debuffs[i] == eSkillDebuff.DamageSec ? 100000 : 1;
                ret[i].debuffValueInc = 0;
                ret[i].debuffTime = debuffs[i] == eSkillDebuff.None ? 0f : 2f;
            }
            return ret;
        }
    }
}
