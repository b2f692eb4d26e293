// Stand-in for UnityEngine's Time, Debug, Application, Screen, SystemInfo, Input, Resources and device settings (engine not available here): an Android phone driven by the host loop.
using System;
using System.Collections.Generic;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 30f;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; } = 1f / 30f;
        public static float smoothDeltaTime { get; internal set; } = 1f / 30f;
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        static void Write(string level, object message)
        {
            lock (s_Lock) Console.Error.WriteLine(level + message);
        }

        /// <summary>
        /// Messages go to standard error, and plain Log lines are dropped when EngineLoop.Quiet is
        /// set, where Unity writes every level to its log.
        /// </summary>
        public static void Log(object message) { if (!EngineLoop.Quiet) Write("", message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            // Each exception is also kept in EngineLoop.LoggedExceptions, which Unity's
            // LogException does not do.
            lock (s_Lock) EngineLoop.LoggedExceptions.Add(exception);
            Write("Exception: ", exception);
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    // Unity's numbering: the game stores it as an int.
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }
        public static NetworkReachability internetReachability { get { return EngineLoop.Reachability; } }
        public static SystemLanguage systemLanguage { get { return EngineLoop.Language; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>
        /// Only logs the address, where Unity's OpenURL opens it on the device.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        /// <summary>
        /// Only sets EngineLoop.QuitRequested, where Unity's Quit ends the application itself.
        /// </summary>
        public static void Quit() { EngineLoop.QuitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here, while Unity reports the device's actual screen size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        // NotifyMgr reads the API level from the two digits after the first '-'.
        public static string operatingSystem { get { return "Android OS 13 / API-33 (TP1A.220624.014/standin)"; } }
        public static string deviceModel { get { return "StandIn Android Phone"; } }
        public static string deviceUniqueIdentifier { get { return EngineLoop.DeviceId; } }
        /// <summary>
        /// A fixed 0.8, where Unity reports the device's current battery charge.
        /// </summary>
        public static float batteryLevel { get { return 0.8f; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122
    }

    // No keyboard, mouse or touch here: the host calls the handlers a tap reaches, and its typed
    // input can press a key or mouse button 0 for the next frame (PressKey, PressMouse, ReleaseMouse).
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> s_KeyFrames = new Dictionary<KeyCode, int>();
        static int s_DownFrame = -1, s_UpFrame = -1;
        static Vector3 s_Mouse;

        static Input() { EngineLoop.AfterReset += () => { s_KeyFrames.Clear(); s_DownFrame = s_UpFrame = -1; }; }

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return 0; } }
        public static Vector3 mousePosition { get { return s_Mouse; } }
        /// <summary>
        /// Returns an empty Touch for any index, where Unity throws for an index at or above
        /// touchCount.
        /// </summary>
        public static Touch GetTouch(int index) { return new Touch(); }
        public static bool GetKeyDown(KeyCode key) { return s_KeyFrames.TryGetValue(key, out int f) && f == Time.frameCount; }
        public static bool GetMouseButton(int button) { return button == 0 && s_DownFrame >= 0 && Time.frameCount >= s_DownFrame && (s_UpFrame < s_DownFrame || Time.frameCount < s_UpFrame); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == s_DownFrame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == s_UpFrame; }

        // The key is down in the next frame only.
        public static void PressKey(KeyCode key) { s_KeyFrames[key] = Time.frameCount + 1; }

        // Button 0 at a screen point: pressed in the next frame (if not already held), then held; a later call moves it.
        public static void PressMouse(Vector3 position)
        {
            s_Mouse = position;
            if (!GetMouseButton(0) && s_DownFrame <= Time.frameCount) s_DownFrame = Time.frameCount + 1;
        }

        // Button 0 released in the frame after it went down (a press and release typed together make a tap).
        public static void ReleaseMouse() { s_UpFrame = Math.Max(Time.frameCount, s_DownFrame) + 1; }
    }

    public static class Resources
    {
        // A registered asset, or a blank placeholder named after the path (a GameObject one is a prefab outside the scene).
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>
        /// Defaults to GameObject, where Unity's one-argument Load asks for any Object type.
        /// </summary>
        public static Object Load(string path) { return Load(path, typeof(GameObject)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return EngineLoop.LoadResource(path, systemTypeInstance);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing and reports done at once, where Unity's call frees unreferenced
            // assets asynchronously.
            return new AsyncOperation { m_IsDone = true, m_Progress = 1f };
        }
    }
}
