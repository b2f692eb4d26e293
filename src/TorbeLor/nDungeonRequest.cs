using System;

namespace TorbeLor
{
    /// <summary>
    /// Request of dg/{kind} and guardian/dg: entering level lv (a ticket is taken), its clear
    /// (isClear), or skipCnt runs of a cleared level. sid is the guardian of the guardian dungeon;
    /// bonus is the player's dungeon bonus on the RateMax scale (RateMax pays the reward once).
    /// </summary>
    [Serializable]
    public class nDungeonRequest
    {
        public int sid;
        public int lv;
        public bool isClear;
        public int skipCnt;
        public int bonus;

        public nDungeonRequest()
        {
        }

        public nDungeonRequest(int sid, int lv)
        {
            this.sid = sid;
            this.lv = lv;
        }
    }

    /// <summary>
    /// Response of dg/{kind} and guardian/dg: the goods paid, the currency after, and the
    /// dungeon's play row (tickets, level).
    /// </summary>
    [Serializable]
    public class nDungeonReturn : nGoodsGet
    {
        public cPlayerDungeonInfo playDg;
    }
}
