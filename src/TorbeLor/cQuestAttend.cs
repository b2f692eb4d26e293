using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's event attendance state: the number of days attended during the event quest.
    /// </summary>
    [Serializable]
    public class cQuestAttend
    {
        public int day;

        /// <summary>
        /// First day of the event.
        /// </summary>
        public static cQuestAttend Localdatas()
        {
            cQuestAttend ret = new cQuestAttend();
            ret.day = 1;
            return ret;
        }
    }
}
