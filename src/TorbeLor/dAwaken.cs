using System;

namespace TorbeLor
{
    /// <summary>
    /// Entry N-1 is awaken step N. coolTimeDec is the skill cool time cut in millionths.
    /// </summary>
    [Serializable]
    public class dAwaken
    {
        public int maxLv;
        public int coolTimeDec;

        /// <summary>
        /// Five steps: level caps 20, 40, 60, 80, 100 and a cool time cut of 0% to 20%.
        /// </summary>
        public static dAwaken[] LocalDatas()
        {
            dAwaken[] ret = new dAwaken[5];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new dAwaken();
                ret[i].maxLv = 20 * (i + 1);
                ret[i].coolTimeDec = 50000 * i;
            }
            return ret;
        }
    }
}
