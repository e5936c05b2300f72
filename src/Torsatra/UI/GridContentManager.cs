/*
 * Fits the column or row count of a GridLayoutGroup to the viewport size. Start copies the cell
 * size, the spacing and the summed padding from the layout. Each dimension change of this
 * RectTransform schedules a recalculation a tenth of a second later. With flexibleSpacing the
 * count uses minSpacing and the leftover space is then spread between cells; without it the count
 * uses the spacing read at start, and the layout's spacing is not changed. Constraint modes other
 * than fixed columns or fixed rows are left alone.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Torsatra.UI
{
    public class GridContentManager : MonoBehaviour
    {
        [SerializeField] private bool flexibleSpacing;
        [SerializeField] private GridLayoutGroup gridLayout;
        [SerializeField] private float minSpacing = 5;

        /// <summary>
        /// These are placeholder defaults; Start overwrites them and the offsets with the layout's
        /// own values.
        /// </summary>
        private float gridElementHeight = 225;
        private float gridElementWidth = 275;

        private float horizontalPadding;
        private float offsetHeight = 35;

        private float offsetWidth = 35;
        [FormerlySerializedAs("contentTransform")] [SerializeField] private RectTransform viewportTransform;
        private float verticalPadding;

        /// <summary>
        /// Values are read only once, so later changes to the layout's cell size or padding are not
        /// picked up.
        /// </summary>
        public void Start()
        {
            var defaultSize = gridLayout.cellSize;
            gridElementWidth = defaultSize.x;
            gridElementHeight = defaultSize.y;

            var spacing = gridLayout.spacing;
            offsetWidth = spacing.x;
            offsetHeight = spacing.y;

            var padding = gridLayout.padding;
            horizontalPadding = padding.left + padding.right;
            verticalPadding = padding.top + padding.bottom;
        }

        public void OnRectTransformDimensionsChange()
        {
            // Each dimension change queues its own delayed call, and every call recomputes from
            // the viewport size at that moment.
            Invoke(nameof(UpdateGridContentSize), 0.1f);
        }

        private void UpdateGridContentSize()
        {
            if (gridLayout.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
            {
                // The first cell is counted without a gap; the division adds how many more
                // cell-plus-gap widths fit after it and the padding.
                var maxElementsColumn = 1;

                if (flexibleSpacing)
                {
                    var targetSpace = viewportTransform.rect;
                    // With width 1000, cell 275, padding 20 and minSpacing 5: 705 / 280 = 2.5,
                    // truncated to 2, so 3 columns.
                    maxElementsColumn += (int) ((targetSpace.width - gridElementWidth - horizontalPadding) / (gridElementWidth + minSpacing));

                    gridLayout.constraintCount = maxElementsColumn;

                    // Continuing the example, 1000 - 825 - 20 = 155 spare pixels over 2 gaps gives
                    // a spacing of 77.5. With a single column minSpacing is used instead, which
                    // avoids dividing by zero.
                    var freeSpace = targetSpace.width - gridElementWidth * maxElementsColumn - horizontalPadding;
                    var newSpacing = maxElementsColumn > 1 ? freeSpace / (maxElementsColumn - 1) : minSpacing;
                    
                    gridLayout.spacing = new Vector2(newSpacing, gridLayout.spacing.y);
                    return;
                }
                
                
                // Same count using the horizontal spacing read at start; gridLayout.spacing is
                // left as it is.
                maxElementsColumn += (int) ((viewportTransform.rect.width - gridElementWidth - horizontalPadding) / (gridElementWidth + offsetWidth));
                gridLayout.constraintCount = maxElementsColumn;

                return;
            }

            // Mirrors the column case using heights, vertical padding and spacing.y.
            if (gridLayout.constraint == GridLayoutGroup.Constraint.FixedRowCount)
            {
                var maxElementsRow = 1;
                if (flexibleSpacing)
                {
                    var targetSpace = viewportTransform.rect;
                    maxElementsRow += (int) ((targetSpace.height - gridElementHeight - verticalPadding) / (gridElementHeight + minSpacing));
                    gridLayout.constraintCount = maxElementsRow;
                    
                    var freeSpace = targetSpace.height - gridElementHeight * maxElementsRow - verticalPadding;
                    var newSpacing = maxElementsRow > 1 ? freeSpace / (maxElementsRow - 1) : minSpacing;
                    
                    gridLayout.spacing = new Vector2(gridLayout.spacing.x, newSpacing);
                    
                    return;
                }

                // Row count using the vertical spacing read at start, with the layout's spacing
                // left unchanged.
                maxElementsRow += (int) ((viewportTransform.rect.height - gridElementHeight - verticalPadding) / (gridElementHeight + offsetHeight));
                
                gridLayout.constraintCount = maxElementsRow;
            }
        }
    }
}
