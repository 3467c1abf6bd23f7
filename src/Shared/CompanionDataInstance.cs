/*
 * Wraps a companion's data asset with an upgrade flag and builds its tooltip, adding the optional
 * title, then the battle sections, then the tracking section, in that order.
 */
using UnityEngine.Serialization;
using BeastBreaker.Data;

namespace BeastBreaker.Shared {
    public class CompanionDataInstance {
        public CompanionData data;
        public bool isUpgraded = false;

        public TooltipDetail GetTooltipDetail(bool showName, bool showTrackingAbility, bool showBattleAbility) {
            TooltipDetail detail = new TooltipDetail();

            if (showName)
                detail.title = data.displayName;

            // Battle info takes two sections: a general explanation of companions, then the
            // specific ability.
            if (showBattleAbility) {
                TooltipSection battleSection = new TooltipSection();
                battleSection.title = "Companion";
                battleSection.description = "Each companion stops the Beast from rampaging once per battle using their Battle Ability.";
                detail.sections.Add(battleSection);

                TooltipSection battleAbility = new TooltipSection();
                battleAbility.title = "Battle Ability";
                // When upgraded, the name gets a trailing "+" and the upgraded description
                // replaces the normal one; e.g. "Guard" becomes "Guard+".
                string abilityName = isUpgraded ? data.battleAbilityName + "+" : data.battleAbilityName;
                string battleAbilityDescription = isUpgraded ? data.battleAbilityUpgradedDescription : data.battleAbilityDescription;
                battleAbility.description = "<b>" + abilityName + ":</b> " + battleAbilityDescription;
                detail.sections.Add(battleAbility);
            }

            if (showTrackingAbility) {
                TooltipSection trackingAbility = new TooltipSection();
                trackingAbility.title = "Tracking Ability";
                // Formatted as bold "name (target):" followed by the description.
                trackingAbility.description = "<b>" + data.trackingAbilityName + " (" + data.trackingAbilityTarget + "):</b> " + data.trackingAbilityDescription;
                detail.sections.Add(trackingAbility);
            }

            return detail;
        }
    }
}
