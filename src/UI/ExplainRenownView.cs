/*
 * Unlock screen with a secondary reveal: a second after it opens, it fades in the tip and then the
 * close button, keeping the button non-interactive until both fades finish.
 */
namespace BeastBreaker.UI
{
    using Scoring;
    using System.Threading.Tasks;
    using UnityAsync;
    using UnityEngine.UI;

    public class ExplainRenownView : GenericUnlockView
    {
        public CanvasGroupFader tipFader;
        public CanvasGroupFader closeButtonFader;

        protected override bool hasSecondaryReveal => true;

        public override async Task SecondaryReveal()
        {
            await Await.Seconds(1f);

            closeButton.interactable = false;

            await tipFader.Show();
            await closeButtonFader.Show();

            closeButton.interactable = true;
        }
    }
}
