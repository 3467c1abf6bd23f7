/*
 * Wraps a DaggerPartDefinition as a weapon part with a dagger ability; the part cannot be
 * enhanced, and all three save and load members throw NotImplementedException, so a dagger part
 * must stay out of save and load code.
 */
using BeastBreaker.Roguelike.Prototype.Abilities;
using UnityEngine;
using Galnefen.AssetManagement;

namespace BeastBreaker.Roguelike.Prototype
{
    public class DaggerPart : WeaponPart<DaggerPartDefinition, DaggerAbility, DaggerPartSlot>
    {
        /// <summary>
        /// The slot is read from the typed definition on each access rather than stored.
        /// </summary>
        public override DaggerPartSlot slot => typedDefinition.slot;
        public override bool canEnhance => false;

        public DaggerPart(DaggerPartDefinition definition) : base(definition)
        {
        }

        // Like hammer parts, these can't yet be saved or loaded.
        public override void WriteTo(object saveData) => throw new System.NotImplementedException();
        public override System.Threading.Tasks.Task LoadFrom(object saveData, GroupedAssetManager assetManager) => throw new System.NotImplementedException();
        public override System.Type GetSaveDataType() => throw new System.NotImplementedException();
    }
}
