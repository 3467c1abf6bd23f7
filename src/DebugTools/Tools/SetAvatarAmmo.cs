/*
 * The integer from the value popup goes straight to SetAmount on the avatar's ammo, and a popup
 * hidden before a value is given changes nothing.
 */
namespace BeastBreaker.DebugTools.Tools {

public class SetAvatarAmmo : DebugTool {

	public override string name => "Set Avatar Ammo";
	public override bool isToggle => false;

	public SetAvatarAmmo (DebugToolViewController viewController) : base(viewController) { }

	public override void Execute () {
		viewController.ShowValuePopup().Then(FightManager.I.avatar.ammo.SetAmount);
	}
}

}
