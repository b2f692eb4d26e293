// Stand-in for a scene's serialized references (no scenes here): a new component's null serialized fields get children, placeholders or empty arrays and lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    internal static class Filler
    {
        const int MaxDepth = 4;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly List<Type> s_Chain = new List<Type>();
        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        // Unity's rule: instance fields, public or [SerializeField], not readonly, not [NonSerialized].
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        // Serialized fields declared on the game's types (the stand-ins' own fields are left alone).
        static List<FieldInfo> FieldsOf(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out List<FieldInfo> list)) return list;
                list = new List<FieldInfo>();
                for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Flags))
                        if (IsSerialized(f)) list.Add(f);
                s_Fields[type] = list;
                return list;
            }
        }

        public static void Fill(Component c)
        {
            List<FieldInfo> fields = FieldsOf(c.GetType());
            if (fields.Count == 0) return;
            s_Chain.Add(c.GetType());
            try
            {
                foreach (FieldInfo f in fields)
                {
                    // Each null serialized reference is filled here, unlike Unity, where an
                    // unassigned reference stays null. GameObject, Transform and component fields
                    // get a new child of the owner named after the field, and asset fields get a
                    // blank instance of their type. Arrays and lists become empty.
                    if (f.GetValue(c) != null) continue;
                    object v;
                    try { v = Make(f.FieldType, f.Name, c); }
                    catch (Exception e) { Debug.LogException(e); continue; }
                    if (v != null) f.SetValue(c, v);
                }
            }
            finally { s_Chain.RemoveAt(s_Chain.Count - 1); }
        }

        static object Make(Type ft, string name, Component owner)
        {
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (!typeof(Object).IsAssignableFrom(ft)) return null;

            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                if (s_Chain.Count >= MaxDepth) return null;
                Transform parent = owner.m_GameObject.m_Transform;
                if (ft == typeof(GameObject)) return parent.NewChild(name).m_GameObject;
                if (typeof(Transform).IsAssignableFrom(ft)) return parent.NewChild(name);
                if (!EngineLoop.CanAutoAdd(ft)) return null;
                foreach (Type a in s_Chain)
                    if (ft.IsAssignableFrom(a)) return null;
                return parent.NewChild(name).m_GameObject.AddComponent(ft);
            }

            // An asset type (Sprite, Material, AudioClip …): a blank placeholder.
            if (ft.IsAbstract || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            try
            {
                Object o = (Object)Activator.CreateInstance(ft, true);
                o.name = name;
                return o;
            }
            catch (Exception) { return null; }
        }
    }
}
