// Stands in for UnityEngine.UI.ScrollRect: moves its content inside the viewport by drags and by velocity
// that decelerates each frame, keeps the content within bounds (clamped) and reports the position as
// normalized values, as the engine's does. Content is expected to be a child of the viewport.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 _pointerStartLocalCursor;
        private Vector2 _contentStartPosition;
        private bool _dragging;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public bool horizontal
        {
            get => m_Horizontal;
            set => m_Horizontal = value;
        }

        public bool vertical
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }

        public bool inertia
        {
            get => m_Inertia;
            set => m_Inertia = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set => m_HorizontalScrollbar = value;
        }

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set => m_VerticalScrollbar = value;
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public Vector2 velocity { get; set; }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform) transform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        // The content's rectangle in the viewport's local space.
        private Rect ContentRect
        {
            get
            {
                var r = m_Content.rect;
                var p = (Vector2) m_Content.localPosition;
                var s = m_Content.localScale;
                return new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y);
            }
        }

        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0;
            var view = viewRect.rect;
            var content = ContentRect;
            var viewMin = axis == 0 ? view.xMin : view.yMin;
            var contentMin = axis == 0 ? content.xMin : content.yMin;
            var hidden = axis == 0 ? content.width - view.width : content.height - view.height;
            if (hidden <= 0) return viewMin > contentMin ? 1 : 0;
            return (viewMin - contentMin) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            var view = viewRect.rect;
            var content = ContentRect;
            var viewMin = axis == 0 ? view.xMin : view.yMin;
            var contentMin = axis == 0 ? content.xMin : content.yMin;
            var hidden = axis == 0 ? content.width - view.width : content.height - view.height;
            var offset = viewMin - value * hidden - contentMin;
            var p = m_Content.localPosition;
            if (axis == 0) p.x += offset;
            else p.y += offset;
            // Setting a normalized position never raises onValueChanged here and is not clamped
            // afterward, so a value outside 0 to 1 leaves the content out of bounds. Unity's
            // ScrollRect raises the event and, with clamped movement, pulls the content back on
            // its next LateUpdate.
            if (Math.Abs(offset) > 0.01f)
            {
                m_Content.localPosition = p;
                velocity = axis == 0 ? new Vector2(0, velocity.y) : new Vector2(velocity.x, 0);
                UpdateScrollbars();
            }
        }

        private void SetContentPosition(Vector2 position)
        {
            if (!m_Horizontal) position.x = m_Content.localPosition.x;
            if (!m_Vertical) position.y = m_Content.localPosition.y;
            var old = (Vector2) m_Content.localPosition;
            if (position == old) return;
            m_Content.localPosition = new Vector3(position.x, position.y, m_Content.localPosition.z);
            Clamp();
            UpdateScrollbars();
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        // Keeps the content covering the viewport where it is larger, as clamped movement does.
        private void Clamp()
        {
            var view = viewRect.rect;
            var content = ContentRect;
            var p = m_Content.localPosition;
            // Content no larger than the viewport on an axis is left free to move. Unity's
            // ScrollRect counts such content as filling the viewport, so clamped movement holds it
            // in place.
            if (content.width > view.width)
            {
                if (content.xMin > view.xMin) p.x -= content.xMin - view.xMin;
                else if (content.xMax < view.xMax) p.x += view.xMax - content.xMax;
            }

            if (content.height > view.height)
            {
                if (content.yMin > view.yMin) p.y -= content.yMin - view.yMin;
                else if (content.yMax < view.yMax) p.y += view.yMax - content.yMax;
            }

            m_Content.localPosition = p;
        }

        private void UpdateScrollbars()
        {
            // Only the values are set, without notifying. Unity's ScrollRect also sizes each
            // scrollbar to the visible share of the content.
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(horizontalNormalizedPosition);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
        }

        public virtual void StopMovement() => velocity = Vector2.zero;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position,
                eventData.pressEventCamera, out _pointerStartLocalCursor);
            _contentStartPosition = m_Content == null ? Vector2.zero : (Vector2) m_Content.localPosition;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
                return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position,
                    eventData.pressEventCamera, out var localCursor)) return;
            var before = (Vector2) m_Content.localPosition;
            SetContentPosition(_contentStartPosition + (localCursor - _pointerStartLocalCursor));
            // Velocity here comes from this drag step alone, over scaled time. Unity's ScrollRect
            // blends it toward each frame's movement over unscaled time in LateUpdate.
            if (Time.deltaTime > 0)
                velocity = ((Vector2) m_Content.localPosition - before) / Time.deltaTime;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            _dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null || _dragging) return;
            var dt = Time.unscaledDeltaTime;
            if (velocity == Vector2.zero || dt <= 0) return;
            if (!m_Inertia)
            {
                velocity = Vector2.zero;
                return;
            }

            // Moves by the velocity from before this frame's decay, whereas Unity's decays first
            // and moves by the result.
            var position = (Vector2) m_Content.localPosition + velocity * dt;
            velocity *= (float) Math.Pow(m_DecelerationRate, dt);
            if (Math.Abs(velocity.x) < 1) velocity = new Vector2(0, velocity.y);
            if (Math.Abs(velocity.y) < 1) velocity = new Vector2(velocity.x, 0);
            SetContentPosition(position);
        }
    }
}
