using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// Claimable once the weekly tries reach condValue; ids rise along the track. rewardCount
    /// travels as text in _rewardCount.
    /// </summary>
    [Serializable]
    public class dPvpRew : ISerializationCallbackReceiver
    {
        public int id;
        public int condValue;
        public int rewardType;
        public int rewardId;
        public BigInteger rewardCount;
        [SerializeField] protected string _rewardCount;

        public void OnBeforeSerialize()
        {
            _rewardCount = rewardCount.ToString();
        }

        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_rewardCount)) rewardCount = BigInteger.Parse(_rewardCount);
            _rewardCount = null;
        }
    }
}
