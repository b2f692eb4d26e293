/*
 * Defines background-music entries and builds nine local ones, each with a resource path.
 */
using System;

namespace TorbeLor
{
    [Serializable]
    public class dBgm
    {
        public int id; // 배경음 인덱스
        public string path; // 배경음 리소스 경로

        /// <summary>
        /// Ids run from 1 to 9 as index + 1, so a lookup by id reads index id - 1; "intro" is id 1
        /// and "pvp" is id 9.
        /// </summary>
        public static dBgm[] LocalBgm()
        {
            dBgm[] outdata = new dBgm[9];
            for (int i = 0; i < outdata.Length; i++)
            {
                outdata[i] = new dBgm();
                outdata[i].id = i + 1;
            }

            outdata[0].path = "intro";
            outdata[1].path = "stage";
            outdata[2].path = "gold";
            outdata[3].path = "reinstone";
            outdata[4].path = "pet";
            outdata[5].path = "awakenstone";
            outdata[6].path = "awaken";
            outdata[7].path = "guardian";
            outdata[8].path = "pvp";

            return outdata;
        }
    }
}
