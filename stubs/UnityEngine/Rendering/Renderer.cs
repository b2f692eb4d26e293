// Stand-in for UnityEngine's Renderer, MeshRenderer and SpriteRenderer (engine not available here): components that hold materials, sorting and colour.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials;
        MaterialPropertyBlock m_Block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        public Material[] sharedMaterials
        {
            get
            {
                if (m_Materials == null) m_Materials = new[] { new Material() };
                return m_Materials;
            }
            set { m_Materials = value; }
        }

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { m_Materials = new[] { value }; }
        }

        /// <summary>
        /// Both give the shared materials themselves; Unity copies them for this renderer on first
        /// access.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }

        public virtual Bounds bounds
        {
            get
            {
                Transform t = transform;
                return t != null ? new Bounds(t.position, t.lossyScale) : new Bounds();
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block = new MaterialPropertyBlock();
            if (properties != null) m_Block.props = properties.props.Copy();
        }

        /// <summary>
        /// materialIndex is ignored, so the block applies to the whole renderer; Unity keeps one
        /// block per material index.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            SetPropertyBlock(properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.props = m_Block.props.Copy();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        Vector2 m_Size = Vector2.one;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (t == null) return new Bounds();
                Vector3 s = t.lossyScale;
                return new Bounds(t.position, new Vector3(m_Size.x * s.x, m_Size.y * s.y, 0f));
            }
        }
    }
}
