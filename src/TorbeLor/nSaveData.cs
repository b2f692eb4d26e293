using System;

namespace TorbeLor
{
    /// <summary>
    /// A reduced set of fields sent when saving to the server, including the computed stats from
    /// nUserInfo.
    /// </summary>
    [Serializable]
    public class nSaveData
    {
        public cPlayData playUser; // 서버 저장용 유저 정보
        public cGoodsData playCurrency; // 서버 저장용 재화 데이터
        /// <summary>
        /// The box counts in array form, produced by cBoxData.GetPlayData.
        /// </summary>
        public nIdCnt[] playBox; // 서버 저장용 상자 데이터
        public nUserInfo playUserInfo; // 서버 저장용 유저 계산된 정보
        public cTotalRecord playRecordTotal;
        public cDailyRecord playRecordDaily;
        public cEventItem playEventRoulette;
        public cEventItem playEventRaise;
        public cEventItem playEventTrade;
    }
}
