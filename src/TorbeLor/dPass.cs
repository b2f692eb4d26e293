using System;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// passType 1 = a pass keyed by its condType, 2 = the event pass. Levels are shown in pages
    /// of passUnit levels; isPaid, haveLvFrees, haveLvPaids and shopIds are per page and are
    /// sized by DataHandler.LoadPass. bgTop and bgBottom are RGB 0..255. Dates travel as text in
    /// _startAt, _endAt and _refreshAt.
    /// </summary>
    [Serializable]
    public class dPass : ISerializationCallbackReceiver
    {
        public int id;
        public int passType;
        public eCondition condType;
        public int passUnit;
        public dPassLevel[] levels;
        public int[] bgTop;
        public int[] bgBottom;
        public DateTime startAt;
        [SerializeField] protected string _startAt;
        public DateTime endAt;
        [SerializeField] protected string _endAt;

        // 플레이 정보
        public int progress;
        public int availLevel;
        public bool[] isPaid;
        public int[] haveLvFrees;
        public int[] haveLvPaids;
        public int[] shopIds;
        public DateTime refreshAt;
        [SerializeField] protected string _refreshAt;

        /// <summary>
        /// Four passes of ten levels on one page: 1 monster kills (every 100), 2 player level
        /// (every 5), 3 stage clear (every 5 stages from 101), 4 the running event pass on monster
        /// kills. Free rewards are diamonds, paid rewards boxes. dShop products 9 to 12 sell them.
        /// </summary>
        public static dPass[] LocalDatas()
        {
            eCondition[] conds = { eCondition.MonsterCnt, eCondition.PlayerLv, eCondition.StageClear, eCondition.MonsterCnt };
            int[] steps = { 100, 5, 5, 200 };
            int[] starts = { 0, 0, 100, 0 };
            dPass[] ret = new dPass[conds.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dPass();
                ret[i].id = i + 1;
                ret[i].passType = i < 3 ? 1 : 2;
                ret[i].condType = conds[i];
                ret[i].passUnit = 10;
                ret[i].bgTop = new int[] { 80, 120, 200 };
                ret[i].bgBottom = new int[] { 20, 30, 60 };
                ret[i].startAt = new DateTime(2020, 1, 1, 0, 0, 0);
                ret[i].endAt = new DateTime(2099, 12, 31, 0, 0, 0);
                ret[i].levels = new dPassLevel[10];
                for (int j = 0; j < ret[i].levels.Length; j++)
                {
                    dPassLevel lv = new dPassLevel();
                    lv.condValue = starts[i] + steps[i] * (j + 1);
                    lv.freeRewardType = 100;
                    lv.freeRewardId = 3;
                    lv.freeReward = 10;
                    lv.paidRewardType = 600;
                    lv.paidRewardId = 1;
                    lv.paidReward = 1;
                    ret[i].levels[j] = lv;
                }
            }
            return ret;
        }

        public void OnBeforeSerialize()
        {
            _startAt = startAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _endAt = endAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _refreshAt = refreshAt.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_startAt))
                startAt = DateTime.ParseExact(_startAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _startAt = null;
            if (!string.IsNullOrEmpty(_endAt))
                endAt = DateTime.ParseExact(_endAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _endAt = null;
            if (!string.IsNullOrEmpty(_refreshAt))
                refreshAt = DateTime.ParseExact(_refreshAt, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            _refreshAt = null;
        }
    }
}
