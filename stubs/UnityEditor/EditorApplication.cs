// Stand-in for UnityEditor's EditorApplication (editor not available here): "Edit/Play" stops the host loop.
using UnityStandIn;

namespace UnityEditor
{
    public sealed class EditorApplication
    {
        public static bool ExecuteMenuItem(string menuItemPath)
        {
            if (menuItemPath != "Edit/Play") return false;
            EngineLoop.QuitRequested = true;
            return true;
        }
    }
}
