/*
 * Describes a dungeon with its wave count, timeout, monster id ranges, and stats and rewards for
 * each difficulty. LocalData returns one such dungeon, and LocalDatas returns the same content
 * wrapped in a one-element array. The two methods fill their data separately, so a change to one
 * must be copied to the other to keep them equal.
 */
using System;
using System.Numerics;

namespace TorbeLor
{
    // 던전에 관련된 정보
    [Serializable]
    public class dDungeonInfo
    {
        public int id; // 던전 인덱스
        public int bgId; // 던전 배경 번호
        public int wave; // 웨이브 수
        public int openStage; // 오픈된 스테이지
        public int timeOut; // 던전 타임 오버 시간
        public int[] monsterNormal; // 일반 몬스터 [ 최소 ~ 최대 ]
        public int[] monsterEpic; // 엘리트 몬스터 [ 최소 ~ 최대 ]        
        public int[] monsterBoss; // 보스 몬스터 [ 최소 ~ 최대 ]                
        public nDiffs[] diffs; // 난이도에 따른 보상정보        

        /// <summary>
        /// Builds dungeon 1 with three difficulties, each with id j + 1 and monAtk and monHp of 10
        /// * (j + 1): difficulty 1 gets 10, 2 gets 20 and 3 gets 30. Each difficulty has hpInc
        /// 10000 and a single reward of type 100, id 11, count 2000. openStage is not set here and
        /// stays 0.
        /// </summary>
        public static dDungeonInfo LocalData()
        {
            dDungeonInfo outdata = new dDungeonInfo();
            outdata.id = 1; 
            outdata.bgId = 1; 
            outdata.wave = 3; 
            outdata.timeOut = 60; 
            outdata.monsterNormal = new int[] { 1, 3 }; 
            outdata.monsterEpic = new int[] { 5, 6 }; 
            outdata.monsterBoss = new int[] { 9 }; 
            outdata.diffs = new nDiffs[3]; // 난이도는 3단계로 구분됨.
            for (int j = 0; j < 3; j++)
            {
                outdata.diffs[j] = new nDiffs();
                outdata.diffs[j].id = j + 1;
                outdata.diffs[j].monAtk = 10 * (j + 1);
                outdata.diffs[j].monHp = 10 * (j + 1);
                outdata.diffs[j].hpInc = 10000;
                outdata.diffs[j].rewards = new nReward[1];
                outdata.diffs[j].rewards[0] = new nReward();
                outdata.diffs[j].rewards[0].rewardType = 100;
                outdata.diffs[j].rewards[0].rewardId = 11;
                outdata.diffs[j].rewards[0].rewardCount = 2000;
            }
            return outdata;
        }

        /// <summary>
        /// Same values as LocalData, placed at index 0 of the returned array.
        /// </summary>
        public static dDungeonInfo[] LocalDatas()
        {
            dDungeonInfo[] outdata = new dDungeonInfo[1];
            outdata[0] = new dDungeonInfo();
            outdata[0].id = 1; // 던전 인덱스
            outdata[0].bgId = 1;
            outdata[0].wave = 3;
            outdata[0].timeOut = 60;
            outdata[0].monsterNormal = new int[] { 1, 3 }; // 일반 몬스터 [ 최소 ~ 최대 ]
            outdata[0].monsterEpic = new int[] { 5, 6 }; // 엘리트 몬스터 [ 최소 ~ 최대 ]        
            outdata[0].monsterBoss = new int[] { 9 }; // 보스 몬스터 [ 최소 ~ 최대 ]                
            outdata[0].diffs = new nDiffs[3]; // 난이도는 3단계로 구분됨.
            for (int j = 0; j < 3; j++)
            {
                outdata[0].diffs[j] = new nDiffs();
                outdata[0].diffs[j].id = j + 1;
                outdata[0].diffs[j].monAtk = 10 * (j + 1);
                outdata[0].diffs[j].monHp = 10 * (j + 1);
                outdata[0].diffs[j].hpInc = 10000;
                outdata[0].diffs[j].rewards = new nReward[1];
                outdata[0].diffs[j].rewards[0] = new nReward();
                outdata[0].diffs[j].rewards[0].rewardType = 100;
                outdata[0].diffs[j].rewards[0].rewardId = 11;
                outdata[0].diffs[j].rewards[0].rewardCount = 2000;
            }

            return outdata;
        }
    }
}
