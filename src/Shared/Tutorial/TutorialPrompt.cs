/*
 * A fading tutorial prompt that can be tied to a tooltip. While linked, opening the tooltip fades
 * the prompt out and closing it fades it back in. ClearHideDuringTooltip removes the link, and
 * OnDisable also calls it.
 */
using System.Threading.Tasks;
using BeastBreaker.UI;
using DG.Tweening;
using UnityEngine;

namespace BeastBreaker.Shared.Tutorial {
    
    public class TutorialPrompt : MonoBehaviour {

        [SerializeField] private float fadeDuration = 0.2f;

        [SerializeField] private CanvasGroup canvasGroup;

        public ShowTooltipWhenSelected hideDuringTooltip { get; private set; }

        private void OnEnable() {
            // Reset on every enable, so a re-enabled prompt starts hidden.
            canvasGroup.alpha = 0f;
        }

        private void OnDisable() {
            ClearHideDuringTooltip();
        }

        public async Task Show() {
            await new WaitForTween(canvasGroup.DOFade(1f, fadeDuration));
        }

        public async Task Hide() {
            await new WaitForTween(canvasGroup.DOFade(0f, fadeDuration));
        }

        public void SetHideDuringTooltip(ShowTooltipWhenSelected tooltip) {
            hideDuringTooltip = tooltip;
            hideDuringTooltip.onShow += FireAndForgetHide;
            hideDuringTooltip.onHide += FireAndForgetShow;
        }

        public void ClearHideDuringTooltip() {
            if (hideDuringTooltip == null) {
                return;
            }

            hideDuringTooltip.onShow -= FireAndForgetHide;
            hideDuringTooltip.onHide -= FireAndForgetShow;
            hideDuringTooltip = null;
        }

        /// <summary>
        /// These async void wrappers give Show and Hide the void signature that the tooltip events
        /// take, and nothing awaits them.
        /// </summary>
        private async void FireAndForgetHide() {
            await Hide();
        }
        private async void FireAndForgetShow() {
            await Show();
        }

    }

}
