/*
 * Hooks nothing itself, so only the base value, tooltip and per-turn countdown apply.
 */
namespace BeastBreaker.Player.StatusEffects {
	public class CriticalHitStatus : StatusEffect {
		protected override void StartListeners() {
		}

		protected override void StopListeners() {
		}
	}
}
