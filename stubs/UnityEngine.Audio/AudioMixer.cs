// Stand-in for UnityEngine.Audio's AudioMixer and AudioMixerGroup (engine not available here): exposed parameters kept by name; groups Master, Bgm, Efc, Voice.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        public AudioMixer()
        {
            name = "Master";
            foreach (string groupName in new[] { "Master", "Bgm", "Efc", "Voice" })
            {
                AudioMixerGroup group = new AudioMixerGroup();
                group.name = groupName;
                group.audioMixer = this;
                groups.Add(group);
            }
        }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }

        // Groups whose name starts with the last element of the path ("Master/Bgm" or "Bgm").
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string last = subPath ?? "";
            int slash = last.LastIndexOf('/');
            if (slash >= 0) last = last.Substring(slash + 1);
            return groups.FindAll(g => g.name.StartsWith(last, System.StringComparison.OrdinalIgnoreCase)).ToArray();
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
