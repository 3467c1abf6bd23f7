/*
 * Displays one status effect. It binds the effect's value to the value view, loads the icon sprite
 * asynchronously from the battle asset group, and returns the effect's tooltip details when
 * selected.
 */
using BeastBreaker.Data;
using BeastBreaker.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Player.StatusEffects {
	public class StatusEffectView : ShowTooltipWhenSelected {
		public Image icon;
		public Resources.ResourceView valueView;
		public StatusEffect statusEffect { get; private set; }
		
		public void SetStatusEffect(StatusEffect statusEffect) {
			this.statusEffect = statusEffect;
			
			valueView.SetResource(statusEffect.value);
			// The icon stays hidden until the load callback assigns the sprite, so a reused pooled
			// view never shows its previous sprite.
			icon.enabled = false;
			
			AssetManagement.BBAssetManager.I.Load<Sprite>(
				statusEffect.icon,
				asset => {
					icon.sprite = asset;
					icon.enabled = true;
				},
				AssetManagement.BBAssetGroup.Battle,
				$"icon for status effect \"{statusEffect.name}\""
			);
		}

		protected override TooltipDetail GetTooltipDetails() {
			return statusEffect.GetTooltipDetails();
		}
	}
}
