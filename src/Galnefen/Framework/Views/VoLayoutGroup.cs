using UnityEngine;

namespace Galnefen
{
    /// <summary>
    /// Stacks the active child RectTransforms one after the other, top to bottom (vertical) or
    /// left to right, spacing apart. The layout is rebuilt when the group is enabled and on each
    /// LateUpdate while it is enabled, so turning it off and on again forces a rebuild.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class VoLayoutGroup : MonoBehaviour
    {
        public bool vertical = true;
        public float spacing = 0f;

        void OnEnable()
        {
            Rebuild();
        }

        void LateUpdate()
        {
            Rebuild();
        }

        public void Rebuild()
        {
            float offset = 0f;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf || !(child is RectTransform rect))
                {
                    continue;
                }
                Vector2 size = rect.rect.size;
                rect.anchoredPosition = vertical ? new Vector2(rect.anchoredPosition.x, -offset) : new Vector2(offset, rect.anchoredPosition.y);
                offset += (vertical ? size.y : size.x) + spacing;
            }
        }
    }
}
