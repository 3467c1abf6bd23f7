/*
 * Prefab component that holds an enhancement's effects. In Awake it collects every
 * EnhancementEffect and BattleAbilityEvent on itself and its children. Unity runs Awake on an
 * active prefab during Instantiate, so the arrays are filled before Enhancement.InitBehavior calls
 * SetEnhancement. It then forwards SetEnhancement, Apply and Unapply to each collected effect in
 * hierarchy order.
 */
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Roguelike.Prototype
{
    public class EnhancementBehavior : MonoBehaviour
    {
        public Enhancement enhancement { get; private set; }

        public EnhancementEffect[] effects { get; private set; }
        public BattleAbilityEvent[] events { get; private set; }
        
        private void Awake()
        {
            // GetComponentsInChildren searches this object and its children. With no effects the
            // array is empty, so the loops below do nothing.
            effects = GetComponentsInChildren<EnhancementEffect>();
            events = GetComponentsInChildren<BattleAbilityEvent>();
        }

        public void SetEnhancement(Enhancement enhancement)
        {
            this.enhancement = enhancement;
 
            foreach (var effect in effects)
            {
                effect.SetEnhancement(enhancement);
            }
        }

        public void Apply(WeaponPart weaponPart)
        {
            Debug.Log($"Equipping Enhancement '{gameObject.name}' to {weaponPart.definition.name}");
            foreach (var effect in effects)
            {
                effect.Apply(weaponPart);
            }
        }

        public void Unapply(WeaponPart weaponPart)
        {
            foreach (var effect in effects)
            {
                effect.Unapply(weaponPart);
            }
        }
    }
}
