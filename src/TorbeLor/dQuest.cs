/*
 * Defines quest definitions, each pairing a condition type and target value with rewards, and a
 * daily progress record. Two factories build fixed local quest sets: six daily quests and ten
 * repeat quests. Each factory first fills the shared fields in a loop (sequential ids from 1 and
 * one reward of type 100, id 3, count 100). It then assigns condition type and target by array
 * index. cQuestDaily.LocalDatas makes six progress records whose sid values 1–6 line up with the
 * daily quest ids.
 */
using System.Numerics;

namespace TorbeLor
{
    [System.Serializable]
    public class dQuest
    {
        public int id;
        public eCondition condType;
        public int condValue;
        public int day;
        public nReward[] rewards;

        /// <summary>
        /// Index i gets id i+1, so ret[0] is quest 1 with DailyQuestClear and a target of 5.
        /// </summary>
        public static dQuest[] localDatasDaily()
        {
            dQuest[] ret = new dQuest[6];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dQuest();
                ret[i].rewards = new nReward[] { new nReward() };
                ret[i].id = i + 1;
                ret[i].rewards[0].rewardType = 100;
                ret[i].rewards[0].rewardId = 3;
                // The explicit cast stores the count as a BigInteger.
                ret[i].rewards[0].rewardCount = (BigInteger)100;
            }
            ret[0].condType = eCondition.DailyQuestClear;
            ret[0].condValue = 5;
            ret[1].condType = eCondition.PlayAtttend;
            ret[1].condValue = 1;
            ret[2].condType = eCondition.MonsterCnt;
            ret[2].condValue = 100;
            ret[3].condType = eCondition.PlayTimeM;
            ret[3].condValue = 10;
            ret[4].condType = eCondition.GachaAll;
            ret[4].condValue = 10;
            ret[5].condType = eCondition.EquipComposeAll;
            ret[5].condValue = 10;
            return ret;
        }

        /// <summary>
        /// Same shared setup as the daily set, but ten entries with ids 1–10.
        /// </summary>
        public static dQuest[] localDatasRepeat()
        {
            dQuest[] ret = new dQuest[10];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dQuest();
                ret[i].rewards = new nReward[] { new nReward() };
                ret[i].id = i + 1;
                ret[i].rewards[0].rewardType = 100;
                ret[i].rewards[0].rewardId = 3;
                ret[i].rewards[0].rewardCount = (BigInteger)100;
            }

            // Each of the following pairs sets the condition and target for one entry, by its
            // array position.
            ret[0].condType = eCondition.MonsterCnt;
            ret[0].condValue = 200;
            ret[1].condType = eCondition.GachaWeapon;
            ret[1].condValue = 10;
            ret[2].condType = eCondition.GachaArmor;
            ret[2].condValue = 10;
            ret[3].condType = eCondition.GachaAcc;
            ret[3].condValue = 10;
            ret[4].condType = eCondition.EquipComposeWeapon;
            ret[4].condValue = 10;
            ret[5].condType = eCondition.EquipComposeArmor;
            ret[5].condValue = 10;
            ret[6].condType = eCondition.EquipComposeAcc;
            ret[6].condValue = 10;
            ret[7].condType = eCondition.EnhanceGoldAtk;
            ret[7].condValue = 10;
            ret[8].condType = eCondition.EnhanceGoldHp;
            ret[8].condValue = 10;
            ret[9].condType = eCondition.EnhanceGoldHp;
            ret[9].condValue = 10;
            return ret;
        }

    }
    [System.Serializable]
    public class cQuestDaily
    {
        public int sid;
        public int cond;
        public int limitCnt;
        public int totalCnt;
        /// <summary>
        /// Six records, each starting with cond 0, totalCnt 0 and limitCnt 1.
        /// </summary>
        public static cQuestDaily[] LocalDatas()
        {
            cQuestDaily[] ret = new cQuestDaily[6];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new cQuestDaily();
                ret[i].sid = i + 1;
                ret[i].cond = 0;
                ret[i].limitCnt = 1;
                ret[i].totalCnt = 0;
            }
            return ret;
        }
    }


}
