// Stand-in for the Unity engine: UnityEngine.Camera, RenderingPath and Light.
// Cameras map points with a plain orthographic rule: the camera's position and rotation, orthographicSize
// (half the view height in world units) and the screen (or target texture) size. Nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        DeferredShading = 3
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_Cameras = new List<Camera>();

        public Camera()
        {
            s_Cameras.Add(this);
        }

        // The first enabled, active camera tagged "MainCamera"; failing that, the first enabled, active camera.
        public static Camera main
        {
            get
            {
                s_Cameras.RemoveAll(c => c == null);
                Camera fallback = null;
                foreach (Camera c in s_Cameras)
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (fallback == null) fallback = c;
                }
                return fallback;
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;

        private float PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        private float PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        private float Aspect { get { return PixelHeight > 0f ? PixelWidth / PixelHeight : 1f; } }

        // Viewport: (0,0) bottom left, (1,1) top right; z is the distance in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * Aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * Aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
        }

        private Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / PixelWidth, position.y / PixelHeight, position.z));
        }

        // Starts on the near plane under the screen point and runs along the view direction.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }

        public void Render() { }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public int cullingMask { get; set; } = -1;
        public Color color { get; set; } = Color.white;
    }
}
