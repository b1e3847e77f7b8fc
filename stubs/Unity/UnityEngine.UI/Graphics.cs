// Stand-in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Text, Image, RawImage, masks and effects.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter }
    public enum HorizontalWrapMode { Wrap }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float preferredWidth { get; }
        float preferredHeight { get; }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterConcreteTypes()
        {
            Resources.ConcreteTypes[typeof(Graphic)] = typeof(Image);
            Resources.ConcreteTypes[typeof(MaskableGraphic)] = typeof(Image);
        }

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment;
        [SerializeField] bool m_RichText = true;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] protected string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }

        public virtual float preferredWidth { get { return TextMetrics.Width(m_Text, m_FontSize, m_RichText); } }
        public virtual float preferredHeight
        {
            // The size here is an estimate from TextMetrics' character count, unlike Unity, which
            // measures the text with the font's glyphs; with wrapping at width 100 and font size
            // 20, ten characters fit a line, so a 25-character line takes three lines and 72 units
            // of height.
            get { return TextMetrics.Height(m_Text, m_FontSize, m_LineSpacing, m_RichText, m_HorizontalOverflow == HorizontalWrapMode.Wrap ? rectTransform.rect.width : 0f); }
        }
    }

    /// <summary>Sizes of text without a font renderer: each character half the font size wide, each line 1.2 font sizes high.</summary>
    internal static class TextMetrics
    {
        static readonly System.Text.RegularExpressions.Regex Tags = new System.Text.RegularExpressions.Regex("<[^<>]+>");

        public static string Plain(string text, bool richText) { return richText ? Tags.Replace(text ?? "", "") : text ?? ""; }

        public static float Width(string text, float fontSize, bool richText)
        {
            string[] lines = Plain(text, richText).Split('\n');
            return lines.Max(l => l.Length) * fontSize * 0.5f;
        }

        public static float Height(string text, float fontSize, float lineSpacing, bool richText, float wrapWidth)
        {
            string plain = Plain(text, richText);
            if (plain.Length == 0) return 0f;
            int perLine = wrapWidth > 0f ? Math.Max(1, (int)(wrapWidth / (fontSize * 0.5f))) : 0;
            int lines = plain.Split('\n').Sum(l => perLine == 0 ? 1 : Math.Max(1, (l.Length + perLine - 1) / perLine));
            return lines * fontSize * 1.2f * lineSpacing;
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; } set { m_OverrideSprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public float preferredWidth { get { Sprite s = overrideSprite; return s == null ? 0f : s.rect.width; } }
        public float preferredHeight { get { Sprite s = overrideSprite; return s == null ? 0f : s.rect.height; } }

        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s != null) rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public override void SetNativeSize()
        {
            if (m_Texture != null) rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
        }
    }

    /// <summary>
    /// Nothing is clipped in this stub, unlike Unity, where a Mask hides the parts of its children
    /// outside its graphic.
    /// </summary>
    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
    }

    /// <summary>
    /// No mesh is changed in this stub, unlike Unity, where Shadow and Outline add offset copies of
    /// the graphic's vertices in the effect color.
    /// </summary>
    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
    }

    public class Outline : Shadow { }
}
