// Stand-in for UnityEngine rendering: Renderer, SpriteRenderer, MeshRenderer, Sprite, Texture, Material, Shader, TextMesh, SortingLayer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default", "Background", "Elements", "Hand", "GameFX", "UI" };

        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            int i = names.IndexOf(name);
            // An unknown name is appended and given the next index as its id; in Unity sorting
            // layers are defined in the editor and their ids are not list indices.
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return i;
        }

        public static string IDToName(int id)
        {
            return id >= 0 && id < names.Count ? names[id] : "";
        }
    }

    public class Texture : Object
    {
        public int width = 1;
        public int height = 1;
    }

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
    }

    public class Renderer : Component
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

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
