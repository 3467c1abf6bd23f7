/*
 * Tooltip panel that activates to show an essence's localized name and description, and
 * deactivates its GameObject when hidden.
 */
using BeastBreaker.Battle.Essences;
using UnityEngine;
using Galnefen.Attributes;
using Galnefen.Localization;

namespace BeastBreaker.Battle.Consumables {
    public class EssenceTooltipView : MonoBehaviour {
        [SerializeField, Cached] private TextView nameStringEvent;
        [SerializeField, Cached] private TextView descriptionStringEvent;
        
        public void Show(Essence essence) {
            // A null essence leaves the tooltip in whatever visibility state it already had.
            if (essence == null) return;
            gameObject.SetActive(true);

            nameStringEvent.localizedString = essence.data.displayName;
            descriptionStringEvent.localizedString = essence.data.description;
        }

        public void Hide() {
            gameObject.SetActive(false);
        }
    }
}
