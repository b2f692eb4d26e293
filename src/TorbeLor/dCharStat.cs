using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// The stat is abilityValue + abilityValueInc * level. A level costs buyingCount, growing by
    /// the factor buyingCntInc (millionths; 1001000 = x1.001) per level. Gold stats unlock when
    /// the stat with id condType reaches condValue (condType 0 = always open); level-point stats
    /// unlock at player level condValue. buyingCount travels as text in _buyingCount.
    /// </summary>
    [Serializable]
    public class dCharStat : ISerializationCallbackReceiver
    {
        public int id;
        public eEffectType abilityType;
        public int abilityValue;
        public int abilityValueInc;
        public int maxLv;
        public BigInteger buyingCount;
        [SerializeField] protected string _buyingCount;
        public int buyingCntInc;
        public int condType;
        public int condValue;

        // 플레이 정보
        public int level;

        /// <summary>
        /// Gold enhance: 1 attack, 2 health (both open, up to level 5000), 3 crit rate (after 100
        /// attack levels), 4 crit damage (after 100 crit rate levels).
        /// </summary>
        public static dCharStat[] LocalStats()
        {
            dCharStat[] ret = new dCharStat[4];
            ret[0] = Row(1, eEffectType.AtkBase, 10, 5, 5000, 100, 0, 0);
            ret[1] = Row(2, eEffectType.HpBase, 100, 50, 5000, 100, 0, 0);
            ret[2] = Row(3, eEffectType.CrtRate, 1000, 100, 1000, 1000, 1, 100);
            ret[3] = Row(4, eEffectType.CrtDam, 10000, 1000, 1000, 1000, 3, 100);
            return ret;
        }

        /// <summary>
        /// Level-point enhance: attack and health from player level 1, crit damage from 10, gold
        /// drop from 20, each up to level 100 at 1 point a level. Attack and health are flat
        /// points added to the gold enhance base. A stat starts at level 1, the level a reset
        /// (DataHandler.AllResetLvPoint) puts it back to, so its base is one step below zero:
        /// level 1 adds nothing.
        /// </summary>
        public static dCharStat[] LocalLvPoints()
        {
            dCharStat[] ret = new dCharStat[4];
            ret[0] = Row(1, eEffectType.AtkBase, -5, 5, 100, 1, 0, 1);
            ret[1] = Row(2, eEffectType.HpBase, -50, 50, 100, 1, 0, 1);
            ret[2] = Row(3, eEffectType.CrtDam, -10000, 10000, 100, 1, 0, 10);
            ret[3] = Row(4, eEffectType.GoldDropRate, -10000, 10000, 100, 1, 0, 20);
            return ret;
        }

        private static dCharStat Row(int iid, eEffectType type, int ivalue, int iinc, int imaxlv, int iprice, int icondtype, int icondvalue)
        {
            dCharStat ret = new dCharStat();
            ret.id = iid;
            ret.abilityType = type;
            ret.abilityValue = ivalue;
            ret.abilityValueInc = iinc;
            ret.maxLv = imaxlv;
            ret.buyingCount = iprice;
            ret.buyingCntInc = 1001000;
            ret.condType = icondtype;
            ret.condValue = icondvalue;
            return ret;
        }

        public void OnBeforeSerialize()
        {
            _buyingCount = buyingCount.ToString();
        }

        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_buyingCount)) buyingCount = BigInteger.Parse(_buyingCount);
            else buyingCount = 0;
            _buyingCount = null;
        }
    }
}
