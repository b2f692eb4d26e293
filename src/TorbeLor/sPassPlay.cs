/*
 * Keeps a player's state for one pass: a paid flag and haveLvFrees and haveLvPaids entries per
 * page, plus a refresh time that Unity's serializer carries as text. LocalDatas builds the
 * starting rows from dPass.LocalDatas, and the two serialization callbacks copy refreshAt to and
 * from _refreshAt.
 */
using System;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// refreshAt travels as text in _refreshAt.
    /// </summary>
    [Serializable]
    public class sPassPlay : ISerializationCallbackReceiver
    {
        public int sid;
        public int progress;
        public bool[] isPaid;
        public int[] haveLvFrees;
        public int[] haveLvPaids;
        public DateTime refreshAt;
        [SerializeField] protected string _refreshAt;

        /// <summary>
        /// One row per pass of dPass.LocalDatas with nothing paid or claimed.
        /// </summary>
        public static sPassPlay[] LocalDatas()
        {
            dPass[] passes = dPass.LocalDatas();
            sPassPlay[] ret = new sPassPlay[passes.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                // Pages round up: 25 levels with passUnit 10 give 24/10+1 = 3 pages. passUnit must
                // not be 0.
                int pages = (passes[i].levels.Length - 1) / passes[i].passUnit + 1;
                ret[i] = new sPassPlay();
                ret[i].sid = passes[i].id;
                ret[i].isPaid = new bool[pages];
                ret[i].haveLvFrees = new int[pages];
                ret[i].haveLvPaids = new int[pages];
                ret[i].refreshAt = passes[i].endAt;
            }
            return ret;
        }

        public void OnBeforeSerialize()
        {
            _refreshAt = refreshAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void OnAfterDeserialize()
        {
            // An empty text keeps refreshAt as it was. Text in any other form makes ParseExact
            // throw.
            if (!string.IsNullOrEmpty(_refreshAt))
                refreshAt = DateTime.ParseExact(_refreshAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _refreshAt = null;
        }
    }
}
