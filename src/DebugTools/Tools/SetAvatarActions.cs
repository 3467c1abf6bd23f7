/*
 * Asks for an integer and passes it to SetAmount on the avatar's actions; the actions object is
 * read when Execute runs.
 */
namespace BeastBreaker.DebugTools.Tools {

public class SetAvatarActions : DebugTool {

	public override string name => "Set Avatar Actions";
	public override bool isToggle => false;

	public SetAvatarActions (DebugToolViewController viewController) : base(viewController) { }

	public override void Execute () {
		viewController.ShowValuePopup().Then(FightManager.I.avatar.actions.SetAmount);
	}
}

}
