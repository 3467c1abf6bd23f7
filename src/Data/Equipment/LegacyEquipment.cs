/*
 * Base for equipment assets: a serialized display name, shown with a plus when upgraded, and an
 * abstract size.
 */
using UnityEngine;
using Galnefen.AssetManagement;

namespace BeastBreaker.Data.Equipment
{
    public abstract class LegacyEquipment : AddressableScriptableObject
    {
        [SerializeField]
        private string displayName;

        public abstract EquipmentSize size { get; }

        public string GetDisplayName(bool isUpgraded)
        {
            // For example, "Iron Bow" becomes "Iron Bow +".
            return isUpgraded ? displayName + " +" : displayName;
        }
    }
}
