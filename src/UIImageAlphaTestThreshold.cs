/*
 * Makes this object's Image ignore pointer hits on pixels whose alpha is below the inspector
 * threshold, set once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker
{
    public class UIImageAlphaTestThreshold : MonoBehaviour
    {
        [SerializeField, Range(0f, 1f)]
        private float threshold = 0.5f;

        private void Awake()
        {
            var image = GetComponent<Image>();
            image.alphaHitTestMinimumThreshold = threshold;
        }
    }
}
