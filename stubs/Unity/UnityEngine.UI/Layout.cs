// Stand-in for UnityEngine.UI's layout: layout groups, LayoutElement, LayoutUtility.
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
        [SerializeField] float m_PreferredWidth = -1f;
        [SerializeField] float m_PreferredHeight = -1f;

        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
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

        /// <summary>
        /// Along the main axis each child just gets its own size, and childAlignment is never read,
        /// unlike Unity, which shares spare space among the children when childForceExpand is set
        /// and offsets them by childAlignment.
        /// </summary>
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
                // Under the Flexible constraint the column count comes from the current width, and
                // it is capped by the child count under any constraint, unlike Unity, which
                // prefers the ceiling of the square root of the child count when flexible and the
                // full constraint count when columns are fixed; for example, with a fixed count of
                // 4 and two children, the width here covers 2 columns where Unity's covers 4.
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

        /// <summary>
        /// childAlignment is never read here, unlike Unity, which offsets the whole block of cells
        /// inside the padding by childAlignment.
        /// </summary>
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
}
