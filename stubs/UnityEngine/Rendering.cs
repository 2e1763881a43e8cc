// Stand-in for the Unity engine: cameras, canvases, renderers, materials and shaders as plain value holders (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] RenderTexture m_TargetTexture;

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.LiveObjects())
                {
                    if (go == null || !go.activeInHierarchy || go.tag != "MainCamera") continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        public int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

        float TanHalfFov { get { return Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float Aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

        // Screen position in pixels from the bottom-left; a ray from the camera through it.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float w = Math.Max(1, pixelWidth), h = Math.Max(1, pixelHeight);
            float t = TanHalfFov;
            Vector3 local = new Vector3((position.x / w * 2f - 1f) * t * Aspect, (position.y / h * 2f - 1f) * t, 1f);
            // The ray starts at the camera's own position; Unity's ray starts on the camera's near
            // clip plane.
            return new Ray(transform.position, transform.rotation * local);
        }

        // World point to screen pixels (z = distance along the view direction).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float w = pixelWidth, h = pixelHeight;
            float t = TanHalfFov;
            if (Math.Abs(local.z) < 1e-6f) return new Vector3(w / 2f, h / 2f, 0f);
            float nx = local.x / (local.z * t * Aspect);
            float ny = local.y / (local.z * t);
            return new Vector3((nx + 1f) * 0.5f * w, (ny + 1f) * 0.5f * h, local.z);
        }
    }

    public class Canvas : Behaviour
    {
        [SerializeField] Camera m_WorldCamera;

        public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // This renderer's own material, made on first use.
        public Material material
        {
            get
            {
                // A renderer with no material gets a new one with a null shader here. Unity
                // instead copies the renderer's shared material and names the copy with "
                // (Instance)" added.
                if (m_Material == null)
                    m_Material = new Material((Shader)null) { name = "Default-Material" };
                return m_Material;
            }
        }

        // Nothing is measured: a unit cube.
        public Bounds bounds { get { return new Bounds(Vector3.one); } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        static readonly string[] Included = { "Unlit/Transparent", "Sprites/Default", "Skybox/Procedural", "MyShader/Zhuan" };
        static readonly Dictionary<string, Shader> Loaded = new Dictionary<string, Shader>();

        Shader(string name) { this.name = name; }

        // Only the shaders included in the build; null for any other name.
        public static Shader Find(string name)
        {
            if (name == null || Array.IndexOf(Included, name) < 0) return null;
            lock (Loaded)
            {
                Shader s;
                if (!Loaded.TryGetValue(name, out s)) { s = new Shader(name); Loaded[name] = s; }
                return s;
            }
        }
    }

    public class Material : Object
    {
        const string MainTex = "_MainTex";
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Shader shader { get; set; }

        public Texture mainTexture { get { return GetTexture(MainTex); } set { SetTexture(MainTex, value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale(MainTex); } set { SetTextureScale(MainTex, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(MainTex); } set { SetTextureOffset(MainTex, value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public Color GetColor(string name) { Color v; return colors.TryGetValue(name, out v) ? v : Color.white; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Texture GetTexture(string name) { Texture v; return textures.TryGetValue(name, out v) ? v : null; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Vector2 GetTextureScale(string name) { Vector2 v; return scales.TryGetValue(name, out v) ? v : Vector2.one; }
        public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
    }

    public static class RenderSettings
    {
        static Material s_Skybox;

        public static Material skybox
        {
            get { return s_Skybox ?? (s_Skybox = new Material(Shader.Find("Skybox/Procedural"))); }
        }
    }
}
