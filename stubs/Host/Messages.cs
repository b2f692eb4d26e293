// Stand-in for the engine's message dispatch (engine not available here): Awake, Start, Update … found by reflection per type, non-public and inherited included, static ignored.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
    internal sealed class Messages
    {
        /// <summary>
        /// Only these nine messages are looked up. Other messages Unity sends, such as OnGUI,
        /// OnApplicationFocus, OnApplicationQuit or the physics and collision callbacks, never
        /// reach a behaviour here.
        /// </summary>
        public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnApplicationPause;

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), MethodInfo> s_ByName = new Dictionary<(Type, string), MethodInfo>();

        public static Messages For(Type type)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(type, out Messages m)) return m;
                m = new Messages
                {
                    Awake = Find(type, "Awake", null),
                    OnEnable = Find(type, "OnEnable", null),
                    OnDisable = Find(type, "OnDisable", null),
                    Start = Find(type, "Start", null),
                    Update = Find(type, "Update", null),
                    LateUpdate = Find(type, "LateUpdate", null),
                    FixedUpdate = Find(type, "FixedUpdate", null),
                    OnDestroy = Find(type, "OnDestroy", null),
                    OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
                };
                s_Cache[type] = m;
                return m;
            }
        }

        // The most derived instance method of that name taking no parameter (or the one given), up to MonoBehaviour.
        static MethodInfo Find(Type type, string name, Type parameter)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (parameter == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType == parameter) return m;
                }
            }
            return null;
        }

        // Invoke and StartCoroutine(string): calls a parameterless instance method by name; exceptions reach the caller.
        public static object CallByName(MonoBehaviour target, string name)
        {
            MethodInfo m;
            lock (s_Cache)
            {
                Type type = target.GetType();
                if (!s_ByName.TryGetValue((type, name), out m))
                {
                    m = Find(type, name, null);
                    s_ByName[(type, name)] = m;
                }
            }
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
                return null;
            }
            return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
