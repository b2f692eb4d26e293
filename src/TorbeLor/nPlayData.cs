/*
 * Bundles the player's state into one serializable object for exchange with the server. Several
 * members have their own serialization callbacks. cPlayData, cGoodsData and cPlayCostume copy
 * their BigInteger, date or jagged-array values into plain serialized fields, and those fields are
 * what carry the values.
 */
using System;

namespace TorbeLor
{
    // 유저의 플레이 데이터를 서버에 보내거나 받을때 사용하는 형태
    [Serializable]
    public class nPlayData
    {
        public cPlayData playUser;
        public cGoodsData playCurrency;
        public cPlayCostume playCostumeInfo;
        public cAwakenData playAwaken;

        /// <summary>
        /// Same id-and-count array shape that cBoxData.GetPlayData produces and the
        /// cBoxData(nIdCnt[]) constructor reads.
        /// </summary>
        public nIdCnt[] playBox;
        public int mailCount;
        public int[] playProfileIcon;
        public int[] playProfileTitle;

        public nIdLvInfo[] playGearWeapon;
        public nIdLvInfo[] playGearCape;
        public nIdLvInfo[] playGearHat;
        public nIdLvInfo[] playGearShoes;
        public nIdLvInfo[] playGearNecklace;
        public nIdLvInfo[] playGearRing;
        public nIdLvInfo[] playGearEarring;
        public nIdLvInfo[] playGearTreasure;
        public nIdLvInfo[] playCharSkillPassive;
        public nIdLvInfo[] playCharSkillActive;
        public nIdLvInfo[] playPet;
        
        public int[] playCostumeOutfit;
        public int[] playCostumeWeapon;
        public nIdCnt[] playColorHair;//아이디, 보유수
        public nIdCnt[] playColorTop;//아이디, 보유수
        public nIdCnt[] playColorEye;//아이디, 보유수
        public nIdLv[] playCharEnhanceGold;
        public nIdLv[] playCharEnhancePoint;
        public cPlayerDungeonInfo playDgGold;
        public cPlayerDungeonInfo playDgReinStone;
        public cPlayerDungeonInfo playDgPet;
        public cPlayerDungeonInfo playDgAwakenStone;
        public cPlayerDungeonInfo playDgAwaken;
        public cPlayerDungeonInfo[] playDgGuardian;
        public cPlayerDungeonInfo playDgRelic;
        public cPlayGuardian[] playGuardian;
        public cPlayRelic[] playRelic;
        public sShopPlay[] playShop;
        public sPassPlay[] playPass;
        public cAdBuffLevel playBuff;
        public cAttend[] playAttend; // 0 : 최초 1회, 1 : 일일 1회
        public cPvpPlay playPvp; // 유저 PVP 정보
        public dPvpRank rankPvp; // PVP 랭킹에 등록할때 보낼 정보
        /// <summary>
        /// Lifetime and daily counters, of the same types that are stored locally in pr.es3.
        /// </summary>
        public cTotalRecord playRecordTotal;
        public cDailyRecord playRecordDaily;
        
        //일일 퀘스트
        public cQuestDaily[] playQuestDaily;

        //반복 퀘스트
        public cQuestRepeat[] playQuestRepeat;
        
        //이벤트 퀘스트
        public cQuestEvent[] playQuestEvent;
        public cQuestAttend playQuestEventAttend;

        public cDungeonPreset dgPreset;
        
        //이벤트
        public cEventItem playEventTrade;
        public cEventItem playEventRaise;
        public cEventItem playEventRoulette;
        public cRewardEvent playEventReward;
    }
}
