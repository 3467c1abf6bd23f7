/*
 * Sets the avatar entity's health through SetAmount with the integer entered. Blank input keeps
 * the popup open, and text that can't be parsed logs an error instead.
 */
namespace BeastBreaker.DebugTools.Tools {

public class SetAvatarHealth : DebugTool {

	public override string name => "Set Avatar Health";
	public override bool isToggle => false;

	public SetAvatarHealth (DebugToolViewController viewController) : base(viewController) { }

	public override void Execute () {
		viewController.ShowValuePopup().Then(FightManager.I.avatar.entity.health.SetAmount);
	}
}

}
