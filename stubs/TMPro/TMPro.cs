// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshPro, TextMeshProUGUI, TMP_FontAsset and their enums; texts hold what is set.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    public enum HorizontalAlignmentOptions { Left = 1, Center = 2, Right = 4, Justified = 8, Flush = 16, Geometry = 32 }
    public enum VerticalAlignmentOptions { Top = 256, Middle = 512, Bottom = 1024, Baseline = 2048, Geometry = 4096, Capline = 8192 }

    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

    public enum FontWeight { Thin = 100, ExtraLight = 200, Light = 300, Regular = 400, Medium = 500, SemiBold = 600, Bold = 700, Heavy = 800, Black = 900 }

    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }

    public enum TextureMappingOptions { Character = 0, Line = 1, Paragraph = 2, MatchAspect = 3 }

    public enum TextRenderFlags { DontRender = 0, Render = 255 }

    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    public class TMP_Asset : ScriptableObject
    {
        public int hashCode;
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();

        public bool HasCharacter(char character) { return true; }

        public bool HasCharacters(string text) { return true; }
    }

    public class TMP_SpriteAsset : TMP_Asset { }

    public class TMP_StyleSheet : ScriptableObject { }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public bool isVisible;
        public Color32 color;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spriteCount;
        public int spaceCount;
        public int wordCount;
        public int linkCount;
        public int lineCount;
        public int pageCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];

        public TMP_TextInfo() { }

        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }

        internal void Fill(string parsed, Color32 color)
        {
            characterCount = parsed.Length;
            characterInfo = new TMP_CharacterInfo[parsed.Length];
            var lines = new List<TMP_LineInfo>();
            int lineStart = 0, line = 0;
            spaceCount = 0;
            for (int i = 0; i < parsed.Length; i++)
            {
                char c = parsed[i];
                if (c == ' ') spaceCount++;
                characterInfo[i] = new TMP_CharacterInfo { character = c, index = i, lineNumber = line, isVisible = !char.IsWhiteSpace(c), color = color };
                if (c == '\n')
                {
                    lines.Add(new TMP_LineInfo { firstCharacterIndex = lineStart, lastCharacterIndex = i, characterCount = i - lineStart + 1 });
                    lineStart = i + 1;
                    line++;
                }
            }
            if (parsed.Length > 0) lines.Add(new TMP_LineInfo { firstCharacterIndex = lineStart, lastCharacterIndex = parsed.Length - 1, characterCount = parsed.Length - lineStart });
            lineInfo = lines.ToArray();
            lineCount = lines.Count;
            pageCount = lineCount > 0 ? 1 : 0;
            wordCount = parsed.Split(new[] { ' ', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }
    }

    public class TMP_Text : MaskableGraphic
    {
        static readonly Regex Tags = new Regex("<[^<>]*>");

        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        protected Material m_fontMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        public float fontSizeMin = 18f;
        public float fontSizeMax = 72f;
        public bool enableAutoSizing;
        public FontStyles fontStyle;
        public FontWeight fontWeight = FontWeight.Regular;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public bool enableWordWrapping = true;
        public float wordWrappingRatios = 0.4f;
        public TextOverflowModes overflowMode;
        public bool richText = true;
        public bool isRightToLeftText;
        public bool enableKerning = true;
        public bool extraPadding;
        public bool parseCtrlCharacters = true;
        public bool isOrthographic = true;
        public bool enableCulling;
        public bool ignoreVisibility;
        public float characterSpacing;
        public float wordSpacing;
        public float lineSpacing;
        public float paragraphSpacing;
        public int maxVisibleCharacters = 99999;
        public int maxVisibleWords = 99999;
        public int maxVisibleLines = 99999;
        public int pageToDisplay = 1;
        public Vector4 margin;
        public Color32 faceColor = new Color32(255, 255, 255, 255);
        public Color32 outlineColor = new Color32(0, 0, 0, 255);
        public float outlineWidth;
        public bool enableVertexGradient;
        public bool havePropertiesChanged;
        public bool autoSizeTextContainer;
        public TMP_SpriteAsset spriteAsset;
        public TextureMappingOptions horizontalMapping;
        public TextureMappingOptions verticalMapping;
        public TextRenderFlags renderMode = TextRenderFlags.Render;
        TMP_TextInfo info;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                string v = value ?? "";
                if (m_text == v) return;
                m_text = v;
                havePropertiesChanged = true;
            }
        }

        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; havePropertiesChanged = true; } }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                m_fontAsset = value;
                if (value != null && value.material != null) { m_sharedMaterial = value.material; m_fontMaterial = null; }
                havePropertiesChanged = true;
            }
        }

        public virtual Material fontSharedMaterial
        {
            get { return m_sharedMaterial; }
            set { m_sharedMaterial = value; m_fontMaterial = null; havePropertiesChanged = true; }
        }

        public virtual Material fontMaterial
        {
            get
            {
                if (m_fontMaterial == null)
                {
                    m_fontMaterial = m_sharedMaterial != null ? new Material(m_sharedMaterial) : new Material();
                    m_sharedMaterial = m_fontMaterial;
                }
                return m_fontMaterial;
            }
            set { m_fontMaterial = value; m_sharedMaterial = value; havePropertiesChanged = true; }
        }

        public virtual Material[] fontSharedMaterials { get { return new[] { m_sharedMaterial }; } set { fontSharedMaterial = value != null && value.Length > 0 ? value[0] : null; } }

        public virtual Material[] fontMaterials { get { return new[] { fontMaterial }; } set { fontMaterial = value != null && value.Length > 0 ? value[0] : null; } }

        public override Material material { get { return fontSharedMaterial; } set { fontSharedMaterial = value; } }

        public float alpha
        {
            get { return color.a; }
            set { var c = color; color = new Color(c.r, c.g, c.b, value); }
        }

        public float fontScale { get { return 1f; } }

        public bool isTextOverflowing { get { return false; } }

        public int firstOverflowCharacterIndex { get { return -1; } }

        public HorizontalAlignmentOptions horizontalAlignment
        {
            get { return (HorizontalAlignmentOptions)((int)alignment & 0xFF); }
            set { alignment = (TextAlignmentOptions)(((int)alignment & 0xFF00) | (int)value); }
        }

        public VerticalAlignmentOptions verticalAlignment
        {
            get { return (VerticalAlignmentOptions)((int)alignment & 0xFF00); }
            set { alignment = (TextAlignmentOptions)(((int)alignment & 0xFF) | (int)value); }
        }

        public string GetParsedText()
        {
            string s = richText ? Tags.Replace(m_text ?? "", "") : (m_text ?? "");
            if ((fontStyle & FontStyles.UpperCase) != 0) s = s.ToUpperInvariant();
            else if ((fontStyle & FontStyles.LowerCase) != 0) s = s.ToLowerInvariant();
            return s;
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (info == null || havePropertiesChanged) ForceMeshUpdate();
                return info;
            }
        }

        public void ForceMeshUpdate() { ForceMeshUpdate(false, false); }

        public void ForceMeshUpdate(bool ignoreActiveState) { ForceMeshUpdate(ignoreActiveState, false); }

        public virtual void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing)
        {
            if (info == null) info = new TMP_TextInfo(this);
            info.Fill(GetParsedText(), (Color32)color);
            havePropertiesChanged = false;
        }

        public void UpdateVertexData() { }

        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        public void UpdateMeshPadding() { }

        public void SetText(string text) { this.text = text; }

        public void SetText(string text, bool syncTextInputBox) { this.text = text; }

        public void SetText(StringBuilder text) { this.text = text != null ? text.ToString() : ""; }

        public void SetText(string text, float arg0) { SetText(text, new[] { arg0 }); }

        public void SetText(string text, float arg0, float arg1) { SetText(text, new[] { arg0, arg1 }); }

        public void SetText(string text, float arg0, float arg1, float arg2) { SetText(text, new[] { arg0, arg1, arg2 }); }

        void SetText(string format, float[] args)
        {
            var sb = new StringBuilder();
            int i = 0;
            string f = format ?? "";
            while (i < f.Length)
            {
                if (f[i] == '{')
                {
                    int close = f.IndexOf('}', i);
                    if (close > i)
                    {
                        string spec = f.Substring(i + 1, close - i - 1);
                        string[] parts = spec.Split(':');
                        int idx;
                        if (int.TryParse(parts[0], out idx) && idx >= 0 && idx < args.Length)
                        {
                            int decimals = 0;
                            if (parts.Length > 1) int.TryParse(parts[1], out decimals);
                            sb.Append(args[idx].ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture));
                            i = close + 1;
                            continue;
                        }
                    }
                }
                sb.Append(f[i]);
                i++;
            }
            text = sb.ToString();
        }

        public char[] GetTextChars() { return m_text.ToCharArray(); }

        public float preferredWidth { get { return GetPreferredValues().x; } }

        public float preferredHeight { get { return GetPreferredValues().y; } }

        public float renderedWidth { get { return preferredWidth; } }

        public float renderedHeight { get { return preferredHeight; } }

        public Vector2 GetPreferredValues() { return GetPreferredValues(GetParsedText()); }

        public Vector2 GetPreferredValues(string text)
        {
            var lines = (text ?? "").Split('\n');
            float widest = 0f;
            foreach (var l in lines) widest = Math.Max(widest, l.Length * m_fontSize * 0.5f);
            return new Vector2(widest + margin.x + margin.z, lines.Length * m_fontSize * 1.2f + margin.y + margin.w);
        }

        public Vector2 GetPreferredValues(float width, float height) { return GetPreferredValues(); }

        public Vector2 GetPreferredValues(string text, float width, float height) { return GetPreferredValues(text); }

        public Vector2 GetRenderedValues() { return GetPreferredValues(); }

        public Vector2 GetRenderedValues(bool onlyVisibleCharacters) { return GetPreferredValues(); }

        public Bounds bounds
        {
            get
            {
                var size = GetPreferredValues();
                return new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f));
            }
        }

        public Bounds textBounds { get { return bounds; } }

        public override string ToString() { return m_text; }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        public Renderer renderer { get { return GetComponent<MeshRenderer>(); } }

        public MeshFilter meshFilter { get { return GetComponent<MeshFilter>(); } }

        public int sortingLayerID
        {
            get { var r = renderer; return r != null ? r.sortingLayerID : 0; }
            set { var r = renderer; if (r != null) r.sortingLayerID = value; }
        }

        public int sortingOrder
        {
            get { var r = renderer; return r != null ? r.sortingOrder : 0; }
            set { var r = renderer; if (r != null) r.sortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { var r = renderer; return r != null ? r.sortingLayerName : ""; }
            set { var r = renderer; if (r != null) r.sortingLayerName = value; }
        }

        public TextContainer textContainer { get { return GetComponent<TextContainer>(); } }

        public void SetMask(int type, Vector4 maskCoords) { }
    }

    [RequireComponent(typeof(CanvasRenderer))]
    public class TextMeshProUGUI : TMP_Text { }

    public class TextContainer : MonoBehaviour
    {
        public float width = 20f;
        public float height = 5f;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    public static class TMP_Settings
    {
        public static bool enableWordWrapping { get { return true; } }
        public static TMP_FontAsset defaultFontAsset { get { return null; } }
    }
}
