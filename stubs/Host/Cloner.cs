// Stand-in for the engine's Instantiate (engine not available here): a deep copy of a GameObject hierarchy, its components' field values copied and references inside the copy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Skip = new object();
        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays = false)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null) return original.CloneAsset();

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy;
            EngineLoop.s_Suspend++;
            try
            {
                copy = CopyTree(source, map, pairs);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> p in pairs) CopyComponent(p.Key, p.Value, map);
                if (parent is not null) copy.m_Transform.SetParent(parent, worldPositionStays);
                else
                {
                    copy.m_Transform.m_LocalPosition = source.m_Transform.position;
                    copy.m_Transform.m_LocalScale = source.m_Transform.lossyScale;
                }
            }
            finally { EngineLoop.s_Suspend--; }
            EngineLoop.Propagate(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;
            dst.m_Transform.CopyPlacementFrom(src.m_Transform);
            if (src.m_Transform is RectTransform sr && dst.m_Transform is RectTransform dr) dr.CopyRectFrom(sr);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component d = EngineLoop.AddComponent(dst, c.GetType());
                if (c is Behaviour b) ((Behaviour)d).m_Enabled = b.m_Enabled;
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject dc = CopyTree(child.m_GameObject, map, pairs);
                dc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(dc.m_Transform);
            }
            return dst;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                object v = Map(f.GetValue(src), map, 0);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        // Fields a copy carries: on the game's types Unity's serialized fields; on stand-in types every field; none of the engine core's own.
        static List<FieldInfo> FieldsOf(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out List<FieldInfo> list)) return list;
                list = new List<FieldInfo>();
                Assembly core = typeof(Object).Assembly;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (t.Assembly != core && !Filler.IsSerialized(f)) continue;
                        list.Add(f);
                    }
                }
                s_Fields[type] = list;
                return list;
            }
        }

        static object Map(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out object m) ? m : uo;
            if (v is Delegate) return Skip;
            Type type = v.GetType();
            if (v is string || type.IsValueType) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (depth > 12) return v;
            if (v is Array multi && multi.Rank > 1) return multi.Clone();
            if (v is Array a)
            {
                Array na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++)
                {
                    object e = Map(a.GetValue(i), map, depth + 1);
                    na.SetValue(e == Skip ? null : e, i);
                }
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (object e in (IList)v)
                {
                    object m2 = Map(e, map, depth + 1);
                    if (m2 != Skip) nl.Add(m2);
                }
                return nl;
            }
            // A dictionary with a parameterless constructor is copied here entry by entry. Unity
            // does not serialize dictionaries, so its Instantiate does not carry their contents
            // into the copy.
            if (v is IDictionary d && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(type);
                map[v] = nd;
                foreach (DictionaryEntry e in d)
                {
                    object m2 = Map(e.Value, map, depth + 1);
                    nd[Map(e.Key, map, depth + 1)] = m2 == Skip ? null : m2;
                }
                return nd;
            }
            // Other plain objects: the game's [Serializable] classes and the stand-ins' own state are copied; the rest is not carried.
            bool ours = type.Assembly == typeof(Object).Assembly;
            if (!ours && !type.IsDefined(typeof(SerializableAttribute), false)) return Skip;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return v;
            object n = RuntimeHelpers.GetUninitializedObject(type);
            map[v] = n;
            // Every instance field of a nested [Serializable] object is copied here, including
            // private fields without [SerializeField] and fields marked [NonSerialized]. Unity's
            // Instantiate carries only the serialized fields of such classes.
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsLiteral) continue;
                    object m2 = Map(f.GetValue(v), map, depth + 1);
                    if (m2 != Skip) f.SetValue(n, m2);
                }
            }
            return n;
        }
    }
}
