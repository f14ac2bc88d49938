/*
 * A ScrollRect that also scrolls with the mouse wheel while the pointer is over it. It holds back
 * dragging until the pointer has moved a set distance vertically from where the drag began. It
 * raises DragEndedEvent after every drag ends, including drags that never passed the threshold.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Layout {
    public class MyScrollRect : ScrollRect, IPointerEnterHandler, IPointerExitHandler {
        public float scrollSpeed = 200f;

        public event Action DragEndedEvent;
        
        private const float MinDragDistance = 60f;

        private bool _dragEnabled;
        private bool _hovered;
        private Vector2 _pointerStartLocalCursor;

        private void Update() {
            if (_hovered && Input.mouseScrollDelta != Vector2.zero) {
                // On each frame with a non-zero wheel delta, that delta is scaled by scrollSpeed
                // and subtracted from the scroll velocity.
                velocity -= Input.mouseScrollDelta * scrollSpeed;
            }
        }

        public void OnPointerEnter(PointerEventData eventData) {
            _hovered = true;
        }

        public void OnPointerExit(PointerEventData eventData) {
            _hovered = false;
        }

        public override void OnBeginDrag(PointerEventData eventData) {
            base.OnBeginDrag(eventData);

            _dragEnabled = false;
            _pointerStartLocalCursor = Vector2.zero;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                viewRect,
                eventData.position,
                eventData.pressEventCamera,
                out _pointerStartLocalCursor
            );
        }

        public override void OnDrag(PointerEventData eventData) {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                viewRect,
                eventData.position,
                eventData.pressEventCamera,
                out var localCursor
            );

            var vector = localCursor - _pointerStartLocalCursor;

            // Below 60 local units of vertical travel the drag is not applied. Calling
            // base.OnBeginDrag again re-anchors the base drag start to the current pointer, so the
            // content does not jump by the held-back distance once dragging starts. Horizontal
            // travel alone never enables the drag.
            if (!_dragEnabled && Mathf.Abs(vector.y) < MinDragDistance) {
                base.OnBeginDrag(eventData);
                return;
            }

            _dragEnabled = true;

            base.OnDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData) {
            _dragEnabled = false;

            base.OnEndDrag(eventData);

            DragEndedEvent?.Invoke();
        }
    }
}
