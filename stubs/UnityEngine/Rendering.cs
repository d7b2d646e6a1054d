// Stand-in for Unity's rendering, animation and audio types. Art (Material, Texture, Sprite, Mesh,
// RuntimeAnimatorController) is a blank placeholder that keeps its name and values; renderers,
// particles, animators and audio sources only keep their state. A Camera projects through a plain
// perspective: at its transform, looking down its forward, with a fixed field of view and the
// aspect of the screen (or of its target texture).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        internal Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            m_values = new Dictionary<string, object>(source.m_values);
        }

        public Color color
        {
            get { return m_values.TryGetValue("_Color", out object c) ? (Color)c : Color.white; }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value)
        {
            m_values[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_values[name] = value;
        }
    }

    public class Texture : Object
    {
        [field: SerializeField] public virtual int width { get; set; }
        [field: SerializeField] public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
        readonly int m_depth;

        internal RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            m_depth = depth;
        }

        public RenderTexture(RenderTexture source) : this(source.width, source.height, source.m_depth, source.format)
        {
        }

        [field: SerializeField] public RenderTextureFormat format { get; set; }

        public bool Create()
        {
            return true;
        }

        /// <summary>
        /// Nothing is held on a GPU headless, so there is nothing to free.
        /// </summary>
        public void Release()
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }

        /// <summary>
        /// Nothing is pooled headless, so there is nothing to give back.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int vertexCount { get { return vertices.Length; } }
    }

    public sealed class MeshFilter : Component
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        [field: SerializeField] public Material sharedMaterial { get; set; }
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public int sortingOrder { get; set; }

        /// <summary>
        /// The renderer's material; headless there is no per-renderer copy, so it is the shared one.
        /// </summary>
        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        /// <summary>
        /// Seen when enabled, active and its position is inside the view of an enabled camera.
        /// </summary>
        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy && Camera.AnySees(transform.position); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public sealed class TrailRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public sealed class Camera : Behaviour
    {
        const float k_fieldOfView = 60f;

        static readonly List<Camera> s_enabled = new List<Camera>();

        [field: SerializeField] public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// The first enabled camera (there are no tags headless).
        /// </summary>
        public static Camera main
        {
            get { return s_enabled.Count > 0 ? s_enabled[0] : null; }
        }

        void OnEnable()
        {
            s_enabled.Add(this);
        }

        void OnDisable()
        {
            s_enabled.Remove(this);
        }

        Vector2 PixelSize
        {
            get { return targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height); }
        }

        /// <summary>
        /// Half the view's height and width at a depth of one unit.
        /// </summary>
        Vector2 HalfView
        {
            get
            {
                float halfHeight = (float)System.Math.Tan(k_fieldOfView * 0.5f * Mathf.Deg2Rad);
                return new Vector2(halfHeight * PixelSize.x / PixelSize.y, halfHeight);
            }
        }

        /// <summary>
        /// x and y run 0..1 across the view, z is the depth in front of the camera.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            Vector2 half = HalfView;
            return new Vector3(0.5f + 0.5f * p.x / (p.z * half.x), 0.5f + 0.5f * p.y / (p.z * half.y), p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView;
            float x = (position.x * 2f - 1f) * position.z * half.x;
            float y = (position.y * 2f - 1f) * position.z * half.y;
            return transform.TransformPoint(new Vector3(x, y, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Vector2 size = PixelSize;
            return new Vector3(v.x * size.x, v.y * size.y, v.z);
        }

        internal static bool AnySees(Vector3 position)
        {
            foreach (Camera camera in s_enabled)
            {
                Vector3 v = camera.WorldToViewportPoint(position);
                if (v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class RuntimeAnimatorController : Object
    {
    }

    /// <summary>
    /// Keeps its parameters and the state it was last told to play; there is no state machine.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        // The state before any CrossFade: the controller's entry state, as the prefab gives it.
        [SerializeField] string m_State = "";

        [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetBool(string name, bool value)
        {
            m_parameters[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_parameters[name] = value;
        }

        public void SetTrigger(string name)
        {
            m_parameters[name] = true;
        }

        public void ResetTrigger(string name)
        {
            m_parameters[name] = false;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            m_State = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_State);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_name;

        internal AnimatorStateInfo(string name)
        {
            m_name = name;
        }

        public bool IsName(string name)
        {
            return name == m_name;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [field: SerializeField] public float volume { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }
    }

    public static class RenderSettings
    {
        // A scene starts with the default skybox material.
        public static Material skybox { get; set; } = new Material { name = "Default-Skybox" };
    }

    /// <summary>
    /// Nothing is drawn headless.
    /// </summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
        }
    }

    /// <summary>
    /// Editor drawing: nothing is drawn headless.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect)
        {
        }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "headless-device"; } }
    }
}
