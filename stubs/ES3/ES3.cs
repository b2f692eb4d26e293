// Stand-in for Easy Save 3's ES3 API (plugin not available here): one JSON file of key -> value per ES3 path, under UnityStandIn.SaveFolder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityStandIn;

// Values use Unity's field rules plus what ES3 stores natively (DateTime, dictionaries); BigInteger and
// jagged arrays are left to their string/array twins. ES3 never calls ISerializationCallbackReceiver:
// the game calls OnBeforeSerialize / OnAfterDeserialize itself around Save and Load.
public static class ES3
{
    const string DefaultFile = "SaveFile.es3";
    static readonly object gate = new object();
    static readonly JsonSerializer serializer = UnityFieldRules.ES3Rules.CreateSerializer();

    static JObject ReadFile(string filePath)
    {
        string file = SaveFolder.FileOf(filePath);
        if (!File.Exists(file)) return null;
        return UnityFieldRules.Parse(File.ReadAllText(file)) as JObject ?? new JObject();
    }

    static void WriteFile(string filePath, JObject data)
    {
        string file = SaveFolder.FileOf(filePath);
        string dir = Path.GetDirectoryName(file);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllText(file, data.ToString(Formatting.Indented));
    }

    public static void Save<T>(string key, T value)
    {
        Save(key, value, DefaultFile);
    }

    public static void Save<T>(string key, T value, string filePath)
    {
        JToken token = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
        lock (gate)
        {
            JObject data = ReadFile(filePath) ?? new JObject();
            data[key] = token;
            WriteFile(filePath, data);
        }
    }

    public static T Load<T>(string key)
    {
        return Load<T>(key, DefaultFile);
    }

    // A missing file or key throws, as ES3 does; callers check KeyExists first.
    public static T Load<T>(string key, string filePath)
    {
        JToken token;
        lock (gate)
        {
            JObject data = ReadFile(filePath);
            if (data == null) throw new FileNotFoundException("File \"" + filePath + "\" could not be found.", filePath);
            token = data[key];
        }
        if (token == null) throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + filePath + "\". Use Load<T>(key, defaultValue) if you want to return a default value if the key does not exist.");
        return token.ToObject<T>(serializer);
    }

    public static T Load<T>(string key, T defaultValue)
    {
        return Load(key, DefaultFile, defaultValue);
    }

    public static T Load<T>(string key, string filePath, T defaultValue)
    {
        JToken token;
        lock (gate)
        {
            JObject data = ReadFile(filePath);
            token = data != null ? data[key] : null;
        }
        return token != null ? token.ToObject<T>(serializer) : defaultValue;
    }

    public static bool KeyExists(string key)
    {
        return KeyExists(key, DefaultFile);
    }

    public static bool KeyExists(string key, string filePath)
    {
        lock (gate)
        {
            JObject data = ReadFile(filePath);
            return data != null && data[key] != null;
        }
    }

    public static bool FileExists()
    {
        return FileExists(DefaultFile);
    }

    public static bool FileExists(string filePath)
    {
        return File.Exists(SaveFolder.FileOf(filePath));
    }

    public static void DeleteFile()
    {
        DeleteFile(DefaultFile);
    }

    public static void DeleteFile(string filePath)
    {
        lock (gate)
        {
            File.Delete(SaveFolder.FileOf(filePath));
        }
    }

    public static void DeleteKey(string key)
    {
        DeleteKey(key, DefaultFile);
    }

    public static void DeleteKey(string key, string filePath)
    {
        lock (gate)
        {
            JObject data = ReadFile(filePath);
            if (data != null && data.Remove(key)) WriteFile(filePath, data);
        }
    }
}

namespace ES3Types
{
    // Placeholder so `using ES3Types;` resolves.
    internal static class ES3TypesPlaceholder
    {
    }
}

namespace ES3Internal
{
    // Placeholder so `using ES3Internal;` resolves.
    internal static class ES3InternalPlaceholder
    {
    }
}
