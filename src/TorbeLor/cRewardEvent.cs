// The game's reward event play state: sid 0 = not claimed yet.
using System;

namespace TorbeLor
{
    [Serializable]
    public class cRewardEvent
    {
        public int sid;

        /// <summary>
        /// Not claimed (for the server stand-in's game/play).
        /// </summary>
        public static cRewardEvent LocalData()
        {
            return new cRewardEvent();
        }
    }
}
