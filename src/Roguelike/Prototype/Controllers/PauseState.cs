/*
 * Waits a set number of seconds as a pushed state, then pops itself and calls the callback.
 */
using System;
using UnityAsync;

namespace BeastBreaker.Roguelike.Prototype.Controllers {
	public class PauseState : MonoBehaviourFsmState<PrototypeController> {
		private float pauseSeconds;
		private Action callback;

		public void Init(float seconds, Action callback) {
			pauseSeconds = seconds;
			this.callback = callback;
		}

		public override async void Enter() {
			await Await.Seconds(pauseSeconds);

			// Pops before calling back, unlike the menu states, so the callback runs once the
			// state below is current again.
			context.PopState();
			callback?.Invoke();
		}
	}
}
