/*
 * Plays one dialogue conversation and then reports back to the caller. Init stores the data and
 * callback, which Enter uses, so Init must come first. Enter shows the dialogue controller, awaits
 * the conversation, hides the controller, then invokes the callback.
 */
using System;
using BeastBreaker.Data;
using FMODUnity;
using DG.Tweening;
using BeastBreaker.Dialogue;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public class DialogueState : MonoBehaviourFsmState<PrototypeController> {
		private DialogueData data;
		private Action finishCallback;

		public void Init(DialogueData data, Action finishCallback) {
			this.data = data;
			this.finishCallback = finishCallback;
		}

		/// <summary>
		/// Because Enter is async void, it returns at the first await, and the callback fires
		/// later, once the conversation ends.
		/// </summary>
		public override async void Enter() {
			context.dialogueController.gameObject.SetActive(true);
			
			await context.dialogueController.PlayConversation(data, null, DialogueBackground.None);
			
			context.dialogueController.gameObject.SetActive(false);
			finishCallback?.Invoke();
		}
	}
}
