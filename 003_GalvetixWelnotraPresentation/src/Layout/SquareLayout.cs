/*
 * Stacks children top to bottom as equal squares, with no spacing or padding. The side of each
 * square is the smaller of the rect's width and its height divided by the child count. The column
 * of childAlignment places the squares horizontally, and the layout reports the rect's width and
 * the stack height as its size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Layout {
    public class SquareLayout : LayoutGroup {
        public override void CalculateLayoutInputHorizontal() {
            base.CalculateLayoutInputHorizontal();
            Layout();
        }

        public override void CalculateLayoutInputVertical() {
            Layout();
        }

        public override void SetLayoutHorizontal() {
            Layout();
        }

        public override void SetLayoutVertical() {
            Layout();
        }

        private void Layout() {
            var rect = rectTransform.rect;

            var count = rectChildren.Count;

            if (count == 0) {
                return;
            }

            // bounds is the height share for each child.
            var width = rect.size.x;
            var bounds = rect.size.y / count;

            // Example: a 200 by 600 rect with four children gives a side of 150. MiddleCenter
            // offsets x by 100 - 75 = 25, and the squares start at y 0, 150, 300 and 450. A rect
            // 100 wide gives a side of 100 and a stack 400 high, shorter than the rect.
            var minSize = Math.Min(width, bounds);

            var xOffsetHalf = rect.width * .5f - minSize * .5f;
            var xOffsetFull = rect.width - minSize;

            var xOffset = childAlignment switch {
                TextAnchor.UpperLeft => 0,
                TextAnchor.UpperCenter => xOffsetHalf,
                TextAnchor.UpperRight => xOffsetFull,
                TextAnchor.MiddleLeft => 0,
                TextAnchor.MiddleCenter => xOffsetHalf,
                TextAnchor.MiddleRight => xOffsetFull,
                TextAnchor.LowerLeft => 0,
                TextAnchor.LowerCenter => xOffsetHalf,
                TextAnchor.LowerRight => xOffsetFull,
                _ => throw new ArgumentOutOfRangeException()
            };

            for (var i = 0; i < rectChildren.Count; i++) {
                var child = rectChildren[i];

                SetChildAlongAxis(child, 0, xOffset, minSize);
                SetChildAlongAxis(child, 1, i * minSize, minSize);
            }

            var fullHeight = minSize * rectChildren.Count;

            SetLayoutInputForAxis(rect.width, rect.width, rect.width, 0);
            SetLayoutInputForAxis(fullHeight, fullHeight, fullHeight, 1);
        }
    }
}
