// Stand-in for Sirenix Odin's serialized base classes (plugin not available here): plain MonoBehaviour and ScriptableObject bases.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }

    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}

// Imported only (BattleMgr.SkillsAndBackground.cs:6, DataHandler.Fields.cs); nothing from them is used.
namespace Sirenix.Serialization
{
    internal static class ImportOnlyPlaceholder
    {
    }
}

namespace Sirenix.Utilities
{
    internal static class ImportOnlyPlaceholder
    {
    }
}
