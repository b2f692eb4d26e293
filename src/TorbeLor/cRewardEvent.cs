using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's reward event play state: sid 0 = not claimed yet.
    /// </summary>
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
