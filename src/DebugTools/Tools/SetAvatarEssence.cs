/*
 * One-shot tool that asks for an essence by name and sets it on the avatar, instantiating the
 * chosen essence prefab from its addressable path.
 */
using BeastBreaker.Battle.Essences;
using RSG;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.DebugTools.Tools {

public class SetAvatarEssence : DebugTool {

	public override string name => "Set Avatar Essence";
	public override bool isToggle => false;

	public SetAvatarEssence (DebugToolViewController viewController) : base(viewController) { }

	public override void Execute () {
		string[] essenceNames = {
			"None",
			"Explosive",
			"ExplosiveStrong",
			"Acid",
			"AcidStrong",
			"Poison",
			"PoisonStrong"
		};

		viewController.ShowChoicePopup(essenceNames).Then(async choice => {
			// Index 0 is None and clears the essence. Any other index builds the path from its
			// name, so 3 loads Acid.prefab.
			if (choice == 0) {
				FightManager.I.avatar.SetEssence(null);
			} else {
				var essenceHandle = Addressables.InstantiateAsync($"Assets/Battle/Essences/{essenceNames[choice]}.prefab");
				var essence = (await essenceHandle.Task).GetComponent<Essence>();
				FightManager.I.avatar.SetEssence(essence);
			}
		});
	}
}

}
