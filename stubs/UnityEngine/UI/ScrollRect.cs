// Stand-in for UnityEngine.UI.ScrollRect (engine not available): holds its scroll position as a
// normalized position (0..1 per axis, 1 = top), moves the content when it is larger than the
// view, follows drags and fires onValueChanged when the position changes.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        [System.Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        private Vector2 m_DragStartPosition;
        private bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        /// <summary>
        /// Velocity is only stored and cleared here and never moves the content, while Unity's
        /// ScrollRect keeps the content moving after a drag when inertia is on.
        /// </summary>
        public Vector2 velocity { get; set; }

        public Vector2 normalizedPosition
        {
            // This returns the last value set, not one read back from where the content is now, as
            // Unity's ScrollRect does.
            get { return m_NormalizedPosition; }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { SetNormalizedPosition(value, 1); } }

        // How much of the content the view does not show, per axis.
        private Vector2 HiddenSize()
        {
            var view = m_Viewport != null ? m_Viewport : transform as RectTransform;
            if (m_Content == null || view == null) return Vector2.zero;
            return new Vector2(Mathf.Max(0f, m_Content.rect.width - view.rect.width), Mathf.Max(0f, m_Content.rect.height - view.rect.height));
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_NormalizedPosition[axis] == value) return;
            m_NormalizedPosition[axis] = value;
            float hidden = HiddenSize()[axis];
            if (hidden > 0f)
            {
                var pos = m_Content.anchoredPosition;
                // Content anchored at the top left: x moves left as it scrolls right, y moves up
                // as it scrolls down (vertical 1 is the top).
                pos[axis] = axis == 0 ? -value * hidden : (1f - value) * hidden;
                m_Content.anchoredPosition = pos;
            }
            m_OnValueChanged.Invoke(m_NormalizedPosition);
        }

        public virtual void StopMovement() { velocity = Vector2.zero; }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_DragStartPosition = eventData.position;
            m_Dragging = true;
        }

        // Moves the position by the pointer's travel over the hidden size.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            var hidden = HiddenSize();
            var move = eventData.position - m_DragStartPosition;
            m_DragStartPosition = eventData.position;
            if (m_Horizontal && hidden.x > 0f) SetNormalizedPosition(Mathf.Clamp01(m_NormalizedPosition.x - move.x / hidden.x), 0);
            if (m_Vertical && hidden.y > 0f) SetNormalizedPosition(Mathf.Clamp01(m_NormalizedPosition.y - move.y / hidden.y), 1);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        /// <summary>
        /// Wheel scrolling does nothing here, while Unity's ScrollRect moves the content by the
        /// scroll delta times scrollSensitivity.
        /// </summary>
        public virtual void OnScroll(PointerEventData data) { }

        protected override void OnDisable() { m_Dragging = false; velocity = Vector2.zero; base.OnDisable(); }
    }
}
