/*
 * One-shot tool that dismisses the battle debug tools, then kills each living vital tile of the
 * current beast one after another, awaiting each death. It then ends the avatar weapon's turn.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Entities;
using RSG;

namespace BeastBreaker.DebugTools.Tools {
public class InstantWin : DebugTool {

	public override string name => "Instant Win";
	public override bool isToggle => false;

	public InstantWin (DebugToolViewController viewController) : base(viewController) { }

	public override async void Execute () {
		BattleDebugTools.I.Dismiss();

		var beast = FightManager.I.beast;
		foreach (var tile in beast.vitals) {
			if (tile.entity.isAlive) {
				await tile.entity.Die(null, false, false, true);
			}
		}
		await FightManager.I.avatar.weapon.EndTurn();
	}
}

}
