using BeastBreaker.Roguelike.Prototype.Abilities;
using Galnefen.AssetManagement;

namespace BeastBreaker.Roguelike.Prototype
{
    /// <summary>
    /// A bow weapon part whose slot comes from its definition. Bow parts can never be enhanced.
    /// </summary>
    public class BowPart : WeaponPart<BowPartDefinition, BowAbility, BowPartSlot>
    {
        public override BowPartSlot slot => typedDefinition.slot;
        public override bool canEnhance => false;

        public BowPart(BowPartDefinition definition) : base(definition)
        {
        }
    }
}
