/*
 * At each player turn start, damages the avatar's entity by the current value with no attacker,
 * ignoring block by default. This happens even on the first turn, before the base countdown runs.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class ToxinStatus : StatusEffect
	{
		[SerializeField]
		private bool ignoreBlock = true;
		protected override void StartListeners()
		{
		}
		protected override void StopListeners()
		{
		}
		protected override async Task OnPlayerTurnStart() {
			await avatar.entity.AttackAndDamage((int)value, null, ignoreBlock: ignoreBlock);
			await base.OnPlayerTurnStart();
		}
	}
}
