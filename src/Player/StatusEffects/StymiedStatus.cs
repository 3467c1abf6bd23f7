/*
 * Subscribes to nothing, so only the base value and per-turn countdown act.
 */
namespace BeastBreaker.Player.StatusEffects
{
	public class StymiedStatus : StatusEffect
	{
		protected override void StartListeners()
		{
			
		}
		protected override void StopListeners()
		{
		}
	}
}
