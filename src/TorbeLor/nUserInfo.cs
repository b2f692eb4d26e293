/*
 * Takes a snapshot of the player's computed combat and drop stats for saving to the server.
 * GetMyInfo reads each value from BuffMgr.Instance. charAtk and charHp are BigInteger and travel
 * as decimal text in the serialized atk and hp string fields, which OnBeforeSerialize fills and
 * OnAfterDeserialize parses back.
 */
using TorbeLor;
using System;
using UnityEngine;

namespace TorbeLor
{
    // 유저 정보 저장용 테이블, 서버에 유저 정보를 저장할때 사용합니다.
    [Serializable]
    public class nUserInfo : ISerializationCallbackReceiver
    {
        public float battlePower; // 계산된 전투력        
        [SerializeField] protected string atk;
        public System.Numerics.BigInteger charAtk; // 계산된 ATK
        [SerializeField] protected string hp;
        public System.Numerics.BigInteger charHp; // 계산된 HP
        public int critRate; // 크리티컬 확률
        public float atkSpeed; // 공격속도
        public float movSpeed; // 이동속도
        public float goldRate; // 골드 획득량 % 
        public float expRate; // 경험치 획득량 % 
        public float boxRate; // 보상상자 획득량 %
        public float skillDmg; // 스킬 데미지
        public float skillReuseDec; // 스킬 패시브 재사용 감소 시간
        public float healPerSec; // 초당 회복량


        /// <summary>
        /// Requires BuffMgr.Instance to exist. battlePower is not filled here and stays 0.
        /// </summary>
        public static nUserInfo GetMyInfo()
        {
            nUserInfo userInfo = new nUserInfo();                       
            userInfo.charAtk = BuffMgr.Instance.GetCharAtkExcAd();
            userInfo.charHp = BuffMgr.Instance.GetCharHp();
            userInfo.critRate = BuffMgr.Instance.GetCharCrtRate();
            userInfo.atkSpeed = BuffMgr.Instance.GetCharSpd();
            userInfo.movSpeed = BuffMgr.Instance.GetCharMov();
            userInfo.skillDmg = BuffMgr.Instance.GetSkillDamage();
            userInfo.skillReuseDec = BuffMgr.Instance.GetSkillCooldownReduce();
            userInfo.healPerSec = BuffMgr.Instance.GetHpHealPerSec();
            // 획득량 관련
            userInfo.goldRate = BuffMgr.Instance.GetGoldDropRate();
            userInfo.expRate = BuffMgr.Instance.GetExpDropRate();
            userInfo.boxRate = BuffMgr.Instance.GetChestDropRate();
            return userInfo;
        }

        public void OnBeforeSerialize()
        {
            atk = charAtk.ToString();
            hp = charHp.ToString();

        }

        public void OnAfterDeserialize()
        {
            // An empty or null string reads back as 0; otherwise the decimal text is parsed.
            if (!string.IsNullOrEmpty(atk)) charAtk = System.Numerics.BigInteger.Parse(atk);
            else charAtk = 0;
            atk = null;
            if (!string.IsNullOrEmpty(hp)) charHp = System.Numerics.BigInteger.Parse(hp);
            else charHp = 0;
        }
    }
}
