/*
 * Stores the player's currencies for one server in pg.es3. The BigInteger gold values and the
 * DateTime lastTime are copied into the serialized string fields _gold, _goldUsed and _lastTime by
 * OnBeforeSerialize, and parsed back by OnAfterDeserialize. Save stamps lastTime, fills the
 * strings and writes. Load seeds a missing key with an empty instance, loads it and restores the
 * typed values.
 */
using TorbeLor;
using UnityEngine;
using System;
using System.Globalization;
using System.Numerics;

namespace TorbeLor
{
    [System.Serializable]
    public class cGoodsData : ISerializationCallbackReceiver
    {
        public const string PrefsKey = "PlayGoods";
        public int diaPaid; // 유료 다이아
        public int diaFree; // 무료 다이아
        public BigInteger gold; // 골드
        /// <summary>
        /// Decimal text of gold, e.g. "12345678901234567890"; an empty or null value reads back as
        /// 0.
        /// </summary>
        [SerializeField] protected string _gold;
        public BigInteger goldUsed; // 사용 골드
        [SerializeField] protected string _goldUsed;
        public int point; // 심해석 가루
        public int gearReinStone; // 장비강화석
        public int skillReinStone; // 스킬강화석
        public int gearAwakenStone; // 장비각성석
        public int skillAwakenStone; // 스킬각성석
        public int changeStone; // 방향석
        public int pudding; // 큐브석
        public int condMight; // 체력
        public int gachaWeapon; // 가챠포인트
        public int gachaArmor; // 가챠포인트
        public int gachaAcc; // 가챠포인트
        public int gachaTreasure; // 가챠포인트
        public int mileage; // 마일리지 이벤트
        public DateTime lastTime; // 마지막 저장 시간
        [SerializeField] protected string _lastTime;


        /// <summary>
        /// lastTime is set before OnBeforeSerialize so that the saved string carries this save's
        /// time.
        /// </summary>
        public void Save(int iserver)
        {
            lastTime = TimeUtils.Now();
            OnBeforeSerialize();
            var _prefkey = FormatString.CombineAllString(PrefsKey, iserver.ToString());
            ES3.Save<cGoodsData>(_prefkey, this, "pg.es3");
        }
        public static cGoodsData Load(int iserver)
        {
            var _prefkey = FormatString.CombineAllString(PrefsKey, iserver.ToString());
            if (!ES3.KeyExists(_prefkey, "pg.es3")) ES3.Save<cGoodsData>(_prefkey, new cGoodsData(), "pg.es3");
            cGoodsData outdata = ES3.Load<cGoodsData>(_prefkey, "pg.es3");
            outdata.OnAfterDeserialize();
            return outdata;
        }

        public void OnBeforeSerialize()
        {
            _gold = gold.ToString();
            _goldUsed = goldUsed.ToString();
            // Only second precision is kept, so any fraction of a second is dropped on the round
            // trip.
            _lastTime = lastTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_gold)) gold = System.Numerics.BigInteger.Parse(_gold);
            else gold = 0;
            _gold = null;
            if (!string.IsNullOrEmpty(_goldUsed)) goldUsed = System.Numerics.BigInteger.Parse(_goldUsed);
            else goldUsed = 0;
            _goldUsed = null;
            // A missing time string leaves lastTime as it is instead of resetting it. Each string
            // is nulled after parsing, so only the typed fields hold the values.
            if (!string.IsNullOrEmpty(_lastTime)) lastTime = DateTime.ParseExact(_lastTime, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _lastTime = null;
        }
    }
}
