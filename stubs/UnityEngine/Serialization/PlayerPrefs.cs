// Stand-in for UnityEngine's PlayerPrefs (engine not available here): one JSON file, PlayerPrefs.json, in the save folder.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static readonly object gate = new object();

        static JObject Read()
        {
            string file = SaveFolder.FileOf(FileName);
            if (!File.Exists(file)) return new JObject();
            return UnityFieldRules.Parse(File.ReadAllText(file)) as JObject ?? new JObject();
        }

        static void Write(JObject prefs)
        {
            File.WriteAllText(SaveFolder.FileOf(FileName), prefs.ToString(Formatting.Indented));
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                JToken token = Read()[key];
                // Converts whatever is stored to the requested type, so a value set as another
                // type may convert or throw; Unity returns the default for a key stored as a
                // different type.
                return token != null && token.Type != JTokenType.Null ? token.ToObject<T>() : defaultValue;
            }
        }

        static void Set(string key, JToken value)
        {
            lock (gate)
            {
                JObject prefs = Read();
                prefs[key] = value;
                Write(prefs);
            }
        }

        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(key, value); }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                JObject prefs = Read();
                if (prefs.Remove(key)) Write(prefs);
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                File.Delete(SaveFolder.FileOf(FileName));
            }
        }

        // Every Set already writes through.
        public static void Save()
        {
        }
    }
}
