/*
 * Marks the avatar's entity invulnerable when listeners start and clears the flag when they stop.
 */
namespace BeastBreaker.Player.StatusEffects {
	public class InvulnerableStatus : StatusEffect {
		protected override void StartListeners() {
			avatar.entity.isInvulnerable = true;
		}
		protected override void StopListeners() {
			avatar.entity.isInvulnerable = false;
		}
	}
}
