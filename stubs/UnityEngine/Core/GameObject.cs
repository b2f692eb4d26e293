// Stand-in for UnityEngine's GameObject (engine not available here): components, activation, a missing component added on request.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;      // a prefab or Resources asset: outside the scene, gets no messages
        internal bool m_DontDestroy;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            // Every object here starts with a RectTransform, where Unity gives a new GameObject a
            // plain Transform and only UI objects a RectTransform.
            m_Transform = (Transform)EngineLoop.Construct(typeof(RectTransform), this);
            m_Components.Add(m_Transform);
            EngineLoop.Register(this);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                {
                    GameObject go = t.m_GameObject;
                    if (!go.m_ActiveSelf || go.m_Destroyed) return false;
                    if (t.m_Parent is null && go.m_IsAsset) return false;
                }
                return true;
            }
        }

        // Outside the scene: a prefab/Resources asset or a child of one.
        internal bool IsAsset { get { return m_Transform.root.m_GameObject.m_IsAsset; } }

        public void SetActive(bool value) { EngineLoop.SetActive(this, value); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            return EngineLoop.AddComponent(this, componentType);
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            if (c is not null || m_Destroyed) return c;
            // With EngineLoop.AutoFill set and the type allowed, a missing component is added and
            // returned, where Unity's GetComponent returns null instead.
            if (EngineLoop.AutoFill && EngineLoop.CanAutoAdd(type)) return AddComponent(type);
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(m_Transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            GameObject go = t.m_GameObject;
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
                if (!c.m_Destroyed && c is T x) list.Add(x);
            foreach (Transform child in t.m_Children.ToArray()) Collect(child, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, unlike Unity, whose GetComponentInParent without
            // includeInactive returns components only from active objects.
            for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                foreach (Component c in t.m_GameObject.m_Components)
                    if (!c.m_Destroyed && c is T x) return x;
            return default(T);
        }

        // Finds an active object in the scene by name.
        public static GameObject Find(string name)
        {
            // Matches the object's own name only, where Unity's Find also accepts a '/'-separated
            // hierarchy path.
            foreach (GameObject go in EngineLoop.LiveObjects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
