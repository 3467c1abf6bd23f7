/*
 * Sets the avatar's charge through SetAmount once the value popup resolves; nothing is set if the
 * popup is hidden before a value is given.
 */
namespace BeastBreaker.DebugTools.Tools {

public class SetAvatarCharge : DebugTool {

	public override string name => "Set Avatar Charge";
	public override bool isToggle => false;

	public SetAvatarCharge (DebugToolViewController viewController) : base(viewController) { }

	public override void Execute () {
		viewController.ShowValuePopup().Then(FightManager.I.avatar.charge.SetAmount);
	}
}

}
