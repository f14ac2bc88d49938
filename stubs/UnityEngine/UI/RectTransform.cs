// Stands in for UnityEngine.RectTransform and RectTransformUtility: a transform with a rectangle laid
// out against its parent's rectangle by anchors, pivot and sizeDelta. Screen space is the canvas's
// world space (the stand-in has no camera projection for UI: one world unit is one pixel).
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        private Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        // The point in the parent's local space that anchoredPosition is measured from.
        private Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                return new Vector2(
                    pr.x + pr.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
                    pr.y + pr.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
            }
        }

        /// <summary>The pivot's position relative to the anchors.</summary>
        public Vector2 anchoredPosition
        {
            get => (Vector2) localPosition - AnchorReference;
            set
            {
                var r = AnchorReference;
                localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z);
            }
        }

        /// <summary>The rectangle in local space, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                var size = new Vector2(pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x,
                    pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (var i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var i = (int) axis;
            var pr = ParentRect;
            var parentSize = i == 0 ? pr.width : pr.height;
            var anchorSpan = i == 0 ? anchorMax.x - anchorMin.x : anchorMax.y - anchorMin.y;
            var s = sizeDelta;
            if (i == 0) s.x = size - parentSize * anchorSpan;
            else s.y = size - parentSize * anchorSpan;
            sizeDelta = s;
        }

        /// <summary>Anchors the rectangle to one edge of the parent, inset from it, with the given size.</summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            var axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            var end = edge == Edge.Top || edge == Edge.Right;
            var anchor = end ? 1f : 0f;

            var min = anchorMin;
            var max = anchorMax;
            if (axis == 0)
            {
                min.x = anchor;
                max.x = anchor;
            }
            else
            {
                min.y = anchor;
                max.y = anchor;
            }

            anchorMin = min;
            anchorMax = max;

            var s = sizeDelta;
            if (axis == 0) s.x = size;
            else s.y = size;
            sizeDelta = s;

            var p = anchoredPosition;
            var pv = axis == 0 ? pivot.x : pivot.y;
            var value = end ? -inset - size * (1 - pv) : inset + size * pv;
            if (axis == 0) p.x = value;
            else p.y = value;
            anchoredPosition = p;
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector3 worldPoint)
        {
            // Always succeeds here: the point is the screen point itself, or the camera's
            // ScreenToWorldPoint of it at depth 0, with z moved to the rect's. Unity instead casts
            // the camera's ray onto the rect's plane and returns false when it misses, and the
            // local-point variant below does the same.
            worldPoint = cam == null ? (Vector3) screenPoint : cam.ScreenToWorldPoint(screenPoint);
            worldPoint.z = rect.position.z;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    /// <summary>Stands in for UnityEngine.RectOffset: padding on four sides.</summary>
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    /// <summary>Stands in for UnityEngine.TextAnchor.</summary>
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }
}
