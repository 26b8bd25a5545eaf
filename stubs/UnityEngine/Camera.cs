// Stand-in for the Unity engine: Camera, converting between world, viewport and screen points (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> All = new List<Camera>();
        float _aspect = -1f;

        public Camera() { All.Add(this); }

        public static Camera main { get { return All.Find(c => c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")); } }
        /// <summary>
        /// Always gives the main camera in this stub, unlike Unity, where current is the camera
        /// being rendered with at that moment.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return All.FindAll(c => c != null && c.isActiveAndEnabled).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool hdr { get; set; }

        float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * TargetWidth, rect.y * TargetHeight, rect.width * TargetWidth, rect.height * TargetHeight); }
            set { rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight); }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float aspect { get { return _aspect > 0f ? _aspect : pixelRect.width / pixelRect.height; } set { _aspect = value; } }
        public void ResetAspect() { _aspect = -1f; }
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which renders the camera's view on the spot.
        /// </summary>
        public void Render() { }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            if (orthographic)
            {
                return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
            }
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(l.x / (l.z * t * aspect) * 0.5f + 0.5f, l.y / (l.z * t) * 0.5f + 0.5f, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 l = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world) { return ViewportToScreenPoint(WorldToViewportPoint(world)); }
        public Vector3 ScreenToWorldPoint(Vector3 screen) { return ViewportToWorldPoint(ScreenToViewportPoint(screen)); }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            if (orthographic)
            {
                return new Ray(ScreenToWorldPoint(new Vector3(screen.x, screen.y, nearClipPlane)), transform.forward);
            }
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(screen.x, screen.y, 1f)) - transform.position);
        }

        public Ray ViewportPointToRay(Vector3 v) { return ScreenPointToRay(ViewportToScreenPoint(v)); }

        public bool Sees(GameObject go) { return (cullingMask & (1 << go.layer)) != 0; }
    }
}
