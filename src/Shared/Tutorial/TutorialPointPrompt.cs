/*
 * A point-at prompt that fades in and shows its continue hint dimmed for inputDelay seconds, then
 * at full alpha. It then waits for a submit or click action and fades out.
 */
using System.Threading.Tasks;
using DG.Tweening;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Shared.Tutorial {
    
    public class TutorialPointPrompt : MonoBehaviour {

        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private CanvasGroup continuePrompt;
        [SerializeField] private float inputDelay;

        private bool didConfirm;

        private void Awake() {
            // Starts invisible until Show fades it in.
            canvasGroup.alpha = 0f;
        }

        public async Task Show() {
            continuePrompt.alpha = 0.5f;
            await new WaitForTween(canvasGroup.DOFade(1f, 0.2f));
            await Await.Seconds(inputDelay);
            continuePrompt.alpha = 1f;
            await Await.Until(() => GalnefenInput.I.IsActionTriggered("UI/Submit") || GalnefenInput.I.IsActionTriggered("UI/Click"));
            // Show's task completes as the fade-out starts, not when it ends.
            Hide();
        }

        public void Hide() {
            canvasGroup.DOFade(0f, 0.2f);
        }

    }
    
}
