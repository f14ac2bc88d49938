/*
 * Arranges a UI rect's children in a grid. It sets the row and column counts from the fit mode and
 * the child count, derives a cell size that fills the parent rect after spacing and padding,
 * places each child row by row, and reports the grid size. All of this runs in the horizontal
 * input pass, and the other three layout overrides are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Galvetix.Welnotra.Presentation.Layout
{
    public class FlexibleGridLayout : LayoutGroup
    {
        public enum FitType
        {
            Uniform,
            Width,
            Height,
            FixedRows,
            FixedColumns
        }

        /// <summary>
        /// Uniform, Width and Height overwrite rows and columns from the child count, while
        /// FixedRows and FixedColumns take the inspector count and derive the other.
        /// </summary>
        public FitType fitType;

        public int rows;
        public int columns;
        public Vector2 cellSize;
        public Vector2 spacing;

        /// <summary>
        /// The square-root modes force these true; in the Fixed modes they decide whether each axis
        /// of cellSize is recomputed or kept as set.
        /// </summary>
        public bool fitX;
        public bool fitY;

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();

            switch (fitType)
            {
                case FitType.Width:
                case FitType.Height:
                case FitType.Uniform:
                    fitX = true;
                    fitY = true;
                    // Starts from a square grid: 5 children give a root of 2.24, so 3 rows and 3
                    // columns; Width then trims rows to ceil(5/3) = 2, and Height trims columns to
                    // 2.
                    float sqrt = Mathf.Sqrt(transform.childCount);
                    rows = Mathf.CeilToInt(sqrt);
                    columns = Mathf.CeilToInt(sqrt);
                    break;
            }

            switch (fitType)
            {
                case FitType.Width:
                case FitType.FixedColumns:
                    rows = Mathf.CeilToInt(transform.childCount / (float) columns);
                    break;
                case FitType.Height:
                case FitType.FixedRows:
                    columns = Mathf.CeilToInt(transform.childCount / (float) rows);
                    break;
            }

            var parentWidth = rectTransform.rect.width;
            var parentHeight = rectTransform.rect.height;
            var cellWidth = parentWidth / columns;
            var cellHeight = parentHeight / rows;
            // Each axis loses twice its spacing plus its padding, spread over the cells: width
            // 300, 3 columns, spacing 10 and padding 15/15 give 100 - 6.67 - 10 = 83.33.
            var scaledSpacingX = 2f * spacing.x / columns;
            var scaledSpacingY = 2f * spacing.y / rows;
            var paddingLeft = padding.left / (float) columns;
            var paddingRight = padding.right / (float) columns;
            var paddingTop = padding.top / (float) rows;
            var paddingBottom = padding.bottom / (float) rows;

            var cellWidthFinal = cellWidth - scaledSpacingX - (paddingLeft + paddingRight);
            var cellHeightFinal = cellHeight - scaledSpacingY - (paddingTop + paddingBottom);

            if (fitX)
            {
                cellSize.x = cellWidthFinal;
            }

            if (fitY)
            {
                cellSize.y = cellHeightFinal;
            }

            var width = cellSize.x * columns;
            var height = 0f;

            for (int i = 0; i < rectChildren.Count; i++)
            {
                // Children fill rows left to right, so with 3 columns child 4 lands in row 1,
                // column 1.
                var row = i / columns;
                var column = i % columns;
                var item = rectChildren[i];

                var x = cellSize.x * column + spacing.x * column + padding.left;
                var y = cellSize.y * row + spacing.y * row + padding.top;

                height = Mathf.Max(height, y);
                SetChildAlongAxis(item, 0, x, cellSize.x);
                SetChildAlongAxis(item, 1, y, cellSize.y);
            }

            // At this point height is the top of the last row; one cell, the scaled spacing and
            // the bottom padding close it off.
            height += cellSize.y + scaledSpacingY + padding.bottom;

            // Each axis reports the same value as its minimum, preferred and flexible size.
            SetLayoutInputForAxis(width, width, width, 0);
            SetLayoutInputForAxis(height, height, height, 1);
        }

        public override void CalculateLayoutInputVertical()
        {
        }

        public override void SetLayoutHorizontal()
        {
        }

        public override void SetLayoutVertical()
        {
        }
    }
}
