using System;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// A product of one shop tab (shopType). buyingType 1 = real money (productId, price
    /// buyingCnt), 2 = watch an ad, otherwise goods (buyingType, buyingId) worth buyingCnt each;
    /// buyingId 99 = mileage. limitCnt buys per refreshType period. For Pass products
    /// rewards[0].rewardId is the pass id and rewardCount the page index. Dates travel as text in
    /// _endAt and _refreshAt.
    /// </summary>
    [Serializable]
    public class dShop : ISerializationCallbackReceiver
    {
        public int id;
        public eShopType shopType;
        public int sortOrder;
        public string path;
        public string productId;
        public int buyingType;
        public int buyingId;
        public int buyingCnt;
        public int mileage;
        public int openStage;
        public eRefreshType refreshType;
        public int refreshValue;
        public int limitCnt;
        public nReward[] rewards;
        public DateTime endAt;
        [SerializeField] protected string _endAt;

        // 플레이 정보
        public int buyCnt;
        public int totalCnt;
        public DateTime refreshAt;
        [SerializeField] protected string _refreshAt;

        /// <summary>
        /// One product per tab: 1 ad-free pack (special pack, real money, grants type 3), 2 event
        /// pack, 3 costume pack, 4 diamonds (real money), 5 free diamonds for an ad (general), 6 a
        /// box for mileage, 7 an outfit, 8 a weapon skin; 9 to 12 the paid page 0 of dPass ids 1
        /// to 4. Goods prices are in diamonds (type 100, id 3).
        /// </summary>
        public static dShop[] LocalDatas()
        {
            dShop[] ret = new dShop[12];
            ret[0] = Row(1, eShopType.SpecialPack, 1, 0, 5, eRefreshType.Account, 1, tLocalDatas.Reward(eRewardType.PRO_TYPE_ADREMOVE, 1, 1), tLocalDatas.Reward(100, 3, 300));
            ret[0].productId = "adremove";
            ret[1] = Row(2, eShopType.Event, 100, 3, 100, eRefreshType.Daily, 3, tLocalDatas.Reward(600, 1, 5));
            ret[2] = Row(3, eShopType.CostumePack, 100, 3, 500, eRefreshType.Account, 1, tLocalDatas.Reward(421, 2, 1), tLocalDatas.Reward(422, 2, 1));
            ret[3] = Row(4, eShopType.Dia, 1, 0, 1, eRefreshType.None, 0, tLocalDatas.Reward(100, 3, 1000));
            ret[3].productId = "dia1000";
            ret[3].mileage = 10;
            ret[4] = Row(5, eShopType.General, 2, 0, 0, eRefreshType.Daily, 5, tLocalDatas.Reward(100, 3, 50));
            ret[5] = Row(6, eShopType.Mileage, 100, 99, 10, eRefreshType.Daily, 10, tLocalDatas.Reward(600, 1, 1));
            ret[6] = Row(7, eShopType.CostumeCloth, 100, 3, 300, eRefreshType.Account, 1, tLocalDatas.Reward(421, 3, 1));
            ret[7] = Row(8, eShopType.CostumeWeapon, 100, 3, 300, eRefreshType.Account, 1, tLocalDatas.Reward(422, 3, 1));
            for (int i = 8; i < 12; i++)
            {
                ret[i] = Row(i + 1, eShopType.Pass, 1, 0, 10, eRefreshType.Account, 1, tLocalDatas.Reward(500, i - 7, 0));
                ret[i].productId = "pass" + (i - 7);
            }
            return ret;
        }

        private static dShop Row(int iid, eShopType type, int ibuyingtype, int ibuyingid, int ibuyingcnt, eRefreshType refresh, int ilimit, params nReward[] irewards)
        {
            dShop ret = new dShop();
            ret.id = iid;
            ret.shopType = type;
            ret.sortOrder = iid;
            ret.path = "";
            ret.productId = "";
            ret.buyingType = ibuyingtype;
            ret.buyingId = ibuyingid;
            ret.buyingCnt = ibuyingcnt;
            ret.refreshType = refresh;
            ret.refreshValue = 1;
            ret.limitCnt = ilimit;
            ret.rewards = irewards;
            ret.endAt = new DateTime(2099, 12, 31, 0, 0, 0);
            ret.refreshAt = DateTime.MaxValue;
            return ret;
        }

        public void OnBeforeSerialize()
        {
            _endAt = endAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _refreshAt = refreshAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_endAt))
                endAt = DateTime.ParseExact(_endAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _endAt = null;
            if (!string.IsNullOrEmpty(_refreshAt))
                refreshAt = DateTime.ParseExact(_refreshAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _refreshAt = null;
        }
    }
}
