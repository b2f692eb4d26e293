using System;

namespace TorbeLor
{
    /// <summary>
    /// Extra-option reroll request (gear/extra/{type}, pet/extra, guardian/extra): the item, its
    /// lines after the reroll, and which lines the reroll was free to change (the others were kept
    /// or locked, and each open kept line adds to the price).
    /// </summary>
    [Serializable]
    public class nIdExtras
    {
        public int sid;
        public int[] extras;
        public bool[] changes;

        public nIdExtras()
        {
        }

        public nIdExtras(int sid, int[] extras, bool[] changes)
        {
            this.sid = sid;
            this.extras = extras;
            this.changes = changes;
        }
    }

    /// <summary>
    /// Answer of gear enhance, awaken, compose and compose all: the gear rows of that type that
    /// changed, the gear made (compose) and the currency after.
    /// </summary>
    [Serializable]
    public class nGearReturn : nGoodsGet
    {
        public nIdLvInfo[] playGear;
    }

    /// <summary>
    /// Answer of an extra-option reroll: the lines kept and the currency after.
    /// </summary>
    [Serializable]
    public class nExtraReturn : nGoodsGet
    {
        public int sid;
        public int[] extras;
    }
}
