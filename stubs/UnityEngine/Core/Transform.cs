// Stand-in for UnityEngine's Transform and RectTransform (engine not available here): hierarchy, placement; Find and GetChild create missing children.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalEuler;
        internal Vector3 m_LocalScale = Vector3.one;

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent is not null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            for (Transform t = p; t is not null; t = t.m_Parent)
                if (ReferenceEquals(t, this)) return;
            Vector3 pos = position, scale = lossyScale;
            if (m_Parent is not null) EngineLoop.RemoveRef(m_Parent.m_Children, this);
            m_Parent = p;
            p?.m_Children.Add(this);
            // Only position and scale are carried over. Unity also keeps the world rotation, but
            // here the local rotation stays as it was.
            if (worldPositionStays)
            {
                position = pos;
                Vector3 ps = p is not null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (m_GameObject is not null) EngineLoop.HierarchyChanged(m_GameObject);
        }

        // Child i; missing children up to i are created (running without scenes).
        public Transform GetChild(int index)
        {
            if (index < 0) throw new UnityException("Transform child out of bounds");
            // With EngineLoop.AutoFill set, children named Child0, Child1 and so on are created
            // until index exists, where Unity throws for any index at or past childCount.
            while (m_Children.Count <= index)
            {
                if (!EngineLoop.AutoFill) throw new UnityException("Transform child out of bounds");
                NewChild("Child" + m_Children.Count);
            }
            return m_Children[index];
        }

        // The child of that name (a path with '/' walks down); a missing one is created (running without scenes).
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform found = null;
                foreach (Transform c in t.m_Children)
                    if (c.name == part) { found = c; break; }
                if (found is null)
                {
                    // Unity's Find returns null for a missing child, but here null comes only when
                    // AutoFill is off.
                    if (!EngineLoop.AutoFill) return null;
                    found = t.NewChild(part);
                }
                t = found;
            }
            return t;
        }

        internal Transform NewChild(string childName)
        {
            GameObject go = new GameObject(childName);
            Transform t = go.m_Transform;
            t.m_Parent = this;
            m_Children.Add(t);
            return t;
        }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent is null) return;
            List<Transform> list = m_Parent.m_Children;
            EngineLoop.RemoveRef(list, this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        // ---- placement (a parent's rotation turns its children's offsets; rotations themselves are not composed) ----

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            get
            {
                if (m_Parent is null) return m_LocalPosition;
                Vector3 s = m_Parent.lossyScale;
                Vector3 scaled = new Vector3(m_LocalPosition.x * s.x, m_LocalPosition.y * s.y, m_LocalPosition.z * s.z);
                return m_Parent.position + m_Parent.m_LocalRotation * scaled;
            }
            set
            {
                if (m_Parent is null) { m_LocalPosition = value; return; }
                Quaternion r = m_Parent.m_LocalRotation;
                Vector3 d = new Quaternion(-r.x, -r.y, -r.z, r.w) * (value - m_Parent.position);
                Vector3 s = m_Parent.lossyScale;
                m_LocalPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (m_Parent is null) return m_LocalScale;
                Vector3 p = m_Parent.lossyScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; m_LocalEuler = ToEuler(value); }
        }

        public Quaternion rotation
        {
            // Returns the local rotation, where Unity composes all parents' rotations into a world
            // rotation.
            get { return m_LocalRotation; }
            set { localRotation = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalEuler; }
            set { m_LocalEuler = value; m_LocalRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 eulerAngles
        {
            // Gives local angles too, where Unity gives the world rotation's angles.
            get { return localEulerAngles; }
            set { localEulerAngles = value; }
        }

        public Vector3 right
        {
            get { return m_LocalRotation * new Vector3(1f, 0f, 0f); }
            // Sets only a z-axis turn from the x and y of value, where Unity rotates so the right
            // axis points along any 3D direction.
            set { localEulerAngles = new Vector3(0f, 0f, MathF.Atan2(value.y, value.x) * (180f / MathF.PI)); }
        }

        public Vector3 up { get { return m_LocalRotation * new Vector3(0f, 1f, 0f); } }

        public Vector3 forward { get { return m_LocalRotation * new Vector3(0f, 0f, 1f); } }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.Self ? m_LocalRotation * translation : translation);
        }

        // Euler angles in degrees (0..360) of a rotation, in Unity's Z-X-Y order.
        static Vector3 ToEuler(Quaternion q)
        {
            float sx = 2f * (q.w * q.x - q.y * q.z);
            float x = MathF.Asin(Math.Clamp(sx, -1f, 1f));
            float y = MathF.Atan2(2f * (q.w * q.y + q.x * q.z), 1f - 2f * (q.x * q.x + q.y * q.y));
            float z = MathF.Atan2(2f * (q.w * q.z + q.x * q.y), 1f - 2f * (q.x * q.x + q.z * q.z));
            return new Vector3(Deg(x), Deg(y), Deg(z));
        }

        static float Deg(float rad)
        {
            float d = rad * (180f / MathF.PI);
            return d < 0f ? d + 360f : d;
        }

        internal void CopyPlacementFrom(Transform src)
        {
            m_LocalPosition = src.m_LocalPosition;
            m_LocalRotation = src.m_LocalRotation;
            m_LocalEuler = src.m_LocalEuler;
            m_LocalScale = src.m_LocalScale;
        }
    }

    // Every GameObject here carries a RectTransform, so GetComponent<RectTransform>() always finds one.
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        // The position relative to the anchors, kept as the local position's x and y.
        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        internal void CopyRectFrom(RectTransform src)
        {
            m_SizeDelta = src.m_SizeDelta;
            m_Pivot = src.m_Pivot;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
