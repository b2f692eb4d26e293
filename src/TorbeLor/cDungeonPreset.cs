using System;

namespace TorbeLor
{
    /// <summary>
    /// skillPresets and petPresets are indexed by DungeonMgr.DungeonKind.
    /// </summary>
    [Serializable]
    public class cDungeonPreset
    {
        public const string PrefsKey = "DungeonPreset";
        public int[] skillPresets;
        public int[] petPresets;

        /// <summary>
        /// Preset 0 for skills and pets in all seven dungeon kinds.
        /// </summary>
        public static cDungeonPreset LocalData()
        {
            cDungeonPreset ret = new cDungeonPreset();
            ret.skillPresets = new int[7];
            ret.petPresets = new int[7];
            return ret;
        }

        public void Save()
        {
            ES3.Save<cDungeonPreset>(PrefsKey, this, Global.ES3_DgPreset);
        }

        /// <summary>
        /// The copy saved on this device, or the given data when none is saved.
        /// </summary>
        public static cDungeonPreset Load(cDungeonPreset data)
        {
            if (ES3.KeyExists(PrefsKey, Global.ES3_DgPreset)) return ES3.Load<cDungeonPreset>(PrefsKey, Global.ES3_DgPreset);
            return data;
        }
    }
}
