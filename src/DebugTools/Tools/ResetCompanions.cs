/*
 * One-shot tool that marks each of the avatar's companions as unused by clearing its isUsed flag.
 */
namespace BeastBreaker.DebugTools.Tools {

public class ResetCompanions : DebugTool {

	public override string name => "Reset Companions";
	public override bool isToggle => false;

	public ResetCompanions (DebugToolViewController viewController) : base(viewController) { }

	public override void Execute () {
		foreach (var companion in FightManager.I.avatar.companions) {
			companion.isUsed = false;
		}
	}
}

}
