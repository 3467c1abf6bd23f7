/*
 * Shows the post-battle summary and raises onContinue when the continue button is confirmed.
 * OnEnable and OnDisable add and remove the button handler as a pair. When the data changes, one
 * pooled view is shown for each weapon that can wear down.
 */
using System;
using System.Linq;
using BeastBreaker.Player.Abilities;
using DG.Tweening;
using UnityEngine;
using Galnefen;
using Galnefen.Anim;

namespace BeastBreaker.Roguelike.Prototype.Views {
	public class PostBattleView : BaseView<PostBattleView.Data> {
		/// <summary>
		/// weapons may hold null entries, and those are skipped when the view is built.
		/// </summary>
		public record Data(int playerPower, int beastPower, int damage, int resetsLost, WeaponPart[] weapons);

		[SerializeField] private ToggleButton continueButton;
		[SerializeField] private ObjectPool weaponPool;
		[SerializeField] private GameObject durabilitySection;
		
		public event Action onContinue;

		private void OnEnable() {
			continueButton.onConfirm += OnContinueClicked;
		}

		private void OnDisable() {
			continueButton.onConfirm -= OnContinueClicked;
		}

		protected override void OnDataChanged() {
			// Null and indestructible parts are dropped because only parts that lose durability
			// belong in this section.
			var parts = data.weapons.Where(x => x != null && !x.isIndestructible).ToArray();
			if (parts.Length > 0) {
				durabilitySection.gameObject.SetActive(true);
				// Pooled views are despawned before spawning so a repeat update does not stack old
				// entries.
				weaponPool.DespawnAll();
				foreach (var part in parts) {
					var view = weaponPool.Spawn<WeaponPartView>();
					view.SetWeaponPart(part);
				}
			} else {
				// With no parts to list, the section is hidden and the pooled views are left as
				// they were.
				durabilitySection.gameObject.SetActive(false);
			}
		}

		private void OnContinueClicked() {
			// The view hides before onContinue is raised, so listeners see it closed.
			Hide();
			onContinue?.Invoke();
		}
	}
}
