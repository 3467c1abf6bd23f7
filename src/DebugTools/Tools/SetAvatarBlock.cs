/*
 * Sets the avatar entity's block to the integer entered in the value popup, through SetAmount on
 * the block object read when Execute runs.
 */
namespace BeastBreaker.DebugTools.Tools {

public class SetAvatarBlock : DebugTool {

	public override string name => "Set Avatar Block";
	public override bool isToggle => false;

	public SetAvatarBlock (DebugToolViewController viewController) : base(viewController) { }

	public override void Execute () {
		viewController.ShowValuePopup().Then(FightManager.I.avatar.entity.block.SetAmount);
	}
}

}
