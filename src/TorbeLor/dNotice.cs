/*
 * Carries one notice's title, message and end time, and uses Unity's serialization callbacks so
 * the DateTime end time round-trips as text; LocalDatas supplies a single welcome notice.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// endAt travels as text in _endAt.
    /// </summary>
    [Serializable]
    public class dNotice : ISerializationCallbackReceiver
    {
        public string title;
        public string msg;
        public DateTime endAt;
        [SerializeField] protected string _endAt;

        public string GetTitle()
        {
            return title;
        }

        public string GetMsg()
        {
            return msg;
        }

        /// <summary>
        /// One welcome notice.
        /// </summary>
        public static dNotice[] LocalDatas()
        {
            dNotice ret = new dNotice();
            ret.title = "Welcome";
            ret.msg = "Welcome to the game. Have fun!";
            ret.endAt = new DateTime(2099, 12, 31, 0, 0, 0);
            return new dNotice[] { ret };
        }

        public void OnBeforeSerialize()
        {
            // Written on every save in one fixed pattern with the invariant culture, so the text
            // reads the same whatever the device locale.
            _endAt = endAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void OnAfterDeserialize()
        {
            // Empty text leaves endAt unchanged; text that does not match the exact pattern makes
            // ParseExact throw.
            if (!string.IsNullOrEmpty(_endAt))
                endAt = DateTime.ParseExact(_endAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _endAt = null;
        }
    }
}
