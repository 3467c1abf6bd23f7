/*
 * Asset holding the three background sprites that a weapon part can show: default, upgraded and
 * broken.
 */
using UnityEngine;
using Galnefen.AssetManagement;

namespace BeastBreaker.Roguelike.Prototype
{ 
    [CreateAssetMenu(fileName = "NewWeaponAppearance", menuName = "Beast Breaker/Weapon Appearance", order = -20)]
    public class WeaponPartAppearanceData : AddressableScriptableObject
    {
        public Sprite defaultBackground;
        public Sprite upgradedBackground;
        public Sprite brokenBackground;
    }
}
