/*
 * Links the mindmap's node views to meta progression. Clicking a node spends one unlock point to
 * unlock it, refreshes every node, plays the unlock narrative and autosaves.
 */
using System.Linq;
using BeastBreaker.Roguelike.Narrative;
using BeastBreaker.Save;
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype.Mindmap{
	public class MindmapViewController : MonoBehaviour {
		[SerializeField] private BeastBreaker.Resources.ResourceLabelView pointsView;
		private MetaState metaState => RoguelikeToolbox.I.gameState.metaState;
		private MindmapNodeView[] nodes;
        private void Awake() {
			nodes = GetComponentsInChildren<MindmapNodeView>();
			foreach (var nodeView in nodes) {
				nodeView.onClicked += OnNodeClicked;
			}
        }
		private void OnDestroy() {
			foreach (var nodeView in nodes) {
				nodeView.onClicked -= OnNodeClicked;
			}
		}
		private async void OnNodeClicked(MindmapNodeView nodeView) {
			// Visibility is not checked here, because node views raise clicks only while visible
			// and locked.
			if(metaState.unlockPoints > 0 && !metaState.unlockedNodes.Contains(nodeView.node)){
				metaState.unlockPoints.Lose(1);
				metaState.unlockedNodes.Add(nodeView.node);
				nodeView.node.OnUnlock();
				// Refresh runs before the narrative so that the new state is shown during it.
				Refresh();
				await RoguelikeToolbox.I.narrative.PlayMindmapUnlock(nodeView.node.name);
				RoguelikeToolbox.I.narrative.ClearPortraits();
				await SaveSystem.I.Autosave();
			}
		}
		public void Refresh() {
			pointsView.SetResource(metaState.unlockPoints);
			foreach (var nodeView in nodes) {
				var isUnlocked = metaState.unlockedNodes.Contains(nodeView.node);
				// All returns true on an empty list, so nodes with no requirements are always
				// visible.
				var isVisible = nodeView.requiredNodes.All(x =>
				    metaState.unlockedNodes.Contains(x.node));
				nodeView.Init(isUnlocked, isVisible);
			}
		}
    }
}
