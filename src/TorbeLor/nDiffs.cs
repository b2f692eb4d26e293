/*
 * Stage difficulty row whose BigInteger monster attack and health cross Unity serialization as
 * decimal strings. Unity cannot serialize BigInteger.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// monAtk and monHp travel as text in _monAtk and _monHp. hpInc is in millionths.
    /// </summary>
    [Serializable]
    public class nDiffs : ISerializationCallbackReceiver
    {
        public int id;
        public BigInteger monAtk;
        [SerializeField] protected string _monAtk;
        public BigInteger monHp;
        [SerializeField] protected string _monHp;
        public int hpInc;
        public nReward[] rewards;

        public void OnBeforeSerialize()
        {
            _monAtk = monAtk.ToString();
            _monHp = monHp.ToString();
        }

        /// <summary>
        /// Empty text leaves the value as it is (zero on a new object). Text that is not a number
        /// makes BigInteger.Parse throw. Each string is cleared after parsing.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_monAtk)) monAtk = BigInteger.Parse(_monAtk);
            _monAtk = null;
            if (!string.IsNullOrEmpty(_monHp)) monHp = BigInteger.Parse(_monHp);
            _monHp = null;
        }
    }
}
