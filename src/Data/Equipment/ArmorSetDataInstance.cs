using BeastBreaker.Data.AvatarEquipment;

namespace BeastBreaker.Data.Equipment
{
    /// <summary>
    /// Pairs an armor set asset with its upgrade state, like CompanionDataInstance does for
    /// companions.
    /// </summary>
    public class ArmorSetDataInstance
    {
        public LegacyArmorSetData data;
        public bool isUpgraded;

        /// <summary>
        /// The armor set the avatar has equipped, with the upgrade state the equipment records for
        /// it.
        /// </summary>
        public static ArmorSetDataInstance GetCurrent(AvatarEquipmentData equipment)
        {
            return new ArmorSetDataInstance
            {
                data = equipment.equippedArmorSet,
                isUpgraded = equipment.IsEquipmentUpgraded(equipment.equippedArmorSet)
            };
        }

        /// <summary>
        /// Title is the set's name, with " +" when upgraded; the description is the set's own.
        /// </summary>
        public TooltipDetail GetTooltipDetail()
        {
            return new TooltipDetail
            {
                title = data.GetDisplayName(isUpgraded),
                description = data.description,
            };
        }
    }
}
