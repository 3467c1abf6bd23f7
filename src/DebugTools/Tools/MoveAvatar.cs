/*
 * Toggle tool that, on each click not over UI, moves the avatar to the world point under the
 * controller's cursor.
 */
using UnityEngine;

namespace BeastBreaker.DebugTools.Tools {

public class MoveAvatar : DebugTool {

	public override string name => "Move Avatar";
	public override bool isToggle => true;

	public MoveAvatar (DebugToolViewController viewController) : base(viewController) { }

	public override void Update () {
		if (IsClicked() && !IsMouseOverUI()) {
			FightManager.I.avatar.transform.position = cursorPosition;
		}
	}
}

}
