/*
 * Runs the opening camera animation, awaits the tier's start narrative, then moves to
 * SpreadSandState with OnNextTurn as its callback.
 */
using DG.Tweening;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public class IntroState : MonoBehaviourFsmState<PrototypeController> {
		public override void Enter() {
			// The target vector's x grows with grid width at 500 per column, so a 4-wide grid
			// gives 2000.
			context.cameraControls.PlayIntroAnimation(new Vector2(context.runState.grid.width * 500f, 2.5f), async () => {
				await RoguelikeToolbox.I.narrative.PlayStartTier();

				context.GoToState<SpreadSandState>().Init(context.OnNextTurn);
			});
		}
	}
}
