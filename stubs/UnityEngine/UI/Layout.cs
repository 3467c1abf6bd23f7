// Stand-in for the Unity engine: UnityEngine.UI layout (CanvasScaler, GridLayoutGroup, LayoutRebuilder) and RectOffset.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectOffset
    {
        public int left, right, top;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour { }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        internal abstract void SetLayout();

        // The layout is brought up to date every frame, after the game's Update, as Unity does before drawing.
        void LateUpdate() => SetLayout();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }

        /// <summary>Places the active children in cells, as many to a row as the width holds, row by row from the upper left.</summary>
        internal override void SetLayout()
        {
            var rect = (RectTransform)transform;
            int columns = Mathf.Max(1, Mathf.FloorToInt((rect.rect.width - padding.left - padding.right + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
            int i = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf || !(child is RectTransform cell)) continue;
                cell.anchorMin = cell.anchorMax = new Vector2(0f, 1f);
                cell.sizeDelta = cellSize;
                cell.anchoredPosition = new Vector2(padding.left + (i % columns) * (cellSize.x + spacing.x) + cellSize.x * cell.pivot.x,
                    -(padding.top + (i / columns) * (cellSize.y + spacing.y) + cellSize.y * (1f - cell.pivot.y)));
                i++;
            }
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out every layout group in the rectangle's hierarchy now.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            foreach (LayoutGroup group in layoutRoot.GetComponentsInChildren<LayoutGroup>()) group.SetLayout();
        }
    }
}
