// Stand-in for UnityEngine's Ray, RaycastHit, Physics and LayerMask (engine not available here): no physics scene: a raycast tests the live colliders' boxes.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public Vector3 GetPoint(float distance)
        {
            return m_Origin + m_Direction * distance;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity);
        }

        // The nearest enabled collider whose box the ray enters.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            foreach (Component c in UnityStandIn.EngineLoop.FindAll(typeof(Collider), false))
            {
                Collider col = (Collider)c;
                // This stub tests only each collider's axis-aligned bounds, not its shape, and
                // ignores layers. A ray that starts inside a box hits it at distance 0, whereas
                // Unity skips colliders that contain the origin.
                float d = Enter(col.bounds, ray);
                // The hit's normal is never set and stays zero, unlike Unity, which fills it in.
                if (col.enabled && d >= 0f && d <= maxDistance && (hitInfo.collider == null || d < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = col, distance = d, point = ray.GetPoint(d) };
            }
            return hitInfo.collider != null;
        }

        // Slab test: the distance along the ray to where it enters the box, or -1.
        static float Enter(Bounds b, Ray r)
        {
            float near = 0f, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = r.origin[i], d = r.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) return -1f; continue; }
                near = Math.Max(near, Math.Min((lo - o) / d, (hi - o) / d));
                far = Math.Min(far, Math.Max((lo - o) / d, (hi - o) / d));
            }
            return near <= far ? near : -1f;
        }
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "BG", "Character", "Effect" };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask mask = new LayerMask(); mask.m_Mask = intVal; return mask; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(layerNames, layerName);
        }
    }
}
