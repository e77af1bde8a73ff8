// Stand-in for UnityEngine rendering: Renderer, SpriteRenderer, MeshRenderer, LineRenderer, Sprite, Texture, Material, Shader, Font, TextMesh, SortingLayer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default", "Background", "Elements", "Hand", "GameFX", "UI" };

        public int id;
        public string name;

        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            int i = names.IndexOf(name);
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return i;
        }

        public static string IDToName(int id)
        {
            return id >= 0 && id < names.Count ? names[id] : "";
        }

        public static int GetLayerValueFromName(string name) { return NameToID(name); }

        public static SortingLayer[] layers
        {
            get
            {
                var result = new SortingLayer[names.Count];
                for (int i = 0; i < names.Count; i++) result[i] = new SortingLayer { id = i, name = names[i] };
                return result;
            }
        }
    }

    public class Texture : Object
    {
        public int width = 1;
        public int height = 1;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height)
        {
            this.width = Math.Max(1, width);
            this.height = Math.Max(1, height);
            pixels = new Color[this.width * this.height];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) return pixels[y * width + x];
            return new Color(0f, 0f, 0f, 0f);
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors != null) Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }

        public void Apply() { }

        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }

        public byte[] EncodeToPNG() { return new byte[0]; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public float pixelsPerUnit = 100f;

        public Sprite()
        {
            texture = null;
            rect = new Rect(0f, 0f, 100f, 100f);
            pivot = new Vector2(50f, 50f);
        }

        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public Texture2D associatedAlphaSplitTexture { get { return null; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            var s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnit = pixelsPerUnit <= 0f ? 100f : pixelsPerUnit;
            if (texture != null) s.name = texture.name;
            return s;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            var s = new Shader();
            s.name = name;
            return s;
        }

        public static int PropertyToID(string name) { return name == null ? 0 : name.GetHashCode(); }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public int renderQueue = 2000;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material() { colors["_Color"] = Color.white; }

        public Material(Shader shader) : this() { this.shader = shader; }

        public Material(Material source) : this()
        {
            if (source == null) return;
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.ints) ints[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.vectors) vectors[kv.Key] = kv.Value;
            foreach (var k in source.keywords) keywords.Add(k);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInt(string name, int value) { ints[name] = value; }
        public int GetInt(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { Color v; return colors.TryGetValue(name, out v) ? v : new Color(0f, 0f, 0f, 0f); }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; return vectors.TryGetValue(name, out v) ? v : new Vector4(0f, 0f, 0f, 0f); }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture v; return textures.TryGetValue(name, out v) ? v : null; }
        public bool HasProperty(string name)
        {
            return floats.ContainsKey(name) || colors.ContainsKey(name) || ints.ContainsKey(name) || textures.ContainsKey(name) || vectors.ContainsKey(name);
        }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
    }

    public class Font : Object
    {
        public int fontSize = 14;
        public Material material;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public int sortingLayerID;
        public bool receiveShadows;
        Material ownMaterial;
        public Material sharedMaterial;

        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(sortingLayerID); }
            set { sortingLayerID = SortingLayer.NameToID(value); }
        }

        public Material material
        {
            get
            {
                if (ownMaterial == null)
                {
                    ownMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    sharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
            set { ownMaterial = value; sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { return new[] { material }; }
            set { material = value != null && value.Length > 0 ? value[0] : null; }
        }

        public Material[] sharedMaterials
        {
            get { return new[] { sharedMaterial }; }
            set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
        }

        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        protected virtual Vector3 LocalSize { get { return Vector3.one; } }

        public virtual Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var size = LocalSize;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
        public SpriteDrawMode drawMode;
        public Vector2 size = Vector2.one;
        public SpriteMaskInteraction maskInteraction;

        protected override Vector3 LocalSize
        {
            get
            {
                if (drawMode != SpriteDrawMode.Simple) return new Vector3(size.x, size.y, 0f);
                return sprite != null ? sprite.bounds.size : Vector3.zero;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public int vertexCount { get { return vertices.Length; } }

        public void Clear()
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0];
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void RecalculateNormals() { normals = new Vector3[vertices.Length]; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public Vector3 GetPosition(int index) { return points[index]; }
        public void SetPositions(Vector3[] positions) { points = positions == null ? new Vector3[0] : (Vector3[])positions.Clone(); }
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, points.Length);
            Array.Copy(points, positions, n);
            return n;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public bool emitting = true;
        public void Clear() { }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1f;
        public Font font;
        public FontStyle fontStyle;
        public TextAnchor anchor;
        public TextAlignment alignment;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }

    public class SortingGroup : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public int sortingLayerID;

        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(sortingLayerID); }
            set { sortingLayerID = SortingLayer.NameToID(value); }
        }
    }
}
