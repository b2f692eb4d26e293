using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's {sid, buyCnt} row: a shop/event buy request, and the per-reward play counters of an event.
    /// </summary>
    [Serializable]
    public class nIdBuyCnt
    {
        public int sid;
        public int buyCnt;
        public int cnt;
        public int cond;

        public nIdBuyCnt()
        {
        }

        public nIdBuyCnt(int isid, int ibuycnt)
        {
            sid = isid;
            buyCnt = ibuycnt;
        }
    }
}
