/*
 * Fills a tooltip icon from a relic. The object name and tooltip come from the relic's display
 * name and description, the icon sprite is loaded through the asset manager, and a value display
 * appears only when the relic asks for one. The icon and the value view are optional, and each
 * step is skipped when its view is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.UI;

namespace BeastBreaker.Roguelike.Prototype {
	public class RelicView : TooltipIcon {
		public Relic relic { get; private set; }

		[SerializeField] private Image icon;
		[SerializeField] private ResourceView valueView;

		public void SetRelic(Relic relic) {
			this.relic = relic;

			this.name = relic.displayName;
			this.tooltipDetail = new TooltipDetail() {
				title = relic.displayName,
				description = relic.description,
			};

			if (icon != null) {
				// Hidden until the new sprite arrives, so a reused view doesn't show the previous
				// relic's icon.
				this.icon.enabled = false;
				BBAssetManager.I.Load(relic.icon, (asset) => {
					// Assert relic view wasn't despawned before asset loaded.
					if (this != null) {
						this.icon.sprite = asset;
						this.icon.enabled = true;
					}
				}, assetGroup: BBAssetGroup.Map, assetUsageNote: "icon for relic \"" + relic.displayName + "\"");
			}

			if (valueView != null) {
				if (relic.doDisplayValue) {
					valueView.gameObject.SetActive(true);
					// Shows the relic's currentValue as it is at this call.
					valueView.SetResource(relic.currentValue);
				}
				else {
					valueView.gameObject.SetActive(false);
				}
			}
		}
	}
}
