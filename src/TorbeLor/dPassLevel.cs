/*
 * Holds one pass level's threshold and its free and paid rewards, with the BigInteger counts
 * round-tripped through strings by Unity's serialization callbacks.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// freeReward and paidReward are counts; they travel as text in _freeReward and _paidReward.
    /// </summary>
    [Serializable]
    public class dPassLevel : ISerializationCallbackReceiver
    {
        public int condValue;
        public int freeRewardType;
        public int freeRewardId;
        public BigInteger freeReward;
        [SerializeField] protected string _freeReward;
        public int paidRewardType;
        public int paidRewardId;
        public BigInteger paidReward;
        [SerializeField] protected string _paidReward;

        public void OnBeforeSerialize()
        {
            // Unity cannot serialize BigInteger, so the counts are written as decimal text on each
            // save.
            _freeReward = freeReward.ToString();
            _paidReward = paidReward.ToString();
        }

        public void OnAfterDeserialize()
        {
            // Empty text keeps the current value (zero on a new object); BigInteger.Parse throws
            // on non-numeric text.
            if (!string.IsNullOrEmpty(_freeReward)) freeReward = BigInteger.Parse(_freeReward);
            _freeReward = null;
            if (!string.IsNullOrEmpty(_paidReward)) paidReward = BigInteger.Parse(_paidReward);
            _paidReward = null;
        }
    }
}
