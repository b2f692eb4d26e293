/*
 * Describes a stage area: background, monster id ranges, monster strength, reward boxes, and gold
 * and experience. LocalDatas builds thirty placeholder areas from the loop index. The two
 * serialization callbacks convert hp, atk, gold and exp to and from decimal text, and an empty
 * string reads back as 0.
 */
using System;
using System.Numerics;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// 던전에 관련된 정보
    /// </summary>
    [Serializable]
    public class dArea : ISerializationCallbackReceiver
    {
        public int id; // 던전 인덱스
        public int bgId; // 배경 번호
        public int[] monsterNormal; // 일반 몬스터 [ 최소 ~ 최대 ]
        public int[] monsterEpic; // 엘리트 몬스터 [ 최소 ~ 최대 ]        
        public int[] monsterBoss; // 보스 몬스터 [ 최소 ~ 최대 ]
        public BigInteger hp; // 몬스터 체력
        [SerializeField] protected string _hp;
        public BigInteger atk; // 몬스터 공격
        [SerializeField] protected string _atk;
        public int normalBox; // 기본 보상 상자 아이디
        public int normalBoxCnt; // 기본 보상 상자 개수
        public int gearBox; // 장비 상자 아이디
        public int gearBoxCnt; // 장비 상자 개수
        public int accBox; // 장신구 상자 아이디
        public int accBoxCnt; // 장신구 상자 개수
        public int petBox; // 펫 상자 아이디
        public int petBoxCnt; // 펫 상자 개수
        public BigInteger gold; // 획득 골드
        [SerializeField] protected string _gold;
        public BigInteger exp; // 획득 경험치 ( 유저 경험치 )
        [SerializeField] protected string _exp;
        public int wave; // 웨이브 수

        /// <summary>
        /// Fills each area from its index i: id is i+1, atk and hp are i*50, gold is id*5 and exp
        /// is i*10. bgId alternates between 1 and 2, and the wave count comes from Random.Range(3,
        /// 6), so it is 3, 4 or 5. Example: i = 7 gives id 8, atk and hp 350, gold 40, exp 70 and
        /// bgId 2. Since 7 % 5 is 2, it also gets normal monsters {2, 3} and elite {5, 8}. The
        /// first area has atk, hp and exp of 0, and box ids and counts are left at 0.
        /// </summary>
        public static dArea[] LocalDatas()
        {
            dArea[] outdata = new dArea[30];
            for (int i = 0; i < outdata.Length; i++)
            {
                outdata[i] = new dArea();
                outdata[i].id = i + 1;
                outdata[i].wave = UnityEngine.Random.Range(3, 6);
                outdata[i].atk = i * 50;
                outdata[i].hp = outdata[i].atk;
                outdata[i].gold = outdata[i].id * 5;
                outdata[i].exp = i * 10;
                // i % 5 picks one of five monster-range patterns, so the pattern repeats every
                // five areas.
                var tempindex = i % 5;
                var tempindex2 = i % 2;
                outdata[i].bgId = tempindex2 + 1;

                if (tempindex == 0)
                {
                    outdata[i].monsterNormal = new int[] { 1, 3 };
                    outdata[i].monsterEpic = new int[] { 5, 7 };
                }
                else if (tempindex == 1)
                {
                    outdata[i].monsterNormal = new int[] { 2, 4 };
                    outdata[i].monsterEpic = new int[] { 6, 8 };
                }
                else if (tempindex == 2)
                {
                    outdata[i].monsterNormal = new int[] { 2, 3 };
                    outdata[i].monsterEpic = new int[] { 5, 8 };
                }
                else if (tempindex == 3)
                {
                    outdata[i].monsterNormal = new int[] { 1, 4 };
                    outdata[i].monsterEpic = new int[] { 6, 7 };
                }
                else
                {
                    outdata[i].monsterNormal = new int[] { 1, 2 };
                    outdata[i].monsterEpic = new int[] { 7, 8 };
                }

                // Every area uses monster id 9 as its boss.
                outdata[i].monsterBoss = new int[] { 9 };
            }
            return outdata;
        }

        public void OnBeforeSerialize()
        {
            _atk = atk.ToString();
            _hp = hp.ToString();
            _gold = gold.ToString();
            _exp = exp.ToString();
        }

        /// <summary>
        /// Each string is parsed and then nulled, so the typed fields alone carry the values until
        /// the next OnBeforeSerialize.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (!string.IsNullOrEmpty(_gold)) gold = System.Numerics.BigInteger.Parse(_gold);
            else gold = 0;
            _gold = null;
            if (!string.IsNullOrEmpty(_atk)) atk = System.Numerics.BigInteger.Parse(_atk);
            else atk = 0;
            _atk = null;
            if (!string.IsNullOrEmpty(_hp)) hp = System.Numerics.BigInteger.Parse(_hp);
            else hp = 0;
            _hp = null;
            if (!string.IsNullOrEmpty(_exp)) exp = System.Numerics.BigInteger.Parse(_exp);
            else exp = 0;
            _exp = null;
        }
    }
}
