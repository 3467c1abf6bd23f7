/*
 * Serializable asset reference that resolves to a WeaponPartAbility component. It is built from an
 * asset GUID, which goes straight to the base class.
 */
using BeastBreaker.Roguelike.Prototype.Abilities;
using Galnefen.AssetManagement;
using BeastBreaker.AssetManagement;

namespace BeastBreaker.Roguelike.AssetManagement
{
    [System.Serializable]
    public class AssetReferenceWeaponPartAbility : AssetReferenceComponent<WeaponPartAbility>
    {
        public AssetReferenceWeaponPartAbility(string guid) : base(guid)
        {
        }
    }
}
