/*
 * One-shot pooled pop: each Animate resets the element to its Awake position, tweens its anchored
 * Y to targetY over duration, then returns it to parentPool.
 */
using DG.Tweening;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Scoring {
    public class PingView : MonoBehaviour {
        [SerializeField] PrefabPool parentPool;
        [SerializeField] float targetY = 50;
        [SerializeField] float duration = 0.2f;

        Vector2 startPos;
        RectTransform rectTransform;

        void Awake() {
            rectTransform = transform as RectTransform;
            // Captured once, so every reuse from the pool starts from the same spot.
            startPos = rectTransform.anchoredPosition;
        }

        /// <summary>
        /// async void: callers cannot await the despawn.
        /// </summary>
        public async void Animate() {
            rectTransform.anchoredPosition = startPos;
            await rectTransform.DOAnchorPosY(targetY, duration).WaitForCompletion();
            parentPool.Despawn(gameObject);
        }
    }
}
