/*
 * Plays run-wide alerts: two text alerts that callers can await, and a damage flash that fades an
 * overlay from opaque over 0.75 seconds by setting its alpha to one minus the smoothed progress.
 */
using System.Collections;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using UnityEngine;
using Galnefen;

namespace BeastBreaker
{
    public class RunAlertsView : MonoBehaviour
    {
        [SerializeField] private TextAlertView rampageResetView;
        [SerializeField] private TextAlertView distractView;
        [SerializeField] private CanvasGroup damageFlashGroup;
        
        public async Task ShowRampageReset()
        {
            await rampageResetView.ShowAlert();
        }
        
        public async Task ShowDistract()
        {
            await distractView.ShowAlert();
        }
        
        /// <summary>
        /// Returns at once without waiting; the fade runs as a coroutine on this component.
        /// </summary>
        public async Task FlashDamage()
        {
            // fire and forget
            StartCoroutine(FlashDamageCo());
        }
        
        private int damageFlashId;

        private IEnumerator FlashDamageCo()
        {
            damageFlashId++;
            var id = damageFlashId;
            var flashTime = 0.75f;
            var t = 0f;
            while (t < flashTime)
            {
                t += Time.deltaTime;
                var smoothedT = VoHelp.SmoothOut(Mathf.Clamp01(t / flashTime));
                damageFlashGroup.alpha = 1 - smoothedT;
                yield return null;

                // A newer flash increments damageFlashId, so the older coroutine stops at its next
                // frame and only the latest one drives the alpha.
                if (id != damageFlashId) yield break;
            }
        }
    }
}
