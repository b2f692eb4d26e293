// Stand-in for UnityEngine's JsonUtility (engine not available here): Newtonsoft.Json with Unity's field rules and serialization callbacks.
using System;
using System.IO;
using Newtonsoft.Json;
using UnityStandIn;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializer serializer = UnityFieldRules.JsonUtilityRules.CreateSerializer();
        static readonly JsonSerializer prettySerializer = UnityFieldRules.JsonUtilityRules.CreateSerializer(Formatting.Indented);

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            StringWriter writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            UnityFieldRules.writeDepth = 0;
            (prettyPrint ? prettySerializer : serializer).Serialize(writer, obj);
            return writer.ToString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        // Fields missing from the JSON keep the values the type's constructor gives them.
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    return serializer.Deserialize(reader, type);
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}
