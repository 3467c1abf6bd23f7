/*
 * Wraps a BowPartDefinition as a weapon part with a bow ability; the part cannot be enhanced, and
 * all three save and load members throw NotImplementedException.
 */
using BeastBreaker.Roguelike.Prototype.Abilities;
using Galnefen.AssetManagement;

namespace BeastBreaker.Roguelike.Prototype
{
    public class BowPart : WeaponPart<BowPartDefinition, BowAbility, BowPartSlot>
    {
        /// <summary>
        /// The slot is not stored on the part; it is read from the typed definition on every
        /// access.
        /// </summary>
        public override BowPartSlot slot => typedDefinition.slot;
        public override bool canEnhance => false;

        public BowPart(BowPartDefinition definition) : base(definition)
        {
        }

        // Like hammer parts, these can't yet be saved or loaded.
        public override void WriteTo(object saveData) => throw new System.NotImplementedException();
        public override System.Threading.Tasks.Task LoadFrom(object saveData, GroupedAssetManager assetManager) => throw new System.NotImplementedException();
        public override System.Type GetSaveDataType() => throw new System.NotImplementedException();
    }
}
