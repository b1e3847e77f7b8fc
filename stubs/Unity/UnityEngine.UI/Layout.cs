// Stand-in for UnityEngine.UI's layout: layout groups, ContentSizeFitter, LayoutElement, LayoutRebuilder, LayoutUtility, AspectRatioFitter, CanvasScaler, GraphicRaycaster.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1f;
        [SerializeField] float m_MinHeight = -1f;
        [SerializeField] float m_PreferredWidth = -1f;
        [SerializeField] float m_PreferredHeight = -1f;
        [SerializeField] float m_FlexibleWidth = -1f;
        [SerializeField] float m_FlexibleHeight = -1f;

        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
    }

    public static class LayoutUtility
    {
        /// <summary>A LayoutElement's own preferred size wins; else the largest of the other layout elements (texts, groups); -1 when none gives one.</summary>
        internal static float Preferred(RectTransform rect, int axis)
        {
            float best = -1f;
            foreach (Component c in rect.GetComponents<Component>())
            {
                if (c is Behaviour b && !b.enabled) continue;
                if (c is LayoutElement le)
                {
                    float v = axis == 0 ? le.preferredWidth : le.preferredHeight;
                    if (v >= 0f) return v;
                }
                else if (c is ILayoutElement e) best = Math.Max(best, axis == 0 ? e.preferredWidth : e.preferredHeight);
            }
            return best;
        }
        public static float GetPreferredSize(RectTransform rect, int axis) { return Math.Max(0f, Preferred(rect, axis)); }
        public static float GetPreferredWidth(RectTransform rect) { return GetPreferredSize(rect, 0); }
        public static float GetPreferredHeight(RectTransform rect) { return GetPreferredSize(rect, 1); }
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        string arranged;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> list = new List<RectTransform>();
                foreach (Transform t in transform)
                {
                    if (!t.gameObject.activeInHierarchy || !(t is RectTransform rt)) continue;
                    if (t.GetComponents<Component>().Any(c => c is ILayoutIgnorer i && i.ignoreLayout && (!(c is Behaviour b) || b.enabled))) continue;
                    list.Add(rt);
                }
                return list;
            }
        }

        public abstract float preferredWidth { get; }
        public abstract float preferredHeight { get; }

        /// <summary>Places the children (and sizes those it controls), as Unity's layout pass does.</summary>
        protected abstract void Arrange();

        internal void Rebuild() { Arrange(); arranged = State(); }

        string State()
        {
            return string.Join(";", rectChildren.Select(r => r.GetInstanceID() + ":" + r.sizeDelta + r.anchoredPosition)) + "|" + rectTransform.sizeDelta;
        }

        /// <summary>Lays out again when the children or sizes changed since the last pass (Unity's dirty marking).</summary>
        protected virtual void LateUpdate() { if (State() != arranged) Rebuild(); }
        protected override void OnEnable() { base.OnEnable(); arranged = null; }

        /// <summary>The child's preferred size, or its own size when nothing on it gives one.</summary>
        protected float ChildSize(RectTransform child, int axis)
        {
            float preferred = LayoutUtility.Preferred(child, axis);
            return preferred >= 0f ? preferred : child.sizeDelta[axis];
        }

        protected static void Place(RectTransform child, float x, float y, float width, float height)
        {
            child.anchorMin = new Vector2(0f, 1f);
            child.anchorMax = new Vector2(0f, 1f);
            child.sizeDelta = new Vector2(width, height);
            child.anchoredPosition = new Vector2(x + width * child.pivot.x, -(y + height * (1f - child.pivot.y)));
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }

        float Size(RectTransform child, int axis)
        {
            return (axis == 0 ? m_ChildControlWidth : m_ChildControlHeight) ? ChildSize(child, axis) : child.sizeDelta[axis];
        }

        protected float Preferred(int axis, bool isVertical)
        {
            List<RectTransform> children = rectChildren;
            float pad = axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
            if ((axis == 1) == isVertical)
                return pad + children.Sum(c => Size(c, axis)) + m_Spacing * Math.Max(0, children.Count - 1);
            return pad + (children.Count == 0 ? 0f : children.Max(c => Size(c, axis)));
        }

        protected void Arrange(bool isVertical)
        {
            List<RectTransform> children = rectChildren;
            int main = isVertical ? 1 : 0, cross = 1 - main;
            bool controlCross = cross == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expandCross = cross == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            float inner = rectTransform.sizeDelta[cross] - (cross == 0 ? m_Padding.horizontal : m_Padding.vertical);
            float pos = isVertical ? m_Padding.top : m_Padding.left;
            foreach (RectTransform child in children)
            {
                float along = Size(child, main);
                float across = controlCross ? (expandCross ? inner : Math.Min(ChildSize(child, cross), inner)) : child.sizeDelta[cross];
                if (isVertical) Place(child, m_Padding.left, pos, across, along);
                else Place(child, pos, m_Padding.top, along, across);
                pos += along + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override float preferredWidth { get { return Preferred(0, false); } }
        public override float preferredHeight { get { return Preferred(1, false); } }
        protected override void Arrange() { Arrange(false); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override float preferredWidth { get { return Preferred(0, true); } }
        public override float preferredHeight { get { return Preferred(1, true); } }
        protected override void Arrange() { Arrange(true); }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing;
        [SerializeField] protected Constraint m_Constraint;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Math.Max(1, value); } }

        int Columns(int count)
        {
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return Math.Max(1, (count + m_ConstraintCount - 1) / m_ConstraintCount);
            float width = rectTransform.sizeDelta.x - m_Padding.horizontal + m_Spacing.x + 0.001f;
            return Math.Max(1, (int)(width / (m_CellSize.x + m_Spacing.x)));
        }

        public override float preferredWidth
        {
            get
            {
                int count = rectChildren.Count, cols = Math.Min(Columns(count), Math.Max(1, count));
                return m_Padding.horizontal + cols * m_CellSize.x + (cols - 1) * m_Spacing.x;
            }
        }

        public override float preferredHeight
        {
            get
            {
                int count = rectChildren.Count, rows = (count + Columns(count) - 1) / Columns(count);
                return m_Padding.vertical + rows * m_CellSize.y + Math.Max(0, rows - 1) * m_Spacing.y;
            }
        }

        protected override void Arrange()
        {
            List<RectTransform> children = rectChildren;
            int cols = Columns(children.Count);
            for (int i = 0; i < children.Count; i++)
            {
                int col = i % cols, row = i / cols;
                Place(children[i], m_Padding.left + col * (m_CellSize.x + m_Spacing.x), m_Padding.top + row * (m_CellSize.y + m_Spacing.y), m_CellSize.x, m_CellSize.y);
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] protected FitMode m_HorizontalFit;
        [SerializeField] protected FitMode m_VerticalFit;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        /// <summary>Sizes the object to its preferred size on the fitted axes.</summary>
        internal void Fit()
        {
            RectTransform rect = (RectTransform)transform;
            Vector2 size = rect.sizeDelta;
            if (m_HorizontalFit == FitMode.PreferredSize) size.x = LayoutUtility.GetPreferredWidth(rect);
            if (m_VerticalFit == FitMode.PreferredSize) size.y = LayoutUtility.GetPreferredHeight(rect);
            if (size != rect.sizeDelta) rect.sizeDelta = size;
        }

        protected virtual void LateUpdate() { Fit(); }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField] AspectMode m_AspectMode;
        [SerializeField] float m_AspectRatio = 1f;

        public AspectMode aspectMode { get { return m_AspectMode; } set { m_AspectMode = value; Fit(); } }
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; Fit(); } }

        void Fit()
        {
            RectTransform rect = (RectTransform)transform;
            Vector2 size = rect.sizeDelta;
            if (m_AspectMode == AspectMode.WidthControlsHeight) size.y = size.x / m_AspectRatio;
            else if (m_AspectMode == AspectMode.HeightControlsWidth) size.x = size.y * m_AspectRatio;
            else if ((m_AspectMode == AspectMode.FitInParent || m_AspectMode == AspectMode.EnvelopeParent) && rect.parent is RectTransform parent)
            {
                Vector2 p = parent.sizeDelta;
                bool byWidth = (p.y * m_AspectRatio < p.x) == (m_AspectMode == AspectMode.EnvelopeParent);
                size = byWidth ? new Vector2(p.x, p.x / m_AspectRatio) : new Vector2(p.y * m_AspectRatio, p.y);
            }
            if (size != rect.sizeDelta) rect.sizeDelta = size;
        }

        protected virtual void LateUpdate() { Fit(); }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out the object and everything under it now: fitters and groups, deepest first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (Component c in layoutRoot.GetComponentsInChildren<Component>().Reverse())
            {
                if (c is ContentSizeFitter f && f.enabled) f.Fit();
                else if (c is LayoutGroup g && g.enabled) g.Rebuild();
            }
        }

        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        [SerializeField] ScaleMode m_UiScaleMode;
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] ScreenMatchMode m_ScreenMatchMode;
        [SerializeField] float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
    }

    public class GraphicRaycaster : UIBehaviour { }
}
