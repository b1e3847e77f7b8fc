// Stand-in for TextMesh Pro's text: TMP_Text, TextMeshProUGUI, the parsed text info with its links, TMP_TextUtilities and the vertex update flags.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum TMP_VertexDataUpdateFlags { All = 255 }

    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string id;
        public string GetLinkID() { return id ?? ""; }
    }

    public struct TMP_CharacterInfo
    {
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
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];

        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }

        /// <summary>
        /// Any tag made of letters is stripped from the characters, while TMP shows tags it does
        /// not know as plain text; only link tags are recorded, so "a&lt;b&gt;c&lt;/b&gt;" gives
        /// characterCount 2.
        /// </summary>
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
                                id = g.Value, linkTextfirstCharacterIndex = chars.Count
                            });
                            openLink = links.Count - 1;
                        }
                        else if (openLink >= 0)
                        {
                            TMP_LinkInfo l = links[openLink];
                            l.linkTextLength = chars.Count - l.linkTextfirstCharacterIndex;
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
                characterInfo[c] = new TMP_CharacterInfo { vertexIndex = c * 4, isVisible = !char.IsWhiteSpace(chars[c]) };
            linkInfo = links.ToArray();
            linkCount = links.Count;
            Color32[] colors = new Color32[chars.Count * 4];
            // Every vertex gets the component's color; colour tags, which TMP applies to vertex
            // colors, are ignored.
            for (int v = 0; v < colors.Length; v++) colors[v] = textComponent != null ? (Color32)textComponent.color : new Color32(255, 255, 255, 255);
            meshInfo = new[] { new TMP_MeshInfo { colors32 = colors } };
        }
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterConcreteType() { Resources.ConcreteTypes[typeof(TMP_Text)] = typeof(TextMeshProUGUI); }

        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        TMP_TextInfo parsed;
        string parsedFrom;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public float fontSizeMax { get { return m_fontSizeMax; } set { m_fontSizeMax = value; } }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (parsed == null || parsedFrom != m_text) ForceMeshUpdate();
                return parsed;
            }
        }

        /// <summary>
        /// Both arguments are ignored: the text is always reparsed, whether the object is active or
        /// not.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            parsed = parsed ?? new TMP_TextInfo(this);
            parsed.Parse(m_text, m_isRichText);
            parsedFrom = m_text;
        }

        /// <summary>
        /// Does nothing here, unlike TMP, which uploads the changed mesh data, so edits to colors32
        /// only change the arrays.
        /// </summary>
        public virtual void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        public virtual float preferredWidth { get { return TextMetrics.Width(m_text, m_fontSize, m_isRichText); } }
        public virtual float preferredHeight
        {
            get { return TextMetrics.Height(m_text, m_fontSize, 1f, m_isRichText, m_enableWordWrapping ? rectTransform.rect.width : 0f); }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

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
            // Unlike TMP, which tests each character's quad, the rectangle's width is shared
            // evenly by the characters as if on one line: width 100, 10 characters and a point 35
            // from the left edge give index 3.
            int index = Mathf.Clamp((int)((local.x - r.xMin) / r.width * count), 0, count - 1);
            return visibleOnly && !text.textInfo.characterInfo[index].isVisible ? -1 : index;
        }
    }
}
