/*
 * Defines background entries and builds the two local ones, with ids 1 and 2 matching the bgId
 * values that dArea.LocalDatas hands out.
 */
using System;

namespace TorbeLor
{
    [Serializable]
    public class dBg
    {
        public int id; // 배경 인덱스
        public string path; // 배경 리소스 경로
        /// <summary>
        /// Four-component light values as filled by LocalBg; in the shown data each component lies
        /// between 0 and 255.
        /// </summary>
        public int[] globalLight;
        public int[] charLight;
        public eBgEffect bgEffect;

        
        /// <summary>
        /// Ids are index + 1, so id n sits at index n - 1.
        /// </summary>
        public static dBg[] LocalBg()
        {
            dBg[] outdata = new dBg[2];
            for (int i = 0; i < outdata.Length; i++)
            {
                outdata[i] = new dBg();
                outdata[i].id = i + 1;                
            }

            outdata[0].path = "bg_1area";
            outdata[0].globalLight = new int[] { 107, 141, 173, 255 };
            outdata[0].charLight = new int[] { 116, 156, 159, 255 };
            outdata[0].bgEffect = eBgEffect.BubbleWhite;
            outdata[1].path = "bg_2area";
            outdata[1].globalLight = new int[] { 106, 99, 144, 255 };
            outdata[1].charLight = new int[] { 118, 203, 214, 255 };
            outdata[1].bgEffect = eBgEffect.BubbleBlue;
            
            return outdata;
        }
    }
}
