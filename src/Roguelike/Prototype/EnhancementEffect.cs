/*
 * Base for a single enhancement effect on a behavior prefab. Apply and Unapply do nothing unless a
 * subclass overrides them.
 */
using UnityEngine;

namespace BeastBreaker.Roguelike.Prototype
{
    public abstract class EnhancementEffect : MonoBehaviour
    {
        public Enhancement enhancement { get; private set; }

        /// <summary>
        /// Called by EnhancementBehavior.SetEnhancement, so subclasses can reach their owning
        /// enhancement.
        /// </summary>
        public void SetEnhancement(Enhancement enhancement)
        {
            this.enhancement = enhancement;
        }

        public virtual void Apply(WeaponPart weaponPart)
        {
            
        }
        
        public virtual void Unapply(WeaponPart weaponPart)
        {
            
        }
    }
}
