/*
 * Static helpers that convert between objects and JSON with Unity's JsonUtility and encode JSON
 * text as UTF-8 bytes.
 */
using System;
using UnityEngine;

public class AsteriskCode : MonoBehaviour
{
    public static bool IsRedirect;

    /// <summary>
    /// The Type overload takes the target type as a run-time value instead of a generic argument.
    /// </summary>
    public static object DecodeJson(string contents, Type type)
    {
        return JsonUtility.FromJson(contents, type);
    }

    public static T DecodeJson<T>(string contents)
    {
        return JsonUtility.FromJson<T>(contents);
    }

    public static byte[] EncodeJson(object obj)
    {
        string contents = JsonUtility.ToJson(obj);
        return System.Text.Encoding.UTF8.GetBytes(contents);
    }

    public static byte[] EncodeString(string jsontext)
    {
        return System.Text.Encoding.UTF8.GetBytes(jsontext);
    }
}
