// Stand-in for UnityEngine.UI's GridLayoutGroup and BaseMeshEffect (engine not available here): hold the values set; no layout or mesh is built.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
        public int constraintCount { get; set; } = 2;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
    }
}
