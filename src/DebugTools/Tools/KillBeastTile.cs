/*
 * Toggle tool that the controller updates every frame. On a click that is not over UI, it kills
 * each beast part under the cursor, awaiting each death in turn. If the beast it last hit is no
 * longer alive, it ends the avatar weapon's turn.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using RSG;
using UnityEngine;

namespace BeastBreaker.DebugTools.Tools {

public class KillBeastTile : DebugTool {

	public override string name => "Kill Beast Tile";
	public override bool isToggle => true;

	public KillBeastTile (DebugToolViewController viewController) : base(viewController) { }

	public override async void Update () {
		Beast beastHit = null;
		if (IsClicked() && !IsMouseOverUI()) {
			var collidersHit = Physics2D.OverlapPointAll(cursorPosition);
			foreach (var colliderHit in collidersHit) {
				var beastPart = colliderHit.GetComponent<BeastPart>();
				if (beastPart != null) {
					beastHit = beastPart.beast;
					await beastPart.entity.Die(null, false, false, true);
				}
			}

			if (beastHit != null && !beastHit.isAlive) {
				await FightManager.I.avatar.weapon.EndTurn();
			}
		}
	}
}

}
