using System;
using UnityEngine;

namespace TorbeLor
{
    /// <summary>
    /// extras[preset][slot] is an extra ability id (-1 empty) and awakenUnlock[preset][slot] the
    /// slot lock, for 6 presets of 6 slots. The serializer cannot write jagged arrays, so they
    /// travel flattened, preset by preset, in _extras and _awakenUnlock.
    /// </summary>
    [Serializable]
    public class cAwakenData : ISerializationCallbackReceiver
    {
        public const string PrefsKey = "AwakenSlot";
        public const int PresetCount = 6;
        public const int SlotCount = 6;
        public int awaken;
        public int usePreset;
        public int[][] extras;
        public bool[][] awakenUnlock;
        [SerializeField] protected int[] _extras;
        [SerializeField] protected bool[] _awakenUnlock;

        /// <summary>
        /// No slot unlocked yet, preset 0, every slot empty and unlocked.
        /// </summary>
        public static cAwakenData LocalData()
        {
            cAwakenData ret = new cAwakenData();
            ret.OnAfterDeserialize();
            return ret;
        }

        public void Save()
        {
            OnBeforeSerialize();
            ES3.Save<cAwakenData>(PrefsKey, this, Global.ES3_CharAwaken);
        }

        /// <summary>
        /// The copy saved on this device, or the given data when none is saved.
        /// </summary>
        public static cAwakenData Load(cAwakenData data)
        {
            cAwakenData outdata = data;
            if (ES3.KeyExists(PrefsKey, Global.ES3_CharAwaken)) outdata = ES3.Load<cAwakenData>(PrefsKey, Global.ES3_CharAwaken);
            if (outdata == null) outdata = new cAwakenData();
            outdata.OnAfterDeserialize();
            return outdata;
        }

        public void OnBeforeSerialize()
        {
            // The flat arrays left by the last save are stale: drop them so only missing jagged arrays are made.
            _extras = null;
            _awakenUnlock = null;
            OnAfterDeserialize();
            _extras = new int[PresetCount * SlotCount];
            _awakenUnlock = new bool[PresetCount * SlotCount];
            for (int i = 0; i < PresetCount; i++)
            {
                for (int j = 0; j < SlotCount; j++)
                {
                    _extras[i * SlotCount + j] = j < extras[i].Length ? extras[i][j] : -1;
                    _awakenUnlock[i * SlotCount + j] = j < awakenUnlock[i].Length && awakenUnlock[i][j];
                }
            }
        }

        /// <summary>
        /// Rebuilds the jagged arrays from the flat ones when they are present, otherwise keeps
        /// them (or creates empty ones), so a second call changes nothing.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (_extras != null && _extras.Length > 0)
            {
                extras = new int[PresetCount][];
                for (int i = 0; i < PresetCount; i++)
                {
                    extras[i] = new int[SlotCount];
                    for (int j = 0; j < SlotCount; j++)
                    {
                        int idx = i * SlotCount + j;
                        extras[i][j] = idx < _extras.Length ? _extras[idx] : -1;
                    }
                }
            }
            if (_awakenUnlock != null && _awakenUnlock.Length > 0)
            {
                awakenUnlock = new bool[PresetCount][];
                for (int i = 0; i < PresetCount; i++)
                {
                    awakenUnlock[i] = new bool[SlotCount];
                    for (int j = 0; j < SlotCount; j++)
                    {
                        int idx = i * SlotCount + j;
                        awakenUnlock[i][j] = idx < _awakenUnlock.Length && _awakenUnlock[idx];
                    }
                }
            }
            _extras = null;
            _awakenUnlock = null;

            if (extras == null)
            {
                extras = new int[PresetCount][];
                for (int i = 0; i < PresetCount; i++) extras[i] = new int[] { -1, -1, -1, -1, -1, -1 };
            }
            if (awakenUnlock == null)
            {
                awakenUnlock = new bool[PresetCount][];
                for (int i = 0; i < PresetCount; i++) awakenUnlock[i] = new bool[] { true, true, true, true, true, true };   // true: the line may change (AwakenItem.AwakenLockButton)
            }
            if (usePreset < 0 || usePreset >= PresetCount) usePreset = 0;
        }
    }
}
