// Stand-in for UnityEngine's Material, MaterialPropertyBlock and Shader (engine not available here): property bags that keep what is set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// Always returns a new shader with the given name; Unity returns null when no shader of
        /// that name is found.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(name, out id))
                {
                    id = ids.Count + 1;
                    ids.Add(name, id);
                }
                return id;
            }
        }
    }

    // Values by property name, shared by Material and MaterialPropertyBlock.
    internal class PropertyBag
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal T Get<T>(string name, T fallback)
        {
            object value;
            return values.TryGetValue(name, out value) && value is T ? (T)value : fallback;
        }

        internal PropertyBag Copy()
        {
            PropertyBag bag = new PropertyBag();
            foreach (var pair in values) bag.values[pair.Key] = pair.Value;
            return bag;
        }
    }

    public class Material : Object
    {
        PropertyBag props = new PropertyBag();

        public Material()
        {
            name = "Default-Material";
            shader = new Shader();
            shader.name = "Sprites/Default";
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            props = source.props.Copy();
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 3000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        /// <summary>
        /// True only once the property has been set on this material; Unity answers from the
        /// shader's properties whether set or not.
        /// </summary>
        public bool HasProperty(string name) { return props.values.ContainsKey(name); }

        public void SetFloat(string name, float value) { props.values[name] = value; }
        public float GetFloat(string name) { return props.Get(name, 0f); }
        public void SetInt(string name, int value) { props.values[name] = (float)value; }
        public int GetInt(string name) { return (int)props.Get(name, 0f); }
        public void SetColor(string name, Color value) { props.values[name] = value; }
        public Color GetColor(string name) { return props.Get(name, Color.white); }
        public void SetTexture(string name, Texture value) { props.values[name] = value; }
        public Texture GetTexture(string name) { return props.Get<Texture>(name, null); }
    }

    public class MaterialPropertyBlock
    {
        internal PropertyBag props = new PropertyBag();

        public bool isEmpty { get { return props.values.Count == 0; } }

        public void Clear() { props.values.Clear(); }
        public void SetFloat(string name, float value) { props.values[name] = value; }
        public float GetFloat(string name) { return props.Get(name, 0f); }
        public void SetColor(string name, Color value) { props.values[name] = value; }
        public Color GetColor(string name) { return props.Get(name, Color.white); }
        public void SetTexture(string name, Texture value) { props.values[name] = value; }
        public Texture GetTexture(string name) { return props.Get<Texture>(name, null); }
    }
}
