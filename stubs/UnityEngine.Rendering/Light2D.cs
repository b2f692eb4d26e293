// Stand-in for UnityEngine.Rendering.Universal's Light2D (engine not available here): a component that holds its intensity and colour.
namespace UnityEngine.Rendering.Universal
{
    public class Light2D : MonoBehaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }
}
