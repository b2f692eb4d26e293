/*
 * Defines monsters by id, resource path, speed and group, and builds nine local ones with ids 1 to
 * 9.
 */
using System;

namespace TorbeLor
{
    [Serializable]
    public class dMonster
    {
        public int id; // 몬스터 인덱스
        public string path; // 몬스터 리소스 경로
        public int speed; // 몬스터 이동 속도
        public int group; // 몬스터 그룹

        /// <summary>
        /// Ids are index + 1. Id 9 ("shark", speed 7) is the boss id used by dArea.LocalDatas and
        /// dDungeonInfo, and their normal and elite ranges use ids 1 to 8. group is not set here
        /// and stays 0.
        /// </summary>
        public static dMonster[] LocalDatas()
        {
            dMonster[] outdata = new dMonster[9];
            for (int i = 0; i < outdata.Length; i++)
            {
                outdata[i] = new dMonster();
                outdata[i].id = i + 1;                
            }

            outdata[0].path = "starfish";
            outdata[0].speed = 2;
            outdata[1].path = "starfish2";
            outdata[1].speed = 2;
            outdata[2].path = "hermitcrab";
            outdata[2].speed = 4;
            outdata[3].path = "hermitcrab2";
            outdata[3].speed = 4;
            outdata[4].path = "sunfish";
            outdata[4].speed = 6;
            outdata[5].path = "sunfish2";
            outdata[5].speed = 6;
            outdata[6].path = "coralking";
            outdata[6].speed = 3;
            outdata[7].path = "coralking2";
            outdata[7].speed = 3;
            outdata[8].path = "shark";
            outdata[8].speed = 7;            

            return outdata;
        }
    }
}
