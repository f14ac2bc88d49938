using System;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Layout {
    /// <summary>
    /// Places square children in a zigzag: even indices on the left, odd ones shifted right by half
    /// a size, each row moved down by half a size plus spacing, so neighbours overlap vertically.
    /// </summary>
    public class StaggeredLayout : LayoutGroup {
        public float spacing;

        private void Layout() {
            var rect = rectTransform.rect;

            var widthP = rect.width - padding.horizontal;
            var heightP = rect.height - padding.vertical;

            var count = rectChildren.Count;

            if (count == 0) {
                return;
            }
            
            // The size is limited by the height, which holds (count + 1) / 2 sizes (each child
            // starts half a size below the one before) plus the spacing between children, and by
            // two thirds of the width. With many children or large spacing this can fall to zero
            // or below.
            var minSize = Math.Min((heightP - spacing * (count - 1)) / ((count + 1) / 2f), widthP * .66f - spacing);
            var offset = minSize / 2f;

            for (var i = 0; i < rectChildren.Count; i++) {
                var child = rectChildren[i];

                var xOffset = padding.left + i % 2 * (offset + spacing);
                var yOffset = padding.top + i * (offset + spacing);

                SetChildAlongAxis(child, 0, xOffset, minSize);
                SetChildAlongAxis(child, 1, yOffset, minSize);
            }
        }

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
    }
}
