/*
 * Defines the serializable data for attendance: per-day reward entries, attendance definitions
 * (dAttend), a player's attendance progress (cAttend), and request/response shapes. Unity's
 * serializer does not store DateTime, so dAttend and cAttend copy each DateTime into a private
 * string before serialization and parse it back afterward. That string uses the invariant-culture
 * "yyyy-MM-dd HH:mm:ss" format. Static factories build fixed local sample sets with two attendance
 * types each.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    [Serializable]
    public class AttendReward 
    {
        /// <summary>
        /// Day number this entry applies to; every local factory uses only day 1.
        /// </summary>
        public int day;
        public nReward[] rewards;
    }

    [Serializable]
    public class dAttend : ISerializationCallbackReceiver
    {
        public int attendType;
        public bool isRepeat;
        public AttendReward[] rewards;
        /// <summary>
        /// The runtime value, kept across serialization through _endAt.
        /// </summary>
        public DateTime endAt;
        [SerializeField]
        protected string _endAt;

        /// <summary>
        /// Builds one definition for the given type with a single day-1 reward. isRepeat is true
        /// only when itype is 1, so LocalData(2) gives a non-repeating definition.
        /// </summary>
        public static dAttend LocalData(int itype)
        {
            dAttend ret = new dAttend();
            ret = new dAttend();
            ret.attendType = itype;
            ret.isRepeat = (itype  == 1);
            ret.endAt = new DateTime(2099, 12, 31, 10,0,0);
            AttendReward[] rewards = new AttendReward[1];
            rewards[0] = new AttendReward();
            rewards[0].day = 1;
            rewards[0].rewards = new nReward[1];
            rewards[0].rewards[0] = new nReward();
            rewards[0].rewards[0].rewardId = 11;
            rewards[0].rewards[0].rewardCount = 10000;
            ret.rewards = rewards;
            return ret;
        }

        /// <summary>
        /// Builds definitions for types 1 and 2 from i+1. Because isRepeat tests i==1, type 2 is
        /// the repeating one here.
        /// </summary>
        public static dAttend[] LocalDatas()
        {
            dAttend[] ret = new dAttend[2];
            for (int i = 0; i < 2; i++)
            {
                ret[i] = new dAttend();
                ret[i].attendType = i+1;
                ret[i].isRepeat = (i==1);
                ret[i].endAt = new DateTime(2099,12,31,10,0,0);
                AttendReward[] rewards = new AttendReward[1];
                rewards[0] = new AttendReward();
                rewards[0].day = 1;
                rewards[0].rewards = new nReward[1];
                rewards[0].rewards[0] = new nReward();
                rewards[0].rewards[0].rewardId = 11;
                rewards[0].rewards[0].rewardCount = 10000;
                ret[i].rewards = rewards;
            }

            return ret;
        }

        public void OnBeforeSerialize()
        {
            // Seconds precision: milliseconds and DateTimeKind are not kept, so a round trip can
            // change the value slightly.
            _endAt = endAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void OnAfterDeserialize()
        {
            // A null or empty string leaves endAt as it was. A format mismatch makes ParseExact
            // throw.
            if (!string.IsNullOrEmpty(_endAt))
                endAt = DateTime.ParseExact(_endAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // Clears the shadow string once its value has moved into endAt.
            _endAt = null;
        }
    }

    [Serializable]
    public class cAttend : ISerializationCallbackReceiver
    {
        public int attendType;
        public int day;
        public int clearCnt;
        public DateTime attendAt;
        /// <summary>
        /// String form of attendAt that Unity actually stores, filled by OnBeforeSerialize.
        /// </summary>
        [SerializeField]
        protected string _attendAt;
        public bool attend;
        public void OnBeforeSerialize()
        {
            _attendAt = attendAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_attendAt))
                attendAt = DateTime.ParseExact(_attendAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _attendAt = null;
        }

        /// <summary>
        /// Two progress records for types 1 and 2, with day, clearCnt and attend all reset.
        /// </summary>
        public static cAttend[] Localdatas()
        {
            cAttend[] ret = new cAttend[2];
            for (int i = 0; i < 2; i++)
            {
                ret[i] = new cAttend();
                ret[i].attendType = i+1;
                ret[i].attendAt = new DateTime(2099,12,31,10,0,0);
                ret[i].clearCnt = 0;
                ret[i].day = 0;
                ret[i].attend = false;
            }
            return ret;
        }
    }

    public class AttendTypeRequest
    {
        public int attendType;
    }

    /// <summary>
    /// Response bundle: the attend flag, the updated progress record and a currency payload.
    /// </summary>
    public class AttendInfoReturn
    {
        public bool attend;
        public cAttend playAttend;
        public cGoodsData playCurrency;
    }
}
