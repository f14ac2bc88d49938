/*
 * Lays children out in one row or column. A child with a preferred size along the main axis gets
 * exactly that size. Children without one share the remaining space by flexible weight, never
 * going below their minimum. On the cross axis each child is aligned by the row of childAlignment.
 * When a viewport is set and the content overflows it, the spacing is widened so that a whole
 * number of children fills the viewport. Every layout callback reruns the full pass.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Layout {
    public class FlexibleLayout : LayoutGroup {
        public enum Direction {
            Horizontal,
            Vertical
        }

        [SerializeField] public Direction direction;
        [SerializeField] public float spacing;
        [SerializeField] public RectTransform viewport;

        /// <summary>
        /// The number of children that fit in the viewport when the spacing was widened, and
        /// otherwise all children; ActualSpacing holds the spacing actually used.
        /// </summary>
        public int VisibleElementsInDistribution { get; private set; }
        public float ActualSpacing { get; private set; }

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

        private static int Axis(Direction direction) {
            return (int) direction;
        }

        private float BackPadding(Direction dir) {
            return dir == Direction.Horizontal ? padding.right : padding.bottom;
        }

        private static float Flexible(ILayoutElement element, Direction direction) {
            return direction == Direction.Horizontal ? element.flexibleWidth : element.flexibleHeight;
        }

        private float FrontPadding(Direction dir) {
            return dir == Direction.Horizontal ? padding.left : padding.top;
        }

        private void Layout() {
            var crossDirection = direction == Direction.Horizontal ? Direction.Vertical : Direction.Horizontal;
            
            var rect = rectTransform.rect;
            
            var availableSize = Size(rect, direction);
            var availableCrossSize = Size(rect, crossDirection);

            var axis = Axis(direction);
            var crossAxis = Axis(crossDirection);
            
            var front = FrontPadding(direction);
            var crossFront = FrontPadding(crossDirection);

            // Only the vertical part of the anchor counts (upper 0, middle 0.5, lower 1), and it
            // is applied to the cross axis whichever direction is set; any other value throws.
            var crossAlignment = childAlignment switch {
                TextAnchor.UpperLeft => 0f,
                TextAnchor.UpperCenter => 0f,
                TextAnchor.UpperRight => 0f,
                TextAnchor.MiddleLeft => .5f,
                TextAnchor.MiddleCenter => .5f,
                TextAnchor.MiddleRight => .5f,
                TextAnchor.LowerLeft => 1f,
                TextAnchor.LowerCenter => 1f,
                TextAnchor.LowerRight => 1f,
                _ => throw new ArgumentOutOfRangeException()
            };

            var childCount = rectChildren.Count;

            if (childCount == 0) {
                return;
            }

            // Children without a LayoutElement are null here and count as preferred 0, minimum 0
            // and flexible 1.
            var layoutElements = rectChildren
                .Select(child => child.GetComponent<LayoutElement>())
                .ToArray();

            VisibleElementsInDistribution = childCount;

            var prefs = layoutElements
                .Select(l => l == null ? 0 : Math.Max(0, Preferred(l, direction)))
                .ToArray();

            var sumPrefs = prefs.Sum() + spacing * (childCount - 1);
            var averagePref = prefs.Average() + spacing;

            ActualSpacing = spacing;

            var viewportSize = viewport == null ? 0 : Vec(viewport.rect.size, direction);

            // Example: a viewport of 300, four children preferring 100 each, and spacing 10.
            // sumPrefs 430 plus 110 exceeds 300. The loop fits two children (sum 220), and the
            // leftover 80 gives ActualSpacing 10 + 80 / 2 = 50. Child, gap, child, gap then fills
            // exactly 300, so the third child starts at the viewport edge.
            if (viewportSize > 0 && sumPrefs + averagePref > viewportSize) {
                var sum = 0f;
                int fittingCount;
                
                for (fittingCount = 0; fittingCount < prefs.Length; fittingCount++) {
                    var next = sum + prefs[fittingCount];
                    
                    if (next > viewportSize) {
                        break;
                    }

                    sum = next + spacing;
                }

                if (fittingCount > 0) {
                    var leftOver = viewportSize - sum;
                    ActualSpacing = spacing + leftOver / fittingCount;
                    VisibleElementsInDistribution = fittingCount;

                    sumPrefs = prefs.Sum() + ActualSpacing * (childCount - 1);
                }
            }

            var minSum = layoutElements.Sum(l => l == null ? 0 : Minimum(l, direction));

            // The content can grow past the rect but never below preferred sizes, minimums and
            // padding together.
            availableSize = Math.Max(availableSize, sumPrefs + minSum + Padding(direction));

            var rest = Math.Max(minSum, availableSize - sumPrefs);

            var flexibles = layoutElements
                .Select((l, i) => l == null ? 1 : Math.Max(prefs[i] > 0 ? 0 : 1, Flexible(l, direction)))
                .ToArray();

            var flexibleSum = flexibles.Sum();

            var pos = front;
            var maxCrossSize = 0f;
            
            for (var idx = 0; idx < childCount; idx++) {
                var child = rectChildren[idx];
                var layoutElement = layoutElements[idx];

                var pref = prefs[idx];
                var flexible = flexibles[idx];

                var preferred = layoutElement == null ? 0 : Preferred(layoutElement, crossDirection);
                maxCrossSize = Math.Max(maxCrossSize, preferred);
                var crossSize = preferred > 0 ? preferred : availableCrossSize;

                float size;

                if (pref > 0) {
                    size = pref;
                }
                else {
                    // This is the child's share of rest in proportion to its weight. When that
                    // share is below the child's minimum, the minimum is used instead and the
                    // share is taken out of rest.
                    var extra = flexibleSum == 0 ? 0 : rest * (flexible / flexibleSum);

                    var minSize = layoutElement == null ? 0 : Minimum(layoutElement, direction);

                    if (extra < minSize) {
                        rest -= extra;
                    }

                    size = Math.Max(minSize, extra);
                }

                SetChildAlongAxis(child, axis, pos, size);
                var crossPos = crossFront + (availableCrossSize - crossSize) * crossAlignment;
                SetChildAlongAxis(child, crossAxis, crossPos, crossSize);
                
                pos += size + ActualSpacing;
            }

            // Drops the spacing added after the last child and adds the back padding, leaving pos
            // as the total extent. That extent is reported as the min, preferred and flexible size
            // on the main axis.
            pos += BackPadding(direction) - ActualSpacing;
            
            var crossMinSize = Math.Max(maxCrossSize, availableCrossSize);
            
            SetLayoutInputForAxis(pos, pos, pos, axis); 
            SetLayoutInputForAxis(crossMinSize, crossMinSize, crossMinSize, crossAxis);
        }

        private static float Minimum(ILayoutElement element, Direction direction) {
            return Math.Max(0, direction == Direction.Horizontal ? element.minWidth : element.minHeight);
        }

        private float Padding(Direction dir) {
            return dir == Direction.Horizontal ? padding.horizontal : padding.vertical;
        }

        private static float Preferred(ILayoutElement element, Direction direction) {
            return direction == Direction.Horizontal ? element.preferredWidth : element.preferredHeight;
        }

        private float Size(Rect rect, Direction dir) {
            return dir == Direction.Horizontal ? rect.width - padding.horizontal : rect.height - padding.vertical;
        }
        
        private float Vec(Vector2 vec, Direction dir) {
            return dir == Direction.Horizontal ? vec.x : vec.y;
        }
    }
}
