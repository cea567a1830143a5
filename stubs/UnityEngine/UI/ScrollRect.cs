// Stand-in for Unity's UnityEngine.UI.ScrollRect: scroll position as plain normalized state (raising onValueChanged), wheel scrolling.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped,
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set => m_VerticalScrollbar = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        /// <summary>
        /// Only stored here: no inertia ever moves the content by it.
        /// </summary>
        public Vector2 velocity { get; set; }

        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set
            {
                if (m_NormalizedPosition == value) return;
                m_NormalizedPosition = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value);
        }

        // A wheel step moves the content by scrollSensitivity pixels of what does not fit in the viewport.
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || !m_Vertical || m_Content == null) return;
            RectTransform view = m_Viewport != null ? m_Viewport : transform as RectTransform;
            float hidden = m_Content.rect.height - (view != null ? view.rect.height : 0f);
            if (hidden <= 0f) return;
            float next = verticalNormalizedPosition + data.scrollDelta.y * m_ScrollSensitivity / hidden;
            // Elastic clamps at once here, while Unity lets the content overshoot and spring back.
            verticalNormalizedPosition = m_MovementType == MovementType.Unrestricted ? next : Mathf.Clamp01(next);
        }
    }
}
