/*
 * Holds a fighter's battle stats for PvP, with BigInteger attack and health carried as decimal
 * text through Unity's serialization callbacks.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// skillDamage is in millionths. charAtk and charHp travel as text in _charAtk and _charHp.
    /// </summary>
    [Serializable]
    public class dPvpSpec : ISerializationCallbackReceiver
    {
        public BigInteger charAtk;
        [SerializeField] protected string _charAtk;
        public BigInteger charHp;
        [SerializeField] protected string _charHp;
        public float criticalPower;
        public int criticalRate;
        public float move;
        public float speed;
        public int skillDamage;
        public int[] skillPreset;
        public int[] skillLv;
        public float[] skillCool;

        public void OnBeforeSerialize()
        {
            // Written on each save because Unity cannot serialize BigInteger directly.
            _charAtk = charAtk.ToString();
            _charHp = charHp.ToString();
        }

        public void OnAfterDeserialize()
        {
            // Empty text keeps the current value; BigInteger.Parse throws on malformed text. The
            // text copies are cleared after parsing.
            if (!string.IsNullOrEmpty(_charAtk)) charAtk = BigInteger.Parse(_charAtk);
            _charAtk = null;
            if (!string.IsNullOrEmpty(_charHp)) charHp = BigInteger.Parse(_charHp);
            _charHp = null;
        }
    }
}
