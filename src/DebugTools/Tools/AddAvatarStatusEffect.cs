/*
 * One-shot tool that asks for a status effect by name and then for a number, then instantiates the
 * chosen effect prefab and adds it to the avatar with that number.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.StatusEffects;
using RSG;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.DebugTools.Tools {

public class AddAvatarStatusEffect : DebugTool {

	public override string name => "Add Avatar Status Effect";
	public override bool isToggle => false;

	public AddAvatarStatusEffect (DebugToolViewController viewController) : base(viewController) { }

	public override void Execute () {
		string[] statusEffectNames = {
			"Concentration",
			"Hardened",
			"IncreaseHaste",
			"IncreaseLaunch",
			"IncreaseStrength",
			"Vigor",
			"Invulnerable",
			"Parry",
			"Protection",
			"Retaliate",
			"Riposte",
			"Toxin",
			"Sluggish",
			"Stymied",
			"Sapped",
			"Dazed"
		};

		viewController.ShowChoicePopup(statusEffectNames).Then(async choice => {
			// The value popup opens only after a choice resolves. The chosen index picks the name
			// used in the prefab path, so 0 loads Concentration.prefab.
			viewController.ShowValuePopup().Then(async value => {
				var statusEffectHandle = Addressables.InstantiateAsync($"Assets/Battle/PlayerStatusEffects/{statusEffectNames[choice]}.prefab");
				var statusEffect = (await statusEffectHandle.Task).GetComponent<StatusEffect>();
				FightManager.I.avatar.AddStatusEffect(statusEffect, value);
			});
		});
	}
}

}
