/*
 * Fades a step mark's sprite from 0.3 alpha down to zero over fadeTime seconds along an eased
 * curve, then destroys its own game object.
 */
using System.Collections;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Effects
{
    public class StepEffect : MonoBehaviour
    {
        public SpriteRenderer stepSprite;
        public float          fadeTime = 1;

        private void Start()
        {
            StartCoroutine(DieCo());
        }

        private IEnumerator DieCo()
        {
            var startScale = stepSprite.transform.localScale;
            var t          = 0f;
            while (t < fadeTime)
            {
                t += Time.deltaTime;
                // u is clamped so the last frame lands exactly on zero alpha even when t
                // overshoots fadeTime.
                var u = Mathf.Clamp01(t / fadeTime);
                stepSprite.color = stepSprite.color.HardAlpha((1f - u).SmoothIn() * 0.3f);
                yield return null;
            }

            Destroy(gameObject);
        }
    }
}
