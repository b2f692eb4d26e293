// Stand-in for UnityEngine's Canvas, CanvasGroup and Animator (engine not available here): components that hold the values set.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingLayerID { get; set; }
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class Animator : Behaviour
    {
    }
}
