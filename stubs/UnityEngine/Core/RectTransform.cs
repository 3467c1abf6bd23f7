// Stand-in for the Unity engine: RectTransform, a Transform with a rectangle laid out by anchors inside its parent's rectangle.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        internal override void CopyLocal(Transform from)
        {
            base.CopyLocal(from);
            if (!(from is RectTransform r)) return;
            anchorMin = r.anchorMin;
            anchorMax = r.anchorMax;
            pivot = r.pivot;
            sizeDelta = r.sizeDelta;
        }

        Rect parentRect => parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        // Where anchoredPosition (0,0) lies in the parent's local space.
        Vector2 anchorReference
        {
            get
            {
                Rect p = parentRect;
                return new Vector2(p.x + Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x) * p.width, p.y + Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y) * p.height);
            }
        }

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y) - anchorReference;
            set
            {
                Vector2 reference = anchorReference;
                localPosition = new Vector3(value.x + reference.x, value.y + reference.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Rect p = parentRect;
                float width = p.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, height = p.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * width, -pivot.y * height, width, height);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }
    }
}
