using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// One reward. rewardCount travels as text in _rewardCount, because the serializer does not
    /// write BigInteger.
    /// </summary>
    [Serializable]
    public class nReward : ISerializationCallbackReceiver
    {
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
