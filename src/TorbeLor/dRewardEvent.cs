using System;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// rewards has one row per reward slot of the screen (4); rewardType 0 is an unused slot.
    /// Dates travel as text in _startAt and _endAt.
    /// </summary>
    [Serializable]
    public class dRewardEvent : ISerializationCallbackReceiver
    {
        public DateTime startAt;
        [SerializeField] protected string _startAt;
        public DateTime endAt;
        [SerializeField] protected string _endAt;
        public nReward[] rewards;

        /// <summary>
        /// A running event (for the server stand-in's game/system) giving 300 diamonds and 50000
        /// gold; slots 3 and 4 unused.
        /// </summary>
        public static dRewardEvent LocalData()
        {
            dRewardEvent ret = new dRewardEvent();
            ret.startAt = new DateTime(2020, 1, 1, 0, 0, 0);
            ret.endAt = new DateTime(2099, 12, 31, 0, 0, 0);
            ret.rewards = new nReward[] { tLocalDatas.Reward(100, 3, 300), tLocalDatas.Reward(100, 11, 50000), tLocalDatas.Reward(0, 0, 0), tLocalDatas.Reward(0, 0, 0) };
            return ret;
        }

        public void OnBeforeSerialize()
        {
            _startAt = startAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _endAt = endAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_startAt))
                startAt = DateTime.ParseExact(_startAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _startAt = null;
            if (!string.IsNullOrEmpty(_endAt))
                endAt = DateTime.ParseExact(_endAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _endAt = null;
        }
    }
}
