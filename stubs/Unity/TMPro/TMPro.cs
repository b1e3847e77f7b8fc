// Stand-in for TextMesh Pro's text: TMP_Text, TextMeshProUGUI, TextMeshPro, the parsed text info with its links, TMP_TextUtilities and the text enums.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264,
        Left = 513, Center = 514, Right = 516, Justified = 520,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
        BaselineLeft = 2049, Baseline = 2050, MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, CaplineLeft = 8193, Capline = 8194
    }

    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }
    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }

    [Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    public class TMP_FontAsset : ScriptableObject { }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int hashCode;
        public int linkIdFirstCharacterIndex;
        public int linkIdLength;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string id;
        internal string linkText;
        public string GetLinkID() { return id ?? ""; }
        public string GetLinkText() { return linkText ?? ""; }
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int materialReferenceIndex;
        public int vertexIndex;
        public bool isVisible;
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    /// <summary>The text as TMP parses it: its visible characters (four vertices each, one mesh) and its links.</summary>
    public class TMP_TextInfo
    {
        static readonly Regex Tag = new Regex("<(/?)([a-zA-Z]+)(?:=\"?([^\">]*)\"?)?[^>]*>");

        public TMP_Text textComponent;
        public int characterCount;
        public int linkCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];

        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }

        internal void Parse(string text, bool richText)
        {
            text = text ?? "";
            List<char> chars = new List<char>();
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            int openLink = -1;
            int i = 0;
            while (i < text.Length)
            {
                Match m = richText && text[i] == '<' ? Tag.Match(text, i) : null;
                if (m != null && m.Success && m.Index == i)
                {
                    if (m.Groups[2].Value.ToLowerInvariant() == "link")
                    {
                        if (m.Groups[1].Value.Length == 0)
                        {
                            Group g = m.Groups[3];
                            links.Add(new TMP_LinkInfo
                            {
                                textComponent = textComponent, id = g.Value, hashCode = g.Value.GetHashCode(),
                                linkIdFirstCharacterIndex = g.Index, linkIdLength = g.Length, linkTextfirstCharacterIndex = chars.Count
                            });
                            openLink = links.Count - 1;
                        }
                        else if (openLink >= 0)
                        {
                            TMP_LinkInfo l = links[openLink];
                            l.linkTextLength = chars.Count - l.linkTextfirstCharacterIndex;
                            l.linkText = new string(chars.GetRange(l.linkTextfirstCharacterIndex, l.linkTextLength).ToArray());
                            links[openLink] = l;
                            openLink = -1;
                        }
                    }
                    i += m.Length;
                    continue;
                }
                chars.Add(text[i]);
                i++;
            }
            characterCount = chars.Count;
            characterInfo = new TMP_CharacterInfo[chars.Count];
            for (int c = 0; c < chars.Count; c++)
                characterInfo[c] = new TMP_CharacterInfo { character = chars[c], index = c, vertexIndex = c * 4, isVisible = !char.IsWhiteSpace(chars[c]) };
            lineCount = chars.Count == 0 ? 0 : chars.Count(ch => ch == '\n') + 1;
            linkInfo = links.ToArray();
            linkCount = links.Count;
            Color32[] colors = new Color32[chars.Count * 4];
            for (int v = 0; v < colors.Length; v++) colors[v] = textComponent != null ? (Color32)textComponent.color : new Color32(255, 255, 255, 255);
            meshInfo = new[] { new TMP_MeshInfo { colors32 = colors } };
        }
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterConcreteType() { Resources.ConcreteTypes[typeof(TMP_Text)] = typeof(TextMeshProUGUI); }

        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected FontStyles m_fontStyle;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected TextOverflowModes m_overflowMode;
        TMP_TextInfo parsed;
        string parsedFrom;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public float fontSizeMin { get { return m_fontSizeMin; } set { m_fontSizeMin = value; } }
        public float fontSizeMax { get { return m_fontSizeMax; } set { m_fontSizeMax = value; } }
        public bool enableAutoSizing { get { return m_enableAutoSizing; } set { m_enableAutoSizing = value; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; } }
        public bool richText { get { return m_isRichText; } set { m_isRichText = value; } }
        public bool enableWordWrapping { get { return m_enableWordWrapping; } set { m_enableWordWrapping = value; } }
        public TextOverflowModes overflowMode { get { return m_overflowMode; } set { m_overflowMode = value; } }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (parsed == null || parsedFrom != m_text) ForceMeshUpdate();
                return parsed;
            }
        }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            parsed = parsed ?? new TMP_TextInfo(this);
            parsed.Parse(m_text, m_isRichText);
            parsedFrom = m_text;
        }

        public void SetText(string sourceText) { text = sourceText; }
        public string GetParsedText() { return TextMetrics.Plain(m_text, m_isRichText); }
        public virtual void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        public virtual float preferredWidth { get { return TextMetrics.Width(m_text, m_fontSize, m_isRichText); } }
        public virtual float preferredHeight
        {
            get { return TextMetrics.Height(m_text, m_fontSize, 1f, m_isRichText, m_enableWordWrapping ? rectTransform.rect.width : 0f); }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>The index of the link under a screen point, the text laid on one line across its rectangle; -1 if none.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            int c = FindIntersectingCharacter(text, position, camera, true);
            if (c < 0) return -1;
            TMP_LinkInfo[] links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
                if (c >= links[i].linkTextfirstCharacterIndex && c < links[i].linkTextfirstCharacterIndex + links[i].linkTextLength) return i;
            return -1;
        }

        public static int FindIntersectingCharacter(TMP_Text text, Vector3 position, Camera camera, bool visibleOnly)
        {
            RectTransform rect = text.rectTransform;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, position, camera, out Vector2 local);
            Rect r = rect.rect;
            int count = text.textInfo.characterCount;
            if (count == 0 || !r.Contains(local)) return -1;
            int index = Mathf.Clamp((int)((local.x - r.xMin) / r.width * count), 0, count - 1);
            return visibleOnly && !text.textInfo.characterInfo[index].isVisible ? -1 : index;
        }
    }
}
