/*
 * Mirrors an avatar's status effects as pooled views. SetAvatar subscribes to the add and remove
 * events. Each added effect spawns and binds one view, and each removal despawns the view bound to
 * that effect. OnDestroy unsubscribes only if an avatar was set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Resources;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class StatusEffectListView : MonoBehaviour {
		public PrefabPool viewPool;
		private List<StatusEffectView> views = new();
		private Avatar avatar;

		public void SetAvatar(Avatar avatar) {
			this.avatar = avatar;
			avatar.onStatusEffectAdded += OnStatusEffectAdded;
			avatar.onStatusEffectRemoved += OnStatusEffectRemoved;
		}

		private void OnDestroy() {
			if (avatar == null) {
				return;
			}
			avatar.onStatusEffectAdded -= OnStatusEffectAdded;
			avatar.onStatusEffectRemoved -= OnStatusEffectRemoved;
		}

		private async Task OnStatusEffectAdded(StatusEffect statusEffect) {
			var view = viewPool.Spawn<StatusEffectView>();
			view.SetStatusEffect(statusEffect);
			views.Add(view);
		}
		private async Task OnStatusEffectRemoved(StatusEffect statusEffect) {
			// Matches by effect instance and takes the first such view; a missing view only logs a
			// warning.
			var index = views.FindIndex(x => x.statusEffect == statusEffect);
			if (index != -1) {
				viewPool.Despawn(views[index]);
				views.RemoveAt(index);
			} else {
				Debug.LogWarning($"Couldn't find view for {statusEffect} to remove?", this);
			}
		}

		/// <summary>
		/// Despawns every pooled view but leaves the views list and the event subscriptions as they
		/// are.
		/// </summary>
		public void Clear() {
			viewPool.DespawnAll();
		}
	}
}
