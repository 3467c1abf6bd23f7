/*
 * Debug menu action that runs once instead of toggling: it clears the globally selected expedition
 * and then transitions to the Map scene.
 */
using BeastBreaker.Data;
using BeastBreaker.DebugTools;

namespace BeastBreaker.Battle.DebugTools {
    public class ReturnHome : DebugTool {
        public override string name => "Return Home";
        public override bool isToggle => false;

        public ReturnHome(DebugToolViewController viewController) : base(viewController) { }

        public override void Execute() {
            GlobalGameData.I.selectedExpedition = null;
            BBToolbox.I.sceneTransitioner.TransitionToScene(SceneID.Map);
        }
    }
}
