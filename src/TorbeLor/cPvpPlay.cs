using System;

namespace TorbeLor
{
    /// <summary>
    /// availWeeklyIndex is worked out by DataHandler from weeklyTry. rewardWeekly and rewardTier
    /// are the highest reward ids already claimed.
    /// </summary>
    [Serializable]
    public class cPvpPlay
    {
        public int ticket;
        public int weeklyTry;
        public int availWeeklyIndex;
        public int rewardWeekly;
        public int rewardTier;
        public int usePreset;
        public int usePetPreset;
        public int useExtraPreset;
    }
}
