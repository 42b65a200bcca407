// Stand-in for the Unity engine's rendering types (UnityEngine, UnityEngine.Rendering): cameras,
// renderers, meshes, materials, shaders, textures, lights and effects hold their values and draw
// nothing. Camera does the screen and world conversions of a perspective camera.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Camera maps a world point to the viewport by dividing its camera-space x and y by depth
    /// times the tangent of half the field of view (x also by aspect), and screen points are
    /// viewport points scaled by the pixel size. Its rays run from the camera position through the
    /// viewport point at depth 1. Renderer copies its first material the first time material is
    /// read. Mesh combines instances by shifting their triangle indices, and Texture2D keeps loaded
    /// bytes or writes a PNG from its pixels.
    /// </summary>
    public enum GraphicsTier { Tier1 = 0, Tier2 = 1, Tier3 = 2 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, PVRTC_RGBA2 = 31, ETC2_RGBA1 = 46, ETC2_RGBA8 = 47 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3, Nothing = 4 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum LightType { Spot, Directional, Point }
    public enum ShadowCastingMode { Off, On }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    /// <summary>Graphics settings: the tier is the highest.</summary>
    public static class Graphics
    {
        public static GraphicsTier activeTier = GraphicsTier.Tier3;
        public static void SetRenderTarget(RenderTexture rt) { }
    }

    /// <summary>Immediate drawing (does nothing).</summary>
    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Flush() { }
    }

    /// <summary>A perspective camera; converts between world, viewport and screen points.</summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public float depth;
        public Rect rect = new Rect(0, 0, 1, 1);
        public bool orthographic;
        public float orthographicSize = 5f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor;
        public RenderTexture targetTexture;

        void Awake() { all.Add(this); }
        void OnDestroy() { all.Remove(this); }

        /// <summary>The enabled, active camera tagged MainCamera (or the first enabled one).</summary>
        public static Camera main
        {
            get
            {
                // When no camera is tagged, this falls back to the first enabled one, where Unity
                // returns null.
                Camera first = null;
                foreach (Camera c in all)
                {
                    if (c == null || !c.isActiveAndEnabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
        public float aspect { get { return Screen.width * rect.width / Mathf.Max(1f, Screen.height * rect.height); } }
        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return (int)(Screen.height * rect.height); } }

        /// <summary>
        /// All conversions here ignore orthographic and orthographicSize and always project in
        /// perspective.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Approximately(local.z, 0f) ? 0.0001f : local.z;
            return new Vector3(0.5f + local.x / (z * t * aspect) * 0.5f, 0.5f + local.y / (z * t) * 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((v.x - 0.5f) * 2f * v.z * t * aspect, (v.y - 0.5f) * 2f * v.z * t, v.z);
            return transform.TransformPoint(local);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
        public void Render() { }
    }

    /// <summary>Draws an object (holds its materials and visibility).</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[1];
        /// <summary>
        /// Only enabled and active are checked here, while Unity's isVisible means that some camera
        /// renders it.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; } }
        /// <summary>The renderer's own copy of its first material.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownsMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownsMaterial = true; }
        }
        [NonSerialized] bool ownsMaterial;
        /// <summary>
        /// Returns the shared array itself, where Unity gives the renderer its own copies.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }
    public class LineRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Color color = Color.white; }
    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public bool emitting = true;
        public void Clear() { }
    }

    /// <summary>A skinned mesh renderer: its mesh and bones.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public bool updateWhenOffscreen;
        public Bounds localBounds;
        public void BakeMesh(Mesh mesh) { }
    }

    /// <summary>Holds a mesh for a MeshRenderer.</summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    /// <summary>Skinning weights of one vertex.</summary>
    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }

    /// <summary>One mesh to combine.</summary>
    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// <summary>Geometry: vertices, triangles, skin data and bounds.</summary>
    public class Mesh : Object
    {
        /// <summary>
        /// These arrays are stored and handed out without copying, while Unity's getters return
        /// copies.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public BoneWeight[] boneWeights = new BoneWeight[0];
        public Matrix4x4[] bindposes = new Matrix4x4[0];
        public Bounds bounds;
        public int subMeshCount = 1;
        public int vertexCount { get { return vertices.Length; } }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals() { }
        /// <summary>
        /// Only vertices and triangles are reset; normals, uv, bone weights and bounds keep their
        /// values, unlike Unity.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
        /// <summary>Appends the vertices and triangles of each instance (transformed unless asked not to).</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            // subMeshIndex and mergeSubMeshes are ignored, and normals and uv are not combined,
            // unlike Unity.
            List<Vector3> verts = new List<Vector3>();
            List<int> tris = new List<int>();
            List<BoneWeight> weights = new List<BoneWeight>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                int offset = verts.Count;
                foreach (Vector3 v in ci.mesh.vertices) verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                foreach (int t in ci.mesh.triangles) tris.Add(t + offset);
                weights.AddRange(ci.mesh.boneWeights);
            }
            vertices = verts.ToArray();
            triangles = tris.ToArray();
            boneWeights = weights.ToArray();
            RecalculateBounds();
        }
    }

    /// <summary>A shader by name.</summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, Vector4> globals = new Dictionary<string, Vector4>();
        /// <summary>
        /// Never null here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static void SetGlobalFloat(string name, float value) { globals[name] = new Vector4(value, 0, 0, 0); }
        public static Vector4 GetGlobalVector(string name) { return globals.TryGetValue(name, out Vector4 v) ? v : Vector4.zero; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    /// <summary>A material: its shader and the values set on it.</summary>
    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = 2000;
        public Texture mainTexture;
        /// <summary>
        /// color and mainTexture are plain fields, not tied to _Color and _MainTex as in Unity, so
        /// SetColor and GetColor do not see them.
        /// </summary>
        public Color color = Color.white;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            mainTexture = source.mainTexture;
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
        }
        Material() { }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color v) ? v : Color.white; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture v) ? v : null; }
        public void SetVector(string name, Vector4 value) { colors[name] = new Color(value.x, value.y, value.z, value.w); }
        /// <summary>
        /// Always true, while Unity checks the shader.
        /// </summary>
        public bool HasProperty(string name) { return true; }
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }

    /// <summary>A texture's size.</summary>
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }

    /// <summary>An image held as RGBA pixels, with plain PNG encoding.</summary>
    public class Texture2D : Texture
    {
        internal Color32[] pixels;
        byte[] encoded;
        public TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new Color32[Math.Max(0, width * height)];
        }
        /// <summary>Loads PNG (or JPG) bytes: the size is read from a PNG header; false for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            // Pixels are not decoded, so they keep their old size and values, and a JPG leaves
            // width and height unchanged.
            if (data == null || data.Length < 24) return false;
            bool png = data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47;
            bool jpg = data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpg) return false;
            if (png)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            encoded = (byte[])data.Clone();
            return true;
        }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
        /// <summary>The PNG bytes: those loaded, or a minimal PNG of this size.</summary>
        public byte[] EncodeToPNG() { return encoded != null ? (byte[])encoded.Clone() : Png.Encode(width, height, pixels); }
        /// <summary>
        /// Unlike Unity, EncodeToPNG gives back the loaded bytes even after SetPixel, and this
        /// returns PNG bytes rather than JPG.
        /// </summary>
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
    }

    /// <summary>Writes a plain RGBA PNG (stored deflate blocks).</summary>
    static class Png
    {
        public static byte[] Encode(int w, int h, Color32[] px)
        {
            MemoryStream raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++) { Color32 c = px[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            MemoryStream z = new MemoryStream();
            using (System.IO.Compression.ZLibStream zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true))
                raw.WriteTo(zs);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            Be(ihdr, 0, w); Be(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Be(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4]; Be(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            byte[] crc = new byte[4]; Be(crc, 0, (int)Crc(Concat(t, data)));
            s.Write(crc, 0, 4);
        }
        static uint Crc(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }
        static byte[] Concat(byte[] a, byte[] b) { byte[] r = new byte[a.Length + b.Length]; a.CopyTo(r, 0); b.CopyTo(r, a.Length); return r; }
    }

    /// <summary>A render target.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active;
        public bool Create() { return true; }
        public void Release() { }
    }

    /// <summary>A light (holds its values).</summary>
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public LightType type = LightType.Point;
    }

    /// <summary>A projector (holds its values).</summary>
    public class Projector : Behaviour
    {
        public Material material;
        public float fieldOfView = 60f;
        public float orthographicSize = 1f;
        public float farClipPlane = 100f;
        public int ignoreLayers;
    }

    /// <summary>A particle effect: plays and stops, emits nothing.</summary>
    public class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }
        public bool loop;
        public void Play() { playing = true; }
        public void Play(bool withChildren) { playing = true; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { playing = false; }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { playing = false; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
    }

    /// <summary>Editor gizmos (draw nothing).</summary>
    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }
}
