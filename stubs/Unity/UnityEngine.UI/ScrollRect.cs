// Stand-in for UnityEngine.UI.ScrollRect: content moved inside a viewport, normalized positions from their rectangles, onValueChanged when it moves.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        /// <summary>
        /// movementType is stored but never applied, unlike Unity, where Clamped and Elastic keep
        /// the content within the view and the content keeps gliding with inertia after a drag.
        /// </summary>
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 prevPosition;
        Vector2 prevSize;
        Vector2 m_Velocity;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        public void StopMovement() { m_Velocity = Vector2.zero; }

        // The content's rectangle in the view's space (the content placed under the view, as in the usual prefab).
        Rect ContentBounds()
        {
            Rect r = m_Content.rect;
            Vector2 offset = m_Content.position - viewRect.position;
            return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height);
        }

        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            Rect view = viewRect.rect, bounds = ContentBounds();
            float viewMin = view.min[axis], contentMin = bounds.min[axis], contentSize = bounds.size[axis], viewSize = view.size[axis];
            if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Rect view = viewRect.rect, bounds = ContentBounds();
            float hidden = bounds.size[axis] - view.size[axis];
            float contentMin = view.min[axis] - value * hidden;
            Vector2 anchored = m_Content.anchoredPosition;
            float target = anchored[axis] + contentMin - bounds.min[axis];
            if (Mathf.Abs(anchored[axis] - target) > 0.01f)
            {
                anchored[axis] = target;
                m_Content.anchoredPosition = anchored;
                m_Velocity[axis] = 0f;
            }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalizedPosition(value, 1); } }

        /// <summary>As Unity's LateUpdate: when the content moved or changed size, the scrollbars follow and onValueChanged gets the new position.</summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            Vector2 position = m_Content.anchoredPosition, size = m_Content.sizeDelta;
            if (position == prevPosition && size == prevSize) return;
            prevPosition = position;
            prevSize = size;
            Vector2 normalized = normalizedPosition;
            // Only the scrollbar values follow here and their sizes are never set, unlike Unity,
            // which also sizes each handle to the visible share of the content.
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(normalized.x);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(normalized.y);
            m_OnValueChanged.Invoke(normalized);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
            if (m_Content != null) { prevPosition = m_Content.anchoredPosition; prevSize = m_Content.sizeDelta; }
        }

        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        void SetHorizontalNormalizedPosition(float value) { SetNormalizedPosition(value, 0); }
        void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { m_Velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        /// <summary>A drag moves the content by the pointer's delta along the allowed axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            // Any pointer button drags here, and the raw screen delta is added, unlike Unity,
            // which drags only with the left button and converts the pointer position into the
            // view's local space.
            if (m_Content == null || eventData == null) return;
            Vector2 delta = eventData.delta;
            if (!m_Horizontal) delta.x = 0f;
            if (!m_Vertical) delta.y = 0f;
            m_Content.anchoredPosition += delta;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (m_Content == null || data == null) return;
            Vector2 delta = data.scrollDelta;
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0; }
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0; }
            m_Content.anchoredPosition += delta * m_ScrollSensitivity;
        }
    }
}
