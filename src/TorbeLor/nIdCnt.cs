using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's {sid, cnt} row: a request body and an id-count pair (boxes, colours).
    /// </summary>
    [Serializable]
    public class nIdCnt
    {
        public int sid;
        public int cnt;

        public nIdCnt()
        {
        }

        public nIdCnt(int isid)
        {
            sid = isid;
        }

        public nIdCnt(int isid, int icnt)
        {
            sid = isid;
            cnt = icnt;
        }
    }
}
