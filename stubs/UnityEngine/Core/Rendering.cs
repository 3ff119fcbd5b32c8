// Stand-in for the engine's rendering types (engine not available): Material, Shader, Renderer(s), Mesh, Camera, Canvas,
// CanvasGroup, CanvasRenderer, Light, LODGroup, RenderSettings. Plain: they hold their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        internal static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        /// <summary>
        /// Shader.Find never returns null in this stub: any name yields a new Shader with that
        /// name, unlike Unity, which returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id)) { id = s_Ids.Count + 1; s_Ids[name] = id; }
            return id;
        }
        /// <summary>
        /// isSupported is always true here, whatever the shader.
        /// </summary>
        public bool isSupported { get { return true; } }
        public int maximumLOD { get; set; }
        public static int globalMaximumLOD { get; set; }
        /// <summary>
        /// SetGlobalFloat and SetGlobalColor have empty bodies here, so global values are never
        /// stored or read back, unlike Unity, which sets them for all shaders.
        /// </summary>
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
    }

    /// <summary>Holds the properties set on it; a property is there once set (or when a copy had it).</summary>
    public partial class Material : Object
    {
        private readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, object> p in source.m_Props) m_Props[p.Key] = p.Value;
            m_Keywords.UnionWith(source.m_Keywords);
            name = source.name;
        }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { object v; return m_Props.TryGetValue("_MainTex_ST", out v) ? (Vector2)v : Vector2.one; } set { m_Props["_MainTex_ST"] = value; } }
        public string[] shaderKeywords { get { return new List<string>(m_Keywords).ToArray(); } set { m_Keywords.Clear(); m_Keywords.UnionWith(value); } }
        private T Get<T>(string n, T d) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : d; }
        private static string Name(int id) { foreach (KeyValuePair<string, int> p in Shader.s_Ids) if (p.Value == id) return p.Key; return "#" + id; }
        /// <summary>
        /// HasProperty is true here only for names set on this material or copied into it, unlike
        /// Unity, which asks the material's shader whether it declares the property.
        /// </summary>
        public bool HasProperty(string n) { return m_Props.ContainsKey(n); }
        public bool HasProperty(int id) { return HasProperty(Name(id)); }
        public void SetColor(string n, Color v) { m_Props[n] = v; }
        public void SetColor(int id, Color v) { SetColor(Name(id), v); }
        public Color GetColor(string n) { return Get(n, Color.white); }
        public Color GetColor(int id) { return GetColor(Name(id)); }
        public void SetFloat(string n, float v) { m_Props[n] = v; }
        public void SetFloat(int id, float v) { SetFloat(Name(id), v); }
        public float GetFloat(string n) { return Get(n, 0f); }
        public float GetFloat(int id) { return GetFloat(Name(id)); }
        public void SetInt(string n, int v) { m_Props[n] = (float)v; }
        public int GetInt(string n) { return (int)GetFloat(n); }
        public void SetVector(string n, Vector4 v) { m_Props[n] = v; }
        public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
        public void SetTexture(string n, Texture t) { m_Props[n] = t; }
        public void SetTexture(int id, Texture t) { SetTexture(Name(id), t); }
        public Texture GetTexture(string n) { return Get<Texture>(n, null); }
        public Texture GetTexture(int id) { return GetTexture(Name(id)); }
        public void SetTextureOffset(string n, Vector2 v) { m_Props[n + "_Offset"] = v; }
        public Vector2 GetTextureOffset(string n) { return Get(n + "_Offset", Vector2.zero); }
        public void SetTextureScale(string n, Vector2 v) { m_Props[n + "_Scale"] = v; }
        public Vector2 GetTextureScale(string n) { return Get(n + "_Scale", Vector2.one); }
        public void EnableKeyword(string k) { m_Keywords.Add(k); }
        public void DisableKeyword(string k) { m_Keywords.Remove(k); }
        public bool IsKeywordEnabled(string k) { return m_Keywords.Contains(k); }
        public void CopyPropertiesFromMaterial(Material m) { foreach (KeyValuePair<string, object> p in m.m_Props) m_Props[p.Key] = p.Value; }
    }

    public partial class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        public bool enabled { get; set; } = true;
        /// <summary>
        /// isVisible is always false in this stub, unlike Unity, where it is true while any camera
        /// sees the renderer.
        /// </summary>
        public bool isVisible { get { return false; } }
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool receiveShadows { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        /// <summary>
        /// bounds is a zero-size box at the transform's position here, not the world-space box
        /// around the rendered geometry that Unity gives.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; } }
        /// <summary>
        /// materials returns a copy of the shared array holding the same Material objects. Unity
        /// instead hands out per-renderer copies of the materials, so setting a value through this
        /// getter also changes the shared materials.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        /// <summary>The engine hands out this renderer's own copy of its first material.</summary>
        public Material material
        {
            // This getter returns the shared first material itself, not a copy of it. When the
            // array is empty, it puts a new "Standard" material in slot 0 first.
            get
            {
                if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Standard")) };
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }
    }
    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
    }
    public partial class LineRenderer : Renderer
    {
        private Vector3[] m_Points = new Vector3[2];
        public int positionCount { get { return m_Points.Length; } set { Array.Resize(ref m_Points, Math.Max(0, value)); } }
        public int numPositions { get { return positionCount; } set { positionCount = value; } }
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public void SetPosition(int index, Vector3 position) { m_Points[index] = position; }
        public Vector3 GetPosition(int index) { return m_Points[index]; }
        public void SetPositions(Vector3[] positions) { m_Points = (Vector3[])positions.Clone(); }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }
    public partial class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public void Clear() { }
    }

    public sealed partial class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        public int vertexCount { get { return vertices.Length; } }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
        /// <summary>
        /// RecalculateBounds has an empty body, so bounds keeps whatever was last assigned, unlike
        /// Unity, which computes it from the vertices.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }
    public sealed partial class MeshFilter : Component
    {
        /// <summary>
        /// mesh and sharedMesh are the same object here, unlike Unity, where reading mesh gives the
        /// filter its own copy of the shared mesh.
        /// </summary>
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public enum LightType { Spot, Directional, Point, Area }
    public sealed partial class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public int cullingMask { get; set; } = -1;
    }

    public partial struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers) { this.screenRelativeTransitionHeight = screenRelativeTransitionHeight; this.renderers = renderers; }
    }

    public partial class LODGroup : Component
    {
        private LOD[] m_Lods = new LOD[0];
        public bool enabled { get; set; } = true;
        public int lodCount { get { return m_Lods.Length; } }
        public LOD[] GetLODs() { return (LOD[])m_Lods.Clone(); }
        public void SetLODs(LOD[] lods) { m_Lods = lods == null ? new LOD[0] : (LOD[])lods.Clone(); }
        public void RecalculateBounds() { }
        public void ForceLOD(int index) { }
        public static float crossFadeAnimationDuration { get; set; } = 0.5f;
    }

    public static partial class RenderSettings
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; }
        public static Color ambientLight { get; set; } = Color.gray;
        public static float ambientIntensity { get; set; } = 1f;
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>A camera at its transform with a perspective (or orthographic) projection on the fixed Screen size.</summary>
    public sealed partial class Camera : Behaviour
    {
        private static readonly List<Camera> s_All = new List<Camera>();
        public static Camera main
        {
            get
            {
                foreach (Camera c in s_All) if (c != null && c.isActiveAndEnabled && !c.gameObject.m_IsAsset && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        /// <summary>
        /// current always returns main here, unlike Unity, where it is the camera currently
        /// rendering and null outside rendering.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return s_All.FindAll(c => c != null && c.isActiveAndEnabled).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }
        public Camera() { s_All.Add(this); }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; }
        public bool hdr { get; set; }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
        public Rect pixelRect { get { return new Rect(0f, 0f, pixelWidth, pixelHeight); } }
        /// <summary>
        /// Render has an empty body, so nothing is drawn, not even into targetTexture.
        /// </summary>
        public void Render() { }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = transform.InverseTransformPoint(p);
            Vector2 half = HalfExtents(v.z);
            return new Vector3(half.x == 0f ? 0.5f : v.x / half.x * 0.5f + 0.5f, half.y == 0f ? 0.5f : v.y / half.y * 0.5f + 0.5f, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector2 half = HalfExtents(p.z);
            return transform.TransformPoint(new Vector3((p.x - 0.5f) * 2f * half.x, (p.y - 0.5f) * 2f * half.y, p.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(pixelWidth == 0 ? 0f : p.x / pixelWidth, pixelHeight == 0 ? 0f : p.y / pixelHeight, p.z); }
        public Ray ViewportPointToRay(Vector3 p)
        {
            Vector3 far = ViewportToWorldPoint(new Vector3(p.x, p.y, 1f));
            Vector3 origin = orthographic ? ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)) : transform.position;
            return new Ray(origin, orthographic ? transform.forward : far - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
        private Vector2 HalfExtents(float distance)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(h * aspect, h);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public bool isRootCanvas
        {
            get { Transform p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; }
        }
        public Canvas rootCanvas
        {
            get { Canvas root = this; for (Transform t = transform.parent; t != null; t = t.parent) { Canvas c = t.GetComponent<Canvas>(); if (c != null) root = c; } return root; }
        }
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
        public static void ForceUpdateCanvases() { }
    }

    /// <summary>Alpha, interactable and blocksRaycasts for a UI subtree; a child group multiplies with its parents unless ignoreParentGroups.</summary>
    public sealed partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed partial class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;
        private float m_Alpha = 1f;
        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public void SetAlpha(float alpha) { m_Alpha = alpha; }
        public float GetAlpha() { return m_Alpha; }
        public bool cull { get; set; }
        /// <summary>
        /// hasMoved is always false in this stub.
        /// </summary>
        public bool hasMoved { get { return false; } }
        public int materialCount { get; set; }
        public void SetMaterial(Material material, int index) { }
        public void SetMaterial(Material material, Texture texture) { }
        public void SetTexture(Texture texture) { }
        public void Clear() { }
        public bool cullTransparentMesh { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
}

namespace UnityEngine.Sprites
{
    /// <summary>Sprite geometry helpers: UVs and padding of a sprite inside its texture.</summary>
    public static partial class DataUtility
    {
        /// <summary>
        /// GetInnerUV returns the outer UVs here, so sprite borders are never taken out, unlike
        /// Unity, where the inner rectangle excludes the border.
        /// </summary>
        public static Vector4 GetInnerUV(Sprite sprite) { return GetOuterUV(sprite); }
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            if (sprite == null || sprite.texture == null || sprite.texture.width == 0 || sprite.texture.height == 0) return new Vector4(0f, 0f, 1f, 1f);
            Rect r = sprite.textureRect;
            float w = sprite.texture.width, h = sprite.texture.height;
            return new Vector4(r.xMin / w, r.yMin / h, r.xMax / w, r.yMax / h);
        }
        /// <summary>
        /// GetPadding is always zero here, whatever the sprite.
        /// </summary>
        public static Vector4 GetPadding(Sprite sprite) { return Vector4.zero; }
        public static Vector2 GetMinSize(Sprite sprite) { return sprite == null ? Vector2.zero : new Vector2(sprite.border.x + sprite.border.z, sprite.border.y + sprite.border.w); }
    }
}
