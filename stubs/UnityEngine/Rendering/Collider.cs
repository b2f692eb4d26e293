// Stand-in for UnityEngine's Collider and BoxCollider (engine not available here): world bounds from the transform's position and lossy scale, no physics.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        // Rotation is ignored: battle boxes are axis-aligned.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (t == null) return new Bounds(LocalCenter, LocalSize);
                Vector3 s = t.lossyScale;
                Vector3 size = Vector3.Scale(LocalSize, s);
                size = new Vector3(System.Math.Abs(size.x), System.Math.Abs(size.y), System.Math.Abs(size.z));
                return new Bounds(t.position + Vector3.Scale(LocalCenter, s), size);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }
}
