/*
 * Each frame, in the editor too, sets the grid cell width so that columns at least minWidth wide
 * fill the padded width, less spacing. With setAspectRatio on, it also sets the cell height. A
 * minWidth or width of zero skips the update, and a negative width logs a warning and skips it.
 */
namespace BeastBreaker.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using Galnefen.Attributes;

    [ExecuteAlways]
    public class GridLayoutExpander : MonoBehaviour
    {
        public GridLayoutGroup gridLayout { get; private set; }
        public RectTransform rectTransform { get; private set; }

        public float minWidth = 100f;

        [ShowIfBool(nameof(setAspectRatio))]
        public float aspectRatio = 1f;

        public bool setAspectRatio;

        private void Awake()
        {
            gridLayout = GetComponent<GridLayoutGroup>();
            rectTransform = GetComponent<RectTransform>();
        }

        private void Update()
        {
            UpdateExpander();
        }

        private void UpdateExpander()
        {
            if (minWidth == 0) return;
            if (rectTransform.rect.width == 0) return;

            // Example: width 420 with padding 10 and 10 gives 400; minWidth 90 gives floor(4.44) =
            // 4 columns of 100; spacing 8 removes 8/4*3 = 6, giving 94, and the step below gives
            // 93.
            var actualWidth = rectTransform.rect.width - (gridLayout.padding.left + gridLayout.padding.right);

            if (float.IsNaN(actualWidth) || float.IsInfinity(actualWidth))
            {
                Debug.LogError($"{nameof(GridLayoutExpander)}: Detected {nameof(float.NaN)} or Infinity in {name}! This is going to cascade and break things.", this);
            }

            if (rectTransform.rect.width < 0)
            {
                Debug.LogWarning($"{nameof(GridLayoutExpander)}: {name} has a width less than zero. Grid expanding has failed.", this);

                return;
            }

            // If the padded width is below minWidth, one column is still kept, so the cell
            // width falls back to minWidth.
            var columns = Mathf.Max(1, (int)Mathf.Floor(actualWidth / minWidth));
            var width = Mathf.Max(actualWidth / columns, minWidth);

            var actualColumns = Mathf.Max(1, (int)Mathf.Floor(actualWidth / width));

            // Spreads the spacing between columns evenly over the cells.
            width -= gridLayout.spacing.x / actualColumns * (actualColumns - 1);

            // Leaves the row one unit short per column: in the example, 4 cells of 93 plus 3 gaps
            // of 8 give 396 of the 400.
            width -= 1;

            gridLayout.cellSize = new Vector2(width, gridLayout.cellSize.y);

            if (setAspectRatio)
            {
                // Height is width divided by aspectRatio, so a ratio of 2 gives cells half as tall
                // as wide.
                gridLayout.cellSize = new Vector2(gridLayout.cellSize.x, gridLayout.cellSize.x / aspectRatio);
            }
        }
    }
}
