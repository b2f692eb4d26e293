/*
 * Defines the serializable mail entry, which carries rewards and two timestamps (end and read),
 * plus the response wrappers that return mail lists. Like the attendance types, each DateTime is
 * saved as an invariant "yyyy-MM-dd HH:mm:ss" string before serialization and parsed back
 * afterward.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    [Serializable]
    public class dMail : ISerializationCallbackReceiver
    {
        public string id;
        public string header;
        public string title;
        public nReward[] rewards;
        public DateTime endAt;
        [SerializeField]
        protected string _endAt;
        public DateTime readAt;
        [SerializeField]
        protected string _readAt;

        /// <summary>
        /// Returns an empty, non-null array, so callers can iterate without a null check.
        /// </summary>
        public static dMail[] LocalDatas()
        {
            return new dMail[0];
        }


        public void OnBeforeSerialize()
        {
            _endAt = endAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // An unset readAt is written as DateTime's default value, not as an empty string.
            _readAt = readAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Each timestamp is restored on its own, so a missing _readAt does not block _endAt.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_endAt))
                endAt = DateTime.ParseExact(_endAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _endAt = null;

            if (!string.IsNullOrEmpty(_readAt))
                readAt = DateTime.ParseExact(_readAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _readAt = null;
        }
    }



    [Serializable]
    public class nMailRefreshReturn
    {
        public dMail[] playMail;
    }

    /// <summary>
    /// Adds the mail list to whatever nGoodsGet carries.
    /// </summary>
    [Serializable]
    public class nMailGetReturn : nGoodsGet
    { 
        public dMail[] playMail;

    }
}
