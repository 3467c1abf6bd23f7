using UnityEngine;

namespace Galnefen
{
    /// <summary>
    /// Stacks the active child RectTransforms one after the other, top to bottom. The layout is
    /// rebuilt when the group is enabled and on each LateUpdate while it is enabled, so turning it
    /// off and on again forces a rebuild.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class VoLayoutGroup : MonoBehaviour
    {
        void OnEnable()
        {
            Rebuild();
        }

        void LateUpdate()
        {
            Rebuild();
        }

        void Rebuild()
        {
            float offset = 0f;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf || !(child is RectTransform rect))
                {
                    continue;
                }
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -offset);
                offset += rect.rect.size.y;
            }
        }
    }
}
