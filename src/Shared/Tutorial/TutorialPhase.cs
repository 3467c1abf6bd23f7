/*
 * One step of a tutorial. Init binds it to its controller, which drives it through OnBegin and
 * OnEnd, and its helpers forward phase advancing and conversations back to that controller.
 */
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.UI;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Shared.Tutorial {
    
    public abstract class TutorialPhase {

        private TutorialController controller;
        private float tooltipOpenTime;
        private float tooltipCloseTime;

        public void Init(TutorialController tutorialController) {
            controller = tutorialController;
        }

        protected void NextPhase() {
            controller.NextPhase();
        }

        protected async Task ShowConvo(AssetReferenceDialogueData dialogueData) {
            await controller.ShowConvo(dialogueData);
        }

        protected async Task WaitForTooltip(ShowTooltipWhenSelected tooltip, TutorialPrompt prompt = null) {
            void onShow() {
                tooltipOpenTime = Time.time;
                if (prompt != null) {
                    prompt.Hide();
                }
            }
            void onHide() {
                tooltipCloseTime = Time.time;
                if (prompt != null && (tooltipCloseTime - tooltipOpenTime) < 0.5f) {
                    prompt.Show();
                }
            }
            tooltip.onShow += onShow;
            tooltip.onHide += onHide;
            // Both times are reset to 0 so that values left over from an earlier wait cannot end
            // this one at once.
            tooltipOpenTime = 0f;
            tooltipCloseTime = 0f;
            // Finishes only once the tooltip has stayed open for at least 0.5 seconds. For
            // example, opened at 10.0 and closed at 10.3 gives 0.3, so the prompt is shown again
            // and the wait goes on.
            await Await.Until(() => tooltipCloseTime - tooltipOpenTime >= 0.5f);
            tooltip.onShow -= onShow;
            tooltip.onHide -= onHide;
        }

        public abstract void OnBegin();
        public abstract void OnEnd();
    }

}
