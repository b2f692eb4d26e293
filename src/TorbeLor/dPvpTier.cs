/*
 * One PvP tier: its point floor, up to four stat bonuses with unused slots typed None, and a
 * reward whose BigInteger count is kept as text for Unity serialization.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// condValue is the rank points needed. rewardCount travels as text in _rewardCount.
    /// </summary>
    [Serializable]
    public class dPvpTier : ISerializationCallbackReceiver
    {
        public int id;
        public int condValue;
        public eEffectType abilityType1;
        public int abilityValue1;
        public eEffectType abilityType2;
        public int abilityValue2;
        public eEffectType abilityType3;
        public int abilityValue3;
        public eEffectType abilityType4;
        public int abilityValue4;
        public int rewardType;
        public int rewardId;
        public BigInteger rewardCount;
        [SerializeField] protected string _rewardCount;

        public void OnBeforeSerialize()
        {
            // Refreshed on every save so the text matches the current count.
            _rewardCount = rewardCount.ToString();
        }

        public void OnAfterDeserialize()
        {
            // Empty text leaves rewardCount as is; the text is then cleared.
            if (!string.IsNullOrEmpty(_rewardCount)) rewardCount = BigInteger.Parse(_rewardCount);
            _rewardCount = null;
        }
    }
}
