/*
 * Goods entry of type, id and count. The BigInteger count crosses Unity serialization as a decimal
 * string in _propertyCount. It can be built from its values or copied from a reward.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// Goods of one kind. propertyCount travels as text in _propertyCount.
    /// </summary>
    [Serializable]
    public class nGoods : ISerializationCallbackReceiver
    {
        public int propertyType;
        public int propertyId;
        public BigInteger propertyCount;
        [SerializeField] protected string _propertyCount;

        public nGoods()
        {
        }

        public nGoods(int itype, int iid, BigInteger icount)
        {
            propertyType = itype;
            propertyId = iid;
            propertyCount = icount;
        }

        /// <summary>
        /// Copies the reward's three fields one to one; a null reward throws on the first read.
        /// </summary>
        public nGoods(nReward reward)
        {
            propertyType = reward.rewardType;
            propertyId = reward.rewardId;
            propertyCount = reward.rewardCount;
        }

        public void OnBeforeSerialize()
        {
            _propertyCount = propertyCount.ToString();
        }

        /// <summary>
        /// Missing or empty text keeps the current count. "1500" parses to 1500, and text that is
        /// not a number makes BigInteger.Parse throw. The string is then cleared.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_propertyCount)) propertyCount = BigInteger.Parse(_propertyCount);
            _propertyCount = null;
        }
    }
}
