/*
 * Ability backed by a consumable item; its name and icon come from that consumable, so Initialize
 * must run before either is read.
 */
using BeastBreaker.UXSystem;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Roguelike.Prototype.Abilities
{
    public class ConsumableAbility : Ability
    {
        public override string displayName => consumable.displayName;
        public override AssetReferenceSprite icon => consumable.icon;
        
        public Consumable consumable { get; protected set; }
        
        public virtual void Initialize(Consumable consumable)
        {
            this.consumable = consumable;
        }
    }
}
