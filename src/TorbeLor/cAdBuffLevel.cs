using System;

namespace TorbeLor
{
    /// <summary>
    /// The game's ad buff play state (levels, exp and running timers of the attack, gold and exp buffs), kept per server in ab.es3.
    /// </summary>
    [Serializable]
    public class cAdBuffLevel
    {
        /// <summary>
        /// Base of the key in ab.es3; the server number is appended.
        /// </summary>
        public const string PrefsKey = "AdBuff";
        public int atkLv;
        public int atkExp;
        public int goldLv;
        public int goldExp;
        public int expLv;
        public int expExp;
        /// <summary>
        /// Seconds left of the attack, exp and gold buffs; 0 or less is off.
        /// </summary>
        public int[] adTimer;

        public cAdBuffLevel()
        {
            atkLv = 1;
            goldLv = 1;
            expLv = 1;
            adTimer = new int[3];
        }

        /// <summary>
        /// Level 1 in all three buffs, no exp, no buff running.
        /// </summary>
        public static cAdBuffLevel LocalData()
        {
            return new cAdBuffLevel();
        }

        public void Save(int iserver)
        {
            ES3.Save<cAdBuffLevel>(FormatString.CombineAllString(PrefsKey, iserver.ToString()), this, Global.ES3_AdBuff);
        }

        /// <summary>
        /// The copy saved on this device for the server, or the given data when none is saved.
        /// </summary>
        public static cAdBuffLevel Load(cAdBuffLevel data, int iserver)
        {
            var _prefkey = FormatString.CombineAllString(PrefsKey, iserver.ToString());
            cAdBuffLevel outdata = ES3.KeyExists(_prefkey, Global.ES3_AdBuff) ? ES3.Load<cAdBuffLevel>(_prefkey, Global.ES3_AdBuff) : data;
            if (outdata == null) outdata = new cAdBuffLevel();
            if (outdata.adTimer == null || outdata.adTimer.Length < 3) outdata.adTimer = new int[3];
            return outdata;
        }
    }
}
