// Stand-in for UnityEngine's Camera (engine not available here): holds its settings and maps points with a plain orthographic projection.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> allCameras = new List<Camera>();

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;

        public Camera()
        {
            allCameras.RemoveAll(c => c == null);
            allCameras.Add(this);
        }

        // First live enabled camera named MainCamera (no tags here), else the first live enabled camera.
        public static Camera main
        {
            get
            {
                allCameras.RemoveAll(c => c == null);
                Camera first = null;
                foreach (Camera cam in allCameras)
                {
                    if (!cam.isActiveAndEnabled) continue;
                    if (cam.name == "MainCamera" || cam.name == "Main Camera") return cam;
                    if (first == null) first = cam;
                }
                return first;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        Vector3 Origin { get { return transform != null ? transform.position : Vector3.zero; } }

        /// <summary>
        /// Always an orthographic mapping that ignores rotation; Unity uses the camera's full
        /// transform and projects in perspective when orthographic is false.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 o = Origin;
            return new Vector3((position.x - o.x) / (2f * orthographicSize * aspect) + 0.5f, (position.y - o.y) / (2f * orthographicSize) + 0.5f, position.z - o.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 o = Origin;
            return new Vector3(o.x + (position.x - 0.5f) * 2f * orthographicSize * aspect, o.y + (position.y - 0.5f) * 2f * orthographicSize, o.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        /// <summary>
        /// Always points along world forward; Unity uses the camera's own forward for an
        /// orthographic camera and a ray through the point for a perspective one.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 p = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(p, Vector3.forward);
        }
    }

    public static class RectTransformUtility
    {
        // Screen point to the rect's local space: through the camera for a camera canvas, screen pixels for an overlay one.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f)) : new Vector3(screenPoint.x, screenPoint.y, 0f);
            Vector3 origin = rect.position;
            Vector3 scale = rect.lossyScale;
            localPoint = new Vector2(scale.x != 0f ? (world.x - origin.x) / scale.x : 0f, scale.y != 0f ? (world.y - origin.y) / scale.y : 0f);
            return true;
        }
    }
}
