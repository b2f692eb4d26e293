using System;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// buyCnt counts buys in the current refresh period, totalCnt all buys. refreshAt travels as
    /// text in _refreshAt.
    /// </summary>
    [Serializable]
    public class sShopPlay : ISerializationCallbackReceiver
    {
        public int sid;
        public int buyCnt;
        public int totalCnt;
        public DateTime refreshAt;
        [SerializeField] protected string _refreshAt;

        /// <summary>
        /// One row per product of dShop.LocalDatas, nothing bought yet.
        /// </summary>
        public static sShopPlay[] LocalDatas()
        {
            dShop[] shops = dShop.LocalDatas();
            sShopPlay[] ret = new sShopPlay[shops.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new sShopPlay();
                ret[i].sid = shops[i].id;
                ret[i].refreshAt = DateTime.MaxValue;
            }
            return ret;
        }

        public void OnBeforeSerialize()
        {
            _refreshAt = refreshAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_refreshAt))
                refreshAt = DateTime.ParseExact(_refreshAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _refreshAt = null;
        }
    }
}
