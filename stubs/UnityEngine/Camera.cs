// Stand-in for the Unity engine: Camera, its projection maths computed for real; it renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        static readonly List<Camera> s_Cameras = new List<Camera>();

        public static CameraCallback onPreCull;
        public static CameraCallback onPreRender;
        public static CameraCallback onPostRender;

        Matrix4x4? m_ProjectionMatrix;
        Matrix4x4? m_WorldToCameraMatrix;

        public Camera() { lock (s_Cameras) s_Cameras.Add(this); }

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public bool useOcclusionCulling { get; set; }
        public CameraType cameraType { get; set; } = CameraType.Game;
        public TransparencySortMode transparencySortMode { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }

        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public static Camera current { get; internal set; }

        // Enabled cameras on active objects, by depth.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list;
                lock (s_Cameras)
                {
                    s_Cameras.RemoveAll(c => c.m_Destroyed);
                    list = s_Cameras.FindAll(c => (object)c.m_GameObject != null && c.isActiveAndEnabled);
                }
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }
        public static int allCamerasCount { get { return allCameras.Length; } }

        // The camera that draws a layer: the last drawn (deepest) that sees it.
        internal static Camera ForLayer(int layer)
        {
            Camera[] cams = allCameras;
            for (int i = cams.Length - 1; i >= 0; i--) if ((cams[i].cullingMask & (1 << layer)) != 0) return cams[i];
            return null;
        }

        public Rect pixelRect
        {
            get
            {
                float w = (object)targetTexture != null ? targetTexture.width : Screen.width;
                float h = (object)targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
            set
            {
                float w = (object)targetTexture != null ? targetTexture.width : Screen.width;
                float h = (object)targetTexture != null ? targetTexture.height : Screen.height;
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        float? m_Aspect;
        public float aspect
        {
            get
            {
                if (m_Aspect.HasValue) return m_Aspect.Value;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }
        public void ResetAspect() { m_Aspect = null; }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_ProjectionMatrix.HasValue) return m_ProjectionMatrix.Value;
                if (orthographic)
                {
                    float h = orthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set { m_ProjectionMatrix = value; }
        }
        public void ResetProjectionMatrix() { m_ProjectionMatrix = null; }

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (m_WorldToCameraMatrix.HasValue) return m_WorldToCameraMatrix.Value;
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix;
            }
            set { m_WorldToCameraMatrix = value; }
        }
        public void ResetWorldToCameraMatrix() { m_WorldToCameraMatrix = null; }
        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = clip.w != 0f ? clip.w : 1f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        // The world points on the near and far planes under a viewport point.
        void Unproject(Vector3 viewport, out Vector3 near, out Vector3 far)
        {
            Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
            float x = viewport.x * 2f - 1f, y = viewport.y * 2f - 1f;
            near = inv.MultiplyPoint(new Vector3(x, y, -1f));
            far = inv.MultiplyPoint(new Vector3(x, y, 1f));
        }

        float ViewDepth(Vector3 world) { return -worldToCameraMatrix.MultiplyPoint(world).z; }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 near, far;
            Unproject(position, out near, out far);
            float dn = ViewDepth(near), df = ViewDepth(far);
            float t = df != dn ? (position.z - dn) / (df - dn) : 0f;
            return near + (far - near) * t;
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near, far;
            Unproject(position, out near, out far);
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // Rendering draws nothing; the camera's render callbacks still run.
        public void Render()
        {
            Camera previous = current;
            current = this;
            if (onPreCull != null) onPreCull(this);
            if (onPreRender != null) onPreRender(this);
            if (onPostRender != null) onPostRender(this);
            current = previous;
        }

        // Color and depth go to the render texture the color buffer belongs to.
        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { targetTexture = colorBuffer.m_Texture; }

        /// <summary>
        /// The shader and tag are dropped; in Unity they replace the shaders this camera renders
        /// with until ResetReplacementShader is called.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }

        /// <summary>
        /// Only the settings listed here and the transform's position and rotation are copied;
        /// Unity's CopyFrom also copies the camera's layer and its other settings, such as
        /// allowHDR, allowMSAA and depthTextureMode.
        /// </summary>
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; orthographic = other.orthographic; orthographicSize = other.orthographicSize;
            nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth; cullingMask = other.cullingMask;
            clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; rect = other.rect; targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public enum CameraType
    {
        Game = 1,
        SceneView = 2,
        Preview = 4,
        VR = 8,
        Reflection = 16
    }

    public enum TransparencySortMode
    {
        Default = 0,
        Perspective = 1,
        Orthographic = 2,
        CustomAxis = 3
    }

    [System.Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }
}
